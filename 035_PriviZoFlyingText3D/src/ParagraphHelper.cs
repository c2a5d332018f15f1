/*
 * Static helpers that query and edit a document held as a List of Paragraph, where each Paragraph
 * is a run of CharInfo objects that normally ends with '\n'. Positions are global character
 * offsets counted across the whole list in order, so most methods walk the list with a running sum
 * of charCount to find where an offset falls. Edits go through DeleteRangeCharInfo and
 * ReplaceText, which change paragraphs in place. They then call RemoveUnUseParagraph,
 * AutoMergeParagraph and UpdateAllParagraphIndex to drop emptied paragraphs, rejoin any paragraph
 * that lost its trailing newline with the one after it, and renumber paragraph.index.
 * UpdateTextNumber copies those indexes, so it belongs after that cleanup. GetText and GetRealText
 * flatten the list back into strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 段落操作工具
    /// </summary>
    public class ParagraphHelper
    {
        /// <summary>
        /// 默认段落处理
        /// <para>字符串默认处理文本中的换行符,生成对应的段落关系。</para>
        /// </summary>
        /// <param name="text">需要转换的文本</param>
        public static List<string> SplitParagraph(string text)
        {
            // Cuts the text after each '\n' and keeps the newline at the end of its piece, so
            // joining the pieces gives back the input. For example, "ab\ncd" yields "ab\n" and
            // "cd", "ab\n" yields only "ab\n", and null or empty text yields an empty list. A '\r'
            // before a '\n' stays in the same piece.
            var textSplit = new List<string>();
            if (!string.IsNullOrEmpty(text))
            {
                int lastIndex = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '\n')
                    {
                        textSplit.Add(text.Substring(lastIndex, i + 1 - lastIndex));
                        lastIndex = i + 1;
                    }
                }

                // Adds the text after the last newline as a final piece without one. This step is
                // skipped when the text ends in '\n', so no empty trailing paragraph is produced.
                if (lastIndex < text.Length)
                {
                    textSplit.Add(text.Substring(lastIndex, text.Length - lastIndex));
                }
            }
            return textSplit;
        }
        /// <summary>
        /// 自定义段落拆分
        /// </summary>
        /// <param name="charInfoList">CharInfo的列表</param>
        /// <returns></returns>
        public static List<List<CharInfo>> SplitParagraph(List<CharInfo> charInfoList)
        {
            // Applies the same cutting rule as the string overload, using each CharInfo's charStr.
            // A null list logs a warning and yields an empty list.
            var paragraphList = new List<List<CharInfo>>();
            if (charInfoList == null)
            {
                Log.LogWarning("charInfoList can't null.");
                return paragraphList;
            }
            int lastIndex = 0;
            for (int i = 0; i < charInfoList.Count; i++)
            {
                if (charInfoList[i].charStr == '\n')
                {
                    // GetRange copies the references into a new list, so each piece shares its
                    // CharInfo objects with charInfoList.
                    paragraphList.Add(charInfoList.GetRange(lastIndex, i + 1 - lastIndex));
                    lastIndex = i + 1;
                }
            }
            if (lastIndex < charInfoList.Count)
            {
                paragraphList.Add(charInfoList.GetRange(lastIndex, charInfoList.Count - lastIndex));
            }
            return paragraphList;
        }

        /// <summary>
        /// 获取游标所在的段落，以及在段落中的位置(注意:不是在整个段落集合中的位置!)。
        /// </summary>
        /// <param name="paragraphInfos">段落段落集合</param>
        /// <param name="caretIndex">游标位置，由第几个字符开始到第几个字符，包含该字符。如(0,2):第0和第1个字符间为起始游标，第1和第2个字符的起始游标。</param>
        /// <param name="paragraph">游标所在的段落对象</param>
        /// <param name="inParagraphIndex">游标在段落中的位置(注意:不是在整个段落中，是段落内部!)</param>
        /// <returns>true:找到游标；false:未找到游标</returns>
        public static bool GetCaretParagraph(List<Paragraph> paragraphInfos, int caretIndex, out Paragraph paragraph, out int inParagraphIndex)
        {
            paragraph = null;
            inParagraphIndex = 0;
            if (!IsValid(paragraphInfos))
            {
                return false;
            }

            // Stops at the first paragraph whose running total reaches caretIndex; the caret is
            // treated as sitting after the character at offset caretIndex-1. With charCounts 3 and
            // 4, caret 5 stops in the second paragraph (total 7) with inParagraphIndex 5-3-1 = 1.
            // Caret 3 stops in the first paragraph with index 2, its last character.
            int charCount = 0;
            for (int i = 0; i < paragraphInfos.Count; i++)
            {
                charCount += paragraphInfos[i].charCount;
                if (charCount >= caretIndex)
                {
                    paragraph = paragraphInfos[i];
                    inParagraphIndex = caretIndex - (charCount - paragraphInfos[i].charCount) - 1;
                    // Caret 0 gives -1 here, and the value is clamped so that the first character
                    // is reported.
                    if (inParagraphIndex < 0)
                    {
                        inParagraphIndex = 0;
                    }
                    return true;
                }
            }
            // Reached when caretIndex exceeds the total character count, or when the list is
            // empty.
            return false;
        }

        /// <summary>
        /// 获取某一段落内的CharInfo
        /// </summary>
        /// <param name="paragraphInfos">段落段落集合</param>
        /// <param name="startIndex">游标位置，由第几个字符开始到第几个字符，包含该字符。如(0,2):第0和第1个字符间为开始游标，第1和第2个字符的起始游标。</param>
        /// <param name="endIndex">游标位置，由第几个字符开始到第几个字符，包含该字符。如(0,2):第0和第1个字符间为开始游标，第1和第2个字符的起始游标。</param>
        /// <returns></returns>
        public static List<CharInfo> GetRangeCharInfos(List<Paragraph> paragraphInfos, int startIndex, int endIndex)
        {
            var charInfos = new List<CharInfo>();
            // Negative bounds are clamped to 0 and the pair is put in order. Bounds past the end
            // are not clamped; the walk simply runs out of paragraphs.
            if (!IsValid(paragraphInfos, ref startIndex, ref endIndex))
            {
                return charInfos;
            }
            if (startIndex > endIndex)
            {
                var temp = startIndex;
                startIndex = endIndex;
                endIndex = temp;
            }
            // The range is half-open, [startIndex, endIndex), in global offsets. With counts 3 and
            // 4 and range (2,5), the first paragraph gives its character 2. The second paragraph's
            // total, 7, reaches 5, so its first 5-3 = 2 characters are added, giving global
            // characters 2, 3 and 4. Equal bounds, or a start at or past the total, give an empty
            // list.
            bool foundStart = false;
            int charCount = 0;
            for (int i = 0; i < paragraphInfos.Count; i++)
            {
                var paragraph = paragraphInfos[i];
                int prevParagraphIndex = charCount;
                charCount += paragraph.charCount;
                if (foundStart)
                {
                    // The paragraph that holds endIndex contributes only its leading part. If the
                    // range already ended in the previous paragraph, endIndex minus the previous
                    // total is 0 or less, and nothing is added.
                    if (charCount >= endIndex)
                    {
                        var offsetEndIndex = endIndex - prevParagraphIndex;
                        for (int j = 0; j < offsetEndIndex; j++)
                        {
                            charInfos.Add(paragraph.charInfos[j]);
                        }
                        foundStart = false;
                        break;
                    }
                    else
                    {
                        charInfos.AddRange(paragraph.charInfos);
                    }
                }
                else
                {
                    // In the first paragraph that contains startIndex, copies from the start
                    // offset up to endIndex or the paragraph's end, whichever comes first.
                    if (startIndex < charCount)
                    {
                        foundStart = true;
                        var offsetStartIndex = startIndex - prevParagraphIndex;
                        var maxOffsetEndIndex = paragraph.charCount;
                        if (endIndex - prevParagraphIndex < paragraph.charCount)
                        {
                            maxOffsetEndIndex = endIndex - prevParagraphIndex;
                        }
                        for (int j = offsetStartIndex; j < maxOffsetEndIndex; j++)
                        {
                            charInfos.Add(paragraph.charInfos[j]);
                        }
                    }
                }
            }
            // The returned CharInfo objects are the ones inside the paragraphs, not copies.
            return charInfos;
        }

        /// <summary>
        /// 删除指定范围的CharInfo
        /// </summary>
        /// <param name="paragraphInfos">段落段落集合</param>
        /// <param name="startIndex">游标位置，由第几个字符开始到第几个字符，包含该字符。如(0,2):第0和第1个字符间为开始游标，第1和第2个字符的起始游标。</param>
        /// <param name="endIndex">游标位置，由第几个字符开始到第几个字符，包含该字符。如(0,2):第0和第1个字符间为开始游标，第1和第2个字符的起始游标。</param>
        public static void DeleteRangeCharInfo(List<Paragraph> paragraphInfos, int startIndex, int endIndex, bool isAutoMerge = true)
        {
            if (!IsValid(paragraphInfos, ref startIndex, ref endIndex))
            {
                return;
            }

            if (startIndex > endIndex)
            {
                var temp = startIndex;
                startIndex = endIndex;
                endIndex = temp;
            }
            // Each paragraph spans [lastCharCount, charCount) in the offsets that existed before
            // the delete. Removing a paragraph does not subtract from charCount, so later
            // paragraphs are still measured against the original positions. With counts 3 and 4
            // and range (2,5), the first paragraph hits the tail case and gets DeleteCharInfo(2,
            // 3), the second hits the head case and gets DeleteCharInfo(0, 2), and the merge step
            // then joins them if the first no longer ends in '\n'.
            int charCount = 0;
            for (int i = 0; i < paragraphInfos.Count; i++)
            {
                int lastCharCount = charCount;
                var paragraph = paragraphInfos[i];
                charCount += paragraph.charCount;
                // This test runs first, so a range that exactly matches a paragraph, or covers a
                // zero-count one, removes the paragraph rather than deleting inside it. The i--
                // keeps the next paragraph from being skipped after RemoveAt. Paragraphs wholly
                // outside the range match none of the four tests and are left alone.
                if (startIndex <= lastCharCount && endIndex >= charCount)
                {
                    //如果删除段落范围大于段落范围，则删除当前段落
                    var tempParagraph = paragraphInfos[i];
                    tempParagraph.charInfos.Clear();
                    paragraphInfos.RemoveAt(i);
                    i--;
                }
                else if (startIndex >= lastCharCount && endIndex <= charCount)
                {
                    //如果删除段落范围小于或等于段落范围，则删除当前段落范围内的区域
                    paragraph.DeleteCharInfo(startIndex - lastCharCount, endIndex - lastCharCount);
                }
                else if (startIndex <= lastCharCount && endIndex > lastCharCount && endIndex <= charCount)
                {
                    //如果删除段落前部范围超出上一段落内容，则删除该段落前部（endIndex）内容
                    paragraph.DeleteCharInfo(0, endIndex - lastCharCount);
                }
                else if (startIndex >= lastCharCount && startIndex <= charCount && endIndex >= charCount)
                {
                    //如果删除段落后部范围超出下一段落内容，则删除该段落后部（startIndex）内容
                    paragraph.DeleteCharInfo(startIndex - lastCharCount, paragraph.charCount);
                }
            }
            // With isAutoMerge false, emptied paragraphs and paragraphs that lost their trailing
            // '\n' stay in the list, and paragraph indexes are not refreshed after removals.
            if (isAutoMerge)
            {
                RemoveUnUseParagraph(paragraphInfos);
                AutoMergeParagraph(paragraphInfos);
            }
            LogParagraph(paragraphInfos);
        }

        /// <summary>
        /// 获取范围段落
        /// </summary>
        /// <param name="paragraphInfos">段落段落集合</param>
        /// <param name="startIndex">游标位置，由第几个字符开始到第几个字符，包含该字符。如(0,2):第0和第1个字符间为开始游标，第1和第2个字符的起始游标。</param>
        /// <param name="endIndex">游标位置，由第几个字符开始到第几个字符，包含该字符。如(0,2):第0和第1个字符间为开始游标，第1和第2个字符的起始游标。</param>
        /// <returns></returns>
        public static List<Paragraph> GetRangeParagraphInfos(List<Paragraph> paragraphInfos, int startIndex, int endIndex)
        {
            var tempParagraphList = new List<Paragraph>();
            if (!IsValid(paragraphInfos, ref startIndex, ref endIndex))
            {
                return tempParagraphList;
            }
            if (startIndex > endIndex)
            {
                var temp = startIndex;
                startIndex = endIndex;
                endIndex = temp;
            }
            // Collects every paragraph that overlaps [startIndex, endIndex). With counts 3 and 4,
            // range (2,3) returns only the first paragraph because the second begins at 3, while
            // (2,4) returns both. The paragraphs are the list's own objects, not copies.
            bool foundStart = false;
            int charCount = 0;
            for (int i = 0; i < paragraphInfos.Count; i++)
            {
                Paragraph paragraph = paragraphInfos[i];
                int prevCharCount = charCount;
                charCount += paragraph.charCount;

                if (foundStart)
                {
                    if (charCount >= endIndex)
                    {
                        if (prevCharCount < endIndex)
                        {
                            tempParagraphList.Add(paragraph);
                        }
                        foundStart = false;
                        break;
                    }
                    else
                    {
                        tempParagraphList.Add(paragraph);
                    }
                }
                else
                {
                    if (startIndex < charCount)
                    {
                        foundStart = true;
                        tempParagraphList.Add(paragraph);
                    }
                }
            }
            // Nothing overlapped, for example because startIndex is at or past the end of the
            // text, so the last paragraph is returned instead; an empty input still returns an
            // empty list.
            if (tempParagraphList.Count == 0 && paragraphInfos.Count > 0)
            {
                tempParagraphList.Add(paragraphInfos[paragraphInfos.Count - 1]);
            }

            return tempParagraphList;
        }

        /// <summary>
        /// 获取游标位置的CharInfo
        /// </summary>
        /// <param name="paragraphInfos">段落信息</param>
        /// <param name="caretIndex">游标下标</param>
        /// <returns></returns>
        public static CharInfo GetCaretCharInfo(List<Paragraph> paragraphInfos, int caretIndex)
        {
            if (!IsValid(paragraphInfos))
            {
                return null;
            }
            Paragraph paragraph;
            int inParagraphIndex;
            // Yields the character at global offset caretIndex-1, with caret 0 giving the first
            // character. It returns null when the caret is past the end or lands on a paragraph
            // with no characters.
            if (GetCaretParagraph(paragraphInfos, caretIndex, out paragraph, out inParagraphIndex) && (inParagraphIndex < paragraph.charInfos.Count))
            {
                return paragraph.charInfos[inParagraphIndex];
            }
            return null;
        }

        /// <summary>
        /// 自动合并段落段落(当出现不完整段落时，自动合并下一段落)
        /// </summary>
        /// <param name="paragraphInfos">段落段落集合</param>
        public static void AutoMergeParagraph(List<Paragraph> paragraphInfos)
        {
            if (!IsValid(paragraphInfos))
            {
                return;
            }
            Paragraph perParagraph = null;
            // i only advances when no merge happens. After paragraph i is pulled into
            // perParagraph, the new paragraph i is compared with the same perParagraph, so a run
            // of paragraphs without newlines folds into one until the accumulated text ends in
            // '\n'. For example, "ab", "cd", "e\n", "f" become "abcde\n" and "f".
            for (int i = 0; i < paragraphInfos.Count;)
            {
                Paragraph paragraph = paragraphInfos[i];
                if (perParagraph != null)
                {
                    // An empty previous paragraph is never merged into. DeleteRangeCharInfo and
                    // ReplaceText call RemoveUnUseParagraph first, so such paragraphs are normally
                    // gone by this point.
                    if (perParagraph.charCount > 0)
                    {
                        var lastChar = perParagraph.charInfos[perParagraph.charCount - 1];
                        if (lastChar.charStr != '\n')
                        {
                            perParagraph.InsertCharInfo(paragraph.charInfos, perParagraph.charCount);
                            paragraphInfos.RemoveAt(i);
                            continue;
                        }
                    }
                }
                perParagraph = paragraph;
                i++;
            }
            UpdateAllParagraphIndex(paragraphInfos);
        }

        /// <summary>
        /// 删除未使用的段落
        /// </summary>
        /// <param name="paragraphInfos">段落集合</param>
        public static void RemoveUnUseParagraph(List<Paragraph> paragraphInfos)
        {
            if (!IsValid(paragraphInfos))
            {
                return;
            }
            bool isRemove = false;
            // The index only advances when nothing was removed, so consecutive empty paragraphs
            // are all caught. Indexes are refreshed only if something was removed.
            for (int i = 0; i < paragraphInfos.Count;)
            {
                if (paragraphInfos[i].charCount == 0)
                {
                    paragraphInfos.RemoveAt(i);
                    isRemove = true;
                }
                else
                {
                    i++;
                }
            }
            if (isRemove)
            {
                UpdateAllParagraphIndex(paragraphInfos);
            }
        }

        /// <summary>
        /// 更新所有段落下标
        /// </summary>
        /// <param name="paragraphInfos">段落集合</param>
        public static void UpdateAllParagraphIndex(List<Paragraph> paragraphInfos)
        {
            if (!IsValid(paragraphInfos))
            {
                return;
            }
            for (int i = 0; i < paragraphInfos.Count; i++)
            {
                paragraphInfos[i].index = i;
            }
        }

        /// <summary>
        /// 更新段落文本编号
        /// </summary>
        /// <param name="paragraphInfos"></param>
        public static void UpdateTextNumber(List<Paragraph> paragraphInfos)
        {
            if (!IsValid(paragraphInfos))
            {
                return;
            }
            // numberStack holds the TextNumber that opened each currently open list level, with
            // the innermost level on top. levelIndex maps a stack depth (0 at the bottom) to the
            // last number handed out at that depth.
            var numberStack = new Stack<TextNumber>();
            var levelIndex = new Dictionary<int, int>();
            for (int i = 0; i < paragraphInfos.Count; i++)
            {
                var paragraph = paragraphInfos[i];
                //保存段落的编号信息
                paragraph.textNumberInfo.ParagraphIndex = paragraph.index;
                //判断是否是空段落(如果只有换行符[\n]也视为空段落)
                if (paragraph.charCount == 0 || (paragraph.charCount == 1 && paragraph.charInfos[0].charStr == '\n'))
                {
                    paragraph.textNumberInfo.IsShowNumber = false;
                    continue;
                }
                //判断段落的编号类型(无序、有序)
                if (paragraph.textNumberInfo.NumberType == TextNumberType.None)
                {
                    continue;
                }
                paragraph.textNumberInfo.IsShowNumber = true;
                //开始更新当前段落的序列号
                while (true)
                {
                    if (numberStack.Count == 0)
                    {
                        //初始化Number为StartValue值
                        paragraph.textNumberInfo.Number = paragraph.textNumberInfo.StartValue;
                        numberStack.Push(paragraph.textNumberInfo);
                        levelIndex[numberStack.Count - 1] = paragraph.textNumberInfo.StartValue;
                        break;
                    }
                    var textNumber = numberStack.Peek();
                    // The top of the stack is a deeper level than this paragraph, so it is closed
                    // and the comparison repeats against the level below.
                    if (textNumber.ListLevel > paragraph.textNumberInfo.ListLevel)
                    {
                        numberStack.Pop();
                        if (levelIndex.ContainsKey(numberStack.Count))
                        {
                            levelIndex.Remove(numberStack.Count);
                        }
                    }
                    else
                    {
                        if (textNumber.ListLevel == paragraph.textNumberInfo.ListLevel)
                        {
                            // Same level and same type continues the counter for this depth. The
                            // TextNumber on the stack stays the first one of the run, so only that
                            // paragraph's StartValue seeds the count.
                            if (textNumber.NumberType == paragraph.textNumberInfo.NumberType)
                            {
                                //递增序列号
                                paragraph.textNumberInfo.Number = ++levelIndex[numberStack.Count - 1];
                            }
                            else
                            {
                                // Same level but a different type ends the old list and starts a
                                // new one from this paragraph's StartValue.
                                numberStack.Pop();
                                if (levelIndex.ContainsKey(numberStack.Count))
                                {
                                    levelIndex.Remove(numberStack.Count);
                                }
                                //初始化Number为StartValue值
                                paragraph.textNumberInfo.Number = paragraph.textNumberInfo.StartValue;
                                numberStack.Push(paragraph.textNumberInfo);
                                levelIndex[numberStack.Count - 1] = paragraph.textNumberInfo.StartValue;
                            }
                        }
                        else
                        {
                            //初始化Number为StartValue值
                            paragraph.textNumberInfo.Number = paragraph.textNumberInfo.StartValue;
                            // This paragraph is at a deeper level than the top, so it opens a
                            // nested list that starts at its own StartValue.
                            numberStack.Push(paragraph.textNumberInfo);
                            levelIndex[numberStack.Count - 1] = paragraph.textNumberInfo.StartValue;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 克隆段落列表
        /// </summary>
        /// <param name="oldListParagraph">旧的段落集合</param>
        /// <returns></returns>
        public static List<Paragraph> CloneListParagraph(List<Paragraph> oldListParagraph)
        {
            // A null list returns null, not an empty list. Each element is cloned through
            // Paragraph.Clone, and the cast leaves null for any element whose Clone does not
            // return a Paragraph.
            if (!IsValid(oldListParagraph))
            {
                return null;
            }

            List<Paragraph> listParagraph = new List<Paragraph>(oldListParagraph.Count);
            for (int i = 0; i < oldListParagraph.Count; i++)
            {
                listParagraph.Add(oldListParagraph[i].Clone() as Paragraph);
            }
            return listParagraph;
        }

        /// <summary>
        /// 获取文字信息
        /// </summary>
        /// <param name="newParagraphList">段落列表</param>
        /// <returns></returns>
        public static string GetText(List<Paragraph> newParagraphList)
        {
            if (newParagraphList == null)
            {
                return "";
            }

            // Emits exactly one character per CharInfo and writes a space for anything that is not
            // CharType.Char. This keeps the string's length and positions equal to the global
            // offsets the other methods use, and ReplaceText relies on that to detect a caret at
            // the end.
            var sb = new StringBuilder();
            for (int i = 0; i < newParagraphList.Count; i++)
            {
                var newParagraph = newParagraphList[i];
                for (int j = 0; j < newParagraph.charCount; j++)
                {
                    if (newParagraph.charInfos[j].charType == CharType.Char)
                    {
                        sb.Append(newParagraph.charInfos[j].charStr);
                    }
                    else
                    {
                        sb.Append(' ');
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取文字信息(实际显示内容)
        /// </summary>
        /// <param name="newParagraphList">段落列表</param>
        /// <returns></returns>
        public static string GetRealText(List<Paragraph> newParagraphList)
        {
            if (newParagraphList == null)
            {
                return "";
            }
            // Unlike GetText, positions here do not line up with offsets: formulas add nothing,
            // and an emoji adds its whole extendStr, which may be several characters long.
            var sb = new StringBuilder();
            for (int i = 0; i < newParagraphList.Count; i++)
            {
                var newParagraph = newParagraphList[i];
                for (int j = 0; j < newParagraph.charCount; j++)
                {
                    switch (newParagraph.charInfos[j].charType)
                    {
                        case CharType.Formula:
                            break;
                        case CharType.Emoji:
                            sb.Append(newParagraph.charInfos[j].extendStr);
                            break;
                        default:
                            sb.Append(newParagraph.charInfos[j].charStr);
                            break;
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 替换指定范围内的字符串
        /// </summary>
        /// <param name="replaceContent">替换的内容</param>
        /// <param name="paragraphInfo">段落信息</param>
        /// <param name="selectAnchor">起始位置</param>
        /// <param name="selectFocus">结束位置</param>
        public static void ReplaceText(string replaceContent, List<Paragraph> paragraphInfo, int selectAnchor, int selectFocus)
        {
            if (paragraphInfo == null || paragraphInfo.Count == 0)
            {
                return;
            }
            if (selectAnchor > selectFocus)
            {
                var temp = selectAnchor;
                selectAnchor = selectFocus;
                selectFocus = temp;
            }
            var text = GetText(paragraphInfo);
            // A caret equal to the text length is at the very end, where no character follows it.
            bool isLastCaret = text.Length == selectAnchor;
            // Picks the character whose formatting the new text copies. Normally that is the
            // character at global offset selectAnchor, meaning the first selected one or the one
            // after the caret; at the end it is the last character. With counts 3 and 4 and
            // selection (2,5), caret 3 gives index 2 in the first paragraph. If no character is
            // found, for example when every paragraph is empty, nothing is deleted or inserted.
            var charInfo = GetCaretCharInfo(paragraphInfo, isLastCaret ? selectAnchor : selectAnchor + 1);
            if (charInfo == null)
            {
                return;
            }
            Paragraph paragraph;
            int inParagraphIndex;
            // The paragraph and its list position are captured before the delete, because the
            // delete may remove that paragraph from the list or merge another one into it.
            GetCaretParagraph(paragraphInfo, isLastCaret ? selectAnchor : selectAnchor + 1, out paragraph, out inParagraphIndex);
            var paragraphIndex = paragraphInfo.IndexOf(paragraph);
            DeleteRangeCharInfo(paragraphInfo, selectAnchor, selectFocus);
            {
                int count = replaceContent.Length;
                var charInfos = new List<CharInfo>(count);
                for (int i = 0; i < count; i++)
                {
                    // Each inserted character is a clone of the template with only charStr
                    // replaced, so it inherits that character's formatting, type and hyperlink
                    // data. An empty replaceContent makes the whole call a plain delete.
                    var newCharInfo = charInfo.Clone() as CharInfo;
                    newCharInfo.charStr = replaceContent[i];
                    charInfos.Add(newCharInfo);
                }
                // The insertion position is the template's own index field, plus one when the
                // caret was at the end.
                paragraph.InsertCharInfo(charInfos, isLastCaret ? charInfo.index + 1 : charInfo.index);

                // If the delete took this paragraph out of the list but it now holds inserted
                // text, it is put back at its old position.
                if (!paragraphInfo.Contains(paragraph))
                {
                    if (paragraph.charCount > 0)
                    {
                        paragraphInfo.Insert(paragraphIndex, paragraph);
                    }
                }
            }
            // The insertion can leave a paragraph whose last character is not '\n', so the
            // removal, merge and reindex steps run again.
            RemoveUnUseParagraph(paragraphInfo);
            AutoMergeParagraph(paragraphInfo);
            UpdateAllParagraphIndex(paragraphInfo);
        }

        /// <summary>
        /// 日志输出信息
        /// </summary>
        /// <param name="paragraphInfos">段落列表</param>
        internal static void LogParagraph(List<Paragraph> paragraphInfos)
        {
        }

        /// <summary>
        /// 参数校验
        /// </summary>
        /// <param name="paragraphInfos">段落列表</param>
        /// <param name="startIndex">起始下标</param>
        /// <param name="endIndex">结束下标</param>
        /// <returns></returns>
        static bool IsValid(List<Paragraph> paragraphInfos, ref int startIndex, ref int endIndex)
        {
            // A null list logs a warning and fails the check. Only lower bounds are repaired:
            // negative offsets become 0, while offsets past the text are left for the callers'
            // walks to handle.
            if (paragraphInfos == null)
            {
                Log.LogWarning("paragraphInfos can't null.");
                return false;
            }
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (endIndex < 0)
            {
                endIndex = 0;
            }
            return true;
        }

        /// <summary>
        /// 校验段落是否有效
        /// </summary>
        /// <param name="paragraphInfos">段落段落集合</param>
        /// <returns></returns>
        static bool IsValid(List<Paragraph> paragraphInfos)
        {
            // The null check used by the helpers that take no offsets. A null list logs a warning,
            // and each caller then returns early with its empty, null or false result.
            if (paragraphInfos == null)
            {
                Log.LogWarning("paragraphInfos can't null.");
                return false;
            }
            return true;
        }

    }
}
