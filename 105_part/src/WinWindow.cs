using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;
using Microsoft.Win32;
using PriviZo.MobileControl;
using Debug = UnityEngine.Debug;

public class WinWindow : MonoBehaviour
{
	public static WinWindow.ChangeCursorDelegate OnCursorChange;

	private const uint SW_HIDE = 0;
	private const uint SW_SHOW = 5;
	private const uint WS_POPUP = 0x80000000;
	private const uint WS_CHILD = 0x40000000;
	private const int WM_QUERYOPEN = 0x0013;
	private const int WM_DISPLAYCHANGE = 0x007E;

	private IntPtr _hWnd = IntPtr.Zero;
	private Vector2 _miniSize = Vector2.zero;
	private bool _bCheckRecoverNormalFromMaxsize = true;
	private Vector2 _lastSizeOnEdge = Vector2.zero;
	private MouseDir _mouseDir = MouseDir.None;
	private WStyle _wStyle = WStyle.NORMAL;
	private WStyle _lastwStyle = WStyle.NORMAL;
	private WStyle _lastRealStyle = WStyle.NORMAL;
	private POINT _lastDownPoint = new POINT();
	private POINT _mouseHookPt = new POINT();
	private bool _dragActive = true;
	private MINMAXINFO _lpMinMaxInfo = new MINMAXINFO();

	// option logic
	private bool isAllowDoubleClickChangeWinStyle = true;
	private bool isAllowResizeWindow = true;
	// option logic

	private GCHandle _gc;
	private int _idMouseHook = 0;
	private bool _isHook = false;
	private EdgeState _edgeState = EdgeState.Unknown;
	private bool _bMinisized = false;
	static bool autoReleaseWindowProcOnApplicationQuit = false;
	public static bool AutoReleaseWindowProcOnApplicationQuit
	{
		get
		{
			return autoReleaseWindowProcOnApplicationQuit;
		}
		set
		{
			autoReleaseWindowProcOnApplicationQuit = value;
		}
	}
	IntPtr hCursor = IntPtr.Zero;

	bool _bMouseDown = false;
	private bool _bMouseDonwnOnHitTarget = false;
	bool _bQuitting = false;
	int interval = 4;
	MouseHookInfo _mouseHookInfo;
	NCCALCSIZE_PARAMS _lpncsp;

	/// <summary>
	/// The _b initialize.
	/// </summary>
	bool _bInitialize = false;
	/// <summary>
	/// The _b full screen startup.
	/// </summary>
	bool _bFullScreenStartup = false;
	/// <summary>
	/// The _on_show_windowrect.
	/// </summary>
	RECT _on_show_windowrect;
	/// <summary>
	/// The instance.
	/// </summary>
	static WinWindow instance = null;
	/// <summary>
	/// The locker.
	/// </summary>
	static readonly object locker = new object();
	/// <summary>
	/// only the window manager process could changed this field value.
	/// </summary>
	static bool _aeroEnabled = false;
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	static WinWindow Instance
	{
		get
		{
			if (instance == null)
			{
				lock (locker)
				{
					if (instance == null)
					{
						// Created on first use and kept across scene loads.
						var singleObj = new GameObject();
						instance = singleObj.AddComponent<WinWindow>();
						singleObj.name = "(singleton)" + typeof(WinWindow).ToString();
						DontDestroyOnLoad(singleObj);
					}
				}
			}

			return instance;
		}
	}

	private const string LAST_RECOVERYSIZE_X = "LAST_RECOVERYSIZE_X";
	private const string LAST_RECOVERYSIZE_Y = "LAST_RECOVERYSIZE_Y";
	private const string LAST_POSX = "LAST_POSX";
	private const string LAST_POSY = "LAST_POSY";
	const string APP_INITIALIZED_FLAG = "APP_INITIALIZED_FLAG";

	static List<GameObject> _lstHitObjects = new List<GameObject>();
	static bool _alwaysTopmost = true;
	/// <summary>
	/// window start initialize entrance, note some platform only in support Windows platform
	/// </summary>
	/// <param name="hWnd">h window.</param>
	/// <param name="fullScreenStartup">if set to <c>true</c> means fullscreen startup platform, only in support Windows platform.</param>
	public static void OnInitActive(IntPtr hWnd, bool fullScreenStartup, bool bshow = true, int width = -1, int height = -1)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
				{
					// The given size is saved only when both width and height are set; -1 means
					// not given.
					if (width != -1 && height != -1)
					{
						Instance.lastRecoverySizeX = width;
						Instance.lastRecoverySizeY = height;
					}
					Instance.DoOnInitActive(hWnd, fullScreenStartup, bshow);
				}
				break;

			default:
				break;
		}
	}

	private void DoOnInitActive(IntPtr hWnd, bool fullScreenStartup, bool bshow = true)
	{
		// A second call does not initialize again. It only shows the window again with the saved
		// style, position and size.
		if (!_bInitialize)
		{
			_hWnd = hWnd;
			_dragActive = false;
			_bFullScreenStartup = fullScreenStartup;
			// check screen params
			CheckScreenParams();
			// set miniSize
			Vector2 miniSize;
			SetMiniSize(out miniSize);
			MiniSize = miniSize;
			// check WndProc
			CheckMinWndSize((int)MiniSize.x, (int)MiniSize.y);
			// WndProc set
			SetWindrowProc(hWnd);
			// initialize configs
			SetStartupInitialize(bshow);
			_bInitialize = true;
		}
		else
		{
			Debug.Log(" ## Uni Output ## DoOnInitActive recover From Back window Style " + _wStyle);
			Debug.Log(" ## Uni Output ## DoOnInitActive recover From Back window Last Pos X " + lastPosX);
			Debug.Log(" ## Uni Output ## DoOnInitActive recover From Back window Last Pos Y " + lastPosY);
			Debug.Log(" ## Uni Output ## DoOnInitActive recover From Back window Last Recovery Size X " + lastRecoverySizeX);
			Debug.Log(" ## Uni Output ## DoOnInitActive recover From Back window Last Recovery Size Y " + lastRecoverySizeY);
			DoShowWindow(_wStyle, lastPosX, lastPosY, lastRecoverySizeX, lastRecoverySizeY, SW_SHOW, true);
			
		}
	}

	/// <summary>
	/// Adds the N c hit test.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public static void AddNCHitTest(GameObject obj)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
				{
					if (_lstHitObjects.Contains(obj))
					{
						return;
					}
					_lstHitObjects.Add(obj);
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Sets the allow double click change win style.
	/// </summary>
	/// <param name="allow">If set to <c>true</c> allow.</param>
	public static void SetAllowDoubleClickChangeWinStyle(bool allow)
	{
		Instance.isAllowDoubleClickChangeWinStyle = allow;
	}

	/// <summary>
	/// Checks the aero enabled.
	/// </summary>
	/// <returns>
	/// The aero enabled.
	/// </returns>
	static bool CheckAeroEnabled()
	{
		if (Environment.OSVersion.Version.Major >= 6)
		{
			int enabled = 0;
			Win32Tools.DwmIsCompositionEnabled(ref enabled);
			if (enabled != 1)
			{
				return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Sets the window shadow.
	/// </summary>
	/// <param name="hWnd">window handler.</param>
	public static void SetWinShadow(IntPtr hWnd)
	{
		_aeroEnabled = CheckAeroEnabled();

		Win32Tools.SystemParametersInfo(0x1025, 0, true, 0);

		Win32Tools.SetClassLong(hWnd, Win32Tools.GCL_STYLE, Win32Tools.GetClassLong(hWnd, Win32Tools.GCL_STYLE) | Win32Tools.CS_DROPSHADOW);
	}
	/// <summary>
	/// Gets the window style.
	/// </summary>
	/// <returns>
	/// The window style.
	/// </returns>
	static IntPtr GetWindowStyle()
	{
		var style = new IntPtr(WS_POPUP | Win32Tools.WS_SIZEBOX | Win32Tools.WS_MINIMIZEBOX | Win32Tools.WS_MAXIMIZEBOX);
		if (!Instance.isAllowResizeWindow)
		{
			style = new IntPtr(WS_POPUP | Win32Tools.WS_MINIMIZEBOX | Win32Tools.WS_MAXIMIZEBOX);

		}
		return style;
	}
	/// <summary>
	/// Sets the allow change window size.
	/// </summary>
	/// <param name='allow'>
	/// If set to <c>true</c> allow.
	/// </param>
	public static void SetAllowChangeWinSize(bool allow)
	{
		Instance.isAllowResizeWindow = allow;
	}

	/// <summary>
	/// Shows the window.
	/// </summary>
	/// <param name="ws">Ws.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="bRecovery">Recover the last position and size.</param>
	public static void ShowWindow(WStyle ws, int x = 0, int y = 0, int width = 0, int height = 0, bool bRecovery = true)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
				{
					if (instance != null)
					{
						Instance.DoShowWindow(ws, x, y, width, height, SW_SHOW, bRecovery);
					}
					else
					{
						Debug.Log("IWindow ShowWindow instance is null");
					}
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Sets the top window.
	/// </summary>
	public static void SetTopWindow()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
				{
					if (Instance.hWnd != IntPtr.Zero)
					{
						Instance.SetTocpWindow(Instance.hWnd);
					}
					else
					{
						Debug.Log("IWindow hWnd is Zero");
					}
				}
				break;

			default:
				break;
		}
	}
	/// <summary>
	/// Sets the window title.
	/// </summary>
	/// <param name="title">Title.</param>
	public static void SetWindowTitle(string title)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
				{
					if (instance != null)
					{
						Win32Tools.SetWindowText(Instance.hWnd, title);
					}
					else
					{
						Debug.Log("IWindow SetWindowTitle instance is null");
					}
				}
				break;

			default:
				break;
		}
	}
	
	/// <summary>
	/// Exits the full screen.
	/// </summary>
	public static void ExitFullScreen()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
				{
					if (instance != null)
					{
						Instance.ExitFullScreen_Internal();
					}
					else
					{
						Debug.Log("IWindow AddNcHitTest instance is null");
					}
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Release this instance.
	/// </summary>
	public static void Release()
	{
		if (instance != null && instance.oldWndProc != IntPtr.Zero)
		{
			switch (Application.platform)
			{
				case RuntimePlatform.WindowsPlayer:
					{
						instance._bInitialize = false;
						instance.UnHook();
						// The original window procedure is restored before the delegates are
						// dropped. Release does nothing unless a procedure has been replaced.
						Win32Tools.SetWindowLongPtr(instance.hWnd, Win32Tools.GWLP_WNDPROC, instance.oldWndProc);
						instance.oldWndProc = IntPtr.Zero;
						instance._newWndProc32 = null;
						instance._newWndProc64 = null;
					}
					break;

				default:
					break;
			}
		}
	}

    /// <summary>
    /// Raises the close event.
    /// </summary>
    void OnClose()
	{
		RemoveFullScreenKeys();
        UnityEngine.Debug.Log("## Uni Output ## module: Windows Plugin cls:WinWindow func:OnClose info: last Wnd PosX " + lastPosX);
        UnityEngine.Debug.Log("## Uni Output ## module: Windows Plugin cls:WinWindow func:OnClose info: last Wnd PoxY " + lastPosY);
        switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
				{
					UpdateLastPos();
					// While maximized or fullscreen the stored size is reset, so the next run does
					// not restore a screen-sized normal window.
					UpdateLastRecoverySize(_wStyle == WStyle.MAXSIZE || _wStyle == WStyle.FULLSCREEN, "YieldOnApplicationQuit");
				}
				break;

			default:
				break;
		}

	}
	/// <summary>
	/// Gets or sets the last recovery size x.
	/// </summary>
	/// <value>
	/// The last recovery size x.
	/// </value>
	int lastRecoverySizeX
	{
		get
		{
			int sizeX = PlayerPrefs.GetInt(LAST_RECOVERYSIZE_X);
			if (sizeX == 0)
			{
				// A stored value of 0 means nothing has been saved; the getter then returns 90% of
				// the work area width. The Raw getters below keep the 0 so callers can tell the
				// two cases apart.
				sizeX = (int)(GetRectWidth(Win32Tools.GetWorkArea(_hWnd, _mouseHookPt)) * 0.9f);
			}
			return sizeX;
		}
		set
		{
			PlayerPrefs.SetInt(LAST_RECOVERYSIZE_X, value);
		}
	}

	/// <summary>
	/// Gets the last recovery raw size x.
	/// </summary>
	/// <value>
	/// The last recovery raw size x.
	/// </value>
	int lastRecoveryRawSizeX
	{
		get
		{
			return PlayerPrefs.GetInt(LAST_RECOVERYSIZE_X);
		}
	}
	/// <summary>
	/// Gets or sets the last recovery size y.
	/// </summary>
	/// <value>
	/// The last recovery size y.
	/// </value>
	int lastRecoverySizeY
	{
		get
		{
			int sizeY = PlayerPrefs.GetInt(LAST_RECOVERYSIZE_Y);
			if (sizeY == 0)
			{
				sizeY = (int)(GetRectHeight(Win32Tools.GetWorkArea(_hWnd, _mouseHookPt)) * 0.9f);
			}
			return sizeY;
		}
		set
		{
			PlayerPrefs.SetInt(LAST_RECOVERYSIZE_Y, value);
		}
	}

	/// <summary>
	/// Gets the last recovery raw size y.
	/// </summary>
	/// <value>
	/// The last recovery raw size y.
	/// </value>
	int lastRecoveryRawSizeY
	{
		get
		{
			return PlayerPrefs.GetInt(LAST_RECOVERYSIZE_Y);
		}
	}
	/// <summary>
	/// Gets or sets the last position x.
	/// </summary>
	/// <value>
	/// The last position x.
	/// </value>
	int lastPosX
	{
		get
		{
			return PlayerPrefs.GetInt(LAST_POSX);
		}
		set
		{
			PlayerPrefs.SetInt(LAST_POSX, value);
		}
	}
	/// <summary>
	/// Gets or sets the last position y.
	/// </summary>
	/// <value>
	/// The last position y.
	/// </value>
	int lastPosY
	{
		get
		{
			return PlayerPrefs.GetInt(LAST_POSY);
		}
		set
		{
			PlayerPrefs.SetInt(LAST_POSY, value);
		}
	}
	/// <summary>
	/// Gets or sets a value indicating whether this instance is app initialized.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is app initialized; otherwise, <c>false</c>.
	/// </value>
	int IsAppInitialized
	{
		get
		{
			return PlayerPrefs.GetInt(APP_INITIALIZED_FLAG);
		}
		set
		{
			PlayerPrefs.SetInt(APP_INITIALIZED_FLAG, value);
		}
	}
	/// <summary>
	/// Removes the full screen keys.
	/// </summary>
	void RemoveFullScreenKeys()
	{
		RegistryKey regTargetKey = RegeditTool.GetRegisterKey("SOFTWARE\\" + Application.companyName + "\\" + Application.productName, RegeditTool.RegistryKeyRoot.CurrentUser);
		if (regTargetKey == null)
		{
			return;
		}
		string[] leafKeys = regTargetKey.GetValueNames();
		if (leafKeys.Length == 0)
		{
			return;
		}
		for (int i = 0; i < leafKeys.Length; i++)
		{
			string leafKeyName = leafKeys[i];
			// Matches by substring, so value names with any suffix are deleted as well.
			if (leafKeyName.Contains("Screenmanager Is Fullscreen") ||
				leafKeyName.Contains("Screenmanager Resolution Height") ||
				leafKeyName.Contains("Screenmanager Resolution Width"))
			{
				regTargetKey.DeleteValue(leafKeyName);
			}
		}
	}

	/// <summary>
	/// Sets the windrow proc.
	/// </summary>
	/// <param name="hWnd">h window.</param>
	void SetWindrowProc(IntPtr hWnd)
	{
		SetHook(hWnd);

		IntPtr addrNewWndProc;
		if (IntPtr.Size == 8)
		{
			// The delegate is kept in a field so that it is not collected while native code still
			// holds its function pointer.
			_newWndProc64 = new Win64Proc(winProc);
			addrNewWndProc = Marshal.GetFunctionPointerForDelegate(_newWndProc64);
		}
		else
		{
			_newWndProc32 = new Win32Proc(winProc);
			addrNewWndProc = Marshal.GetFunctionPointerForDelegate(_newWndProc32);
		}
		// The previous procedure is kept so that winProc can forward to it and Release can put it
		// back.
		oldWndProc = Win32Tools.SetWindowLongPtr(hWnd, Win32Tools.GWLP_WNDPROC, addrNewWndProc);
		// SWP_FRAMECHANGED forces a new WM_NCCALCSIZE, so the replaced procedure sets the frame
		// straight away.
		Win32Tools.SetWindowPos(hWnd, 0, 0, 0, 0, 0, Win32Tools.SWP_NOMOVE | Win32Tools.SWP_NOSIZE | Win32Tools.SWP_NOZORDER | Win32Tools.SWP_FRAMECHANGED);
	}
	/// <summary>
	/// Do the move window.
	/// </summary>
	/// <param name="hWnd">h window.</param>
	/// <param name="ws">Ws.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="wndStyle">Window style.</param>
	public static void DoMoveWindow(IntPtr hWnd, WStyle ws, int x = 0, int y = 0, int width = 0, int height = 0, uint wndStyle = SW_SHOW, bool bRecovery = true)
	{
		if (hWnd != IntPtr.Zero)
		{
			// Points the singleton at another window just for this call, then puts the previous
			// handle back.
			var tempHWnd = Instance._hWnd;
			Instance._hWnd = hWnd;
			Instance.DoShowWindow(ws, x, y, width, height, wndStyle, bRecovery);
			Instance._hWnd = tempHWnd;
		}
	}

	/// <summary>
	/// Do the show window.
	/// </summary>
	/// <param name="ws">Ws.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="wndStyle">Window style.</param>
	void DoShowWindow(WStyle ws, int x = 0, int y = 0, int width = 0, int height = 0, uint wndStyle = SW_SHOW, bool bRecovery = true)
	{
		Debug.Log(string.Format("DoShowWindow ws:{0}, x:{1}, y:{2}, width:{3}, height:{4}, wndStyle:{5}",ws, x, y, width, height, wndStyle));
		// With SW_HIDE the hide command replaces the requested style, so the style fields below
		// stay unchanged and the hidden window keeps its logical style.
		int showCmd = (int)(wndStyle == SW_HIDE ? (WStyle)wndStyle : ws);
		_on_show_windowrect = Win32Tools.GetWndRect(hWnd);

		if (showCmd == (int)WStyle.NORMAL || showCmd == (int)WStyle.MAXSIZE || showCmd == (int)WStyle.FULLSCREEN)
		{
			// Only NORMAL, MAXSIZE and FULLSCREEN change the tracked style. _lastRealStyle holds
			// the style before this change, which lets ExitFullScreen go back to maximized.
			_lastRealStyle = _wStyle;
			if (showCmd == (int)WStyle.NORMAL || showCmd == (int)WStyle.MAXSIZE)
			{
				_lastwStyle = (WStyle)showCmd;
			}
			_wStyle = (WStyle)showCmd;
		}
        UnityEngine.Debug.Log("## Uni Output ## cls:WinWindow func:DoShowWindow info: wnd Style "+showCmd);

        // MAXSIZE is never passed to ShowWindow. It is done by moving the window over the work
        // area, which keeps the borderless popup style.
        if (showCmd != (int)WStyle.MAXSIZE)
		{
			Win32Tools.ShowWindow(hWnd, showCmd);
		}

		if (showCmd == (int)WStyle.MAXSIZE)
		{
			var wa = Win32Tools.GetWorkArea(hWnd, Win32Tools.NewPoint(0, 0));
			int x_width = GetRectWidth(wa);
			int height_hox = GetRectHeight(wa);
			x = wa.left;
			y = wa.top;

			_targetWndRect.left = x;
			_targetWndRect.top = y;
			_targetWndRect.right = x + x_width;
			_targetWndRect.bottom = y + height_hox;

            Win32Tools.MoveWindow(hWnd, x, y, x_width, height_hox, true);
			Win32Tools.SetWindowPos(hWnd, Win32Tools.HWND_NOTOPMOST, 0, 0, 0, 0, Win32Tools.SWP_NOMOVE | Win32Tools.SWP_NOSIZE);
            UnityEngine.Screen.SetResolution(x_width, height_hox, false, 30);
            UnityEngine.Debug.Log("## Uni Output ## module: Windows Plugin cls:WinWindow func:DoShowWindow info: Max target Wnd left " + x);
            UnityEngine.Debug.Log("## Uni Output ## module: Windows Plugin cls:WinWindow func:DoShowWindow info: Max target Wnd top " + y);
            UnityEngine.Debug.Log("## Uni Output ## module: Windows Plugin cls:WinWindow func:DoShowWindow info: Max target Wnd right " + x_width);
            UnityEngine.Debug.Log("## Uni Output ## module: Windows Plugin cls:WinWindow func:DoShowWindow info: Max target Wnd bottom " + height_hox);
            InvokeWindowChangeSize(x_width, height_hox);
        }
		else if (showCmd == (int)WStyle.NORMAL)
		{
			if (bRecovery)
			{
				x = lastPosX;
				y = lastPosY;
				width = lastRecoverySizeX;
				height = lastRecoverySizeY;
			}
			_targetWndRect.left = x;
			_targetWndRect.top = y;
			_targetWndRect.right = (x + width);
			_targetWndRect.bottom = (y + height);

            UnityEngine.Debug.Log("## Uni Output ## cls:WinWindow func:DoShowWindow info: Normal target Wnd left " + x);
            UnityEngine.Debug.Log("## Uni Output ## cls:WinWindow func:DoShowWindow info: Normal target Wnd top " + y);
            UnityEngine.Debug.Log("## Uni Output ## cls:WinWindow func:DoShowWindow info: Normal target Wnd right " + width);
            UnityEngine.Debug.Log("## Uni Output ## cls:WinWindow func:DoShowWindow info: Normal target Wnd bottom " + height);

            // A non-zero width and height move the window directly. With a zero size it falls back
            // to re-centring on the work area.
            Back2NormalStyle(hWnd, x, y, width, height, (uint)showCmd);
            UnityEngine.Screen.SetResolution(width, height, false, 30);

            uint lStyle = Win32Tools.GetWindowLong(hWnd, Win32Tools.GWL_STYLE);
			lStyle |= WS_POPUP;
			lStyle |= Win32Tools.WS_MINIMIZEBOX;
			lStyle |= Win32Tools.WS_MAXIMIZEBOX;
			Win32Tools.SetWindowLongPtr(hWnd, Win32Tools.GWL_STYLE, new IntPtr(lStyle));
			Win32Tools.SetWindowPos(hWnd, Win32Tools.HWND_NOTOPMOST, 0, 0, 0, 0, Win32Tools.SWP_NOSIZE | Win32Tools.SWP_NOMOVE);
			InvokeWindowChangeSize(width, height);
		}
		else if (showCmd == (int)WStyle.FULLSCREEN)
		{
			var curRc = Win32Tools.QueryScreenResolution(hWnd, _on_show_windowrect.left, _on_show_windowrect.top);
			_targetWndRect.left = curRc.left;
			_targetWndRect.top = curRc.top;
			_targetWndRect.right = (curRc.left + GetRectWidth(curRc));
			_targetWndRect.bottom = (curRc.top + GetRectHeight(curRc));
			Win32Tools.MoveWindow(hWnd, curRc.left, curRc.top, GetRectWidth(curRc), GetRectHeight(curRc), false);
			UnityEngine.Screen.SetResolution(GetRectWidth(curRc), GetRectHeight(curRc), false);
		}
        InvokeWindowChangeStyle((WStyle)showCmd);

		SetRemoveRegistryKeys();
	}

	/// <summary>
	/// Sets the tocp window.
	/// </summary>
	/// <param name="hWnd">h window.</param>
	void SetTocpWindow(IntPtr hWnd)
	{
		uint foregroundTempPid = 0;
		uint currentForegroundPid = 0;
		Win32Tools.GetWindowThreadProcessId(hWnd, ref foregroundTempPid);
		Win32Tools.GetWindowThreadProcessId(Win32Tools.GetForegroundWindow(), ref currentForegroundPid);
		Win32Tools.AttachThreadInput(new IntPtr(currentForegroundPid), new IntPtr(foregroundTempPid), true);
		Win32Tools.ShowWindow(hWnd, 9);
		Win32Tools.SetWindowPos(hWnd, Win32Tools.HWND_TOPMOST, 0, 0, 0, 0, Win32Tools.SWP_NOMOVE | Win32Tools.SWP_NOSIZE);
		Win32Tools.SetWindowPos(hWnd, Win32Tools.HWND_NOTOPMOST, 0, 0, 0, 0, Win32Tools.SWP_NOMOVE | Win32Tools.SWP_NOSIZE);
		Win32Tools.SetForegroundWindow(hWnd);
		Win32Tools.AttachThreadInput(new IntPtr(currentForegroundPid), new IntPtr(foregroundTempPid), false);
		Win32Tools.SetFocus(hWnd);
		Win32Tools.SetActiveWindow(hWnd);
	}

	/// <summary>
	/// Exits the full screen_ internal.
	/// </summary>
	void ExitFullScreen_Internal()
	{
		if (!_bInitialize || _wStyle != WStyle.FULLSCREEN)
		{
			return;
		}
		// Leaving fullscreen returns to maximized when that was the style before. Otherwise the
		// first exit uses the saved normal size, or maximizes when nothing has been saved.
		if (_lastRealStyle == WStyle.MAXSIZE)
		{
			DoShowWindow(WStyle.MAXSIZE);
			return;
		}

		if (_wStyle == WStyle.FULLSCREEN && !_bExitInitializeFullScreen)
		{
			_bExitInitializeFullScreen = true;
			// no recovery record exists, set maxsize
			if (lastRecoveryRawSizeX == 0 || lastRecoveryRawSizeY == 0)
			{
				DoShowWindow(WStyle.MAXSIZE);
				return;
			}
			// quit fullscreen to normal or maxmize style
			_bCheckRecoverNormalFromMaxsize = false;
			DoShowWindow(WStyle.NORMAL, lastPosX, lastPosY, lastRecoverySizeX, lastRecoverySizeY);
			InvokeWindowChangeStyle(WStyle.NORMAL);
		}
		else
		{
			DoShowWindow(WStyle.NORMAL);
		}
	}

	/// <summary>
	/// Checks the screen parameters.
	/// </summary>
	void CheckScreenParams()
	{
		if (!CheckRegeditValid())
		{
			lastPosX = 0;
			lastPosY = 0;
			lastRecoverySizeX = 0;
			lastRecoverySizeY = 0;
		}
	}

	/// <summary>
	/// Checks the minimum window size.
	/// </summary>
	/// <param name='minWidth'>
	/// Minimum width.
	/// </param>
	/// <param name='minHeight'>
	/// Minimum height.
	/// </param>
	void CheckMinWndSize(int minWidth, int minHeight)
	{
		RECT _curResolution = Win32Tools.QueryScreenResolution(hWnd, 0, 0);
		int width = GetRectWidth(_curResolution, false);
		int height = GetRectHeight(_curResolution, false);
		Vector2 v2ScreenRes = new Vector2(minWidth, minHeight);
		if (width <= minWidth)
		{
			v2ScreenRes.x = width;
		}

		if (height <= minHeight)
		{
			v2ScreenRes.y = height;
		}

		MiniSize = v2ScreenRes;
	}
	/// <summary>
	/// The old window process of the window.
	/// </summary>
	IntPtr oldWndProc;
	private Win32Proc _newWndProc32;
	private Win64Proc _newWndProc64;

	/// <summary>
	/// window procedure replacing the original one.
	/// </summary>
	/// <param name='hWnd'>
	/// Window procedure.
	/// </param>
	/// <param name='msg'>
	/// Message.
	/// </param>
	/// <param name='wParam'>
	/// Parameter1.
	/// </param>
	/// <param name='lParam'>
	/// Parameter2.
	/// </param>
	private IntPtr winProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
	{
		switch (msg)
		{
			case Win32Tools.WM_SIZE:
				OnWindowsSize(wParam, lParam);
				break;
			case Win32Tools.WM_CLOSE:
				{
					OnClose();
					PlayerPrefs.Save();
					// If a close handler is set and does not return true, the close is cancelled
					// by returning without calling the previous procedure. Otherwise the process
					// is killed straight after OnClose has saved the position and size.
					if (OnApplicationCloseTerminateHandler != null && OnApplicationCloseTerminateHandler() != true) return IntPtr.Zero;
					else
					{
						System.Diagnostics.Process currentProcess = Process.GetCurrentProcess();
						if (currentProcess != null)
						{
							currentProcess.CloseMainWindow();
							currentProcess.Kill();
						}
					}
				}
				break;
			case WM_QUERYOPEN:
				if (Win32Tools.GetForegroundWindow() != hWnd)
				{
					Win32Tools.SetForegroundWindow(hWnd);
				}
				break;
			case Win32Tools.WM_GETMINMAXINFO:
				break;
			case Win32Tools.WM_NCCALCSIZE:
				{
					if (wParam != IntPtr.Zero)
					{
						_lpncsp = (NCCALCSIZE_PARAMS)Marshal.PtrToStructure(lParam, typeof(NCCALCSIZE_PARAMS));
						UnityEngine.Debug.Log(string.Format(" ## Uni Output ## cls:WinWindow func:winProc info: target Wnd left: {0} right: {1} top : {2} bottom : {3}  ", _targetWndRect.left, _targetWndRect.right, _targetWndRect.top, _targetWndRect.bottom));

						// Width and height are read without the minimum-size clamp, so a zero
						// target still reads as zero here.
						int absx_width = GetRectWidth(_targetWndRect, false);
						int absx_height = GetRectHeight(_targetWndRect, false);

						UnityEngine.Debug.Log(string.Format(" ## Uni Output ## cls:WinWindow func:winProc info: target Wnd width: {0} height: {1} ", absx_width, absx_height));
						if (absx_width != 0 && absx_height != 0)
						{
							UnityEngine.Debug.Log(string.Format(" ## Uni Output ## cls:WinWindow func:winProc info: before Adjust Wnd left: {0} right: {1} top : {2} bottom : {3}  ", _lpncsp.rcNewWindow.left, _lpncsp.rcNewWindow.right, _lpncsp.rcNewWindow.top, _lpncsp.rcNewWindow.bottom));
							UnityEngine.Debug.Log(string.Format(" ## Uni Output ## cls:WinWindow func:winProc info: after Adjust Old Wnd left: {0} right: {1} top : {2} bottom : {3}  ", _lpncsp.rcOldWindow.left, _lpncsp.rcOldWindow.right, _lpncsp.rcOldWindow.top, _lpncsp.rcOldWindow.bottom));
							UnityEngine.Debug.Log(string.Format(" ## Uni Output ## cls:WinWindow func:winProc info: after Adjust Old Client left: {0} right: {1} top : {2} bottom : {3}  ", _lpncsp.rcClient.left, _lpncsp.rcClient.right, _lpncsp.rcClient.top, _lpncsp.rcClient.bottom));

							// Replaces the proposed window rectangle with the one the last show or
							// resize asked for. Nothing is adjusted while the target width or
							// height is zero, for example before any target has been set.
							_lpncsp.rcNewWindow.left = _targetWndRect.left;
							_lpncsp.rcNewWindow.right = _targetWndRect.right;
							_lpncsp.rcNewWindow.top = _targetWndRect.top;
							_lpncsp.rcNewWindow.bottom = _targetWndRect.bottom;
						}

						UnityEngine.Debug.Log(string.Format(" ## Uni Output ## cls:WinWindow func:winProc info: after Adjust Wnd left: {0} right: {1} top : {2} bottom : {3}  ", _lpncsp.rcNewWindow.left, _lpncsp.rcNewWindow.right, _lpncsp.rcNewWindow.top, _lpncsp.rcNewWindow.bottom));
						UnityEngine.Debug.Log(string.Format(" ## Uni Output ## cls:WinWindow func:winProc info: after Adjust Client left: {0} right: {1} top : {2} bottom : {3}  ", _lpncsp.rcClient.left, _lpncsp.rcClient.right, _lpncsp.rcClient.top, _lpncsp.rcClient.bottom));

						// The edited structure has to be written back through lParam, or the
						// system keeps its own proposed rectangle.
						Marshal.StructureToPtr(_lpncsp, lParam, false);

					}
				}
				break;
			case Win32Tools.WM_NCPAINT:
				break;
			case Win32Tools.WM_NCACTIVATE:
				break;
			case WM_DISPLAYCHANGE:
				// A display change while maximized or fullscreen re-fits the window to the work
				// area as MAXSIZE, so fullscreen turns into maximized.
				if (Win32Tools.IsWindowVisible(_hWnd) && (_wStyle == WStyle.FULLSCREEN || _wStyle == WStyle.MAXSIZE))
				{
					DoShowWindow(WStyle.MAXSIZE);
				}
				break;
			default:
				break;
		}

		// Every message, including those handled above, is also passed on to the previous window
		// procedure.
		return Win32Tools.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
	}

	/// <summary>
	/// Raises the windows size event.
	/// </summary>
	void OnWindowsSize(IntPtr wParam, IntPtr lParam)
	{
		if (!_bInitialize)
		{
			return;
		}

		if (wParam.ToInt32() != Win32Tools.SIZE_MINIMIZED)
		{
            UnityEngine.Debug.Log(" ## Uni Output ## cls:WinWindow func:OnWindowsSize info: restore wndStyle "+ wParam.ToInt32());
            UnityEngine.Debug.Log(" ## Uni Output ## cls:WinWindow func:OnWindowsSize info: current wndStyle "+ _wStyle);
            switch (wParam.ToInt32())
			{
				case Win32Tools.SIZE_MAXIMIZED:
					if (_wStyle != WStyle.FULLSCREEN)
					{
						DoShowWindow(WStyle.MAXSIZE);
						return;
					}

					if (!_bQuitting && _wStyle != WStyle.MAXSIZE && _wStyle != WStyle.FULLSCREEN)
					{
						DoShowWindow(WStyle.MAXSIZE);
						return;
					}

					if (_wStyle == WStyle.FULLSCREEN)
					{
						DoShowWindow(WStyle.FULLSCREEN);
						return;
					}
					break;
				case Win32Tools.SIZE_RESTORED:
					if (_wStyle == WStyle.MAXSIZE)
					{
						DoShowWindow(WStyle.MAXSIZE);
						return;
					}

					if (_wStyle == WStyle.NORMAL)
					{
						InvokeWindowChangeSize(GetRectWidth(_targetWndRect), GetRectHeight(_targetWndRect));
						InvokeWindowChangeStyle(_wStyle);
						return;
					}
					if (_wStyle == WStyle.FULLSCREEN)
					{
						DoShowWindow(WStyle.FULLSCREEN);
						return;
					}
					break;
			}
			return;
		}

		UnityEngine.Debug.Log("## Uni Output ## cls:WinWindow func:OnWindowsSize info: Hide Wnd "+ _wStyle);
        InvokeWindowChangeStyle(WStyle.MINISIZE);
	}
	/// <summary>
	/// Gets the mini size.
	/// </summary>
	/// <value>
	/// The mini size.
	/// </value>
	public static Vector2 MiniSize
	{
		get;
		set;
	}
	bool _bExitInitializeFullScreen = false;
	private bool _flagActive;
	private int _tempY;
	private bool _bAdjustMoving;
	private bool _bResizing;
	private int _lastMouseX;
	private int _lastMouseY;
	private RECT _lastWndRect;
	/// <summary>
	/// Sets the startup initialize.
	/// </summary>
	/// <param name='bshow'>
	/// Show the window after initializing.
	/// </param>
	void SetStartupInitialize(bool bshow)
	{
		// check if Maxmize or fullscreen
		var isActiveMax = IsActiveMaxsize();
		// Re-centring on the first switch to NORMAL is needed only when the app starts maximized
		// or fullscreen.
		_bCheckRecoverNormalFromMaxsize = _bFullScreenStartup || isActiveMax;

		RECT tmpRc = Win32Tools.GetWorkArea(_hWnd, Win32Tools.NewPoint(0, 0));

		RECT rc = Win32Tools.QueryScreenResolution(hWnd, 0, 0);

        WStyle style = (WStyle)(_bFullScreenStartup ? WStyle.FULLSCREEN : isActiveMax ? WStyle.MAXSIZE : WStyle.NORMAL);
        IsAppInitialized = 1;

		// default start
		float persent = 1f;
		float wndWidth = GetRectWidth(tmpRc) * persent;
		float wndHeight = GetRectHeight(tmpRc) * persent;
		if (lastRecoveryRawSizeX == 0 || lastRecoveryRawSizeY == 0)
		{
			lastPosX = 0;
			lastPosY = 0;
			// When no size has been saved, startup stores the full work area at (0,0).
			lastRecoverySizeX = (int)wndWidth;
			lastRecoverySizeY = (int)wndHeight;
		}
		else if (style == WStyle.NORMAL)
		{
			wndWidth = lastRecoverySizeX;
			wndHeight = lastRecoverySizeY;
		}

		Win32Tools.MoveWindow(_hWnd, lastPosX, lastPosY, (int)wndWidth, (int)wndHeight, true);
		Screen.SetResolution((int)wndWidth, (int)wndHeight, _bFullScreenStartup);
		_targetWndRect.left = lastPosX;
		_targetWndRect.right = lastPosX + (int)wndWidth;
		_targetWndRect.top = lastPosY;
		_targetWndRect.bottom = lastPosY + (int)wndHeight;

		// set target window style
		StartCoroutine(DelaySetWndStyle(style, lastPosX, lastPosY, (int)wndWidth, (int)wndHeight, bshow));
	}

	IEnumerator DelaySetWndStyle(WStyle style, int x, int y, int width, int height, bool bshow = true)
	{
		// Waits two frames before stripping the caption and frame bits, then one more frame before
		// showing the window.
		yield return null;
		yield return null;
		uint dwStyle = Win32Tools.GetWindowLong(hWnd, Win32Tools.GWL_STYLE);
		// Removes the caption and frame, and keeps the popup style plus the minimize and maximize
		// boxes so that the taskbar can still minimize and maximize the window.
		dwStyle &= ~(uint)Win32Tools.WS_CAPTION;
		dwStyle &= ~(uint)Win32Tools.WS_THICKFRAME;
		dwStyle &= ~WS_CHILD;
		dwStyle |= WS_POPUP;
		dwStyle |= (uint)Win32Tools.WS_MINIMIZEBOX;
		dwStyle |= (uint)Win32Tools.WS_MAXIMIZEBOX;
		Win32Tools.SetWindowLongPtr(hWnd, Win32Tools.GWL_STYLE, new IntPtr(dwStyle));
		Win32Tools.SetWindowPos(hWnd, 0, 0, 0, 0, 0, Win32Tools.SWP_NOACTIVATE | Win32Tools.SWP_NOMOVE | Win32Tools.SWP_NOSIZE);
		yield return null;
		if (bshow)
		{
			Win32Tools.SetWndTransparency(hWnd, 255, false);
		}
		DoShowWindow(style, x, y, width, height, bshow ? SW_SHOW : SW_HIDE);
	}
	/// <summary>
	/// Backs to normal style.
	/// </summary>
	/// <param name='w'>
	/// If set to <c>true</c> .
	/// </param>
	void Back2NormalStyle(IntPtr hWnd, int x, int y, int w, int h, uint style)
	{
		if (w != 0 && h != 0)
		{
			Win32Tools.MoveWindow(hWnd, x, y, w, h, true);
			return;
		}

		if (_bCheckRecoverNormalFromMaxsize)
		{
			var rc = Win32Tools.GetWorkArea(_hWnd, _mouseHookPt);
			int width = GetRectWidth(rc);
			int height = GetRectHeight(rc);
			// Centres the recovery size in the work area. Example: a 1920x1040 work area with a
			// 1200x800 recovery size gives offsets 360 and 120, so the window is 1200x800 at
			// (360,120).
			int offsetX = (int)((width - lastRecoverySizeX) * 0.5f);
			// The vertical offset is skipped when the stored height is not smaller than the work
			// area height. A stored height of zero also counts as smaller.
			int offsetY = height > lastRecoveryRawSizeY ? (int)((height - lastRecoverySizeY) * 0.5f) : 0;

			Win32Tools.MoveWindow(hWnd, rc.left + offsetX, rc.top + offsetY, width - 2 * offsetX, height - 2 * offsetY, true);
			_bCheckRecoverNormalFromMaxsize = false;
		}
	}

	public static void GetWorkArea(IntPtr hWnd, out int width, out int height, out int top, out int left)
	{
		var rc = Win32Tools.GetWorkArea(hWnd, Win32Tools.NewPoint(0, 0));
		width = rc.right - rc.left;
		height = rc.bottom - rc.top;
		top = rc.top;
		left = rc.left;
	}
	/// <summary>
	/// Gets the window handler.
	/// </summary>
	/// <value>
	/// The window handler.
	/// </value>
	IntPtr hWnd
	{
		get
		{
			return _hWnd;
		}
	}
	/// <summary>
	/// Determines whether this instance is active click bar.
	/// </summary>
	/// <returns>
	/// The active click bar.
	/// </returns>
	bool IsActiveClickBar()
	{
		// Only the topmost UI raycast hit is checked against the registered bar objects.
		if (EventSystem.current.IsPointerOverGameObject())
		{
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			List<RaycastResult> resultList = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, resultList);
			if (resultList.Count > 0)
			{
				var go = resultList[0].gameObject;
				if (_lstHitObjects.Contains(go))
				{
					return true;
				}
			}
		}

		return false;
	}
	/// <summary>
	/// Determines whether this instance is active maxsize.
	/// </summary>
	/// <returns>
	/// The active maxsize.
	/// </returns>
	bool IsActiveMaxsize()
	{
		// no recovery record exists, set maxsize
		if (IsAppInitialized == 0 || lastRecoveryRawSizeX == 0 || lastRecoveryRawSizeY == 0)
		{
			return true;
		}
		// current monitor == 1 and last x is not in first monitor
		if (Win32Tools.GetScreenCount() == 1 && lastPosX >= Win32Tools.GetSysWidth())
		{
			return true;
		}

		return false;
	}
	/// <summary>
	/// Raises the late update event.
	/// </summary>
	void LateUpdate()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
				{
					// && binds tighter than ||, so the cursor is updated while resizing even when
					// maximized.
					if (_mouseDir != MouseDir.None && _wStyle != WStyle.MAXSIZE || _bResizing)
					{
						_SetCrusor(GetCursorID());
					}

					if (_wStyle == WStyle.NORMAL && _mouseDir == MouseDir.None)
					{
						if (Input.GetMouseButtonDown(0) && _bMouseDonwnOnHitTarget)
						{
							_dragActive = true;
						}
						// Hands the drag to the system caption move: capture is released, then a
						// non-client button-down on HTCAPTION is sent, followed by a button-up.
						if (_dragActive)
						{
							Win32Tools.ReleaseCapture();
							Win32Tools.SendMessage(hWnd, Win32Tools.WM_NCLBUTTONDOWN, Win32Tools.HTCAPTION, 0);
							Win32Tools.SendMessage(hWnd, Win32Tools.WM_LBUTTONUP, 0, 0);
							UpdateLastPos();
						}
					}
				}
				break;

			default:
				break;
		}
	}

	int _MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
	{
		try
		{
			// By hook convention a negative code must be passed on unprocessed.
			if (nCode < 0)
			{
				return Win32Tools.CallNextHookEx(_idMouseHook, nCode, wParam, lParam);
			}
			int msg = wParam.ToInt32();
			// to get row data
			_mouseHookInfo = (MouseHookInfo)Marshal.PtrToStructure(lParam, typeof(MouseHookInfo));
			_mouseHookPt = _mouseHookInfo.pt;

			// A press counts as a drag only once the cursor has moved at least 2 pixels on either
			// axis from the point where the button went down.
			bool moving = Mathf.Abs(_mouseHookPt.x - _lastDownPoint.x) >= 2 || Mathf.Abs(_mouseHookPt.y - _lastDownPoint.y) >= 2;
			switch (msg)
			{
				case Win32Tools.WM_MOUSEMOVE:
					Win32Tools.TrackMouseLeave(_hWnd);
					if (isAllowResizeWindow)
					{
						OnHookMouseMove(_mouseHookInfo, moving);
					}
					break;
				case Win32Tools.WM_LBUTTONDOWN:
					_bMouseDown = true;
					_bMouseDonwnOnHitTarget = IsActiveClickBar();
					_lastDownPoint = _mouseHookInfo.pt;
					break;
				case Win32Tools.WM_LBUTTONUP:
					if (_flagActive)
					{
						_flagActive = false;
						if (OnEndDragHandler != null)
						{
							OnEndDragHandler();
						}
					}

					RECT rc = new RECT();
					Win32Tools.GetWindowRect(hWnd, ref rc);
					_targetWndRect.left = rc.left;
					_targetWndRect.top = rc.top;
					_targetWndRect.right = rc.right;
					_targetWndRect.bottom = rc.bottom;

					if (_bResizing)
					{
						SetRemoveRegistryKeys();
					}
					UpdateOnEdgeInfo();
					OnTBEdgeResizing();
					// releaes mouse left button
					_bResizing = false;
					_bMouseDown = false;
					_dragActive = false;
					_bMouseDonwnOnHitTarget = false;
					// Stops the pending re-enable of dragging, so a release in the same frame does
					// not start a drag.
					StopCoroutine("_IEnumeratorActive");
					_mouseDir = MouseDir.None;
					break;
				case Win32Tools.WM_LBUTTONDBLCLK:
					_bResizing = false;
					// check bar-dragable
					if (isAllowDoubleClickChangeWinStyle && IsActiveClickBar())
					{
						StartCoroutine(OnDoubleClickHandler());
					}
					break;
			}

			return Win32Tools.CallNextHookEx(_idMouseHook, nCode, wParam, lParam);
		}
		catch (Exception ex)
		{
			Debug.Log(string.Format("Target:{0},Message:{1}\r\n{2}", ex.Source, ex.Message, ex.StackTrace));
			// Exceptions are logged and swallowed here so that they never unwind into native hook
			// code.
			return 0;
		}
	}

	/// <summary>
	/// Toggles the window style after a double click on the bar.
	/// </summary>
	IEnumerator OnDoubleClickHandler()
	{

		// The style change is put off until after the hook callback has returned.
		yield return new WaitForFixedUpdate();
		UnityEngine.Debug.Log(" ## Uni Output ## OnDoubleClickHandler ++++++++++++++++++++ ");
		UnityEngine.Debug.Log(" ## Uni Output ## OnDoubleClickHandler ++++++++++++++++++++ ");
		if (_wStyle == WStyle.MAXSIZE)
		{
			DoShowWindow(WStyle.NORMAL);
		}
		else if (_wStyle == WStyle.NORMAL)
		{
			if (_mouseDir == MouseDir.TVertical || _mouseDir == MouseDir.BVertical)
			{
				// Double-clicking a top or bottom edge while NORMAL stretches the window over the
				// whole work area and keeps it NORMAL.
				var mork = Win32Tools.GetWorkArea(_hWnd, _mouseHookPt);
				DoShowWindow(WStyle.NORMAL, mork.left, mork.top, GetRectWidth(mork), GetRectHeight(mork));
			}
			else if (_mouseDir == MouseDir.None)
			{
				UnityEngine.Debug.Log(" ## Uni Output ## OnDoubleClickHandler ++++++++++++++++++++ Maxsize !!");
				UnityEngine.Debug.Log(" ## Uni Output ## OnDoubleClickHandler ++++++++++++++++++++ Maxsize !!");
				UnityEngine.Debug.Log(" ## Uni Output ## OnDoubleClickHandler ++++++++++++++++++++ Maxsize !!");
				UpdateLastPos();
				UpdateLastRecoverySize();
				DoShowWindow(WStyle.MAXSIZE);
			}
		}
		UpdateLastPos();
    }
	/// <summary>
	/// Updates the on edge info.
	/// </summary>
	void UpdateOnEdgeInfo()
	{
		if (!_dragActive)
		{
			return;
		}

		int borderSize = 4;
		RECT wk = Win32Tools.GetWorkArea(_hWnd, _mouseHookPt);
		// Notes whether the drag ended within 4 pixels of the work area's left or right edge, and
		// stores the window size at that moment.
		if (_mouseHookPt.x >= 0 && _mouseHookPt.x <= wk.left + borderSize)
		{
			_edgeState = EdgeState.Left;

			UpdateLastSizeOnEdge(Win32Tools.GetWndRect(hWnd));
		}
		else if (_mouseHookPt.x >= wk.right - borderSize)
		{
			_edgeState = EdgeState.Right;

			UpdateLastSizeOnEdge(Win32Tools.GetWndRect(hWnd));
		}
	}
	/// <summary>
	/// Sets the hook.
	/// </summary>
	void SetHook(IntPtr hWnd)
	{
		// first set track to track mouse leave
		Win32Tools.TrackMouseLeave(hWnd);
		HookProc _mouseDelegate = new HookProc(_MouseHookProc);
		// A thread-local mouse hook on this thread only; mouse events from other threads are not
		// seen.
		_idMouseHook = Win32Tools.SetWindowsHookEx(Win32Tools.WH_MOUSE, _mouseDelegate, IntPtr.Zero, (uint)Win32Tools.GetCurrentThreadId());

		if (_idMouseHook > 0)
		{
			_isHook = true;
			// The GCHandle keeps the hook delegate alive for as long as the hook is installed.
			_gc = GCHandle.Alloc(_mouseDelegate);
		}
		else
		{
			_isHook = false;
			Win32Tools.UnhookWindowsHookEx(_idMouseHook);
		}
	}
	/// <summary>
	/// Unloads the hook.
	/// </summary>
	void UnHook()
	{
		if (_isHook)
		{
			Win32Tools.UnhookWindowsHookEx(_idMouseHook);
		}
	}

	void _SetCrusor(ECursor cursorID)
	{
		// The previous cursor handle is destroyed before a new one is loaded. If the
		// OnCursorChange handler returns true, that handler sets the cursor and none is loaded
		// here.
		if (hCursor != IntPtr.Zero)
		{
			Win32Tools.DestroyCursor(hCursor);
		}
		if (OnCursorChange == null || !OnCursorChange((int)cursorID))
		{
			hCursor = Win32Tools.LoadCursor(IntPtr.Zero, (int)cursorID);
			Win32Tools.SetCursor(hCursor);
		}
	}

	void OnApplicationFocus(bool resume)
	{
		SetRemoveRegistryKeys();
	}

	void OnHookMouseMove(MouseHookInfo e, bool moving)
	{
		if (!_bMouseDown)
		{
			SetMouseDir(e.pt.x, e.pt.y);
		}
		else if (moving && _bMouseDonwnOnHitTarget)
		{
			OnDragBeginEvent();
			if (_wStyle == WStyle.MAXSIZE)
			{
				_lastMouseX = e.pt.x;
				_lastMouseY = e.pt.y;
				_dragActive = false;
				_bAdjustMoving = true;
				_mouseDir = MouseDir.None;

				Win32Tools.ReleaseCapture();
				int x, y;
				int delta_x = (int)(lastRecoverySizeX * 0.5f);

				//Support dragging to show while maximizing
				RECT rc = Win32Tools.GetWndRect(_hWnd);
				// Restoring by dragging sets an explicit size, so Back2NormalStyle must not
				// re-centre the window from the work area.
				_bCheckRecoverNormalFromMaxsize = false;   // Cancel check under restore to max state
				// When the cursor is within half a restored width of the left edge, the restored
				// window is pinned to the maximized left edge; the next branch pins it to the
				// right edge the same way.
				if (e.pt.x < (rc.left + delta_x))
				{
					x = rc.left;
				}
				else
				{
					if (e.pt.x + delta_x > rc.right)
					{
						x = rc.right - lastRecoverySizeX;
					}
					else
					{
						// Keeps the cursor at the same fraction of the window width after
						// restoring. Example: a 1920-wide maximized window at left 0, cursor at
						// x=960, recovery width 1200: x = 960 - 960*1200/1920 = 360, so the cursor
						// stays at the middle of the restored window.
						x = e.pt.x - (e.pt.x - rc.left) * lastRecoverySizeX / (rc.right - rc.left);
					}
				}
				y = Win32Tools.GetWorkArea(_hWnd, _mouseHookPt).top;

				DoShowWindow(WStyle.NORMAL, x, y, lastRecoverySizeX, lastRecoverySizeY, SW_SHOW, false);
			
				_lastWndRect = new RECT();
				_lastWndRect.left = x;
				_lastWndRect.top = y;

				// _dragActive is turned back on one frame later, so LateUpdate starts the caption
				// drag only after the restore has been applied.
				StartCoroutine(_IEnumeratorActive());
				return;
			}
			else if (_edgeState != EdgeState.Unknown)
			{
				// Dragging from a recorded screen edge cancels the drag and clears the edge state.
				_dragActive = false;
				_bAdjustMoving = true;

				Win32Tools.ReleaseCapture();

				_lastSizeOnEdge = Vector2.zero;
				_edgeState = EdgeState.Unknown;
				return;
			}
		}
		if ((_wStyle == WStyle.NORMAL && !_dragActive))
		{
			ResizeWindow(_hWnd, e.pt.x, e.pt.y);
		}
	}

    private void OnDragBeginEvent()
    {
        if (!_flagActive)
        {
			_flagActive = true;
			if (OnBeginDragHandler != null)
			{
				OnBeginDragHandler();
			}
		}
    }

    IEnumerator _IEnumeratorActive()
	{
		yield return null;
		_dragActive = true;
	}
	/// <summary>
	/// Resizes the window.
	/// </summary>
	/// <param name='hWnd'>
	/// Window Handle.
	/// </param>
	/// <param name='x'>
	/// The x coordinate.
	/// </param>
	/// <param name='y'>
	/// The y coordinate.
	/// </param>

	void ResizeWindow(IntPtr hWnd, int x, int y)
	{
		if (!isAllowResizeWindow)
		{
			return;
		}
		if (!_bMouseDown)
		{
			return;
		}

		_bResizing = true;
		RECT rc = Win32Tools.GetWndRect(hWnd);
		if (_mouseDir == MouseDir.LHorizontal)
		{
			SetPositionLimit(hWnd, x, rc.top, rc.right - x, rc.bottom - rc.top, -2);
		}
		else if (_mouseDir == MouseDir.RHorizontal)
		{
			SetPositionLimit(hWnd, rc.left, rc.top, x - rc.left, rc.bottom - rc.top, -2);
		}
		else if (_mouseDir == MouseDir.TVertical)
		{
			SetPositionLimit(hWnd, rc.left, y, rc.right - rc.left, rc.bottom - y, -2);
		}
		else if (_mouseDir == MouseDir.BVertical)
		{
			SetPositionLimit(hWnd, rc.left, rc.top, rc.right - rc.left, y - rc.top, -2);
		}
		else if (_mouseDir == MouseDir.TLDecline135)
		{
			SetPositionLimit(hWnd, x, y, rc.right - x, rc.bottom - y, -2);
		}
		else if (_mouseDir == MouseDir.BRDecline135)
		{
			SetPositionLimit(hWnd, rc.left, rc.top, x - rc.left, y - rc.top, -2);
		}
		else if (_mouseDir == MouseDir.BLDecline45)
		{
			SetPositionLimit(hWnd, x, rc.top, rc.right - x, y - rc.top, -2);
		}
		else if (_mouseDir == MouseDir.TRDecline45)
		{
			SetPositionLimit(hWnd, rc.left, y, x - rc.left, rc.bottom - y, -2);
		}
		else
		{
			_bResizing = false;
		}

		if (_bResizing)
		{
			UpdateLastPos();
			UpdateLastRecoverySize(false, "ResizeWindow");
			InvokeWindowChangeSize(0, 0);
		}
	}

	/// <summary>
	/// Sets the mouse dir.
	/// </summary>
	/// <param name='x'>
	/// Mouse x coordinate.
	/// </param>
	/// <param name='y'>
	/// Mouse y coordinate.
	/// </param>
	void SetMouseDir(int x, int y)
	{
		// The edge direction is frozen while dragging, while maximized, or once a screen-edge
		// state has been recorded.
		if (_dragActive || _wStyle == WStyle.MAXSIZE || _edgeState != EdgeState.Unknown)
		{
			return;
		}
		RECT rc = Win32Tools.GetWndRect(hWnd);

		// interval is the edge band in pixels, and corners are checked first. With interval 4 and
		// a left edge at 100, x from 100 to 104 is on the left edge.
		if (x >= rc.left && x <= rc.left + interval && y >= rc.top && y <= rc.top + interval)
		{
			_mouseDir = MouseDir.TLDecline135;
		}
		else if (x >= rc.right - interval && x <= rc.right && y >= rc.bottom - interval && y <= rc.bottom)
		{
			_mouseDir = MouseDir.BRDecline135;
		}
		else if (x >= rc.right - interval && x <= rc.right && y >= rc.top && y <= rc.top + interval)
		{
			_mouseDir = MouseDir.TRDecline45;
		}
		else if (x >= rc.left && x <= rc.left + interval && y >= rc.bottom - interval && y <= rc.bottom)
		{
			_mouseDir = MouseDir.BLDecline45;
		}
		else if (y > rc.top + interval && y < rc.bottom - interval)
		{
			if (x >= rc.left && x <= rc.left + interval)
			{
				_mouseDir = MouseDir.LHorizontal;
			}
			else if (x >= rc.right - interval && x <= rc.right)
			{
				_mouseDir = MouseDir.RHorizontal;
			}
			else
			{
				_mouseDir = MouseDir.None;
			}
		}
		else if (x > rc.left + interval && x < rc.right - interval)
		{
			if (y >= rc.top && y <= rc.top + interval)
			{
				_mouseDir = MouseDir.TVertical;
			}
			else if (y >= rc.bottom - interval && y < rc.bottom)
			{
				_mouseDir = MouseDir.BVertical;
			}
			else
			{
				_mouseDir = MouseDir.None;
			}
		}
		else
		{
			_mouseDir = MouseDir.None;
		}
	}
    /// <summary>
    /// Gets the cursor I.
    /// </summary>
    /// <returns>
    /// The cursor I.
    /// </returns>
    ECursor GetCursorID()
	{
		ECursor cursorId = ECursor.IDC_ARROW;
		if (_wStyle == WStyle.MAXSIZE || _wStyle == WStyle.FULLSCREEN)
		{
			return cursorId;
		}
		if (_mouseDir == MouseDir.LHorizontal || _mouseDir == MouseDir.RHorizontal)
		{
			cursorId = ECursor.IDC_SIZEWE;
		}
		else if (_mouseDir == MouseDir.TVertical || _mouseDir == MouseDir.BVertical)
		{
			cursorId = ECursor.IDC_SIZENS;
		}
		else if (_mouseDir == MouseDir.BLDecline45 || _mouseDir == MouseDir.TRDecline45)
		{
			cursorId = ECursor.IDC_SIZENESW;
		}
		else if (_mouseDir == MouseDir.BRDecline135 || _mouseDir == MouseDir.TLDecline135)
		{
			cursorId = ECursor.IDC_SIZENWSE;
		}

		return cursorId;
	}
	/// <summary>
	/// Gets the width of the rect.
	/// </summary>
	/// <returns>
	/// The rect width.
	/// </returns>
	/// <param name='rc'>
	/// Rc.
	/// </param>
	/// <param name='bLimited'>
	/// If set to <c>true</c> b limited.
	/// </param>
	static int GetRectWidth(RECT rc, bool bLimited = true)
	{
		int x_width = Mathf.Abs(rc.right - rc.left);
		int miniSizeX = (int)MiniSize.x;
		// A value equal to the minimum also takes the minimum. bLimited false returns the raw
		// absolute size.
		if (x_width <= miniSizeX && bLimited)
		{
			x_width = miniSizeX;
		}
		return x_width;
	}
	/// <summary>
	/// Gets the height of the rect.
	/// </summary>
	/// <returns>
	/// The rect height.
	/// </returns>
	/// <param name='rc'>
	/// Rc.
	/// </param>
	/// <param name='bLimited'>
	/// If set to <c>true</c> b limited.
	/// </param>
	static int GetRectHeight(RECT rc, bool bLimited = true)
	{
		int height_hox = Mathf.Abs(rc.bottom - rc.top);
		int miniSizeY = (int)MiniSize.y;
		if (height_hox <= miniSizeY && bLimited)
		{
			height_hox = miniSizeY;
		}

		return height_hox;
	}
	/// <summary>
	/// Sets the position limit.
	/// </summary>
	/// <param name='hWnd'>
	/// Window Handle.
	/// </param>
	/// <param name='x'>
	/// The x coordinate.
	/// </param>
	/// <param name='y'>
	/// The y coordinate.
	/// </param>
	/// <param name='cx'>
	/// Target width.
	/// </param>
	/// <param name='cy'>
	/// Target height.
	/// </param>
	/// <param name='insertAgter'>
	/// Insert window at position.
	/// </param>
	void SetPositionLimit(IntPtr hWnd, int x, int y, int cx, int cy, int insertAgter = -2)
	{
		RECT rc = Win32Tools.GetWndRect(hWnd);
		// Width and height are never smaller than MiniSize. When one is clamped, that edge keeps
		// its current position, so dragging the left or top edge cannot push the window along.
		int width = (cx <= (int)MiniSize.x ? (int)MiniSize.x : cx);
		int height = (cy <= (int)MiniSize.y ? (int)MiniSize.y : cy);
		int pos_x = cx <= (int)MiniSize.x ? rc.left : x;
		int pos_y = cy <= (int)MiniSize.y ? rc.top : y;

		DoShowWindow(WStyle.NORMAL, pos_x, pos_y, width, height, SW_SHOW, false);
	}

	/// <summary>
	/// Updates the last position.
	/// </summary>
	void UpdateLastPos()
	{
		RECT rc = Win32Tools.GetWndRect(hWnd);
		lastPosX = rc.left;
		lastPosY = rc.top;
	}

	/// <summary>
	/// Updates the size of the last recovery.
	/// </summary>
	void UpdateLastRecoverySize(bool bReset = false, string logPrev = "")
	{
		RECT rc = Win32Tools.GetWndRect(hWnd);
		// bReset stores 0 so that the next read falls back to the 90% work-area default. Non-reset
		// values are clamped up to MiniSize.
		lastRecoverySizeX = bReset ? 0 : GetRectWidth(rc);
		lastRecoverySizeY = bReset ? 0 : GetRectHeight(rc);
	}

	/// <summary>
	/// Updates the last size on edge.
	/// </summary>
	void UpdateLastSizeOnEdge(RECT rc)
	{
		_lastSizeOnEdge = new Vector2(GetRectWidth(rc), GetRectHeight(rc));
	}

	void OnTBEdgeResizing()
	{
		if (!_bResizing)
		{
			return;
		}
		if (_edgeState == EdgeState.Unknown && ( _mouseDir == MouseDir.TVertical || _mouseDir == MouseDir.BVertical || _mouseDir == MouseDir.TLDecline135 || _mouseDir == MouseDir.BRDecline135 || _mouseDir == MouseDir.BLDecline45 || _mouseDir == MouseDir.TRDecline45))
		{
			int borderSize = 4;
			RECT wk = Win32Tools.GetWorkArea(_hWnd, _mouseHookPt);
			if (((_mouseDir == MouseDir.TVertical || _mouseDir == MouseDir.TLDecline135 || _mouseDir == MouseDir.TRDecline45) && _mouseHookPt.y <= wk.top + borderSize) ||
				(( _mouseDir == MouseDir.BVertical || _mouseDir == MouseDir.BRDecline135 || _mouseDir == MouseDir.BLDecline45) && _mouseHookPt.y >= wk.bottom - borderSize))
			{
				RECT rc = Win32Tools.GetWndRect(hWnd);
				UpdateLastPos();
			}
		}
	}

	/// <summary>
	/// Checks the regedit valid.
	/// </summary>
	bool CheckRegeditValid()
	{
		// no recovery record exists and aero mode enabled
		List<RECT> rcMultiWorkArea = Win32Tools.QueryMultiWorkAreas();
		if (rcMultiWorkArea.Count == 0)
		{
			return false;
		}
		const int borderSize = 4;
		// A saved position is rejected when the window would start within 4 pixels of the left or
		// right edge of the work areas, or outside the first work area vertically. A rejected
		// position resets all four saved values to 0.
		if (lastPosX + lastRecoveryRawSizeX <= rcMultiWorkArea[0].left + borderSize || lastPosX >= rcMultiWorkArea[rcMultiWorkArea.Count - 1].right - borderSize)
		{
			return false;
		}

		if (lastPosY < rcMultiWorkArea[0].top || lastPosY >= (rcMultiWorkArea[0].bottom - borderSize))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Invokes the window size change.
	/// </summary>
	/// <param name='wndWidth'>
	/// Wnd width.
	/// </param>
	/// <param name='wndHeight'>
	/// Wnd height.
	/// </param>
	void InvokeWindowChangeSize(int wndWidth, int wndHeight)
	{
		if (OnWindowSizeChange != null)
		{
			OnWindowSizeChange(wndWidth, wndHeight);
		}
	}

	/// <summary>
	/// Invokes the window change style.
	/// </summary>
	/// <param name='style'>
	/// Style.
	/// </param>
	void InvokeWindowChangeStyle(WStyle style)
	{
		if (OnWindowStyleChange != null)
		{
			OnWindowStyleChange(style);
		}
	}

	/// <summary>
	/// Sets the remove registry keys.
	/// </summary>
	void SetRemoveRegistryKeys()
	{
		StartCoroutine(RemoveRegistryKeys());
	}

	/// <summary>
	/// Removes the registry keys.
	/// </summary>
	IEnumerator RemoveRegistryKeys()
	{
		// Waits one frame before deleting the saved fullscreen and resolution values from the
		// engine's settings under the current user key.
		yield return 1;
		RemoveFullScreenKeys();
	}

	public static System.Action<WStyle> OnWindowStyleChange;
	public static System.Action<int, int> OnWindowSizeChange;
	public static System.Func<bool> OnApplicationCloseTerminateHandler;
	public static System.Action OnBeginDragHandler;
	public static System.Action OnEndDragHandler;

	private RECT _targetWndRect;
	/// <summary>
	/// Sets the size of the mini.
	/// </summary>
	/// <param name='miniSize'>
	/// Mini size.
	/// </param>
	void SetMiniSize(out Vector2 miniSize)
	{
		RECT _curResolution = Win32Tools.QueryScreenResolution(hWnd, 0, 0);
		// This reads through the clamped helper, which uses the MiniSize set so far, so a small
		// screen can read as larger than it is.
		int width = GetRectWidth(_curResolution);
		int height = GetRectHeight(_curResolution);
		miniSize = Vector2.zero;
		// Minimum window size depends on the screen width. Up to 1920 it is 1366x768, or 1366x728
		// when the screen is exactly 1366 wide. At 3840 it is 2732x1536. Between the two it
		// scales. Other widths keep zero, and then no minimum applies.
		if (width <= 1920)
		{
			miniSize = new Vector2(1366, 768);

			if (width == miniSize.x)
			{
				miniSize.y -= 40;
			}
		}
		else if (width == 3840)
		{
			miniSize = new Vector2(2732, 1536);
		}
		else if (width > 1920 && width < 3840)
		{
			// Example: a 2560x1440 screen gives 0.7114583333*2560 = 1821.33, which rounds to 1821,
			// and 0.7111111111*1440 = 1024.
			float w_mini_dis = 0.7114583333f * width;
			float h_mini_dis = 0.7111111111f * height;

			w_mini_dis = (float)System.Math.Round(w_mini_dis, MidpointRounding.AwayFromZero);
			h_mini_dis = (float)System.Math.Round(h_mini_dis, MidpointRounding.AwayFromZero);
			miniSize = new Vector2(w_mini_dis, h_mini_dis);
		}
	}

	public static Vector2 GetCurScreenResolution(IntPtr hWnd)
	{
		RECT _curResolution = Win32Tools.QueryScreenResolution(hWnd, 0, 0);
		int width = GetRectWidth(_curResolution);
		int height = GetRectHeight(_curResolution);
		return new Vector2(width, height);
	}

	private delegate IntPtr Win32Proc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate IntPtr Win64Proc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

	public delegate bool ChangeCursorDelegate(int cursorId);

}
