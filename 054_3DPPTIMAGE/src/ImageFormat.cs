/*
 * Image file formats; Unknown is first, so it is the enum's default value.
 */
namespace _3DPPT_IMAGE
{
    public enum ImageFormat
    {
        Unknown,
        Png,
        Jpeg,
        Jpg,
        Bmp,
        Gif,
        Emf,
        Wmf,
        WebP,
        TiffCMYK
    }
}
