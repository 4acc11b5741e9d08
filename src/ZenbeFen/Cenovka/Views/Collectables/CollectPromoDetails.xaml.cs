using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

/// <summary>
/// Up to three promo types, each with its X, Y and Z values and optional validity dates, then the
/// calculated promo price and the promo note.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectPromoDetails : StackLayout
{
    public CollectPromoDetails()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Unfocusing first makes Focus() act even when the dropdown already has focus.
    /// </summary>
    public void FocusPromoType2()
    {
        if (PromoType2Dropdown.IsFocused)
        {
            PromoType2Dropdown.Unfocus();
        }

        PromoType2Dropdown.Focus();
    }

    public void FocusPromoType3()
    {
        if (PromoType3Dropdown.IsFocused)
        {
            PromoType3Dropdown.Unfocus();
        }

        PromoType3Dropdown.Focus();
    }
}
