using System;
using System.Diagnostics;
using System.IO;

namespace CEF
{
    /// <summary>
    /// The node "package" server the course pages talk to: node.exe in the package folder run on its pkg
    /// folder. It is started at Init when DefaultStartPackageNodeServer is set, started again when found
    /// stopped by a keep-alive check, and closed with the plug-in, unless it is an outside dependency
    /// (external_dependency_node), which only ForceCloseNode closes.
    /// </summary>
    internal static class KitProcessHandler
    {
        private static Process _node;

        public static bool DefaultStartPackageNodeServer { get; set; }

        public static bool external_dependency_node { get; set; }

        public static bool Start(string packageDir)
        {
            if (string.IsNullOrEmpty(packageDir))
            {
                return false;
            }
            var exe = Path.Combine(packageDir, "node.exe");
            if (!File.Exists(exe))
            {
                LogUtil.Info("KitProcessHandler no node at " + exe);
                return false;
            }
            try
            {
                var info = new ProcessStartInfo(exe, "pkg")
                {
                    WorkingDirectory = packageDir,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                _node = Process.Start(info);
                LogUtil.Info("KitProcessHandler started node, pid: " + _node.Id);
                return true;
            }
            catch (Exception e)
            {
                LogUtil.Info("KitProcessHandler start failed: " + e.Message);
                return false;
            }
        }

        public static void CheckNodeKeepLive(string packageDir)
        {
            if (external_dependency_node || IsRunning())
            {
                return;
            }
            Start(packageDir);
        }

        public static void Close()
        {
            if (!external_dependency_node)
            {
                ForceCloseNode();
            }
        }

        public static void ForceCloseNode()
        {
            if (IsRunning())
            {
                _node.Kill();
                _node.WaitForExit(1000);
            }
            _node = null;
        }

        private static bool IsRunning()
        {
            try
            {
                return _node != null && !_node.HasExited;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
