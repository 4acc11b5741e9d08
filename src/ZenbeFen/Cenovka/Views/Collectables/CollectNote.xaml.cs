namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectNote : StackLayout
{
    /// <summary>
    /// The note editor with its length counter; the whole control shows only while CollectNote is true.
    /// </summary>
    public CollectNote()
	{
		InitializeComponent();
	}
}
