/*
 * StackLayout whose content comes entirely from its compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectSize : StackLayout
{
    #region Properties

    #endregion

    #region Lifecycle

    public CollectSize()
        : base()
    {
        // Builds the XAML-declared children; skipping it leaves the layout empty.
        InitializeComponent();
    }

    #endregion
}
