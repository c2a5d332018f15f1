/*
 * Base for bar charts whose bars are resized by dragging a shared handle. On mouse-down over a
 * bar, the handle from ChartConfig is moved beside it, loaded with the bar's data and wired to the
 * drag callbacks. While dragging, the new value is written to the table, the cube or cylinder mesh
 * and its handle collider are rebuilt at the new height, and the value label is replaced. On drag
 * end, the whole chart is rebuilt from the table, the handle is moved to match, and the drag is
 * recorded. Subclasses build the chart through GetChart.
 */
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.ThreeDChart
{
    public abstract class HistogramBase : ChartBase
    {
        public abstract GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, HistogramType barGraphType);

        protected virtual void OnMouseDownDataColumn(DataColumn dataColumn)
        {
            //只有柱形图模型才可拖动
            if (dataColumn.chartInfo.childChartIndex == 1 || dataColumn.chartInfo.childChartIndex == 2)
            {
                GameObject controlObj = SingletonBase<ChartConfig>.Instance.ControlObject;
                // The handle goes under the bar's grandparent without keeping its world pose. Its
                // scale and rotation are then set directly.
                controlObj.transform.SetParent(dataColumn.transform.parent.parent, false);
                controlObj.transform.localScale = Vector3.one * 100f;
                controlObj.transform.localRotation = Quaternion.identity;

                SetControlPositon(dataColumn.height, controlObj.transform, dataColumn.transform);

                ChartControl chartControl = ChartUtility.GetComponent<ChartControl>(controlObj);
                chartControl.CopyFrom(dataColumn);
                // One handle object serves every bar and chart, so the old listeners are removed
                // first. Otherwise handlers from earlier presses would pile up and all fire on
                // each drag.
                chartControl.onMouseDrag.RemoveAllListeners();
                chartControl.onMouseDrag.AddListener(OnMouseDragControl);
                chartControl.onMouseDragEnd.RemoveAllListeners();
                chartControl.onMouseDragEnd.AddListener(OnMouseDragEndControl);
                AppUtility.SetActive(chartControl, true);

                // This pairs with RecordDragEnd in OnMouseDragEndControl.
                RecordDragStart(dataColumn);
            }
        }

        protected virtual void OnMouseDragControl(ChartControlInfo info)
        {
            //设置柱形数据
            info.chartInfo.table.SetData(info.rowIndex + 1, info.columnIndex + 1, ChartUtility.FloatToString(info.dragValue));

            //设置一个column的大小和位置
            HistogramType barGraphType = (HistogramType)info.chartInfo.childChartIndex;
            // depth feeds the label's z offset below, and the cylinder branch overrides it with
            // the diameter.
            float depth = info.depth;
            // Only the cube and cylinder types are reshaped. Any other type returns after the
            // table write, leaving the mesh and label untouched.
            if (barGraphType == HistogramType.ClusterGraphCube)
            {
                GenerateCube.GetModel(info.dataColumnTran.gameObject, info.width, info.newHeight, info.depth, null, ChartColliderType.BoxCollider, false);
                AttachCollider(info.dataColumnTran.gameObject, info.width, info.newHeight, info.depth);
            }
            else if (barGraphType == HistogramType.ClusterGraphCylinder)
            {
                float radius;
                // The radius is half the smaller of the bar width and the drawing-area depth.
                // Example: width 40 and DrawAreaDepth 30 give radius 15 and depth 30.
                if (info.width > info.chartInfo.DrawAreaDepth)
                {
                    radius = info.chartInfo.DrawAreaDepth * 0.5f;
                }
                else
                {
                    radius = info.width * 0.5f;
                }
                depth = radius * 2f;
                GenerateCylinder.GetModel(info.dataColumnTran.gameObject, radius, info.newHeight, null, false, 72, true);
                AttachCollider(info.dataColumnTran.gameObject, radius * 2f, info.newHeight, radius * 2f);
            }
            else
            {
                return;
            }
            // The pivot moves by half the height change, which keeps the base fixed for a mesh
            // centred on its pivot. Example: a change from 100 to 140 moves it up 20.
            info.dataColumnTran.localPosition += new Vector3(0, (info.newHeight - info.oldHeight) * 0.5f, 0);

            //设置文字
            Transform drawAreaTran = ChartUtility.FindParent(info.dataColumnTran, "DrawArea");
            Transform textNode = ChartUtility.GetNode("DrawAreaTextNode", drawAreaTran);
            int siblingIndex = info.dataColumnTran.GetSiblingIndex();
            // The label is found by the bar's sibling index. This relies on DrawAreaTextNode
            // holding one label per bar in the same order.
            Transform textTran = textNode.GetChild(siblingIndex);
            //请注意，这边的DrawAreaTextNode 是和DrawArea 是同级的,通过脚本生成的
            if (textTran != null)
            {
                TextObjectInfo textInfo = textTran.GetComponent<TextObjectInfo>();
                // The label is destroyed only when its text differs from the rounded value, so
                // drags that don't change the shown number cost nothing.
                if (textInfo.text != ChartUtility.DecimalApproximation(info.dragValue))
                {
                    GameObject.DestroyImmediate(textTran.gameObject);
                    textTran = null;
                }
            }
            if (textTran == null)
            {
                TextInfo textInfo = ChartUtility.GetTextInfo(SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, ChartUtility.DecimalApproximation(info.dragValue), Justify.Center);
                GameObject textObj = FlyingText.GetObject(null, null, textInfo);
                textObj.transform.SetParent(textNode, false);
                textObj.transform.SetSiblingIndex(siblingIndex);
                // The new label returns to the bar's sibling slot. It sits above the bar top by
                // half its own height, and in front by half the bar depth plus the text depth.
                textObj.transform.localPosition = info.dataColumnTran.localPosition + new Vector3(0, info.newHeight * 0.5f + textObj.GetComponent<TextObjectInfo>().realHeight * 0.5f, -depth * 0.5f - textInfo.depth);
            }

            SetControlPositon(info.newHeight, info.controlTran, info.dataColumnTran);
        }

        protected virtual void OnMouseDragEndControl(ChartControlInfo info)
        {
            //设置柱形数据
            info.chartInfo.table.SetData(info.rowIndex + 1, info.columnIndex + 1, ChartUtility.FloatToString(info.dragValue));

            GraphAndChart graphAndChart = AppUtility.GetComponentInParentDeep<GraphAndChart>(info.dataColumnTran);
            GameObject graphAndChartObj = null;
            if (graphAndChart != null)
            {
                graphAndChartObj = graphAndChart.gameObject;
            }
            // The chart is rebuilt from the updated table. When no GraphAndChart ancestor is
            // found, null is passed.
            ChartUtility.CreateChart(graphAndChartObj, info.chartInfo);
            DataColumn dataColumn = info.dataColumnTran.GetComponent<DataColumn>();
            // The height is read back from the DataColumn after the rebuild, so the handle matches
            // the final bar.
            SetControlPositon(dataColumn.height, info.controlTran, info.dataColumnTran);
            info.controlTran.GetComponent<ChartControl>().CopyFrom(dataColumn);
            RecordDragEnd(dataColumn);
        }

        /// <summary>
        /// The bar's local origin is its centre, so half its height is the top. Example: height
        /// 100, handle height 20 and text size 10 place the handle at local y = (100+20)*0.5 + 10 =
        /// 70. Negative heights mirror this below the bar.
        /// </summary>
        protected void SetControlPositon(float dataColumnHeight, Transform controlTran, Transform dataColumnTran)
        {
            if (dataColumnHeight >= 0)
            {
                controlTran.position = dataColumnTran.TransformPoint(new Vector3(0, (dataColumnHeight + ChartControlHeight(controlTran)) * 0.5f + SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, 0));
            }
            else
            {
                controlTran.position = dataColumnTran.TransformPoint(new Vector3(0, (dataColumnHeight - ChartControlHeight(controlTran)) * 0.5f - SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, 0));
            }

        }

        protected float ChartControlHeight(Transform controlTran)
        {
            BoxCollider boxCollider = controlTran.GetComponent<BoxCollider>();
            // This uses local scale, not world scale, so it stays in the handle's parent space.
            float controlHeight = boxCollider.size.y * controlTran.localScale.y;
            return controlHeight;
        }

        protected void AttachCollider(GameObject dataColumnObj, float dataColumnWidth, float dataColumnHeight, float dataColumnDepth)
        {
            Collider[] boxColliders = dataColumnObj.GetComponents<Collider>();
            BoxCollider boxCollider;
            // The second Collider is taken as the handle collider. A BoxCollider is added when
            // there is at most one collider.
            if (boxColliders.Length <= 1)
            {
                boxCollider = dataColumnObj.AddComponent<BoxCollider>();
            }
            else
            {
                boxCollider = boxColliders[1] as BoxCollider;
            }

            float controlHeight = 28f;
            boxCollider.size = new Vector3(dataColumnWidth, controlHeight, dataColumnDepth);
            // This makes a 28-unit slab resting on the bar top. Example: height 100 puts the
            // centre at y = 64, spanning 50 to 78.
            boxCollider.center = new Vector3(0, dataColumnHeight * 0.5f + controlHeight * 0.5f, 0);
        }
    }
}
