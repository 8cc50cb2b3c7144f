/*
 * Stand-in for the Plugin.Connectivity package: the device's network state, connected unless the
 * device (stubs/Android) is switched offline.
 */
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }
}
