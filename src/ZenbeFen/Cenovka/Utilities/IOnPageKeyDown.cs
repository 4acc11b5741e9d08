using Android.Views;

namespace Cenovka.Utilities;

/// <summary>
/// A page that gets the hardware key presses first.
/// </summary>
public interface IOnPageKeyDown
{
    /// <summary>
    /// Returns true when the page consumed the key.
    /// </summary>
    bool OnPageKeyDown(Keycode keyCode, KeyEvent e);
}
