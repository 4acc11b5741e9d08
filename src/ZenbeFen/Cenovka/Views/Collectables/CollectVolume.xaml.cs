/*
 * A grid view holding a volume entry, with methods that move keyboard focus onto that entry or
 * take it away.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectVolume : Grid
{
    public CollectVolume()
    {
        InitializeComponent();
    }

    public void FocusVolumeField()
    {
        // An entry that already has focus is unfocused first, so the Focus call below starts from
        // an unfocused entry.
        if (EntryVolume.IsFocused)
        {
            EntryVolume.Unfocus();
        }
        
        EntryVolume.Focus();
    }
    
    internal void UnfocusVolumeField()
    {
        if (EntryVolume.IsFocused)
        {
            EntryVolume.Unfocus();
        }
    }
}
