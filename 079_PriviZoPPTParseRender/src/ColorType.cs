namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// The colour array types of mscms TranslateColors (icm.h COLORTYPE).
    /// </summary>
    internal enum ColorType : uint
    {
        COLOR_RGB = 2,
        COLOR_CMYK = 7,
    }
}
