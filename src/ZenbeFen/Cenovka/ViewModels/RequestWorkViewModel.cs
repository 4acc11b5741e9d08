/*
 * Runs the screen where the user enters SyncCode, WaveCode and StoreId and asks the server to
 * assign a batch of work. RequestCommand runs RequestWork, which checks the settings, the
 * connection and the login. It then asks the synchronization service to verify time and app
 * version, which also returns the log upload URI, and sends the request. On success it runs
 * GoSynchronizationCommand. The service reports back through the AppendDetailsLog and
 * UpdateProgressTextUpdate callbacks, and the collected log is uploaded in the finally block once
 * the version check has been reached. Failures show both as DisplayAlertRequested events and as
 * IsRequestFailureVisible with RequestResultDetailedMessage. Screen and Wi-Fi locks are held while
 * a request runs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using mikonboard.shared.xapps;
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using System.Text;
using ZenbeFen;
using ZenbeFen.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using ZenbeFen.Views;

namespace Cenovka.ViewModels
{   
    public class RequestWorkViewModel : ViewModelBase
    {
        private readonly ITranslatorService _translatorService;
        private readonly IScreenLockService _screenLockService;
        private readonly IWifiLockService _wifiLockService;
        private readonly INetworkConnectionInformation _networkConnectionInformation;
        private readonly IZenbeFenSettings _zenbeFenSettings;
        private readonly ISynchronizationService _synchronizationService;
        /// <summary>
        /// The setter also calls RaiseCanExecuteChanged on RequestCommand, so a bound button
        /// re-queries whether it can run.
        /// </summary>
        private bool _isBusy;
        private AsyncCommand _requestCommand;
        /// <summary>
        /// Created in the constructor and not bound; RequestWork executes it directly after a
        /// successful request.
        /// </summary>
        private IAsyncCommand GoSynchronizationCommand { get; set; }
        private SyncCommand _toggleDetails;
        private bool _isViewDetailVisible;

#pragma warning disable CS0414
        private string _syncCode = null;
        private string _waveCode = null;
        private string _storeId = null;
#pragma warning restore CS0414
        /// <summary>
        /// String snapshot of _detailsLog. It is set to null on every append or clear so the next
        /// DetailsLog read rebuilds it.
        /// </summary>
        private string _detailsLogCache;
        private string _ProgressTextUpdate;
        private bool _isRequestSuccessVisible;
        private bool _IsRequestFailureVisible;
        private string _requestResultDetailedMessage;
        private StringBuilder _detailsLog = new StringBuilder();

        /// <summary>
        /// Written into the first log line of each request and passed to TryToUploadLog along with
        /// VersionText.
        /// </summary>
        public const string BuildMode = "ReleasePreview";

        public RequestWorkViewModel(
            ITranslatorService translatorService
            , IScreenLockService screenLockService
            , IWifiLockService wifiLockService
            , INetworkConnectionInformation networkConnectionInformation
            , IZenbeFenSettings zenbeFenSettings
            , ISynchronizationService synchronizationService
            , IZenbeFenSession appSession
            )
        {
            _translatorService = translatorService;
            _screenLockService = screenLockService;
            _wifiLockService = wifiLockService;
            _networkConnectionInformation = networkConnectionInformation;
            _zenbeFenSettings = zenbeFenSettings;
            _synchronizationService = synchronizationService;
            VersionText = "V: " + appSession.Version;
            GoSynchronizationCommand = new AsyncCommand(GoSynchronization, r => true, true);
        }
        public string VersionText { get; }

        /// <summary>
        /// The setter also raises EnableRequestButton, because that value depends on all three
        /// codes; WaveCode and StoreId do the same.
        /// </summary>
        public string SyncCode
        {
            get { return _syncCode; }
            set {
                if (_syncCode == value)
                    return;

                _syncCode = value;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(EnableRequestButton));
            }
        }

        public string WaveCode
        {
            get { return _waveCode; }
            set {
                if (_waveCode == value)
                    return;

                _waveCode = value;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(EnableRequestButton));
            }
        }

        public string StoreId
        {
            get { return _storeId; }
            set {
                if (_storeId == value)
                    return;

                _storeId = value;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(EnableRequestButton));
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged();
                RequestCommand?.RaiseCanExecuteChanged(this);
            }
        }

        /// <summary>
        /// Created lazily on first read. Its can-execute delegate always returns true, so
        /// RequestWork does not depend on EnableRequestButton.
        /// </summary>
        public AsyncCommand RequestCommand => _requestCommand ?? (_requestCommand = new AsyncCommand(DoRequestAsync, r => true, true));

        private async Task DoRequestAsync(object parameter, CancellationToken cancellationToken)
        {
            await RequestWork(cancellationToken);
        }
        
        private async Task RequestWork(CancellationToken cancellationToken)
        {
            // Handled before the try block, so this exit does not set IsBusy, take locks, clear
            // the log or upload anything.
            if (!_zenbeFenSettings.EnableAutomaticProjectAssignment)
            {
                string message = _translatorService.GetText("AutomaticAssignmentMessage");
                var formattedMessage = string.Format(message, _zenbeFenSettings.ActiveUsername);
                RaiseDisplayAlertRequested(formattedMessage);
                return;
            }

            // Stays false for the connection and login exits below, so the finally block uploads
            // no log for them.
            bool tryToUploadLog = false;
            string uploadLogSasUri = null;
            try
            {
                // Locks are taken before the checks. The finally block releases them on every exit
                // from the try, early returns included.
                IsBusy = true;
                _screenLockService.EnableKeepScreenOn();
                _wifiLockService.EnableWifiLock();
                // Resets the log, result flags and message left over from a previous request so
                // the page only shows this run.
                ClearDetailsLog();
                IsRequestFailureVisible = false;
                IsRequestSuccessVisible = false;
                RequestResultDetailedMessage = string.Empty;
                IsViewDetailVisible = false;

                if (_networkConnectionInformation.GetCurrentConnectionType() == NetworkConnectionType.NoConnection)
                {
                    Analytics.TrackEvent(nameof(RequestWorkViewModel) + " : Requesting work(batch) - NoInternetConnection");
                    var errorMessage = _translatorService.GetText("NoInternetConnectionPleaseConnect");
                    var uiMessage = _translatorService.GetText("NoInternetConnection");

                    RaiseDisplayAlertRequested(errorMessage);

                    IsRequestFailureVisible = true;
                    RequestResultDetailedMessage = uiMessage;
                    return;
                }

                if (!_zenbeFenSettings.IsLoggedIn)
                {
                    Analytics.TrackEvent(nameof(RequestWorkViewModel) + " : Requesting work(batch) - NoUserIsLoggedIn");
                    var errorMessage = _translatorService.GetText("NoUserIsLoggedIn");
                    var uiMessage = _translatorService.GetText("NoActiveUser");

                    RaiseDisplayAlertRequested(errorMessage);

                    IsRequestFailureVisible = true;
                    RequestResultDetailedMessage = uiMessage;
                    return;
                }

                // From here on, every outcome makes the finally block try to upload. If the next
                // call throws, uploadLogSasUri stays null, so the finally block logs "Unable to
                // get uploadLogSasUri" and shows the upload-failure alert.
                tryToUploadLog = true;
                var checkTimeAndApplcationVersionForUserResult = await _synchronizationService.CheckTimeAndApplicationVersionForUserAsync(cancellationToken);
                // Read before the success check so that a failed version check can still have its
                // log uploaded.
                uploadLogSasUri = checkTimeAndApplcationVersionForUserResult.UploadLogSasUri;
                if (!checkTimeAndApplcationVersionForUserResult.IsSuccessfull)
                {
                    Analytics.TrackEvent(nameof(RequestWorkViewModel) + " : Requesting work(batch) - UnableToVerifyServerTime");
                    var errorMessage = _translatorService.GetText("UnableToVerifyServerTime");
                    var uiMessage = _translatorService.GetText("VersionMismatch");

                    // A server-supplied dialog text wins, and the translated text is used only
                    // when it is null or whitespace. The headline below falls back only on null,
                    // so an empty headline is kept as is.
                    string dialogErrorMessage = checkTimeAndApplcationVersionForUserResult.ErrorDialogMessage;
                    if (string.IsNullOrWhiteSpace(dialogErrorMessage))
                        dialogErrorMessage = errorMessage;

                    RaiseDisplayAlertRequested(dialogErrorMessage);

                    IsRequestFailureVisible = true;
                    RequestResultDetailedMessage = checkTimeAndApplcationVersionForUserResult.ErrorHeadlineMessage ?? uiMessage;
                    return;
                }

                // Built from the current property values. RequestWork does not check them, so any
                // of them may be null or empty here.
                var requestedBatch = new RequestedBatchDto()
                {
                    SyncCode = SyncCode,
                    WaveCode = WaveCode,
                    StoreId = StoreId
                };


                AppendDetailsLog($"Sending request for auditor {_zenbeFenSettings.ActiveUsername}, with version: {VersionText}, in mode: {BuildMode}");

                // The service gets AppendDetailsLog and UpdateProgressTextUpdate as callbacks. A
                // non-blank return is treated as the error message, and null or whitespace as
                // success.
                var requestResult = await _synchronizationService.SendRequestToAssociateBatches(requestedBatch, AppendDetailsLog, UpdateProgressTextUpdate, cancellationToken);
                if (!string.IsNullOrWhiteSpace(requestResult))
                {
                    RequestResultDetailedMessage = requestResult;
                    IsRequestFailureVisible = true;
                }
                else
                {
                    // Awaited before the success flags are set, so an exception from navigation is
                    // caught below and the request is shown as failed.
                    await GoSynchronizationCommand.ExecuteAsync(null);
                    IsRequestFailureVisible = false;
                    IsRequestSuccessVisible = true;
                }
            }
            catch (Exception e)
            {
                var errorsText = _translatorService.GetText("Errors");
                var weAreSorryText = _translatorService.GetText("WeAreSorry");
                var checkYourInternetText = _translatorService.GetText("CheckYourInternet");
                AppendDetailsLog("Exception caught - " + e.GetFullMessageWithStackTrace());

                IsRequestFailureVisible = true;
                // The translated "Errors" text and the exception message are joined with no
                // separator.
                RequestResultDetailedMessage = errorsText + e.Message;
                // Messages of InvalidDomainOperationException are shown as they are; any other
                // exception is wrapped in the apology and internet-check texts.
                if (e is InvalidDomainOperationException)
                {
                    RaiseDisplayAlertRequested(e.Message);
                }
                else
                {
                    RaiseDisplayAlertRequested($"{weAreSorryText} {e.Message} {checkYourInternetText}");
                }
                
             }
            finally
            {
                // Notifies the view of lines appended in the try or catch before the upload runs.
                RaisePropertyChangedByName(nameof(DetailsLog));
                if (tryToUploadLog)
                {
                    RaisePropertyChangedByName(nameof(DetailsLog));
                    if (tryToUploadLog)
                    {
                        bool uploadLogSuccessful = false;
                        if (string.IsNullOrWhiteSpace(uploadLogSasUri))
                        {
                            AppendDetailsLog($"Unable to get uploadLogSasUri");
                        }
                        else
                        {
                            // The log is passed as a delegate, so the service reads DetailsLog
                            // when it needs it; lines it appends through AppendDetailsLog clear
                            // the cache and are included in later reads.
                            uploadLogSuccessful = await _synchronizationService.TryToUploadLog(uploadLogSasUri, () => DetailsLog, AppendDetailsLog, UpdateProgressTextUpdate, VersionText, BuildMode, cancellationToken);
                        }

                        // Reached both when no URI was available and when the upload reported
                        // failure.
                        if (!uploadLogSuccessful)
                        {
                            var messageText = _translatorService.GetText("UnableToUploadRequestLogCheckYourInternetConnection");
                            RaiseDisplayAlertRequested(messageText);
                        }

                    }

                }
                // Busy state and locks are released only after the upload, so the screen stays on
                // and Wi-Fi stays locked while it runs.
                IsBusy = false;
                _screenLockService.DisableKeepScreenOn();
                _wifiLockService.DisableWifiLock();
                // Final notification so the view shows lines appended during the upload.
                RaisePropertyChangedByName(nameof(DetailsLog));
            }
        }

        /// <summary>
        /// Pushes a new SynchronizationPage and closes the menu. When App.NavigationPage is null
        /// nothing happens, and RequestWork still marks the request as successful.
        /// </summary>
        private async Task GoSynchronization(object obj, CancellationToken cancellationToken)
        {
            if(App.NavigationPage != null)
            {
                await App.NavigationPage.Navigation.PushAsync(new SynchronizationPage());
                App.MenuIsPresented = false;
            }
        }

        public event EventHandler<DisplayAlertRequestedEventArgs> DisplayAlertRequested;

        /// <summary>
        /// Every call in this class passes only a message, so Title stays null.
        /// </summary>
        protected virtual void RaiseDisplayAlertRequested(string message, string title = null)
        {
            DisplayAlertRequested?.Invoke(this, new DisplayAlertRequestedEventArgs
            {
                Message = message,
                Title = title
            });
        }

        /// <summary>
        /// Flips IsViewDetailVisible; RequestWork sets it back to false at the start of each
        /// request.
        /// </summary>
        public SyncCommand ToggleErrorDetailsCommand => _toggleDetails ?? (_toggleDetails = new SyncCommand(DoToggleDetails, r => true));

        private void DoToggleDetails(object parameter)
        {
            IsViewDetailVisible = !IsViewDetailVisible;
        }

        public bool IsViewDetailVisible
        {
            get
            {
                return _isViewDetailVisible;
            }
            set
            {
                if (_isViewDetailVisible == value)
                    return;

                _isViewDetailVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Builds the string only when the cache is empty, so repeated reads between appends reuse
        /// one string. After two appends, the first read builds it and the second returns the same
        /// cached value. An empty or whitespace log is never cached and is rebuilt on each read.
        /// </summary>
        public string DetailsLog
        {
            get
            {
                return !string.IsNullOrWhiteSpace(_detailsLogCache) ? _detailsLogCache : (_detailsLogCache = _detailsLog.ToString());
            }
        }
        /// <summary>
        /// Prefixes each line with local time in the sortable "s" format and recreates the builder
        /// if it is null. It raises no change notification, so the view sees new lines only when a
        /// DetailsLog change is raised elsewhere.
        /// </summary>
        public void AppendDetailsLog(string newline)
        {
            if (_detailsLog == null)
                _detailsLog = new StringBuilder("");

            _detailsLog.AppendLine($"{DateTime.Now:s}: " + newline);
            _detailsLogCache = null;
        }

        /// <summary>
        /// Unlike AppendDetailsLog, this raises DetailsLog at once so the view empties immediately.
        /// </summary>
        public void ClearDetailsLog()
        {
            _detailsLog = new StringBuilder("");
            _detailsLogCache = null;
            RaisePropertyChangedByName(nameof(DetailsLog));
        }

        public string ProgressTextUpdate
        {
            get
            {
                return _ProgressTextUpdate;

            }
            set
            {
                if (_ProgressTextUpdate == value)
                    return;

                _ProgressTextUpdate = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Passed to the synchronization service as its progress callback and forwarded to the
        /// bound ProgressTextUpdate.
        /// </summary>
        private void UpdateProgressTextUpdate(string progressTextUpdate) 
        {
            ProgressTextUpdate = progressTextUpdate;
        }

        public bool IsRequestSuccessVisible
        {
            get
            {
                return _isRequestSuccessVisible;
            }
            set
            {
                if (_isRequestSuccessVisible == value)
                    return;

                _isRequestSuccessVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsRequestFailureVisible
        {
            get
            {
                return _IsRequestFailureVisible;
            }
            set
            {
                if (_IsRequestFailureVisible == value)
                    return;

                _IsRequestFailureVisible = value;
                RaisePropertyChanged();
            }
        }

        public string RequestResultDetailedMessage
        {
            get
            {
                return _requestResultDetailedMessage;
            }
            set
            {
                if (_requestResultDetailedMessage == value)
                    return;

                _requestResultDetailedMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True only when all three codes are non-empty; whitespace counts as filled. SyncCode "A",
        /// WaveCode "" and StoreId "1" give false.
        /// </summary>
        public bool EnableRequestButton => !(string.IsNullOrEmpty(SyncCode) || string.IsNullOrEmpty(WaveCode) || string.IsNullOrEmpty(StoreId));
    }
}
