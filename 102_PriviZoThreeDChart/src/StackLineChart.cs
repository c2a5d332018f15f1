/*
 * Builds or rebuilds a stacked 3D line chart by passing the table through UpGradeTableToStack
 * before layout. Each row is an x position and each column is a series with its own material. A
 * first pass places a sphere with a DataColumn and a right-side value label per cell; a second
 * pass links consecutive rows of each series with cylinders. Existing children are reused by
 * index, the counts reached go to DestroyChildFrom, and the three nodes are centred at the end.
 */
using UnityEngine;
using PriviZo.FlyingText3D;

namespace PriviZo.ThreeDChart
{
    public class StackLineChart : LineChartBase
    {
        public override GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, LineChartType lineChartType)
        {
            Transform drawAreaTransform = ChartUtility.GetNode("DrawArea", chartObj.transform);
            Transform lineNode = ChartUtility.GetNode("LineNode", drawAreaTransform);
            Transform lineControlNode = ChartUtility.GetNode("LineControlNode", drawAreaTransform);
            Transform textNode = ChartUtility.GetNode("DrawAreaTextNode", drawAreaTransform);

            //element datacolumn
            float[,] values = chartInfo.table.GetTableValues();// matrix;
            // The result is not reassigned, so only changes UpGradeTableToStack makes inside the
            // values array reach the layout, labels and DataColumn values below.
            ChartUtility.UpGradeTableToStack(values);

            //draw
            int rowLength = values.GetLength(0);
            int columnLength = values.GetLength(1);

            float width = chartInfo.DrawAreaWidth;
            float height = chartInfo.DrawAreaHeight;

            float verticalAxisValueLength = chartInfo.chartVerticalAxisData.BoundaryRangeValue;
            float drawLineWidth = SingletonBase<ChartConfig>.Instance.lineChartWidth;

            var materials = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId, chartInfo.chartType, chartInfo.materials, columnLength);
            chartInfo.chartMat = materials;
            // One step of margin at each end: width 12 and 5 rows give tempW 2 and x offsets 2
            // through 10.
            float tempW = width / (float)(rowLength + 1);
            Vector3[,] vecPos = new Vector3[rowLength, columnLength];
            int controlItemCount = 0;
            for (int i = 0; i < rowLength; ++i)
            {
                for (int j = 0; j < columnLength; ++j)
                {
                    float tempH = 0;
                    // With a zero axis range the scale would divide by zero, so every point stays
                    // at tempH 0.
                    if (!Mathf.Approximately(verticalAxisValueLength, 0))
                    {
                        // Linear map into the draw area: axis minimum 10, range 50, height 5 and
                        // value 35 give tempH 2.5.
                        tempH = (((values[i, j]) - chartInfo.chartVerticalAxisData.BoundaryMinValue) * (height / verticalAxisValueLength));
                    }
                    // The first term centres the draw area inside the full chart size; vecPos
                    // keeps the result for the segment pass.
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
                    // Only a newly created primitive has no parent, so reused spheres keep their
                    // place under lineControlNode.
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
                    // Equals value * height / range, the height measured from zero instead of from
                    // the axis minimum.
                    dataColumn.height = tempH + chartInfo.chartVerticalAxisData.BoundaryMinValue * (height / verticalAxisValueLength);
                    dataColumn.depth = chartInfo.DrawAreaDepth;

                    // Clearing the listeners first keeps a reused sphere from gaining an extra
                    // handler on each rebuild.
                    dataColumn.onMouseDown.RemoveAllListeners();
                    dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);

                    GameObject textTip = ChartUtility.CreateTextTip(textNode, ChartUtility.DecimalApproximation(values[i, j]), SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, controlItemCount, Justify.Left);
                    // Labels are left-justified to the right of each sphere, offset along x by 0.7
                    // of the sphere size plus half the label width.
                    textTip.transform.localPosition = controlObj.transform.localPosition + new Vector3(controlObj.transform.localScale.x * 0.7f + textTip.GetComponent<TextObjectInfo>().realWidth * 0.5f, 0, 0);
                    controlItemCount += 1;
                }
            }

            int itemCount = 0;
            for (int i = 0; i < columnLength; ++i)
            {
                // Each series gets rowLength - 1 segments, so one row draws no lines.
                for (int j = 1; j < rowLength; ++j)
                {
                    Vector3 v1 = vecPos[j - 1, i];
                    Vector3 v2 = vecPos[j, i];
                    GameObject obj = null;

                    if (itemCount < lineNode.childCount)
                    {
                        obj = lineNode.GetChild(itemCount).gameObject;
                    }

                    // A null obj means no child is left to reuse at this index. Radius is half the
                    // line width, and length is the gap between the two points.
                    obj = GenerateCylinder.GetModel(obj, drawLineWidth * 0.5f, Vector3.Distance(v1, v2), materials[i]);
                    if (obj.transform.parent == null)
                    {
                        obj.transform.SetParent(lineNode, false);
                    }
                    // Vector3.Angle is unsigned, but the segment always heads toward +x, so a
                    // negative turn about z by that angle maps up onto it; a segment rising at 45
                    // degrees gives a -45 rotation.
                    obj.transform.localRotation = Quaternion.Euler(0, 0, -Vector3.Angle(Vector3.up, (v2 - v1)));
                    obj.transform.localPosition = (v1 + v2) * 0.5f;
                    itemCount += 1;
                }
            }
            ChartUtility.DestroyChildFrom(itemCount, lineNode);
            ChartUtility.DestroyChildFrom(controlItemCount, lineControlNode);
            // One label per cell, so the label node is trimmed with the sphere count.
            ChartUtility.DestroyChildFrom(controlItemCount, textNode);
            ChartUtility.ToCenter(chartInfo, lineNode);
            ChartUtility.ToCenter(chartInfo, lineControlNode);
            ChartUtility.ToCenter(chartInfo, textNode);

            return chartObj;
        }
    }
}
