// Stands in for SharpFont's SharpFont.GlyphMetrics: the size, bearings and advances of the loaded glyph (26.6).
namespace SharpFont
{
    public class GlyphMetrics
    {
        private readonly Internal.GlyphMetricsRec rec;

        internal GlyphMetrics(Internal.GlyphMetricsRec rec)
        {
            this.rec = rec;
        }

        public Fixed26Dot6 Width
        {
            get { return Fixed26Dot6.FromRawValue((int)rec.width); }
        }

        public Fixed26Dot6 Height
        {
            get { return Fixed26Dot6.FromRawValue((int)rec.height); }
        }

        public Fixed26Dot6 HorizontalBearingX
        {
            get { return Fixed26Dot6.FromRawValue((int)rec.horiBearingX); }
        }

        public Fixed26Dot6 HorizontalBearingY
        {
            get { return Fixed26Dot6.FromRawValue((int)rec.horiBearingY); }
        }

        public Fixed26Dot6 HorizontalAdvance
        {
            get { return Fixed26Dot6.FromRawValue((int)rec.horiAdvance); }
        }

        public Fixed26Dot6 VerticalBearingX
        {
            get { return Fixed26Dot6.FromRawValue((int)rec.vertBearingX); }
        }

        public Fixed26Dot6 VerticalBearingY
        {
            get { return Fixed26Dot6.FromRawValue((int)rec.vertBearingY); }
        }

        public Fixed26Dot6 VerticalAdvance
        {
            get { return Fixed26Dot6.FromRawValue((int)rec.vertAdvance); }
        }
    }
}
