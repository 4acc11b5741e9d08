using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

/// <summary>
/// Actual price, promo flag, regular price (while the item is on promo) and the optional price
/// validity dates.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectPricePanel1 : Grid
{
    public CollectPricePanel1()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Unfocusing first makes Focus() act even when the field already has focus.
    /// </summary>
    public void FocusEntryActualPrice()
    {
        if (EntryActualPrice.IsFocused)
        {
            EntryActualPrice.Unfocus();
        }

        EntryActualPrice.Focus();
    }

    /// <summary>
    /// Does nothing when the field lacks focus.
    /// </summary>
    public void UnfocusActualPrice()
    {
        if (EntryActualPrice.IsFocused)
        {
            EntryActualPrice.Unfocus();
        }
    }

    public void UnfocusRegularPrice()
    {
        if (EntryRegularPrice.IsFocused)
        {
            EntryRegularPrice.Unfocus();
        }
    }
}
