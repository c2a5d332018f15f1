/*
 * Builds the text labels for the vertical axis of a 2D chart and measures the space they need.
 * TickWords is the shared step: from the chart info it builds one string per tick boundary, either
 * percent steps for percentage-stacked charts or values from the chart's vertical axis data.
 * AttachText turns those strings into text objects stacked up the left side of the draw area.
 * Occupy measures the same strings without creating objects, so the width it reports matches what
 * AttachText places.
 */
using UnityEngine;
using PriviZo.FlyingText3D;

namespace PriviZo.ThreeDChart
{
    public class ChartVerticalAxis2D_Text
    {
        /// <summary>
        /// Labels are spaced DrawAreaHeight / tickCount apart, and there are tickCount + 1 of them,
        /// so the last label sits at the top edge of the draw area.
        /// </summary>
        public static void AttachText(Transform axisTextParent, ChartInfo chartInfo)
        {
            string[] tickWords;
            int tickCount;
            TickWords(chartInfo, out tickWords, out tickCount);

            // calcBasicY and the later "+ DrawAreaHeight * 0.5" cancel, so label i ends up yUnit *
            // i above the draw area's bottom. For example, with a height of 200 and 5 ticks the
            // labels sit at 0, 40, 80, 120, 160 and 200.
            var calcBasicY = -chartInfo.DrawAreaHeight * 0.5f;
            var yUnit = chartInfo.DrawAreaHeight / tickCount;
            for (int i = 0; i < tickWords.Length; i++)
            {
                GameObject textObj = ChartUtility.CreateTextTip(axisTextParent, tickWords[i], SingletonBase<ChartConfig>.Instance.axisTextSize, i, Justify.Right);
                TextObjectInfo textInfo = textObj.GetComponent<TextObjectInfo>();
                textObj.transform.localPosition = new Vector3((chartInfo.width - chartInfo.DrawAreaWidth) * 0.5f, (chartInfo.height - chartInfo.DrawAreaHeight) * 0.5f, 0);

                // The label is moved left of the draw area's left edge by the axis depth plus the
                // text padding. Occupy adds the same two values to its width.
                textObj.transform.localPosition += new Vector3(-SingletonBase<ChartConfig>.Instance.axisDepth - SingletonBase<ChartConfig>.Instance.axisTextPadding, calcBasicY + yUnit * i + chartInfo.DrawAreaHeight * 0.5f, 0);
                // The label is centered on its own position, so shifting it left by half its real
                // width puts its right edge at the padded axis line.
                textObj.transform.localPosition += new Vector3(-textObj.GetComponent<TextObjectInfo>().realWidth * 0.5f, 0, 0);
            }
            // Called with the count of labels just placed. CreateTextTip received each label's
            // index i.
            ChartUtility.DestroyChildFrom(tickWords.Length, axisTextParent);
            ChartUtility.ToCenter(chartInfo, axisTextParent);
        }

        /// <summary>
        /// 纵轴所占的最大尺寸
        /// </summary>
        public static void Occupy(ChartInfo chartInfo, out float maxWidth, out float maxHeight)
        {
            // Uses the same TickWords output as AttachText, so the measured labels are exactly the
            // ones that will be drawn.
            string[] tickWords;
            int tickCount;
            TickWords(chartInfo, out tickWords, out tickCount);

            Attribute attr = new Attribute();
            maxWidth = 0;
            maxHeight = 0;
            for (int i = 0; i < tickWords.Length; i++)
            {
                var textInfo = ChartUtility.GetTextInfo(SingletonBase<ChartConfig>.Instance.axisTextSize, tickWords[i], Justify.Right);
                attr = FlyingText.ParseToAttribute(textInfo);
                attr.text = tickWords[i];
                TextDataConversionUtility.Conversion(ref attr);
                // The width and height are tracked separately, so each can come from a different
                // label.
                if (attr.realWidth > maxWidth)
                {
                    maxWidth = attr.realWidth;
                }

                if (attr.realHeight > maxHeight)
                {
                    maxHeight = attr.realHeight;
                }


            }

            // Only the width gets the axis depth and padding. This matches the horizontal offset
            // in AttachText, while the height is the tallest label alone.
            maxWidth += (SingletonBase<ChartConfig>.Instance.axisDepth + SingletonBase<ChartConfig>.Instance.axisTextPadding);
        }

        /// <summary>
        /// Produces tickCount + 1 strings, valued calcInitValue + calcTickValue * i, with postfix
        /// appended. postfix is "%" only in the percentage-stacked branch and empty otherwise.
        /// </summary>
        private static void TickWords(ChartInfo chartInfo, out string[] tickWords, out int tickCount)
        {
            var calcTickValue = 0f;
            tickCount = 0;
            var postfix = "";
            var calcInitValue = 0f;
            if (ChartUtility.IsPercentageStacked(chartInfo))
            {
                var tableValues = chartInfo.table.GetTableValues();
                float valPosUpBound,valPosDownBound, valNegUpBound, valNegDownBound;
                ChartTableValueRange.CalcRange(tableValues, ChartType.Histogram, chartInfo.childChartIndex,
                                               out valPosUpBound, out valPosDownBound, out valNegUpBound, out valNegDownBound);
                // This branch runs when the positive upper bound from CalcRange is below zero. The
                // axis then gets extra 20% steps below zero on top of the five steps from 0 to
                // 100.
                if (valPosUpBound < 0)
                {
                    tickCount = 5;
                    float minRatio = 0.0f;
                    var maxValues = ChartTableValueRange.PositiveRowValues(tableValues);
                    var minValues = ChartTableValueRange.NegativeRowValues(tableValues);
                    for (int i = 0; i < maxValues.Length; i++)
                    {
                        // A row with no positive values has no scale and is skipped.
                        if (Mathf.Approximately(maxValues[i], 0))
                            continue;
                        // minValues[i] / maxValues[i] is the row's negative part relative to its
                        // positive part. The most negative ratio over all rows sets how far below
                        // zero the axis must reach.
                        var ratio = minValues[i] / maxValues[i];
                        if (ratio < minRatio)
                        {
                            minRatio = ratio;
                        }
                    }

                    minRatio = Mathf.Abs(minRatio);
                    // For example, a ratio of -0.5 gives CeilToInt(2.5) = 3 negative steps, so
                    // tickCount = 8. The labels then run from -60% to 100% in steps of 20, which
                    // is 9 strings.
                    var negativeCount = Mathf.CeilToInt(minRatio / 0.2f);
                    tickCount += negativeCount;
                    calcTickValue = 20f;
                    calcInitValue = negativeCount * -20f;
                }
                else
                {
                    // Gives ten steps of 10%, so the labels read 0% through 100%.
                    tickCount = 10;
                    calcTickValue = 100f / tickCount;
                }


                postfix = "%";


            }
            else
            {
                // Here the values come from ChartVerticalAxisData: BoundaryRangeValue split over
                // TickCount, starting at BoundaryMinValue.
                tickCount = chartInfo.chartVerticalAxisData.TickCount;
                calcTickValue = chartInfo.chartVerticalAxisData.BoundaryRangeValue / tickCount;
                calcInitValue = chartInfo.chartVerticalAxisData.BoundaryMinValue;
            }

            // The array holds one more entry than the tick count because both ends of the axis get
            // a label.
            tickWords = new string[tickCount + 1];
            for (int i = 0; i < tickWords.Length; i++)
            {
                tickWords[i] = ChartUtility.DecimalApproximation(calcInitValue + calcTickValue * i) + postfix;
            }


        }
    }
}
