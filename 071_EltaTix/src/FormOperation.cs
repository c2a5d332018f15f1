/*
 * Edits the table items picked in the editor: deleting and inserting rows and columns, and setting
 * cell opacity, fill colour, gradient, texture and style. Each row or column operation takes its
 * target form from the current selection and widens the selected cell range along merged cells. It
 * records an undo step around the change and rewrites the per-column cell data lists together with
 * the row-height or column-width lists. It then has FormDisplayManager recompute text heights and
 * layout, and moves the text input to a nearby cell. Rows and columns are 1-based in the selection
 * and in FatherRow and FatheCol, where 0 marks a cell not covered by a merge, so list indices are
 * offset by one throughout.
 */
using Autofac;
using GalroRo;
using EltaTix.UndoRedoOperations;
using PriviZo.Form;
using PriviZo.Form.Drag;
using PriviZo.UndoRedo;
using SylaTec;
using System.Collections.Generic;
using MathfHelper = BasicOperation.MathfHelper;

namespace EltaTix
{
    /// <summary>
    /// Holds no fields of its own; each call reads the current selection afresh from the
    /// ItemSelection service, so the result depends on what is selected at the time of the call.
    /// </summary>
    internal class FormOperation
    {
        /// <summary>
        /// Deletes the rows touched by the widened selection as one undoable step; when the
        /// selection covers every row, the selected items are deleted through DeleteItem instead,
        /// and no undo record is started here.
        /// </summary>
        public void DeleteRow()
        {
            ItemFormComp itemForm = GetSelectForm();

            if (itemForm == null)
            {
                LogHelper.Log("当前选中的ItemFormComp未赋值", LogHelper.LogType.Error);
                return;
            }

            int startRow = 0;
            int containsRowNum = 0;
            GetRowCtains(ref startRow,
                          ref containsRowNum,
                          itemForm);
            // Zero means nothing is selected, because GetRowCtains leaves both outputs at their
            // initial 0 in that case.
            if (containsRowNum == 0)
                return;

            // Removing every row would leave no table, so DeleteItem runs instead; it deletes
            // every selected item, not only this form.
            if (containsRowNum >= itemForm.FormRowCount)
            {
                DeleteItem();
                return;
            }

            DeactivateInputField();

            List<ItemFormComp> itemFormList = new List<ItemFormComp>();
            itemFormList.Add(itemForm);
            // Captures the form before DelRowData changes it; EndRecord at the end captures the
            // result and pushes the operation onto the undo history.
            var undoHandle = StartRecord(itemFormList);

            DelRowData(itemForm, startRow, containsRowNum);

            // Focus goes to the first column's cell at startRow, which after the deletion holds
            // the first row that was below the range; when the range reached the bottom, the row
            // is clamped to the new last row. Example: 5 rows, rows 4-5 deleted, 3 rows remain, so
            // searchRow 4 becomes 3.
            int searchRow = startRow;
            if (searchRow > itemForm.itemDataForm.RowHeightList.Count)
                searchRow = itemForm.itemDataForm.RowHeightList.Count;
            VerticalContent vcTemp = itemForm.VerticalContentList[0];
            // FormItemList is 0-based while searchRow is 1-based.
            FormItem tempItem = vcTemp.FormItemList[searchRow - 1];
            if (tempItem != null)
                Text3DInputUtility.Instance.ShowInput<FormText3DInput>(tempItem.itemFormCell.itemText);
            EndRecord(undoHandle);
        }

        /// <summary>
        /// 选中表格的起始行、包含行数
        /// </summary>
        private void GetRowCtains(ref int startRow, ref int containsRowNum, ItemFormComp itemForm)
        {
            FormItemDrag.SelectedItemCellData ctrlData = itemForm.FormItemDrag.SelectedCellData;
            // With no selection both outputs keep the values the caller passed in, which callers
            // set to 0.
            if (!ctrlData.isSelected) return;

            startRow = ctrlData.startRow;
            int endRow = startRow;
            //判断是否拖动了表格
            int startSelectCol = ctrlData.startCol;
            int startSelectRow = ctrlData.startRow;
            int endSelectCol = ctrlData.endCol;
            int endSelectRow = ctrlData.endRow;

            // The raw drag corners may be in either order and may cut through merged cells;
            // SetItemRowSelect returns the widened row range through startRow and endRow.
            SetItemRowSelect(itemForm, ref startRow, ref endRow, startSelectCol, startSelectRow, endSelectCol, endSelectRow);
            // The count is inclusive: rows 2 to 4 give 3.
            containsRowNum = (endRow - startRow) + 1;
        }

        /// <summary>
        /// 删除行
        /// </summary>
        private void DelRowData(ItemFormComp itemForm, int startRow, int delNum)
        {
            // Works in three passes: rewrite merge spans that touch the deleted rows while every
            // row is still at its old index, remove the rows, then renumber parent-row references
            // below them. The first pass indexes rows by their old positions, so it has to run
            // before the removal.
            for (int i = 0; i < itemForm.FormColumnCount; i++)
            {
                // The cell just above the deleted range loses delNum from its row span when its
                // span reaches across the range, and all of it when the span ends inside the range.
                // Row 1 has no cell above it.
                if (startRow > 1)
                {
                    // startRow - 2 is the 0-based index of the row just above the range. Example
                    // with delNum 2: ContiansAddRow 3 becomes 1, and ContiansAddRow 1 becomes 0.
                    CellData cellData = itemForm.VerticalContentDataList[i].FormCellDataList[startRow - 2];
                    if (cellData.ContiansAddRow >= delNum)
                        cellData.ContiansAddRow -= delNum;
                    else
                        cellData.ContiansAddRow = 0;
                }

                // j walks the deleted rows as 0-based indices; startRow + delNum - 1 is the
                // 0-based index of the first row after the range.
                for (int j = startRow - 1; j < startRow + delNum - 1; j++)
                {
                    CellData cell = itemForm.VerticalContentDataList[i].FormCellDataList[j];
                    // A merge that starts inside the deleted range but reaches below it keeps its
                    // lower part. The first row after the range takes the reduced span, and the
                    // merge's other cells there point to startRow as their parent row, because the
                    // rows after the range move up into startRow.
                    if ((cell.ContiansAddRow + j + 1) > (startRow + delNum - 1))
                    {
                        // Example: startRow 3, delNum 2 deletes rows 3-4. A cell at row 4 (j = 3)
                        // adding 2 rows spans rows 4-6, and 2 + 3 + 1 = 6 > 4, so m runs over
                        // indices 4-5, that is rows 5-6. Row 5 in this column gets ContiansAddRow
                        // 3 + 2 - 4 = 1 and no parent, and the other cells of the merge get
                        // FatherRow 3.
                        for (int m = startRow + delNum - 1; m <= (j + cell.ContiansAddRow); m++)
                        {
                            // n runs over the merge's columns, starting at the current column i.
                            for (int n = i; n <= i + cell.ContiansAddColumn; n++)
                            {
                                CellData tempCell = itemForm.VerticalContentDataList[n].FormCellDataList[m];
                                if (n == i && m == (startRow + delNum - 1))
                                {
                                    tempCell.ContiansAddRow = j + cell.ContiansAddRow - (startRow + delNum - 1);
                                    tempCell.ContiansAddColumn = cell.ContiansAddColumn;
                                    tempCell.FatheCol = 0;
                                    tempCell.FatherRow = 0;
                                }
                                else
                                    tempCell.FatherRow = startRow;
                            }
                        }
                    }
                }
            }

            // Removing at the same index delNum times takes out consecutive rows, because each
            // removal shifts later rows up. Row heights, text height limits and every column's
            // cell list are cut together so their indices stay aligned.
            for (int i = 0; i < delNum; i++)
            {
                itemForm.itemDataForm.RowHeightList.RemoveAt(startRow - 1);
                itemForm.itemDataForm.LimitHeightForStr.RemoveAt(startRow - 1);
                for (int j = 0; j < itemForm.FormColumnCount; j++)
                {
                    VerticalContentData vMainData = itemForm.VerticalContentDataList[j];
                    CellData cData = vMainData.FormCellDataList[startRow - 1];
                    vMainData.FormCellDataList.Remove(cData);
                }
            }

            // Parent rows below the range move up by delNum. The startRow references written in
            // the first pass are not above startRow + delNum - 1, so they stay as they are.
            // Example: rows 3-4 deleted, a FatherRow of 6 becomes 4.
            for (int i = 0; i < itemForm.FormColumnCount; i++)
            {
                foreach (CellData cData in itemForm.VerticalContentDataList[i].FormCellDataList)
                {
                    if (cData.FatherRow > startRow + delNum - 1)
                        cData.FatherRow -= delNum;
                }
            }

            // Lowered before the selection check below, which compares against the new row count.
            itemForm.FormRowCount -= delNum;

            // If both ends of the selection now lie past the last row the selection is dropped; if
            // only one does, that end moves to the last row. Example: 4 rows left and a selection
            // of rows 4-6 gives endRow 4.
            var selectedData = itemForm.FormItemDrag.SelectedCellData;
            if (selectedData.isSelected)
            {
                if (selectedData.startRow > itemForm.FormRowCount && selectedData.endRow > itemForm.FormRowCount)
                {
                    selectedData.startCol = 0;
                    selectedData.isSelected = false;
                }
                else if (selectedData.startRow > itemForm.FormRowCount)
                {
                    selectedData.startRow = itemForm.FormRowCount;
                }
                else if (selectedData.endRow > itemForm.FormRowCount)
                {
                    selectedData.endRow = itemForm.FormRowCount;
                }
                // Written back so FormItemDrag receives the edited selection value.
                itemForm.FormItemDrag.SelectedCellData = selectedData;
            }

            // Text heights are recomputed first, then the layout is rebuilt with the upper-left
            // corner held fixed.
            FormDisplayManager.Instance.RefCellTextHeight(itemForm);
            FormDisplayManager.Instance.ReCalcFormPosition(itemForm, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, true);
        }

        /// <summary>
        /// 计算被影响到的表格行
        /// </summary>
        private static void SetItemRowSelect(ItemFormComp itemForm, ref int startRow, ref int endRow, int startSelectCol, int startSelectRow, int endSelectCol, int endSelectRow)
        {
            // Normalises the two drag corners to top-left and bottom-right, so a drag made upward
            // or leftward gives the same range. Example: start (column 3, row 5) and end (column
            // 1, row 2) give columns 1-3 and rows 2-5.
            int tempSCol = startSelectCol > endSelectCol ? endSelectCol : startSelectCol;
            int tempECol = (tempSCol == startSelectCol) ? endSelectCol : startSelectCol;
            int tempSRow = startSelectRow > endSelectRow ? endSelectRow : startSelectRow;
            int tempERow = (tempSRow == startSelectRow) ? endSelectRow : startSelectRow;
            int tmpStartRow = tempSRow;
            int tmpEndRow = tempERow;
            // Walks each selected column as a 0-based index and reads its cells at the top and the
            // bottom selected row.
            for (int i = tempSCol - 1; i < tempECol; i++)
            {
                CellData cellData = itemForm.VerticalContentDataList[i].FormCellDataList[tempSRow - 1];

                // A covered top cell moves the start row to the row where its merge begins. The
                // first column sets the value outright; later columns can only change it to a
                // larger row.
                if (cellData.FatherRow != 0)
                {
                    if (i == tempSCol - 1)
                        tmpStartRow = cellData.FatherRow;
                    else if (tmpStartRow < cellData.FatherRow)
                        tmpStartRow = cellData.FatherRow;
                }

                // The range ends at the last row of whatever holds the bottom cell: for a covered
                // cell that is the parent's row plus the parent's extra rows, otherwise the cell's
                // own row plus its own extra rows. Example: bottom row 3 covered by a merge
                // starting at row 2 that adds 2 rows gives 2 + 2 = 4.
                CellData temp = itemForm.VerticalContentDataList[i].FormCellDataList[tempERow - 1];
                int tempRow = tempERow;
                if (temp.FatherRow != 0)
                {
                    CellData fatherData = itemForm.VerticalContentDataList[temp.FatheCol - 1].FormCellDataList[temp.FatherRow - 1];
                    tempRow = temp.FatherRow + fatherData.ContiansAddRow;
                }
                else
                {
                    tempRow = tempERow + temp.ContiansAddRow;
                }

                // The first column sets the end row; later columns keep the smallest end found.
                if (i == tempSCol - 1)
                    tmpEndRow = tempRow;
                else if (tmpEndRow > tempRow)
                    tmpEndRow = tempRow;
            }
            startRow = tmpStartRow;
            endRow = tmpEndRow;
        }

        /// <summary>
        /// Column counterpart of DeleteRow: widens the selection along merges and removes those
        /// columns under one undo record, or deletes the selected items when every column is
        /// selected.
        /// </summary>
        public void DeleteColumn()
        {
            ItemFormComp itemForm = GetSelectForm();

            if (itemForm == null)
            {
                LogHelper.Log("当前选中的ItemFormComp未赋值", LogHelper.LogType.Error);
                return;
            }

            int startCol = 0;
            int containsColNum = 0;
            GetColumnCtains(ref startCol,
                          ref containsColNum,
                          itemForm);
            if (containsColNum == 0)
                return;

            // The selected count is compared with the number of stored column widths.
            if (containsColNum >= itemForm.itemDataForm.ColumnWidthList.Count)
            {
                DeleteItem();
                return;
            }

            DeactivateInputField();

            List<ItemFormComp> itemFormList = new List<ItemFormComp>();
            itemFormList.Add(itemForm);
            var undoHandle = StartRecord(itemFormList);

            DelColData(itemForm, startCol, containsColNum);

            // Focus goes to the top cell of the column now at startCol, clamped to the last column
            // when the deleted range reached the right edge. Example: 4 columns, columns 3-4
            // deleted, so startCol 3 becomes 2.
            int searchCol = startCol;
            if (startCol > itemForm.itemDataForm.ColumnWidthList.Count)
                searchCol = itemForm.itemDataForm.ColumnWidthList.Count;
            VerticalContent vcTemp = itemForm.VerticalContentList[searchCol - 1];
            FormItem tempItem = vcTemp.FormItemList[0];
            if (tempItem != null)
                Text3DInputUtility.Instance.ShowInput<FormText3DInput>(tempItem.itemFormCell.itemText);

            EndRecord(undoHandle);
        }

        /// <summary>
        /// Same contract as GetRowCtains for columns: with no selection both outputs stay at their
        /// initial values, otherwise containsColNum is the inclusive width of the widened range.
        /// </summary>
        private void GetColumnCtains(ref int startCol, ref int containsColNum, ItemFormComp itemForm)
        {
            var ctrlData = itemForm.FormItemDrag.SelectedCellData;
            if (!ctrlData.isSelected) return;

            startCol = ctrlData.startCol;
            int endCol = startCol;
            //判断是否拖动了表格
            int colTemp = ctrlData.startCol;
            int rowTemp = ctrlData.startRow;
            int endCol2 = ctrlData.endCol;
            int endRow2 = ctrlData.endRow;

            SetItemColSelect(itemForm, ref startCol, ref endCol, colTemp, rowTemp, endCol2, endRow2);
            containsColNum = (endCol - startCol) + 1;
        }

        /// <summary>
        /// Mirror of SetItemRowSelect with rows and columns swapped. It walks each selected row,
        /// moves the start column to the parent column of a covered leftmost cell, and extends the
        /// end column to the last column of whatever holds the rightmost cell. The first row sets
        /// both values; later rows keep the largest start and the smallest end.
        /// </summary>
        private void SetItemColSelect(ItemFormComp itemForm, ref int startCol, ref int endCol, int startSelectCol, int startSelectRow, int endSelectCol, int endSelectRow)
        {
            int tempSCol = startSelectCol > endSelectCol ? endSelectCol : startSelectCol;
            int tempECol = (tempSCol == startSelectCol) ? endSelectCol : startSelectCol;
            int tempSRow = startSelectRow > endSelectRow ? endSelectRow : startSelectRow;
            int tempERow = (tempSRow == startSelectRow) ? endSelectRow : startSelectRow;
            int tmpStartCol = tempSCol;
            int tmpEndCol = tempECol;
            for (int i = tempSRow - 1; i < tempERow; i++)
            {
                CellData cellData = itemForm.VerticalContentDataList[tempSCol - 1].FormCellDataList[i];

                if (cellData.FatheCol != 0)
                {
                    if (i == tempSRow - 1)
                        tmpStartCol = cellData.FatheCol;
                    else if (tmpStartCol < cellData.FatheCol)
                        tmpStartCol = cellData.FatheCol;
                }

                CellData temp = itemForm.VerticalContentDataList[tempECol - 1].FormCellDataList[i];
                int tempCol = tempECol;
                if (temp.FatheCol != 0)
                {
                    // The parent is found by both FatheCol and FatherRow, and the range ends at
                    // its column plus its extra columns. Example: rightmost column 4 covered by a
                    // merge at column 3 adding 2 columns gives end column 5.
                    CellData fatherData = itemForm.VerticalContentDataList[temp.FatheCol - 1].FormCellDataList[temp.FatherRow - 1];
                    tempCol = temp.FatheCol + fatherData.ContiansAddColumn;
                }
                else
                {
                    tempCol = tempECol + temp.ContiansAddColumn;
                }

                if (i == tempSRow - 1)
                    tmpEndCol = tempCol;
                else if (tmpEndCol > tempCol)
                    tmpEndCol = tempCol;
            }
            startCol = tmpStartCol;
            endCol = tmpEndCol;
        }

        /// <summary>
        /// 删除列
        /// </summary>
        private void DelColData(ItemFormComp itemForm, int startCol, int delNum)
        {
            // Same three passes as DelRowData, by column: fix merge spans touching the range while
            // columns are still at their old indices, remove the columns, then shift parent-column
            // references of cells to their right.
            for (int i = 0; i < itemForm.FormRowCount; i++)
            {
                // The cell left of the deleted range loses delNum from its column span when its
                // span reaches across the range, and all of it when the span ends inside the range.
                if (startCol > 1)
                {
                    // startCol - 2 is the 0-based index of the column just left of the range.
                    CellData temp = itemForm.VerticalContentDataList[startCol - 2].FormCellDataList[i];
                    if (temp.ContiansAddColumn >= delNum)
                        temp.ContiansAddColumn -= delNum;
                    else
                        temp.ContiansAddColumn = 0;
                }

                for (int j = startCol - 1; j < startCol + delNum - 1; j++)
                {
                    CellData cell = itemForm.VerticalContentDataList[j].FormCellDataList[i];
                    // A merge that starts inside the deleted columns but extends to their right
                    // keeps its right part. The first column after them takes the reduced span,
                    // and the merge's other cells there now point to startCol as their parent column.
                    if ((cell.ContiansAddColumn + j + 1) > (startCol + delNum - 1))
                    {
                        // Example: startCol 2, delNum 2 deletes columns 2-3. A cell in column 3 (j
                        // = 2) adding 2 columns spans columns 3-5, and 2 + 2 + 1 = 5 > 3, so m
                        // runs over indices 3-4, that is columns 4-5. Column 4 gets
                        // ContiansAddColumn 2 + 2 - 3 = 1 and becomes the merge's top-left, and
                        // column 5's cells get FatheCol 2, the column that column 4 moves into.
                        for (int m = startCol + delNum - 1; m <= (j + cell.ContiansAddColumn); m++)
                        {
                            for (int n = i; n <= i + cell.ContiansAddRow; n++)
                            {
                                CellData tempCell = itemForm.VerticalContentDataList[m].FormCellDataList[n];
                                if (n == i && m == (startCol + delNum - 1))
                                {
                                    tempCell.ContiansAddColumn = j + cell.ContiansAddColumn - (startCol + delNum - 1);
                                    tempCell.ContiansAddRow = cell.ContiansAddRow;
                                    tempCell.FatheCol = 0;
                                    tempCell.FatherRow = 0;
                                }
                                else
                                    tempCell.FatheCol = startCol;
                            }
                        }
                    }
                }
            }

            // Removing at startCol - 1 delNum times deletes consecutive columns, because each
            // removal shifts the rest left. The column data is looked up through itemDataForm and
            // then removed from the form's column list.
            for (int i = 0; i < delNum; i++)
            {
                itemForm.itemDataForm.ColumnWidthList.RemoveAt(startCol - 1);
                VerticalContentData vdata = itemForm.itemDataForm.VerticalContentDataList[startCol - 1];
                itemForm.VerticalContentDataList.Remove(vdata);
            }
            // Parent columns right of the deleted range move left by delNum; the startCol
            // references set in the first pass are not above startCol + delNum - 1 and stay.
            // Example: columns 2-3 deleted, a FatheCol of 5 becomes 3.
            for (int i = 0; i < itemForm.VerticalContentDataList.Count; i++)
            {
                foreach (CellData cData in itemForm.VerticalContentDataList[i].FormCellDataList)
                {
                    if (cData.FatheCol > startCol + delNum - 1)
                        cData.FatheCol -= delNum;
                }
            }
            itemForm.FormColumnCount -= delNum;

            // The selection may now reach past the last column: if both ends do it is cleared,
            // otherwise the end that overflows is clamped to the last column before the value is
            // written back.
            var selectedData = itemForm.FormItemDrag.SelectedCellData;
            if (selectedData.isSelected)
            {
                if (selectedData.startCol > itemForm.FormColumnCount && selectedData.endCol > itemForm.FormColumnCount)
                {
                    selectedData.startCol = 0;
                    selectedData.isSelected = false;
                }
                else if (selectedData.startCol > itemForm.FormColumnCount)
                {
                    selectedData.startCol = itemForm.FormColumnCount;
                }
                else if (selectedData.endCol > itemForm.FormColumnCount)
                {
                    selectedData.endCol = itemForm.FormColumnCount;
                }
                itemForm.FormItemDrag.SelectedCellData = selectedData;
            }
            FormDisplayManager.Instance.RefCellTextHeight(itemForm);
            FormDisplayManager.Instance.ReCalcFormPosition(itemForm, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, true);
        }

        /// <summary>
        /// Inserts as many columns as the widened selection spans, to its left or to its right,
        /// under one undo record. The new columns take their width and cell layout from the
        /// selected column on that side and start with empty text.
        /// </summary>
        public void InsertColumn(FormInsertDirection direction)
        {
            ItemFormComp itemForm = GetSelectForm();
            if (itemForm == null)
            {
                LogHelper.Log("当前选中的ItemFormComp未赋值", LogHelper.LogType.Error);
                return;
            }

            DeactivateInputField();

            List<ItemFormComp> itemFormList = new List<ItemFormComp>();
            itemFormList.Add(itemForm);
            int startCol = 0;
            int containsColNum = 0;
            GetColumnCtains(ref startCol,
                          ref containsColNum,
                          itemForm);
            if (containsColNum == 0)
                return;

            // Recording starts only after a selection is confirmed, so an empty selection adds no
            // undo entry, although the text input has already been closed.
            var undoHandle = StartRecord(itemFormList);

            float with;
            switch (direction)
            {
                case FormInsertDirection.Left:
                    // Left: the new columns go in at startCol and copy the first selected column,
                    // which they push to the right.
                    with = itemForm.itemDataForm.ColumnWidthList[startCol - 1];
                    InsertMoreCol(itemForm,
                                   startCol,
                                   with,
                                   containsColNum,
                                   startCol,
                                   direction);
                    break;
                case FormInsertDirection.Right:
                    // Right: width and layout come from the last selected column. Example: a
                    // selection of columns 2-3 reads width index 2 (column 3), inserts from column
                    // 4 and clones column 3.
                    with = itemForm.itemDataForm.ColumnWidthList[startCol + containsColNum - 2];
                    int tempStartCol = startCol + containsColNum;
                    InsertMoreCol(itemForm,
                                   tempStartCol,
                                   with,
                                   containsColNum,
                                   (startCol + containsColNum - 1),
                                   direction);
                    break;
            }

            EndRecord(undoHandle);
        }

        /// <summary>
        /// 插入多列
        /// </summary>
        public void InsertMoreCol(ItemFormComp itemForm, int startCol, float with, int containsColNum, int cloneCol, FormInsertDirection direction, bool isUpdateData = true)
        {
            // Raised first so that the width loop below walks every position of the grown table.
            itemForm.FormColumnCount += containsColNum;
            // Walks the final column positions. A position inside the insertion range gets a new
            // width inserted there, which shifts the old widths right, so later positions read the
            // original columns in order. Every other position has its existing width rescaled in
            // place.
            for (int i = 0; i < itemForm.FormColumnCount; i++)
            {
                if (i >= (startCol - 1) && i < (startCol + containsColNum - 1))
                {
                    float tempWith = GetInsertWith(itemForm, with, containsColNum);
                    itemForm.itemDataForm.ColumnWidthList.Insert(i, tempWith);
                }
                else
                {
                    float tempWith = GetInsertWith(itemForm, itemForm.itemDataForm.ColumnWidthList[i], containsColNum);
                    itemForm.itemDataForm.ColumnWidthList[i] = tempWith;
                }
            }

            // Taken before any column data is inserted, so for a left-side insertion this still
            // refers to the original column after it shifts right.
            VerticalContentData vCloneData = itemForm.VerticalContentDataList[cloneCol - 1];
            for (int i = 0; i < itemForm.FormRowCount; i++)
            {
                // Starts one column left of the insertion when there is one, so a horizontal merge
                // starting in that column can be widened; columns further left are not visited.
                int tempStartCol = startCol - 1;
                if (startCol > 1)
                    tempStartCol = startCol - 2;
                for (int j = tempStartCol; j < itemForm.FormColumnCount; j++)
                {
                    if (j >= (startCol - 1) && j < (startCol + containsColNum - 1))
                    {
                        // The new column's data object is created on the first row only; later
                        // rows append to it, so it ends up with FormRowCount cells in row order.
                        if (i == 0)
                        {
                            var vdata = new VerticalContentData();
                            itemForm.itemDataForm.VerticalContentDataList.Insert(j, vdata);
                        }

                        // Each new cell copies the clone column's cell in the same row, merge
                        // fields included, and gets a new ItemFormCellData as its CellFillStr.
                        CellData data = vCloneData.FormCellDataList[i].Clone() as CellData;
                        data.CellFillStr = new ItemFormCellData();
                        itemForm.VerticalContentDataList[j].FormCellDataList.Add(data);
                    }
                    else
                    {
                        // Only the column just left of the insertion reaches here; a merge
                        // starting in it grows by the inserted count.
                        if (j < (startCol - 1))
                        {
                            CellData cellData = itemForm.VerticalContentDataList[j].FormCellDataList[i];
                            if (cellData.ContiansAddColumn > 0)
                                cellData.ContiansAddColumn += containsColNum;
                        }
                        else
                        {
                            // Cells in the inserted columns or right of them whose parent column
                            // was at or after startCol move right with it. Example: 3 columns
                            // inserted at column 2, a FatheCol of 2 becomes 5.
                            CellData cellData = itemForm.VerticalContentDataList[j].FormCellDataList[i];
                            if (cellData.FatheCol > 0 && cellData.FatheCol >= startCol)
                                cellData.FatheCol += containsColNum;
                        }
                    }
                }
            }

            // Callers that pass false get only the data change, with no height or layout refresh
            // and no new selection.
            if (isUpdateData)
            {
                FormDisplayManager.Instance.RefCellTextHeight(itemForm);
                FormDisplayManager.Instance.ReCalcFormPosition(itemForm, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, false);
                // Selects the top cell of the first inserted column.
                VerticalContent vcTemp = itemForm.VerticalContentList[startCol - 1];
                FormItem tempItem = vcTemp.FormItemList[0];
                if (tempItem != null)
                    SelectCell(itemForm, tempItem);
            }
        }

        /// <summary>
        /// Scales a width w by T / (T + w * n), where T is the table's x size and n the inserted
        /// count, then raises it to MinCellWidth if it falls below. The denominator uses the width
        /// being scaled. Example: T 100, w 20, n 2 gives 20 / 140 * 100, about 14.3.
        /// </summary>
        private float GetInsertWith(ItemFormComp itemForm, float with, int containsColNum)
        {
            with = with / (itemForm.TableSize.x + with * containsColNum) * itemForm.TableSize.x;
            if (with < FormSetting.MinCellWidth)
                with = FormSetting.MinCellWidth;
            return with;
        }

        /// <summary>
        /// Row counterpart of InsertColumn: inserts as many rows as the widened selection spans,
        /// above or below it, in one undo record, each copied from the selected row on that side
        /// with empty text.
        /// </summary>
        public void InsertRow(FormInsertDirection direction)
        {
            ItemFormComp itemForm = GetSelectForm();

            if (itemForm == null)
            {
                LogHelper.Log("当前选中的ItemForm未赋值", LogHelper.LogType.Error);
                return;
            }

            DeactivateInputField();

            List<ItemFormComp> itemFormList = new List<ItemFormComp>();
            itemFormList.Add(itemForm);
            int startRow = 0;
            int containsRowNum = 0;
            GetRowCtains(ref startRow, ref containsRowNum, itemForm);
            if (containsRowNum == 0)
                return;

            var undoHandle = StartRecord(itemFormList);

            switch (direction)
            {
                // UpSide inserts at startRow and copies that row, which the new rows push down.
                case FormInsertDirection.UpSide:
                    InsertMoreRow(itemForm,
                                   startRow,
                                   containsRowNum,
                                   startRow,
                                   direction);
                    break;
                case FormInsertDirection.UnderSide:
                    // UnderSide inserts after the last selected row and copies it. Example: rows
                    // 2-3 selected gives an insertion at row 4 and clone row 3.
                    int tempStartRow = startRow + containsRowNum;
                    InsertMoreRow(itemForm,
                                   tempStartRow,
                                   containsRowNum,
                                   (tempStartRow - 1),
                                   direction);
                    break;
            }

            EndRecord(undoHandle);
        }

        /// <summary>
        /// 插入多行
        /// </summary>
        public void InsertMoreRow(ItemFormComp itemForm, int startRow, int containsRowNum, int cloneRow, FormInsertDirection direction, bool isUpdateData = true)
        {
            // Raised first so that the cell loop below reaches every row of the grown table.
            itemForm.FormRowCount += containsRowNum;

            // Read before the insertion, while cloneRow still names the row to copy.
            float height = itemForm.itemDataForm.RowHeightList[cloneRow - 1];
            // Inserting at the same index n times places n entries in a block starting at
            // startRow; new rows get FormSetting.CellHeight as their text height limit.
            for (int i = 0; i < containsRowNum; i++)
            {
                itemForm.itemDataForm.RowHeightList.Insert(startRow - 1, height);
                itemForm.itemDataForm.LimitHeightForStr.Insert(startRow - 1, FormSetting.CellHeight);
            }
            // As in InsertMoreCol, the scan starts one row above the insertion when one exists.
            int tempStartRow = startRow - 1;
            if (startRow > 1)
                tempStartRow = startRow - 2;

            for (int i = 0; i < itemForm.FormColumnCount; i++)
            {
                VerticalContentData vData = itemForm.VerticalContentDataList[i];
                // The 1-based row copied for each new cell, restarted for every column.
                int tempRowIndex = cloneRow;
                for (int j = tempStartRow; j < itemForm.FormRowCount; j++)
                {
                    // Only the row above the insertion lands here; a vertical merge starting there
                    // grows by the inserted count.
                    if (j < (startRow - 1))
                    {
                        CellData cellData = vData.FormCellDataList[j];
                        if (cellData.ContiansAddRow > 0)
                            cellData.ContiansAddRow += containsRowNum;
                    }
                    else if (j >= (startRow - 1) && j < (startRow + containsRowNum - 1))
                    {
                        // Copies this column's cell in the clone row with empty text; the copy
                        // keeps the clone's merge fields unless the branch below resets them.
                        CellData cell = vData.FormCellDataList[tempRowIndex - 1];
                        CellData tempCell = cell.Clone() as CellData;
                        tempCell.CellFillStr = new ItemFormCellData();

                        // When the copied cell starts a vertical merge, the copy is marked as
                        // covered, with parent column i + 1 and parent row tempRowIndex - 1, and
                        // gets no span of its own.
                        if (cell.ContiansAddRow > 0)
                        {
                            tempCell.FatherRow = tempRowIndex - 1;
                            tempCell.FatheCol = i + 1;
                            tempCell.ContiansAddRow = 0;
                            tempCell.ContiansAddColumn = 0;
                        }

                        vData.FormCellDataList.Insert(startRow - 1, tempCell);
                        // For UpSide the clone row is at the insertion point, so each insert
                        // pushes it down one and the index follows it; for UnderSide the clone row
                        // is above and does not move. Example: UpSide at row 2 with 2 rows: the
                        // first copy reads row 2, the original moves to row 3, and the second copy
                        // reads row 3.
                        if (direction == FormInsertDirection.UpSide)
                            tempRowIndex++;
                    }
                    else
                    {
                        // Rows after the inserted block: parent rows at or after startRow move
                        // down by the inserted count.
                        CellData cellData = vData.FormCellDataList[j];
                        if (cellData.FatherRow != 0 && cellData.FatherRow >= startRow)
                            cellData.FatherRow += containsRowNum;
                    }
                }
            }

            if (isUpdateData)
            {
                FormDisplayManager.Instance.RefCellTextHeight(itemForm);
                FormDisplayManager.Instance.ReCalcFormPosition(itemForm, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, false);
                VerticalContent vcTemp = itemForm.VerticalContentList[0];
                // Selects the first column's cell in the first inserted row.
                FormItem tempItem = vcTemp.FormItemList[startRow - 1];
                if (tempItem != null)
                    SelectCell(itemForm, tempItem);
            }
        }

        /// <summary>
        /// Sets cell alpha. With more than one form selected, every cell of each selected form
        /// changes; with one, only the selected range changes, or every cell when no range is
        /// selected.
        /// </summary>
        public void SetItemOpacity(float value)
        {
            // Only form items are counted, so one form among other items takes the single-form
            // path, which finds it only when it is the last selected item.
            var forms = GetSelectForms();
            if (forms.Count > 1)
            {
                SetMultiFormOpacity(forms, value);
                return;
            }

            ItemFormComp itemForm = GetSelectForm();

            if (itemForm == null)
            {
                LogHelper.Log("当前选中的ItemForm未赋值", LogHelper.LogType.Error);
                return;
            }

            if (itemForm.FormItemDrag == null)
                return;

            FormItemDrag.SelectedItemCellData cellRange = itemForm.FormItemDrag.SelectedCellData;
            if (cellRange.isSelected)
            {
                int tempSCol = cellRange.startCol > cellRange.endCol ? cellRange.endCol : cellRange.startCol;
                int tempECol = (tempSCol == cellRange.startCol) ? cellRange.endCol : cellRange.startCol;
                int tempSRow = cellRange.startRow > cellRange.endRow ? cellRange.endRow : cellRange.startRow;
                int tempERow = (tempSRow == cellRange.startRow) ? cellRange.endRow : cellRange.startRow;

                for (int i = tempSCol - 1; i < tempECol; i++)
                {
                    for (int j = tempSRow - 1; j < tempERow; j++)
                    {
                        FormItem tempItem = itemForm.VerticalContentList[i].FormItemList[j];
                        // A covered cell passes the alpha to its merge's top-left cell, found by
                        // FatheCol and FatherRow, so a merge can be set several times, once for
                        // each of its cells inside the range.
                        if (tempItem.cellData.FatherRow != 0)
                        {
                            FormItem tempPItem = itemForm.VerticalContentList[tempItem.cellData.FatheCol - 1].FormItemList[tempItem.cellData.FatherRow - 1];
                            tempPItem.SetAlpha(value);
                        }
                        else
                        {
                            tempItem.SetAlpha(value);
                        }
                    }
                }
            }
            else
            {
                // With no range, every cell is set directly, covered cells included, without
                // redirecting to the parent.
                for (int i = 0; i < itemForm.FormColumnCount; i++)
                {
                    for (int j = 0; j < itemForm.FormRowCount; j++)
                    {
                        FormItem temp = itemForm.VerticalContentList[i].FormItemList[j];
                        temp.SetAlpha(value);
                    }
                }
            }
        }

        /// <summary>
        /// Sets every cell of every given form, sending covered cells to their merge's top-left
        /// cell.
        /// </summary>
        private void SetMultiFormOpacity(List<ItemFormComp> list, float value)
        {
            foreach (var item in list)
            {
                for (int i = 0; i < item.FormColumnCount; i++)
                {
                    for (int j = 0; j < item.FormRowCount; j++)
                    {
                        FormItem formItem = item.VerticalContentList[i].FormItemList[j];
                        if (formItem.cellData.FatherRow != 0)
                        {
                            FormItem parent = item.VerticalContentList[formItem.cellData.FatheCol - 1].FormItemList[formItem.cellData.FatherRow - 1];
                            parent.SetAlpha(value);
                        }
                        else
                        {
                            formItem.SetAlpha(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same selection rules as SetItemOpacity, but writes a solid colour, switches the fill
        /// type to Color and calls ChangeCellBackGroundColor on each target cell.
        /// </summary>
        public void SetFormCellColor(UnityEngine.Color32 color)
        {
            var forms = GetSelectForms();
            if (forms.Count > 1)
            {
                SetMultiFormColor(forms, color);
                return;
            }

            ItemFormComp itemForm = GetSelectForm();

            if (itemForm == null)
            {
                LogHelper.Log("当前选中的ItemForm未赋值", LogHelper.LogType.Error);
                return;
            }

            if (itemForm.FormItemDrag == null)
                return;

            FormItemDrag.SelectedItemCellData cellRange = itemForm.FormItemDrag.SelectedCellData;
            if (cellRange.isSelected)
            {
                int tempSCol = cellRange.startCol > cellRange.endCol ? cellRange.endCol : cellRange.startCol;
                int tempECol = (tempSCol == cellRange.startCol) ? cellRange.endCol : cellRange.startCol;
                int tempSRow = cellRange.startRow > cellRange.endRow ? cellRange.endRow : cellRange.startRow;
                int tempERow = (tempSRow == cellRange.startRow) ? cellRange.endRow : cellRange.startRow;

                for (int i = tempSCol - 1; i < tempECol; i++)
                {
                    for (int j = tempSRow - 1; j < tempERow; j++)
                    {
                        FormItem tempItem = itemForm.VerticalContentList[i].FormItemList[j];
                        // Covered cells are swapped for their merge's top-left cell before the
                        // fill is written.
                        if (tempItem.cellData.FatherRow != 0)
                            tempItem = itemForm.VerticalContentList[tempItem.cellData.FatheCol - 1].FormItemList[tempItem.cellData.FatherRow - 1];

                        tempItem.cellData.Filling.color = color;
                        tempItem.cellData.Filling.fillingType = FillingType.Color;
                        tempItem.ChangeCellBackGroundColor();
                    }
                }
            }
            else
            {
                for (int i = 0; i < itemForm.FormColumnCount; i++)
                {
                    for (int j = 0; j < itemForm.FormRowCount; j++)
                    {
                        FormItem temp = itemForm.VerticalContentList[i].FormItemList[j];
                        temp.cellData.Filling.color = color;
                        temp.cellData.Filling.fillingType = FillingType.Color;
                        temp.ChangeCellBackGroundColor();
                    }
                }
            }
        }

        /// <summary>
        /// Sets a colour fill on every cell of every given form, routing covered cells to their
        /// merge's top-left cell.
        /// </summary>
        private void SetMultiFormColor(List<ItemFormComp> list, UnityEngine.Color32 color)
        {
            foreach (var item in list)
            {
                for (int i = 0; i < item.FormColumnCount; i++)
                {
                    for (int j = 0; j < item.FormRowCount; j++)
                    {
                        var formItem = item.VerticalContentList[i].FormItemList[j];
                        if (formItem.cellData.FatherRow != 0)
                            formItem = item.VerticalContentList[formItem.cellData.FatheCol - 1].FormItemList[formItem.cellData.FatherRow - 1];

                        formItem.cellData.Filling.color = color;
                        formItem.cellData.Filling.fillingType = FillingType.Color;
                        formItem.ChangeCellBackGroundColor();
                    }
                }
            }
        }

        /// <summary>
        /// Same selection rules as SetFormCellColor, with a gradient fill and fill type Gradient.
        /// </summary>
        public void SetFormCellGradient(PriviZo.Form.GradientColor gradient)
        {
            // Cloned once on entry, so later changes to the caller's object do not reach the
            // cells; every cell set by this call shares this one clone.
            gradient = gradient.Clone() as PriviZo.Form.GradientColor;
            var forms = GetSelectForms();
            if (forms.Count > 1)
            {
                SetMultiFormGradient(forms, gradient);
                return;
            }

            ItemFormComp itemForm = GetSelectForm();

            if (itemForm == null)
            {
                LogHelper.Log("当前选中的ItemForm未赋值", LogHelper.LogType.Error);
                return;
            }

            if (itemForm.FormItemDrag == null)
                return;

            FormItemDrag.SelectedItemCellData cellRange = itemForm.FormItemDrag.SelectedCellData;
            if (cellRange.isSelected)
            {
                int tempSCol = cellRange.startCol > cellRange.endCol ? cellRange.endCol : cellRange.startCol;
                int tempECol = (tempSCol == cellRange.startCol) ? cellRange.endCol : cellRange.startCol;
                int tempSRow = cellRange.startRow > cellRange.endRow ? cellRange.endRow : cellRange.startRow;
                int tempERow = (tempSRow == cellRange.startRow) ? cellRange.endRow : cellRange.startRow;

                for (int i = tempSCol - 1; i < tempECol; i++)
                {
                    for (int j = tempSRow - 1; j < tempERow; j++)
                    {
                        FormItem tempItem = itemForm.VerticalContentList[i].FormItemList[j];
                        if (tempItem.cellData.FatherRow != 0)
                            tempItem = itemForm.VerticalContentList[tempItem.cellData.FatheCol - 1].FormItemList[tempItem.cellData.FatherRow - 1];

                        tempItem.cellData.Filling.gradientColor = gradient;
                        tempItem.cellData.Filling.fillingType = FillingType.Gradient;
                        tempItem.ChangeCellBackGroundColor();
                    }
                }
            }
            else
            {
                for (int i = 0; i < itemForm.FormColumnCount; i++)
                {
                    for (int j = 0; j < itemForm.FormRowCount; j++)
                    {
                        FormItem temp = itemForm.VerticalContentList[i].FormItemList[j];
                        temp.cellData.Filling.gradientColor = gradient;
                        temp.cellData.Filling.fillingType = FillingType.Gradient;
                        temp.ChangeCellBackGroundColor();
                    }
                }
            }
        }

        /// <summary>
        /// All forms share the single gradient clone made in SetFormCellGradient.
        /// </summary>
        private void SetMultiFormGradient(List<ItemFormComp> list, PriviZo.Form.GradientColor gradient)
        {
            foreach (var item in list)
            {
                for (int i = 0; i < item.FormColumnCount; i++)
                {
                    for (int j = 0; j < item.FormRowCount; j++)
                    {
                        var formItem = item.VerticalContentList[i].FormItemList[j];
                        if (formItem.cellData.FatherRow != 0)
                            formItem = item.VerticalContentList[formItem.cellData.FatheCol - 1].FormItemList[formItem.cellData.FatherRow - 1];

                        formItem.cellData.Filling.gradientColor = gradient;
                        formItem.cellData.Filling.fillingType = FillingType.Gradient;
                        formItem.ChangeCellBackGroundColor();
                    }
                }
            }
        }

        /// <summary>
        /// Same selection rules as SetFormCellColor, with a texture fill and fill type Texture.
        /// </summary>
        public void SetFormCellTexture(FillingTexture texutre)
        {
            // Cloned once on entry; every cell set by this call shares the clone rather than the
            // caller's object.
            texutre = texutre.Clone() as FillingTexture;
            var forms = GetSelectForms();
            if (forms.Count > 1)
            {
                SetMultiFormTexture(forms, texutre);
                return;
            }

            ItemFormComp itemForm = GetSelectForm();

            if (itemForm == null)
            {
                LogHelper.Log("当前选中的ItemForm未赋值", LogHelper.LogType.Error);
                return;
            }

            if (itemForm.FormItemDrag == null)
                return;

            FormItemDrag.SelectedItemCellData cellRange = itemForm.FormItemDrag.SelectedCellData;
            if (cellRange.isSelected)
            {
                int tempSCol = cellRange.startCol > cellRange.endCol ? cellRange.endCol : cellRange.startCol;
                int tempECol = (tempSCol == cellRange.startCol) ? cellRange.endCol : cellRange.startCol;
                int tempSRow = cellRange.startRow > cellRange.endRow ? cellRange.endRow : cellRange.startRow;
                int tempERow = (tempSRow == cellRange.startRow) ? cellRange.endRow : cellRange.startRow;

                for (int i = tempSCol - 1; i < tempECol; i++)
                {
                    for (int j = tempSRow - 1; j < tempERow; j++)
                    {
                        FormItem tempItem = itemForm.VerticalContentList[i].FormItemList[j];
                        if (tempItem.cellData.FatherRow != 0)
                            tempItem = itemForm.VerticalContentList[tempItem.cellData.FatheCol - 1].FormItemList[tempItem.cellData.FatherRow - 1];

                        tempItem.cellData.Filling.texture = texutre;
                        tempItem.cellData.Filling.fillingType = FillingType.Texture;
                        tempItem.ChangeCellBackGroundColor();
                    }
                }
            }
            else
            {
                for (int i = 0; i < itemForm.FormColumnCount; i++)
                {
                    for (int j = 0; j < itemForm.FormRowCount; j++)
                    {
                        FormItem temp = itemForm.VerticalContentList[i].FormItemList[j];
                        temp.cellData.Filling.texture = texutre;
                        temp.cellData.Filling.fillingType = FillingType.Texture;
                        temp.ChangeCellBackGroundColor();
                    }
                }
            }
        }

        /// <summary>
        /// All forms share the single texture clone made in SetFormCellTexture.
        /// </summary>
        private void SetMultiFormTexture(List<ItemFormComp> list, FillingTexture texture)
        {
            foreach (var item in list)
            {
                for (int i = 0; i < item.FormColumnCount; i++)
                {
                    for (int j = 0; j < item.FormRowCount; j++)
                    {
                        var formItem = item.VerticalContentList[i].FormItemList[j];
                        if (formItem.cellData.FatherRow != 0)
                            formItem = item.VerticalContentList[formItem.cellData.FatheCol - 1].FormItemList[formItem.cellData.FatherRow - 1];

                        formItem.cellData.Filling.texture = texture;
                        formItem.cellData.Filling.fillingType = FillingType.Texture;
                        formItem.ChangeCellBackGroundColor();
                    }
                }
            }
        }

        /// <summary>
        /// Gives each selected form that is a real item its own clone of the style and replaces
        /// every cell's Filling with a new Filling, so per-cell colour, gradient and texture
        /// settings are dropped; each such form's layout is then recomputed with the upper-left
        /// corner fixed.
        /// </summary>
        public void SetStyle(FormStyle style)
        {
            if (style == null) return;

            List<ItemFormComp> itemForms = GetSelectForms();
            if (itemForms != null)
            {
                for (int i = 0; i < itemForms.Count; i++)
                {
                    // Forms whose data does not have IsRealItem set are skipped.
                    if (!itemForms[i].itemDataForm.IsRealItem)
                        continue;

                    itemForms[i].Style = style.Clone() as FormStyle;
                    List<VerticalContentData> vCDatas = itemForms[i].VerticalContentDataList;
                    for (int k = 0; k < vCDatas.Count; k++)
                    {
                        for (int n = 0; n < vCDatas[k].FormCellDataList.Count; n++)
                        {
                            vCDatas[k].FormCellDataList[n].Filling = new Filling();
                        }
                    }

                    FormDisplayManager.Instance.ReCalcFormPosition(itemForms[i], FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, true);
                }
            }
        }

        /// <summary>
        /// Sets the global FormSetting.FormWidth and FormSetting.CellHeight from the camera view at
        /// the form's depth: 70% of the view width and 5% of the view height, divided by the root's
        /// world scale on that axis. If no intersection point is found both settings keep their
        /// values.
        /// </summary>
        public static void AdjustFormSize(ItemFormComp itemForm)
        {
            if (itemForm == null)
                return;

            var camTransform = SylaTec.CameraManager.MainCamera.transform;

            //最多里相机情况
            UnityEngine.Vector3 farestItemPoint;
            if (MathfHelper.CalPlaneLineIntersectPoint(camTransform.forward, camTransform.position, camTransform.forward, itemForm.Root.transform.position, out farestItemPoint))
            {
                // The distance from the intersection point to the form root is the depth at which
                // the view corners are computed.
                float pointDis = UnityEngine.Vector3.Distance(farestItemPoint, itemForm.Root.transform.position);
                //求得最大距离时相机两角的坐标
                UnityEngine.Vector3[] farestCorners = SylaTec.Tools.GetCorners(camTransform, SylaTec.CameraManager.MainCamera.fieldOfView, SylaTec.CameraManager.MainCamera.aspect, pointDis);

                float farLeftRightDis = UnityEngine.Vector3.Distance(farestCorners[0], farestCorners[1]);
                float farTopBottomDis = UnityEngine.Vector3.Distance(farestCorners[0], farestCorners[2]);
                var lossScale = itemForm.Root.transform.lossyScale;

                // Example: a view 10 units wide at that depth and a lossy x scale of 2 give 10 *
                // 0.7 / 2 = 3.5.
                FormSetting.FormWidth = farLeftRightDis * 0.7f / lossScale.x;
                // CellHeight set here is read by RegistWidthHeight for row heights and by
                // InsertMoreRow for text height limits.
                FormSetting.CellHeight = farTopBottomDis * 0.05f / lossScale.y;
            }
        }

        /// <summary>
        /// Resets a form's sizes for a columnCount by rowCount grid. Every column gets an equal
        /// share of FormConfig.EDIT_WIDTH_SETTING, raised to MinCellWidth if below it, and every
        /// row gets the current FormSetting.CellHeight with a text height limit of 0. Every cell's
        /// IsSetTextColor flag is cleared.
        /// </summary>
        public static void RegistWidthHeight(ItemFormComp mItemForm, int columnCount, int rowCount)
        {
            if (mItemForm == null)
                return;

            // Example: a setting of 600 over 4 columns gives 150 per column unless that is below
            // MinCellWidth.
            float width = FormConfig.EDIT_WIDTH_SETTING / columnCount;
            if(width < FormSetting.MinCellWidth)
                width = FormSetting.MinCellWidth;

            // The size lists are cleared and rebuilt, so earlier sizes are lost; the cell data
            // lists are not resized here.
            mItemForm.itemDataForm.ColumnWidthList.Clear();
            for (int i = 0; i < columnCount; i++)
            {
                mItemForm.itemDataForm.ColumnWidthList.Add(width);
            }

            mItemForm.itemDataForm.RowHeightList.Clear();
            mItemForm.itemDataForm.LimitHeightForStr.Clear();
            for (int i = 0; i < rowCount; i++)
            {
                mItemForm.itemDataForm.RowHeightList.Add(FormSetting.CellHeight);
                mItemForm.itemDataForm.LimitHeightForStr.Add(0f);
            }

            mItemForm.VerticalContentDataList.ForEach(x => x.FormCellDataList.ForEach(y => y.IsSetTextColor = false));
        }

        /// <summary>
        /// Opens text input on the top-left cell and makes it the only selected cell, taking the
        /// column and row from the cell's own ColumnId and RowId; a form with no columns or no rows
        /// is left alone.
        /// </summary>
        public static void SelectFirstCell(ItemFormComp itemForm)
        {
            if (itemForm == null)
                return;

            if (itemForm.VerticalContentList.Count > 0 && itemForm.VerticalContentList[0].FormItemList.Count > 0)
            {
                FormItem cell = itemForm.VerticalContentList[0].FormItemList[0];
                FormDisplayManager.Instance.ShowTextInput(cell);
                // Without a drag component only the text input is shown and the selection is not
                // set.
                if (itemForm.FormItemDrag != null)
                {
                    FormItemDrag.SelectedItemCellData cellData = new FormItemDrag.SelectedItemCellData();
                    cellData.isRightBtnDown = false;
                    cellData.isSelected = true;
                    cellData.startCol = cell.ColumnId;
                    cellData.startRow = cell.RowId;
                    cellData.endCol = cell.ColumnId;
                    cellData.endRow = cell.RowId;

                    itemForm.FormItemDrag.SelectedCellData = cellData;
                }
            }
        }

        /// <summary>
        /// 显示选中item
        /// </summary>
        public static void SelectCell(ItemFormComp itemForm, FormItem item)
        {
            // Same as SelectFirstCell but for a given cell; a null form or cell does nothing.
            if (itemForm == null || item == null)
                return;

            FormDisplayManager.Instance.ShowTextInput(item);
            if (itemForm.FormItemDrag != null)
            {
                FormItemDrag.SelectedItemCellData cellData = new FormItemDrag.SelectedItemCellData();
                cellData.isRightBtnDown = false;
                cellData.isSelected = true;
                cellData.startCol = item.ColumnId;
                cellData.startRow = item.RowId;
                cellData.endCol = item.ColumnId;
                cellData.endRow = item.RowId;

                itemForm.FormItemDrag.SelectedCellData = cellData;
            }
        }

        /// <summary>
        /// 获取选中的lastForm
        /// </summary>
        private ItemFormComp GetSelectForm()
        {
            // Returns the only selected item, or with several selected the last one, when it is a
            // form; otherwise null, even when an earlier selected item is a form.
            ItemFormComp itemForm = null;
            var baseData = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (baseData != null && baseData.Count == 1)
            {
                if (baseData[0] is ItemFormComp)
                {
                    itemForm = baseData[0] as ItemFormComp;
                }
            }
            else if (baseData != null && baseData.Count > 0)
            {
                if (baseData[baseData.Count - 1] is ItemFormComp)
                {
                    itemForm = baseData[baseData.Count - 1] as ItemFormComp;
                }
            }

            return itemForm;
        }

        private List<ItemFormComp> GetSelectForms()
        {
            // Returns every selected form in selection order, skipping other item types; the
            // result is a new list, empty when nothing is selected.
            List<ItemFormComp> itemForms = new List<ItemFormComp>();
            var baseData = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (baseData != null)
            {
                for (int i = 0; i < baseData.Count; i++)
                {
                    if (baseData[i] is ItemFormComp)
                    {
                        itemForms.Add(baseData[i] as ItemFormComp);
                    }
                }
            }

            return itemForms;
        }

        public void DeactivateInputField()
        {
            Text3DInputUtility.Instance.DeactivateInput();
        }

        /// <summary>
        /// Creates an undo record and captures the forms' state before a change; the returned
        /// record is meant for EndRecord once the change is done.
        /// </summary>
        public static UndoRedoItemFormModify StartRecord(List<ItemFormComp> itemForm)
        {
            UndoRedoItemFormModify undoRedo = new UndoRedoItemFormModify();
            undoRedo.StartRecord(itemForm);
            return undoRedo;
        }

        public static void EndRecord(UndoRedoItemFormModify undoRedo)
        {
            // A null record is logged and not added to the undo history, but the current page is
            // still snapshotted on both paths.
            if (undoRedo == null)
            {
                LogHelper.Log("Can't record form. undo redo data is null.", LogHelper.LogType.Error);
            }
            else
            {
                undoRedo.EndRecord();
                UndoRedoManager.Instance.AddOperation(undoRedo);
            }
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }

        private static void DeleteItem()
        {
            // Deletes every selected item, not only the form, from the current page:
            // ArtificialOperationItem is notified first, then FileManager removes them. Nothing
            // happens without a current file and page or with an empty selection.
            var baseData = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (FileManager.Instance.CurrentFile != null
                && FileManager.Instance.CurrentFile.CurrentPage != null
                && baseData != null && baseData.Count > 0)
            {
                Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, baseData);
                GalroRo.FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, baseData);
            }
        }
    }
}
