/*
 * Reports the device's current network connection as a shared NetworkConnectionType.
 */
using Cenovka.CrossStack.Shared;

namespace ZenbeFen.Services;

public interface INetworkConnectionInformation
{
    NetworkConnectionType GetCurrentConnectionType();
}
