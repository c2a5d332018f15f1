using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// The document's colours as 079's fills take them.
    /// </summary>
    public static class ColorExtends
    {
        public static PColor ToPColor(this RGBColor color)
        {
            return new PColor(ToByte(color.a), ToByte(color.r), ToByte(color.g), ToByte(color.b));
        }

        private static byte ToByte(float channel)
        {
            return (byte)(channel <= 0f ? 0 : channel >= 1f ? 255 : (int)(channel * 255f + 0.5f));
        }
    }
}
