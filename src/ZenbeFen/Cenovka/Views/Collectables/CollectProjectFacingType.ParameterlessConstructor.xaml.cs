using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

public partial class CollectProjectFacingType : StackLayout
{
    /// <summary>
    /// InitializeComponent builds the layout in code; constructing without it leaves an empty
    /// stack.
    /// </summary>
    public CollectProjectFacingType() => InitializeComponent();
}
