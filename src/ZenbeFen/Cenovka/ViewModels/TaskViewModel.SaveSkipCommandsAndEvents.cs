using Cenovka.CrossStack.Shared;
using Cenovka.Model;
using mikonboard.shared.xapps;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cenovka.ViewModels
{
    public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
    {
        #region Validation/Invalidation of ViewModel

        /// <summary>
        /// It is used to raise confirmation dialogs only for first invalidated data.
        /// </summary>
        protected virtual async Task ClearInvalidDataAndRaiseConfirmationDialogsAndAskForMandatoryPicture(bool moveNext, string nextEan)
        {
            sw = Stopwatch.StartNew();
            #if DEBUG
                System.Diagnostics.Debug.WriteLine("         >>                      ClearInvalidDataAdAndRaiseConfirmationDialogsAndAskForMandatoryPicture.");
            #endif
            ClearEmptyFacingTypes();
            ClearPriceAndPromoTypeValidity();

            this.moveNext = moveNext;
            this.nextEan = nextEan;
            takeMandatoryPicture = false;
            wereAllDialogsCompleted = true;
            confirmationDialogRequestedEventArgs = null;
            if (IsPictureAlwaysRequired())
                takeMandatoryPicture = true;

            // The checks run one after another up to the mandatory picture and the completion
            // (CheckAndConfirm_FinalStage); a check that raises a dialog goes on from its callback.
            await CheckAndConfirm_EditedFacingIsConfirmedStage();

            #if DEBUG
                System.Diagnostics.Debug.WriteLine("ExecutionStopWatch 4: ClearInvalidDataAdAndRaiseConfirmationDialogsAndAskForMandatoryPicture: " + sw.ElapsedMilliseconds);
            #endif
        }
        #endregion Validation/Invalidation of viewmodel

        #region ClearPriceOrPromoTypeValidityCommand
        private SyncCommand _clearPriceOrPromoTypeValidity;
        public SyncCommand ClearPriceOrPromoTypeValidityCommand
        {
            get => _clearPriceOrPromoTypeValidity ?? (_clearPriceOrPromoTypeValidity = new SyncCommand(DoClearPriceOrPromoTypeValidity, CanClearPriceOrPromoTypeValidity));
        }
        private bool CanClearPriceOrPromoTypeValidity(object parameter)
        {
            return true;
        }
        private void DoClearPriceOrPromoTypeValidity(object parameter)
        {
            switch (parameter as string)
            {
                case "ActualPriceFrom":
                    CF_ActualPriceValidFrom = null;
                    break;
                case "ActualPriceTo":
                    CF_ActualPriceValidTo = null;
                    break;
                case "PromoType1ValidFrom":
                    CF_PromoType1ValidFrom = null;
                    break;
                case "PromoType1ValidTo":
                    CF_PromoType1ValidTo = null;
                    break;
                case "PromoType2ValidFrom":
                    CF_PromoType2ValidFrom = null;
                    break;
                case "PromoType2ValidTo":
                    CF_PromoType2ValidTo = null;
                    break;
                case "PromoType3ValidFrom":
                    CF_PromoType3ValidFrom = null;
                    break;
                case "PromoType3ValidTo":
                    CF_PromoType3ValidTo = null;
                    break;
            }
        }
        #endregion ClearPriceOrPromoTypeValidityCommand

        private void ClearPriceAndPromoTypeValidity()
        {
            if (!IsCollectPriceValidity)
            {
                CF_ActualPriceValidFrom = null;
                CF_ActualPriceValidTo = null;
            }
            if (!IsCollectPromoType1Validity)
            {
                CF_PromoType1ValidFrom = null;
                CF_PromoType1ValidTo = null;
            }
            if (!IsCollectPromoType2Validity)
            {
                CF_PromoType2ValidFrom = null;
                CF_PromoType2ValidTo = null;
            }
            if (!IsCollectPromoType3Validity)
            {
                CF_PromoType3ValidFrom = null;
                CF_PromoType3ValidTo = null;
            }
        }

        private void RecalculateVisitedAndNewFacingLocationsForListOfCollectableFacingViewModels()
        {
            if (!CollectProjectFacingType)
                return;
            foreach (var collectableFacingViewModel in CollectableFacingViewModels)
            {
                if (collectableFacingViewModel.WasFacingTypeOrLocationUpdated)
                {
                    RecalculateVisitedAndNewFacingLocations(collectableFacingViewModel);
                }
            }
        }

        private FacingTypeLocationAndImageTuple AddCollectedFacingToCollectionForSaveAndGetCollectedData()
        {
            if (!CollectProjectFacingType)
                return new FacingTypeLocationAndImageTuple();

            if (CollectableFacingViewModel == null)
                return new FacingTypeLocationAndImageTuple();

            this.CollectableFacingViewModel.IsCollectedFacing = true;
            CollectableFacingViewModels.Add(this.CollectableFacingViewModel);
            FacingTypeLocationAndImageTuple justCollectedFacingTypeLocationAndImageTupleData =
                new FacingTypeLocationAndImageTuple()
                {
                    ProjectFacingTypeId = this.CollectableFacingViewModel.ProjectFacingTypeId,
                    ProjectFacingLocationId = this.CollectableFacingViewModel.ProjectFacingLocationId,
                    ProjectAreaNameId = this.CollectableFacingViewModel.ProjectAreaNameId,
                    ProjectAreaIndexId = this.CollectableFacingViewModel.ProjectAreaIndexId,
                    CF_LocationMandatoryImageFileName =
                    this.CollectableFacingViewModel.CF_LocationMandatoryImageFileName
                };

            RecalculateVisitedAndNewFacingLocations(this.CollectableFacingViewModel);
            this.CollectableFacingViewModel = null;
            IsAddingNewFacingTypeVisible = false;

            if (!this.ActiveBatchViewModel.IsCopyingFacingsToTheNextTask)
            {
                RaiseRequestedChangingButtonBorder(new ButtonBorderRequestedEventArgs(true));
            }

            return justCollectedFacingTypeLocationAndImageTupleData;
        }

        #region Events
        public event EventHandler RequestedPopingPageFromNavigationStack;
        public event EventHandler<ButtonBorderRequestedEventArgs> RequestedChangingButtonBorder;
        public event EventHandler<ConfirmationDialogRequestedEventArgs> ConfirmationDialogRequested;
        public event EventHandler<TakeMandatoryPictureRequestedEventArgs> TakeMandatoryPictureRequested;
        public event EventHandler<TakeMandatoryPictureForFacingLocationRequestedEventArgs> TakeMandatoryPictureForFacingLocationRequested;
        public event EventHandler<PromoTypeFocusedEventArgs> PromoTypeFocused;
        public event EventHandler<EventArgs> TaskVolumeFocusRequested;
        public event EventHandler<EventArgs> PriceFocusRequested;
        public event EventHandler<EventArgs> UnfocusActualPriceRequested;
        public event EventHandler<EventArgs> UnfocusRegularPriceRequested;
        public event EventHandler<EventArgs> UnfocusVolumeRequested;
        public event EventHandler<EventArgs> EanFocusRequested;
        public event EventHandler<EventArgs> FacingPropertyFocusRequested;
        public virtual void RaiseFacingPropertyFocusRequested(EventArgs e) => FacingPropertyFocusRequested?.Invoke(this, e);
        public event EventHandler<GoBackToTheListAndLoseUnsavedChangesRequestedEventArgs>
        GoBackToTheListAndLoseUnsavedChangesRequested;
        #endregion Events

        #region MoveNextAndUpdateBatchFilter
        private async Task<(bool, string)> MoveNextAndUpdateBatchFilter(string nextEan)
        {
            if (_closingTaskReentrantLock)
                return (true, "");
            if (this.ActiveBatchViewModel == null)
                return (true, "");
            _closingTaskReentrantLock = true;
            try
            {
                // Remove from filtered list if needed
                RemoveFromFilteredListIfNeeded();

                if (!string.IsNullOrWhiteSpace(nextEan))
                {
                    #if DEBUG
                        System.Diagnostics.Debug.WriteLine("Move to the next: " + nextEan);
                    #endif
                    // Create or open new task
                    return await this.ActiveBatchViewModel.OpenOrCreateTaskWithEan(nextEan);
                }
                else
                {
                    // Move to next task if it exists
                    string nextid = this.ActiveBatchViewModel.GetNextTaskViewModelIdInCurrentSearch(Id);
                    if (!string.IsNullOrWhiteSpace(nextid))
                    {
                        await this.ActiveBatchViewModel.OpenTaskCommand.ExecuteAsync(nextid);
                    }
                    else
                    {
                        // If there is no next item to complete, let the list page be visible to allow
                        // searching for another EAN.
                        this.ActiveBatchViewModel.SearchTerm = nextEan;
                        RaiseRequestedPopingPageFromNavigationStack();
                    }
                    return (true, "");
                }
            }
            finally
            {
                _closingTaskReentrantLock = false;
            }
        }
        #endregion MoveNextAndUpdateBatchFilter

        #region GoBackToTheListCommand
        public AsyncCommand GoBackToTheListCommand { get => _goBackToTheList
            ?? (_goBackToTheList = new AsyncCommand(DoGoBackToTheListAsync, CanGoBackToTheList)); }
        bool CanGoBackToTheList(object parameter)
        {
            return true;
        }

        async Task DoGoBackToTheListAsync(object parameter, CancellationToken cancellationToken)
        {
            bool hasSomeUnsavedChanges = await this.ActiveBatchViewModel.CheckIfViewModelUpdatedSinceLodedFromLocalRepository(this);
            if (hasSomeUnsavedChanges)
            {
                RaiseGoBackToTheListAndLoseUnsavedChangesRequested(new GoBackToTheListAndLoseUnsavedChangesRequestedEventArgs());
            }
            else
            {
                await GoBackAndLoseUnsavedChanges();
            }

        }
        public async Task GoBackAndLoseUnsavedChanges()
        {
            await this.ActiveBatchViewModel.ResetViewModelFromLocalRepositoryAsync(this);

            RaiseRequestedPopingPageFromNavigationStack();
        }
        #endregion GoBackToTheListCommand

        #region RemoteFromFilteredListIfNeeded
        void RemoveFromFilteredListIfNeeded()
        {
            this.ActiveBatchViewModel?.UpdateTaskBasicInfoViewModelAndRemoveFromFilteredIfNeeded(this);
        }
        #endregion RemoveFromFilteredListIfNeeded

        #region SaveCommand
        public AsyncCommand SaveCommand { get => _save ?? (_save = new AsyncCommand(DoSaveAsync, CanSave)); }
        bool CanSave(object argument)
        {
            return IsValid;
        }

        async Task DoSaveAsync(object arguument, CancellationToken cancellationToken)
        {
            // (1) Confirm invalidated data
            await ClearInvalidDataAndRaiseConfirmationDialogsAndAskForMandatoryPicture(false, null);
        }

        /// <summary>
        /// It is entered when all invalide data should be confirmed.
        /// </summary>
        public async Task ConfirmAllDataAndMarkAsCompleted(bool moveNext, string nextEan)
        {
            // (2) Mark as completed
            await MarkAsCompletedAsync();

            // Navigate out
            if (!moveNext)
            {
                await CloseTaskViewAndUpdateBacthFilterAsync();
            }
            else
            {
                (bool, string) isMovedNext = await MoveNextAndUpdateBatchFilter(nextEan);
                if (!isMovedNext.Item1)
                {
                    await CloseTaskViewAndUpdateBacthFilterAsync();
                    this.ActiveBatchViewModel.SearchTerm = nextEan;
                    this.ActiveBatchViewModel.ThereIsNoItemToShowMessage = isMovedNext.Item2;
                }
            }
        }

        public Task CloseTaskViewAndUpdateBacthFilterAsync()
        {
            if (_closingTaskReentrantLock)
                return Task.FromResult(0);
            _closingTaskReentrantLock = true;
            try
            {
                // Is next in list to complete?
                string nextid = this.ActiveBatchViewModel?.GetNextTaskViewModelIdInCurrentSearch(Id);

                // Remove from filtered list if needed
                RemoveFromFilteredListIfNeeded();

                // Update search parameters to catalog items with selected selected facing criterias
                // and values (e.g. displayed cigs/snus)
                SetCatalogItemSearchParameters();

                if (string.IsNullOrWhiteSpace(nextid) && this.ActiveBatchViewModel != null)
                {
                    // If there is no next item to complete, let the list page be visible to allow
                    // searching for another EAN.
                    this.ActiveBatchViewModel.SearchTerm = null;
                }
                RaiseRequestedPopingPageFromNavigationStack();
            }
                finally
                {
                    _closingTaskReentrantLock = false;
                }
                return Task.FromResult(0);

        }
        #region IsBusy
        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                RaisePropertyChanged();
            }
        }
        #endregion IsBusy

        async Task MarkAsCompletedAsync(bool wasSkipped = false)
        {
            IsBusy = true;

            bool keepsTaskCollectionNumber = ((CF_CompletedAt.HasValue && CF_TaskCollectionNumber > 0) || wasSkipped);
            CF_WasSkipped = wasSkipped;
            CF_CompletedAt = DateTimeOffset.Now;
            CF_CompletedBy = ActiveBatchViewModel?.ActiveUsername ?? "#N/A";
            CF_CompletedByApplicationVersion = ActiveBatchViewModel?.ApplicationVersion;
            // if EAN was corrected, the remark "Invalid EAN or non-existing item" has to be removed
            ClearWarningMessageForInvalidEanOrNotExistedItem();
            RecalculateVisitedAndNewFacingLocationsForListOfCollectableFacingViewModels();

            if (IsSubstituteButtonVisible)
            {
                CF_Description = null; // It is highlighted by UI.
            }

            if (IsCollectingFreeItem && !wasSkipped)
            {
                UpdateSkuValuesForFreeItem();
            }

            if (this.ActiveBatchViewModel != null)
            {
                FacingTypeLocationAndImageTuple justCollectedFacingTypeLocationAndImageTupleData = AddCollectedFacingToCollectionForSaveAndGetCollectedData();
                this.ActiveBatchViewModel.UpdateLastTaskDataAndFacingsToCopyBetweenTasks(this, justCollectedFacingTypeLocationAndImageTupleData);

                int maxIndex = ActiveBatchViewModel.MaxNumberOfCollectedTasks;
                if (!keepsTaskCollectionNumber)
                {
                    CF_TaskCollectionNumber = maxIndex + 1;
                }

                await this.ActiveBatchViewModel.UpdateChangedTaskInLocalRepositoryAsync(this);

                // This is data is required for TaskBasicInfoC rm view used for managing list.
                if (!keepsTaskCollectionNumber)
                {
                    ActiveBatchViewModel.MaxNumberOfCollectedTasks++;
                }
            }

            IsBusy = false;
        }
        #endregion SaveCommand

        #region SkipCommand
        public AsyncCommand SkipCommand { get => _skip ?? (_skip = new AsyncCommand(DoSkipAsync, CanSkip)); }
        bool CanSkip(object parameter)
        {
            return true;
        }

        async Task DoSkipAsync(object parameter, CancellationToken cancellationToken)
        {
            await MarkAsCompletedAsync(true);
            RemoveFromFilteredListIfNeeded();
            if (this.ActiveBatchViewModel != null)
                this.ActiveBatchViewModel.SearchTerm = null; // display all items
            RaiseRequestedPopingPageFromNavigationStack();
        }
        #endregion SkipCommand

        public void UpdateSkuValuesForFreeItem()
        {
            if (CF_IsCreatedByAuditorApp.GetValueOrDefault())
            {
                if (string.IsNullOrWhiteSpace(SkuDescription))
                    SkuDescription = "[*Free Item]: " + (CF_Description ?? CF_EAN);

                if (string.IsNullOrWhiteSpace(SkuPrimaryEan))
                    SkuPrimaryEan = CF_EAN;

                if (string.IsNullOrWhiteSpace(SkuSupplierName))
                    SkuSupplierName = CF_Manufacturer;

                if (!SkuVolume.HasValue)
                    SkuVolume = CF_Volume;

                if (string.IsNullOrWhiteSpace(SkuUnit))
                    SkuUnit = CF_VolumeUnit;

                if (!string.IsNullOrWhiteSpace(CF_Description) && string.IsNullOrWhiteSpace(CF_EAN))
                {
                    IsCF_DescriptionHidden = true;
                }
                if (string.IsNullOrWhiteSpace(CF_Description) && !string.IsNullOrWhiteSpace(CF_EAN))
                {
                    IsCF_EANHidden = true;
                }
            }
        }

        #region EanFocusRequest
        protected virtual void RaiseRequestedPopingPageFromNavigationStack() => RequestedPopingPageFromNavigationStack?.Invoke(this, EventArgs.Empty);

        protected virtual void RaiseRequestedChangingButtonBorder(ButtonBorderRequestedEventArgs e) => RequestedChangingButtonBorder?.Invoke(this, e);

        protected virtual void RaiseConfirmationDialogRequested(ConfirmationDialogRequestedEventArgs e) => ConfirmationDialogRequested?.Invoke(this, e);
        protected virtual void RaiseTakeMandatoryPictureRequested(TakeMandatoryPictureRequestedEventArgs e) => TakeMandatoryPictureRequested?.Invoke(this, e);
        public virtual void RaiseTakeMandatoryPictureForFacingLocationRequested(TakeMandatoryPictureForFacingLocationRequestedEventArgs e) => TakeMandatoryPictureForFacingLocationRequested?.Invoke(this, e);
        protected virtual void RaisePromoTypeFocused(PromoTypeFocusedEventArgs e) => PromoTypeFocused?.Invoke(this, e);
        protected virtual void RaiseEanFocusRequested() => EanFocusRequested?.Invoke(this, EventArgs.Empty);

        protected virtual void RaisePriceFocusRequested() => PriceFocusRequested?.Invoke(this, EventArgs.Empty);

        protected virtual void RaiseUnfocusActualPriceRequested() => UnfocusActualPriceRequested?.Invoke(this, EventArgs.Empty);

        protected virtual void RaiseUnfocusRegularPriceRequested() => UnfocusRegularPriceRequested?.Invoke(this, EventArgs.Empty);

        protected virtual void RaiseVolumeFocusRequested() => TaskVolumeFocusRequested?.Invoke(this, EventArgs.Empty);
        #endregion EanFocusRequest

        public (bool priceCheckingResult, string textToDisplay, bool takePicture, string? yesConfButtonText, string? noCancelButtonText) CheckIfPricePerUnitComparedToPromotedAndNonPromotedPriceIsInRange()
        {
            string msg = "";
            int? priceToCompare = null;
            int? priceToCompare2 = null;
            int? comparedPrice = null;
            int? comparedPrice2 = null;
            bool wasDialogRequested = false;
            string? message = null;
            bool requestedMandatoryPicture = false;
            string? cancelButtonText = null;
            string? okButtonText = null;
            if ((!this.ActiveBatchViewModel.CollectPrice.GetValueOrDefault() && !this.ActiveBatchViewModel.CollectRegularPrice.GetValueOrDefault() && !this.ActiveBatchViewModel.CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing.GetValueOrDefault())
                || ActionIfPricePerUnitComparedToActualAndNonPromotedPriceIsOutOfRange ==
                ConfirmationAction.None || !this.ActiveBatchViewModel.CollectPricePerUnit.GetValueOrDefault())
            {
                return (false, null, false, null, null);
            }
            bool isVolumeUsed = this.ActiveBatchViewModel.CollectVolume.GetValueOrDefault() || this.ActiveBatchViewModel.CollectVolumeWithoutUnit.GetValueOrDefault() || this.ActiveBatchViewModel.CollectVolumeWithUnitDropdown.GetValueOrDefault();
            if (CF_VolumeString == "0000")
                return (false, null, false, null, null);
            double taskVolume = CF_Volume.GetValueOrDefault();
            double skuVolume = SkuVolume.GetValueOrDefault();
            double volume = taskVolume;
            if (taskVolume == 0.0 && skuVolume != 0.0 && !VolumeIsMandatory)
            {
                volume = skuVolume;
            }
            if (taskVolume == 0.0 && skuVolume == 0.0)
            {
                if (isVolumeUsed)
                    return (true, this.ActiveBatchViewModel.GetText("VolumeIsRequiredToValidatePricePerUnit"), false, null, null);
                else
                    return (false, null, false, null, null);
            }
            bool isPricePerUnitOutOfRangeToActualPrice = false;
            bool isPricePerUnitOutOfRangeToNonPromotedPrice = false;
            bool isPricePerUnitOutOfRangeToActualOrNonPromotedPrice = false;
            int? allowedPricePerUnitRange = null;
            bool isActualPriceOutOfRange = false;
            bool isNonPromotedPriceOutOfRange = false;
            switch (PricePerUnitAppliedTo)
            {
                case PricePerUnitCheckAppliedTo.ActualPrice:
                    (allowedPricePerUnitRange, isActualPriceOutOfRange) = ValidatePricePerUnitToPricePerPackage(volume, CF_ActualPrice);
                    isPricePerUnitOutOfRangeToActualPrice = isActualPriceOutOfRange;
                    priceToCompare = allowedPricePerUnitRange;
                    break;
                case PricePerUnitCheckAppliedTo.NonPromotedPrice:
                    (allowedPricePerUnitRange, isNonPromotedPriceOutOfRange) = ValidatePricePerUnitToPricePerPackage(volume, NonPromotedPrice);
                    isPricePerUnitOutOfRangeToNonPromotedPrice = isNonPromotedPriceOutOfRange;
                    priceToCompare2 = allowedPricePerUnitRange;
                    break;
                case PricePerUnitCheckAppliedTo.ActualOrNonPromotedPrice:
                    (int? pricePerUnitRange, bool isPricePerUnitOutOfRange) actualValueCheck = ValidatePricePerUnitToPricePerPackage(volume, CF_ActualPrice);
                    (int? pricePerUnitRange, bool isPricePerUnitOutOfRange) nonPromotedPriceCheck = ValidatePricePerUnitToPricePerPackage(volume, NonPromotedPrice);
                    isPricePerUnitOutOfRangeToActualOrNonPromotedPrice = actualValueCheck.isPricePerUnitOutOfRange && nonPromotedPriceCheck.isPricePerUnitOutOfRange;
                    priceToCompare = actualValueCheck.pricePerUnitRange;
                    priceToCompare2 = nonPromotedPriceCheck.pricePerUnitRange;
                    break;
            }

            switch (ActionIfPricePerUnitComparedToActualAndNonPromotedPriceIsOutOfRange)
            {
                case ConfirmationAction.Confirmation:
                    if (isPricePerUnitOutOfRangeToActualPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ConfirmPricePerUnitToActualPriceNotInRange");
                        comparedPrice = CF_ActualPrice;
                        comparedPrice2 = priceToCompare;
                    }
                    if (isPricePerUnitOutOfRangeToNonPromotedPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ConfirmPricePerUnitToNonPromotedPriceNotInRange");
                        comparedPrice = (int?)NonPromotedPrice;
                        comparedPrice2 = priceToCompare2;
                    }
                    message = string.Format(msg, CF_PricePerUnit,
                            comparedPrice, volume, comparedPrice2);
                    if (isPricePerUnitOutOfRangeToActualOrNonPromotedPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ConfirmPricePerUnitToActualPriceOrNonPromotedPriceNotInRange");
                        comparedPrice = CF_ActualPrice;
                        comparedPrice2 = (int?)NonPromotedPrice;
                        message = string.Format(msg, CF_PricePerUnit,
                            comparedPrice, comparedPrice2, volume, priceToCompare, priceToCompare2);
                    }
                    okButtonText = "Ok";
                    cancelButtonText = "Cancel";
                    requestedMandatoryPicture = false;
                    wasDialogRequested = true;
                    break;
                case ConfirmationAction.ConfirmationAndPicture:
                    if (isPricePerUnitOutOfRangeToActualPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ConfirmPricePerUnitToActualPriceNotInRangeAndTakePicture");
                        comparedPrice = CF_ActualPrice;
                        comparedPrice2 = priceToCompare;
                    }
                    if (isPricePerUnitOutOfRangeToNonPromotedPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ConfirmPricePerUnitToNonPromotedPriceNotInRangeAndTakePicture");
                        comparedPrice = (int?)NonPromotedPrice;
                        comparedPrice2 = priceToCompare2;
                    }
                    message = string.Format(msg, CF_PricePerUnit,
                            comparedPrice, volume, comparedPrice2);
                    if (isPricePerUnitOutOfRangeToActualOrNonPromotedPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ConfirmPricePerUnitToActualPriceOrNonPromotedPriceNotInRangeAndTakePicture");
                        comparedPrice = CF_ActualPrice;
                        comparedPrice2 = (int?)NonPromotedPrice;
                        message = string.Format(msg, CF_PricePerUnit,
                            comparedPrice, comparedPrice2, volume, priceToCompare, priceToCompare2);
                    }
                    okButtonText = "Ok";
                    cancelButtonText = "Cancel";
                    requestedMandatoryPicture = true;
                    wasDialogRequested = true;
                    break;
                case ConfirmationAction.NotAllowToSave:
                    if (isPricePerUnitOutOfRangeToActualPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ChangePricePerUnitToActualPriceValue");
                        comparedPrice = CF_ActualPrice;
                        comparedPrice2 = priceToCompare;
                    }
                    if (isPricePerUnitOutOfRangeToNonPromotedPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ChangePricePerUnitToNonPromotedPriceValue");
                        comparedPrice = (int?)NonPromotedPrice;
                        comparedPrice2 = priceToCompare2;
                    }
                    message = string.Format(msg, CF_PricePerUnit,
                            comparedPrice, volume, comparedPrice2);
                    if (isPricePerUnitOutOfRangeToActualOrNonPromotedPrice)
                    {
                        msg = this.ActiveBatchViewModel.GetText("ChangePricePerUnitToActualOrNonPromotedPriceValue");
                        comparedPrice = CF_ActualPrice;
                        comparedPrice2 = (int?)NonPromotedPrice;
                        message = string.Format(msg, CF_PricePerUnit,
                            comparedPrice, comparedPrice2, volume, priceToCompare, priceToCompare2);
                    }
                    if (CF_ActualPriceString == "0000" || CF_PricePerUnitString == "0000")
                    {
                        okButtonText = "Ok";
                        cancelButtonText = "Cancel";
                        requestedMandatoryPicture = false;
                        wasDialogRequested = true;
                    } 
                    else
                    {
                        okButtonText = null;
                        cancelButtonText = "Ok";
                        requestedMandatoryPicture = false;
                        wasDialogRequested = true;
                    }
                    break;
                case ConfirmationAction.None:
                    wasDialogRequested = false;
                    message = null;
                    requestedMandatoryPicture = false;
                    cancelButtonText = null;
                    okButtonText = null;
                    break;
            }

            if (isActualPriceOutOfRange || isNonPromotedPriceOutOfRange || isPricePerUnitOutOfRangeToActualOrNonPromotedPrice)
                return (wasDialogRequested, message, requestedMandatoryPicture, okButtonText, cancelButtonText);
            return (false, null, false, null, null);
        }

        public (int?, bool) ValidatePricePerUnitToPricePerPackage(double volume, decimal? price)
        {
            double? pricePerUnit = (double?)price / volume;
            double? pricePerUnitRange = pricePerUnit * (1 + ActiveBatchViewModel.PricePerUnitRoundingError);
            double? pricePerUnitBottomRange = pricePerUnit * (1 - ActiveBatchViewModel.PricePerUnitRoundingError);
            double? packageAllowedRangeForTotalPrice = (double)CF_PricePerUnit.GetValueOrDefault(0) / ActiveBatchViewModel.PricePerUnitBaseVolume;
            bool isPricePerUnitOutOfRange = false;
            if (pricePerUnitBottomRange < packageAllowedRangeForTotalPrice && packageAllowedRangeForTotalPrice < pricePerUnitRange)
                isPricePerUnitOutOfRange = false;
            else
                isPricePerUnitOutOfRange = true;
            int? allowedPricePerUnitRound = (int?)(pricePerUnit * ActiveBatchViewModel.PricePerUnitBaseVolume);
            return (allowedPricePerUnitRound, isPricePerUnitOutOfRange);
        }
    }

}
