/*
 * Code-behind for a supervisor page that gets its view model from a service locator, sets a
 * translated title, and relays view-model events to alerts. The view model raises a PIN-error
 * event, which shows an error dialog. Bindings refresh on each appearance, and clearing old
 * batches needs confirmation first.
 */
using System;
using Cenovka.Utilities;
using Cenovka.ViewModels;
using mikonboard.shared.xapps;
using Microsoft.Maui.Controls;

namespace ZenbeFen.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SupervisorModePage : ContentPage
{
    /// <summary>
    /// Null whenever the binding context isn't a SupervisorModeViewModel, hence the
    /// null-conditional calls below.
    /// </summary>
    SupervisorModeViewModel VM => BindingContext as SupervisorModeViewModel;

    public SupervisorModePage()
    {
        InitializeComponent();

        // Must come before the event subscription, because VM reads BindingContext.
        BindingContext = XAppsServiceLocator.ViewModelResolver.ResolveForView<SupervisorModePage>();

        var titleText = Translator.GetText("SupervisorMode");
        Title = titleText;

        VM.SupervisorPinError += VM_SupervisorPinError;
        
        Appearing += SupervisorModePage_Appearing;
    }

    private void SupervisorModePage_Appearing(object sender, EventArgs e)
    {
        VM?.RefreshBindings();
    }

    async void VM_SupervisorPinError(object sender, EventArgs e)
    {
        var title = Translator.GetText("Error");
        var messageText = Translator.GetText("SorryThisPinIsIncorrect");
        var closeText = Translator.GetText("Close");
        await DisplayAlert(title, messageText, closeText);
    }

    async void ClearOldBatches_Clicked(object sender, EventArgs e)
    {
        var title = Translator.GetText("Warning: Data deletion");
        var messageText = Translator.GetText("AreYouSureYouWantToClearStaleData");
        var closeText = Translator.GetText("No");
        var yesText = Translator.GetText("Yes");
        // The two-button DisplayAlert returns true only when the first button ("Yes") is tapped,
        // so "No" or dismissal deletes nothing.
        var accept = await DisplayAlert(title, messageText, yesText, closeText);
        if (accept)
        {
            VM?.ClearOldBatches();
        }
    }
}
