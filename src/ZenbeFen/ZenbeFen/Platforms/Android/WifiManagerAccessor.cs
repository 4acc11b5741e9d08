/*
 * Fetches Android's Wi-Fi system service through the running MAUI application; null when either is
 * missing.
 */
using Android.Content;
using Android.Net.Wifi;

namespace ZenbeFen.Platforms.Android
{
    public class WifiManagerAccessor : IWifiManagerAccessor
    {
        public WifiManager? GetWifiManager()
        {
            return Microsoft.Maui.MauiApplication.Current?.GetSystemService(Context.WifiService) as WifiManager;
        }
    }
}
