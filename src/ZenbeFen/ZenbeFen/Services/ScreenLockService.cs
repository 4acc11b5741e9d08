/*
 * Switches the device's keep-screen-on flag, assigning it directly on the main thread and
 * otherwise queuing the assignment there.
 */
using Cenovka.CrossStack.Shared;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using mikonboard.shared.Helpers;

namespace ZenbeFen.Services
{
    public class ScreenLockService : IScreenLockService
    {
        public void DisableKeepScreenOn()
        {
            if (MainThread.IsMainThread)
                DeviceDisplay.KeepScreenOn = false;
            else
                MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = false);
        }

        public void EnableKeepScreenOn()
        {
            if (MainThread.IsMainThread)
                DeviceDisplay.KeepScreenOn = true;
            else
                MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = true);
        }
    }
}
