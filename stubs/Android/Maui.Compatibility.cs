// Stand-in for the Android-only part of .NET MAUI
// (Microsoft.Maui.Controls.Compatibility.Platform.Android), written from the app's callers:
// CustomSearchBarRenderer (SearchBarRenderer(Context), OnElementChanged, Context, Control) and
// CustomPickerManager (IPickerRenderer.OnClick(), IPopupTrigger.ShowPopupOnFocus).
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android
{
    /// <summary>A picker's renderer: a click on its editor opens the picker.</summary>
    public interface IPickerRenderer
    {
        void OnClick();
    }

    /// <summary>Whether focusing the editor should open the popup.</summary>
    public interface IPopupTrigger
    {
        bool ShowPopupOnFocus { get; set; }
    }

    /// <summary>Shows a SearchBar as a native SearchView.</summary>
    public class SearchBarRenderer
    {
        public SearchBarRenderer(global::Android.Content.Context context)
        {
            Context = context;
        }

        public global::Android.Content.Context Context { get; }

        /// <summary>The native SearchView, made when the renderer first gets a SearchBar.</summary>
        public global::Android.Widget.SearchView? Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            if (e.NewElement != null && Control == null)
                Control = new global::Android.Widget.SearchView();
        }
    }
}
