/*
 * Collects the style definitions of a presentation style sheet into per-kind lookup tables, so
 * later rendering can resolve styles, images, gradients, fonts, dashes, markers and layers by
 * name. ReadStyleNode is the entry point. It takes one style-sheet node, reads its name, family
 * and parent or font family, and routes it by element name and family to a reader. That reader
 * builds a style object and stores it through AddStyle or a dedicated table. The Get methods then
 * return the stored objects, or null or empty when nothing matches. Styles that inherit from or
 * point to other styles must be read after those styles, because the links are resolved at read
 * time. The classes at the end hold property groups that create themselves on first access, so
 * readers can fill them in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// One instance serves one parsed file. It owns every table built from that file's style sheet
    /// and shares the image cache held in the file data. Within this class, only the image cache
    /// access is locked; the other tables are plain dictionaries.
    /// </summary>
    public class Style
    {

        #region Param

        /// <summary>
        /// File-level data: supplies the file name and the shared image cache used when copying
        /// images, and receives the default Asian and Western font names taken from the graphic
        /// style named standard.
        /// </summary>
        private SlideFileData _fileData;
        /// <summary>
        /// 解析资源保存目录
        /// </summary>
        private string _parseResSaveDir = string.Empty;

        /// <summary>
        /// Prefix joined directly to the relative paths found in binary-data nodes; no separator is
        /// inserted between them.
        /// </summary>
        private string _loBinResDir = string.Empty;

        /// <summary>
        /// 图像数据；key : backImageName ; value : 图像文件路径
        /// </summary>
        private Dictionary<string, string> _backImageFilePathDic = new Dictionary<string, string>();

        /// <summary>
        /// 渐变数据；key : backImageName ; value : 渐变属性
        /// </summary>
        private Dictionary<string, StyleGradientProperties> _gradientDic = new Dictionary<string, StyleGradientProperties>();

        /// <summary>
        /// 文本字体数据； key : 字体显示名称 ； value : 字体所属的字体库的名称
        /// </summary>
        private Dictionary<string, string> _fontDic = new Dictionary<string, string>();

        /// <summary>
        /// 标记虚线数据；key : strokeDashName ; value : StyleStrokeDash
        /// </summary>
        private Dictionary<string, StyleStrokeDash> _strokeDashDic = new Dictionary<string, StyleStrokeDash>();

        /// <summary>
        /// Returns the live list filled by ReadLayerSet, not a copy, so callers see later additions
        /// and see it emptied by ClearStyleSheet.
        /// </summary>
        public List<string> LayerSet
        {
            get
            {
                return _layerSet;
            }
        }
        #endregion


        #region 样式解析

        /// <summary>
        /// One table per style kind, keyed by style name. AddStyle and GetStyle choose the table
        /// from the OfficeStyleType value, so adding a kind means extending both switches.
        /// </summary>
        private Dictionary<string, StylePageLayout> pageLayoutStyleDicts = new Dictionary<string, StylePageLayout>();
        private Dictionary<string, StyleDrawingPage> drawingPageStyleDicts = new Dictionary<string, StyleDrawingPage>();
        private Dictionary<string, StyleMasterPage> masterPageStyleDicts = new Dictionary<string, StyleMasterPage>();
        private Dictionary<string, StyleGraphic> graphicStyleDicts = new Dictionary<string, StyleGraphic>();
        private Dictionary<string, StylePresentation> presentationStyleDicts = new Dictionary<string, StylePresentation>();
        private Dictionary<string, StyleParagraph> paragraphStyleDicts = new Dictionary<string, StyleParagraph>();
        private Dictionary<string, StyleText> textStyleDicts = new Dictionary<string, StyleText>();
        private Dictionary<string, StyleTextList> textListStyleDicts = new Dictionary<string, StyleTextList>();
        private Dictionary<string, StyleTableColumn> tableColumnStyleDicts = new Dictionary<string, StyleTableColumn>();
        private Dictionary<string, StyleTableRow> tableRowStyleDicts = new Dictionary<string, StyleTableRow>();
        private Dictionary<string, StyleTableCell> tableCellStyleDicts = new Dictionary<string, StyleTableCell>();

        /// <summary>
        /// Line-end marker styles keyed by their draw:name; a later marker with the same name
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<string, StyleMarkerProperties> _markerDic = new Dictionary<string, StyleMarkerProperties>();
        /// <summary>
        /// Layer names in document order; entries are appended without a duplicate check.
        /// </summary>
        private List<string> _layerSet = new List<string>();

        #endregion

        /// <summary>
        /// Only stores the paths and file data; nothing is parsed until ReadStyleNode is called for
        /// each node.
        /// </summary>
        public Style(SlideFileData fileData, string parseResSaveDir, string loBinResDir)
        {
            _fileData = fileData;
            _parseResSaveDir = parseResSaveDir;
            _loBinResDir = loBinResDir;
        }

        #region Style sheet

        /// <summary>
        /// Null style objects are ignored. Most kinds use Dictionary.Add, which throws on a
        /// repeated or null name. Graphic and text styles instead keep the first entry and silently
        /// drop later ones. The cast throws if the object does not match the kind, and unlisted
        /// kinds are ignored. When called from the readers below, any exception reaches the catch
        /// in ReadStyleNode.
        /// </summary>
        public void AddStyle(OfficeStyleType styleType, string styleName, object styleObject)
        {
            if (styleObject == null)
            {
                return;
            }
            switch (styleType)
            {
                case OfficeStyleType.PageLayoutStyle:
                    pageLayoutStyleDicts.Add(styleName, (StylePageLayout)styleObject);
                    break;
                case OfficeStyleType.DrawingPageStyle:
                    drawingPageStyleDicts.Add(styleName, (StyleDrawingPage)styleObject);
                    break;
                case OfficeStyleType.MasterPageStyle:
                    masterPageStyleDicts.Add(styleName, (StyleMasterPage)styleObject);
                    break;
                case OfficeStyleType.GraphicStyle:
                    if (!graphicStyleDicts.ContainsKey(styleName))
                    {
                        graphicStyleDicts.Add(styleName, (StyleGraphic)styleObject);
                    }
                    break;
                case OfficeStyleType.Presentation:
                    presentationStyleDicts.Add(styleName, (StylePresentation)styleObject);
                    break;
                case OfficeStyleType.ParagraphStyle:
                    paragraphStyleDicts.Add(styleName, (StyleParagraph)styleObject);
                    break;
                case OfficeStyleType.TextStyle:
                    if (!textStyleDicts.ContainsKey(styleName))
                    {
                        textStyleDicts.Add(styleName, (StyleText)styleObject);
                    }
                    break;
                case OfficeStyleType.TextListStyle:
                    textListStyleDicts.Add(styleName, (StyleTextList)styleObject);
                    break;
                case OfficeStyleType.TableColumnStyle:
                    tableColumnStyleDicts.Add(styleName, (StyleTableColumn)styleObject);
                    break;
                case OfficeStyleType.TableRowStyle:
                    tableRowStyleDicts.Add(styleName, (StyleTableRow)styleObject);
                    break;
                case OfficeStyleType.TableCellStyle:
                    tableCellStyleDicts.Add(styleName, (StyleTableCell)styleObject);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the stored object typed as object. It returns null for a null or empty name, an
        /// unknown name or an unlisted kind. Callers cast with as, so asking for the wrong kind
        /// also yields null.
        /// </summary>
        public object GetStyle(OfficeStyleType styleType, string styleName)
        {
            if (string.IsNullOrEmpty(styleName))
            {
                return null;
            }
            object outValue = null;
            switch (styleType)
            {
                case OfficeStyleType.PageLayoutStyle:
                    if (pageLayoutStyleDicts.ContainsKey(styleName)) outValue = pageLayoutStyleDicts[styleName];
                    break;
                case OfficeStyleType.DrawingPageStyle:
                    if (drawingPageStyleDicts.ContainsKey(styleName)) outValue = drawingPageStyleDicts[styleName];
                    break;
                case OfficeStyleType.MasterPageStyle:
                    if (masterPageStyleDicts.ContainsKey(styleName)) outValue = masterPageStyleDicts[styleName];
                    break;
                case OfficeStyleType.GraphicStyle:
                    if (graphicStyleDicts.ContainsKey(styleName)) outValue = graphicStyleDicts[styleName];
                    break;
                case OfficeStyleType.Presentation:
                    if (presentationStyleDicts.ContainsKey(styleName)) outValue = presentationStyleDicts[styleName];
                    break;
                case OfficeStyleType.ParagraphStyle:
                    if (paragraphStyleDicts.ContainsKey(styleName)) outValue = paragraphStyleDicts[styleName];
                    break;
                case OfficeStyleType.TextStyle:
                    if (textStyleDicts.ContainsKey(styleName)) outValue = textStyleDicts[styleName];
                    break;
                case OfficeStyleType.TextListStyle:
                    if (textListStyleDicts.ContainsKey(styleName)) outValue = textListStyleDicts[styleName];
                    break;
                case OfficeStyleType.TableColumnStyle:
                    if (tableColumnStyleDicts.ContainsKey(styleName)) outValue = tableColumnStyleDicts[styleName];
                    break;
                case OfficeStyleType.TableRowStyle:
                    if (tableRowStyleDicts.ContainsKey(styleName)) outValue = tableRowStyleDicts[styleName];
                    break;
                case OfficeStyleType.TableCellStyle:
                    if (tableCellStyleDicts.ContainsKey(styleName)) outValue = tableCellStyleDicts[styleName];
                    break;
                default:
                    break;
            }
            return outValue;
        }

        /// <summary>
        /// 添加图像数据
        /// </summary>
        public void AddBackImageData(string backImageName, string backImageData)
        {
            // The cache is keyed by the source path, not by the image name, so two image names
            // that point to the same source share one copied file and one target path.
            Dictionary<string, string> imageMd5Dic = _fileData.imageMd5Dic;
            string imageFilePath;
            // The key is checked and read only inside the lock because another thread may add
            // the same source at the same time; without it the file could be copied twice.
            lock (imageMd5Dic)
            {
                {
                    if (!imageMd5Dic.ContainsKey(backImageData))
                    {
                        // The target is built as save dir, trimmed file name, then
                        // image_<name>_<hash>.png. For example, save dir D:\out, file name " deck
                        // ", name bg1 and hash 42 give D:\out\deck\image_bg1_42.png. The hash is
                        // that of the file-data object.
                        string file = string.Format(@"{0}\{1}\{2}_{3}_{4}.png", _parseResSaveDir, _fileData.fileName.Trim(), "image", backImageName, _fileData.GetHashCode());
                        PPTParseUtils.CopyFile(backImageData, file);
                        // Recorded after the copy so later calls with the same source skip the
                        // copy and reuse this path.
                        imageMd5Dic[backImageData] = file;
                    }
                }
                imageFilePath = imageMd5Dic[backImageData];
            }

            // This per-instance map is not locked; a repeated image name now points to the latest
            // path.
            _backImageFilePathDic[backImageName] = imageFilePath;
        }

        /// <summary>
        /// An empty name gives an empty string. For an unknown name, TryGetValue sets result to
        /// null, so callers can receive null as well as empty.
        /// </summary>
        public string GetBackImageData(string backImageName)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(backImageName))
            {
                _backImageFilePathDic.TryGetValue(backImageName, out result);
            }
            return result;
        }

        /// <summary>
        /// 添加渐变色
        /// </summary>
        /// <param name="gradientName"></param>
        /// <param name="gradientData"></param>
        public void AddGradientData(string gradientName, StyleGradientProperties gradientData)
        {
            // A repeated name overwrites the earlier gradient; a null name makes the indexer throw
            // ArgumentNullException.
            _gradientDic[gradientName] = gradientData;
        }
        /// <summary>
        /// 获取渐变属性
        /// </summary>
        public StyleGradientProperties GetGradientProperty(string gradientName)
        {
            // Returns null for an empty or unknown name.
            StyleGradientProperties result = null;
            if (!string.IsNullOrEmpty(gradientName))
            {
                _gradientDic.TryGetValue(gradientName, out result);
            }
            return result;
        }

        private void AddTextFontData(string fontName, string fontFamilyName)
        {
            //删除LibreOffice获取的字体数据名称中的’’,以适配3DPPT系统的字体
            if (fontFamilyName.Contains("'"))
            {
                fontFamilyName = fontFamilyName.Replace("'", "");  //'华文中宋'
            }
            // Add throws if the same display name is registered twice; ReadStyleNode logs it and
            // the first family stays.
            _fontDic.Add(fontName, fontFamilyName);
        }

        /// <summary>
        /// Returns null when the name is unknown. A null name makes ContainsKey throw
        /// ArgumentNullException, so callers must pass a name.
        /// </summary>
        public string GetTextFontData(string fontName)
        {
            string result = null;
            if (_fontDic.ContainsKey(fontName))
            {
                _fontDic.TryGetValue(fontName, out result);
            }

            return result;
        }

        /// <summary>
        /// Parses the node only for a name not yet seen, so the first dash definition with a given
        /// name wins and later ones are never parsed.
        /// </summary>
        private void ReadDrawStrokeDash(NodeElement styleNode, string styleName)
        {
            if (!_strokeDashDic.ContainsKey(styleName))
            {
                StyleStrokeDash drawStrokeDash = StyleStrokeDash.CreateStyleStrokeDash(styleNode);
                _strokeDashDic.Add(styleName, drawStrokeDash);
            }
        }

        /// <summary>
        /// 获取样式的虚线样式
        /// </summary>
        /// <param name="strokeDashName">虚线资源的名称</param>
        /// <returns></returns>
        public StyleStrokeDash GetStrokeDash(string strokeDashName)
        {
            // Returns null for unknown names; the name must not be null, since ContainsKey throws
            // on null.
            StyleStrokeDash ret = null;
            if (_strokeDashDic.ContainsKey(strokeDashName))
            {
                _strokeDashDic.TryGetValue(strokeDashName, out ret);
            }

            return ret;
        }


        /// <summary>
        /// Collects layer names from the direct children of a layer-set node, appending to the
        /// shared list in document order.
        /// </summary>
        private void ReadLayerSet(NodeElement styleNode)
        {
            if (null == _layerSet)
            {
                return;
            }

            string key = "draw:layer";
            string nMemeInt = "draw:name";
            // The loop stops at the first child that is not a draw:layer element, so any layers
            // after some other element are not collected.
            for (NodeElement getChild = styleNode.FirstNode(null); getChild.IsValid() && key.Equals(getChild.GetName(), StringComparison.Ordinal); getChild = getChild.NextSibling(null))
            {
                if (getChild.HasAttribute(nMemeInt))
                {
                    string val = getChild.AttributeString(nMemeInt);
                    // Layers without a name, or with an empty name, are skipped.
                    if (!string.IsNullOrEmpty(val))
                    {
                        _layerSet.Add(val);
                    }
                }
            }
        }

        /// <summary>
        /// Fills a fresh marker from the node. It is stored only when it has a draw name, so
        /// nameless markers are dropped.
        /// </summary>
        private void ReadMarkerStyle(NodeElement node)
        {
            StyleMarkerProperties drawMarker = new StyleMarkerProperties();
            StylePropertiesReadUtility.ReadMarkerPropertis(node, drawMarker);
            if (!string.IsNullOrEmpty(drawMarker.DrawName))
            {
                _markerDic[drawMarker.DrawName] = drawMarker;
            }
        }

        /// <summary>
        /// 获取线端标记样式
        /// </summary>
        /// <param name="drawName">标记对应的名称</param>
        /// <returns></returns>
        public StyleMarkerProperties GetMarkerStyle(string drawName)
        {
            // Returns null for an empty or unknown name.
            StyleMarkerProperties ret = null;
            if (null != _markerDic && !string.IsNullOrEmpty(drawName))
            {
                _markerDic.TryGetValue(drawName, out ret);
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// 清楚数据
        /// </summary>
        public void ClearStyleSheet()
        {
            // Empties the tables so the instance can be reused for another parse. The image cache
            // in the file data is not touched, so files already copied stay cached by source path.
            _layerSet.Clear();
            _backImageFilePathDic.Clear();
            _gradientDic.Clear();
            _fontDic.Clear();
            _strokeDashDic.Clear();

            pageLayoutStyleDicts.Clear();
            drawingPageStyleDicts.Clear();
            masterPageStyleDicts.Clear();
            graphicStyleDicts.Clear();
            presentationStyleDicts.Clear();
            paragraphStyleDicts.Clear();
            textStyleDicts.Clear();
            textListStyleDicts.Clear();
            tableColumnStyleDicts.Clear();
            tableRowStyleDicts.Clear();
            tableCellStyleDicts.Clear();
        }

        /// <summary>
        /// 读取样式节点
        /// </summary>
        public void ReadStyleNode(NodeElement styleNode)
        {
            // Initialised to empty so the catch block can log whatever was read before a failure.
            string nodeName = string.Empty;
            string styleName = string.Empty;
            string styleFamily = string.Empty;
            string styleParent = string.Empty;
            try
            {
                nodeName = styleNode.GetName();

                // style:name is preferred; draw:name is used only when style:name is absent; with
                // neither, the name stays empty.
                if (styleNode.HasAttribute("style:name"))
                {
                    styleName = styleNode.AttributeString("style:name");
                }
                else if (styleNode.HasAttribute("draw:name"))
                {
                    styleName = styleNode.AttributeString("draw:name");
                }

                styleFamily = styleNode.AttributeString("style:family");
                // For font-face nodes the svg:font-family value lands here, and ReadFontData
                // treats it as the font family. A parent-style-name, when present, takes
                // precedence over it.
                if (styleNode.HasAttribute("style:parent-style-name"))
                {
                    styleParent = styleNode.AttributeString("style:parent-style-name");
                }
                else if (styleNode.HasAttribute("svg:font-family"))
                {
                    styleParent = styleNode.AttributeString("svg:font-family");
                }

                // style:style nodes are routed by their family, and families not listed are
                // ignored. All other nodes are routed by element name alone, and unknown element
                // names are ignored.
                if ("style:style".Equals(nodeName, StringComparison.Ordinal))
                {
                    switch (styleFamily)
                    {
                        case "graphic":
                            ReadGraphicNode(styleNode, styleName, styleParent);
                            break;
                        case "presentation":
                            ReadPresentationNode(styleNode, styleName, styleParent);
                            break;
                        case "drawing-page":
                            ReadDrawingPageNode(styleNode, styleName);
                            break;
                        case "paragraph":
                            ReadParagraphNode(styleNode, styleName);
                            break;
                        case "text":
                            ReadTextNode(styleNode, styleName);
                            break;
                        case "table-column":
                            ReadTableColumnNode(styleNode, styleName);
                            break;
                        case "table-row":
                            ReadTableRowNode(styleNode, styleName);
                            break;
                        case "table-cell":
                            ReadTableCellNode(styleNode, styleName);
                            break;
                    }
                }
                else if ("style:font-face".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadFontData(styleNode, styleName, styleParent);
                }
                else if ("draw:fill-image".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadBackImageData(styleNode, styleName);
                }
                else if ("draw:gradient".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadGradientData(styleNode, styleName);
                }
                else if ("style:page-layout".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadPageLayout(styleNode, styleName);
                }
                else if ("text:list-style".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadTextListData(styleNode, styleName);
                }
                else if ("style:master-page".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadMasterPageData(styleNode, styleName);
                }
                else if ("style:default-style".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadDefaultStyle(styleNode);
                }
                else if ("draw:marker".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadMarkerStyle(styleNode);
                }
                else if ("draw:stroke-dash".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadDrawStrokeDash(styleNode, styleName);
                }
                else if ("draw:layer-set".Equals(nodeName, StringComparison.Ordinal))
                {
                    ReadLayerSet(styleNode);
                }
            }
            catch (System.Exception ex)
            {
                // A failure in any reader is logged with the node name, style name, family and
                // parent, then swallowed so parsing can continue with the next node. Most readers
                // store their result as their last step, so a failure usually leaves nothing
                // stored for that node.
                PLog.LogError(string.Format("## 3DPPT LOParse Log ## 读取节点样式异常{0}:{1}:{2}:{3}", nodeName, styleName, styleFamily, styleParent));
                PLog.LogError(string.Format("## 3DPPT LOParse Log ##  Exception : {0}", ex));
            }
        }


        #region  主节点 

        /// <summary>
        /// 1、读取母版配置的文件的页面数据
        /// </summary>
        /// <param name="styleNode"></param>
        /// <param name="styleName"></param>
        private void ReadMasterPageData(NodeElement styleNode, string styleName)
        {
            // Needs the referenced page layout and drawing-page style to be read first. If either
            // lookup fails, the as-cast gives null and the property access throws. ReadStyleNode
            // then logs it and no master page is stored. The master page shares the same property
            // objects as those two styles, so changes made through one are seen through the other.
            StyleMasterPage masterPage = new StyleMasterPage();
            masterPage.styleMasterPageNode = styleNode;
            masterPage.PageLayoutProperties = (GetStyle(OfficeStyleType.PageLayoutStyle, styleNode.AttributeString("style:page-layout-name")) as StylePageLayout).PageLayoutProperties;
            masterPage.DrawingPageProperties = (GetStyle(OfficeStyleType.DrawingPageStyle, styleNode.AttributeString("draw:style-name")) as StyleDrawingPage).DrawingPageProperties;
            AddStyle(OfficeStyleType.MasterPageStyle, styleName, masterPage);
        }
        
        /// <summary>
        /// 2 读取默认的style数据
        /// </summary>
        /// <param name="styleNode"></param>
        private void ReadDefaultStyle(NodeElement styleNode)
        {
            // Stored as the graphic style named default-style. Because graphic styles keep their
            // first entry, a second default-style node is ignored.
            StyleGraphic graphic = new StyleGraphic();
            StylePropertiesReadUtility.ReadGraphicProperties(styleNode.FirstNode("style:graphic-properties"), graphic.GraphicProperties);
            StylePropertiesReadUtility.ReadParagraphProperties(styleNode.FirstNode("style:paragraph-properties"), graphic.ParagraphProperties);
            StylePropertiesReadUtility.ReadTextProperties(styleNode.FirstNode("style:text-properties"), graphic.TextProperties);
            AddStyle(OfficeStyleType.GraphicStyle, "default-style", graphic);
        }

        /// <summary>
        /// 3、读取宏定义的文本样式数据
        /// </summary>
        /// <param name="styleNode"></param>
        /// <param name="styleName"></param>
        private void ReadTextListData(NodeElement styleNode, string styleName)
        {
            // Each child, in document order, becomes one list level through AddListLevel, so the
            // level order follows the node order.
            StyleTextList textList = new StyleTextList();
            for (NodeElement node = styleNode.FirstNode(null); node.IsValid(); node = node.NextSibling(null))
            {
                textList.AddListLevel(node);
            }
            AddStyle(OfficeStyleType.TextListStyle, styleName, textList);
        }

        /// <summary>
        /// 4、读取页面布局数据
        /// </summary>
        /// <param name="styleNode"></param>
        /// <param name="styleName"></param>
        private void ReadPageLayout(NodeElement styleNode, string styleName)
        {
            // Only the first child is read, and it is taken as the layout properties.
            StylePageLayout pageLayout = new StylePageLayout();
            StylePropertiesReadUtility.ReadPageLayoutProperties(styleNode.FirstNode(null), pageLayout.PageLayoutProperties);
            AddStyle(OfficeStyleType.PageLayoutStyle, styleName, pageLayout);
        }

        /// <summary>
        /// 5、读取背景图像数据
        /// </summary>
        /// <param name="styleNode"></param>
        /// <param name="styleName"></param>
        private void ReadBackImageData(NodeElement styleNode, string styleName)
        {
            // The first child is taken as the binary-data node. Its text is a path relative to
            // _loBinResDir with newlines removed. For example, prefix C:\bin\ and text
            // Pictures/a.png followed by a newline give C:\bin\Pictures/a.png. Nodes without a
            // child are skipped.
            NodeElement nodeBinaryData = styleNode.FirstNode(null);
            if (nodeBinaryData.IsValid())
            {
                AddBackImageData(styleName, _loBinResDir + nodeBinaryData.GetValue().Replace("\n", null));
            }
        }

        /// <summary>
        /// 6、读取渐变数据
        /// </summary>
        /// <param name="styleNode"></param>
        /// <param name="styleName"></param>
        private void ReadGradientData(NodeElement styleNode, string styleName)
        {
            // Attribute values are kept as raw strings without parsing; attributes not listed are
            // ignored.
            if (!styleNode.IsValid()) { return; }
            StyleGradientProperties gradient = new StyleGradientProperties();
            for (NodeAttribute getAttr = styleNode.FirstAttribute(null); getAttr.IsValid(); getAttr = getAttr.NextAttribute(null))
            {
                switch (getAttr.GetName())
                {
                    case "draw:name":
                        gradient.drawName = getAttr.GetValue();
                        break;
                    case "draw:display-name":
                        gradient.drawDisplayName = getAttr.GetValue();
                        break;
                    case "draw:style":
                        gradient.drawStyle = getAttr.GetValue();
                        break;
                    case "draw:start-color":
                        gradient.drawStartColor = getAttr.GetValue();
                        break;
                    case "draw:end-color":
                        gradient.drawEndColor = getAttr.GetValue();
                        break;
                    case "draw:start-intensity":
                        gradient.drawStartIntensity = getAttr.GetValue();
                        break;
                    case "draw:end-intensity":
                        gradient.drawEndIntensity = getAttr.GetValue();
                        break;
                    case "draw:angle":
                        gradient.drawAngle = getAttr.GetValue();
                        break;
                    case "draw:border":
                        gradient.drawBorder = getAttr.GetValue();
                        break;
                }
            }
            // Keyed by the draw:name attribute, not by styleName. A gradient without draw:name has
            // a null key, which throws and is logged by ReadStyleNode.
            AddGradientData(gradient.drawName, gradient);
        }

        /// <summary>
        /// 7、读取文本字体数据 
        /// </summary>
        /// <param name="styleNode"></param>
        /// <param name="styleName"></param>
        /// <param name="styleParent"></param>
        private void ReadFontData(NodeElement styleNode, string styleName, string styleParent)
        {
            // Fonts missing either a name or a family are not registered.
            if (!string.IsNullOrEmpty(styleName) && !string.IsNullOrEmpty(styleParent))
            {
                AddTextFontData(styleName, styleParent);
            }
        }
        #endregion

        #region 子节点
        /// <summary>
        /// Inheritance is resolved at read time. If the parent graphic style is already stored, it
        /// is deep-copied and the child's own property groups are read over the copy. A parent read
        /// later is never applied. With no parent, or an unknown one, the style starts from empty
        /// groups.
        /// </summary>
        private void ReadGraphicNode(NodeElement styleNode, string styleName, string styleParent)
        {
            StyleGraphic graphic = null;
            if (!string.IsNullOrEmpty(styleParent))
            {
                StyleGraphic parentStyle = GetStyle(OfficeStyleType.GraphicStyle, styleParent) as StyleGraphic;
                if (parentStyle != null)
                {
                    graphic = StylePropertiesReadUtility.StyleDeepCopy<StyleGraphic>(parentStyle);
                }
            }
            if (graphic == null)
            {
                graphic = new StyleGraphic();
            }
            for (NodeElement node = styleNode.FirstNode(null); node.IsValid(); node = node.NextSibling(null))
            {
                switch (node.GetName())
                {
                    case "style:graphic-properties":
                        // Each matching child triggers a read of the first child with that name,
                        // so a repeated group reads the same first node again.
                        StylePropertiesReadUtility.ReadGraphicProperties(styleNode.FirstNode("style:graphic-properties"), graphic.GraphicProperties);
                        break;
                    case "style:paragraph-properties":
                        StylePropertiesReadUtility.ReadParagraphProperties(styleNode.FirstNode("style:paragraph-properties"), graphic.ParagraphProperties);
                        break;
                    case "style:text-properties":
                        StylePropertiesReadUtility.ReadTextProperties(styleNode.FirstNode("style:text-properties"), graphic.TextProperties);
                        break;
                    default:
                        break;
                }
            }
            if (styleName == "standard")
            {
                // The standard style supplies the file's default fonts. Its Asian and Western font
                // names are mapped through the font-face table, which must have been filled
                // already; an unknown name gives null.
                _fileData.cnFontName = GetTextFontData(graphic.TextProperties.StyleFontNameAsian);
                _fileData.usFontName = GetTextFontData(graphic.TextProperties.StyleFontName);
            }
            AddStyle(OfficeStyleType.GraphicStyle, styleName, graphic);
        }

        /// <summary>
        /// Uses the same parent deep-copy as graphic styles, but requests all three groups directly
        /// from their first matching children instead of walking the children.
        /// </summary>
        private void ReadPresentationNode(NodeElement styleNode, string styleName, string styleParent)
        {
            StylePresentation presentation = null;
            if (!string.IsNullOrEmpty(styleParent))
            {
                StylePresentation parentStyle = GetStyle(OfficeStyleType.Presentation, styleParent) as StylePresentation;
                if (parentStyle != null)
                {
                    presentation = StylePropertiesReadUtility.StyleDeepCopy<StylePresentation>(parentStyle);
                }
            }
            if (presentation == null)
            {
                presentation = new StylePresentation();
            }
            StylePropertiesReadUtility.ReadGraphicProperties(styleNode.FirstNode("style:graphic-properties"), presentation.GraphicProperties);
            StylePropertiesReadUtility.ReadParagraphProperties(styleNode.FirstNode("style:paragraph-properties"), presentation.ParagraphProperties);
            StylePropertiesReadUtility.ReadTextProperties(styleNode.FirstNode("style:text-properties"), presentation.TextProperties);

            // Presentation styles use Add, so a repeated name throws; the later style is logged
            // and dropped.
            AddStyle(OfficeStyleType.Presentation, styleName, presentation);
        }


        private void ReadTextNode(NodeElement styleNode, string styleName)
        {
            StyleText text = new StyleText();
            // Only the first child is read, and it is taken as the text properties.
            StylePropertiesReadUtility.ReadTextProperties(styleNode.FirstNode(null), text.TextProperties);
            AddStyle(OfficeStyleType.TextStyle, styleName, text);
        }

        private void ReadParagraphNode(NodeElement styleNode, string styleName)
        {
            StyleParagraph paragraph = new StyleParagraph();
            // Tab stops are read from the same paragraph-properties node as the paragraph
            // properties, and graphic properties come from the loext: element.
            StylePropertiesReadUtility.ReadParagraphProperties(styleNode.FirstNode("style:paragraph-properties"), paragraph.ParagraphProperties);
            StylePropertiesReadUtility.ReadTextProperties(styleNode.FirstNode("style:text-properties"), paragraph.TextProperties);
            StylePropertiesReadUtility.ReadGraphicProperties(styleNode.FirstNode("loext:graphic-properties"), paragraph.GraphicProperties);
            StylePropertiesReadUtility.ReadTabStopsProperties(styleNode.FirstNode("style:paragraph-properties"), paragraph.TabStopProperties);
            AddStyle(OfficeStyleType.ParagraphStyle, styleName, paragraph);
        }

        /// <summary>
        /// 读取页面数据
        /// </summary>
        /// <param name="styleNode"></param>
        /// <param name="styleName"></param>
        private void ReadDrawingPageNode(NodeElement styleNode, string styleName)
        {
            StyleDrawingPage drawingPage = new StyleDrawingPage();
            // Binary data paths are resolved against _loBinResDir before the page properties are
            // read.
            StylePropertiesReadUtility.ReadDrawingBinaryData(styleNode.FirstNode("office:binary-data"), drawingPage, _loBinResDir);
            StylePropertiesReadUtility.ReadDrawingPageProperties(styleNode.FirstNode("style:drawing-page-properties"), drawingPage.DrawingPageProperties);
            AddStyle(OfficeStyleType.DrawingPageStyle, styleName, drawingPage);
        }

        private void ReadTableCellNode(NodeElement styleNode, string styleName)
        {
            StyleTableCell tableCell = new StyleTableCell();
            // A cell keeps only the loext graphic properties.
            StylePropertiesReadUtility.ReadGraphicProperties(styleNode.FirstNode("loext:graphic-properties"), tableCell.LoextGraphicProperties);
            AddStyle(OfficeStyleType.TableCellStyle, styleName, tableCell);
        }

        private void ReadTableRowNode(NodeElement styleNode, string styleName)
        {
            StyleTableRow tableRow = new StyleTableRow();
            // Only the first child is read, and it is taken as the row properties.
            StylePropertiesReadUtility.ReadTableRowProperties(styleNode.FirstNode(null), tableRow.TableRowProperties);
            AddStyle(OfficeStyleType.TableRowStyle, styleName, tableRow);
        }

        private void ReadTableColumnNode(NodeElement styleNode, string styleName)
        {
            StyleTableColumn tableColumn = new StyleTableColumn();
            // Only the first child is read, and it is taken as the column properties.
            StylePropertiesReadUtility.ReadTableColumnProperties(styleNode.FirstNode(null), tableColumn.TableColumnProperties);
            AddStyle(OfficeStyleType.TableColumnStyle, styleName, tableColumn);
        }

        #endregion
    }

    #region 页面数据
    /// <summary>
    /// A drawing-page style: page properties created on first access, plus page binary data keyed
    /// by master page name.
    /// </summary>
    public class StyleDrawingPage
    {
        private StyleDrawingPageProperties drawingPageProperties;
        public StyleDrawingPageProperties DrawingPageProperties
        {
            get
            {
                if (drawingPageProperties == null)
                {
                    drawingPageProperties = new StyleDrawingPageProperties();
                }
                return drawingPageProperties;
            }
        }
        public Dictionary<string, PageBinaryDataProperties> pageBinaryDicts = new Dictionary<string, PageBinaryDataProperties>();

        /// <summary>
        /// The first entry per master page name wins and later ones are ignored; a null name
        /// throws.
        /// </summary>
        public void AddpageBinaryData(PageBinaryDataProperties pageDataProperties)
        {
            if (!pageBinaryDicts.ContainsKey(pageDataProperties.masterPageName))
            {
                pageBinaryDicts.Add(pageDataProperties.masterPageName, pageDataProperties);
            }
        }

        /// <summary>
        /// Returns null for unknown names; a null name makes TryGetValue throw.
        /// </summary>
        public PageBinaryDataProperties GetpageBinaryData(string masterPageName)
        {
            PageBinaryDataProperties result = null;
            pageBinaryDicts.TryGetValue(masterPageName, out result);
            return result;
        }

    }
    #endregion

    #region teststyle
    /// <summary>
    /// 图
    /// </summary>
    public class StyleGraphic
    {
        /// <summary>
        /// Each group is created on first get, so readers can fill it without null checks. The
        /// setters let a group be replaced, for example after a deep copy.
        /// </summary>
        private StyleGraphicProperties graphicProperties;
        public StyleGraphicProperties GraphicProperties
        {
            get
            {
                if (graphicProperties == null)
                {
                    graphicProperties = new StyleGraphicProperties();
                }
                return graphicProperties;
            }
            set { graphicProperties = value; }
        }
        private StyleParagraphProperties paragraphProperties;
        public StyleParagraphProperties ParagraphProperties
        {
            get
            {
                if (paragraphProperties == null)
                {
                    paragraphProperties = new StyleParagraphProperties();
                }
                return paragraphProperties;
            }
            set { paragraphProperties = value; }
        }
        private StyleTextProperties textProperties;
        public StyleTextProperties TextProperties
        {
            get
            {
                if (textProperties == null)
                {
                    textProperties = new StyleTextProperties();
                }
                return textProperties;
            }
            set { textProperties = value; }
        }


        public override string ToString()
        {
            // Reads the backing fields directly rather than the lazy properties, so it relies on
            // each group having been created through its getter or setter first.
            return graphicProperties.ToString() + " : " + paragraphProperties.ToString() + " : " + textProperties.ToString();
        }
    }


    /// <summary>
    /// Keeps the source master-page node along with the property objects taken from its page layout
    /// and drawing-page styles.
    /// </summary>
    public class StyleMasterPage
    {
        public NodeElement styleMasterPageNode;
        private StylePageLayoutProperties pageLayoutProperties;
        public StylePageLayoutProperties PageLayoutProperties
        {
            get
            {
                if (pageLayoutProperties == null)
                {
                    pageLayoutProperties = new StylePageLayoutProperties();
                }
                return pageLayoutProperties;
            }
            set { pageLayoutProperties = value; }
        }

        private StyleDrawingPageProperties drawingPageProperties;
        public StyleDrawingPageProperties DrawingPageProperties
        {
            get
            {
                if (drawingPageProperties == null)
                {
                    drawingPageProperties = new StyleDrawingPageProperties();
                }
                return drawingPageProperties;
            }
            set { drawingPageProperties = value; }
        }
    }

    /// <summary>
    /// 页面布局
    /// </summary>
    public class StylePageLayout
    {
        private StylePageLayoutProperties pageLayoutProperties;
        /// <summary>
        /// Get-only: readers fill the returned object in place rather than replacing it.
        /// </summary>
        public StylePageLayoutProperties PageLayoutProperties
        {
            get
            {
                if (pageLayoutProperties == null)
                {
                    pageLayoutProperties = new StylePageLayoutProperties();
                }
                return pageLayoutProperties;
            }
        }
    }

    /// <summary>
    /// 段落
    /// </summary>
    public class StyleParagraph
    {
        private StyleTextProperties textProperties;
        /// <summary>
        /// Get-only like the other paragraph groups; ReadParagraphNode fills each group in place.
        /// </summary>
        public StyleTextProperties TextProperties
        {
            get
            {
                if (textProperties == null)
                {
                    textProperties = new StyleTextProperties();
                }
                return textProperties;
            }
        }

        private StyleParagraphProperties paragraphProperties;
        public StyleParagraphProperties ParagraphProperties
        {
            get
            {
                if (paragraphProperties == null)
                {
                    paragraphProperties = new StyleParagraphProperties();
                }
                return paragraphProperties;
            }
        }

        private StyleGraphicProperties graphicProperties;
        public StyleGraphicProperties GraphicProperties
        {
            get
            {
                if (graphicProperties == null)
                {
                    graphicProperties = new StyleGraphicProperties();
                }
                return graphicProperties;
            }
        }

        private List<StyleTabStopProperties> tabStopProperties;
        /// <summary>
        /// Filled by ReadTabStopsProperties from the paragraph-properties node; it stays empty when
        /// that node has no tab stops.
        /// </summary>
        public List<StyleTabStopProperties> TabStopProperties
        {
            get
            {
                if (tabStopProperties == null)
                {
                    tabStopProperties = new List<StyleTabStopProperties>();
                }
                return tabStopProperties;
            }
        }

    }

    /// <summary>
    /// 表示
    /// </summary>
    public class StylePresentation
    {
        private StyleGraphicProperties graphicProperties;
        /// <summary>
        /// Same shape as the graphic style, with setters, so ReadPresentationNode can deep-copy a
        /// parent presentation style and read the child's groups over it.
        /// </summary>
        public StyleGraphicProperties GraphicProperties
        {
            get
            {
                if (graphicProperties == null)
                {
                    graphicProperties = new StyleGraphicProperties();
                }
                return graphicProperties;
            }
            set { graphicProperties = value; }
        }
        private StyleParagraphProperties paragraphProperties;
        public StyleParagraphProperties ParagraphProperties
        {
            get
            {
                if (paragraphProperties == null)
                {
                    paragraphProperties = new StyleParagraphProperties();
                }
                return paragraphProperties;
            }
            set { paragraphProperties = value; }
        }
        private StyleTextProperties textProperties;
        public StyleTextProperties TextProperties
        {
            get
            {
                if (textProperties == null)
                {
                    textProperties = new StyleTextProperties();
                }
                return textProperties;
            }
            set { textProperties = value; }
        }
    }
    #endregion
}
