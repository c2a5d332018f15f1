/*
 * Converts one slide item's XML node into text data for rendering. It first builds a private
 * working style by deep-copying and merging the item's graphic, presentation and paragraph styles.
 * From that style it fills a TextStandardInfo with box-wide defaults. It then walks the text box,
 * lists and paragraphs, appending every character to one shared StringBuilder. Along the way it
 * records index ranges for each paragraph and run, with their layout and font attributes. Base64
 * side attributes named nd:… hold DrawingML fragments or JSON that override wrap, rotation,
 * autofit, bullets, run size, fill and field text. Date, time and page fields are rendered from
 * the current clock and the page index. The one field kept across calls, _prevTextAttr, is cleared
 * at the start of each paragraph's run pass.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

using LitJson;
using PriviZo.PPTParseRender;


namespace PriviZo.PPTParse
{
    /// <summary>
    /// Parser for text items on one slide page. It uses the _style, _fileData, _pageIndex and
    /// resource directory fields set up by the base constructor. Callers enter through
    /// ParseSlideTextData; the public list, paragraph and attribute readers below are its steps.
    /// They must run in its order, because later steps overwrite values set by earlier ones.
    /// </summary>
    internal class LOSlideItemTextParser : LOSlideItemParser
    {
        /// <summary>
        /// Most recent run attribute set of the paragraph being read.
        /// ReadTextParagraphChildNodeData clears it at the start of each paragraph and sets it
        /// after each child. A text:a run without its own nd:arPr copies its size from it, so a
        /// size never carries from one paragraph into the next.
        /// </summary>
        CharAttrSet _prevTextAttr = null; //
        /// <summary>
        /// One shared parser that fills a run's hyperlink data when an a:hlinkClick element is
        /// found inside that run's nd:arPr XML.
        /// </summary>
        private LOSlideHyperlinkParser _hyperlinkParser = new LOSlideHyperlinkParser();

        /// <summary>
        /// Passes every argument to the base parser unchanged; this class adds no set-up of its own
        /// beyond its two field initialisers.
        /// </summary>
        public LOSlideItemTextParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir,
            string loBinResDir, string parseResSaveDir, string loVersion) : base(style, fileData, pageIndex,
            loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {

        }

        /// <summary>
        /// Entry point for one text item. It resolves the style, reads box-wide properties, reads
        /// all paragraph content, and then applies nd:textPr, nd:math and nd:abodyPr in that order.
        /// Each later step can overwrite values set by an earlier one, so the call order below must
        /// be kept.
        /// </summary>
        public void ParseSlideTextData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            // Any exception from the steps below is logged with the page index and swallowed, for
            // example float.Parse on a value with an unexpected unit. The item keeps whatever
            // fields were set before the failure, and the caller is not told.
            try
            {

                // Only LOSlideTextData items are processed; every other item type passes through
                // this method unchanged.
                if (itemSlide is LOSlideTextData)
                {
                    LOSlideTextData textSlide = itemSlide as LOSlideTextData;

                    string ndE3dKey = "nd:e3d";
                    // An item carrying nd:e3d only gets that decoded string stored. Every other
                    // step of this method is skipped for it: text content, the math flag, body
                    // properties and the zero-size fix.
                    if (itemNode.HasAttribute(ndE3dKey))
                    {
                        itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.AttributeString(ndE3dKey));
                    }
                    else
                    {
                        // Builds the working style. An explicit graphic style name wins. Otherwise
                        // the presentation style is merged onto a graphic base. When both names
                        // are empty, this fresh StyleGraphic with its own defaults is used as is.
                        StyleGraphic styleGraphic = new StyleGraphic();
                        if (!string.IsNullOrEmpty(itemSlide.styleName))
                        {
                            // StyleDeepCopy gives a private copy, so the merges below do not write
                            // into the style object that _style hands out to other items.
                            styleGraphic = StylePropertiesReadUtility.StyleDeepCopy(_style.GetStyle(OfficeStyleType.GraphicStyle, itemSlide.styleName) as StyleGraphic);

                        }
                        else if (!string.IsNullOrEmpty(itemSlide.presentationStyleName))
                        {
                            // The presentation style is copied as well. Its graphic, paragraph and
                            // text parts are then merged into styleGraphic, never the other way
                            // round.
                            StylePresentation stylePresentation = StylePropertiesReadUtility.StyleDeepCopy(_style.GetStyle(OfficeStyleType.Presentation, itemSlide.presentationStyleName) as StylePresentation);

                            //ppt，graphicProperties为空 使用standard的graphicStyle
                            if (stylePresentation.GraphicProperties.DrawTextHorizontalAlign != null)
                            {
                                // With a horizontal alignment present, the presentation's graphic
                                // properties are merged onto the empty StyleGraphic created above.
                                StylePropertiesReadUtility.ReadGraphicProperties(styleGraphic.GraphicProperties, stylePresentation.GraphicProperties);
                            }
                            else
                            {
                                // Without one, a copy of the graphic style named standard becomes
                                // the base, and the presentation's graphic properties are merged
                                // over it.
                                styleGraphic = StylePropertiesReadUtility.StyleDeepCopy(_style.GetStyle(OfficeStyleType.GraphicStyle, "standard") as StyleGraphic);
                                StylePropertiesReadUtility.ReadGraphicProperties(styleGraphic.GraphicProperties, stylePresentation.GraphicProperties);
                            }

                            // Paragraph and text properties of the presentation style are merged
                            // in both branches, after the graphic properties.
                            StylePropertiesReadUtility.ReadParagraphProperties(styleGraphic.ParagraphProperties, stylePresentation.ParagraphProperties);
                            StylePropertiesReadUtility.ReadTextProperties(styleGraphic.TextProperties, stylePresentation.TextProperties);
                        }


                        // A paragraph style named by textStyleName is layered on last, so its
                        // values win over those from the graphic or presentation style.
                        if (styleGraphic != null && !string.IsNullOrEmpty(itemSlide.textStyleName))
                        {
                            StyleParagraph styleParagraph = _style.GetStyle(OfficeStyleType.ParagraphStyle, itemSlide.textStyleName) as StyleParagraph;
                            StylePropertiesReadUtility.ReadGraphicStyle(styleGraphic, styleParagraph);
                        }

                        // Without TextInfo no content is read. The math flag, nd:abodyPr and the
                        // zero-size fix further down still apply to the item.
                        if (textSlide.TextInfo != null)
                        {
                            //因为模板中存在有GraphicProperties属性,为了避免数据的混淆，在解析的过程中都使用textStandInfo.textStandardInfo属性
                            ParseTextSlideProperties(textSlide.TextInfo, styleGraphic);

                            // Runs only for PPT input whose resolved style has a font size. The
                            // graphic style named after the presentation class may then replace
                            // the size just set by ParseTextSlideProperties.
                            if (!string.IsNullOrEmpty(styleGraphic.TextProperties.FoFontSize) && _fileData.parseFileType == ParseFileType.PPT)
                            {
                                ParsePPTTextFontSizeProperties(textSlide.TextInfo, itemSlide.presentationClass);
                            }
                            StringBuilder textContent = new StringBuilder();
                            // Only the first child that is a draw:text-box, text:list or text:p is
                            // used, and break ends the scan. For text:list or text:p the item node
                            // itself is passed on, so every direct paragraph and list child of the
                            // item is read, not just this one.
                            for (NodeElement node = itemNode.FirstNode(); node.IsValid(); node = node.NextSibling())
                            {
                                string nodeName = node.GetName();
                                if (nodeName == "draw:text-box")
                                {
                                    // draw:column-number marks multi-column text. The gap between
                                    // columns is then taken from spcCol inside the item's
                                    // nd:abodyPr.
                                    bool hasColumn = node.HasAttribute("draw:column-number");
                                    if (hasColumn)
                                    {
                                        textSlide.TextInfo.textColumnNumber = node.AttributeInt("draw:column-number");
                                        ParseTextColumnSpaceProperty(textSlide.TextInfo, itemNode);
                                    }

                                    // All paragraphs in the text box write into the same builder,
                                    // so the offsets recorded for paragraphs and runs are
                                    // positions in the final textContent string.
                                    ParseSlideTextContent(node, textSlide.TextInfo, textContent);
                                    break;
                                }
                                else if (nodeName == "text:list" || nodeName == "text:p")
                                {
                                    ParseSlideTextContent(itemNode, textSlide.TextInfo, textContent);
                                    break;
                                }
                            }
                            // The string is stored only after every paragraph was read. All
                            // paragraph and run start and end indices recorded during parsing
                            // point into it.
                            textSlide.TextInfo.textContent = textContent.ToString();

                            //获取自定义文本参数
                            ParseNdTextPr(textSlide.TextInfo, itemNode);
                        }

                        //段落对象是否跳过数学替换
                        ParseContainMathAttr(textSlide, itemNode);

                        //形状节点对象自身属性参数nd:abodyPr（文本框形状属性）
                        string abodyPrKey = "nd:abodyPr";
                        // ReadNdAbodyPrAttr decodes the Base64 itself, so the raw attribute value
                        // is passed. It runs after ParseTextSlideProperties and ParseNdTextPr, so
                        // its wrap value replaces theirs.
                        if (itemNode.HasAttribute(abodyPrKey))
                        {
                            ReadNdAbodyPrAttr(textSlide, itemNode.AttributeString(abodyPrKey));
                        }

                        // 降低文本框形状，尺寸问题，会对ppt页面文本定位产生影响
                        if (itemSlide.rect.width == 0 && itemSlide.rect.height == 0)
                        {
                            // Only an item whose width and height are both zero is changed. An
                            // item with just one zero dimension keeps it.
                            itemSlide.rect.width = 0.001f;
                            itemSlide.rect.height = 0.001f;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideItemTextParser Func:ParseSlideTextData PageIndex:{0} Info:{1}", _pageIndex, ex);
            }
        }

        ///<summary>
        ///解析文本对象全局属性 
        ///</summary>
        public void ParseTextSlideProperties(TextStandardInfo textStandardInfo, StyleGraphic styleGraphic)
        {
            // Either argument null leaves textStandardInfo as it was. Otherwise every field below
            // is set from the style or from a fixed fallback. Paragraphs copy these values as
            // their starting point, and runs take their base attributes from them.
            if (textStandardInfo == null || styleGraphic == null)
            {
                return;
            }

            // The size keeps only the number: "24pt" becomes 24, and a missing size becomes 18.
            // Any text still left after removing pt must parse as a float.
            textStandardInfo.textFontSize = styleGraphic.TextProperties.FoFontSize != null ? float.Parse(styleGraphic.TextProperties.FoFontSize.Replace("pt", "")) : 18;
            // Font names are passed through _style.GetTextFontData. The literal names are used
            // only when the style names no font at all.
            textStandardInfo.textFont = styleGraphic.TextProperties.StyleFontName != null ? _style.GetTextFontData(styleGraphic.TextProperties.StyleFontName) : "Calibri";
            textStandardInfo.textFontAsian = styleGraphic.TextProperties.StyleFontNameAsian != null ? _style.GetTextFontData(styleGraphic.TextProperties.StyleFontNameAsian) : "宋体";
            // The language value also goes through GetTextFontData and falls back to "en".
            // ParseCharTextAttrBaseProperties later compares this value with "zh" to choose
            // between the Asian and the western font.
            textStandardInfo.textLanguage = styleGraphic.TextProperties.FoLanguage != null ? _style.GetTextFontData(styleGraphic.TextProperties.FoLanguage) : "en";
            textStandardInfo.textColor = styleGraphic.TextProperties.FoColor != null ? styleGraphic.TextProperties.FoColor : "#000000";
            // Each flag is on for any present value other than its off keyword, none or normal,
            // and off when the property is missing.
            textStandardInfo.isTextShadowed = styleGraphic.TextProperties.FoTextShadow != null ? (styleGraphic.TextProperties.FoTextShadow == "none" ? false : true) : false;
            textStandardInfo.isTextBold = styleGraphic.TextProperties.FoFontWeight != null ? (styleGraphic.TextProperties.FoFontWeight == "normal" ? false : true) : false;
            textStandardInfo.isTextUnderLine = styleGraphic.TextProperties.StyleTextUnderlineStyle != null ? (styleGraphic.TextProperties.StyleTextUnderlineStyle == "none" ? false : true) : false;
            textStandardInfo.isTextStrikethrough = styleGraphic.TextProperties.StyleLineThroughType != null ? (styleGraphic.TextProperties.StyleLineThroughType == "none" ? false : true) : false;
            textStandardInfo.isTextItalic = styleGraphic.TextProperties.FoFontItalic != null ? (styleGraphic.TextProperties.FoFontItalic == "normal" ? false : true) : false;
            // Without a position in the style the fixed string "0% 100%" is used. Runs copy it
            // unchanged as their textPosition.
            textStandardInfo.textPosition = styleGraphic.TextProperties.StyleTextPosition != null ? styleGraphic.TextProperties.StyleTextPosition : "0% 100%";
            textStandardInfo.lineBreakStyle = styleGraphic.ParagraphProperties.StyleLineBreak != null ? styleGraphic.ParagraphProperties.StyleLineBreak : "normal";
            // An indent such as "0.5cm" loses its unit and goes through CentimeterToPixel with 72
            // as its second argument. A missing indent gives 0.
            textStandardInfo.textIndent = styleGraphic.ParagraphProperties.FoTextIndent != null ? UnitConverter.CentimeterToPixel(float.Parse(styleGraphic.ParagraphProperties.FoTextIndent.Replace("cm", "")), 72f) : 0;
            textStandardInfo.textHorizontalAlign = styleGraphic.GraphicProperties.DrawTextHorizontalAlign != null ? styleGraphic.GraphicProperties.DrawTextHorizontalAlign : string.Empty;
            textStandardInfo.textVerticalAlign = styleGraphic.GraphicProperties.DrawTextVerticalAlign != null ? styleGraphic.GraphicProperties.DrawTextVerticalAlign : string.Empty;

            // The tb-rl, tb-lr and tb modes give Vertical; the lr and rl modes and any unknown
            // value give Horizontal. A missing mode gives None, which ReadTextParagraphInfoData
            // later replaces using the first paragraph style it reads.
            if (styleGraphic.ParagraphProperties.StyleWritingMode != null)
            {
                string styleWrittingMode = styleGraphic.ParagraphProperties.StyleWritingMode;
                switch (styleWrittingMode)
                {
                    case "lr-tb":
                        textStandardInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                        break;
                    case "rl-tb":
                        textStandardInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                        break;
                    case "lr":
                        textStandardInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                        break;
                    case "rl":
                        textStandardInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                        break;
                    case "tb-rl":
                        textStandardInfo.textInfoLayout = TextVerticalLayoutType.Vertical;
                        break;
                    case "tb-lr":
                        textStandardInfo.textInfoLayout = TextVerticalLayoutType.Vertical;
                        break;
                    case "tb":
                        textStandardInfo.textInfoLayout = TextVerticalLayoutType.Vertical;
                        break;
                    default:
                        textStandardInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                        break;
                }
            }
            else
            {
                textStandardInfo.textInfoLayout = TextVerticalLayoutType.None;
            }

            // wrapOption is true when the style says no-wrap or says nothing, and false for any
            // other value. ReadNdAbodyPrAttr may replace it later.
            textStandardInfo.wrapOption = styleGraphic.GraphicProperties.FoWrapOption != null ? (styleGraphic.GraphicProperties.FoWrapOption == "no-wrap" ? true : false) : true;
            textStandardInfo.textBackGroundColor = styleGraphic.TextProperties.FoBackgroundColor != null ? styleGraphic.TextProperties.FoBackgroundColor : "";
            textStandardInfo.textTransform = styleGraphic.TextProperties.FoTextTransform != null ? styleGraphic.TextProperties.FoTextTransform : string.Empty;
            // normal gives 0. Any other value is read as a cm number times 1000, so "0.05cm"
            // becomes 50. A missing property leaves letterSpacing as it was.
            if (styleGraphic.TextProperties.FoLetterSpacing != null)
            {
                if (styleGraphic.TextProperties.FoLetterSpacing == "normal")
                    textStandardInfo.letterSpacing = 0.0f;
                else
                {
                    float fLetterSpacing = float.Parse(styleGraphic.TextProperties.FoLetterSpacing.Replace("cm", ""));
                    textStandardInfo.letterSpacing = fLetterSpacing * 1000.0f;
                }
            }

            // "150%" becomes 1.5, and "0.8cm" becomes 0.8, kept as a cm number. Values in other
            // units, and a missing value, leave lineHeight unchanged.
            if (styleGraphic.ParagraphProperties.FoLineHeight != null)
            {
                if (styleGraphic.ParagraphProperties.FoLineHeight.Contains("%"))
                    textStandardInfo.lineHeight = float.Parse(styleGraphic.ParagraphProperties.FoLineHeight.Replace("%", "")) * 0.01f;
                else if (styleGraphic.ParagraphProperties.FoLineHeight.Contains("cm"))
                {
                    textStandardInfo.lineHeight = float.Parse(styleGraphic.ParagraphProperties.FoLineHeight.Replace("cm", ""));
                }
            }

            // Both flags are compared case-insensitively. shrink-to-fit gives IndentationText
            // whatever the auto-grow value; auto-grow alone gives ChangeTextBoxByContent; neither
            // gives NoArrangement. ParseNdTextPr runs later and may replace the result.
            bool isSelfAdaptContent = "true".Equals(styleGraphic.GraphicProperties.DrawAutoGrowHeigth, StringComparison.OrdinalIgnoreCase);
            bool isSelfAuxiliary = "shrink-to-fit".Equals(styleGraphic.GraphicProperties.DrawFitToSize, StringComparison.OrdinalIgnoreCase);
            if (isSelfAdaptContent && !isSelfAuxiliary)
            {
                textStandardInfo.textBoxArrangementType = TextBoxArrangementType.ChangeTextBoxByContent;
            }
            else if (isSelfAuxiliary)
            {
                textStandardInfo.textBoxArrangementType = TextBoxArrangementType.IndentationText;
            }
            else if (!isSelfAdaptContent && !isSelfAuxiliary)
            {
                textStandardInfo.textBoxArrangementType = TextBoxArrangementType.NoArrangement;
            }

            // Only eaVert is recognised here. Any other value keeps the previous orientation, and
            // the nd:textPr JSON may still set one later.
            if (styleGraphic.GraphicProperties != null && !string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawTextbodyVert))
            {
                string textOrientation = styleGraphic.GraphicProperties.DrawTextbodyVert;
                switch (textOrientation)
                {
                    case "eaVert":
                        textStandardInfo.textOrientation = TextOrientationType.EA_Vert;
                        break;
                    default:
                        break;
                }
            }
        }

        // 获取自定义文本参数
        public void ParseNdTextPr(TextStandardInfo textStandardInfo, NodeElement rootNode)
        {
            // Reads the Base64-encoded JSON in nd:textPr. A null info, an invalid node or a
            // missing attribute changes nothing. It runs after ParseTextSlideProperties, so the
            // orientation and arrangement found here win over the style's.
            if (textStandardInfo != null && rootNode.IsValid() && rootNode.HasAttribute("nd:textPr"))
            {
                string ndTextPr = "nd:textPr";
                JsonData data = JsonMapper.ToObject(PPTParseUtils.DecodeBase64(rootNode.AttributeString(ndTextPr)));

                if (data != null)
                {
                    string orientation = "orientation";
                    if (data.ContainsKey(orientation))
                    {
                        // vert, vert270 and eaVert map one to one. Both word-art values give
                        // WordArtVert. Any other value keeps the orientation the style gave.
                        string textOrientation = data[orientation].AsString();
                        switch (textOrientation)
                        {
                            case "vert":
                                textStandardInfo.textOrientation = TextOrientationType.Vert;
                                break;
                            case "vert270":
                                textStandardInfo.textOrientation = TextOrientationType.Vert270;
                                break;
                            case "eaVert":
                                textStandardInfo.textOrientation = TextOrientationType.EA_Vert;
                                break;
                            case "wordArtVertRtl":
                            case "wordArtVert":
                                textStandardInfo.textOrientation = TextOrientationType.WordArtVert;
                                break;
                            default:
                                break;
                        }
                    }
                    

                    //main下textBox节点,自动调整文字
                    string autoFit = "autoFit";
                    if (data.ContainsKey(autoFit))
                    {
                        // autoFit 1 together with wrap square gives ChangeTextBoxByContent. Any
                        // other combination with wrap present gives NoArrangement. Without wrap,
                        // autoFit 1 gives ChangeTextBoxByContent, and other values keep the
                        // arrangement taken from the style.
                        int valueInt = data[autoFit].AsInt();
                        string wrap = "wrap";

                        if (data.ContainsKey(wrap))
                        {
                            string valueStr = data[wrap].AsString();
                            if (valueInt == 1 && valueStr == "square")
                            {
                                textStandardInfo.textBoxArrangementType = TextBoxArrangementType.ChangeTextBoxByContent;
                            }
                            else
                            {
                                textStandardInfo.textBoxArrangementType = TextBoxArrangementType.NoArrangement;
                            }
                        }
                        else
                        {
                            if (valueInt == 1)
                            {
                                textStandardInfo.textBoxArrangementType = TextBoxArrangementType.ChangeTextBoxByContent;
                            }
                        }
                    }
                }

            }


        }

        private void ParseTextColumnSpaceProperty(TextStandardInfo textStandardInfo, NodeElement itemNode)
        {
            // spcCol inside nd:abodyPr is in EMU. Dividing by 360000 gives centimetres, so 360000
            // becomes 1 cm before the pixel conversion. Without the attribute, or without spcCol,
            // textColumnSpace stays as it was.
            if (itemNode.HasAttribute("nd:abodyPr"))
            {
                string xml_body = PPTParseUtils.DecodeBase64(itemNode.AttributeString("nd:abodyPr"));
                // The using block disposes the temporary parser once the single attribute has been
                // read.
                using (var xmlParser = new RapidXmlParser())
                {
                    xmlParser.Load(xml_body);
                    NodeElement nodeElement = xmlParser.FirstNode();
                    if (nodeElement.IsValid())
                    {
                        if (nodeElement.HasAttribute("spcCol"))
                        {
                            float textSpaceCol = nodeElement.AttributeFloat("spcCol");
                            textStandardInfo.textColumnSpace = UnitConverter.CentimeterToPixel(textSpaceCol / 360000, 72f);
                        }
                    }
                }
            }
        }

        //解析列表段落属性
        public void ParseSlideTextContent(NodeElement xmlTextParagraphParentNode, TextStandardInfo textInfo, StringBuilder textContent)
        {
            // Children are read in document order. Paragraphs are read at once; each list is
            // resolved to its list style, and its items and headers are read in turn. All text
            // goes into the shared textContent, so indices stay continuous across lists. Children
            // of any other kind are skipped.
            for (NodeElement node = xmlTextParagraphParentNode.FirstNode(); node.IsValid(); node = node.NextSibling())
            {
                string nodeName = node.GetName();
                if (nodeName == "text:p")
                {
                    ReadTextParagraphNode(textContent, node, textInfo);
                }
                else if (nodeName == "text:list")
                {
                    // The list style is looked up by the list's text:style-name. If none is found
                    // the items are still read, but ParseTextListItem attaches no numbering.
                    StyleTextList styleTextList = _style.GetStyle(OfficeStyleType.TextListStyle, node.AttributeString("text:style-name")) as StyleTextList;

                    for (NodeElement xmlListNode = node.FirstNode(); xmlListNode.IsValid(); xmlListNode = xmlListNode.NextSibling())
                    {
                        string xmlListNodeName = xmlListNode.GetName();
                        if (xmlListNodeName == "text:list-item")
                        {
                            // Zero is passed here because ParseTextListItem increments the level
                            // first, so top-level items work at level 1.
                            int level = 0;
                            ParseTextListItem(textContent, level, xmlListNode, styleTextList, textInfo);
                        }
                        else if (xmlListNodeName == "text:list-header")
                        {
                            ParseTextListHeader(xmlListNode, textContent, textInfo);
                        }

                    }
                }
            }
        }

        public void ParseTextListItem(StringBuilder textContent, int level, NodeElement textListItemNode, StyleTextList styleTextList, TextStandardInfo textInfo)
        {
            // Because the level is incremented on entry and the nested loop passes the incremented
            // value, an item in a top-level list uses level 1, and an item one list deeper uses
            // level 2.
            level++;
            for (NodeElement node = textListItemNode.FirstNode(); node.IsValid(); node = node.NextSibling())
            {
                string nodeName = node.GetName();
                if (nodeName == "text:p")
                {
                    // Numbering is attached only when the paragraph was read, the list has a
                    // style, and that style defines the current level.
                    TextParagraphInfo textParaInfo = ReadTextParagraphNode(textContent, node, textInfo);
                    if (textParaInfo != null && styleTextList != null)
                    {
                        //解析列表样式
                        StyleTextListLevel styleTextListLevel = styleTextList.GetListLevel(level);

                        if (styleTextListLevel != null)
                        {
                            // The numbering record combines the mapped type name with the level's
                            // colour, size, font family without quote marks, and start value.
                            TextNumberInfo textNumberInfo = new TextNumberInfo();
                            textNumberInfo.numberType = ParseTextNumberType(styleTextListLevel);
                            textNumberInfo.listLevel = level;
                            textNumberInfo.color = styleTextListLevel.TextProperties.FoColor;
                            textNumberInfo.fontSize = styleTextListLevel.TextProperties.FoFontSize;
                            textNumberInfo.fontFamily = styleTextListLevel.TextProperties.FoFontFamily?.Replace("'", string.Empty);
                            textNumberInfo.startValue = styleTextListLevel.StartValue;
                            // 因为是相对定位位置，所以应该取绝对值
                            textNumberInfo.nLeftMargin = UnitConverter.CentimeterToPixel(Math.Abs(styleTextListLevel.StyleListLevelProperties.SpaceBefore), 72f);

                            //自定义编号符号
                            if (styleTextListLevel.TextListImageName != null)
                            {
                                // The directory and the image name, with its newlines removed, are
                                // joined with no separator added between them.
                                textNumberInfo.textListImagePath = _loBinResDir + styleTextListLevel.TextListImageName.Replace("\n", null);
                            }

                            if (styleTextListLevel.StyleListLevelProperties.TextMinLabelWidth != null)
                            {
                                // The minimum label width such as "0.6cm" loses its unit and goes
                                // through CentimeterToPixel with 72 as its second argument.
                                textNumberInfo.minLabelWidth = UnitConverter.CentimeterToPixel(float.Parse(styleTextListLevel.StyleListLevelProperties.TextMinLabelWidth.Replace("cm", "")), 72f);
                            }

                            textParaInfo.numberingInfo = textNumberInfo;
                        }


                    }
                }
                else if (nodeName == "text:list")
                {
                    // Every child of a nested list, headers included, is handled as a list item
                    // with the same list style and the current level.
                    for (NodeElement textListNode = node.FirstNode(); textListNode.IsValid(); textListNode = textListNode.NextSibling())
                    {
                        ParseTextListItem(textContent, level, textListNode, styleTextList, textInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a list level to a numbering name for numbered lists, or to a single bullet
        /// character otherwise. Returns an empty string when a numbered format matches no branch.
        /// </summary>
        private string ParseTextNumberType(StyleTextListLevel styleTextListLevel)
        {
            string numberType = string.Empty;
            if (styleTextListLevel.IsTextNumber) //编号段落
            {
                // A "." suffix matches for every input type. A full-width dot or an empty suffix
                // matches here only for PPT input, so the empty-suffix branch below is reached
                // only for other input types.
                if (styleTextListLevel.StyleNumSuffix == "." || _fileData.parseFileType == ParseFileType.PPT && styleTextListLevel.StyleNumSuffix == "．" || _fileData.parseFileType == ParseFileType.PPT && styleTextListLevel.StyleNumSuffix == string.Empty)
                {
                    // A format not listed in the switch falls through unchanged, so the raw
                    // StyleNumFormat string is returned.
                    numberType = styleTextListLevel.StyleNumFormat;
                    switch (styleTextListLevel.StyleNumFormat)
                    {
                        case "a":
                            numberType = "Lowercase";//a.
                            break;
                        case "A":
                            numberType = "Capital";//A.
                            break;
                        case "I":
                            numberType = "RomanNumeral";//罗马数字
                            break;
                        case "①, ②, ③, ...":
                            numberType = "CircleNumber";//圆圈数字
                            break;
                        case "1":
                            numberType = "NormalNumber";//普通数字
                            break;
                        case "一, 二, 三, ...":
                            numberType = "ChineseNumerals";//一.
                            break;
                        case "壹, 贰, 叁, ...":
                            numberType = "ChineseNumeralsNoDot";//壹
                            break;
                        default:
                            break;
                    }
                }
                else if (styleTextListLevel.StyleNumSuffix == ")")
                {
                    if (styleTextListLevel.StyleNumFormat == "a")
                    {
                        numberType = "LowercaseRightParenthesis";//a)
                    }
                    else if (styleTextListLevel.StyleNumFormat == "1")
                    {
                        numberType = "ParenthesesNumber";//1)
                    }
                    else if (styleTextListLevel.StyleNumFormat == "A" && styleTextListLevel.StyleNumPrefix == "(")
                    {
                        numberType = "CapitalParenthesis";//(A)
                    }
                }
                else if (styleTextListLevel.StyleNumSuffix == string.Empty)
                {
                    // For non-PPT input without a suffix only circled and plain numbers are named.
                    // Any other format returns an empty string.
                    if (styleTextListLevel.StyleNumFormat == "①, ②, ③, ...")
                    {
                        numberType = "CircleNumber";//圆圈数字
                    }
                    else if (styleTextListLevel.StyleNumFormat == "1")
                    {
                        numberType = "NormalNumberNoDot";
                    }
                }
            }
            else//无编号段落
            {
                // Only the last character of the bullet text is kept. Characters from 61440 to
                // 63487 are shifted down by 61440, so 61623 becomes 183, while any other character
                // stays as it is.
                numberType = styleTextListLevel.TextBulletChar;
                if (!string.IsNullOrEmpty(numberType) && numberType.Length > 0)
                {
                    char c = numberType[numberType.Length - 1];
                    c = (c >= 61440 && c <= 63487 ? (char)(c - 61440) : c);
                    numberType = c.ToString();//符号字体私用区字符映射为普通字符
                }
            }

            return numberType;
        }

        /// <summary>
        /// Header paragraphs of a list are read like plain paragraphs, with no numbering attached.
        /// </summary>
        public void ParseTextListHeader(NodeElement xmlListHeaderNode, StringBuilder textContent, TextStandardInfo textInfo)
        {
            for (NodeElement node = xmlListHeaderNode.FirstNode(); node.IsValid(); node = node.NextSibling())
            {
                if (node.GetName() == "text:p")
                {
                    ReadTextParagraphNode(textContent, node, textInfo);
                }
            }
        }

        ////////////////////////////////////////////////////////////

        public TextParagraphInfo ReadTextParagraphNode(StringBuilder textContent, NodeElement textParagraphNode, TextStandardInfo textInfo)
        {
            // Reads one text:p paragraph. It records the paragraph's index, start and end offsets
            // in textContent, layout values and runs, then adds it to textParagraphInfoList and
            // returns it. If no paragraph style matches, GetStyle gives null and only the text box
            // defaults apply.
            StyleParagraph styleTextParagraph = _style.GetStyle(OfficeStyleType.ParagraphStyle, textParagraphNode.AttributeString("text:style-name")) as StyleParagraph;
            TextParagraphInfo textParagraphInfo = new TextParagraphInfo();
            // The index is the number of paragraphs already read, lists included. From the second
            // paragraph on a newline is appended first, so startIndex points past it: after a
            // first paragraph "ab", the next one starts at 3.
            int paragraphCount = textInfo.textParagraphInfoList.Count;

            //段落分离组合
            if (paragraphCount > 0)
                textContent.Append('\n');

            textParagraphInfo.paragraphIndex = paragraphCount;//如果是列表headerlist的话，index会变化，因此需要记录paraIndex

            if (textParagraphNode.HasAttribute("xml:id"))
            {
                textParagraphInfo.xmlId = textParagraphNode.AttributeString("xml:id");
            }

            textParagraphInfo.startIndex = textContent.Length;

            // Defaults from the text box are copied first; the paragraph style then overwrites
            // whatever it sets.
            ReadTextParagraphDataWithStanardData(textInfo, textParagraphInfo);

            //段落样式数据属性，有可能为空
            if (styleTextParagraph != null)
            {
                ReadTextParagraphInfoData(styleTextParagraph, textParagraphInfo, textInfo);
            }

            //在ppt中，但是该段落有值的情况，会将字符添加至charlist中
            if (_fileData.parseFileType == ParseFileType.PPT && !string.IsNullOrEmpty(textParagraphNode.GetValue()))
            {
                CharAttrSet charTextAttr = new CharAttrSet();

                charTextAttr.startIndex = textContent.Length;

                FillInfo fillInfo = charTextAttr.FillInfo;

                for (NodeElement textSpanNode = textParagraphNode.FirstNode(); textSpanNode.IsValid(); textSpanNode = textSpanNode.NextSibling())
                {
                    string textSpanName = textSpanNode.GetName();
                    switch (textSpanName)
                    {
                        case "text:s":
                            textContent.Append(" ");
                            break;
                        case "text:span":
                        case "text:a":
                        case "text:date":
                        case "text:time":
                        case "text:page-number":
                            break;
                        default:
                            textContent.Append(textSpanNode.GetValue());
                            break;
                    }
                }

                // A fill type of 0 skips this block. Texture uses the box's image path, Solid uses
                // the box text colour, and Gradient uses the named gradient only when _style finds
                // it.
                if (textInfo.fillType != 0)//fillType值分类：fillImageType，fillShadeType，fillColor
                {
                    switch (textInfo.fillType)
                    {
                        case FillType.Texture:
                            fillInfo.type = FillType.Texture;
                            fillInfo.imagePath = textInfo.fillImagePath;
                            break;
                        case FillType.Solid:
                            fillInfo.type = FillType.Solid;
                            fillInfo.colorInfo.BaseColor = PPTParseUtils.HexToColor(textInfo.textColor);
                            break;
                        case FillType.Gradient:
                            fillInfo.type = FillType.Gradient;

                            StyleGradientProperties gp = _style?.GetGradientProperty(textInfo.DrawFillGradientName);
                            if (gp != null)
                            {
                                fillInfo.gradientInfo = gp.ToGradientInfo();
                            }
                            break;
                        default:
                            break;
                    }
                }

                charTextAttr.FillInfo = fillInfo;

                charTextAttr.font = _style.GetTextFontData(textInfo.textFontAsian);
                charTextAttr.font = textInfo.textFontAsian;
                // endIndex is taken after the paragraph's own text was appended, so the range
                // covers exactly that text.
                charTextAttr.endIndex = textContent.Length;

                if (charTextAttr != null)
                {
                    _prevTextAttr = charTextAttr;
                    textParagraphInfo.charAttrSetList.Add(charTextAttr);
                }
            }

            // The child runs are read after this point, so their ranges come after the own-text
            // run in textContent.
            ReadTextParagraphChildNodeData(textContent, textParagraphNode, textInfo, styleTextParagraph, textParagraphInfo);

            // endIndex is recorded before nd:apPr is read; that attribute changes only layout and
            // bullet values, not the text.
            textParagraphInfo.endIndex = textContent.Length;


            // mark 段落属性设置
            string nd_apPr = "nd:apPr";
            // nd:apPr is applied last, so its alignment, line-break and bullet values override
            // those taken from the style and the list.
            if (textParagraphNode.HasAttribute(nd_apPr))
            {
                ReadNdApPrAttr(textParagraphInfo, PPTParseUtils.DecodeBase64(textParagraphNode.AttributeString(nd_apPr)));
            }

            // The paragraph is added after reading. The next paragraph therefore sees a count one
            // higher, which gives its index and triggers its newline separator.
            textInfo.textParagraphInfoList.Add(textParagraphInfo);

            return textParagraphInfo;
        }

        ///<summary>
        ///解析nd:abodyPr节点属性>>文本段落属性
        ///</summary>
        public void ReadNdAbodyPrAttr(LOSlideShapeData shapeData, string attr)
        {
            // Applies DrawingML body properties decoded from nd:abodyPr to the shape. A null shape
            // returns at once. A null TextInfo skips only the wrap and font scale settings;
            // rotation is still applied.
            if (shapeData == null)
            {
                return;
            }
            string xml_body = PPTParseUtils.DecodeBase64(attr);
            using (var xmlParser = new RapidXmlParser())
            {
                xmlParser.Load(xml_body);
                NodeElement nodeElement = xmlParser.FirstNode();
                if (nodeElement.IsValid())
                {
                    //旋转参数
                    string rot_key = "rot";
                    if (nodeElement.HasAttribute(rot_key))
                    {
                        // rot is in 60000ths of a degree, so 5400000 becomes 90.
                        float dgree = nodeElement.AttributeFloat(rot_key);
                        dgree = dgree / 60000;
                        shapeData.txtRot = dgree;
                    }

                    //自动换行参数 wrap
                    string wrapKey = "wrap";
                    if (nodeElement.HasAttribute(wrapKey))
                    {
                        // wrap none sets wrapOption to true, and any other wrap value sets it to
                        // false, replacing what the style gave.
                        string wrapValue = nodeElement.AttributeString(wrapKey);
                        if (shapeData.TextInfo != null)
                        {
                            shapeData.TextInfo.wrapOption = "none".Equals(wrapValue, StringComparison.OrdinalIgnoreCase);
                        }
                    }

                    //是否开启缩放文本与形状的关联 normAutofit
                    NodeElement normAutofitElement = nodeElement.FirstNode("a:normAutofit");
                    string fontScale = "fontScale";
                    // fontScale is in thousandths of a percent, so 62500 becomes 0.625. Without
                    // a:normAutofit, or without the attribute, fontScale stays as it was.
                    if (normAutofitElement.IsValid() && normAutofitElement.HasAttribute(fontScale))
                    {
                        if (shapeData.TextInfo != null)
                        {
                            shapeData.TextInfo.fontScale = normAutofitElement.AttributeFloat(fontScale) / 100000;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Applies DrawingML paragraph properties from nd:apPr on top of the style-derived values.
        /// A null paragraph or an empty string returns at once.
        /// </summary>
        private void ReadNdApPrAttr(TextParagraphInfo paraInfo, string xml)
        {
            if (paraInfo == null || string.IsNullOrEmpty(xml))
            {
                return;
            }
            using (var xmlParser = new RapidXmlParser())
            {
                xmlParser.Load(xml);
                NodeElement parserNode = xmlParser.FirstNode();

                //水平对齐属性
                string alignKey = "algn";
                if (parserNode.HasAttribute(alignKey))
                {
                    string algnValue = parserNode.AttributeString(alignKey);
                    // ctr, r, just and l map to center, end, justify and start. Any other value
                    // keeps the alignment from the style.
                    switch (algnValue)
                    {
                        case "ctr":
                            paraInfo.adjust = "center";
                            break;
                        case "r":
                            paraInfo.adjust = "end";
                            break;
                        case "just":
                            paraInfo.adjust = "justify";
                            break;
                        case "l":
                            paraInfo.adjust = "start";
                            break;
                        default:
                            break;
                    }
                }

                string eaLnBrkKey = "eaLnBrk";
                if (parserNode.HasAttribute(eaLnBrkKey))
                {
                    // eaLnBrk "1" gives true and any other present value false. Without the
                    // attribute the value from ReadTextParagraphInfoData stays.
                    paraInfo.isCtrlCHSHeadAndTail = "1".Equals(parserNode.AttributeString(eaLnBrkKey));
                }

                //项目符号类型
                NodeElement buAutoNumElemet = parserNode.FirstNode("a:buAutoNum");
                if (buAutoNumElemet.IsValid())
                {
                    string typeKey = "type";
                    // A numbering record is created if the list style gave none. The type
                    // attribute is stored as the raw DrawingML string, without the mapping
                    // ParseTextNumberType applies.
                    if (paraInfo.numberingInfo == null)
                    {
                        paraInfo.numberingInfo = new TextNumberInfo();
                    }

                    if (buAutoNumElemet.HasAttribute(typeKey))
                    {
                        paraInfo.numberingInfo.numberType = buAutoNumElemet.AttributeString(typeKey);
                    }
                }

                //项目符号颜色
                string valueKey = "val";
                NodeElement buClrElement = parserNode.FirstNode("a:buClr");
                if (buClrElement.IsValid())
                {
                    // The colour comes from the first child of a:buClr, prefixed with '#', so
                    // "FF0000" becomes "#FF0000". It is set only when a numbering record already
                    // exists from the list or from a:buAutoNum.
                    NodeElement srgbClrElement = buClrElement.FirstNode();
                    if (srgbClrElement.IsValid() && srgbClrElement.HasAttribute(valueKey) && paraInfo.numberingInfo != null)
                    {
                        paraInfo.numberingInfo.color = string.Format("#{0}", srgbClrElement.AttributeString(valueKey));
                    }
                }

                //项目符号大小
                NodeElement buSzPctElement = parserNode.FirstNode("a:buSzPct");
                if (buSzPctElement.IsValid() && buSzPctElement.HasAttribute(valueKey) && paraInfo.numberingInfo != null)
                {
                    // The percentage is stored in thousandths, so "75000" becomes "75%". As with
                    // colour, it needs an existing numbering record.
                    paraInfo.numberingInfo.fontSize = string.Format("{0}%", float.Parse(buSzPctElement.AttributeString(valueKey)) / 1000);
                }
            }
        }

        /// <summary>
        /// Turns each child of a paragraph into a CharAttrSet whose start and end bound its text in
        /// textContent. Attributes are layered in order: text box defaults, then style, then
        /// nd:arPr, so later layers win.
        /// </summary>
        private void ReadTextParagraphChildNodeData(StringBuilder textContent, NodeElement textParagraphNode,
            TextStandardInfo textInfo, StyleParagraph styleTextParagraph, TextParagraphInfo textParagraphInfo)
        {
            // Cleared per paragraph so the size carried to text:a runs comes only from runs of
            // this paragraph.
            _prevTextAttr = null;
            bool firstNodeFlag = true;
            for (NodeElement textParagraphChildNode = textParagraphNode.FirstNode(); textParagraphChildNode.IsValid(); textParagraphChildNode = textParagraphChildNode.NextSibling())
            {
                StyleText styleTextSpan = null;
                string childNodeName = textParagraphChildNode.GetName();

                CharAttrSet charTextAttr = new CharAttrSet();
                // startIndex is taken before the child appends anything, so after the switch the
                // range from start to end covers exactly that child's text.
                charTextAttr.startIndex = textContent.Length;

                switch (childNodeName)
                {
                    case "text:span":
                        // A span uses its own text style, looked up by text:style-name. The other
                        // run kinds below use the paragraph style instead.
                        styleTextSpan = _style.GetStyle(OfficeStyleType.TextStyle, textParagraphChildNode.AttributeString("text:style-name")) as StyleText;

                        //hyperlink系列
                        NodeElement linkNode = textParagraphChildNode.FirstNode("text:a");
                        IHyperlinker spanLinker = charTextAttr;
                        // Only the first text:a inside the span, and only one carrying xlink:href,
                        // gives the link. A target already set on the run is kept.
                        if (linkNode.IsValid() && linkNode.HasAttribute("xlink:href"))
                        {
                            HyperlinkInfo spanLinkInfo = spanLinker.HyperlinkInfo;
                            if (string.IsNullOrEmpty(spanLinkInfo.target))
                            {
                                spanLinkInfo.target = linkNode.AttributeString("xlink:href");
                            }
                            spanLinker.HyperlinkInfo = spanLinkInfo;
                        }

                        // Text of the span, including spaces, tabs, line breaks and fields nested
                        // in it, is built by ReadTextSpanContent.
                        string textSpanContent = ReadTextSpanContent(textParagraphChildNode, textParagraphInfo.lineBreakStyle, textParagraphNode, firstNodeFlag);
                        textContent.Append(textSpanContent);

                        charTextAttr.endIndex = textContent.Length;

                        // Defaults come first, then the span style, then nd:arPr, so size and fill
                        // from nd:arPr win.
                        ParseCharTextAttrBaseProperties(charTextAttr, textInfo, textSpanContent);
                        if (styleTextSpan != null)
                        {
                            ParseCharTextAttrProperties(styleTextSpan.TextProperties, charTextAttr, textSpanContent);
                        }

                        if (textParagraphChildNode.HasAttribute("nd:arPr"))
                        {
                            ReadSpanNdArPrContent(textParagraphChildNode.AttributeString("nd:arPr"), charTextAttr);
                        }
                        break;
                    case "text:a":
                        string content = textParagraphChildNode.GetValue();
                        textContent.Append(content);

                        charTextAttr.endIndex = textContent.Length;

                        // A link directly under the paragraph takes its attributes from the
                        // paragraph style, not a span style.
                        ParseCharTextAttrBaseProperties(charTextAttr, textInfo, content);
                        if (styleTextParagraph != null)
                        {
                            ParseCharTextAttrProperties(styleTextParagraph.TextProperties, charTextAttr, content);
                        }

                        if (textParagraphChildNode.HasAttribute("nd:arPr"))
                        {
                            ReadSpanNdArPrContent(textParagraphChildNode.AttributeString("nd:arPr"), charTextAttr);
                        }
                        // 获取新建节点
                        else if (_prevTextAttr != null)
                        {
                            // Only when the link has no nd:arPr does it copy the size of the
                            // previous run in this paragraph.
                            charTextAttr.size = _prevTextAttr.size;
                        }

                        IHyperlinker linker = charTextAttr;
                        // The xlink:href on the text:a element itself gives the target, unless a
                        // target is already set.
                        if (textParagraphChildNode.HasAttribute("xlink:href"))
                        {
                            HyperlinkInfo linkInfo = linker.HyperlinkInfo;
                            if (string.IsNullOrEmpty(linkInfo.target))
                            {
                                linkInfo.target = textParagraphChildNode.AttributeString("xlink:href");
                            }
                            linker.HyperlinkInfo = linkInfo;
                        }
                        break;
                    case "text:s":
                        // A PPT paragraph with text of its own got its spaces in order with that text.
                        if (_fileData.parseFileType == ParseFileType.PPT && !string.IsNullOrEmpty(textParagraphNode.GetValue()))
                            break;
                        // text:c holds the count, so "3" appends three spaces; without it one
                        // space is added.
                        int spaceCount = textParagraphChildNode.HasAttribute("text:c") ? int.Parse(textParagraphChildNode.AttributeString("text:c")) : 1;
                        textContent.Append(' ', spaceCount);
                        charTextAttr.endIndex = textContent.Length;
                        ParseCharTextAttrBaseProperties(charTextAttr, textInfo, " ");
                        break;
                    case "#text":
                        NodeElement textChildNode = textParagraphChildNode.FirstNode();
                        string textValue = textChildNode.GetValue();
                        // The date, time and page-number cases clear this flag again, so after the
                        // loop it reflects the last such child in the paragraph.
                        textInfo.isSpecialText = true;
                        textContent.Append(textValue);

                        charTextAttr.endIndex = textContent.Length;

                        ParseCharTextAttrBaseProperties(charTextAttr, textInfo, textValue);
                        if (styleTextParagraph != null)
                        {
                            ParseCharTextAttrProperties(styleTextParagraph.TextProperties, charTextAttr, textValue);
                        }

                        // The solid fill is set again from the box colour, except when that colour
                        // is exactly "#ffffff".
                        if (textInfo.textColor != "#ffffff")
                        {
                            FillInfo textFillInfo = charTextAttr.FillInfo;
                            textFillInfo.type = FillType.Solid;
                            textFillInfo.colorInfo.BaseColor = PPTParseUtils.HexToColor(textInfo.textColor);
                            charTextAttr.FillInfo = textFillInfo;
                        }
                        break;
                    case "text:date":
                        // The date text may also include a time rendered from a sibling text:time;
                        // see ReadDateSpanContent.
                        string dateValue = ReadDateSpanContent(textParagraphNode, textParagraphChildNode);

                        textInfo.isSpecialText = false;
                        // isHeadFoot is set by date and time fields only; page numbers clear
                        // isSpecialText but leave isHeadFoot alone.
                        textInfo.isHeadFoot = true;
                        textContent.Append(dateValue);


                        charTextAttr.endIndex = textContent.Length;

                        ParseCharTextAttrBaseProperties(charTextAttr, textInfo, dateValue);
                        if (styleTextParagraph != null)
                        {
                            ParseCharTextAttrProperties(styleTextParagraph.TextProperties, charTextAttr, dateValue);
                        }

                        break;
                    case "text:time":
                        bool timeCheckFlag = false;//时间格式是否在text:date格式下
                        // If the paragraph has any text:date child, the time is rendered together
                        // with that date by ReadDateSpanContent. This child is then skipped;
                        // continue also skips recording a run for it and leaves firstNodeFlag
                        // unchanged.
                        for (NodeElement dataNode = textParagraphNode.FirstNode(); dataNode.IsValid(); dataNode = dataNode.NextSibling())
                        {
                            if (dataNode.GetName() == "text:date")
                            {
                                timeCheckFlag = true;
                            }
                        }

                        //时间格式与header/footer是二分为二的，如时间格式出现在日期格式中，则不再进行转换
                        if (timeCheckFlag)
                        {
                            continue;
                        }
                        else
                        {
                            string value = string.Empty;
                            // nd:afld on the time node itself is used when present; otherwise the
                            // style code in style:data-style-name decides the format.
                            if (textParagraphChildNode.HasAttribute("nd:afld"))
                            {
                                value = ParseTimeNdAfldAttrProperties(textParagraphChildNode);
                            }
                            else
                            {
                                string dataStyleName = textParagraphChildNode.AttributeString("style:data-style-name");
                                value = ParseDateTextAttrProperties(string.Empty, dataStyleName);
                            }

                            textContent.Append(value);

                            textInfo.isSpecialText = false;
                            textInfo.isHeadFoot = true;


                            charTextAttr.endIndex = textContent.Length;

                            ParseCharTextAttrBaseProperties(charTextAttr, textInfo, value);
                            if (styleTextParagraph != null)
                            {
                                ParseCharTextAttrProperties(styleTextParagraph.TextProperties, charTextAttr, value);
                            }
                        }

                        break;
                    case "text:page-number":
                        string page = "nd:afld";
                        string pageNumber = string.Empty;
                        // Here nd:afld is read from the paragraph node, not the child. Without it
                        // the zero-based page index plus one is shown, so page index 0 gives "1".
                        if (textParagraphNode.HasAttribute(page))
                        {
                            pageNumber = ParsePageNdAfldAttrProperties(textParagraphNode);
                        }
                        else
                        {
                            pageNumber = (_pageIndex + 1).ToString();
                        }
                        textContent.Append(pageNumber);

                        textInfo.isSpecialText = false;

                        charTextAttr.endIndex = textContent.Length;

                        ParseCharTextAttrBaseProperties(charTextAttr, textInfo, pageNumber);
                        if (styleTextParagraph != null)
                        {
                            ParseCharTextAttrProperties(styleTextParagraph.TextProperties, charTextAttr, pageNumber);
                        }
                        break;
                    default:
                        break;
                }

                // Only the first child of the paragraph gets true; every later child gets false.
                firstNodeFlag = false;

                // Every child that reaches this point, recognised or not, adds its set to the list
                // and becomes _prevTextAttr.
                if (charTextAttr != null)
                {
                    _prevTextAttr = charTextAttr;
                    textParagraphInfo.charAttrSetList.Add(charTextAttr);
                }
            }
        }

        /// <summary>
        /// The field's text (a:t) of the encoded field the paragraph carries: the page number as the
        /// deck shows it on this page.
        /// </summary>
        private string ParsePageNdAfldAttrProperties(NodeElement textParagraphNode)
        {
            string ndAFldXmlData = PPTParseUtils.DecodeBase64(textParagraphNode.AttributeString("nd:afld"));

            string pageStr = string.Empty;
            using (RapidXmlParser tempXmlParser = new RapidXmlParser())
            {
                tempXmlParser.Load(ndAFldXmlData);
                NodeElement xmlNode = tempXmlParser.FirstNode();
                if (xmlNode.IsValid())
                {
                    // Only the first a:t child of the decoded field root is read; without a valid
                    // root the result stays an empty string.
                    pageStr = xmlNode.FirstNode("a:t").GetValue();
                }
            }
            return pageStr;
        }

        /// <summary>
        /// Renders a time field from nd:afld. The language comes from the lang of the last a:rPr
        /// child. zh-CN defers to the node's data style code; every other language uses the field
        /// type.
        /// </summary>
        private string ParseTimeNdAfldAttrProperties(NodeElement textSpanNode)
        {
            string ndAFldXmlData = PPTParseUtils.DecodeBase64(textSpanNode.AttributeString("nd:afld"));

            string timeStr = string.Empty;
            using (RapidXmlParser tempXmlParser = new RapidXmlParser())
            {
                tempXmlParser.Load(ndAFldXmlData);
                NodeElement xmlNode = tempXmlParser.FirstNode();
                if (xmlNode.IsValid())
                {
                    string language = string.Empty;
                    for (NodeElement node = xmlNode.FirstNode(); node.IsValid(); node = node.NextSibling())
                    {
                        if (node.GetName() == "a:rPr")
                        {
                            language = node.AttributeString("lang");
                        }
                    }
                    DateTime dtNow = DateTime.Now;
                    if (language == "zh-CN")
                    {
                        string dataStyleName = textSpanNode.AttributeString("style:data-style-name");
                        timeStr = ParseDateTextAttrProperties(string.Empty, dataStyleName);
                    }
                    else
                    {
                        string tatype = xmlNode.AttributeString("type");
                        // Hours and minutes are not zero-padded, so at 14:05:09 the output is
                        // "14:5" for datetime10, "14:5:9" for datetime11, "2:5 PM" for datetime12
                        // and "2:5:9 PM" for datetime13. Unknown types fall back to the datetime11
                        // form.
                        switch (tatype)
                        {
                            case "datetime10":
                                timeStr = dtNow.ToString("H:m");
                                break;
                            case "datetime11":
                                timeStr = dtNow.ToString("H:m:s");
                                break;
                            case "datetime12":
                                if (dtNow.Hour >= 12)
                                {
                                    timeStr = dtNow.ToString("h:m ") + "PM";
                                }
                                else
                                {
                                    timeStr = dtNow.ToString("h:m ") + "AM";
                                }
                                break;
                            case "datetime13":
                                if (dtNow.Hour >= 12)
                                {
                                    timeStr = dtNow.ToString("h:m:s ") + "PM";
                                }
                                else
                                {
                                    timeStr = dtNow.ToString("h:m:s ") + "AM";
                                }
                                break;
                            default:
                                timeStr = dtNow.ToString("H:m:s");
                                break;
                        }
                    }
                }
            }
            return timeStr;
        }

        private void ReadSpanNdArPrContent(string ndArPrBase64String, CharAttrSet charTextAttr)
        {
            // Unlike the other nd: attributes, this one is decoded here directly, with
            // Convert.FromBase64String and UTF-8.
            string ndArPrContent = Encoding.UTF8.GetString(Convert.FromBase64String(ndArPrBase64String));
            using (RapidXmlParser ndArPrXmlParser = new RapidXmlParser())
            {
                ndArPrXmlParser.Load(ndArPrContent);
                NodeElement ndArPrNodeElement = ndArPrXmlParser.FirstNode();

                if (ndArPrNodeElement.IsValid())
                {
                    string sizeTempKey = "sz";
                    if (ndArPrNodeElement.HasAttribute(sizeTempKey))
                    {
                        // sz is in hundredths of a point, rounded to one decimal with midpoint
                        // away from zero, so 1050 becomes 10.5 and 1800 becomes 18.
                        charTextAttr.size = (float)Math.Round(ndArPrNodeElement.AttributeDouble(sizeTempKey) * 0.01f, 1, MidpointRounding.AwayFromZero);
                    }

                    //ndArPr -- fill || ln
                    for (NodeElement ndArPrChileType = ndArPrNodeElement.FirstNode(); ndArPrChileType.IsValid(); ndArPrChileType = ndArPrChileType.NextSibling())
                    {
                        // Each child re-reads the run's current fill, may change it, and writes it
                        // back at the end of its iteration.
                        bool isFillSet = false;
                        FillInfo textFill = charTextAttr.FillInfo;
                        switch (ndArPrChileType.GetName())
                        {
                            case "a:ln":
                                LineInfo textLineInfo = charTextAttr.LineInfo;

                                // An outline starts at width 0.75. A w in EMU is divided by 12700
                                // to give points before PoundToPixel, so 25400 means 2 points. A w
                                // that does not parse keeps 0.75.
                                textLineInfo.width = 0.75f;

                                NodeElement solidFill = ndArPrChileType.FirstNode("a:solidFill");
                                if (solidFill.IsValid())
                                {
                                    textLineInfo.fillType = FillType.Solid;

                                    NodeElement childTag = solidFill.FirstNode();
                                    var colorInfo = new ColorInfo();
                                    PPTParseUtils.ReadXmlColorInfo(childTag, ref colorInfo);

                                    textLineInfo.solidFillParam = new PriviZo.PPTParseRender.SolidFillParam();
                                    textLineInfo.solidFillParam.solidColor = ColorExtends.ToPColor(colorInfo.RealColor);
                                }

                                if (ndArPrChileType.HasAttribute("w"))
                                {
                                    string wTemp = ndArPrChileType.AttributeString("w");
                                    float wLineValue = 0f;
                                    if (float.TryParse(wTemp, out wLineValue))
                                    {
                                        textLineInfo.width = UnitConverter.PoundToPixel(wLineValue / 12700f);
                                    }
                                }

                                charTextAttr.LineInfo = textLineInfo;
                                break;
                            case "a:blipFill":
                                isFillSet = true;
                                string rotWithShapeTemp = "rotWithShape";
                                if (ndArPrChileType.HasAttribute(rotWithShapeTemp))
                                {
                                    // rotWithShape "1" gives dontRotateWithShape false, and any
                                    // other present value gives true.
                                    textFill.dontRotateWithShape = !"1".Equals(ndArPrChileType.AttributeString(rotWithShapeTemp), StringComparison.OrdinalIgnoreCase);
                                }
                                string midstr = ndArPrChileType.FirstNode("a:blip").AttributeString("r:embed");
                                // The image path is the temp resource directory joined to the
                                // embed id with a backslash. It is kept only if that file exists.
                                string imagetype = string.Format("{0}\\{1}", _loTempResDir, midstr);
                                if (File.Exists(imagetype))
                                {
                                    textFill.imagePath = imagetype;
                                }
                                // FillInfoParser receives the whole decoded run XML, not just this
                                // child element.
                                FillInfoParser.Parse(ref textFill, ndArPrContent);
                                break;
                            case "a:solidFill":
                            case "a:gradFill":
                            case "a:pattFill":
                                isFillSet = true;
                                // Solid, gradient and pattern fills are all read by FillInfoParser
                                // from the whole run XML.
                                FillInfoParser.Parse(ref textFill, ndArPrContent);
                                break;
                            case "a:noFill":
                                textFill.type = FillType.None;
                                break;
                            case "a:hlinkClick":
                                _hyperlinkParser.ParseHyperlinkData(charTextAttr, ndArPrChileType);
                                break;
                            default:
                                break;
                        }
                        // After every child that did not set a fill, a fill still of type None is
                        // made solid black.
                        if (!isFillSet && textFill.type == FillType.None)
                        {
                            textFill.type = FillType.Solid;
                            textFill.colorInfo.BaseColor = RGBColor.Black;
                        }

                        charTextAttr.FillInfo = textFill;
                    }
                }
            }
        }


        /// <summary>
        /// nd:afld on the date node itself wins. Otherwise each text:time in the paragraph is
        /// combined with the date's style code, appending one string per time node. With no time
        /// node, the date style is used alone.
        /// </summary>
        private string ReadDateSpanContent(NodeElement textParagraphNode, NodeElement textSpanNode)
        {
            StringBuilder dataStrBuilder = new StringBuilder();
            if (textSpanNode.HasAttribute("nd:afld"))
            {
                string lOSlideDataStr = ParseDataNdAfldAttrProperties(textSpanNode);
                dataStrBuilder.Append(lOSlideDataStr);
            }
            else
            {
                bool isJoinTime = false;

                //部分日期格式的样式是由周期节点跟随控制，2者节点为同一套标签格式
                for (NodeElement node = textParagraphNode.FirstNode(); node.IsValid(); node = node.NextSibling())
                {
                    if (node.GetName() == "text:time")
                    {
                        isJoinTime = true;

                        string dateDataStyleName = textSpanNode.AttributeString("style:data-style-name");
                        string timeDataStyleName = node.AttributeString("style:data-style-name");
                        dataStrBuilder.Append(ParseDateTextAttrProperties(dateDataStyleName, timeDataStyleName));
                    }
                }

                if (!isJoinTime)
                {
                    string dataStyleName = textSpanNode.AttributeString("style:data-style-name");
                    dataStrBuilder.Append(ParseDateTextAttrProperties(dataStyleName, string.Empty));
                }
            }

            return dataStrBuilder.ToString();
        }


        /// <summary>
        /// Renders a date field from nd:afld. The language comes from the lang of the last a:rPr
        /// child, and the field type chooses the pattern. Without a valid root an empty string is
        /// returned.
        /// </summary>
        private string ParseDataNdAfldAttrProperties(NodeElement textSpanNode)
        {
            string ndAFldXmlData = PPTParseUtils.DecodeBase64(textSpanNode.AttributeString("nd:afld"));

            string dataStr = string.Empty;
            using (RapidXmlParser tempXmlParser = new RapidXmlParser())
            {
                tempXmlParser.Load(ndAFldXmlData);
                NodeElement xmlNode = tempXmlParser.FirstNode();
                if (xmlNode.IsValid())
                {
                    string language = string.Empty;
                    for (NodeElement node = xmlNode.FirstNode(); node.IsValid(); node = node.NextSibling())
                    {
                        if (node.GetName() == "a:rPr")
                        {
                            language = node.AttributeString("lang");
                        }
                    }
                    DateTime dtNow = DateTime.Now;


                    if (language == "zh-CN")
                    {
                        string tatype = xmlNode.AttributeString("type");
                        // For zh-CN, datetime1 and datetime5 share the numeric form; datetime3 and
                        // datetime9 take day names from the zh-cn culture. Unknown types,
                        // datetime4 included, use the datetime2 pattern.
                        switch (tatype)
                        {
                            case "datetime1":
                            case "datetime5":
                                dataStr = dtNow.ToString("yyyy/M/d");
                                break;
                            case "datetime2":
                                dataStr = dtNow.ToString("yyyy年M月d日");
                                break;
                            case "datetime3":
                                dataStr = dtNow.ToString("yyyy年M月d日dddd", new CultureInfo("zh-cn"));
                                break;
                            case "datetime6":
                                dataStr = dtNow.ToString("yyyy年M月");
                                break;
                            case "datetime7":
                                dataStr = dtNow.ToString("yy.M.d");
                                break;
                            case "datetime8":
                                dataStr = dtNow.ToString("yyyy年M月d日h时m分");
                                break;
                            case "datetime9":
                                dataStr = dtNow.ToString("yyyy年M月d日ddddh时m分s秒", new CultureInfo("zh-cn"));
                                break;
                            default:
                                dataStr = dtNow.ToString("yyyy年M月d日");
                                break;
                        }
                    }
                    else
                    {
                        string tatype = xmlNode.AttributeString("type");
                        // Month and day names come from en-us. datetime5 and datetime7 put the
                        // first three letters of the month name in place of {0}, which the date
                        // format keeps literally before string.Format fills it. datetime8 and
                        // datetime9 append PM for hours 12 and later, AM otherwise. Unknown types
                        // use the datetime1 pattern.
                        switch (tatype)
                        {
                            case "datetime1":
                                dataStr = dtNow.ToString("M/d/yyyy");
                                break;
                            case "datetime2":
                                dataStr = dtNow.ToString("dddd, MMMM dd, yyyy", new CultureInfo("en-us"));
                                break;
                            case "datetime3":
                                dataStr = dtNow.ToString("d MMMM yyyy", new CultureInfo("en-us"));
                                break;
                            case "datetime4":
                                dataStr = dtNow.ToString("MMMM d, yyyy", new CultureInfo("en-us"));
                                break;
                            case "datetime5":
                                dataStr = string.Format(dtNow.ToString("d-{0}-yy", new CultureInfo("en-us")), dtNow.ToString("MMMM", new CultureInfo("en-us")).Substring(0, 3));
                                break;
                            case "datetime6":
                                dataStr = dtNow.ToString("MMMM yy", new CultureInfo("en-us"));
                                break;
                            case "datetime7":
                                dataStr = string.Format(dtNow.ToString("{0}-yy"), dtNow.ToString("MMMM", new CultureInfo("en-us")).Substring(0, 3));
                                break;
                            case "datetime8":
                                if (dtNow.Hour >= 12)
                                {
                                    dataStr = dtNow.ToString("M/d/yyyy h:m ") + "PM";
                                }
                                else
                                {
                                    dataStr = dtNow.ToString("M/d/yyyy h:m ") + "AM";
                                }
                                break;
                            case "datetime9":
                                if (dtNow.Hour >= 12)
                                {
                                    dataStr = dtNow.ToString("M/d/yyyy h:m:s ") + "PM";
                                }
                                else
                                {
                                    dataStr = dtNow.ToString("M/d/yyyy h:m:s ") + "AM";
                                }
                                break;
                            default:
                                dataStr = dtNow.ToString("M/d/yyyy");
                                break;
                        }

                    }
                }

            }
            return dataStr;
        }

        private void ReadTextParagraphDataWithStanardData(TextStandardInfo textInfo, TextParagraphInfo textParagraphInfo)
        {
            // Each paragraph starts from the text box's line height, alignment, indent and
            // line-break style; a paragraph style may then overwrite them.
            textParagraphInfo.lineHeight = textInfo.lineHeight;
            textParagraphInfo.adjust = textInfo.textHorizontalAlign;
            textParagraphInfo.textIndent = textInfo.textIndent;
            textParagraphInfo.lineBreakStyle = textInfo.lineBreakStyle;
        }

        /// <summary>
        /// Overrides the paragraph defaults with values from a non-null paragraph style. Margins
        /// and indent such as "1cm" lose their unit and go through CentimeterToPixel with 72 as its
        /// second argument.
        /// </summary>
        private void ReadTextParagraphInfoData(StyleParagraph styleTextParagraph, TextParagraphInfo paragraphInfo, TextStandardInfo textInfo)
        {
            if (styleTextParagraph.ParagraphProperties.FoMarginLeft != null)
                paragraphInfo.marginLeft = UnitConverter.CentimeterToPixel(float.Parse(styleTextParagraph.ParagraphProperties.FoMarginLeft.Replace("cm", "")), 72f);

            //文字书写方向
            if (styleTextParagraph.ParagraphProperties.StyleWritingMode != null)
            {
                // The layout belongs to the whole text box and is set only while still None, so
                // the first paragraph read decides it. That paragraph's writing mode is mapped,
                // and a paragraph without one gives Horizontal.
                if (textInfo.textInfoLayout == TextVerticalLayoutType.None)
                {
                    string styleWrittingMode = styleTextParagraph.ParagraphProperties.StyleWritingMode;
                    switch (styleWrittingMode)
                    {
                        case "lr-tb":
                            textInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                            break;
                        case "rl-tb":
                            textInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                            break;
                        case "lr":
                            textInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                            break;
                        case "rl":
                            textInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                            break;
                        case "tb-rl":
                            textInfo.textInfoLayout = TextVerticalLayoutType.Vertical;
                            break;
                        case "tb-lr":
                            textInfo.textInfoLayout = TextVerticalLayoutType.Vertical;
                            break;
                        case "tb":
                            textInfo.textInfoLayout = TextVerticalLayoutType.Vertical;
                            break;
                        default:
                            textInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                            break;
                    }
                }
            }
            else
            {
                if (textInfo.textInfoLayout == TextVerticalLayoutType.None)
                {
                    textInfo.textInfoLayout = TextVerticalLayoutType.Horizontal;
                }
            }

            if (styleTextParagraph.ParagraphProperties.FoMarginRight != null)
                paragraphInfo.marginRight = UnitConverter.CentimeterToPixel(float.Parse(styleTextParagraph.ParagraphProperties.FoMarginRight.Replace("cm", "")), 72f);
            if (styleTextParagraph.ParagraphProperties.FoMarginTop != null)
                paragraphInfo.marginTop = UnitConverter.CentimeterToPixel(float.Parse(styleTextParagraph.ParagraphProperties.FoMarginTop.Replace("cm", "")), 72f);
            if (styleTextParagraph.ParagraphProperties.FoMarginBottom != null)
                paragraphInfo.marginBottom = UnitConverter.CentimeterToPixel(float.Parse(styleTextParagraph.ParagraphProperties.FoMarginBottom.Replace("cm", "")), 72f);
            if (styleTextParagraph.ParagraphProperties.FoTextIndent != null)
                paragraphInfo.textIndent = UnitConverter.CentimeterToPixel(float.Parse(styleTextParagraph.ParagraphProperties.FoTextIndent.Replace("cm", "")), 72f);
            // strict sets isCtrlCHSHeadAndTail to true and any other line-break value to false. A
            // style without the property also gives true.
            if (styleTextParagraph.ParagraphProperties.StyleLineBreak != null)
            {
                paragraphInfo.lineBreakStyle = styleTextParagraph.ParagraphProperties.StyleLineBreak;
                if (paragraphInfo.lineBreakStyle == "strict")
                    paragraphInfo.isCtrlCHSHeadAndTail = true;
                else
                    paragraphInfo.isCtrlCHSHeadAndTail = false;
            }
            else
                paragraphInfo.isCtrlCHSHeadAndTail = true;

            // "%" gives a ratio, as in 120% becoming 1.2. A cm value is stored as a number and
            // flagged fixed. An at-least cm value is used only when no plain line height is given,
            // and it is flagged fixed as well.
            if (styleTextParagraph.ParagraphProperties.FoLineHeight != null)
            {
                if (styleTextParagraph.ParagraphProperties.FoLineHeight.Contains("%"))
                    paragraphInfo.lineHeight = float.Parse(styleTextParagraph.ParagraphProperties.FoLineHeight.Replace("%", "")) * 0.01f;
                else if (styleTextParagraph.ParagraphProperties.FoLineHeight.Contains("cm"))
                {
                    paragraphInfo.lineHeight = float.Parse(styleTextParagraph.ParagraphProperties.FoLineHeight.Replace("cm", ""));
                    paragraphInfo.lineHeightIsFixedValue = true;
                }
            }
            else if (styleTextParagraph.ParagraphProperties.FoLineHeightAtLeast != null && styleTextParagraph.ParagraphProperties.FoLineHeightAtLeast.Contains("cm"))
            {
                paragraphInfo.lineHeight = float.Parse(styleTextParagraph.ParagraphProperties.FoLineHeightAtLeast.Replace("cm", ""));
                paragraphInfo.lineHeightIsFixedValue = true;
            }
            // Without an alignment in the style, PPT input gets start, and other input keeps the
            // text box alignment copied earlier.
            if (styleTextParagraph.ParagraphProperties.FoTextAlign != null)
            {
                paragraphInfo.adjust = styleTextParagraph.ParagraphProperties.FoTextAlign;
            }
            else
            {
                if (_fileData.parseFileType == ParseFileType.PPT)
                {
                    paragraphInfo.adjust = "start";
                }
            }

            //解析table-tab数据(ppt-pptx)
            if (styleTextParagraph.TabStopProperties.Count > 0)
            {
                foreach (StyleTabStopProperties styletabStopProperties in styleTextParagraph.TabStopProperties)
                {
                    // Tab positions keep only the cm number, so "2.5cm" is stored as 2.5, with no
                    // pixel conversion.
                    paragraphInfo.tabStopsList.Add(float.Parse(styletabStopProperties.position.Replace("cm", "")));
                }
            }
        }

        /// <summary>
        /// Builds the text of one span from its children. The parent paragraph is consulted for
        /// strict line breaks, for pairing dates with times, and for nd:afld page fields. A span
        /// with no children gives one space for PPTX input and an empty string otherwise.
        /// </summary>
        private string ReadTextSpanContent(NodeElement textSpanNode, string lineBreakStyle, NodeElement textSpanParentNode, bool firstNode)
        {
            StringBuilder result = new StringBuilder();
            if (textSpanNode.GetChildNodeCount() > 0)
            {
                for (NodeElement node = textSpanNode.FirstNode(); node.IsValid(); node = node.NextSibling())
                {
                    string nodeName = node.GetName();
                    switch (nodeName)
                    {
                        case "#text":
                            result.Append(node.GetValue());
                            break;
                        case "text:line-break":
                            result.Append('\n');
                            // In strict mode, if the paragraph's first child is a text:s that has
                            // children, spaces are added after the newline. Their count is the
                            // first attribute of that child's own first child, or 1 when it has
                            // none.
                            if (lineBreakStyle == "strict")
                            {
                                if (textSpanParentNode.FirstNode().GetChildNodeCount() > 0)
                                {
                                    NodeElement textSpanParentFirstNode = textSpanParentNode.FirstNode();
                                    if (textSpanParentFirstNode.GetName() == "text:s")
                                    {
                                        int count = 1;
                                        //获取标签内属性值
                                        if (textSpanParentFirstNode.FirstNode().GetAttributeCount() > 0)
                                        {
                                            NodeAttribute childftNodeAttribute = textSpanParentFirstNode.FirstNode().FirstAttribute();
                                            count = int.Parse(childftNodeAttribute.GetValue());
                                        }
                                        for (int i = 0; i < count; i++)
                                        {
                                            result.Append(" ");
                                        }
                                    }
                                }
                            }

                            break;
                        case "text:s":
                            // text:c gives the count, so "4" appends four spaces; without it one
                            // space is added.
                            int c = 1;
                            if (node.HasAttribute("text:c"))
                            {
                                c = int.Parse(node.AttributeString("text:c"));
                            }
                            for (int i = 0; i < c; i++)
                            {
                                result.Append(" ");
                            }
                            break;
                        case "text: tab":
                            result.Append("\t");
                            break;
                        case "text:tab":
                            result.Append("\t");
                            break;
                        case "text:date":
                            // nd:afld on the date wins. Otherwise each span in the paragraph
                            // holding a text:time is paired with this date, one string per such
                            // span. With none, the date style is used alone.
                            if (node.HasAttribute("nd:afld"))
                            {
                                string tDataStr = ParseDataNdAfldAttrProperties(node);
                                result.Append(tDataStr);
                            }
                            else
                            {
                                bool isTimeExist = false;
                                for (NodeElement xmlTextP = textSpanParentNode.FirstNode(); xmlTextP.IsValid(); xmlTextP = xmlTextP.NextSibling())
                                {
                                    if (xmlTextP.GetName() == "text:span")
                                    {
                                        NodeElement spanChild = xmlTextP.FirstNode("text:time");
                                        if (spanChild.IsValid())
                                        {
                                            isTimeExist = true;
                                            string dateDataStyleName = node.AttributeString("style:data-style-name");
                                            string timeDataStyleName = xmlTextP.FirstNode("text:time").AttributeString("style:data-style-name");
                                            result.Append(ParseDateTextAttrProperties(dateDataStyleName, timeDataStyleName));
                                        }
                                    }
                                }
                                if (!isTimeExist)
                                {
                                    string dataStyleName = node.AttributeString("style:data-style-name");
                                    result.Append(ParseDateTextAttrProperties(dataStyleName, string.Empty));
                                }
                            }
                            break;
                        case "text:time":
                            // A time inside a span is written only when no span in the paragraph
                            // holds a date, because the date case above already combines the two.
                            bool isJoinTime = false;

                            //部分日期格式的样式是由周期节点跟随控制，2者节点为同一套标签格式
                            for (NodeElement xmlTextP = textSpanParentNode.FirstNode(); xmlTextP.IsValid(); xmlTextP = xmlTextP.NextSibling())
                            {
                                if (xmlTextP.GetName() == "text:span")
                                {
                                    NodeElement spanChild = xmlTextP.FirstNode("text:date");
                                    if (spanChild.IsValid())
                                    {
                                        isJoinTime = true;
                                    }
                                }
                            }

                            if (!isJoinTime)
                            {
                                string timeDataStyleName = node.AttributeString("style:data-style-name");
                                result.Append(ParseDateTextAttrProperties(string.Empty, timeDataStyleName));
                            }
                            break;
                        case "text:page-number":
                            string tPageStr = string.Empty;

                            //处理当前的页码
                            string nd_afld = "nd:afld";
                            // As with direct page fields, nd:afld is read from the paragraph.
                            // Without it the zero-based page index plus one is used.
                            if (textSpanParentNode.HasAttribute(nd_afld))
                            {
                                tPageStr = ParsePageNdAfldAttrProperties(textSpanParentNode);
                            }
                            else
                                tPageStr = (_pageIndex + 1).ToString();

                            result.Append(tPageStr);
                            break;
                        default:
                            // Any other child contributes its node value as plain text.
                            result.Append(node.GetValue());
                            break;
                    }
                }
            }
            else
            {
                if (_fileData.parseFileType == ParseFileType.PPTX)
                {
                    result.Append(" ");
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Resets a run to the text box defaults; style and nd:arPr values are applied after it.
        /// Language "zh" picks the Asian font through GetTextFontData, or the file's cnFontName if
        /// none is set. Any other language picks the box font, or usFontName.
        /// </summary>
        private void ParseCharTextAttrBaseProperties(CharAttrSet charTextAttr, TextStandardInfo textInfo, string content)
        {
            string font = string.Empty;
            if (textInfo.textLanguage == "zh")
            {
                if (!string.IsNullOrEmpty(textInfo.textFontAsian))
                {
                    font = _style.GetTextFontData(textInfo.textFontAsian);
                }
                else
                {
                    font = _fileData.cnFontName;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(textInfo.textFont))
                {
                    font = textInfo.textFont;
                }
                else
                {
                    font = _fileData.usFontName;
                }
            }

            charTextAttr.font = font;
            charTextAttr.fontLanguage = textInfo.textLanguage;
            charTextAttr.isShadowed = textInfo.isTextShadowed;
            charTextAttr.isBold = textInfo.isTextBold;
            charTextAttr.isUnderLine = textInfo.isTextUnderLine;
            charTextAttr.isStrikethrough = textInfo.isTextStrikethrough;
            charTextAttr.isItalic = textInfo.isTextItalic;
            charTextAttr.textPosition = textInfo.textPosition;
            // Letter spacing always starts at 0 here, whatever the box value; only a run style
            // sets it.
            charTextAttr.letterSpacing = 0.0f;

            // Only PPT input takes the box font size here. For other input the size comes from a
            // style or nd:arPr, or keeps the set's own value.
            if (_fileData.parseFileType == ParseFileType.PPT)
            {
                charTextAttr.size = textInfo.textFontSize;
            }


            //解析普通文本颜色
            FillInfo fillInfo = charTextAttr.FillInfo;

            // The fill is always replaced by a solid fill in the box text colour; a later style
            // colour or nd:arPr fill may change it again.
            fillInfo.type = FillType.Solid;
            fillInfo.colorInfo.BaseColor = PPTParseUtils.HexToColor(textInfo.textColor);

            charTextAttr.FillInfo = fillInfo;
        }

        ///<summary>
        ///解析文字的基础属性
        ///</summary>
        private void ParseCharTextAttrProperties(StyleTextProperties textProperties, CharAttrSet charTextAttr, string textContent)
        {
            //简体中文
            if (textProperties.TextTwoLanguage == "true")
            {
                // Two-language text needs both a western and an Asian font name; it then sets
                // both, and the Asian one goes into asianfont.
                if (!string.IsNullOrEmpty(textProperties.StyleFontName)
                    && !string.IsNullOrEmpty(textProperties.StyleFontNameAsian))
                {
                    charTextAttr.useTowLanguage = true;
                    charTextAttr.font = _style.GetTextFontData(textProperties.StyleFontName);
                    charTextAttr.asianfont = _style.GetTextFontData(textProperties.StyleFontNameAsian);
                }
            }
            else if (textProperties.FoLanguage == "zh")
            {
                // For zh, an empty run with a western font name takes that font. Otherwise the
                // Asian name is used when present, and the base font stays if neither applies.
                if (textContent.ToString() == string.Empty && !string.IsNullOrEmpty(textProperties.StyleFontName))
                {
                    charTextAttr.font = _style.GetTextFontData(textProperties.StyleFontName);
                }
                else if (!string.IsNullOrEmpty(textProperties.StyleFontNameAsian))
                {
                    charTextAttr.font = _style.GetTextFontData(textProperties.StyleFontNameAsian);
                }
            }
            else if (!string.IsNullOrEmpty(textProperties.StyleFontName))
            {
                charTextAttr.font = _style.GetTextFontData(textProperties.StyleFontName);
            }

            if (textProperties.FoLanguage != null)
                charTextAttr.fontLanguage = textProperties.FoLanguage;
            // "20pt" becomes 20. Any other text left after removing pt must parse as a float.
            if (textProperties.FoFontSize != null)
                charTextAttr.size = float.Parse(textProperties.FoFontSize.Replace("pt", string.Empty));
            #region 解析文字颜色
            if (textProperties.FoColor != null)
            {
                FillInfo fillInfo = charTextAttr.FillInfo;
                fillInfo.type = FillType.Solid;
                fillInfo.colorInfo.BaseColor = PPTParseUtils.HexToColor(textProperties.FoColor);
                charTextAttr.FillInfo = fillInfo;
            }
            if (textProperties.FoColorOpacity != null)
            {
                FillInfo fillInfo = charTextAttr.FillInfo;
                // Opacity is a percentage number, so "80" gives a transparency of 1 - 0.8 = 0.2.
                fillInfo.colorInfo.Transparency = 1.0f - float.Parse(textProperties.FoColorOpacity) * 0.01f;
                charTextAttr.FillInfo = fillInfo;
            }
            #endregion

            #region 解析文字的描边效果
            if (textProperties.FoTextStrokeColor != null)
            {
                LineInfo lineFill = charTextAttr.LineInfo;
                // A stroke colour switches on a solid outline. Its width such as "0.05cm" goes
                // through CentimeterToPixel, with 0.75 used when no width is given.
                RGBColor targetColor = PPTParseUtils.HexToColor(textProperties.FoTextStrokeColor);
                lineFill.solidFillParam = new PriviZo.PPTParseRender.SolidFillParam();
                lineFill.solidFillParam.solidColor = ColorExtends.ToPColor(targetColor);
                if (textProperties.FoTextStrokeWidth != null)
                {
                    lineFill.width = UnitConverter.CentimeterToPixel(float.Parse(textProperties.FoTextStrokeWidth.Replace("cm", "")), 72f);
                }
                else
                {
                    lineFill.width = 0.75f;
                }
                charTextAttr.LineInfo = lineFill;
            }
            #endregion

            #region 印章文本
            if (textProperties.FoBackgroundColor != null)
            {
                charTextAttr.backgroundColor = textProperties.FoBackgroundColor;
            }
            #endregion

            if (textProperties.FoTextShadow != null)
                charTextAttr.isShadowed = textProperties.FoTextShadow == "none" ? false : true;
            if (textProperties.FoFontWeight != null)
                charTextAttr.isBold = textProperties.FoFontWeight == "normal" ? false : true;
            if (textProperties.StyleTextUnderlineStyle != null)
                charTextAttr.isUnderLine = textProperties.StyleTextUnderlineStyle == "none" ? false : true;

            //下划线
            if (charTextAttr.isUnderLine)
            {
                // Underline details are copied only when the run ends up underlined, either from
                // this style or from the box default.
                charTextAttr.underLineStyle = textProperties.StyleTextUnderlineStyle;
                if (textProperties.StyleTextUnderlineType != null)
                {
                    charTextAttr.underLineType = textProperties.StyleTextUnderlineType;
                }

                if (textProperties.StyleTextUnderlineWidth != null)
                {
                    charTextAttr.underLineWidth = textProperties.StyleTextUnderlineWidth;
                }

                if (textProperties.StyleTextUnderlineColor != null)
                {
                    // font-color takes the run style's own FoColor, or black when the style has
                    // none; any other value is copied as given.
                    if (textProperties.StyleTextUnderlineColor == "font-color")
                    {
                        if (!string.IsNullOrEmpty(textProperties.FoColor))
                        {
                            charTextAttr.underLineColor = textProperties.FoColor;
                        }
                        else
                        {
                            charTextAttr.underLineColor = "#000000";
                        }
                    }
                    else
                    {
                        charTextAttr.underLineColor = textProperties.StyleTextUnderlineColor;
                    }
                }
            }

            //删除线
            if (textProperties.StyleLineThroughType != null)
                charTextAttr.isStrikethrough = textProperties.StyleLineThroughType == "none" ? false : true;
            if (charTextAttr.isStrikethrough)
            {
                // The strike type is copied from this style whenever the run is struck, even when
                // the flag came from the box defaults.
                charTextAttr.strikeLineType = textProperties.StyleLineThroughType;
            }

            //斜体
            if (textProperties.FoFontItalic != null)
                charTextAttr.isItalic = textProperties.FoFontItalic == "normal" ? false : true;

            if (textProperties.StyleTextPosition != null)
                charTextAttr.textPosition = textProperties.StyleTextPosition;
            if (textProperties.FoLetterSpacing != null)
            {
                if (textProperties.FoLetterSpacing == "normal")
                    charTextAttr.letterSpacing = 0.0f;
                else
                {
                    // Same rule as for the text box: "0.1cm" gives 100, and normal gives 0.
                    float fLetterSpacing = float.Parse(textProperties.FoLetterSpacing.Replace("cm", ""));

                    charTextAttr.letterSpacing = fLetterSpacing * 1000.0f;
                }
            }

            if (textProperties.FoTextTransform != null)
            {
                charTextAttr.textTransform = textProperties.FoTextTransform;
            }

            // Effect flags are only ever switched on here, never off, so a flag already set on the
            // run stays set.
            ImageEffectInfo imageEffectInfo = charTextAttr.ImageEffectInfo;
            if (!string.IsNullOrEmpty(textProperties.FoTextShadow) && textProperties.FoTextShadow != "none")
            {
                imageEffectInfo.hasShadow = true;
            }
            if (!string.IsNullOrEmpty(textProperties.FoTextReflection) && textProperties.FoTextReflection == "true")
            {
                imageEffectInfo.hasReflectionSwitch = true;
            }
            if (!string.IsNullOrEmpty(textProperties.FoTextGlow) && textProperties.FoTextGlow == "true")
            {
                imageEffectInfo.hasGlow = true;
            }
            if (!string.IsNullOrEmpty(textProperties.FoTextSoftedge) && textProperties.FoTextSoftedge == "true")
            {
                imageEffectInfo.hasSoftedge = true;
            }

            charTextAttr.ImageEffectInfo = imageEffectInfo;

        }

        /// <summary>
        /// 解析日期格式
        /// </summary>
        /// <param name="dateStyle"></param>
        /// <param name="timeStyle"></param>
        /// <returns></returns>
        private string ParseDateTextAttrProperties(string dateStyle, string timeStyle)
        {
            // Renders data-style codes from the current clock. The time switch runs after the date
            // switch, so a recognised time code replaces the date text; only the four pairs
            // checked at the end give combined text. Unknown codes, or two empty codes, give an
            // empty string.
            DateTime dtNow = DateTime.Now;
            string result = string.Empty;
            if (dateStyle != null)
            {
                switch (dateStyle)
                {
                    case "D1":
                    case "D8":
                        result = dtNow.ToString("yyyy年M月d日");
                        break;
                    case "D4":
                    case "D3":
                        result = dtNow.ToString("yyyy/M/d");
                        break;
                    case "D5":
                        result = dtNow.ToString("yyyy/M/d");
                        break;
                    case "D2":
                    case "D6":
                        result = dtNow.ToString("yyyy年M月d日dddd", new CultureInfo("zh-cn"));
                        break;
                }
            }

            if (timeStyle != null)
            {
                switch (timeStyle)
                {
                    case "T1":
                    case "T3":
                        result = dtNow.ToString("H:m:s");
                        break;
                    case "T2":
                        result = dtNow.ToString("H:m");
                        break;
                    case "T5":
                        int temp1 = dtNow.Hour;
                        // For T5 and T6 the hour is shown as hour minus 12 from 12 on, each with
                        // its own prefix, so 15:07 shows 3 and 7, and 12:30 shows 0 and 30.
                        if (temp1 >= 12)
                        {
                            result = string.Format("下午{0}时{1}分", temp1 - 12, dtNow.Minute);
                        }
                        else
                        {
                            result = string.Format("上午{0}时{1}分", temp1, dtNow.Minute);
                        }
                        break;
                    case "T6":
                        int temp2 = dtNow.Hour;
                        if (temp2 >= 12)
                        {
                            result = string.Format("下午{0}时{1}分{2}秒", temp2 - 12, dtNow.Minute, dtNow.Second);
                        }
                        else
                        {
                            result = string.Format("上午{0}时{1}分{2}秒", temp2, dtNow.Minute, dtNow.Second);
                        }
                        break;
                }
            }

            // These pairs replace whatever the two switches produced with a single combined date
            // and time string.
            if (dateStyle == "D1" && timeStyle == "T5" || dateStyle == "D3" && timeStyle == "T2")
            {
                result = dtNow.ToString("yyyy年M月d日h时m分");
            }
            if (dateStyle == "D1" && timeStyle == "T6" || dateStyle == "D3" && timeStyle == "T5")
            {
                result = dtNow.ToString("yyyy年M月d日ddddh时m分s秒", new CultureInfo("zh-cn"));
            }
            return result;
        }

        ///<summary>
        ///解析PPt数据文字大小
        ///</summary>
        private void ParsePPTTextFontSizeProperties(TextStandardInfo textStandardInfo, string presentationClass)
        {
            StyleGraphic styleGraphic = new StyleGraphic();
            // The graphic style named after the presentation class is used only when it exists,
            // and its font size is applied only when it is non-empty: "32pt" gives 32.
            if (!string.IsNullOrEmpty(presentationClass) && _style.GetStyle(OfficeStyleType.GraphicStyle, presentationClass) != null)
            {
                styleGraphic = StylePropertiesReadUtility.StyleDeepCopy(_style.GetStyle(OfficeStyleType.GraphicStyle, presentationClass) as StyleGraphic);
                if (styleGraphic != null && styleGraphic.TextProperties != null && !string.IsNullOrEmpty(styleGraphic.TextProperties.FoFontSize))
                {
                    textStandardInfo.textFontSize = styleGraphic.TextProperties.FoFontSize != null ? float.Parse(styleGraphic.TextProperties.FoFontSize.Replace("pt", "")) : 18;
                }
            }

        }

        /// <summary>
        /// 解析对象是否跳过数学替换
        /// </summary>
        /// <param name="shapeData"></param>
        /// <param name="itemNode"></param>
        public void ParseContainMathAttr(LOSlideShapeData shapeData, NodeElement itemNode)
        {
            string nd_math = "nd:math";
            // "skip" compared case-insensitively sets mathSkip to true, and any other value sets
            // it to false. Without nd:math the flag stays unchanged.
            if (itemNode.HasAttribute(nd_math))
            {
                shapeData.mathSkip = "skip".Equals(itemNode.AttributeString(nd_math), StringComparison.OrdinalIgnoreCase);
            }
        }
    }

}
