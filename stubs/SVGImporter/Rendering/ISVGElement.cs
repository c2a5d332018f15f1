// Stands in for SVG Importer's SVGImporter.Rendering.ISVGElement: an element of a loaded SVG, with its paint.
namespace SVGImporter.Rendering
{
    public interface ISVGElement
    {
        SVGPaintable paintable { get; }
    }
}
