/*
 * Validation checks for a task's collected values: price, promo and volume differences against
 * expected SKU values, missing prices and volumes, required pictures, category selection, promo
 * validity dates and numeric values, facings and substitutes. Nearly every check reads batch-level
 * switches and thresholds from ActiveBatchViewModel (or the _activeBatchViewModel field) and
 * compares them with the task's CF_ fields. The "...WithinLimitOrConfirmed" methods return true
 * when the value passes, while most other checks return true when something is missing. The
 * tuple-returning checks also give a localized message from GetText for the first failing rule.
 * CheckAndRaiseWarningDialogWhenScannedEanIfCopiedFacingIsExist uses CheckIfFacingIsExist and then
 * raises a confirmation dialog.
 */
using AutoMapper;
using Cenovka.CrossStack.Shared;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.ApplicationModel;
using dalvetec.shared.xapps;
using Nito.AsyncEx;
using Nito.AsyncEx.Interop;
using System.Diagnostics;
using System.Reflection.PortableExecutable;
using System.Timers;
using System.Web;
using static System.Net.Mime.MediaTypeNames;


using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using Nito.AsyncEx;
using Microsoft.Maui.Controls;
using Plugin.Media.Abstractions;
using dalvetec.shared;
using EventArgs = System.EventArgs;
using Debug = System.Diagnostics.Debug;
using Intent = Android.Content.Intent;

namespace Cenovka.ViewModels
{
    public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
    {
        /// <summary>
        /// Returns true (pass) unless the chosen price differs from SkuExpectedPrice by more than
        /// the batch threshold; in that case the result is IsPriceDifferenceConfirmed. The
        /// difference is a fraction of the expected price. For example, expected 200 and entered
        /// 230 give 30/200 = 0.15, which exceeds a threshold of 0.1, so the user's confirmation
        /// decides the result.
        /// </summary>
        public bool CheckIfPriceDifferenceIsWithinLimitOrConfirmed()
        {
            // Without a positive expected price there is nothing to compare against. This early
            // return also keeps the divisions below from dividing by zero.
            if (!SkuExpectedPrice.HasValue || SkuExpectedPrice.GetValueOrDefault(0) <= 0)
                return true;

            if (ActiveBatchViewModel == null)
                return true;

            // A null, zero or negative threshold turns the whole check off.
            if (ActiveBatchViewModel.RequirePictureForPriceDifference.GetValueOrDefault(0) <= 0)
                return true;

            // In this mode only the non-promoted price from GetNonPromotedPrice is compared,
            // whichever price fields the task collects.
            if (ActiveBatchViewModel.CompareExpectedPriceOnlyToRegularPrice)
            {
                var regularPrice = GetNonPromotedPrice();
                if (regularPrice == null || regularPrice.GetValueOrDefault(0) <= 0)
                    return true;

                // The absolute difference is divided by the expected price, so the result is
                // direct-independent. For example, regular 90 against expected 100 gives 10/100 =
                // 0.1.
                var priceDifference = (double)Math.Abs(regularPrice.Value - SkuExpectedPrice.Value) / (double)SkuExpectedPrice.Value;
                if (priceDifference > ActiveBatchViewModel.RequirePictureForPriceDifference)
                {
                    return IsPriceDifferenceConfirmed;
                }
            }
            else
            {
                // Stays 0 when no applicable price was entered; 0 never exceeds a positive
                // threshold, so an empty price passes here.
                double priceDifference = 0;
                // CollectPrice wins over the regular-or-actual mode. In that second mode only the
                // regular price is compared, even when the actual price was entered instead.
                if (CollectPrice)
                {
                    if (CF_ActualPrice.HasValue && CF_ActualPrice > 0)
                        priceDifference = (double)Math.Abs(CF_ActualPrice.Value - SkuExpectedPrice.Value) / (double)SkuExpectedPrice.Value;
                }
                else if (CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing)
                {
                    if (CF_RegularPrice.HasValue && CF_RegularPrice > 0)
                        priceDifference = (double)Math.Abs(CF_RegularPrice.Value - SkuExpectedPrice.Value) / (double)SkuExpectedPrice.Value;
                }

                // The comparison is strict, so a difference exactly equal to the threshold passes
                // without confirmation.
                if (priceDifference > ActiveBatchViewModel.RequirePictureForPriceDifference)
                {
                    return IsPriceDifferenceConfirmed;
                }
            }

            return true;
        }




        /// <summary>
        /// Same pattern as the price check, but it compares CalculatedPromoPrice with
        /// SkuExpectedPrice against its own threshold. When the difference is too large,
        /// IsExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed decides the result.
        /// </summary>
        public bool CheckIfExpectedPriceAndCalculatedPromoPriceDifferenceIsWithinLimitOrConfirmed()
        {
            //ak je price prazdna alebo je menej ako 1 tak nechaj prejst
            if (!SkuExpectedPrice.HasValue)
                return true;

            if (SkuExpectedPrice.GetValueOrDefault(0) <= 0)
                return true;


            if (this.ActiveBatchViewModel == null)
                return true;

            //pokial policka require picture for price difference je prazdne tak nechaj prejst
            if (this.ActiveBatchViewModel.RequirePictureForExpectedPriceVsCalculatedPromoPriceDifference.GetValueOrDefault(0) <= 0)
                return true;

            double priceDifference = 0;

            // When promo details are not collected, the difference stays 0 and the check passes.
            if (CollectPromoDetails)
            {
                if (CalculatedPromoPrice.GetValueOrDefault() > 0)
                {
                    // With EnablePriceDecimals on, the calculated promo price is multiplied by 100
                    // before the comparison. For example, 1.99 against expected 250 becomes |199 −
                    // 250| / 250 = 0.204. The arithmetic is done in decimal and converted to
                    // double only for the threshold comparison.
                    if (CalculatedPromoPrice != null)
                        priceDifference = (double)(Math.Abs((EnablePriceDecimals.GetValueOrDefault(false) ? CalculatedPromoPrice.Value * 100 : CalculatedPromoPrice.Value) - SkuExpectedPrice.Value) / (decimal)SkuExpectedPrice.Value);
                }
            }

            // Strictly greater than the threshold; an equal difference passes.
            if (priceDifference > this.ActiveBatchViewModel.RequirePictureForExpectedPriceVsCalculatedPromoPriceDifference)
            {
                if (IsExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed)
                {
                    return true;
                }

                return false;
            }

            return true;
        }



        /// <summary>
        /// Same as the expected-price promo check, but the base is the non-promoted price from
        /// GetNonPromotedPrice. For example, non-promoted 300 and a calculated promo of 2.10 with
        /// decimals enabled give |210 − 300| / 300 = 0.3.
        /// </summary>
        public bool CheckIfNonPromotedPriceAndCalculatedPromoPriceDifferenceIsWithinLimitOrConfirmed()
        {
            var nonPromotedPrice = GetNonPromotedPrice();

            // A missing or non-positive base price passes, which also keeps the division below
            // from dividing by zero.
            if (!nonPromotedPrice.HasValue)
                return true;

            if (nonPromotedPrice.GetValueOrDefault(0) <= 0)
                return true;


            if (this.ActiveBatchViewModel == null)
                return true;

            //pokial policka require picture for price difference je prazdne tak nechaj prejst
            if (this.ActiveBatchViewModel.RequirePictureForNonPromotedPriceVsCalculatedPromoPriceDifference.GetValueOrDefault(0) <= 0)
                return true;

            double priceDifference = 0;

            // Without promo detail collection, priceDifference stays 0 and the method returns
            // true.
            if (CollectPromoDetails)
            {
                if (CalculatedPromoPrice.GetValueOrDefault() > 0)
                {
                    if (CalculatedPromoPrice != null)
                        priceDifference = (double)(Math.Abs((EnablePriceDecimals.GetValueOrDefault(false) ? CalculatedPromoPrice.Value * 100 : CalculatedPromoPrice.Value) - nonPromotedPrice.Value) / (decimal)nonPromotedPrice.Value);
                }
            }

            if (priceDifference > this.ActiveBatchViewModel.RequirePictureForNonPromotedPriceVsCalculatedPromoPriceDifference)
            {
                if (IsNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed)
                {
                    return true;
                }

                return false;
            }

            return true;
        }




        /// <summary>
        /// Compares the entered CF_Volume with SkuVolume as a fraction of SkuVolume. For example,
        /// SKU 500 and entered 450 give 50/500 = 0.1. Above RequirePictureForVolumeDifference,
        /// IsVolumeDifferenceConfirmed decides the result.
        /// </summary>
        public bool CheckIfVolumeDifferenceIsWithinLimitOrConfirmed()
        {
            // No SKU volume, or a non-positive one, means there is no reference and no safe
            // divisor, so the check passes.
            if (SkuVolume == null)
                return true;

            if (SkuVolume.GetValueOrDefault(0) <= 0)
                return true;


            if (this.ActiveBatchViewModel == null)
                return true;

            //pokial policka require picture for Volume difference je prazdne tak nechaj prejst
            if (this.ActiveBatchViewModel.RequirePictureForVolumeDifference.GetValueOrDefault(0) <= 0)
                return true;

            double VolumeDifference = 0;

            // The volume is compared only while the volume field is visible. A hidden field or an
            // empty or zero entry leaves the difference at 0, so the check passes.
            if (this.IsVolumeVisible)
            {
                if (CF_Volume != null && CF_Volume.GetValueOrDefault() > 0.0)
                {
                    VolumeDifference = (Math.Abs(CF_Volume.Value - SkuVolume.Value) / (double)SkuVolume.Value);
                }

            }



            // Strict comparison; a difference equal to the threshold needs no confirmation.
            if (VolumeDifference > this.ActiveBatchViewModel.RequirePictureForVolumeDifference)
            {
                if (IsVolumeDifferenceConfirmed)
                {
                    return true;
                }

                return false;
            }

            return true;
        }




        /// <summary>
        /// With a batch present, returns true only when some volume collection mode is on,
        /// RequirePictureForMissingVolume is set, and CF_Volume is null or 0. No confirmation flag
        /// is read here.
        /// </summary>
        public bool CheckIfRequiredPictureForMissingVolumeAndVolumeIsMissingAndNotConfirmed()
        {
            // Without a batch the method returns true, unlike the false it returns when the rules
            // do not apply.
            if (this.ActiveBatchViewModel == null)
                return true;

            // Any one of the three volume collection modes counts; a null setting counts as off.
            if (this.ActiveBatchViewModel.CollectVolume.GetValueOrDefault() ||
                this.ActiveBatchViewModel.CollectVolumeWithoutUnit.GetValueOrDefault() ||
                this.ActiveBatchViewModel.CollectVolumeWithUnitDropdown.GetValueOrDefault())
            {
                if ((this.ActiveBatchViewModel.RequirePictureForMissingVolume.GetValueOrDefault(false)))
                {
                    if (CF_Volume == null || CF_Volume.GetValueOrDefault() == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only user-created free items count as new items, recognized by a non-empty creator;
        /// these need at least one picture, which the mandatory picture asked for here gives.
        /// </summary>
        public bool CheckIfRequireAtLeastOnePictureForNewItemAndNotConfirmed()
        {
            // If ActiveBatchViewModel is null, both ?. comparisons evaluate false, so the method
            // returns false. A non-blank CF_CreatedBy is what marks the item as user-created.
            if (this.ActiveBatchViewModel?.RequireAtLeastOnePictureForNewItem.GetValueOrDefault(false) == true && this.ActiveBatchViewModel?.EnableFreeItemCollection == true && !string.IsNullOrWhiteSpace(CF_CreatedBy))
            {
                // True means the picture is still missing: no counted pictures and no mandatory
                // photo path.
                return PictureCount < 1 && string.IsNullOrWhiteSpace(MandatoryPhotoFilePath);
            }

            return false;
        }

        /// <summary>
        /// Together the two conditions return true exactly when level 1 is chosen and level 3 is
        /// not, whether or not level 2 is. Nothing chosen, all three chosen, or level 1 missing
        /// returns false.
        /// </summary>
        public bool CheckIfAll3CategoriesAreChosen()
        {
            if (SelectedCategoryL1 != null && SelectedCategoryL2 == null && SelectedCategoryL3 == null)
                return true;

            if (SelectedCategoryL1 != null && SelectedCategoryL2 != null && SelectedCategoryL3 == null)
                return true;

            return false;
        }





        /// <summary>
        /// Returns (true, message) for the first validity pair left completely empty, checked in
        /// order: actual price, then promo types 1, 2 and 3. Filling either the From or the To date
        /// is enough to pass a pair.
        /// </summary>
        public (bool, string) CheckIfPriceOrPromoTypeValiditiesAreEmpty()
        {
            bool resultAnswer = false;
            string resultString = null;

            // The actual-price validity rule applies only while that section is visible and
            // switched on.
            if (IsCollectPriceValidityVisible)
            {
                if (IsCollectPriceValidity)
                {
                    if (!CF_ActualPriceValidFrom.HasValue && !CF_ActualPriceValidTo.HasValue)
                    {
                        var error = _activeBatchViewModel.GetText("ActualPriceValidValuesAreEmpty");


                        resultString = error;
                        resultAnswer = true;
                        return (resultAnswer, resultString);
                    }

                }
            }



            // All three promo validity checks are skipped when the promo validity section is
            // hidden.
            if (!IsCollectPromoTypeValidityVisible)
                return (resultAnswer, resultString);

            if (IsCollectPromoType1Validity)
            {
                if (!CF_PromoType1ValidFrom.HasValue && !CF_PromoType1ValidTo.HasValue)
                {
                    var error = _activeBatchViewModel.GetText("PromoType1ValidValuesAreEmpty");


                    resultString = error;
                    resultAnswer = true;
                    return (resultAnswer, resultString);
                }
            }

            if (IsCollectPromoType2Validity)
            {
                if (!CF_PromoType2ValidFrom.HasValue && !CF_PromoType2ValidTo.HasValue)
                {
                    var error = _activeBatchViewModel.GetText("PromoType2ValidValuesAreEmpty");


                    resultString = error;
                    resultAnswer = true;
                    return (resultAnswer, resultString);
                }
            }


            if (IsCollectPromoType3Validity)
            {
                if (!CF_PromoType3ValidFrom.HasValue && !CF_PromoType3ValidTo.HasValue)
                {
                    var error = _activeBatchViewModel.GetText("PromoType3ValidValuesAreEmpty");


                    resultString = error;
                    resultAnswer = true;
                    return (resultAnswer, resultString);
                }
            }


            return (resultAnswer, resultString);
        }


        /// <summary>
        /// Nine checks: for each selected promo type 1 to 3 and each of its three numeric fields, a
        /// value is required when the type marks its numeric values as mandatory and requires that
        /// field. Returns true at the first missing value, and false when no promo type is
        /// selected.
        /// </summary>
        public bool CheckIfPromoValuesAreEmpty()
        {
            // MandatoryRequiredNumericValues gates all three fields of a type; without it,
            // required fields may stay empty.
            if (SelectedPromoType1 != null && (SelectedPromoType1.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
                SelectedPromoType1.RequiresNumericField.GetValueOrDefault(false))
            {
                if (!CF_PromoType1NumericValue.HasValue)
                    return true;
            }


            if (SelectedPromoType1 != null && (SelectedPromoType1.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
    SelectedPromoType1.RequiresNumericField2.GetValueOrDefault(false))
            {
                if (!CF_PromoType1NumericValue2.HasValue)
                    return true;
            }

            if (SelectedPromoType1 != null && (SelectedPromoType1.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
    SelectedPromoType1.RequiresNumericField3.GetValueOrDefault(false))
            {
                if (!CF_PromoType1NumericValue3.HasValue)
                    return true;
            }


            if (SelectedPromoType2 != null && (SelectedPromoType2.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
    SelectedPromoType2.RequiresNumericField.GetValueOrDefault(false))
            {
                if (!CF_PromoType2NumericValue.HasValue)
                    return true;
            }


            if (SelectedPromoType2 != null && (SelectedPromoType2.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
    SelectedPromoType2.RequiresNumericField2.GetValueOrDefault(false))
            {
                if (!CF_PromoType2NumericValue2.HasValue)
                    return true;
            }


            if (SelectedPromoType2 != null && (SelectedPromoType2.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
SelectedPromoType2.RequiresNumericField3.GetValueOrDefault(false))
            {
                if (!CF_PromoType2NumericValue3.HasValue)
                    return true;
            }


            if (SelectedPromoType3 != null && (SelectedPromoType3.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
    SelectedPromoType3.RequiresNumericField.GetValueOrDefault(false))
            {
                if (!CF_PromoType3NumericValue.HasValue)
                    return true;
            }


            if (SelectedPromoType3 != null && (SelectedPromoType3.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
    SelectedPromoType3.RequiresNumericField2.GetValueOrDefault(false))
            {
                if (!CF_PromoType3NumericValue2.HasValue)
                    return true;
            }


            if (SelectedPromoType3 != null && (SelectedPromoType3.MandatoryRequiredNumericValues.GetValueOrDefault(false)) &&
SelectedPromoType3.RequiresNumericField3.GetValueOrDefault(false))
            {
                if (!CF_PromoType3NumericValue3.HasValue)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Each of these flags applies only while IsOpeningTaskFromAnotherTaskIfEanDetected is on.
        /// This one covers plain actual-price collection, outside the regular-or-actual mode, with
        /// CF_ActualPrice empty.
        /// </summary>
        public bool ActualPriceIsEmpty => this.ActiveBatchViewModel.IsOpeningTaskFromAnotherTaskIfEanDetected
            && !this.ActiveBatchViewModel.CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing.GetValueOrDefault(false)
            && this.ActiveBatchViewModel.CollectPrice.GetValueOrDefault(false) && !CF_ActualPrice.HasValue;
        /// <summary>
        /// Applies only while the batch's CollectPrice setting is null; an explicit false excludes
        /// this case. Regular-price collection must be on and CF_RegularPrice empty.
        /// </summary>
        public bool RegularPriceIsEmpty => this.ActiveBatchViewModel.IsOpeningTaskFromAnotherTaskIfEanDetected
            && !this.ActiveBatchViewModel.CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing.GetValueOrDefault(false)
            && !this.ActiveBatchViewModel.CollectPrice.HasValue &&
            this.ActiveBatchViewModel.CollectRegularPrice.GetValueOrDefault(false) && !CF_RegularPrice.HasValue;

        /// <summary>
        /// Used only when none of the other price modes is on and price per unit is collected but
        /// empty.
        /// </summary>
        public bool PricePerUnitIsEmpty => this.ActiveBatchViewModel.IsOpeningTaskFromAnotherTaskIfEanDetected
            && !this.ActiveBatchViewModel.CollectPrice.GetValueOrDefault(false)
            && !this.ActiveBatchViewModel.CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing.GetValueOrDefault(false)
            && !this.ActiveBatchViewModel.CollectRegularPrice.GetValueOrDefault(false)
            && this.ActiveBatchViewModel.CollectPricePerUnit.GetValueOrDefault(false) && !CF_PricePerUnit.HasValue;

        /// <summary>
        /// In the regular-or-actual mode, CF_RegularPriceIsMissing chooses the required field. Here
        /// the regular price is marked missing, so an empty actual price counts as empty.
        /// </summary>
        public bool ActualPriceIsEmpty1 => this.ActiveBatchViewModel.IsOpeningTaskFromAnotherTaskIfEanDetected &&
            (this.ActiveBatchViewModel.CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing.GetValueOrDefault(false) && CF_RegularPriceIsMissing) && !CF_ActualPrice.HasValue;
        /// <summary>
        /// The counterpart: the regular price is not marked missing, so CF_RegularPrice itself must
        /// be filled.
        /// </summary>
        public bool RegularPriceIsEmpty1 => this.ActiveBatchViewModel.IsOpeningTaskFromAnotherTaskIfEanDetected &&
            (this.ActiveBatchViewModel.CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing.GetValueOrDefault(false) && !CF_RegularPriceIsMissing) && !CF_RegularPrice.HasValue;




        /// <summary>
        /// The negated AND is the same as an OR, so the method returns true when any of the five
        /// empty-price flags is set. No confirmation state is read.
        /// </summary>
        public bool CheckIfPriceIsEmptyAndNotConfirmed()
        {
            if (!(!ActualPriceIsEmpty && !RegularPriceIsEmpty && !RegularPriceIsEmpty1 && !ActualPriceIsEmpty1)
                || PricePerUnitIsEmpty)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Warns when the facing being entered matches an existing facing in the list while facings
        /// are being copied to the next task. The message is formatted with the matched facing's
        /// type label as {0} and location label as {1}.
        /// </summary>
        public void CheckAndRaiseWarningDialogWhenScannedEanIfCopiedFacingIsExist()
        {
            var facingIsExist = CheckIfFacingIsExist();

            if (facingIsExist.Item1 && _activeBatchViewModel.IsCopyingFacingsToTheNextTask)
            {
                var message = _activeBatchViewModel.GetText("WarningMessageWhenScannedEanIfFacingIsExist");
                var messageFormatted = string.Format(message, facingIsExist.Item2, facingIsExist.Item3);
                var result = new ConfirmationDialogRequestedEventArgs("Warning", messageFormatted,
               async result =>
               {
                    if (result)
                    {
                        // Accepting clears or changes the current facing through the command so
                        // the user can enter a different one.
                        ClearOrChangeCollectableFacingViewModelCommand.Execute(null);
                    }
                    else
                    {
                        // Declining runs the same command first, then leaves the task and discards
                        // unsaved changes.
                        ClearOrChangeCollectableFacingViewModelCommand.Execute(null);
                        await GoBackAndLoseUnsavedChanges();
                   }
               },
               "ChangeFacing",
               "BackToThelist");

                RaiseConfirmationDialogRequested(result);
            }
        }

        /// <summary>
        /// Looks for an entry in CollectableFacingViewModels with the same facing type id and
        /// location id as the current CollectableFacingViewModel. It returns true with that entry's
        /// type and location labels. It reports nothing unless facing types are collected and the
        /// selected type shows a location dropdown.
        /// </summary>
        public (bool wereAllFacingsValuesTheSame, string facingTypeName, string facingValueName) CheckIfFacingIsExist()
        {
            //skontroluj ci je zadany facing location a facing type
            if (!CollectProjectFacingType)
                return (false, null, null);

            if (CollectableFacingViewModel == null)
                return (false, null, null);

            if (!(CollectableFacingViewModel?.SelectedFacingType?.IsLocationDropdownVisible).GetValueOrDefault(false))
                return (false, null, null);


            // The ?. operators inside the lambda let null entries in the list be skipped without
            // throwing. Two null ids compare equal and therefore also match.
            var IsFacingExist = CollectableFacingViewModels.FirstOrDefault(a => a?.ProjectFacingTypeId == CollectableFacingViewModel?.ProjectFacingTypeId && a?.ProjectFacingLocationId == CollectableFacingViewModel?.ProjectFacingLocationId);

            if (IsFacingExist != null)
            {
                return (true, IsFacingExist.SelectedFacingType?.EntryLabel, IsFacingExist.SelectedFacingLocation?.EntryLabel);
            }

            return (false, null, null);
        }



        /// <summary>
        /// Validates the current facing and stops at the first failing rule, in this order: type,
        /// location, X/Y/Z dimensions, share, top share, share-or-top-share, count of facings,
        /// total stock. Every message except the first is formatted with the selected type's label.
        /// </summary>
        public (bool wereFacingTypeAndLocationAreNotSelectedAndXYZValuesAreEmpty, string textToDisplay) CheckIfFacingTypeOrFacingLocationAreNotSelectedAndXYZAreEmpty()
        {
            bool resultAnswer = false;
            string resultString = null;

            //skontroluj ci je zadany facing location a facing type
            if (!CollectProjectFacingType)
                return (resultAnswer, resultString);

            if (CollectableFacingViewModel == null)
                return (resultAnswer, resultString);



            // With no facing type, the unformatted "EmptyFacing" text is returned, and no other
            // rule is checked.
            if (string.IsNullOrWhiteSpace(CollectableFacingViewModel?.ProjectFacingTypeId))
            {
                var error = this.ActiveBatchViewModel.GetText("EmptyFacing");


                resultString = error;
                resultAnswer = true;
                return (resultAnswer, resultString);
            }

            if (!string.IsNullOrWhiteSpace(CollectableFacingViewModel?.ProjectFacingTypeId) && CollectableFacingViewModel.IsLocationDropdownVisible && string.IsNullOrWhiteSpace(CollectableFacingViewModel.ProjectFacingLocationId))
            {
                var error = this.ActiveBatchViewModel.GetText("FacingLocationIsNotSelected");
                var facingLocationIsNotSelected = string.Format(error, CollectableFacingViewModel?.SelectedFacingType?.EntryLabel);

                resultString = facingLocationIsNotSelected;
                resultAnswer = true;
                return (resultAnswer, resultString);
            }

            // Any one of depth, height or width missing fails the check while the dimensions are
            // visible.
            if (!string.IsNullOrWhiteSpace(CollectableFacingViewModel?.ProjectFacingTypeId) && CollectableFacingViewModel.AreXYZDimensionsVisible && (!CollectableFacingViewModel.FacingDepth.HasValue || !CollectableFacingViewModel.FacingHeight.HasValue ||
                                                                                                                         !CollectableFacingViewModel.FacingWidth.HasValue))
            {
                var error = this.ActiveBatchViewModel.GetText("EmptyFacingTypeValue");
                var EmptyFacingTypeValue = string.Format(error, CollectableFacingViewModel?.SelectedFacingType?.EntryLabel);

                resultString = EmptyFacingTypeValue;
                resultAnswer = true;
                return (resultAnswer, resultString);
            }


            // The share and top-share rules depend on which of the two is collected. Only share:
            // the share is required. Only top share: the top share is required. Both: either value
            // is enough.
            if (!string.IsNullOrWhiteSpace(CollectableFacingViewModel?.ProjectFacingTypeId) && CollectableFacingViewModel.IsCollectingFacingShare && !CollectableFacingViewModel.IsCollectingFacingTopShare && !CollectableFacingViewModel.CF_FacingShare.HasValue)
            {
                var error = this.ActiveBatchViewModel.GetText("FacingShareIsEmpty");
                var EmptyFacingShareValue = string.Format(error, CollectableFacingViewModel?.SelectedFacingType?.EntryLabel);

                resultString = EmptyFacingShareValue;
                resultAnswer = true;
                return (resultAnswer, resultString);
            }

            if (!string.IsNullOrWhiteSpace(CollectableFacingViewModel?.ProjectFacingTypeId) && CollectableFacingViewModel.IsCollectingFacingTopShare && !CollectableFacingViewModel.IsCollectingFacingShare && !CollectableFacingViewModel.CF_FacingTopShare.HasValue)
            {
                var error = this.ActiveBatchViewModel.GetText("FacingTopShareIsEmpty");
                var EmptyFacingTopShareValue = string.Format(error, CollectableFacingViewModel?.SelectedFacingType?.EntryLabel);

                resultString = EmptyFacingTopShareValue;
                resultAnswer = true;
                return (resultAnswer, resultString);
            }

            if (!string.IsNullOrWhiteSpace(CollectableFacingViewModel?.ProjectFacingTypeId) && CollectableFacingViewModel.IsCollectingFacingShare && CollectableFacingViewModel.IsCollectingFacingTopShare &&
                (!CollectableFacingViewModel.CF_FacingShare.HasValue && !CollectableFacingViewModel.CF_FacingTopShare.HasValue))
            {
                var error = this.ActiveBatchViewModel.GetText("FacingShareOrFacingTopShareIsEmpty");
                var EmptyFacingTopShareValue = string.Format(error, CollectableFacingViewModel?.SelectedFacingType?.EntryLabel);

                resultString = EmptyFacingTopShareValue;
                resultAnswer = true;
                return (resultAnswer, resultString);
            }


            if (!string.IsNullOrWhiteSpace(CollectableFacingViewModel?.ProjectFacingTypeId) && CollectableFacingViewModel.IsCollectingCountOfFacings && !CollectableFacingViewModel.CF_CountOfFacings.HasValue)
            {
                var error = this.ActiveBatchViewModel.GetText("EmptyCountOfFacingsValue");
                var EmptyCountOfFacingsValue = string.Format(error, CollectableFacingViewModel?.SelectedFacingType?.EntryLabel);

                resultString = EmptyCountOfFacingsValue;
                resultAnswer = true;
                return (resultAnswer, resultString);
            }

            if (!string.IsNullOrWhiteSpace(CollectableFacingViewModel?.ProjectFacingTypeId) && CollectableFacingViewModel.IsCollectingTotalStock && !CollectableFacingViewModel.CF_TotalStock.HasValue)
            {
                var error = this.ActiveBatchViewModel.GetText("EmptyTotalStockValue");
                var EmptyTotalStockValue = string.Format(error, CollectableFacingViewModel?.SelectedFacingType?.EntryLabel);

                resultString = EmptyTotalStockValue;
                resultAnswer = true;
                return (resultAnswer, resultString);
            }


            return (resultAnswer, resultString);
        }

        /// <summary>
        /// Runs a subset of the current-facing rules over every facing in the list and stops at the
        /// first failure. Per facing, the order is dimensions, location, share, top share, then
        /// share-or-top-share. Entries without a facing type are skipped. Count of facings and
        /// total stock are not checked here.
        /// </summary>
        public (bool, string) CheckIfFacingTypesAreEmptyInFacingViewModelList()
        {
            bool resultAnswer = false;
            string resultString = null;

            if (!CollectProjectFacingType)
                return (false, null);

            // An empty list returns (false, null) without any message.
            if (!(CollectableFacingViewModels.Count > 0))
                return (false, null);

            foreach (var itemFacingViewModel in CollectableFacingViewModels)
            {
                if (!string.IsNullOrWhiteSpace(itemFacingViewModel.ProjectFacingTypeId) && itemFacingViewModel.AreXYZDimensionsVisible && (!itemFacingViewModel.FacingDepth.HasValue || !itemFacingViewModel.FacingHeight.HasValue ||
                                                                                                                                 !itemFacingViewModel.FacingWidth.HasValue))
                {
                    var error = this.ActiveBatchViewModel.GetText("EmptyFacingTypeValue");
                    var EmptyFacingTypeValue = string.Format(error, itemFacingViewModel?.SelectedFacingType?.EntryLabel);

                    resultString = EmptyFacingTypeValue;
                    resultAnswer = true;
                    break;
                }

                if (!string.IsNullOrWhiteSpace(itemFacingViewModel.ProjectFacingTypeId) && itemFacingViewModel.IsLocationDropdownVisible && string.IsNullOrWhiteSpace(itemFacingViewModel.ProjectFacingLocationId))
                {
                    var error = this.ActiveBatchViewModel.GetText("FacingLocationIsNotSelected");
                    var facingLocationIsNotSelected = string.Format(error, itemFacingViewModel?.SelectedFacingType?.EntryLabel);

                    resultString = facingLocationIsNotSelected;
                    resultAnswer = true;
                    break;
                }

                if (!string.IsNullOrWhiteSpace(itemFacingViewModel.ProjectFacingTypeId) && itemFacingViewModel.IsCollectingFacingShare && !itemFacingViewModel.IsCollectingFacingTopShare && !itemFacingViewModel.CF_FacingShare.HasValue)
                {
                    var error = this.ActiveBatchViewModel.GetText("FacingShareIsEmpty");
                    var EmptyFacingShareValue = string.Format(error, itemFacingViewModel?.SelectedFacingType?.EntryLabel);

                    resultString = EmptyFacingShareValue;
                    resultAnswer = true;
                    break;
                }

                if (!string.IsNullOrWhiteSpace(itemFacingViewModel.ProjectFacingTypeId) && itemFacingViewModel.IsCollectingFacingTopShare && !itemFacingViewModel.IsCollectingFacingShare && !itemFacingViewModel.CF_FacingTopShare.HasValue)
                {
                    var error = this.ActiveBatchViewModel.GetText("FacingTopShareIsEmpty");
                    var EmptyFacingTopShareValue = string.Format(error, itemFacingViewModel?.SelectedFacingType?.EntryLabel);

                    resultString = EmptyFacingTopShareValue;
                    resultAnswer = true;
                    break;
                }

                if (!string.IsNullOrWhiteSpace(itemFacingViewModel.ProjectFacingTypeId) && itemFacingViewModel.IsCollectingFacingShare && itemFacingViewModel.IsCollectingFacingTopShare &&
                    (!itemFacingViewModel.CF_FacingShare.HasValue && !itemFacingViewModel.CF_FacingTopShare.HasValue))
                {
                    var error = this.ActiveBatchViewModel.GetText("FacingShareOrFacingTopShareIsEmpty");
                    var EmptyFacingTopShareValue = string.Format(error, itemFacingViewModel?.SelectedFacingType?.EntryLabel);

                    resultString = EmptyFacingTopShareValue;
                    resultAnswer = true;
                    break;
                }
            }

            return (resultAnswer, resultString);
        }



        /// <summary>
        /// True when the task is a substitute, the batch makes volume and unit mandatory for
        /// substitutes, and a collection mode lacks data. In free-unit mode, the volume or the unit
        /// text is missing. In dropdown mode, the volume or the selected unit is missing.
        /// </summary>
        public bool CheckIfVolumeAndUnitAreMandatoryForSubstitute()
        {
            var isSubstitute = CF_IsSubstitute && MandatoryVolumeAndUnitForSubstitute;
            var checkVolumeWithUnit = CollectVolume && (!CF_Volume.HasValue || string.IsNullOrWhiteSpace(CF_VolumeUnit));
            var checkVolumeWithDropdown = CollectProjectUnitDropdown && (!CF_Volume.HasValue || SelectedProjectUnit == null);

            return isSubstitute && (checkVolumeWithUnit || checkVolumeWithDropdown);
        }


        /// <summary>
        /// Only substitutes are checked; a non-substitute or a null batch returns false. True means
        /// the batch requires a substitute picture and no mandatory photo path is set yet.
        /// </summary>
        public bool IsSubstituteAndPictureAlwaysRequiredForSubstituteAndPictureNotYetTaken()
        {
            if (CF_IsSubstitute)
                return ((this.ActiveBatchViewModel?.RequirePictureForSubstitute).GetValueOrDefault(false)
                    && string.IsNullOrWhiteSpace(MandatoryPhotoFilePath));

            return false;
        }

        /// <summary>
        /// For substitutes with RequireEanForSubstitute on, a null, empty or whitespace EAN makes
        /// this true.
        /// </summary>
        public bool CheckIfEanIsEmptyForSubstituteIfEanIsRequired()
        {
            if (CF_IsSubstitute && (this.ActiveBatchViewModel?.RequireEanForSubstitute).GetValueOrDefault(false))
                return string.IsNullOrWhiteSpace(CF_EAN);

            return false;
        }

        /// <summary>
        /// Either the batch-wide setting or the task's own TakeMandatoryImage is enough to require
        /// a picture.
        /// </summary>
        public bool IsPictureAlwaysRequired()
        {
            return (this.ActiveBatchViewModel?.RequirePictureAlways).GetValueOrDefault(false)
                || TakeMandatoryImage;
        }

        /// <summary>
        /// Returns only the batch setting; whether the price is actually missing is decided in
        /// CheckIfRequiredPictureForMissingPriceAndPriceIsMissingAndNotConfirmed.
        /// </summary>
        public bool IsPictureRequiredIfPriceIsMissing()
        {
            return (this.ActiveBatchViewModel?.RequirePictureForMissingPrice).GetValueOrDefault(false);
        }

        /// <summary>
        /// With the setting on, returns true when a collected price field is null or zero. In the
        /// regular-or-actual mode, it also returns true whenever the regular price is marked
        /// missing, even if an actual price was entered.
        /// </summary>
        public bool CheckIfRequiredPictureForMissingPriceAndPriceIsMissingAndNotConfirmed()
        {
            if (!(this.ActiveBatchViewModel?.RequirePictureForMissingPrice).GetValueOrDefault(false))
            {
                return false;
            }


            if (CollectPrice && (CF_ActualPrice == null || CF_ActualPrice == 0))
                return true;


            if (CollectPricePerUnit && (CF_PricePerUnit == null || CF_PricePerUnit == 0))
                return true;

            if (CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing && CF_RegularPriceIsMissing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// These wrappers turn nullable batch settings into plain bools. A null batch or a null
        /// setting both read as false.
        /// </summary>
        public bool CollectVolumeWithoutUnit => this.ActiveBatchViewModel?.CollectVolumeWithoutUnit.GetValueOrDefault(false) == true;
        public bool VolumeIsMandatory => this.ActiveBatchViewModel?.VolumeIsMandatory.GetValueOrDefault(false) == true;
        public bool MandatoryVolumeAndUnitForSubstitute => this.ActiveBatchViewModel?.MandatoryVolumeAndUnitForSubstitute.GetValueOrDefault(false) == true;
        public bool HideCopyCurrentTaskValuesIntoTheNextTask => this.ActiveBatchViewModel?.HideCopyCurrentTaskValuesIntoTheNextTask.GetValueOrDefault(false) == true;

        /// <summary>
        /// Returns only the batch setting; the volume value itself is checked in
        /// CheckIfRequiredPictureForMissingVolumeAndVolumeIsMissingAndNotConfirmed.
        /// </summary>
        public bool IsPictureRequiredIfVolumeIsMissing()
        {
            return (this.ActiveBatchViewModel?.RequirePictureForMissingVolume).GetValueOrDefault(false);
        }
    }
}
