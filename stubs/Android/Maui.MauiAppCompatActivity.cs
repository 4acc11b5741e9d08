// Stand-in for the Android-only part of .NET MAUI (Microsoft.Maui.MauiAppCompatActivity): the
// activity that hosts the app's window. Written for the app's main activity to derive from; the
// one who runs the program creates the window.
namespace Microsoft.Maui
{
    public class MauiAppCompatActivity : global::Android.App.Activity
    {
        internal static MauiAppCompatActivity? Current { get; private set; }

        protected override void OnCreate(global::Android.OS.Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Current = this;
        }
    }
}
