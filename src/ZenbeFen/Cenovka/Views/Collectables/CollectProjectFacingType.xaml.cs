/*
 * Code-behind for a facing-type collection view. It takes location photos with the Plugin.Media
 * camera, passes the results to the bound TaskViewModel, moves focus between the numeric entry
 * fields and restyles the two add-facing buttons. When a photo is required, a new-facing click
 * runs this path: capture the photo, execute AddFacingTypeCommand, store the file name on the
 * CollectableFacingViewModel, move the file into the active batch's media folder, then dismiss the
 * keyboard and scroll after a short delay. _cameraLock and _countOfClicks are shared across clicks
 * so that a second capture cannot start while the camera is open. The owning TaskPage shows every
 * alert and does the scrolling.
 */
using ZenbeFen.Views;
using Cenovka.ViewModels;
using Cenovka.Utilities;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Threading.Tasks;

namespace Cenovka.Views.Collectables
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectProjectFacingType
    {
        /// <summary>
        /// The owning page, used for DisplayAlert and TaskScrollViewAsync; this view never shows
        /// alerts itself.
        /// </summary>
        private readonly TaskPage _taskPage;
        /// <summary>
        /// Read again from BindingContext on each access; it is null when the context is not a
        /// TaskViewModel.
        /// </summary>
        private TaskViewModel VM => BindingContext as TaskViewModel;
        /// <summary>
        /// True from just before capture starts until the finally block, so clicks made while the
        /// camera is open only show a warning.
        /// </summary>
        private bool _cameraLock;
        /// <summary>
        /// Counts clicks while the lock is held. It starts at 1 when capture begins, so after ten
        /// extra clicks it reaches 11, and from then on every further click reports an error.
        /// </summary>
        private int _countOfClicks;

        /// <summary>
        /// The page is stored before InitializeComponent so it is available to any handler the XAML
        /// wires up.
        /// </summary>
        public CollectProjectFacingType(TaskPage taskPage)
        {
            _taskPage = taskPage;
            InitializeComponent();
        }

        /// <summary>
        /// Handler for the new-facing button; async void, so exceptions after the first await are
        /// not seen by any caller.
        /// </summary>
        private  async void TakeLocationPictureButton_OnClicked(object? sender, EventArgs e)
        {
            var vm = VM;
            if (vm == null)
            {
                // A null VM here indicates a programming error during XAML bindings — surface it rather than silently no-op
                throw new InvalidOperationException("ViewModel is not set to a valid object");
            }

            // Re-entrant click while a capture is in progress: warn and leave the running capture
            // untouched.
            if (_cameraLock)
            {
                _countOfClicks++;
                if (_countOfClicks > 10)
                {
                    // Reported on each click past the threshold, not only once.
                    Crashes.TrackError(new InvalidOperationException($"TakeLocationPictureButton_OnClicked : Count of clicks on new facing button - {_countOfClicks}"));
                }
                var ok = Translator.GetText("Ok");
                var title = Translator.GetText("Warning");
                var message = Translator.GetText("CameraOpening");
                    await _taskPage.DisplayAlert(title, message, ok);
                return;
            }

                                    // Without the photo requirement, the facing is added at once
                                    // with no camera step.
                                    if (vm.RequirePicturePerEachFacingTypeLocation)
                        {
                            _countOfClicks = 1;
                            // Set before the first await so that clicks arriving while the camera
                            // UI is up find the lock already held.
                            _cameraLock = true;
                            try
                            {
                                // Null labels select the generic prompt text. The prompt is shown
                                // unless DisableConfirmationDialogForNewFacing is true.
                                var (mediaFile, filename) = await TakeALocationPictureAndReturnFile(null, null, !vm.DisableConfirmationDialogForNewFacing);
                                            // Null on no camera, a cancelled prompt or no photo
                                            // returned; in those cases no facing is added.
                                            if (mediaFile != null)
                                {
                                    // The path is set after the command runs, so it lands on
                                    // whichever CollectableFacingViewModel is current afterwards;
                                    // the null-conditional skips it when there is none.
                                    vm.AddFacingTypeCommand.Execute("NewFacing");
                                    vm.CollectableFacingViewModel?.SetMandatoryLocationPhotoFilePath(filename);

                                    // The file is moved by its device path; the stored value is
                                    // only the generated file name.
                                    await vm.ActiveBatchViewModel.MoveMediaIntoBatchMediaFolderAsync(mediaFile.Path);

                                    if (vm.IsAddingNewFacingTypeVisible)
                                    {
                                        // The 50 ms delay lets the new layout settle before the
                                        // label's Y is read for the scroll; any exception is
                                        // logged under the given tag.
                                        Dispatcher.DispatchDelayedAndLogException(TimeSpan.FromMilliseconds(50), async () =>
                                        {
                                            DependencyService.Get<IForceKeyboardDismissOrOpenService>().DismissKeyboard();
                                            var scrollPosition = FacingTypeLabel.Y;
                                            await _taskPage.TaskScrollViewAsync(0, scrollPosition, false);
                                        }, "FacingTypeAutoFocus - DismissKeyboard");
                                    }
                                }
                            }
                    finally
                    {
                        // Runs even if capture or the move throws, so the button cannot stay
                        // locked.
                        _cameraLock = false;
                        _countOfClicks = 0;
                    }
                }
                else
                {
                    vm.AddFacingTypeCommand.Execute("NewFacing");
                }
        }

        /// <summary>
        /// Returns (null, null) when there is no camera or the user cancels the prompt. Otherwise
        /// it returns the camera result with the generated name, and the file part may still be
        /// null, so callers check the file.
        /// </summary>
        public async Task<(Plugin.Media.Abstractions.MediaFile?, string?)> TakeALocationPictureAndReturnFile(string? selectedFacingTypeLabel, string? selectedFacingTypeLocationLabel, bool showWarning)
        {
            var vm = VM;
            if (vm == null)
            {
                throw new InvalidOperationException("ViewModel is not set to a valid object");
            }

                        // Initialize must finish before the availability flags below are read.
                        await Plugin.Media.CrossMedia.Current.Initialize();

            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable ||
                !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                var title = Translator.GetText("NoCamera");
                var messageText = Translator.GetText("NoCameraAvailable");
                var okText = Translator.GetText("Ok");
                await _taskPage.DisplayAlert(title, messageText, okText);

                return (null, null);
            }

            if (showWarning)
            {
                var title = Translator.GetText("PictureIsRequired");
                string messageText1;
                if (string.IsNullOrWhiteSpace(selectedFacingTypeLabel))
                {
                    messageText1 = Translator.GetText("TakePhotoOfLocation");
                }
                else
                {
                    var messageText1Format = Translator.GetText("TakePhotoOfSpecificLocationFormat");
                    // Placeholder {0} receives the facing-type label and {1} the location label;
                    // the location label may be null.
                    messageText1 = string.Format(messageText1Format, selectedFacingTypeLabel, selectedFacingTypeLocationLabel);
                }
                var yesText = Translator.GetText("Ok");
                var noText = Translator.GetText("Cancel");
                var result = await _taskPage.DisplayAlert(title, messageText1, yesText, noText);
                // Cancel ends here, so no file name is generated.
                if (!result) return (null, null);
            }

            // Generate a unique token per photo using a GUID
            var diffToken = Guid.NewGuid().ToString("N");
            // With Id 42 the name is "42_LOC_" plus 32 hex digits (the "N" format has no hyphens)
            // plus ".jpg", so repeated photos for one task do not collide.
            var mandatoryPhotoFileName = vm.Id + "_LOC_" + diffToken + ".jpg";

            // Medium size, kept out of the device album and saved under the generated name.
            var x = new Plugin.Media.Abstractions.StoreCameraMediaOptions { Name = mandatoryPhotoFileName, SaveToAlbum = false, PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium, };
            var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(x);

            return (file, mandatoryPhotoFileName);
        }

        /// <summary>
        /// Request-driven capture for an existing facing. The callback gets true when the media
        /// plugin is missing and false after a successful capture; on cancel or failure it is never
        /// called.
        /// </summary>
        public async Task TakeMandatoryPictureForFacingLocation(TakeMandatoryPictureForFacingLocationRequestedEventArgs e)
        {
            var vm = VM;
            if (vm == null)
            {
                throw new InvalidOperationException("ViewModel is not set to a valid object");
            }
            
            if (vm.RequirePicturePerEachFacingTypeLocation)
            {
                if (Plugin.Media.CrossMedia.Current == null)
                {
                    var ex = new InvalidOperationException("CrossMedia.Current is null at VmTakeMandatoryPictureForFacingLocationRequested.");
                    Crashes.TrackError(ex);
                    
                    // Lets the requester continue without a photo.
                    e.PictureWasTakenCallback(true);
                }
                else
                {
                    var (mediaFile, filename) = await TakeALocationPictureAndReturnFile(e.CollectableFacingViewModel?.SelectedFacingType?.EntryLabel, e.CollectableFacingViewModel?.SelectedFacingLocation?.EntryLabel, true);

                    // Cancel or no camera: return without calling the callback.
                    if (mediaFile == null) return;

                    if (e.CollectableFacingViewModel == null)
                    {
                        var ex = new InvalidOperationException("e.CollectableFacingViewModel == null");
                        Crashes.TrackError(ex);
                        return;
                    }

                    // Unlike the click path, the path goes to the facing named in the request
                    // rather than the VM's current one.
                    e.CollectableFacingViewModel.SetMandatoryLocationPhotoFilePath(filename);
                    await vm.ActiveBatchViewModel.MoveMediaIntoBatchMediaFolderAsync(mediaFile.Path);
                    e.PictureWasTakenCallback(false);
                }
            }
        }

        /// <summary>
        /// Unfocus then Focus makes focus fire again even when the entry already has it.
        /// </summary>
        public void FocusXDimension()
        {
            if (XDimension.IsFocused)
            {
                XDimension.Unfocus();
            }
            XDimension.Focus();
        }

        /// <summary>
        /// Event handler that forwards to FocusFacingPropertyIfNeeded.
        /// </summary>
        private void VM_FacingPropertyFocusRequested(object? sender, EventArgs e)
        {
            FocusFacingPropertyIfNeeded();
        }

        /// <summary>
        /// Asks the platform keyboard service to show the soft keyboard.
        /// </summary>
        private void OpenKeyboard()
        {
            DependencyService.Get<IForceKeyboardDismissOrOpenService>().OpenKeyboard();
        }

        /// <summary>
        /// Focuses the first visible field in fixed priority: dimensions, share, top share, count
        /// of facings, then total stock. If none is collected, the keyboard is dismissed instead.
        /// </summary>
        public void FocusFacingPropertyIfNeeded()
        {
            // Without a selected facing type there is nothing to focus, so the keyboard is left
            // unchanged.
            if (VM?.CollectableFacingViewModel?.SelectedFacingType == null) return;

            if (VM.CollectableFacingViewModel.AreXYZDimensionsVisible)
            {
                if (XDimension.IsFocused)
                {
                    XDimension.Unfocus();
                }
                XDimension.Focus();
                OpenKeyboard();
            }
            else if (VM.CollectableFacingViewModel.IsCollectingFacingShare)
            {
                if (FacingShare.IsFocused)
                {
                    FacingShare.Unfocus();
                }
                FacingShare.Focus();
                OpenKeyboard();
            }
            else if (VM.CollectableFacingViewModel.IsCollectingFacingTopShare)
            {
                if (FacingTopShare.IsFocused)
                {
                    FacingTopShare.Unfocus();
                }
                FacingTopShare.Focus();
                OpenKeyboard();
            }
            else if (VM.CollectableFacingViewModel.IsCollectingCountOfFacings)
            {
                if (CountOfFacings.IsFocused)
                {
                    CountOfFacings.Unfocus();
                }
                CountOfFacings.Focus();
                OpenKeyboard();
            }
            else if (VM.CollectableFacingViewModel.IsCollectingTotalStock)
            {
                if (TotalStock.IsFocused)
                {
                    TotalStock.Unfocus();
                }
                TotalStock.Focus();
                OpenKeyboard();
            }
            else
            {
                // All fields hidden, dismiss keyboard
                try
                {
                    DependencyService.Get<IForceKeyboardDismissOrOpenService>().DismissKeyboard();
                }
                catch (Exception ex)
                {
                    // Never let a UX dismiss error break the collect flow — track and continue
                    Crashes.TrackError(new InvalidOperationException($"Unable to dismiss keyboard: {ex.Message}", ex));
                }
            }
        }

        /// <summary>
        /// Styles the two add buttons: a reset clears both, otherwise the button matching
        /// IsAddingVisitedFacingLocations is highlighted and the other is reset.
        /// </summary>
        public void UpdateChangeFacingButtonBorder(ButtonBorderRequestedEventArgs e)
        {
            var vm = VM;
            if (vm == null)
            {
                throw new InvalidOperationException("ViewModel is not set to a valid object");
            }

            // Each missing button is tracked and the method returns before any style is applied.
            if (AddVisitedFacingType == null)
            {
                Crashes.TrackError(new NullReferenceException($"Button {AddVisitedFacingType} is already null - unable to set style"));
                return;
            }
            
            if (AddNewFacingType == null)
            {
                Crashes.TrackError(new NullReferenceException($"Button {AddNewFacingType} is already null - unable to set style"));
                return;
            }

            if (e.ResetBorders)
            {
                // The casts yield null styles if Application.Current is null.
                AddVisitedFacingType.Style = (Style)Application.Current?.Resources["ResetButtons"];
                AddNewFacingType.Style = (Style)Application.Current?.Resources["ResetButtons"];
            }
            else
            {
                // If (e.ResetBorders == false) Highlight
                if (!vm.IsAddingVisitedFacingLocations)
                {
                    // Not adding visited locations, so the new-facing button gets the highlight.
                    AddNewFacingType.Style = (Style)Application.Current?.Resources["FacingButtons"];
                    AddVisitedFacingType.Style = (Style)Application.Current?.Resources["ResetButtons"];
                }
                else
                {
                    AddVisitedFacingType.Style = (Style)Application.Current?.Resources["FacingButtons"];
                    AddNewFacingType.Style = (Style)Application.Current?.Resources["ResetButtons"];
                }
            }
        }

        /// <summary>
        /// Visited facings are added directly, without the photo step the new-facing button may
        /// require.
        /// </summary>
        private void AddVisitedFacingButton_OnClicked(object? sender, EventArgs e)
        {
            var vm = VM;
            if (vm == null)
            {
                // A null VM here indicates a programming error during XAML bindings — surface it rather than silently no-op
                throw new InvalidOperationException("ViewModel is not set to a valid object");
            }
            vm.AddFacingTypeCommand.Execute("VisitedFacing");
        }
    }
}
