// Stands in for SharpFont's SharpFont.Internal.OutlineRec: FreeType's FT_Outline.
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct OutlineRec
    {
        public short n_contours;
        public short n_points;
        public IntPtr points;
        public IntPtr tags;
        public IntPtr contours;
        public int flags;
    }
}
