// Stands in for SharpFont's SharpFont.Internal.GlyphMetricsRec: FreeType's FT_Glyph_Metrics (26.6 values).
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct GlyphMetricsRec
    {
        public IntPtr width;
        public IntPtr height;
        public IntPtr horiBearingX;
        public IntPtr horiBearingY;
        public IntPtr horiAdvance;
        public IntPtr vertBearingX;
        public IntPtr vertBearingY;
        public IntPtr vertAdvance;
    }
}
