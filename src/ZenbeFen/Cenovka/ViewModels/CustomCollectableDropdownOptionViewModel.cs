namespace Cenovka.ViewModels
{
    /// <summary>
    /// An option of one of the five custom dropdowns; the batch keeps one list per dropdown.
    /// </summary>
    public class CustomCollectableDropdownOptionViewModel : DropdownViewModelBase
    {
        public bool IsHidden { get; set; }
    }
}
