/*
 * Runs a task's validation as a fixed chain of async steps, each of which calls a synchronous
 * check and then either raises one confirmation dialog or awaits the next step. A pass stops at
 * the first dialog it raises: the step returns after RaiseConfirmationDialogRequested, so the
 * chain goes on only if that dialog's callback re-enters a later step. Every step overwrites the
 * shared confirmationDialogRequestedEventArgs field, and some inline callbacks fold the user's
 * answer into wereAllDialogsCompleted. The chain can also set takeMandatoryPicture or clear
 * priceViaScannerConfirmed for code that runs afterwards.
 */
using AutoMapper;
using Microsoft.Maui.Controls;
using Cenovka.CrossStack.Shared;
using Newtonsoft.Json;
using mikonboard.shared.xapps;
using System;
using System.Threading.Tasks;

namespace Cenovka.ViewModels;

public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
{
	#region method for vm logic

		/// <summary>
		/// Entry step of the chain; every later step is reached only through the await in the else
		/// branch of the step before it.
		/// </summary>
		private async Task CheckIfVolumeAndUnitAreMandatoryForSubstituteAsync()
		{
			// The dialog is raised when the helper returns true; the warning text is looked up by
			// key through the active batch view model.
			if (CheckIfVolumeAndUnitAreMandatoryForSubstitute())
			{
				var textToDisplay = _activeBatchViewModel.GetText("VolumeAndUnitAreMandatoryForSubstitute");

				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs(
					"Warning",
					textToDisplay,
					OkButtonAction);

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await CheckIfFacingIsNotSelected();
			}
		}

		private async Task CheckIfFacingIsNotSelected()
		{
			// The helper returns a tuple, and both parts must hold for the warning to appear: a
			// true flag with blank text falls through to the next step instead of showing an empty
			// dialog.
			var facing = CheckIfFacingTypeOrFacingLocationAreNotSelectedAndXYZAreEmpty();
			var wereFacingTypeAndLocationAreNotSelectedAndXYZValuesAreEmpty = facing.wereFacingTypeAndLocationAreNotSelectedAndXYZValuesAreEmpty;
			var textToDisplay = facing.textToDisplay;

			if (wereFacingTypeAndLocationAreNotSelectedAndXYZValuesAreEmpty && !string.IsNullOrWhiteSpace(textToDisplay))
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs(
					"Warning",
					textToDisplay,
					OkButtonAction,
					null,
					"Ok",
					"EmptyFacingTypeValue");

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await CheckIfAll3CategoriesAreChosenAsync();
			}
		}

		private async Task CheckIfAll3CategoriesAreChosenAsync()
		{
			// As in the first step, a true result here means a problem was found; the dialog's
			// answer goes to the shared dialog state rather than back into this chain.
			if (CheckIfAll3CategoriesAreChosen())
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs(
					"RequiredAllGategories",
					"ChooseAll3Categories",
					_dialogState.RequireAllCategoriesConfirmed_Completed,
					null,
					"Close");

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await CheckIfActualPriceLessThanRegularPriceOrDifferenceWasConfirmedAsync();
			}
		}

		private async Task CheckIfActualPriceLessThanRegularPriceOrDifferenceWasConfirmedAsync()
		{
			// Unlike the steps above, this check is negated: the dialog appears only when the
			// helper returns false.
			if (!CheckIfActualPriceLessThanRegularPriceOrDifferenceWasConfirmed())
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs(
					"RegularLessThanActual",
					"GivenActualPriceIsBigger",
					_dialogState.ActualBiggerThanRegularPrice_Completed,
					"ConfirmRegPrice",
					"Change");

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await CheckIfFacingIsExistAsync();
			}
		}

		private async Task CheckIfFacingIsExistAsync()
		{
			// The helper also returns the facing type and value names, which fill the two
			// placeholders of the localized "IsFacingExist" text.
			var checking = CheckIfFacingIsExist();
			var wereAllFacingsValuesTheSame = checking.wereAllFacingsValuesTheSame;
			var facingTypeName = checking.facingTypeName;
			var facingValueName = checking.facingValueName;

			if (wereAllFacingsValuesTheSame)
			{
				var textToFormat = _activeBatchViewModel.GetText("IsFacingExist");

				var textToDisplay = string.Format(textToFormat, facingTypeName, facingValueName);

				// The inline callback only ANDs the answer into wereAllDialogsCompleted and
				// returns a completed task, so the chain ends here for this pass whatever the user
				// picks.
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning", textToDisplay, (result) => { wereAllDialogsCompleted &= result; return Task.FromResult(0); }, null, "Close", null, false);

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await GetContinueWithOtherValidationAfterFacingIsExist();
			}
		}

		private async Task GetContinueWithOtherValidationAfterFacingIsExist()
		{
			// From this step on, the continuation is passed into OkButtonWithConfirmationAction,
			// so the dialog's answer decides whether the named next step runs; the button texts
			// come from the check itself.
			var checked_RegisterTypeAndFacing = CheckIfAtLeastOneFacingIsCollected();
			var latestFacingWasCompletely_NotCollected = checked_RegisterTypeAndFacing.latestFacingWasCompletely_NotCollected;
			var textToDisplay_WhenFacingNotCollected = checked_RegisterTypeAndFacing.textToDisplay_WhenFacingNotCollected;
			var yesConfButtonText = checked_RegisterTypeAndFacing.yesConfButtonText;
			var noCancelButtonText = checked_RegisterTypeAndFacing.noCancelButtonText;

			if (latestFacingWasCompletely_NotCollected && !string.IsNullOrWhiteSpace(textToDisplay_WhenFacingNotCollected))
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning", textToDisplay_WhenFacingNotCollected, OkButtonWithConfirmationAction(GetContinueWithOtherValidationAfterAtLeastOneFacingIsCollected), yesConfButtonText, noCancelButtonText);

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await GetContinueWithOtherValidationAfterAtLeastOneFacingIsCollected();
			}
		}

		private async Task GetContinueWithOtherValidationAfterAtLeastOneFacingIsCollected()
		{
			// Same pattern as the previous step: a true flag with non-blank text raises the dialog
			// and hands over the following step; otherwise that step is awaited directly.
			var checked_RegisterTypeAndFacing = CheckIfNotNewFacingIsAdded();
			var wereRegisterTypeAndFacingForLatestNotSelected = checked_RegisterTypeAndFacing.wereRegisterTypeAndFacingForLatestNotSelected;
			var textToDisplay = checked_RegisterTypeAndFacing.textToDisplay;
			var yesConfButtonText = checked_RegisterTypeAndFacing.yesConfButtonText;
			var noCancelButtonText = checked_RegisterTypeAndFacing.noCancelButtonText;

			if (wereRegisterTypeAndFacingForLatestNotSelected && !string.IsNullOrWhiteSpace(textToDisplay))
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning", textToDisplay, OkButtonWithConfirmationAction(GetContinueWithOtherValidationAfterNotNewFacingIsAdded), yesConfButtonText, noCancelButtonText);

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await GetContinueWithOtherValidationAfterNotNewFacingIsAdded();
			}
		}

		private async Task GetContinueWithOtherValidationAfterNotNewFacingIsAdded()
		{
			// Here a true wasCategoryCollected, not a missing category, is what raises the
			// warning.
			var checkedCategory = CheckIfCategoryIsCollected();
			var wasCategoryCollected = checkedCategory.wasCategoryCollected;
			var textToDisplay = checkedCategory.textToDisplay;
			var yesConfButtonText = checkedCategory.yesConfButtonText;
			var noCancelButtonText = checkedCategory.noCancelButtonText;

			if (wasCategoryCollected && !string.IsNullOrWhiteSpace(textToDisplay))
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning", textToDisplay, OkButtonWithConfirmationAction(GetContinueWithOtherValidationAfterCategoryIsCollected), yesConfButtonText, noCancelButtonText);

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await GetContinueWithOtherValidationAfterCategoryIsCollected();
			}
		}

		private async Task GetContinueWithOtherValidationAfterCategoryIsCollected()
		{
			// This warning has only a close button and OkButtonAction as its callback, so it does
			// not hand over the next step.
			var checked_RegisterTypeAndFacing = CheckIfSelectedFacingAreaAndFacingIndexIsValid();
			var wasRegisterTypeAndFacingForLatestNotValidValues = checked_RegisterTypeAndFacing.wasRegisterTypeAndFacingForLatestNotValidValues;
			var textToDisplay = checked_RegisterTypeAndFacing.textToDisplay;

			if (wasRegisterTypeAndFacingForLatestNotValidValues && !string.IsNullOrWhiteSpace(textToDisplay))
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs("Warning", textToDisplay, OkButtonAction, null, "Close");

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await GetContinueWithOtherValidationAfterSelectedFacingAreaAndFacingIndexIsValid();
			}
		}

		private async Task GetContinueWithOtherValidationAfterSelectedFacingAreaAndFacingIndexIsValid()
		{
			// takePicture is read before the dialog is shown and captured by the local callback
			// below, so the branch taken on confirmation depends on the result of this check.
			var checkedPriceDifferenceAgainstStatedPromotedAndNonPromotedPrice = CheckIfPricePerUnitComparedToPromotedAndNonPromotedPriceIsInRange();
			var priceCheckingResult = checkedPriceDifferenceAgainstStatedPromotedAndNonPromotedPrice.priceCheckingResult;
			var textToDisplay = checkedPriceDifferenceAgainstStatedPromotedAndNonPromotedPrice.textToDisplay;
			var takePicture = checkedPriceDifferenceAgainstStatedPromotedAndNonPromotedPrice.takePicture;
			var yesConfButtonText = checkedPriceDifferenceAgainstStatedPromotedAndNonPromotedPrice.yesConfButtonText;
			var noCancelButtonText = checkedPriceDifferenceAgainstStatedPromotedAndNonPromotedPrice.noCancelButtonText;

			if (priceCheckingResult && !string.IsNullOrWhiteSpace(textToDisplay))
			{
				// On yes, the callback either asks for a picture or goes straight to the old-price
				// step; on no, it clears priceViaScannerConfirmed and the chain stops.
				async Task PriceDifferenceAcceptActionOrPictureTakingAction(bool result)
				{
					if (result)
					{
						if (takePicture)
							await RequestCapturingOfThePicture();
						else
							await GetContinueWithOtherValidationAboutPriceDifferenceAgainstStatedOldPrice();
					}
					else
					{
						priceViaScannerConfirmed = false;
					}
				}

				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs(
					"Warning",
					textToDisplay,
					PriceDifferenceAcceptActionOrPictureTakingAction,
					yesConfButtonText,
					noCancelButtonText);

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await GetContinueWithOtherValidationAboutPriceDifferenceAgainstStatedOldPrice();
			}
		}

		private async Task GetContinueWithOtherValidationAboutPriceDifferenceAgainstStatedOldPrice()
		{
			if (!CheckIfPriceDifferenceIsWithinLimitOrConfirmed())
			{
				// The ?? binds before ?:, so a null ActiveBatchViewModel counts as false and
				// chooses the "AndTakePicture" message key; only an explicit true chooses the
				// confirmation-only key.
				var yesConfirmStr = ActiveBatchViewModel?.RequireOnlyConfirmationForPriceDifference ?? false
					? "ConfirmGivenPriceIsTooDifferent"
					: "ConfirmGivenPriceIsTooDifferentAndTakePicture";

				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs(
					"ExpectedPriceAlert",
					yesConfirmStr,
					_dialogState.PriceDifference_Completed,
					"ConfirmPrice",
					"ChangePrice");

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				// takeMandatoryPicture is only ever set to true in this file, never back to false;
				// for example, a confirmed difference with confirmation-only off sets it before
				// the chain moves on.
				if (IsPriceDifferenceConfirmed && !(ActiveBatchViewModel?.RequireOnlyConfirmationForPriceDifference ?? false))
					takeMandatoryPicture = true;

				await GetContinueWithOtherValidationAfterPriceDifferenceIsWithinLimitOrConfirmed();
			}
		}

		private async Task GetContinueWithOtherValidationAfterPriceDifferenceIsWithinLimitOrConfirmed()
		{
			// When the check returns true, the callback ANDs the answer into
			// wereAllDialogsCompleted, and a false answer also raises the EAN focus request.
			if (CheckIfEanIsEmptyForSubstituteIfEanIsRequired())
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs(
					"Warning",
					"ProvideEanValue",
					(bool result) => { wereAllDialogsCompleted &= result; if (!result) { RaiseEanFocusRequested(); } return Task.FromResult(0); }, null, "Close");

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				await DoShowingAlertAboutPriceDifferenceAgainstStatedOldPrice();
			}
		}

		private async Task DoShowingAlertAboutPriceDifferenceAgainstStatedOldPrice()
		{
			// The dialog's answer goes to _dialogState.Substitute_Completed, so this chain does
			// not continue from that dialog.
			if (IsSubstituteAndPictureAlwaysRequiredForSubstituteAndPictureNotYetTaken())
			{
				confirmationDialogRequestedEventArgs = new ConfirmationDialogRequestedEventArgs(
					"Substitute",
					"HaveToTakePictureForSubstitute",
					_dialogState.Substitute_Completed,
					"Ok",
					"Cancel");

				RaiseConfirmationDialogRequested(confirmationDialogRequestedEventArgs);
			}
			else
			{
				// Reached only when the check above returned false; a substitute whose batch
				// requires a picture still gets takeMandatoryPicture set before the last check
				// runs.
				if (CF_IsSubstitute && (ActiveBatchViewModel?.RequirePictureForSubstitute ?? false))
					takeMandatoryPicture = true;

				await CheckAndConfirm_RequireAtLeastOnePictureForNewItem();
			}
		}

	#endregion
}
