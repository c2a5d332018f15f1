// Stands in for the customised SVG Importer's SVGImporter.Data.PropertyLineType: whether a shape has an outline.
// The parts use several spellings for the same two states.
namespace SVGImporter.Data
{
    public enum PropertyLineType
    {
        None = 0,
        NoLine = 0,
        空心 = 0,
        LineColor = 1,
        HaveLine = 1,
        Line = 1,
        Single = 1
    }
}
