using System.Drawing;
using SkiaSharp;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// An 8-bit ARGB colour as the fills and effects carry it; it converts to the GDI+ and Skia
    /// colours where a brush or paint is made, and to Unity's where the slide data keeps it.
    /// </summary>
    public struct PColor
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public PColor(byte a, byte r, byte g, byte b)
        {
            this.a = a;
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static PColor White
        {
            get { return new PColor(255, 255, 255, 255); }
        }

        public static PColor FromArgb(byte a, byte r, byte g, byte b)
        {
            return new PColor(a, r, g, b);
        }

        public static implicit operator System.Drawing.Color(PColor color)
        {
            return System.Drawing.Color.FromArgb(color.a, color.r, color.g, color.b);
        }

        public static implicit operator SKColor(PColor color)
        {
            return new SKColor(color.r, color.g, color.b, color.a);
        }

        public static implicit operator UnityEngine.Color32(PColor color)
        {
            return new UnityEngine.Color32(color.r, color.g, color.b, color.a);
        }

        public override string ToString()
        {
            return string.Format("ARGB({0},{1},{2},{3})", a, r, g, b);
        }
    }
}
