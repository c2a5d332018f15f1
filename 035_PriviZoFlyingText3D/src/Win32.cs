/*
 * Finds the top-level window of the current process through user32 P/Invoke and caches it per
 * process id. GetMainHwnd first reuses a cached handle that IsWindow still accepts; otherwise it
 * runs EnumWindows with EnumWindowsProc. The callback stops at the first parentless window owned
 * by the process, stores it in the cache and clears the last error. GetMainHwnd treats a false
 * result with a last error of 0 as that early stop, reads the handle back from the cache, and
 * returns IntPtr.Zero when nothing was found. It calls user32.dll and kernel32.dll, so it works
 * only on Windows.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PriviZo.FlyingText3D
{
    internal class Win32
    {
        /// <summary>
        /// Keys are boxed uint process ids, so lookups must also use uint; a boxed int with the
        /// same value is a different key.
        /// </summary>
        private static Hashtable processWnd;

        static Win32()
        {
            processWnd = null;
            if (processWnd == null)
            {
                processWnd = new Hashtable();
            }
        }

        public static IntPtr GetMainHwnd()
        {
            IntPtr hwnd = IntPtr.Zero;
            uint currentProcessId = (uint)Process.GetCurrentProcess().Id;
            // A cached handle is reused only while IsWindow still accepts it; if that window has
            // closed since, a new enumeration runs.
            object cachedHwnd = processWnd[currentProcessId];
            if (cachedHwnd != null)
            {
                hwnd = (IntPtr)cachedHwnd;
                if ((hwnd != IntPtr.Zero) && IsWindow(hwnd))
                {
                    return hwnd;
                }
                hwnd = IntPtr.Zero;
            }
            // EnumWindows returns false both on failure and when the callback stops it early. The
            // callback sets the last error to 0 so the second case can be told apart.
            if (!EnumWindows(new WNDENUMPROC(Win32.EnumWindowsProc), currentProcessId))
            {
                if (Marshal.GetLastWin32Error() == 0)
                {
                    cachedHwnd = processWnd[currentProcessId];
                    if (cachedHwnd != null)
                    {
                        hwnd = (IntPtr)cachedHwnd;
                    }
                }
            }
            // When the enumeration visits every window without a match, EnumWindows returns true
            // and hwnd stays IntPtr.Zero.
            return hwnd;
        }

        private static bool EnumWindowsProc(IntPtr hwnd, uint lParam)
        {
            uint processId;
            // A window with no parent counts as top-level, and the first one whose owning process
            // id equals lParam is taken.
            if (GetParent(hwnd) == IntPtr.Zero)
            {
                processId = 0;
                GetWindowThreadProcessId(hwnd, ref processId);
                if (processId == lParam)
                {
                    processWnd[processId] = hwnd;
                    SetLastError(0);
                    // Returning false stops EnumWindows from visiting any more windows.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// SetLastError = true makes the marshaller save the thread's last error after the call,
        /// and Marshal.GetLastWin32Error reads that value in GetMainHwnd.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnumWindows", SetLastError = true)]
        public static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, uint lParam);
        [DllImport("user32.dll", EntryPoint = "GetParent", SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, ref uint lpdwProcessId);
        [DllImport("user32.dll", EntryPoint = "IsWindow")]
        public static extern bool IsWindow(IntPtr hWnd);
        [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
        public static extern void SetLastError(uint dwErrCode);

        /// <summary>
        /// Callback signature for EnumWindows; the process id travels as the lParam value.
        /// </summary>
        public delegate bool WNDENUMPROC(IntPtr hwnd, uint lParam);
    }
}
