using Android.Net.Wifi;

namespace ZenbeFen.Platforms.Android
{
    /// <summary>
    /// Gives access to the system Wi-Fi manager.
    /// </summary>
    public interface IWifiManagerAccessor
    {
        /// <summary>
        /// Null when the Wi-Fi service is not available.
        /// </summary>
        WifiManager? GetWifiManager();
    }
}
