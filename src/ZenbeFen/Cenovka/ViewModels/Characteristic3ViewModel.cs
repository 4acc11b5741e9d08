/*
 * Characteristic view model that adds nothing to its base's Label.
 */
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels
{
    public class Characteristic3ViewModel : CharacteristicBaseViewModel
    {
		public Characteristic3ViewModel()
		{
		}


    }
}
