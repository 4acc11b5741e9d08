/*
 * Code-behind for the project overview page. It resolves its view model by page type, refreshes
 * data each time the page appears and shows the view model's alert requests as dialogs. When the
 * build's preview-block flag is set, it shows a translated notice on appearing and on each item
 * tap, instead of opening the tapped auditor batch.
 */
using Cenovka.Utilities;
using Cenovka.ViewModels;
using Microsoft.Maui.Controls;
using dalvetec.shared.xapps;

namespace ZenbeFen.Views
{
    public partial class ProjectOverviewPage : ContentPage
    {
        public ProjectOverviewPage()
        {
            InitializeComponent();
            Title = XFormsBuildProperties.Current.ProjectOverviewTitle;

            // VM casts this with "as", so the resolver must return a ProjectOverviewViewModel or
            // the two subscriptions below get a null VM.
            BindingContext = XAppsServiceLocator.ViewModelResolver.ResolveForView(typeof(ProjectOverviewPage));
            Appearing += ProjectOverviewPage_Appearing;
            VM.DisplayAlertRequested += VM_DisplayAlertRequested;
            VM.PropertyChanged += VM_PropertyChanged;
        }

        private void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProjectOverviewViewModel.IsLoadingLocalData))
            {
            }
        }


        private ProjectOverviewViewModel VM => BindingContext as ProjectOverviewViewModel;

        private async void VM_DisplayAlertRequested(object sender, DisplayAlertRequestedEventArgs e)
        {
            var cenovkaText = Translator.GetText("Cenovka");
            var closeText = Translator.GetText("Close");
            // A null title falls back to the translated "Cenovka" text.
            await DisplayAlert(e.Title ?? cenovkaText, e.Message, closeText);
        }

        private async void ProjectOverviewPage_Appearing(object sender, System.EventArgs e)
        {
            await VM.CheckAndUpdateDataAsync();
        }

        /// <summary>
        /// Async void, so callers go on without waiting for the dialog to close.
        /// </summary>
        async void PreviewIsDisabledDialog()
        {
            var title = Translator.GetText("previewIsDisabledTitle");
            var messageText = Translator.GetText("previewIsDisabledText");
            var okText = Translator.GetText("Ok");
            await DisplayAlert(title, messageText, okText);
        }

        protected override void OnAppearing()
        {
            if (XFormsBuildProperties.Current.IsReleasePreviewBlockAlertEnabled)
            {
                // Not awaited: base.OnAppearing runs while the dialog is still open.
                PreviewIsDisabledDialog();
            }

            base.OnAppearing();
        }


        async void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on any other item type are ignored.
            if (e.Item is CollectableAuditorBatchBasicInfoViewModel fullItem)
            {
                if (XFormsBuildProperties.Current.IsReleasePreviewBlockAlertEnabled)
                {
                    PreviewIsDisabledDialog();
                }
                else
                {
                    await VM.OpenAuditorBatchCommand.ExecuteAsync(fullItem.Id);
                }
            }
        }
    }
}
