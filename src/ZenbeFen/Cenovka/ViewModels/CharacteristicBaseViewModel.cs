/*
 * Base for the characteristic view models; holds one optional Label, null by default.
 */
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels
{
    public class CharacteristicBaseViewModel : ViewModelBase
    {
        public string? Label { get; set; } = null;

        public CharacteristicBaseViewModel()
		{
		}


    }
}
