/*
 * Base view model for a sign-in flow page, giving derived classes bindable status, busy and error
 * state plus a way to ask the page to close. Derived classes implement StartAuthtFlowAsync and
 * CompleteFlowAsync, and report progress through the two helper methods at the end. The four
 * bindable properties share one pattern: they store the value and raise PropertyChanged only when
 * the new value differs.
 */
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels
{
    public abstract class AuthFlowViewModelBase : ViewModelBase
    {
        private string _StatusMessage;
        private bool _IsBusy;
        private string _ErrorMessage;
        private string _ErrorDetails;

        public AuthFlowViewModelBase() 
        {
            // The initial status is set on the field, so no change notification is raised during
            // construction.
            _StatusMessage = "ViewModel initialized";
        }

        /// <summary>
        /// Raised by RaiseRequestClosingPage with empty event args; nothing is raised if there are
        /// no subscribers.
        /// </summary>
        public event System.EventHandler<System.EventArgs> RequestClosingPage;

        public abstract Task StartAuthtFlowAsync();

        public abstract Task CompleteFlowAsync();

        protected virtual void RaiseRequestClosingPage()
        {
            this.RequestClosingPage?.Invoke(this, System.EventArgs.Empty);
        }
        public string StatusMessage
        {
            get
            {
                return _StatusMessage;
            }
            set
            {
                if (_StatusMessage == value)
                    return;
                _StatusMessage = value;
                RaisePropertyChanged(nameof(StatusMessage));
            }
        }

        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                if (_IsBusy == value)
                    return;
                _IsBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                if (_ErrorMessage == value)
                    return;
                _ErrorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public string ErrorDetails
        {
            get
            {
                return _ErrorDetails;
            }
            set
            {
                if (_ErrorDetails == value)
                    return;
                _ErrorDetails = value;
                RaisePropertyChanged(nameof(ErrorDetails));
            }
        }

        #region Miscellaneous

        /// <summary>
        /// Marks the start or progress of a step by setting the status and clearing both error
        /// fields; IsBusy defaults to false unless the caller passes true.
        /// </summary>
        protected internal virtual void SetStatusMessageAndClearErrors(string statusMessage, bool isBusy = false)
        {
            StatusMessage = statusMessage;
            ErrorDetails = null;
            ErrorMessage = null;
            IsBusy = isBusy;
        }

        /// <summary>
        /// Clears IsBusy first, then replaces the status with a fixed error marker and stores both
        /// error texts.
        /// </summary>
        protected internal virtual void SetErrorMessageAndClearIsBusy(string errorMessage, string errorDetails)
        {
            IsBusy = false;
            StatusMessage = $" :ERROR: ";
            ErrorDetails = errorDetails;
            ErrorMessage = errorMessage;
        }

        #endregion
    }
}
