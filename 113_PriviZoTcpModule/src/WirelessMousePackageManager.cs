using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PriviZo.TcpModule
{
    /// <summary>
    /// Keeps the actions the laser page-turner (a wireless mouse on the phone) sends, in the order they came, for the
    /// player to take.
    /// </summary>
    public class WirelessMousePackageManager
    {
        private static readonly object locker = new object();
        private static WirelessMousePackageManager _instance;

        public static WirelessMousePackageManager Instance
        {
            get
            {
                lock (locker)
                {
                    if (_instance == null)
                    {
                        _instance = new WirelessMousePackageManager();
                    }
                    return _instance;
                }
            }
        }

        public readonly Queue<JObject> Packages = new Queue<JObject>();

        /// <summary>
        /// Parses an action's JSON and queues it.
        /// </summary>
        public JObject CreatePackage(string content)
        {
            JObject package = JObject.Parse(content);
            lock (Packages)
            {
                Packages.Enqueue(package);
            }
            return package;
        }
    }
}
