using System;
using System.IO;
using System.Threading;
using PriviZo.Network;
using PriviZo.Network.Login;
using UnityEngine;

namespace Tests.PriviZoNetwork
{
    /// <summary>
    /// The UC sign-in of the tests: a local HTTPS peer that the UC host settings (HelperNetUrl.ini) point at.
    /// </summary>
    public static class UcPeer
    {
        private static LocalPeer peer;

        /// <summary>
        /// The peer with no handler set, and LoginModule on the default (0.93, production) UC host, which is the peer.
        /// </summary>
        public static LocalPeer Start()
        {
            if (peer == null)
            {
                peer = new LocalPeer(true);
                string ini = Path.Combine(Path.GetTempPath(), "HelperNetUrl-" + Guid.NewGuid().ToString("N") + ".ini");
                File.WriteAllText(ini, "UC_Host093|127.0.0.1:" + peer.Port + "\nV_PROD|https://127.0.0.1:" + peer.Port + "\n");
                UrlManager.ContentConfigPath = ini;
            }
            LocalPeer.Trust();
            LoginModule.Instance.SetUCHost();
            peer.Handler = null;
            return peer;
        }

        public static Tuple<int, string> Reply(int status, string body)
        {
            return Tuple.Create(status, body);
        }

        /// <summary>
        /// Runs frames until done gives true (20 s at most).
        /// </summary>
        public static void RunFramesUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
            {
                PlayerLoopHost.RunFrame();
                Thread.Sleep(2);
            }
        }
    }
}
