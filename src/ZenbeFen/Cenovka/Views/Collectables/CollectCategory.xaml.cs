/*
 * A stack layout view whose contents come from its compiled XAML markup, built when constructed.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables {
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    public partial class CollectCategory : global::Microsoft.Maui.Controls.StackLayout {

        public CollectCategory() {
            // Builds the children declared in markup; without this call the layout stays empty.
            this.InitializeComponent();
        }
    }
}
