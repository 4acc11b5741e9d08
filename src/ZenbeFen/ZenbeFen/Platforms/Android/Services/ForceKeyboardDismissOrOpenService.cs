using Cenovka.Utilities;

namespace ZenbeFen.Platforms.Android.Services
{
    public class ForceKeyboardDismissOrOpenService : IForceKeyboardDismissOrOpenService
    {
        /// <summary>
        /// The soft keyboard belongs to the focused view: taking the focus away closes it, giving
        /// the focus opens it.
        /// </summary>
        public void DismissKeyboard()
        {
            Platform.CurrentActivity?.CurrentFocus?.ClearFocus();
        }

        public void OpenKeyboard()
        {
            Platform.CurrentActivity?.CurrentFocus?.RequestFocus();
        }
    }
}
