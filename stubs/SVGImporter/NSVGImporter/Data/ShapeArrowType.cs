// Stands in for the customised SVG Importer's NSVGImporter.Data.ShapeArrowType: the end decoration of a line, in the
// order of the arrow catalogue's ids. The parts use older and newer names for the same ends.
namespace NSVGImporter.Data
{
    public enum ShapeArrowType
    {
        pointless = 0,
        none = 0,
        LineArrows_None = 0,
        triangle = 1,
        arrow = 1,
        Triangle_Arrows = 1,
        oval = 2,
        rhombus = 3,
        diamond = 3,
        cube = 4,
        CurveArrows_Arrow = 5
    }
}
