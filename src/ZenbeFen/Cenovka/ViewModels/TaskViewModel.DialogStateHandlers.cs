 /*
  * Handles the results of the confirmation dialogs that make up the task's save validation chain,
  * with each accepted dialog starting the next check on the owning TaskViewModel. Every Completed
  * and Evaluation handler folds its result into wereAllDialogsCompleted, and several also store a
  * per-check confirmation flag or add to takeMandatoryPicture. A rejected price or volume dialog
  * sends focus back to that entry field, and FinalDialog_Completed leads to GoToSaving. The Forced
  * handlers ask for a photo unless the user confirmed that one cannot be taken.
  */
 using Cenovka.CrossStack.Shared;
 using CommunityToolkit.Maui.Core.Primitives;
 using Microsoft.Maui.Controls;
 using System;
 using System.Threading.Tasks;

 namespace Cenovka.ViewModels
 {
     public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
     {
         private sealed partial class DialogState
         {
 internal async Task RequireOnlyConfirmationForActualPriceHigherThanRegularPriceDialog_CompletedForActualProcessing(bool result)
 {
     // The AND makes the flag sticky: results true, false, true leave it false, so one declined
     // dialog marks the whole run as incomplete.
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.CheckIfFacingIsExistAsync();
     }
 }
 
 internal async Task RequireOnlyConfirmationForActualPriceHigherThanRegularPriceDialog_CompletedForRegularProcessing(bool result)
 {
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.CheckIfFacingIsExistAsync();
     }
 }
 
 internal async Task RequirePictureForSubstitute_CompletedForActualProcessing(bool result)
 {
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.CheckAndConfirm_RequireAtLeastOnePictureForNewItem();
     }
 }
 
 internal async Task RequirePictureForMissingBarcodes_CompletedForActualProcessing(bool result)
 {
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.DoShowingAlertAboutPriceDifferenceAgainstStatedOldPrice();
     }
 }
 
 /// <summary>
 /// Ends its branch without chaining another check, whatever the result.
 /// </summary>
 internal Task RequireAllCategoriesConfirmed_Completed(bool result)
 {
     wereAllDialogsCompleted &= result;
     _taskViewModel.IsRequireAllCategoriesConfirmed = result;
     
     // Both category selections are cleared on acceptance and on rejection.
     _taskViewModel.SelectedCategoryL1 = null;
     _taskViewModel.SelectedCategoryL2 = null;
     // Returns an already completed task so callers can await this synchronous handler like the
     // async ones.
     return Task.FromResult(0);
 }
 
 internal async Task RequireAtLeastOnePictureForNewItem_Completed(bool result)
 {
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.CheckAndConfirm_PromoValuesForRequiredFacingsAreNotEmpty();
     }
 }
 
 /// <summary>
 /// Continues to the same promo-values check as RequireAtLeastOnePictureForNewItem_Completed.
 /// </summary>
 internal async Task RequireCategoryRemainingCountx_RequireAtLeastOnePictureForNewItem_Completed(bool result)
 {
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.CheckAndConfirm_PromoValuesForRequiredFacingsAreNotEmpty();
     }
 }
 
 internal async Task AdditionalDialog_Completed(bool result)
 {
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.CheckAndConfirm_TakeMandatoryPictureForEditedLocationsStage();
     }
 }
 
 internal async Task FinalDialog_Completed(bool result)
 {
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.GoToSaving();
     }
 }
 
 /// <summary>
 /// Evaluation handlers only record the result and chain no further check.
 /// </summary>
 internal Task RequireOnlyConfirmationForActualPriceHigherThanRegularPriceDialog_EvaluationForActualProcessing(bool result)
 {
     wereAllDialogsCompleted &= result;
     return Task.FromResult(0);
 }
 
 internal Task RequireOnlyConfirmationForActualPriceHigherThanRegularPriceDialog_EvaluationForRegularProcessing(bool result)
 {
     wereAllDialogsCompleted &= result;
     return Task.FromResult(0);
 }
 
 /// <summary>
 /// Being async void, the caller cannot await this or observe its exceptions. A true argument means
 /// the user confirmed no picture can be taken, so capture is skipped.
 /// </summary>
 internal async void RequireOnlyConfirmationForActualPriceHigherThanRegularPriceDialog_Forced(bool unableToTakePictureAndConfirmed)
 {
     if (unableToTakePictureAndConfirmed)
     {
         return;
     }
 
     await _taskViewModel.RequestCapturingOfThePicture();
 }
 
 internal async void RequirePictureForSubstitute_Forced(bool unableToTakePictureAndConfirmed)
 {
     if (unableToTakePictureAndConfirmed)
     {
         return;
     }
 
     await _taskViewModel.RequestCapturingOfThePicture();
 }
 
 internal async void RequirePictureForMissingBarcodes_Forced(bool unableToTakePictureAndConfirmed)
 {
     if (unableToTakePictureAndConfirmed)
     {
         return;
     }
 
     await _taskViewModel.RequestCapturingOfThePicture();
 }
 
 internal async Task ActualBiggerThanRegularPrice_Completed(bool result)
 {
     // The flag is stored before chaining so later checks see the user's answer.
     _taskViewModel.IsActualBiggerThanRegularPriceConfirmed = result;
     wereAllDialogsCompleted &= result;
     if (result)
     {
         await _taskViewModel.CheckIfFacingIsExistAsync();
     }
     else
     {
         // On rejection, focus returns to the price entry so the value can be corrected.
         _taskViewModel.RaisePriceFocusRequested();
     }
 }
 
 internal async Task PriceDifference_Completed(bool result)
 {
     _taskViewModel.IsPriceDifferenceConfirmed = result;
     wereAllDialogsCompleted &= result;
     // OR keeps the picture requirement once set. With no active batch, ?? false gives !false =
     // true, so an accepted price difference then needs a picture. A picture is not needed only
     // when the batch allows confirmation alone.
     takeMandatoryPicture |= result && !(_taskViewModel.ActiveBatchViewModel?.RequireOnlyConfirmationForPriceDifference ?? false);
     if (result)
     {
         await _taskViewModel.GetContinueWithOtherValidationAfterPriceDifferenceIsWithinLimitOrConfirmed();
     }
     else
     {
         _taskViewModel.RaisePriceFocusRequested();
     }
 }
 
 internal async Task Substitute_Completed(bool result)
 {
     _taskViewModel.CF_IsSubstitute = result;
     wereAllDialogsCompleted &= result;
     // The polarity is reversed here: with no active batch, ?? false yields false and no picture
     // is required.
     takeMandatoryPicture |= result && (_taskViewModel.ActiveBatchViewModel?.RequirePictureForSubstitute ?? false);
     if (result)
     {
         await _taskViewModel.CheckAndConfirm_RequireAtLeastOnePictureForNewItem();
     }
 }
 
 internal async Task MissingPrice_Completed(bool result)
 {
     // Missing price reuses IsPriceDifferenceConfirmed, so it and PriceDifference_Completed
     // overwrite the same flag.
     _taskViewModel.IsPriceDifferenceConfirmed = result;
     wereAllDialogsCompleted &= result;
     takeMandatoryPicture |= result && (_taskViewModel.ActiveBatchViewModel?.RequirePictureForMissingPrice ?? false);
     if (result)
     {
         // Acceptance moves on to the volume checks, which go on to MissingVolume_Completed.
         await _taskViewModel.CheckAndConfirm_IsVolumeDifferentAndPictureIsMandatory();
     }
     else
     {
         _taskViewModel.RaisePriceFocusRequested();
     }
 }
 
 internal async Task VolumeDifference_Completed(bool result)
 {
     _taskViewModel.IsVolumeDifferenceConfirmed = result;
     wereAllDialogsCompleted &= result;
     // Same rule as the price difference: a picture is needed unless the batch allows confirmation
     // alone, including when there is no batch.
     takeMandatoryPicture |= result && !(_taskViewModel.ActiveBatchViewModel?.RequireOnlyConfirmationForVolumeDifference ?? false);
     if (result)
     {
         await _taskViewModel.CheckAndConfirm_IsVolumeMissingAndPictureIsMandatory();
     }
     else
     {
         _taskViewModel.RaiseVolumeFocusRequested();
     }
 }
 
 internal async Task MissingVolume_Completed(bool result)
 {
     // Shares IsVolumeDifferenceConfirmed with VolumeDifference_Completed, so the later answer
     // wins.
     _taskViewModel.IsVolumeDifferenceConfirmed = result;
     wereAllDialogsCompleted &= result;
     takeMandatoryPicture |= result && (_taskViewModel.ActiveBatchViewModel?.RequirePictureForMissingVolume ?? false);
     if (result)
     {
         await _taskViewModel.CheckAndConfirm_IfDifferentFacingsAreCollected();
     }
     else
     {
         _taskViewModel.RaiseVolumeFocusRequested();
     }
 }
 
 internal async Task NewItemPicture_Completed(bool result)
 {
     _taskViewModel.IsRequireAtLeastOnePictureForNewItemConfirmed = result;
     wereAllDialogsCompleted &= result;
     // A picture is added to the requirement only when the batch demands one for new items.
     takeMandatoryPicture |= result && (_taskViewModel.ActiveBatchViewModel?.RequireAtLeastOnePictureForNewItem ?? false);
     if (result)
     {
         await _taskViewModel.CheckAndConfirm_PromoValuesForRequiredFacingsAreNotEmpty();
     }
 }
         }
     }
 }
