using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectProjectFacingType : StackLayout
{
    /// <summary>
    /// InitializeComponent loads the compiled XAML layout; constructing without it leaves an empty
    /// stack.
    /// </summary>
    public CollectProjectFacingType() => InitializeComponent();
}
