/*
 * Draws a clustered bar chart. For each table row (a category) it lays out one bar per column (a
 * series) side by side across the draw area. Each bar is a cube or cylinder mesh scaled by the
 * vertical axis range, with a DataColumn component describing it and a value label placed in front
 * of its top. Existing children of the HistogramModel and DrawAreaTextNode nodes are reused by
 * running index, and surplus ones are removed at the end, so the method can redraw an existing
 * chart. The chart's materials are stored on chartInfo for later use.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PriviZo.FlyingText3D;

namespace PriviZo.ThreeDChart
{
    public class ClusterHistogram : HistogramBase
    {
        /**
		 * 形成一簇柱图
		 **/
        public override GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, 
                                            HistogramType barGraphType)
        {
            var data = chartInfo.table.GetTableValues();
            var drawArea = ChartUtility.GetNode("DrawArea", chartObj.transform);
            var model = ChartUtility.GetNode("HistogramModel", drawArea);
            var textNode = ChartUtility.GetNode("DrawAreaTextNode", drawArea);

            int calcRow = data.GetLength(0);
            int calcCol = data.GetLength(1);
            int twoDimensionalCalcCol = calcCol;
            float calcWidth = chartInfo.DrawAreaWidth;
            float calcHeight = chartInfo.DrawAreaHeight;
            float yAxisBorderValue = chartInfo.chartVerticalAxisData.BoundaryRangeValue;

            var calcMaterials = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId,
                                             chartInfo.chartType, chartInfo.materials, calcCol);
            chartInfo.chartMat = calcMaterials;


            // Each category gets an equal slot of width calcWidth / calcRow, so a slot's center is
            // calcXPadding * (2i + 1). For example, a width of 400 and 4 rows give centers at 50,
            // 150, 250 and 350.
            float calcXPadding = (float)calcWidth / (calcRow * 2);
            float columnGroupWidth;//同一种类下的所有Column占据的宽度
            float columnInterval;//同一种类下相邻的column之间的间隔
            ChartUtility.CategoryWidth(calcWidth, calcRow, twoDimensionalCalcCol, out columnGroupWidth, out columnInterval);
            // The group width is split among the series after removing the gaps between them. With
            // no columns the width is set to zero to avoid dividing by zero.
            float columnWidth = twoDimensionalCalcCol == 0 ? 0 : (columnGroupWidth - (twoDimensionalCalcCol - 1) * columnInterval) / twoDimensionalCalcCol;

            int index = 0;//DataColumn的序数

            for (int i = 0; i < calcRow; i++)
            {
                for (int j = 0; j < calcCol; j++)
                {
                    GameObject createdObj = null;
                    // The index runs across rows and columns together, so bar number index reuses
                    // child number index of the model node when one exists.
                    if (index < model.childCount)
                    {
                        createdObj = model.GetChild(index).gameObject;
                    }
                    float columnHeight = 0;
                    // Heights scale by draw height over the axis range. For example, a value of 30
                    // on a range of 120 in a height of 300 gives 75. A zero range leaves every bar
                    // flat.
                    if (!Mathf.Approximately(yAxisBorderValue, 0))
                    {
                        columnHeight = data[i, j] * (calcHeight / yAxisBorderValue);
                    }

                    // Clamping keeps a bar from growing past the draw area when a value falls
                    // outside the axis range.
                    if (columnHeight > calcHeight)
                    {
                        columnHeight = calcHeight;
                    }
                    else if (columnHeight < -calcHeight)
                    {
                        columnHeight = -calcHeight;
                    }

                    float columnLength = chartInfo.DrawAreaDepth;
                    if (barGraphType == HistogramType.ClusterGraphCube)
                    {
                        createdObj = GenerateCube.GetModel(createdObj, columnWidth, columnHeight,
                                                           chartInfo.DrawAreaDepth, calcMaterials[j], ChartColliderType.BoxCollider);

                        AttachCollider(createdObj, columnWidth, columnHeight, chartInfo.DrawAreaDepth);
                    }
                    else if (barGraphType == HistogramType.ClusterGraphCylinder)
                    {
                        // The cylinder's diameter is the smaller of the column width and the draw
                        // depth. columnLength follows it, so the value label later sits just in
                        // front of the curved face.
                        float radius;
                        if (columnWidth > chartInfo.DrawAreaDepth)
                        {
                            radius = chartInfo.DrawAreaDepth * 0.5f;
                        }
                        else
                        {
                            radius = columnWidth * 0.5f;
                        }
                        columnLength = radius * 2;
                        createdObj = GenerateCylinder.GetModel(createdObj, radius, columnHeight, calcMaterials[j]);
                        AttachCollider(createdObj, radius * 2, columnHeight, radius * 2);
                    }
                    else
                    {
                        Debug.LogError("Create Histogram Chart: Can't crate histogram by type. type = " + barGraphType);
                        // An unknown type returns right away. Bars and labels built earlier in
                        // this call stay, and the cleanup at the end does not run.
                        return chartObj;
                    }

                    // Only newly created models lack a parent. Reused children already sit under
                    // the model node and keep their place in the child order.
                    if (createdObj.transform.parent == null)
                    {
                        createdObj.transform.SetParent(model, false);
                    }
                    createdObj.transform.localPosition = new Vector3((chartInfo.width - calcWidth) * 0.5f, (chartInfo.height - calcHeight) * 0.5f, 0);//相对于drawArea的偏移

                    // x is the category center, minus half the group, plus j column widths and
                    // gaps, plus half a column. y is half the bar height, because the meshes are
                    // centered on their origin, so this puts the bar's base at the baseline.
                    createdObj.transform.localPosition += new Vector3(
                        calcXPadding * ((i + 1) * 2 - 1) - columnGroupWidth * 0.5f + columnWidth * 0.5f + columnWidth * j + j * columnInterval,
                        columnHeight * 0.5f, 0);//当前柱体相对于中心的偏移 再偏移上增长公式



                    if (!Mathf.Approximately(yAxisBorderValue, 0))
                    {
                        // The baseline moves up to where zero falls on the axis. For example, an
                        // axis from -40 to 80 drawn 300 high puts zero 100 above the bottom.
                        if (chartInfo.chartVerticalAxisData.BoundaryMaxValue > 0)
                        {
                            createdObj.transform.localPosition += new Vector3(0, Mathf.Abs(
                                chartInfo.chartVerticalAxisData.BoundaryMinValue) / yAxisBorderValue * calcHeight, 0);
                        }
                        else
                        {
                            // With no positive part on the axis, zero is the top of the draw area,
                            // so the bars hang down from there.
                            createdObj.transform.localPosition += new Vector3(0, calcHeight, 0);
                        }


                    }


                    DataColumn dataColumn = createdObj.GetComponent<DataColumn>();
                    if (dataColumn == null)
                    {
                        dataColumn = createdObj.AddComponent<DataColumn>();
                    }
                    dataColumn.chartInfo = chartInfo;
                    dataColumn.rowIndex = i;
                    dataColumn.columnIndex = j;
                    dataColumn.value = data[i, j];
                    dataColumn.valueLength = yAxisBorderValue;
                    dataColumn.width = columnWidth;
                    dataColumn.height = columnHeight;
                    dataColumn.depth = chartInfo.DrawAreaDepth;


                    // Listeners are cleared before one is added, so a reused column does not fire
                    // OnMouseDownDataColumn more than once per click.
                    dataColumn.onMouseDown.RemoveAllListeners();
                    dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);


                    GameObject valueText = ChartUtility.CreateTextTip(textNode, ChartUtility.DecimalApproximation(data[i, j]), 
                                                  SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, index, Justify.Center, false, 0);
                    TextObjectInfo valueTextInfo = valueText.GetComponent<TextObjectInfo>();
                    // The label sits half a label height above the bar's top face. It is also
                    // pushed toward the viewer (negative z) by half the bar's depth plus the
                    // label's own depth, so the bar does not hide it.
                    valueText.transform.localPosition = createdObj.transform.localPosition + new Vector3(0, columnHeight * 0.5f + valueTextInfo.realHeight * 0.5f, -columnLength * 0.5f - valueTextInfo.depth);


                    index++;

                }
            }

            // By now index equals the number of bars drawn, which is also the number of labels.
            ChartUtility.DestroyChildFrom(index, model);
            ChartUtility.DestroyChildFrom(index, textNode);
            ChartUtility.ToCenter(chartInfo, model);
            ChartUtility.ToCenter(chartInfo, textNode);

            return chartObj;
        }
    }
}
