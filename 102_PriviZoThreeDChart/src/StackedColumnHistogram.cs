/*
 * Builds a stacked column chart from the chart's table, with one stack per row and one segment per
 * column. For each cell, it reuses the model node's child at the running index or gets a new cube.
 * The segment is sized by its value scaled to the draw area height and stacked on the earlier
 * segments of the same row. Positive and negative values stack separately, upward and downward
 * from a raised zero line. Surplus children are then removed and the model is centered.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class StackedColumnHistogram : HistogramBase
    {
        public override GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, HistogramType barGraphType)
        {
            float min,max;
            float[,] axisValues = chartInfo.table.GetTableValues();
            ChartTableValueRange.CalcRange(axisValues, ChartType.Histogram, (int)barGraphType, out min,out max,out _,out _);
            Transform chartRootTran = ChartUtility.GetNode("DrawArea", chartObj.transform);
            Transform chartModelTran = ChartUtility.GetNode("HistogramModel", chartRootTran);
            int rowCount = axisValues.GetLength(0);
            int columnCount = axisValues.GetLength(1);
            int space = 1;
            float drawAreaWidth = chartInfo.DrawAreaWidth;
            float drawAreaHeight = chartInfo.DrawAreaHeight;
            float chartAptitudeMaxValue = chartInfo.chartVerticalAxisData.BoundaryRangeValue;
            var materials = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId, chartInfo.chartType, chartInfo.materials, columnCount);
            chartInfo.chartMat = materials;
            // This is half of one category slot. Row i is centered at positiveIncreX*(2i+1); for
            // example, width 10 with 5 rows gives 1, so the rows sit at x 1, 3, 5, 7 and 9.
            float positiveIncreX = drawAreaWidth / (rowCount * 2); 
            ChartUtility.CategoryWidth(drawAreaWidth, rowCount, space, out var categoryWidth, out var space_X);
            //宽度不要包含间距
            float poleWidth = space == 0 ? 0 : (categoryWidth - (space - 1) * space_X) / (float)space;           
            int modelIndex = 0;

            // These are the running stack heights for each row, kept apart so negative segments
            // grow downward from zero while positive ones grow upward.
            float[] positiveOffsetHeightArr = new float[rowCount]; 
            float[] negativeOffsetHeightArr = new float[rowCount]; 


            for (int i = 0; i < rowCount; i++)//行循环
            {
                for (int j = 0; j < columnCount; j++)//列循环
                {
                    GameObject dataColumnObj = null;
                    // Children are consumed in row-major order, so a rebuild reuses existing
                    // objects in the order they were first placed.
                    if (modelIndex < chartModelTran.childCount)
                    {
                        dataColumnObj = chartModelTran.GetChild(modelIndex).gameObject;
                    }
                    
                    float      polarHeight = 0;//柱子高度
                    //先将图表高度缩小drawAreaHeight倍，最后乘绘图区的高度，一是为了比较简单，二是为了适应绘图区的大小变化
                    if (!Mathf.Approximately(chartAptitudeMaxValue, 0))
                    {                       
                        // Scales the value into the draw area; for example, value 20 with boundary
                        // range 100 and height 5 gives 1. A zero range leaves the height at 0, and
                        // a negative value gives a negative height.
                        polarHeight = axisValues[i, j] * (drawAreaHeight / chartAptitudeMaxValue);
                    }
                    //检查是否超过绘图区的宽度，如果超过则需要缩小
                    if (polarHeight > chartInfo.DrawAreaWidth)
                    {
                        polarHeight = chartInfo.DrawAreaWidth;
                    }

                    // The material is picked by column, so a series keeps one color across all
                    // rows.
                    dataColumnObj = GenerateCube.GetModel(dataColumnObj, poleWidth, polarHeight, chartInfo.DrawAreaDepth, materials[j], ChartColliderType.BoxCollider, true);
                  
                    // Only parentless objects are attached, so reused children keep their sibling
                    // order.
                    if (dataColumnObj.transform.parent == null)
                    {
                        dataColumnObj.transform.SetParent(chartModelTran, false);   
                    }
                    dataColumnObj.transform.localPosition = new Vector3((chartInfo.width - drawAreaWidth) * 0.5f,
                                                               (chartInfo.height - drawAreaHeight) * 0.5f, 0);
                 
                    // Raises the zero line by the negative part of the axis; for example, a
                    // boundary minimum of -20 over range 100 on height 5 lifts it by 1.
                    if (!Mathf.Approximately(chartAptitudeMaxValue, 0))
                    {
                        dataColumnObj.transform.localPosition += new Vector3(0, Mathf.Abs(chartInfo.chartVerticalAxisData.BoundaryMinValue) / chartAptitudeMaxValue * drawAreaHeight, 0);
                    }
                    if (min < 0 && axisValues[i, j] < 0)
                    {
                        // The negative height puts the center below the current negative stack;
                        // for example, -1 then -2 give centers -0.5 and -2, and the offset ends at
                        // -3.
                        dataColumnObj.transform.localPosition +=
                             new Vector3(positiveIncreX * ((i + 1) * 2 - 1), polarHeight * 0.5f + negativeOffsetHeightArr[i], 0);
                        negativeOffsetHeightArr[i] += polarHeight;
                    }
                    else
                    {
                        dataColumnObj.transform.localPosition +=
                             new Vector3(positiveIncreX * ((i + 1) * 2 - 1), polarHeight * 0.5f + positiveOffsetHeightArr[i], 0);
                        positiveOffsetHeightArr[i]+=polarHeight;
                    }
                    
                 
                    DataColumn dataColumn = ChartUtility.GetComponent<DataColumn>(dataColumnObj);
                    dataColumn.chartInfo        = chartInfo;
                    dataColumn.rowIndex         = i;
                    dataColumn.columnIndex      = j;
                    dataColumn.value            = axisValues[i, j];
                    dataColumn.valueLength      = chartAptitudeMaxValue;
                    dataColumn.width            = poleWidth;
                    dataColumn.height           = polarHeight;
                    dataColumn.depth            = chartInfo.DrawAreaDepth;
                    // Clearing first stops a reused column from gaining one more handler on each
                    // rebuild.
                    dataColumn.onMouseDown.RemoveAllListeners();
                    dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);

                    modelIndex++;
                }
            }
            // Removes the children beyond the cells just built, which are left over from an
            // earlier build with more cells.
            ChartUtility.DestroyChildFrom(modelIndex, chartModelTran);
            ChartUtility.ToCenter(chartInfo, chartModelTran);    
            return chartObj;
        }
    }
}
