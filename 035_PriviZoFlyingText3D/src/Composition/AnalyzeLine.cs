/*
 * Breaks a paragraph's word list into lines, one line per call. Analyze starts at
 * data.lineStartIndex, measures each word through CompositionUtility.WordAnalyzer, and stops when
 * a word overflows or a line feed is reached, leaving data.lineStartIndex at the first word of the
 * next line. Before a word is measured, the English-phrase check can end the line early so a run
 * of IsEnglishWord characters moves to the next line as a whole. On overflow, the head and tail
 * rules pull trailing words back so forbidden characters do not start or end a line. All these
 * helpers rewind the same cursor, shrink the same word list and subtract from the same running
 * lineWidth, so the three must change together. A second pass picks the tallest word for the line
 * height, and the results are packed into a LineInfo.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriviZo.FlyingText3D.Composition
{
    /// <summary>
    /// Input for one Analyze call. Analyze and its helpers write lineStartIndex and
    /// prevEnglishWordStartIndex back into this object, so after a call it holds the position to
    /// continue from.
    /// </summary>
    internal class AnalyzeLineData
    {
        public Attribute attribute;
        public Paragraph paragraph;
        public List<WordInfo> wordInfoList;
        /// <summary>
        /// Left padding of the paragraph's first line, chosen when indexInParagraph is 0;
        /// otherLinePadding serves every later line. Both count against lineMaxWidth.
        /// </summary>
        public float firstLinePadding;
        public float otherLinePadding;
        public int indexInParagraph;        // 当前行在段落内
        public float lineMaxWidth;               // 行最大宽度

        /// <summary>
        /// When true, lineSpacing is used directly as the line height instead of as a multiplier of
        /// the font height.
        /// </summary>
        public bool fixedLineSpacing { get { return paragraph.paragraphExtend.lineSpacingFormat == LineSpacingFormat.FixedValue; } }
        public float lineSpacing { get { return paragraph.lineSpacing; } }
        /// <summary>
        /// Index where the English phrase checked last starts, or -1 when none is pending. While it
        /// is at or past the cursor, the phrase check does nothing, so a phrase just pushed to a
        /// new line is not checked again.
        /// </summary>
        public int prevEnglishWordStartIndex = -1;
        /// <summary>
        /// Cursor into wordInfoList; Analyze advances it past each consumed word and the pull-back
        /// helpers step it back.
        /// </summary>
        public int lineStartIndex = 0;
    }

    /// <summary>
    /// The per-word view handed to the word analyzers: the line fields plus the current word, its
    /// font and the width placed so far.
    /// </summary>
    internal class AnalyzeWordData : AnalyzeLineData
    {
        public WordInfo wordInfo;
        public SharpFontInfo thisFont;
        /// <summary>
        /// Width of the words placed on the line so far, without left padding or hanging overflow;
        /// the word analyzers add a word's width only when it fits.
        /// </summary>
        public float lineWidth;
    }

    internal class AnalyzeLine : IAnalyzeLine
    {
        public LineInfo Analyze(AnalyzeLineData data)
        {
            var warpChar = default(WordInfo);
            var lineWordInfo = new List<WordInfo>();
            // Width of the spaces or the single punctuation mark allowed to hang past the right
            // edge; it is kept out of lineWidth and reported separately.
            var overflowSpaceWidth = 0f;
            var paddingLeft = GetLineleftPadding(data);
            // Count of words accepted onto the line in this call; while it is zero, breaks that
            // would leave the line empty are suppressed.
            var readedWordCount = 0;
            // The starting cursor is kept because data.lineStartIndex moves; the empty-line height
            // fallback reads the word at this index.
            var tempStartIndex = data.lineStartIndex;
            var analyzeData = new AnalyzeWordData();
            Tools.CopyField(data, analyzeData);
            // The font of every word that reaches the measuring step is stored here, including
            // line feeds, so the height pass can look up any placed word without fetching it
            // again.
            var fontCache = new Dictionary<WordInfo, SharpFontInfo>();
            for (; data.lineStartIndex < data.wordInfoList.Count; ++data.lineStartIndex)
            {
                var wordInfo = data.wordInfoList[data.lineStartIndex];
                // NUL and CR characters are skipped entirely: they are never measured, added or
                // counted.
                if ((wordInfo.charType == CharType.Char) &&
                    ((wordInfo.generateCharacter == Ascii.NULL) ||
                     wordInfo.generateCharacter == Ascii.CR)) { continue; }

                var thisFont = FlyingText.GetGenerateFont(wordInfo.generateCharacter, wordInfo.fontFamilyName);
                analyzeData.wordInfo = wordInfo;
                analyzeData.thisFont = thisFont;
                fontCache[wordInfo] = thisFont;

                // 带*章*课程*一起*：当前位置为`*`，需要判断当前行是否放得下剩下的英文段落。放得下就换行。
                var isChangeLine = wordInfo.character == Ascii.LF;
                if (!isChangeLine)
                {
                    // A true result means the phrase starting here does not fit and the line
                    // should end before it. The checks below cancel that break when it would leave
                    // the line empty, or when the line holds just one character forbidden at line
                    // end; the word is then measured as usual.
                    if (ProcessWord(data, analyzeData, lineWordInfo, readedWordCount))
                    {
                        var isBreak = true;

                        // 有字符处于行末
                        if (!ProcessCharNotAtEndOfLine(data, lineWordInfo, analyzeData) && readedWordCount == 0)
                        {
                            isBreak = false;
                        }
                        else if (lineWordInfo.Count == 1)
                        {
                            var word = lineWordInfo[0];
                            if (data.paragraph.isCtrlCHSHeadAndTail &&
                                word.charType == CharType.Char &&
                                Text3DSetting.NotAtEndOfLine.Contains(word.generateCharacter))
                            {
                                isBreak = false;
                            }
                        }

                        if (isBreak) { break; }
                    }
                }

                // rectFont is reset to the font's bounds scaled for this word before measuring,
                // because the word analyzers read it.
                wordInfo.rectFont = default(Rect);
                wordInfo.rectFont.xMin = thisFont.fontXMin * wordInfo.scaleFactor;
                wordInfo.rectFont.xMax = thisFont.fontXMax * wordInfo.scaleFactor;
                wordInfo.rectFont.yMin = thisFont.fontYMin * wordInfo.scaleFactor;
                wordInfo.rectFont.yMax = thisFont.fontYMax * wordInfo.scaleFactor;
                // A true result is handled as overflow. The code below treats the word's width as
                // already being in lineWidth only when the result is false.
                var isOutBound = CompositionUtility.WordAnalyzer.Analyze(analyzeData);

                if (isOutBound || isChangeLine)
                {
                    // A line feed always ends the line and is consumed with it. After other words
                    // it gets zero width, and its width is taken back out of lineWidth if it was
                    // added, so it adds nothing to the line's measure.
                    if (isChangeLine)
                    {
                        warpChar = wordInfo;
                        if (readedWordCount != 0)
                        {
                            if (!isOutBound) { analyzeData.lineWidth -= wordInfo.width; }
                            wordInfo.width = 0;
                        }
                        lineWordInfo.Add(wordInfo);
                        data.lineStartIndex++;
                        break;
                    }

                    // A word too wide for an empty line is placed anyway, with its width added by
                    // hand; otherwise it could never be placed on any line.
                    if (lineWordInfo.Count == 0)
                    {
                        analyzeData.lineWidth += wordInfo.width;
                        lineWordInfo.Add(wordInfo);
                        data.lineStartIndex++;
                        break;
                    }

                    // 空字符直接放在行尾
                    if (CompositionUtility.IsBlankSpace(wordInfo) &&
                        NeighborWordCantPutOnEnd(data.wordInfoList, data.lineStartIndex - 1) == null)
                    {
                        // The space hangs: its width goes to overflowSpaceWidth, not lineWidth,
                        // and the loop goes on, so a run of spaces can all hang. This happens only
                        // when the last non-blank word before it is not forbidden at line end.
                        overflowSpaceWidth += wordInfo.width;
                        ++readedWordCount;
                        lineWordInfo.Add(wordInfo);
                    }
                    // 允许标点溢出
                    else if (data.paragraph.isAllowPunctuationOverflow &&
                             wordInfo.charType == CharType.Char &&
                             FlyingText.IsOverflowOnce(wordInfo.generateCharacter))
                    {
                        // 一行只允许一个标点溢出
                        if (overflowSpaceWidth == 0)
                        {
                            // Only one item may hang per line, and a hanging space also counts,
                            // since both add to overflowSpaceWidth. Under head/tail control, if
                            // the next word is forbidden at line start or is a space, the mark
                            // does not hang and the line breaks before it. If the mark itself is
                            // forbidden at line start, trailing words are pulled back to go down
                            // with it.
                            if (data.paragraph.isCtrlCHSHeadAndTail &&
                                data.lineStartIndex + 1 < data.wordInfoList.Count)
                            {
                                // 溢出字符的下个字符为行首禁止字符，则换行，下个字符个数>1个才处理行首
                                if (IsNotAtHeadOfLineWord(data.wordInfoList[data.lineStartIndex + 1]))
                                {
                                    if (IsNotAtHeadOfLineWord(wordInfo))
                                    {
                                        ProcessCharNotAtHeadOfLine(data, lineWordInfo, analyzeData);
                                    }
                                    break;
                                }
                                // 溢出字符的下个字符为空格，则换行，下个字符个数>1个才处理行首
                                if (data.lineStartIndex + 1 < data.wordInfoList.Count &&
                                    CompositionUtility.IsBlankSpace(data.wordInfoList[data.lineStartIndex + 1]))
                                {
                                    if (IsNotAtHeadOfLineWord(wordInfo))
                                    {
                                        ProcessCharNotAtHeadOfLine(data, lineWordInfo, analyzeData);
                                    }
                                    break;
                                }
                            }

                            // The mark hangs like a space: it is kept out of lineWidth, and the
                            // loop goes on to the next word.
                            overflowSpaceWidth += wordInfo.width;
                            ++readedWordCount;
                            lineWordInfo.Add(wordInfo);
                        }
                        else
                        {
                            // A second mark cannot hang, so the line ends; a mark forbidden at
                            // line start takes trailing words down with it.
                            if (data.paragraph.isCtrlCHSHeadAndTail && IsNotAtHeadOfLineWord(wordInfo))
                            {
                                ProcessCharNotAtHeadOfLine(data, lineWordInfo, analyzeData);
                            }
                            break;
                        }
                    }
                    else
                    {
                        // Ordinary overflow. A word forbidden at line start pulls trailing words
                        // to the next line; otherwise the line ends here after any trailing
                        // end-forbidden word is moved down.
                        if (data.paragraph.isCtrlCHSHeadAndTail && IsNotAtHeadOfLineWord(wordInfo))
                        {
                            ProcessCharNotAtHeadOfLine(data, lineWordInfo, analyzeData);
                            break;
                        }

                        ProcessCharNotAtEndOfLine(data, lineWordInfo, analyzeData);
                        break;
                    }
                }
                else
                {
                    ++readedWordCount;
                    lineWordInfo.Add(wordInfo);
                }
            }

            var lineHeight = 0f;
            WordInfo maxHeightWordInfo = null;
            // A line with no words (every word skipped, or a break before anything was placed)
            // still gets a height, taken from the word at the starting cursor.
            if (lineWordInfo.Count == 0)
            {
                if (data.wordInfoList.Count > 0)
                {
                    var word = data.wordInfoList[Mathf.Max(0, tempStartIndex)];
                    var fontInfo = FlyingText.GetGenerateFont(word.generateCharacter, word.fontFamilyName);
                    lineHeight = data.fixedLineSpacing ? data.lineSpacing : fontInfo.lineHeight * data.lineSpacing * word.scaleFactor;
                    maxHeightWordInfo = word;
                }
            }
            else
            {
                // The line height is the largest CalcLineHeight on the line. A line feed counts
                // only when it is the sole word, so a blank line keeps a height. On ties the
                // earlier word wins.
                for (var i = 0; i < lineWordInfo.Count; ++i)
                {
                    analyzeData.wordInfo = lineWordInfo[i];
                    if (analyzeData.wordInfo.charType == CharType.Char &&
                        analyzeData.wordInfo.character == Ascii.LF)
                    {
                        if (lineWordInfo.Count > 1)
                        {
                            continue;
                        }
                    }

                    // Every word on the line passed through the measuring step, so its font is
                    // already cached.
                    analyzeData.thisFont = fontCache[lineWordInfo[i]];
                    var wordLineHeight = CompositionUtility.WordAnalyzer.CalcLineHeight(analyzeData);
                    if (wordLineHeight > lineHeight)
                    {
                        lineHeight = wordLineHeight;
                        maxHeightWordInfo = analyzeData.wordInfo;
                    }
                }
            }

            // Falls back to the first word when no word gave a positive height.
            if (maxHeightWordInfo == null) { maxHeightWordInfo = lineWordInfo.Count > 0 ? lineWordInfo[0] : null; }

            var info = new LineInfo();
            // Left padding and hanging overflow are not part of width; both are reported in their
            // own fields.
            info.width = analyzeData.lineWidth;
            info.height = lineHeight;
            info.overflowSpaceWidth = overflowSpaceWidth;
            info.warpChar = warpChar;
            info.wordInfos = lineWordInfo;
            info.maxLineHeightChar = maxHeightWordInfo;
            info.lineSpacing = data.paragraph.lineSpacing;
            info.fixedLineSpacing = data.paragraph.paragraphExtend.lineSpacingFormat == LineSpacingFormat.FixedValue;
            info.paddingLeft = paddingLeft;
            return info;
        }

        private bool ProcessWord(
            AnalyzeLineData data, AnalyzeWordData analyzeWordData, List<WordInfo> lineWordInfoList, int readedWordCount)
        {
            // The phrase check runs only when the paragraph does not allow English phrases to
            // break at line end. A true result tells Analyze to end the line before the current
            // word.
            if (!data.paragraph.isBreakEnPhraseInLineEnd)
            {
                if (ProcessEnglishPhrase(data, analyzeWordData, lineWordInfoList, readedWordCount)) { return true; }
            }

            return false;
        }

        // 碰到英文词句，需要判断英文词句在行末能否存下，放不下就换行。
        // 英文词句定义为连续的英文单词，中间包含空格，结尾为可吸附字符。
        private bool ProcessEnglishPhrase(
            AnalyzeLineData data, AnalyzeWordData analyzeWordData, List<WordInfo> lineWordInfoList, int readedWordCount)
        {
            // Inside a phrase that was already checked, this waits for a character IsEnglishWord
            // rejects, then clears the marker. When the marker equals the cursor, neither branch
            // runs. CreateTempLineData sets the marker past its list, so the check also stays off
            // inside the nested measurement.
            if (data.prevEnglishWordStartIndex >= 0 &&
                data.prevEnglishWordStartIndex < data.lineStartIndex)
            {
                if (!FlyingText.IsEnglishWord(analyzeWordData.wordInfo.generateCharacter))
                {
                    data.prevEnglishWordStartIndex = -1;
                }
            }
            else if (data.prevEnglishWordStartIndex < 0 &&
                     !data.attribute.isInfinityLineWidth &&
                     analyzeWordData.wordInfo.charType == CharType.Char)
            {
                var width = 0f;
                List<WordInfo> wordInfos;
                if (GetEnglishPhraseWidth(data, out wordInfos, out width))
                {
                    // Example: lineWidth 70, padding 0 and a phrase measuring 40 give 110, above a
                    // lineMaxWidth of 100. The line breaks before the phrase, unless the phrase's
                    // last character may hang and removing its width brings the total back within
                    // 100.
                    var totalWidth = analyzeWordData.lineWidth + GetLineleftPadding(data) + width;
                    if (totalWidth > data.lineMaxWidth)
                    {
                        // 碰到英文词句，需要判断英文词句在行末能否存下，放不下就换行。
                        var isChange = true;
                        var lastWord = wordInfos[wordInfos.Count - 1];
                        if (lastWord.charType == CharType.Char &&
                            FlyingText.IsOverflowOnce(lastWord.generateCharacter))
                        {
                            var tempData = CreateTempLineData(data, new List<WordInfo> { lastWord });
                            var tempInfo = CompositionUtility.LineAnalyzer.Analyze(tempData);
                            if (tempInfo != null && totalWidth - tempInfo.width <= data.lineMaxWidth)
                            {
                                isChange = false;
                            }
                        }

                        if (isChange)
                        {
                            // The phrase start is marked so the next line does not check it again.
                            data.prevEnglishWordStartIndex = data.lineStartIndex;
                            // If the phrase starts with a character IsPhraseAdsorbent accepts, the
                            // word before it goes down too, unless that word is a hyphen or a
                            // space. The cursor steps back one, and the last line word is removed
                            // along with its width.
                            if (readedWordCount > 0 &&
                                FlyingText.IsPhraseAdsorbent(analyzeWordData.wordInfo.generateCharacter) &&
                                data.wordInfoList[data.lineStartIndex - 1].generateCharacter != '-' &&
                                data.wordInfoList[data.lineStartIndex - 1].generateCharacter != Ascii.SP)
                            {
                                data.lineStartIndex--;
                                analyzeWordData.lineWidth -= data.wordInfoList[data.lineStartIndex].width;
                                lineWordInfoList.RemoveAt(lineWordInfoList.Count - 1);
                            }

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool GetEnglishPhraseWidth(AnalyzeLineData data, out List<WordInfo> wordInfos, out float englishWidth)
        {
            wordInfos = null;
            englishWidth = 0f;
            // Collects the consecutive Char words from the cursor that IsEnglishWord accepts. If
            // there are at least two, it measures them as one line on a temporary copy with
            // unlimited width. It returns false for a run of zero or one, a cursor out of range,
            // or no LineInfo, and wordInfos may then be an empty list.
            if (data.wordInfoList == null) { return false; }

            var wordIndex = data.lineStartIndex;
            if (wordIndex >= 0 &&
                wordIndex < data.wordInfoList.Count)
            {
                wordInfos = new List<WordInfo>();
                while (wordIndex < data.wordInfoList.Count)
                {
                    if (data.wordInfoList[wordIndex].charType == CharType.Char &&
                        FlyingText.IsEnglishWord(data.wordInfoList[wordIndex].generateCharacter))
                    {
                        wordInfos.Add(data.wordInfoList[wordIndex]);
                    }
                    else { break; }

                    ++wordIndex;
                }

                if (wordInfos.Count > 1)
                {
                    var tempData = CreateTempLineData(data, wordInfos);
                    var info = CompositionUtility.LineAnalyzer.Analyze(tempData);
                    if (info != null)
                    {
                        englishWidth = info.width;
                        return true;
                    }
                }
            }

            return false;
        }

        // 将影响行首的字符移到下一行-倒数第一个非单词和空格：能影响，你多金啊？，数传机：1个逗号需要处理
        private bool ProcessCharNotAtHeadOfLine(AnalyzeLineData data, List<WordInfo> lineWordInfoList, AnalyzeWordData analyzeWordData)
        {
            // Scans the line from the end for a point where the tail can be split off and sent
            // down with a word that may not start a line. IsEnglishWord characters are passed over
            // so they move as a unit, and trailing spaces set bSpace. The first other Char stops
            // the scan. If it is itself forbidden at line start, nothing moves. Otherwise the
            // words after it move, and it moves as well when it is the only word in that tail or
            // only spaces follow it. A non-Char word moves along with everything after it.
            var bSpace = false;
            var ignoreCount = lineWordInfoList.Count;
            for (int i = lineWordInfoList.Count - 1; i >= 0; --i)
            {
                var word = lineWordInfoList[i];
                if (word.charType == CharType.Char)
                {
                    // 如果是单词, 且bSpace=true(空格放到下一行了)就需要删除空格之后的整个单词，放到下一行
                    // 如果是单词, 且bSpace=false(空格还在上一行)就不用处理
                    if (FlyingText.IsEnglishWord(word.generateCharacter))
                    {
                        bSpace = false;
                    }
                    else if ((bSpace || i + 1 == lineWordInfoList.Count) && CompositionUtility.IsBlankSpace(word))
                    {
                        bSpace = true;
                    }
                    else
                    {
                        // Example: for a line ending A B C, where B and C are English characters
                        // and A is a plain character allowed at line start, ignoreCount becomes 3,
                        // then 2. B and C move down and A stays. A lone trailing plain character
                        // moves by itself.
                        if (!IsNotAtHeadOfLineWord(word))
                        {
                            ignoreCount = lineWordInfoList.Count - i;
                            if (ignoreCount > 1 && !bSpace) { --ignoreCount; } // 移出若干字符之后还剩空格
                        }

                        break;
                    }
                }
                else
                {
                    // 基础符合，formula，emoji等特殊字符。等同于8与`：`一样被移到下一行
                    ignoreCount = lineWordInfoList.Count - i;
                    break;
                }
            }

            if (lineWordInfoList.Count - ignoreCount > 0)
            {
                // The tail is removed from the end one word at a time; each step moves the cursor
                // back and subtracts that width, keeping the list, cursor and lineWidth in step. A
                // result of false means nothing was removed.
                for (int i = lineWordInfoList.Count - ignoreCount, ii = lineWordInfoList.Count - 1; i <= ii; --ii)
                {
                    data.lineStartIndex--;
                    analyzeWordData.lineWidth -= lineWordInfoList[ii].width;
                    lineWordInfoList.RemoveAt(ii);
                }

                return true;
            }

            return false;
        }

        // 单词尾巴为禁止行末标点，则将词将单词移到下一行
        private bool ProcessCharNotAtEndOfLine(AnalyzeLineData data, List<WordInfo> lineWordInfoList, AnalyzeWordData analyzeWordData)
        {
            if (data.paragraph.isCtrlCHSHeadAndTail)
            {
                // The last non-blank word is found; if it is forbidden at line end, it and any
                // spaces after it go to the next line. At index 0 nothing is removed, so the line
                // is never emptied, yet true is still returned.
                var neighborWord = NeighborWordCantPutOnEnd(lineWordInfoList, lineWordInfoList.Count - 1);
                if (neighborWord != null)
                {
                    if (neighborWord.charType == CharType.Char &&
                        Text3DSetting.NotAtEndOfLine.Contains(neighborWord.generateCharacter))
                    {
                        var firstWordIndex = lineWordInfoList.IndexOf(neighborWord);
                        if (firstWordIndex > 0)
                        {
                            for (int i = lineWordInfoList.Count - 1; i >= firstWordIndex; --i)
                            {
                                data.lineStartIndex--;
                                analyzeWordData.lineWidth -= lineWordInfoList[i].width;
                                lineWordInfoList.RemoveAt(i);
                            }
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        private AnalyzeLineData CreateTempLineData(AnalyzeLineData data, List<WordInfo> words)
        {
            // Copy used to measure a list of words on its own: no padding, cursor 0, and
            // lineMaxWidth float.MaxValue so the limit does not cut the line. Setting
            // prevEnglishWordStartIndex to words.Count keeps the phrase check from starting
            // another measurement inside this one.
            var tempData = new AnalyzeLineData();
            Tools.CopyField(data, tempData);
            tempData.wordInfoList = words;
            tempData.firstLinePadding = 0f;
            tempData.otherLinePadding = 0f;
            tempData.lineStartIndex = 0;
            tempData.prevEnglishWordStartIndex = words.Count;
            tempData.lineMaxWidth = float.MaxValue;
            return tempData;
        }

        private float GetLineleftPadding(AnalyzeLineData data)
        {
            // Must agree with AnalyzeWord.GetLineLeftPadding, because the phrase total here and
            // the word analyzers' limit both account for this padding.
            if (data.indexInParagraph == 0) { return data.firstLinePadding; }
            else { return data.otherLinePadding; }
        }

        private WordInfo NeighborWordCantPutOnEnd(List<WordInfo> wordInfos, int index)
        {
            // Walks back from index over blank words. It returns the first non-blank one if that
            // word is forbidden at line end, and null otherwise, including when index is negative
            // or only blanks lie before it.
            while (index >= 0)
            {
                WordInfo wordInfo = wordInfos[index];
                if (!CompositionUtility.IsBlankSpace(wordInfo))
                {
                    if (wordInfo.charType == CharType.Char &&
                        Text3DSetting.NotAtEndOfLine.Contains(wordInfo.generateCharacter))
                    {
                        return wordInfo;
                    }

                    return null;
                }

                index -= 1;
            }

            return null;
        }

        private bool IsNotAtHeadOfLineWord(WordInfo wordInfo)
        {
            // Only Char words can be forbidden at line start; formulas and emoji never are.
            return wordInfo.charType == CharType.Char && Text3DSetting.NotAtHeadOfLine.Contains(wordInfo.generateCharacter);
        }
    }
}
