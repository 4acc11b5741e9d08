// Stand-in for the Android API (AndroidX.Activity, AndroidX.Core.Content, AndroidX.Lifecycle),
// written from the app's callers: BackPress (OnBackPressedCallback(bool), HandleOnBackPressed);
// MainApplication (`using AndroidX.Core.Content;`) and CustomPickerManager
// (`using AndroidX.Lifecycle;`) only import theirs.
namespace AndroidX.Activity
{
    /// <summary>Takes the back button while registered and enabled.</summary>
    public abstract class OnBackPressedCallback
    {
        protected OnBackPressedCallback(bool enabled)
        {
            Enabled = enabled;
        }

        /// <summary>Whether it takes back presses (the constructor's argument).</summary>
        public bool Enabled { get; }

        public abstract void HandleOnBackPressed();
    }
}

namespace AndroidX.Core.Content
{
    internal static class NamespaceMarker
    {
    }
}

namespace AndroidX.Lifecycle
{
    internal static class NamespaceMarker
    {
    }
}
