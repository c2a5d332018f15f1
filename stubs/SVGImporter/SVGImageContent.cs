// Stands in for the customised SVG Importer's SVGImporter.SVGImageContent: the SVG image showing a shape's fill.
namespace SVGImporter
{
    public class SVGImageContent : SVGImage
    {
    }
}
