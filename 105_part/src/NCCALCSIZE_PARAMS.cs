/*
 * Mirrors the Win32 layout field for field; lppos is the native pointer to a WINDOWPOS.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Win32 NCCALCSIZE_PARAMS (WM_NCCALCSIZE).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct NCCALCSIZE_PARAMS
{
	public RECT rcNewWindow;
	public RECT rcOldWindow;
	public RECT rcClient;
	public IntPtr lppos;
}
