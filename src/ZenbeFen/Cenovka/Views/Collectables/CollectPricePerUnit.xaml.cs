using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectPricePerUnit : Grid
{
    /// <summary>
    /// Shows only while IsPricePerUnitVisible is true on the inherited binding context.
    /// </summary>
    public CollectPricePerUnit()
    {
        InitializeComponent();
    }
}
