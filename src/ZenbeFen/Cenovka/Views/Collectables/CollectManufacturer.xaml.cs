
/*
 * Code-behind for a compiled XAML StackLayout that only initializes its markup.
 */
namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectManufacturer : StackLayout
{
    public CollectManufacturer()
	{
		InitializeComponent();
	}
}
