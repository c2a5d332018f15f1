/*
 * Builds or rebuilds a 3D line chart from the chart's table, where each row is an x position and
 * each column is a series with its own material. A first pass places one sphere and one value
 * label per cell and fills the sphere's DataColumn for click handling. A second pass joins
 * consecutive rows of each series with cylinder segments. Children already under the line, sphere
 * and label nodes are reused by index, the counts reached are passed to DestroyChildFrom, and the
 * three nodes are then centred.
 */
using UnityEngine;
using PriviZo.FlyingText3D;

namespace PriviZo.ThreeDChart
{
    public class NormalLineChart : LineChartBase
    {
        public override GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, LineChartType lineChartType)
        {
            Transform drawAreaTransform = ChartUtility.GetNode("DrawArea", chartObj.transform);
            Transform lineNode = ChartUtility.GetNode("LineNode", drawAreaTransform);
            Transform lineControlNode = ChartUtility.GetNode("LineControlNode", drawAreaTransform);
            Transform textNode = ChartUtility.GetNode("DrawAreaTextNode", drawAreaTransform);

            //element datacolumn
            float[,] values = chartInfo.table.GetTableValues();// matrix;

            //draw
            int rowLength = values.GetLength(0);
            int columnLength = values.GetLength(1);

            float width = chartInfo.DrawAreaWidth;
            float height = chartInfo.DrawAreaHeight;

            float verticalAxisValueLength = chartInfo.chartVerticalAxisData.BoundaryRangeValue;
            float drawLineWidth = SingletonBase<ChartConfig>.Instance.lineChartWidth;

            var materials = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId, chartInfo.chartType, chartInfo.materials, columnLength);
            chartInfo.chartMat = materials;
            // Rows are spaced one step apart, with one step of margin at each end: width 10 and 4
            // rows give tempW 2 and x offsets 2, 4, 6, 8.
            float tempW = width / (float)(rowLength + 1);
            // vecPos keeps each cell's local position for the segment pass below.
            Vector3[,] vecPos = new Vector3[rowLength, columnLength];
            int controlItemCount = 0;
            for (int i = 0; i < rowLength; ++i)
            {
                for (int j = 0; j < columnLength; ++j)
                {
                    float tempH = 0;
                    // A zero axis range would divide by zero, so in that case every point stays at
                    // tempH 0, the bottom of the draw area.
                    if (!Mathf.Approximately(verticalAxisValueLength, 0))
                    {
                        // Maps the value linearly into the draw area height: axis minimum 0, range
                        // 100, height 5 and value 40 give tempH 2.
                        tempH = (((values[i, j]) - chartInfo.chartVerticalAxisData.BoundaryMinValue) * (height / verticalAxisValueLength));
                    }
                    // The first term centres the draw area inside the full chart size.
                    vecPos[i, j] = new Vector3((chartInfo.width - width) * 0.5f, (chartInfo.height - height) * 0.5f, 0) + new Vector3(((float)(i + 1)) * tempW, tempH, 0);
                    GameObject controlObj = null;
                    if (controlItemCount < lineControlNode.childCount)
                    {
                        controlObj = lineControlNode.GetChild(controlItemCount).gameObject;
                    }
                    else
                    {
                        controlObj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    }
                    // Only newly created spheres lack a parent; reused children already sit under
                    // lineControlNode.
                    if (controlObj.transform.parent == null)
                    {
                        controlObj.transform.SetParent(lineControlNode, false);
                    }
                    controlObj.transform.localScale = new Vector3(drawLineWidth * 3.5f, drawLineWidth * 3.5f, drawLineWidth * 3.5f);
                    controlObj.transform.localPosition = vecPos[i, j];
                    MeshRenderer renderer = controlObj.GetComponent<MeshRenderer>();
                    if (renderer != null)
                    {
                        renderer.material = materials[j];
                    }

                    DataColumn dataColumn = ChartUtility.GetComponent<DataColumn>(controlObj);
                    dataColumn.chartInfo = chartInfo;
                    dataColumn.rowIndex = i;
                    dataColumn.columnIndex = j;

                    dataColumn.value = values[i, j];
                    dataColumn.valueLength = verticalAxisValueLength;
                    dataColumn.width = 0;
                    // Adding back the minimum's share gives value * height / range, which is the
                    // height measured from zero instead of from the axis minimum.
                    dataColumn.height = tempH + chartInfo.chartVerticalAxisData.BoundaryMinValue * (height / verticalAxisValueLength);
                    dataColumn.depth = chartInfo.DrawAreaDepth;
                    // Clearing the listeners first keeps a reused sphere from gaining an extra
                    // handler on every rebuild.
                    dataColumn.onMouseDown.RemoveAllListeners();
                    dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);

                    GameObject textTip = ChartUtility.CreateTextTip(textNode, ChartUtility.DecimalApproximation(values[i, j]), SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, controlItemCount);
                    // Places the label above the sphere, raised by half the sphere size plus half
                    // the label height, and shifts it 1.5 line widths toward negative z.
                    textTip.transform.localPosition = controlObj.transform.localPosition + new Vector3(0, controlObj.transform.localScale.y * 0.5f + textTip.GetComponent<TextObjectInfo>().realHeight * 0.5f, -drawLineWidth * 0.5f * 3.0f);
                    controlItemCount += 1;
                }
            }

            int itemCount = 0;
            for (int i = 0; i < columnLength; ++i)
            {
                // Starting at 1 gives each series rowLength - 1 segments, so a single row draws no
                // lines.
                for (int j = 1; j < rowLength; ++j)
                {
                    Vector3 v1 = vecPos[j - 1, i];
                    Vector3 v2 = vecPos[j, i];
                    GameObject obj = null;

                    if (itemCount < lineNode.childCount)
                    {
                        obj = lineNode.GetChild(itemCount).gameObject;
                    }

                    // obj is null when no child is left to reuse at this index. The segment radius
                    // is half the line width, and its length is the gap between the two points.
                    obj = GenerateCylinder.GetModel(obj, drawLineWidth * 0.5f, Vector3.Distance(v1, v2), materials[i]);
                    if (obj.transform.parent == null)
                    {
                        obj.transform.SetParent(lineNode, false);
                    }
                    // Vector3.Angle is unsigned, but x grows with the row index, so each segment
                    // points toward +x. A negative turn about z by that angle therefore maps up
                    // onto the segment: a flat segment gives 90 degrees and a -90 rotation.
                    obj.transform.localRotation = Quaternion.Euler(0, 0, -Vector3.Angle(Vector3.up, (v2 - v1)));
                    obj.transform.localPosition = (v1 + v2) * 0.5f;
                    itemCount += 1;
                }
            }
            ChartUtility.DestroyChildFrom(itemCount, lineNode);
            ChartUtility.DestroyChildFrom(controlItemCount, lineControlNode);
            // Labels are counted together with the spheres, one per cell.
            ChartUtility.DestroyChildFrom(controlItemCount, textNode);
            ChartUtility.ToCenter(chartInfo, lineNode);
            ChartUtility.ToCenter(chartInfo, lineControlNode);
            ChartUtility.ToCenter(chartInfo, textNode);

            return chartObj;
        }
    }
}
