/*
 * Draws lines and custom shapes, and each call returns the resulting image.
 */
namespace PriviZo.PPTParseRender
{
    public interface IShapeDrawer
    {
        PImage DrawLine(LineInfo line,PImage baseImage);

        PImage DrawLine(CustomLine line);

        PImage Draw(CustomShape shape);

    }
}
