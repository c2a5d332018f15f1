/*
 * Reads the encoded nd:e3d payload of a dynamic number item from the node's first child, not from
 * the node itself. Other item types, and nodes without that payload, are left unchanged.
 */
using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
    internal class LOSlideItemDynamicNumberParser : LOSlideItemParser
    {
        public LOSlideItemDynamicNumberParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir,string loBinResDir,string parseResSaveDir ,string loVersion):base(style, fileData, pageIndex, 
            loTempResDir, loBinResDir,parseResSaveDir, loVersion)
        {
            
        }
        public void ParseSlideDynamicNumberData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            if (itemSlide is LOSlideDynamicNumberData)
            {
                if (itemNode.FirstNode(null).IsValid())
                {
                    if (itemNode.FirstNode(null).HasAttribute("nd:e3d"))
                    {
                        itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.FirstNode(null).AttributeString("nd:e3d"));
                    }
                }
            }
        }
    }
}
