/*
 * Builds the category labels under a chart's horizontal axis and measures how much room they need.
 * AttachText creates one label per row name and places it at the centre of its slot. If any label
 * is wider than its slot, every label is rotated 45 degrees. It then removes surplus children,
 * centres the parent, raises chartInfo.bottomPadding by the label band and lifts the labels by the
 * same amount. Occupy computes the sizes from text metrics alone, without creating objects.
 */
using PriviZo.FlyingText3D;
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class ChartHorizontalAxis2D_Text
    {
        public static void AttachText(Transform axisTextParent, ChartInfo chartInfo)
        {

            string[] nameList = chartInfo.table.GetRowNames();
            float[,] valueTable = chartInfo.table.GetTableValues();
            int rowCount = valueTable.GetLength(0);
            int columnCount = valueTable.GetLength(1);


            float partWidth;
            bool isLineChart = chartInfo.chartType == ChartType.Line;

            // Line charts place points on rows+1 equal gaps, while bars give each row one slot.
            // With width 300 and 5 rows, line labels sit at 50, 100 … 250 and bar labels at 30, 90
            // … 270, each bar slot being partWidth * 2 = 60 wide.
            if (isLineChart)
            {
                partWidth = chartInfo.DrawAreaWidth / (rowCount + 1);
            }
            else
            {
                partWidth = chartInfo.DrawAreaWidth / (rowCount * 2);
            }


            TextObjectInfo longestObj = null;

            TextObjectInfo[] textObjectList = new TextObjectInfo[nameList.Length];
            //记录文本最大高度
            float maxHeight = 0;
            //生成文本
            for (int i = 0; i < nameList.Length; i++)
            {
                string name = nameList[i];

                if (SingletonBase<ChartConfig>.Instance.horiAxisTextCountLimit > 0
                    && name.Length > SingletonBase<ChartConfig>.Instance.horiAxisTextCountLimit)
                {
                    name = name.Substring(0, SingletonBase<ChartConfig>.Instance.horiAxisTextCountLimit) + "...";
                }

                GameObject tipObj = ChartUtility.CreateTextTip(axisTextParent, name, SingletonBase<ChartConfig>.Instance.axisTextSize, i, Justify.Left, false);
                TextObjectInfo tipObjText = tipObj.GetComponent<TextObjectInfo>();

                Transform tran = tipObj.transform;
                tran.SetParent(axisTextParent, false);
                // Each label starts at the draw area's corner, half the size difference in from
                // the chart edge. It then moves sideways to its slot, and down by the axis depth,
                // the text padding and half its own height.
                tran.localPosition = new Vector3((chartInfo.width - chartInfo.DrawAreaWidth) * 0.5f, (chartInfo.height - chartInfo.DrawAreaHeight) * 0.5f, 0);

                if (isLineChart)
                {
                    tran.localPosition += new Vector3(partWidth * (i + 1), -SingletonBase<ChartConfig>.Instance.axisDepth - SingletonBase<ChartConfig>.Instance.axisTextPadding, 0);
                }
                else
                {
                    tran.localPosition += new Vector3(partWidth * ((i + 1) * 2 - 1), -SingletonBase<ChartConfig>.Instance.axisDepth - SingletonBase<ChartConfig>.Instance.axisTextPadding, 0);
                }

                tran.localPosition += new Vector3(0, -tipObjText.realHeight * 0.5f, 0);

                if (tipObjText.realHeight > maxHeight)
                {
                    maxHeight = tipObjText.realHeight;
                }


                textObjectList[i] = tipObjText;

                // The overflow test uses partWidth for line charts and twice that for bars.
                // longestObj only records whether any label overflows, so rotation applies to all
                // labels or to none.
                if (tipObjText.realWidth > (isLineChart ? partWidth : partWidth * 2))
                {
                    if (longestObj == null)
                    {
                        longestObj = tipObjText;
                    }
                    else if (tipObjText.realWidth > longestObj.realWidth)
                    {
                        longestObj = tipObjText;
                    }
                }
            }

            if (longestObj != null)
            {
                for (int i = 0; i < textObjectList.Length; i++)
                {
                    textObjectList[i].transform.localRotation = Quaternion.Euler(0, 0, 45);

                    // cos 45° ≈ 0.707 gives the extents of the rotated label. Width 100 and height
                    // 20 give realW 70.7 and realH 14.1. The label then moves left by 28.3 and
                    // down by 33.4, and 84.8 becomes the height candidate.
                    float realW = textObjectList[i].realWidth * Mathf.Cos(45f / 180f * Mathf.PI);
                    float realH = textObjectList[i].realHeight * Mathf.Cos(45f / 180f * Mathf.PI);

                    Transform tempTran = textObjectList[i].transform;
                    tempTran.localPosition -= new Vector3(realW * 0.5f - realH * 0.5f, realW * 0.5f - 2, 0);

                    if (realW + realH > maxHeight)
                    {
                        maxHeight = realW + realH;
                    }
                }
            }
            else
            {
                for (int i = 0; i < textObjectList.Length; i++)
                {
                    textObjectList[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
                }
            }




            ChartUtility.DestroyChildFrom(nameList.Length, axisTextParent);

            //放置在中心
            ChartUtility.ToCenter(chartInfo, axisTextParent);

            // The band is added to bottomPadding rather than assigned, so each call grows the
            // padding again. The labels are raised by the same amount after ToCenter has
            // positioned the parent.
            float newBottomPadding = maxHeight + SingletonBase<ChartConfig>.Instance.axisDepth + SingletonBase<ChartConfig>.Instance.axisTextPadding;
            chartInfo.bottomPadding += newBottomPadding;

            for (int i = 0; i < textObjectList.Length; i++)
            {
                Transform tempTran = textObjectList[i].transform;
                tempTran.localPosition += new Vector3(0, newBottomPadding, 0);
            }
        }

        /// <summary>
        /// Measures each full, untruncated row name at the axis text size and returns the largest
        /// width and height. The height includes the axis depth and text padding. Unlike
        /// AttachText, it takes no account of rotation.
        /// </summary>
        public static void Occupy(ChartInfo chartInfo, out float maxWidth, out float maxHeight)
        {
            string[] nameList = chartInfo.table.GetRowNames();
            float[,] valueTable = chartInfo.table.GetTableValues();
            int rowCount = valueTable.GetLength(0);
            int columnCount = valueTable.GetLength(1);

            TextInfo attribute = TextInfo.DefaultTextInfo();
            attribute.richInfo.size = SingletonBase<ChartConfig>.Instance.axisTextSize;
            attribute.textWidth = 0;
            attribute.textHeight = 0;
            attribute.textDirection = TextDirection.Horizontal;
            attribute.textAdaption = TextAdaption.AdaptionByWord;
            attribute.padding.Horizontal = 0;
            attribute.padding.Vertical = 0;

            Attribute result = new Attribute();

            maxWidth = 0;
            maxHeight = 0;
            for (int i = 0; i < nameList.Length; i++)
            {
                attribute = ChartUtility.ParseText(nameList[i], attribute, Justify.Left);

                result = FlyingText.ParseToAttribute(attribute);
                result.text = nameList[i];
                TextDataConversionUtility.Conversion(ref result);

                if (result.realWidth > maxWidth)
                {
                    maxWidth = result.realWidth;
                }
                if (result.realHeight > maxHeight)
                {
                    maxHeight = result.realHeight;
                }
            }
            maxHeight += (SingletonBase<ChartConfig>.Instance.axisDepth + SingletonBase<ChartConfig>.Instance.axisTextPadding);
        }
    }
}
