/*
 * Wraps user32 calls to read the primary screen size and to find the window Unity renders into for
 * a given process id. FindWindowHandle resets the shared static hSearchWnd, then walks top-level
 * windows with EnumWindows, passing the pid as lParam. It returns whatever the callbacks stored.
 * For that process's windows, a built player matches a title equal to Application.productName;
 * otherwise child windows are searched, and in the editor a child titled with "GameView" is taken.
 * A callback that returns false stops its own enumeration.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
namespace EvvoTix.CefHelper
{
    internal class Win32Helper
    {
        [DllImport("user32.dll", EntryPoint = "EnumWindows")]
        private static extern Int32 EnumWindows(EnumWindowsProc ewp, System.IntPtr lParam);
        [DllImport("User32.dll", EntryPoint = "EnumChildWindows")]
        private static extern int EnumChildWindows(IntPtr WinHandle, EnumChildWindow ecw, IntPtr lParam);
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        private static extern UInt32 GetWindowThreadProcessId(IntPtr hWnd, ref  UInt32 lpdwProcessId);
        [DllImport("User32.dll", EntryPoint = "GetWindowText", CharSet = CharSet.Unicode)]
        static extern int GetWindowText(IntPtr WinHandle, StringBuilder Title, int size);
        //根據GetSystemMetrics()函數,可以獲得各種與系統有關的屬性值,其引用宏定義為
        /*
        SM_CXSCREEN		屏幕寬度
        SM_CYSCREEN		屏幕高度
        */
        public const int SM_CXSCREEN = 0;
        public const int SM_CYSCREEN = 1;
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        public static extern int GetSystemMetrics(int index);
        public static int GetSysWidth()
        {
            // Index 0 is SM_CXSCREEN, the primary display width in pixels. GetSysHeight uses
            // SM_CYSCREEN the same way.
            return GetSystemMetrics(0);
        }
        public static int GetSysHeight()
        {
            return GetSystemMetrics(1);
        }

        private static IntPtr hSearchWnd = IntPtr.Zero;
        public static IntPtr FindWindowHandle(UInt32 dwPid)
        {
            // The reset makes a failed search return IntPtr.Zero instead of the previous result.
            hSearchWnd = IntPtr.Zero;
            EnumWindows(new EnumWindowsProc(_EnumWindowsProc), new IntPtr(dwPid));
            return hSearchWnd;
        }
        private static bool _EnumWindowsProc(IntPtr hWnd, IntPtr lParam)
        {
            UInt32 dwProcessId = 0;
            GetWindowThreadProcessId(hWnd, ref dwProcessId);
            // Windows belonging to other processes are skipped. lParam holds the pid packed by
            // FindWindowHandle.
            if (((IntPtr)lParam).ToInt32() == dwProcessId)
            {
                StringBuilder sb = new StringBuilder();
                // The buffer holds 256 characters, so longer titles are truncated and cannot equal
                // a longer product name.
                sb.Length = 256;
                GetWindowText(hWnd, sb, 256);
                // A top-level title match is tried only in a built player. Otherwise, or when it
                // fails, the children are searched with the same pid.
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    if (sb.ToString().Equals(Application.productName))
                    {
                        hSearchWnd = hWnd;
                        // Returning false ends EnumWindows at the first matching top-level window.
                        return false;
                    }
                }

                EnumChildWindows(hWnd, new EnumChildWindow(_EnumChildProc), lParam);
            }
            return true;
        }
        private static bool _EnumChildProc(IntPtr hWnd, IntPtr lParam)
        {
            StringBuilder sb = new StringBuilder();
            sb.Length = 256;
            GetWindowText(hWnd, sb, 256);
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (sb.ToString().Equals(Application.productName))
                {
                    hSearchWnd = hWnd;
                    return false;
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // In the editor, a child window whose title contains "GameView" is taken as the
                // render target.
                if (sb.ToString().Contains("GameView"))
                {
                    hSearchWnd = hWnd;
                    return false;
                }
            }
            return true;
        }
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
        private delegate bool EnumChildWindow(IntPtr WindowHandle, IntPtr lParam);
    }
}
