/*
 * Stores the decoded base64 nd:e3d attribute of an action item's first child node on the item. It
 * does nothing for items that are not LOSlideActionData, or that lack that child or attribute.
 */
namespace PriviZo.PPTParse
{
    internal class LOSlideItemActionParser : LOSlideItemParser
    {
        public LOSlideItemActionParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion)
          : base(style, fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
        }

        public void ParseSlideActionData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            if (!(itemSlide is LOSlideActionData) || !itemNode.FirstNode(null).IsValid() || !itemNode.FirstNode(null).HasAttribute("nd:e3d"))
                return;
            itemSlide.NdE3dStr = itemNode.FirstNode(null).AttributeString("nd:e3d").DecodeBase64();
        }
    }
}
