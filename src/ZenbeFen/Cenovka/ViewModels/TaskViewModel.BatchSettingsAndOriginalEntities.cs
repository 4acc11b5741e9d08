/*
 * Exposes the active batch's settings on the task view model, tracks which validity dates the user
 * collects, decides whether the task already holds entered data, and keeps set-once references to
 * the entities and basic info the task was built from. Most batch-driven properties read
 * ActiveBatchViewModel on every access and fall back to false or the enum's zero value when no
 * batch is active. Turning on validity collection for a promo type can copy dates from a
 * lower-numbered promo type into empty fields. The Set/Get pairs store their reference once and
 * refuse to replace it with a different one, and the price-range helper formats one localized
 * message for the first failing check.
 */
using Cenovka.CrossStack.Shared;
using Cenovka.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cenovka.ViewModels
{
    public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
    {


        #region New Properties
        /// <summary>
        /// Batch pass-throughs are computed on each read, so with no active batch each of these
        /// reads as false rather than throwing.
        /// </summary>
        public bool DisableConfirmationDialogForNewFacing => ActiveBatchViewModel?.DisableConfirmationDialogForNewFacing ?? false;
        public bool Hide00ButtonNextToThePriceFields => ActiveBatchViewModel?.Hide00ButtonNextToThePriceFields ?? false;
        public bool MatchOnlyExactEAN => ActiveBatchViewModel?.MatchOnlyExactEAN ?? false;
        public bool IsCustomCollectableFreeTextFieldsPanelVisible => ActiveBatchViewModel?.CollectCustomCollectableFreeTextFields ?? false;
        /// <summary>
        /// A promo type's validity section is shown only while validity collection is visible and
        /// that promo type has a selection, so clearing SelectedPromoType1 hides it even if
        /// collection stays enabled.
        /// </summary>
        public bool IsCollectPromoType1ValidityVisible => IsCollectPromoTypeValidityVisible && SelectedPromoType1 != null;
        public bool IsCollectPromoType2ValidityVisible => IsCollectPromoTypeValidityVisible && SelectedPromoType2 != null;
        public bool IsCollectPromoType3ValidityVisible => IsCollectPromoTypeValidityVisible && SelectedPromoType3 != null;
        /// <summary>
        /// The negation covers the module, product group and characteristics 1 to 9, while
        /// characteristic 10 is OR-ed outside it; the result is still true when any one of the
        /// eleven selections is non-null, e.g. only SelectedCharacteristic4 set gives !(false) =
        /// true.
        /// </summary>
        public bool IsResetFiltersVisible => (!(SelectedModule == null && SelectedProductGroup == null && SelectedCharacteristic1 == null && SelectedCharacteristic2 == null
                                                && SelectedCharacteristic3 == null && SelectedCharacteristic4 == null && SelectedCharacteristic5 == null && SelectedCharacteristic6 == null
                                                && SelectedCharacteristic7 == null && SelectedCharacteristic8 == null && SelectedCharacteristic9 == null)) || SelectedCharacteristic10 != null;

        bool _isCollectPriceValidity = false;
        public bool IsCollectPriceValidity
        {
            get => _isCollectPriceValidity;
            set
            {
                // Assigning the current value returns early, so no property-changed event is
                // raised for a no-op.
                if (_isCollectPriceValidity == value)
                    return;
                _isCollectPriceValidity = value;
                RaisePropertyChanged(nameof(IsCollectPriceValidity));
            }
        }

        bool _isCollectPromoType1Validity = false;
        public bool IsCollectPromoType1Validity
        {
            get => _isCollectPromoType1Validity;
            set
            {
                if (_isCollectPromoType1Validity == value)
                    return;

                _isCollectPromoType1Validity = value;
                RaisePropertyChanged(nameof(IsCollectPromoType1Validity));
            }
        }

        bool _isCollectPromoType2Validity = false;
        public bool IsCollectPromoType2Validity
        {
            get => _isCollectPromoType2Validity;
            set
            {
                if (_isCollectPromoType2Validity == value)
                    return;

                _isCollectPromoType2Validity = value;

                // Seeds promo type 2 dates from promo type 1 only when type 1 validity is
                // collected, both type 2 dates are still null and CF_CompletedBy is blank. The
                // check does not look at the new value, so the copy also runs when the flag is
                // switched off.
                if (IsCollectPromoType1Validity && CF_PromoType2ValidTo == null && CF_PromoType2ValidFrom == null && string.IsNullOrWhiteSpace(CF_CompletedBy))
                {
                    CF_PromoType2ValidTo = CF_PromoType1ValidTo;
                    CF_PromoType2ValidFrom = CF_PromoType1ValidFrom;
                }

                RaisePropertyChanged(nameof(IsCollectPromoType2Validity));
            }
        }

        bool _isCollectPromoType3Validity = false;
        public bool IsCollectPromoType3Validity
        {
            get => _isCollectPromoType3Validity;
            set
            {
                if (_isCollectPromoType3Validity == value)
                    return;
                _isCollectPromoType3Validity = value;

                // Type 2 dates take priority over type 1. If type 2 validity is collected, its
                // dates are copied even when they are null themselves, and type 1 is then not
                // consulted.
                if (IsCollectPromoType2Validity && CF_PromoType3ValidTo == null && CF_PromoType3ValidFrom == null && string.IsNullOrWhiteSpace(CF_CompletedBy))
                {
                    CF_PromoType3ValidTo = CF_PromoType2ValidTo;
                    CF_PromoType3ValidFrom = CF_PromoType2ValidFrom;
                }
                else if (IsCollectPromoType1Validity && CF_PromoType3ValidTo == null && CF_PromoType3ValidFrom == null && string.IsNullOrWhiteSpace(CF_CompletedBy))
                {
                    CF_PromoType3ValidTo = CF_PromoType1ValidTo;
                    CF_PromoType3ValidFrom = CF_PromoType1ValidFrom;
                }
                RaisePropertyChanged(nameof(IsCollectPromoType3Validity));
            }
        }

        /// <summary>
        /// Returns true as soon as any operand holds: a non-blank text field, a set flag, a
        /// selected promo type, package type, country or project unit, or a facing view model with
        /// a facing type. Whitespace-only text counts as empty, and the operands are evaluated left
        /// to right with short-circuiting, so the facing list is only scanned when every earlier
        /// check is false.
        /// </summary>
        public bool IfAnyData() => 
                        !string.IsNullOrWhiteSpace(CF_RegularPriceString) || !string.IsNullOrWhiteSpace(CF_ActualPriceString) || !string.IsNullOrWhiteSpace(CF_CalibreFreeText) || !string.IsNullOrWhiteSpace(CF_CalibreString)
                   
                    || !string.IsNullOrWhiteSpace(CF_CategoryOtherText) || !string.IsNullOrWhiteSpace(CF_Colour) || !string.IsNullOrWhiteSpace(CF_Flavour) || !string.IsNullOrWhiteSpace(CF_HeightString)
                    || !string.IsNullOrWhiteSpace(CF_WidthString) || !string.IsNullOrWhiteSpace(CF_LengthString) || !string.IsNullOrWhiteSpace(CF_Manufacturer) || !string.IsNullOrWhiteSpace(CF_NoOfFacingsString)
                    || !string.IsNullOrWhiteSpace(CF_NoOfLinearMetersOfShelfString)  || !string.IsNullOrWhiteSpace(CF_Note) || !string.IsNullOrWhiteSpace(CF_PackageType) || !string.IsNullOrWhiteSpace(CF_PromoNote)
                    || !string.IsNullOrWhiteSpace(CF_PromoTypeFreeText) || !string.IsNullOrWhiteSpace(CF_VolumeUnit) || !string.IsNullOrWhiteSpace(CF_VolumeString) || !string.IsNullOrWhiteSpace(CF_RegalNoString)
                    || !string.IsNullOrWhiteSpace(CF_SizeString) || !string.IsNullOrWhiteSpace(CF_SizeUnit) || !string.IsNullOrWhiteSpace(CF_ShelfNoString) || !string.IsNullOrWhiteSpace(CF_CountryOfOrigin)
                    || CF_IsPromoPrice || IsCollectPriceValidity || IsCollectPromoType1Validity || IsCollectPromoType2Validity || IsCollectPromoType3Validity
                    || !string.IsNullOrWhiteSpace(CF_PromoType1NumericValueString) || !string.IsNullOrWhiteSpace(CF_PromoType2NumericValueString) || !string.IsNullOrWhiteSpace(CF_PromoType3NumericValueString)
                    || !string.IsNullOrWhiteSpace(CF_PromoType1NumericValue2String) || !string.IsNullOrWhiteSpace(CF_PromoType2NumericValue2String) || !string.IsNullOrWhiteSpace(CF_PromoType3NumericValue2String)
                    || !string.IsNullOrWhiteSpace(CF_PromoType1NumericValue3String) || !string.IsNullOrWhiteSpace(CF_PromoType2NumericValue3String) || !string.IsNullOrWhiteSpace(CF_PromoType3NumericValue3String)
                    || CF_RegularPriceIsMissing || CF_SmallChangesInProduct || CF_IsPromoMaterialAvailableAtPOS || SelectedPromoType1 != null || SelectedPromoType2 != null || SelectedPromoType3 != null
                    || SelectedPackageType != null || SelectedCountryOfOrigin != null || SelectedProjectUnit != null
                    || (CollectableFacingViewModels.Any(x => x.SelectedFacingType != null))
                    || !string.IsNullOrWhiteSpace(CF_CustomCollectableFreeTextField01)
                    || !string.IsNullOrWhiteSpace(CF_CustomCollectableFreeTextField02)
                    || !string.IsNullOrWhiteSpace(CF_CustomCollectableFreeTextField03)
                    || !string.IsNullOrWhiteSpace(CF_CustomCollectableFreeTextField04)
                    || !string.IsNullOrWhiteSpace(CF_CustomCollectableFreeTextField05);

        /// <summary>
        /// GetValueOrDefault turns a missing batch or a null setting into false. IfAnyData is
        /// evaluated only when the batch requires confirmation.
        /// </summary>
        public bool IsSkipMessageShown => (ActiveBatchViewModel?.RequireConfirmationToSkipTheTaskWithData).GetValueOrDefault() && IfAnyData();
        /// <summary>
        /// Unlike the neighbouring pass-throughs, this yields null when there is no active batch
        /// and false when the batch setting itself is null.
        /// </summary>
        public bool? EnablePriceDecimals => ActiveBatchViewModel?.EnablePriceDecimals.GetValueOrDefault();

        /// <summary>
        /// With no active batch, default gives the enum member whose value is zero.
        /// </summary>
        public CollectAreaEnum CollectArea => ActiveBatchViewModel?.CollectArea ?? default;

        public bool AlwaysCollectFacingLocationWithFacingType => ActiveBatchViewModel?.AlwaysCollectFacingLocationWithFacingType ?? false;
        public bool IsUsingTaskCollectionNumber => ActiveBatchViewModel?.IsUsingTaskCollectionNumber ?? false;

        #endregion New Properties

        /// <summary>
        /// Each confirmation action falls back to its enum's zero value when no batch is active.
        /// </summary>
        public ConfirmationAction ActionIfCollectedValueIsLargerThenMaximumFacingValue => ActiveBatchViewModel?.ActionIfCollectedValueIsLargerThenMaximumFacingValue ?? default;
        public ConfirmationAction ActionIfPriceIsLowerThenCalculatedPromoPrice => ActiveBatchViewModel?.ActionIfPriceIsLowerThenCalculatedPromoPrice ?? default;
        public ConfirmationAction ActionIfPriceIsOutOfMinimumAndMaximumPrices => ActiveBatchViewModel?.ActionIfPriceIsOutOfMinimumAndMaximumPrices ?? default;
        /// <summary>
        /// This property reads the batch's ActionIfPricePerUnitVsPricePerPackageToMuchDifferent
        /// setting, despite the difference in names.
        /// </summary>
        public ConfirmationAction ActionIfPricePerUnitComparedToActualAndNonPromotedPriceIsOutOfRange => ActiveBatchViewModel?.ActionIfPricePerUnitVsPricePerPackageToMuchDifferent ?? default;
        public ConfirmationAndNotAllowToSaveAction ActionIfNoAtLeastOneFacing => ActiveBatchViewModel?.ActionIfNoAtLeastOneFacing ?? default;

        public ConfirmationAndNotAllowToSaveAction ActionIfNoCategoriesOnSave => ActiveBatchViewModel?.ActionIfNoCategoriesOnSave ?? default;

        public OnlyConfirmationAction ActionIfNotNewFacingAdded => ActiveBatchViewModel?.ActionIfNotNewFacingAdded ?? default;
        public PricePerUnitCheckAppliedTo PricePerUnitAppliedTo => ActiveBatchViewModel?.PricePerUnitCheckAppliesTo ?? default;
        public bool IgnoreActionForPromotedPrice => ActiveBatchViewModel?.IgnoreActionForPromotedPrice ?? false;

        /// <summary>
        /// The nullable backing field treats null as false on read. Because null == false is false,
        /// the first assignment of false still stores it and raises both notifications.
        /// </summary>
        bool? _IsCF_DescriptionHidden;
        public bool IsCF_DescriptionHidden
        {
            get => _IsCF_DescriptionHidden ?? false;
            set
            {
                if (_IsCF_DescriptionHidden == value)
                    return;

                _IsCF_DescriptionHidden = value;
                RaisePropertyChanged(nameof(IsCF_DescriptionHidden));
                // The panel visibility depends on this flag, so its notification is raised here to
                // refresh bindings.
                RaisePropertyChangedByName(nameof(IsCF_DescriptionPanelVisible));
            }
        }

        bool? _IsCF_EANHidden;
        public bool IsCF_EANHidden
        {
            get => _IsCF_EANHidden ?? false;
            set
            {
                if (_IsCF_EANHidden == value)
                    return;

                _IsCF_EANHidden = value;
                RaisePropertyChanged(nameof(IsCF_EANHidden));
                RaisePropertyChangedByName(nameof(IsCF_EANPanelVisible));
            }
        }

        /// <summary>
        /// A substitute item always shows the description panel. Otherwise the item must be a free
        /// item, the panel must not be hidden locally, and the batch must not hide the field, which
        /// counts as not hidden when there is no batch.
        /// </summary>
        public bool IsCF_DescriptionPanelVisible => (IsCollectingFreeItem && !IsCF_DescriptionHidden && !(ActiveBatchViewModel?.HideFreeItemDescriptionField ?? false)) || CF_IsSubstitute;

        /// <summary>
        /// The EAN panel shows when EAN collection is on and the panel is not hidden, or when the
        /// item is a substitute and the batch requires an EAN for substitutes.
        /// </summary>
        public bool IsCF_EANPanelVisible => (CollectEan && !IsCF_EANHidden) || (RequireEanForSubstitute && CF_IsSubstitute);

        #region Implementation of ICF_Price

        int? ICF_Price.CF_ActualPrice { get => CF_ActualPrice; set => CF_ActualPrice = value; }
        int? ICF_Price.CF_RegularPrice { get => CF_RegularPrice; set => CF_RegularPrice = value; }
        /// <summary>
        /// A null written through the interface is stored as false, so reading it back through
        /// ICF_Price gives false, not null.
        /// </summary>
        bool? ICF_Price.CF_RegularPriceIsMissing { get => CF_RegularPriceIsMissing; set => CF_RegularPriceIsMissing = value.GetValueOrDefault(); }
        bool? ICF_Price.CF_IsPromoPrice { get => CF_IsPromoPrice; set => CF_IsPromoPrice = value.GetValueOrDefault(); }
        int? ICF_Price.CF_PricePerUnit { get => CF_PricePerUnit; set => CF_PricePerUnit = value; }
        #endregion


        /// <summary>
        /// Does nothing for a null tuple or when project facing types are not collected. Otherwise
        /// it wraps the tuple in a new facing view model, adjusts panel flags, hooks the min/max
        /// warning and makes it the current facing.
        /// </summary>
        public void PresetCollectedFacingTypeAndLocationAsJustCollected(FacingTypeLocationAndImageTuple facingTypeLocationAndImageTuple)
        {
            if (facingTypeLocationAndImageTuple == null)
                return;
            if (!CollectProjectFacingType)
                return;

            var facingTypeLocationAndImages = new CollectableFacingViewModel(this, facingTypeLocationAndImageTuple);
            IsAddingVisitedFacingLocations = true;
            IsChangingOrDeletingFacingVisible = true;
            // This toggles rather than sets, so two consecutive calls leave the new-facing-type
            // panel in its original state.
            IsAddingNewFacingTypeVisible = !IsAddingNewFacingTypeVisible;

            // Removing the handler before adding it keeps at most one subscription of this handler
            // on the view model.
            facingTypeLocationAndImages.FacingTypeMinMaxValuesWarningDialogRequested -= FacingVM_CheckFacingTypeMaximumOrMinimumValuesRequested;
            facingTypeLocationAndImages.FacingTypeMinMaxValuesWarningDialogRequested += FacingVM_CheckFacingTypeMaximumOrMinimumValuesRequested;

            // The location field is hidden in both branches. It becomes read-only only when the
            // location dropdown is shown.
            if (facingTypeLocationAndImages.IsLocationDropdownVisible)
            {
                facingTypeLocationAndImages.IsFacingLocationReadOnly = true;
                facingTypeLocationAndImages.IsFacingLocationVisible = false;
            }
            else
            {
                facingTypeLocationAndImages.IsFacingLocationReadOnly = false;
                facingTypeLocationAndImages.IsFacingLocationVisible = false;
            }

            // The view model becomes current only after its flags and handler are configured.
            this.CollectableFacingViewModel = facingTypeLocationAndImages;
        }

        /// <summary>
        /// Requires both developer mode and automatic next-EAN validation.
        /// </summary>
        public bool NextEanButtonIsVisible => IsDevMode && NextEanAutoValidationEnabled;
        #region Private
        /// <summary>
        /// These three references start as null and are set once through the Set methods below.
        /// </summary>
        private CollectableTaskEntity _originalCollectableTaskEntity = null;
        private List<CollectableTaskFacingEntity> _originalCollectableTaskFacingEntities = null;
        private TaskBasicInfoViewModel _taskBasicInfoViewModel = null;

        public void SetOriginalEntity(CollectableTaskEntity originalCollectableTaskEntity)
        {
            // This is a set-once rule. Passing the value already held, or any value while none is
            // held, is accepted. Passing a different value, including null, after one is set
            // throws, so the reference cannot be cleared or swapped.
            if (_originalCollectableTaskEntity != null && _originalCollectableTaskEntity != originalCollectableTaskEntity)
                throw new InvalidOperationException($"SetOriginalEntity called but OriginalEntity is already set. OldValue: {_originalCollectableTaskEntity?.Id}, newValue: {originalCollectableTaskEntity?.Id} ");

            this._originalCollectableTaskEntity = originalCollectableTaskEntity;
        }

        public CollectableTaskEntity GetOriginalEntity()
        {
            return _originalCollectableTaskEntity;
        }

        public void SetOriginalFacingEntities(List<CollectableTaskFacingEntity> originalCollectableTaskFacingEntities)
        {
            // List<T> is compared by reference here, so a different list with identical contents
            // still throws. The message logs the TaskDefinitionId of each list's first item, or
            // nothing for an empty or null list.
            if (_originalCollectableTaskFacingEntities != null && _originalCollectableTaskFacingEntities != originalCollectableTaskFacingEntities)
                throw new InvalidOperationException($"SetOriginalFacingEntity called but OriginalFacingEntity is already set. OldValue task: {_originalCollectableTaskFacingEntities?.FirstOrDefault()?.TaskDefinitionId}, newValue task: {originalCollectableTaskFacingEntities?.FirstOrDefault()?.TaskDefinitionId}");
            this._originalCollectableTaskFacingEntities = originalCollectableTaskFacingEntities;
        }
        public List<CollectableTaskFacingEntity> GetOriginalFacingEntities()
        {
            return _originalCollectableTaskFacingEntities;
        }
        public void SetTaskBasicInfo(TaskBasicInfoViewModel taskBasicInfoViewModel)
        {
            // Uses the same set-once rule as the entity setters, keyed on the view model
            // reference.
            if (_taskBasicInfoViewModel != null && _taskBasicInfoViewModel != taskBasicInfoViewModel)
                throw new InvalidOperationException($"SetTaskBasicInfo called but OriginalViewModel is already set. OldValue: {_taskBasicInfoViewModel?.Id}, newValue: {taskBasicInfoViewModel?.Id} ");

            this._taskBasicInfoViewModel = taskBasicInfoViewModel;
        }

        public TaskBasicInfoViewModel GetOriginalTaskBasicInfo()
        {
            return _taskBasicInfoViewModel;
        }

        /// <summary>
        /// Checks the four flags in a fixed priority order (promoted against promoted range,
        /// promoted against general range, non-promoted against non-promoted range, non-promoted
        /// against general range). Only the first true flag formats a message. Each message key is
        /// resolved through the batch's GetText and receives price, minimum and maximum as format
        /// arguments 0, 1 and 2. When no flag is set, the tuple's existing formattedMessage is
        /// returned unchanged. An active batch is needed whenever any flag is set.
        /// </summary>
        private string CheckPromoPriceMinAndMaxRangesForMessage(string message1, string message2, string message3, string message4,
            ref (bool
                promotedPriceIsNotInRangeOfMinMaxPromotedPrice,
                bool promotedPriceIsNotInRangeOfMinMaxPrice,
                bool nonPromotedPriceIsNotInRangeOfMinMaxNonPromotedPrice,
                bool nonPromotedPriceIsNotInRangeOfMinMaxPrice,
                string formattedMessage) tuple)
        {
            if (tuple.promotedPriceIsNotInRangeOfMinMaxPromotedPrice)
            {
                var text = ActiveBatchViewModel.GetText(message1);
                // The formatted text is written back into the ref tuple as well as returned, so
                // the caller's tuple carries the message afterwards.
                tuple.formattedMessage = string.Format(text, PromotedPrice, MinimumPromotedPrice, MaximumPromotedPrice);
            }
            else if (tuple.promotedPriceIsNotInRangeOfMinMaxPrice)
            {
                var text = ActiveBatchViewModel.GetText(message2);
                tuple.formattedMessage = string.Format(text, PromotedPrice, MinimumPrice, MaximumPrice);
            }
            else if (tuple.nonPromotedPriceIsNotInRangeOfMinMaxNonPromotedPrice)
            {
                var text = ActiveBatchViewModel.GetText(message3);
                tuple.formattedMessage = string.Format(text, NonPromotedPrice, MinimumNonPromotedPrice, MaximumNonPromotedPrice);
            }
            else if (tuple.nonPromotedPriceIsNotInRangeOfMinMaxPrice)
            {
                var text = ActiveBatchViewModel.GetText(message4);
                tuple.formattedMessage = string.Format(text, NonPromotedPrice, MinimumPrice, MaximumPrice);
            }
            return tuple.formattedMessage;
        }

        #endregion
    }
}
