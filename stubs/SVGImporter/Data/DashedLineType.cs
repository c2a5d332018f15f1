// Stands in for the customised SVG Importer's SVGImporter.Data.DashedLineType: the dash style of an outline, in the
// order of the dash catalogue's ids. The parts use older and newer names for the same styles.
namespace SVGImporter.Data
{
    public enum DashedLineType
    {
        line = 0,
        Solid = 0,
        linestyle_solid = 0,
        round = 1,
        Circle = 1,
        linestyle_SysDot = 1,
        fixdash = 2,
        Square = 2,
        linestyle_SysDash = 2,
        dash = 3,
        dashedVar = 4,
        linestyle_SysDashVar = 4,
        dashDot = 5,
        linestyle_DashDot = 5,
        longDash = 6,
        linestyle_LongDash = 6,
        longDashDot = 7,
        linestyle_LongDashDot = 7,
        longDashDotDot = 8,
        linestyle_LongDashDotDot = 8
    }
}
