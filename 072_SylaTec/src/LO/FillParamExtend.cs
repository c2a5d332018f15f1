/*
 * Turns a parsed slide fill description into the fill data object the renderer uses. The public
 * extension method switches on the fill kind and passes the matching sub-parameter to a private
 * converter. Each converter builds a new data object, copies fields across, and maps enum or
 * string values where the two libraries name them differently. A Background fill wraps a second
 * conversion of a separate backFill parameter and spans the whole page. Nothing is stored between
 * calls, so the methods can be called in any order.
 */
using PriviZo.PPTParseRender;
using PriviZo.DataProvider.BaseData.Fill;

namespace SylaTec.LO
{
    static class FillParamExtend
    {
        /// <summary>
        /// Returns null for None and for any fill type not listed, so callers must handle a null
        /// result. backFill, pageWidth and pageHeight are read only in the Background case. For
        /// example, a Background fill whose backFill is Solid yields a BackgroundFillData that
        /// holds a SolidFillData.
        /// </summary>
        public static FillData ToImageFill(this FillParam fillInfo, FillParam backFill,float pageWidth,float pageHeight)
        {
            FillData fill = null;
            switch (fillInfo.fillType)
            {
                case FillType.None:
                    fill = null;
                    break;
                case FillType.Solid:
                    fill = ToSolidFill(fillInfo.solidFillParam);
                    break;
                case FillType.Gradient:
                    fill = ToGradientFill(fillInfo.gradientFillParam);
                    break;
                case FillType.Texture:
                    fill = ToTextureFill(fillInfo.textureFillParam);
                    break;
                case FillType.Hatch:
                    fill = ToHatchFill(fillInfo.hatchFillParam);
                    break;
                // The inner switch goes only one level deep. A backFill that is itself Background,
                // or of any unlisted type, leaves backgroundFillData unassigned here and is not
                // resolved further.
                case FillType.Background:
                    fill = new BackgroundFillData();
                    var backImageFill = fill as BackgroundFillData;
                    // The area always starts at the origin and spans the page size, so a 960 by
                    // 540 page gives Rect(0, 0, 960, 540).
                    backImageFill.backgroundArea = new UnityEngine.Rect(0,0,pageWidth,pageHeight);
                    // backFill is dereferenced without a null check, so it must be non-null
                    // whenever fillInfo is a Background fill.
                    switch (backFill.fillType)
                    {
                        case FillType.None:
                            backImageFill.backgroundFillData = null;
                            break;
                        case FillType.Solid:
                            backImageFill.backgroundFillData = ToSolidFill(backFill.solidFillParam);
                            break;
                        case FillType.Gradient:
                            backImageFill.backgroundFillData = ToGradientFill(backFill.gradientFillParam);
                            break;
                        case FillType.Texture:
                            backImageFill.backgroundFillData = ToTextureFill(backFill.textureFillParam);
                            break;
                        case FillType.Hatch:
                            backImageFill.backgroundFillData = ToHatchFill(backFill.hatchFillParam);
                            break;
                    }

                    break;
                default:
                    break;
            }

            return fill;
        }

        /// <summary>
        /// Only the colour is carried over; no other solid-fill setting is read.
        /// </summary>
        private static SolidFillData ToSolidFill(SolidFillParam fillInfo)
        {
            SolidFillData imageFill = new SolidFillData();
            imageFill.color = fillInfo.solidColor;

            return imageFill;
        }

        /// <summary>
        /// Maps the gradient kind, then copies angle, centre rect and title rect, and rebuilds the
        /// colour stops as new GradientStop objects in the same order as gradientPropList.
        /// </summary>
        private static GradientFillData ToGradientFill(GradientFillParam fillInfo)
        {
            GradientFillData imageFill = new GradientFillData();
            // The two enums use different names. Radial becomes GT_Circle, Rectangle becomes
            // GT_Roll, Path becomes GT_Spread, TitleShadowRect becomes GT_Shade and
            // TitleShadowEllipse becomes GT_Title. An unlisted kind leaves type at its default.
            switch (fillInfo.gradientType)
            {
                case PriviZo.PPTParseRender.GradientType.Linear:
                    imageFill.type = PriviZo.DataProvider.BaseData.Fill.GradientType.GT_Linear;
                    break;
                case PriviZo.PPTParseRender.GradientType.Radial:
                    imageFill.type = PriviZo.DataProvider.BaseData.Fill.GradientType.GT_Circle;
                    break;
                case PriviZo.PPTParseRender.GradientType.Rectangle:
                    imageFill.type = PriviZo.DataProvider.BaseData.Fill.GradientType.GT_Roll;
                    break;
                case PriviZo.PPTParseRender.GradientType.Path:
                    imageFill.type = PriviZo.DataProvider.BaseData.Fill.GradientType.GT_Spread;
                    break;
                case PriviZo.PPTParseRender.GradientType.TitleShadowRect:
                    imageFill.type = PriviZo.DataProvider.BaseData.Fill.GradientType.GT_Shade;
                    break;
                case PriviZo.PPTParseRender.GradientType.TitleShadowEllipse:
                    imageFill.type = PriviZo.DataProvider.BaseData.Fill.GradientType.GT_Title;
                    break;
                default:
                    break;
            }
            imageFill.angle = fillInfo.angle;
            imageFill.centerRect = fillInfo.centerRect;
            imageFill.titleArea = fillInfo.titleRect;
            // A fresh list is made on every call. An empty gradientPropList gives an empty stop
            // list, and a null one throws at Count.
            imageFill.gradientStops = new System.Collections.Generic.List<GradientStop>();
            for (int i = 0; i < fillInfo.gradientPropList.Count; i++)
            {
                GradientStop stop = new GradientStop();
                stop.position = fillInfo.gradientPropList[i].position;
                stop.color = fillInfo.gradientPropList[i].colorInfo;
                imageFill.gradientStops.Add(stop);
            }

            return imageFill;
        }

        /// <summary>
        /// An unknown align value leaves alignment at its default value. Tiling is on only when
        /// repeat is exactly Repeat.
        /// </summary>
        private static TextureFillData ToTextureFill(TextureFillParam fillInfo)
        {
            TextureFillData imageFill = new TextureFillData();
            // Single-sided Align values gain Center on the other axis. For example, Bottom maps to
            // CenterBottom and Left maps to LeftCenter. Corner values keep their names.
            switch (fillInfo.align)
            {
                case Align.RightTop:
                    imageFill.alignment = Alignment.RightTop;
                    break;
                case Align.LeftBottom:
                    imageFill.alignment = Alignment.LeftBottom;
                    break;
                case Align.Bottom:
                    imageFill.alignment = Alignment.CenterBottom;
                    break;
                case Align.RightBottom:
                    imageFill.alignment = Alignment.RightBottom;
                    break;
                case Align.Left:
                    imageFill.alignment = Alignment.LeftCenter;
                    break;
                case Align.Center:
                    imageFill.alignment = Alignment.CenterCenter;
                    break;
                case Align.Right:
                    imageFill.alignment = Alignment.RightCenter;
                    break;
                case Align.LeftTop:
                    imageFill.alignment = Alignment.LeftTop;
                    break;
                case Align.Top:
                    imageFill.alignment = Alignment.CenterTop;
                    break;
                default:
                    break;
            }
            imageFill.tile = (fillInfo.repeat == RepeatType.Repeat);
            // The two mirror flags collapse into one MirrorType value; see GetMirrorType.
            imageFill.mirrorType = GetMirrorType(fillInfo.mirrorInfo);
            imageFill.filePath = fillInfo.imagePath;
            imageFill.transparency = fillInfo.bitmapTransparency;
            // Offsets and scales are copied as given, with no conversion of units or range.
            imageFill.offsetX = fillInfo.offsetX;
            imageFill.offsetY = fillInfo.offsetY;
            imageFill.offsetLeft = fillInfo.offsetLeft;
            imageFill.offsetRight = fillInfo.offsetRight;
            imageFill.offsetTop = fillInfo.offsetTop;
            imageFill.offsetBottom = fillInfo.offsetBottom;
            imageFill.scaleX = fillInfo.scaleX;
            imageFill.scaleY = fillInfo.scaleY;
            // Set to true on every call, whatever the input says.
            imageFill.rotateWithShape = true;

            return imageFill;
        }

        /// <summary>
        /// The pattern comes from the hatch style string, and the foreground and background colours
        /// are copied directly.
        /// </summary>
        private static PatternFillData ToHatchFill(HatchFillParam fillInfo)
        {
            PatternFillData imageFill = new PatternFillData();
            imageFill.pattern = GetPattern(fillInfo.hatchStyle);
            imageFill.foreground = fillInfo.foreColorInfo;
            imageFill.background = fillInfo.backColorInfo;

            return imageFill;
        }

        /// <summary>
        /// Covers all four combinations of the two flags. Both set gives Both, only horizontal
        /// gives Horizontal, only vertical gives Vertical, and neither gives None.
        /// </summary>
        private static MirrorType GetMirrorType(MirrorInfo mirrorInfo)
        {
            MirrorType t = MirrorType.None;
            if (mirrorInfo.horizontal && mirrorInfo.vertical)
            {
                t = MirrorType.Both;
            }
            else if (mirrorInfo.horizontal && !mirrorInfo.vertical)
            {
                t = MirrorType.Horizontal;
            }
            else if (!mirrorInfo.horizontal && mirrorInfo.vertical)
            {
                t = MirrorType.Vertical;
            }

            return t;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Null, empty or unlisted strings all fall back to
        /// Pct5, so "Weave" with a capital W returns Pct5 rather than Weave.
        /// </summary>
        private static Pattern GetPattern(string hatch)
        {
            // Pct5 is both the default and the result for "pct5", so a result of Pct5 does not
            // show whether the input was recognised.
            Pattern t = Pattern.Pct5;
            if (!string.IsNullOrEmpty(hatch))
            {
                switch (hatch)
                {
                    case "pct5":
                        t = Pattern.Pct5;
                        break;
                    case "pct10":
                        t = Pattern.Pct10;
                        break;
                    case "pct20":
                        t = Pattern.Pct20;
                        break;
                    case "pct25":
                        t = Pattern.Pct25;
                        break;
                    case "pct30":
                        t = Pattern.Pct30;
                        break;
                    case "pct40":
                        t = Pattern.Pct40;
                        break;
                    case "pct50":
                        t = Pattern.Pct50;
                        break;
                    case "pct60":
                        t = Pattern.Pct60;
                        break;
                    case "pct70":
                        t = Pattern.Pct70;
                        break;
                    case "pct75":
                        t = Pattern.Pct75;
                        break;
                    case "pct80":
                        t = Pattern.Pct80;
                        break;
                    case "pct90":
                        t = Pattern.Pct90;
                        break;
                    case "ltDnDiag":
                        t = Pattern.LtDnDiag;
                        break;
                    case "ltUpDiag":
                        t = Pattern.LtUpDiag;
                        break;
                    case "dkDnDiag":
                        t = Pattern.DkDnDiag;
                        break;
                    case "dkUpDiag":
                        t = Pattern.DkUpDiag;
                        break;
                    case "wdDnDiag":
                        t = Pattern.WdDnDiag;
                        break;
                    case "wdUpDiag":
                        t = Pattern.WdUpDiag;
                        break;
                    case "ltVert":
                        t = Pattern.LtVert;
                        break;
                    case "ltHorz":
                        t = Pattern.LtHorz;
                        break;
                    case "narVert":
                        t = Pattern.NarVert;
                        break;
                    case "narHorz":
                        t = Pattern.NarHorz;
                        break;
                    case "dkVert":
                        t = Pattern.DkVert;
                        break;
                    case "dkHorz":
                        t = Pattern.DkHorz;
                        break;
                    case "dashDnDiag":
                        t = Pattern.DashDnDiag;
                        break;
                    case "dashUpDiag":
                        t = Pattern.DashUpDiag;
                        break;
                    case "dashHorz":
                        t = Pattern.DashHorz;
                        break;
                    case "dashVert":
                        t = Pattern.DashVert;
                        break;
                    case "smConfetti":
                        t = Pattern.SmConfetti;
                        break;
                    case "lgConfetti":
                        t = Pattern.LgConfetti;
                        break;
                    case "zigZag":
                        t = Pattern.ZigZag;
                        break;
                    case "wave":
                        t = Pattern.Wave;
                        break;
                    case "diagBrick":
                        t = Pattern.DiagBrick;
                        break;
                    case "horzBrick":
                        t = Pattern.HorzBrick;
                        break;
                    case "weave":
                        t = Pattern.Weave;
                        break;
                    case "plaid":
                        t = Pattern.Plaid;
                        break;
                    case "divot":
                        t = Pattern.Divot;
                        break;
                    case "dotGrid":
                        t = Pattern.DotGrid;
                        break;
                    case "dotDmnd":
                        t = Pattern.DotDmnd;
                        break;
                    case "shingle":
                        t = Pattern.Shingle;
                        break;
                    case "trellis":
                        t = Pattern.Trellis;
                        break;
                    case "sphere":
                        t = Pattern.Sphere;
                        break;
                    case "smGrid":
                        t = Pattern.SmGrid;
                        break;
                    // This is the only key whose enum member has a different name: "lgGrid" maps
                    // to Pattern.Cross.
                    case "lgGrid":
                        t = Pattern.Cross;
                        break;
                    case "smCheck":
                        t = Pattern.SmCheck;
                        break;
                    case "lgCheck":
                        t = Pattern.LgCheck;
                        break;
                    case "openDmnd":
                        t = Pattern.OpenDmnd;
                        break;
                    case "solidDmnd":
                        t = Pattern.SolidDmnd;
                        break;
                    default:
                        break;
                }
            }

            // Always returns a valid Pattern and never throws.
            return t;
        }
    }
}
