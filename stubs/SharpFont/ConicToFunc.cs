// Stands in for SharpFont's SharpFont.ConicToFunc: the outline-decomposition callback that draws a quadratic Bezier segment.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ConicToFunc(ref FTVector control, ref FTVector to, IntPtr user);
}
