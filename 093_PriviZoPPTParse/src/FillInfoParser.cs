/*
 * Fills a FillInfo in place from a DrawingML properties fragment. Parse walks the root's children
 * in order, so a later fill element overwrites fields an earlier one set, and it skips elements it
 * doesn't know. Gradient and picture fills first read rotWithShape, then go to ReadGradient or
 * ReadBlipFill. Fields a fill doesn't touch keep the values fillInfo already had. Any exception is
 * logged and leaves fillInfo with whatever was written before it.
 */
using System;
using System.Collections.Generic;
using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// The fill of the DrawingML properties the engine keeps beside the ODF (nd:spPr, nd:bgPr, a run's
    /// nd:arPr, decoded): the fill element among the root's children (a:noFill, a:solidFill,
    /// a:gradFill, a:pattFill, a:blipFill) refines the fill read from the style. Empty text leaves
    /// the fill as it is.
    /// </summary>
    public static class FillInfoParser
    {
        public static void Parse(ref FillInfo fillInfo, string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            try
            {
                using (RapidXmlParser parser = new RapidXmlParser())
                {
                    parser.Load(xml);
                    // FirstNode().FirstNode() steps from the root element down to its first child.
                    for (NodeElement node = parser.FirstNode().FirstNode(); node.IsValid(); node = node.NextSibling())
                    {
                        switch (node.GetName())
                        {
                            case "a:noFill":
                                fillInfo.type = FillType.None;
                                break;
                            case "a:solidFill":
                                fillInfo.type = FillType.Solid;
                                // The colour is read from a:solidFill's first child, the colour
                                // element itself.
                                PPTParseUtils.ReadXmlColorInfo(node.FirstNode(), ref fillInfo.colorInfo);
                                break;
                            case "a:gradFill":
                                fillInfo.type = FillType.Gradient;
                                ReadRotWithShape(node, ref fillInfo);
                                // The whole gradientInfo is replaced rather than merged with the
                                // style's.
                                fillInfo.gradientInfo = ReadGradient(node);
                                break;
                            case "a:pattFill":
                                fillInfo.type = FillType.Hatch;
                                // prst keeps the preset pattern name exactly as written.
                                fillInfo.hatchStyle = node.AttributeString("prst");
                                PPTParseUtils.ReadXmlColorInfo(node.FirstNode("a:fgClr").FirstNode(), ref fillInfo.foreColorInfo);
                                PPTParseUtils.ReadXmlColorInfo(node.FirstNode("a:bgClr").FirstNode(), ref fillInfo.backColorInfo);
                                break;
                            case "a:blipFill":
                                fillInfo.type = FillType.Texture;
                                ReadRotWithShape(node, ref fillInfo);
                                ReadBlipFill(node, ref fillInfo);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:FillInfoParser Func:Parse Info:{0}", e);
            }
        }

        /// <summary>
        /// a:gradFill: its stops (a:gsLst, positions in thousandths of a percent), a:lin (angle in
        /// 60000ths of a degree, clockwise as the renderer counts) or a:path (circle, rect, shape)
        /// with the focus a:fillToRect as ratios.
        /// </summary>
        internal static GradientInfo ReadGradient(NodeElement gradFill)
        {
            GradientInfo info = new GradientInfo();
            info.gradientPropList = new List<GradientProp>();
            // The default centre is a zero-size rect at 0.5,0.5, the middle of the box; it is used
            // when there is no a:fillToRect.
            info.centerRect = new Rect(0.5f, 0.5f, 0f, 0f);
            for (NodeElement gs = gradFill.FirstNode("a:gsLst").FirstNode("a:gs"); gs.IsValid(); gs = gs.NextSibling("a:gs"))
            {
                // A stop whose colour element is missing or unreadable stays black.
                ColorInfo color = new ColorInfo { BaseColor = RGBColor.Black };
                PPTParseUtils.ReadXmlColorInfo(gs.FirstNode(), ref color);
                // pos 50000 gives 0.5, halfway along the gradient.
                info.gradientPropList.Add(new GradientProp { position = gs.AttributeFloat("pos") / 100000f, colorInfo = color.RealColor.ToPColor() });
            }
            // Sorting gives the renderer ascending positions whatever order the file lists them
            // in; List.Sort is not stable, so stops with equal positions may swap.
            info.gradientPropList.Sort((a, b) => a.position.CompareTo(b.position));
            NodeElement lin = gradFill.FirstNode("a:lin");
            NodeElement path = gradFill.FirstNode("a:path");
            // a:path takes precedence over a:lin when both are present.
            if (path.IsValid())
            {
                switch (path.AttributeString("path"))
                {
                    case "circle":
                        info.gradient = GradientType.Radial;
                        break;
                    case "rect":
                        info.gradient = GradientType.Rectangle;
                        break;
                    // Any other value, such as "shape", becomes Path.
                    default:
                        info.gradient = GradientType.Path;
                        break;
                }
                NodeElement focus = path.FirstNode("a:fillToRect");
                if (focus.IsValid())
                {
                    float l = focus.AttributeFloat("l") / 100000f;
                    float t = focus.AttributeFloat("t") / 100000f;
                    float r = focus.AttributeFloat("r") / 100000f;
                    float b = focus.AttributeFloat("b") / 100000f;
                    // The focus rect is what remains after the insets: l=t=r=b=50000 gives (0.5,
                    // 0.5, 0, 0), the centre point, and all zeros give the whole box.
                    info.centerRect = new Rect(l, t, 1f - l - r, 1f - t - b);
                }
            }
            else
            {
                info.gradient = GradientType.Linear;
                if (lin.IsValid())
                {
                    // ang 5400000 gives 90; without a:lin the angle keeps GradientInfo's initial
                    // value.
                    info.angle = lin.AttributeFloat("ang") / 60000f;
                }
            }
            return info;
        }

        private static void ReadRotWithShape(NodeElement node, ref FillInfo fillInfo)
        {
            // Without the attribute the field keeps its current value; "1" means the fill rotates
            // with the shape, and any other value sets dontRotateWithShape.
            if (node.HasAttribute("rotWithShape"))
            {
                fillInfo.dontRotateWithShape = !"1".Equals(node.AttributeString("rotWithShape"), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// a:blipFill: the picture's opacity (a:alphaModFix), then either a:tile (offsets in EMU,
        /// scales in thousandths of a percent, alignment and flip) or a:stretch with its insets as
        /// ratios of the box.
        /// </summary>
        private static void ReadBlipFill(NodeElement blipFill, ref FillInfo fillInfo)
        {
            NodeElement alpha = blipFill.FirstNode("a:blip").FirstNode("a:alphaModFix");
            if (alpha.IsValid() && alpha.HasAttribute("amt"))
            {
                // amt 40000, meaning 40% opaque, gives a transparency of 0.6.
                fillInfo.bitmapTransparency = 1f - alpha.AttributeFloat("amt") / 100000f;
            }
            NodeElement tile = blipFill.FirstNode("a:tile");
            if (tile.IsValid())
            {
                // a:tile takes precedence: the early return skips a:stretch when both are present.
                fillInfo.repeat = RepeatType.Repeat;
                // tx and ty are in EMUs; dividing by 12700 gives points, which PoundToPixel then
                // converts.
                fillInfo.offsetX = UnitConverter.PoundToPixel(tile.AttributeFloat("tx") / 12700f);
                fillInfo.offsetY = UnitConverter.PoundToPixel(tile.AttributeFloat("ty") / 12700f);
                // A missing scale means 1, and sx 50000 gives 0.5.
                fillInfo.scaleX = tile.HasAttribute("sx") ? tile.AttributeFloat("sx") / 100000f : 1f;
                fillInfo.scaleY = tile.HasAttribute("sy") ? tile.AttributeFloat("sy") / 100000f : 1f;
                fillInfo.align = ToAlign(tile.AttributeString("algn"));
                string flip = tile.AttributeString("flip");
                // "xy" sets both mirrors; an absent value or "none" sets neither.
                fillInfo.mirrorInfo.horizontal = flip == "x" || flip == "xy";
                fillInfo.mirrorInfo.vertical = flip == "y" || flip == "xy";
                return;
            }
            NodeElement stretch = blipFill.FirstNode("a:stretch");
            if (stretch.IsValid())
            {
                fillInfo.repeat = RepeatType.Stretch;
                NodeElement rect = stretch.FirstNode("a:fillRect");
                if (rect.IsValid())
                {
                    // Insets are ratios of the box: l 10000 gives 0.1 of its width.
                    fillInfo.offsetLeft = rect.AttributeFloat("l") / 100000f;
                    fillInfo.offsetTop = rect.AttributeFloat("t") / 100000f;
                    fillInfo.offsetRight = rect.AttributeFloat("r") / 100000f;
                    fillInfo.offsetBottom = rect.AttributeFloat("b") / 100000f;
                }
            }
        }

        private static Align ToAlign(string algn)
        {
            // "tl", an empty string and any unknown value all fall through to LeftTop.
            switch (algn)
            {
                case "t":
                    return Align.Top;
                case "tr":
                    return Align.RightTop;
                case "l":
                    return Align.Left;
                case "ctr":
                    return Align.Center;
                case "r":
                    return Align.Right;
                case "bl":
                    return Align.LeftBottom;
                case "b":
                    return Align.Bottom;
                case "br":
                    return Align.RightBottom;
                default:
                    return Align.LeftTop;
            }
        }
    }
}
