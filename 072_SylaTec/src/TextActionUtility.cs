/*
 * Lines up the layout data of a text object with the child objects built for it. GetWordLine maps
 * a word index, counted across all lines in order, to its line. CollectWordsGameObject walks the
 * same line and word order and takes child transforms from the character, non-character and effect
 * roots, with one running counter per root. The roots' child order must therefore follow that word
 * order.
 */
using System.Collections.Generic;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace SylaTec
{
    class TextActionUtility
    {
        /// <summary>
        /// 获取文本组件,第wordIndex个字符所在的行
        /// </summary>
        /// <param name="textObjectInfo"></param>
        /// <param name="wordIndex"></param>
        public static LineInfo GetWordLine(TextObjectInfo textObjectInfo, int wordIndex)
        {
            // Returns the first line whose running word total exceeds wordIndex: with lines of 3
            // and 4 words, index 3 gives the second line and index 7 or more gives null.
            int index = 0;
            LineInfo line = null;
            for (int i = 0; i < textObjectInfo.lineInfos.Count; i++)
            {
                index += textObjectInfo.lineInfos[i].wordInfos.Count;
                if (wordIndex < index)
                {
                    line = textObjectInfo.lineInfos[i];
                    break;
                }
            }
            return line;
        }

        public static Dictionary<WordInfo, List<Transform>> CollectWordsGameObject(TextObjectInfo textObjectInfo)
        {
            Dictionary<WordInfo, List<Transform>> dic = new Dictionary<WordInfo, List<Transform>>();
            // Without a TextRoot child the result is an empty dictionary.
            var textRoot = textObjectInfo.transform.Find("TextRoot");
            if (textRoot != null)
            {
                var charRoot = textRoot.Find("CharRoot");
                var nonCharRoot = textRoot.Find("NonCharRoot");
                var effectRoot = textRoot.Find("EffectRoot");
                int charIndex = 0;
                int nonCharIndex = 0;
                int effectIndex = 0;
                for (int i = 0; i < textObjectInfo.lineInfos.Count; i++)
                {
                    var t = textObjectInfo.lineInfos[i];
                    int endCharIndex = int.MaxValue;
                    // Finds the last word in the line that is not a plain space or newline
                    // character; if none exists, endCharIndex stays at int.MaxValue and no word is
                    // excluded by it.
                    for (int j = t.wordInfos.Count - 1; j >= 0; j--)
                    {
                        if (t.wordInfos[j].charType != CharType.Char || t.wordInfos[j].character != ' ' && t.wordInfos[j].character != '\n')
                        {
                            endCharIndex = j;
                            break;
                        }
                    }
                    for (int j = 0; j < t.wordInfos.Count; j++)
                    {
                        var m = t.wordInfos[j];
                        var rtrans = new List<Transform>();
                        if (m.charType == CharType.Char)
                        {
                            // A character takes a CharRoot child only when it can produce a mesh
                            // with vertices, so glyphs such as spaces take none and the counter
                            // does not move.
                            if (GenerateText.IsCanCreateMesh(m.character) && m.glyphData.verticeCount > 0)
                            {
                                rtrans.Add(charRoot.GetChild(charIndex));
                                charIndex++;
                            }
                            // Trailing spaces and newlines take no effect objects, so the effect
                            // counter skips them.
                            if (j <= endCharIndex && m.character != '\n')
                            {
                                int effectCount = GetWordEffectCount(m);
                                for (int k = 0; k < effectCount; k++)
                                {
                                    rtrans.Add(effectRoot.GetChild(effectIndex));
                                    effectIndex++;
                                }
                            }
                        }
                        else
                        {
                            // Each word that is not a character takes exactly one NonCharRoot
                            // child and no effects.
                            rtrans.Add(nonCharRoot.GetChild(nonCharIndex));
                            nonCharIndex++;
                        }
                        // Keyed by the WordInfo instance and filled in line and word order.
                        dic[m] = rtrans;
                    }
                }
            }
            return dic;
        }
        /// <summary>
        /// 获取一个字符需要生成的对象个数
        /// </summary>
        /// <param name="wordInfo"></param>
        private static int GetWordEffectCount(WordInfo wordInfo)
        {
            if (wordInfo == null)
            {
                return 0;
            }
            int count = 0;
            // Underline and hyperlink together count as one object, strike adds one, and shadow
            // adds one only for glyphs with a mesh, so the count runs from 0 to 3.
            if (wordInfo.isUnderline || wordInfo.hasHyperlink)
            {
                count++;
            }
            if (wordInfo.isStrike)
            {
                count++;
            }
            if (wordInfo.isShadow)
            {
                if (GenerateText.IsCanCreateMesh(wordInfo.character) && wordInfo.glyphData.verticeCount > 0)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
