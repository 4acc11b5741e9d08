/*
 * Maps the platform's connectivity state to a three-way connection type: anything short of full
 * internet access is NoConnection, and Wi-Fi or Ethernet outrank cellular.
 */
using System.Linq;
using Cenovka.CrossStack.Shared;
using Microsoft.Maui.Networking;


namespace ZenbeFen.Services
{
    public class NetworkConnectionInformation : INetworkConnectionInformation
    {
        public NetworkConnectionType GetCurrentConnectionType()
        {
            var profiles = Connectivity.ConnectionProfiles;

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return NetworkConnectionType.NoConnection;

            var connectionProfiles = profiles.ToList();
            // A device with both Wi-Fi and cellular active reports WifiOrEthernet, because this
            // check runs first.
            if (connectionProfiles.Contains(ConnectionProfile.WiFi) || connectionProfiles.Contains(ConnectionProfile.Ethernet))
                return NetworkConnectionType.WifiOrEthernet;
            if (connectionProfiles.Contains(ConnectionProfile.Cellular))
                return NetworkConnectionType.MobileOrOtherSlower;
            // Internet access over only other profiles, such as Bluetooth or unknown, also reports
            // NoConnection.
            return NetworkConnectionType.NoConnection;
        }
    }
}
