/*
 * Fills a LOSlideShapeData from one shape XML node. It first reads the graphic style for image
 * color mode, luminance, contrast and preset geometry. It then builds the SVG path and view box,
 * either from the node's own svg attributes or from its draw:enhanced-geometry child. Last, it
 * parses the bound text through a LOSlideItemTextParser created once in the constructor. The
 * private helpers each turn one attribute string into path, size, position, mirror or text-area
 * values. An nd:e3d payload, a childless placeholder or a near-zero size each end parsing early.
 */
using System;
using System.Text;
using UnityEngine;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// LOSlideShapeParser
    /// </summary>
    internal class LOSlideItemShapeParser : LOSlideItemParser
    {
        /// <summary>
        /// 文本解析器
        /// </summary>
        private LOSlideItemTextParser _itemTextParser;

        /// <summary>
        /// 构造
        /// </summary>
        public LOSlideItemShapeParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion)
            : base(style, fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
            // The text parser gets this parser's style table, file data, page index, directories
            // and version, so text properties resolve against the same styles as the shape.
            this._itemTextParser = new LOSlideItemTextParser(this._style, this._fileData, this._pageIndex, this._loTempResDir, this._loBinResDir, this._parseResSaveDir, this._loVersion);
        }

        /// <summary>
        /// 解析幻灯片形状数据
        /// </summary>
        public void ParseSlideSVG2DShapeData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            // Only LOSlideShapeData items are filled; any other item passes through untouched. The
            // steps run in a fixed order: style, path, enhanced geometry, line position, size
            // check, then text. The text stage reads the fill and word-art flags set by the
            // earlier steps, so it must come last.
            if (itemSlide is LOSlideShapeData)
            {
                // When the first child carries nd:e3d, its base64-decoded text is kept in NdE3dStr
                // and every other step, text parsing included, is skipped.
                if (itemNode.FirstNode().IsValid() && itemNode.FirstNode().HasAttribute("nd:e3d"))
                {
                    itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.FirstNode().AttributeString("nd:e3d"));;
                    return;
                }

                LOSlideShapeData slideShapeData = itemSlide as LOSlideShapeData;

                // Starts as an empty style so that styleGraphic is non-null even when the item has
                // no style name, and can still be handed to the text stage.
                StyleGraphic styleGraphic = new StyleGraphic();
                //图片样式
                if (!string.IsNullOrEmpty(itemSlide.styleName))
                {
                    // Later steps write into styleGraphic (paragraph properties, text color), so
                    // they work on the object returned by StyleDeepCopy rather than on the style
                    // stored in _style.
                    styleGraphic = StylePropertiesReadUtility.StyleDeepCopy(this._style.GetStyle(OfficeStyleType.GraphicStyle, itemSlide.styleName) as StyleGraphic);
                    if (!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawColorMode))
                    {
                        float thresh = 0;
                        if (!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawThresh))
                        {
                            // Percent strings become fractions, e.g. "50%" becomes 50 × 0.01. With
                            // no DrawThresh the threshold stays 0, which "mono" does not accept.
                            thresh = float.Parse(styleGraphic.GraphicProperties.DrawThresh.Replace("%", "")) * 0.01f;
                        }
                        slideShapeData.colorMode = ParseImageColorMode(styleGraphic.GraphicProperties.DrawColorMode, thresh);
                    }
                    
                    if (!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawLuminance))
                    {
                        // Luminance and contrast use the same percent-to-fraction rule, e.g.
                        // "-20%" gives -0.2. float.Parse throws if what is left after removing "%"
                        // is not a number, and nothing here catches it.
                        slideShapeData.luminance = float.Parse(styleGraphic.GraphicProperties.DrawLuminance.Replace("%", "")) * 0.01f;
                    }
                    if (!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawContrast))
                    {
                        slideShapeData.contrast = float.Parse(styleGraphic.GraphicProperties.DrawContrast.Replace("%", "")) * 0.01f;
                    }
                    if(!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawPrstgeomPrst))
                    {
                        slideShapeData.drawPrstgeomPrst = styleGraphic.GraphicProperties.DrawPrstgeomPrst;
                    }
                }

                //【文本框】【普通对象(矩形等)】的样式获取时，需要读取绑定的段落样式进去
                if (styleGraphic != null && !string.IsNullOrEmpty(itemSlide.textStyleName))
                {
                    StyleParagraph styleParagraph = this._style.GetStyle(OfficeStyleType.ParagraphStyle, itemSlide.textStyleName) as StyleParagraph;
                    StylePropertiesReadUtility.ReadGraphicStyle(styleGraphic, styleParagraph);
                }

                //svgPath
                if (!itemNode.FirstNode().IsValid() && itemNode.AttributeBool("presentation:placeholder"))
                {
                    PPTParseRender.SvgInfo svgInfo = new PPTParseRender.SvgInfo();
                    svgInfo.svgPath = string.Format("M 0 0 L {0} 0 {0} {1} 0 {1} Z N", itemSlide.rect.width, itemSlide.rect.height);
                    svgInfo.viewbox.x = itemSlide.rect.width;
                    svgInfo.viewbox.y = itemSlide.rect.height;
                    slideShapeData.SvgInfo = svgInfo;
                    return;
                }

                // For PPT input the node's own svg:d and svg:viewBox are used. SvgInfo is assigned
                // even when svg:d is absent, and an enhanced-geometry child further down replaces
                // it.
                if (this._fileData.parseFileType == ParseFileType.PPT)
                {
                    PPTParseRender.SvgInfo svgInfo = new PPTParseRender.SvgInfo();
                    string svgKey = "svg:d";
                    if (itemNode.HasAttribute(svgKey))
                    {
                        string val = itemNode.AttributeString(svgKey);
                        // The path is re-tokenised with its first coordinate pair forced to 0 0,
                        // and ParseSvgPos then takes the rect from svg:x1..svg:y2.
                        svgInfo.svgPath = this.ParseSvgPath(val);

                        string viewKey = "svg:viewBox";
                        if (itemNode.HasAttribute(viewKey))
                        {
                            string viewVal = itemNode.AttributeString(viewKey);
                            svgInfo.viewbox = this.ParseSvgSubViewSize(viewVal);
                        }

                        this.ParseSvgPos(slideShapeData, itemNode);
                    }
                    slideShapeData.SvgInfo = svgInfo;
                }
                
                string originServiceKey = "draw:origion-service";
                if (itemNode.HasAttribute(originServiceKey))
                {
                    slideShapeData.OrigionService = itemNode.AttributeString(originServiceKey);
                }

                NodeElement childNode;
                string drawType = string.Empty;

                // Only draw:enhanced-geometry children are handled. If there are several, each one
                // overwrites SvgInfo, textArea and txtRot, so the last one wins.
                for (childNode = itemNode.FirstNode(); childNode.IsValid(); childNode = childNode.NextSibling())
                {
                    string childNodeName = childNode.GetName();
                    switch (childNodeName)
                    {
                        case "draw:enhanced-geometry":
                            {
                                if (childNode.HasAttribute("draw:type"))
                                {
                                    drawType = childNode.AttributeString("draw:type");
                                    // A PPT mso-spt175 geometry skips custom-shape parsing and
                                    // clears the local itemSlide. slideShapeData still refers to
                                    // the item, so the steps below keep filling it. ParseLinePos
                                    // receives null and does nothing, and the null-conditional
                                    // size check evaluates false, so it cannot return early.
                                    if (this._fileData.parseFileType == ParseFileType.PPT && drawType == "mso-spt175")
                                    {
                                        itemSlide = null;
                                    }
                                    else
                                    {

                                        ParseCustomShapeNode(childNode, itemSlide);
                                    }
                                }

                                // A fresh SvgInfo is built here, replacing any path set from svg:d
                                // above, even when nd:enhanced-path is missing.
                                PPTParseRender.SvgInfo svgInfo = new PPTParseRender.SvgInfo();

                                string nd_enhancePathKey = "nd:enhanced-path";
                                if (childNode.HasAttribute(nd_enhancePathKey))
                                {
                                    string textPathKey = "draw:text-path";
                                    // With version "63" and draw:text-path true, the shape is
                                    // marked as word art and its path is left empty. Otherwise
                                    // nd:enhanced-path is copied verbatim.
                                    if (this._loVersion == "63" && childNode.HasAttribute(textPathKey) && childNode.AttributeBool(textPathKey))
                                    {
                                        slideShapeData.isWordArt = true;
                                    }
                                    else
                                    {
                                        svgInfo.svgPath = childNode.AttributeString(nd_enhancePathKey);
                                    }
                                }

                                string nd_viewBox = "nd:viewBox";
                                if (childNode.HasAttribute(nd_viewBox))
                                {
                                    string viewBoxVal = childNode.AttributeString(nd_viewBox);
                                    // nd:viewBox is read as width and height from its first two
                                    // tokens, unlike svg:viewBox, which uses tokens three and
                                    // four.
                                    svgInfo.viewbox = this.ParseSubViewSize(viewBoxVal);
                                }

                                slideShapeData.SvgInfo = svgInfo;

                                string drawTextAreasKey = "draw:text-areas";
                                // Text areas are normalised to 0–1 against either the 21600 view
                                // box or the shape size (see ParseTextAreas). Word art keeps
                                // whatever textArea it already had.
                                if (childNode.HasAttribute(drawTextAreasKey) && slideShapeData.isWordArt == false)
                                {
                                    slideShapeData.textArea = this.ParseTextAreas(childNode.AttributeString(drawTextAreasKey), svgInfo, slideShapeData.rect.width, slideShapeData.rect.height);
                                }

                                string txtRotKey = "draw:text-rotate-angle";
                                if (childNode.HasAttribute(txtRotKey))
                                {
                                    // The rotation angle is negated, e.g. 90 becomes -90.
                                    slideShapeData.txtRot = childNode.AttributeFloat(txtRotKey) * -1.0f;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                this.ParseLinePos(itemSlide, itemNode);   // 单独解析line的起始点坐标（对应svg）

                // An item whose width or height is at or below the CentimeterToPixel(0.001f, 72)
                // threshold stops here, with no text or math parsing. Line items are exempt, as
                // are nodes whose first text:p has a text:span.
                if ((itemSlide?.rect.width <= UnitConverter.CentimeterToPixel(0.001f, 72) ||
                    itemSlide?.rect.height <= UnitConverter.CentimeterToPixel(0.001f, 72))
                    && !(itemSlide is LOSlideLineData)
                    && !(itemNode.FirstNode("text:p").IsValid() && itemNode.FirstNode("text:p").FirstNode("text:span").IsValid()))
                    return;

                // The text stage runs only when the item already has a TextInfo; otherwise only
                // the math attribute is read below.
                if (slideShapeData.TextInfo != null)
                {
                    if (this._fileData.parseFileType == ParseFileType.PPT)
                    {
                        // For PPT plain-text, fontwork and word-art shapes, the shape's fill
                        // describes the letters. The fill color becomes the text color, and the
                        // fill type, gradient name or texture image are copied onto TextInfo.
                        if (drawType == "textPlain"
                            || drawType == "fontwork-plain-text"
							|| slideShapeData.isWordArt)
                        {
                            if (styleGraphic != null && styleGraphic.GraphicProperties != null && !string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawFillColor))
                            {
								styleGraphic.TextProperties.FoColor = styleGraphic.GraphicProperties.DrawFillColor;
							}
                            
                            // A None fill leaves TextInfo.fillType as it was instead of
                            // overwriting it.
                            if (slideShapeData.FillInfo.type != PPTParseRender.FillType.None)
                            {
                                slideShapeData.TextInfo.fillType = slideShapeData.FillInfo.type;
                            }

							switch (slideShapeData.FillInfo.type)
							{
								case PPTParseRender.FillType.None:
                                case PPTParseRender.FillType.Solid:
                                case PPTParseRender.FillType.Hatch:
                                    break;
                                case PPTParseRender.FillType.Gradient:
                                    slideShapeData.TextInfo.DrawFillGradientName = styleGraphic.GraphicProperties.DrawFillGradientName;
                                    break;
                                case PPTParseRender.FillType.Texture:
                                    // A texture is copied only when both its image name and its
                                    // image path are present.
                                    if (!string.IsNullOrEmpty(slideShapeData.FillInfo.imageName) && !string.IsNullOrEmpty(slideShapeData.FillInfo.imagePath))
                                    {
                                        slideShapeData.TextInfo.fillImageName = slideShapeData.FillInfo.imageName;
                                        slideShapeData.TextInfo.fillImagePath = slideShapeData.FillInfo.imagePath;
                                    }
                                    break;
								default:
									break;
							}
                        }
					}

				    // Runs after the word-art fill copy, so the replaced FoColor is already in
				    // styleGraphic when text properties are read from it.
				    this._itemTextParser.ParseTextSlideProperties(slideShapeData.TextInfo, styleGraphic);

                    string drawColumnNumAttName = "draw:column-number";
                    if (itemNode.HasAttribute(drawColumnNumAttName))
                    {
                        slideShapeData.TextInfo.textColumnNumber = itemNode.AttributeInt(drawColumnNumAttName);
                    }

                    StringBuilder sb = new StringBuilder();
                    // The loop only detects whether a text:p or text:list child exists. The whole
                    // itemNode is then passed to ParseSlideTextContent once, and break prevents a
                    // second pass over the remaining paragraphs.
                    for (childNode = itemNode.FirstNode(); childNode.IsValid(); childNode = childNode.NextSibling())
                    {
                        string childNodeName = childNode.GetName();
                        if (childNodeName == "text:p" || childNodeName == "text:list")
                        {
                            this._itemTextParser.ParseSlideTextContent(itemNode, slideShapeData.TextInfo, sb);
                            slideShapeData.TextInfo.textContent = sb.ToString();
                            break;
                        }
                    }
                    this._itemTextParser.ParseNdTextPr(slideShapeData.TextInfo, itemNode);

                    //当文字垂直显示时，文本旋转角度置0
                    if (slideShapeData.TextInfo.textOrientation == TextOrientationType.Vert || slideShapeData.TextInfo.textOrientation == TextOrientationType.Vert270)
                    {
                        slideShapeData.txtRot = 0;
                    }

                    //文本框属性
                    string nd_abodyPr = "nd:abodyPr";
                    if (itemNode.HasAttribute(nd_abodyPr))
                    {
                        this._itemTextParser.ReadNdAbodyPrAttr(slideShapeData, itemNode.AttributeString(nd_abodyPr));
                    }

                    //PPT WordArt 特殊处理
                    if (slideShapeData.isWordArt == true)
                    {
                        // Word art found by the version "63" text-path check is flagged for preset
                        // text warping.
                        slideShapeData.TextInfo.prstTxWarp = true;
                    }
				}

                // Math attributes are read for every shape that reaches this point, whether or not
                // it has TextInfo.
                this._itemTextParser.ParseContainMathAttr(slideShapeData, itemNode);
            }
        }

        /// <summary>
        /// Maps a draw:color-mode string to ImageColorMode, and unknown strings return None. "mono"
        /// needs a threshold exactly equal (float ==) to 0.25, 0.5 or 0.75 to pick Mono25, Mono50
        /// or Mono75. Any other threshold logs an error and returns None.
        /// </summary>
        private PPTParseRender.ImageColorMode ParseImageColorMode(string drawColorMode, float thresh = 0)
        {
            PPTParseRender.ImageColorMode val = PPTParseRender.ImageColorMode.None;
            switch (drawColorMode)
            {
                case "greyscale":
                    val = PPTParseRender.ImageColorMode.GreyScale;
                    break;

                case "mono":
                    {
                        if (thresh == 0.25f)
                        {
                            val = PPTParseRender.ImageColorMode.Mono25;
                        }
                        else if (thresh == 0.50f)
                        {
                            val = PPTParseRender.ImageColorMode.Mono50;
                        }
                        else if (thresh == 0.75f)
                        {
                            val = PPTParseRender.ImageColorMode.Mono75;
                        }
                        else
                        {
                            PLog.LogError("## Uni Error ## Cls:LOSlideItemShapeParser Func:ParseImageColorMode Info:thresh not exists");
                        }
                        break;
                    }
                case "standard":
                    val = PPTParseRender.ImageColorMode.Standard;
                    break;
                case "watermark":
                    val = PPTParseRender.ImageColorMode.WaterMark;
                    break;
            }

            return val;
        }

        /// <summary>
        /// 解析Svg Path路径
        /// </summary>
        private string ParseSvgPath(string svgPath)
        {
            // Every ASCII letter is padded with spaces, then tokens 1 and 2 are set to 0. Example:
            // "M10 20L30 40" becomes "M 10 20 L 30 40", then "M 0 0 L 30 40 " with a trailing
            // space. Commas and other separators are left as they are. Empty input returns an
            // empty string, and an exception is logged and whatever realPath holds is returned.
            string realPath = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(svgPath))
                {
                    foreach (char c in svgPath)
                    {
                        if (('a' <= c && c <= 'z') || ('A' <= c && c <= 'Z'))
                        {
                            realPath += " " + c.ToString() + " ";
                        }
                        else
                        {
                            realPath += c.ToString();
                        }
                    }
                    string[] paths = realPath.Trim().Split(' ');
                    if (paths.Length > 2)
                    {
                        paths[1] = "0";
                        paths[2] = "0";
                    }

                    realPath = string.Empty;
                    for (int i = 0; i < paths.Length; i++)
                    {
                        realPath += paths[i] + " ";
                    }
                }
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideItemShapeParser Func:ParseSvgPath PageIndex:{0} Val:{1} Info:{2}", this._pageIndex, svgPath, ex.ToString());
            }
            return realPath;
        }

        /// <summary>
        /// 解析svg:viewBox的宽高
        /// </summary>
        private Vector2 ParseSvgSubViewSize(string subViewSize)
        {
            // Reads width and height from tokens 3 and 4 of a space-separated view box, e.g. "0 0
            // 500 300" gives (500, 300). Fewer than four tokens, or numbers TryParse rejects,
            // leave 0.
            Vector2 viewSize = Vector2.zero;
            try
            {
                if (!string.IsNullOrEmpty(subViewSize))
                {
                    float x = 0.0f;
                    float y = 0.0f;
                    string[] viewSizeArray = subViewSize.Split(' ');
                    if (viewSizeArray.Length > 3)
                    {
                        float.TryParse(viewSizeArray[2], out x);
                        float.TryParse(viewSizeArray[3], out y);
                    }
                    viewSize.x = x;
                    viewSize.y = y;
                }
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideItemShapeParser Func:ParseSvgSubViewSize PageIndex:{0} Val:{1} Info:{2}", this._pageIndex, subViewSize, ex.ToString());
            }
            return viewSize;
        }

        /// <summary>
        /// 解析自定义形状svg位置
        /// </summary>
        private void ParseSvgPos(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            // Only PPT shapes are positioned. Each svg:x1/y1/x2/y2 value has "cm" removed and is
            // converted to pixels, and missing ones stay 0. The rect origin is (x1, y1) and its
            // size is the absolute differences, e.g. x1 = 2 cm and x2 = 5 cm give a width of 3 cm
            // in pixels. A bad number makes float.Parse throw to the caller.
            if (this._fileData.parseFileType == ParseFileType.PPT && itemSlide is LOSlideShapeData)
            {
                //单位cm
                float x1 = 0.0f;
                float x2 = 0.0f;
                float y1 = 0.0f;
                float y2 = 0.0f;

                for (NodeAttribute attr = itemNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
                {
                    string attrName = attr.GetName();
                    switch (attrName)
                    {
                        case "svg:x1":
                            x1 = UnitConverter.CentimeterToPixel(float.Parse(attr.GetValue().Replace("cm", "")));
                            break;
                        case "svg:y1":
                            y1 = UnitConverter.CentimeterToPixel(float.Parse(attr.GetValue().Replace("cm", "")));
                            break;
                        case "svg:x2":
                            x2 = UnitConverter.CentimeterToPixel(float.Parse(attr.GetValue().Replace("cm", "")));
                            break;
                        case "svg:y2":
                            y2 = UnitConverter.CentimeterToPixel(float.Parse(attr.GetValue().Replace("cm", "")));
                            break;
                        default:
                            break;
                    }
                }

                itemSlide.rect.x = x1;
                itemSlide.rect.y = y1;
                itemSlide.rect.width = Mathf.Abs(x1 - x2);
                itemSlide.rect.height = Mathf.Abs(y1 - y2);
            }
        }

        /// <summary>
        /// 解析自定义形状-draw:enhanced-geometry节点
        /// </summary>
        private void ParseCustomShapeNode(NodeElement drawEnhancedNode, LOSlideItemData itemSlide)
        {
            // Stores draw:type as shapeType and the raw draw:modifiers string. The mirror flags
            // are read, updated and assigned back to shapeData.MirrorInfo before version "63"
            // applies rotation from them. bool.Parse accepts only true or false, in any case, and
            // throws otherwise.
            if (itemSlide is LOSlideShapeData)
            {
                LOSlideShapeData shapeData = itemSlide as LOSlideShapeData;
                shapeData.shapeType = drawEnhancedNode.AttributeString("draw:type");

                if (drawEnhancedNode.HasAttribute("draw:modifiers"))
                {
                    shapeData.modifier = drawEnhancedNode.AttributeString("draw:modifiers");
                }

                PPTParseRender.MirrorInfo mirrorInfo = shapeData.MirrorInfo;

                if (drawEnhancedNode.HasAttribute("draw:mirror-horizontal"))
                {
                    mirrorInfo.horizontal = bool.Parse(drawEnhancedNode.AttributeString("draw:mirror-horizontal"));
                }

                if (drawEnhancedNode.HasAttribute("draw:mirror-vertical"))
                {
                    mirrorInfo.vertical = bool.Parse(drawEnhancedNode.AttributeString("draw:mirror-vertical"));
                }
                shapeData.MirrorInfo = mirrorInfo;

                if (this._loVersion == "63")
                {
                    LOSlideItemParseUtils.ParseItemRotation(shapeData.MirrorInfo, itemSlide);
                }
            }
        }

        /// <summary>
        /// 是否文本框
        /// </summary>
        private bool IsTextBox(StyleGraphic styleGraphic)
        {
            // A graphic style counts as a text box only when both DrawStroke and DrawFill are
            // exactly "none"; a null style or null properties give false.
            bool isTextBox = false;
            if (styleGraphic != null && styleGraphic.GraphicProperties != null)
            {
                StyleGraphicProperties styleGraphicProperties = styleGraphic.GraphicProperties;
                bool isStrokeNone = !string.IsNullOrEmpty(styleGraphicProperties.DrawStroke) && styleGraphicProperties.DrawStroke == "none";
                bool isFillNone = !string.IsNullOrEmpty(styleGraphicProperties.DrawFill) && styleGraphicProperties.DrawFill == "none";
                if (isStrokeNone && isFillNone)
                {
                    isTextBox = true;
                }
            }
            return isTextBox;
        }

        /// <summary>
        /// 解析nd:viewBox的宽高
        /// </summary>
        private Vector2 ParseSubViewSize(string subViewSize)
        {
            // Same as ParseSvgSubViewSize but takes the first two tokens, e.g. "21600 21600" gives
            // (21600, 21600); fewer than two tokens leave (0, 0).
            Vector2 viewSize = Vector2.zero;
            try
            {
                if (!string.IsNullOrEmpty(subViewSize))
                {
                    float x = 0.0f;
                    float y = 0.0f;
                    string[] viewSizeArray = subViewSize.Split(' ');
                    if (viewSizeArray.Length > 1)
                    {
                        float.TryParse(viewSizeArray[0], out x);
                        float.TryParse(viewSizeArray[1], out y);
                    }
                    viewSize.x = x;
                    viewSize.y = y;
                }
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideItemShapeParser Func:ParseSubViewSize PageIndex:{0} Val:{1} Info:{2}", this._pageIndex, subViewSize, ex.ToString());
            }
            return viewSize;
        }

        /// <summary>
        /// 解析文本域（转换成归一化0-1）[PPT的SVG默认值为21600，ODP的svg为图片宽度]，0~1.0为归一化后大小
        /// odp的svg宽度等于图片的宽度，设置ODP为归一化的整数，值100
        /// </summary>
        private Rect ParseTextAreas(string areas, PPTParseRender.SvgInfo svgInfo, float width, float height)
        {
            Rect rect = new Rect();
            try
            {
                if (!string.IsNullOrEmpty(areas))
                {
                    // The shape size is converted from pixels to centimetres and multiplied by
                    // 1000; the non-21600 branch below divides coordinates by these values.
                    width = UnitConverter.PixelToCentimeter(width) * 1000.0f;
                    height = UnitConverter.PixelToCentimeter(height) * 1000.0f;
                    string[] pathArray = areas.Split(' ');
                    // Fewer than four numbers, or a zero width or height, leave the rect at all
                    // zeros.
                    if (pathArray != null && pathArray.Length > 3 && width > 0.0f && height > 0.0f)
                    {
                        float x1 = float.Parse(pathArray[0]);
                        float y1 = float.Parse(pathArray[1]);
                        float x2 = float.Parse(pathArray[2]);
                        float y2 = float.Parse(pathArray[3]);

                        // The smaller coordinate becomes the origin. With a 21600 view box, "0
                        // 10800 21600 0" gives x 0, y 0, width 1 and height 0.5. Otherwise, a
                        // shape 2 cm wide (2000) with x1 500 and x2 1500 gives x 0.25 and width
                        // 0.5.
                        if (svgInfo.viewbox.x == 21600.0f && svgInfo.viewbox.y == 21600.0f)  // PPT path点值取决于viewBox宽高
                        {
                            rect.x = x1 < x2 ? x1 / 21600.0f : x2 / 21600.0f;
                            rect.y = y1 < y2 ? y1 / 21600.0f : y2 / 21600.0f;
                            rect.width = Mathf.Abs(x2 - x1) / 21600.0f;
                            rect.height = Mathf.Abs(y2 - y1) / 21600.0f;
                        }
                        else
                        {
                            rect.x = x1 < x2 ? x1 / width : x2 / width;
                            rect.y = y1 < y2 ? y1 / height : y2 / height;
                            rect.width = Mathf.Abs(x2 - x1) / width;
                            rect.height = Mathf.Abs(y2 - y1) / height;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideItemShapeParser Func:ParseTextAreas PageIndex:{0} Info:{1}", this._pageIndex, ex.ToString());
            }
            return rect;
        }

        /// <summary>
        /// 解析line起始点
        /// </summary>
        private void ParseLinePos(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            // Reads the endpoints as ParseSvgPos does, but keeps them as start and end. The rect
            // becomes their bounding box with the smaller coordinate as origin. A zero extent
            // becomes 0.001, so a horizontal line with y1 = y2 gets height 0.001.
            if (itemSlide is LOSlideLineData)
            {
                LOSlideLineData slideLine = itemSlide as LOSlideLineData;
                float x1 = 0.0f;
                float x2 = 0.0f;
                float y1 = 0.0f;
                float y2 = 0.0f;
                for (NodeAttribute attr = itemNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
                {
                    string attrName = attr.GetName();
                    switch (attrName)
                    {
                        case "svg:x1":
                            x1 = UnitConverter.CentimeterToPixel(float.Parse(attr.GetValue().Replace("cm", "")));
                            break;
                        case "svg:y1":
                            y1 = UnitConverter.CentimeterToPixel(float.Parse(attr.GetValue().Replace("cm", "")));
                            break;
                        case "svg:x2":
                            x2 = UnitConverter.CentimeterToPixel(float.Parse(attr.GetValue().Replace("cm", "")));
                            break;
                        case "svg:y2":
                            y2 = UnitConverter.CentimeterToPixel(float.Parse(attr.GetValue().Replace("cm", "")));
                            break;
                        default:
                            break;
                    }
                }
                slideLine.startX = x1;
                slideLine.startY = y1;
                slideLine.endX = x2;
                slideLine.endY = y2;
                itemSlide.rect.x = x1 < x2 ? x1 : x2;
                itemSlide.rect.y = y1 < y2 ? y1 : y2;
                itemSlide.rect.width = Mathf.Abs(x1 - x2) > 0 ? Mathf.Abs(x1 - x2) : 0.001f;
                itemSlide.rect.height = Mathf.Abs(y1 - y2) > 0 ? Mathf.Abs(y1 - y2) : 0.001f;
            }
        }
    }
}
