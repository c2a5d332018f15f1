/*
 * Creates a GDI+ HatchBrush from a pattern name and two colors. ConvertHatchStyle maps short
 * pattern names to HatchStyle values with an exact, case-sensitive string switch. GetBrush then
 * builds the brush from that style and the fill's foreground and background colors.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// 图案画刷factory
    /// </summary>
    internal class HatchBrushFactory
    {
        public static Brush GetBrush(HatchFillParam param)
        {
            // This conversion never throws on an unknown name; it falls back to a default style
            // instead.
            HatchStyle style = ConvertHatchStyle(param.hatchStyle);
            Color backColor = param.backColorInfo;
            Color forceColor = param.foreColorInfo;

            // The HatchBrush constructor takes the foreground color before the background color,
            // so foreColorInfo goes second and backColorInfo third. The new brush belongs to the
            // caller.
            return new HatchBrush(style, forceColor, backColor);
        }

        private static HatchStyle ConvertHatchStyle(string hatch)
        {
            // Percent05 is returned for null, for an empty string and for any unmatched name.
            // Because the switch compares exact strings, this includes a differently cased name
            // such as "PCT10".
            HatchStyle style = HatchStyle.Percent05;
            if (!string.IsNullOrEmpty(hatch))
            {
                switch (hatch)
                {
                    // Each "pct" name maps to the Percent style with the same number, so "pct5"
                    // gives Percent05 and "pct90" gives Percent90. "pct5" matches the fallback, so
                    // it and an unknown name produce the same brush.
                    case "pct5":
                        style = HatchStyle.Percent05;
                        break;
                    case "pct10":
                        style = HatchStyle.Percent10;
                        break;
                    case "pct20":
                        style = HatchStyle.Percent20;
                        break;
                    case "pct25":
                        style = HatchStyle.Percent25;
                        break;
                    case "pct30":
                        style = HatchStyle.Percent30;
                        break;
                    case "pct40":
                        style = HatchStyle.Percent40;
                        break;
                    case "pct50":
                        style = HatchStyle.Percent50;
                        break;
                    case "pct60":
                        style = HatchStyle.Percent60;
                        break;
                    case "pct70":
                        style = HatchStyle.Percent70;
                        break;
                    case "pct75":
                        style = HatchStyle.Percent75;
                        break;
                    case "pct80":
                        style = HatchStyle.Percent80;
                        break;
                    case "pct90":
                        style = HatchStyle.Percent90;
                        break;
                    // For diagonals, the prefix lt, dk or wd selects the Light, Dark or Wide
                    // style, and Dn or Up selects Downward or Upward.
                    case "ltDnDiag":
                        style = HatchStyle.LightDownwardDiagonal;
                        break;
                    case "ltUpDiag":
                        style = HatchStyle.LightUpwardDiagonal;
                        break;
                    case "dkDnDiag":
                        style = HatchStyle.DarkDownwardDiagonal;
                        break;
                    case "dkUpDiag":
                        style = HatchStyle.DarkUpwardDiagonal;
                        break;
                    case "wdDnDiag":
                        style = HatchStyle.WideDownwardDiagonal;
                        break;
                    case "wdUpDiag":
                        style = HatchStyle.WideUpwardDiagonal;
                        break;
                    // Line patterns pair lt, nar or dk (Light, Narrow, Dark) with Vert or Horz
                    // (Vertical, Horizontal).
                    case "ltVert":
                        style = HatchStyle.LightVertical;
                        break;
                    case "ltHorz":
                        style = HatchStyle.LightHorizontal;
                        break;
                    case "narVert":
                        style = HatchStyle.NarrowVertical;
                        break;
                    case "narHorz":
                        style = HatchStyle.NarrowHorizontal;
                        break;
                    case "dkVert":
                        style = HatchStyle.DarkVertical;
                        break;
                    case "dkHorz":
                        style = HatchStyle.DarkHorizontal;
                        break;
                    // The dash prefix selects the Dashed styles, both diagonal and straight.
                    case "dashDnDiag":
                        style = HatchStyle.DashedDownwardDiagonal;
                        break;
                    case "dashUpDiag":
                        style = HatchStyle.DashedUpwardDiagonal;
                        break;
                    case "dashHorz":
                        style = HatchStyle.DashedHorizontal;
                        break;
                    case "dashVert":
                        style = HatchStyle.DashedVertical;
                        break;
                    // The sm and lg prefixes select Small and Large styles here and in the grid
                    // and checker names below; smCheck maps to SmallCheckerBoard.
                    case "smConfetti":
                        style = HatchStyle.SmallConfetti;
                        break;
                    case "lgConfetti":
                        style = HatchStyle.LargeConfetti;
                        break;
                    case "zigZag":
                        style = HatchStyle.ZigZag;
                        break;
                    case "wave":
                        style = HatchStyle.Wave;
                        break;
                    case "diagBrick":
                        style = HatchStyle.DiagonalBrick;
                        break;
                    case "horzBrick":
                        style = HatchStyle.HorizontalBrick;
                        break;
                    case "weave":
                        style = HatchStyle.Weave;
                        break;
                    case "plaid":
                        style = HatchStyle.Plaid;
                        break;
                    case "divot":
                        style = HatchStyle.Divot;
                        break;
                    // The dot prefix maps to Dotted: dotGrid gives DottedGrid and dotDmnd gives
                    // DottedDiamond.
                    case "dotGrid":
                        style = HatchStyle.DottedGrid;
                        break;
                    case "dotDmnd":
                        style = HatchStyle.DottedDiamond;
                        break;
                    case "shingle":
                        style = HatchStyle.Shingle;
                        break;
                    case "trellis":
                        style = HatchStyle.Trellis;
                        break;
                    case "sphere":
                        style = HatchStyle.Sphere;
                        break;
                    case "smGrid":
                        style = HatchStyle.SmallGrid;
                        break;
                    case "lgGrid":
                        style = HatchStyle.LargeGrid;
                        break;
                    case "smCheck":
                        style = HatchStyle.SmallCheckerBoard;
                        break;
                    case "lgCheck":
                        style = HatchStyle.LargeCheckerBoard;
                        break;
                    // openDmnd maps to OutlinedDiamond, a different word from the name's prefix;
                    // solidDmnd maps to SolidDiamond.
                    case "openDmnd":
                        style = HatchStyle.OutlinedDiamond;
                        break;
                    case "solidDmnd":
                        style = HatchStyle.SolidDiamond;
                        break;
                }
            }
            // Still Percent05 here if no case matched.
            return style;
        }
    }
}
