// Stands in for the customised SVG Importer's SVGImporter.SVGImageStroke: the SVG image showing a shape's outline.
namespace SVGImporter
{
    public class SVGImageStroke : SVGImage
    {
    }
}
