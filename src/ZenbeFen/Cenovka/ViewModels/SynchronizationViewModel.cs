using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using mikonboard.shared.xapps;
using Microsoft.AppCenter.Analytics;
using System.Net.Http;
using ZenbeFen;
using ZenbeFen.Services;
using ZenbeFen.Resources.Strings;
using Cenovka.CrossStack.Shared;
using System.Windows.Input;

namespace Cenovka.ViewModels{
    public class SynchronizationViewModel : ViewModelBase
	{
     readonly ISynchronizationService _synchronizationService;
		private readonly IZenbeFenSettings _zenbeFenSettings;
		private readonly INetworkConnectionInformation _networkConnectionInformation;
		private readonly IPublicFolder _publicFolder;
 		readonly ITranslatorService _translatorService;
		private readonly IScreenLockService _screenLockService;
 		private readonly IWifiLockService _wifiLockService;
 		private readonly IZenbeFenSession _appSession;




 		public const string BuildMode =
#if DEBUG
    "Debug";
#elif ReleasePreview
          "ReleasePreview";
#elif Release
           "Release";
#else
    "Unknown";
#endif


		public SynchronizationViewModel(
			ISynchronizationService synchronizationService,
			IZenbeFenSession appSession,
			IZenbeFenSettings zenbeFenSettings,
			IPublicFolder publicFolder,
			ITranslatorService translatorService,
			INetworkConnectionInformation networkConnectionInformation,
			IScreenLockService screenLockService,
			IWifiLockService wifiLockService)
		{
			_synchronizationService = synchronizationService;
			_zenbeFenSettings = zenbeFenSettings;
			_publicFolder = publicFolder;
 			_translatorService = translatorService;
			_networkConnectionInformation = networkConnectionInformation;
			_screenLockService = screenLockService;
			_wifiLockService = wifiLockService;
			_appSession = appSession;
			VersionText = $"V: {appSession.Version}";

		}

		public string VersionText { get;  }

	public ICommand RequestCancelCommand { get; set; }
		
		private AsyncCommand _synchronizeCommand;

		public AsyncCommand SynchronizeCommand
		{
			get
			{
				return _synchronizeCommand ?? (_synchronizeCommand = new AsyncCommand(
				(o, c) => ExecuteSynchronize(o, c), CanExecuteSynchronize, true));
			}
		}

		public event EventHandler<DisplayAlertRequestedEventArgs> DisplayAlertRequested;

		private bool CanExecuteSynchronize(object parameter)
		{
			return !_synchronizationService.IsSynchronizingData;
		}

		private async Task ExecuteSynchronize(object arg, CancellationToken cancellationToken)
		{
			await Synchronize(false, false, cancellationToken);
		}

		private async Task Synchronize(bool forceFullDownloadAndOverwrite, bool tryToUploadPicturesOver3G,  CancellationToken cancellationToken)
		{
		 
			var tryToUploadLog = false;
			string uploadLogSasUri = null;

			try
			{
				try
				{
					IsBusy = true;
					_screenLockService.EnableKeepScreenOn();
					_wifiLockService.EnableWifiLock();
					ClearDownloadDetailsLog();
					IsSynchronizationSuccessVisible = false;
					IsSynchronizationFailureVisible = false;
					LastSynchronizationDetailedMessage = string.Empty;
					IsViewDetailVisible = false;

					if (_networkConnectionInformation.GetCurrentConnectionType() == NetworkConnectionType.NoConnection)
					{
						Analytics.TrackEvent(nameof(SynchronizationViewModel) + " : " + nameof(Synchronize) + " - NoInternetConnection");
						var errorMessage = _translatorService.GetText("NoInternetConnectionPleaseConnect");
						var errorMessageHead = _translatorService.GetText("NoInternetConnection");
						RaiseDisplayAlertRequested(errorMessage);
						IsSynchronizationFailureVisible = true;
						LastSynchronizationDetailedMessage = errorMessageHead;
						return;
					}

					if (!_zenbeFenSettings.IsLoggedIn)
					{
						Analytics.TrackEvent(nameof(SynchronizationViewModel) + " : " + nameof(Synchronize) + " - NoUserIsLoggedIn");
						var errorMessage = _translatorService.GetText("NoUserIsLoggedIn");
						var errorMessageHead = _translatorService.GetText("NoActiveUser");
						RaiseDisplayAlertRequested(errorMessage);
						IsSynchronizationFailureVisible = true;
						LastSynchronizationDetailedMessage = errorMessageHead;
						return;
					}

					CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult checkTimeAndApplcationVersionForUserResult = 
						await _synchronizationService.CheckTimeAndApplicationVersionForUserAsync(cancellationToken);

					uploadLogSasUri =
						checkTimeAndApplcationVersionForUserResult
							.UploadLogSasUri; //Set it even if event when the timespan returned wan't correct

					if (!checkTimeAndApplcationVersionForUserResult.IsSuccessfull)
					{
						Analytics.TrackEvent(nameof(SynchronizationViewModel) + " : " + nameof(Synchronize) + " - " + nameof(AppResources.UnableToVerifyServerTime));
						var errorMessage =_translatorService.GetText("UnableToVerifyServerTime");
						var errorMessageHead = _translatorService.GetText("VersionMismatch");
						var dialogMessage = checkTimeAndApplcationVersionForUserResult.ErrorDialogMessage;
						if(string.IsNullOrWhiteSpace(dialogMessage)) dialogMessage = errorMessage;
						RaiseDisplayAlertRequested(dialogMessage);
						IsSynchronizationFailureVisible = true;
						LastSynchronizationDetailedMessage = checkTimeAndApplcationVersionForUserResult.ErrorHeadlineMessage ?? errorMessageHead;
						return;
					}

                    var isInSupervisorMode = _appSession.IsInSupervisorMode;
                    bool clearStaleData = false;
                    if (ClearStaleDataOnSync && !isInSupervisorMode)
                    {
                        AppendDownloadDetailsLog($"App not in supervisor mode - {nameof(ClearStaleDataOnSync)} ignored");
                    }
                    else
                    {
                        clearStaleData = ClearStaleDataOnSync;
                    }
					AppendDownloadDetailsLog($"Synchronize data for auditor {_zenbeFenSettings.ActiveUsername} with version: {VersionText}, in mode: {BuildMode}, SupervisorMode={isInSupervisorMode}, Clear stale data {clearStaleData}...");
					tryToUploadLog = true;

					var result = await _synchronizationService
                                        .SynchronizeDataAndPicturesForUserAsync(forceFullDownloadAndOverwrite, tryToUploadPicturesOver3G, clearStaleData,
                                                                                    AppendDownloadDetailsLog, UpdateProgressTextUpdate, cancellationToken);

					IsSynchronizationFailureVisible = !result.IsSuccessful;
					IsSynchronizationSuccessVisible = result.IsSuccessful;
					
					if (!result.IsSuccessful)
					{

					    var errorMessage = _translatorService.GetText("UnexpectedErrorOccurred");
						string msg = errorMessage;
						if (result.DataSyncErrors > 0 || result.PictureUploadErrors > 0)
						{
							var errorMessageFormatSync = _translatorService.GetText("ProblemsSynchronizingData");
							msg = string.Format(errorMessageFormatSync, result.DataSyncErrors, result.PictureUploadErrors);
						}

						RaiseDisplayAlertRequested(msg);

						var problemsWithText = _translatorService.GetText("ProblemsWith");
						var synchronizeDataText = _translatorService.GetText("SynchronizeData");
						var andPicturesText = _translatorService.GetText("AndPictures");
						var synchronizingPicturesText = _translatorService.GetText("SynchronizingPictures");
						var unableToDeleteOldMediaFilesText = _translatorService.GetText("UnableToDeleteOldMediaFiles");

						string detailedMessage = problemsWithText;
						if (result.DataSyncErrors > 0)
							detailedMessage += synchronizeDataText;

						if (result.PictureUploadErrors > 0)
						{
							if (result.DataSyncErrors > 0)
								detailedMessage += andPicturesText;
							else
								detailedMessage += synchronizingPicturesText;
						}

						if (result.UnableDeleteOldImages)
							detailedMessage = detailedMessage + "\r\n" + unableToDeleteOldMediaFilesText;	

						LastSynchronizationDetailedMessage =  detailedMessage;
					}
					else
					{

						var picturesUploadedFormat = _translatorService.GetText("PicturesUploaded");
						var picturesToBeUploadedFormat = _translatorService.GetText("PicturesToBeUploaded");
 						var unableToDeleteOldMediaFilesText = _translatorService.GetText("UnableToDeleteOldMediaFiles");


						var msg = string.Empty;


						if (result.NumberOfPicturesUploaded > 0)
						{
							msg = string.Format(picturesUploadedFormat, result.NumberOfPicturesUploaded);
						}

						if (result.NumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet > 0)
						{
							if (result.NumberOfPicturesUploaded > 0)
								msg += ", ";


							msg += string.Format(picturesToBeUploadedFormat,
								result.NumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet);

							var alertText = _translatorService.GetText("ConnectionDetectedPicturesAreNotUploaded");
							alertText = string.Format(alertText, result.NumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet);
							var alertTitle = "";
							RaiseDisplayAlertRequested(alertText, alertTitle);

						}

						if (result.UnableDeleteOldImages)
							msg = msg + "\r\n" + unableToDeleteOldMediaFilesText;

						LastSynchronizationDetailedMessage = msg;
					}

				}
				catch (Exception e)
				{
					var errorsText = _translatorService.GetText("Errors");
					var weAreSorryText = _translatorService.GetText("WeAreSorry");
					var checkYourInternetText = _translatorService.GetText("CheckYourInternet");
                    AppendDownloadDetailsLog("Exception caught - " + e.GetFullMessageWithStackTrace());
					IsSynchronizationFailureVisible = true;
					LastSynchronizationDetailedMessage = errorsText + e.Message;
                    if (e is InvalidDomainOperationException)
                    {
						RaiseDisplayAlertRequested($"{e.Message}");
                    }
                    else
                    {
						RaiseDisplayAlertRequested($"{weAreSorryText} {e.Message} {checkYourInternetText}");
					}
				 
				 
				}
			}
			finally
			{
				RaisePropertyChangedByName(nameof(DownloadDetailsLog));

				if (tryToUploadLog)
				{
					bool uploadLogSucessfull = false;
					if (string.IsNullOrWhiteSpace(uploadLogSasUri))
					{
						AppendDownloadDetailsLog("Unable to get uploadLogSasUri");
					}
					else
					{
						uploadLogSucessfull = await _synchronizationService.TryToUploadLog(uploadLogSasUri, () => DownloadDetailsLog,
							AppendDownloadDetailsLog,
							UpdateProgressTextUpdate, VersionText, BuildMode, cancellationToken);
 					}

					if (!uploadLogSucessfull)
					{
						var messageText =
							_translatorService.GetText(
								nameof(AppResources.UnableToUploadLogCheckYourInternetConnection));

						RaiseDisplayAlertRequested(messageText);
					}
				}
				
				IsBusy = false;
				_screenLockService.DisableKeepScreenOn();
				_wifiLockService.DisableWifiLock();

				RaisePropertyChangedByName(nameof(DownloadDetailsLog));
				 


			
			}
			 
		}


		private string _lastSynchronizationDetailedMessage;

		public string LastSynchronizationDetailedMessage
		{
			get { return _lastSynchronizationDetailedMessage; }
			set
			{
				if (_lastSynchronizationDetailedMessage == value) return;
				_lastSynchronizationDetailedMessage = value;
				RaisePropertyChanged(nameof(LastSynchronizationDetailedMessage));
			}
		}

		private AsyncCommand _forceFullDownloadAndOverwrite;

		public  AsyncCommand ForceFullDownloadAndOverwriteCommand
		{
			get
			{
				return _forceFullDownloadAndOverwrite ?? (_forceFullDownloadAndOverwrite = new AsyncCommand(
				(o, c) => DoForceFullDownloadAndOverwriteAsync(o, c), CanForceFullDownloadAndOverwrite, true));
			}
		}

		private bool CanForceFullDownloadAndOverwrite(object parameter)
		{
			return !IsBusy;
		}

		private async Task DoForceFullDownloadAndOverwriteAsync(object parameter, CancellationToken cancellationToken)
		{
			await Synchronize(true, false, cancellationToken);
		}



		private void UpdateProgressTextUpdate(string progressTextUpdate)
		{
			ProgressTextUpdate = progressTextUpdate;
		}

		public bool IsInSupervisorMode => _appSession.IsInSupervisorMode;

        private bool _ClearStaleDataOnSync;

		public bool ClearStaleDataOnSync
		{
			get { return _ClearStaleDataOnSync; }
			set
			{
				if (_ClearStaleDataOnSync == value) return;
				_ClearStaleDataOnSync = value;
				RaisePropertyChanged(nameof(ClearStaleDataOnSync));
			}
		}

        private bool _isSynchronizationSuccessVisible;

		public bool IsSynchronizationSuccessVisible
		{
			get { return _isSynchronizationSuccessVisible; }
			set
			{
				if (_isSynchronizationSuccessVisible == value) return;
				_isSynchronizationSuccessVisible = value;
				RaisePropertyChanged(nameof(IsSynchronizationSuccessVisible));
			}
		}

		private bool _IsSynchronizationFailureVisible;

		public bool IsSynchronizationFailureVisible
		{
			get { return _IsSynchronizationFailureVisible; }
			set
			{
				if (_IsSynchronizationFailureVisible == value) return;
				_IsSynchronizationFailureVisible = value;
				RaisePropertyChanged(nameof(IsSynchronizationFailureVisible));
			}
		}


		private bool _isViewDetailVisible;

		public bool IsViewDetailVisible
		{
			get { return _isViewDetailVisible; }
			set
			{
				if (_isViewDetailVisible == value) return;
				_isViewDetailVisible = value;
				RaisePropertyChanged(nameof(IsViewDetailVisible));
			}
		}

		private bool _isBusy;

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (_isBusy == value) return;
				_isBusy = value;
				RaisePropertyChanged(nameof(IsBusy));
				SynchronizeCommand?.RaiseCanExecuteChanged(this);
				SynchronizeWithUploadImagesOver3GCommand?.RaiseCanExecuteChanged(this);
				ForceFullDownloadAndOverwriteCommand?.RaiseCanExecuteChanged(this);
 			}
		}


		private SyncCommand _toggleDetails;

		public SyncCommand ToggleErrorDetailsCommand
		{
			get
			{
				return _toggleDetails ?? (_toggleDetails = new SyncCommand(
				(o) => DoToggleDetails(o), CanToggleDetails));
			}
		}

		private bool CanToggleDetails(object parameter)
		{
			return true;
		}

		private void DoToggleDetails(object parameter)
		{
			IsViewDetailVisible = !this.IsViewDetailVisible;
		}

		private bool _isShowingDetails;

		public bool IsShowingDetails
		{
			get { return _isShowingDetails; }
			set
			{
				if (_isShowingDetails == value) return;
				_isShowingDetails = value;
				RaisePropertyChanged(nameof(IsShowingDetails));
			}
		}

		private StringBuilder _downloadDetailsLog = new StringBuilder();
		private string _downloadDetailsLogCache;

		public string DownloadDetailsLog
		{
			get
			{
				var temp = !string.IsNullOrWhiteSpace(_downloadDetailsLogCache)
						? _downloadDetailsLogCache
						: _downloadDetailsLogCache = _downloadDetailsLog.ToString();
				return temp;
			}
		}

		public void AppendDownloadDetailsLog(string newline)
		{
			if (_downloadDetailsLog == null) _downloadDetailsLog = new StringBuilder("");
			_downloadDetailsLog.AppendLine($"{DateTime.Now:s}: " + newline);
			_downloadDetailsLogCache = null;
		}

		public void ClearDownloadDetailsLog()
		{
			_downloadDetailsLog = new StringBuilder("");
			_downloadDetailsLogCache = null;
			RaisePropertyChangedByName("DownloadDetailsLog");
		}

		private string _ProgressTextUpdate;

		public string ProgressTextUpdate
		{
			get { return _ProgressTextUpdate; }
			set
			{
				if (_ProgressTextUpdate == value) return;
				_ProgressTextUpdate = value;
				RaisePropertyChanged(nameof(ProgressTextUpdate));
			}
		}

		private AsyncCommand _uploadImagesVia3G;

		public AsyncCommand SynchronizeWithUploadImagesOver3GCommand
		{
			get
			{
				return _uploadImagesVia3G ?? (_uploadImagesVia3G = new AsyncCommand(
				(o, c) => DoUploadImagesVia3GAsync(o, c), CanUploadImagesVia3G, true));
			}
		}

		private bool CanUploadImagesVia3G(object parameter)
		{
			return !IsBusy;
		}

		private async Task DoUploadImagesVia3GAsync(object parameter, CancellationToken cancellationToken)
		{
			await Synchronize(false, true, cancellationToken );
		}

		protected virtual void RaiseDisplayAlertRequested(string message, string title = null)
		{
			DisplayAlertRequested?.Invoke(this, new DisplayAlertRequestedEventArgs() { Message = message, Title = title});

		}

		protected virtual void RaiseDisplayAlertRequested(DisplayAlertRequestedEventArgs e)
		{
			DisplayAlertRequested?.Invoke(this, e);
		}

	}
}
