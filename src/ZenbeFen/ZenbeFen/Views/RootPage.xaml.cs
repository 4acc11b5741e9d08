namespace ZenbeFen.Views;

/// <summary>
/// The app's main page: App sets the menu as Flyout and the navigation page as Detail, and opens
/// or closes the menu through IsPresented.
/// </summary>
public partial class RootPage : FlyoutPage
{
    public RootPage()
    {
        InitializeComponent();
    }
}
