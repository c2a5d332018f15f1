/*
 * Tracks Application.internetReachability directly, with no coroutine, comparing the recorded
 * value with the live one.
 */
using UnityEngine;

namespace PriviZo.NetMonitor
{
    internal class UnityNetChecker : INetChecker
    {
        private NetworkReachability _recodeNetwork;

        public void Record()
        {
            _recodeNetwork = GetCurrentNetwork();
        }

        public bool HasChanged()
        {
            // Comparing the whole enum means a switch between carrier data and local network
            // counts as a change, even while HasNetwork stays true.
            return !(_recodeNetwork == GetCurrentNetwork());
        }

        public bool HasNetwork()
        {
            return _recodeNetwork != NetworkReachability.NotReachable;
        }

        private NetworkReachability GetCurrentNetwork()
        {
            return Application.internetReachability;
        }
    }
}
