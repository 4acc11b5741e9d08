namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectCountryOfOriginFreeText : StackLayout
{
    /// <summary>
    /// The "other" caption shows only when the dropdown is collected as well.
    /// </summary>
    public CollectCountryOfOriginFreeText()
	{
		InitializeComponent();
	}
}
