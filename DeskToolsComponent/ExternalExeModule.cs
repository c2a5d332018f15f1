using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace DeskToolsComponent
{
    /// <summary>
    /// The desktop tools (an outside program under StreamingAssets/ThirdPlugins/DeskTools): the toolbar
    /// opens and closes it, and the editor's release quits it. Where the program is not shipped, opening
    /// it only says so.
    /// </summary>
    public class ExternalExeModule : MonoSingleton<ExternalExeModule>
    {
        private Process _process;

        private static string ExePath
        {
            get { return Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/DeskTools/DeskTools.exe"); }
        }

        public void OpenDesktopTool()
        {
            if (_process != null && !_process.HasExited)
            {
                return;
            }
            if (!File.Exists(ExePath))
            {
                LogHelper.Log("DeskTools not found: " + ExePath);
                return;
            }
            try
            {
                _process = Process.Start(ExePath);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        public void CloseDesktopTool()
        {
            if (_process != null)
            {
                try
                {
                    if (!_process.HasExited)
                    {
                        _process.Kill();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
                _process = null;
            }
        }

        public void Quit()
        {
            CloseDesktopTool();
        }
    }
}
