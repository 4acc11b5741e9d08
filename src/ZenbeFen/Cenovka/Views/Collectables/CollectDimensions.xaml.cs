/*
 * Code-behind for a StackLayout whose XAML is compiled at build time.
 */
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectDimensions : StackLayout
{
    public CollectDimensions()
    {
        // Creates the child views declared in the paired XAML; they exist only after this call.
        InitializeComponent();
    }
}
