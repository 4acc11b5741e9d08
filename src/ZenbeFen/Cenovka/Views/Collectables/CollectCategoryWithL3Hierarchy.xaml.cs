/*
 * A Grid whose layout comes from its paired XAML markup, compiled at build time; its constructor
 * only loads that markup.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;

namespace Cenovka.Views.Collectables {
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    public partial class CollectCategoryWithL3Hierarchy : global::Microsoft.Maui.Controls.Grid {
        
        public CollectCategoryWithL3Hierarchy() {
            // Builds the child views declared in the XAML; without this call the grid would show
            // nothing.
            InitializeComponent();
        }
    }
}
