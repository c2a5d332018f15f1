// Stands in for SharpFont's SharpFont.GlyphSlot: the face's slot holding the last loaded glyph.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    public class GlyphSlot
    {
        private readonly IntPtr reference;

        internal GlyphSlot(IntPtr reference)
        {
            this.reference = reference;
        }

        private Internal.GlyphSlotRec Rec
        {
            get { return Marshal.PtrToStructure<Internal.GlyphSlotRec>(reference); }
        }

        public GlyphMetrics Metrics
        {
            get { return new GlyphMetrics(Rec.metrics); }
        }

        public Outline Outline
        {
            get { return new Outline(reference + (int)Marshal.OffsetOf<Internal.GlyphSlotRec>("outline")); }
        }

        public FTBitmap Bitmap
        {
            get { return new FTBitmap(Rec.bitmap); }
        }

        public void RenderGlyph(RenderMode mode)
        {
            FT.Check(FT.FT_Render_Glyph(reference, mode));
        }
    }
}
