using System;

/// <summary>
/// A Win32 hook procedure (SetWindowsHookEx).
/// </summary>
public delegate int HookProc(int nCode, IntPtr wParam, IntPtr lParam);
