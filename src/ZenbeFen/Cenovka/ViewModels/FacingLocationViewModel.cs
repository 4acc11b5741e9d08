/*
 * Dropdown entry for a facing location that adds a flag marking it as hidden.
 */
using dalvetec.shared.xapps;

namespace Cenovka.ViewModels
{
    public class FacingLocationViewModel : DropdownViewModelBase
    {
        public bool IsHidden { get; set; }
    }
}
