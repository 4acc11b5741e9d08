/*
 * Menu page that gets its view model from a resolver, sets a translated title, and shows a
 * translated alert whenever the view model raises its logged-out warning event.
 */
using Cenovka.ViewModels;
using mikonboard.shared.xapps;
using Microsoft.Maui.Controls;
using System;
using Utilities = Cenovka.Utilities;

namespace ZenbeFen.Views;

public partial class MenuPage : ContentPage
{
    /// <summary>
    /// Yields null whenever BindingContext is not a MenuPageViewModel.
    /// </summary>
    public MenuPageViewModel VM => BindingContext as MenuPageViewModel;

    public MenuPage()
    {
        InitializeComponent();

        string title = Cenovka.Utilities.Translator.GetText("Menu");

        // VM reads BindingContext, so this assignment must come before the event subscription
        // below.
        BindingContext = XAppsServiceLocator.ViewModelResolver.ResolveForView<MenuPage>();

        VM.UserLoggedOutWarning += VM_UserLoggedOutWarning;

        Title = title;
    }

    private async void VM_UserLoggedOutWarning(object sender, EventArgs e)
    {
        await DisplayAlert(Cenovka.Utilities.Translator.GetText("UserLoginNeededTitle"), Cenovka.Utilities.Translator.GetText("UserLoginNeededMessage"), Cenovka.Utilities.Translator.GetText("Ok"));
    }
}
