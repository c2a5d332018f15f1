/*
 * Declares the user32, kernel32 and shell32 entry points the editor calls and wraps a few of them
 * so callers pass plain managed values. The wrappers read the current style before writing it and
 * clamp the alpha they pass. They find a process's window by enumerating top-level windows. For a
 * WM_COPYDATA message they allocate and free the unmanaged buffer around one synchronous send.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The editor's Win32 calls (user32, kernel32, shell32): its window, the single-instance mutex, drives and
/// the folder dialog, with the few helpers built on them. The code calls them behind its own platform checks.
/// </summary>
public static class WindowsAPI
{
    public const int GWL_STYLE = -16;
    public const int GWL_EXSTYLE = -20;
    public const int SW_HIDE = 0;
    public const int SWP_NOSIZE = 0x0001;
    public const int SWP_NOMOVE = 0x0002;
    public const int WM_COPYDATA = 0x004A;
    public const int IDC_ARROW = 32512;
    /// <summary>
    /// Private, so only SetWndTransparency uses these two: the layered style bit and the flag that
    /// makes SetLayeredWindowAttributes apply the alpha.
    /// </summary>
    private const int WS_EX_LAYERED = 0x00080000;
    private const int LWA_ALPHA = 0x2;

    public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    public delegate bool EnumChildWindow(IntPtr hWnd, IntPtr lParam);

    [DllImport("kernel32", CharSet = CharSet.Unicode)]
    public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);

    [DllImport("kernel32")]
    public static extern bool ReleaseMutex(IntPtr hMutex);

    [DllImport("kernel32")]
    public static extern bool CloseHandle(IntPtr hObject);

    [DllImport("kernel32")]
    public static extern uint GetLastError();

    [DllImport("kernel32", CharSet = CharSet.Unicode)]
    public static extern uint GetDriveType(string lpRootPathName);

    [DllImport("kernel32", CharSet = CharSet.Unicode)]
    public static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

    [DllImport("user32")]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32")]
    public static extern bool IsWindowVisible(IntPtr hWnd);

    [DllImport("user32")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32")]
    public static extern IntPtr SetFocus(IntPtr hWnd);

    [DllImport("user32")]
    public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

    /// <summary>
    /// Kept private behind the int overload below, which turns the insert-after value into the
    /// handle form the native call takes.
    /// </summary>
    [DllImport("user32", EntryPoint = "SetWindowPos")]
    private static extern bool SetWindowPosNative(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int uFlags);

    /// <summary>
    /// hWndInsertAfter as the code gives it: 0 top, -1 topmost, -2 not topmost.
    /// </summary>
    public static bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int uFlags)
    {
        return SetWindowPosNative(hWnd, new IntPtr(hWndInsertAfter), x, y, cx, cy, uFlags);
    }

    [DllImport("user32")]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32")]
    private static extern bool SetLayeredWindowAttributes(IntPtr hWnd, uint crKey, byte bAlpha, uint dwFlags);

    [DllImport("user32")]
    public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

    [DllImport("user32")]
    public static extern bool EnumChildWindows(IntPtr hWndParent, EnumChildWindow lpEnumFunc, IntPtr lParam);

    [DllImport("user32")]
    public static extern int GetWindowThreadProcessId(IntPtr hWnd, ref long lpdwProcessId);

    [DllImport("user32", CharSet = CharSet.Unicode)]
    public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    [DllImport("user32")]
    public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

    [DllImport("shell32", CharSet = CharSet.Auto)]
    public static extern IntPtr SHBrowseForFolder(ref BrowseInfo lpbi);

    [DllImport("shell32", CharSet = CharSet.Auto)]
    public static extern int SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

    /// <summary>
    /// The long is cut to int before it reaches SetWindowLong, so only its low 32 bits are written.
    /// </summary>
    public static void SetWindowStyle(IntPtr hWnd, int nIndex, long style)
    {
        SetWindowLong(hWnd, nIndex, (int)style);
    }

    /// <summary>
    /// Makes the window layered with the given opacity (0 to 255), or takes the layering off.
    /// </summary>
    public static void SetWndTransparency(IntPtr hWnd, int alpha, bool transparent)
    {
        // The current extended style is read first so that only the layered bit changes and every
        // other bit is written back as it was.
        int exStyle = GetWindowLong(hWnd, GWL_EXSTYLE);
        if (transparent)
        {
            SetWindowLong(hWnd, GWL_EXSTYLE, exStyle | WS_EX_LAYERED);
            // alpha is clamped to a byte: 300 becomes 255, -5 becomes 0; with only LWA_ALPHA set,
            // the colour key 0 takes no part.
            SetLayeredWindowAttributes(hWnd, 0, (byte)Math.Max(0, Math.Min(255, alpha)), LWA_ALPHA);
        }
        else
        {
            SetWindowLong(hWnd, GWL_EXSTYLE, exStyle & ~WS_EX_LAYERED);
        }
    }

    /// <summary>
    /// The main window of a process: the handle given when there is one, else the process's top-level window
    /// titled with the product's name, else its first visible one. The callback gets 0 and the window, or -1
    /// and no window.
    /// </summary>
    public static void FindWindowHandler(string title, int processId, IntPtr hint, Action<int, IntPtr> callback)
    {
        IntPtr found = hint;
        // A non-zero hint is passed back as it is, without any enumeration.
        if (found == IntPtr.Zero)
        {
            IntPtr firstVisible = IntPtr.Zero;
            EnumWindows((hWnd, lParam) =>
            {
                long pid = 0;
                GetWindowThreadProcessId(hWnd, ref pid);
                // Windows of other processes are skipped; returning true keeps the enumeration
                // going.
                if (pid != processId)
                {
                    return true;
                }
                // At most 255 characters of the title are read, and the match with title is exact.
                var text = new StringBuilder(256);
                GetWindowText(hWnd, text, text.Capacity);
                if (text.ToString() == title)
                {
                    found = hWnd;
                    // Returning false ends EnumWindows at the first exact title match.
                    return false;
                }
                // The first visible window of the process is remembered as a fallback while the
                // search goes on.
                if (firstVisible == IntPtr.Zero && IsWindowVisible(hWnd))
                {
                    firstVisible = hWnd;
                }
                return true;
            }, IntPtr.Zero);
            if (found == IntPtr.Zero)
            {
                found = firstVisible;
            }
        }
        if (callback != null)
        {
            callback(found != IntPtr.Zero ? 0 : -1, found);
        }
    }

    /// <summary>
    /// Sends text (UTF-8) to a window as WM_COPYDATA with the message id.
    /// </summary>
    public static void SendCopyDataMsg(IntPtr hWnd, WindowsEvent id, string msg)
    {
        // A null message is sent as an empty one.
        byte[] bytes = Encoding.UTF8.GetBytes(msg ?? string.Empty);
        var cds = new COPYDATASTRUCT
        {
            dwData = new IntPtr((int)id),
            cbData = bytes.Length,
            lpData = Marshal.AllocHGlobal(Math.Max(1, bytes.Length))
        };
        try
        {
            Marshal.Copy(bytes, 0, cds.lpData, bytes.Length);
            // SendMessage returns only after the receiving window has handled the message, so the
            // buffer is freed only once the receiver is done with it.
            SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, ref cds);
        }
        finally
        {
            // The buffer is freed even when the copy or the send throws.
            Marshal.FreeHGlobal(cds.lpData);
        }
    }
}
