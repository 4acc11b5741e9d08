using System;
using System.Threading.Tasks;

namespace Cenovka.ViewModels
{
    /// <summary>
    /// Asks the page for a confirmation dialog. The strings are resource names (or text already
    /// formatted), looked up when the dialog is shown. With an accept text the dialog has the accept
    /// button and, when given, the cancel button; without one it has only the cancel button, and
    /// closing it counts as not accepted.
    /// </summary>
    public class ConfirmationDialogRequestedEventArgs : EventArgs
    {
        /// <param name="checkName">names the check that raised the dialog; the dialog does not show it</param>
        public ConfirmationDialogRequestedEventArgs(string titleResourceName, string messageResourceName, Func<bool, Task> onClosed,
            string acceptText = "Ok", string cancelText = null, string checkName = null, bool vibrate = true)
        {
            TitleResourceName = titleResourceName;
            MessageResourceName = messageResourceName;
            CompleteButtonResourceName = acceptText ?? cancelText;
            RejectButtonResourceName = acceptText != null ? cancelText : null;
            OnClosed = result => onClosed(acceptText != null && result);
            Vibrate = vibrate;
        }

        public string TitleResourceName { get; }

        public string MessageResourceName { get; }

        public string CompleteButtonResourceName { get; }

        public string RejectButtonResourceName { get; }

        /// <summary>
        /// Called with the button the user pressed: true for the accept button.
        /// </summary>
        public Func<bool, Task> OnClosed { get; }

        public bool Vibrate { get; }
    }
}
