// Stand-in for the Plugin.Connectivity plug-in, which no registry here serves: the machine's own
// network state, which a test may switch off.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        bool? isConnected;

        public bool IsConnected
        {
            get => isConnected ?? NetworkInterface.GetIsNetworkAvailable();
            set => isConnected = value;
        }
    }
}
