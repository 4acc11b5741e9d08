/*
 * Wraps one full-mode Wi-Fi lock, created at construction from the accessor's WifiManager;
 * EnableWifiLock acquires it and DisableWifiLock releases it. When no WifiManager is returned the
 * lock is null and both calls do nothing.
 */
using Android.Net.Wifi;
using ZenbeFen.Platforms.Android;
using ZenbeFen.Services;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;

namespace Cenovka.Droid.Services
{
    public class WifiLockService : IWifiLockService
    {
        private readonly WifiManager.WifiLock? _mWifiLock;

        public WifiLockService(IWifiManagerAccessor wifiManagerAccessor)
        {
            _mWifiLock = wifiManagerAccessor.GetWifiManager()?.CreateWifiLock(WifiMode.Full, "WifiLock");
        }

        /// <summary>
        /// Errors from Android, such as releasing a lock that is not held, are reported to App
        /// Center instead of being thrown.
        /// </summary>
        public void DisableWifiLock()
        {
            try
            {
                _mWifiLock?.Release();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(new InvalidOperationException("Unable to release wifi lock",  ex));
            }
        }

        public void EnableWifiLock()
        {
            try
            {
                _mWifiLock?.Acquire();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(new InvalidOperationException("Unable to acquire wifi lock", ex));
            }
        }
    }
}
