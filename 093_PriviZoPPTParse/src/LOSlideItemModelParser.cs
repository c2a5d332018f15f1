/*
 * Fills a 3D model item with its decoded nd:e3d payload and a preview image path. A node without
 * the payload leaves NdE3dStr unchanged, and a node without draw:image sets the path to null.
 */
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    internal class LOSlideItemModelParser : LOSlideItemParser
    {
        public LOSlideItemModelParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir,string loBinResDir,string parseResSaveDir, string loVersion):base(style, 
            fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
            
        }
        public void ParseSlideModelData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            if (itemSlide is LOSlideModelData)
            {
                var modelItemSlide = (itemSlide as LOSlideModelData);
                Parse3DModelRes(ref modelItemSlide,itemNode);
                modelItemSlide.imagePath = LOSlideItemParseUtils.ParseImageRes(itemNode, _loBinResDir);
            }
        }
        
        private void Parse3DModelRes(ref LOSlideModelData lOSlideModelData ,NodeElement itemNode)
        {
            // Only the first child is examined, and only when it is named draw:3dmodel and carries
            // nd:e3d.
            NodeElement draw3DModelProperties = itemNode.FirstNode();
            if (draw3DModelProperties.GetName() == "draw:3dmodel" && draw3DModelProperties.HasAttribute("nd:e3d"))
            {
                string ndE3d =  PPTParseUtils.DecodeBase64(draw3DModelProperties.AttributeString("nd:e3d"));
                lOSlideModelData.NdE3dStr = ndE3d;
            }
        }
    }
}
