namespace Cenovka.CrossStack.Shared;

/// <summary>
/// Kind of the device's current connection; uploads of pictures over a slower connection are
/// allowed only when the batch says so.
/// </summary>
public enum NetworkConnectionType
{
    NoConnection,
    WifiOrEthernet,
    MobileOrOtherSlower
}
