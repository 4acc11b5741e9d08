// Stand-in for the Android API (Android.Widget), written from the app's callers:
// CustomPickerManager (EditText) and CustomSearchBarRenderer (ImageView.SetColorFilter, and the
// SearchView that SearchBarRenderer.Control is).
using Android.Graphics;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class EditText : View
    {
        public InputTypes InputType { get; set; }
    }

    public class ImageView : View
    {
        /// <summary>Tints the image; nothing is drawn here, so there is nothing to tint.</summary>
        public void SetColorFilter(Color color)
        {
        }
    }

    public class SearchView : View
    {
    }
}
