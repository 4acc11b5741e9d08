/*
 * Lets a logged-in user enter a supervisor code to switch the session into supervisor mode, leave
 * that mode again, and clear stale local batch data. VerifyCommand parses SupervisorCode as an
 * integer and has the supervisor code service check it against the current date and time. On
 * success it sets the session flag; otherwise it raises SupervisorPinError for the view. The mode
 * lives in the session setter, and login state lives in the settings. IsInSupervisorMode and
 * IsLoggedIn only read through, so RefreshBindings must be called to notify the view after outside
 * changes.
 */
using Cenovka.CrossStack.Shared;
using ZenbeFen;
using ZenbeFen.Services;
using Microsoft.Maui.Controls;
using mikonboard.shared.xapps;
using System;


namespace Cenovka.ViewModels
{
    public class SupervisorModeViewModel : ViewModelBase
    {
        public event EventHandler<EventArgs> SupervisorPinError;

        private readonly ISupervisorCodeService _supervisorCodeService;
        private readonly IZenbeFenSettings _zenbeFenSettings;
        private readonly IZenbeFenSessionSetter _appSessionSetter;
        private readonly ILocalAuditorBatchRepository _localAuditorBatchRepository;
        private Command _verifyCommand;
        private Command _CancelSupervisorModeCommand;
        private string _SupervisorCode;

        public SupervisorModeViewModel(
            ISupervisorCodeService supervisorCodeService,
            IZenbeFenSettings zenbeFenSettings,
            IZenbeFenSessionSetter appSessionSetter,
            ILocalAuditorBatchRepository localAuditorBatchRepository)
        {
            _supervisorCodeService = supervisorCodeService;
            _zenbeFenSettings = zenbeFenSettings;
            _appSessionSetter = appSessionSetter;
            _localAuditorBatchRepository = localAuditorBatchRepository;
            RaisePropertyChangedByName(nameof(TodayAsString));
        }

        public bool IsLoggedIn => _zenbeFenSettings.IsLoggedIn;

        public string SupervisorPin { get; set; }

        public bool IsInSupervisorMode => _appSessionSetter.IsInSupervisorMode;

        /// <summary>
        /// Computed at each read with the current culture's full date/time pattern; it does not
        /// update itself, only when a change for it is raised.
        /// </summary>
        public string TodayAsString => DateTimeOffset.Now.ToString("F");

        /// <summary>
        /// Enabled only while logged in. RefreshBindings calls ChangeCanExecute so the button
        /// follows login changes.
        /// </summary>
        public Command VerifyCommand => _verifyCommand ?? (_verifyCommand = new Command(ExecuteVerify, CanExecuteVerify));

        private bool CanExecuteVerify(object arg)
        {
            return _zenbeFenSettings.IsLoggedIn;
        }

        private void ExecuteVerify(object o)
        {
            // Short-circuits: a null or non-numeric code such as "12a" fails parsing and the
            // service is not called.
            if (!int.TryParse(_SupervisorCode, out int providedPin) ||
                !_supervisorCodeService.CheckSupervisorCodeForToday(providedPin, DateTimeOffset.Now))
            {
                RaiseSupervisorPinError();
            }
            else
            {
                _appSessionSetter.IsInSupervisorMode = true;
                RaisePropertyChangedByName(nameof(IsInSupervisorMode));
            }
        }

        public Command CancelSupervisorModeCommand => _CancelSupervisorModeCommand ?? (_CancelSupervisorModeCommand = new Command(ExecuteCancelSupervisorMode));

        /// <summary>
        /// Has no login check, so it always leaves supervisor mode.
        /// </summary>
        private void ExecuteCancelSupervisorMode(object obj)
        {
            _appSessionSetter.IsInSupervisorMode = false;
            RaisePropertyChangedByName(nameof(IsInSupervisorMode));
        }

        public string SupervisorCode
        {
            get
            {
                return _SupervisorCode;
            }
            set
            {
                if (_SupervisorCode == value)
                    return;

                _SupervisorCode = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Clears the local data of every batch the repository reports as stale; a batch that
        /// cannot be cleared is reported in the repository's result and does not stop the others.
        /// </summary>
        public async Task ClearOldBatches()
        {
            // Batches are cleared one after another with CancellationToken.None, so a clear that
            // has started cannot be cancelled from here.
            var staleBatches = await _localAuditorBatchRepository.GetStaleUploadedDataBatchesAsync();
            foreach (var staleBatch in staleBatches)
            {
                await _localAuditorBatchRepository.ClearStaleBatchDataAsync(staleBatch.Id, CancellationToken.None);
            }
        }

        protected virtual void RaiseSupervisorPinError()
        {
            SupervisorPinError?.Invoke(this, EventArgs.Empty);
        }

        public void RefreshBindings()
        {
            // Leaves supervisor mode when nobody is logged in anymore, before the notifications
            // below report the new state.
            if (!IsLoggedIn)
            {
                _appSessionSetter.IsInSupervisorMode = false;
            }

            RaisePropertyChangedByName(nameof(IsInSupervisorMode));
            RaisePropertyChangedByName(nameof(IsLoggedIn));
            _verifyCommand?.ChangeCanExecute();
        }
    }
}
