/*
 * Stores chart data as a list of rows of text cells, where row 0 holds column names, column 0
 * holds row names and the rest are values. rowCount and columnCount are kept beside the list and
 * size the arrays of the value and name getters, so they must match the rows. The insert and
 * remove methods update both counts together and then renumber every cell's RowIndex and
 * ColumnIndex, which GetTableValues and GetRowNames rely on. Inserts are capped per chart type,
 * and removals keep at least two rows and two columns.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Events;


namespace PriviZo.ThreeDChart
{
    [Serializable]
    public class ChartTable
    {
        /// <summary>
        /// Per-type caps checked before an insert: 20 rows for each type, 6 columns for histogram
        /// and line, 2 for pie. The counts include the label row and column.
        /// </summary>
        public const int LimitHistogramRow = 20;
        public const int LimitHistogramColumn = 6;
        public const int LimitLineRow = 20;
        public const int LimitLineColumn = 6;
        public const int LimitPieRow = 20;
        public const int LimitPieColumn = 2;

        private List<ChartTableRow> _rows = new List<ChartTableRow>();

        /// <summary>
        /// Setting the list does not touch rowCount or columnCount, so the counts must be set as
        /// well, as ChartInfo.SetChartInfo does.
        /// </summary>
        public List<ChartTableRow> Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                _rows = value;
            }
        }

        public int columnCount = 0;
        public int rowCount = 0;

        /// <summary>
        /// Returns a grid of numbers without the label row and column: the cell at RowIndex 2,
        /// ColumnIndex 3 lands in values[1,2]. Cells that do not parse are logged and stay 0.
        /// </summary>
        public float[,] GetTableValues()
        {
            float[,] values = new float[rowCount - 1, columnCount - 1];
            for (int i = 0; i < _rows.Count; i++)
            {
                ChartTableRow chartRow = _rows[i];
                for (int j = 0; j < chartRow.RowItems.Count; j++)
                {
                    ChartTableCell chartCell = chartRow.RowItems[j];
                    if (chartCell.RowIndex > 0 && chartCell.ColumnIndex > 0)
                    {
                        float value;
                        if (float.TryParse(chartCell.Value, out value) == true)
                        {
                            values[chartCell.RowIndex - 1, chartCell.ColumnIndex - 1] = value;
                        }
                        else
                        {
                            Debug.LogError("Parse Table Value: Can't parse table value to float type." + chartCell.Value);
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Takes the column-0 cell of each row from row 1 on; a row without such a cell leaves a
        /// null entry.
        /// </summary>
        public string[] GetRowNames()
        {
            string[] names = new string[rowCount - 1];
            for (int i = 1; i < _rows.Count; i++)
            {
                ChartTableRow chartRow = _rows[i];
                for (int j = 0; j < chartRow.RowItems.Count; j++)
                {
                    ChartTableCell chartCell = chartRow.RowItems[j];
                    if (chartCell.ColumnIndex == 0)
                    {
                        names[i - 1] = chartCell.Value;
                        break;
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// Reads the header row's cells 1 to columnCount-1; with no rows the result holds
        /// columnCount-1 null entries.
        /// </summary>
        public string[] GetColumnNames()
        {
            string[] names = new string[columnCount - 1];
            if (_rows.Count > 0)
            {
                for (int i = 1; i < columnCount; i++)
                {
                    ChartTableCell chartCell = _rows[0].RowItems[i];
                    names[i - 1] = chartCell.Value;
                }
            }
            return names;
        }

        /// <summary>
        /// Bounds are checked against rowCount and columnCount rather than against the list sizes.
        /// </summary>
        public void SetData(int rowIndex, int columnIndex, string value)
        {
            if (rowIndex < rowCount && columnIndex < columnCount)
            {
                _rows[rowIndex].RowItems[columnIndex].Value = value;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when either index is outside the actual lists.
        /// </summary>
        public ChartTableCell GetTableCell(int rowIndex, int columnIndex)
        {
            if (rowIndex >= 0 && rowIndex < _rows.Count)
            {
                ChartTableRow row = _rows[rowIndex];
                if (columnIndex >= 0 && columnIndex < row.RowItems.Count)
                {
                    return row.RowItems[columnIndex];
                }
            }
            return null;
        }

        public ChartTableRow GetRow(int rowIndex)
        {
            if (rowIndex >= 0 && rowIndex < _rows.Count)
            {
                return _rows[rowIndex];
            }
            return null;
        }

        /// <summary>
        /// Collects the cell at columnIndex from each row, in row order. Rows too short are
        /// skipped, so the list can be shorter than the row count. With clone true, each cell is
        /// replaced by the result of its Clone call.
        /// </summary>
        public List<ChartTableCell> GetColumn(int columnIndex, bool clone)
        {
            List<ChartTableCell> cells = new List<ChartTableCell>();
            for (int i = 0; i < _rows.Count; i++)
            {
                ChartTableRow row = _rows[i];
                if (columnIndex >= 0 && columnIndex < row.RowItems.Count)
                {
                    ChartTableCell cell = row.RowItems[columnIndex];
                    if (clone == true)
                    {
                        cell = (ChartTableCell)cell.Clone();
                    }
                    cells.Add(cell);
                }
            }
            return cells;
        }

        /// <summary>
        /// Any chart type not listed leaves isCanAdd false, so the insert is refused. A row can go
        /// anywhere from 0 to the end, including before the header.
        /// </summary>
        public bool InsertRow(ChartType chartType, int insertIndex, ChartTableRow chartTableRow)
        {
            bool isCanAdd = false;
            switch (chartType)
            {
                case ChartType.Histogram:
                    isCanAdd = rowCount < LimitHistogramRow;
                    break;
                case ChartType.Line:
                    isCanAdd = rowCount < LimitLineRow;
                    break;
                case ChartType.Pie:
                    isCanAdd = rowCount < LimitPieRow;
                    break;
            }

            if (isCanAdd == true)
            {
                if (insertIndex >= 0 && insertIndex <= _rows.Count)
                {
                    _rows.Insert(insertIndex, chartTableRow);
                    rowCount++;
                    ResetTableCellPosition();
                    return true;
                }
            }
            return false;
        }

        public bool RemoveRow(int removeIndex)
        {
            // Refuses when only two rows remain, so the header row and one data row always stay.
            if (rowCount > 2)
            {
                if (removeIndex >= 0 && removeIndex < _rows.Count)
                {
                    _rows.RemoveAt(removeIndex);
                    rowCount--;
                    ResetTableCellPosition();
                    return true;
                }
            }
            return false;
        }

        public bool InsertColumn(ChartType chartType, int insertIndex, List<ChartTableCell> columnTableCells)
        {
            bool isCanAdd = false;
            switch (chartType)
            {
                case ChartType.Histogram:
                    isCanAdd = columnCount < LimitHistogramColumn;
                    break;
                case ChartType.Line:
                    isCanAdd = columnCount < LimitLineColumn;
                    break;
                case ChartType.Pie:
                    isCanAdd = columnCount < LimitPieColumn;
                    break;
            }

            if (isCanAdd == true)
            {
                // Needs exactly one cell per row, matched by position: columnTableCells[i] goes
                // into row i.
                if (columnTableCells.Count != _rows.Count)
                {
                    Debug.LogWarning("Can't insert table column data. Because insert column data length is invalid.");
                    return false;
                }

                bool result = false;
                for (int i = 0; i < _rows.Count; i++)
                {
                    ChartTableRow chartTableRow = _rows[i];
                    // Rows too short for the index are skipped; the column count grows if at least
                    // one row took a cell.
                    if (insertIndex >= 0 && insertIndex <= chartTableRow.RowItems.Count)
                    {
                        chartTableRow.RowItems.Insert(insertIndex, columnTableCells[i]);
                        result = true;
                    }
                }

                if (result == true)
                {
                    columnCount++;
                    ResetTableCellPosition();
                    return true;
                }
            }
            return false;
        }

        public bool RemoveColumn(int removeIndex)
        {
            // Keeps at least two columns, the label column and one series.
            if (columnCount > 2)
            {
                bool result = false;
                for (int i = 0; i < _rows.Count; i++)
                {
                    ChartTableRow chartTableRow = _rows[i];
                    if (removeIndex >= 0 && removeIndex < chartTableRow.RowItems.Count)
                    {
                        chartTableRow.RowItems.RemoveAt(removeIndex);
                        result = true;
                    }
                }

                if (result == true)
                {
                    columnCount--;
                    ResetTableCellPosition();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rewrites each cell's indices to its list position after every structural edit; for
        /// example, after a row is inserted at index 1, the cells of the former row 1 get RowIndex
        /// 2.
        /// </summary>
        private void ResetTableCellPosition()
        {
            for (int i = 0; i < _rows.Count; i++)
            {
                ChartTableRow chartTableRow = _rows[i];
                for (int j = 0; j < chartTableRow.RowItems.Count; j++)
                {
                    ChartTableCell tableCell = chartTableRow.RowItems[j];
                    tableCell.RowIndex = i;
                    tableCell.ColumnIndex = j;
                }
            }
        }
    }
}
