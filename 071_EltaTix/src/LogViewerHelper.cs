/*
 * Opens a separate log-viewer program located relative to the Unity data folder. If the viewer is
 * already running, it finds the viewer's window and sends it the log directory with WM_COPYDATA.
 * Otherwise it starts a new viewer with the directory as a command-line argument. The static
 * window-handle field is shared: StartLogViewer clears it, and the window-enumeration callbacks
 * fill it in. CloseLogViewer kills every process with the viewer's name.
 */
using System.Text;
using System.IO;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace EltaTix
{
    public class LogViewerHelper
    {
        static IntPtr existLogViewerWindowHandle = IntPtr.Zero;
        public static string GetLogViewerPath()
        {
            // "/.." climbs from the data folder to its parent, so the viewer sits in a LogViewer
            // folder beside it.
            return UnityEngine.Application.dataPath + "/../LogViewer/LogInfoDemo.exe";
        }
        public static bool CheckLogViewerExist()
        {
            return File.Exists(GetLogViewerPath());
        }

        public static void StartLogViewer()
        {
            string LogDir = LogHelper.GetLogDirectory();
            string LogViewerDir = LogViewerHelper.GetLogViewerPath();

            // Does nothing unless both the log directory and the viewer executable exist.
            if (Directory.Exists(LogDir) && CheckLogViewerExist())
            {
                try
                {
                    bool startNewLogViewer = true;
                    existLogViewerWindowHandle = IntPtr.Zero;

                    Process[] logViewProcess = Process.GetProcessesByName("LogInfoDemo");
                    if (logViewProcess != null)
                    {
                        if (logViewProcess.Length > 0)
                        {
                            existLogViewerWindowHandle = IntPtr.Zero;
                            // Only the first matching process is searched. Its Id travels as
                            // lParam so the callbacks can compare window owners.
                            WindowsAPI.EnumWindows(new WindowsAPI.EnumWindowsProc(DoEnumWindowsProc), new IntPtr(logViewProcess[0].Id));

                            if (existLogViewerWindowHandle != IntPtr.Zero)
                            {
                                WindowsAPI.SetFocus(existLogViewerWindowHandle);
                                // 5 is the Win32 SW_SHOW value.
                                WindowsAPI.ShowWindow(existLogViewerWindowHandle, 5);


                                // 序列化字符串到COPYDATASTRUCT中  
                                string msg = LogDir;
                                byte[] sarr = Encoding.UTF8.GetBytes(msg);
                                COPYDATASTRUCT cds;
                                cds = new COPYDATASTRUCT();
                                cds.dwData = (IntPtr)2023;
                                cds.cbData = sarr.Length;
                                // SendMessage returns only after the target has handled
                                // WM_COPYDATA, so the unmanaged buffer can be freed immediately
                                // afterwards.
                                cds.lpData = Marshal.AllocHGlobal(sarr.Length);
                                Marshal.Copy(sarr, 0, cds.lpData, sarr.Length);
                                //发送插件消息
                                WindowsAPI.SendMessage(existLogViewerWindowHandle, WindowsAPI.WM_COPYDATA, IntPtr.Zero, ref cds);
                                Marshal.FreeHGlobal(cds.lpData);


                                startNewLogViewer = false;
                            }
                        }
                    }
                    if (startNewLogViewer)
                    {
                        // The whole argument is quoted so a log directory containing spaces
                        // reaches the viewer as one argument.
                        string logPath = "\"" + "--user--data-dir=" + LogDir + "\"";
                        Process.Start(LogViewerDir, logPath);       //运行程序
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex, "");
                }
            }
        }

        public static void CloseLogViewer()
        {

            Process[] logViewProcess = Process.GetProcessesByName("LogInfoDemo");
            if (logViewProcess != null)
            {
                for (int i = 0; i < logViewProcess.Length; i++)
                {
                    Process p = logViewProcess[i];
                    p.Kill();
                }
            }

        }

        /// <summary>
        /// For top-level windows owned by the target process, compares the window title, not the
        /// class, with "LogDemoWnd". A match is stored and returns false, which stops EnumWindows.
        /// Otherwise the window's children are searched, and enumeration continues.
        /// </summary>
        private static bool DoEnumWindowsProc(IntPtr hWnd, IntPtr lParam)
        {
            long processId = 0;

            WindowsAPI.GetWindowThreadProcessId(hWnd, ref processId);

            if ((int)lParam == processId)
            {
                StringBuilder className = new StringBuilder();
                className.Length = 256;
                WindowsAPI.GetWindowText(hWnd, className, 256);

                if (className.ToString().Equals("LogDemoWnd"))
                {
                    existLogViewerWindowHandle = hWnd;

                    return false;
                }

                WindowsAPI.EnumChildWindows(hWnd, new WindowsAPI.EnumChildWindow(DoEnumChildWindowProc), lParam);
            }
            return true;
        }

        /// <summary>
        /// Same title test for child windows. Returning false on a match stops EnumChildWindows,
        /// but the outer enumeration still goes on.
        /// </summary>
        private static bool DoEnumChildWindowProc(IntPtr hWnd, IntPtr lParam)
        {
            bool ret = true;

            StringBuilder className = new StringBuilder();
            className.Length = 256;
            WindowsAPI.GetWindowText(hWnd, className, 256);

            if (className.ToString().Equals("LogDemoWnd"))
            {
                existLogViewerWindowHandle = hWnd;
                ret = false;
            }

            return ret;
        }
    }
}
