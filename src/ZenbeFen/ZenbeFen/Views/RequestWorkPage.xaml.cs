/*
 * Builds a MAUI page whose view model comes from a locator, hides the navigation back button while
 * the view model is busy, and shows alert dialogs the view model raises. The alert handler is
 * attached on appearing and detached on disappearing, so alerts show only while the page is
 * visible.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Cenovka.ViewModels;
using Cenovka.Utilities;
using mikonboard.shared.xapps;

namespace ZenbeFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RequestWorkPage
	{
        /// <summary>
        /// The constructor expects the resolver to return a RequestWorkViewModel, since it
        /// subscribes through this property at once.
        /// </summary>
        RequestWorkViewModel VM => BindingContext as RequestWorkViewModel;

        public RequestWorkPage()
        {
			InitializeComponent();
            BindingContext = XAppsServiceLocator.ViewModelResolver.ResolveForView(typeof(RequestWorkPage));
            VM.PropertyChanged += VM_PropertyChanged;
        }

        private void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VM.IsBusy))
            {
                NavigationPage.SetHasBackButton(this, !VM.IsBusy);
            }
        }

        async void VM_DisplayAlertRequested(object sender, DisplayAlertRequestedEventArgs e)
        {
            string unableToSynchronize = Translator.GetText("UnableToRequest");
            string close = Translator.GetText("Close");
            // A null title falls back to the translated default; the close label is translated
            // too.
            await DisplayAlert(e.Title ?? unableToSynchronize, e.Message, close);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (VM == null)
                throw new InvalidOperationException("ViewModel is not set to a valid object");

            // Removing first keeps a single subscription when the page appears repeatedly, so one
            // request never opens two dialogs.
            VM.DisplayAlertRequested -= VM_DisplayAlertRequested;
            VM.DisplayAlertRequested += VM_DisplayAlertRequested;
        }

        protected override void OnDisappearing()
        {
            VM.DisplayAlertRequested -= VM_DisplayAlertRequested;
            base.OnDisappearing();
        }
    }
}
