/*
 * Implemented by GDIImageFillHandler: fills behind an image, or renders a fill alone.
 */
namespace PriviZo.PPTParseRender
{

    /// <summary>
    /// Filling processor
    /// </summary>
    public interface IFillHandler
    {
        PImage Fill(PImage src, FillParam fillParam);

        PImage Generate(FillParam fillParam, int width, int height);
    }
}
