/*
 * Copies a parsed slide table into form data: row heights, column widths and, for each column, a
 * list of cells with span counts, fill colour and text. The code reads tableCellList as row-major,
 * so the cell at row r and column c sits at index r * columnCount + c. converdInfos records, for
 * each covered position, the top-left cell whose span covers it. Columns are processed left to
 * right and rows top to bottom, so that cell is always recorded before any cell it covers is
 * looked up. Subscribers of OnCreatPPTDataTextInfoEvent fill the cell text.
 */
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Form;
using PriviZo.PPTParse;
using System;
using System.Collections.Generic;

namespace SylaTec.LO
{
    /// <summary>
    /// 表格适配到Form类
    /// </summary>
    public class TableToFormAdapter : IDisposable
    {
        /// <summary>
        /// 计算合并单元格的占位
        /// </summary>
        private List<ConverdInfo> converdInfos = new List<ConverdInfo>();

        /// <summary>
        ///创建ppt内嵌文本数据事件
        /// </summary>
        public event Action<ItemDataText, TextStandardInfo> OnCreatPPTDataTextInfoEvent;

        /// <summary>
        /// Linear search for the first record covering (row, col). It returns 0 when there is none,
        /// so an uncovered lookup reads as row 0.
        /// </summary>
        int GetFatherRow(int row, int col)
        {
            for (int i = 0; i < converdInfos.Count; i++)
            {
                if (converdInfos[i].sonRow == row && converdInfos[i].sonCol == col)
                {
                    return converdInfos[i].fatherRow;
                }
            }
            return 0;
        }

        int GetFatherCol(int row, int col)
        {
            for (int i = 0; i < converdInfos.Count; i++)
            {
                if (converdInfos[i].sonRow == row && converdInfos[i].sonCol == col)
                {
                    return converdInfos[i].fatherCol;
                }
            }
            return 0;
        }

        /// <summary>
        /// 计算合并单元格的占位，并且填充CellData的参数
        /// </summary>
        /// <param name="tableData"></param>
        /// <param name="verticalContentData"></param>
        /// <param name="index"></param>
        void FillCellData(LOSlideTableData tableData, VerticalContentData verticalContentData, int index)
        {
            // Walks one column: index, then index + columnCount, and so on, one cell per row.
            for (int remaingN = index; remaingN < tableData.tableCellList.Count; remaingN += tableData.columnCount)
            {
                CellData celldata = new CellData();
                // Turns a span count into a count of extra cells and writes it back into
                // tableData, so the input must not have been converted already. For example, 3
                // becomes 2, while 1 or 0 becomes 0.
                if (tableData.tableCellList[remaingN].numberColumnsSpanned >= 2)
                {
                    tableData.tableCellList[remaingN].numberColumnsSpanned = (tableData.tableCellList[remaingN].numberColumnsSpanned) - 1;
                }
                else
                {
                    tableData.tableCellList[remaingN].numberColumnsSpanned = 0;
                }

                if (tableData.tableCellList[remaingN].numberRowsSpanned >= 2)
                {
                    tableData.tableCellList[remaingN].numberRowsSpanned = (tableData.tableCellList[remaingN].numberRowsSpanned) - 1;
                }
                else
                {
                    tableData.tableCellList[remaingN].numberRowsSpanned = 0;
                }

                celldata.ContiansAddColumn = tableData.tableCellList[remaingN].numberColumnsSpanned;
                celldata.ContiansAddRow = tableData.tableCellList[remaingN].numberRowsSpanned;
                // Records every position the cell covers except its own. For example, a cell at
                // (1,2) with 2 extra columns and 1 extra row adds five records: (1,3), (1,4),
                // (2,2), (2,3) and (2,4).
                for (int i = 0; i <= tableData.tableCellList[remaingN].numberRowsSpanned; i++)
                {
                    for (int j = 0; j <= tableData.tableCellList[remaingN].numberColumnsSpanned; j++)
                    {
                        if (i == 0 && j == 0)
                        {//父类跳过计算
                            continue;
                        }
                        ConverdInfo converdInfo = new ConverdInfo(tableData.tableCellList[remaingN].tableRowIndex, tableData.tableCellList[remaingN].tableColumnIndex, tableData.tableCellList[remaingN].tableRowIndex + i, tableData.tableCellList[remaingN].tableColumnIndex + j);
                        converdInfos.Add(converdInfo);
                    }
                }

                //判断该cell是否是重合的cell，如果是的话，就要拿父行，父列的数据计算
                if (tableData.tableCellList[remaingN].isCovered == true)
                {
                    celldata.FatherRow = GetFatherRow(tableData.tableCellList[remaingN].tableRowIndex, tableData.tableCellList[remaingN].tableColumnIndex);
                    celldata.FatheCol = GetFatherCol(tableData.tableCellList[remaingN].tableRowIndex, tableData.tableCellList[remaingN].tableColumnIndex);
                }

                celldata.Filling.color = ColorTool.HexToColor(tableData.tableCellList[remaingN].cellBackColor);
                // Subscribers fill the cell's text item from the source TextInfo; with no
                // subscriber, nothing fills it.
                OnCreatPPTDataTextInfoEvent?.Invoke(celldata.CellFillStr.Text, tableData.tableCellList[remaingN].TextInfo);

                celldata.IsSetTextBoldFormat = true;
                celldata.IsSetTextItalicFormat = true;
                celldata.Filling.fillingType = FillingType.Color;
                celldata.IsSetTextColor = true;
                // Alpha 0 makes the text background transparent, so the cell fill shows through.
                celldata.CellFillStr.Text.BackColor = new UnityEngine.Color32(0, 0, 0, 0);
                // The text width limit is the cell's own width, even for a merged cell.
                celldata.CellFillStr.Text.MaxWidth = tableData.tableCellList[remaingN].tableCellWidth;
                verticalContentData.FormCellDataList.Add(celldata);
            }
        }

        public void TransformTableToFormData(PriviZo.Form.ItemDataForm itemDataForm, LOSlideTableData tableData)
        {
            // Does nothing if either argument is null. Otherwise it appends to the form's lists
            // without clearing them, so the form's lists should start empty.
            if (itemDataForm != null && tableData != null)
            {
                // Without this, records from a previous table would match positions in this one.
                converdInfos.Clear();
                itemDataForm.FormRowCount = tableData.rowCount;
                itemDataForm.FormColumnCount = tableData.columnCount;

                for (int i = 0; i < tableData.tableCellList.Count; i += tableData.columnCount)
                {
                    // Single-row tables round the height up to a multiple of 40, with a minimum of
                    // 40; for example, 95 becomes 120 and 0 becomes 40. The rounded value is also
                    // written back into the cell.
                    if (tableData.rowCount == 1)//兼容只有一行，高度解析是一倍cell大小的情况
                    {
                        int xx = 1;
                        while (tableData.tableCellList[i].tableCellHeight > (40 * xx))
                        {
                            xx++;
                        }
                        tableData.tableCellList[i].tableCellHeight = (40 * xx);
                        itemDataForm.RowHeightList.Add(tableData.tableCellList[i].tableCellHeight);
                    }
                    else
                    {
                        itemDataForm.RowHeightList.Add(tableData.tableCellList[i].tableCellHeight);
                    }
                    // Every row gets the same text height limit of 32.
                    itemDataForm.LimitHeightForStr.Add(32.0f);
                }

                for (int i = 0; i < tableData.columnCount; i++)
                {
                    // Column widths come from the cells of the first row.
                    itemDataForm.ColumnWidthList.Add(tableData.tableCellList[i].tableCellWidth);
                }

                for (int i = 0; i < tableData.columnCount; i++)
                {
                    VerticalContentData verticalContentData = new VerticalContentData();
                    FillCellData(tableData, verticalContentData, i);
                    itemDataForm.VerticalContentDataList.Add(verticalContentData);
                }
            }
        }

        /// <summary>
        /// After Dispose the list is null, so this instance cannot transform another table.
        /// </summary>
        public void Dispose()
        {
            OnCreatPPTDataTextInfoEvent = null;
            converdInfos.Clear();
            converdInfos = null;
        }

        /// <summary>
        /// Pairs a covered (son) position with the top-left (father) cell whose span covers it.
        /// </summary>
        class ConverdInfo
        {
            public ConverdInfo(int fatherRow, int fatherCol, int sonRow, int sonCol)
            {
                this.fatherRow = fatherRow;
                this.fatherCol = fatherCol;
                this.sonRow = sonRow;
                this.sonCol = sonCol;
            }

            public int fatherRow;
            public int fatherCol;
            public int sonRow;
            public int sonCol;
        }
    }
}
