/*
 * Plain 16-bit-per-channel CMYK and RGB color records, in the shape that Mscms.TranslateColors
 * takes as input and output.
 */
using System.Drawing.Imaging;


namespace PriviZo.PPTParseRender
{
    internal struct MCMYKColor
    {
        public ushort cyan;
        public ushort magenta;
        public ushort yellow;
        public ushort black;
    }

    internal struct MRGBColor
    {
        public ushort red;
        public ushort green;
        public ushort blue;
    }
}
