// Stands in for SharpFont's SharpFont.CubicToFunc: the outline-decomposition callback that draws a cubic Bezier segment.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int CubicToFunc(ref FTVector control1, ref FTVector control2, ref FTVector to, IntPtr user);
}
