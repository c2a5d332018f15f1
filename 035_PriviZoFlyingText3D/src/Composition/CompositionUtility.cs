/*
 * Builds and holds the analyzers and width figures used to compose text lines. InitComposition
 * picks a line analyzer and a word analyzer that fits the text direction. It stores both in static
 * properties, so all callers share one pair until ReleaseComposition clears them, and it must run
 * before either property is read. The width helpers read one Attribute: GetRowWidth gives the
 * usable row width, and GetLineMaxWidth either splits that width between columns using
 * GetLineTotalInterval or, in infinite-width mode, takes the larger of the padded box and the row
 * width.
 */
using UnityEngine;

namespace PriviZo.FlyingText3D.Composition
{
    /// <summary>
    /// line usefull tools.
    /// </summary>
    class CompositionUtility
    {
        public static void InitComposition(Attribute attribute)
        {
            LineAnalyzer = new AnalyzeLine();
            // Rotate90 and Rotate270 share one analyzer; any direction not listed here falls back
            // to the horizontal one.
            switch (attribute.textDirection)
            {
                case TextDirection.Horizontal:
                    WordAnalyzer = new AnalyzeHorizontalWord();
                    break;
                case TextDirection.Vertical:
                    WordAnalyzer = new AnalyzeVerticalWord();
                    break;
                case TextDirection.Rotate90:
                case TextDirection.Rotate270:
                    WordAnalyzer = new AnalyzeRotateWord();
                    break;
                case TextDirection.Accumulation:
                    WordAnalyzer = new AnalyzeAccumulationWord();
                    break;
                default:
                    WordAnalyzer = new AnalyzeHorizontalWord();
                    break;
            }   
        }

        public static void ReleaseComposition()
        {
            LineAnalyzer = null;
            WordAnalyzer = null;
        }

        public static IAnalyzeLine LineAnalyzer
        {
            get;
            private set;
        }

        public static IAnalyzeWord WordAnalyzer
        {
            get;
            private set;
        }

        public static bool IsBlankSpace(WordInfo wordInfo)
        {
            // Matches both the ASCII space and the full-width ideographic space, but only for
            // plain characters.
            return (wordInfo.charType == CharType.Char && (wordInfo.character == ' ' || wordInfo.character == '　'));
        }

        public static float GetLineMaxWidth(Attribute attribute)
        {
            float rowWidth = GetRowWidth(attribute);

            if (attribute.isInfinityLineWidth)
            {
                float infinityWidth;//单列排版状态时最大横坐标。
                if (FlyingText.IsVertical(attribute.textDirection))
                {
                    infinityWidth = attribute.textHeight  - attribute.padding.Vertical;
                }
                else
                {
                    infinityWidth = attribute.textWidth - attribute.padding.Horizontal;
                }
                // A maxWidth of zero or less means the width is not capped.
                if (attribute.maxWidth > 0.0f)
                {
                    if (infinityWidth > attribute.maxWidth)
                    {
                        infinityWidth = attribute.maxWidth;
                    }
                }
                return Mathf.Max(infinityWidth, rowWidth);
            }
            // Columns share the row once the gaps between them are removed: a row of 100 with 3
            // columns and an interval of 5 gives (100 - 10) / 3 = 30.
            return (rowWidth - GetLineTotalInterval(attribute)) / attribute.columnCount;
        }

        public static float GetRowWidth(Attribute attribute)
        {
            float width;
            // Vertical text runs along the box height, so the vertical padding is subtracted
            // instead of the horizontal padding.
            if (FlyingText.IsVertical(attribute.textDirection))
            {
                width = attribute.textHeight - attribute.padding.Vertical;
            }
            else
            {
                width = attribute.textWidth - attribute.padding.Horizontal;
            }
            if (attribute.maxWidth > 0.0f)
            {
                if (width > attribute.maxWidth)
                {
                    width = attribute.maxWidth;
                }
            }
            if (attribute.isInfinityLineWidth)
            {
                // With auto-adjusted borders, the first composed line's width replaces the box
                // width once at least one line exists.
                if (attribute.isAutoAdjustBorder)
                {
                    if (attribute.lineInfos.Count > 0)
                        width = attribute.lineInfos[0].width;
                }
            }
            return width;
        }

        public static float GetLineTotalInterval(Attribute attribute)
        {
            if (attribute.isInfinityLineWidth)
            {
                // Infinite-width text lays out as a single column, so there are no gaps between
                // columns.
                return 0;
            }
            return (attribute.columnCount - 1) * attribute.columnInterval;
        }
    }
}
