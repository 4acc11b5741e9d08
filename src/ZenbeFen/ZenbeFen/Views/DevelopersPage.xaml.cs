/*
 * A MAUI page that wraps the given ActiveBatchViewModel in a DevelopersViewModel, binds the result
 * as its context, and passes its button click to that view model's asynchronous command.
 */
using Cenovka.ViewModels;
using Microsoft.Maui.Controls.Xaml;
using dalvetec.shared;

namespace ZenbeFen.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DevelopersPage : ContentPage
{
    private readonly ActiveBatchViewModel _activeBatchViewModel = null;
    private readonly DevelopersViewModel _developersViewModel = null;
    public DevelopersPage()
    {
    }

    public DevelopersPage(ActiveBatchViewModel activeBatchViewModel)
    {
        InitializeComponent();
        this._activeBatchViewModel = activeBatchViewModel ;
        this._developersViewModel = new DevelopersViewModel(_activeBatchViewModel);
        // Set after InitializeComponent, so the controls the XAML builds resolve their bindings
        // against this view model.
        this.BindingContext = this._developersViewModel;
    }

    private async void GetAndCompleteExistedTasks_Clicked(object sender, EventArgs e)
    {
        // Awaiting here lets the command finish while the click handler returns to the UI.
        await this._developersViewModel.GetAndCompleteExistedTasks.ExecuteAsync();
    }
}
