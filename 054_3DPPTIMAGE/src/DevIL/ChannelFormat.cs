/*
 * Pixel channel layouts passed to CopyPixels as Format, and read back by GetFormat for the bound
 * image.
 */
namespace _3DPPT_IMAGE.DevIL
{
    internal enum ChannelFormat
    {
        Alpha          = 0x1906,
        BGR            = 0x80E0,
        BGRA           = 0x80E1,
        ColorIndex     = 0x1900,
        Luminance      = 0x1909,
        LuminanceAlpha = 0x190A,
        RGB            = 0x1907,
        RGBA           = 0x1908
    }
}
