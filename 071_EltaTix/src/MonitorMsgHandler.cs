/*
 * Declares the user32 entry points and sequential structs used to list monitors. It also defines
 * ScreenInfo, the plain record that MainMonitorCheck fills for each monitor and that
 * MonitorSetControl stores and copies.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;


namespace EltaTix
{
    public class MonitorMsgHandler
    {
        #region 获取当前系统环境的可见屏幕信息
        /// <summary>
        /// Signature of the per-monitor callback passed to EnumDisplayMonitors. Its return value
        /// tells user32 whether to keep enumerating.
        /// </summary>
        public delegate int OnDeleMonitorEnumProc(IntPtr hMonitor, int hdcMonitor, RECT lprcMonitor, int dwData);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetSystemMetrics(int nIndex);

        [DllImport("user32.dll")]
        public static extern int EnumDisplayMonitors(int hdc, int lprcClip, OnDeleMonitorEnumProc lpfnEnum, int dwData);
        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, out MONITORINFOEX lpmi);
        /// <summary>
        /// Laid out sequentially to match the native structure. Win32 expects cbSize to hold the
        /// structure size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        #endregion
        public class ScreenInfo
        {
            /// <summary>
            /// Monitor handle from enumeration. It serves as the identity when primary monitors are
            /// compared and displays are looked up.
            /// </summary>
            public IntPtr windowHdc;
            public bool isMainScreen;
            public int screenWidth;
            public int screenHeight;
            public int screenLeft;
            public int screenTop;
            /// <summary>
            /// Field-by-field copy, so entries stored per window are separate objects from those in
            /// the display list.
            /// </summary>
            public ScreenInfo Clone()
            {
                ScreenInfo clone = new ScreenInfo();
                clone.windowHdc = this.windowHdc;
                clone.isMainScreen = this.isMainScreen;
                clone.screenWidth = this.screenWidth;
                clone.screenHeight = this.screenHeight;
                clone.screenLeft = this.screenLeft;
                clone.screenTop = this.screenTop;
                return clone;
            }
        }
    }
}
