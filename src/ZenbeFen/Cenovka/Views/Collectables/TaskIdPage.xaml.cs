/*
 * A StackLayout whose child views are declared in XAML compiled at build time.
 */
namespace Cenovka.Views.Collectables;
[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class TaskIdPage : global::Microsoft.Maui.Controls.StackLayout
{
	public TaskIdPage()
	{
		// Builds the XAML-declared children; anything touching them must come after this call.
		InitializeComponent();
	}
}
