/*
 * Base for pie charts. It turns a click on a sector into two drag controls and turns control drags
 * into table edits. The two controls are the ChartConfig singleton's ControlObject and
 * ControlObject2, placed at the sector's two edges. A drag changes the clicked row's value, and
 * CalcSectorValue takes the difference from, or gives it to, the following rows (clockwise) or
 * preceding rows (counter-clockwise). When the walk wraps past the table's end, the start angle is
 * shifted. The chart is then rebuilt through the subclass's GetChart and both controls are
 * refreshed and placed again. Drag end records the change and re-runs the click handling.
 */
using DG.Tweening;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace PriviZo.ThreeDChart {
    public abstract class PieChartBase : ChartBase {
        public abstract GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, PieChartType pieChartType);

        /// <summary>
        /// Controls are shown only when the table has more than two rows. Otherwise any visible
        /// control is hidden.
        /// </summary>
        protected virtual void OnMouseDownDataColumn(DataColumn dataColumn) {
            if (dataColumn == null) {
                Debug.LogError("Pie chart data column is null.");
                return;
            }
            if (dataColumn.chartInfo.table.rowCount > 2) {
                SetControlPosition(dataColumn.transform, dataColumn.chartInfo, dataColumn.rowIndex, dataColumn.angle, dataColumn.outerCircleRadius, dataColumn.innerCircleRadius, dataColumn.depth, false);
                // ControlObject edits counter-clockwise and ControlObject2 edits clockwise. Both
                // are loaded from the clicked sector.
                PieChartControl pace = ChartUtility.GetComponent<PieChartControl>(SingletonBase<ChartConfig>.Instance.ControlObject);
                pace.CopyFrom(dataColumn);
                pace.isClockwiseIncreasing = false;
                pace.onMouseDrag.RemoveAllListeners();
                pace.onMouseDrag.AddListener(OnMouseDragControl);
                pace.onMouseDragEnd.RemoveAllListeners();
                pace.onMouseDragEnd.AddListener(OnMouseDragEndControl);
                AppUtility.SetActive(SingletonBase<ChartConfig>.Instance.ControlObject, true);

                PieChartControl pace2 = ChartUtility.GetComponent<PieChartControl>(SingletonBase<ChartConfig>.Instance.ControlObject2);
                pace2.CopyFrom(dataColumn);
                pace2.isClockwiseIncreasing = true;
                pace2.onMouseDrag.RemoveAllListeners();
                pace2.onMouseDrag.AddListener(OnMouseDragControl);
                pace2.onMouseDragEnd.RemoveAllListeners();
                pace2.onMouseDragEnd.AddListener(OnMouseDragEndControl);
                AppUtility.SetActive(SingletonBase<ChartConfig>.Instance.ControlObject2, true);

                // Paired with RecordDragEnd in OnMouseDragEndControl.
                RecordDragStart(dataColumn);
            }
            else {
                SingletonBase<ChartConfig>.Instance.HideControl();
            }
        }

        protected virtual void OnMouseDragControl(PieChartControlInfo info) {
            float[,] tableValues = info.chartInfo.table.GetTableValues();
            int rowLength = tableValues.GetLength(0);
            int columnLength = tableValues.GetLength(1);
            // A near-zero change is treated as exactly zero, so CalcSectorValue does not touch
            // neighbours over rounding noise.
            float valDelta = Mathf.Approximately(info.newValue - info.oldValue, 0) ? 0 : info.newValue - info.oldValue;
            // totalDelta keeps the requested change, while valDelta is reduced by CalcSectorValue
            // to the part no row could absorb.
            float totalDelta = valDelta;
            bool isComplete = false; // 用于饼图控制单元
            bool isDegreesDecreasing = false;
            if (info.isClockwiseIncreasing) {
                // 顺时针旋转
                int startIndex = info.rowIndex + 1;
                // 当较大百分比跨0度角时修正起始位置
                if (startIndex == rowLength) {
                    // The last row's clockwise neighbour is row 0, and wrapping means the start
                    // angle must move.
                    startIndex = 0;
                    isComplete = true;
                }
                else if (info.newValue > info.oldValue) {
                    // When growing and all following rows are already 0, the change is taken from
                    // the start of the table instead.
                    bool hasSameColumnValue = true;
                    for (int i = startIndex; i < rowLength; i++) {
                        if (!Mathf.Approximately(tableValues[i, 0], 0)) {
                            hasSameColumnValue = false;
                        }
                    }
                    if (hasSameColumnValue) {
                        startIndex = 0;
                        isComplete = true;
                    }
                }

                // Rows are visited until one absorbs the remaining change.
                for (int i = startIndex; i < rowLength; i++) {
                    bool isBreak;
                    CalcSectorValue(info, tableValues, columnLength, ref valDelta, i, out isBreak);
                    if (isBreak)
                        break;
                }
            }
            else {
                // 逆时针旋转
                int startIndex = info.rowIndex - 1;
                // 当较大百分比跨0度角时修正起始位置
                if (startIndex == -1) {
                    // The first row's counter-clockwise neighbour is the last row, so the start
                    // angle must move the other way.
                    startIndex = rowLength - 1;
                    isDegreesDecreasing = true;
                }
                else if (info.newValue > info.oldValue) {
                    bool hasSameColumnValue = true;
                    for (int i = startIndex; i >= 0; i--) {
                        if (!Mathf.Approximately(tableValues[i, 0], 0)) {
                            hasSameColumnValue = false;
                        }
                    }
                    if (hasSameColumnValue) {
                        startIndex = rowLength - 1;
                        isDegreesDecreasing = true;
                    }
                }

                // Rows are walked backwards until one absorbs the remainder.
                for (int i = startIndex; i >= 0; i--) {
                    bool isBreak;
                    CalcSectorValue(info, tableValues, columnLength, ref valDelta, i, out isBreak);
                    if (isBreak)
                        break;
                }
            }

            // The start angle moves by the absorbed fraction of the angle change. If all of a
            // change of 10 is absorbed and the angle grew by 18, the start moves by 18.
            if (!Mathf.Approximately(totalDelta, 0)) {
                if (isComplete) {
                    info.chartInfo.pieSectorStartAngle += (totalDelta - valDelta) / totalDelta * (info.newAngle - info.oldAngle);
                }
                if (isDegreesDecreasing) {
                    info.chartInfo.pieSectorStartAngle -= (totalDelta - valDelta) / totalDelta * (info.newAngle - info.oldAngle);
                }
            }

            // The clicked row gets only what the neighbours gave up. Old 20, requested +10,
            // unabsorbed 4 gives 26. SetData takes 1-based indices.
            info.chartInfo.table.SetData(info.rowIndex + 1, info.columnIndex + 1, ChartUtility.FloatToString(info.oldValue + totalDelta - valDelta));
            Transform chartObjTran = ChartUtility.FindParent(info.dataColumnTran, "PieChart");
            // Rebuilding reuses the same sector objects, so info.dataColumnTran still points at
            // the clicked sector.
            GetChart(chartObjTran.gameObject, info.chartInfo, (PieChartType)info.chartInfo.childChartIndex);

            ChartUtility.ClearTempMaterial();

            DataColumn dataColumn = info.dataColumnTran.GetComponent<DataColumn>();
            SingletonBase<ChartConfig>.Instance.ControlObject.GetComponent<PieChartControl>().CopyFrom(dataColumn);
            SingletonBase<ChartConfig>.Instance.ControlObject2.GetComponent<PieChartControl>().CopyFrom(dataColumn);
            // Both controls are reloaded from the rebuilt sector's DataColumn before placement, so
            // their angle and value match the new table.
            SetControlPosition(info.dataColumnTran, info.chartInfo, info.rowIndex, dataColumn.angle, info.outerCircleRadius, info.innerCircleRadius, info.depth, info.isReverse);
        }

        /// <summary>
        /// Applies the remaining change to the first column of row i. If its magnitude exceeds the
        /// remainder, it absorbs all of it and stops the walk. Otherwise it is set to 0 and the
        /// remainder passes on. Example: remainder 10 and value 4 gives 0 and remainder 6, then
        /// value 15 becomes 9 and the walk stops. A negative remainder (shrinking) makes the
        /// neighbour grow: 4 with -3 becomes 7.
        /// </summary>
        protected void CalcSectorValue(PieChartControlInfo info, float[,] tableValues, int columnLength, ref float valueDelta, int i, out bool isBreak) {
            isBreak = false;
            // 只支持取一列数据
            for (int j = 0; j < columnLength && j < 1; j++) {
                float val = tableValues[i, j];
                float diff = Mathf.Abs(val) - valueDelta;
                if (!Mathf.Approximately(diff, 0) && diff > 0) {
                    if (val >= 0) {
                        // 重新计算
                        float newDiff = val - valueDelta;
                        info.chartInfo.table.SetData(i + 1, j + 1, ChartUtility.FloatToString(newDiff));
                    }
                    else {
                        info.chartInfo.table.SetData(i + 1, j + 1, ChartUtility.FloatToString(val + valueDelta));
                    }
                    valueDelta = 0;
                    isBreak = true;
                    return;
                }
                // Also reached when the value equals the remainder, which zeroes the row.
                info.chartInfo.table.SetData(i + 1, j + 1, "0");
                valueDelta -= val;
            }
        }

        /// <summary>
        /// Places one control at the sector's start edge (its local up) and the other at that
        /// direction turned by angle. Both sit at mid-radius, are pushed half the depth toward
        /// negative Z and are scaled 100. isReverse swaps which object takes which edge. angle is
        /// clamped to 0 to 360.
        /// </summary>
        protected virtual void SetControlPosition(Transform dataColumnTran, ChartInfo chartInfo, int rowIndex, float angle, float outerCircleRadius, float innerCircleRadius, float depth, bool isReverse) {
            if (angle < 0) {
                angle = 0.0f;
            }
            else if (angle > 360) {
                angle = 360.0f;
            }

            Vector3 dir = dataColumnTran.TransformDirection(Vector3.up) * dataColumnTran.lossyScale.y;
            Vector3 dir2 = Quaternion.AngleAxis(angle, dataColumnTran.TransformDirection(Vector3.back)) * dataColumnTran.TransformDirection(Vector3.up) * dataColumnTran.lossyScale.x;
            float width = ((outerCircleRadius - innerCircleRadius) * 0.5f) + innerCircleRadius;

            GameObject controlObj = isReverse ? SingletonBase<ChartConfig>.Instance.ControlObject2 : SingletonBase<ChartConfig>.Instance.ControlObject;
            controlObj.transform.SetParent(dataColumnTran.transform.parent.parent, false);
            controlObj.transform.localScale = Vector3.one * 100;
            controlObj.transform.position = dir * width + dataColumnTran.position;
            Transform linetran = controlObj.transform;
            linetran.localPosition += new Vector3(0, 0, -depth * 0.5f);
            controlObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90) + dataColumnTran.localRotation.eulerAngles);

            GameObject controlObj2 = isReverse ? SingletonBase<ChartConfig>.Instance.ControlObject : SingletonBase<ChartConfig>.Instance.ControlObject2;
            controlObj2.transform.SetParent(dataColumnTran.transform.parent.parent, false);
            controlObj2.transform.localScale = Vector3.one * 100;
            controlObj2.transform.position = dir2 * width + dataColumnTran.position;
            linetran = controlObj2.transform;
            linetran.localPosition += new Vector3(0, 0, -depth * 0.5f);
            controlObj2.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle - 90) + dataColumnTran.localRotation.eulerAngles);
        }

        /// <summary>
        /// Re-running the click handling reloads both controls from the edited sector and puts them
        /// back at its edges.
        /// </summary>
        protected virtual void OnMouseDragEndControl(PieChartControlInfo info) {
            DataColumn dataColumn = info.dataColumnTran.GetComponent<DataColumn>();
            RecordDragEnd(dataColumn);
            OnMouseDownDataColumn(dataColumn);
        }
    }
}
