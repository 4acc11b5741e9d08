// Stand-in for the Android API (Android.Net, Android.Net.Wifi), written from the app's callers:
// WebAuthenticationCallbackActivity (Intent.Data?.ToString()), MainApplication (`using Android.Net;`)
// and WifiLockService (WifiManager.CreateWifiLock, WifiLock.Acquire/Release, WifiMode.Full).
namespace Android.Net
{
    /// <summary>An address, as carried by an intent.</summary>
    public sealed class Uri
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        /// <summary>Makes a Uri from its text (how the one who starts an activity fills Intent.Data).</summary>
        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Net.Wifi
{
    public enum WifiMode
    {
        Full,
    }

    public class WifiManager
    {
        public WifiLock CreateWifiLock(WifiMode lockType, string tag) => new WifiLock();

        /// <summary>Keeps Wi-Fi on while held; here it records whether it is held.</summary>
        public class WifiLock
        {
            internal WifiLock()
            {
            }

            public bool IsHeld { get; private set; }

            public void Acquire() => IsHeld = true;

            public void Release() => IsHeld = false;
        }
    }
}
