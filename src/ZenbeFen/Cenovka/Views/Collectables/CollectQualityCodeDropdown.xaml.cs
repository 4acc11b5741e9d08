/*
 * Code-behind for a second compiled XAML stack layout.
 */
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectQualityCodeDropdown : StackLayout
{
	public CollectQualityCodeDropdown()
	{
		// Builds the children declared in XAML, so it must run before they are used.
		InitializeComponent();
	}
}
