/*
 * Image formats known to the renderer. GetImageFormat maps any format it does not recognize to
 * Unknown.
 */
namespace PriviZo.PPTParseRender
{
    public enum PImageFormat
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
