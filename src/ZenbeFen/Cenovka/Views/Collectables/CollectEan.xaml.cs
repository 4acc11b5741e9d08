
/*
 * Compiled XAML StackLayout code-behind that reports and requests focus on its EAN entry.
 */
namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectEan : StackLayout
{
    public CollectEan()
	{
		InitializeComponent();
	}

    public bool IsCF_EAN_EntryFocused => CF_EAN_Entry.IsFocused;

    public void FocusCF_EAN_Entry()
    {
        // unfocus if already focused... to trigger focus event
        if (CF_EAN_Entry.IsFocused) CF_EAN_Entry.Unfocus();
        // Always runs, so focus is requested whether or not the entry was already focused.
        CF_EAN_Entry.Focus();
    }
}
