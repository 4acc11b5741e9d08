// Stand-in for the Android API (Android.Graphics, Android.Graphics.Drawables), written from the
// app's callers: CustomSearchBarRenderer (Color.Gray, PorterDuff.Mode.Multiply compared with null,
// new PorterDuffColorFilter(Color, PorterDuff.Mode), View.Background.SetColorFilter). Nothing is
// drawn here.
namespace Android.Graphics
{
    public readonly struct Color
    {
        private readonly uint argb;

        private Color(uint argb)
        {
            this.argb = argb;
        }

        public static Color Gray => new Color(0xFF888888);
    }

    public class PorterDuff
    {
        /// <summary>How a colour filter is blended (a reference type, as callers compare it with null).</summary>
        public sealed class Mode
        {
            private Mode()
            {
            }

            public static Mode Multiply { get; } = new Mode();
        }
    }

    public class ColorFilter
    {
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>Something a view draws (its background).</summary>
    public class Drawable
    {
        /// <summary>Tints the drawable; nothing is drawn here, so there is nothing to tint.</summary>
        public void SetColorFilter(ColorFilter? colorFilter)
        {
        }
    }
}
