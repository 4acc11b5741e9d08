using System;
using Cenovka.CrossStack.Shared;

namespace Cenovka.ViewModels
{
    public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
    {
        /// <summary>
        /// if task is CollectCategory... is present and category is not collected
        /// </summary>
        /// <returns>
        /// false: there are no problems
        /// true: there is problem
        /// messageText: text with problems, bold text ist used ** **
        /// cancelText: Cancel, No...
        /// okText: Ok, Yes...
        /// </returns>
        public (bool wasCategoryCollected, string textToDisplay, string yesConfButtonText, string noCancelButtonText) CheckIfCategoryIsCollected()
        {
            bool problemToShow = false;
            string messageText = null;
            string okText = null;
            string cancelText = null;

            // Early exit keeps the category fields unread when no confirmation is configured.
            if (ActionIfNoCategoriesOnSave == ConfirmationAndNotAllowToSaveAction.None)
                return (false, null, null, null);

            // A problem exists only when one of the category collection modes is active and both
            // the free text and the category id are blank or whitespace.
            if ((this.CollectCategoryAndIsNewItemOrExistinTask || this.CollectCategoryWithL3HierarchyAndIsNewItemOrExistingTask || this.CollectCategoryOtherTextAndIsNewItemOrExistingTask) 
                && 
                string.IsNullOrWhiteSpace(CF_CategoryOtherText) && string.IsNullOrWhiteSpace(this.CF_CategoryId))
            {
                switch (ActionIfNoCategoriesOnSave)
                {
                    case ConfirmationAndNotAllowToSaveAction.Confirmation:
                        // Confirmation offers both buttons, letting the user confirm saving without a
                        // category.
                        messageText = ActiveBatchViewModel.GetText("ConfirmEmptyCategory");
                        cancelText = "Cancel";
                        okText = "Ok";
                        problemToShow = true;
                        break;
                    case ConfirmationAndNotAllowToSaveAction.NotAllowToSave:
                        messageText = ActiveBatchViewModel.GetText("NotAllowToSaveWithEmptyCategory");
                        // NotAllowToSave offers a single button carried in cancelText with okText null, so
                        // the caller can only dismiss and saving is refused.
                        cancelText = "Ok";
                        okText = null;
                        problemToShow = true;
                        break;
                    case ConfirmationAndNotAllowToSaveAction.None:
                        problemToShow = false;
                        messageText = null;
                        okText = null;
                        cancelText = null;
                        break;
                    default:
                        break;
                }
            }

            return (problemToShow, messageText, okText, cancelText);
        }

        /// <summary>
        /// if task type is CollectProjectFacingType, no collectables also, no CollectableFacings are present
        /// </summary>
        /// <returns>
        /// false: there are no problems
        /// true: there is problem
        /// messageText: text with problems, bold text ist used ** **
        /// cancelText: Cancel, No...
        /// okText: Ok, Yes...
        /// </returns>
        public (bool latestFacingWasCompletely_NotCollected, string textToDisplay_WhenFacingNotCollected, string yesConfButtonText, string noCancelButtonText) CheckIfAtLeastOneFacingIsCollected()
        {
            bool problemToShow = false;
            string messageText = null;
            string okText = null;
            string cancelText = null;

            // The facing check applies only to tasks that collect project facings.
            if (!CollectProjectFacingType)
                return (false, null, null, null);

            // Either a facing being edited or any already collected facing satisfies the
            // requirement.
            if (CollectableFacingViewModel != null || CollectableFacingViewModels.Count > 0)
                return (false, null, null, null);

            // None means a missing facing is accepted silently.
            if (ActionIfNoAtLeastOneFacing == ConfirmationAndNotAllowToSaveAction.None)
                return (false, null, null, null);


            switch (ActionIfNoAtLeastOneFacing)
            {
                case ConfirmationAndNotAllowToSaveAction.Confirmation:
                    messageText = ActiveBatchViewModel.GetText("ConfirmEmptyFacing");
                    cancelText = "Cancel";
                    okText = "Ok";
                    problemToShow = true;
                    break;
                case ConfirmationAndNotAllowToSaveAction.NotAllowToSave:
                    messageText = ActiveBatchViewModel.GetText("NotAllowToSaveWithEmptyFacing");
                    cancelText = "Ok";
                    okText = null;
                    problemToShow = true;
                    break;
                case ConfirmationAndNotAllowToSaveAction.None:
                    problemToShow = false;
                    messageText = null;
                    okText = null;
                    cancelText = null;
                    break;
                default:
                    break;
            }

            return (problemToShow, messageText, okText, cancelText);
        }

        /// <summary>
        /// check is selected area and facing index is valid for this task type
        /// </summary>
        /// <returns>
        /// false: there are no problems
        /// true: there is problem
        /// messageText: text with problems, bold text ist used ** **
        /// </returns>
        private (bool wasRegisterTypeAndFacingForLatestNotValidValues, string textToDisplay) CheckIfSelectedFacingAreaAndFacingIndexIsValid()
        {
            // Area validation is skipped for non-facing tasks and when no area is collected.
            if (!CollectProjectFacingType || CollectArea.Equals(CollectAreaEnum.None))
                return (false, null);

            // An empty Guid as ServerId marks an unselected placeholder area; a null facing or
            // selection skips this test.
            if (this.CollectableFacingViewModel?.SelectedAreaName?.ServerId == Guid.Empty.ToString())
            {
                return (true, ActiveBatchViewModel.GetText("SelectedAreaNameIsNotValid"));
            }

            // The area index is required only when the area name and index are collected.
            if (this.CollectableFacingViewModel?.SelectedAreaIndex?.ServerId == Guid.Empty.ToString() && CollectArea.Equals(CollectAreaEnum.AreaNameAndIndex))
            {
                return (true, ActiveBatchViewModel.GetText("SelectedAreaIndexIsNotValid"));
            }

            return (false, null);
        }


        /// <summary>
        /// if task is CollectProjectFacingType and user didn't added new facing
        /// </summary>
        /// <returns>
        /// false: there are no problems
        /// true: there is problem
        /// messageText: text with problems, bold text ist used ** **
        /// cancelText: Cancel, No...
        /// okText: Ok, Yes...
        /// </returns>
        public (bool wereRegisterTypeAndFacingForLatestNotSelected, string textToDisplay, string yesConfButtonText, string noCancelButtonText) CheckIfNotNewFacingIsAdded()
        {
            bool problemToShow = false;
            string messageText = null;
            string okText = null;
            string cancelText = null;

            if (!CollectProjectFacingType)
                return (false, null, null, null);

            // An existing facing in progress means a new one is being added, so no question is
            // needed.
            if (CollectableFacingViewModel != null)
                return (false, null, null, null);

            // This action type has no NotAllowToSave option, so it can only ask for confirmation or stay
            // silent.
            if (ActionIfNotNewFacingAdded == OnlyConfirmationAction.None)
                return (false, null, null, null);

            switch (ActionIfNotNewFacingAdded)
            {
                // Confirmation lets the user choose to save without adding a new facing.
                case OnlyConfirmationAction.Confirmation:
                    messageText = ActiveBatchViewModel.GetText("ConfirmNewEmptyFacing");
                    cancelText = "Cancel";
                    okText = "Ok";
                    problemToShow = true;
                    break;
                case OnlyConfirmationAction.None:
                    problemToShow = false;
                    messageText = null;
                    okText = null;
                    cancelText = null;
                    break;
                default:
                    break;
            }

            return (problemToShow, messageText, okText, cancelText);
        }



        /// <summary>
        /// if task action CollectProjectPriceType is in range and prices are lower than calculated prices.
        /// Choosen prices from dialogs (min-max, from-to) are used as prices to calculate region. 
        /// </summary>
        /// <returns>
        /// false: there are no problems
        /// true: there is problem
        /// messageText: text with problems, bold text ist used ** **
        /// cancelText: Cancel, No...
        /// okText: Ok, Yes...
        /// </returns>
        public (bool doCheckFailed, string doCheckFailedErrorText, bool takePicture, string doCheckFailedDialogAcceptText, string doCheckFailedDialogCancelText) CheckIfPromotedOrNonPromotedPriceIsLowerThanCalculatedPrice()
        {
            bool problemToShow = false;
            string messageText = null;
            bool takePicture = false;
            string okText = null;
            string cancelText = null;

            if (ActionIfPriceIsLowerThenCalculatedPromoPrice == ConfirmationAction.None)
                return (false, null, false, null, null);

            switch (ActionIfPriceIsLowerThenCalculatedPromoPrice)
            {
                case ConfirmationAction.Confirmation:
                    // The format takes two arguments when promoted prices are ignored
                    // (non-promoted, calculated) and three otherwise (promoted, non-promoted,
                    // calculated); the text resources must match these placeholder counts.
                    string confirmationFormat = IgnoreActionForPromotedPrice ? ActiveBatchViewModel.GetText("ConfirmLowNonPromotedPrice") : ActiveBatchViewModel.GetText("ConfirmLowPromotedOrNonPromotedPrice");
                    messageText = IgnoreActionForPromotedPrice ? string.Format(confirmationFormat, NonPromotedPrice, CalculatedPrice) : string.Format(confirmationFormat, PromotedPrice, NonPromotedPrice, CalculatedPrice);
                    cancelText = "Cancel";
                    okText = "Ok";
                    takePicture = false;
                    problemToShow = true;
                    break;
                // This variant also sets takePicture so the caller opens the camera after the user
                // confirms.
                case ConfirmationAction.ConfirmationAndPicture:
                    string confirmationAndPictureFormat = IgnoreActionForPromotedPrice ? ActiveBatchViewModel.GetText("ConfirmLowNonPromotedPriceAndTakePicture") : ActiveBatchViewModel.GetText("ConfirmLowPromotedOrNonPromotedPriceAndTakePicture");
                    messageText = IgnoreActionForPromotedPrice ? string.Format(confirmationAndPictureFormat, NonPromotedPrice, CalculatedPrice) : string.Format(confirmationAndPictureFormat, PromotedPrice, NonPromotedPrice, CalculatedPrice);
                    takePicture = true;
                    cancelText = "Cancel";
                    okText = "Ok";
                    problemToShow = true;
                    break;
                // NotAllowToSave shows a single button via cancelText and asks the user to change
                // the values.
                case ConfirmationAction.NotAllowToSave:
                    string changeValuesFormat = IgnoreActionForPromotedPrice ? ActiveBatchViewModel.GetText("ChangeValuesNonPromoted") : ActiveBatchViewModel.GetText("ChangeValuesPromotedOrNonPromoted");
                    messageText = IgnoreActionForPromotedPrice ? string.Format(changeValuesFormat, NonPromotedPrice, CalculatedPrice) : string.Format(changeValuesFormat, PromotedPrice, NonPromotedPrice, CalculatedPrice);
                    cancelText = "Ok";
                    okText = null;
                    takePicture = false;
                    problemToShow = true;
                    break;
                case ConfirmationAction.None:
                    problemToShow = false;
                    messageText = null;
                    takePicture = false;
                    okText = null;
                    cancelText = null;
                    break;
                default:
                    break;
            }

            // The message is built before the price comparison, so the text exists even when no
            // problem applies; this block decides whether it is returned or discarded.
            if (!IgnoreActionForPromotedPrice)
            {
                // Lifted comparisons with a null price yield false in C#, so a missing price never
                // counts as lower; the explicit null checks repeat that rule. Example:
                // PromotedPrice 8, CalculatedPrice 10 gives a problem even if NonPromotedPrice is
                // null.
                if ((PromotedPrice < CalculatedPrice && PromotedPrice != null) || (NonPromotedPrice < CalculatedPrice && NonPromotedPrice != null))
                    return (problemToShow, messageText, takePicture, okText, cancelText);
            }
            else
            {
                // When promoted prices are ignored, only the non-promoted price is compared; a low
                // promoted price alone raises nothing.
                if (NonPromotedPrice < CalculatedPrice && NonPromotedPrice != null)
                    return (problemToShow, messageText, takePicture, okText, cancelText);
            }

            // Reached when no price is below the calculated price, so all outputs are reset
            // regardless of the configured action.
            problemToShow = false;
            messageText = null;
            takePicture = false;
            okText = null;
            cancelText = null;

            return (problemToShow, messageText, takePicture, okText, cancelText);
        }



        /// <summary>
        /// if facing width, ... is bigger then maximum set value
        /// </summary>
        /// <returns>
        /// false: there are no problems
        /// true: there is problem
        /// messageText: text with problems, bold text ist used ** **
        /// cancelText: Cancel, No...
        /// okText: Ok, Yes...
        /// </returns>
        public (bool problemToShow, string messageText, bool takePicture, string okText, string cancelText) CheckIfFacingValuesAreBiggerThanMaximumValues()
        {
            bool problemToShow = false;
            string messageText = null;
            bool takePicture = false;
            string okText = null;
            string cancelText = null;


            // None is checked before anything else so that disabled configuration returns
            // early without inspecting the facing.
            if (ActionIfCollectedValueIsLargerThenMaximumFacingValue == ConfirmationAction.None)
                return (false, null, false, null, null);

            if (!CollectProjectFacingType)
                return (problemToShow, messageText, takePicture, okText, cancelText);



            // Without a facing being edited there are no values to compare.
            if (CollectableFacingViewModel == null)
                return (problemToShow, messageText, takePicture, okText, cancelText);

            // Missing facing type counts as "do not check"; each flag enables one group of limits.
            bool doCheckDimensions = this.CollectableFacingViewModel?.SelectedFacingType?.AreXYZDimensionsVisible ?? false;
            bool doCheckCountOfFacings = this.CollectableFacingViewModel?.SelectedFacingType?.CollectCountOfFacings ?? false;
            bool doCheckTotalStock = this.CollectableFacingViewModel?.SelectedFacingType?.CollectTotalStock ?? false;

            // Comparisons with null nullable values are false, so an unset width, height, depth or
            // maximum never exceeds the limit.
            bool valuesAreBiggerThanMaximumValuesProductFacingDimensions = doCheckDimensions && (this.CollectableFacingViewModel?.FacingWidth > CollectableFacingViewModel?.MaxWidth ||
                                                                               CollectableFacingViewModel?.FacingHeight > CollectableFacingViewModel?.MaxHeight ||
                                                                               CollectableFacingViewModel?.FacingDepth > CollectableFacingViewModel?.MaxDepth);

            bool valuesAreBiggerThanMaximumValuesCountOfFacings = doCheckCountOfFacings && CollectableFacingViewModel?.CF_CountOfFacings > CollectableFacingViewModel?.MaxCountOfFacings;

            bool valuesAreBiggerThanMaximumValuesTotalStock = doCheckTotalStock && CollectableFacingViewModel?.CF_TotalStock > CollectableFacingViewModel?.MaxTotalStock;

            // With no checks enabled for the facing type there is nothing to report, so the
            // defaults are returned.
            if (!doCheckDimensions && !doCheckCountOfFacings && !doCheckTotalStock)
                return (problemToShow, messageText, takePicture, okText, cancelText);

            // Only the first failing group chooses the message, in the order dimensions, count of
            // facings, total stock; later groups are not mentioned even if they also fail.
            string textToShow = "";
            switch (ActionIfCollectedValueIsLargerThenMaximumFacingValue)
            {
                case ConfirmationAction.Confirmation:
                    if (valuesAreBiggerThanMaximumValuesProductFacingDimensions)
                    {
                        textToShow = ActiveBatchViewModel.GetText("ConfirmBigFacingValues");
                    }
                    else if (valuesAreBiggerThanMaximumValuesCountOfFacings)
                    {
                        textToShow = ActiveBatchViewModel.GetText("ConfirmBigCountOfFacingValue");
                    }
                    else if (valuesAreBiggerThanMaximumValuesTotalStock)
                    {
                                textToShow = ActiveBatchViewModel.GetText("ConfirmBigTotalStockValue");
                    }

                    // All five maxima are passed on every format, so each text resource may use
                    // any of the placeholders 0 to 4.
                    messageText = string.Format(textToShow, ActiveBatchViewModel.MaximumFacingWidth, ActiveBatchViewModel.MaximumFacingHeight, ActiveBatchViewModel.MaximumFacingDepth, ActiveBatchViewModel.MaximumCountOfFacings, ActiveBatchViewModel.MaximumTotalStock);
                    cancelText = "Cancel";
                    okText = "Ok";
                    takePicture = false;
                    problemToShow = true;
                    break;
                // Same texts as Confirmation but with takePicture set so the caller redirects to the
                // camera.
                case ConfirmationAction.ConfirmationAndPicture:
                    if (valuesAreBiggerThanMaximumValuesProductFacingDimensions)
                    {
                        textToShow = ActiveBatchViewModel.GetText("ConfirmBigFacingValuesAndTakePicture");
                    }
                    else if (valuesAreBiggerThanMaximumValuesCountOfFacings)
                    {
                        textToShow = ActiveBatchViewModel.GetText("ConfirmBigCountOfFacingValueAndTakePicture");
                    }
                    else if (valuesAreBiggerThanMaximumValuesTotalStock)
                    {
                        textToShow = ActiveBatchViewModel.GetText("ConfirmBigTotalStockValueAndTakePicture");
                    }

                    messageText = string.Format(textToShow, ActiveBatchViewModel.MaximumFacingWidth, ActiveBatchViewModel.MaximumFacingHeight, ActiveBatchViewModel.MaximumFacingDepth, ActiveBatchViewModel.MaximumCountOfFacings, ActiveBatchViewModel.MaximumTotalStock);
                    takePicture = true;
                    cancelText = "Cancel";
                    okText = "Ok";
                    problemToShow = true;
                    break;
                // NotAllowToSave has a single dismiss button, carried in cancelText.
                case ConfirmationAction.NotAllowToSave:
                    if (valuesAreBiggerThanMaximumValuesProductFacingDimensions)
                    {
                        textToShow = ActiveBatchViewModel.GetText("ChangeFacingValues");
                    }
                    else if (valuesAreBiggerThanMaximumValuesCountOfFacings)
                    {
                        textToShow = ActiveBatchViewModel.GetText("ChangeCountOfFacingsValue");
                    }
                    else if (valuesAreBiggerThanMaximumValuesTotalStock)
                    {
                        textToShow = ActiveBatchViewModel.GetText("ChangeTotalStockValue");
                    }

                    messageText = string.Format(textToShow, ActiveBatchViewModel.MaximumFacingWidth, ActiveBatchViewModel.MaximumFacingHeight, ActiveBatchViewModel.MaximumFacingDepth, ActiveBatchViewModel.MaximumCountOfFacings, ActiveBatchViewModel.MaximumTotalStock);
                    cancelText = "Ok";
                    okText = null;
                    takePicture = false;
                    problemToShow = true;
                    break;
                case ConfirmationAction.None:
                    problemToShow = false;
                    messageText = null;
                    takePicture = false;
                    okText = null;
                    cancelText = null;
                    break;
                default:
                    break;
            }


            // This final test uses the facing type flags, so only an exceeded value whose check is
            // switched on returns the text built above.
            if (valuesAreBiggerThanMaximumValuesProductFacingDimensions ||
                valuesAreBiggerThanMaximumValuesCountOfFacings ||
                valuesAreBiggerThanMaximumValuesTotalStock)
            {
                return (problemToShow, messageText, takePicture, okText, cancelText);
            }

            // No value exceeds its maximum, so the prepared text is dropped and no problem is
            // reported.
            problemToShow = false;
            messageText = null;
            takePicture = false;
            okText = null;
            cancelText = null;

            return (problemToShow, messageText, takePicture, okText, cancelText);
        }



        /// <summary>
        /// if task action CollectProjectPriceType is not in range and prices are lower than calculated prices
        /// </summary>
        /// <returns>
        /// false: there are no problems
        /// true: there is problem
        /// messageText: text with problems, bold text ist used ** **
        /// cancelText: Cancel, No...
        /// okText: Ok, Yes...
        /// </returns>
        public (bool doCheckFailed, string doCheckFailedErrorText, bool takePicture, string doCheckFailedDialogAcceptText, string doCheckFailedDialogCancelText) CheckIfPromotedOrNonPromotedPriceIsInRangeOfMinMaxPrice()
        {
            bool problemToShow = false;
            string messageText = null;
            bool takePicture = false;
            string okText = null;
            string cancelText = null;

            // None returns at once, so no range flags are computed.
            if (ActionIfPriceIsOutOfMinimumAndMaximumPrices == ConfirmationAction.None)
                return (false, null, false, null, null);

            string formattedMessage = null;

            // Each flag is false when its price is null, because lifted comparisons with null
            // yield false; an unset price is never out of range.
            bool promotedPriceIsNotInRangeOfMinMaxPromotedPrice = PromotedPrice > this.MaximumPromotedPrice || PromotedPrice < MinimumPromotedPrice;
            bool promotedPriceIsNotInRangeOfMinMaxPrice = PromotedPrice > MaximumPrice || PromotedPrice < MinimumPrice;
            bool nonPromotedPriceIsNotInRangeOfMinMaxNonPromotedPrice = NonPromotedPrice > this.MaximumNonPromotedPrice || NonPromotedPrice < this.MinimumNonPromotedPrice;
            bool nonPromotedPriceIsNotInRangeOfMinMaxPrice = NonPromotedPrice > MaximumPrice || NonPromotedPrice < MinimumPrice;



            // The four flags go to the formatter in one tuple; the final check below uses the flags
            // themselves.
            var priceRanges = (promotedPriceIsNotInRangeOfMinMaxPromotedPrice, promotedPriceIsNotInRangeOfMinMaxPrice, nonPromotedPriceIsNotInRangeOfMinMaxNonPromotedPrice, nonPromotedPriceIsNotInRangeOfMinMaxPrice, formattedMessage);
            switch (ActionIfPriceIsOutOfMinimumAndMaximumPrices)
            {
                case ConfirmationAction.Confirmation:
                    // The four keys are passed in order promoted, promoted variant 1,
                    // non-promoted, non-promoted variant 1; the formatter picks among them from
                    // the flags.
                    formattedMessage = CheckPromoPriceMinAndMaxRangesForMessage("ConfirmOutOfRangePromotedPrice", "ConfirmOutOfRangePromotedPrice1", "ConfirmOutOfRangeNonPromotedPrice", "ConfirmOutOfRangeNonPromotedPrice1", ref priceRanges);
                    messageText = formattedMessage;
                    cancelText = "Cancel";
                    okText = "Ok";
                    takePicture = false;
                    problemToShow = true;
                    break;
                case ConfirmationAction.ConfirmationAndPicture:
                    // Same as Confirmation but with camera texts and takePicture set.
                    formattedMessage = CheckPromoPriceMinAndMaxRangesForMessage("ConfirmOutOfRangePromotedPriceAndTakePicture", "ConfirmOutOfRangePromotedPrice1AndTakePicture", "ConfirmOutOfRangeNonPromotedPriceAndTakePicture", "ConfirmOutOfRangeNonPromotedPrice1AndTakePicture", ref priceRanges);
                    messageText = formattedMessage;
                    cancelText = "Cancel";
                    okText = "Ok";
                    takePicture = true;
                    problemToShow = true;
                    break;
                case ConfirmationAction.NotAllowToSave:
                    // NotAllowToSave uses the change-values texts with a single dismiss button.
                    formattedMessage = CheckPromoPriceMinAndMaxRangesForMessage("ChangeValuesPromotedPrice", "ChangeValuesPromotedPrice1", "ChangeValuesNonPromotedPrice", "ChangeValuesNonPromotedPrice1", ref priceRanges);
                    messageText = formattedMessage;
                    cancelText = "Ok";
                    okText = null;
                    takePicture = false;
                    problemToShow = true;
                    break;
                case ConfirmationAction.None:
                    problemToShow = false;
                    messageText = null;
                    takePicture = false;
                    okText = null;
                    cancelText = null;
                    break;
                default:
                    break;
            }

            // The built message is returned only if at least one flag is still set after
            // formatting; otherwise all outputs are reset.
            if (promotedPriceIsNotInRangeOfMinMaxPromotedPrice || promotedPriceIsNotInRangeOfMinMaxPrice || nonPromotedPriceIsNotInRangeOfMinMaxNonPromotedPrice || nonPromotedPriceIsNotInRangeOfMinMaxPrice)
                return (problemToShow, messageText, takePicture, okText, cancelText);

            problemToShow = false;
            messageText = null;
            takePicture = false;
            okText = null;
            cancelText = null;

            return (problemToShow, messageText, takePicture, okText, cancelText);
        }
    }
}
