using System.Net.NetworkInformation;

namespace PriviZo.TcpModule
{
    /// <summary>
    /// Whether the room server can be reached: some network connection is up.
    /// </summary>
    public static class NetworkConnTest
    {
        public static bool CheckServeStatus()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
