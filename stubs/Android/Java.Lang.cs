// Stand-in for the Android API (Java.Lang), written from the app's callers:
// CustomPickerManager (PickerListener : Java.Lang.Object, View.IOnClickListener).
namespace Java.Lang
{
    /// <summary>The base of objects handed to Android (such as listeners).</summary>
    public class Object
    {
    }
}
