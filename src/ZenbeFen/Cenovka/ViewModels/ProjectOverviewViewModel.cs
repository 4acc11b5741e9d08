/*
 * Holds the list of auditor batches the current user may open and opens a chosen one.
 * CheckAndUpdateDataAsync reloads the list from the local repository only when the user,
 * supervisor mode, data synchronization or batch updates changed since the last load; supervisor
 * mode loads all active batches, otherwise only the active user's. OpenAuditorBatchCommand checks
 * login and the batch's activation, closing and start times, and raises DisplayAlertRequested with
 * a translated reason on the first failed check; otherwise it loads the active batch and pushes
 * ActiveBatchPage. Both paths set IsLoadingLocalData, which disables the command while true.
 * Changes to the username or access token in settings re-raise Username and IsLoggedIn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenbeFen;
using ZenbeFen.Services;
using ZenbeFen.Views;
using dalvetec.shared.xapps;

namespace Cenovka.ViewModels
{
    public class ProjectOverviewViewModel : ViewModelBase
    {
        readonly ILocalAuditorBatchRepository _localAuditorBatchRepository;
        readonly IZenbeFenSettings _zenbeFenSettings;
        readonly ISynchronizationService _synchronizationService;
        readonly IZenbeFenSession _appSession;

        /// <summary>
        /// Created on first use by OpenAuditorBatchCommand.
        /// </summary>
        private AsyncCommand _openAuditorBatch;

        /// <summary>
        /// Starts empty, so bindings never see null before the first load.
        /// </summary>
        ObservableCollection<CollectableAuditorBatchBasicInfoViewModel> _collectableAuditorBatchBasicInfos = new();

        public ObservableCollection<CollectableAuditorBatchBasicInfoViewModel> CollectableAuditorBatchBasicInfos
        {
            get
            {
                return _collectableAuditorBatchBasicInfos;
            }
            set
            {
                // Reference comparison: each reload assigns a new collection, so the change is
                // always raised.
                if (_collectableAuditorBatchBasicInfos == value) return;
                _collectableAuditorBatchBasicInfos = value;
                RaisePropertyChanged(nameof(CollectableAuditorBatchBasicInfos));
            }
        }

        public AsyncCommand OpenAuditorBatchCommand
        {
            // CanExecute is tied to IsLoadingLocalData, so the command is disabled during any
            // load.
            get => _openAuditorBatch ??= new AsyncCommand(DoOpenAuditorBatchAsync, CanOpenAuditorBatch);
        }

        private bool CanOpenAuditorBatch(object parameter)
        {
            return !IsLoadingLocalData;
        }

        /// <summary>
        /// The parameter must be a string id; a non-string or blank value gives null, and with
        /// duplicate ids the first match wins.
        /// </summary>
        private CollectableAuditorBatchBasicInfoViewModel GetBatchViewModelById(object parameter)
        {
            var stringBatchId = parameter as string;
            if (string.IsNullOrWhiteSpace(stringBatchId)) return null;
            var batch = CollectableAuditorBatchBasicInfos.FirstOrDefault(a => a.Id == stringBatchId);
            return batch;
        }

        public event EventHandler<DisplayAlertRequestedEventArgs> DisplayAlertRequested;
        private async Task DoOpenAuditorBatchAsync(object parameter, CancellationToken cancellationToken)
        {
            // Username falls back to "Guest (Anonymous)" when ActiveUsername is null, so a user
            // with no name is stopped here.
            if (Username.Contains("Guest") || Username.Contains("#! Loading...")) // do not allow opening for Guest or not logged user
            {
                var errorMessageText = _translatorService.GetText("YouNeedToRelogin");
                RaiseDisplayAlertRequestedForUnableToOpenBatch(errorMessageText);
                return;
            }

            var viewModel = GetBatchViewModelById(parameter);
            // An unknown id ends the command without any message.
            if (viewModel == null) return;

            // A missing server activation time is reported as a deactivated batch.
            if (viewModel.ServerActivatedAt == null)
            {
                var message = _translatorService.GetText("ThisBatchWasDeactivated");
                RaiseDisplayAlertRequestedForUnableToOpenBatch(message);
                return;
            }

            if (viewModel.ServerClosedAt != null)
            {
                var message = _translatorService.GetText("ThisBatchWasAlreadyClosed");
                RaiseDisplayAlertRequestedForUnableToOpenBatch(message);
                return;
            }

            // A null StartTime also blocks opening; the translated text is formatted with the
            // start time as {0} and the current time as {1}.
            if (viewModel.StartTime == null || viewModel.StartTime > DateTimeOffset.Now)
            {
                var message = _translatorService.GetText("ThisBatchCannotBeOpenedYet");
                var formattedMessage = string.Format(message, viewModel.StartTime, DateTimeOffset.Now);
                RaiseDisplayAlertRequestedForUnableToOpenBatch(formattedMessage);
                return;
            }

            // FieldworkStart is optional: null passes, but if StartTime was yesterday and
            // FieldworkStart is tomorrow, opening is blocked.
            if (viewModel.FieldworkStart != null && viewModel.FieldworkStart > DateTimeOffset.Now)
            {
                var message = _translatorService.GetText("ThisBatchCannotBeOpenedYetFieldworkStartIsNotStarted");
                var formattedMessage = string.Format(message, viewModel.FieldworkStart, DateTimeOffset.Now);
                RaiseDisplayAlertRequestedForUnableToOpenBatch(formattedMessage);
                return;
            }

            // Set only after validation, so alerts never toggle the loading state; the finally
            // block clears it even when loading throws or is cancelled.
            IsLoadingLocalData = true;
            try
            {
                ActiveBatchViewModel activeBatch = await _localAuditorBatchRepository.GetActiveBatchViewModelOrDefaultAsync(viewModel.Id, cancellationToken);
                // A batch missing from the local store ends the command without an alert.
                if (activeBatch == null) return;
                
                var page = new ActiveBatchPage
                {
                    BindingContext = activeBatch
                };

                await App.NavigationPage.Navigation.PushAsync(page);
            }
            finally
            {
                IsLoadingLocalData = false;
            }
        }

        bool _IsLoadingLocalData;
        public bool IsLoadingLocalData
        {
            get
            {
                return _IsLoadingLocalData;
            }
            set
            {
                if (_IsLoadingLocalData == value) return;
                _IsLoadingLocalData = value;
                RaisePropertyChanged(nameof(IsLoadingLocalData));
                // Accessing the command here creates it if needed and refreshes its CanExecute
                // state.
                OpenAuditorBatchCommand.RaiseCanExecuteChanged(this);
            }
        }

        /// <summary>
        /// A plain flag, not a lock: a call made while a load is awaited returns at once without
        /// waiting for that load.
        /// </summary>
        bool _reentrantLockForSyncData = false;
        DateTimeOffset? _lastLoadOfViewModelsFromDatabase = null;
        string _lastLoggedInUserFromDatabase = null;
        bool _lastLoadInSupervisorMode = false;
        public async Task CheckAndUpdateDataAsync()
        {
            if (_reentrantLockForSyncData)
                return;

            _reentrantLockForSyncData = true;
            IsLoadingLocalData = true;
            try
            {
                // User bindings are refreshed on every call, even when no reload follows.
                SynchronizeCurrentUserInformation();

                // check if data needs to be reloaded (from db) e.g. after sync
                if (_lastLoadOfViewModelsFromDatabase == null // not loaded yet
                    || string.IsNullOrWhiteSpace(_lastLoggedInUserFromDatabase) // not loaded yet
                    || _lastLoggedInUserFromDatabase != _zenbeFenSettings.ActiveUserId // user changed
                    || _lastLoadInSupervisorMode != _appSession.IsInSupervisorMode // supervisor mode turned on or off
                    || (_synchronizationService.LastSynchronizationOfData > _lastLoadOfViewModelsFromDatabase) // app data was synced
                    || (_localAuditorBatchRepository.LastUpdateOfTaskOrBatch > _lastLoadOfViewModelsFromDatabase)) // batches were downloaded
                {
                    // When logged out, the list is replaced with an empty one so batches of an
                    // earlier user are not shown.
                    if (!IsLoggedIn)
                    {
                        // not logged in, do not try to load batches
                        CollectableAuditorBatchBasicInfos = new ObservableCollection<CollectableAuditorBatchBasicInfoViewModel>(new List<CollectableAuditorBatchBasicInfoViewModel>());
                    }
                    else
                    {
                        List<CollectableAuditorBatchBasicInfoViewModel> allData;
                        if (_appSession.IsInSupervisorMode)
                        {
                            // CancellationToken.None: these loads are never cancelled.
                            allData = await _localAuditorBatchRepository.GetActiveBatchInfoViewModelsAsync(CancellationToken.None);

                        }
                        else
                        {
                            allData = await _localAuditorBatchRepository.GetActiveBatchInfoViewModelsForUserAsync(_zenbeFenSettings.ActiveUserId, CancellationToken.None);
                        }

                        CollectableAuditorBatchBasicInfos = new ObservableCollection<CollectableAuditorBatchBasicInfoViewModel>(allData);

                    }
                    // Compared on the next call with the sync and batch-update times: a load at
                    // t=10 followed by a sync at t=15 makes the next call reload.
                    _lastLoadOfViewModelsFromDatabase = DateTimeOffset.Now;
                    _lastLoggedInUserFromDatabase = _zenbeFenSettings.ActiveUserId;
                    _lastLoadInSupervisorMode = _appSession.IsInSupervisorMode;
                }
            }
            finally
            {
                _reentrantLockForSyncData = false;
                IsLoadingLocalData = false;
            }
        }

        public string UserId => _zenbeFenSettings.ActiveUserId;
        /// <summary>
        /// A supervisor gets a trailing "*", so a username "x" shows as "x*".
        /// </summary>
        public string Username => (_zenbeFenSettings.ActiveUsername ?? "Guest (Anonymous)") + (_appSession.IsInSupervisorMode ? "*" : "");
        public bool IsLoggedIn => _zenbeFenSettings.IsLoggedIn;
        public bool EnableAutomaticProjectAssignment => _zenbeFenSettings.EnableAutomaticProjectAssignment;

        private readonly ITranslatorService _translatorService;
        public ProjectOverviewViewModel(ILocalAuditorBatchRepository localAuditorBatchRepository, IZenbeFenSettings zenbeFenSettings,  ISynchronizationService synchronizationService, IZenbeFenSession appSession)
        {
            _localAuditorBatchRepository = localAuditorBatchRepository;
            _zenbeFenSettings = zenbeFenSettings;
            _synchronizationService = synchronizationService;
            _appSession = appSession;
            // Resolved from the service locator at construction, so the translator must be
            // registered before this view model is built.
            _translatorService = XAppsServiceLocator.Resolve<ITranslatorService>();

            _zenbeFenSettings.PropertyChanged += ZenbeFenSettingsOnPropertyChanged;
        }

        private void ZenbeFenSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only the username and access token properties refresh the user bindings; other
            // settings changes are ignored.
            if (propertyChangedEventArgs.PropertyName == nameof(IZenbeFenSettings.ActiveUsername) ||
                propertyChangedEventArgs.PropertyName == nameof(IZenbeFenSettings.ActiveUserResourceAccessToken))
                SynchronizeCurrentUserInformation();
        }

        public void SynchronizeCurrentUserInformation()
        {
            RaisePropertyChangedByName(nameof(Username));
            RaisePropertyChangedByName(nameof(IsLoggedIn));
        }

        /// <summary>
        /// The title is always the translated "UnableToOpenBatch" text, and the reason becomes the
        /// message.
        /// </summary>
        protected virtual void RaiseDisplayAlertRequestedForUnableToOpenBatch(string reason)
        {
            string title = _translatorService.GetText("UnableToOpenBatch");
            RaiseDisplayAlertRequested(new DisplayAlertRequestedEventArgs() { Title = title, Message = reason });
        }


        protected virtual void RaiseDisplayAlertRequested(DisplayAlertRequestedEventArgs e)
        {
            DisplayAlertRequested?.Invoke(this, e);
        }
    }
}
