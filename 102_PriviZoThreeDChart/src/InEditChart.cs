/*
 * Holds the chart item currently being edited, which GraphAndChart sets and clears, and applies
 * row and column edits to its table. Each edit first checks a count limit, then snapshots
 * ChartInfo through DataConvertUtility.ConvertToInstance. It changes the table, rebuilds the chart
 * and reselects a cell through GraphAndChart, then passes the before and after snapshots to
 * ChartEvents.OnRecord when subscribed. Histogram add and delete work on columns (series), while
 * line and pie work on rows (categories). Caller indices are 0-based data positions, and row 0 and
 * column 0 of the table hold names, which explains the +1 and +2 offsets.
 */
using PriviZo.DataProvider.DataConvert;
using System.Text.RegularExpressions;

namespace PriviZo.ThreeDChart
{
    public class InEditChart
    {
        /// <summary>
        /// This is null when no chart is being edited. Every edit then stops at its check, because
        /// each check returns false for null.
        /// </summary>
        private static ItemChart _itemChart;

        public static ChartInfo chartInfo
        {
            get
            {
                if (_itemChart == null) return null;

                return _itemChart.ChartInfo;
            }
        }

        public static ItemChart itemChart
        {
            get { return _itemChart; }
        }

        public static void SetInEditChart(ItemChart itemChart)
        {
            _itemChart = itemChart;
        }

        /// <summary>
        /// Histogram, line and pie charts allow an insert while rowCount is below 20, so the table
        /// tops out at 20 rows. Any other chart type returns false.
        /// </summary>
        public static bool IsCanInsertRow()
        {
            if (_itemChart != null)
            {
                int rowCount = chartInfo.table.rowCount;
                switch (chartInfo.chartType)
                {
                    case ChartType.Histogram:
                        return rowCount < 20;
                    case ChartType.Line:
                        return rowCount < 20;
                    case ChartType.Pie:
                        return rowCount < 20;
                    default:
                        break;
                }
            }
            return false;
        }

        public static bool IsCanRemoveRow()
        {
            if (_itemChart != null)
            {
                // A row can be removed only while rowCount exceeds 2, whatever the chart type.
                return chartInfo.table.rowCount > 2;
            }
            return false;
        }

        public static bool IsCanInsertColumn()
        {
            if (_itemChart != null)
            {
                // Pie charts stop at 2 columns, while histogram and line charts stop at 6.
                int columnCount = chartInfo.table.columnCount;
                switch (chartInfo.chartType)
                {
                    case ChartType.Histogram:
                        return columnCount < 6;
                    case ChartType.Line:
                        return columnCount < 6;
                    case ChartType.Pie:
                        return columnCount < 2;
                    default:
                        break;
                }
            }
            return false;
        }

        public static bool IsCanRemoveColumn()
        {
            if (_itemChart != null)
            {
                return chartInfo.table.columnCount > 2;
            }
            return false;
        }

        public static void OnEditChart(int rowIndex, int columnIndex)
        {
            if (_itemChart != null)
            {
                GraphAndChart chartControl = _itemChart.Root.GetComponentInChildren<GraphAndChart>();
            }
        }

        /// <summary>
        /// Histogram bars are series, so adding one inserts a table column, while the line and pie
        /// handlers below work on rows.
        /// </summary>
        public static void OnAddHistogram(int rowIndex, int columnIndex)
        {
            InsertColumn(rowIndex, columnIndex);
        }

        public static void OnDeleteHistogram(int rowIndex, int columnIndex)
        {
            RemoveColumn(rowIndex, columnIndex);
        }

        public static void OnAddLine(int rowIndex, int columnIndex)
        {
            InsertRow(rowIndex, columnIndex);
        }

        public static void OnDeleteLine(int rowIndex, int columnIndex)
        {
            RemoveRow(rowIndex, columnIndex);
        }

        public static void OnAddPie(int rowIndex, int columnIndex)
        {
            InsertRow(rowIndex, columnIndex);
        }

        public static void OnDeletePie(int rowIndex, int columnIndex)
        {
            RemoveRow(rowIndex, columnIndex);
        }


        private static void InsertRow(int insertRowIndex, int columnIndex)
        {
            if (!IsCanInsertRow())
            {
                return;
            }
            // This is the before snapshot for the edit record, taken before any change.
            ChartInfo cloneChartInfo = DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo;
            // 获取最大的"类别"数量
            var rowNameKey = "类别";
            var rowData = chartInfo.table.GetColumn(0, false);
            if (rowData != null)
            {
                int count = 0; // 记录最大的"数值"
                // The scan starts at 1 to skip the header cell. Names containing the key have
                // every non-digit removed, and the largest number found wins. Example: names with
                // 1 and 3 produce the key followed by 4, and no match produces the key plus 1. If
                // column 0 is null, the bare key is kept.
                for (int i = 1; i < rowData.Count; i++)
                {
                    if (rowData[i].Value.Contains(rowNameKey))
                    {
                        var result = Regex.Replace(rowData[i].Value, @"[^\d]*", ""); //非数字转换为 ""
                        if (!string.IsNullOrEmpty(result))
                        {
                            int no;
                            if (int.TryParse(result, out no))
                            {
                                if (no > count)
                                {
                                    count = no;
                                }
                            }
                        }
                    }
                }
                if (count > 0)
                {
                    rowNameKey += (count + 1).ToString();
                }
                else
                {
                    rowNameKey += "1";
                }
            }

            var currRow = chartInfo.table.GetRow(insertRowIndex + 1); // 因为开始数据结构里多一行空行，点击 + 号需要多加一行
            if (currRow != null)
            {
                // The row is cloned so the source row stays as it is.
                currRow = (currRow.Clone() as ChartTableRow);
                // Every cell first gets the default value, then the name cell and all cells except
                // the clicked column are overwritten. Example: a default of 80 leaves 80 in the
                // clicked column and "0" elsewhere.
                SetCellDefaultValue(currRow.RowItems);

                if (currRow.RowItems.Count > 0)
                {
                    currRow.RowItems[0].Value = rowNameKey;
                }
                for (int i = 1; i < currRow.RowItems.Count; i++)
                {
                    // 列表新增加的行，如果复制之后，需要只有在原值的X坐标显示原数值，其它位置显示为0
                    if (i != columnIndex + 1)
                    {
                        currRow.RowItems[i].Value = "0";
                    }
                }
                // The new row goes right after the cloned row. It is then selected as data row
                // insertRowIndex + 1.
                chartInfo.InsertRow(insertRowIndex + 2, currRow);
                UpdateChart(insertRowIndex + 1, columnIndex);

                // 记录图表编辑器操作行为
                if (SingletonBase<ChartEvents>.Instance.OnRecord != null)
                {
                    SingletonBase<ChartEvents>.Instance.OnRecord(cloneChartInfo, DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo);
                }
            }
        }

        private static void RemoveRow(int removeRowIndex, int columnIndex)
        {
            if (!IsCanRemoveRow())
            {
                return;
            }
            ChartInfo cloneChartInfo = DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo;
            chartInfo.RemoveRow(removeRowIndex + 1);
            // Selection moves to the data row before the removed one.
            UpdateChart(removeRowIndex - 1, columnIndex);

            // 记录图表编辑器操作行为
            if (SingletonBase<ChartEvents>.Instance.OnRecord != null)
            {
                SingletonBase<ChartEvents>.Instance.OnRecord(cloneChartInfo, DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo);
            }
        }

        private static void InsertColumn(int rowIndex, int insertColumnIndex)
        {
            if (!IsCanInsertColumn())
            {
                return;
            }
            ChartInfo cloneChartInfo = DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo;

            // 获取最大的"系列"数量
            var columnNameKey = "系列";
            // Series names use the same max-plus-one naming over row 0 as row names use over
            // column 0.
            var columnData = chartInfo.table.GetRow(0);
            if (columnData != null)
            {
                int count = 0; // 记录最大的"数值"
                for (int i = 1; i < columnData.RowItems.Count; i++)
                {
                    if (columnData.RowItems[i].Value.Contains(columnNameKey))
                    {
                        var result = Regex.Replace(columnData.RowItems[i].Value, @"[^\d]*", ""); //非数字转换为 ""
                        if (!string.IsNullOrEmpty(result))
                        {
                            int no;
                            if (int.TryParse(result, out no))
                            {
                                if (no > count)
                                {
                                    count = no;
                                }
                            }
                        }
                    }
                }
                if (count > 0)
                {
                    columnNameKey += (count + 1).ToString();
                }
                else
                {
                    columnNameKey += "1";
                }
            }

            var currColumn = chartInfo.table.GetColumn(insertColumnIndex + 1, true);
            SetCellDefaultValue(currColumn);

            if (currColumn.Count > 0)
            {
                currColumn[0].Value = columnNameKey;
            }
            // The clicked row keeps the default value, and every other data cell becomes "0".
            for (int i = 1; i < currColumn.Count; i++)
            {
                if (i != rowIndex + 1)
                {
                    currColumn[i].Value = "0";
                }
            }
            // The new column goes right after the source column, and selection moves to it.
            chartInfo.InsertColumn(insertColumnIndex + 2, currColumn);
            UpdateChart(rowIndex, insertColumnIndex + 1);

            // 记录图表编辑器操作行为
            if (SingletonBase<ChartEvents>.Instance.OnRecord != null)
            {
                SingletonBase<ChartEvents>.Instance.OnRecord(cloneChartInfo, DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo);
            }
        }

        private static void RemoveColumn(int rowIndex, int removeColumnIndex)
        {
            if (!IsCanRemoveColumn())
            {
                return;
            }
            ChartInfo cloneChartInfo = DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo;
            chartInfo.RemoveColumn(removeColumnIndex + 1);
            // Selection moves to the column before the removed one.
            UpdateChart(rowIndex, removeColumnIndex - 1);

            // 记录图表编辑器操作行为
            if (SingletonBase<ChartEvents>.Instance.OnRecord != null)
            {
                SingletonBase<ChartEvents>.Instance.OnRecord(cloneChartInfo, DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo);
            }
        }

        private static void UpdateChart(int rowIndex, int columnIndex)
        {
            // The chart is rebuilt first so the data columns exist before SetCurrCellItem looks
            // one up. The indices are passed 1-based, and SetCurrCellItem turns them back into
            // 0-based positions.
            _itemChart.UpdateChart(true);
            GraphAndChart chartControl = _itemChart.Root.GetComponentInChildren<GraphAndChart>();
            chartControl.RefreshEditChartPanel(_itemChart);
            chartControl.SetCurrCellItem(rowIndex + 1, columnIndex + 1);
        }

        private static void SetCellDefaultValue(System.Collections.Generic.List<ChartTableCell> list)
        {
            // The default is the axis's upper boundary minus one main unit. Example: boundary 100
            // and unit 20 give "80".
            string value = ChartUtility.FloatToString(chartInfo.chartVerticalAxisData.BoundaryMaxValue - chartInfo.chartVerticalAxisData.MainUnit);
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Value = value;
            }
        }
    }
}
