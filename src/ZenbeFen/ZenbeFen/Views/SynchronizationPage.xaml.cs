/*
 * Drives a synchronization screen whose view model is resolved from a service locator when the
 * page is built. On first appearance it hides earlier result panels, checks storage-write
 * permission and then runs the view model's synchronize command. Buttons rerun that flow, or start
 * an image upload or a forced full download after a yes/no prompt. While the view model reports
 * busy, the navigation back button is hidden and back presses are swallowed. Alerts raised by the
 * view model are shown only between OnAppearing and OnDisappearing, which attach and detach the
 * handler.
 */
using Cenovka.Utilities;
using Cenovka.ViewModels;
using dalvetec.shared.xapps;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Xaml;

namespace ZenbeFen.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SynchronizationPage
{
    /// <summary>
    /// Null when BindingContext is not a SynchronizationViewModel; OnAppearing throws in that case,
    /// while the other handlers dereference it directly.
    /// </summary>
    private SynchronizationViewModel VM => BindingContext as SynchronizationViewModel;

    // For UI Tests purposes
    public bool _firstTimeAppearing = true;

    public SynchronizationPage()
    {
        InitializeComponent();
        BindingContext = XAppsServiceLocator.ViewModelResolver.ResolveForView<SynchronizationPage>();
        // This subscription stays for the page's lifetime and keeps the back button in step with
        // IsBusy.
        VM.PropertyChanged += VM_PropertyChanged;
    }

    private void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if(e.PropertyName == nameof(VM.IsBusy))
        {
            // Hidden while busy and shown again once IsBusy turns false.
            NavigationPage.SetHasBackButton(this, !VM.IsBusy);
        }
    }

    protected override bool OnBackButtonPressed()
    {
        try
        {
            // Prevent closing window when sync is in progress
            if(VM.IsBusy)
                return true;
            return base.OnBackButtonPressed();
        }
        catch(Exception ex)
        {
            Crashes.TrackError(ex, new Dictionary<string, string>()
            {
                { "stage", "SynchronizationPage-OnBackButtonPressed" }
            });

            // Returning true marks the back press as handled, so a failure here leaves the page
            // open instead of navigating away.
            return true;
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if(VM == null)
        {
            throw new InvalidOperationException($"ViewModel is not set to a valid object");
        }

        // Removing before adding leaves exactly one subscription, even when OnAppearing runs twice
        // without OnDisappearing in between, so each alert is shown once.
        VM.DisplayAlertRequested -= VM_DisplayAlertRequested;
        VM.DisplayAlertRequested += VM_DisplayAlertRequested;

        if(_firstTimeAppearing)
        {
            _firstTimeAppearing = false;
            VM.IsSynchronizationSuccessVisible = false;
            VM.IsViewDetailVisible = false;

            // The sync starts only after the permission check passes; a refusal leaves the page
            // idle.
            if(!await CheckPermissionsAsync())
                return;

            await VM.SynchronizeCommand.ExecuteAsync();
        }
    }

    /// <summary>
    /// Returns false only when the status after one request is not Granted, Restricted or Unknown,
    /// after telling the user that sync cannot continue. On Android 6.0 or later it returns true
    /// without checking. Elsewhere, Granted returns true, Restricted opens the app settings and
    /// returns true, and Unknown returns true.
    /// </summary>
    private async Task<bool> CheckPermissionsAsync()
    {
        // In Android 23 (6.0) and higher the write permission can be granted by user
        if(DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version >= new Version(6, 0))
        {
            return true;
        }

        var permissionIsRequired = Translator.GetText("PermissionIsRequired");
        var pleaseGrantThePermission = Translator.GetText("PleaseGrantThePermission");
        var ok = Translator.GetText("Ok");
        var accessWasDenied = Translator.GetText("AccessWasDenied");
        var synchronizationCannotContinue = Translator.GetText("SynchronizationCannotContinue");

        var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
        if(status != PermissionStatus.Granted)
        {
            // The explanation is awaited so the system request appears only after the user
            // dismisses it.
            await DisplayAlert(permissionIsRequired, pleaseGrantThePermission, ok);
            status = await Permissions.RequestAsync<Permissions.StorageWrite>();
        }

        if(status == PermissionStatus.Granted)
        {
            return true;
        }

        if(status == PermissionStatus.Restricted)
        {
            AppInfo.Current.ShowSettingsUI();
            return true;
        }

        if(status != PermissionStatus.Unknown)
        {
            await DisplayAlert(accessWasDenied, synchronizationCannotContinue, ok);
            return false;
        }

        return true;
    }

    protected override void OnDisappearing()
    {
        VM.DisplayAlertRequested -= VM_DisplayAlertRequested;

        base.OnDisappearing();
    }

    private async void VM_DisplayAlertRequested(object sender, DisplayAlertRequestedEventArgs e)
    {
        var unableToSynchronize = Translator.GetText("UnableToSynchronize");
        var close = Translator.GetText("Close");
        // When the view model passes a null title, the localized unable-to-synchronize text is
        // used; the message is passed through unchanged.
        await DisplayAlert(e.Title ?? unableToSynchronize, e.Message, close);
    }

    /// <summary>
    /// Repeats the first-appearance steps on every click: hide the result panels, check permission,
    /// then synchronize.
    /// </summary>
    private async void SynchronizeButton_OnClicked(object sender, EventArgs e)
    {
        VM.IsSynchronizationSuccessVisible = false;
        VM.IsViewDetailVisible = false;
        if(!await CheckPermissionsAsync())
            return;

        await VM.SynchronizeCommand.ExecuteAsync();
    }

    private void Close_Clicked(object sender, EventArgs e)
    {
        // Does nothing if no navigation page is set, and the pop is not awaited.
        App.NavigationPage?.PopAsync();
    }

    private void VisualElement_OnFocused(object sender, FocusEventArgs e)
    {
        // Prevents editor from steeling focus when using tabs
        e.VisualElement.Unfocus();
    }

    private void SendErrorMessage_OnClicked(object sender, EventArgs e)
    {
    }

    private async void UploadImagesVia3GButton_OnClicked(object sender, EventArgs e)
    {
        // Permission is checked before the confirmation, so a refusal ends here without the yes/no
        // prompt.
        if(!await CheckPermissionsAsync())
            return;

        var title = Translator.GetText("UploadingImagesVia");
        var messageText = Translator.GetText("AreYouSureForUploadImages");
        var yesText = Translator.GetText("Yes");
        var noText = Translator.GetText("No");

        var returnValue = await DisplayAlert(title, messageText, yesText, noText);

        if(returnValue)
        {
            await VM.SynchronizeWithUploadImagesOver3GCommand.ExecuteAsync();
        }
    }

    private async void ForceFullDownload_OnClicked(object sender, EventArgs e)
    {
        var title = Translator.GetText("ForceDownload");
        var messageText = Translator.GetText("AreYouSureForDownloadTasksAndBatches");
        var yesText = Translator.GetText("Yes");
        var noText = Translator.GetText("No");

        var returnValue = await DisplayAlert(title, messageText, yesText, noText);

        // No permission check runs on this path; only the user's yes starts the overwrite command.
        if(returnValue)
        {
            await VM.ForceFullDownloadAndOverwriteCommand.ExecuteAsync();
        }
    }
}
