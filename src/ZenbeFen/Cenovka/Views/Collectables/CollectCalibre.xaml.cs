/*
 * StackLayout code-behind whose child views are defined in compiled XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectCalibre : StackLayout
    {
        public CollectCalibre()
        {
            // Builds the XAML-declared children; skipping this leaves the layout without them.
            InitializeComponent();
        }
    }
}
