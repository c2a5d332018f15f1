/*
 * Sequential layout keeps the Win32 field order, so this can be marshalled from WM_GETMINMAXINFO's
 * lParam.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Win32 MINMAXINFO (WM_GETMINMAXINFO).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MINMAXINFO
{
	public POINT ptReserved;
	public POINT ptMaxSize;
	public POINT ptMaxPosition;
	public POINT ptMinTrackSize;
	public POINT ptMaxTrackSize;
}
