// Stand-in for the Android API (AndroidX.Activity, AndroidX.Core.Content, AndroidX.Lifecycle),
// written from the app's callers: BackPress (OnBackPressedCallback(bool), HandleOnBackPressed),
// MainActivity (OnBackPressedDispatcher.AddCallback);
// MainApplication (`using AndroidX.Core.Content;`) and CustomPickerManager
// (`using AndroidX.Lifecycle;`) only import theirs.
using System.Collections.Generic;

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

    /// <summary>Hands a back press to the last enabled callback added, as Android does.</summary>
    public sealed class OnBackPressedDispatcher
    {
        private readonly List<OnBackPressedCallback> _callbacks = new();

        public void AddCallback(OnBackPressedCallback onBackPressedCallback) => _callbacks.Add(onBackPressedCallback);

        public bool HasEnabledCallbacks() => _callbacks.Exists(c => c.Enabled);

        public void OnBackPressed() => _callbacks.FindLast(c => c.Enabled)?.HandleOnBackPressed();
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
