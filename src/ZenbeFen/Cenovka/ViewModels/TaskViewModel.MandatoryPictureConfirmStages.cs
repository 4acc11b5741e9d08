/*
 * Runs save-time validation as a chain of asynchronous stages, each of which may stop to ask the
 * user something before passing control on. A stage with nothing to ask awaits the next stage
 * directly. Otherwise it raises a confirmation or picture request, and the callback continues the
 * chain when the user answers, so later stages run only from that callback. The stages share
 * wereAllDialogsCompleted, takeMandatoryPicture and the reused
 * confirmationDialogRequestedEventArgs field. One chain starts at the missing-price check; another
 * starts at the new-item picture check and runs through promo values and facing-location images to
 * GoToSaving, which requests any pending mandatory photo before the final stage.
 */
using Cenovka.Model;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Cenovka.CrossStack.Shared;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Cenovka.ViewModels
{
    public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
    {
        /// <summary>
        /// Entry point of the price and volume checks; GoToSaving also re-enters here when a
        /// requested mandatory photo comes back with a false result.
        /// </summary>
        private async Task CheckAndConfirm_IsPriceMissingAndPictureIsMandatory()
        {
            if (CheckIfRequiredPictureForMissingPriceAndPriceIsMissingAndNotConfirmed())
            {
                confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("PriceIsMissing", "HaveToTakePictureForMissingPrice", async (result) =>
                {
                    // The AND keeps wereAllDialogsCompleted false once any dialog is declined, and
                    // the OR keeps takeMandatoryPicture set once any accepted dialog asks for a
                    // photo.
                    wereAllDialogsCompleted &= result;
                    takeMandatoryPicture |= result && true;

                    if (result)
                    {
                        await CheckAndConfirm_IsVolumeDifferentAndPictureIsMandatory();
                    }
                    else
                    {
                        // Declining ends this run of the chain here and returns the user to the
                        // price field to correct it.
                        RaisePriceFocusRequested();
                    }
                }, "Ok", "Cancel");
                RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
            }
            else
            {
                // No dialog is needed, but an earlier confirmation under a batch that requires a
                // picture for missing price still demands the photo, so the flag is set without
                // asking again.
                if (IsPriceDifferenceConfirmed
                    && ActiveBatchViewModel?.RequirePictureForMissingPrice == true)
                {
                    takeMandatoryPicture = true;
                }
                await CheckAndConfirm_IsVolumeDifferentAndPictureIsMandatory();
            }
        }

        /// <summary>
        /// Follows the missing-price step; after it the chain goes through the missing-volume check
        /// into the facings step.
        /// </summary>
        private async Task CheckAndConfirm_IsVolumeDifferentAndPictureIsMandatory()
        {
            if (!CheckIfVolumeDifferenceIsWithinLimitOrConfirmed())
            {
                // With confirmation-only batches the text asks just for confirmation, and accepting
                // asks for no photo.
                string _volumeDifferentDialogText = ActiveBatchViewModel?.RequireOnlyConfirmationForVolumeDifference == true ? "ConfirmGivenVolumeDifferent" : "ConfirmGivenVolumeDifferentAndTakePicture";

                confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("VolumeIsDifferent", _volumeDifferentDialogText, async (result) =>
                {
                    wereAllDialogsCompleted &= result;
                    // Accepting asks for a photo only when the batch is not confirmation-only:
                    // with RequireOnlyConfirmationForVolumeDifference true, result true gives true
                    // && false and leaves the flag as it was, while a null batch makes the test
                    // null != true and so requires the photo.
                    takeMandatoryPicture |= result && ActiveBatchViewModel?.RequireOnlyConfirmationForVolumeDifference != true;

                    if (result)
                    {
                        await CheckAndConfirm_IsVolumeMissingAndPictureIsMandatory();
                    }
                    else
                    {
                        // Declining returns focus to the volume field so the value can be changed,
                        // matching the ChangeVolume button.
                        RaiseVolumeFocusRequested();
                    }
                }, "ConfirmVolume", "ChangeVolume");
                RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
            }
            else
            {
                // Same rule as in the dialog callback: an already confirmed volume difference
                // still adds the photo unless the batch is confirmation-only.
                if (IsVolumeDifferenceConfirmed
                    && ActiveBatchViewModel?.RequireOnlyConfirmationForVolumeDifference != true)
                {
                    takeMandatoryPicture = true;
                }
                await CheckAndConfirm_IsVolumeMissingAndPictureIsMandatory();
            }
        }
        /// <summary>
        /// Third stage of the price and volume chain; accepting or passing it continues to the
        /// collected-facings check.
        /// </summary>
        private async Task CheckAndConfirm_IsVolumeMissingAndPictureIsMandatory()
        {
            if (CheckIfRequiredPictureForMissingVolumeAndVolumeIsMissingAndNotConfirmed())
            {
                confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("VolumeIsMissing", "HaveToTakePictureForMissingVolume", async (result) =>
                {
                    wereAllDialogsCompleted &= result;
                    takeMandatoryPicture |= result && true;

                    if (result)
                    {
                        await CheckAndConfirm_IfDifferentFacingsAreCollected();
                    }
                    else
                    {
                        RaiseVolumeFocusRequested();
                    }
                }, "Ok", "Cancel");
                RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
            }
            else
            {
                // Here the earlier volume-difference confirmation, together with the batch's
                // missing-volume photo rule, decides whether a photo is still required.
                if (IsVolumeDifferenceConfirmed
                    && ActiveBatchViewModel?.RequirePictureForMissingVolume == true)
                {
                    takeMandatoryPicture = true;
                }
                await CheckAndConfirm_IfDifferentFacingsAreCollected();
            }
        }

        /// <summary>
        /// Entry point of the second chain, for a new item that needs at least one picture; it
        /// continues through promo values and facing-location images to saving.
        /// </summary>
        private async Task CheckAndConfirm_RequireAtLeastOnePictureForNewItem()
        {
            if (CheckIfRequireAtLeastOnePictureForNewItemAndNotConfirmed())
            {
                confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("PictureIsRequired", "AtLeastOneImageRequire", async (result) =>
                {
                    wereAllDialogsCompleted &= result;
                    takeMandatoryPicture |= result && true;

                    if (result)
                    {
                        await CheckAndConfirm_PromoValuesForRequiredFacingsAreNotEmpty();
                    }
                    else
                    {
                        // Declining, through the CanTakeMoreImages button, cancels this save run
                        // instead of continuing.
                        CancelSaveRun();
                    }
                }, "TakeOneImage", "CanTakeMoreImages");
                RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
            }
            else
            {
                if (IsRequireAtLeastOnePictureForNewItemConfirmed
                    && ActiveBatchViewModel?.RequireAtLeastOnePictureForNewItem == true)
                {
                    takeMandatoryPicture = true;
                }
                await CheckAndConfirm_PromoValuesForRequiredFacingsAreNotEmpty();
            }
        }

        private async Task CheckAndConfirm_PromoValuesForRequiredFacingsAreNotEmpty()
        {
            if (CheckIfPromoValuesAreEmpty())
            {
                // The dialog only informs: it has just a Close button, and its callback ignores
                // the result and continues, so this step does not stop the save for empty promo
                // values.
                confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("RequiredPromoTypeValues", "ProvidePromoTypeValues", async (result) =>
                {
                    await CheckAndConfirm_TakeMandatoryPictureForEditedLocationsStage();
                }, null, "Close");
                RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
            }
            else
            {
                await CheckAndConfirm_TakeMandatoryPictureForEditedLocationsStage();
            }
        }

        /// <summary>
        /// Checks the current facing alone; when its location needs a picture that is missing, the
        /// chain stops here and continues only through the handler of the picture request.
        /// </summary>
        private async Task CheckAndConfirm_TakeMandatoryPictureForEditedLocationsStage()
        {
            if (CollectProjectFacingType
                && (CollectableFacingViewModel is not null)
                && RequirePicturePerEachFacingTypeLocation
                && CollectableFacingViewModel.IsLocationDropdownVisible
                && string.IsNullOrWhiteSpace(CollectableFacingViewModel.CF_LocationMandatoryImageFileName))
            {
                // The error is recorded for diagnostics with the task and server ids and is not
                // thrown; the picture request follows.
                Crashes.TrackError(new InvalidOperationException($"[Saving Task] Location image is empty - task {Id} and facing type {CollectableFacingViewModel?.SelectedFacingType?.ServerId} and facing location {CollectableFacingViewModel?.SelectedFacingLocation?.ServerId}. Sending request to take picture."));
                RaiseTakeMandatoryPictureForFacingLocationRequested(new TakeMandatoryPictureForFacingLocationRequestedEventArgs((r) => SpecialLogicFor_ForcedPictureRequest_OfMandatoryTypeOrLocation(r), CollectableFacingViewModel));
            }
            else
            {
                await CheckAndConfirm_TakeMandatoryPictureForEditedLocationsStage_List();
            }
        }

        /// <summary>
        /// Checks every collected facing in the list, filling blank location images from the
        /// batch's stored facing-location information before deciding whether a picture must be
        /// taken.
        /// </summary>
        private async Task CheckAndConfirm_TakeMandatoryPictureForEditedLocationsStage_List()
        {
            // Set when a picture request was raised, so the method can return without saving.
            bool wasAnyEditedFacingTypeLocationMissingImage = false;
            if (CollectProjectFacingType
                    && RequirePicturePerEachFacingTypeLocation)
            {
                foreach (var collectableFacingViewModel in CollectableFacingViewModels)
                {
                    // A null entry is logged and skipped instead of stopping the check.
                    if (collectableFacingViewModel is null)
                    {
                        Crashes.TrackError(new InvalidOperationException($"collectableFacingViewModel=null in {nameof(CheckAndConfirm_TakeMandatoryPictureForEditedLocationsStage)}"));
                        continue;
                    }
                    //First, try to get the existing location image from FacingLocationInformationDictionary - this will have probably already saved location images or new location images (in cases when this method repeatedly fails)
                    if (collectableFacingViewModel.SelectedAreaName != null
                        && collectableFacingViewModel.SelectedAreaIndex != null
                        && collectableFacingViewModel.SelectedFacingType != null
                        && collectableFacingViewModel.SelectedFacingLocation != null
                        && RequirePicturePerEachFacingTypeLocation
                        && string.IsNullOrWhiteSpace(collectableFacingViewModel.CF_LocationMandatoryImageFileName))
                    {
                        // The lookup walks four nested levels: area name, area index, facing type
                        // and facing location. If any level is absent, or the stored image is
                        // blank, the image stays empty.
                        if (_activeBatchViewModel.FacingLocationInformationDictionary.TryGetValue(collectableFacingViewModel.SelectedAreaName, out var areaNameItem1))
                        {
                            if (areaNameItem1.TryGetValue(collectableFacingViewModel.SelectedAreaIndex, out var areaIndexItem2))
                            {
                                if (areaIndexItem2.TryGetValue(collectableFacingViewModel.SelectedFacingType, out var facingTypeItem3))
                                {
                                    if (facingTypeItem3.TryGetValue(collectableFacingViewModel.SelectedFacingLocation, out var facingLocationItem4))
                                    {
                                        //Get image from existing dictionary (selected facing location item)
                                        if (!string.IsNullOrWhiteSpace(facingLocationItem4.LocationImage))
                                        {
                                            collectableFacingViewModel.CF_LocationMandatoryImageFileName = facingLocationItem4.LocationImage;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //Check the empty images in the edited existing items
                    if (string.IsNullOrWhiteSpace(collectableFacingViewModel.CF_LocationMandatoryImageFileName))
                    {
                        // Only facings whose type or location changed force a picture; the first
                        // such facing raises the request and the loop stops, so one picture is
                        // asked for per pass.
                        if (collectableFacingViewModel.WasFacingTypeOrLocationUpdated)
                        {
                            Crashes.TrackError(new InvalidOperationException($"[Saving Task][List of Already Existed Location][Changed location] Location image is empty in the list of edited locations - task {Id} and facing type {collectableFacingViewModel.SelectedFacingType?.ServerId} and facing location {collectableFacingViewModel.SelectedFacingLocation?.ServerId}. Sending request to take picture."));
                            RaiseTakeMandatoryPictureForFacingLocationRequested(
                            new TakeMandatoryPictureForFacingLocationRequestedEventArgs(
                                    r => SpecialLogicFor_ForcedPictureRequest_OfMandatoryTypeOrLocation(r),
                                    collectableFacingViewModel
                                    ));
                            wasAnyEditedFacingTypeLocationMissingImage = true;
                            break;
                        }
                        // An unchanged facing with no image is only logged and does not block
                        // saving.
                        Crashes.TrackError(new InvalidOperationException($"[Saving Task][List of Already Existed Location][UNCHANGED Location] Location image is empty in the list of edited locations - task {Id} and facing type {collectableFacingViewModel.SelectedFacingType?.ServerId} and facing location {collectableFacingViewModel.SelectedFacingLocation?.ServerId}. Sending request to take picture."));
                    }

                }
                // Once a request was raised, saving is left to the handler of that picture
                // request.
                if (wasAnyEditedFacingTypeLocationMissingImage)
                {
                    return;
                }
                await GoToSaving();
            }
            else
            {
                // Without facing-type collection or per-location pictures, the list check is
                // skipped.
                await GoToSaving();
            }
        }

        /// <summary>
        /// Last gate before the final stage: a photo flagged by earlier stages but not yet taken is
        /// requested first.
        /// </summary>
        private async Task GoToSaving()
        {
            if (takeMandatoryPicture
                && string.IsNullOrWhiteSpace(MandatoryPhotoFilePath))
            {
                RaiseTakeMandatoryPictureRequested(new TakeMandatoryPictureRequestedEventArgs((r) =>
                {
                    if (!r)
                    {
                        // A false result runs the checks again from the missing-price stage; a
                        // true result cancels this save run.
                        CheckAndConfirm_IsPriceMissingAndPictureIsMandatory();
                    }
                    else
                    {
                        CancelSaveRun();
                    }
                }));
            }
            else
            {
                await CheckAndConfirm_FinalStage();
            }
        }
    }
}
