/*
 * Compiled XAML StackLayout code-behind whose constructor only loads the markup and adds no
 * behavior.
 */
namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectIsPromoMaterialAvailableAtPOS : StackLayout
{
	public CollectIsPromoMaterialAvailableAtPOS()
	{
		InitializeComponent();
	}
}
