using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

/// <summary>
/// The regular price, or the actual price once the regular price is marked missing; only one of
/// the two fields shows at a time.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectPricePanel2 : Grid
{
    public CollectPricePanel2()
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

    public void FocusEntryRegularPrice()
    {
        if (EntryRegularPrice.IsFocused)
        {
            EntryRegularPrice.Unfocus();
        }

        EntryRegularPrice.Focus();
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
