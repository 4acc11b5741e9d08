/*
 * Closes the page once its view model gets a filtering category. Each time the binding context
 * changes, the change handler moves from the previous view model to the new one, so only the
 * current one can close the page. Cancel removes the page from navigation, and tapping shows a
 * coming-soon notice.
 */
using System.ComponentModel;
using Cenovka.Utilities;
using Cenovka.ViewModels;
using dalvetec.shared.xapps;

namespace ZenbeFen.Views;

public partial class CategoryFilterSettingsPage : ContentPage
{
    /// <summary>
    /// Last view model whose PropertyChanged is hooked, kept so the next binding can unhook it.
    /// </summary>
    ViewModelBase _oldViewModel;
    
    public CategoryFilterSettingsPage()
    {
        InitializeComponent();
        
        // If BindingContext is null or another type, ViewModel is null and nothing gets hooked.
        BindViewModelPropertyChanged(ViewModel);
    }

    void BindViewModelPropertyChanged(ViewModelBase newViewModel)
    {
        if (_oldViewModel == newViewModel)
            return;

        if (_oldViewModel != null)
        {
            _oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        if (newViewModel != null)
        {
            // Removing first keeps the handler from being attached twice to the same instance.
            newViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            newViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        _oldViewModel = newViewModel;
    }
    
    public CategoryFilterSettingsViewModel ViewModel => BindingContext as CategoryFilterSettingsViewModel;


    private void CancelButton_OnClicked(object sender, EventArgs e)
    {
        // Cancel closes the page
        App.NavigationPage?.Navigation.RemovePage(this);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        
        BindViewModelPropertyChanged(ViewModel);
    }
    
    void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ViewModel.FilteringCategory))
        {
            // Setting the category back to null leaves the page open.
            if (ViewModel?.FilteringCategory != null)
            {
                // After the filtering category is set => close the page
                App.NavigationPage?.Navigation.PopAsync();
            }
        }
    }

    private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        await DevHelper.ComingSoon(this);
    }

    private async void CategoriesListView_OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        await DevHelper.ComingSoon(this);
    }
}
