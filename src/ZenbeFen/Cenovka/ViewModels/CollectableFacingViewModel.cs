/*
 * Holds one facing of a task for the collection page: its stored ids and values, the texts bound
 * to the entries, the dropdown choices and the flags that show or hide parts of the page. Every
 * batch list, limit and mode is read through the owning TaskViewModel, so a facing made with the
 * parameterless constructor shows empty lists and raises no warnings until
 * SetTaskViewModelForAlreadyCollectedFacingBeforeAttachingToBindingContext attaches it. Area name,
 * area index, facing type and location are chosen top down, and in visited mode each choice clears
 * the ones below it and refreshes the narrowed lists. Dimension texts, count of facings and total
 * stock are checked against the batch maxima and report values out of range through
 * FacingTypeMinMaxValuesWarningDialogRequested, while deletion is handed to the task through
 * DeleteFacingTypeRequested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cenovka.CrossStack.Shared;
using Cenovka.Model;

namespace Cenovka.ViewModels
{
    /// <summary>
    /// One facing of a task: its area, type and location, picked from the batch lists (or, when
    /// adding a visited facing, from the places already visited in the batch), and its values.
    /// AutoMapper fills the stored values from CollectableTaskFacingEntity.
    /// </summary>
    public class CollectableFacingViewModel : ViewModelBase
    {
        /// <summary>
        /// Tags placed in CheckMinimumOrMaximum of the warning arguments, so the handler can tell
        /// whether the value fell below zero or rose above the batch maximum.
        /// </summary>
        internal const string CheckMinimum = "Minimum";
        internal const string CheckMaximum = "Maximum";

        /// <summary>
        /// The owning task is null after the parameterless constructor until it is attached. Every
        /// use goes through ?., so a detached facing reads empty lists, null limits and false
        /// flags.
        /// </summary>
        private TaskViewModel _taskViewModel;
        private AreaNameViewModel _selectedAreaName;
        private AreaIndexViewModel _selectedAreaIndex;
        private FacingTypeViewModel _selectedFacingType;
        private FacingLocationViewModel _selectedFacingLocation;
        /// <summary>
        /// Each number has a text twin. The setters on either side write the other's backing field
        /// directly, which keeps the pair in step without the setters calling each other.
        /// </summary>
        private int? _facingWidth;
        private int? _facingHeight;
        private int? _facingDepth;
        private string _facingWidthString;
        private string _facingHeightString;
        private string _facingDepthString;
        private double? _cfFacingShare;
        private double? _cfFacingTopShare;
        private string _cfFacingShareString;
        private string _cfFacingTopShareString;
        private int? _cfCountOfFacings;
        private int? _cfTotalStock;
        private string _cfLocationMandatoryImageFileName;
        private bool _isFacingLocationVisible;
        private bool _isFacingLocationReadOnly;
        private bool _isEditingCollectedFacing;
        private SyncCommand _deleteFacingType;

        public CollectableFacingViewModel()
        {
        }

        /// <summary>
        /// Only stores the task. The selections stay null until the page sets them or
        /// ResolveSelectionsFromIds fills them.
        /// </summary>
        public CollectableFacingViewModel(TaskViewModel taskViewModel)
        {
            _taskViewModel = taskViewModel;
        }

        /// <summary>
        /// A facing preset with the area, type, location and picture of a facing collected before.
        /// </summary>
        public CollectableFacingViewModel(TaskViewModel taskViewModel, FacingTypeLocationAndImageTuple facingTypeLocationAndImageTuple)
            : this(taskViewModel)
        {
            // The ids are plain properties. The constructor chain has already stored the task, and
            // ResolveSelectionsFromIds needs it to reach the batch lists.
            ProjectAreaNameId = facingTypeLocationAndImageTuple.ProjectAreaNameId;
            ProjectAreaIndexId = facingTypeLocationAndImageTuple.ProjectAreaIndexId;
            ProjectFacingTypeId = facingTypeLocationAndImageTuple.ProjectFacingTypeId;
            ProjectFacingLocationId = facingTypeLocationAndImageTuple.ProjectFacingLocationId;
            _cfLocationMandatoryImageFileName = facingTypeLocationAndImageTuple.CF_LocationMandatoryImageFileName;
            ResolveSelectionsFromIds();
            // Computed after the selections because it depends on the resolved facing type. The
            // backing field is written, so no change is raised during construction.
            _isFacingLocationVisible = IsLocationDropdownVisible;
        }

        public event EventHandler DeleteFacingTypeRequested;

        public event EventHandler<CheckFacingTypeMaximumOrMinimumValuesEventArgs> FacingTypeMinMaxValuesWarningDialogRequested;

        #region Stored values
        public string Id { get; set; }
        public string TaskDefinitionId { get; set; }
        public string AuditorBatchId { get; set; }
        public string ProjectAreaNameId { get; set; }
        public string ProjectAreaIndexId { get; set; }
        public string ProjectFacingTypeId { get; set; }
        public string ProjectFacingLocationId { get; set; }
        public DateTimeOffset? CF_CreatedAt { get; set; }

        public string CF_LocationMandatoryImageFileName
        {
            get => _cfLocationMandatoryImageFileName;
            set
            {
                if (_cfLocationMandatoryImageFileName == value) return;
                _cfLocationMandatoryImageFileName = value;
                RaisePropertyChanged();
            }
        }

        public int? FacingWidth
        {
            get => _facingWidth;
            set
            {
                // Setting the number writes the text field without the range check, so only entry
                // through FacingWidthString can warn. Width is the only dimension whose setters
                // ask the task to recalculate its total facings.
                if (_facingWidth == value) return;
                _facingWidth = value;
                // ToString uses the current culture, as the TryParse calls in the text setters do,
                // so a value shown can be parsed back.
                _facingWidthString = value?.ToString();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(FacingWidthString));
                _taskViewModel?.CalculateTotalFacings();
            }
        }

        public int? FacingHeight
        {
            get => _facingHeight;
            set
            {
                // Height and depth notify both of their properties but ask the task for no
                // recalculation.
                if (_facingHeight == value) return;
                _facingHeight = value;
                _facingHeightString = value?.ToString();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(FacingHeightString));
            }
        }

        public int? FacingDepth
        {
            get => _facingDepth;
            set
            {
                if (_facingDepth == value) return;
                _facingDepth = value;
                _facingDepthString = value?.ToString();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(FacingDepthString));
            }
        }

        public double? CF_FacingShare
        {
            get => _cfFacingShare;
            set
            {
                // The shares have no range check, whether set through the number or the text.
                if (_cfFacingShare == value) return;
                _cfFacingShare = value;
                _cfFacingShareString = value?.ToString();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(CF_FacingShareString));
            }
        }

        public double? CF_FacingTopShare
        {
            get => _cfFacingTopShare;
            set
            {
                if (_cfFacingTopShare == value) return;
                _cfFacingTopShare = value;
                _cfFacingTopShareString = value?.ToString();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(CF_FacingTopShareString));
            }
        }

        /// <summary>
        /// Bound to its entry directly; a value out of the batch limits raises the warning.
        /// </summary>
        public int? CF_CountOfFacings
        {
            get => _cfCountOfFacings;
            set
            {
                // There is no text twin, so the check runs on the number itself. With no task
                // attached the check returns at once, so values set before attaching raise no
                // warning.
                if (_cfCountOfFacings == value) return;
                _cfCountOfFacings = value;
                RaisePropertyChanged();
                CheckMinimumAndMaximum(value, MaxCountOfFacings, (e, text) => e.InvalidCountOfFacings = text);
            }
        }

        public int? CF_TotalStock
        {
            get => _cfTotalStock;
            set
            {
                if (_cfTotalStock == value) return;
                _cfTotalStock = value;
                RaisePropertyChanged();
                CheckMinimumAndMaximum(value, MaxTotalStock, (e, text) => e.InvalidTotalStock = text);
            }
        }
        #endregion

        #region Texts of the values
        /// <summary>
        /// The dimension texts are parsed as integers; a text that does not parse leaves no value.
        /// </summary>
        public string FacingWidthString
        {
            get => _facingWidthString;
            set
            {
                // A text that fails to parse, including an empty one, stores null. For example
                // "12a" leaves FacingWidth null while the text keeps "12a".
                if (_facingWidthString == value) return;
                _facingWidthString = value;
                // Writes the backing field rather than FacingWidth, so that setter cannot
                // overwrite the text just typed. The change to the number is raised by hand below.
                _facingWidth = int.TryParse(value, out var parsed) ? parsed : null;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(FacingWidth));
                _taskViewModel?.CalculateTotalFacings();
                // Runs after the notifications and the recalculation, so the warning handler sees
                // the stored value. An unparsed text gives null and is not checked.
                CheckMinimumAndMaximum(_facingWidth, MaxWidth, (e, text) => e.InvalidWidth = text);
            }
        }

        public string FacingHeightString
        {
            get => _facingHeightString;
            set
            {
                if (_facingHeightString == value) return;
                _facingHeightString = value;
                // Same parse rule as width, but no total recalculation follows.
                _facingHeight = int.TryParse(value, out var parsed) ? parsed : null;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(FacingHeight));
                CheckMinimumAndMaximum(_facingHeight, MaxHeight, (e, text) => e.InvalidHeight = text);
            }
        }

        public string FacingDepthString
        {
            get => _facingDepthString;
            set
            {
                if (_facingDepthString == value) return;
                _facingDepthString = value;
                _facingDepth = int.TryParse(value, out var parsed) ? parsed : null;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(FacingDepth));
                CheckMinimumAndMaximum(_facingDepth, MaxDepth, (e, text) => e.InvalidDepth = text);
            }
        }

        public string CF_FacingShareString
        {
            get => _cfFacingShareString;
            set
            {
                if (_cfFacingShareString == value) return;
                _cfFacingShareString = value;
                // double.TryParse follows the current culture, so the decimal separator typed must
                // match it, or the share becomes null.
                _cfFacingShare = double.TryParse(value, out var parsed) ? parsed : null;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(CF_FacingShare));
            }
        }

        public string CF_FacingTopShareString
        {
            get => _cfFacingTopShareString;
            set
            {
                if (_cfFacingTopShareString == value) return;
                _cfFacingTopShareString = value;
                _cfFacingTopShare = double.TryParse(value, out var parsed) ? parsed : null;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(CF_FacingTopShare));
            }
        }
        #endregion

        #region Limits
        /// <summary>
        /// The limits are read from the active batch on each call. They are null when no task or
        /// batch is attached.
        /// </summary>
        public int? MaxWidth => ActiveBatchViewModel?.MaximumFacingWidth;
        public int? MaxHeight => ActiveBatchViewModel?.MaximumFacingHeight;
        public int? MaxDepth => ActiveBatchViewModel?.MaximumFacingDepth;
        public int? MaxCountOfFacings => ActiveBatchViewModel?.MaximumCountOfFacings;
        public int? MaxTotalStock => ActiveBatchViewModel?.MaximumTotalStock;

        /// <summary>
        /// A negative value, or one above the batch maximum, asks the task for a warning naming it.
        /// </summary>
        private void CheckMinimumAndMaximum(int? value, int? maximum, Action<CheckFacingTypeMaximumOrMinimumValuesEventArgs, string> setInvalidValue)
        {
            // An empty or unparsed entry is not checked, and a facing with no task raises no
            // warning.
            if (value == null || _taskViewModel == null)
                return;

            string checkMinimumOrMaximum;
            // A negative value fails whatever the maximum is. With a null maximum the lifted
            // comparison value > maximum is false, so there is no upper limit. For example, 60
            // with maximum 50 gives Maximum, -1 gives Minimum, and 60 with no maximum returns.
            if (value < 0)
                checkMinimumOrMaximum = CheckMinimum;
            else if (value > maximum)
                checkMinimumOrMaximum = CheckMaximum;
            else
                return;

            // The arguments carry all five limits and this facing. setInvalidValue then fills only
            // the field for the checked value, so width 60 sets InvalidWidth to "60" and leaves
            // the other invalid fields unset.
            var e = new CheckFacingTypeMaximumOrMinimumValuesEventArgs
            {
                MaxWidth = MaxWidth,
                MaxHeight = MaxHeight,
                MaxDepth = MaxDepth,
                MaxCountOfFacings = MaxCountOfFacings,
                MaxTotalStock = MaxTotalStock,
                CheckMinimumOrMaximum = checkMinimumOrMaximum,
                CollectableFacingViewModel = this
            };
            setInvalidValue(e, value.ToString());
            // Raised synchronously. The handler reads the invalid text, the tag and the limits
            // from the same arguments.
            FacingTypeMinMaxValuesWarningDialogRequested?.Invoke(this, e);
        }
        #endregion

        #region Selections
        private ActiveBatchViewModel ActiveBatchViewModel => _taskViewModel?.ActiveBatchViewModel;

        /// <summary>
        /// False when no task is attached, which selects the batch lists rather than the visited
        /// ones.
        /// </summary>
        private bool IsAddingVisitedFacingLocations => _taskViewModel?.IsAddingVisitedFacingLocations == true;

        /// <summary>
        /// Falls back to the enum's default value when no task is attached.
        /// </summary>
        private CollectAreaEnum CollectArea => _taskViewModel?.CollectArea ?? default;

        /// <summary>
        /// The visited map is keyed by area name, then area index, then facing type, and ends in
        /// locations. Dictionary keys cannot be null, so an unselected level is looked up through
        /// the Empty instance. A missing key yields a new empty dictionary, never null.
        /// </summary>
        private Dictionary<AreaIndexViewModel, Dictionary<FacingTypeViewModel, List<FacingLocationViewModel>>> VisitedAreaIndexes =>
            ActiveBatchViewModel?.VisitedFacingLocations != null
            && ActiveBatchViewModel.VisitedFacingLocations.TryGetValue(SelectedAreaName ?? AreaNameViewModel.Empty, out var areaIndexes)
                ? areaIndexes
                : new Dictionary<AreaIndexViewModel, Dictionary<FacingTypeViewModel, List<FacingLocationViewModel>>>();

        private Dictionary<FacingTypeViewModel, List<FacingLocationViewModel>> VisitedFacingTypes =>
            VisitedAreaIndexes.TryGetValue(SelectedAreaIndex ?? AreaIndexViewModel.Empty, out var facingTypes)
                ? facingTypes
                : new Dictionary<FacingTypeViewModel, List<FacingLocationViewModel>>();

        /// <summary>
        /// The lists offer the batch entries that are not hidden, or the visited ones of the
        /// choices above when a visited facing is added.
        /// </summary>
        public List<AreaNameViewModel> AreaNameViewModels => IsAddingVisitedFacingLocations
            ? ActiveBatchViewModel?.VisitedFacingLocations?.Keys.ToList() ?? new List<AreaNameViewModel>()
            : ActiveBatchViewModel?.AreaNameViewModels?.Where(a => !a.IsHidden).ToList() ?? new List<AreaNameViewModel>();

        /// <summary>
        /// Each getter builds a new list, so the page sees a change only after the matching change
        /// notification is raised.
        /// </summary>
        public List<AreaIndexViewModel> AreaIndexViewModels => IsAddingVisitedFacingLocations
            ? VisitedAreaIndexes.Keys.ToList()
            : ActiveBatchViewModel?.AreaIndexViewModels?.Where(a => !a.IsHidden).ToList() ?? new List<AreaIndexViewModel>();

        public List<FacingTypeViewModel> FacingTypeViewModels => IsAddingVisitedFacingLocations
            ? VisitedFacingTypes.Keys.ToList()
            : ActiveBatchViewModel?.FacingTypeViewModels?.Where(a => !a.IsHidden).ToList() ?? new List<FacingTypeViewModel>();

        /// <summary>
        /// The selected type is tested for null first, because TryGetValue throws on a null key.
        /// The found list is copied with ToList, so the page does not hold the batch's own list.
        /// </summary>
        public List<FacingLocationViewModel> FacingLocationViewModels => IsAddingVisitedFacingLocations
            ? (SelectedFacingType != null && VisitedFacingTypes.TryGetValue(SelectedFacingType, out var facingLocations) ? facingLocations.ToList() : new List<FacingLocationViewModel>())
            : ActiveBatchViewModel?.FacingLocationViewModels?.Where(a => !a.IsHidden).ToList() ?? new List<FacingLocationViewModel>();

        public AreaNameViewModel SelectedAreaName
        {
            get => _selectedAreaName;
            set
            {
                // Setting the same value returns before any side effect, so picking the current
                // entry again does not clear the choices below it.
                if (_selectedAreaName == value) return;
                _selectedAreaName = value;
                ProjectAreaNameId = value?.ServerId;
                // Marks a change only once the facing is collected. The flag is never cleared in
                // this class, so it stays true after the first change.
                WasFacingTypeOrLocationUpdated |= IsCollectedFacing;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(ShowAreaIndexIfAreaNameIsSelected));
                RaisePropertyChangedByName(nameof(ShowFacingTypeIfAreaIndexIsSelected));
                // In visited mode the index list depends on the area name, so the old index is
                // cleared. That setter in turn clears the facing type, whose setter clears the
                // location, so one change empties every level below.
                if (IsAddingVisitedFacingLocations)
                {
                    SelectedAreaIndex = null;
                    RaisePropertyChangedByName(nameof(AreaIndexViewModels));
                    RaiseVisitedListsChanged();
                }
            }
        }

        public AreaIndexViewModel SelectedAreaIndex
        {
            get => _selectedAreaIndex;
            set
            {
                if (_selectedAreaIndex == value) return;
                _selectedAreaIndex = value;
                ProjectAreaIndexId = value?.ServerId;
                WasFacingTypeOrLocationUpdated |= IsCollectedFacing;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(ShowFacingTypeIfAreaIndexIsSelected));
                if (IsAddingVisitedFacingLocations)
                {
                    SelectedFacingType = null;
                    RaisePropertyChangedByName(nameof(FacingTypeViewModels));
                    RaiseVisitedListsChanged();
                }
            }
        }

        /// <summary>
        /// The facing type decides which values are collected; choosing one moves the focus to its first value.
        /// </summary>
        public FacingTypeViewModel SelectedFacingType
        {
            get => _selectedFacingType;
            set
            {
                if (_selectedFacingType == value) return;
                _selectedFacingType = value;
                ProjectFacingTypeId = value?.ServerId;
                // Choosing a type reopens the location for editing and recomputes its visibility
                // from the new type before the notifications go out.
                WasFacingTypeOrLocationUpdated |= IsCollectedFacing;
                if (IsAddingVisitedFacingLocations)
                {
                    SelectedFacingLocation = null;
                }
                IsFacingLocationReadOnly = false;
                IsFacingLocationVisible = IsLocationDropdownVisible;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(ShowWidthHeightDepthAndLocationIfFacingTypeSelected));
                RaisePropertyChangedByName(nameof(IsLocationDropdownVisible));
                RaisePropertyChangedByName(nameof(AreXYZDimensionsVisible));
                RaisePropertyChangedByName(nameof(IsCollectingFacingShare));
                RaisePropertyChangedByName(nameof(IsCollectingFacingTopShare));
                RaisePropertyChangedByName(nameof(IsCollectingCountOfFacings));
                RaisePropertyChangedByName(nameof(IsCollectingTotalStock));
                // The location list is raised only in visited mode, because the batch list does
                // not depend on the type.
                if (IsAddingVisitedFacingLocations)
                {
                    RaisePropertyChangedByName(nameof(FacingLocationViewModels));
                }
                RaiseVisitedListsChanged();
                // Focus moves to the type's first value only when a type is chosen, not when a
                // higher level clears it.
                if (value != null)
                {
                    _taskViewModel?.RaiseFacingPropertyFocusRequested(EventArgs.Empty);
                }
            }
        }

        public FacingLocationViewModel SelectedFacingLocation
        {
            get => _selectedFacingLocation;
            set
            {
                if (_selectedFacingLocation == value) return;
                _selectedFacingLocation = value;
                ProjectFacingLocationId = value?.ServerId;
                WasFacingTypeOrLocationUpdated |= IsCollectedFacing;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Sets the selections from the stored ids, without counting as a change.
        /// </summary>
        private void ResolveSelectionsFromIds()
        {
            // Writes the backing fields, so no change is raised, the lower levels are not cleared
            // and WasFacingTypeOrLocationUpdated stays as it is. It matches against the full batch
            // lists, hidden entries included, so a stored hidden entry still resolves. An id with
            // no match, or a missing batch, leaves that selection null.
            _selectedAreaName = ActiveBatchViewModel?.AreaNameViewModels?.FirstOrDefault(a => a.ServerId == ProjectAreaNameId);
            _selectedAreaIndex = ActiveBatchViewModel?.AreaIndexViewModels?.FirstOrDefault(a => a.ServerId == ProjectAreaIndexId);
            _selectedFacingType = ActiveBatchViewModel?.FacingTypeViewModels?.FirstOrDefault(a => a.ServerId == ProjectFacingTypeId);
            _selectedFacingLocation = ActiveBatchViewModel?.FacingLocationViewModels?.FirstOrDefault(a => a.ServerId == ProjectFacingLocationId);
        }
        #endregion

        #region What the facing type collects
        /// <summary>
        /// The location shows when the type asks for it or the task always collects it, but never
        /// without a type.
        /// </summary>
        public bool IsLocationDropdownVisible => SelectedFacingType?.IsLocationDropdownVisible == true
            || (SelectedFacingType != null && _taskViewModel?.AlwaysCollectFacingLocationWithFacingType == true);

        public bool AreXYZDimensionsVisible => SelectedFacingType?.AreXYZDimensionsVisible == true;

        public bool IsCollectingFacingShare => SelectedFacingType?.CollectFacingShare == true;

        public bool IsCollectingFacingTopShare => SelectedFacingType?.CollectFacingTopShare == true;

        public bool IsCollectingCountOfFacings => SelectedFacingType?.CollectCountOfFacings == true;

        public bool IsCollectingTotalStock => SelectedFacingType?.CollectTotalStock == true;
        #endregion

        #region What the page shows
        public bool IsCollectingAreaName => CollectArea != CollectAreaEnum.None;

        /// <summary>
        /// Only the AreaNameAndIndex mode has an index level, and it appears once a name is chosen.
        /// </summary>
        public bool ShowAreaIndexIfAreaNameIsSelected => CollectArea == CollectAreaEnum.AreaNameAndIndex && SelectedAreaName != null;

        /// <summary>
        /// The facing type is offered once the collected area levels are chosen.
        /// </summary>
        public bool ShowFacingTypeIfAreaIndexIsSelected => CollectArea switch
        {
            CollectAreaEnum.None => true,
            CollectAreaEnum.AreaNameOnly => SelectedAreaName != null,
            _ => SelectedAreaIndex != null
        };

        public bool ShowWidthHeightDepthAndLocationIfFacingTypeSelected => SelectedFacingType != null;

        public bool IsFacingAreaIndexReadOnly => _taskViewModel?.IsChangingOrDeletingFacingVisible == true;

        /// <summary>
        /// In visited mode an editable facing with no visited indexes shows the empty text in place
        /// of the dropdown. IsFacingAreaDropdownVisible requires this flag to be false, so the two
        /// never show together.
        /// </summary>
        public bool IsVisitedAreaIndexEmptyTextVisible => IsAddingVisitedFacingLocations && !IsFacingAreaIndexReadOnly && AreaIndexViewModels.Count == 0;

        public string EmptyAreaIndexText => ActiveBatchViewModel?.GetText("EmptyNotVisitedAreaIndexText");

        public bool IsFacingAreaDropdownVisible => !IsFacingAreaIndexReadOnly && !IsVisitedAreaIndexEmptyTextVisible;

        public bool IsFacingTypeReadOnly => _taskViewModel?.IsChangingOrDeletingFacingVisible == true;

        public bool IsVisitedFacingTypeEmptyTextVisible => IsAddingVisitedFacingLocations && !IsFacingTypeReadOnly && FacingTypeViewModels.Count == 0;

        public string EmptyFacingTypeText => ActiveBatchViewModel?.GetText("EmptyFacingTypeNotVisitedText");

        public bool IsFacingTypeDropdownVisible => !IsFacingTypeReadOnly && !IsVisitedFacingTypeEmptyTextVisible;

        /// <summary>
        /// The location can be picked; set with the facing type and by the task when the facing is
        /// preset or changed.
        /// </summary>
        public bool IsFacingLocationVisible
        {
            get => _isFacingLocationVisible;
            set
            {
                // Also refreshes the empty-text flags, because the location pair depends on this
                // value.
                if (_isFacingLocationVisible == value) return;
                _isFacingLocationVisible = value;
                RaisePropertyChanged();
                RaiseVisitedListsChanged();
            }
        }

        public bool IsFacingLocationReadOnly
        {
            get => _isFacingLocationReadOnly;
            set
            {
                if (_isFacingLocationReadOnly == value) return;
                _isFacingLocationReadOnly = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The same pairing for the location, gated by IsFacingLocationVisible instead of a
        /// read-only flag.
        /// </summary>
        public bool IsVisitedLocationEmptyTextVisible => IsFacingLocationVisible && IsAddingVisitedFacingLocations && FacingLocationViewModels.Count == 0;

        public string EmptyFacingLocationText => ActiveBatchViewModel?.GetText("EmptyFacingNotVisitedLocationText");

        public bool IsVisitedLocationDropdownVisible => IsFacingLocationVisible && !IsVisitedLocationEmptyTextVisible;

        /// <summary>
        /// These six flags depend on the mode, the selections and the list contents, so they are
        /// raised together whenever any of these changes.
        /// </summary>
        private void RaiseVisitedListsChanged()
        {
            RaisePropertyChangedByName(nameof(IsVisitedAreaIndexEmptyTextVisible));
            RaisePropertyChangedByName(nameof(IsFacingAreaDropdownVisible));
            RaisePropertyChangedByName(nameof(IsVisitedFacingTypeEmptyTextVisible));
            RaisePropertyChangedByName(nameof(IsFacingTypeDropdownVisible));
            RaisePropertyChangedByName(nameof(IsVisitedLocationEmptyTextVisible));
            RaisePropertyChangedByName(nameof(IsVisitedLocationDropdownVisible));
        }

        /// <summary>
        /// Called by the task when its facing switches between read-only and editable.
        /// </summary>
        internal void RaiseReadOnlyStateChanged()
        {
            // The read-only flags are computed from the task's state, so the page learns of the
            // switch only through these notifications.
            RaisePropertyChangedByName(nameof(IsFacingAreaIndexReadOnly));
            RaisePropertyChangedByName(nameof(IsFacingTypeReadOnly));
            RaiseVisitedListsChanged();
        }
        #endregion

        #region State in the task
        /// <summary>
        /// True once the facing is in the task's list of collected facings.
        /// </summary>
        public bool IsCollectedFacing { get; set; }

        /// <summary>
        /// The area, type or location of a collected facing was changed since then.
        /// </summary>
        public bool WasFacingTypeOrLocationUpdated { get; private set; }

        /// <summary>
        /// A collected facing open for changes; the task cannot be saved until the change is confirmed.
        /// </summary>
        public bool IsEditingCollectedFacing
        {
            get => _isEditingCollectedFacing;
            set
            {
                if (_isEditingCollectedFacing == value) return;
                _isEditingCollectedFacing = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards. CanDeleteFacingType always allows it, and
        /// the task handles the removal through DeleteFacingTypeRequested.
        /// </summary>
        public SyncCommand DeleteFacingTypeCommand => _deleteFacingType ?? (_deleteFacingType = new SyncCommand(DoDeleteFacingType, CanDeleteFacingType));

        private bool CanDeleteFacingType(object parameter)
        {
            return true;
        }

        private void DoDeleteFacingType(object parameter)
        {
            DeleteFacingTypeRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The picture of the facing's location, taken when every location needs one.
        /// </summary>
        public void SetMandatoryLocationPhotoFilePath(string fileName)
        {
            // Goes through the property so the page is notified. Storing the same name again
            // raises nothing.
            CF_LocationMandatoryImageFileName = fileName;
        }

        /// <summary>
        /// Attaches a facing loaded from the database to its task: the selections are set from the
        /// stored ids before the page binds to it.
        /// </summary>
        public void SetTaskViewModelForAlreadyCollectedFacingBeforeAttachingToBindingContext(TaskViewModel taskViewModel)
        {
            _taskViewModel = taskViewModel;
            // Set before resolving, so later selection changes by the user count as updates of a
            // collected facing. The resolve itself writes backing fields and marks nothing.
            IsCollectedFacing = true;
            ResolveSelectionsFromIds();
            // Computed after the resolve, as in the preset constructor, and written to the field
            // so no change is raised before binding.
            _isFacingLocationVisible = IsLocationDropdownVisible;
        }
        #endregion
    }
}
