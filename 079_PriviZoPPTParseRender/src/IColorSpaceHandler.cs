/*
 * Detects an image's color space and converts CMYK images to RGB.
 */
namespace PriviZo.PPTParseRender
{
    public interface IColorSpaceHandler
    {
        ColorSpaceType GetColorSpace(PImage pImage);

        PImage CMYK2RGB(PImage src, bool dispose = true);
    }
}
