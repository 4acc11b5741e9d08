namespace Cenovka.ViewModels
{
    /// <summary>
    /// Level-two product category that may point to its level-one parent.
    /// </summary>
    public class CategoryL2ViewModel : DropdownViewModelBase
    {
        /// <summary>
        /// If true, the category is not shown in Cenovka UI.
        /// </summary>
        public bool IsHidden { get; set; }

        public string? L1CategoryId { get; set; } = null;

        public CategoryL1ViewModel? CategoryL1 { get; set; } = null;

        public CategoryL2ViewModel()
		{
		}


    }
}
