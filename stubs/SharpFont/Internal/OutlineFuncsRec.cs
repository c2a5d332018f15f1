// Stands in for SharpFont's internal record of FreeType's FT_Outline_Funcs: the four callbacks, shift and delta.
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct OutlineFuncsRec
    {
        public IntPtr moveTo;
        public IntPtr lineTo;
        public IntPtr conicTo;
        public IntPtr cubicTo;
        public int shift;
        public IntPtr delta;
    }
}
