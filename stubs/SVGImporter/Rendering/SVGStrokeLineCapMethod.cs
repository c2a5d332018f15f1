// Stands in for SVG Importer's SVGImporter.Rendering.SVGStrokeLineCapMethod: the SVG stroke-linecap values.
namespace SVGImporter.Rendering
{
    public enum SVGStrokeLineCapMethod
    {
        Butt,
        Round,
        Square
    }
}
