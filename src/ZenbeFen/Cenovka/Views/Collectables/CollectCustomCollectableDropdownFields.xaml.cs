/*
 * A StackLayout whose contents come entirely from its compiled XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectCustomCollectableDropdownFields : StackLayout
{
  public CollectCustomCollectableDropdownFields()
  {
    // Without this call the layout stays empty.
    InitializeComponent();
  }
}
