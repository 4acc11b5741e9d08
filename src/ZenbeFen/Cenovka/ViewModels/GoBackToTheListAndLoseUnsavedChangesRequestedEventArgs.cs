/*
 * Empty marker class with no data; unlike the other event data types here, it does not derive from
 * EventArgs.
 */
namespace Cenovka.ViewModels
{
    public class GoBackToTheListAndLoseUnsavedChangesRequestedEventArgs
    {
    }
}
