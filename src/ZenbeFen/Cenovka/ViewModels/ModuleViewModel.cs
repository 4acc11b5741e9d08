/*
 * ModuleViewModel adds nothing to CharacteristicBaseViewModel.
 */
namespace Cenovka.ViewModels
{
    public class ModuleViewModel : CharacteristicBaseViewModel
    {
    }
}
