/*
 * Code-behind for a compiled XAML stack layout.
 */
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectPromoTypeFreeText : StackLayout
{
	public CollectPromoTypeFreeText()
	{
		// Builds the children declared in XAML; without this call the layout stays empty.
		InitializeComponent();
	}
}
