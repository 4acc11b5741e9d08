namespace Cenovka.Utilities;

/// <summary>
/// Hardware events from the device, such as the scanner button.
/// </summary>
public interface IDeviceEventBus
{
    event EventHandler<EventArgs> ScannerButtonPressed;

    void RaiseScannerButtonPressed();
}
