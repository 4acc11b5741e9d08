/*
 * Holds a task's collected field values (the CF_ properties) and the flags the task form binds to,
 * to decide which inputs, panels and buttons to show. Most flags pass through a setting of
 * ActiveBatchViewModel and read false when there is no active batch. Each CF_ setter ignores an
 * equal value, otherwise stores it and raises a change notification; some setters also notify the
 * derived flags that read them. The facing commands swap the current CollectableFacingViewModel in
 * and out and toggle the panels for adding and for changing or deleting a facing. Whether the task
 * is a free item or an existing one follows from CF_IsCreatedByAuditorApp.
 */
using Cenovka.CrossStack.Shared;
using Microsoft.Maui.Controls;
using mikonboard.shared.xapps;
using Nito.AsyncEx;
using System;

namespace Cenovka.ViewModels
{
    //This is the VM for when we are adding a new Task or Editing an existing Task
    public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
    {
        #region collectable: package type

        /// <summary>
        /// Free-text package type. The equality guard compares strings by value, so assigning the
        /// same text again raises no notification.
        /// </summary>
        public string CF_PackageType
        {
            get
            {
                return _cfPackageType;
            }
            set
            {
                if (_cfPackageType == value) return;

                _cfPackageType = value;
                RaisePropertyChanged(nameof(CF_PackageType));
            }
        }

        /// <summary>
        /// Read-only pass-through with no setter. Nothing in this file raises a change notification
        /// for it, so bindings only see a new value when something re-reads it.
        /// </summary>
        public bool CollectPackageTypeDropdown
        {
            get
            {
                return ActiveBatchViewModel?.CollectPackageTypeDropdown ?? false;
            }
        }

        /// <summary>
        /// Kept apart from CF_PackageType, so a code id and free text can both be held at once.
        /// IsPackageTypeDropdownAndFreeTextCollected tells when the batch asks for both.
        /// </summary>
        public string CF_PackageTypeCodeId
        {
            get
            {
                return _CF_PackageTypeCodeId;
            }
            set
            {
                if (_CF_PackageTypeCodeId == value) return;
                _CF_PackageTypeCodeId = value;
                RaisePropertyChanged(nameof(CF_PackageTypeCodeId));
            }
        }

        #endregion





        #region collectable: volume

        /// <summary>
        /// Reads the batch's CollectVolumeWithUnitDropdown setting, not a setting of its own name.
        /// A missing batch gives false.
        /// </summary>
        public bool CollectProjectUnitDropdown
        {
            get
            {
                return ActiveBatchViewModel?.CollectVolumeWithUnitDropdown ?? false;
            }
        }

        /// <summary>
        /// Unit code chosen for the volume. It has the same guard-then-notify pattern as the other
        /// CF_ setters.
        /// </summary>
        public string CF_VolumeUnitCodeId
        {
            get
            {
                return _CF_VolumeUnitCodeId;
            }
            set
            {
                if (_CF_VolumeUnitCodeId == value) return;

                _CF_VolumeUnitCodeId = value;
                RaisePropertyChanged(nameof(CF_VolumeUnitCodeId));
            }

        }
        #endregion

        #region Collectable: FacingType, FacingType Location and TotalFacings

        /// <summary>
        /// Gates the facing-type section. It is false when no batch is active.
        /// </summary>
        public bool CollectProjectFacingType
        {
            get
            {
                return ActiveBatchViewModel?.CollectProjectFacingType ?? false;
            }
        }

        /// <summary>
        /// The command is built on first access and cached in _changeFacingCommand by ??=, so every
        /// binding gets the same instance.
        /// </summary>
        public SyncCommand ChangeFacingCommand => _changeFacingCommand ??=
            new SyncCommand(new System.Action<object>(DoChangeFacing), new System.Func<object, bool>(CanChangeFacing));

        /// <summary>
        /// Does nothing at all, not even the panel toggle, when there is no current facing.
        /// Otherwise it flips the change/delete panel and unlocks the facing location for editing.
        /// </summary>
        private void DoChangeFacing(object parameter)
        {
            if (CollectableFacingViewModel == null) return;

            // A toggle, so a second invocation hides the panel again.
            IsChangingOrDeletingFacingVisible = !IsChangingOrDeletingFacingVisible;


            // Both branches clear IsFacingLocationReadOnly. Only visibility differs, so the
            // location field is shown exactly when the facing's location dropdown is visible.
            if (CollectableFacingViewModel.IsLocationDropdownVisible)
            {
                CollectableFacingViewModel.IsFacingLocationReadOnly = false;
                CollectableFacingViewModel.IsFacingLocationVisible = true;
            }
            else
            {
                CollectableFacingViewModel.IsFacingLocationReadOnly = false;
                CollectableFacingViewModel.IsFacingLocationVisible = false;
            }
        }

        /// <summary>
        /// Always true, so the command is never disabled. The null check in DoChangeFacing is the
        /// only guard.
        /// </summary>
        private bool CanChangeFacing(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Lazily built and cached in _clearOrChangeCollectableFacingViewModel, like the other
        /// facing commands.
        /// </summary>
        public SyncCommand ClearOrChangeCollectableFacingViewModelCommand => _clearOrChangeCollectableFacingViewModel ??=
            new SyncCommand(new System.Action<object>(DoClearOrChangeCollectableFacingViewModel), new System.Func<object, bool>(CanClearOrChangeCollectableFacingViewModel));

        /// <summary>
        /// Drops the current facing so the user can start over, then resets the panels and asks the
        /// view to change a button border.
        /// </summary>
        private void DoClearOrChangeCollectableFacingViewModel(object parameter)
        {
            

            CollectableFacingViewModel = null;
            // Runs after the current facing is set to null, so the recalculation sees no current
            // facing.
            CalculateTotalFacings();
            // This toggles the same flag that DoAddFacingType toggles. Starting from false, adding
            // sets it to true and clearing brings it back to false.
            IsAddingNewFacingTypeVisible = !IsAddingNewFacingTypeVisible;
            // Forced to false rather than toggled, so the change/delete panel is always closed
            // after clearing.
            IsChangingOrDeletingFacingVisible = false;
            // Requests the border with true. The IsAddingVisitedFacingLocations setter always
            // requests it with false.
            RaiseRequestedChangingButtonBorder(new ButtonBorderRequestedEventArgs(true));
            
        }

        private bool CanClearOrChangeCollectableFacingViewModel(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The setter requests the button border with false on every assignment, even an unchanged
        /// one. The property change itself is raised only when the value really changes.
        /// </summary>
        public bool IsAddingVisitedFacingLocations
        {
            get
            {
                return _isAddingVisitedFacingLocations;
            }
            set
            {
                if (_isAddingVisitedFacingLocations == value)
                {
                    RaiseRequestedChangingButtonBorder(new ButtonBorderRequestedEventArgs(false));
                }
                else
                {
                    _isAddingVisitedFacingLocations = value;
                    RaisePropertyChanged(nameof(IsAddingVisitedFacingLocations));
                    RaiseRequestedChangingButtonBorder(new ButtonBorderRequestedEventArgs(false));
                }
            }
        }

        /// <summary>
        /// Lazily built and cached in _addFacingType. The parameter is expected to be a string.
        /// </summary>
        public SyncCommand AddFacingTypeCommand => _addFacingType ??=
            new SyncCommand(new System.Action<object>(DoAddFacingType), new System.Func<object, bool>(CanAddFacingType));

        /// <summary>
        /// Enforces a cap of 100 facings before anything else. The parameter is cast to string, so
        /// a non-string argument throws. A null parameter compares unequal to "NewFacing", so it
        /// sets IsAddingVisitedFacingLocations to true, the same as any other text.
        /// </summary>
        private void DoAddFacingType(object parameter)
        {
            // With 100 or more facings already listed, a warning dialog is shown and no new facing
            // is created.
            if (CollectableFacingViewModels.Count >= 100)
            {
                // The dialog's callback ignores the button result and returns a completed task, so
                // closing the warning does nothing else.
                ConfirmationDialogRequestedEventArgs TooManyFacingsWarning = new ConfirmationDialogRequestedEventArgs("Warning", "TooManyFacingsWarning",
                    new Func<bool, System.Threading.Tasks.Task>((bool result) => System.Threading.Tasks.Task.FromResult(0)), "Ok");
                RaiseConfirmationDialogRequested(TooManyFacingsWarning);
                return;
            }

            //Getting the parameter if it is adding new Facing or a previous one
            string isCompetition = (string)parameter;


            //if isCompetition is NewFacing return false for isAddingVisitedFacingLocations
            IsAddingVisitedFacingLocations = isCompetition != "NewFacing";

            // The new facing gets this task as its owner. The event hooks that follow route its
            // delete requests and min/max warning requests back to this view model.
            CollectableFacingViewModel toBeAssignedCompetitionCollectableVM = new CollectableFacingViewModel(this);
            //here we subscribe the Delete CollectableFacingTypeVM event
            toBeAssignedCompetitionCollectableVM.DeleteFacingTypeRequested += FacingVM_DeleteFacingTypeRequested;
            // Min/max value warnings raised inside the facing are answered by
            // FacingVM_CheckFacingTypeMaximumOrMinimumValuesRequested.
            toBeAssignedCompetitionCollectableVM.FacingTypeMinMaxValuesWarningDialogRequested += FacingVM_CheckFacingTypeMaximumOrMinimumValuesRequested;

            // Replaces any facing that was current before. Bindings see the new instance through
            // CollectableFacingViewModel.
            CollectableFacingViewModel = toBeAssignedCompetitionCollectableVM;

            // Toggled, not set. Calling add twice without clearing hides the add panel again.
            IsAddingNewFacingTypeVisible = !IsAddingNewFacingTypeVisible;
            IsChangingOrDeletingFacingVisible = false;
        }

        /// <summary>
        /// Always true. The 100-facing limit is checked inside DoAddFacingType instead of disabling
        /// the command.
        /// </summary>
        private bool CanAddFacingType(object parameter)
        {
            return true;
        }

        #endregion Collectable: FacingType and FacingType Location

        #region collectable: flavour

        /// <summary>
        /// Shows the flavour input when the batch asks for it. It is false without a batch.
        /// </summary>
        public bool CollectFlavour
        {
            get
            {
                return ActiveBatchViewModel?.CollectFlavour ?? false;
            }
        }

        /// <summary>
        /// Flavour text for this task, with the usual guard-then-notify setter.
        /// </summary>
        public string CF_Flavour
        {
            get
            {
                return _cfFlavour;
            }
            set
            {
                if (_cfFlavour == value) return;

                _cfFlavour = value;
                RaisePropertyChanged(nameof(CF_Flavour));
            }
        }

        #endregion





        #region collectable: colour
        /// <summary>
        /// Pass-through of the batch's colour setting. It is false without a batch.
        /// </summary>
        public bool CollectColour
        {
            get
            {
                return ActiveBatchViewModel?.CollectColour ?? false;
            }
        }

        /// <summary>
        /// Colour text. An equal value is ignored and raises nothing.
        /// </summary>
        public string CF_Colour
        {
            get
            {
                return _cfColour;
            }
            set
            {
                if (_cfColour == value) return;

                _cfColour = value;
                RaisePropertyChanged(nameof(CF_Colour));
            }
        }

        #endregion





        #region collectable: manufacturer

        /// <summary>
        /// Pass-through of the batch's manufacturer setting. It is false without a batch.
        /// </summary>
        public bool CollectManufacturer
        {
            get
            {
                return ActiveBatchViewModel?.CollectManufacturer ?? false;
            }
        }

        /// <summary>
        /// Manufacturer text, with the same pattern as the other string collectables.
        /// </summary>
        public string CF_Manufacturer
        {
            get
            {
                return _cfManufacturer;
            }
            set
            {
                if (_cfManufacturer == value) return;

                _cfManufacturer = value;
                RaisePropertyChanged(nameof(CF_Manufacturer));
            }
        }

        #endregion





        #region collectable: countryoforiginfreetext
        /// <summary>
        /// Free-text country-of-origin gate. It can be on together with the dropdown, which
        /// IsCountryDropdownAndFreeTextCollected reports.
        /// </summary>
        public bool CollectCountryOfOriginFreeText
        {
            get
            {
                return ActiveBatchViewModel?.CollectCountryOfOriginFreeText ?? false;
            }
        }

        /// <summary>
        /// The setter neither truncates nor rejects longer text. The 50-character limit applies
        /// only where a validator reads the data annotation.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string CF_CountryOfOrigin
        {
            get
            {
                return _cfCountryOfOrigin;
            }
            set
            {
                if (_cfCountryOfOrigin == value) return;

                _cfCountryOfOrigin = value;
                RaisePropertyChanged(nameof(CF_CountryOfOrigin));
            }
        }

        #endregion





        #region collectable: country of origin dropdown
        /// <summary>
        /// Dropdown country-of-origin gate. It is false without a batch.
        /// </summary>
        public bool CollectCountryOfOriginDropdown
        {
            get
            {
                return ActiveBatchViewModel?.CollectCountryOfOriginDropdown ?? false;
            }
        }

        /// <summary>
        /// Country code id, stored separately from the free-text CF_CountryOfOrigin.
        /// </summary>
        public string CF_CountryOfOriginCodeId
        {
            get
            {
                return _CF_CountryOfOriginCodeId;
            }
            set
            {
                if (_CF_CountryOfOriginCodeId == value) return;

                _CF_CountryOfOriginCodeId = value;
                RaisePropertyChanged(nameof(CF_CountryOfOriginCodeId));
            }
        }

        #endregion



        /// <summary>
        /// Besides its own notification, it notifies ShowL3CategoryInTheDescription, so bindings to
        /// that property re-read it whenever this flag flips.
        /// </summary>
        public bool ShowCategoriesForExistingItem
        {
            get
            {
                return _showCategoriesForExistingItem;
            }
            set
            {
                if (_showCategoriesForExistingItem == value) return;

                _showCategoriesForExistingItem = value;
                RaisePropertyChangedByName(nameof(ShowL3CategoryInTheDescription));
                RaisePropertyChanged(nameof(ShowCategoriesForExistingItem));
            }
        }

        /// <summary>
        /// When true, the category inputs below apply to existing items as well, not only to free
        /// items.
        /// </summary>
        public bool EnableCategoryWithL3HierarchyCollectionForAllItems
        {
            get
            {
                return ActiveBatchViewModel?.EnableCategoryWithL3HierarchyCollectionForAllItems ?? false;
            }
        }

        #region collectable: category with L3 Hierarchy

        /// <summary>
        /// True when the batch collects either plain category or category with L3 hierarchy. It
        /// decides whether the action sheet offers a category entry.
        /// </summary>
        public bool ShowInActionSheetIfCollectCategoryWithL3HierarchyOrCollectCategory //Category or Category with L3 Hierarchy
        {
            get
            {
                return ActiveBatchViewModel?.IsCollectingCategoryWithL3HierarchyOrCollectingCategory ?? false;
            }
        }

        /// <summary>
        /// Needs the batch's L3 setting plus either a free item or the all-items switch. For
        /// example, with the L3 setting on and an existing item, the result is false while
        /// EnableCategoryWithL3HierarchyCollectionForAllItems is false and true once it is on.
        /// </summary>
        public bool CollectCategoryWithL3HierarchyAndIsNewItemOrExistingTask
        {
            get
            {
                return (ActiveBatchViewModel?.CollectCategoryWithL3Hierarchy ?? false) && (IsCollectingFreeItem || EnableCategoryWithL3HierarchyCollectionForAllItems);
            }
        }

        /// <summary>
        /// True only for an existing item in a batch with both L3 category and free-item collection
        /// turned on. The == true comparisons turn a missing batch into false.
        /// </summary>
        public bool ShowCollectCategoryWithL3HierarchyForExistingItem
        {
            get
            {
                return ActiveBatchViewModel?.CollectCategoryWithL3Hierarchy == true && ActiveBatchViewModel?.EnableFreeItemCollection == true && IsCollectingFreeItem == false;
            }
        }

        /// <summary>
        /// Same rule as the L3 flag above, but keyed on the batch's plain CollectCategory setting.
        /// </summary>
        public bool CollectCategoryAndIsNewItemOrExistinTask
        {
            get
            {
                return (ActiveBatchViewModel?.CollectCategory ?? false) && (IsCollectingFreeItem || EnableCategoryWithL3HierarchyCollectionForAllItems);
            }
        }




        /// <summary>
        /// Chosen category id, shared by the plain and L3 category inputs as far as this file
        /// shows.
        /// </summary>
        public string CF_CategoryId
        {
            get { return _CF_CategoryId; }
            set
            {
                if (_CF_CategoryId == value) return;
                _CF_CategoryId = value;
                RaisePropertyChanged(nameof(CF_CategoryId));
            }
        }

        #endregion





        #region collectable: category

        /// <summary>
        /// The other-text box follows the same free-item-or-all-items rule as the category
        /// dropdowns.
        /// </summary>
        public bool CollectCategoryOtherTextAndIsNewItemOrExistingTask
        {
            get
            {
                return (ActiveBatchViewModel?.CollectCategoryOtherText ?? false) && (IsCollectingFreeItem || EnableCategoryWithL3HierarchyCollectionForAllItems);
            }
        }

        /// <summary>
        /// Free-text category, kept apart from CF_CategoryId.
        /// </summary>
        public string CF_CategoryOtherText
        {
            get
            {
                return _CF_CategoryOtherText;
            }
            set
            {
                if (_CF_CategoryOtherText == value) return;

                _CF_CategoryOtherText = value;
                RaisePropertyChanged(nameof(CF_CategoryOtherText));
            }
        }

        #endregion





        #region collectable: QualityCode

        /// <summary>
        /// Pass-through of the batch's quality-code setting. It is false without a batch.
        /// </summary>
        public bool CollectQualityCodeDropdown
        {
            get
            {
                return ActiveBatchViewModel?.CollectQualityCodeDropdown ?? false;
            }
        }

        /// <summary>
        /// Selected quality code id, with the usual guard-then-notify setter.
        /// </summary>
        public string CF_QualityCodeId
        {
            get
            {
                return _CF_QualityCodeId;
            }
            set
            {
                if (_CF_QualityCodeId == value) return;

                _CF_QualityCodeId = value;
                RaisePropertyChanged(nameof(CF_QualityCodeId));
            }
        }





        #endregion
        #region collectable: EAN

        /// <summary>
        /// Items created by the auditor app always collect an EAN, even when the batch does not ask
        /// for it or no batch is active.
        /// </summary>
        public bool CollectEan
        {
            get
            {
                return ActiveBatchViewModel?.CollectEan == true || CF_IsCreatedByAuditorApp == true;
            }
        }

        /// <summary>
        /// EAN text for this task. No format check is done in the setter.
        /// </summary>
        public string CF_EAN
        {
            get
            {
                return _cfEAN;
            }
            set
            {
                if (_cfEAN == value) return;

                _cfEAN = value;
                RaisePropertyChanged(nameof(CF_EAN));
            }
        }

        #endregion





        #region collectable: note

        /// <summary>
        /// Pass-through of the batch's note setting. It is false without a batch.
        /// </summary>
        public bool CollectNote
        {
            get
            {
                return ActiveBatchViewModel?.CollectNote ?? false;
            }
        }

        /// <summary>
        /// The setter also keeps CF_Note_Length in step. Setting "abc" makes the length 3, and
        /// setting null makes it 0.
        /// </summary>
        public string CF_Note
        {
            get
            {
                return _cfNote;
            }
            set
            {
                if (_cfNote == value) return;

                _cfNote = value;
                CF_Note_Length = _cfNote?.Length ?? 0;
                RaisePropertyChanged(nameof(CF_Note));
                RaisePropertyChangedByName(nameof(CF_Note_Length));
            }
        }

        /// <summary>
        /// A plain auto-property. Assigning it directly raises no notification and does not touch
        /// CF_Note; only the CF_Note setter keeps it current.
        /// </summary>
        public int CF_Note_Length { get; set; }

        #endregion

        #region collectable : CollectionTaskNumber  
        /// <summary>
        /// Integer task number with the usual equality guard, so re-setting the same number raises
        /// nothing.
        /// </summary>
        public int CF_TaskCollectionNumber
        {
            get
            {
                return _cF_TaskCollectionNumber;
            }
            set
            {
                if (_cF_TaskCollectionNumber == value) return;

                _cF_TaskCollectionNumber = value;
                RaisePropertyChanged(nameof(CF_TaskCollectionNumber));
            }
        }
        #endregion


        #region collectable: promomaterial

        /// <summary>
        /// Gates the promo-material yes/no input. It is false without a batch.
        /// </summary>
        public bool CollectIsPromoMaterialAvailableAtPOS
        {
            get
            {
                return ActiveBatchViewModel?.CollectIsPromoMaterialAvailableAtPOS ?? false;
            }
        }

        /// <summary>
        /// The backing field is nullable and the getter maps null to false. Assigning false to a
        /// null backing field still stores false and raises a notification, because null differs
        /// from false.
        /// </summary>
        public bool CF_IsPromoMaterialAvailableAtPOS
        {
            get
            {
                return _cfIsPromoMaterialAvailableAtPOS.GetValueOrDefault(false);
            }
            set
            {
                if (_cfIsPromoMaterialAvailableAtPOS == value) return;

                _cfIsPromoMaterialAvailableAtPOS = value;
                RaisePropertyChanged(nameof(CF_IsPromoMaterialAvailableAtPOS));
            }
        }

        #endregion





        #region collectable:substitute

        /// <summary>
        /// The same nullable backing pattern as the promo flag. A change also notifies the five
        /// visibility properties that depend on the substitute state, so the buttons and panels
        /// swap together.
        /// </summary>
        public bool CF_IsSubstitute
        {
            get
            {
                return _cfIsSubstitute.GetValueOrDefault(false);
            }
            set
            {
                if (_cfIsSubstitute == value) return;

                _cfIsSubstitute = value;
                RaisePropertyChanged(nameof(CF_IsSubstitute));
                RaisePropertyChangedByName(nameof(IsSubstituteButtonVisible));
                RaisePropertyChangedByName(nameof(IsNoSubstituteButtonVisible));
                RaisePropertyChangedByName(nameof(IsVolumePanelVisible));
                RaisePropertyChangedByName(nameof(IsCF_DescriptionPanelVisible));
                RaisePropertyChangedByName(nameof(IsCF_EANPanelVisible));
            }
        }

        #endregion





        #region collectable: custom collectable fields

        /// <summary>
        /// A custom field is collected only when the batch enables custom free-text fields and that
        /// field's label is not blank. A label of only spaces hides the field. Fields 02 to 05
        /// follow the same rule with their own labels.
        /// </summary>
        public bool CollectCustomCollectableFreeTextField01
        {
            get
            {
                return (ActiveBatchViewModel?.CollectCustomCollectableFreeTextFields ?? false) && !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableFreeTextField01Label);
            }
        }

        /// <summary>
        /// Value of custom field 01. Fields 02 to 05 below store their values the same way.
        /// </summary>
        public string CF_CustomCollectableFreeTextField01
        {
            get
            {
                return _cfCustomCollectableFreeTextField01;
            }
            set
            {
                if (_cfCustomCollectableFreeTextField01 == value) return;

                _cfCustomCollectableFreeTextField01 = value;
                RaisePropertyChanged(nameof(CF_CustomCollectableFreeTextField01));
            }
        }

        public bool CollectCustomCollectableFreeTextField02
        {
            get
            {
                return (ActiveBatchViewModel?.CollectCustomCollectableFreeTextFields ?? false) && !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableFreeTextField02Label);
            }
        }

        public string CF_CustomCollectableFreeTextField02
        {
            get
            {
                return _cfCustomCollectableFreeTextField02;
            }
            set
            {
                if (_cfCustomCollectableFreeTextField02 == value) return;

                _cfCustomCollectableFreeTextField02 = value;
                RaisePropertyChanged(nameof(CF_CustomCollectableFreeTextField02));
            }
        }

        public bool CollectCustomCollectableFreeTextField03
        {
            get
            {
                return (ActiveBatchViewModel?.CollectCustomCollectableFreeTextFields ?? false) && !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableFreeTextField03Label);
            }
        }

        public string CF_CustomCollectableFreeTextField03
        {
            get
            {
                return _cfCustomCollectableFreeTextField03;
            }
            set
            {
                if (_cfCustomCollectableFreeTextField03 == value) return;

                _cfCustomCollectableFreeTextField03 = value;
                RaisePropertyChanged(nameof(CF_CustomCollectableFreeTextField03));
            }
        }

        public bool CollectCustomCollectableFreeTextField04
        {
            get
            {
                return (ActiveBatchViewModel?.CollectCustomCollectableFreeTextFields ?? false) && !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableFreeTextField04Label);
            }
        }

        public string CF_CustomCollectableFreeTextField04
        {
            get
            {
                return _cfCustomCollectableFreeTextField04;
            }
            set
            {
                if (_cfCustomCollectableFreeTextField04 == value) return;

                _cfCustomCollectableFreeTextField04 = value;
                RaisePropertyChanged(nameof(CF_CustomCollectableFreeTextField04));
            }
        }

        public bool CollectCustomCollectableFreeTextField05
        {
            get
            {
                return (ActiveBatchViewModel?.CollectCustomCollectableFreeTextFields ?? false) && !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableFreeTextField05Label);
            }
        }

        public string CF_CustomCollectableFreeTextField05
        {
            get
            {
                return _cfCustomCollectableFreeTextField05;
            }
            set
            {
                if (_cfCustomCollectableFreeTextField05 == value) return;

                _cfCustomCollectableFreeTextField05 = value;
                RaisePropertyChanged(nameof(CF_CustomCollectableFreeTextField05));
            }
        }

        /// <summary>
        /// Overall switch for the custom free-text fields, without the per-label check.
        /// </summary>
        public bool CollectCustomCollectableFreeTextFields
        {
            get
            {
                return ActiveBatchViewModel?.CollectCustomCollectableFreeTextFields ?? false;
            }
        }

        /// <summary>
        /// Unlike the other flags, this one falls back to true, so it reports true when no batch is
        /// active.
        /// </summary>
        public bool CollectCustomCollectableDropdownFields
        {
            get
            {
                return ActiveBatchViewModel?.CollectCustomCollectableDropdownFields ?? true;
            }
        }

        /// <summary>
        /// The label getters pass through to the batch and return null when there is none. This is
        /// the null that the Collect...FieldNN checks treat as blank.
        /// </summary>
        public string CustomCollectableFreeTextField01Label
        {
            get => ActiveBatchViewModel?.CustomCollectableFreeTextField01Label;
        }

        public string CustomCollectableFreeTextField02Label
        {
            get => ActiveBatchViewModel?.CustomCollectableFreeTextField02Label;
        }

        public string CustomCollectableFreeTextField03Label
        {
            get => ActiveBatchViewModel?.CustomCollectableFreeTextField03Label;
        }

        public string CustomCollectableFreeTextField04Label
        {
            get => ActiveBatchViewModel?.CustomCollectableFreeTextField04Label;
        }

        public string CustomCollectableFreeTextField05Label
        {
            get => ActiveBatchViewModel?.CustomCollectableFreeTextField05Label;
        }

        /// <summary>
        /// Dropdown field labels pass through to the batch in the same way.
        /// </summary>
        public string CustomCollectableDropdownField01Label
        {
            get => ActiveBatchViewModel?.CustomCollectableDropdownField01Label;
        }

        public string CustomCollectableDropdownField02Label
        {
            get => ActiveBatchViewModel?.CustomCollectableDropdownField02Label;
        }

        public string CustomCollectableDropdownField03Label
        {
            get => ActiveBatchViewModel?.CustomCollectableDropdownField03Label;
        }

        public string CustomCollectableDropdownField04Label
        {
            get => ActiveBatchViewModel?.CustomCollectableDropdownField04Label;
        }

        public string CustomCollectableDropdownField05Label
        {
            get => ActiveBatchViewModel?.CustomCollectableDropdownField05Label;
        }

        /// <summary>
        /// A plain auto-property, so assigning it raises no notification, not even for
        /// IsCollectingFreeItem or CollectEan, which read it.
        /// </summary>
        public System.Nullable<bool> CF_IsCreatedByAuditorApp
        {
            get; set;
        }


        /// <summary>
        /// A plain auto-property holding the creating task's guid text. It has no notification or
        /// validation.
        /// </summary>
        public string CF_CreatedByAuditorAppTaskGuid { get; set; }

        /// <summary>
        /// A null flag counts as false, so a task with no origin recorded is treated as an existing
        /// item.
        /// </summary>
        public bool IsCollectingFreeItem
        {
            get => CF_IsCreatedByAuditorApp.GetValueOrDefault();
        }

        /// <summary>
        /// Always the opposite of IsCollectingFreeItem.
        /// </summary>
        public bool IsCollectingExistingItem
        {
            get => !IsCollectingFreeItem;
        }

        /// <summary>
        /// For an existing item, exactly one of the substitute and no-substitute buttons is shown,
        /// depending on CF_IsSubstitute. For a free item, neither is shown.
        /// </summary>
        public bool IsSubstituteButtonVisible
        {
            get => !CF_IsSubstitute && IsCollectingExistingItem;
        }

        /// <summary>
        /// Mirror of IsSubstituteButtonVisible for an item already marked as a substitute.
        /// </summary>
        public bool IsNoSubstituteButtonVisible
        {
            get => CF_IsSubstitute && IsCollectingExistingItem;
        }

        /// <summary>
        /// Hidden only for an existing item marked as a substitute. Free items and non-substitute
        /// existing items show the volume panel.
        /// </summary>
        public bool IsVolumePanelVisible
        {
            get => IsSubstituteButtonVisible || IsCollectingFreeItem;
        }

        #endregion


        /// <summary>
        /// The null-conditional invoke means that with no subscribers nothing happens. Being
        /// virtual lets a derived view model change how the request is raised.
        /// </summary>
        protected virtual void RaiseGoBackToTheListAndLoseUnsavedChangesRequested(GoBackToTheListAndLoseUnsavedChangesRequestedEventArgs e)
        {
            GoBackToTheListAndLoseUnsavedChangesRequested?.Invoke(this, e);
        }


        #region auditor app: skip button for collection of picture

        /// <summary>
        /// Needs a task created by the auditor app and a non-blank CF_CompletedBy. A null auditor
        /// flag counts as false.
        /// </summary>
        public bool IsSkipButtonVisibleForNewItem
        {
            get => CF_IsCreatedByAuditorApp.GetValueOrDefault(false) && !string.IsNullOrWhiteSpace(CF_CompletedBy);
        }

        #endregion


        /// <summary>
        /// The == true comparison gives false when there is no batch.
        /// </summary>
        public bool IsPricePanelVisible
        {
            get
            {
                return (ActiveBatchViewModel?.IsPricePanelVisible == true);
            }
        }

        /// <summary>
        /// Second price panel. It is also false without a batch.
        /// </summary>
        public bool IsPricePanel2Visible
        {
            get
            {
                return (ActiveBatchViewModel?.IsPricePanel2Visible == true);
            }
        }

        /// <summary>
        /// Gates the actual-price entry on the batch's CollectPrice setting.
        /// </summary>
        public bool IsActualPriceVisible
        {
            get
            {
                return ActiveBatchViewModel?.CollectPrice ?? false;
            }
        }


        /// <summary>
        /// Inside the second price panel, the actual price is shown when the regular price is
        /// missing and the regular price otherwise, so exactly one of the two is true.
        /// </summary>
        public bool IsActualPriceVisibleInPricePanel2
        {
            get => CF_RegularPriceIsMissing;
        }

        public bool IsRegularPriceVisibleInPricePanel2
        {
            get => CF_RegularPriceIsMissing == false;
        }

        /// <summary>
        /// Shown when the batch collects either the regular price or the promo flag.
        /// </summary>
        public bool IsPromoVisible
        {
            get
            {
                return (ActiveBatchViewModel?.CollectRegularPrice ?? false) || (ActiveBatchViewModel?.CollectIsPromo ?? false);
            }
        }

        public bool IsPresentVisible
        {
            get
            {
                return ActiveBatchViewModel?.CollectPresence ?? false;
            }
        }

        public bool IsSearchableCatalogItemVisible
        {
            get
            {
                return ActiveBatchViewModel?.CollectSearchableCatalogItem ?? false;
            }
        }

        /// <summary>
        /// The regular price appears only once the task is marked as a promo price and the batch
        /// collects regular prices.
        /// </summary>
        public bool IsRegularPriceVisible
        {
            get
            {
                return CF_IsPromoPrice && (ActiveBatchViewModel?.CollectRegularPrice ?? false);
            }
        }

        /// <summary>
        /// True only when the batch collects country both as a dropdown and as free text. A missing
        /// batch gives false.
        /// </summary>
        public bool IsCountryDropdownAndFreeTextCollected
        {
            get
            {
                return ActiveBatchViewModel?.CollectCountryOfOriginDropdown == true && ActiveBatchViewModel?.CollectCountryOfOriginFreeText == true;
            }
        }

        /// <summary>
        /// Same both-modes check for calibre.
        /// </summary>
        public bool IsCalibreDropdownAndFreeTextCollected
        {
            get
            {
                return ActiveBatchViewModel?.CollectCalibre == true && ActiveBatchViewModel?.CollectCalibreFreeText == true;
            }
        }

        /// <summary>
        /// Same both-modes check for package type.
        /// </summary>
        public bool IsPackageTypeDropdownAndFreeTextCollected
        {
            get
            {
                return ActiveBatchViewModel?.CollectPackageTypeDropdown == true && ActiveBatchViewModel?.CollectPackageTypeFreeText == true;
            }
        }

        /// <summary>
        /// Checks the promo-type free text together with promo details.
        /// </summary>
        public bool IsPromoTypeDropdownAndFreeTextCollected
        {
            get
            {
                return ActiveBatchViewModel?.CollectPromoTypeFreeText == true && ActiveBatchViewModel?.CollectPromoDetails == true;
            }
        }

        /// <summary>
        /// Both category modes must be on, and the same free-item-or-all-items rule as the other
        /// category flags applies.
        /// </summary>
        public bool IsCategoryDropdownAndFreeTextCollected
        {
            get
            {
                return ActiveBatchViewModel?.CollectCategory == true && ActiveBatchViewModel?.CollectCategoryOtherText == true && (IsCollectingFreeItem || EnableCategoryWithL3HierarchyCollectionForAllItems);
            }
        }

        /// <summary>
        /// Any of the three volume modes (with unit, without unit, or with a unit dropdown) shows
        /// the volume input.
        /// </summary>
        public bool IsVolumeVisible
        {
            get
            {
                return (ActiveBatchViewModel?.CollectVolume ?? false) || (ActiveBatchViewModel?.CollectVolumeWithoutUnit ?? false) || (ActiveBatchViewModel?.CollectVolumeWithUnitDropdown ?? false);
            }
        }

        /// <summary>
        /// The 00 button follows the volume input unless the batch explicitly hides it. Without a
        /// batch, IsVolumeVisible is already false.
        /// </summary>
        public bool Is00VisibleNextToTheVolume
        {
            get
            {
                return (IsVolumeVisible) && (ActiveBatchViewModel?.Hide00ButtonNextToTheVolumeEntryField != true);
            }
        }

        /// <summary>
        /// The price 00 buttons share one rule: the field must be visible, price decimals must not
        /// be enabled, and the hide setting must be false. For example, with the actual price
        /// visible, decimals off and hide off, the result is true; turning decimals on makes it
        /// false.
        /// </summary>
        public bool Is00VisibleNextToTheActualPrice
        {
            get
            {
                return (IsActualPriceVisible) && (EnablePriceDecimals != true) && (Hide00ButtonNextToThePriceFields == false);
            }
        }


        /// <summary>
        /// Same rule applied to the regular price field.
        /// </summary>
        public bool Is00VisibleNextToTheRegularPrice
        {
            get
            {
                return (IsRegularPriceVisible) && (EnablePriceDecimals != true) && (Hide00ButtonNextToThePriceFields == false);
            }
        }


        /// <summary>
        /// Same rule for the actual price in the second panel. It follows CF_RegularPriceIsMissing
        /// through IsActualPriceVisibleInPricePanel2.
        /// </summary>
        public bool Is00VisibleNextToActualPrice2
        {
            get
            {
                return (IsActualPriceVisibleInPricePanel2) && (EnablePriceDecimals != true) && (Hide00ButtonNextToThePriceFields == false);
            }
        }

        /// <summary>
        /// Same rule for the regular price in the second panel.
        /// </summary>
        public bool Is00VisibleNextToRegularPrice2
        {
            get
            {
                return (IsRegularPriceVisibleInPricePanel2) && (EnablePriceDecimals != true) && (Hide00ButtonNextToThePriceFields == false);
            }
        }


        /// <summary>
        /// Gates the price-per-unit field. It is false without a batch.
        /// </summary>
        public bool IsPricePerUnitVisible
        {
            get
            {
                return ActiveBatchViewModel?.CollectPricePerUnit ?? false;
            }
        }

        /// <summary>
        /// Same 00-button rule as the other price fields.
        /// </summary>
        public bool Is00VisibleNextToThePricePerUnit
        {
            get
            {
                return (IsPricePerUnitVisible) && (EnablePriceDecimals != true) && (Hide00ButtonNextToThePriceFields == false);
            }
        }

        /// <summary>
        /// Never mandatory while the field is hidden, even if the batch marks it as mandatory.
        /// </summary>
        public bool PricePerUnitIsMandatory
        {
            get
            {
                return IsPricePerUnitVisible && ActiveBatchViewModel?.PricePerUnitIsMandatory == true;
            }
        }

        /// <summary>
        /// Pass-through of the batch's SearchOtherEans setting. It is false without a batch.
        /// </summary>
        public bool SearchOtherEans
        {
            get
            {
                return ActiveBatchViewModel?.SearchOtherEans == true;
            }
        }
        /// <summary>
        /// Pass-through of the batch setting that requires an EAN for substitutes. It is false
        /// without a batch.
        /// </summary>
        public bool RequireEanForSubstitute
        {
            get
            {
                return ActiveBatchViewModel?.RequireEanForSubstitute == true;
            }
        }

        /// <summary>
        /// Pass-through of the batch's CollectPriceValidity setting. It is false without a batch.
        /// </summary>
        public bool IsCollectPriceValidityVisible
        {
            get
            {
                return ActiveBatchViewModel?.CollectPriceValidity == true;
            }
        }

        /// <summary>
        /// Pass-through of the batch's CollectPromoTypeValidity setting. It is false without a
        /// batch.
        /// </summary>
        public bool IsCollectPromoTypeValidityVisible
        {
            get
            {
                return ActiveBatchViewModel?.CollectPromoTypeValidity == true;
            }
        }

        /// <summary>
        /// Pass-through of the batch setting that requires a picture for each facing location. It
        /// is false without a batch.
        /// </summary>
        public bool RequirePicturePerEachFacingTypeLocation
        {
            get
            {
                return ActiveBatchViewModel?.RequirePicturePerEachFacingTypeLocation == true;
            }
        }
    }
}
