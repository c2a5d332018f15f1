/*
 * Checks that starting the net-monitor plugin reads its server list from the config under the data
 * path. A listener answering 503 is configured as the only url, and the monitor is then expected
 * to report no network.
 */
using System;
using System.IO;
using System.Net;
using PriviZo.NetMonitor;
using PriviZo.NetMonitorPlugin;
using Tests.NetMonitor;
using UnityEngine;
using Xunit;

namespace Tests.NetMonitorPlugin
{
    public class NetMonitorPluginTests
    {
        [Fact]
        public void ModuleStartPointsTheMonitorAtTheConfiguredServer()
        {
            string url;
            HttpListener server = NetMonitorTests.Serve(() => 503, out url);
            string dataPath = Application.dataPath;
            string folder = Path.Combine(Path.GetTempPath(), "netmonitor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "StreamingAssets/Config/NetMonitor"));
            File.WriteAllText(Path.Combine(folder, "StreamingAssets/Config/NetMonitor/HttpConfig.json"),
                "{\"Urls\": [\"" + url + "\"], \"DeltaTime\": 0.2}");
            try
            {
                // dataPath is changed only around Initialize and restored in finally, so the
                // config must be read during Initialize itself.
                Application.dataPath = folder;
                // As the module loader starts a module.
                new global::PriviZo.NetMonitorPlugin.NetMonitorPlugin().Initialize(null);
            }
            finally
            {
                Application.dataPath = dataPath;
                Directory.Delete(folder, true);
            }
            // With every check answered 503, HasNetwork turns false; frames run until it does, and
            // only then is the server stopped.
            NetMonitorTests.RunFramesUntil(() => !NetMonitorSingleton.Instance.HasNetwork);
            server.Stop();

            Assert.False(NetMonitorSingleton.Instance.HasNetwork);
        }
    }
}
