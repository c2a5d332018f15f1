/*
 * Produces an image with a shadow of the given color, from a file path.
 */
namespace PriviZo.PPTParseRender
{
    public interface IImageEffectHandler
    {

        PImage AddShadow(string filePath, PColor shadowColor);
    }
}
