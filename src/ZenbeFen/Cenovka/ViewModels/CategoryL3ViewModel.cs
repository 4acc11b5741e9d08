namespace Cenovka.ViewModels
{
    /// <summary>
    /// Level-three product category that may point to its level-two parent.
    /// </summary>
    public class CategoryL3ViewModel : DropdownViewModelBase
    {
        /// <summary>
        /// If true, the category is not shown in Cenovka UI.
        /// </summary>
        public bool IsHidden { get; set; }

        public string? L2CategoryId { get; set; } = null;

        public CategoryL2ViewModel? CategoryL2 { get; set; } = null;

        public CategoryL3ViewModel()
		{
		}

    }
}
