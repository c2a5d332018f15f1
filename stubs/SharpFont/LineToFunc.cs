// Stands in for SharpFont's SharpFont.LineToFunc: the outline-decomposition callback that draws a straight segment.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LineToFunc(ref FTVector to, IntPtr user);
}
