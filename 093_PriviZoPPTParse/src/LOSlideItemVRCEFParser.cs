namespace PriviZo.PPTParse
{
    /// <summary>
    /// Embedded web content (a frame whose svg:desc starts with [VR], [3DCW], [CEF] or [FLASH]): the
    /// resource named in the desc's first field after its tag, and the preview picture of the kinds
    /// that have one.
    /// </summary>
    internal class LOSlideItemVRCEFParser : LOSlideItemParser
    {
        public LOSlideItemVRCEFParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion)
            : base(style, fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
        }

        public void ParseSlideVRCEFData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            LOSlideCEFData cefData = itemSlide as LOSlideCEFData;
            if (cefData == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(cefData.DescContent))
            {
                string resource = cefData.DescContent.Split('|')[0];
                int tagEnd = resource.StartsWith("[") ? resource.IndexOf(']') : -1;
                cefData.ResPath = resource.Substring(tagEnd + 1);
            }
            string imagePath = LOSlideItemParseUtils.ParseImageRes(itemNode, _loBinResDir);
            if (cefData is LOSlideVRVideoData)
            {
                (cefData as LOSlideVRVideoData).imagePath = imagePath;
            }
            else if (cefData is LOSlideVRCourseData)
            {
                (cefData as LOSlideVRCourseData).imagePath = imagePath;
            }
            else if (cefData is LOSlideFlashData)
            {
                (cefData as LOSlideFlashData).imagePath = imagePath;
            }
        }
    }
}
