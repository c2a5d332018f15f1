/*
 * Turns a text attribute into laid-out lines. Analyze runs in a fixed order. First,
 * AssembleParagraphs builds paragraphs from the raw text when none exist. Next, ReadWordAttribute
 * makes one WordInfo per remaining character, with its glyph and scale. Each paragraph's slice of
 * those words is then cut into lines by the shared line analyzer, using left padding derived from
 * the paragraph's number width and indent. The lines are appended to attribute.lineInfos and given
 * a common maximum width. Finally, SetJustify works out each line's free space and word spacing,
 * plus attribute-wide overflow totals.
 */
namespace PriviZo.FlyingText3D.Composition
{
    using UnityEngine;
    using System.Collections.Generic;

    using System.Linq;

    internal class AnalyzeParagraph : IAnalyzeParagraph
    {
        #region IAnalyzeParagraph members
        /// <summary>
        /// 문장(Text)을 분석하여 캐릭터(Character) 단위로 구한다
        /// </summary>
        public void Analyze(ref Attribute attribute)
        {
            AssembleParagraphs(ref attribute);

            // Words come out paragraph by paragraph in order, so the loop below slices them with a
            // running offset.
            List<WordInfo> temp = ReadWordAttribute(ref attribute);

            float lineMaxWidth = CompositionUtility.GetLineMaxWidth(attribute);

            int wordCount = 0;
            float lineWidthMax = float.MinValue;
            for(int a = 0; a < attribute.paragraphInfo.Count; a++)
            {
                Paragraph paragraph = attribute.paragraphInfo[a];
                paragraph.index = a;

                // Relies on paragraph.charCount matching the number of words made for this
                // paragraph; GetRange throws if the slice runs past the list.
                List<WordInfo> paragraphWordInfoList = temp.GetRange(wordCount, paragraph.charCount);
                List<LineInfo> paragraphLineList = new List<LineInfo>();

                float textNumberWidth = CalcTextNumberWidth(attribute, paragraph, paragraphWordInfoList);
                float firstLinePadding, otherLinePadding;
                CalcIndent(paragraph, textNumberWidth, out firstLinePadding, out otherLinePadding);

                AnalyzeLineData analyzeLineData = new AnalyzeLineData
                {
                    attribute = attribute,
                    paragraph = paragraph,

                    wordInfoList = paragraphWordInfoList,

                    firstLinePadding = firstLinePadding,
                    otherLinePadding = otherLinePadding,

                    indexInParagraph = 0,

                    lineMaxWidth = lineMaxWidth,
                    prevEnglishWordStartIndex = -1,
                    lineStartIndex = 0
                };

                // Adds this paragraph's lines, with number and spacing data, to paragraphLineList.
                AnalyzeLineOfParagraph(paragraph, paragraphLineList, analyzeLineData, textNumberWidth);

                attribute.lineInfos.AddRange(paragraphLineList);

                wordCount += paragraph.charCount;
            }

            // Widest line including its left padding. It stays float.MinValue when there are no
            // lines.
            lineWidthMax = float.MinValue;
            for(int i = 0; i < attribute.lineInfos.Count; i++)
            {
                if(attribute.lineInfos[i].width + attribute.lineInfos[i].paddingLeft > lineWidthMax)
                {
                    lineWidthMax = attribute.lineInfos[i].width + attribute.lineInfos[i].paddingLeft;
                }
            }

            // max line width setting
            if(attribute.isInfinityLineWidth == true)
            {
                // With unlimited width every line shares one maximum: the widest line if it beats
                // the minimum size less padding on the layout axis, else lineMaxWidth. Example:
                // minSize.x 200 and padding 20 give 180. A widest line of 250 sets 250, and one of
                // 150 sets lineMaxWidth.
                float min = FlyingText.IsVertical(attribute.textDirection) ? attribute.minSize.y - attribute.padding.Vertical : attribute.minSize.x - attribute.padding.Horizontal;
                if(lineWidthMax > min)
                {
                    min = lineWidthMax;
                }
                else
                {
                    min = lineMaxWidth;
                }

                for(int a = 0; a < attribute.lineInfos.Count; a++)
                {
                    attribute.lineInfos[a].lineMaxWidth = min;
                }
            }
            else
            {
                for(int a = 0; a < attribute.lineInfos.Count; a++)
                {
                    attribute.lineInfos[a].lineMaxWidth = lineMaxWidth;
                }
            }

            // Runs last because justification measures each line against lineMaxWidth.
            SetJustify(ref attribute);
        }

        private void AssembleParagraphs(ref Attribute attribute)
        {
            // Existing paragraphs are kept. Only a missing or empty list is rebuilt from
            // attribute.text.
            if(attribute.paragraphInfo == null || attribute.paragraphInfo.Count == 0)
            {
                attribute.paragraphInfo = new List<Paragraph>();

                List<CharInfo> temp = AnalysisUtility.ParseText(CmdRichText.DeEncodeUserTag(attribute.text), attribute.richInfo);
                for(int i = 0; i < temp.Count; i++)
                {
                    // Each character gets its own clone of the attribute's rich info instead of a
                    // shared reference.
                    temp[i].richInfo = (RichInfo)attribute.richInfo.Clone();
                }
                List<List<CharInfo>> paragraphs = ParagraphHelper.SplitParagraph(temp);

                for(int i = 0; i < paragraphs.Count; i++)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.index = i;
                    // New paragraphs copy justify, line spacing and number type from the
                    // attribute-level settings.
                    paragraph.paragraphExtend.justify = attribute.paragraphExtend.justify;
                    paragraph.paragraphExtend.lineSpacing = attribute.paragraphExtend.lineSpacing;

                    paragraph.textNumberInfo.NumberType = attribute.paragraphExtend.numberType;

                    paragraph.InsertCharInfo(paragraphs[i], 0);

                    attribute.paragraphInfo.Add(paragraph);
                }
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Numbers words globally across paragraphs. It also removes null, '\0' and '\r' entries
        /// from the paragraphs' char lists.
        /// </summary>
        private List<WordInfo> ReadWordAttribute(ref Attribute attribute)
        {
            bool isClockwise90 = Tools.IsClockwise90(attribute);

            List<WordInfo> wordInfoList = new List<WordInfo>(attribute.text.Length);

            int wordCount = 0;
            for(int a = 0; a < attribute.paragraphInfo.Count; a++)
            {
                Paragraph paragraph = attribute.paragraphInfo[a];
                // No increment here: a removal shifts the next entry into index b, so b advances
                // only when a word is kept.
                for(int b = 0; b < paragraph.charInfos.Count; )
                {
                    CharInfo characterInfo = paragraph.charInfos[b];

                    if(characterInfo == null || (characterInfo.charType == CharType.Char && (characterInfo.charStr== '\0' || characterInfo.charStr == '\r')))
                    {
                        paragraph.charInfos.RemoveAt(b);
                        continue;
                    }
                    WordInfo wordInfo = new WordInfo();
                    wordInfo.index = wordCount;
                    wordInfo.charInfo = characterInfo;
                    wordInfo.rectFont = new Rect();

                    // generateCharacter and generateSize are what gets rendered. The substitutions
                    // below change only these, while character and size keep the source values.
                    wordInfo.generateCharacter = wordInfo.character;
                    wordInfo.generateSize = wordInfo.size;


                    if(wordInfo.charType == CharType.Char && wordInfo.character == '\n')
                    {
                        wordInfo.generateCharacter = ' '; // 포함된 글자가 아니면 실제로 생성되는 글자를 공백으로 대치
                    }

                    // Private-use characters U+F000 to U+F7FF are shifted down by 0xF000 when the
                    // chosen font has no unicodeCharsets; for example, U+F041 becomes U+0041.
                    if(wordInfo.generateCharacter >= '\uF000' && wordInfo.generateCharacter <= '\uF7FF')
                    {
                        var font = FlyingText.GetGenerateFont(wordInfo.generateCharacter, wordInfo.fontFamilyName);
                        if(font.unicodeCharsets == null)
                        {
                            // It's windows font
                            wordInfo.generateCharacter = (char)(wordInfo.generateCharacter - '\uF000');
                        }
                    }

                    // Only ASCII a to z are raised, by subtracting 32 ('a' 97 becomes 'A' 65).
                    // Small capitals also shrink to 0.8 of the size (20 becomes 16); letters
                    // already upper case keep their size.
                    if(wordInfo.charInfo.capital || wordInfo.charInfo.smallCapital)
                    {
                        if( wordInfo.generateCharacter >= 'a' && wordInfo.generateCharacter <= 'z' )
                        {
                            wordInfo.generateCharacter = (char)((int)wordInfo.generateCharacter - 32 );

                            if( wordInfo.charInfo.smallCapital)
                            {
                                wordInfo.generateSize *= 0.8f;
                            }
                        }
                    }

                    wordInfo.isClockwise90 = isClockwise90;

                    SharpFontInfo thisFont;
                    SharpFontGlyph glyphData;
                    // A failed lookup leaves glyphData and generateFontName unset. thisFont is
                    // still assigned, so the scale below is computed either way.
                    if(GetGlyphData(wordInfo, attribute.resolution, out thisFont, out glyphData))
                    {
                        wordInfo.glyphData = glyphData.meshInfo;
                        wordInfo.generateFontName = thisFont.fullName;
                    }

                    wordInfo.baseScale = 1f / thisFont.unitsPerEM;

                    // Font units to text units. Example: unitsPerEM 2048 and generateSize 16 give
                    // 16 / 2048 = 0.0078125.
                    wordInfo.scaleFactor = wordInfo.baseScale * wordInfo.generateSize;

                    wordInfoList.Add(wordInfo);

                    EmojiUtility.CheckEmojiChar(paragraph.charInfos, b);

                    // Formula and emoji words take the font-wide bounds. scaleFactor /
                    // generateSize equals baseScale, so these are font extents in em units
                    // whatever the size: fontXMin -200 with unitsPerEM 1000 gives -0.2.
                    if (characterInfo.charType == CharType.Formula || characterInfo.charType == CharType.Emoji)
                    {
                        // HACk: Width and X size
                        wordInfo.glyphData.horiXMin = wordInfo.scaleFactor * thisFont.fontXMin / wordInfo.generateSize;
                        wordInfo.glyphData.horiXMax = wordInfo.scaleFactor * thisFont.fontXMax / wordInfo.generateSize;
                        wordInfo.glyphData.horiYMin = wordInfo.scaleFactor * thisFont.fontYMin / wordInfo.generateSize;
                        wordInfo.glyphData.horiYMax = wordInfo.scaleFactor * thisFont.fontYMax / wordInfo.generateSize;
                    }

                    wordCount++;
                    b++;
                }
            }

            return wordInfoList;
        }
        #endregion

        #region Other methods
        private bool GetGlyphData(WordInfo wordInfo, int resolution, out SharpFontInfo thisFont, out SharpFontGlyph glyphData)
        {
            return GetGlyphData(resolution, wordInfo.fontFamilyName, wordInfo.generateCharacter, wordInfo, out thisFont, out glyphData);
        }

        /// <summary>
        /// True only when the font builds the glyph and the stored glyph is not empty at this
        /// resolution. On false, glyphData is null if building failed, but holds the stored glyph
        /// if it has no vertices.
        /// </summary>
        private bool GetGlyphData(int resolution, string fontFamilyName, char character, WordInfo wordInfo, out SharpFontInfo thisFont, out SharpFontGlyph glyphData)
        {
            thisFont = FlyingText.GetGenerateFont(character, fontFamilyName);
            glyphData = null;

            if (thisFont.SetGlyphMeshData(character, resolution, wordInfo))
            {
                glyphData = thisFont.glyphs[character];

                if(glyphData.resolution == resolution && glyphData.verticeCount == 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Paragraph
        /// <summary>
        /// Space the paragraph number takes on the run axis, or 0 with no number or no words. Uses
        /// the number's own font or else the first word's, sized by NumberHeight. Characters whose
        /// glyph fails add nothing, and directions not listed give 0.
        /// </summary>
        private float CalcTextNumberWidth(Attribute attribute, Paragraph paragraph, List<WordInfo> paragraphWordList)
        {
            float width = 0f;

            if(paragraph.textNumberInfo.NumberType != TextNumberType.None && paragraphWordList.Count > 0)
            {
                string numberString = TextNumber.GetTextNumberString(paragraph.textNumberInfo);

                WordInfo wordInfo = paragraphWordList[0];

                string fontName = string.IsNullOrEmpty(paragraph.textNumberInfo.FontName) ? wordInfo.fontFamilyName : paragraph.textNumberInfo.FontName;
                float wordSpacing = wordInfo.characterSpacing;

                switch (attribute.textDirection)
                {
                    // Steps by glyph advance. Example: advances 600 and 250 in a 1000-unit font,
                    // size 20, NumberHeight 1, spacing 2 give 12 + 2 + 5 + 2 = 21.
                    case TextDirection.Horizontal:
                        {
                            for(int i = 0; i < numberString.Length; i++)
                            {
                                SharpFontInfo thisFont;
                                SharpFontGlyph glyphData;

                                if(GetGlyphData(attribute.resolution, fontName, numberString[i], wordInfo, out thisFont, out glyphData))
                                {
                                    float baseScale = 1f / thisFont.unitsPerEM;
                                    float scaleFactor = baseScale * wordInfo.generateSize * paragraph.textNumberInfo.NumberHeight;

                                    width += glyphData.advanceX * scaleFactor + wordSpacing;
                                }
                            }
                        }
                        break;
                    // Upright vertical text steps by line height. Clockwise-rotated layouts, and
                    // characters turned in vertical text, step by their advance instead.
                    case TextDirection.Vertical:
                        {
                            bool isClockwise90 = Tools.IsClockwise90(attribute);
                            for(int i = 0; i < numberString.Length; i++)
                            {
                                SharpFontInfo thisFont;
                                SharpFontGlyph glyphData;
                                if(GetGlyphData(attribute.resolution, fontName, numberString[i], wordInfo, out thisFont, out glyphData))
                                {
                                    float baseScale = 1f / thisFont.unitsPerEM;
                                    float scaleFactor = baseScale * wordInfo.generateSize * paragraph.textNumberInfo.NumberHeight;
                                    float lineSpacing = thisFont.lineHeight * scaleFactor + wordSpacing;

                                    if(isClockwise90 || FlyingText.IsRoateInVertical(numberString[i]))
                                    {
                                        lineSpacing = glyphData.advanceX * scaleFactor + wordSpacing;
                                    }
                                    width += lineSpacing;
                                }
                            }
                        }
                        break;
                    case TextDirection.Rotate90:
                    case TextDirection.Rotate270:
                        {
                            for(int i = 0; i < numberString.Length; i++)
                            {
                                SharpFontInfo thisFont;
                                SharpFontGlyph glyphData;
                                if(GetGlyphData(attribute.resolution, fontName, numberString[i], wordInfo, out thisFont, out glyphData))
                                {
                                    float baseScale = 1f / thisFont.unitsPerEM;
                                    float scaleFactor = baseScale * wordInfo.generateSize * paragraph.textNumberInfo.NumberHeight;

                                    width += glyphData.advanceX * scaleFactor + wordSpacing;
                                }
                            }
                        }
                        break;
                    case TextDirection.Accumulation:
                        { 
                            for(int i = 0; i < numberString.Length; i++)
                            {
                                SharpFontInfo thisFont;
                                SharpFontGlyph glyphData;
                                if(GetGlyphData(attribute.resolution, fontName, numberString[i], wordInfo, out thisFont, out glyphData))
                                {
                                    float baseScale = 1f / thisFont.unitsPerEM;
                                    float scaleFactor = baseScale * wordInfo.generateSize * paragraph.textNumberInfo.NumberHeight;
                                    // Accumulation steps by 1.25 times the line height per
                                    // character.
                                    width += thisFont.lineHeight * scaleFactor * 1.25f + wordSpacing;
                                }
                            }
                        }
                        break;
                }
            }
            return width;
        }

        /// <summary>
        /// Both paddings start at paddingLeft. FirstLineIndent adds the larger of number width and
        /// measurementsValue to the first line: 10, 21 and 15 give 31 and 10. HangingIndent with no
        /// number pulls the first line out by measurementsValue, not below 0 (10 - 15 gives 0).
        /// With a number, the first line takes that larger value, raised to a positive paddingLeft
        /// if bigger. Otherwise the number width is added to the first line.
        /// </summary>
        private void CalcIndent(Paragraph paragraph, float textNumberWidth, out float firstLinePadding, out float otherLinePadding)
        {
            otherLinePadding = paragraph.paragraphExtend.paddingLeft;
            firstLinePadding = otherLinePadding;

            if(paragraph.paragraphExtend.specialFormatType == SpecialFormat.FirstLineIndent)
            {
                firstLinePadding += (textNumberWidth > paragraph.paragraphExtend.measurementsValue ? textNumberWidth : paragraph.paragraphExtend.measurementsValue);
                otherLinePadding = paragraph.paragraphExtend.paddingLeft;
            }
            else if(paragraph.paragraphExtend.specialFormatType == SpecialFormat.HangingIndent)
            {
                if(paragraph.textNumberInfo.NumberType == TextNumberType.None)
                {
                    firstLinePadding = paragraph.paragraphExtend.paddingLeft - paragraph.paragraphExtend.measurementsValue;
                    if(firstLinePadding < 0)
                    {
                        firstLinePadding = 0;
                    }
                    otherLinePadding = paragraph.paragraphExtend.paddingLeft;
                }
                else
                {
                    firstLinePadding = (textNumberWidth > paragraph.paragraphExtend.measurementsValue ? textNumberWidth : paragraph.paragraphExtend.measurementsValue);
                    if(paragraph.paragraphExtend.paddingLeft > 0 && otherLinePadding > firstLinePadding)
                    {
                        firstLinePadding = otherLinePadding;
                    }
                }
            }
            else
            {
                firstLinePadding += textNumberWidth;
            }
        }
        #endregion

        #region Line
        private void AnalyzeLineOfParagraph(Paragraph paragraph, List<LineInfo> paragraphLineList, AnalyzeLineData analyzeLineData, float textNumberWidth)
        {
            // The analyzer updates analyzeLineData, and the loop ends only when lineStartIndex
            // reaches the word count, so each call must advance it. The body runs at least once
            // even for an empty paragraph. Null or empty lines are dropped but still advance
            // indexInParagraph.
            while (true)
            {
                LineInfo lineInfo = CompositionUtility.LineAnalyzer.Analyze(analyzeLineData);

                if(lineInfo != null && lineInfo.wordInfos.Count > 0)
                {
                    lineInfo.justify = paragraph.paragraphExtend.justify;

                    lineInfo.paragraphIndex = paragraph.index;

                    paragraphLineList.Add(lineInfo);
                }

                analyzeLineData.indexInParagraph++;
                if (analyzeLineData.lineStartIndex >= analyzeLineData.wordInfoList.Count)
                    break;
            }

            // Only the first line shows the number, and only if IsShowNumber is set; every other
            // line is marked None.
            if(paragraph.textNumberInfo.NumberType != TextNumberType.None) // 문단 번호가 있다면
            {
                string numberString = TextNumber.GetTextNumberString(paragraph.textNumberInfo);

                for(int i= 0; i < paragraphLineList.Count; i++)
                {
                    if(i == 0 && paragraph.textNumberInfo.IsShowNumber == true) // 첫 번째 line이고 문단 번호를 보여주도록 설정되어 있다면
                    {
                        paragraphLineList[i].numberType = paragraph.textNumberInfo.NumberType;
                        paragraphLineList[i].textNumberStr = numberString;
                        paragraphLineList[i].textNumberWidth = textNumberWidth;

                        paragraphLineList[i].isProjectNumber = paragraph.textNumberInfo.IsProjectNumberFunc();
                        paragraphLineList[i].numberHeight = paragraph.textNumberInfo.NumberHeight;
                        paragraphLineList[i].numberColor = paragraph.textNumberInfo.Color;
                        paragraphLineList[i].numberFontName = paragraph.textNumberInfo.FontName;
                    }
                    else
                    {
                        paragraphLineList[i].numberType = TextNumberType.None;
                    }
                }
            }

            // Space before goes on the first line of every paragraph but the first, and space
            // after on the last line of every paragraph but the last. Each is added to height and
            // also kept as top or bottom padding.
            if(paragraph.paragraphExtend.beforeParagraphLineSpacing > 0) // 문단 이전에 사용자 정의 간격을 넣는다
            {
                if(paragraph.index != 0)
                {
                    if(paragraphLineList.Count > 0)
                    {
                        paragraphLineList[0].height += paragraph.paragraphExtend.beforeParagraphLineSpacing;
                        paragraphLineList[0].paddingTop = paragraph.paragraphExtend.beforeParagraphLineSpacing;
                    }
                }
            }

            if(paragraph.paragraphExtend.afterParagraphLineSpacing > 0) // 문단 이후에 사용자 정의 간격을 넣는다
            {
                if(paragraph.index != analyzeLineData.attribute.paragraphInfo.Count - 1)
                {
                    if(paragraphLineList.Count > 0)
                    {
                        paragraphLineList[paragraphLineList.Count - 1].height += paragraph.paragraphExtend.afterParagraphLineSpacing;
                        paragraphLineList[paragraphLineList.Count - 1].paddingBottom = paragraph.paragraphExtend.afterParagraphLineSpacing;
                    }
                }
            }
        }
        #endregion

        #region Justify
        private void SetJustify(ref Attribute attribute)
        {
            // Word가 Line의 마지막에서 Line 폭보다 넘쳤을때를 감지하기 위해서 Blank(space)를 제외한 Word가 시작하는 위치부터의 Word 폭을 구한다
            for(int i = 0; i < attribute.lineInfos.Count; i++)
            {
                LineInfo lineInfo = attribute.lineInfos[i];
                if(lineInfo.wordInfos.Count > 0)
                {
                    // By default every word counts. With finite width, the scan from the end skips
                    // '\n', sums trailing blanks and stops at the last visible word. For two
                    // letters followed by spaces of 5 and 5, the trailing width is 10 less
                    // overflowSpaceWidth and the index is 2. An all-blank line keeps the default
                    // index.
                    lineInfo.lineEndCantGenerateWordIndex = lineInfo.wordInfos.Count;

                    if(!attribute.isInfinityLineWidth)
                    {
                        float width = 0f;
                        for(int j = lineInfo.wordInfos.Count - 1; j >= 0; j--)
                        {
                            if(lineInfo.wordInfos[j].character == '\n')
                                continue;

                            if(CompositionUtility.IsBlankSpace(lineInfo.wordInfos[j]))
                            {
                                width += lineInfo.wordInfos[j].width;
                            }
                            else
                            {
                                lineInfo.lineEndCantGenereateWordWidth = width - lineInfo.overflowSpaceWidth; // NOTE: wordspacing여백으로 인해 적용이 되지 않는 경우 (마지막 글자 출력안할 시 간혹 글자 2개 이상이 출력되지 않는 문제가 있어 넣음)

                                lineInfo.lineEndCantGenerateWordIndex = j + 1;
                                break;
                            }
                        }
                    }
                }
            }

            // Attribute-wide totals are reset here and raised line by line in
            // SetLineInfoByJustify.
            attribute.lineLeftExtend = 0;
            attribute.lineMaxOverflowSpace = 0;

            for(int i = 0; i < attribute.lineInfos.Count; i++)
            {
                // nextLine is just the following entry in lineInfos, possibly from another
                // paragraph, and null for the last line.
                SetLineInfoByJustify(ref attribute, attribute.lineInfos[i], (i + 1 < attribute.lineInfos.Count) ? attribute.lineInfos[i + 1] : null );
            }
        }

        /// <summary>
        /// Splits a line's free space into left and right empty space or word spacing. Available
        /// width is lineMaxWidth less left padding. With unlimited width and no auto border, it is
        /// the text box size on the layout axis less padding and left padding. Trailing blanks are
        /// excluded from the measured width and count.
        /// </summary>
        private void SetLineInfoByJustify(ref Attribute attribute, LineInfo lineInfo, LineInfo nextLine)
        {
            float width = lineInfo.lineMaxWidth - lineInfo.paddingLeft;
            if(attribute.isInfinityLineWidth == true && attribute.isAutoAdjustBorder == false)
            {
                if(FlyingText.IsVertical(attribute.textDirection))
                {
                    width = attribute.textHeight - attribute.padding.Vertical - lineInfo.paddingLeft;
                }
                else
                {
                    width = attribute.textWidth - attribute.padding.Horizontal - lineInfo.paddingLeft;
                }
            }

            var lineCalcWidth = lineInfo.width - lineInfo.lineEndCantGenereateWordWidth;
            var lineCalcCount = lineInfo.lineEndCantGenerateWordIndex;

            // For width 100 and measured width 70: Left leaves 30 on the right, Right leaves 30 on
            // the left, and Center leaves 15 on each side.
            if(lineInfo.justify == Justify.Left)
            {
                lineInfo.lineLeftEmpty = 0;
                lineInfo.lineRightEmpty = width - lineCalcWidth;
            }
            else if(lineInfo.justify == Justify.Right)
            {
                lineInfo.lineLeftEmpty = width - lineCalcWidth;
                lineInfo.lineRightEmpty = 0;
            }
            else if(lineInfo.justify == Justify.Center)
            {
                var center = (width - lineCalcWidth) * 0.5f;

                lineInfo.lineRightEmpty = lineInfo.lineLeftEmpty = center;
            }
            else if(lineInfo.justify == Justify.Stretch)
            {
                // Spreads the slack over the gaps between counted words, so 4 words give (100 -
                // 70) / 3 = 10, and the line reports at least the full width. A single word is
                // centred instead. An overfull line's negative spacing is clamped to 0.
                if (lineCalcCount > 1)
                {
                    lineInfo.wordSpacing = (width - lineCalcWidth) / (lineCalcCount - 1);

                    lineInfo.width = Mathf.Max(lineInfo.width, width);
                    lineInfo.lineLeftEmpty = 0;
                    lineInfo.lineRightEmpty = 0;
                }
                else
                {
                    lineInfo.wordSpacing = (width - lineCalcWidth) * 0.5f;
                    lineInfo.lineRightEmpty = lineInfo.lineLeftEmpty = (width - lineCalcWidth) * 0.5f;
                }

                if (lineInfo.wordSpacing < 0)
                {
                    lineInfo.wordSpacing = 0;
                }
            }
            else if(lineInfo.justify == Justify.Block)
            {
                // Laid out like Left unless the line plus the next line's first word would not
                // fit; then a line of two or more words is stretched as above. The last line has
                // no next word, so it stretches only when it alone fills the width.
                float nextLineFirstWordWidth = 0f;
                if (nextLine != null && nextLine.wordInfos.Count > 0)
                    nextLineFirstWordWidth = nextLine.wordInfos[0].width;

                lineInfo.lineLeftEmpty = 0;
                lineInfo.lineRightEmpty = width - lineCalcWidth;

                if ( (lineCalcWidth + nextLineFirstWordWidth) >= width)
                {
                    if (lineInfo.wordInfos.Count >= 2)
                    {
                        if (lineCalcCount > 1)
                        {
                            lineInfo.wordSpacing = (width - lineCalcWidth) / (lineCalcCount - 1);

                            lineInfo.width = Mathf.Max(lineInfo.width, width);
                            lineInfo.lineLeftEmpty = 0;
                            lineInfo.lineRightEmpty = 0;
                        }
                    }
                }

                if (lineInfo.wordSpacing < 0)
                {
                    lineInfo.wordSpacing = 0;
                }
            }

            // Keeps the largest amount any line sticks out on the left: lineLeftEmpty -12 against
            // a current 5 gives -12 < -5, so it becomes 12.
            if(lineInfo.lineLeftEmpty < -attribute.lineLeftExtend)
            {
                attribute.lineLeftExtend = Mathf.Abs(lineInfo.lineLeftEmpty);
            }

            // Keeps the largest overflowSpaceWidth of any line.
            if(lineInfo.overflowSpaceWidth > attribute.lineMaxOverflowSpace)
            {
                attribute.lineMaxOverflowSpace = lineInfo.overflowSpaceWidth;
            }
        }
        #endregion
    }
}
