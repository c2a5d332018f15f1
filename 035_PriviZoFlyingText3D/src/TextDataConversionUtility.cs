/*
 * Lays out a text block as positioned lines, columns and characters, and builds paragraphs from
 * raw text when none exist yet. Conversion drives the pass on the Attribute it receives. It opens
 * the composition state, clamps sizes and derives per-word limits from font metrics, then lets
 * AnalyzeParagraph fill lineInfos. After that it splits the lines into columns, measures the real
 * text extent, sets the box size, places each line and its words, and shifts lines for centred
 * alignment. Finally it closes the composition state and packs queued 2D glyphs. Each step reads
 * values that earlier steps wrote into the Attribute, such as lineInfos, columnLines, realWidth
 * and realHeight.
 */
using PriviZo.FlyingText3D.Composition;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// Holds only static methods and no fields. Every result is written into the Attribute, the
    /// TextInfo or the out parameters passed in.
    /// </summary>
    public class TextDataConversionUtility
    {
        /// <summary>
        /// 换算
        /// </summary>
        /// <param name="text">样式文本</param>
        /// <param name="attribute"></param>
        [System.Obsolete("Please use Conversion(ref Attribute attribute) replace.")]
        public static void Conversion(string text, ref Attribute attribute)
        {
            // The text argument is never read. Everything comes from the attribute, so this
            // overload behaves exactly like the one below.
            Conversion(ref attribute);
        }

        /// <summary>
        /// 换算
        /// </summary>
        /// <param name="attribute"></param>
        public static void Conversion(ref Attribute attribute)
        {
            // 初始化布局引擎

            CompositionUtility.InitComposition(attribute);

            // 字体缩放
            attribute.richInfo.size = ClampFloatValue(attribute.richInfo.size, 0.001f);
            // Size is floored at 0.001 on the line above, so the font scale computed below can't
            // reach zero. Depth and the box dimensions are only kept non-negative: a textHeight of
            // -3 becomes 0.
            attribute.richInfo.depth = ClampFloatValue(attribute.richInfo.depth, 0f);
            attribute.textWidth = ClampFloatValue(attribute.textWidth, 0f);
            attribute.textHeight = ClampFloatValue(attribute.textHeight, 0f);
            // The family's font metrics are read once here to derive the per-word size limits
            // below.
            SharpFontInfo sharpFont = FlyingText.GetFont(attribute.richInfo.fontFamilyName,true);
            // Font metrics are in font units, so multiplying by 1/unitsPerEM and then by the size
            // turns them into text units. With unitsPerEM 2000 and size 2, fontScale is 0.001.
            float conversion = 1f / sharpFont.unitsPerEM;
            float fontScale = conversion * attribute.richInfo.size;
            // The widest glyph box of the font, plus character spacing. For example, fontXMin
            // -100, fontXMax 1900 and fontScale 0.001 give 2 plus the spacing. RegularTextSize
            // falls back to this width, and to the height below, when no lines were produced.
            attribute.maxWordWidth = (sharpFont.fontXMax - sharpFont.fontXMin) * fontScale + attribute.richInfo.characterSpacing;
            attribute.maxWordHeight = sharpFont.lineHeight * fontScale;
            // 计算字体位置
            attribute.lineInfos = new List<LineInfo>();
            // lineInfos is replaced with an empty list first, so Analyze builds the lines from
            // scratch. Every later step in this method reads the lines it produces.
            new AnalyzeParagraph().Analyze(ref attribute);

            // The space available along one column: the box height minus vertical padding. For
            // vertical directions it is the box width minus horizontal padding, because there
            // lines stack across the width.
            float textBoxRealHeight = attribute.textHeight - attribute.padding.Vertical;

            if (FlyingText.IsVertical(attribute.textDirection))
            {
                textBoxRealHeight = attribute.textWidth - attribute.padding.Horizontal;
            }
            
            // 计算列信息
            List<int> columnLines;
            float textRealHeight;
            // Splits the lines into columns that fit this space. columnLines receives the number
            // of lines in each column, and textRealHeight the stacked size of the fullest column.
            CalcRowCountInColumn(ref attribute, textBoxRealHeight, out columnLines, out textRealHeight);
            // Stored before measuring, because CalcBothEndColumnLineRealWidth reads
            // attribute.columnLines rather than the local list.
            attribute.columnLines = columnLines;
            
            // 计算实际的宽高
            float totalTextWidth;
            float totalTextHeight;
            // Also writes realWidth and realHeight into the attribute. RegularTextSize then sets
            // the box size from these totals.
            CalcTextRealWidhAndHeight(ref attribute, columnLines, textRealHeight, out totalTextWidth, out totalTextHeight);

            // 读取数值
            RegularTextSize(ref attribute, totalTextWidth, totalTextHeight);

            // prevLine and prevLineMin describe the line placed just before in the same column.
            // They return to null and 0 when a column fills, so the next column starts from the
            // box edge again. lineInfosIndex counts the lines placed in the current column, and
            // firstX accumulates the along-line offset of the current column.
            LineInfo prevLine = null;
            float prevLineMin = 0f;
            float lineFirstWordPos = 0f;
            float textLineWidth;
            float lineBaseline;
            int lineInfosIndex = 0;
            int columnIndex = 0;
            float firstX = 0f;
            float linePosOffset = 0f;
            // Only Rotate270 reads this. It uses it to mirror column offsets, so that its first
            // column starts at the far side of the text area.
            float rowWidth = GetRowWidth(ref attribute);//获取每个列宽。

            for (int i = 0; i < attribute.lineInfos.Count; i++)
            {
                LineInfo lineInfo = attribute.lineInfos[i];
                // Both coordinates start from zero. The cross position is set in the switch below,
                // and the along-line position inside MakeSureWordPosition. The index and column
                // recorded here are what the end-column measurements match on.
                lineInfo.positionX = 0;
                lineInfo.positionY = 0;
                lineInfo.index = i;
                lineInfo.columnIndex = columnIndex;

                // 计算当前这行所在索引(每行排版排列方向进行偏移量计算)
                switch (attribute.textDirection)
                {
                    // textLineWidth is the edge this line stacks from. For the first line of a
                    // column it is 0 for Horizontal and Rotate270, and the inner box width for
                    // Vertical, Rotate90 and Accumulation, which stack from right to left. For
                    // later lines it is the previous line's Y in Horizontal and its X in the other
                    // directions.
                    case TextDirection.Horizontal:
                        if (prevLine == null)
                        {
                            textLineWidth = 0f;
                        }
                        else
                        {
                            textLineWidth = prevLine.positionY;
                        }
                        break;
                    case TextDirection.Vertical:
                        if (prevLine == null)
                        {
                            textLineWidth = attribute.textWidth - attribute.padding.Horizontal;
                        }
                        else
                        {
                            textLineWidth = prevLine.positionX;
                        }
                        break;
                    case TextDirection.Rotate90:
                        if (prevLine == null)
                        {
                            textLineWidth = attribute.textWidth - attribute.padding.Horizontal;
                        }
                        else
                        {
                            textLineWidth = prevLine.positionX;
                        }
                        break;
                    case TextDirection.Rotate270:
                        if (prevLine == null)
                        {
                            textLineWidth = 0f;
                        }
                        else
                        {
                            textLineWidth = prevLine.positionX;
                        }
                        break;
                    case TextDirection.Accumulation:
                        if (prevLine == null)
                        {
                            textLineWidth = attribute.textWidth - attribute.padding.Horizontal;
                        }
                        else
                        {
                            textLineWidth = prevLine.positionX;
                        }
                        break;
                    default:
                        textLineWidth = 0f;
                        break;
                }
                //根据列宽度和列数，在列排版的时候进行偏移量更新；
                linePosOffset = firstX;

                //行基线偏移
                lineBaseline = -lineInfo.maxLineHeightChar.rectFont.yMin;

                //获取一行左下角的点坐标（行排版的时候，每行的垂直方向坐标偏移计算）
                Vector2 lineWordPosOffset = CalcLineWordMeshOffset(attribute.textDirection, lineInfo);
                // The line offset is added to each word's existing meshOffset rather than assigned
                // to it.
                lineInfo.wordInfos.ForEach(a =>
                {
                    a.meshOffset += lineWordPosOffset;
                });

                switch (attribute.textDirection)
                {
                    case TextDirection.Horizontal:
                        {
                            // The previous line's baseline is removed and this line's baseline is
                            // added, so lines step by their heights between baselines. With
                            // heights 1.2 and baselines 0.25, the first line gets 0 - 1.2 - 0 +
                            // 0.25 = -0.95. The second gets -0.95 - 1.2 - 0.25 + 0.25 = -2.15.
                            lineInfo.positionY = textLineWidth - lineInfo.height - prevLineMin + lineBaseline;//这是横向情况下每行向上方向的偏移的计算方式。
                            lineFirstWordPos = lineInfo.positionY;
                            break;
                        }
                    case TextDirection.Vertical:
                        {
                            // Vertical, Rotate90 and Accumulation step leftward. Each line's X is
                            // the previous line's X minus this line's height, starting from the
                            // right edge of the inner box.
                            lineInfo.positionX = textLineWidth - lineInfo.height;
                            lineFirstWordPos = lineInfo.positionX;
                            break;
                        }
                    case TextDirection.Rotate90:
                    {
                            lineInfo.positionX = textLineWidth - lineInfo.height;
                            lineFirstWordPos = lineInfo.positionX;
                            break;
                        }
                    case TextDirection.Rotate270:
                        {
                            // Rotate270 steps rightward from 0. A line starts where the previous
                            // one began, plus the previous line's height. Line heights 1 and 1.5
                            // put the first two lines at X 0 and 1.
                            lineInfo.positionX = textLineWidth + (prevLine == null ? 0f : prevLine.height);
                            lineFirstWordPos = lineInfo.positionX;
                            // The column offset is mirrored for Rotate270. With rowWidth 20, the
                            // first column gets 20. After one column of width 6 plus an interval
                            // of 1, the next column gets 13. MakeSureWordPosition subtracts this
                            // value.
                            linePosOffset = rowWidth - firstX;
                            break;
                        }
                    case TextDirection.Accumulation:
                        {
                            lineInfo.positionX = textLineWidth - lineInfo.height;
                            lineFirstWordPos = lineInfo.positionX;
                            break;
                        }
                }
                // The cross position just computed is passed as linePositionY, and the column
                // offset as linePositionXOffset. Every word position in the line depends on both.
                MakeSureWordPosition(ref attribute, lineInfo, lineFirstWordPos, linePosOffset, lineInfo.lineMaxWidth);
                // The baseline is kept so the next Horizontal line can remove it from the previous
                // Y before adding its own.
                lineInfo.currentLineMin = lineBaseline;
                prevLineMin = lineBaseline;
                prevLine = lineInfo;
                // The count check comes first, so lineInfosIndex stops advancing once all listed
                // columns are consumed. With columnLines [3, 2], the fourth line starts column 1
                // with no previous line. firstX then grows by the last line's lineMaxWidth plus
                // the column interval.
                if (columnLines.Count > columnIndex && ++lineInfosIndex == columnLines[columnIndex])
                {
                    prevLine = null;
                    prevLineMin = 0;
                    columnIndex++;
                    lineInfosIndex = 0;
                    firstX += lineInfo.lineMaxWidth + attribute.columnInterval;
                }
                
            }
            
            // For the three centre vertical alignments, lines are shifted by half the unused box
            // space. With box width 10 and realWidth 6, moveValue is 2. Left, Block and None lines
            // move one way and Right lines the other way by the same amount. Other justifications
            // stay as placed. Nothing moves when the text fills or overflows the box.
            if(attribute.verticalAlign == VerticalAlign.UpperCenter || 
                attribute.verticalAlign == VerticalAlign.MiddleCenter || 
                attribute.verticalAlign == VerticalAlign.LowerCenter)
            {
                switch (attribute.textDirection)
                {
                    case TextDirection.Horizontal:
                        {
                            // Horizontal lines run along the width, so the leftover width decides
                            // the shift. Every other direction below uses the leftover height.
                            float moveValue = (attribute.GetTextBoxWidth() - attribute.realWidth) / 2;
                            if (moveValue > 0)
                            {
                                LineInfo lineInfo = null;
                                for(int i = 0; i < attribute.lineInfos.Count; i++)
                                {
                                    lineInfo = attribute.lineInfos[i];
                                    if(lineInfo.justify == Justify.Left || lineInfo.justify == Justify.Block || lineInfo.justify == Justify.None)//左对齐
                                    {
                                        lineInfo.positionX += moveValue;
                                        // lineLeftEmpty moves with the line, so the stored margin
                                        // matches the new position. Each word is shifted by the
                                        // same amount.
                                        lineInfo.lineLeftEmpty += moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionX += moveValue;
                                        }
                                    }
                                    else if(lineInfo.justify == Justify.Right)//右对齐
                                    {
                                        lineInfo.positionX -= moveValue;
                                        lineInfo.lineLeftEmpty -= moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionX -= moveValue;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case TextDirection.Vertical:
                        {
                            // In Vertical, Rotate90 and Accumulation, words advance toward smaller
                            // Y. Left-type lines therefore move toward smaller Y, and Right lines
                            // toward larger Y.
                            float moveValue = (attribute.GetTextBoxHeight() - attribute.realHeight) / 2;
                            if (moveValue > 0)
                            {
                                LineInfo lineInfo = null;
                                for (int i = 0; i < attribute.lineInfos.Count; i++)
                                {
                                    lineInfo = attribute.lineInfos[i];
                                    if (lineInfo.justify == Justify.Left || lineInfo.justify == Justify.Block || lineInfo.justify == Justify.None)//左对齐
                                    {
                                        lineInfo.positionY -= moveValue;
                                        lineInfo.lineLeftEmpty += moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionY -= moveValue;
                                        }
                                    }
                                    else if (lineInfo.justify == Justify.Right)//右对齐
                                    {
                                        lineInfo.positionY += moveValue;
                                        lineInfo.lineLeftEmpty -= moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionY += moveValue;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case TextDirection.Rotate90:
                        {
                            float moveValue = (attribute.GetTextBoxHeight() - attribute.realHeight) / 2;
                            if (moveValue > 0)
                            {
                                LineInfo lineInfo = null;
                                for (int i = 0; i < attribute.lineInfos.Count; i++)
                                {
                                    lineInfo = attribute.lineInfos[i];
                                    if (lineInfo.justify == Justify.Left || lineInfo.justify == Justify.Block || lineInfo.justify == Justify.None)//左对齐
                                    {
                                        lineInfo.positionY -= moveValue;
                                        lineInfo.lineLeftEmpty += moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionY -= moveValue;
                                        }
                                    }
                                    else if (lineInfo.justify == Justify.Right)//右对齐
                                    {
                                        lineInfo.positionY += moveValue;
                                        lineInfo.lineLeftEmpty -= moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionY += moveValue;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case TextDirection.Rotate270:
                        {
                            float moveValue = (attribute.GetTextBoxHeight() - attribute.realHeight) / 2;
                            if (moveValue > 0)
                            {
                                LineInfo lineInfo = null;
                                for (int i = 0; i < attribute.lineInfos.Count; i++)
                                {
                                    lineInfo = attribute.lineInfos[i];
                                    if (lineInfo.justify == Justify.Left || lineInfo.justify == Justify.Block || lineInfo.justify == Justify.None)//左对齐
                                    {
                                        // Rotate270 lays words out toward larger Y, so the signs
                                        // here are the reverse of the other rotated directions.
                                        lineInfo.positionY += moveValue;
                                        lineInfo.lineLeftEmpty += moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionY += moveValue;
                                        }
                                    }
                                    else if (lineInfo.justify == Justify.Right)//右对齐
                                    {
                                        lineInfo.positionY -= moveValue;
                                        lineInfo.lineLeftEmpty -= moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionY -= moveValue;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case TextDirection.Accumulation:
                        {
                            float moveValue = (attribute.GetTextBoxHeight() - attribute.realHeight) / 2;
                            if (moveValue > 0)
                            {
                                LineInfo lineInfo = null;
                                for (int i = 0; i < attribute.lineInfos.Count; i++)
                                {
                                    lineInfo = attribute.lineInfos[i];
                                    if (lineInfo.justify == Justify.Left || lineInfo.justify == Justify.Block || lineInfo.justify == Justify.None)//左对齐
                                    {
                                        lineInfo.positionY -= moveValue;
                                        lineInfo.lineLeftEmpty += moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionY -= moveValue;
                                        }
                                    }
                                    else if (lineInfo.justify == Justify.Right)//右对齐
                                    {
                                        lineInfo.positionY += moveValue;
                                        lineInfo.lineLeftEmpty -= moveValue;
                                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                                        {
                                            WordInfo wordInfo = lineInfo.wordInfos[j];
                                            wordInfo.positionY += moveValue;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            
            // Closes the composition state opened by InitComposition at the start. It is called
            // after the last composition query this method makes.
            CompositionUtility.ReleaseComposition();

            // When packing changed any 2D font, every non-null pooled text object is flagged with
            // Font2DChange, not just the object for this attribute.
            attribute.Font2DChange = GenerateFont2D();
            if (attribute.Font2DChange)
            {
                for (int i = 0; i < TextObjectPool.Count; i++)
                {
                    var go = TextObjectPool.Get(i);

                    if (go != null)
                    {
                        go.Font2DChange = true;
                    }
                }
            }
        }


        /// <summary>
        /// 生成Font2D。
        /// </summary>
        /// <returns>Texture2D是否变化</returns>
        private static bool GenerateFont2D()
        {
            // Returns true if packing any font changed. With the Text2D setting off, nothing is
            // packed and the queued characters stay in Font2DMapPool.
            bool hasChanged = false;

            if (Text3DSetting.Text2D)
            {
                Dictionary<string, List<Font2DChar>> info = Font2DMapPool.Info;

                if (info != null)
                {
                    foreach (var kv in info)
                    {
                        // A font name seen for the first time gets a new Font2D, registered under
                        // that name before its characters are added.
                        var font = Font2D.GetFont(kv.Key);
                        if (font == null)
                        {
                            font = new Font2D() { fontName = kv.Key };
                            Font2D.AddFont(font);
                        }

                        font.AddChars(kv.Value);
                        // The |= keeps the result true once any font's Packer reports a change, so
                        // a later unchanged font can't reset it.
                        hasChanged |= font.Packer();
                    }
                }

                // The queue is emptied after packing, even when Info was null, so the same
                // characters aren't added again on the next conversion.
                Font2DMapPool.Clear();
            }

            return hasChanged;
        }

        /// <summary>
        /// 获取并设置TextBox的尺寸
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="totalTextWidth"></param>
        /// <param name="totalTextHeight"></param>
        private static void RegularTextSize(ref Attribute attribute, float totalTextWidth, float totalTextHeight)
        {
            //计算width、height

            // 纵向
            if (FlyingText.IsVertical(attribute.textDirection))
            {
                // 没有行时，处理为当前行行高。
                if (attribute.lineInfos.Count == 0)
                {
                    // With no lines, the measured extent across lines is zero. One line height for
                    // the font, size and spacing is therefore added, so an empty vertical box is
                    // still one line wide.
                    attribute.realWidth += FlyingText.GetLineHeight(
                           attribute.richInfo.fontFamilyName,
                           attribute.richInfo.size,
                           attribute.paragraphExtend.lineSpacing,
                           attribute.paragraphExtend.lineSpacingFormat == LineSpacingFormat.FixedValue);
                }

                // With auto adjust on, the extent across lines sets the width here. The height
                // changes only as described below.
                if (attribute.isAutoAdjustBorder)
                {
                    float textWidth;

                    if (attribute.lineInfos.Count > 0)
                    {
                        textWidth = totalTextWidth;
                    }
                    else
                    {
                        // With no lines, the widest glyph box stands in for the text width.
                        textWidth = attribute.maxWordWidth;
                    }

                    //判断width是否小于换算后的width，是重置rendererFrame的size
                    if (attribute.textWidth < attribute.realWidth)
                    {
                        // If the current box is narrower than the measured extent, the extent
                        // wins. textWidth 3 with realWidth 4 gives 4 before padding.
                        textWidth = attribute.realWidth;
                    }

                    // Padding is added once, after the choice, so the inner width equals the
                    // chosen value.
                    textWidth += attribute.padding.Horizontal;
                    attribute.textWidth = textWidth;


                    //自动高度
                    if (attribute.isInfinityLineWidth)
                    {
                        // With unlimited line width, the height follows the text exactly and can
                        // grow or shrink.
                        attribute.textHeight = totalTextHeight + attribute.padding.Vertical;
                    }
                    else
                    {
                        float rendererFrameHeight = attribute.textHeight - attribute.padding.Vertical;
                        //开启自动修改的情况下
                        if (attribute.textAdaption != TextAdaption.AdaptionByWord && rendererFrameHeight < attribute.realHeight)
                        {
                            // Otherwise the height only grows, and only when the mode isn't
                            // AdaptionByWord. An inner height of 5 with realHeight 7 and padding 1
                            // gives a textHeight of 8.
                            attribute.textHeight = attribute.realHeight + attribute.padding.Vertical;
                        }
                    }
                }
            }
            else
            {
                // 单行只有单个换行符时，textRealHeight=0，处理为当前行行高。
                if (attribute.lineInfos.Count == 0 || string.IsNullOrEmpty(attribute.text))
                {
                    // This also applies when the text is empty. One line height is added to
                    // realHeight so an empty box stays one line tall.
                    attribute.realHeight += FlyingText.GetLineHeight(
                           attribute.richInfo.fontFamilyName,
                           attribute.richInfo.size,
                           attribute.paragraphExtend.lineSpacing,
                           attribute.paragraphExtend.lineSpacingFormat == LineSpacingFormat.FixedValue);
                }

                // Mirrors the vertical branch with width and height swapped. Here the height
                // follows the text, and the width grows only when needed unless lines are
                // unlimited.
                if (attribute.isAutoAdjustBorder)
                {
                    float textHeight;

                    if (attribute.lineInfos.Count > 0)
                    {
                        textHeight = totalTextHeight;
                    }
                    else
                    {
                        textHeight = attribute.maxWordHeight;
                    }

                    if (attribute.textHeight < attribute.realHeight)
                    {
                        textHeight = attribute.realHeight;
                    }

                    textHeight += attribute.padding.Vertical;
                    attribute.textHeight = textHeight;


                    //自动宽度
                    if (attribute.isInfinityLineWidth)
                    {
                        attribute.textWidth = totalTextWidth + attribute.padding.Horizontal;
                    }
                    else
                    {
                        float rendererFrameWidth = attribute.textWidth - attribute.padding.Horizontal;
                        //开启自动修改的情况下
                        if (attribute.textAdaption != TextAdaption.AdaptionByWord && rendererFrameWidth < attribute.realWidth)
                        {
                            attribute.textWidth = attribute.realWidth + attribute.padding.Horizontal;
                        }
                    }
                }
            }

            //最小目标框的尺寸
            if (attribute.textWidth < attribute.minSize.x)
            {
                // The minimum size is applied last, so it overrides both the auto-sized values and
                // the values set by the user.
                attribute.textWidth = attribute.minSize.x;
            }
            if (attribute.textHeight < attribute.minSize.y)
            {
                attribute.textHeight = attribute.minSize.y;
            }
        }

        /// <summary>
        /// 计算TextBox实际的尺寸。
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="columnLines"></param>
        /// <param name="textRealHeight"></param>
        /// <param name="totalTextWidth"></param>
        /// <param name="totalTextHeight"></param>
        private static void CalcTextRealWidhAndHeight(ref Attribute attribute, List<int> columnLines, float textRealHeight, out float totalTextWidth, out float totalTextHeight)
        {
            // Only the first and last columns are measured from their lines' margins and widths.
            // The columns between them count as full column widths.
            CalcBothEndColumnLineRealWidth(ref attribute, out float firstColumnLineWidth,out float lastColumnLineWidth);

            float ox = 0f;
            //确认多栏下，列间距离。
            if (columnLines.Count >= 2)
            {
                // Middle columns each add a full column width, and every gap between columns adds
                // one interval. With 3 columns, a column width of 5 and an interval of 1, ox is 5
                // + 2 = 7. First and last widths of 4 and 3 then give a total of 14.
                ox = (GetLineMaxWidth(ref attribute)) * (columnLines.Count - 2) +
                     attribute.columnInterval * (columnLines.Count - 1);
            }

            // With one column, ox is 0 and the last width is 0, so the total is just the first
            // column's width.
            float textRealWidhAndHeight = firstColumnLineWidth + ox + lastColumnLineWidth;

            totalTextWidth = 0;
            totalTextHeight = 0;

            // In vertical directions, columns spread along Y and a column's stacked lines along X,
            // so the two measurements swap roles.
            if (FlyingText.IsVertical(attribute.textDirection))
            {
                totalTextWidth = textRealHeight;
                totalTextHeight = textRealWidhAndHeight;

                attribute.realWidth = totalTextWidth;
                attribute.realHeight = totalTextHeight;
            }
            else
            {
                totalTextWidth = textRealWidhAndHeight;
                totalTextHeight = textRealHeight;

                attribute.realWidth = totalTextWidth;
                attribute.realHeight = totalTextHeight;
            }
        }


        /// <summary>
        /// 计算单个字的实际位置，避免出现多行下一行字体压到上一行字体大小，依据基线对齐。
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="lineInfo"></param>
        /// <param name="linePositionY"></param>
        /// <param name="linePositionXOffset"></param>
        /// <param name="textLineWidth"></param>
        private static void MakeSureWordPosition(ref Attribute attribute, LineInfo lineInfo, float linePositionY, float linePositionXOffset, float textLineWidth)
        {
            // Places one line along its own direction. The line's along-line position comes from
            // its left margin, padding and column offset. Then each word is placed in turn,
            // advancing a running offset by its width and the line's word spacing. Every word
            // copies linePositionY as its cross position.
            float lineInfoWidth = lineInfo.width;
            float lineInfoHeight = lineInfo.height;
            Justify justify = lineInfo.justify;
            List<WordInfo> wordInfos = lineInfo.wordInfos;
            WordInfo maybePrefixWord = lineInfo.maxLineHeightChar;


            // 每行起始位置
            float xOffset = 0f;
            // Horizontal and Rotate270 advance toward larger coordinates and start at
            // +lineLeftEmpty. The other directions advance toward smaller Y and start at
            // -lineLeftEmpty.
            switch (attribute.textDirection)
            {
                case TextDirection.Horizontal:
                    xOffset = lineInfo.lineLeftEmpty;
                    break;
                case TextDirection.Vertical:
                    xOffset = -lineInfo.lineLeftEmpty;
                    break;
                case TextDirection.Rotate90:
                    xOffset = -lineInfo.lineLeftEmpty;
                    break;
                case TextDirection.Rotate270:
                    xOffset = lineInfo.lineLeftEmpty;
                    break;
                case TextDirection.Accumulation:
                    xOffset = -lineInfo.lineLeftEmpty;
                    break;
            }

            //行首空格
            bool firstBlankLine = false;
            if (justify == Justify.Stretch)//如果是ｓｔｒｅｔｃｈ
            {
                // For Stretch, a line holding at most one character besides a trailing newline
                // gets no word spacing. For ['a', '\n'], w is 2 and 2 - 2 = 0, so firstBlankLine
                // is set.
                int w = 1;
                if (wordInfos[wordInfos.Count - 1].character == '\n')
                {
                    w += 1;//有一个\n，就在添加1
                }
                if (wordInfos.Count - w > 0)
                {
                }
                else
                {
                    firstBlankLine = true;
                }
            }

            // A local copy of the line's spacing. It is set to 0 at the first trailing word below,
            // which also stops those words getting padding.
            float wordSpacing = lineInfo.wordSpacing;
            // The line's along-line position is the start offset plus padding and column offset,
            // signed like the start offset. Rotate270 adds the padding but still subtracts the
            // mirrored column offset.
            switch (attribute.textDirection)
            {
                case TextDirection.Horizontal:
                    xOffset += lineInfo.paddingLeft;
                    xOffset += linePositionXOffset;//二次偏移

                    lineInfo.positionX = xOffset;
                    break;
                case TextDirection.Vertical:
                    xOffset -= lineInfo.paddingLeft;
                    xOffset -= linePositionXOffset;//二次偏移

                    lineInfo.positionY = xOffset;
                    break;
                case TextDirection.Rotate90:
                    xOffset -= lineInfo.paddingLeft;
                    xOffset -= linePositionXOffset;//二次偏移

                    lineInfo.positionY = xOffset;
                    break;
                case TextDirection.Rotate270:
                    xOffset -= -(lineInfo.paddingLeft);
                    xOffset -= linePositionXOffset;//二次偏移

                    lineInfo.positionY = xOffset;
                    break;
                case TextDirection.Accumulation:
                    xOffset -= lineInfo.paddingLeft;
                    xOffset -= linePositionXOffset;//二次偏移

                    lineInfo.positionY = xOffset;
                    break;
            }
            // True when the line ends in a newline. It only decides which words get padding at the
            // end of the loop.
            bool containsEnter = (wordInfos.Count > 0) ? (wordInfos[wordInfos.Count - 1].character == '\n') : false;

            switch (justify)
            {
                case Justify.Left:
                case Justify.Right:
                case Justify.Block:
                case Justify.Center:
                case Justify.Stretch:
                    {
                        for (int i = 0; i < wordInfos.Count; i++)
                        {
                            WordInfo wordInfo = wordInfos[i];

                            //行尾符号单独处理.
                            if (i >= lineInfo.lineEndCantGenerateWordIndex)
                            {
                                // Horizontal positions add i * wordSpacing, so the spacing gathered so far is kept in xOffset.
                                if (attribute.textDirection == TextDirection.Horizontal && !firstBlankLine)
                                {
                                    xOffset += (i - ((wordInfo.character == '\n' && (i + 1) == wordInfos.Count) ? 1 : 0)) * wordSpacing;
                                }
                                // From the first trailing word on, spacing is dropped. With
                                // wordSpacing 0.2 and the trailing index at 5, xOffset gains 1.0
                                // once, and every later word adds 0. In the other directions
                                // spacing is subtracted word by word, so zeroing it is enough.
                                wordSpacing = 0;
                            }

                            switch (justify)
                            {
                                case Justify.Left:
                                case Justify.Right:
                                case Justify.Block:
                                case Justify.Center:
                                case Justify.Stretch:
                                    // A newline that closes the line is placed with no gap before
                                    // it. Horizontal counts i - 1 gaps for it, and the vertical
                                    // directions skip its spacing.
                                    bool isEndOfEnterLine = wordInfo.character == '\n' && (i + 1) == wordInfos.Count;
                                    switch (attribute.textDirection)
                                    {
                                        case TextDirection.Horizontal:
                                            //首行首字符左侧偏移
                                            if (firstBlankLine)
                                            {
                                                wordInfo.positionX = xOffset;
                                            }
                                            else
                                            {
                                                // xOffset carries the widths and i * wordSpacing
                                                // adds the gaps. With widths of 1 and spacing 0.5
                                                // from xOffset 0, words land at 0, 1.5 and 3.
                                                wordInfo.positionX = xOffset + (i - (isEndOfEnterLine ? 1 : 0)) * wordSpacing;
                                            }

                                            wordInfo.positionY = linePositionY;

                                            xOffset += wordInfo.width;
                                            break;
                                        case TextDirection.Vertical:
                                            {
                                                if (firstBlankLine)
                                                {
                                                    xOffset -= wordInfo.width;
                                                }
                                                else
                                                {
                                                    // Vertical directions advance before placing, so
                                                    // each Y is the word's lower end. The first word and
                                                    // a closing newline get no gap.
                                                    float spacing = ((i == 0) || isEndOfEnterLine) ? 0 : wordSpacing;
                                                    xOffset -= wordInfo.width + spacing;
                                                }
                                                wordInfo.positionX = linePositionY;
                                                // Glyphs that aren't rotated in vertical text are
                                                // raised by -yMin so they rest on the baseline.
                                                // Rotated glyphs keep the raw offset.
                                                if (FlyingText.IsRoateInVertical(wordInfo))
                                                {
                                                    wordInfo.positionY = xOffset;
                                                }
                                                else
                                                {
                                                    wordInfo.positionY = xOffset - wordInfo.rectFont.yMin;
                                                }
                                                break;
                                            }
                                        case TextDirection.Rotate90:
                                            {
                                                if (firstBlankLine)
                                                {
                                                    xOffset -= wordInfo.width;
                                                }
                                                else
                                                {
                                                    float spacing = ((i == 0) || isEndOfEnterLine) ? 0 : wordSpacing;
                                                    xOffset -= wordInfo.width + spacing;
                                                }
                                                // Same stepping as Vertical, but without any
                                                // baseline correction.
                                                wordInfo.positionX = linePositionY;
                                                wordInfo.positionY = xOffset;
                                                break;
                                            }
                                        case TextDirection.Rotate270:
                                            if (isEndOfEnterLine)
                                            {
                                                wordInfo.positionX = linePositionY;
                                            }
                                            else
                                            {
                                                // Rotate270 aligns words to the far side of the
                                                // line. A word of height 0.8 in a line of height 1.2
                                                // at X 4 goes to 4.4, while a closing newline stays
                                                // at the line's X.
                                                wordInfo.positionX = linePositionY + (lineInfoHeight - wordInfo.height);
                                            }
                                            // Rotate270 places each word first and advances
                                            // afterwards, so Y is the word's start on the
                                            // increasing side.
                                            wordInfo.positionY = xOffset;

                                            if (firstBlankLine)
                                            {
                                                wordInfo.positionY = xOffset;
                                            }
                                            else
                                            {
                                                // There is no gap after the last character when a
                                                // newline follows it. The check i + 2 == Count
                                                // guarantees that wordInfos[i + 1] exists.
                                                float spacing = (((i + 2) == wordInfos.Count) && wordInfos[i + 1].character == '\n') ? 0 : wordSpacing;
                                                xOffset += wordInfo.width + spacing;
                                            }
                                            break;
                                        case TextDirection.Accumulation:
                                            {
                                                if (firstBlankLine)
                                                {
                                                    xOffset -= wordInfo.width;
                                                }
                                                else
                                                {
                                                    float spacing = ((i == 0) || isEndOfEnterLine) ? 0 : wordSpacing;
                                                    xOffset -= wordInfo.width + spacing;
                                                }
                                                wordInfo.positionX = linePositionY;
                                                // Accumulation always subtracts yMin, with no
                                                // exception for rotated glyphs as in Vertical.
                                                wordInfo.positionY = xOffset - wordInfo.rectFont.yMin;
                                                break;
                                            }

                                    }

                                    // Padding goes to every word except the last character and a
                                    // closing newline. For "ab\n", only 'a' gets wordSpacing as
                                    // padding.
                                    if ((containsEnter && ((i + 2) < wordInfos.Count)) ||
                                         (!containsEnter && (i + 1 < wordInfos.Count)))
                                    {
                                        wordInfo.padding = wordSpacing;
                                    }
                                    break;
                            }

                        }
                        break;
                    }
            }

        }


        /// <summary>
        /// 获取文本区域的总宽度。
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static float GetRowWidth(ref Attribute attribute)
        {
            return CompositionUtility.GetRowWidth(attribute);
        }

        /// <summary>
        /// 获取每列文本的最大宽度。
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static float GetLineMaxWidth(ref Attribute attribute)
        {
            // Serves as the width of a full column when middle columns are measured, when the
            // first column is capped, and when unused columns are added.
            return CompositionUtility.GetLineMaxWidth(attribute);
        }

        /// <summary>
        /// 计算每列的行数。
        /// </summary>
        /// <param name="attribute"></param>
        public static void CalcRowCountInColumn(ref Attribute attribute, float height, out List<int> rowCount, out float realHeight)
        {
            // Unlimited line width lets every line fit into one column.
            if (attribute.isInfinityLineWidth) height = float.MaxValue;

            rowCount = new List<int>();
            realHeight = 0;

            // The smallest line height seen so far. It is the step by which the limit grows on a
            // retry.
            float min = float.MaxValue;

            float temp = 0f;
            int count = 0;

            int column = attribute.columnCount;
            bool succeed = true;
            // i advances only when a line fits, so an overflowing line is tried again at the top
            // of the next column.
            for (int i = 0; i < attribute.lineInfos.Count; )
            {
                temp += attribute.lineInfos[i].height;
                if (min > attribute.lineInfos[i].height)
                {
                    min = attribute.lineInfos[i].height;
                }
                if (temp > height)
                {
                    // Running out of columns ends this attempt, and the recursion below retries
                    // with a larger limit.
                    if (--column <= 0)
                    {
                        succeed = false;
                        break;
                    }
                    // realHeight keeps the fullest finished column, measured without the line that
                    // overflowed it.
                    if (temp - attribute.lineInfos[i].height > realHeight)
                    {
                        realHeight = temp - attribute.lineInfos[i].height;
                    }
                    // A line taller than the whole limit overflows even an empty column. Count 0
                    // is recorded each time until the columns run out and the attempt fails.
                    rowCount.Add(count);
                    count = 0;
                    temp = 0;
                }
                else
                {
                    count++;
                    i++;
                }
            }
            // A trailing newline's height is reserved in the last column. If that pushes the
            // column over the limit, the whole layout is retried.
            temp += GetWrapHeight(ref attribute);
            if (temp > height)
            {
                succeed = false;
            }
            if (succeed)
            {
                rowCount.Add(count);
                if (temp > realHeight)
                {
                    realHeight = temp;
                }
            }
            else
            {
                // Each retry raises the limit by the smallest line height. Heights [2, 2, 2] with
                // limit 5 and one column fail, then fit as [3] with limit 7 and realHeight 6. With
                // two columns they fit at once as [2, 1] with realHeight 4.
                CalcRowCountInColumn(ref attribute, height + min, out rowCount, out realHeight);
            }
        }

        /// <summary>
        /// 获取每列列宽总和
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        [System.Obsolete("Please don't use this.")]
        public static float GetLineTotalInterval(ref Attribute attribute)
        {
            return CompositionUtility.GetLineTotalInterval(attribute);
        }


        /// <summary>
        /// 获取换行符的换行字高
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        private static float GetWrapHeight(ref Attribute attribute)
        {
            // Only the last line is checked. When its wrap character is a newline, the height of
            // the empty line it opens is returned. Otherwise the result is 0, including when there
            // are no lines.
            LineInfo line = null;
            if (attribute.lineInfos.Count > 0)
            {
                line = attribute.lineInfos[attribute.lineInfos.Count - 1];
            }
            if (line != null && line.warpChar != null && line.warpChar.character == '\n')
            {
                return line.warpChar.wordLineHeight;
            }
            return 0;
        }

        /// <summary>
        /// 获取首尾两列之间的空隙宽度
        /// </summary>
        /// <param name="firstColumnLineEmpty"></param>
        /// <param name="lastColumnLineEmpty"></param>
        public static void CalcBothEndColumnLineEmpty(ref Attribute attribute, out float firstColumnLineEmpty, out float lastColumnLineEmpty)
        {
            // Both gaps are 0 without columns. With columns, they start at MaxValue and take the
            // smallest margin seen. Afterwards, each unused column adds a full column width plus
            // an interval: columnCount 3 with one column used, width 5 and interval 1 adds 12.
            firstColumnLineEmpty = 0f;
            lastColumnLineEmpty = 0f;
            //排除空白符开始时的影响
            if (attribute.columnLines.Count > 0)
            {
                firstColumnLineEmpty = float.MaxValue;
                lastColumnLineEmpty = float.MaxValue;
                // The last used column. With one column this is 0, so the first-column branch also
                // tracks the right gap.
                int columnIndex = attribute.columnLines.Count - 1;
                
                // 一列单词
                for (int i = 0; i < attribute.lineInfos.Count; i++)
                {
                    if (attribute.lineInfos[i].columnIndex == 0) // 第一列
                    {
                        if (firstColumnLineEmpty > attribute.lineInfos[i].lineLeftEmpty)
                        {
                            firstColumnLineEmpty = attribute.lineInfos[i].lineLeftEmpty;
                        }
                        // 如果只有一列文字，需要额外处理本数一列文字超出列宽的情况 
                        if (attribute.columnLines.Count == 1)
                        {
                            if (lastColumnLineEmpty > attribute.lineInfos[i].lineRightEmpty + attribute.lineInfos[i].overflowLength)
                            {
                                lastColumnLineEmpty = attribute.lineInfos[i].lineRightEmpty + attribute.lineInfos[i].overflowLength;
                            }
                        }
                        
                    }
                    else if (attribute.lineInfos[i].columnIndex == columnIndex) // 最后一列
                    {
                        if (lastColumnLineEmpty > attribute.lineInfos[i].lineRightEmpty + attribute.lineInfos[i].overflowLength)
                        {
                            lastColumnLineEmpty = attribute.lineInfos[i].lineRightEmpty + attribute.lineInfos[i].overflowLength;
                        }
                    }
                }

                // 如果只有一列文字，需要额外处理列间距
                lastColumnLineEmpty += (attribute.columnCount - attribute.columnLines.Count) * (GetLineMaxWidth(ref attribute) + attribute.columnInterval);
            }
        }

        /// <summary>
        /// 计算首尾两列实际的总宽度
        /// 如果只有一列需要计算出lastColumnLineWidth
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="firstColumnLineWidth"></param>
        /// <param name="lastColumnLineWidth"></param>
        public static void CalcBothEndColumnLineRealWidth(ref Attribute attribute, out float firstColumnLineWidth, out float lastColumnLineWidth)
        {
            // The min and max values track the span of the first and last columns. lastMin becomes
            // 0 once a last-column line is seen, so that column is measured from its start.
            float firstMin = float.MaxValue;
            float firstMax = float.MinValue;
            firstColumnLineWidth = 0;

            float lastMin = float.MaxValue;
            float lastMax = float.MinValue;
            bool isLast = false;
            lastColumnLineWidth = 0;

            //排除空白符开始时的影响
            if (attribute.columnLines.Count > 0)
            {
                int columnIndex = attribute.columnLines.Count - 1;
                // 一列单词
                for (int i = 0; i < attribute.lineInfos.Count; i++)
                {
                    LineInfo lineInfo = attribute.lineInfos[i];
                    if (lineInfo.columnIndex == 0)
                    {
                        float temp;
                        // 多列坐标左偏移情况下，第一列宽度不能包括偏移区域而引起的对齐问题。
                        if (attribute.columnLines.Count == 1)
                        {
                            // With a single column, only the text width counts. With several, the
                            // first column also includes its right margin and overflow, so it
                            // reaches the next column.
                            temp = lineInfo.width;
                        }
                        else
                        {
                            temp = lineInfo.width + lineInfo.lineRightEmpty + lineInfo.overflowLength;
                        }

                        // Two single-column lines with margins 1 and 2, padding 0 and widths 5 and
                        // 3 span from 1 to 6, giving a width of 5.
                        firstMin = Mathf.Min(firstMin, lineInfo.lineLeftEmpty);

                        //正常下出去下划线。
                        firstMax = Mathf.Max(firstMax, lineInfo.lineLeftEmpty + lineInfo.paddingLeft + temp);
                    }
                    else if (lineInfo.columnIndex == columnIndex)
                    {
                        lastMin = 0;
                        //出去下划线。
                        lastMax = Mathf.Max(lastMax, lineInfo.lineLeftEmpty + lineInfo.paddingLeft + lineInfo.width);

                        isLast = true;
                    }
                }

                // Without lines, both widths stay 0 instead of the difference between MaxValue and
                // MinValue.
                if (attribute.lineInfos.Count > 0)
                {
                    firstColumnLineWidth = firstMax - firstMin;
                    float max = GetLineMaxWidth(ref attribute);
                    // With several columns, the first column is capped at a full column width.
                    if (attribute.columnLines.Count > 1 && firstColumnLineWidth > max)
                    {
                        firstColumnLineWidth = max;
                    }

                    // With one column, no line reaches the last-column branch, so this width stays
                    // 0.
                    if (isLast)
                    {
                        lastColumnLineWidth = lastMax - lastMin;
                    }
                }
            }
        }

        /// <summary>
        /// 当小于最小值时返回最小值
        /// </summary>
        /// <param name="value">当前值</param>
        /// <param name="minValue">最小值</param>
        /// <returns></returns>
        private static float ClampFloatValue(float value, float minValue)
        {
            // A lower bound only, with no upper limit.
            return value < minValue ? minValue : value;
        }


        [System.Obsolete("Please don't use this.")]
        public static void ParseCharacterSpacing(float characterSpacing, out float spaceAdd, out float spacePercent)
        {
            // The value is split into a percentage limited to 0 through 1 and an additive
            // remainder. 1.5 gives percent 1 and add 0.5, 0.3 gives 0.3 and 0, and -2 gives 1 and
            // -1.
            if (characterSpacing > 0f)
            {
                spacePercent = characterSpacing < 1f ? characterSpacing : 1f;
                spaceAdd = characterSpacing > 1f ? characterSpacing - 1f : 0f;
            }
            else
            {
                spacePercent = characterSpacing > -1f ? -characterSpacing : 1f;
                spaceAdd = characterSpacing < -1f ? characterSpacing + 1f : 0f;
            }
        }

        /// <summary>
        /// 组装段落(适配旧代码)
        /// </summary>
        /// <param name="attribute"> 参数</param>
        /// <returns></returns>
        public static void AssembleParagraphs(ref Attribute attribute)
        {
            // A non-empty paragraph list is kept as it is, so paragraphs are built from text only
            // when none exist yet.
            if (attribute.paragraphInfo == null || attribute.paragraphInfo.Count == 0)
            {
                attribute.paragraphInfo = new List<Paragraph>();

                // User tags are decoded before parsing. Each parsed character is then given its
                // own rich info.
                List<CharInfo> charInfos = AnalysisUtility.ParseText(CmdRichText.DeEncodeUserTag(attribute.text), attribute.richInfo);

                for (int i = 0; i < charInfos.Count; i++)
                {
                    // Separate clones keep a style edit on one character from reaching the block's
                    // richInfo or any other character.
                    charInfos[i].richInfo = (RichInfo)attribute.richInfo.Clone();
                }

                // Each portion becomes one paragraph, indexed in order and given the block's
                // justify, line spacing and numbering type.
                List<List<CharInfo>> portions = ParagraphHelper.SplitParagraph(charInfos);

                for (int i = 0; i < portions.Count; i++)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.index = i;
                    paragraph.paragraphExtend.justify = attribute.paragraphExtend.justify;
                    paragraph.paragraphExtend.lineSpacing = attribute.paragraphExtend.lineSpacing;
                    paragraph.textNumberInfo.NumberType = attribute.paragraphExtend.numberType;
                    paragraph.InsertCharInfo(portions[i], 0);
                    attribute.paragraphInfo.Add(paragraph);
                }
            }
        }


        /// <summary>
        /// 组装段落
        /// </summary>
        /// <param name="textInfo">新参</param>
        /// <returns></returns>
        public static void AssembleParagraphs(ref TextInfo textInfo)
        {
            // Same steps as the Attribute overload, reading from and writing to the TextInfo
            // instead.
            if (textInfo.paragraphInfo == null || textInfo.paragraphInfo.Count == 0)
            {
                textInfo.paragraphInfo = new List<Paragraph>();

                List<CharInfo> charInfos = AnalysisUtility.ParseText(CmdRichText.DeEncodeUserTag(textInfo.text), textInfo.richInfo);

                for (int i = 0; i < charInfos.Count; i++)
                {
                    charInfos[i].richInfo = (RichInfo)textInfo.richInfo.Clone();
                }

                List<List<CharInfo>> portions = ParagraphHelper.SplitParagraph(charInfos);

                for (int i = 0; i < portions.Count; i++)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.index = i;
                    paragraph.paragraphExtend.justify = textInfo.paragraphExtend.justify;
                    paragraph.paragraphExtend.lineSpacing = textInfo.paragraphExtend.lineSpacing;
                    paragraph.textNumberInfo.NumberType = textInfo.paragraphExtend.numberType;
                    paragraph.InsertCharInfo(portions[i], 0);
                    textInfo.paragraphInfo.Add(paragraph);
                }
            }
        }

        /// <summary>
        /// 计算每行字符的起始偏移坐标。
        /// </summary>
        /// <param name="textDirection"></param>
        /// <returns></returns>
        internal static Vector2 CalcLineWordMeshOffset(TextDirection textDirection, LineInfo lineInfo)
        {
            // Returns zero unless the line is taller than its tallest character's natural line
            // height. Accumulation has no case below, so it always gets zero.
            Vector2 offset = Vector2.zero;

            // The baseline distance of the tallest character: the negative of its box bottom.
            float baseline = -lineInfo.maxLineHeightChar.rectFont.yMin;


            SharpFontInfo sharpFont = FlyingText.GetGenerateFont(lineInfo.maxLineHeightChar.generateCharacter, lineInfo.maxLineHeightChar.fontFamilyName);

            float unitLineHeight;
            switch (lineInfo.maxLineHeightChar.charType)
            {
                case CharType.Char:
                    // For font characters, the natural height is the font's line height scaled to
                    // the character's generate size. Formulas and emoji use their own height
                    // instead.
                    unitLineHeight = sharpFont.lineHeight * ((1f / sharpFont.unitsPerEM) * lineInfo.maxLineHeightChar.generateSize);
                    break;
                case CharType.Formula:
                case CharType.Emoji:
                    {
                        unitLineHeight = lineInfo.maxLineHeightChar.height;
                        break;
                    }
                default:
                    unitLineHeight = sharpFont.lineHeight * ((1f / sharpFont.unitsPerEM) * lineInfo.maxLineHeightChar.generateSize);
                    break;
            }

            if (unitLineHeight < lineInfo.height)
            {
                float rowHeight = lineInfo.height - lineInfo.paddingTop - lineInfo.paddingBottom;
                switch (textDirection)
                {
                    case TextDirection.Horizontal:
                        // The extra height is shared in the ratio of baseline to natural height,
                        // and bottom padding is added. A line height of 1.5, a natural height of
                        // 1, baseline 0.2 and no padding give 0.1.
                        offset.y = ((rowHeight - unitLineHeight) * baseline / unitLineHeight) + lineInfo.paddingBottom;
                        break;
                    case TextDirection.Vertical:
                    case TextDirection.Rotate90:
                        offset.x = ((rowHeight - unitLineHeight) * baseline / unitLineHeight) + lineInfo.paddingBottom;
                        break;
                    case TextDirection.Rotate270:
                        // Rotate270 applies the same amount in the negative X direction.
                        offset.x = -(((rowHeight - unitLineHeight) * baseline / unitLineHeight) + lineInfo.paddingBottom);
                        break;
                }
            }

            return offset;
        }
    }
}
