/*
 * Collects a presentation note's text into its TextInfo. An nd:e3d payload on the first child
 * replaces everything else. Otherwise the paragraphs and lists in the draw:frame text box are read
 * through an internal LOSlideItemTextParser and joined into textContent.
 */
using System.Text;
using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
    internal class LOSlideItemPresentationNoteParser : LOSlideItemParser
    {

        private LOSlideItemTextParser _itemTextParser;

        public LOSlideItemPresentationNoteParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir,string loBinResDir, string parseResSaveDir, string loVersion):base(style, fileData, pageIndex,
            loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
            // The text parser shares this parser's style, file data, page and directories, so note
            // text is resolved against the same styles as slide text.
            _itemTextParser = new LOSlideItemTextParser(_style, _fileData, _pageIndex, _loTempResDir,loBinResDir,_parseResSaveDir, _loVersion);
        }

        public void ParseSlidePresentationNoteData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            var textItemSlide = itemSlide as LOSlidePresentationNoteData;
            // The early return on nd:e3d leaves TextInfo and its textContent untouched.
            if (itemNode.FirstNode(null).IsValid())
            {
                if (itemNode.FirstNode(null).HasAttribute("nd:e3d"))
                {
                    itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.FirstNode(null).AttributeString("nd:e3d"));
                    return;
                }
            }
            //通常属性
            if (textItemSlide.TextInfo != null)
            {
                StringBuilder textContentBuilder = new StringBuilder();
                //遍历text子节点
                NodeElement childNode = itemNode.FirstNode("draw:frame").FirstNode();
                for (; childNode.IsValid(); childNode = childNode.NextSibling(null))
                {
                    if (childNode.GetName() == "draw:text-box")
                    {
                        for (NodeElement textNode = childNode.FirstNode(); textNode.IsValid(); textNode = textNode.NextSibling())
                        {
                            switch (textNode.GetName())
                            {
                                case "text:p":
                                    _itemTextParser.ReadTextParagraphNode(textContentBuilder, textNode, textItemSlide.TextInfo);
                                    break;
                                case "text:list":
                                    // The list style is looked up by text:style-name and shared by
                                    // all items of that list.
                                    StyleTextList styleTextList = _style.GetStyle(OfficeStyleType.TextListStyle, textNode.AttributeString("text:style-name")) as StyleTextList;
                                    for (NodeElement textListChildNode = textNode.FirstNode(); textListChildNode.IsValid(); textListChildNode = textListChildNode
                                        .NextSibling())
                                    {
                                        var nodeDrawListName = textListChildNode.GetName();
                                        switch (nodeDrawListName)
                                        {
                                            case "text:list-item":
                                                //pptx列表title节点下一级不能有其他列表子节点，故此处默认0
                                                int listPre = 0;
                                                _itemTextParser.ParseTextListItem(textContentBuilder, listPre, textListChildNode, styleTextList, textItemSlide.TextInfo);
                                                break;
                                            case "text:list-header":
                                                _itemTextParser.ParseTextListHeader(textListChildNode, textContentBuilder, textItemSlide.TextInfo);
                                                break;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                // textContent is replaced, not appended to, with everything gathered; with no text
                // boxes it becomes empty.
                textItemSlide.TextInfo.textContent = textContentBuilder.ToString();
            }
        }
    }
}
