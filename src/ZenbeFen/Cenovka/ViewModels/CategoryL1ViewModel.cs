namespace Cenovka.ViewModels
{
    /// <summary>
    /// Level-one product category shown in dropdowns.
    /// </summary>
    public class CategoryL1ViewModel : DropdownViewModelBase
    {
        /// <summary>
        /// If true, the category is not shown in Cenovka UI.
        /// </summary>
        public bool IsHidden { get; set; }

        public CategoryL1ViewModel()
		{
		}

    }
}
