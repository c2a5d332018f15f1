namespace PriviZo.PPTParse
{
    /// <summary>
    /// A word cloud (draw:3dwordcloud): the engine's nd:e3d on it, from which the editor rebuilds
    /// the cloud.
    /// </summary>
    internal class LOSlideItemWordCloundParser : LOSlideItemParser
    {
        public LOSlideItemWordCloundParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion)
            : base(style, fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
        }

        public void ParseSlideWordCloudData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            NodeElement cloudNode = itemNode.FirstNode("draw:3dwordcloud");
            if (itemSlide is LOSlideWordCloudData && cloudNode.HasAttribute("nd:e3d"))
            {
                itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(cloudNode.AttributeString("nd:e3d"));
            }
        }
    }
}
