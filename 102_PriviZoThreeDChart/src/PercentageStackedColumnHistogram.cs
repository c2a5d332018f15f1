/*
 * Draws a percentage stacked column chart: one column position per table row, with one cube per
 * table column stacked on it. A row's positive values are scaled to fill the draw area height.
 * When the table has negatives, the positive area is shrunk and the baseline raised to make room
 * below for the most negative row, measured in steps of 0.2 of its positive total. Cubes under
 * "HistogramModel" are reused by index, extras are destroyed, and the node is then centered.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart {
    public class PercentageStackedColumnHistogram : HistogramBase {

        /// <summary>
        /// minVal from CalcRange decides whether a negative area is reserved at all. The interval
        /// outputs are not used here.
        /// </summary>
        public override GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, HistogramType barGraphType) {
            float minVal, maxVal, minInterval, maxInterval;

            float[,] tableValues = chartInfo.table.GetTableValues();
            ChartTableValueRange.CalcRange(tableValues, ChartType.Histogram, (int)barGraphType, out minVal, out maxVal, out minInterval, out maxInterval);
            Transform drawArea = ChartUtility.GetNode("DrawArea", chartObj.transform);
            Transform histogramModel = ChartUtility.GetNode("HistogramModel", drawArea);
            int rowLength = tableValues.GetLength(0);
            int columnLength = tableValues.GetLength(1);

            // One slot per category, so each cube takes the whole category width (depthWidth
            // equals colWidth).
            const int paddingCount = 1; // 间隔数量
            float[] positiveRowValues = ChartTableValueRange.PositiveRowValues(tableValues);
            float[] negativeRowValues = ChartTableValueRange.NegativeRowValues(tableValues);
            // 计算为负数时的最小高度
            float minHeightRatio = 1.0f;
            // Finds the most negative ratio of a row's negative sum to its positive sum. For
            // example, positive 10 and negative -3 give -0.3.
            float tempMax = 0;
            for (int i = 0; i < positiveRowValues.Length; i++) {
                // A row with no positive values has no scale and is skipped.
                if (Mathf.Approximately(positiveRowValues[i], 0))
                    continue;
                float val = negativeRowValues[i] / positiveRowValues[i];
                if (val < tempMax)
                    tempMax = val;
            }
            tempMax = Mathf.Abs(tempMax);
            // Counts how many 0.2 steps the negative area needs: 0.3 / 0.2 = 1.5, rounded up to 2.
            int maxIndex = Mathf.CeilToInt(tempMax / 0.2f);
            if (minVal < 0) {
                // The positive area keeps 5 of 5 + maxIndex units. With maxIndex 2, positive
                // heights are scaled by 5/7.
                minHeightRatio = 5.0f / (5 + maxIndex);
            }

            float width = chartInfo.DrawAreaWidth;
            float height = chartInfo.DrawAreaHeight;
            Material[] materials = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId, chartInfo.chartType, chartInfo.materials, columnLength);
            chartInfo.chartMat = materials;
            // interval is half a slot, so row i is centered at interval × (2i + 1). With width 100
            // and 5 rows, the centers are 10, 30, 50, 70 and 90.
            float interval = width / (rowLength * 2);
            float colWidth, spacing;
            ChartUtility.CategoryWidth(width, rowLength, paddingCount, out colWidth, out spacing);
            float depthWidth = paddingCount == 0 ? 0 : (colWidth - (paddingCount - 1) * spacing) / paddingCount;
            int index = 0;
            // Running stack tops per row, kept separately so positives grow up and negatives grow
            // down from the same baseline.
            float[] positiveHeights = new float[rowLength];
            float[] negativeHeights = new float[rowLength];
            for (int i = 0; i < rowLength; i++) {
                for (int j = 0; j < columnLength; j++) {
                    GameObject go = null;
                    if (index < histogramModel.childCount) {
                        go = histogramModel.GetChild(index).gameObject;
                    }
                    float valueHeight = 0;
                    // The row total is the positive sum, so positive parts fill the height above
                    // the reserved negative area.
                    float valueSum = positiveRowValues[i];
                    if (!Mathf.Approximately(valueSum, 0)) {
                        // Negative values give negative heights. In a row whose positive total is
                        // 0, every cube gets height 0.
                        valueHeight = tableValues[i, j] * (height / valueSum);
                    }
                    valueHeight *= minHeightRatio;
                    // Clamps each cube to within ±height of the baseline.
                    if (valueHeight > height) {
                        valueHeight = height;
                    }
                    else if (valueHeight < -height) {
                        valueHeight = -height;
                    }

                    go = GenerateCube.GetModel(go, depthWidth, valueHeight, chartInfo.DrawAreaDepth, materials[j], ChartColliderType.BoxCollider, true);
                    if (go.transform.parent == null) {
                        go.transform.SetParent(histogramModel, false);
                    }
                    go.transform.localPosition = new Vector3((chartInfo.width - width) * 0.5f, (chartInfo.height - height) * 0.5f, 0);
                    // Negative cubes stack on the negative total only when the table has a
                    // negative minimum. Otherwise every value goes on the positive stack.
                    if (minVal < 0 && tableValues[i, j] < 0) {
                        go.transform.localPosition += new Vector3(interval * (i * 2 + 1), valueHeight * 0.5f + negativeHeights[i], 0.0f);
                        negativeHeights[i] += valueHeight;
                    }
                    else {
                        go.transform.localPosition += new Vector3(interval * (i * 2 + 1), valueHeight * 0.5f + positiveHeights[i], 0.0f);
                        positiveHeights[i] += valueHeight;
                    }
                    if (minVal < 0) {
                        // Raises the baseline by maxIndex/(maxIndex + 5) of the height. With
                        // maxIndex 2 that is 2/7, which together with the 5/7 positive area fills
                        // the height.
                        go.transform.localPosition += new Vector3(0, height * (maxIndex / (maxIndex + 5.0f)), 0);
                    }
                    DataColumn dataColumn = ChartUtility.GetComponent<DataColumn>(go);
                    dataColumn.chartInfo = chartInfo;
                    dataColumn.rowIndex = i;
                    dataColumn.columnIndex = j;
                    dataColumn.value = tableValues[i, j];
                    // Heights are already relative to the row total, so the value length is fixed
                    // at 1.
                    dataColumn.valueLength = 1.0f;
                    dataColumn.width = depthWidth;
                    dataColumn.height = valueHeight;
                    dataColumn.depth = chartInfo.DrawAreaDepth;
                    dataColumn.onMouseDown.RemoveAllListeners();
                    dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);

                    index++;
                }
            }

            // Destroys cubes left over from a larger earlier table, then centers the model.
            ChartUtility.DestroyChildFrom(index, histogramModel);
            ChartUtility.ToCenter(chartInfo, histogramModel);

            return chartObj;
        }
    }
}
