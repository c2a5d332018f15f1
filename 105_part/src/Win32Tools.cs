/*
 * Gathers P/Invoke declarations for user32, kernel32 and dwmapi, together with the standard Win32
 * constants a custom window needs: window and class styles, z-order and SetWindowPos flags,
 * messages, size codes, and hit-test and hook ids. Public helpers wrap the raw calls. Monitor
 * lookups go through GetMonitorInfoAt or EnumDisplayMonitors, and transparency sets the layered
 * style before the layered attributes. SetWindowLongPtr chooses its entry point by the bitness of
 * the process. The helpers ignore Win32 return values, so a failure gives zeroed rectangles or no
 * effect rather than an exception, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The user32/dwmapi calls and constants WinWindow uses, and the window, monitor and mouse helpers built on them.
/// </summary>
public static class Win32Tools
{
	/// <summary>
	/// These are indexes for the GetWindowLong and SetWindowLongPtr calls; GCL_STYLE indexes the
	/// class-style calls, where CS_DROPSHADOW is one bit.
	/// </summary>
	public const int GWL_STYLE = -16;
	public const int GWLP_WNDPROC = -4;
	public const int GCL_STYLE = -26;
	public const uint CS_DROPSHADOW = 0x00020000;

	/// <summary>
	/// Window style bits are combined with | and written through GWL_STYLE; WS_SIZEBOX is the same
	/// bit as WS_THICKFRAME.
	/// </summary>
	public const uint WS_CAPTION = 0x00C00000;
	public const uint WS_THICKFRAME = 0x00040000;
	public const uint WS_SIZEBOX = WS_THICKFRAME;
	public const uint WS_MINIMIZEBOX = 0x00020000;
	public const uint WS_MAXIMIZEBOX = 0x00010000;

	/// <summary>
	/// These are special insert-after values for SetWindowPos, which takes hWndInsertAfter as an
	/// int here.
	/// </summary>
	public const int HWND_TOPMOST = -1;
	public const int HWND_NOTOPMOST = -2;

	/// <summary>
	/// The flags are ORed together; SWP_FRAMECHANGED makes the system send WM_NCCALCSIZE again
	/// after a style change.
	/// </summary>
	public const uint SWP_NOSIZE = 0x0001;
	public const uint SWP_NOMOVE = 0x0002;
	public const uint SWP_NOZORDER = 0x0004;
	public const uint SWP_NOACTIVATE = 0x0010;
	public const uint SWP_FRAMECHANGED = 0x0020;

	/// <summary>
	/// These are the message ids that a window procedure or a mouse hook compares against.
	/// </summary>
	public const int WM_SIZE = 0x0005;
	public const int WM_CLOSE = 0x0010;
	public const int WM_DESTROY = 0x0002;
	public const int WM_GETMINMAXINFO = 0x0024;
	public const int WM_NCCALCSIZE = 0x0083;
	public const int WM_NCPAINT = 0x0085;
	public const int WM_NCACTIVATE = 0x0086;
	public const int WM_NCLBUTTONDOWN = 0x00A1;
	public const int WM_MOUSEMOVE = 0x0200;
	public const int WM_LBUTTONDOWN = 0x0201;
	public const int WM_LBUTTONUP = 0x0202;
	public const int WM_LBUTTONDBLCLK = 0x0203;

	/// <summary>
	/// These are the wParam values of WM_SIZE.
	/// </summary>
	public const int SIZE_RESTORED = 0;
	public const int SIZE_MINIMIZED = 1;
	public const int SIZE_MAXIMIZED = 2;

	/// <summary>
	/// HTCAPTION is the hit-test result for the caption; WH_MOUSE is the hook id passed to
	/// SetWindowsHookEx.
	/// </summary>
	public const int HTCAPTION = 2;
	public const int WH_MOUSE = 7;

	/// <summary>
	/// SM_CMONITORS counts display monitors, and MONITOR_DEFAULTTONEAREST makes MonitorFromPoint
	/// fall back to the nearest monitor instead of returning null.
	/// </summary>
	private const int SM_CXSCREEN = 0;
	private const int SM_CMONITORS = 80;
	private const uint MONITOR_DEFAULTTONEAREST = 2;
	private const int GWL_EXSTYLE = -20;
	private const uint WS_EX_LAYERED = 0x00080000;
	private const uint LWA_COLORKEY = 0x1;
	private const uint LWA_ALPHA = 0x2;
	private const uint TME_LEAVE = 0x2;

	/// <summary>
	/// cbSize must be set to the struct's marshalled size before each call that takes one of these
	/// structs, or the call fails.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	private struct MONITORINFO
	{
		public int cbSize;
		public RECT rcMonitor;
		public RECT rcWork;
		public uint dwFlags;
	}

	[StructLayout(LayoutKind.Sequential)]
	private struct TRACKMOUSEEVENT
	{
		public int cbSize;
		public uint dwFlags;
		public IntPtr hwndTrack;
		public uint dwHoverTime;
	}

	/// <summary>
	/// Returning false from this callback stops the enumeration.
	/// </summary>
	private delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, ref RECT lprcMonitor, IntPtr dwData);

	[DllImport("user32.dll")]
	public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

	[DllImport("user32.dll")]
	public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

	[DllImport("user32.dll")]
	public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

	[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
	public static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

	/// <summary>
	/// There are two entry points because 32-bit user32 exports only SetWindowLong, while
	/// SetWindowLongPtr exists only in the 64-bit DLL.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
	private static extern IntPtr SetWindowLong32(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

	[DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
	private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

	public static IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
	{
		// IntPtr.Size is 8 only in a 64-bit process, and the value is passed through unchanged
		// either way.
		return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, nIndex, dwNewLong) : SetWindowLong32(hWnd, nIndex, dwNewLong);
	}

	[DllImport("user32.dll")]
	public static extern uint GetClassLong(IntPtr hWnd, int nIndex);

	[DllImport("user32.dll")]
	public static extern uint SetClassLong(IntPtr hWnd, int nIndex, uint dwNewLong);

	[DllImport("user32.dll")]
	public static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

	/// <summary>
	/// The hook handle comes back as an int, 0 on failure. The HookProc delegate must stay
	/// referenced from managed code while the hook is installed, or the collector can free it while
	/// native code still calls it.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, uint threadId);

	[DllImport("user32.dll")]
	public static extern bool UnhookWindowsHookEx(int idHook);

	/// <summary>
	/// A hook procedure passes each event on through this call, using the handle SetWindowsHookEx
	/// returned.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern int CallNextHookEx(int idHook, int nCode, IntPtr wParam, IntPtr lParam);

	[DllImport("kernel32.dll")]
	public static extern int GetCurrentThreadId();

	[DllImport("user32.dll")]
	public static extern IntPtr GetForegroundWindow();

	[DllImport("user32.dll")]
	public static extern bool SetForegroundWindow(IntPtr hWnd);

	[DllImport("user32.dll")]
	public static extern IntPtr SetFocus(IntPtr hWnd);

	[DllImport("user32.dll")]
	public static extern IntPtr SetActiveWindow(IntPtr hWnd);

	[DllImport("user32.dll")]
	public static extern uint GetWindowThreadProcessId(IntPtr hWnd, ref uint lpdwProcessId);

	[DllImport("user32.dll")]
	public static extern bool AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, bool fAttach);

	[DllImport("user32.dll")]
	public static extern bool IsWindowVisible(IntPtr hWnd);

	[DllImport("user32.dll")]
	public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

	[DllImport("user32.dll", CharSet = CharSet.Unicode)]
	public static extern bool SetWindowText(IntPtr hWnd, string lpString);

	[DllImport("user32.dll")]
	public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

	[DllImport("user32.dll")]
	public static extern bool ReleaseCapture();

	[DllImport("user32.dll")]
	public static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

	[DllImport("user32.dll")]
	public static extern IntPtr SetCursor(IntPtr hCursor);

	[DllImport("user32.dll")]
	public static extern bool DestroyCursor(IntPtr hCursor);

	[DllImport("user32.dll")]
	public static extern bool SystemParametersInfo(uint uiAction, uint uiParam, bool pvParam, uint fWinIni);

	/// <summary>
	/// This returns an HRESULT; the flag is written to pfEnabled and is nonzero when composition is
	/// on.
	/// </summary>
	[DllImport("dwmapi.dll")]
	public static extern int DwmIsCompositionEnabled(ref int pfEnabled);

	[DllImport("user32.dll")]
	private static extern int GetSystemMetrics(int nIndex);

	[DllImport("user32.dll")]
	private static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);

	[DllImport("user32.dll")]
	private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

	[DllImport("user32.dll")]
	private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

	[DllImport("user32.dll")]
	private static extern bool SetLayeredWindowAttributes(IntPtr hWnd, uint crKey, byte bAlpha, uint dwFlags);

	[DllImport("user32.dll")]
	private static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);

	public static POINT NewPoint(int x, int y)
	{
		POINT pt = new POINT();
		pt.x = x;
		pt.y = y;
		return pt;
	}

	public static RECT GetWndRect(IntPtr hWnd)
	{
		RECT rc = new RECT();
		// If GetWindowRect fails, the rectangle comes back all zero.
		GetWindowRect(hWnd, ref rc);
		return rc;
	}

	/// <summary>
	/// The work area (screen less the task bar) of the monitor nearest the point.
	/// </summary>
	public static RECT GetWorkArea(IntPtr hWnd, POINT pt)
	{
		// A point that lies off every screen still maps to the nearest monitor.
		return GetMonitorInfoAt(pt).rcWork;
	}

	/// <summary>
	/// The whole rectangle of the monitor nearest the point (x, y).
	/// </summary>
	public static RECT QueryScreenResolution(IntPtr hWnd, int x, int y)
	{
		return GetMonitorInfoAt(NewPoint(x, y)).rcMonitor;
	}

	/// <summary>
	/// The work areas of all monitors, in the order the system lists them.
	/// </summary>
	public static List<RECT> QueryMultiWorkAreas()
	{
		List<RECT> areas = new List<RECT>();
		// The callback runs synchronously inside EnumDisplayMonitors, so the list is complete when
		// the call returns. Monitors whose info cannot be read are left out, and returning true
		// keeps the enumeration going.
		EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, delegate (IntPtr hMonitor, IntPtr hdc, ref RECT lprcMonitor, IntPtr dwData)
		{
			MONITORINFO mi = new MONITORINFO();
			mi.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
			if (GetMonitorInfo(hMonitor, ref mi))
			{
				areas.Add(mi.rcWork);
			}
			return true;
		}, IntPtr.Zero);
		return areas;
	}

	public static int GetScreenCount()
	{
		// Counts only visible display monitors.
		return GetSystemMetrics(SM_CMONITORS);
	}

	public static int GetSysWidth()
	{
		// This is the width in pixels of the primary monitor only, not of the whole desktop.
		return GetSystemMetrics(SM_CXSCREEN);
	}

	/// <summary>
	/// Makes the window layered with the given opacity, or with black as the transparent colour key.
	/// </summary>
	public static void SetWndTransparency(IntPtr hWnd, byte alpha, bool colorKey)
	{
		// The layered extended style must be set before SetLayeredWindowAttributes, which fails on
		// a window without it; ORing keeps the existing extended bits.
		SetWindowLongPtr(hWnd, GWL_EXSTYLE, new IntPtr(GetWindowLong(hWnd, GWL_EXSTYLE) | WS_EX_LAYERED));
		// In alpha mode 0 is fully transparent and 255 opaque; in colour-key mode the alpha
		// argument is not applied.
		SetLayeredWindowAttributes(hWnd, 0, alpha, colorKey ? LWA_COLORKEY : LWA_ALPHA);
	}

	/// <summary>
	/// Asks for WM_MOUSELEAVE when the mouse leaves the window.
	/// </summary>
	public static void TrackMouseLeave(IntPtr hWnd)
	{
		TRACKMOUSEEVENT tme = new TRACKMOUSEEVENT();
		tme.cbSize = Marshal.SizeOf(typeof(TRACKMOUSEEVENT));
		tme.dwFlags = TME_LEAVE;
		tme.hwndTrack = hWnd;
		// The request is one-shot: after one WM_MOUSELEAVE, tracking stops until this is called
		// again.
		TrackMouseEvent(ref tme);
	}

	private static MONITORINFO GetMonitorInfoAt(POINT pt)
	{
		MONITORINFO mi = new MONITORINFO();
		mi.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
		// If GetMonitorInfo fails, both rectangles come back zero.
		GetMonitorInfo(MonitorFromPoint(pt, MONITOR_DEFAULTTONEAREST), ref mi);
		return mi;
	}
}
