// Stands in for SharpFont's SharpFont.TrueType.OS2: a face's OS/2 table, of which the Unicode ranges are read.
namespace SharpFont.TrueType
{
    public class OS2
    {
        private readonly Internal.OS2Rec rec;

        internal OS2(Internal.OS2Rec rec)
        {
            this.rec = rec;
        }

        public uint UnicodeRange1
        {
            get { return (uint)rec.ulUnicodeRange1; }
        }

        public uint UnicodeRange2
        {
            get { return (uint)rec.ulUnicodeRange2; }
        }

        public uint UnicodeRange3
        {
            get { return (uint)rec.ulUnicodeRange3; }
        }

        public uint UnicodeRange4
        {
            get { return (uint)rec.ulUnicodeRange4; }
        }
    }
}
