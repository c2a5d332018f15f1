/*
 * Turns one flat OpenDocument presentation XML file into a single LOSlidePageData, stored in the
 * shared SlideFileData under this factory's page index. ParseFodp starts a background thread that
 * loads the XML and feeds the style sections into a Style object. It then walks office:body to
 * build the page: size and background from the master and drawing-page styles, master-page items,
 * a generated background item, the page's own items, and animations. Each item node is given a
 * concrete LOSlideItemData subtype by ParseItem and filled by a chain of parsers, with groups
 * recursing. CurFileData must be set before ParseFodp, and each stage logs and swallows its own
 * errors, so a failure leaves a partly filled page.
 */
using System;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// OpenOffice PPT解析
    /// </summary>
    internal class LOSlideDataFactory : IDisposable
    {
        /// <summary>
        /// 解析结果保存目录，解压目录
        /// 名称
        /// 样式
        /// </summary>
        private string _parseResSaveDir = string.Empty;

        /// <summary>
        /// 样式
        /// </summary>
        private Style _style;

        /// <summary>
        /// Shared parse result, writable only through CurFileData. It must be assigned before
        /// ParseFodp runs, because the parsing thread dereferences it when storing the page into
        /// filePageDic.
        /// </summary>
        private SlideFileData _fileData;

        /// <summary>
        /// ppt解析信息
        /// </summary>
        public SlideFileData CurFileData { set => _fileData = value; }

        /// <summary>
        /// 页的PPT宽高
        /// </summary>
        Vector2 _pptRect = new Vector2(720, 540);

        /// <summary>
        /// 页的PPT宽高变化事件
        /// </summary>
        public event Action<int, Vector2> OnPagePPTRectChangeEvent;

        /// <summary>
        /// 当前页码
        /// </summary>
        private int _pageIndex = 0;

        /// <summary>
        /// ppt编辑器目录
        /// </summary>
        private string _pptEditorDir = string.Empty;

        /// <summary>
        /// 临时目录
        /// </summary>
        private string _loTempResDir = string.Empty;

        /// <summary>
        /// 执行文件资源目录
        /// </summary>
        private string _loBinResDir = string.Empty;

        /// <summary>
        /// lo版本
        /// </summary>
        private string _loVersion = string.Empty;

        /// <summary>
        /// 解析线程
        /// </summary>
        Thread _parseThread;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="pageIndex">页索引</param>
        /// <param name="parseResSaveDir">解析数据保存目录</param>
        /// <param name="pptEditorDir">PPT编辑器目录</param>
        /// <param name="LOVersion">LibreOffice软件版本</param>
        public LOSlideDataFactory(int pageIndex, string parseResSaveDir, string pptEditorDir, string LOVersion)
        {
            // The page index is fixed for the factory's lifetime. It is the key of the entry
            // written into filePageDic, part of the background item's id, and is passed to every
            // item parser and error log.
            this._pageIndex = pageIndex;
            this._parseResSaveDir = parseResSaveDir;
            // The two directories below are built from the editor directory with backslash
            // separators. An editor directory "X:\ed" gives "X:\ed\lounzip\ppt\media" and
            // "X:\ed\lobin\". Both are handed unchanged to every item and animation parser.
            _pptEditorDir = pptEditorDir;

            //临时目录
            _loTempResDir = string.Format("{0}\\lounzip\\ppt\\media", _pptEditorDir);

            //执行文件资源目录
            _loBinResDir = string.Format("{0}\\lobin\\", _pptEditorDir);

            //lo版本
            _loVersion = LOVersion;
        }

        /// <summary>
        /// 解析ppt的fodp文档
        /// </summary>
        /// <param name="fodpPath">PPTfodp解压文件路径 "xxx\content.xml" </param>
        /// <param name="callback">解析成功之后</param>
        public void ParseFodp(string fodpPath, Action callback = null)
        {
            // All parsing runs on this new thread, so the callback and OnPagePPTRectChangeEvent
            // fire on it, not on the caller's thread. Only the latest thread is remembered, and
            // Dispose aborts that one.
            _parseThread = new Thread(() =>
            {
                ParseXMLFile(fodpPath);
                // Runs whether or not parsing succeeded, because every stage below catches and
                // logs its own exceptions. It signals completion, not success.
                callback?.Invoke();
            });
            // A background thread does not keep the process alive, so an unfinished parse ends
            // when the application exits.
            _parseThread.IsBackground = true;
            _parseThread.Start();
        }

        /// <summary>
        /// 解析指定页节点里边的内容
        /// </summary>
        /// <param name="pageNode">页节点</param>
        /// <returns></returns>
        public List<SlideItemData> ParseSlideItemList(NodeElement pageNode)
        {
            List<SlideItemData> pageItemList = new List<SlideItemData>();
            // The try wraps the whole loop. An exception from one item, such as the one ParseItem
            // throws when it cannot classify a frame, ends the loop, and the items gathered so far
            // are still returned.
            try
            {
                // Only direct children of the given node are visited. Children of groups are
                // collected separately by ParseSlideComboData.
                for (NodeElement itemNode = pageNode.FirstNode(); itemNode.IsValid(); itemNode = itemNode.NextSibling())
                {
                    string itemNodeName = itemNode.GetName();
                    if (itemNodeName == null)
                    {
                        continue;
                    }
                    // Any child element whose name is not in this list is skipped.
                    switch (itemNodeName)
                    {
                        case "draw:custom-shape":
                        case "draw:frame":
                        case "draw:g":
                        case "draw:line":
                        case "officeooo:annotation":
                        case "draw:connector":
                        case "presentation:notes":
                            {
                                // Returns null for items whose common attributes mark them hidden,
                                // hence the null check.
                                LOSlideItemData itemSlide = ParseSlideItemData(itemNode);
                                if (itemSlide != null)
                                {
                                    pageItemList.Add(itemSlide);
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception _e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:ParseSlideItemList PageIndex:{0}Info:{1}", _pageIndex, _e);
            }
            return pageItemList;
        }

        /// <summary>
        /// 解析xml文件
        /// </summary>
        /// <param name="parseFilePath">Fodp文件路径</param>
        private void ParseXMLFile(string parseFilePath)
        {
            // The parser exists only for this call, so all reading of its nodes, including the
            // full page build, happens inside this using block.
            using (RapidXmlParser xmlRapid = new RapidXmlParser())
            {
                try
                {
                    // LoadFodpFile logs and swallows its own failures, so a load error does not
                    // skip the lines below.
                    LoadFodpFile(xmlRapid, parseFilePath);

                    // The first top-level node is taken as the document root; its children are the
                    // style sections and the body.
                    NodeElement xmlfirstNode = xmlRapid.FirstNode();

                    if (xmlfirstNode.IsValid())
                    {
                        ReadParseXMLNodeContent(xmlfirstNode);
                    }
                }
                catch (Exception _e)
                {
                    PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:ParseXMLFile FilePath:{0} pageIndex:{1} Info:{2}", parseFilePath, _pageIndex, _e);
                }
            }
        }

        /// <summary>
        /// 装载Fodp文件
        /// </summary>
        /// <param name="xmlRapid">Xml文档对象</param>
        /// <param name="parseFilePath">Fodp文件路径</param>
        private void LoadFodpFile(RapidXmlParser xmlRapid, string parseFilePath)
        {
            try
            {
                // Polls while another process holds the file. The counter counts iterations, not
                // elapsed time, so the limit is 5000 calls to Sleep(1), which takes at least five
                // seconds.
                int maxWaitTime = 5 * 1000;
                int nSum = 0;
                while (PPTParseUtils.IsFileInUse(parseFilePath))
                {
                    Thread.Sleep(1);
                    if (++nSum >= maxWaitTime)
                    {
                        // Thrown inside the try, so it lands in the catch below and nothing is
                        // loaded.
                        throw new Exception("Wait fodp unlock time out");
                    }
                }
                FileInfo xmlFileInfo = null;
                xmlFileInfo = new FileInfo(parseFilePath);
                // 0xA00000 is 10,485,760 bytes (10 MiB). Larger files go to LoadFile with their
                // size in whole MiB plus one: a 15,000,000-byte file gives 15000000 / 1048576 =
                // 14, so 15 is passed.
                if (xmlFileInfo.Length > 0xA00000)
                {
                    xmlRapid?.LoadFile(parseFilePath, Convert.ToInt32(xmlFileInfo.Length / 1048576L) + 1);
                    return;
                }
                // Files up to 10 MiB are read fully into a string and parsed from memory.
                string text = File.ReadAllText(parseFilePath);
                xmlRapid?.Load(text);
            }
            catch (Exception _e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:LoadFodpFile PageIndex:{0} Info:{1}", _pageIndex, _e);
            }
        }

        /// <summary>
        /// 读取XML节点内容并解析
        /// </summary>
        /// <param name="xmlRootNode"></param>
        /// <returns></returns>
        private void ReadParseXMLNodeContent(NodeElement xmlRootNode)
        {
            // A fresh Style is built for each parse. Sections are fed to it in document order, so
            // lookups made while parsing office:body only see style sections that come before the
            // body.
            _style = new Style(_fileData, _parseResSaveDir, _loBinResDir); ;
            NodeElement xmlNode;
            for (xmlNode = xmlRootNode.FirstNode(); xmlNode.IsValid(); xmlNode = xmlNode.NextSibling())
            {
                string nodeName = xmlNode.GetName();
                if (nodeName == null)
                {
                    continue;
                }
                // Only the four style sections and the body are processed; every other root child
                // falls through to the final continue.
                switch (nodeName)
                {
                    case "office:font-face-decls":
                    case "office:styles":
                    case "office:automatic-styles":
                    case "office:master-styles":
                        ReadOfficeStyleSheet(xmlNode);
                        continue;
                    case "office:body":
                        ReadOfficeBodyData(xmlNode);
                        continue;
                }
                continue;
            }
        }

        /// <summary>
        /// 解析OfficeStyleSheet数据
        /// </summary>
        /// <param name="xmlNode">节点</param>
        private void ReadOfficeStyleSheet(NodeElement xmlNode)
        {
            try
            {
                NodeElement cNode;
                for (cNode = xmlNode.FirstNode(); cNode.IsValid(); cNode = cNode.NextSibling())
                {
                    // Each direct child of a style section goes to Style.ReadStyleNode, which
                    // decides what to keep.
                    _style?.ReadStyleNode(cNode);
                }
            }
            catch (Exception _e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:ReadOfficeStyleSheet PageIndex{0} Info:{1}", _pageIndex, _e);
            }
        }

        /// <summary>
        /// 解析OfficeBody数据
        /// </summary>
        /// <param name="xmlBodyNode">节点</param>
        /// <returns></returns>
        private void ReadOfficeBodyData(NodeElement xmlBodyNode)
        {
            try
            {
                ParsePPTPageItemData(xmlBodyNode);
            }
            catch (Exception _e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:ReadOfficeBodyData PageIndex{0} Info:{1}", _pageIndex, _e);
            }
        }

        /// <summary>
        /// 解析PPT页数据
        /// </summary>
        /// <param name="xmlBodyNode">节点</param>
        private void ParsePPTPageItemData(NodeElement xmlBodyNode)
        {
            try
            {
                // The body's first child is taken as the presentation container. Only its first
                // draw:page is parsed, so one file yields exactly one page, stored at _pageIndex.
                NodeElement xmlRootNode = xmlBodyNode.FirstNode();

                NodeElement pageNode = xmlRootNode.FirstNode("draw:page");
                if (pageNode.IsValid())
                {
                    //创建页
                    LOSlidePageData pageData = ParseSlidePageData(pageNode);
                    //添加页图形集合以及页
                    lock (_fileData.filePageDic)
                    {
                        // The lock guards filePageDic against writers using the same lock. The
                        // page is stored before its items are filled in, so anyone reading it
                        // early sees an incomplete item list.
                        _fileData.filePageDic[_pageIndex] = pageData;
                    }

                    //读取PPt级的E3D渲染方案
                    if (pageNode.HasAttribute("nd:e3d"))
                    {
                        // A page with nd:e3d keeps only the decoded value. The return skips the
                        // background item, the page items and the animations, but master items
                        // added during SetPageBackground stay.
                        pageData.NdE3dStr = PPTParseUtils.DecodeBase64(pageNode.AttributeString("nd:e3d"));
                        return;
                    }
                    else
                    {
                        //生成一个背景项
                        pageData.pageItemList?.Insert(0, ParsePageBackground(pageData));
                    }

                    //解析页元素数据
                    List<SlideItemData> pageItemList = ParseSlideItemList(pageNode);
                    if (pageItemList != null)
                    {
                        pageData.pageItemList?.AddRange(pageItemList);
                    }
                    //解析动画
                    LOSlideItemAnimParser itemAnimParser = new LOSlideItemAnimParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion);
                    // Animations are parsed last, after all items exist, using the same Style,
                    // file data and directories as the item parsers.
                    itemAnimParser.ParseAnimNode(pageNode);
                }
            }
            catch (Exception _e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:ParsePPTPageItemData PageIndex:{0} Info:{1}", _pageIndex, _e);
            }
        }

        /// <summary>
        /// 解析页数据
        /// </summary>
        /// <param name="pageNode">页节点</param>
        /// <returns></returns>
        private LOSlidePageData ParseSlidePageData(NodeElement pageNode)
        {
            //解析页数据
            LOSlidePageData pageSlide = new LOSlidePageData();
            try
            {
                // The style name and master-page name read here are the keys SetPageProperties
                // uses for style lookup, so they must be set before that call.
                pageSlide.pageName = pageNode.AttributeString("draw:name");
                pageSlide.styleName = pageNode.AttributeString("draw:style-name");
                pageSlide.masterPageName = pageNode.AttributeString("draw:master-page-name");
                SetPageProperties(pageSlide, pageNode);
            }
            catch (Exception _e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:ParseSlideData Info:{0}", _e);
            }
            // Always returns a page object, even when attribute or style reading failed partway; a
            // failure only leaves later fields unset.
            return pageSlide;
            
        }

        /// <summary>
        /// 设置Page属性
        /// </summary>
        /// <param name="pageSlide">页数据</param>
        private void SetPageProperties(LOSlidePageData pageSlide, NodeElement pageNode)
        {
            // Size and background are set only when the master-page style is found, and the
            // background also needs the drawing-page style. Otherwise the page keeps its default
            // size and fill and gets no master items.
            StyleMasterPage styleMasterPage = _style?.GetStyle(OfficeStyleType.MasterPageStyle, pageSlide.masterPageName) as StyleMasterPage;
            if (styleMasterPage != null)
            {
                SetPageSize(pageSlide, styleMasterPage.PageLayoutProperties);
                StyleDrawingPage styleDrawingPage = _style?.GetStyle(OfficeStyleType.DrawingPageStyle, pageSlide.styleName) as StyleDrawingPage;
                if (styleDrawingPage != null)
                {
                    SetPageBackground(pageSlide, styleMasterPage, styleDrawingPage, pageNode);
                }
            }
        }

        /// <summary>
        /// 设置幻灯片尺寸
        /// </summary>
        /// <param name="pageSlide">页数据</param>
        /// <param name="pageLayoutProperties"></param>
        private void SetPageSize(LOSlidePageData pageSlide, StylePageLayoutProperties pageLayoutProperties)
        {
            // Sizes are strings such as "25.4cm". The suffix is stripped and the number is parsed;
            // a value in another unit, such as "10in", fails to parse, and the exception reaches
            // ParseSlidePageData's catch.
            float cmPageW = float.Parse(pageLayoutProperties.FoPageWidth.Replace("cm", ""));
            float cmPageH = float.Parse(pageLayoutProperties.FoPageHeight.Replace("cm", ""));
            float imgPageW = UnitConverter.CentimeterToPixel(cmPageW, 72f);
            float imgPageH = UnitConverter.CentimeterToPixel(cmPageH, 72f);
            pageSlide.Width = imgPageW;
            pageSlide.Height = imgPageH;

            // _pptRect holds the most recently set page size and starts at 720 by 540 until a
            // master page is found. The event reports it together with the page index.
            this._pptRect.x = imgPageW;
            this._pptRect.y = imgPageH;

            // Raised on the parsing thread, so subscribers must not assume they are on the calling
            // thread.
            OnPagePPTRectChangeEvent?.Invoke(_pageIndex, _pptRect);
        }

        /// <summary>
        /// 输出Bg尺寸
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void OutputBgSize(StylePageLayoutProperties prop, out float width, out float height)
        {
            // Both sizes stay zero when the layout properties are missing; the title fallback
            // rectangle is then placed at the origin.
            width = height = 0;
            if (prop != null)
            {
                string cmStr = "cm";
                float cmPageW = float.Parse(prop.FoPageWidth.Replace(cmStr, string.Empty));
                float cmPageH = float.Parse(prop.FoPageHeight.Replace(cmStr, string.Empty));
                // This uses ProcessCentimeterToImagePixel, not the CentimeterToPixel call in
                // SetPageSize. The title coordinates below use the same converter, so the
                // background and title rectangles share units.
                width = UnitConverter.ProcessCentimeterToImagePixel(cmPageW);
                height = UnitConverter.ProcessCentimeterToImagePixel(cmPageH);
            }
        }

        /// <summary>
        /// 设置页背景
        /// </summary>
        /// <param name="pageSlide">页数据</param>
        /// <param name="styleMasterPage">styleMasterPage样式</param>
        /// <param name="styleDrawingPage">styleDrawingPage样式</param>
        /// <param name="pageNode">页节点</param>
        private void SetPageBackground(LOSlidePageData pageSlide, StyleMasterPage styleMasterPage, StyleDrawingPage styleDrawingPage, NodeElement pageNode)
        {
            if (pageSlide == null || styleMasterPage == null || styleDrawingPage == null)
            {
                return;
            }
            try
            {
                //设置背景参数时，尽量涵盖标题位置和尺寸信息
                float imgPageW, imgPageH;
                // The background size is computed first, only to place the fallback title
                // rectangle at the page centre when no title frame is found.
                OutputBgSize(styleMasterPage.PageLayoutProperties, out imgPageW, out imgPageH);
                Rect titleRect;
                // Only the first draw:frame child is examined. A title frame that is not the
                // page's first frame is not found, and the centre fallback is used.
                NodeElement titlePlaceholderNode = pageNode.FirstNode("draw:frame");
                if (titlePlaceholderNode.IsValid() && titlePlaceholderNode.HasAttribute("presentation:class") && titlePlaceholderNode.AttributeString("presentation:class") == "title")
                {
                    float titlePos_x = 0;
                    float titlePos_y = 0;
                    float rotationZ = 0;
                    //判断是否存在坐标值标签
                    if (titlePlaceholderNode.HasAttribute("svg:x") && titlePlaceholderNode.HasAttribute("svg:y"))
                    {
                        // Explicit svg:x and svg:y take precedence over draw:transform. A value
                        // like "2.5cm" has its unit stripped before conversion.
                        titlePos_x = UnitConverter.ProcessCentimeterToImagePixel(float.Parse(titlePlaceholderNode.Attribute("svg:x")?.Replace("cm", "")));
                        titlePos_y = UnitConverter.ProcessCentimeterToImagePixel(float.Parse(titlePlaceholderNode.Attribute("svg:y")?.Replace("cm", "")));
                    }
                    //否则判断是否存在变换标签并尝试计算坐标值
                    else if (titlePlaceholderNode.HasAttribute("draw:transform"))
                    {
                        // A transform such as "rotate (0.5236) translate (2cm 3cm)" is cut from
                        // "rotate" onward, and each parenthesised group is matched: the first is
                        // the angle in radians, the second the position pair. If "rotate" is
                        // absent, IndexOf gives -1, Substring throws, and the whole background
                        // setup is abandoned through the catch.
                        string tansform = titlePlaceholderNode.AttributeString("draw:transform");
                        string rotateNormal = tansform.Substring(tansform.IndexOf("rotate"));
                        MatchCollection rmatches = Regex.Matches(rotateNormal, "(\\([^\\)]+\\))");
                        for (int i = 0; i < rmatches.Count; i++)
                        {
                            string cmatche = rmatches[i].Value;
                            string cm = cmatche.Substring(1, cmatche.Length - 2);
                            if (i == 0)
                            {
                                // 57.29578 is 180/π, so 0.5236 radians becomes about 30 degrees;
                                // the sign is kept.
                                rotationZ = 57.29578f * float.Parse(cm);
                            }
                            else if (i == 1)
                            {
                                // The pair is split on a single space, so "2cm 3cm" gives x 2 and
                                // y 3 in centimetres before conversion.
                                string[] strComs = cm.Split(' ');
                                titlePos_x = UnitConverter.ProcessCentimeterToImagePixel(float.Parse(strComs[0].Replace("cm", "")));
                                titlePos_y = UnitConverter.ProcessCentimeterToImagePixel(float.Parse(strComs[1].Replace("cm", "")));
                            }
                        }
                    }
                    // Width and height are required. If either attribute is missing, the
                    // null-conditional yields null, float.Parse throws, and the catch below ends
                    // the background setup.
                    float title_r_w = UnitConverter.ProcessCentimeterToImagePixel(float.Parse(titlePlaceholderNode.Attribute("svg:width")?.Replace("cm", "")));
                    float title_r_h = UnitConverter.ProcessCentimeterToImagePixel(float.Parse(titlePlaceholderNode.Attribute("svg:height")?.Replace("cm", "")));

                    //如果标题矩形发生旋转则将其旋转后的修正坐标值继续向左上方计算
                    if (rotationZ != 0f)
                    {
                        // Folds the angle into 0 to 90 degrees for the trigonometry: 120 becomes
                        // 60 and 200 becomes 20. Values with an absolute value of 90 or less are
                        // kept, and only their absolute value is used below.
                        float newRotationZ = rotationZ;
                        if (Mathf.Abs(rotationZ) > 90 && Mathf.Abs(rotationZ) < 180)
                            newRotationZ = 180 - Mathf.Abs(rotationZ);
                        else if (Mathf.Abs(rotationZ) >= 180)
                            newRotationZ = Mathf.Abs(rotationZ) - 180;

                        // The sine and cosine of the folded angle give the rotated rectangle's
                        // axis-aligned bounding box. newRectY is its width (w·cos + h·sin) and
                        // newRectX its height (w·sin + h·cos). For w 100, h 20 at 30°, the width
                        // is 86.6 + 10 = 96.6 and the height is 50 + 17.3 = 67.3.
                        float suny = Mathf.Sin(Mathf.Abs(newRotationZ) / 180 * Mathf.PI);
                        float cosx = Mathf.Cos(Mathf.Abs(newRotationZ) / 180 * Mathf.PI);

                        float newRectX = title_r_w * suny + title_r_h * cosx;
                        float newRectY = title_r_h * suny + title_r_w * cosx;

                        // Each branch shifts the origin by how far the rotated box reaches above
                        // or left of it; at 30° with w 100, y moves up by 50. Angles that match no
                        // branch, such as 200 or anything below -180, only get the enlarged size.
                        if (rotationZ <= 90 && rotationZ > 0)
                        {
                            titlePos_y -= title_r_w * suny;
                        }
                        else if (rotationZ < -90 && rotationZ > -180)
                        {
                            titlePos_x -= newRectY;
                            titlePos_y -= title_r_h * cosx;
                        }
                        else if (rotationZ <= 0 && rotationZ >= -90)
                        {
                            titlePos_x -= title_r_h * suny;
                        }
                        else if (rotationZ > 90 && rotationZ < 180 || rotationZ == -180)
                        {
                            titlePos_x -= title_r_w * cosx;
                            titlePos_y -= newRectX;
                        }

                        // The rectangle takes the bounding-box size computed above, so titleRect
                        // always covers the rotated title.
                        title_r_w = newRectY;
                        title_r_h = newRectX;
                    }
                    titleRect = new Rect(titlePos_x, titlePos_y, title_r_w, title_r_h);
                }
                else
                {
                    // Without a title frame, a zero-sized rectangle sits at the page centre: a
                    // 1000 by 750 page gives (500, 375, 0, 0).
                    titleRect = new Rect(imgPageW / 2, imgPageH / 2, 0, 0);
                }
                //尝试读取页背景
                ImageDataReader readerDraw = new ImageDataReader(styleDrawingPage.DrawingPageProperties, _style, titleRect);
                var fillParam = readerDraw.ReadFillParam();
                // The drawing-page style is tried first. The master page fill is used only when
                // the page itself yields FillType.None. If both yield None, pageSlide.fillParam
                // keeps its default.
                if (fillParam.fillType == PriviZo.PPTParseRender.FillType.None)
                {
                    //如果读取页样式背景失败，则读取母版的
                    ImageDataReader readerMp = new ImageDataReader(styleMasterPage.DrawingPageProperties, _style, titleRect);
                    fillParam = readerMp.ReadFillParam();
                }
                if (fillParam.fillType != PriviZo.PPTParseRender.FillType.None)
                {
                    pageSlide.fillParam = fillParam;
                }
                //是否显示背景项
                bool isVisibleBackgroundObjs = false;
                if (styleDrawingPage.DrawingPageProperties != null)
                {
                    // The flag is true only when BackgroundObjectsVisible is exactly "false"
                    // (ordinal match). Master items are therefore added when the properties are
                    // missing or hold any other value.
                    isVisibleBackgroundObjs = "false".Equals(styleDrawingPage.DrawingPageProperties.BackgroundObjectsVisible, StringComparison.Ordinal);
                }
                if (!isVisibleBackgroundObjs)//如果不为false
                {
                    // Master-page items go through the same item pipeline as page items. Hidden
                    // items and the placeholder classes rejected by FilterPresentationClass are
                    // dropped. The rest are appended before the page's own items.
                    List<SlideItemData> masterPageItemList = ParseSlideItemList(styleMasterPage.styleMasterPageNode);
                    if (masterPageItemList != null)
                    {
                        for (int i = 0; i < masterPageItemList.Count; i++)
                        {
                            LOSlideItemData masterItemData = masterPageItemList[i] as LOSlideItemData;
                            if(masterItemData != null && masterItemData.display && FilterPresentationClass(masterItemData))
                            {
                                pageSlide.pageItemList.Add(masterItemData);
                            }
                        }
                    }
                }
            }
            catch (Exception _e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:SetPageBackground PageIndex:{0} Info:{1}", _pageIndex, _e);
            }
        }

        /// <summary>
        /// 解析SlideItemData
        /// </summary>
        /// <param name="itemNode">节点</param>
        /// <returns></returns>
        private LOSlideItemData ParseSlideItemData(NodeElement itemNode)
        {
            //设置item字段
            LOSlideItemData itemSlide = ParseItem(itemNode);
            //设置通用属于字段
            LOSlideCommonAttributeParser itemCommonParser = new LOSlideCommonAttributeParser(_pageIndex);
            // Common attributes must come before the display check because they set display. A
            // hidden item returns null before graphic, hyperlink and type-specific parsing run.
            itemCommonParser.ParseItemCommonAttribute(itemNode, itemSlide);
            //判断图形展示
            if (!itemSlide.display)
            {
                return null;
            }
            //设置自选图形属性
            LOSlideGraphicParser itemGraphicParser = new LOSlideGraphicParser(_style, _pageIndex, _loVersion);
            // The graphic, hyperlink, type-specific and patch-svg steps all fill the same item, in
            // this order. The type-specific step is the overload below, which also recurses into
            // groups.
            itemGraphicParser.ParseItemGraphicInfo(itemNode, itemSlide);
            //设置超链接数据
            LOSlideHyperlinkParser itemHyperlinkParser = new LOSlideHyperlinkParser();
            itemHyperlinkParser.ParseItemHyperlinkInfo(itemNode, itemSlide);
            //解析特有属性
            ParseSlideItemData(itemSlide, itemNode);
            //添加特殊标签svg文件解析
            LOSlidePatchSvgParser patchSvgParse = new LOSlidePatchSvgParser(_pageIndex);
            patchSvgParse.ParsePatchSvgInfo(itemSlide, itemNode);
            return itemSlide;
        }

        /// <summary>
        /// 过滤PresentationClass
        /// 此类型由PPT编辑器专有，不需要在显示
        /// 1、title - 标题
        /// 2、date-time - 日期时间 
        /// 3、footer - 页脚 
        /// 4、header - 页眉 
        /// 5、page-number - 页码 
        /// 6、notes - 备注 
        /// 7、outline - 大纲
        /// </summary>
        /// <param name="slideItem"></param>
        /// <returns></returns>
        private bool FilterPresentationClass(LOSlideItemData slideItem)
        {
            // An item with a null presentationClass, or any class other than the seven listed,
            // stays visible. A null item also returns true.
            bool isVisible = true;
            if (slideItem != null)
            {
                switch (slideItem.presentationClass)
                {
                    case "title":
                    case "date-time":
                    case "footer":
                    case "header":
                    case "page-number":
                    case "notes":
                    case "outline":
                        isVisible = false;
                        break;
                }
            }
            return isVisible;
        }

        /// <summary>
        /// 生成背景项
        /// </summary>
        /// <param name="pageData">页数据</param>
        /// <returns></returns>
        private LOSlideItemData ParsePageBackground(LOSlidePageData pageData)
        {
            LOSlideBackgroundData itemBackground = null;
            if (pageData != null)
            {
                itemBackground = new LOSlideBackgroundData();
                // For page index 3 the id is "pagebg3". The rectangle gets the page size and keeps
                // its default position. fillParam is whatever SetPageBackground stored, or the
                // page default.
                itemBackground.uniqueId = string.Format("pagebg{0}", _pageIndex);
                itemBackground.rect.width = pageData.Width;
                itemBackground.rect.height = pageData.Height;
                itemBackground.fillParam = pageData.fillParam;
            }
            return itemBackground;
        }

        /// <summary>
        /// 解析item实例
        /// </summary>
        /// <param name="itemNode">节点</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private LOSlideItemData ParseItem(NodeElement itemNode)
        {
            LOSlideItemData slideItem = null;

            string itemNodeName = itemNode.GetName();
            // Element names are tried first. Frames are only classified further when no other
            // element name matches.
            if (itemNodeName == "draw:custom-shape" || itemNodeName == "draw:connector")
            {
                slideItem = new LOSlideShapeData();
            }
            else if (itemNodeName == "draw:g")
            {
                slideItem = new LOSlideComboData();
            }
            else if (itemNodeName == "draw:line")
            {
                slideItem = new LOSlideLineData();
            }
            else if (itemNodeName == "officeooo:annotation")
            {
                slideItem = new LOSlideAnnotationData();
            }
            else if (itemNodeName == "presentation:notes")
            {
                slideItem = new LOSlidePresentationNoteData();
            }
            //是否是文本框
            else if (itemNodeName == "draw:frame" && itemNode.FirstNode().IsValid() && itemNode.FirstNode().GetName() == "draw:text-box")
            {
                slideItem = new LOSlideTextData();
            }
            //是否为空框
            else if (itemNodeName == "draw:frame" && !itemNode.FirstNode().IsValid())
            {
                slideItem = new LOSlideShapeData();
            }
            else
            {
                //item分为图片，flash，word，视频，音频
                {
                    string contentInfo = string.Empty;
                    // Any other frame is typed by its children. When an svg:desc description is
                    // present, the description decides the final type instead.
                    slideItem = ReadDescNodeValue(itemNode, ref contentInfo);

                    string partDesc = "";
                    if (!string.IsNullOrEmpty(contentInfo))
                    {
                        // Only the text before the first '|' decides the type: "clip.mp4|extra"
                        // gives "clip.mp4".
                        partDesc = contentInfo.Split('|')[0];
                        if (partDesc.StartsWith("WORDCARD"))
                        {
                            slideItem = new LOSlideWordcardData();
                        }
                        else if (partDesc.StartsWith("[FLASH]"))
                        {
                            slideItem = new LOSlideFlashData();
                        }
                        else if (partDesc.StartsWith("[CEF]"))
                        {
                            slideItem = new LOSlideExercisesData();

                        }
                        else if (partDesc.StartsWith("[VR]"))
                        {
                            // The extension of the whole prefix part is compared case-sensitively.
                            // "[VR]tour.mp4" becomes VR video, while ".MP4" or any other extension
                            // becomes a VR course.
                            string extension = System.IO.Path.GetExtension(partDesc);
                            switch (extension)
                            {
                                case ".mp4":
                                case ".jpg":
                                case ".jpeg":
                                case ".png":
                                case ".bmp":
                                    slideItem = new LOSlideVRVideoData();
                                    break;
                                default:
                                    slideItem = new LOSlideVRCourseData();
                                    break;
                            }
                        }
                        else if (partDesc.StartsWith("[3DCW]"))
                        {
                            slideItem = new LOSlideVRCourseData();
                        }
                        else if ((partDesc.Split('.').Length >= 2))
                        {
                            // Uses the segment after the first dot, lowercased: "clip.mp4" gives
                            // "mp4", a video, and "a.b.png" gives "b", which falls to image. A
                            // description with no dot and no known prefix keeps the child-based
                            // type.
                            switch (partDesc.Split('.')[1].ToLower())
                            {
                                case "jpg":
                                case "png":
                                case "wmf":
                                case "bmp":
                                case "gif":
                                    slideItem = new LOSlideImageData();
                                    break;
                                case "mp4":
                                case "avi":
                                case "asf":
                                case "mov":
                                case "wmv":
                                case "3gp":
                                case "ogv":
                                case "ogg":
                                case "flv":
                                case "mpeg":
                                case "rmvb":
                                case "rm":
                                    slideItem = new LOSlideVideoData();
                                    break;
                                case "mp3":
                                case "wav":
                                case "wma":
                                case "ape":
                                case "m4a":
                                    slideItem = new LOSlideAudioData();
                                    break;
                                default:
                                    slideItem = new LOSlideImageData();
                                    break;

                            }
                        }
                        // The full description, including text after the '|', is stored on any
                        // type that implements IDescInfo.
                        if (slideItem is IDescInfo)
                        {
                            (slideItem as IDescInfo).DescContent = contentInfo;
                        }
                    }
                }
            }
            if (slideItem == null)
            {
                // Reached when neither the children nor the description gave a type. The exception
                // escapes to ParseSlideItemList's catch, ending that list, or to the enclosing
                // group's catch.
                throw new Exception(string.Format("## Uni Exception ## Cls: Func: PageIndex:{0} Exception:SlideItemData is null", _pageIndex));
            }
            return slideItem;
        }

        /// <summary>
        /// 读取OLE类型，包括图表与公式
        /// </summary>
        /// <param name="itemNode">图形节点</param>
        private LOSlideItemData ReadOLEType(NodeElement itemNode)
        {
            // Starts as a generic OLE object and scans every draw:object child of the frame. A
            // chart-mimetype document or a math element changes the type, and a later match
            // overwrites an earlier one.
            LOSlideItemData slideItemData = new LOSlideOLEObjData();
            //解析对象类型
            NodeElement drawObjNode = itemNode.FirstNode();
            while (drawObjNode.IsValid())
            {
                if (drawObjNode.GetName() == "draw:object")
                {
                    NodeElement objChildNode = drawObjNode.FirstNode();
                    while (objChildNode.IsValid())
                    {
                        string objChildNodeName = objChildNode.GetName();
                        if (objChildNodeName != null)
                        {
                            switch (objChildNodeName)
                            {
                                case "office:document":
                                    if (objChildNode.AttributeString("office:mimetype") == "application/vnd.oasis.opendocument.chart")
                                    {
                                        slideItemData = new LOSlideChartData();
                                    }
                                    break;
                                case "math":
                                    slideItemData = new LOSlideFormulaData();
                                    break;
                            }
                        }
                        objChildNode = objChildNode.NextSibling();
                    }
                }
                drawObjNode = drawObjNode.NextSibling();
            }
            return slideItemData;
        }

        /// <summary>
        /// 读取描述节点值
        /// </summary>
        /// <param name="xmlFrameNode">图形节点</param>
        private LOSlideItemData ReadDescNodeValue(NodeElement xmlFrameNode, ref string content)
        {
            LOSlideItemData slideItemData = null;
            // Children are read in order. The text-box, table and object cases overwrite any
            // earlier result, while the ?? cases only apply when nothing is set yet. So draw:image
            // followed by draw:text-box gives word art, and the reverse order also gives word art.
            content = string.Empty;
            NodeElement xmlCNode = xmlFrameNode.FirstNode();
            while (xmlCNode.IsValid())
            {
                string xmlCNodeName = xmlCNode.GetName();
                if (xmlCNodeName != null)
                {
                    switch (xmlCNodeName)
                    {
                        case "draw:text-box":
                            //艺术字
                            slideItemData = new LOSlideWordArtData();
                            break;
                        case "table:table":
                            slideItemData = new LOSlideTableData();
                            break;
                        case "draw:object":
                        case "draw:object-ole":
                            // The frame itself, not this child, is passed, so ReadOLEType rescans
                            // all of the frame's children.
                            slideItemData = ReadOLEType(xmlFrameNode);
                            break;
                        case "draw:image":
                            slideItemData = slideItemData ?? new LOSlideImageData();
                            break;
                        case "svg:desc":
                            content = xmlCNode.GetValue();
                            break;
                        case "draw:3dmodel":
                            slideItemData = slideItemData ?? new LOSlideModelData();
                            break;
                        case "draw:3daudio":
                            slideItemData = slideItemData ?? new LOSlideAudioData();
                            break;
                        case "draw:3dshape":
                            slideItemData = slideItemData ?? new LOSlideShapeData();
                            break;
                        case "draw:3dchart":
                            slideItemData = slideItemData ?? new LOSlideChartData();
                            break;
                        case "draw:3dform":
                            slideItemData = slideItemData ?? new LOSlideTableData();
                            break;
                        case "draw:3dmath":
                            slideItemData = slideItemData ?? new LOSlideFormulaData();
                            break;
                        case "draw:3dwordcloud":
                            slideItemData = slideItemData ?? new LOSlideWordCloudData();
                            break;
                        case "draw:3daction":
                            slideItemData = slideItemData ?? new LOSlideActionData();
                            break;
                        case "draw:3ddynamicnum":
                            slideItemData = slideItemData ?? new LOSlideDynamicNumberData();
                            break;
                        case "draw:3dnote":
                            slideItemData = slideItemData ?? new LOSlidePresentationNoteData();
                            break;
                        // A plain LOSlideItemData matches none of the type checks in the
                        // dispatcher below, so plugin items get only the common, graphic,
                        // hyperlink and patch-svg parsing.
                        case "draw:plugin":
                            if (slideItemData == null)
                            {
                                slideItemData = new LOSlideItemData();
                            }
                            break;
                    }
                }
                xmlCNode = xmlCNode.NextSibling();
            }
            return slideItemData;
        }

        #region OpenOffice.no链接

        /// <summary>
        /// 设置ItemData
        /// </summary>
        /// <param name="itemSlide">Item数据</param>
        /// <param name="itemNode">Item节点</param>
        private void ParseSlideItemData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            // The checks run in order and only the first matching branch runs, so a type matching
            // several checks gets the earliest parser. Each parser is created per item and shares
            // this factory's style, file data, page index and directories.
            try
            {
                //备注
                if (itemSlide is LOSlidePresentationNoteData)
                {
                    new LOSlideItemPresentationNoteParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlidePresentationNoteData(itemSlide, itemNode);
                }
                //文本类
                else if (itemSlide is LOSlideTextData)
                {
                    new LOSlideItemTextParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideTextData(itemSlide, itemNode);
                }
                //表格类
                else if (itemSlide is LOSlideTableData)
                {
                    new LOSlideItemTableParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideTableData(itemSlide, itemNode);
                }
                //图片类
                else if (itemSlide is LOSlideImageData)
                {
                    new LOSlideItemImageParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideImageData(itemSlide, itemNode);
                }
                //视频类
                else if (itemSlide is LOSlideVideoData)
                {
                    new LOSlideItemVideoParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideVideoData(itemSlide, itemNode);
                }
                //音频类
                else if (itemSlide is LOSlideAudioData)
                {
                    new LOSlideItemAudioParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideAudioData(itemSlide, itemNode);
                }
                //模型类
                else if (itemSlide is LOSlideModelData)
                {
                    new LOSlideItemModelParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideModelData(itemSlide, itemNode);
                }
                //单词
                else if (itemSlide is LOSlideWordcardData)
                {
                    new LOSlideItemWordCardParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseWordCardData(itemSlide, itemNode);
                }
                //VR的CEF习题
                else if (itemSlide is LOSlideCEFData)
                {
                    new LOSlideItemVRCEFParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideVRCEFData(itemSlide, itemNode);
                }
                //SVG2D形状类
                else if (itemSlide is LOSlideShapeData)
                {
                    new LOSlideItemShapeParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideSVG2DShapeData(itemSlide, itemNode);
                }
                //图表类
                else if (itemSlide is LOSlideChartData)
                {
                    new LOSlideItemOLEObjParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideOLEObjData(itemSlide, itemNode);
                }
                //公式类
                else if (itemSlide is LOSlideFormulaData)
                {
                    new LOSlideItemOLEObjParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideOLEObjData(itemSlide, itemNode);
                }
                //OLE对象类
                else if (itemSlide is LOSlideOLEObjData)
                {
                    new LOSlideItemOLEObjParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideOLEObjData(itemSlide, itemNode);
                }
                //词云
                else if (itemSlide is LOSlideWordCloudData)
                {
                    new LOSlideItemWordCloundParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideWordCloudData(itemSlide, itemNode);
                }
                //点击事件
                else if (itemSlide is LOSlideActionData)
                {
                    new LOSlideItemActionParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideActionData(itemSlide, itemNode);
                }
                //动态数字
                else if (itemSlide is LOSlideDynamicNumberData)
                {
                    new LOSlideItemDynamicNumberParser(_style, _fileData, _pageIndex, _loTempResDir, _loBinResDir, _parseResSaveDir, _loVersion).ParseSlideDynamicNumberData(itemSlide, itemNode);
                }
                //组合
                else if (itemSlide is LOSlideComboData)
                {
                    // Groups recurse back through the full item pipeline for their children.
                    ParseSlideComboData(itemSlide, itemNode);
                }
            }
            catch (Exception _e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideDataFactory Func:ParseSlideItemData PageIndex:{0} Info:{1}", _pageIndex, _e);
            }
       }
       
        /// <summary>
        /// 设置ComboData
        /// </summary>
        /// <param name="itemSlide">组合图形</param>
        /// <param name="itemNode">组合节点</param>
        private void ParseSlideComboData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            //设置其它特定的属性
            if (itemSlide is LOSlideComboData)
            {
                LOSlideComboData comboData = itemSlide as LOSlideComboData;
                // Only the group's direct children are visited here; deeper levels are reached
                // through recursion for nested draw:g elements.
                for (NodeElement itemNodeChild = itemNode.FirstNode(); itemNodeChild.IsValid(); itemNodeChild = itemNodeChild.NextSibling())
                {
                    // Item children of a group go through the full item pipeline, recursively for
                    // nested groups. Hidden children are skipped.
                    switch (itemNodeChild.GetName())
                    {
                        case "draw:custom-shape":
                        case "draw:frame":
                        case "draw:g":
                        case "draw:line":
                        case "officeooo:annotation":
                        case "draw:connector":
                        case "presentation:notes":
                            break;
                        default:
                            // Any child element that is not an item type is skipped. An exception
                            // from a child reaches the catch in the overload above, which keeps
                            // the children added before it.
                            continue;
                    }
                    LOSlideItemData slideItem = ParseSlideItemData(itemNodeChild);
                    if (slideItem != null)
                    {
                        comboData.slideItemList.Add(slideItem);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // The event is cleared first so no further page-size notifications reach old
            // subscribers. The parsing thread is then aborted only if it is still running.
            OnPagePPTRectChangeEvent = null;
            if (_parseThread != null && _parseThread.IsAlive)
            {
                _parseThread.Abort();
            }   
        }
    }
}
