/*
 * Carries out, on the task page, what the bound task view model requests: confirmation and warning
 * dialogs, taking the mandatory photo, going back, moving focus and an options action sheet that
 * turns copy settings of the active batch on and off. The view model's events are attached in
 * OnAppearing when the bound view model differs from the last one attached, and detached in
 * OnDisappearing. The handlers translate resource names through Translator and pass answers back
 * through callbacks or commands. After a view model is bound, the page hides the next-EAN panel,
 * focuses the first field that needs input and asks the view model to check for a copied-facing
 * warning. This runs 150 ms after appearing, or at once from RebindViewModel.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Cenovka.Utilities;
using Cenovka.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Plugin.Media;
using Plugin.Media.Abstractions;
using mikonboard.shared.xapps.ResourceFiles;
using Cenovka.Views.Collectables;
using mikonboard.shared.xapps;

namespace ZenbeFen.Views;

public partial class TaskPage : IOnPageKeyDown
{
    /// <summary>
    /// Passes the request to the facing-type control; if that control has not been created, the
    /// request is dropped and nothing is reported back.
    /// </summary>
    private async void VmTakeMandatoryPictureForFacingLocationRequested(object sender, TakeMandatoryPictureForFacingLocationRequestedEventArgs e)
    {
        if(_collectProjectFacingType != null)
            await _collectProjectFacingType.TakeMandatoryPictureForFacingLocation(e);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // A page shown without a task view model is treated as a setup error and fails at once
        // rather than showing empty bindings.
        if (BindingContextTaskVM == null)
        {
            throw new InvalidOperationException($"ViewModel is not set to a valid object[{nameof(TaskPage)}]");
        }

        // Events are attached only when the bound view model has changed since the last attach, so
        // appearing again with the same one does not subscribe the handlers twice.
        if (_eventsAttachedTaskViewModel != BindingContextTaskVM)
        {
            AttachEventsToBindingContextTaskVM();
        }

        // The 150 ms delay lets the page finish laying out before focus and scroll positions are
        // set. The label names this stage in the log if the delayed action throws.
        Dispatcher.DispatchDelayedAndLogException(TimeSpan.FromMilliseconds(150), PerformPostViewModelBindingViewActions, $"{nameof(TaskPage)}-OnAppearing-{nameof(PerformPostViewModelBindingViewActions)}");
    }

    /// <summary>
    /// Shared by OnAppearing (delayed) and RebindViewModel (immediate), so both ways of binding end
    /// with the same panel, focus and warning state.
    /// </summary>
    private void PerformPostViewModelBindingViewActions()
    {
        NextEanPanel.IsVisible = false;
        PriceAutoFocus();
        BindingContextTaskVM?.CheckAndRaiseWarningDialogWhenScannedEanIfCopiedFacingIsExist();
    }

    private async void VM_EanSuffixRecognized(object? sender, EanSuffixRecognizedEventArgs e)
    {
        // An empty or whitespace suffix is ignored, so no save is attempted for it.
        if (string.IsNullOrWhiteSpace(e.EanSuffix))
            return;

        // Saving and moving on happens only while the current task passes validation. The suffix
        // goes to the command as its parameter, so an invalid task stays open.
        if (BindingContextTaskVM != null && BindingContextTaskVM.IsValid)
        {
            await BindingContextTaskVM.SaveAndMoveNextCommand.ExecuteAsync(e.EanSuffix);
        }
    }

    /// <summary>
    /// Every path ends by calling PictureWasTakenCallback once. True is passed when the camera
    /// cannot be used at all, and false after the camera flow has run.
    /// </summary>
    private async void VmOnTakeMandatoryPictureRequested(object? sender, TakeMandatoryPictureRequestedEventArgs takeMandatoryPictureRequestedEventArgs)
    {
        // A missing media plugin is logged to crash reporting, and the requester is answered with
        // true so its flow is not left waiting.
        if (CrossMedia.Current == null)
        {
            Crashes.TrackError(new InvalidOperationException("CrossMedia.Current is null at VmOnTakeMandatoryPictureRequested."));
            takeMandatoryPictureRequestedEventArgs.PictureWasTakenCallback(true);
        }
        else
        {
            // Initialize must complete before the camera capability flags are read.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                Crashes.TrackError(new InvalidOperationException("No Camera at VmOnTakeMandatoryPictureRequested."));
                var title = Translator.GetText(R.NoCameraUnable);
                var messageText = Translator.GetText(R.NoCameraAvailableToTakePicture);
                var okText = Translator.GetText(R.Ok);
                var cancelText = Translator.GetText(R.Cancel);
                // Only the translated cancel text is used as the single button of this alert.
                await DisplayAlert(title, messageText, cancelText);
                takeMandatoryPictureRequestedEventArgs.PictureWasTakenCallback(true);
                return;
            }
            var diffToken = Guid.NewGuid().ToString("N");
            // A name such as "42_MD_" followed by 32 hex digits and ".jpg" for task Id 42. The "N"
            // format drops the hyphens, and the new GUID keeps repeated photos of the same task
            // from sharing a name.
            var vmPriceConfirmationPhotoFileName = $"{BindingContextTaskVM!.Id}_MD_{diffToken}.jpg";

            StoreCameraMediaOptions storeCameraMediaOptions = new StoreCameraMediaOptions
            {
                SaveToAlbum = false,
                Name = vmPriceConfirmationPhotoFileName,
                PhotoSize = PhotoSize.Medium
            };

            MediaFile file = await CrossMedia.Current.TakePhotoAsync(storeCameraMediaOptions);
            if (file != null)
            {
                // Only the generated file name is stored on the view model. The file itself is
                // moved from its camera path into the batch media folder.
                BindingContextTaskVM.MandatoryPhotoFilePath = vmPriceConfirmationPhotoFileName;
                await BindingContextTaskVM.ActiveBatchViewModel!.MoveMediaIntoBatchMediaFolderAsync(file.Path);
            }

            takeMandatoryPictureRequestedEventArgs.PictureWasTakenCallback(
                false); //false meaning skip of photo will take place
        }
    }

    /// <summary>
    /// Resource names from the event are translated here, so the view model never deals with
    /// display text.
    /// </summary>
    private async void VmOnConfirmationDialogRequested(object? sender,
        ConfirmationDialogRequestedEventArgs confirmationDialogRequestedEventArgs)
    {
        var title = Translator.GetText(confirmationDialogRequestedEventArgs.TitleResourceName);
        var messageText = Translator.GetText(confirmationDialogRequestedEventArgs.MessageResourceName);
        var completeButtonText = Translator.GetText(confirmationDialogRequestedEventArgs.CompleteButtonResourceName);
        string? rejectButtonText = null;

        // A reject button is added only when its resource name is set, which turns the alert into
        // a yes/no question.
        if (!string.IsNullOrWhiteSpace(confirmationDialogRequestedEventArgs.RejectButtonResourceName))
        {
            rejectButtonText = Translator.GetText(confirmationDialogRequestedEventArgs.RejectButtonResourceName);
        }

        if (rejectButtonText == null)
        {
            if (confirmationDialogRequestedEventArgs.Vibrate)
            {
                await this.DisplayAlertAndVibrate(title, messageText, completeButtonText);
            }
            else
            {
                await DisplayAlert(title, messageText, completeButtonText);
            }

            // A one-button alert can only be acknowledged, so it always reports true to OnClosed.
            await confirmationDialogRequestedEventArgs.OnClosed(true);
        }
        else
        {
            var returnValue = false;
            if (confirmationDialogRequestedEventArgs.Vibrate)
            {
                returnValue = await this.DisplayAlertAndVibrate(title, messageText, completeButtonText,
                    rejectButtonText);
            }
            else
            {
                returnValue = await DisplayAlert(title, messageText, completeButtonText, rejectButtonText);
            }

            // Reports true when the complete button was chosen and false for the reject button.
            await confirmationDialogRequestedEventArgs.OnClosed(returnValue);
        }
    }

    /// <summary>
    /// Only the first matching branch runs, in this order: description entry, first price panel,
    /// second panel's actual price when the regular price is missing, otherwise its regular price,
    /// facing property while facings are copied, number of facings, and if nothing applies the
    /// keyboard is dismissed and the view scrolls to Skip.
    /// </summary>
    public void PriceAutoFocus()
    {
        if (BindingContextTaskVM.IsCF_DescriptionPanelVisible)
        {
            DispatchIfNeededAndLogException(() =>
            {
                double calculatedYOfDescriptionLabel =
                    FreeItemDescLabel.Y;
                // The scroll is started and not awaited, so focusing the description entry does
                // not wait for it to finish.
                TaskScrollView.ScrollToAsync(0,
                    calculatedYOfDescriptionLabel,
                    false);
                if (!EntryDesc.IsFocused)
                {
                    EntryDesc.Focus();
                }
            }, "BindingContextAsActiveBatchVM.IsCF_DescriptionPanelVisible");
        }
        else if (BindingContextTaskVM.IsPricePanelVisible)
        {
            DispatchIfNeededAndLogException(() =>
            {
                _collectPricePanel1?.FocusEntryActualPrice();
            }, "BindingContextAsActiveBatchVM.IsPricePanelVisible");
        }
        else if (BindingContextTaskVM.IsPricePanel2Visible && BindingContextTaskVM.CF_RegularPriceIsMissing)
        {
            DispatchIfNeededAndLogException(() =>
            {
                _collectPricePanel2?.FocusEntryActualPrice();
            }, "BindingContextAsActiveBatchVM.IsPricePanel2Visible && BindingContextAsActiveBatchVM.CF_RegularPriceIsMissing");
        }
        else if (BindingContextTaskVM.IsPricePanel2Visible && !BindingContextTaskVM.CF_RegularPriceIsMissing)
        {
            DispatchIfNeededAndLogException(() =>
            {
                _collectPricePanel2?.FocusEntryRegularPrice();
            }, "BindingContextAsActiveBatchVM.IsPricePanel2Visible && !BindingContextAsActiveBatchVM.CF_RegularPriceIsMissing");
        }
        else if (BindingContextTaskVM.ActiveBatchViewModel.CollectProjectFacingType == true && BindingContextTaskVM.ActiveBatchViewModel?.IsCopyingFacingsToTheNextTask == true)
        {
            DispatchIfNeededAndLogException(() =>
            {
                _collectProjectFacingType?.FocusFacingPropertyIfNeeded();
            }, "AreXYZDimensionsVisible");
        }
        else if (BindingContextTaskVM.CollectNoOfFacings)
        {

            DispatchIfNeededAndLogException(() =>
            {
                _collectNoOfFacings?.FocusNoOfFacings();
            }, "BindingContextAsActiveBatchVM.CollectNoOfFacings");
        }
        else
        {
            DispatchIfNeededAndLogException(() =>
            {
                // With no input field to focus, the keyboard is closed so it does not cover the
                // Skip button being scrolled to.
                DependencyService.Get<IForceKeyboardDismissOrOpenService>().DismissKeyboard();

                double calculatedY = Skip.Y;
                TaskScrollView.ScrollToAsync(0,
                    calculatedY, false);
            }, "PriceAutoFocus - DismissKeyboard");
        }
    }

    /// <summary>
    /// Forwards to the dispatcher extension. The stage text is passed on with the action and
    /// identifies which focus branch was running.
    /// </summary>
    private void DispatchIfNeededAndLogException(Action act, string stage)
    {
        Dispatcher.DispatchIfNeededAndLogException(act, stage);
    }

    private async void VM_GoBackToTheListAndLoseUnsavedChangesRequested(object? sender, GoBackToTheListAndLoseUnsavedChangesRequestedEventArgs e)
    {
        var title = Translator.GetText(R.UnsavedChagesWillBeLost);
        var messageText = Translator.GetText(R.AllUnsavedChangesForSkuWillBeLost);
        var yesText = Translator.GetText(R.Yes);
        var noText = Translator.GetText(R.No);
        // Unsaved changes are dropped only after the user answers yes. Answering no leaves the
        // task open as it is.
        var confirmed = await DisplayAlert(title, messageText, yesText, noText);
        if (confirmed)
        {
            await BindingContextTaskVM.GoBackAndLoseUnsavedChanges();
        }
    }

    private async void VM_RequestedPopingPageFromNavigationStack(object? sender, EventArgs e)
    {
        XAppsServiceLocator.Log.Debug($"TaskPage - PopAsync from Navigation");

        // Without a navigation page nothing is popped and the binding context is kept.
        if (App.NavigationPage != null)
        {
            await App.NavigationPage.Navigation.PopAsync();
            XAppsServiceLocator.Log.Debug("Setting binding context for task to null");
            // The binding context is cleared only after the pop has completed.
            BindingContext = null;
        }
    }

    private void VM_RequestedChangingButtonBorder(object sender, ButtonBorderRequestedEventArgs e)
    {
        _collectProjectFacingType?.UpdateChangeFacingButtonBorder(e);
    }

    private void VM_RaisePromoTypeFocused(object sender, PromoTypeFocusedEventArgs e)
    {
        // Type 2 is focused when it is the last visible promo type, and type 3 when both are
        // visible. If type 2 is hidden, focus does not change.
        if (BindingContextTaskVM.IsPromoType2Visible && !BindingContextTaskVM.IsPromoType3Visible)
        {
            DispatchIfNeededAndLogException(() =>
            {
                _collectPromoDetails?.FocusPromoType2();
            }, "BindingContextAsActiveBatchVM.IsPromoType2Visible && !BindingContextAsActiveBatchVM.IsPromoType3Visible");
        }
        else if (BindingContextTaskVM.IsPromoType2Visible && BindingContextTaskVM.IsPromoType3Visible)
        {
            DispatchIfNeededAndLogException(() =>
            {
                _collectPromoDetails?.FocusPromoType3();
            }, "BindingContextAsActiveBatchVM.IsPromoType2Visible && BindingContextAsActiveBatchVM.IsPromoType3Visible");
        }
    }

    protected override void OnDisappearing()
    {
        // Detaching comes before the base call, in reverse of OnAppearing, where attaching follows
        // the base call.
        DetachAllEventsFromLastAttachedTaskViewModel();
        base.OnDisappearing();
    }

    private async void Skip_OnClicked(object? sender, EventArgs e)
    {
        var title = Translator.GetText(R.Sure);
        // The question depends on IsSkipMessageShown: one text for skipping a task that holds
        // data, the other for confirming that no substitute can be found.
        var messageText = BindingContextTaskVM.IsSkipMessageShown
            ? Translator.GetText(R.SkipTheTaskWithData)
            : Translator.GetText(R.SureCannotFindSubstitute);
        var yesText = Translator.GetText(R.Yes);
        var noText = Translator.GetText(R.No);
        var result =
            await DisplayAlert(title, messageText, yesText, noText);
        if (result)
        {
            await BindingContextTaskVM.SkipCommand.ExecuteAsync(null);
        }
    }

    private async void OnActionSheetClicked(object? sender, EventArgs e)
    {
        var stopCopy = Translator.GetText(R.StopCopyingValues);
        var copyValues = Translator.GetText(R.CopyValuesFromPreviousTask);
        // Each label is null when its feature does not apply to the current task. Null entries are
        // later removed from the sheet and can never match a result.
        var changeEAN = BindingContextTaskVM.IsCollectingFreeItem ? Translator.GetText(R.ChangeEAN) : null;
        var changeDesc = BindingContextTaskVM.IsCollectingFreeItem ? Translator.GetText(R.ChangeDescription) : null;
        var showCategories = BindingContextTaskVM.ShowCollectCategoryWithL3HierarchyForExistingItem
            ? Translator.GetText("ShowCategoriesForExistingSku")
            : null;
        var hideCategories = BindingContextTaskVM.ShowCollectCategoryWithL3HierarchyForExistingItem
            ? Translator.GetText("HideCategoriesForExistingSku")
            : null;

        var copyFacingType = BindingContextTaskVM.CollectProjectFacingType ? Translator.GetText(R.CopyFacingTypeAndLocation) : null;
        var stopCopyingFacingType = BindingContextTaskVM.CollectProjectFacingType ? Translator.GetText("StopCopyingFacingTypeAndLocation") : null;
        
        var isCopyingValues = BindingContextTaskVM.ActiveBatchViewModel!.IsCopyingValuesToTheNextTask;
        // Hidden entirely when the view model asks for it. Otherwise the single entry shows the
        // opposite of the current state: "stop copying" while values are copied, "copy values"
        // when they are not.
        var copyValuesEntry =
            BindingContextTaskVM.HideCopyCurrentTaskValuesIntoTheNextTask
                ? null
                : isCopyingValues
                    ? stopCopy
                    : copyValues;

        var isShowingCategories = BindingContextTaskVM.ShowCategoriesForExistingItem;
        var isCopyingCategories = BindingContextTaskVM.ActiveBatchViewModel.IsCopyingCategoriesToTheNextTask;
        var isCopyingFacings = BindingContextTaskVM.ActiveBatchViewModel.IsCopyingFacingsToTheNextTask;        

        var isChangingEanOrDescription = BindingContextTaskVM.IsChangingEanOrDescription;
        // Category copy entries appear only when categories are being collected and all values are
        // not already being copied.
        var copyCategories =
            BindingContextTaskVM.ActiveBatchViewModel.IsCollectingCategoryWithL3HierarchyOrCollectingCategory &&
            !isCopyingValues
                ? Translator.GetText(R.CopyCategoriesFromPreviousTask)
                : null;
        var stopCopyingCategories =
            BindingContextTaskVM.ActiveBatchViewModel.IsCollectingCategoryWithL3HierarchyOrCollectingCategory &&
            !isCopyingValues
                ? Translator.GetText(R.StopCopyingCategoriesFromPreviousTask)
                : null;
        var isCopyingFilters = BindingContextTaskVM.ActiveBatchViewModel.IsCopyingChosenFiltersToTheNextTask;
        // CollectSearchableCatalogItem is compared with true, so a null value leaves both filter
        // entries out.
        var keepChosenFilters =
            BindingContextTaskVM.ActiveBatchViewModel.CollectSearchableCatalogItem == true
                ? Translator.GetText(R.KeepChosenFilters)
                : null;
        var resetFilters =
            BindingContextTaskVM.ActiveBatchViewModel.CollectSearchableCatalogItem == true
                ? Translator.GetText("StopCopyingFilters")
                : null;


        // Each slot offers either the on or the off label of one setting, chosen by the current
        // state. For example, with categories shown, hideCategories fills the first slot. Empty
        // slots are filtered out so the sheet lists no blank buttons.
        var actionSheetResult = await DisplayActionSheet(null, null, null,
            new[]
            {
                isShowingCategories ? hideCategories : showCategories,
                copyValuesEntry,
                isChangingEanOrDescription ? changeDesc : changeEAN,
                isCopyingCategories ? stopCopyingCategories : copyCategories,
                isCopyingFacings ? stopCopyingFacingType : copyFacingType,
                isCopyingFilters ? resetFilters : keepChosenFilters
            
            }.Where(a => !string.IsNullOrWhiteSpace(a)).ToArray()); //.Where is important

        // The result is matched against every label with plain string equality, and every branch
        // is checked rather than only the first match. If two features share the same translated
        // text, one tap triggers both branches. A cancelled sheet returns null and changes nothing.
        if (actionSheetResult == null)
        {
            // Returning here also stops a null result from matching any label that was left null.
            return;
        }

        if (actionSheetResult == copyCategories)
        {
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingCategoriesToTheNextTask = true;
        }

        if (actionSheetResult == stopCopyingCategories)
        {
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingCategoriesToTheNextTask = false;
        }

        // The change type is passed as the enum member's name, since ChangeCommand takes a string.
        if (actionSheetResult == changeEAN)
        {
            BindingContextTaskVM.ChangeCommand.Execute(SkuChangeType.Ean.ToString());
            // Focus is queued on the dispatcher instead of set inline, so it runs after the
            // command's state change rather than in the same call.
            Dispatcher.Dispatch(() =>
            {
                _collectEan!.FocusCF_EAN_Entry();
            });
        }

        if (actionSheetResult == changeDesc)
        {
            BindingContextTaskVM.ChangeCommand.Execute(SkuChangeType.Desc.ToString());
            Dispatcher.Dispatch(() =>
            {
                // Unfocusing first makes Focus take effect again even when the entry already has
                // focus.
                if (EntryDesc.IsFocused)
                {
                    EntryDesc.Unfocus();
                }
                EntryDesc.Focus();
            });
        }

        // Turning on copying of all values also turns off separate category copying. While values
        // are being copied, the category entries are left out of the menu because of the
        // !isCopyingValues check.
        if (actionSheetResult == copyValues)
        {
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingValuesToTheNextTask = true;
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingCategoriesToTheNextTask = false;
        }

        if (actionSheetResult == stopCopy)
        {
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingValuesToTheNextTask = false;
        }

        // Showing and hiding categories changes only the current task, unlike the copy settings,
        // which are stored on the active batch view model.
        if (actionSheetResult == showCategories)
        {
            BindingContextTaskVM.ShowCategoriesForExistingItem = true;
        }

        if (actionSheetResult == hideCategories)
        {
            BindingContextTaskVM.ShowCategoriesForExistingItem = false;
        }

        // Facing copy state lives on the active batch. PriceAutoFocus reads it to decide whether
        // to focus the facing property.
        if (actionSheetResult == copyFacingType)
        {
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingFacingsToTheNextTask = true;
        }

        if (actionSheetResult == stopCopyingFacingType)
        {
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingFacingsToTheNextTask = false;
        }

        if (actionSheetResult == keepChosenFilters)
        {
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingChosenFiltersToTheNextTask = true;
        }

        if (actionSheetResult == resetFilters)
        {
            BindingContextTaskVM.ActiveBatchViewModel.IsCopyingChosenFiltersToTheNextTask = false;
        }
    }


    /// <summary>
    /// <br>BindingContext is not reset when going back to <see cref="TasksListPage"/>. </br>
    /// <br><see cref="TasksListPage"/> creator is owner of this object and will recreate the state according the new needs and rebind the context.</br>
    /// <br>Only there the new <see cref="TaskViewModel"/> should be created. </br>
    /// <br>The reason dor that is to save performance and maintain the state, when opening the task again. </br>
    /// <br> Watch out the references to this object and the <see cref="TaskViewModel"/></br>
    /// <br>Also (keep in mind) the <see cref="TaskPage"/> is recreated on every new selection from listpage</br>
    /// </summary>
    /// <param name="taskViewModel"></param>
    public void RebindViewModel(TaskViewModel taskViewModel)
    {
        XAppsServiceLocator.Log.Debug("RebindViewModel ' - Start");
        XAppsServiceLocator.Log.Debug("RebindViewModel ' - Getting BindingContext");
        // Both branches bind the new view model. The only difference is that a previous context of
        // an unexpected type is logged as an error before it is replaced.
        if (BindingContext != null && BindingContext is TaskViewModel)
        {
            // A null argument throws before BindingContext is assigned, so the old context stays
            // in place.
            BindingContext = taskViewModel ?? throw new ArgumentNullException(nameof(taskViewModel));
        }
        else
        {
            if (BindingContext != null)
            {
                XAppsServiceLocator.Log.Error($"RebindViewModel  - Old BindingContext is '{BindingContext}'! Instance of {nameof(TaskViewModel)} expected.");
            }

            BindingContext = taskViewModel ?? throw new ArgumentNullException(nameof(taskViewModel));

        }

        XAppsServiceLocator.Log.Debug("RecalculateState ' - Start");
        // State is recalculated after binding, so the post-binding actions below see the updated
        // visibility flags.
        taskViewModel.RecalculateState();
        XAppsServiceLocator.Log.Debug("RecalculateState ' - Done");
        XAppsServiceLocator.Log.Debug($"RebindViewModel '{BindingContextTaskVM.Id}' '{BindingContextTaskVM.SkuDescription}' - Done");

        // Runs at once, with no delay as in OnAppearing, because the page is already laid out when
        // it is rebound.
        PerformPostViewModelBindingViewActions();
    }

    /// <summary>
    /// Turns off automatic validation of the next EAN and then handles the tap as if the device
    /// scanner button had been pressed.
    /// </summary>
    private void NextEanButton_OnClicked(object? sender, EventArgs e)
    {
        BindingContextTaskVM.NextEanAutoValidationEnabled = false;
        DeviceEventBus_ScannerButtonPressed(sender, e);
    }

    /// <summary>
    /// Turns automatic validation back on, then validates the entered next EAN. The task currently
    /// open is kept when the EAN has not changed.
    /// </summary>
    private async void NextEanValidateButton_OnClicked(object? sender, EventArgs e)
    {
        BindingContextTaskVM.NextEanAutoValidationEnabled = true;
        await BindingContextTaskVM.ValidateAndOpenNewTaskIfValidOrExistingEANDetectedIfEANStaysTheSame(BindingContextTaskVM.NextEan);
    }

    /// <summary>
    /// Lets other code scroll the page and await the end of the scroll, unlike the scrolls in
    /// PriceAutoFocus, which are not awaited.
    /// </summary>
    public async Task TaskScrollViewAsync(int x, double y, bool animated)
    {
        await TaskScrollView.ScrollToAsync(x, y, animated);
    }
}
