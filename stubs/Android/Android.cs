// Stand-in for the Android bindings that the app's Android files use (no Android SDK or device can
// be had here). The device's network state is plain data that the phone, or a test, sets.
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>The device's system services that the app asks for: "connectivity" and "wifi".</summary>
        public object GetSystemService(string name) => name switch
        {
            "connectivity" => new ConnectivityManager(),
            "wifi" => new WifiManager(),
            _ => null,
        };
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400,
        SmallestScreenSize = 0x800, Density = 0x1000,
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Content.Context
    {
        /// <summary>The running application's context.</summary>
        public static Content.Context Context { get; private set; } = new Content.Context();

        protected Application(IntPtr handle, JniHandleOwnership ownership) => Context = this;

        public virtual void OnCreate() { }
    }

    public class Activity : Content.Context
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
    }

    /// <summary>What the system calls an activity's lifecycle through.</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
    }
}

namespace Android.Net
{
    public enum TransportType { Cellular = 0, Wifi = 1, Bluetooth = 2, Ethernet = 3 }

    /// <summary>A network of the device; the Wi-Fi IPv4 address is packed in an int, lowest byte first.</summary>
    public class Network
    {
        public Network(TransportType transport, int wifiIpAddress = 0)
        {
            Transport = transport;
            WifiIpAddress = wifiIpAddress;
        }

        public TransportType Transport { get; }
        public int WifiIpAddress { get; }

        /// <summary>The device's active network, or null when it has none.</summary>
        public static Network Active { get; set; }
    }

    public class NetworkCapabilities
    {
        private readonly Network _network;
        internal NetworkCapabilities(Network network) => _network = network;
        public bool HasTransport(TransportType transportType) => _network.Transport == transportType;
    }

    public class ConnectivityManager
    {
        public Network ActiveNetwork => Network.Active;
        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities(network);
    }
}

namespace Android.Net.Wifi
{
    public class WifiInfo
    {
        internal WifiInfo(int ipAddress) => IpAddress = ipAddress;
        public int IpAddress { get; }
    }

    public class WifiManager
    {
        public WifiInfo ConnectionInfo => new WifiInfo(Network.Active?.Transport == TransportType.Wifi ? Network.Active.WifiIpAddress : 0);
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant { }
}
