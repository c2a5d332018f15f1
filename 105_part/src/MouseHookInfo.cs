using System;
using System.Runtime.InteropServices;

/// <summary>
/// Win32 MOUSEHOOKSTRUCT, what a WH_MOUSE hook receives.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MouseHookInfo
{
	public POINT pt;
	public IntPtr hwnd;
	public uint wHitTestCode;
	public IntPtr dwExtraInfo;
}
