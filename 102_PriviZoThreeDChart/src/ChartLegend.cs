/*
 * Builds or reuses the legend of a chart: one LegendItem node per series with a colored cube and a
 * 3D text label, laid out in rows that wrap at the draw area width. A first pass finds the rows
 * and their heights and adds them to chartInfo.bottomPadding; a second pass repeats the same
 * wrapping and places each row through AdjustPosition. Series names come from row names for pie
 * charts and column names otherwise, and the legend materials are stored in
 * chartInfo.chartLegendMat.
 */
using System.Collections.Generic;
using HighlightingSystem;
using UnityEngine;
using PriviZo.FlyingText3D;

namespace PriviZo.ThreeDChart
{
    public class ChartLegend
    {
        /// <summary>
        /// 添加图例。如果chartLegendTran为null在内部会进行创建。
        /// </summary>
        /// <param name="chartLegendParent"></param>
        /// <param name="chartInfo"></param>
        /// <returns>生成的图例节点</returns>
        public static GameObject AttachLegend(Transform chartLegendParent, ChartInfo chartInfo)
        {
            bool chartLegendTranCreated;
            Transform chartLegendTran = ChartUtility.GetNode("Legend", chartLegendParent, out chartLegendTranCreated);
            string[] rowNames = chartInfo.chartType == ChartType.Pie ? chartInfo.table.GetRowNames() : chartInfo.table.GetColumnNames();
            // Cube size is the smaller of the draw area depth and a third of the configured chart
            // depth.
            float legendImgSize = chartInfo.DrawAreaDepth < SingletonBase<ChartConfig>.Instance.chartDepth * 0.3333333f ? chartInfo.DrawAreaDepth : SingletonBase<ChartConfig>.Instance.chartDepth * 0.3333333f;
            Material[] mats = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId, chartInfo.chartType, chartInfo.materials, rowNames.Length);
            chartInfo.chartLegendMat = mats;
            float[] legendItemWidth = new float[rowNames.Length];
            float legendItemWidthSum = 0;
            float[] legendHeight = new float[rowNames.Length];
            for (int i = 0; i < rowNames.Length; i++)
            {
                // Item nodes are reused by name, so redrawing updates the existing legend instead
                // of stacking new items.
                Transform legendItemTran = ChartUtility.GetNode("LegendItem" + i, chartLegendTran);
                Transform legendCubeTran = legendItemTran.Find("Cube");
                GameObject legendCube = null;
                if (legendCubeTran != null)
                {
                    legendCube = legendCubeTran.gameObject;
                }
                legendCube = GenerateCube.GetModel(legendCube, legendImgSize, legendImgSize, legendImgSize, mats[i], ChartColliderType.BoxCollider, true);
                legendCube.name = "Cube";
                legendCube.transform.SetParent(legendItemTran, false);
                legendCube.transform.localPosition = new Vector3(legendImgSize * 0.5f, 0, 0);

                Transform legendTextTran = ChartUtility.GetNode("LegendText", legendItemTran);
                legendTextTran.tag = Text3DSetting.TextTag;
                legendTextTran.localPosition = Vector3.zero;

                string text = rowNames[i];
                // Names longer than a positive legendTextCountLimit are cut to that many
                // characters; a limit of zero or less keeps them whole.
                if (SingletonBase<ChartConfig>.Instance.legendTextCountLimit > 0 && text.Length > SingletonBase<ChartConfig>.Instance.legendTextCountLimit)
                {
                    text = text.Substring(0, SingletonBase<ChartConfig>.Instance.legendTextCountLimit);
                }
                GameObject legendText = ChartUtility.CreateTextTip(legendTextTran, text, SingletonBase<ChartConfig>.Instance.legendTextSize, -1, Justify.Left, true, chartInfo.DrawAreaWidth);
                legendText.name = "Text3D";
                TextObjectInfo toi = legendText.GetComponent<TextObjectInfo>();
                // The cube is centered half its size right of the item origin and the text half
                // its width after the cube, so the item's left edge sits at its origin.
                legendText.transform.localPosition = new Vector3(legendImgSize + toi.realWidth * 0.5f, 0, 0);

                legendItemWidth[i] = legendImgSize + toi.realWidth;
                legendItemWidthSum += legendItemWidth[i];
                legendHeight[i] = legendImgSize > toi.realHeight ? legendImgSize : toi.realHeight;
            }
            // Removes items left from a previous build that had more series.
            ChartUtility.DestroyChildFrom(rowNames.Length, chartLegendTran);

            // Stays true only if every item fits on one line; then the legend is centered,
            // otherwise rows start at the left edge of the draw area.
            bool horizontalCentre = true;
            float widthSum = 0;
            int nextLineStartIndex = 0;
            bool newLine = true;
            int lineCount = 0;
            List<float> lineHeight = new List<float>();
            float maxItemHeight = float.MinValue;
            for (int i = 0; i < legendItemWidth.Length; i++)
            {
                float plusWidth = 0;
                bool formerNewlineStatus = newLine;
                if (newLine)
                {
                    newLine = false;
                }
                else
                {
                    plusWidth = SingletonBase<ChartConfig>.Instance.legendItemPadding;
                }
                // Example with width 10, padding 1 and item widths 4, 4, 4: 4 fits, 4+1+4=9 fits,
                // 9+1+4=14 overflows, so a line closes and the third item starts line two.
                if (widthSum + plusWidth + legendItemWidth[i] > chartInfo.DrawAreaWidth)
                {
                    // An item wider than the whole area as the first of its line gets a line of
                    // its own, so its height counts toward that line.
                    if (formerNewlineStatus)
                    {
                        if (maxItemHeight < legendHeight[i])
                        {
                            maxItemHeight = legendHeight[i];
                        }
                    }
                    lineHeight.Add(maxItemHeight);
                    maxItemHeight = float.MinValue;
                    if (!formerNewlineStatus)
                    {
                        if (maxItemHeight < legendHeight[i])
                        {
                            maxItemHeight = legendHeight[i];
                        }
                    }

                    newLine = true;
                    widthSum = 0;
                    horizontalCentre = false;
                    // When the line already holds items, the overflowing item is processed again
                    // (i--) as the first item of the next line.
                    if (nextLineStartIndex < i)
                    {
                        nextLineStartIndex = i;
                        i--;
                    }
                    else
                    {
                        nextLineStartIndex = i + 1;
                    }
                    lineCount++;
                }
                else
                {
                    if (maxItemHeight < legendHeight[i])
                    {
                        maxItemHeight = legendHeight[i];
                    }
                    widthSum += plusWidth + legendItemWidth[i];
                }
            }
            // Counts the last, still open line, which the loop never closes.
            if (nextLineStartIndex < legendItemWidth.Length)
            {
                lineCount++;
                lineHeight.Add(maxItemHeight);
            }
            // Makes room below the chart: all line heights plus one legendYPadding per line.
            chartInfo.bottomPadding += GetValueInRange(lineHeight, 0, lineCount) + lineCount * SingletonBase<ChartConfig>.Instance.legendYPadding;

            float totalPadding = rowNames.Length <= 1 ? 0 : (rowNames.Length - 1) * SingletonBase<ChartConfig>.Instance.legendItemPadding;
            // A single line is centered by its real width; several lines use the full draw area
            // width.
            float totalWidth = horizontalCentre ? legendItemWidthSum + totalPadding : chartInfo.DrawAreaWidth;
            widthSum = 0;
            nextLineStartIndex = 0;
            newLine = true;
            int lineIndex = 0;
            for (int i = 0; i < legendItemWidth.Length; i++)
            {
                float plusWidth = 0;
                if (newLine)
                {
                    newLine = false;
                }
                else
                {
                    plusWidth = SingletonBase<ChartConfig>.Instance.legendItemPadding;
                }
                if (widthSum + plusWidth + legendItemWidth[i] > chartInfo.DrawAreaWidth)
                {
                    // The offset is the height of this line and all lines below it, minus half
                    // this line, plus one padding per remaining line, so the first line sits
                    // highest.
                    AdjustPosition(chartInfo, chartLegendTran, legendItemWidth, totalWidth, nextLineStartIndex, i,
                        GetValueInRange(lineHeight, lineIndex, lineCount) - lineHeight[lineIndex] * 0.5f + (lineCount - lineIndex) * SingletonBase<ChartConfig>.Instance.legendYPadding);
                    newLine = true;
                    widthSum = 0;
                    lineIndex++;
                    if (nextLineStartIndex < i)
                    {
                        nextLineStartIndex = i;
                        i--;
                    }
                    else
                    {
                        nextLineStartIndex = i + 1;
                    }
                }
                else
                {
                    widthSum += plusWidth + legendItemWidth[i];
                }
            }
            // Places the last line, which the loop leaves open, with a single padding.
            if (lineIndex < lineHeight.Count)
            {
                AdjustPosition(chartInfo, chartLegendTran, legendItemWidth, totalWidth, nextLineStartIndex, legendItemWidth.Length,
                    GetValueInRange(lineHeight, lineIndex, lineCount) - lineHeight[lineIndex] * 0.5f + SingletonBase<ChartConfig>.Instance.legendYPadding);
            }
            return chartLegendTran.gameObject;
        }

        /// <summary>
        /// Sums values from startIndex up to but not including endIndex, after swapping reversed
        /// bounds and clamping to 0 and the list size.
        /// </summary>
        private static float GetValueInRange(List<float> values, int startIndex, int endIndex)
        {
            if (startIndex > endIndex)
            {
                int t = startIndex;
                startIndex = endIndex;
                endIndex = t;
            }
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            float result = 0;
            for (int i = startIndex; i < values.Count && i < endIndex; i++)
            {
                result += values[i];
            }
            return result;
        }

        private static void AdjustPosition(ChartInfo chartInfo, Transform chartLegendTran, float[] legendItemWidth, float totalWidth, int lineStartIndex, int i, float yPositionOffset)
        {
            int count = i - lineStartIndex;
            float startPosX = -totalWidth * 0.5f;
            // Positions every item from the line start to the end of the legend; the call for each
            // later line repositions its own items, so each item ends at the position from its own
            // line.
            for (int j = lineStartIndex; j < chartLegendTran.childCount; j++)
            {
                Transform tran = chartLegendTran.GetChild(j);
                tran.localPosition = new Vector3(startPosX, -chartInfo.height * 0.5f + yPositionOffset, 0);
                startPosX += legendItemWidth[j] + SingletonBase<ChartConfig>.Instance.legendItemPadding;
            }
        }
    }
}
