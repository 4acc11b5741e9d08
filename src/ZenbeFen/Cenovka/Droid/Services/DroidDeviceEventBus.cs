/*
 * Android event bus: RaiseScannerButtonPressed notifies any ScannerButtonPressed subscribers and
 * does nothing when there are none.
 */
using Cenovka.Utilities;

namespace Cenovka.Droid.Services
{
    public class DroidDeviceEventBus: IDeviceEventBus
    {
        public event EventHandler<EventArgs> ScannerButtonPressed;

        public void RaiseScannerButtonPressed()
        {
            ScannerButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

}
