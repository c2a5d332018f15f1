/*
 * Builds a pie or ring chart whose sectors are separated by a configured padding angle. Only the
 * first column of each table row is drawn. Each sector sweeps its share of that column's total
 * times 360 degrees, minus the padding angle when there is more than one row. Sector objects under
 * "SectorNode" are reused by index and leftovers are destroyed. Each sector gets a percentage
 * label and a DataColumn holding its geometry, which PieChartBase's click handler uses to place
 * the drag controls. SetControlPosition is overridden so the second control lines up with the
 * padded end of the sector.
 */
using PriviZo.FlyingText3D;
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class PaddingPieChart : PieChartBase
    {
        /// <summary>
        /// Rebuilds the sectors in place on chartObj and returns the same object. Its side effects
        /// on chartInfo (shrunk radii, chartMat) stay for later calls.
        /// </summary>
        public override GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, PieChartType pieChartType) {
            Transform drawArea = ChartUtility.GetNode("DrawArea", chartObj.transform);
            float[,] tableValues = chartInfo.table.GetTableValues();
            Transform pieSector = ChartUtility.GetNode("SectorNode", drawArea);
            Transform chartTextNode = ChartUtility.GetNode("DrawAreaTextNode", drawArea);
            // Labels are recreated on every call rather than reused, so all old ones are removed
            // first.
            ChartUtility.DestroyChildFrom(0, chartTextNode);
            int rowLength = tableValues.GetLength(0);
            int columnLength = tableValues.GetLength(1);
            float[] columnValues = ChartTableValueRange.CalcColumnValuesIgnoreSign(tableValues);
            // The first column's total is the denominator for every sector, or 0 when the table
            // has no columns.
            float valueSum = columnValues.Length > 0 ? columnValues[0] : 0;
            // The smaller of the draw area's width and height limits the diameter.
            float drawAreaWidth = chartInfo.DrawAreaWidth < chartInfo.DrawAreaHeight ? chartInfo.DrawAreaWidth : chartInfo.DrawAreaHeight;
            // When the ring is too big it is shrunk. For example, with a limit of 100 and an outer
            // radius of 60, ratio = 100/120 ≈ 0.833, the outer radius becomes 48 and the inner
            // radius is multiplied by 0.833.
            if (chartInfo.outerCircleRadius * 2 > drawAreaWidth) {
                float ratio = drawAreaWidth / (chartInfo.outerCircleRadius * 2);
                chartInfo.outerCircleRadius = drawAreaWidth * 0.48f;
                chartInfo.innerCircleRadius *= ratio;
            }

            // One material per row, indexed by the row number i below.
            Material[] materials = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId, chartInfo.chartType, chartInfo.materials, rowLength);
            chartInfo.chartMat = materials;
            float outerCircleRadius = chartInfo.DrawAreaOuterCircleRadius;
            float innerCircleRadius = chartInfo.DrawAreaInnerCircleRadius;
            float paddingAngle = SingletonBase<ChartConfig>.Instance.pieChartPaddingAngle;
            int index = 0;
            bool isOnlyOneRow = rowLength <= 1;
            // The start is shifted by half the padding so each gap is split around the sector
            // boundary. With padding 4 and a start angle of 0, the first sector begins at 2.
            float angle = chartInfo.pieSectorStartAngle + (isOnlyOneRow ? 0 : paddingAngle * 0.5f);
            for (int i = 0; i < rowLength; i++) {
                for (int j = 0; j < columnLength && j < 1; j++) {
                    GameObject go = null;
                    // Sector objects are reused by position. GetModel receives null when no child
                    // exists yet at this index.
                    if (index < pieSector.childCount) {
                        go = pieSector.GetChild(index).gameObject;
                    }
                    float val = Mathf.Abs(tableValues[i, j]);
                    if (val < 0.0f) {
                        Debug.LogWarning("Pie Chart: Have data column value less than zero." + val);
                        val = 0.0f;
                    }
                    // With values 1 and 3 the sum is 4, giving shares of 90 and 270 degrees. With
                    // padding 4 they are drawn as 86 and 266. A zero total gives 0 degrees.
                    float valDeg = Mathf.Approximately(valueSum, 0.0f) ? 0 : val / valueSum * 360;
                    float deg = isOnlyOneRow ? valDeg : valDeg - paddingAngle;
                    go = GenerateSector.GetModel(go, outerCircleRadius, innerCircleRadius, chartInfo.DrawAreaDepth, deg, materials[i]);
                    Transform tran = go.transform;
                    // A zero value, or a share no larger than the padding, gives a hidden sector.
                    // It still uses an index, and a label is still created for it.
                    if (deg <= 0) {
                        AppUtility.SetActive(go, false);
                    }
                    else {
                        AppUtility.SetActive(go, true);
                    }
                    if (tran.parent == null) {
                        tran.SetParent(pieSector, false);
                    }
                    tran.localPosition = Vector3.zero;
                    ChartUtility.OffsetPadding(chartInfo, tran); //根据轴距偏移
                    tran.localRotation = Quaternion.Euler(0, 0, -angle);

                    DataColumn dataColumn = ChartUtility.GetComponent<DataColumn>(go);
                    dataColumn.chartInfo = chartInfo;
                    dataColumn.rowIndex = i;
                    dataColumn.columnIndex = j;
                    dataColumn.value = val;
                    dataColumn.valueLength = valueSum;
                    // The unpadded share and the total are stored for the drag controls, which
                    // convert angle to value with valueLength/360.
                    dataColumn.angle = valDeg;
                    dataColumn.depth = chartInfo.DrawAreaDepth;
                    dataColumn.outerCircleRadius = outerCircleRadius;
                    dataColumn.innerCircleRadius = innerCircleRadius;
                    dataColumn.onMouseDown.RemoveAllListeners();
                    dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);

                    // The label is the share as a percentage: a share of 90 degrees gives 0.25
                    // formatted with "p".
                    TextInfo txtInfo = ChartUtility.GetTextInfo(SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, (valDeg / 360).ToString("p"), Justify.Center, false, 0f);
                    GameObject txt = FlyingText.GetObject(null, null, txtInfo, false);
                    txt.transform.SetParent(chartTextNode, false);
                    // The label direction is the sector's local up, turned half the share around
                    // its back axis, so the label sits at the middle of the sector's share.
                    Vector3 dir = Quaternion.AngleAxis(valDeg * 0.5f, tran.TransformDirection(Vector3.back)) * tran.TransformDirection(Vector3.up) * tran.lossyScale.x;
                    // The label is placed 61.8% of the way across the ring. With an inner radius
                    // of 20 and an outer radius of 40, that is 20 + 20 × 0.618 = 32.36.
                    float dis = (outerCircleRadius - innerCircleRadius) * 0.618f + innerCircleRadius;
                    txt.transform.position = dir * dis + tran.position;
                    Transform tt = txt.transform;
                    // Pushes the label toward negative local Z by half of (depth + 0.5), in front
                    // of the sector's face.
                    tt.localPosition += new Vector3(0, 0, -(chartInfo.DrawAreaDepth + 0.5f) * 0.5f);

                    angle += valDeg;
                    index++;
                }
            }
            // Removes sector objects left over from an earlier build that had more rows.
            ChartUtility.DestroyChildFrom(index, pieSector);
            return chartObj;
        }

        /// <summary>
        /// Same as the base placement, except the second control is turned back by the padding
        /// angle. Sectors here are drawn that much narrower than their stored angle.
        /// </summary>
        protected override void SetControlPosition(Transform dataColumnTran, ChartInfo chartInfo, int rowIndex, float angle, float outerCircleRadius, float innerCircleRadius, float depth, bool isReverse) {
            if (angle < 0) {
                angle = 0.0f;
            }
            else if (angle > 360) {
                angle = 360.0f;
            }

            Vector3 dir = dataColumnTran.TransformDirection(Vector3.up) * dataColumnTran.lossyScale.y;
            Vector3 dir2 = Quaternion.AngleAxis(angle - SingletonBase<ChartConfig>.Instance.pieChartPaddingAngle, dataColumnTran.TransformDirection(Vector3.back)) * dataColumnTran.TransformDirection(Vector3.up) * dataColumnTran.lossyScale.x;
            float width = ((outerCircleRadius - innerCircleRadius) * 0.5f) + innerCircleRadius;

            GameObject controlObj = isReverse ? SingletonBase<ChartConfig>.Instance.ControlObject2 : SingletonBase<ChartConfig>.Instance.ControlObject;
            // Both controls are parented to the sector's grandparent, which in GetChart's
            // hierarchy is "DrawArea".
            controlObj.transform.SetParent(dataColumnTran.transform.parent.parent, false);
            controlObj.transform.localScale = Vector3.one * 100;
            controlObj.transform.position = dir * width + dataColumnTran.position;
            Transform linetran = controlObj.transform;
            linetran.localPosition += new Vector3(0, 0, -depth * 0.5f);
            // The first control sits at the sector's start edge, turned -90 degrees from the
            // sector's own rotation.
            controlObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90) + dataColumnTran.localRotation.eulerAngles);

            GameObject controlObj2 = isReverse ? SingletonBase<ChartConfig>.Instance.ControlObject : SingletonBase<ChartConfig>.Instance.ControlObject2;
            controlObj2.transform.SetParent(dataColumnTran.transform.parent.parent, false);
            controlObj2.transform.localScale = Vector3.one * 100;
            controlObj2.transform.position = dir2 * width + dataColumnTran.position;
            linetran = controlObj2.transform;
            linetran.localPosition += new Vector3(0, 0, -depth * 0.5f);
            controlObj2.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -(angle - SingletonBase<ChartConfig>.Instance.pieChartPaddingAngle) - 90) + dataColumnTran.localRotation.eulerAngles);
        }
    }
}
