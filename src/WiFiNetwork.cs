using Android.Content;
using Android.Net;
using Android.Net.Wifi;

using Application = Android.App.Application;

using System.Net;
using System.Threading.Tasks;

namespace DravoVo
{
    /// <summary>
    /// Reads the device's current Wi-Fi address as an http URL, or null when the active network is
    /// not Wi-Fi.
    /// </summary>
    class WiFiNetwork
    {
        public async Task<string> GetHotspotAddress()
        {
            // Get a reference to the connectivity manager - connectivity service needs to be enabled in manifest
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService("connectivity");
            const TransportType transportType = TransportType.Wifi;

            // Get the active network and see if it has the capabilities of being wifi on android.
            var activeNetwork = connectivityManager.ActiveNetwork;
            // Returns null when there is no active network, which the null check below treats as
            // not Wi-Fi.
            var networkCapabilities = connectivityManager.GetNetworkCapabilities(activeNetwork);
            bool isWifiEnabled = networkCapabilities != null && networkCapabilities.HasTransport(transportType);

            if (isWifiEnabled)
            {
                // Use the WifiManager's connection info to get the IP address on the wifi network.
                var wifiManager = (WifiManager)Application.Context.GetSystemService("wifi");
                // The Wi-Fi manager gives the address as an int, and IPAddress reads it as four
                // bytes, lowest byte first, matching how Android packs it.
                var wifiAddress = new IPAddress((uint)wifiManager.ConnectionInfo.IpAddress);
                return $"http://{wifiAddress}";
            }
            // Callers must handle null, which means no Wi-Fi transport.
            return null;
        }
    }
}
