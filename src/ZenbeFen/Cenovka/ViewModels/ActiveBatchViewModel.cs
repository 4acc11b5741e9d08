/*
 * Holds one opened batch for the batch list and task screens: its settings, lookup lists, task
 * rows and the commands that act on them. Once the settings and lookup lists are set,
 * ResolveDependenciesAndSetAllTasks hands it the rows and the visited facing locations. AllTasks
 * is the full list in batch order; any change of the list, search term, category or
 * completed/skipped switches rebuilds FilteredTasks through IsShownInTheList, while saving a task
 * patches one row in place. Commands load a TaskViewModel through the repository and hand it to
 * the task page navigator, or complete and reopen the batch. Between tasks it keeps a snapshot of
 * the last saved task, applied to the next opened task when the copy switches are on.
 */
using System.Collections.ObjectModel;
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.Utils;
using Cenovka.Model;
using Cenovka.Utilities;
using ZenbeFen.Services;

namespace Cenovka.ViewModels
{
    /// <summary>
    /// The opened batch: its settings (copied from the batch entity by the mapper), lookup lists,
    /// the task list with its search and filters, and the services the task screens reach through
    /// it.
    /// </summary>
    public class ActiveBatchViewModel : CollectableAuditorBatchViewModelBase, ICollectableSetServerAndClientSharedConfiguration, IBatchSpecificSetServerAndClientSharedConfiguration
    {
        /// <summary>
        /// Every read and write of stored tasks and of the batch in this class goes through this
        /// repository; nothing here touches storage directly.
        /// </summary>
        private readonly ILocalAuditorBatchRepository _localAuditorBatchRepository;
        private readonly ITranslatorService _translatorService;
        private readonly IPromoTypePriceCalculation _promoTypePriceCalculation;
        private readonly ILocalMediaStorage _localMediaStorage;
        private readonly ITaskPageNavigator _taskPageNavigator;
        private readonly IZenbeFenSession _zenbeFenSession;

        /// <summary>
        /// One snapshot for the life of this view model:
        /// UpdateLastTaskDataAndFacingsToCopyBetweenTasks overwrites its parts after a save and
        /// ApplyDataCopiedFromTheLastTask reads them when the next task opens. It is never replaced
        /// as a whole.
        /// </summary>
        private readonly TaskDataAndFacingsToCopyBetweenTasks _lastTaskDataAndFacingsToCopyBetweenTasks = new();

        /// <summary>
        /// Used by the repository, which creates the view model and maps the batch entity into it.
        /// </summary>
        public ActiveBatchViewModel() : this(
            XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>(),
            XAppsServiceLocator.Resolve<ITranslatorService>(),
            XAppsServiceLocator.Resolve<IPromoTypePriceCalculation>(),
            XAppsServiceLocator.Resolve<ILocalMediaStorage>(),
            XAppsServiceLocator.Resolve<ITaskPageNavigator>(),
            XAppsServiceLocator.Resolve<IZenbeFenSession>())
        {
        }

        /// <summary>
        /// Only stores the services; batch values, lookup lists and tasks stay unset until they are
        /// assigned afterwards.
        /// </summary>
        public ActiveBatchViewModel(ILocalAuditorBatchRepository localAuditorBatchRepository, ITranslatorService translatorService,
            IPromoTypePriceCalculation promoTypePriceCalculation, ILocalMediaStorage localMediaStorage,
            ITaskPageNavigator taskPageNavigator, IZenbeFenSession zenbeFenSession)
        {
            _localAuditorBatchRepository = localAuditorBatchRepository;
            _translatorService = translatorService;
            _promoTypePriceCalculation = promoTypePriceCalculation;
            _localMediaStorage = localMediaStorage;
            _taskPageNavigator = taskPageNavigator;
            _zenbeFenSession = zenbeFenSession;
        }

        /// <summary>
        /// Raised for each warning or question of the list. Answers come back through the callback
        /// in the args, which this class never calls itself, so with no subscriber the follow-up of
        /// a question never runs.
        /// </summary>
        public event EventHandler<WarningDialogRequestedEventArgs> WarningDialogRequested;

        #region Lookup lists (set by the repository)

        public List<PromoTypeViewModel> PromoTypeViewModels { get; set; }
        public List<FacingTypeViewModel> FacingTypeViewModels { get; set; }
        /// <summary>
        /// The Original lists sit beside the working ones; this class resolves visited locations
        /// only against FacingTypeViewModels, FacingLocationViewModels, AreaNameViewModels and
        /// AreaIndexViewModels.
        /// </summary>
        public List<FacingTypeViewModel> FacingTypeOriginalViewModels { get; set; }
        public List<FacingLocationViewModel> FacingLocationViewModels { get; set; }
        public List<FacingLocationViewModel> FacingLocationOriginalViewModels { get; set; }
        public List<AreaNameViewModel> AreaNameViewModels { get; set; }
        public List<AreaNameViewModel> AreaNameOriginalViewModels { get; set; }
        public List<AreaIndexViewModel> AreaIndexViewModels { get; set; }
        public List<AreaIndexViewModel> AreaIndexOriginalViewModels { get; set; }
        public List<CountryViewModel> CountryViewModels { get; set; }
        public List<CategoryL1ViewModel> CategoryL1ViewModels { get; set; }
        /// <summary>
        /// ApplyDataCopiedFromTheLastTask looks a copied category up here by ServerId and climbs
        /// through CategoryL2 to CategoryL1 to select all three levels.
        /// </summary>
        public List<CategoryL2ViewModel> CategoryL2ViewModels { get; set; }
        public List<CategoryL3ViewModel> CategoryL3ViewModels { get; set; }
        public List<QualityCodeViewModel> QualityCodeViewModels { get; set; }
        public List<PackageTypeViewModel> PackageTypeViewModels { get; set; }
        public List<ProjectUnitViewModel> ProjectUnitViewModels { get; set; }
        public List<ModuleViewModel> ModuleViewModels { get; set; }
        public List<ProductGroupViewModel> ProductGroupViewModels { get; set; }
        public List<Characteristic1ViewModel> Characteristic1ViewModels { get; set; }
        public List<Characteristic2ViewModel> Characteristic2ViewModels { get; set; }
        public List<Characteristic3ViewModel> Characteristic3ViewModels { get; set; }
        public List<Characteristic4ViewModel> Characteristic4ViewModels { get; set; }
        public List<Characteristic5ViewModel> Characteristic5ViewModels { get; set; }
        public List<Characteristic6ViewModel> Characteristic6ViewModels { get; set; }
        public List<Characteristic7ViewModel> Characteristic7ViewModels { get; set; }
        public List<Characteristic8ViewModel> Characteristic8ViewModels { get; set; }
        public List<Characteristic9ViewModel> Characteristic9ViewModels { get; set; }
        public List<Characteristic10ViewModel> Characteristic10ViewModels { get; set; }
        /// <summary>
        /// The whole catalogue; FilterByCharacteristics narrows it and treats a null list as empty.
        /// </summary>
        public List<SearchableCatalogItemViewModel> SearchableCatalogItemViewModels { get; set; }
        public List<CustomCollectableDropdownOptionViewModel> CustomCollectableDropdown01OptionViewModels { get; set; }
        public List<CustomCollectableDropdownOptionViewModel> CustomCollectableDropdown02OptionViewModels { get; set; }
        public List<CustomCollectableDropdownOptionViewModel> CustomCollectableDropdown03OptionViewModels { get; set; }
        public List<CustomCollectableDropdownOptionViewModel> CustomCollectableDropdown04OptionViewModels { get; set; }
        public List<CustomCollectableDropdownOptionViewModel> CustomCollectableDropdown05OptionViewModels { get; set; }

        /// <summary>
        /// The L3 categories the task list can be narrowed to, the first entry standing for tasks
        /// without a category.
        /// </summary>
        public List<TaskCategoryViewModel> FilteringCategoriesL3 { get; set; }

        /// <summary>
        /// Location image per area name, area index, facing type and location already visited in
        /// this batch.
        /// </summary>
        public Dictionary<AreaNameViewModel, Dictionary<AreaIndexViewModel, Dictionary<FacingTypeViewModel, Dictionary<FacingLocationViewModel, FacingTypeFacingLocationInformation>>>> FacingLocationInformationDictionary { get; } = new();

        /// <summary>
        /// Locations per area name, area index and facing type already visited in this batch; a
        /// facing can be added from them.
        /// </summary>
        public Dictionary<AreaNameViewModel, Dictionary<AreaIndexViewModel, Dictionary<FacingTypeViewModel, List<FacingLocationViewModel>>>> VisitedFacingLocations { get; } = new();

        #endregion

        #region Session values

        /// <summary>
        /// Written into CF_CreatedBy and CF_CompletedBy by this class; while it is null those get
        /// "#N/A".
        /// </summary>
        public string ActiveUsername { get; set; }

        public string ApplicationVersion => _zenbeFenSession.Version;

        /// <summary>
        /// Both follow the session's supervisor mode at the moment they are read; no change
        /// notification is raised here when that mode changes.
        /// </summary>
        public bool DevButtonIsVisible => _zenbeFenSession.IsInSupervisorMode;

        public bool TaskIdIsVisible => _zenbeFenSession.IsInSupervisorMode;

        /// <summary>
        /// The highest collection number given to a task of this batch so far.
        /// </summary>
        public int MaxNumberOfCollectedTasks { get; set; }

        #endregion

        #region Settings derived for the task screens

        /// <summary>
        /// The second price panel wins: when it is on, IsPricePanelVisible is false whatever the
        /// single price settings say. Neither property raises a change notification of its own.
        /// </summary>
        public bool IsPricePanel2Visible => CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing == true;

        /// <summary>
        /// Example: CollectPrice true, CollectRegularPrice null and CollectIsPromo false with panel
        /// 2 off gives true; all three null gives false, since only true counts.
        /// </summary>
        public bool IsPricePanelVisible => !IsPricePanel2Visible && (CollectPrice == true || CollectRegularPrice == true || CollectIsPromo == true);

        public bool IsMinCalculatedPriceVisible => CollectPromoDetails == true;

        /// <summary>
        /// True when either category setting is exactly true; null and false both count as off.
        /// </summary>
        public bool IsCollectingCategoryWithL3HierarchyOrCollectingCategory => CollectCategoryWithL3Hierarchy == true || CollectCategory == true;

        /// <summary>
        /// Pictures can be taken unless the batch allows none per task.
        /// </summary>
        public bool CollectCustomImages => MaxNumberOfImagesPerTask != 0;

        #endregion

        #region Services for the task screens

        /// <summary>
        /// The empty-list message and the skipping indicator of this class are fetched here by key.
        /// </summary>
        public string GetText(string key)
        {
            return _translatorService.GetText(key);
        }

        /// <summary>
        /// Adds the batch's AlwaysCalculatePromoPriceBasedOnActualPrice, with null counting as
        /// false, so the task screens need not read that setting.
        /// </summary>
        public PromoTypePriceCalculationResult CalculateBestPromo(ICF_Price task, PromoTypeValues promo1Values, PromoTypeValues promo2Values, PromoTypeValues promo3Values)
        {
            return _promoTypePriceCalculation.CalculateBestPromo(task, promo1Values, promo2Values, promo3Values, AlwaysCalculatePromoPriceBasedOnActualPrice == true);
        }

        /// <summary>
        /// The target is this batch's pending-upload location, chosen by the batch Id.
        /// </summary>
        public Task MoveMediaIntoBatchMediaFolderAsync(string path)
        {
            return _localMediaStorage.MoveToPendingUploadMediaLocationAsync(path, Id);
        }

        /// <summary>
        /// Also scoped to this batch's folder by Id; the bool is whatever the storage reports.
        /// </summary>
        public Task<bool> DeleteFileFromMediaFolderIfExistsAsync(string fileName)
        {
            return _localMediaStorage.DeleteFileFromMediaFolderIfExistsAsync(Id, fileName);
        }

        /// <summary>
        /// True when the task or one of its facings differs from what is stored.
        /// </summary>
        public async Task<bool> CheckIfViewModelUpdatedSinceLodedFromLocalRepository(TaskViewModel taskViewModel)
        {
            // || short-circuits: once the task itself differs, its facings are not compared,
            // saving the second repository check.
            return await _localAuditorBatchRepository.CheckIfViewModelUpdated(taskViewModel)
                || await _localAuditorBatchRepository.CheckIfCollectableFacingViewModelUpdated(taskViewModel);
        }

        public Task<bool> ResetViewModelFromLocalRepositoryAsync(TaskViewModel taskViewModel)
        {
            return _localAuditorBatchRepository.ResetViewModelFromLocalRepositoryAsync(taskViewModel);
        }

        /// <summary>
        /// The repository decides whether anything changed before it writes; this method adds no
        /// checks of its own.
        /// </summary>
        public Task UpdateChangedTaskInLocalRepositoryAsync(TaskViewModel taskViewModel)
        {
            return _localAuditorBatchRepository.CheckAndUpdateTaskEntityFromViewModelAsync(taskViewModel);
        }

        #endregion

        #region Task list

        /// <summary>
        /// Starts empty rather than null, so the filters and ShowBatchCompletionUi work before any
        /// tasks arrive; All over an empty list is true, so the completion UI shows for a batch
        /// with no tasks.
        /// </summary>
        private List<TaskBasicInfoViewModel> _allTasks = new();
        /// <summary>
        /// Replaced by a new collection on every full refresh, but edited in place when a single
        /// row is updated.
        /// </summary>
        private ObservableCollection<TaskBasicInfoViewModel> _filteredTasks = new();
        private string _searchTerm;
        private TaskCategoryViewModel _constrainingCategory;
        private bool _isShowCompletedActive;
        private bool _isShowSkippedActive;
        private bool _isExtendedFilterActive;
        /// <summary>
        /// Null until the auditor toggles the bar; while null, the batch's HideApplicationSearchBar
        /// decides.
        /// </summary>
        private bool? _isApplicationSearchBarActive;
        private bool _isRefreshingTasks;
        private bool _isSkippingTasks;
        private string _thereIsNoItemToShowMessage;
        private string _indicatorMessage;

        /// <summary>
        /// Every task of the batch in the order the batch lists them.
        /// </summary>
        public List<TaskBasicInfoViewModel> AllTasks
        {
            get => _allTasks;
            set
            {
                // The check is by reference: assigning the same list again after changing its
                // contents raises nothing and does not refilter; call RefreshFilteredTasks in that
                // case.
                if (_allTasks == value) return;
                _allTasks = value;
                RaisePropertyChanged();
                // Refiltered after the notification so FilteredTasks always reflects the list just
                // assigned.
                RefreshFilteredTasks();
            }
        }

        /// <summary>
        /// The tasks shown: AllTasks narrowed by the category, the shown states and the search term.
        /// </summary>
        public ObservableCollection<TaskBasicInfoViewModel> FilteredTasks
        {
            get => _filteredTasks;
            set
            {
                if (_filteredTasks == value) return;
                _filteredTasks = value;
                RaisePropertyChanged();
            }
        }

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                if (_searchTerm == value) return;
                _searchTerm = value;
                RaisePropertyChanged();
                // Every change of the text refilters the whole list, so typing character by
                // character refilters on each character.
                RefreshFilteredTasks();
            }
        }

        /// <summary>
        /// Set from the category filter page; null shows tasks of every category.
        /// </summary>
        public TaskCategoryViewModel ConstrainingCategory
        {
            get => _constrainingCategory;
            set
            {
                if (_constrainingCategory == value) return;
                _constrainingCategory = value;
                RaisePropertyChanged();
                // HasConstrainingCategory is computed and has no setter, so its change is
                // announced here together with the category's.
                RaisePropertyChangedByName(nameof(HasConstrainingCategory));
                RefreshFilteredTasks();
            }
        }

        public bool HasConstrainingCategory => ConstrainingCategory != null;

        public bool IsShowCompletedActive
        {
            get => _isShowCompletedActive;
            set
            {
                if (_isShowCompletedActive == value) return;
                _isShowCompletedActive = value;
                RaisePropertyChanged();
                // Completed tasks that were not skipped appear only while this is on; see
                // IsShownInTheList.
                RefreshFilteredTasks();
            }
        }

        public bool IsShowSkippedActive
        {
            get => _isShowSkippedActive;
            set
            {
                if (_isShowSkippedActive == value) return;
                _isShowSkippedActive = value;
                RaisePropertyChanged();
                // Skipped tasks depend on this switch alone, not on IsShowCompletedActive.
                RefreshFilteredTasks();
            }
        }

        public bool IsExtendedFilterActive
        {
            get => _isExtendedFilterActive;
            set
            {
                if (_isExtendedFilterActive == value) return;
                _isExtendedFilterActive = value;
                // Only a display switch: changing it does not refilter the list.
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The search bar starts shown unless the batch hides it; the toggle button switches it.
        /// </summary>
        public bool IsApplicationSearchBarActive
        {
            // Example: HideApplicationSearchBar true and no toggle yet gives false; after one
            // toggle the stored true wins whatever the batch says.
            get => _isApplicationSearchBarActive ?? HideApplicationSearchBar != true;
            set
            {
                // Compared with the effective value, not the field, so setting the value the batch
                // default already gives stores nothing and the bar keeps following the batch.
                if (IsApplicationSearchBarActive == value) return;
                _isApplicationSearchBarActive = value;
                RaisePropertyChanged();
            }
        }

        public bool IsRefreshingTasks
        {
            get => _isRefreshingTasks;
            set
            {
                if (_isRefreshingTasks == value) return;
                _isRefreshingTasks = value;
                // SkipAllUncompletedTasksAndCompleteTheBatchAsync and RefreshFilteredTasksCommand
                // flip these two flags around their work so a bound indicator can follow.
                RaisePropertyChanged();
            }
        }

        public bool IsSkippingTasks
        {
            get => _isSkippingTasks;
            set
            {
                if (_isSkippingTasks == value) return;
                _isSkippingTasks = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shown above the list; null hides it.
        /// </summary>
        public string ThereIsNoItemToShowMessage
        {
            get => _thereIsNoItemToShowMessage;
            set
            {
                if (_thereIsNoItemToShowMessage == value) return;
                _thereIsNoItemToShowMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Holds the skipping text while SkipAllUncompletedTasksAndCompleteTheBatchAsync runs and
        /// returns to null when it ends.
        /// </summary>
        public string IndicatorMessage
        {
            get => _indicatorMessage;
            set
            {
                if (_indicatorMessage == value) return;
                _indicatorMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The search and the task menu are offered while the batch is not completed.
        /// </summary>
        public bool ShowSearchBarAndMenu => CF_CompletedAt == null;

        /// <summary>
        /// Finishing or reopening the batch is offered once no task is left to do.
        /// </summary>
        public bool ShowBatchCompletionUi => CF_CompletedAt != null || AllTasks.All(a => a.CF_CompletedAt != null);

        /// <summary>
        /// Takes the tasks loaded for the batch, the visited facing locations with their images and
        /// the highest collection number, and shows the list.
        /// </summary>
        public void ResolveDependenciesAndSetAllTasks(List<TaskBasicInfoViewModel> taskBasicInfoViewModels, List<FacingTypeLocationAndImageTuple> visitedFacingTypeLocationAndImageCollection)
        {
            // The lookup lists must already be set: each tuple is resolved against them by id, and
            // while they are null every tuple is dropped.
            foreach (var facingTypeLocationAndImageTuple in visitedFacingTypeLocationAndImageCollection)
            {
                AddToFacingLocationInformationDictionary(facingTypeLocationAndImageTuple);
            }

            // Rows get their back reference to the batch before AllTasks is assigned, so they are
            // wired when the setter refilters and publishes them.
            foreach (var taskBasicInfoViewModel in taskBasicInfoViewModels)
            {
                taskBasicInfoViewModel.ActiveBatchViewModel = this;
            }

            // Rows without a collection number count as 0, and DefaultIfEmpty keeps Max from
            // throwing on a batch with no tasks. Example: numbers 3, null and 7 give 7; no rows
            // give 0.
            MaxNumberOfCollectedTasks = taskBasicInfoViewModels.Select(a => a.CF_TaskCollectionNumber ?? 0).DefaultIfEmpty(0).Max();
            // Assigned last: the setter refilters and announces the list once everything above is
            // ready.
            AllTasks = taskBasicInfoViewModels;
        }

        /// <summary>
        /// Records a visited location with its image. Blank ids stand for the Empty area entries; a
        /// tuple whose entries are not in the batch's lists is left out.
        /// </summary>
        private void AddToFacingLocationInformationDictionary(FacingTypeLocationAndImageTuple facingTypeLocationAndImageTuple)
        {
            // A blank id means the Empty entry and is not looked up; a non-blank id missing from
            // the list, or a list still null, gives null and drops the tuple below.
            var areaName = string.IsNullOrWhiteSpace(facingTypeLocationAndImageTuple.ProjectAreaNameId)
                ? AreaNameViewModel.Empty
                : AreaNameViewModels?.Find(a => a.ServerId == facingTypeLocationAndImageTuple.ProjectAreaNameId);
            var areaIndex = string.IsNullOrWhiteSpace(facingTypeLocationAndImageTuple.ProjectAreaIndexId)
                ? AreaIndexViewModel.Empty
                : AreaIndexViewModels?.Find(a => a.ServerId == facingTypeLocationAndImageTuple.ProjectAreaIndexId);
            // Facing type and location have no Empty fallback: both must be found by ServerId.
            var facingType = FacingTypeViewModels?.Find(a => a.ServerId == facingTypeLocationAndImageTuple.ProjectFacingTypeId);
            var facingLocation = FacingLocationViewModels?.Find(a => a.ServerId == facingTypeLocationAndImageTuple.ProjectFacingLocationId);

            // Example: a blank area name with an area index id absent from AreaIndexViewModels
            // yields areaIndex null, so nothing is recorded for that tuple.
            if (areaName == null || areaIndex == null || facingType == null || facingLocation == null)
                return;

            // Both dictionaries are filled under the same four keys, so a location found among the
            // visited ones can be looked up for its image.
            FacingEx.AddToVisitedLocationDictionary(VisitedFacingLocations, areaName, areaIndex, facingType, facingLocation);
            FacingEx.AddToFacingLocationInformationDictionary(FacingLocationInformationDictionary, areaName, areaIndex, facingType, facingLocation,
                facingTypeLocationAndImageTuple.CF_LocationMandatoryImageFileName, true);
        }

        /// <summary>
        /// Incomplete tasks are always listed, completed and skipped ones only when their switch is
        /// on. Every search token must be found in the task's text or EAN tokens.
        /// </summary>
        private bool IsShownInTheList(TaskBasicInfoViewModel task, string[] searchTokens)
        {
            // With the empty-category marker, only tasks with a blank SkuCategoryL3 pass;
            // otherwise SkuCategoryL3 must equal the category's display name exactly, as == on
            // strings is ordinal and case-sensitive.
            if (ConstrainingCategory != null)
            {
                var isInCategory = ConstrainingCategory.HasEmptyCategoricFilteringValue
                    ? string.IsNullOrWhiteSpace(task.SkuCategoryL3)
                    : task.SkuCategoryL3 == ConstrainingCategory.CategoryDisplayName;
                if (!isInCategory)
                    return false;
            }

            // Example: completed and skipped with IsShowSkippedActive off is hidden even when
            // IsShowCompletedActive is on; completed, not skipped, with IsShowCompletedActive on
            // goes on to the search check.
            if (task.CF_CompletedAt != null)
            {
                if (task.CF_WasSkipped == true ? !IsShowSkippedActive : !IsShowCompletedActive)
                    return false;
            }

            // All over no tokens is true, so when the tokenizer returns none every task that
            // passed the checks above is shown. Text tokens match by substring, EAN tokens through
            // IsEanMatch.
            return searchTokens.All(searchToken =>
                task.SearchableTextTokens.Any(a => a.Contains(searchToken))
                || task.SearchableEanTokens.Any(a => IsEanMatch(a, searchToken)));
        }

        /// <summary>
        /// Leading zeros never count; with MatchOnlyExactEAN the whole EAN must match, otherwise a
        /// part of it is enough.
        /// </summary>
        private bool IsEanMatch(string eanToken, string searchToken)
        {
            // Both sides lose leading zeros so padded codes still meet: token "0012345" and search
            // "12345" both become "12345". A search of only zeros trims to an empty text, which
            // Contains finds in every EAN.
            var ean = eanToken.TrimStart('0');
            var searchedEan = searchToken.Trim().TrimStart('0');
            // Null MatchOnlyExactEAN counts as partial matching: with it off, "234" matches
            // "12345"; with it true only "12345" does.
            return MatchOnlyExactEAN == true ? ean == searchedEan : ean.Contains(searchedEan);
        }

        public void RefreshFilteredTasks()
        {
            // Tokenized once per refresh rather than once per task; the exact-EAN setting is
            // passed to the tokenizer as well.
            var searchTokens = SearchTerm.TokenizeStringToUpperCaseOrEmptyDefault(MatchOnlyExactEAN);
            // A new collection every time, so the setter's reference check always raises
            // PropertyChanged and bound lists take the new one.
            FilteredTasks = new ObservableCollection<TaskBasicInfoViewModel>(AllTasks.Where(a => IsShownInTheList(a, searchTokens)));
            // Set on every refresh and cleared with null as soon as at least one task is shown.
            ThereIsNoItemToShowMessage = FilteredTasks.Count == 0 ? GetText("ThereIsNoItem") : null;
            // ShowBatchCompletionUi is computed from AllTasks, so it is announced again here in
            // case task completion changed.
            RaisePropertyChangedByName(nameof(ShowBatchCompletionUi));
        }

        /// <summary>
        /// Brings the list row of a saved task up to date: a task created in the app joins the list,
        /// and a row that no longer passes the filters leaves the shown list.
        /// </summary>
        public void UpdateTaskBasicInfoViewModelAndRemoveFromFilteredIfNeeded(TaskViewModel taskViewModel)
        {
            // The row the task was opened from is preferred; only when the view model returns none
            // is the row searched by Id. Neither found means the task has no row and nothing is
            // updated.
            var task = taskViewModel.GetOriginalTaskBasicInfo() ?? AllTasks.FirstOrDefault(a => a.Id == taskViewModel.Id);
            if (task == null)
                return;

            // Only the fields the row shows, filters or searches by are copied; all other task
            // values stay in the task view model.
            task.CF_CompletedAt = taskViewModel.CF_CompletedAt;
            task.CF_CompletedBy = taskViewModel.CF_CompletedBy;
            task.CF_WasSkipped = taskViewModel.CF_WasSkipped;
            task.CF_IsPromoPrice = taskViewModel.CF_IsPromoPrice;
            task.CF_TaskCollectionNumber = taskViewModel.CF_TaskCollectionNumber;
            task.CF_EAN = taskViewModel.CF_EAN;
            task.CF_Description = taskViewModel.CF_Description;
            task.SkuDescription = taskViewModel.SkuDescription;
            task.SkuPrimaryEan = taskViewModel.SkuPrimaryEan;
            task.SkuSupplierName = taskViewModel.SkuSupplierName;
            task.SkuVolume = taskViewModel.SkuVolume;
            // Example: number 4 with IsUsingTaskCollectionNumber true shows the number; a number
            // of 0 or null, or the setting null or false, hides it.
            task.IsTaskCollectionNumberVisible = task.CF_TaskCollectionNumber > 0 && IsUsingTaskCollectionNumber == true;
            // Recalculated after the copy so the row's derived values follow the fields just
            // written.
            task.RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated();

            // Added to the list object directly, not through the AllTasks setter, so no full
            // refilter runs; a new row lands at the end of AllTasks and, below, at the end of
            // FilteredTasks.
            if (!AllTasks.Contains(task))
                AllTasks.Add(task);

            // Only this row is checked against the current filters: a task completed with
            // IsShowCompletedActive off leaves the shown list at once, while other rows keep their
            // places.
            var isShown = IsShownInTheList(task, SearchTerm.TokenizeStringToUpperCaseOrEmptyDefault(MatchOnlyExactEAN));
            if (!isShown)
                FilteredTasks.Remove(task);
            else if (!FilteredTasks.Contains(task))
                FilteredTasks.Add(task);

            // Kept in step as in RefreshFilteredTasks, since the in-place edit can empty or refill
            // the shown list.
            ThereIsNoItemToShowMessage = FilteredTasks.Count == 0 ? GetText("ThereIsNoItem") : null;
            RaisePropertyChangedByName(nameof(ShowBatchCompletionUi));
        }

        /// <summary>
        /// The first incomplete task after the given one that the list shows; null when none is
        /// left. The order is the batch's, so a task already taken off the shown list still marks
        /// the place.
        /// </summary>
        public string GetNextTaskViewModelIdInCurrentSearch(string id)
        {
            // FindIndex gives -1 for an unknown id, so Skip(0) searches from the first task.
            // Example: rows A, B, C, D, all shown, C completed: from B the result is D's Id.
            var index = AllTasks.FindIndex(a => a.Id == id);
            // A hash set makes each membership test constant time instead of scanning
            // FilteredTasks for every candidate.
            var shownTasks = FilteredTasks.ToHashSet();
            return AllTasks.Skip(index + 1)
                .FirstOrDefault(a => a.CF_CompletedAt == null && shownTasks.Contains(a))?.Id;
        }

        /// <summary>
        /// Opens the task with the EAN, or a new free item with it when the batch collects free
        /// items. Otherwise returns false with the message to show in the list.
        /// </summary>
        public async Task<(bool, string)> OpenOrCreateTaskWithEan(string ean)
        {
            // Spaces and leading zeros are stripped from the scanned code, and leading zeros from
            // the row tokens; the match here is always exact whatever MatchOnlyExactEAN says, and
            // the first match in batch order wins.
            var searchedEan = ean.Trim().TrimStart('0');
            var task = AllTasks.FirstOrDefault(a => a.SearchableEanTokens.Any(eanToken => eanToken.TrimStart('0') == searchedEan));
            if (task != null)
            {
                // Goes through the command, so the row is found by Id and opened with the
                // copy-over, exactly as when a row is tapped.
                await OpenTaskCommand.ExecuteAsync(task.Id);
                return (true, "");
            }

            if (EnableFreeItemCollection)
            {
                // The scanned text as given becomes the new item's EAN, and no confirmation is
                // asked, unlike AddNewTaskCommand.
                await CreateAndOpenFreeItemAsync(ean, null);
                return (true, "");
            }

            // Nothing is opened; the message is returned for the caller to show.
            return (false, GetText("ThereIsNoItem"));
        }

        #endregion

        #region Commands of the batch page

        /// <summary>
        /// Commands are created on first read and reused, so RaiseCanExecuteChanged reaches the
        /// same instance the UI is bound to.
        /// </summary>
        private AsyncCommand _openTask;
        private AsyncCommand _addNewTask;
        private AsyncCommand _tryToCompleteItem;
        private AsyncCommand _tryToSkipItem;
        private AsyncCommand _tryMarkBatchAsCompleted;
        private AsyncCommand _markBatchAsIncompleted;
        private SyncCommand _refreshFilteredTasks;
        private SyncCommand _removeFilter;
        private SyncCommand _toggleApplicationSearchBar;
        private SyncCommand _toggleExtendedFilter;

        /// <summary>
        /// The parameter is the task id. The task is loaded, gets what is copied from the last
        /// task, and is shown on the task page.
        /// </summary>
        public AsyncCommand OpenTaskCommand => _openTask ??= new AsyncCommand(DoOpenTaskAsync);

        private async Task DoOpenTaskAsync(object parameter, CancellationToken cancellationToken)
        {
            var taskId = parameter as string;
            var task = AllTasks.FirstOrDefault(a => a.Id == taskId);
            // A parameter that is not a string, or an id not in AllTasks, does nothing.
            if (task == null)
                return;

            await OpenTaskAsync(task, cancellationToken);
        }

        /// <summary>
        /// Each path that opens, completes or skips a row loads a fresh TaskViewModel through the
        /// repository with this batch as its context.
        /// </summary>
        private async Task<TaskViewModel> LoadTaskAsync(TaskBasicInfoViewModel task, CancellationToken cancellationToken)
        {
            return await _localAuditorBatchRepository.GetTaskViewModelAsync(task, this, cancellationToken);
        }

        private async Task OpenTaskAsync(TaskBasicInfoViewModel task, CancellationToken cancellationToken)
        {
            var taskViewModel = await LoadTaskAsync(task, cancellationToken);
            // The copy-over comes after loading and before binding, so the page opens already
            // showing the carried values.
            ApplyDataCopiedFromTheLastTask(taskViewModel);
            await _taskPageNavigator.CreateTaskPageIfItDoesNotExistAndThenBindOpenAsync(taskViewModel, task.Id);
        }

        /// <summary>
        /// Adds a free item from the search text: digits are taken as its EAN, other text as its
        /// description. Asks first, and asks for the text when there is none.
        /// </summary>
        public AsyncCommand AddNewTaskCommand => _addNewTask ??= new AsyncCommand(DoAddNewTaskAsync, _ => EnableFreeItemCollection);

        private Task DoAddNewTaskAsync(object parameter, CancellationToken cancellationToken)
        {
            // Trimmed before both the blank check and the digit test, so " 123 " is taken as the
            // EAN "123".
            var searchTerm = SearchTerm?.Trim();
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                RaiseWarningDialogRequested(new WarningDialogRequestedEventArgs("FreeItemHeader", "YouNeedToTypeInEANorProductName", null, "Ok"));
                return Task.CompletedTask;
            }

            // Example: "8590001" becomes an EAN; "859 milk" or "12-3" becomes a description
            // because a space or dash is not a digit.
            var isEan = searchTerm.All(char.IsDigit);
            // Nothing is created until the auditor confirms; creation then starts from the dialog
            // callback, and this command has already finished by then.
            RaiseWarningDialogRequested(new WarningDialogRequestedEventArgs("FreeItemHeader", "AddNewItemWarning",
                confirmed =>
                {
                    if (confirmed)
                        ContinueAfterDialog(() => CreateAndOpenFreeItemAsync(isEan ? searchTerm : null, isEan ? null : searchTerm));
                },
                "Yes", "No"));
            return Task.CompletedTask;
        }

        /// <summary>
        /// A free item gets a local id ("lgid:" and a new Guid) and is stored when it is saved; it
        /// joins the list then.
        /// </summary>
        private async Task CreateAndOpenFreeItemAsync(string ean, string description)
        {
            // The same Guid goes into the row Id after the prefix and into
            // CF_CreatedByAuditorAppTaskGuid, tying the local row to the task it creates.
            var localId = Guid.NewGuid();
            // The row carries only creation data; CF_CompletedAt stays unset, so the copy-over
            // below applies to it.
            var task = new TaskBasicInfoViewModel
            {
                Id = CollectableTaskEntity.LocalGeneratedIdPrefix + localId,
                AuditorBatchId = Id,
                CF_IsCreatedByAuditorApp = true,
                CF_CreatedBy = ActiveUsername ?? "#N/A",
                CF_CreatedAt = DateTimeOffset.Now,
                CF_EAN = ean,
                CF_Description = description,
                ActiveBatchViewModel = this
            };
            // Recalculated before loading so the derived values match the EAN or description just
            // set when the repository builds the task from the row.
            task.RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated();

            // CancellationToken.None, since this can run from a dialog callback that has no token
            // to pass on.
            var taskViewModel = await LoadTaskAsync(task, CancellationToken.None);
            taskViewModel.CF_CreatedByAuditorAppTaskGuid = localId.ToString();
            ApplyDataCopiedFromTheLastTask(taskViewModel);
            await _taskPageNavigator.CreateTaskPageIfItDoesNotExistAndThenBindOpenAsync(taskViewModel, task.Id);
        }

        /// <summary>
        /// The parameter is the swiped row. A task whose data already passes validation is completed
        /// at once; otherwise it is opened to be filled in.
        /// </summary>
        public AsyncCommand TryToCompleteItemCommand => _tryToCompleteItem ??= new AsyncCommand(DoTryToCompleteItemAsync);

        private async Task DoTryToCompleteItemAsync(object parameter, CancellationToken cancellationToken)
        {
            if (parameter is not TaskBasicInfoViewModel task)
                return;

            // The state is recalculated before IsValid is read, so the choice rests on current
            // values rather than a stale flag.
            var taskViewModel = await LoadTaskAsync(task, cancellationToken);
            taskViewModel.RecalculateState();
            if (taskViewModel.IsValid)
            {
                await taskViewModel.ConfirmAllDataAndMarkAsCompleted(false, null);
            }
            else
            {
                // Only the path that opens the task gets the copy-over; a task completed directly
                // keeps its own data untouched.
                ApplyDataCopiedFromTheLastTask(taskViewModel);
                await _taskPageNavigator.CreateTaskPageIfItDoesNotExistAndThenBindOpenAsync(taskViewModel, task.Id);
            }
        }

        /// <summary>
        /// The parameter is the swiped row. A skipped task is not skipped again; skipping a task
        /// that holds collected data asks first when the batch requires it.
        /// </summary>
        public AsyncCommand TryToSkipItemCommand => _tryToSkipItem ??= new AsyncCommand(DoTryToSkipItemAsync);

        private async Task DoTryToSkipItemAsync(object parameter, CancellationToken cancellationToken)
        {
            if (parameter is not TaskBasicInfoViewModel task)
                return;

            // Checked before the confirmation below, so an already skipped task is refused without
            // ever reaching that dialog.
            if (task.CF_CompletedAt != null && task.CF_WasSkipped == true)
            {
                RaiseWarningDialogRequested(new WarningDialogRequestedEventArgs("Skipped", "AlreadySkipped", null, "Ok"));
                return;
            }

            // Only a completed task counts as holding data here. Example: completed, not skipped,
            // setting true asks first; setting null or false, or a task not completed, skips at
            // once.
            if (task.CF_CompletedAt != null && RequireConfirmationToSkipTheTaskWithData == true)
            {
                RaiseWarningDialogRequested(new WarningDialogRequestedEventArgs("Sure", "SkipTheTaskWithData",
                    confirmed =>
                    {
                        if (confirmed)
                            ContinueAfterDialog(() => SkipTaskAsync(task, CancellationToken.None));
                    },
                    "Yes", "No"));
                return;
            }

            await SkipTaskAsync(task, cancellationToken);
        }

        private async Task SkipTaskAsync(TaskBasicInfoViewModel task, CancellationToken cancellationToken)
        {
            var taskViewModel = await LoadTaskAsync(task, cancellationToken);
            // Skipping runs through the task view model's own SkipCommand, so it follows the same
            // path as skipping from the task itself.
            await taskViewModel.SkipCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Completes the batch when no task is left to do; otherwise tells the auditor so.
        /// </summary>
        public AsyncCommand TryMarkBatchAsCompletedCommand => _tryMarkBatchAsCompleted ??= new AsyncCommand(DoTryMarkBatchAsCompletedAsync, _ => CF_CompletedAt == null);

        private async Task DoTryMarkBatchAsCompletedAsync(object parameter, CancellationToken cancellationToken)
        {
            // Any open task blocks completion; with no tasks at all Any is false and the batch can
            // be completed.
            if (AllTasks.Any(a => a.CF_CompletedAt == null))
            {
                RaiseWarningDialogRequested(new WarningDialogRequestedEventArgs("UnableToMarkYourWorkAsCompleted", "ThereAreMoreTasks", null, "Ok"));
                return;
            }

            // Stored first, then the thank-you dialog; a failing store throws before the dialog is
            // raised.
            await SetBatchCompletionAsync(DateTimeOffset.Now, ActiveUsername ?? "#N/A", cancellationToken);
            RaiseWarningDialogRequested(new WarningDialogRequestedEventArgs("Completed", "ThankYouPleasSync", null, "Ok"));
        }

        /// <summary>
        /// Reopening clears both completion values, and the command is offered only while the batch
        /// is completed.
        /// </summary>
        public AsyncCommand MarkBatchAsIncompletedCommand => _markBatchAsIncompleted ??= new AsyncCommand(
            (parameter, cancellationToken) => SetBatchCompletionAsync(null, null, cancellationToken), _ => CF_CompletedAt != null);

        /// <summary>
        /// Stores the batch's completion (or its reopening) as a change waiting for upload.
        /// </summary>
        private async Task SetBatchCompletionAsync(DateTimeOffset? completedAt, string completedBy, CancellationToken cancellationToken)
        {
            // Set before storing so the repository writes the new state; the view is notified only
            // after the write has finished.
            CF_CompletedAt = completedAt;
            CF_CompletedBy = completedBy;
            // The batch now waits for upload again, so both upload ticks are hidden until the next
            // sync.
            WasChangedSinceLastUpload = true;
            ShowSyncedBatchTick = false;
            ShowTickAndImagesNotUploaded = false;

            await _localAuditorBatchRepository.CheckAndUpdateBatchEntityFromViewModelAsync(this, cancellationToken);

            RaisePropertyChangedByName(nameof(CF_CompletedAt));
            RaisePropertyChangedByName(nameof(WasChangedSinceLastUpload));
            RaisePropertyChangedByName(nameof(ShowSyncedBatchTick));
            RaisePropertyChangedByName(nameof(ShowTickAndImagesNotUploaded));
            RaisePropertyChangedByName(nameof(ShowSearchBarAndMenu));
            RaisePropertyChangedByName(nameof(ShowBatchCompletionUi));
            // Both commands' CanExecute read CF_CompletedAt, so both are refreshed to swap which
            // one is offered.
            TryMarkBatchAsCompletedCommand.RaiseCanExecuteChanged(this);
            MarkBatchAsIncompletedCommand.RaiseCanExecuteChanged(this);
        }

        public SyncCommand RefreshFilteredTasksCommand => _refreshFilteredTasks ??= new SyncCommand(() =>
        {
            // The flag goes true and back false within this one synchronous call, ending any
            // refresh indicator bound to it once the list is rebuilt.
            IsRefreshingTasks = true;
            RefreshFilteredTasks();
            IsRefreshingTasks = false;
        }, null);

        /// <summary>
        /// Goes through the setter, so the list refilters and HasConstrainingCategory is announced.
        /// </summary>
        public SyncCommand RemoveFilterCommand => _removeFilter ??= new SyncCommand(() => ConstrainingCategory = null, null);

        /// <summary>
        /// Reads the effective value, so the first toggle flips whatever the batch default
        /// currently shows.
        /// </summary>
        public SyncCommand ToggleApplicationSearchBarCommand => _toggleApplicationSearchBar ??= new SyncCommand(() => IsApplicationSearchBarActive = !IsApplicationSearchBarActive, null);

        public SyncCommand ToggleExtendedFilterCommand => _toggleExtendedFilter ??= new SyncCommand(() => IsExtendedFilterActive = !IsExtendedFilterActive, null);

        /// <summary>
        /// Marks every completed task of the batch for upload again.
        /// </summary>
        public Task ForceAllItemsToBeSynchronizedAsync()
        {
            return _localAuditorBatchRepository.ForceAllItemsToBeSynchronizedForCurrentBatch(this);
        }

        /// <summary>
        /// Skips every task not done yet and completes the batch; the list shows the indicator
        /// meanwhile.
        /// </summary>
        public async Task SkipAllUncompletedTasksAndCompleteTheBatchAsync()
        {
            // The indicator is shown before the repository call and cleared in finally, even when
            // a step throws.
            IndicatorMessage = GetText("SkippingTasks");
            IsSkippingTasks = true;
            try
            {
                // The stored tasks are updated first; the loop below brings the rows already in
                // memory to the same state without reloading them.
                await _localAuditorBatchRepository.SkipAllUncompletedTasksAndCompleteTheBatch(this);

                // Only rows still open are touched; rows completed earlier keep their own
                // completion data and skipped flag.
                foreach (var task in AllTasks.Where(a => a.CF_CompletedAt == null))
                {
                    task.CF_CompletedAt = DateTimeOffset.Now;
                    task.CF_CompletedBy = ActiveUsername ?? "#N/A";
                    task.CF_WasSkipped = true;
                    task.RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated();
                }
                // One full refilter after the loop, so the newly skipped rows stay or leave by
                // IsShowSkippedActive.
                RefreshFilteredTasks();

                // The batch completion is stored after the tasks, with CancellationToken.None so
                // it is not cut short halfway.
                await SetBatchCompletionAsync(DateTimeOffset.Now, ActiveUsername ?? "#N/A", CancellationToken.None);
            }
            finally
            {
                IsSkippingTasks = false;
                IndicatorMessage = null;
            }
        }

        private void RaiseWarningDialogRequested(WarningDialogRequestedEventArgs e)
        {
            // Without a subscriber the request is dropped silently.
            WarningDialogRequested?.Invoke(this, e);
        }

        /// <summary>
        /// Runs what a dialog answer starts; nobody awaits it, so a failure is logged.
        /// </summary>
        private static async void ContinueAfterDialog(Func<Task> continuation)
        {
            // An async void method cannot be awaited, so an exception would have no caller to
            // reach; it is caught and logged here instead.
            try
            {
                await continuation();
            }
            catch (Exception ex)
            {
                XAppsServiceLocator.Log.Error($"{nameof(ActiveBatchViewModel)} - continuation after dialog failed: {ex}");
            }
        }

        #endregion

        #region Searchable catalogue

        /// <summary>
        /// Both catalogue lists start empty so bindings have a list before the first filter runs.
        /// </summary>
        private List<SearchableCatalogItemViewModel> _filtersAppliedSearchableCatalogItemViewModels = new();
        private List<SearchableCatalogItemViewModel> _filteredSearchableCatalogItems = new();
        /// <summary>
        /// These option lists are only stored and announced here; nothing in this class assigns or
        /// narrows them.
        /// </summary>
        private List<ModuleViewModel> _filteredModuleViewModels;
        private List<ProductGroupViewModel> _filteredProductGroupViewModels;
        private List<Characteristic1ViewModel> _filteredCharacteristic1ViewModels;
        private List<Characteristic2ViewModel> _filteredCharacteristic2ViewModels;
        private List<Characteristic3ViewModel> _filteredCharacteristic3ViewModels;
        private List<Characteristic4ViewModel> _filteredCharacteristic4ViewModels;
        private List<Characteristic5ViewModel> _filteredCharacteristic5ViewModels;
        private List<Characteristic6ViewModel> _filteredCharacteristic6ViewModels;
        private List<Characteristic7ViewModel> _filteredCharacteristic7ViewModels;
        private List<Characteristic8ViewModel> _filteredCharacteristic8ViewModels;
        private List<Characteristic9ViewModel> _filteredCharacteristic9ViewModels;
        private List<Characteristic10ViewModel> _filteredCharacteristic10ViewModels;

        /// <summary>
        /// Page sizes offered for the catalogue list; the first is the default.
        /// </summary>
        public List<PaginationParameter> PaginationParameters { get; } = new()
        {
            new PaginationParameter { ItemsCount = "20" },
            new PaginationParameter { ItemsCount = "50" },
            new PaginationParameter { ItemsCount = "100" }
        };

        /// <summary>
        /// Every catalogue item passing the chosen filters.
        /// </summary>
        public List<SearchableCatalogItemViewModel> FiltersAppliedSearchableCatalogItemViewModels
        {
            get => _filtersAppliedSearchableCatalogItemViewModels;
            // Only FilterByCharacteristics replaces these lists, and each replacement raises
            // PropertyChanged with no equality check.
            private set { _filtersAppliedSearchableCatalogItemViewModels = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The first page of FiltersAppliedSearchableCatalogItemViewModels.
        /// </summary>
        public List<SearchableCatalogItemViewModel> FilteredSearchableCatalogItems
        {
            get => _filteredSearchableCatalogItems;
            private set { _filteredSearchableCatalogItems = value; RaisePropertyChanged(); }
        }

        public List<ModuleViewModel> FilteredModuleViewModels { get => _filteredModuleViewModels; set { _filteredModuleViewModels = value; RaisePropertyChanged(); } }
        public List<ProductGroupViewModel> FilteredProductGroupViewModels { get => _filteredProductGroupViewModels; set { _filteredProductGroupViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic1ViewModel> FilteredCharacteristic1ViewModels { get => _filteredCharacteristic1ViewModels; set { _filteredCharacteristic1ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic2ViewModel> FilteredCharacteristic2ViewModels { get => _filteredCharacteristic2ViewModels; set { _filteredCharacteristic2ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic3ViewModel> FilteredCharacteristic3ViewModels { get => _filteredCharacteristic3ViewModels; set { _filteredCharacteristic3ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic4ViewModel> FilteredCharacteristic4ViewModels { get => _filteredCharacteristic4ViewModels; set { _filteredCharacteristic4ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic5ViewModel> FilteredCharacteristic5ViewModels { get => _filteredCharacteristic5ViewModels; set { _filteredCharacteristic5ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic6ViewModel> FilteredCharacteristic6ViewModels { get => _filteredCharacteristic6ViewModels; set { _filteredCharacteristic6ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic7ViewModel> FilteredCharacteristic7ViewModels { get => _filteredCharacteristic7ViewModels; set { _filteredCharacteristic7ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic8ViewModel> FilteredCharacteristic8ViewModels { get => _filteredCharacteristic8ViewModels; set { _filteredCharacteristic8ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic9ViewModel> FilteredCharacteristic9ViewModels { get => _filteredCharacteristic9ViewModels; set { _filteredCharacteristic9ViewModels = value; RaisePropertyChanged(); } }
        public List<Characteristic10ViewModel> FilteredCharacteristic10ViewModels { get => _filteredCharacteristic10ViewModels; set { _filteredCharacteristic10ViewModels = value; RaisePropertyChanged(); } }

        /// <summary>
        /// Clears the filters: every catalogue item passes and its first page is listed.
        /// </summary>
        public void SetDefaultSearchableCatalogItems(int itemsCount)
        {
            // Every filter is null and the count travels as text, e.g. 20 becomes "20", which
            // FilterByCharacteristics parses back.
            FilterByCharacteristics(null, null, null, null, null, null, null, null, null, null, null, null, itemsCount.ToString());
        }

        /// <summary>
        /// A null label does not filter.
        /// </summary>
        public void FilterByCharacteristics(string characteristic1, string characteristic2, string characteristic3, string characteristic4,
            string characteristic5, string characteristic6, string characteristic7, string characteristic8, string characteristic9,
            string characteristic10, string module, string productGroup, string itemsCount)
        {
            // A null catalogue counts as empty; a null filter passes every item, while a non-null
            // one must equal the item's value exactly, compared ordinally and case-sensitively.
            var items = (SearchableCatalogItemViewModels ?? new List<SearchableCatalogItemViewModel>())
                .Where(a => (characteristic1 == null || a.Characteristic1 == characteristic1)
                            && (characteristic2 == null || a.Characteristic2 == characteristic2)
                            && (characteristic3 == null || a.Characteristic3 == characteristic3)
                            && (characteristic4 == null || a.Characteristic4 == characteristic4)
                            && (characteristic5 == null || a.Characteristic5 == characteristic5)
                            && (characteristic6 == null || a.Characteristic6 == characteristic6)
                            && (characteristic7 == null || a.Characteristic7 == characteristic7)
                            && (characteristic8 == null || a.Characteristic8 == characteristic8)
                            && (characteristic9 == null || a.Characteristic9 == characteristic9)
                            && (characteristic10 == null || a.Characteristic10 == characteristic10)
                            && (module == null || a.Module == module)
                            && (productGroup == null || a.ProductGroup == productGroup))
                .ToList();

            FiltersAppliedSearchableCatalogItemViewModels = items;
            // itemsCount must be decimal integer text, as in PaginationParameters, or int.Parse
            // throws. Take past the end returns the whole list: 20 of 12 items gives 12.
            FilteredSearchableCatalogItems = items.Take(int.Parse(itemsCount)).ToList();

        }

        #endregion

        #region Copying between tasks

        private bool _isCopyingValuesToTheNextTask;
        /// <summary>
        /// Null until the auditor switches it; until then the batch default decides.
        /// </summary>
        private bool? _isCopyingCategoriesToTheNextTask;

        public bool IsCopyingValuesToTheNextTask
        {
            get => _isCopyingValuesToTheNextTask;
            set
            {
                if (_isCopyingValuesToTheNextTask == value) return;
                _isCopyingValuesToTheNextTask = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as the batch's TurnOnCopyCategoriesByDefault until the auditor switches it.
        /// </summary>
        public bool IsCopyingCategoriesToTheNextTask
        {
            get => _isCopyingCategoriesToTheNextTask ?? TurnOnCopyCategoriesByDefault == true;
            set
            {
                // Compared with the effective value, so confirming the default stores nothing and
                // the batch setting keeps deciding.
                if (IsCopyingCategoriesToTheNextTask == value) return;
                _isCopyingCategoriesToTheNextTask = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Plain auto-properties: unlike the two switches above, these raise no change
        /// notification.
        /// </summary>
        public bool IsCopyingFacingsToTheNextTask { get; set; }

        public bool IsCopyingChosenFiltersToTheNextTask { get; set; }

        /// <summary>
        /// Keeps what the task just saved offers to the next one: its values, the facing just
        /// collected and the catalogue filters. The facing's location image is remembered for the
        /// batch.
        /// </summary>
        public void UpdateLastTaskDataAndFacingsToCopyBetweenTasks(TaskViewModel taskViewModel, FacingTypeLocationAndImageTuple justCollectedFacingTypeLocationAndImageTuple)
        {
            // Values and categories are always stored, whatever the switches say; the switches are
            // read only when the next task opens, so turning one on later still carries the last
            // saved data.
            CopyTaskData(taskViewModel, _lastTaskDataAndFacingsToCopyBetweenTasks.TaskViewModelDataToCopy, CopiedTaskValues.Concat(CategoryTaskValues));

            // A tuple with no facing type leaves the previous facing in the snapshot, so the next
            // task can still get the last real facing.
            if (!string.IsNullOrWhiteSpace(justCollectedFacingTypeLocationAndImageTuple?.ProjectFacingTypeId))
            {
                _lastTaskDataAndFacingsToCopyBetweenTasks.FacingTypeLocationAndImageTuple = justCollectedFacingTypeLocationAndImageTuple;
                // The new location also joins this batch's visited dictionaries, under the same
                // lookups as at load time.
                AddToFacingLocationInformationDictionary(justCollectedFacingTypeLocationAndImageTuple);
            }

            // The filter selections are always overwritten, nulls included.
            var filters = _lastTaskDataAndFacingsToCopyBetweenTasks.SelectedSearchableCatalogItemFilters;
            filters.SelectedModule = taskViewModel.SelectedModule;
            filters.SelectedProductGroup = taskViewModel.SelectedProductGroup;
            filters.SelectedCharacteristic1 = taskViewModel.SelectedCharacteristic1;
            filters.SelectedCharacteristic2 = taskViewModel.SelectedCharacteristic2;
            filters.SelectedCharacteristic3 = taskViewModel.SelectedCharacteristic3;
            filters.SelectedCharacteristic4 = taskViewModel.SelectedCharacteristic4;
            filters.SelectedCharacteristic5 = taskViewModel.SelectedCharacteristic5;
            filters.SelectedCharacteristic6 = taskViewModel.SelectedCharacteristic6;
            filters.SelectedCharacteristic7 = taskViewModel.SelectedCharacteristic7;
            filters.SelectedCharacteristic8 = taskViewModel.SelectedCharacteristic8;
            filters.SelectedCharacteristic9 = taskViewModel.SelectedCharacteristic9;
            filters.SelectedCharacteristic10 = taskViewModel.SelectedCharacteristic10;
        }

        /// <summary>
        /// Values the task itself is identified by, or that belong to it alone, are not carried over.
        /// </summary>
        private static readonly string[] NotCopiedTaskValues =
        {
            nameof(TaskViewModelDataToCopy.CF_EAN), nameof(TaskViewModelDataToCopy.CF_Description), nameof(TaskViewModelDataToCopy.CF_WasSkipped),
            nameof(TaskViewModelDataToCopy.CF_IsSubstitute), nameof(TaskViewModelDataToCopy.CF_IsCreatedByAuditorApp),
            nameof(TaskViewModelDataToCopy.CF_CreatedByAuditorAppTaskGuid), nameof(TaskViewModelDataToCopy.CF_TaskCollectionNumber),
            nameof(TaskViewModelDataToCopy.CF_SearchableCatalogItemId), nameof(TaskViewModelDataToCopy.L3CategoryId), nameof(TaskViewModelDataToCopy.CF_MandatoryImageFileName),
            nameof(TaskViewModelDataToCopy.CF_ImageFileName01), nameof(TaskViewModelDataToCopy.CF_ImageFileName02),
            nameof(TaskViewModelDataToCopy.CF_ImageFileName03), nameof(TaskViewModelDataToCopy.CF_ImageFileName04),
            nameof(TaskViewModelDataToCopy.CF_ImageFileName05), nameof(TaskViewModelDataToCopy.CF_ImageFileName06),
            nameof(TaskViewModelDataToCopy.CF_ImageFileName07), nameof(TaskViewModelDataToCopy.CF_ImageFileName08),
            nameof(TaskViewModelDataToCopy.CF_ImageFileName09), nameof(TaskViewModelDataToCopy.CF_ImageFileName10)
        };

        /// <summary>
        /// Kept apart from the other values so categories can be carried over alone when only
        /// IsCopyingCategoriesToTheNextTask is on.
        /// </summary>
        private static readonly string[] CategoryTaskValues =
        {
            nameof(TaskViewModelDataToCopy.CF_CategoryId), nameof(TaskViewModelDataToCopy.CF_CategoryOtherText)
        };

        /// <summary>
        /// Built once by reflection, so a property added to TaskViewModelDataToCopy is copied
        /// unless listed above. Static fields initialize in textual order: this must stay below
        /// both arrays, or they are still null here and Contains throws during type initialization.
        /// </summary>
        private static readonly string[] CopiedTaskValues = typeof(TaskViewModelDataToCopy).GetProperties()
            .Select(a => a.Name)
            .Where(a => !NotCopiedTaskValues.Contains(a) && !CategoryTaskValues.Contains(a))
            .ToArray();

        /// <summary>
        /// Copies the named values by name between a task and its TaskViewModelDataToCopy, either
        /// way. Ids held as text on one side and as Guid on the other are converted; a value that
        /// does not fit the other side is skipped.
        /// </summary>
        private static void CopyTaskData(object source, object target, IEnumerable<string> valueNames)
        {
            foreach (var valueName in valueNames)
            {
                // Names are looked up on the runtime types of both sides, so a name missing on
                // either side, an unreadable source or a non-public setter is skipped without
                // notice.
                var sourceProperty = source.GetType().GetProperty(valueName);
                var targetProperty = target.GetType().GetProperty(valueName);
                if (sourceProperty?.CanRead != true || targetProperty?.SetMethod?.IsPublic != true)
                    continue;

                var value = sourceProperty.GetValue(source);
                // Nullable<T> is unwrapped, so Guid and Guid? targets are converted alike.
                var targetType = Nullable.GetUnderlyingType(targetProperty.PropertyType) ?? targetProperty.PropertyType;
                // Example: text that is not a Guid into a Guid? target sets null; into a plain
                // Guid target the null is replaced below by the Guid default. A Guid into a string
                // target becomes its standard hyphenated text.
                if (value is string text && targetType == typeof(Guid))
                    value = Guid.TryParse(text, out var guid) ? guid : null;
                else if (value is Guid guidValue && targetType == typeof(string))
                    value = guidValue.ToString();

                // A null bound for a non-nullable value type becomes that type's default: an unset
                // int? copied into an int target gives 0.
                if (value == null && targetProperty.PropertyType.IsValueType && Nullable.GetUnderlyingType(targetProperty.PropertyType) == null)
                    value = Activator.CreateInstance(targetProperty.PropertyType);

                // A value still not of the target type, e.g. an int into a long or decimal
                // property, is skipped and the target keeps its value.
                if (value == null || targetType.IsInstanceOfType(value))
                    targetProperty.SetValue(target, value);
            }
        }

        /// <summary>
        /// Fills a task that is not completed yet with what the auditor chose to carry over from the
        /// last saved task.
        /// </summary>
        private void ApplyDataCopiedFromTheLastTask(TaskViewModel taskViewModel)
        {
            // Completed tasks stay as stored; only open ones receive carried-over data.
            if (taskViewModel.CF_CompletedAt != null)
                return;

            var lastTaskData = _lastTaskDataAndFacingsToCopyBetweenTasks;

            // Copying the values takes the categories along.
            if (IsCopyingValuesToTheNextTask)
                CopyTaskData(lastTaskData.TaskViewModelDataToCopy, taskViewModel, CopiedTaskValues);

            if (IsCopyingValuesToTheNextTask || IsCopyingCategoriesToTheNextTask)
            {
                CopyTaskData(lastTaskData.TaskViewModelDataToCopy, taskViewModel, CategoryTaskValues);
                // Found by the copied CF_CategoryId; when nothing matches, or the list is null,
                // the id stays copied but no category level is selected.
                var categoryL3 = CategoryL3ViewModels?.Find(a => a.ServerId == taskViewModel.CF_CategoryId);
                if (categoryL3 != null)
                {
                    // The L1 comes through the L2's parent and is null when the L3 has no L2.
                    taskViewModel.SelectedCategoryL1 = categoryL3.CategoryL2?.CategoryL1;
                    taskViewModel.SelectedCategoryL2 = categoryL3.CategoryL2;
                    taskViewModel.SelectedCategoryL3 = categoryL3;
                }
            }

            // Recalculated only after a full value copy; copying categories alone does not trigger
            // it.
            if (IsCopyingValuesToTheNextTask)
                taskViewModel.RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated();

            // Preset only when the snapshot holds a facing type, which
            // UpdateLastTaskDataAndFacingsToCopyBetweenTasks stores only for a real facing.
            if (IsCopyingFacingsToTheNextTask && !string.IsNullOrWhiteSpace(lastTaskData.FacingTypeLocationAndImageTuple.ProjectFacingTypeId))
                taskViewModel.PresetCollectedFacingTypeAndLocationAsJustCollected(lastTaskData.FacingTypeLocationAndImageTuple);

            if (IsCopyingChosenFiltersToTheNextTask)
            {
                // The reverse of the store in UpdateLastTaskDataAndFacingsToCopyBetweenTasks,
                // field for field.
                var filters = lastTaskData.SelectedSearchableCatalogItemFilters;
                taskViewModel.SelectedModule = filters.SelectedModule;
                taskViewModel.SelectedProductGroup = filters.SelectedProductGroup;
                taskViewModel.SelectedCharacteristic1 = filters.SelectedCharacteristic1;
                taskViewModel.SelectedCharacteristic2 = filters.SelectedCharacteristic2;
                taskViewModel.SelectedCharacteristic3 = filters.SelectedCharacteristic3;
                taskViewModel.SelectedCharacteristic4 = filters.SelectedCharacteristic4;
                taskViewModel.SelectedCharacteristic5 = filters.SelectedCharacteristic5;
                taskViewModel.SelectedCharacteristic6 = filters.SelectedCharacteristic6;
                taskViewModel.SelectedCharacteristic7 = filters.SelectedCharacteristic7;
                taskViewModel.SelectedCharacteristic8 = filters.SelectedCharacteristic8;
                taskViewModel.SelectedCharacteristic9 = filters.SelectedCharacteristic9;
                taskViewModel.SelectedCharacteristic10 = filters.SelectedCharacteristic10;
            }
        }

        #endregion

        #region Batch values (mapped from CollectableAuditorBatchEntity)

        public DateTimeOffset? FieldworkEnd { get; set; }

        /// <summary>
        /// Local completion of the batch by the auditor; uploaded with the batch.
        /// </summary>
        public DateTimeOffset? CF_CompletedAt { get; set; }

        /// <summary>
        /// The username or "#N/A" after completion, null after reopening.
        /// </summary>
        public string CF_CompletedBy { get; set; }

        public string SearchableCatalogCharacteristic1Label { get; set; }
        public string SearchableCatalogCharacteristic2Label { get; set; }
        public string SearchableCatalogCharacteristic3Label { get; set; }
        public string SearchableCatalogCharacteristic4Label { get; set; }
        public string SearchableCatalogCharacteristic5Label { get; set; }
        public string SearchableCatalogCharacteristic6Label { get; set; }
        public string SearchableCatalogCharacteristic7Label { get; set; }
        public string SearchableCatalogCharacteristic8Label { get; set; }
        public string SearchableCatalogCharacteristic9Label { get; set; }
        public string SearchableCatalogCharacteristic10Label { get; set; }

        public string CustomCollectableFreeTextField01Label { get; set; }
        public string CustomCollectableFreeTextField02Label { get; set; }
        public string CustomCollectableFreeTextField03Label { get; set; }
        public string CustomCollectableFreeTextField04Label { get; set; }
        public string CustomCollectableFreeTextField05Label { get; set; }
        public string CustomCollectableDropdownField01Label { get; set; }
        public string CustomCollectableDropdownField02Label { get; set; }
        public string CustomCollectableDropdownField03Label { get; set; }
        public string CustomCollectableDropdownField04Label { get; set; }
        public string CustomCollectableDropdownField05Label { get; set; }

        #endregion

        #region ICollectableFieldsConfiguration

        /// <summary>
        /// These settings are nullable; where this class reads one it compares with true, so null
        /// means off.
        /// </summary>
        public bool? CollectEan { get; set; }
        public bool? CollectPrice { get; set; }
        public bool? CollectRegularPrice { get; set; }
        public bool? CollectIsPromo { get; set; }
        public bool? CollectPromoDetails { get; set; }
        public bool? CollectNote { get; set; }
        public bool? CollectIsPromoMaterialAvailableAtPOS { get; set; }
        public bool? CollectCountryOfOriginFreeText { get; set; }
        public bool? CollectCountryOfOriginDropdown { get; set; }
        public bool? CollectManufacturer { get; set; }
        public bool? CollectNoOfLinearMetersOfShelf { get; set; }
        public bool? CollectNoOfFacings { get; set; }
        public bool? CollectShelfNo { get; set; }
        public bool? CollectRegalNo { get; set; }
        public bool? CollectSize { get; set; }
        public bool? CollectVolume { get; set; }
        public bool? CollectVolumeWithoutUnit { get; set; }
        public bool? CollectVolumeWithUnitDropdown { get; set; }
        public bool? CollectDimensions { get; set; }
        public bool? CollectCalibre { get; set; }
        public bool? CollectCalibreFreeText { get; set; }
        public bool? CollectColour { get; set; }
        public bool? CollectFlavour { get; set; }
        public bool? CollectPackageTypeFreeText { get; set; }
        public bool? CollectPackageTypeDropdown { get; set; }
        public bool? CollectQualityCodeDropdown { get; set; }
        public bool? CollectSearchableCatalogItem { get; set; }
        public bool? CollectPromoTypeFreeText { get; set; }
        public bool? CollectCategory { get; set; }
        public bool? CollectCategoryOtherText { get; set; }
        public bool? CollectCategoryWithL3Hierarchy { get; set; }
        public bool? CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing { get; set; }
        public bool? CollectSmallChangesInProduct { get; set; }
        public bool? CollectPresence { get; set; }
        public bool? CollectProjectFacingType { get; set; }
        public bool? CollectPriceValidity { get; set; }
        public bool? CollectPromoTypeValidity { get; set; }
        public bool? CollectCustomCollectableFreeTextFields { get; set; }
        public bool? CollectCustomCollectableDropdownFields { get; set; }
        public bool? CollectPricePerUnit { get; set; }
        public bool? RequireAtLeastOnePictureForNewItem { get; set; }
        public bool? RequirePictureForMissingPrice { get; set; }

        #endregion

        #region ICollectableSetServerAndClientSharedConfiguration

        public bool? RequirePictureAlways { get; set; }

        /// <summary>
        /// Read as a plain flag by the task screens; an unset value counts as false.
        /// </summary>
        public bool EnableFreeItemCollection { get; set; }

        /// <summary>
        /// Explicit implementation: the shared interface sees bool?, a null written through it is
        /// stored as false, and reading through it never gives null.
        /// </summary>
        bool? ICollectableSetServerAndClientSharedConfiguration.EnableFreeItemCollection
        {
            get => EnableFreeItemCollection;
            set => EnableFreeItemCollection = value.GetValueOrDefault();
        }


        /// <summary>
        /// Read as a plain flag by the task screens; an unset value counts as false.
        /// </summary>
        public bool IsOpeningTaskFromAnotherTaskIfEanDetected { get; set; }

        /// <summary>
        /// Same pattern as EnableFreeItemCollection: null becomes false.
        /// </summary>
        bool? ICollectableSetServerAndClientSharedConfiguration.IsOpeningTaskFromAnotherTaskIfEanDetected
        {
            get => IsOpeningTaskFromAnotherTaskIfEanDetected;
            set => IsOpeningTaskFromAnotherTaskIfEanDetected = value.GetValueOrDefault();
        }

        public bool? SearchBarAutofocus { get; set; }
        /// <summary>
        /// Only the starting state of IsApplicationSearchBarActive; once the auditor toggles the
        /// bar, this is no longer read.
        /// </summary>
        public bool? HideApplicationSearchBar { get; set; }
        public bool? HideFreeItemDescriptionField { get; set; }
        public bool? ShowPricesInTaskOverview { get; set; }

        /// <summary>
        /// Read as a plain flag by the task screens; an unset value counts as false.
        /// </summary>
        public bool CompareExpectedPriceOnlyToRegularPrice { get; set; }

        /// <summary>
        /// Same pattern again: a null from the shared configuration is stored as false.
        /// </summary>
        bool? ICollectableSetServerAndClientSharedConfiguration.CompareExpectedPriceOnlyToRegularPrice
        {
            get => CompareExpectedPriceOnlyToRegularPrice;
            set => CompareExpectedPriceOnlyToRegularPrice = value.GetValueOrDefault();
        }

        public bool? OpenTaskAfterEanSearch { get; set; }
        public bool? RequirePictureForSubstitute { get; set; }
        public double? RequirePictureForPriceDifference { get; set; }
        public bool? RequireOnlyConfirmationForPriceDifference { get; set; }
        /// <summary>
        /// CollectCustomImages treats null as allowing pictures, since only 0 turns them off.
        /// </summary>
        public int? MaxNumberOfImagesPerTask { get; set; }
        public bool? RequireEanForSubstitute { get; set; }
        public bool? VolumeIsMandatory { get; set; }
        public bool? MandatoryVolumeAndUnitForSubstitute { get; set; }
        public bool? HideCopyCurrentTaskValuesIntoTheNextTask { get; set; }
        public double? RequirePictureForVolumeDifference { get; set; }
        public bool? RequireOnlyConfirmationForVolumeDifference { get; set; }
        public bool? RequirePictureForMissingVolume { get; set; }
        public bool? RequirePicturePerEachFacingTypeLocation { get; set; }
        public bool? DisableConfirmationDialogForNewFacing { get; set; }
        public bool? ShowVolumeAndUnit { get; set; }
        public bool? ShowCategoryLabel { get; set; }
        public bool? ShowSupplier { get; set; }
        public bool? ShowEanAndNote { get; set; }
        public bool? Hide00ButtonNextToTheVolumeEntryField { get; set; }
        public bool? Hide00ButtonNextToThePriceFields { get; set; }
        public bool? HidePromoNoteField { get; set; }
        /// <summary>
        /// Read by IsEanMatch and passed to the search tokenizer; null means partial matching.
        /// OpenOrCreateTaskWithEan always matches exactly.
        /// </summary>
        public bool? MatchOnlyExactEAN { get; set; }
        public double? RequirePictureForExpectedPriceVsCalculatedPromoPriceDifference { get; set; }
        public bool? RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference { get; set; }
        public double? RequirePictureForNonPromotedPriceVsCalculatedPromoPriceDifference { get; set; }
        public bool? RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference { get; set; }
        public ConfirmationAction? ActionIfPriceIsLowerThenCalculatedPromoPrice { get; set; }
        public ConfirmationAction? ActionIfPriceIsOutOfMinimumAndMaximumPrices { get; set; }
        public bool? IgnoreActionForPromotedPrice { get; set; }
        /// <summary>
        /// Passed by CalculateBestPromo to the calculation, with null counting as false.
        /// </summary>
        public bool? AlwaysCalculatePromoPriceBasedOnActualPrice { get; set; }
        public bool? SearchOtherEans { get; set; }
        public bool? EnableSkipAllUncompletedTasks { get; set; }
        public int? MaximumFacingWidth { get; set; }
        public int? MaximumFacingHeight { get; set; }
        public int? MaximumFacingDepth { get; set; }
        public int? MaximumCountOfFacings { get; set; }
        public int? MaximumTotalStock { get; set; }
        public ConfirmationAction? ActionIfCollectedValueIsLargerThenMaximumFacingValue { get; set; }
        public bool? EnablePriceDecimals { get; set; }
        /// <summary>
        /// Only true makes DoTryToSkipItemAsync ask before skipping a completed task; null skips
        /// without asking.
        /// </summary>
        public bool? RequireConfirmationToSkipTheTaskWithData { get; set; }
        public ConfirmationAndNotAllowToSaveAction? ActionIfNoAtLeastOneFacing { get; set; }
        public OnlyConfirmationAction? ActionIfNotNewFacingAdded { get; set; }
        public bool? AlwaysCollectFacingLocationWithFacingType { get; set; }
        public CollectAreaEnum? CollectArea { get; set; }
        public bool? EnableCategoryWithL3HierarchyCollectionForAllItems { get; set; }
        /// <summary>
        /// Only the starting value of IsCopyingCategoriesToTheNextTask; it stops mattering once the
        /// auditor switches that flag.
        /// </summary>
        public bool? TurnOnCopyCategoriesByDefault { get; set; }
        public ConfirmationAndNotAllowToSaveAction? ActionIfNoCategoriesOnSave { get; set; }
        public bool? UseSearchableCatalogModule { get; set; }
        public bool? UseSearchableCatalogProductGroup { get; set; }
        public bool? UseSearchableCatalogCharacteristic1 { get; set; }
        public bool? UseSearchableCatalogCharacteristic2 { get; set; }
        public bool? UseSearchableCatalogCharacteristic3 { get; set; }
        public bool? UseSearchableCatalogCharacteristic4 { get; set; }
        public bool? UseSearchableCatalogCharacteristic5 { get; set; }
        public bool? UseSearchableCatalogCharacteristic6 { get; set; }
        public bool? UseSearchableCatalogCharacteristic7 { get; set; }
        public bool? UseSearchableCatalogCharacteristic8 { get; set; }
        public bool? UseSearchableCatalogCharacteristic9 { get; set; }
        public bool? UseSearchableCatalogCharacteristic10 { get; set; }
        public double? PricePerUnitRoundingError { get; set; }
        public int? PricePerUnitBaseVolume { get; set; }
        public PricePerUnitCheckAppliedTo? PricePerUnitCheckAppliesTo { get; set; }
        public ConfirmationAction? ActionIfPricePerUnitVsPricePerPackageToMuchDifferent { get; set; }
        public bool? PricePerUnitIsMandatory { get; set; }
        /// <summary>
        /// Only true lets a row show its collection number when
        /// UpdateTaskBasicInfoViewModelAndRemoveFromFilteredIfNeeded refreshes it.
        /// </summary>
        public bool? IsUsingTaskCollectionNumber { get; set; }

        #endregion
    }
}
