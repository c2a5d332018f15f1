// Stands in for the customised SVG Importer's NSVGImporter.Data.ArrowType: how many ends of a line carry an arrow.
namespace NSVGImporter.Data
{
    public enum ArrowType
    {
        LineArrows_None,
        LineArrows_OneSides,
        LineArrows_TwoSides
    }
}
