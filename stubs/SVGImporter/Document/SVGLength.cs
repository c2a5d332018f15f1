// Stands in for SVG Importer's SVGImporter.Document.SVGLength: a length in user units.
namespace SVGImporter.Document
{
    public struct SVGLength
    {
        public readonly float value;

        public SVGLength(float value)
        {
            this.value = value;
        }
    }
}
