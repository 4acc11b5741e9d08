namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectColour : StackLayout
{
    /// <summary>
    /// Label and entry show only while CollectColour is true on the inherited binding context.
    /// </summary>
    public CollectColour()
	{
		InitializeComponent();
	}
}
