// Stand-in for the Android API (Android.Content, Android.Content.Res, Android.Content.PM), written
// from the app's callers: WebAuthenticationCallbackActivity and TaskViewModel (Intent),
// CustomSearchBarRenderer (Context.Resources.GetIdentifier), WifiManagerAccessor
// (GetSystemService(WifiService)), MainApplication and
// WebAuthenticationCallbackActivity (`using Android.Content.PM;` only).
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>A request to start an activity, with the address it is about.</summary>
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        /// <summary>The address the intent carries (for the sign-in callback, the redirect).</summary>
        public global::Android.Net.Uri? Data { get; set; }
    }

    /// <summary>What an application or activity is run in; here it only offers its resources.</summary>
    public abstract class Context
    {
        public const string WifiService = "wifi";

        private readonly global::Android.Net.Wifi.WifiManager _wifiManager = new();

        public Resources Resources { get; } = new Resources();

        /// <summary>The device's service of that name, or null when the device has none.</summary>
        public object? GetSystemService(string name) => name switch
        {
            WifiService => _wifiManager,
            _ => null,
        };
    }
}

namespace Android.Content.Res
{
    /// <summary>The application's resources; this program carries no Android resources.</summary>
    public sealed class Resources
    {
        /// <summary>Returns the identifier of the named resource, or 0 when there is no such resource (always, here).</summary>
        public int GetIdentifier(string name, string? defType, string? defPackage) => 0;
    }
}

namespace Android.Content.PM
{
    // Only imported by the callers; this keeps the namespace in existence.
    internal static class NamespaceMarker
    {
    }
}
