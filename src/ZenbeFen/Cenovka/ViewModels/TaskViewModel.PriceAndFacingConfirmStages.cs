/*
 * Runs a task's validation as a chain of stages, where each stage either raises at most one
 * confirmation dialog and returns, or awaits the next stage itself. When a dialog is raised, its
 * callback resumes the chain, so the stage order is set by these calls rather than by a list. The
 * stages share wereAllDialogsCompleted, which a declined dialog turns false; takeMandatoryPicture,
 * which gathers whether a photo is required; and confirmationDialogRequestedEventArgs, which holds
 * the dialog last raised. CheckAndConfirm_FinalStage saves the data only when both flags allow it,
 * then records the time measured by sw.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cenovka.CrossStack.Shared;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Cenovka.ViewModels;

public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price {
    /// <summary>
    /// Callback for the expected-price versus calculated-promo-price dialog raised in
    /// CheckAndConfirm_PromotedAndNonPromotedPricesCheckInvalidPricesStage. Accepting resumes the
    /// chain at the second stage. Declining stops the chain and sends focus back to the price.
    /// </summary>
    async Task betweenDialogsAction_EanIsConfirmedPriceMatchedPromo(bool result) {

        //need reset the dialog for next cycle checks
        //and also confirm the price was match the promo in this cycle
        IsExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed = result;
        // Once any dialog is declined this stays false, because true only survives while every
        // result is true.
        wereAllDialogsCompleted = wereAllDialogsCompleted && result;

        //this order is important
        //1. we need first of all take the picture if needed
        //2. then only we update the task validations etc
        takeMandatoryPicture |= result && ActiveBatchViewModel?.RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference != true;
        if (result) {
            await CheckAndConfirm_SecondStageStandardDialog();
        } else {
            RaisePriceFocusRequested();
        }
    }

    /// <summary>
    /// Callback for the non-promoted-price versus calculated-promo-price dialog. It mirrors the
    /// promo-matched callback, but on accept it continues to the missing-price and picture check.
    /// </summary>
    async Task betweenDialogsAction_EanIsConfirmedPriceDidNotMatchedPromo(bool result) {
        //need reset the dialog for next cycle checks
        //and also confirm the price was match the promo in this cycle
        IsNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed = result;
        wereAllDialogsCompleted = wereAllDialogsCompleted && result;

        //this order is important
        //1. we need first of all take the picture if needed
        //2. then only we update the task validations etc
        takeMandatoryPicture |= result && ActiveBatchViewModel?.RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference != true;
        if (result) {
            await CheckAndConfirm_IsPriceMissingAndPictureIsMandatory();
        } else {
            RaisePriceFocusRequested();
        }
    }

    /// <summary>
    /// First stage of the price chain. Any collected facing still being edited blocks the price
    /// checks until the user deals with it.
    /// </summary>
    async Task CheckAndConfirm_EditedFacingIsConfirmedStage() {
        var canContinue = true;
        if (CollectProjectFacingType) {
            foreach (CollectableFacingViewModel collectableFacingViewModel in CollectableFacingViewModels) {
                // A null entry is reported to Crashes and skipped, so it does not block the check.
                if (collectableFacingViewModel == null) {
                    Crashes.TrackError(new InvalidOperationException("collectableFacingViewModel=null in CheckAndConfirm_EditedFacingIsConfirmedStage"));
                    continue;
                }
                if (collectableFacingViewModel.IsEditingCollectedFacing == false) {
                    continue;
                }

                // Only the first facing still in edit mode raises a dialog; the break below ends
                // the loop after it.
                var msg = _activeBatchViewModel.GetText("ConfirmChangedFacingOrCancel");
                confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning", msg,
                    result => {
                        // This callback only records the answer and does not resume the chain, so
                        // the user must start the check again after finishing the edit.
                        wereAllDialogsCompleted &= result;
                        return Task.FromResult(0);
                    },
                    cancelText: "Close");
                RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
                canContinue = false;
                break;
            }
        }

        if (canContinue) {
            await CheckAndConfirm_PromotedAndNonPromotedPricesCheckInvalidPricesStage();
        }
    }

    /// <summary>
    /// Checks the expected price against the calculated promo price. Either a dialog whose callback
    /// continues the chain is raised, or the chain goes straight to the second stage.
    /// </summary>
    async Task CheckAndConfirm_PromotedAndNonPromotedPricesCheckInvalidPricesStage() {
        if (!CheckIfExpectedPriceAndCalculatedPromoPriceDifferenceIsWithinLimitOrConfirmed()) {
            var msg = ActiveBatchViewModel?.RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference == true ? "ConfirmExpectedVsCalculatedPriceTooDifferent" : "ConfirmExpectedVsCalculatedPriceTooDifferentAndTakePicture";
            confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("CalculatedPriceIsDifferent", msg,
                betweenDialogsAction_EanIsConfirmedPriceMatchedPromo,
                acceptText: "ConfirmCalculatedPrice", cancelText: "ChangeCalculatedPrice");
            RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
        } else {
            // The check also passes when the difference was confirmed earlier. In that case the
            // photo is still required unless only confirmation is configured.
            if (IsExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed && ActiveBatchViewModel?.RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference != true) {
                takeMandatoryPicture = true;
            }
            await CheckAndConfirm_SecondStageStandardDialog();
        }
    }

    /// <summary>
    /// The check will NOT be proceeded further when there is one more failed check
    /// </summary>
    /// <returns></returns>
    async Task CheckAndConfirm_PromotedAndNonPromotedPricesDifferenceStandardDialogStage() {

        // Failing here raises a dialog whose callback,
        // betweenDialogsAction_EanIsConfirmedPriceDidNotMatchedPromo, decides whether the chain
        // continues.
        if (!CheckIfNonPromotedPriceAndCalculatedPromoPriceDifferenceIsWithinLimitOrConfirmed()) {
            var msg = ActiveBatchViewModel?.RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference == true ? "ConfirmNonPromotedVsCalculatedPriceTooDifferent" : "ConfirmNonPromotedVsCalculatedPriceTooDifferentAndTakePicture";
            confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("CalculatedPriceIsDifferent", msg,
                betweenDialogsAction_EanIsConfirmedPriceDidNotMatchedPromo,
                acceptText: "ConfirmCalculatedPrice", cancelText: "ChangeCalculatedPrice");
            RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
        } else {
            if (IsNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed && ActiveBatchViewModel?.RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference != true) {
                takeMandatoryPicture = true;
            }
            await CheckAndConfirm_IsPriceMissingAndPictureIsMandatory();
        }
    }

    /// <summary>
    /// Range check against the min/max price. It runs after the second stage and before the
    /// non-promoted difference stage.
    /// </summary>
    async Task CheckAndConfirm_PromotedAndNonPromotedBiggerThanZeroCheckStage() {
        var resultOfChecks = CheckIfPromotedOrNonPromotedPriceIsInRangeOfMinMaxPrice();
        // A failed check with blank error text shows no dialog and falls through to the next
        // stage. The same rule applies in every stage below.
        if (resultOfChecks.doCheckFailed && !string.IsNullOrWhiteSpace(resultOfChecks.doCheckFailedErrorText)) {
            confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning",
                resultOfChecks.doCheckFailedErrorText, betweenDialogsAction_PromotedAndNonPromotedBiggerThanZeroCheck,
                acceptText: resultOfChecks.doCheckFailedDialogAcceptText, cancelText: resultOfChecks.doCheckFailedDialogCancelText);
            RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
        } else {
            await CheckAndConfirm_PromotedAndNonPromotedPricesDifferenceStandardDialogStage();
        }
    }

    /// <summary>
    /// Lower-than-calculated-price check. Its result object supplies the dialog text and the button
    /// labels.
    /// </summary>
    async Task CheckAndConfirm_SecondStageStandardDialog() {
        var resultOfChecks = CheckIfPromotedOrNonPromotedPriceIsLowerThanCalculatedPrice();
        if (resultOfChecks.doCheckFailed && !string.IsNullOrWhiteSpace(resultOfChecks.doCheckFailedErrorText)) {
            confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("CalculatedPriceIsDifferent",
                resultOfChecks.doCheckFailedErrorText, betweenDialogsAction_PromotedAndNonPromotedCalculatedPriceLowerCheck,
                acceptText: resultOfChecks.doCheckFailedDialogAcceptText, cancelText: resultOfChecks.doCheckFailedDialogCancelText);

            RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
        } else {
            await CheckAndConfirm_PromotedAndNonPromotedBiggerThanZeroCheckStage();
        }
    }

    /// <summary>
    /// If the flags do not allow completion, the method returns without raising any dialog.
    /// </summary>
    async Task CheckAndConfirm_FinalStage() {
        // Example: all dialogs accepted and a photo required but MandatoryPhotoFilePath blank, so
        // nothing is saved.
        if (wereAllDialogsCompleted && (!takeMandatoryPicture || !string.IsNullOrWhiteSpace(MandatoryPhotoFilePath))) {
            await ConfirmAllDataAndMarkAsCompleted(moveNext, nextEan);

            var maxDurationInSeconds = 2;
            var durationSlot = "unknown";
            // Buckets the elapsed time from largest to smallest threshold, and the first match
            // wins. Example: 750 ms gives "> 500 ms", and exactly 2000 ms gives "> 1 sec".
            if (sw.ElapsedMilliseconds > 2000) {
                durationSlot = "> 2 sec";
            } else if (sw.ElapsedMilliseconds > 1000) {
                durationSlot = "> 1 sec";
            } else if (sw.ElapsedMilliseconds > 500) {
                durationSlot = "> 500 ms";
            } else if (sw.ElapsedMilliseconds > 200) {
                durationSlot = "> 200 ms";
            } else if (sw.ElapsedMilliseconds > 100) {
                durationSlot = "> 100 ms";
            } else {
                durationSlot = "<= 100 ms";
            }

            // An error is reported only when the elapsed time is strictly over 2 seconds; the
            // analytics event is sent on every completion.
            if (sw.Elapsed > TimeSpan.FromSeconds(maxDurationInSeconds)) {
                Crashes.TrackError(new InvalidOperationException($"CheckAndConfirm until FinalStage > {maxDurationInSeconds} sec"),
                    new Dictionary<string, string> { { "duration", sw.ElapsedMilliseconds.ToString() } });
            }
            Analytics.TrackEvent("CheckAndConfirm_FinalStage", new Dictionary<string, string> { { "duration slot", durationSlot } });
        }
    }

    /// <summary>
    /// Start of the facing chain: maximum facing values, then empty facing types, then empty price
    /// or promo validities, then the substitute volume and unit check.
    /// </summary>
    async Task CheckAndConfirm_IfDifferentFacingsAreCollected() {
        // The third tuple element is not needed here and is discarded.
        var (checkFailed, errorText, _, acceptText, cancelText) = CheckIfFacingValuesAreBiggerThanMaximumValues();
        if (checkFailed && !string.IsNullOrWhiteSpace(errorText)) {
            confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning",
                errorText, betweenDialogsAction_FacingValuesBiggerThanMaximumCheck,
                acceptText, cancelText, "MaxFacingValues");
            RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
        } else {
            await CheckAndConfirm_EmptyFacingTypesCheckStage();
        }
    }

    async Task CheckAndConfirm_EmptyFacingTypesCheckStage() {
        var (checkFailed, errorText) = CheckIfFacingTypesAreEmptyInFacingViewModelList();
        if (checkFailed && !string.IsNullOrWhiteSpace(errorText)) {
            // Unlike the price dialogs, this dialog only offers Close through OkButtonAction, so
            // the chain goes no further.
            confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning",
                errorText, OkButtonAction,
                null, "Close", "EmptyFacingTypeValue");
            RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
        } else {
            await CheckAndConfirm_EmptyPriceOrPromoValiditiesCheckStage();
        }
    }

    async Task CheckAndConfirm_EmptyPriceOrPromoValiditiesCheckStage() {
        var (checkFailed, errorText) = CheckIfPriceOrPromoTypeValiditiesAreEmpty();
        if (checkFailed && !string.IsNullOrWhiteSpace(errorText)) {
            confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning",
                errorText, OkButtonAction,
                null, "Close", "PriceOrPromoValidity");
            RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
        } else {
            // When all facing and validity checks pass, the chain hands over to the substitute
            // volume and unit check.
            await CheckIfVolumeAndUnitAreMandatoryForSubstituteAsync();
        }
    }

}
