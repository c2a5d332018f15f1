/*
 * The two color spaces that IColorSpaceHandler.GetColorSpace can report for an image.
 */
namespace PriviZo.PPTParseRender
{
    public enum ColorSpaceType
    {
        RGB,
        CMYK
    }
}
