/*
 * Builds or rebuilds a pie or ring chart from the first column of the table, with one sector per
 * row. Each sector's angle is its absolute value's share of the first entry returned by
 * CalcColumnValuesIgnoreSign. Each sector is rotated by the sum of the angles before it, starting
 * from pieSectorStartAngle. Sector objects are reused by index and given a DataColumn for clicks,
 * while the percentage labels are recreated on each call after the label node is emptied.
 */
using UnityEngine;
using PriviZo.FlyingText3D;

namespace PriviZo.ThreeDChart
{
    public class NormalPieChart : PieChartBase
    {
        public override GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, PieChartType pieChartType)
        {
            Transform drawAreaNode = ChartUtility.GetNode("DrawArea", chartObj.transform);

            float[,] values = chartInfo.table.GetTableValues();// matrix;
            
            //region drawarea and draw it
            Transform sectorNode = ChartUtility.GetNode("SectorNode", drawAreaNode);
            Transform textNode = ChartUtility.GetNode("DrawAreaTextNode", drawAreaNode);
            // Labels are never reused, so DestroyChildFrom is called on all of them from index 0.
            ChartUtility.DestroyChildFrom(0, textNode);
            //draw
            int rowLength = values.GetLength(0);
            int columnLength = values.GetLength(1);
            float[] dataColumnValues = ChartTableValueRange.CalcColumnValuesIgnoreSign(values);
            float deltaValue = dataColumnValues.Length == 0 ? 0 : dataColumnValues[0];

            float len = chartInfo.DrawAreaWidth < chartInfo.DrawAreaHeight ? chartInfo.DrawAreaWidth : chartInfo.DrawAreaHeight;
            // Shrinks the radii when the outer circle would not fit the shorter draw area side.
            // Example: side 10, outer 8 and inner 4 give tempOver 0.625, outer 4.8 (48% of 10) and
            // inner 2.5. The new radii are written back into chartInfo.
            if ((chartInfo.outerCircleRadius * 2f) > len)
            {
                float tempOver = len / (chartInfo.outerCircleRadius * 2f);
                chartInfo.outerCircleRadius = len * 0.48f;
                chartInfo.innerCircleRadius = chartInfo.innerCircleRadius * tempOver;
            }

            // One material per row, because each row is a sector.
            Material[] materials = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId, chartInfo.chartType, chartInfo.materials, rowLength);
            chartInfo.chartMat = materials;
            float r = chartInfo.DrawAreaOuterCircleRadius;
            float ir = chartInfo.DrawAreaInnerCircleRadius;

            int sectorCount = 0;
            float deltaAngle = 0;
            deltaAngle = chartInfo.pieSectorStartAngle;
            for (int i = 0; i < rowLength; ++i)
            {
                // j < 1 limits the loop to column 0, so the other columns never reach the chart.
                for (int j = 0; j < columnLength && j < 1; ++j)
                {
                    GameObject obj = null;
                    if (sectorCount < sectorNode.childCount)
                    {
                        obj = sectorNode.GetChild(sectorCount).gameObject;
                    }

                    float value = Mathf.Abs(values[i, j]);
                    if (value < 0)
                    {
                        Debug.LogWarning("Pie Chart: Have data column value less than zero." + value);
                        value = 0;
                    }
                    // With deltaValue 40, a value of 30 gives 270 degrees; a zero total gives
                    // every sector 0 degrees.
                    float angle = Mathf.Approximately(deltaValue, 0) ? 0 : value / deltaValue * 360;
                    obj = GenerateSector.GetModel(obj, r, ir, chartInfo.DrawAreaDepth, angle, materials[i]);

                    Transform t = obj.transform;

                    // Zero-angle sectors are hidden but still counted, so child indices stay
                    // matched to rows.
                    if (Mathf.Approximately(angle, 0))
                    {
                        AppUtility.SetActive(obj, false);
                    }
                    else
                    {
                        AppUtility.SetActive(obj, true);
                    }
                    if (t.parent == null)
                    {
                        t.SetParent(sectorNode, false);
                    }
                    t.localPosition = Vector3.zero;
                    ChartUtility.OffsetPadding(chartInfo, t);
                    // Rotating by the running total starts this sector where the previous one
                    // ended.
                    t.localRotation = Quaternion.Euler(0, 0, -deltaAngle);

                    DataColumn dataColumn = ChartUtility.GetComponent<DataColumn>(obj);
                    dataColumn.chartInfo = chartInfo;
                    dataColumn.rowIndex = i;
                    dataColumn.columnIndex = j;

                    dataColumn.value = value;
                    dataColumn.valueLength = deltaValue;
                    dataColumn.angle = angle;
                    dataColumn.depth = chartInfo.DrawAreaDepth;
                    dataColumn.outerCircleRadius = r;
                    dataColumn.innerCircleRadius = ir;
                    dataColumn.onMouseDown.RemoveAllListeners();
                    dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);

                    // Shows the sector's share of the full circle using the "p" format, so 90
                    // degrees becomes 25 percent in the current culture's percent style.
                    TextInfo textInfo = ChartUtility.GetTextInfo(SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, ((float)angle / 360.0f).ToString("p"), Justify.Left);
                    GameObject textObj = FlyingText.GetObject(null, null, textInfo, false);
                    textObj.transform.SetParent(textNode, false);
                    // Turns the sector's up direction by half its angle so it points at the
                    // sector's middle, scaled by the sector's world x scale.
                    Vector3 offset = Quaternion.AngleAxis(angle * 0.5f, t.TransformDirection(Vector3.back)) * t.TransformDirection(Vector3.up) * t.lossyScale.x;
                    // Places the label 61.8% of the way from the inner to the outer radius: r 5
                    // and ir 2 give 3.854.
                    float distance = (r - ir) * 0.618f + ir;
                    textObj.transform.position = offset * distance + t.position;
                    Transform textTransform = textObj.transform;
                    // Moves the label toward negative z by half of the depth plus 0.5.
                    textTransform.localPosition += new Vector3(0, 0, (-chartInfo.DrawAreaDepth - 0.5f) * 0.5f);
                    deltaAngle += angle;
                    sectorCount += 1;
                }
            }
            ChartUtility.DestroyChildFrom(sectorCount, sectorNode);
            return chartObj;
        }
    }
}
