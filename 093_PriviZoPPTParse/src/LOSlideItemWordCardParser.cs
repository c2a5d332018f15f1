namespace PriviZo.PPTParse
{
    /// <summary>
    /// A word card (a frame whose svg:desc starts with WORDCARD): the card named in the desc's first
    /// field after the tag, and its picture.
    /// </summary>
    internal class LOSlideItemWordCardParser : LOSlideItemParser
    {
        public LOSlideItemWordCardParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion)
            : base(style, fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
        }

        public void ParseWordCardData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            LOSlideWordcardData wordcardData = itemSlide as LOSlideWordcardData;
            if (wordcardData == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(wordcardData.DescContent))
            {
                wordcardData.ResPath = wordcardData.DescContent.Split('|')[0].Substring("WORDCARD".Length);
            }
            wordcardData.imagePath = LOSlideItemParseUtils.ParseImageRes(itemNode, _loBinResDir);
        }
    }
}
