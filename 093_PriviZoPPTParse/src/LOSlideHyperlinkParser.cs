/*
 * Reads click-hyperlink settings into items that implement IHyperlinker. The source is either a
 * base64-encoded XML attribute on the item node or an already parsed hyperlink node. Both paths
 * copy target, action and tooltip only when that attribute exists, keep the item's other values,
 * and write the result back through the HyperlinkInfo property.
 */
using System;
using System.Text;

namespace PriviZo.PPTParse
{
    internal class LOSlideHyperlinkParser
    {
        public LOSlideHyperlinkParser()
        {
        }

        /// <summary>
        /// Items without IHyperlinker or without the nd:pcNvPr attribute are skipped.
        /// </summary>
        public void ParseItemHyperlinkInfo(NodeElement itemNode, LOSlideItemData itemSlide)
        {
            if (!(itemSlide is IHyperlinker))
                return;
            IHyperlinker hyperlinker = itemSlide as IHyperlinker;
            if (!itemNode.HasAttribute("nd:pcNvPr"))
                return;
            this.ParseHyperlinkData(hyperlinker, itemNode.AttributeString("nd:pcNvPr"));
        }

        private void ParseHyperlinkData(IHyperlinker hyperlinker, string base64String)
        {
            if (hyperlinker == null)
                return;
            // The attribute holds base64 of UTF-8 XML. a:hlinkClick is looked for only as a child
            // of the document's first node, and if it is absent nothing changes.
            string xml = Encoding.UTF8.GetString(Convert.FromBase64String(base64String));
            // The using block disposes the parser on every exit, including the early return.
            using (var rapidXmlParser = new RapidXmlParser())
            {
                rapidXmlParser.Load(xml);
                NodeElement nodeElement = rapidXmlParser.FirstNode(null).FirstNode("a:hlinkClick");
                if (!nodeElement.IsValid())
                    return;
                HyperlinkInfo hyperlinkInfo = hyperlinker.HyperlinkInfo;
                if (nodeElement.HasAttribute("target"))
                    hyperlinkInfo.target = nodeElement.AttributeString("target");
                if (nodeElement.HasAttribute("action"))
                    hyperlinkInfo.action = nodeElement.AttributeString("action");
                if (nodeElement.HasAttribute("tooltip"))
                    hyperlinkInfo.tooltip = nodeElement.AttributeString("tooltip");
                hyperlinker.HyperlinkInfo = hyperlinkInfo;
            }
        }

        public void ParseHyperlinkData(IHyperlinker hyperlinker, NodeElement hyperlinkNode)
        {
            if (hyperlinker == null || !hyperlinkNode.IsValid())
                return;
            HyperlinkInfo hyperlinkInfo = hyperlinker.HyperlinkInfo;
            if (hyperlinkNode.HasAttribute("target"))
                hyperlinkInfo.target = hyperlinkNode.AttributeString("target");
            if (hyperlinkNode.HasAttribute("action"))
                hyperlinkInfo.action = hyperlinkNode.AttributeString("action");
            if (hyperlinkNode.HasAttribute("tooltip"))
                hyperlinkInfo.tooltip = hyperlinkNode.AttributeString("tooltip");
            hyperlinker.HyperlinkInfo = hyperlinkInfo;
        }
    }
}
