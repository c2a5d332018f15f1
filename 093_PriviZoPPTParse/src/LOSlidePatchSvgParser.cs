/*
 * Applies the space-separated nd:svginfo attribute to a slide item, setting its rotation and
 * position and, for IGraphicInfo items, its mirror flags. Line items are skipped, and any parsing
 * exception is logged with the page index instead of being thrown.
 */
using PriviZo.PPTParseRender;
using System;

namespace PriviZo.PPTParse
{
    internal class LOSlidePatchSvgParser
    {
        private int _pageIndex;

        public LOSlidePatchSvgParser(int pageIndex)
        {
            this._pageIndex = pageIndex;
        }

        public void ParsePatchSvgInfo(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            if (itemSlide is LOSlideLineData)
                return;
            try
            {
                string str = "nd:svginfo";
                if (!itemNode.HasAttribute(str))
                    return;
                string s = itemNode.AttributeString(str);
                if (string.IsNullOrEmpty(s))
                    return;
                string[] strArray = s.Split(new string[1] { " " }, StringSplitOptions.RemoveEmptyEntries);
                // Exactly seven tokens are required. Tokens 0 and 1 are the horizontal and
                // vertical mirror flags, where "1" means on. Token 2 is the rotation, whose sign
                // is flipped, and tokens 3 and 4 are the x and y position in centimetres.
                if (strArray == null || strArray.Length != 7)
                    return;
                bool mirrorHorizontal = "1".Equals(strArray[0], StringComparison.OrdinalIgnoreCase);
                bool mirrorVertical = "1".Equals(strArray[1], StringComparison.OrdinalIgnoreCase);
                // If a later token fails to parse, the values already assigned stay set when the
                // exception is caught.
                itemSlide.rotation = -float.Parse(strArray[2]);
                itemSlide.rect.x = UnitConverter.CentimeterToPixel(float.Parse(strArray[3]), 72f);
                itemSlide.rect.y = UnitConverter.CentimeterToPixel(float.Parse(strArray[4]), 72f);
                if (!(itemSlide is IGraphicInfo))
                    return;
                IGraphicInfo graphicInfo = itemSlide as IGraphicInfo;
                MirrorInfo mirrorInfo = graphicInfo.MirrorInfo;
                mirrorInfo.vertical = mirrorVertical;
                mirrorInfo.horizontal = mirrorHorizontal;
                graphicInfo.MirrorInfo = mirrorInfo;
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} PageIndex:{2} Info:{3}", (object)nameof(LOSlidePatchSvgParser), (object)"ParsePatchSvgInfo", (object)this._pageIndex, (object)ex);
            }
        }
    }
}
