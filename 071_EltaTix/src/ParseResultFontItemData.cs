/*
 * Scroll-list row data that groups CharInfo entries under a font name to use instead; the old font
 * name is read from the first entry added.
 */
using System.Collections.Generic;
using PriviZo.FlyingText3D;

namespace EltaTix
{
    internal class ParseResultFontItemData : UI.IScrollItemData
    {
        public string oldFontName
        {
            get
            {
                // Returns null until the first AddCharInfo call, because the list is created
                // lazily.
                if (charInfoList != null && charInfoList.Count > 0)
                    return charInfoList[0].fontFamilyName;
                return null;
            }
        }

        public string newFontName;
        public List<CharInfo> charInfoList { get; private set; }

        public void AddCharInfo(CharInfo charInfo)
        {
            if (charInfoList == null) charInfoList = new List<CharInfo>();
            charInfoList.Add(charInfo);
        }
    }
}
