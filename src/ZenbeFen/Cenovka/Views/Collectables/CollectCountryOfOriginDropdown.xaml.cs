namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectCountryOfOriginDropdown : StackLayout
{
    /// <summary>
    /// Label and picker show only while CollectCountryOfOriginDropdown is true on the inherited binding context.
    /// </summary>
    public CollectCountryOfOriginDropdown()
	{
		InitializeComponent();
	}
}
