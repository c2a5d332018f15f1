// The 3D text engine's own reading of a text into characters (its missing file, written from its callers): its
// rich-text tags taken out and applied to the characters they enclose.
using System.Collections.Generic;
using PriviZo.Hyperlink;

namespace PriviZo.FlyingText3D
{
    public class AnalysisUtility
    {
        /// <summary>
        /// One character record a character of the text, each with its own copy of the given
        /// rich info (the defaults when none is given), then each tag pair's setting applied to
        /// the characters between its head and tail.
        /// </summary>
        public static List<CharInfo> ParseText(string text, RichInfo richInfo = null)
        {
            var charInfos = new List<CharInfo>();
            if (string.IsNullOrEmpty(text))
            {
                return charInfos;
            }
            List<CmdRichText.TagData> tags = CmdRichText.ParseString(ref text);
            for (int i = 0; i < text.Length; i++)
            {
                var charInfo = new CharInfo { charStr = text[i], charType = CharType.Char, index = i };
                if (richInfo != null)
                {
                    charInfo.richInfo = richInfo.Clone() as RichInfo;
                }
                charInfos.Add(charInfo);
            }
            var paragraph = new List<Paragraph> { new Paragraph { charInfos = charInfos } };
            for (int i = 0; i < tags.Count; i++)
            {
                if (!tags[i].isHeadTag)
                {
                    continue;
                }
                int end = text.Length;
                int open = 0;
                for (int j = i + 1; j < tags.Count; j++)
                {
                    if (tags[j].tagType != tags[i].tagType)
                    {
                        continue;
                    }
                    if (tags[j].isHeadTag)
                    {
                        open++;
                    }
                    else if (open-- == 0)
                    {
                        end = tags[j].tagIndex;
                        break;
                    }
                }
                if (end > tags[i].tagIndex)
                {
                    SelectionRichEffect.SetSelectionRichEffect(paragraph, tags[i].tagType, tags[i].value, tags[i].tagIndex, end);
                }
            }
            return charInfos;
        }

        /// <summary>
        /// The characters of a text that all carry one hyperlink.
        /// </summary>
        public static List<CharInfo> ParseTextWithHyperlink(string text, IHyperlinkData hyperlinkData)
        {
            List<CharInfo> charInfos = ParseText(text);
            foreach (var charInfo in charInfos)
            {
                var link = charInfo.hyperlinkInfo;
                link.hyperlinkData = hyperlinkData;
                link.normalColor = CharHyperlinkInfo.NormalColor;
                link.clickColor = CharHyperlinkInfo.ClickedColor;
                charInfo.hyperlinkInfo = link;
            }
            return charInfos;
        }
    }
}
