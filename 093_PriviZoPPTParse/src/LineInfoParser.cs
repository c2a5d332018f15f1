/*
 * Overlays a shape's outline settings, taken from a DrawingML snippet, onto a LineInfo that
 * already holds the style's line. Parse loads the XML and takes the root's a:ln child. It converts
 * the width from EMU and maps the cap attribute. It then walks a:ln's children for fill, dash,
 * join and arrow heads, handing the last two to GetDashPattern and GetCapInfo. Only what the XML
 * names is changed, and parse errors are logged rather than thrown.
 */
using System;
using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// The outline of the DrawingML properties the engine keeps beside the ODF (nd:spPr, decoded):
    /// the root's a:ln (width in EMU, cap, fill, preset dash, join, arrow heads) over the line read
    /// from the style. Without an a:ln the line stays as it is.
    /// </summary>
    public static class LineInfoParser
    {
        /// <summary>
        /// lineInfo is edited in place, so if an exception stops parsing partway, the fields
        /// already set stay changed.
        /// </summary>
        public static void Parse(ref LineInfo lineInfo, string xml)
        {
            // Null or empty XML changes nothing.
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            try
            {
                // The parser is disposed when the using block ends, including on the early return
                // below.
                using (RapidXmlParser parser = new RapidXmlParser())
                {
                    parser.Load(xml);
                    // Only an a:ln directly under the root element is looked at; one nested deeper
                    // is not found.
                    NodeElement ln = parser.FirstNode().FirstNode("a:ln");
                    if (!ln.IsValid())
                    {
                        return;
                    }
                    if (ln.HasAttribute("w"))
                    {
                        // Width is in EMU, 12700 to the point: w="25400" is 2 points before
                        // conversion to pixels.
                        lineInfo.width = UnitConverter.PoundToPixel(ln.AttributeFloat("w") / 12700f);
                    }
                    // A missing or unknown cap value leaves the endpoint as the style set it.
                    switch (ln.AttributeString("cap"))
                    {
                        case "rnd":
                            lineInfo.endpoint = EndpointType.Circular;
                            break;
                        case "sq":
                            lineInfo.endpoint = EndpointType.Square;
                            break;
                        case "flat":
                            lineInfo.endpoint = EndpointType.Plane;
                            break;
                    }
                    // Children are applied in document order, so if two fills or two joins appear,
                    // the later one wins.
                    for (NodeElement node = ln.FirstNode(); node.IsValid(); node = node.NextSibling())
                    {
                        switch (node.GetName())
                        {
                            case "a:noFill":
                                lineInfo.fillType = FillType.None;
                                break;
                            case "a:solidFill":
                                lineInfo.fillType = FillType.Solid;
                                // The colour is read on top of a black base and then converted to
                                // the renderer's colour type.
                                ColorInfo color = new ColorInfo { BaseColor = RGBColor.Black };
                                PPTParseUtils.ReadXmlColorInfo(node.FirstNode(), ref color);
                                lineInfo.solidFillParam.solidColor = color.RealColor.ToPColor();
                                break;
                            case "a:gradFill":
                                lineInfo.fillType = FillType.Gradient;
                                // Of the gradient that is read, only the type, angle, centre
                                // rectangle and stop list are copied.
                                GradientInfo gradient = FillInfoParser.ReadGradient(node);
                                lineInfo.gradientFillParam.gradientType = gradient.gradient;
                                lineInfo.gradientFillParam.angle = gradient.angle;
                                lineInfo.gradientFillParam.centerRect = gradient.centerRect.ToPRect();
                                lineInfo.gradientFillParam.gradientPropList = gradient.gradientPropList;
                                break;
                            case "a:prstDash":
                                // The preset "solid", or an unknown preset, sets the pattern to
                                // null.
                                lineInfo.dashPattern = GetDashPattern(node.AttributeString("val"));
                                break;
                            case "a:round":
                                lineInfo.join = JoinType.Circular;
                                break;
                            case "a:bevel":
                                lineInfo.join = JoinType.Prism;
                                break;
                            case "a:miter":
                                lineInfo.join = JoinType.Mitre;
                                break;
                            case "a:headEnd":
                                lineInfo.startCap = GetCapInfo(node);
                                break;
                            case "a:tailEnd":
                                lineInfo.endCap = GetCapInfo(node);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LineInfoParser Func:Parse Info:{0}", e);
            }
        }

        /// <summary>
        /// The preset dashes as dash and gap lengths in line widths, as the style's dashes are given;
        /// a solid line has none.
        /// </summary>
        private static float[] GetDashPattern(string preset)
        {
            // dot and sysDot share one pattern. For example, dashDot gives dash 4, gap 3, dot 1,
            // gap 3, repeating.
            switch (preset)
            {
                case "dot":
                case "sysDot":
                    return new float[] { 1, 1 };
                case "dash":
                    return new float[] { 4, 3 };
                case "lgDash":
                    return new float[] { 8, 3 };
                case "dashDot":
                    return new float[] { 4, 3, 1, 3 };
                case "lgDashDot":
                    return new float[] { 8, 3, 1, 3 };
                case "lgDashDotDot":
                    return new float[] { 8, 3, 1, 3, 1, 3 };
                case "sysDash":
                    return new float[] { 3, 1 };
                case "sysDashDot":
                    return new float[] { 3, 1, 1, 1 };
                case "sysDashDotDot":
                    return new float[] { 3, 1, 1, 1, 1, 1 };
                default:
                    return null;
            }
        }

        /// <summary>
        /// An arrow head (a:headEnd, a:tailEnd): its kind, and its width and length (sm, med, lg) as
        /// the sizes 2, 3 and 5 the style's markers use.
        /// </summary>
        private static CapInfo GetCapInfo(NodeElement end)
        {
            CapInfo capInfo = new CapInfo();
            // A missing or unknown type gives CapType.None, but a size is still computed.
            switch (end.AttributeString("type"))
            {
                case "triangle":
                    capInfo.type = CapInfo.CapType.ArrowEnd;
                    break;
                case "arrow":
                    capInfo.type = CapInfo.CapType.ArrowOpen;
                    break;
                case "stealth":
                    capInfo.type = CapInfo.CapType.Stealth;
                    break;
                case "diamond":
                    capInfo.type = CapInfo.CapType.Diamond;
                    break;
                case "oval":
                    capInfo.type = CapInfo.CapType.Ellipse;
                    break;
                default:
                    capInfo.type = CapInfo.CapType.None;
                    break;
            }
            // w gives the x size and len the y size: w="lg" with len="sm" gives (5, 2).
            capInfo.size = new Vector2(GetCapSize(end.AttributeString("w")), GetCapSize(end.AttributeString("len")));
            return capInfo;
        }

        /// <summary>
        /// Anything other than sm or lg gives 3, including med, a missing attribute and an unknown
        /// value.
        /// </summary>
        private static float GetCapSize(string size)
        {
            switch (size)
            {
                case "sm":
                    return 2f;
                case "lg":
                    return 5f;
                default:
                    return 3f;
            }
        }
    }
}
