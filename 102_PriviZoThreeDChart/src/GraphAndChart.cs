/*
 * Keeps a chart's box size, paddings and table data, and works out whether this chart is the one
 * being edited. OnSelectItem treats an item as its own when the item's root transform is this
 * object's parent. When it is, the chart becomes the shared static selection, pushes the item to
 * the ChartEvents panel callbacks, registers it with InEditChart and, in edit mode, hands it to
 * the ChartIntelligentEdit on the parent. UnselectBehaviour undoes these steps. SetCurrCellItem
 * turns 1-based cell indices into a data-column selection on that ChartIntelligentEdit.
 * OnDrawGizmos draws the padded drawing volume as a wireframe box.
 */
using PriviZo.FlyingText3D;
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class GraphAndChart : MonoBehaviour
    {
        public ChartInfo chartInfo { get; set; }

        public float width { get; set; }

        public float height { get; set; }

        public float depth { get; set; }

        public float leftPadding { get; set; }

        public float rightPadding { get; set; }

        public float topPadding { get; set; }

        public float bottomPadding { get; set; }

        /// <summary>
        /// The indices are 0-based data positions, and the table lookup adds 1 to skip the name row
        /// and name column. SetChartData is skipped for a null item, but the cell callback is still
        /// raised. Each callback fires only when something has subscribed to it.
        /// </summary>
        public void ShowEditDataColumn(int rowIndex, int columnIndex, ItemChart itemChart, bool selectCell = true)
        {
            if (SingletonBase<ChartEvents>.Instance.SetChartData != null && itemChart != null)
            {
                SingletonBase<ChartEvents>.Instance.SetChartData(itemChart);
            }
            if (SingletonBase<ChartEvents>.Instance.SetChartCell != null)
            {
                SingletonBase<ChartEvents>.Instance.SetChartCell(chartInfo.table.GetTableCell(rowIndex + 1, columnIndex + 1), selectCell);
            }
        }

        public void RefreshEditChartPanel(ItemChart itemChart)
        {
            if (SingletonBase<ChartEvents>.Instance.SetChartData != null)
            {
                SingletonBase<ChartEvents>.Instance.SetChartData(itemChart);
            }
        }
        /// <summary>
        /// This field is static, so every GraphAndChart shares it and at most one chart counts as
        /// selected. OnSelectItem sets it, and UnselectBehaviour clears it only when it is told to
        /// hide the panel.
        /// </summary>
        static GraphAndChart selectedChart = null;
        /// <summary>
        /// This is per instance and stays true only while this chart's own item is selected.
        /// UnselectBehaviour uses it to decide whether to clear InEditChart.
        /// </summary>
        private bool _choosing = false;

        public void OnSelectItem(ItemChart item)
        {
            // A null item means deselect. Only the chart that is currently choosing reacts, so all
            // other charts ignore it.
            if (item == null)
            {
                if (_choosing)
                {
                    UnselectBehaviour(true);
                }
            }
            else
            {
                // Another chart already holds the selection and the item belongs elsewhere. This
                // chart drops its edit component but keeps the panel and the static selection,
                // because the owning chart will push its own data.
                if (selectedChart != null)
                {
                    if (item.Root.transform != null && item.Root.transform != transform.parent)
                    {
                        UnselectBehaviour(false);
                        return;
                    }
                }

                _choosing = false;
                if (item.Root.transform != null && item.Root.transform == transform.parent)
                {
                    _choosing = true;
                }
                if (_choosing)
                {
                    selectedChart = this;
                    if (SingletonBase<ChartEvents>.Instance.SetChartData != null)
                    {
                        SingletonBase<ChartEvents>.Instance.SetChartData(item);
                    }

                    // This makes the item the target of InEditChart's row and column edits. Those
                    // edits call back into RefreshEditChartPanel and SetCurrCellItem.
                    InEditChart.SetInEditChart(item);

                    if (ChartConfig.IsEdit)
                    {
                        ChartIntelligentEdit ChartIntelligentEdit = ChartUtility.GetComponent<ChartIntelligentEdit>(this.transform.parent.gameObject);
                        ChartIntelligentEdit.itemChart = item;
                    }
                }
                else
                {
                    UnselectBehaviour(true);
                }
            }
        }

        public void ExitEditChart()
        {
            UnselectBehaviour(true);
        }

        private void UnselectBehaviour(bool hideChartPanel)
        {
            if (transform != null && transform.parent != null)
            {
                ChartIntelligentEdit chartIntelligentEdit = transform.parent.gameObject.GetComponent<ChartIntelligentEdit>();
                if (chartIntelligentEdit != null)
                {
                    Destroy(chartIntelligentEdit);
                    chartIntelligentEdit = null;
                }
            }

            if (hideChartPanel)
            {
                selectedChart = null;
                if (SingletonBase<ChartEvents>.Instance.SetChartData != null)
                {
                    SingletonBase<ChartEvents>.Instance.SetChartData(null);
                }
            }

            // Example: the old chart A and the new chart B both get the event. If B runs first,
            // selectedChart becomes B, and A then skips clearing InEditChart at the next check
            // because selectedChart is not A. If A runs first, it clears InEditChart and B then
            // sets it again.
            if (!_choosing)
            {
                return;
            }

            _choosing = false;
            if (selectedChart == null || selectedChart == this)
            {
                InEditChart.SetInEditChart(null);
            }
        }

        public void SetCurrCellItem(int rowIndex, int columnIndex, bool selectCell = true)
        {
            // Callers such as InEditChart.UpdateChart pass 1-based indices, so these decrements
            // bring them back to 0-based data positions.
            rowIndex--;
            columnIndex--;
            // For a line chart with child index 2, the last data row is moved back by one.
            // Example: rowCount 5 gives 4 data rows, so rowIndex 3 becomes 2.
            if (chartInfo.chartType == ChartType.Line && chartInfo.childChartIndex == 2)
            {
                if (rowIndex + 2 == chartInfo.table.rowCount)
                {
                    rowIndex--;
                }
            }

            // Nothing happens if no data column matches or if the parent has no
            // ChartIntelligentEdit, for example outside edit mode.
            DataColumn selectItem = ChartUtility.GetDataColumn(rowIndex, columnIndex, chartInfo, gameObject);
            if (selectItem != null)
            {
                ChartIntelligentEdit chartIntelligentEdit = transform.parent.gameObject.GetComponent<ChartIntelligentEdit>();
                if (chartIntelligentEdit != null)
                {
                    chartIntelligentEdit.SelectNewDataColumn(selectItem, selectCell);
                }
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Vector3 scale = this.transform.lossyScale;
            Vector3 width = this.transform.TransformDirection(Vector3.right * (this.width - leftPadding - rightPadding) * 0.5f * scale.x);
            Vector3 height = this.transform.TransformDirection(Vector3.up * (this.height - topPadding - bottomPadding) * 0.5f * scale.y);
            // These are half-extents. Each side drops its two paddings and is scaled by the world
            // scale, and depth uses a third of the stored depth.
            Vector3 depth = this.transform.TransformDirection(Vector3.forward * this.depth * 0.3333333f * 0.5f * scale.z);
            Vector3 offset = transform.position;
            // The centre moves by half the padding difference. Example: leftPadding 20 and
            // rightPadding 10 shift it +5 along x times scale.x. The first four lines trace the y
            // = -height rectangle, the next four the y = +height one, and the last four join their
            // corners.
            offset += this.transform.TransformDirection(new Vector3((leftPadding - rightPadding) * 0.5f * scale.x, (bottomPadding - topPadding) * 0.5f * scale.y, 0));
            //前面
            Gizmos.DrawLine(-width - height - depth + offset, width - height - depth + offset);
            Gizmos.DrawLine(width - height - depth + offset, width - height + depth + offset);
            Gizmos.DrawLine(width - height + depth + offset, -width - height + depth + offset);
            Gizmos.DrawLine(-width - height + depth + offset, -width - height - depth + offset);

            //后面
            Gizmos.DrawLine(-width + height - depth + offset, width + height - depth + offset);
            Gizmos.DrawLine(width + height - depth + offset, width + height + depth + offset);
            Gizmos.DrawLine(width + height + depth + offset, -width + height + depth + offset);
            Gizmos.DrawLine(-width + height + depth + offset, -width + height - depth + offset);

            //  和后面的相连接点
            Gizmos.DrawLine(-width - height - depth + offset, -width + height - depth + offset);
            Gizmos.DrawLine(width - height - depth + offset, width + height - depth + offset);
            Gizmos.DrawLine(width - height + depth + offset, width + height + depth + offset);
            Gizmos.DrawLine(-width - height + depth + offset, -width + height + depth + offset);


        }
    }
}
