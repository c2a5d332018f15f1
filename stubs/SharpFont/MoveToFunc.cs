// Stands in for SharpFont's SharpFont.MoveToFunc: the outline-decomposition callback that moves to the start of a new contour.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int MoveToFunc(ref FTVector to, IntPtr user);
}
