/*
 * Code-behind for a MAUI StackLayout whose child views are declared in compiled XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectCustomCollectableFreeTextFields : StackLayout
{

   public CollectCustomCollectableFreeTextFields()
   {
      // Builds the XAML-declared children, so they exist once construction finishes.
      InitializeComponent();
   }

}
