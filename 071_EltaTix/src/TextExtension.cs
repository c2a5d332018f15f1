/*
 * Measures and shortens a UI Text by rendered width, in font advance units, rather than by
 * character count. GetTextLeng adds up each character's advance at the component's font size and
 * style. The shortening methods compare that sum with maxWidth and leave the text unchanged when
 * it fits. SetTextWithEllipsis keeps a prefix plus the suffix, and SetTextWithMiddle keeps a start
 * and an end of equal width budget around the suffix.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public static class TextExtension
    {
        /// <summary>
        /// If the text is too long, cut it off and add a suffix (for example, "...") at the end
        /// If the text does not exceed the specified length, it is no change
        /// </summary>
        /// <param name="maxWidth">Input box Length</param>
        public static void SetTextWithEllipsis(this Text text, int maxWidth,InputField input = null, string suffix = "...")
        {
            int textLeng = GetTextLeng(text);
            if (textLeng > maxWidth)
            {
                // The suffix width is taken out of maxWidth before cutting, so the prefix plus the
                // suffix comes out near maxWidth.
                int suffixLeng = GetTextLeng(text, suffix);
                // With an input field, the shortened text goes to the field instead of the Text.
                // The width is still measured from text.text.
                if (input == null)
                {
                    text.text = StripLength(text, maxWidth - suffixLeng) + suffix;
                }
                else
                {
                    input.text = StripLength(text, maxWidth - suffixLeng) + suffix;
                }
            }
        }
        /// <summary>
        /// If the text is too long, cut it off from the middle and add a suffix (for example, "...") in the middle.
        /// If the text does not exceed the specified length, it is no change
        /// </summary>
        /// <param name="maxWidth">Input box Length</param>
        public static void SetTextWithMiddle(this Text text, int maxWidth, string suffix = "...")
        {
            int textLeng = GetTextLeng(text);
            if (textLeng > maxWidth)
            {
                int suffixLeng = GetTextLeng(text, suffix);

                // Each side gets half of the width the suffix leaves. For example, maxWidth 100
                // and a suffix of width 20 give 40 for the start and 40 for the end.
                int modifiedMaxWidth = Mathf.Abs((maxWidth - suffixLeng) / 2);

                string begin = StripLength(text, modifiedMaxWidth);
                string end = StripEndLength(text, modifiedMaxWidth);

                text.text= begin+suffix+ end;
            }
        }

        private static  string StripLength(Text text, int width)
        {//Cut length

            int strLeng = 0;
            Font font = text.font;
            // Glyphs must be requested into the font texture before GetCharacterInfo can report
            // their advance.
            font.RequestCharactersInTexture(text.text, text.fontSize, text.fontStyle);
            CharacterInfo characterInfo = new CharacterInfo();
            char[] array = text.text.ToCharArray();
            int i = 0;
            for (; i < array.Length; i++)
            {
                font.GetCharacterInfo(array[i], out characterInfo, text.fontSize);
                int add = strLeng + characterInfo.advance;
                // Stops at the first character that would push the sum past width, and the result
                // is the first i characters. For example, advances of 10 with width 25 stop at i =
                // 2 and keep two characters.
                if (add > width)
                {
                    if (Mathf.Abs(add - width) > Mathf.Abs(width - strLeng))
                    {
                        break;
                    }
                    strLeng = add;
                    break;
                }

                strLeng += characterInfo.advance;
            }
            return text.text.Substring(0, i);
        }
        
        private static  string StripEndLength(Text text, int width)
        {//Cut length

            int strLeng = 0;
            Font font = text.font;
            font.RequestCharactersInTexture(text.text, text.fontSize, text.fontStyle);
            CharacterInfo characterInfo = new CharacterInfo();
            char[] array = text.text.ToCharArray();
            int i = 0;
            i = array.Length - 1;
            for (; i >= 0; i--)
            {
                font.GetCharacterInfo(array[i], out characterInfo, text.fontSize);
                int add = strLeng + characterInfo.advance;
                if (add > width)
                {
                    if (Mathf.Abs(add - width) > Mathf.Abs(width - strLeng))
                    {
                        break;
                    }
                    strLeng = add;
                    break;
                }

                strLeng += characterInfo.advance;
            }
            // The loop walks backwards from the last character. Remove(0, i) keeps the character
            // at i and everything after it. For example, five characters of advance 10 with width
            // 25 stop at i = 2 and keep three characters.
            return text.text.Remove(0, i);
        }

        /// <summary>
        /// calculate text length
        /// </summary>
        public static  int GetTextLeng(this Text text, string str = null)
        {
            Font font = text.font;
            // A null or empty str measures the component's own text instead, so an empty suffix
            // counts as the width of the whole text.
            string value = string.IsNullOrEmpty(str) ? text.text : str;
            font.RequestCharactersInTexture(value, text.fontSize, text.fontStyle);
            char[] array = value.ToCharArray();

            int result = 0;
            CharacterInfo characterInfo = new CharacterInfo();
            for (int i = 0; i < array.Length; i++)
            {
                font.GetCharacterInfo(array[i], out characterInfo, text.fontSize);
                result += characterInfo.advance;
            }
            return result;
        }

        public static bool OutLength(this Text text, int maxWidth)
        {
            int textLeng = GetTextLeng(text);
            if (textLeng > maxWidth)
            {
                return true;
            }else
                return false;
        }
    }
}
