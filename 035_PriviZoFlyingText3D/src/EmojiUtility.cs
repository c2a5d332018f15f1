/*
 * Finds runs of characters that spell an emoji key loaded by EmojiProxy and collapses each run
 * into a single Emoji entry in the character list. It also turns the hex code-point keys of the
 * atlas description into real strings.
 */
using System;
using System.Collections.Generic;

namespace PriviZo.FlyingText3D
{
    internal class EmojiUtility
    {
        /// <summary>
        /// Does a greedy longest match from index j over at most 13 consecutive Char entries,
        /// keeping the longest candidate that is a key. A one-character match stays plain text when
        /// the entry's font, or FlyingText.SpecificCharacterFontInfo, has the glyph. Otherwise
        /// entry j becomes Emoji with extendStr set, and the following matchedCount - 1 entries are
        /// removed. Example: a three-entry match keeps j and removes j+1 and j+2, so the list
        /// shrinks by two.
        /// </summary>
        public static void CheckEmojiChar(List<CharInfo> charInfoList, int j)
        {
            if (charInfoList[j].charType != CharType.Char)
            {
                return;
            }
            string candidate = "";
            string matched = candidate;
            int matchedCount = 0;
            // The run also ends at the end of the list or at the first entry that is not a plain
            // Char.
            for (int i = 0; i < 13; ++i)
            {
                if (j + i >= charInfoList.Count || charInfoList[j + i].charType != CharType.Char)
                {
                    break;
                }
                candidate += charInfoList[j + i].charStr.ToString();
                if (EmojiProxy.ContainsEmojiData(candidate))
                {
                    matched = candidate;
                    matchedCount = i + 1;
                }
            }
            if (matchedCount > 0)
            {
                bool fontHasChar = false;
                if (matched.Length == 1)
                {
                    SharpFontInfo fontInfo = FlyingText.GetFont(charInfoList[j].fontFamilyName, true);
                    fontHasChar = fontInfo.HasCharacter(matched[0]);
                    if (!fontHasChar && FlyingText.SpecificCharacterFontInfo != null)
                    {
                        fontHasChar = FlyingText.SpecificCharacterFontInfo.HasCharacter(matched[0]);
                    }
                }
                if (!fontHasChar)
                {
                    charInfoList[j].charType = CharType.Emoji;
                    charInfoList[j].extendStr = matched;
                    for (int x = 1; x < matchedCount; ++x)
                    {
                        charInfoList.RemoveAt(j + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Example: "1F1E8-1F1F3" gives two code points, each from char.ConvertFromUtf32, joined
        /// into one string. Code points above 0xFFFF become surrogate pairs. Bad hex or an
        /// out-of-range value throws, and ParseEmoji catches that.
        /// </summary>
        internal static string GetConvertedString(string inputString)
        {
            string[] parts = inputString.Split('-');
            for (int i = 0; i < parts.Length; ++i)
            {
                parts[i] = char.ConvertFromUtf32(Convert.ToInt32(parts[i], 16));
            }
            return string.Join(string.Empty, parts);
        }
    }
}
