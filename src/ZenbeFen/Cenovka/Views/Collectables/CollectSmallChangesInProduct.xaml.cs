/*
 * StackLayout whose content is declared entirely in its XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectSmallChangesInProduct : StackLayout
{
    #region Properties

    #endregion

    #region Lifecycle

    public CollectSmallChangesInProduct()
        : base()
    {
        // Creates the XAML-declared children so they exist once construction ends.
        InitializeComponent();
    }

    #endregion
}
