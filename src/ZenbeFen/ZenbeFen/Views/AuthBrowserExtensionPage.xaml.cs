/*
 * Hosts an authentication flow and lets its view model close the page. When the binding context
 * changes, the page moves its RequestClosingPage subscription to the new view model, and each
 * request pops the app's navigation page. On first appearance it starts the view model's auth
 * flow.
 */
using Cenovka.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace ZenbeFen.Views;

public partial class AuthBrowserExtensionPage : ContentPage
{
    /// <summary>
    /// Only HasValue is checked, so the flow starts once per page instance, however often the page
    /// reappears.
    /// </summary>
    private DateTimeOffset? _authFlowWasActived;

    private AuthFlowViewModelBase? _oldVM;


    private AuthFlowViewModelBase? VM => BindingContext as AuthFlowViewModelBase;

    public AuthBrowserExtensionPage()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Detaching from the replaced view model stops it from closing this page.
        if (_oldVM != null)
        {
            _oldVM.RequestClosingPage -= ViewModel_RequestClosingPageAsync;
        }

        if (VM != null)
        {
            VM.RequestClosingPage -= ViewModel_RequestClosingPageAsync; // prevent duplicate subscription
            VM.RequestClosingPage += ViewModel_RequestClosingPageAsync;
        }

        _oldVM = VM;
    }

    /// <summary>
    /// Handler pro ViewModel, aby si mohla vyzadat uzavreni teto strany
    /// </summary>
    private async void ViewModel_RequestClosingPageAsync(object sender, EventArgs e)
    {
        try
        {
            // With no navigation page, the close request is silently ignored.
            if (App.NavigationPage != null)
                await App.NavigationPage.PopAsync();
        }
        catch (Exception exc)
        {
            // The handler is async void, so exceptions are reported here rather than rethrown.
            Crashes.TrackError(exc);
        }
    }




    int OnAppearingCnt = 0;
    /// <summary>
    /// Pri apearingu stranky (prechod na tuhle stranku) se
    /// pri prvnim zobrazeni spusti auth flow
    /// </summary>
    protected override async void OnAppearing()
    {
        OnAppearingCnt++;

        if (VM == null)
        {
            Crashes.TrackError(new NullReferenceException("ExtensionPage - VM is null"));
            return;
        }

        if (!_authFlowWasActived.HasValue)
        {
            VM.SetStatusMessageAndClearErrors("Loading Auth...");

            // Setting this before the await keeps an overlapping OnAppearing from starting a
            // second flow.
            _authFlowWasActived = DateTimeOffset.Now;

            await VM.StartAuthtFlowAsync();
        }


        // This runs only after the flow completes, and not at all when VM is null.
        base.OnAppearing();
    }

}
