/*
 * Resolves the graphic style of a slide item and copies its fill, stroke, padding, clip, mirror
 * and effect settings into the item's IGraphicInfo. ParseItemGraphicInfo finds a
 * StyleGraphicProperties record, then runs the section parsers in a fixed order. Most sections
 * read the item's current value, change only the fields whose style attribute is present, and
 * write the value back. Centimetre lengths are turned into pixels with UnitConverter at 72, and
 * the base64 NdSpPr payload can further refine the fill and line. When the loVersion string is
 * "63", the item's rotation is adjusted last, after the mirror flags are known.
 */
using PriviZo.PPTParseRender;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PriviZo.PPTParse
{
    internal class LOSlideGraphicParser
    {
        /// <summary>
        /// Shared style table used for style, gradient, fill image and stroke-dash lookups.
        /// </summary>
        private Style _style;
        private int _pageIndex;
        /// <summary>
        /// Compared against "63" to decide whether the rotation step runs.
        /// </summary>
        private string _loVersion = string.Empty;

        public LOSlideGraphicParser(Style style, int pageIndex, string loVersion)
        {
            this._style = style;
            this._pageIndex = pageIndex;
            this._loVersion = loVersion;
        }

        /// <summary>
        /// Items that do not implement IGraphicInfo are left untouched. The graphic style named by
        /// styleName is used first. The presentation style is consulted only when that name is
        /// empty or does not resolve to a StyleGraphic. If neither gives properties, the item keeps
        /// all its current graphic info.
        /// </summary>
        public void ParseItemGraphicInfo(NodeElement itemNode, LOSlideItemData itemSlide)
        {
            if (!(itemSlide is IGraphicInfo))
                return;
            IGraphicInfo graphicInfo = itemSlide as IGraphicInfo;
            StyleGraphicProperties graphicProperties = (StyleGraphicProperties)null;
            if (!string.IsNullOrEmpty(itemSlide.styleName))
            {
                StyleGraphic style = this._style.GetStyle(OfficeStyleType.GraphicStyle, itemSlide.styleName) as StyleGraphic;
                if (style != null)
                    graphicProperties = style.GraphicProperties;
            }
            if (graphicProperties == null && !string.IsNullOrEmpty(itemSlide.presentationStyleName))
            {
                StylePresentation style = this._style.GetStyle(OfficeStyleType.Presentation, itemSlide.presentationStyleName) as StylePresentation;
                if (style != null)
                    graphicProperties = style.GraphicProperties;
            }
            if (graphicProperties == null)
                return;
            // ParseItemMirrorInfo must run before the rotation step, which receives the resulting
            // MirrorInfo.
            this.ParseItemFillInfo(graphicInfo, graphicProperties);
            this.ParseItemLineInfo(itemNode, graphicInfo, graphicProperties);
            this.ParseItemPaddingInfo(graphicInfo, graphicProperties);
            this.ParseItemClipInfo(graphicInfo, graphicProperties);
            this.ParseItemMirrorInfo(graphicInfo, graphicProperties);
            this.ParseItemImageEffectInfo(graphicInfo, graphicProperties);
            // The rotation step runs only when the version string is exactly "63"; any other
            // value, including empty, stops here.
            if (!(this._loVersion == "63"))
                return;
            LOSlideItemParseUtils.ParseItemRotation(graphicInfo.MirrorInfo, itemSlide);
        }

        /// <summary>
        /// Unlike the other sections, the fill starts from a fresh FillInfo, so any fill the item
        /// already had is replaced rather than merged.
        /// </summary>
        private void ParseItemFillInfo(IGraphicInfo graphicInfo, StyleGraphicProperties graphicProperties)
        {
            if (graphicInfo == null || graphicProperties == null)
                return;
            FillInfo fillInfo;
            fillInfo = new FillInfo();
            fillInfo.type = this.GetFillType(graphicProperties.DrawFill);
            fillInfo.colorInfo.BaseColor = graphicProperties.DrawFillColor.HexToColor();
            fillInfo.imageName = graphicProperties.DrawFillImageName;
            // The gradient is looked up by name whatever the fill type is, and it is attached
            // whenever the style table knows that name.
            StyleGradientProperties gradientProperty = this._style?.GetGradientProperty(graphicProperties.DrawFillGradientName);
            if (gradientProperty != null)
                fillInfo.gradientInfo = gradientProperty.ToGradientInfo();
            // The opacity percentage becomes a transparency: "80%" gives 1 - 80 × 0.01 = 0.2.
            if (!string.IsNullOrEmpty(graphicProperties.DrawOpacity))
                fillInfo.colorInfo.Transparency = 1f - float.Parse(graphicProperties.DrawOpacity.Replace("%", "")) * 0.01f;
            // An unrecognised repeat keyword leaves the repeat at its default.
            if (!string.IsNullOrEmpty(graphicProperties.StyleRepeat))
            {
                switch (graphicProperties.StyleRepeat)
                {
                    case "no-repeat":
                        fillInfo.repeat = RepeatType.None;
                        break;
                    case "repeat":
                        fillInfo.repeat = RepeatType.Repeat;
                        break;
                    case "stretch":
                        fillInfo.repeat = RepeatType.Stretch;
                        break;
                }
            }
            // The image path is resolved only when the style names a fill image.
            if (!string.IsNullOrEmpty(fillInfo.imageName))
                fillInfo.imagePath = this._style.GetBackImageData(fillInfo.imageName);
            if (!string.IsNullOrEmpty(graphicProperties.Align))
            {
                // An unknown alignment keyword falls back to LeftTop, but only when some alignment
                // string is present.
                Align align = Align.LeftTop;
                switch (graphicProperties.Align)
                {
                    case "top-left":
                        align = Align.LeftTop;
                        break;
                    case "top":
                        align = Align.Top;
                        break;
                    case "top-right":
                        align = Align.RightTop;
                        break;
                    case "left":
                        align = Align.Left;
                        break;
                    case "center":
                        align = Align.Center;
                        break;
                    case "right":
                        align = Align.Right;
                        break;
                    case "bottom-left":
                        align = Align.LeftBottom;
                        break;
                    case "bottom":
                        align = Align.Bottom;
                        break;
                    case "bottom-right":
                        align = Align.RightBottom;
                        break;
                }
                fillInfo.align = align;
            }
            // The encoded shape properties can refine the fill, and they are read only for fills
            // other than None.
            if (fillInfo.type != FillType.None)
                FillInfoParser.Parse(ref fillInfo, graphicProperties.NdSpPr.DecodeBase64());
            graphicInfo.FillInfo = fillInfo;
        }

        /// <summary>
        /// Starts from the item's existing LineInfo, so attributes missing from the style keep
        /// their earlier values.
        /// </summary>
        private void ParseItemLineInfo(NodeElement itemNode, IGraphicInfo graphicInfo, StyleGraphicProperties graphicProperties)
        {
            if (graphicProperties == null || graphicInfo == null)
                return;
            LineInfo lineInfo = graphicInfo.LineInfo;
            // "dash" maps to a solid fill type because the dash pattern comes separately from
            // DrawStrokeDash. Unknown keywords leave fillType as it was.
            if (!string.IsNullOrEmpty(graphicProperties.DrawStroke))
            {
                switch (graphicProperties.DrawStroke)
                {
                    case "none":
                        lineInfo.fillType = FillType.None;
                        break;
                    case "dash":
                    case "solid":
                        lineInfo.fillType = FillType.Solid;
                        break;
                }
            }
            if (!string.IsNullOrEmpty(graphicProperties.DrawStrokeWidth))
            {
                float strokeWidth = float.Parse(graphicProperties.DrawStrokeWidth.Replace("cm", ""));
                // A zero width on a stroke that is not None is replaced by 0.026 cm before
                // conversion, while a None stroke keeps zero. Because fillType is read here, the
                // stroke-type switch above must run first.
                float cm = lineInfo.fillType != FillType.None && (double)strokeWidth == 0.0 ? 0.026f : strokeWidth;
                lineInfo.width = UnitConverter.CentimeterToPixel(cm, 72f);
            }
            if (!string.IsNullOrEmpty(graphicProperties.DrawStrokeColor))
                lineInfo.solidFillParam.solidColor = graphicProperties.DrawStrokeColor.HexToColor().ToPColor();
            // The opacity percentage becomes an alpha byte: "50%" gives 50 × 2.55 = 127.5,
            // truncated to 127. It is set after the colour, so it replaces whatever alpha came
            // with that colour.
            if (!string.IsNullOrEmpty(graphicProperties.DrawStrokeOpacity))
                lineInfo.solidFillParam.solidColor.a = (byte)(float.Parse(graphicProperties.DrawStrokeOpacity.Replace("%", "")) * 2.55f);
            if (!string.IsNullOrEmpty(graphicProperties.DrawStrokeJoin))
            {
                switch (graphicProperties.DrawStrokeJoin)
                {
                    case "round":
                        lineInfo.join = JoinType.Circular;
                        break;
                    case "bevel":
                        lineInfo.join = JoinType.Prism;
                        break;
                    case "miter":
                        lineInfo.join = JoinType.Mitre;
                        break;
                }
            }
            // A missing marker gives a default CapInfo.
            lineInfo.startCap = this.GetCapInfo(graphicProperties.DrawMarkerStart);
            lineInfo.endCap = this.GetCapInfo(graphicProperties.DrawMarkerEnd);
            if (!string.IsNullOrEmpty(graphicProperties.DrawStrokeDash))
            {
                // The dash pattern is scaled by lineInfo.width, so it must be computed after the
                // width is set.
                StyleStrokeDash strokeDash = this._style.GetStrokeDash(graphicProperties.DrawStrokeDash);
                lineInfo.dashPattern = this.GetDashPattern(strokeDash, lineInfo.width);
            }
            // The decoded NdSpPr payload is applied last, so any values it carries win over the
            // style attributes above.
            if (!string.IsNullOrEmpty(graphicProperties.NdSpPr))
            {
                string base64Str = graphicProperties.NdSpPr.DecodeBase64();
                LineInfoParser.Parse(ref lineInfo, base64Str);
            }
            graphicInfo.LineInfo = lineInfo;
        }

        /// <summary>
        /// Maps a marker name to an arrow type by its prefix, and to a size by its third
        /// underscore-separated token. For example, "msArrowOpenEnd_x_6" gives ArrowOpen with size
        /// (3, 5). An unmatched prefix logs an error and yields type None, but the size is still
        /// computed. Fewer than three tokens log an error and use key "1", and an unknown key keeps
        /// the 2 × 2 default.
        /// </summary>
        private CapInfo GetCapInfo(string type)
        {
            CapInfo capInfo;
            capInfo = new CapInfo();
            if (string.IsNullOrEmpty(type))
                return capInfo;
            CapInfo.CapType capType = CapInfo.CapType.None;
            if (type.StartsWith("msArrowEnd"))
                capType = CapInfo.CapType.ArrowEnd;
            else if (type.StartsWith("msArrowOpenEnd"))
                capType = CapInfo.CapType.ArrowOpen;
            else if (type.StartsWith("msArrowStealthEnd"))
                capType = CapInfo.CapType.Stealth;
            else if (type.StartsWith("msArrowDiamondEnd"))
                capType = CapInfo.CapType.Diamond;
            else if (type.StartsWith("msArrowOvalEnd"))
                capType = CapInfo.CapType.Ellipse;
            else
                PLog.LogError("线帽箭头类型识别错误:" + type);
            float capWidth = 2f;
            float capLength = 2f;
            string sizeKey = "1";
            string[] parts = type.Split('_');
            if (parts.Length > 2)
                sizeKey = parts[2];
            else
                PLog.LogError("线帽箭头类型识别错误:" + type);
            // Keys 1 to 9 form a 3 × 3 grid: the width steps through 2, 3 and 5 every three keys,
            // and the length cycles through 2, 3 and 5 within each group.
            switch (sizeKey)
            {
                case "1":
                    capWidth = 2f;
                    capLength = 2f;
                    break;
                case "2":
                    capWidth = 2f;
                    capLength = 3f;
                    break;
                case "3":
                    capWidth = 2f;
                    capLength = 5f;
                    break;
                case "4":
                    capWidth = 3f;
                    capLength = 2f;
                    break;
                case "5":
                    capWidth = 3f;
                    capLength = 3f;
                    break;
                case "6":
                    capWidth = 3f;
                    capLength = 5f;
                    break;
                case "7":
                    capWidth = 5f;
                    capLength = 2f;
                    break;
                case "8":
                    capWidth = 5f;
                    capLength = 3f;
                    break;
                case "9":
                    capWidth = 5f;
                    capLength = 5f;
                    break;
            }
            // x holds the width and y the length.
            capInfo.size = new Vector2(capWidth, capLength);
            capInfo.type = capType;
            return capInfo;
        }

        /// <summary>
        /// Each side is converted on its own, and sides absent from the style keep the item's
        /// existing padding.
        /// </summary>
        private void ParseItemPaddingInfo(IGraphicInfo graphicInfo, StyleGraphicProperties graphicProperties)
        {
            if (graphicProperties == null || graphicInfo == null)
                return;
            PaddingInfo paddingInfo = graphicInfo.PaddingInfo;
            if (!string.IsNullOrEmpty(graphicProperties.FoPaddingTop))
                paddingInfo.paddingTop = UnitConverter.CentimeterToPixel(float.Parse(graphicProperties.FoPaddingTop.Replace("cm", "")), 72f);
            if (!string.IsNullOrEmpty(graphicProperties.FoPaddingBottom))
                paddingInfo.paddingBottom = UnitConverter.CentimeterToPixel(float.Parse(graphicProperties.FoPaddingBottom.Replace("cm", "")), 72f);
            if (!string.IsNullOrEmpty(graphicProperties.FoPaddingLeft))
                paddingInfo.paddingLeft = UnitConverter.CentimeterToPixel(float.Parse(graphicProperties.FoPaddingLeft.Replace("cm", "")), 72f);
            if (!string.IsNullOrEmpty(graphicProperties.FoPaddingRight))
                paddingInfo.paddingRight = UnitConverter.CentimeterToPixel(float.Parse(graphicProperties.FoPaddingRight.Replace("cm", "")), 72f);
            graphicInfo.PaddingInfo = paddingInfo;
        }

        private void ParseItemClipInfo(IGraphicInfo graphicInfo, StyleGraphicProperties graphicProperties)
        {
            if (graphicProperties == null || graphicInfo == null || string.IsNullOrEmpty(graphicProperties.FoClip))
                return;
            ClipInfo clipInfo = graphicInfo.ClipInfo;
            // Pulls every signed decimal number out of the clip string and uses the first four in
            // top, right, bottom, left order. Units are dropped and the values are kept as
            // written, not converted to pixels. For example, "rect(0.1cm, 0.2cm, 0.3cm, 0.4cm)"
            // gives top 0.1, right 0.2, bottom 0.3 and left 0.4.
            MatchCollection matchCollection = Regex.Matches(graphicProperties.FoClip, "[-+]?[0-9]*\\.?[0-9]+");
            float clipTop = float.Parse(matchCollection[0].Value);
            float clipRight = float.Parse(matchCollection[1].Value);
            float clipBottom = float.Parse(matchCollection[2].Value);
            float clipLeft = float.Parse(matchCollection[3].Value);
            // RectClipParam takes left, top, right, bottom, so the values are reordered here.
            clipInfo.clipShape = new RectClipParam(clipLeft, clipTop, clipRight, clipBottom);
            graphicInfo.ClipInfo = clipInfo;
        }

        /// <summary>
        /// Only "horizontal" or "vertical" sets a flag, and only to true. Existing flags are never
        /// cleared here, and other keywords change nothing.
        /// </summary>
        private void ParseItemMirrorInfo(IGraphicInfo graphicInfo, StyleGraphicProperties graphicProperties)
        {
            if (graphicProperties == null || graphicInfo == null)
                return;
            if (!string.IsNullOrEmpty(graphicProperties.StyleMirror))
            {
                MirrorInfo mirrorInfo = graphicInfo.MirrorInfo;
                switch (graphicProperties.StyleMirror)
                {
                    case "horizontal":
                        mirrorInfo.horizontal = true;
                        break;
                    case "vertical":
                        mirrorInfo.vertical = true;
                        break;
                }
                graphicInfo.MirrorInfo = mirrorInfo;
            }
        }

        /// <summary>
        /// Effect flags are only ever switched on, so a flag already set on the item survives a
        /// style that does not mention it.
        /// </summary>
        private void ParseItemImageEffectInfo(IGraphicInfo graphicInfo, StyleGraphicProperties graphicProperties)
        {
            if (graphicProperties == null || graphicInfo == null)
                return;
            ImageEffectInfo effectInfo = graphicInfo.ImageEffectInfo;
            // A visible shadow needs both offsets present as numbers with an optional "cm" suffix.
            // Opacity is optional and defaults to 0, and "40%" gives 0.4. The colour string is
            // stored as written.
            if (!string.IsNullOrEmpty(graphicProperties.DrawShadow) && graphicProperties.DrawShadow == "visible")
            {
                effectInfo.hasShadow = true;
                effectInfo.shadowInfo = new ShadowInfo()
                {
                    offsetX = UnitConverter.CentimeterToPixel(float.Parse(graphicProperties.DrawShadowOffsetX.Replace("cm", "")), 72f),
                    offsetY = UnitConverter.CentimeterToPixel(float.Parse(graphicProperties.DrawShadowOffsetY.Replace("cm", "")), 72f),
                    color = graphicProperties.DrawShadowColor,
                    opacity = graphicProperties.DrawShadowOpacity == null ? 0.0f : float.Parse(graphicProperties.DrawShadowOpacity.Replace("%", "")) * 0.01f
                };
            }
            if (!string.IsNullOrEmpty(graphicProperties.DrawSoftedge) && graphicProperties.DrawSoftedge == "visible")
                effectInfo.hasSoftedge = true;
            if (!string.IsNullOrEmpty(graphicProperties.DrawGlow) && graphicProperties.DrawGlow == "visible")
                effectInfo.hasGlow = true;
            if (!string.IsNullOrEmpty(graphicProperties.DrawReflectionSwitch) && graphicProperties.DrawReflectionSwitch == "visible")
                effectInfo.hasReflectionSwitch = true;
            // Both the shape 3D block and the text-body scene block can turn on the prism and
            // rotation flags. A camera preset of "orthographicFront" counts as no rotation.
            if (!string.IsNullOrEmpty(graphicProperties.DrawShape3d) && graphicProperties.DrawShape3d == "visible")
            {
                if (graphicProperties.DrawShape3dSp3d == "true")
                    effectInfo.hasPrism = true;
                if (!string.IsNullOrEmpty(graphicProperties.DrawShape3dCameraPrst) && graphicProperties.DrawShape3dCameraPrst != "orthographicFront")
                    effectInfo.hasShape3dRotation = true;
            }
            if (!string.IsNullOrEmpty(graphicProperties.DrawTextbodyScene3d) && graphicProperties.DrawTextbodyScene3d == "true")
            {
                if (graphicProperties.DrawTextbodySp3d == "true")
                    effectInfo.hasPrism = true;
                if (!string.IsNullOrEmpty(graphicProperties.DrawTextbodyScene3dPrst) && graphicProperties.DrawTextbodyScene3dPrst != "orthographicFront")
                    effectInfo.hasShape3dRotation = true;
            }
            graphicInfo.ImageEffectInfo = effectInfo;
        }

        /// <summary>
        /// Unknown or null fill names map to None.
        /// </summary>
        private FillType GetFillType(string drawFill)
        {
            FillType fillType = FillType.None;
            switch (drawFill)
            {
                case "none":
                    fillType = FillType.None;
                    break;
                case "bitmap":
                    fillType = FillType.Texture;
                    break;
                case "gradient":
                    fillType = FillType.Gradient;
                    break;
                case "hatch":
                    fillType = FillType.Hatch;
                    break;
                case "solid":
                    fillType = FillType.Solid;
                    break;
            }
            return fillType;
        }

        /// <summary>
        /// Builds dash and gap lengths in units of the stroke width, with the width first clamped
        /// to at least 1 pixel. A "cm" length is converted to pixels, raised to at least 1 pixel
        /// and divided by the width. A percentage is divided by the width in centimetres times
        /// 1000. Nothing is emitted unless drawDistance is set, so a null StrokeDash or a missing
        /// distance gives an empty array.
        /// </summary>
        private float[] GetDashPattern(StyleStrokeDash strokeDash, float strokeWidth)
        {
            strokeWidth = Mathf.Max(strokeWidth, 1f);
            var floatList = new System.Collections.Generic.List<float>();
            if (strokeDash != null)
            {
                // A count that fails to parse becomes 0, which drops that group from the pattern.
                int.TryParse(strokeDash.drawDots1, out int dots1Count);
                int.TryParse(strokeDash.drawDots2, out int dots2Count);
                float dots1Length = 0.0f;
                float dots2Length = 0.0f;
                if (!string.IsNullOrEmpty(strokeDash.drawDots1Length))
                {
                    if (strokeDash.drawDots1Length.Contains("%"))
                    {
                        float.TryParse(strokeDash.drawDots1Length.Replace("%", null), out dots1Length);
                        dots1Length /= UnitConverter.PixelToCentimeter(strokeWidth, 72f) * 1000f;
                    }
                    else
                    {
                        float.TryParse(strokeDash.drawDots1Length.Replace("cm", null), out dots1Length);
                        dots1Length = Mathf.Max(UnitConverter.CentimeterToPixel(dots1Length, 72f), 1f) / strokeWidth;
                    }
                }
                if (!string.IsNullOrEmpty(strokeDash.drawDots2Length))
                {
                    if (strokeDash.drawDots2Length.Contains("%"))
                    {
                        float.TryParse(strokeDash.drawDots2Length.Replace("%", null), out dots2Length);
                        dots2Length /= UnitConverter.PixelToCentimeter(strokeWidth, 72f) * 1000f;
                    }
                    else
                    {
                        float.TryParse(strokeDash.drawDots2Length.Replace("cm", null), out dots2Length);
                        dots2Length = Mathf.Max(UnitConverter.CentimeterToPixel(dots2Length, 72f), 1f) / strokeWidth;
                    }
                }
                if (!string.IsNullOrEmpty(strokeDash.drawDistance))
                {
                    float distance = 0.0f;
                    if (strokeDash.drawDistance.Contains("%"))
                    {
                        float.TryParse(strokeDash.drawDistance.Replace("%", null), out distance);
                        distance /= UnitConverter.PixelToCentimeter(strokeWidth, 72f) * 1000f;
                    }
                    else
                    {
                        float.TryParse(strokeDash.drawDistance.Replace("cm", null), out distance);
                        distance = Mathf.Max(UnitConverter.CentimeterToPixel(distance, 72f), 1f) / strokeWidth;
                    }
                    // The dots2 group comes before the dots1 group, and each dash is followed by
                    // the gap. With dots2Count 1 and dots1Count 2 the array is [d2, gap, d1, gap,
                    // d1, gap].
                    for (int index = 0; index < dots2Count; ++index)
                    {
                        floatList.Add(dots2Length);
                        floatList.Add(distance);
                    }
                    for (int index = 0; index < dots1Count; ++index)
                    {
                        floatList.Add(dots1Length);
                        floatList.Add(distance);
                    }
                }
            }
            return floatList.ToArray();
        }
    }
}
