using System.Runtime.InteropServices;

/// <summary>
/// Win32 POINT.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct POINT
{
	public int x;
	public int y;
}
