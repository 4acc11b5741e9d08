
/*
 * Code-behind for a compiled XAML StackLayout with no logic beyond loading its markup.
 */
namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectFlavour : StackLayout
{
    public CollectFlavour()
	{
		InitializeComponent();
	}
}
