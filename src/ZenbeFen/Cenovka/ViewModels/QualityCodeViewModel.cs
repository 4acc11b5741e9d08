/*
 * Dropdown item view model that adds only an IsHidden flag.
 */
namespace Cenovka.ViewModels
{
    public class QualityCodeViewModel : DropdownViewModelBase
    {
        public bool IsHidden { get; set; }
    }
}
