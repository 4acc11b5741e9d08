/*
 * Compiled XAML stack layout whose code-behind only builds the XAML-defined content in its
 * constructor.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectNoOfLinearMetersOfShelf : StackLayout
{
    public CollectNoOfLinearMetersOfShelf()
    {
        this.InitializeComponent();
    }
}
