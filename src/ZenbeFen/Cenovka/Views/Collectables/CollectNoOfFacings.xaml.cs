/*
 * Compiled XAML stack layout whose code-behind can force focus onto its NoOfFacings element.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectNoOfFacings : StackLayout
{
    public CollectNoOfFacings()
    {
        this.InitializeComponent();
    }

    public void FocusNoOfFacings()
    {
        // Unfocusing first makes Focus take effect even if the element already has focus.
        if (NoOfFacings.IsFocused)
        {
            NoOfFacings.Unfocus();
        }
        NoOfFacings.Focus();
    }
}
