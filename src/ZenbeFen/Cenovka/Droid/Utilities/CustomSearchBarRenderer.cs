/*
 * Legacy search bar renderer that tints the native search icon and the search plate background
 * gray after the base renderer has set up the control. It finds both views through Android's
 * built-in ids, and any missing piece makes it return or skip without an error.
 */
using Android.Content;
using Android.Graphics;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;

namespace Cenovka.Droid.Utilities
{
    [Obsolete]
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        public CustomSearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.SearchBar> e)
        {
            base.OnElementChanged(e);

            // Sets the searchbar search icon color
            if (Context?.Resources == null)
                return;

            var searchViewIcon = Control?.FindViewById(Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null));
            // Only an ImageView is tinted; a missing view or a view of another type leaves the
            // icon unchanged.
            if (searchViewIcon is Android.Widget.ImageView magImage)
                magImage.SetColorFilter(Android.Graphics.Color.Gray);

            // Sets the searchbar border to gray
            if (PorterDuff.Mode.Multiply == null)
                return;

            var searchPlateView = Control?.FindViewById(Context.Resources.GetIdentifier("android:id/search_plate", null, null));

            if (searchPlateView == null)
                return;

            // Multiply blends gray into the existing background colors rather than painting over
            // them.
            searchPlateView.Background?.SetColorFilter(new PorterDuffColorFilter(Android.Graphics.Color.Gray, PorterDuff.Mode.Multiply));
        }
    }
}
