/*
 * Asks Windows whether the machine is online, calling IsNetworkAlive and, for a LAN connection,
 * also InternetGetConnectedState. The live check runs inside HasChanged, which stores its result
 * in _curStatus, so a Record right after HasChanged keeps the value just compared.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviZo.NetMonitor
{
    internal class WindowsNetChecker : INetChecker
    {
        [DllImport("sensapi.dll", EntryPoint = "IsNetworkAlive")]
        private static extern bool IsNetworkAlive(out int connectionDescription);

        [DllImport("winInet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(ref IntPtr dwFlag, int dwReserved);

        private const int LanNetworkConnectedFlag = 1;

        /// <summary>
        /// Both start false. Because NetMonitor's Start records false first, the first Update on an
        /// online machine reports a change and raises true.
        /// </summary>
        private bool _recordStatus = false;

        private bool _curStatus = false;

        public void Record()
        {
            _recordStatus = _curStatus;
        }

        public bool HasChanged()
        {
            return !(_recordStatus == GetCurrentNetwork());
        }

        public bool HasNetwork()
        {
            return _recordStatus;
        }

        private bool GetCurrentNetwork()
        {
            var state = IsNetworkAlive(out var netFlag);
            // Any other flag value keeps the answer from IsNetworkAlive alone.
            if (state && netFlag == LanNetworkConnectedFlag)
            {
                var pFlag = new IntPtr();
                state = InternetGetConnectedState(ref pFlag, 0);
            }

            _curStatus = state;
            return state;
        }
    }
}
