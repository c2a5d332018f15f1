// The project's own hatch patterns of a pattern fill, numbered as GDI+'s HatchStyle that draws them.
using HatchStyle = System.Drawing.Drawing2D.HatchStyle;

namespace PriviZo.DataProvider.BaseData.Fill
{
    /// <summary>
    /// The preset patterns of PowerPoint; each has the number of the GDI+ hatch that draws it, so a
    /// pattern converts to a HatchStyle by a cast.
    /// </summary>
    public enum Pattern
    {
        /// <summary>
        /// Each value is HatchStyle's own number, so (HatchStyle)pattern and (Pattern)hatchStyle
        /// convert with no table. A HatchStyle that has no member here casts to an unnamed Pattern
        /// value.
        /// </summary>
        Pct5 = (int)HatchStyle.Percent05,
        Pct10 = (int)HatchStyle.Percent10,
        Pct20 = (int)HatchStyle.Percent20,
        Pct25 = (int)HatchStyle.Percent25,
        Pct30 = (int)HatchStyle.Percent30,
        Pct40 = (int)HatchStyle.Percent40,
        Pct50 = (int)HatchStyle.Percent50,
        Pct60 = (int)HatchStyle.Percent60,
        Pct70 = (int)HatchStyle.Percent70,
        Pct75 = (int)HatchStyle.Percent75,
        Pct80 = (int)HatchStyle.Percent80,
        Pct90 = (int)HatchStyle.Percent90,
        /// <summary>
        /// Enum.GetValues and sorting list these members by value, which follows HatchStyle's
        /// numbering rather than the order written here.
        /// </summary>
        LtDnDiag = (int)HatchStyle.LightDownwardDiagonal,
        LtUpDiag = (int)HatchStyle.LightUpwardDiagonal,
        DkDnDiag = (int)HatchStyle.DarkDownwardDiagonal,
        DkUpDiag = (int)HatchStyle.DarkUpwardDiagonal,
        WdDnDiag = (int)HatchStyle.WideDownwardDiagonal,
        WdUpDiag = (int)HatchStyle.WideUpwardDiagonal,
        LtVert = (int)HatchStyle.LightVertical,
        LtHorz = (int)HatchStyle.LightHorizontal,
        NarVert = (int)HatchStyle.NarrowVertical,
        NarHorz = (int)HatchStyle.NarrowHorizontal,
        DkVert = (int)HatchStyle.DarkVertical,
        DkHorz = (int)HatchStyle.DarkHorizontal,
        DashDnDiag = (int)HatchStyle.DashedDownwardDiagonal,
        DashUpDiag = (int)HatchStyle.DashedUpwardDiagonal,
        DashHorz = (int)HatchStyle.DashedHorizontal,
        DashVert = (int)HatchStyle.DashedVertical,
        SmConfetti = (int)HatchStyle.SmallConfetti,
        LgConfetti = (int)HatchStyle.LargeConfetti,
        ZigZag = (int)HatchStyle.ZigZag,
        Wave = (int)HatchStyle.Wave,
        DiagBrick = (int)HatchStyle.DiagonalBrick,
        HorzBrick = (int)HatchStyle.HorizontalBrick,
        Weave = (int)HatchStyle.Weave,
        Plaid = (int)HatchStyle.Plaid,
        Divot = (int)HatchStyle.Divot,
        DotGrid = (int)HatchStyle.DottedGrid,
        DotDmnd = (int)HatchStyle.DottedDiamond,
        Shingle = (int)HatchStyle.Shingle,
        Trellis = (int)HatchStyle.Trellis,
        Sphere = (int)HatchStyle.Sphere,
        SmGrid = (int)HatchStyle.SmallGrid,
        /// <summary>
        /// A new member needs a HatchStyle that no other member uses: two members with one value
        /// are the same Pattern, and ToString may give either name.
        /// </summary>
        Cross = (int)HatchStyle.Cross,
        SmCheck = (int)HatchStyle.SmallCheckerBoard,
        LgCheck = (int)HatchStyle.LargeCheckerBoard,
        OpenDmnd = (int)HatchStyle.OutlinedDiamond,
        SolidDmnd = (int)HatchStyle.SolidDiamond,
    }
}
