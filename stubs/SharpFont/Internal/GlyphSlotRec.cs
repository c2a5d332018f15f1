// Stands in for SharpFont's SharpFont.Internal.GlyphSlotRec: the head of FreeType's FT_GlyphSlotRec up to the
// outline, as laid out in memory.
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct GlyphSlotRec
    {
        public IntPtr library;
        public IntPtr face;
        public IntPtr next;
        public uint glyph_index;
        public IntPtr generic_data;
        public IntPtr generic_finalizer;
        public GlyphMetricsRec metrics;
        public IntPtr linearHoriAdvance;
        public IntPtr linearVertAdvance;
        public FTVector advance;
        public uint format;
        public BitmapRec bitmap;
        public int bitmap_left;
        public int bitmap_top;
        public OutlineRec outline;
    }
}
