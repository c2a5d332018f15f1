/*
 * Edits table-shaped forms: it deletes and inserts rows and columns around the current drag
 * selection, recolors or fades cells, and tests whether the mouse is over a form border. Row and
 * column positions are 1-based. A CellData either owns a merge through
 * ContiansAddColumn/ContiansAddRow, which give its extra span, or points at its owner cell through
 * a nonzero FatheCol/FatherRow. The row and column actions read
 * FormDisplayManager.Instance.CurrentEditeForm and widen the selection to whole merges through the
 * Ctains and Select helpers. They then rewrite the cell and size lists and ask FormDisplayManager
 * to recompute text heights and position and reopen text input. Instance state is a border
 * rectangle cache with the form it belongs to, plus a flag set by SetItemOpacity.
 */
using System.Collections.Generic;
using DG.Tweening;
using PriviZo.Form.Drag;
using PriviZo.Form.Events;
using UnityEngine;

namespace PriviZo.Form
{
	/// <summary>
	/// 这部分已经废弃了
	/// </summary>
	[System.Obsolete("Please don't use this.")]
	public class FormInsertControl : IFormAction
	{
		/// <summary>
		/// Form whose border rectangles are held in _listFormBorderRectTrans; IsMouseOnFormBorder
		/// compares it with the selected form to decide whether the cache must be rebuilt.
		/// </summary>
		private ItemFormComp _currentForm;
		/// <summary>
		/// RectTransforms of the OutBorderListener children of _currentForm, filled lazily by
		/// IsMouseOnFormBorder.
		/// </summary>
		private List<RectTransform> _listFormBorderRectTrans = new List<RectTransform>();
		/// <summary>
		/// Set to true by SetItemOpacity when it is called with isFirstRecord.
		/// </summary>
		private bool isFirstRecorded = false;

		/// <summary>
		/// Deletes the columns covered by the selection after widening it to whole merges, then
		/// reopens text input on a surviving column. If the block spans every column, the call goes
		/// to DeleteTable instead.
		/// </summary>
		public void DeleteColumn()
		{
			ItemFormComp formComp = FormDisplayManager.Instance.CurrentEditeForm;
			if (formComp == null)
			{
				Debug.LogError("当前选中的ItemFormComp未赋值");
				return;
			}

			int startPos = 0;
			int containsNum = 0;
			// GetColumnCtains returns without touching the refs when nothing is selected, so
			// startPos stays 0 and the method ends on the next check.
			GetColumnCtains(ref startPos, ref containsNum, formComp);
			if (startPos == 0)
				return;
			if (containsNum >= formComp.itemDataForm.ColumnWidthList.Count)
			{
				DeleteTable();
				return;
			}

			DelColData(formComp, startPos, containsNum);
			// The focus column is startPos clamped to the new column count. For example, with 5
			// columns and columns 4–5 deleted, 3 remain, startPos 4 is greater than 3, and column
			// 3 gets focus.
			int clonePos = startPos;
			if (startPos > formComp.itemDataForm.ColumnWidthList.Count)
			{
				clonePos = formComp.itemDataForm.ColumnWidthList.Count;
			}

			VerticalContent vContent = formComp.VerticalContentList[clonePos - 1];
			FormItem formItem = vContent.FormItemList[0];
			if (formItem != null)
			{
				// The inputting event is cleared at once, and the text input opens on the top cell
				// of the focus column half a second later through a DOVirtual delayed call.
				if (FormEventManager.Instance.SetIsInputingEvent != null)
					FormEventManager.Instance.SetIsInputingEvent(false);
				DOVirtual.DelayedCall(0.5f,
					() => { FormDisplayManager.Instance.ShowTextInput(formItem); });
			}
		}

		/// <summary>
		/// Gives the first column and the column count of the selection after SetItemColSelect has
		/// widened or narrowed it to merge boundaries. The count is endCol − startCol + 1, so
		/// columns 2 to 4 give 3. With no selection, both refs keep the caller's values.
		/// </summary>
		public static void GetColumnCtains(ref int startCol, ref int containsColNum, ItemFormComp itemForm)
		{
			FormItemDrag.SelectedItemCellData selectedData = itemForm.FormItemDrag.SelectedCellData;
			if (!selectedData.isSelected)
				return;

			startCol = selectedData.startCol;
			int endCol = startCol;
			int startSelectCol = selectedData.startCol;
			int startSelectRow = selectedData.startRow;
			int endSelectCol = selectedData.endCol;
			int endSelectRow = selectedData.endRow;
			SetItemColSelect(itemForm, ref startCol, ref endCol, startSelectCol, startSelectRow, endSelectCol,
				endSelectRow);
			containsColNum = endCol - startCol + 1;
		}

		/// <summary>
		/// Normalizes the selection corners, then walks each selected row and checks the cells in
		/// the start and end columns. A covered start cell moves the start to its owner's column,
		/// and the largest such column across rows is kept. For the end cell, the row's last
		/// reached column is the owner column plus the owner's span, or the end column plus its own
		/// span; the smallest over all rows is kept. Example: end column 3, one row whose cell
		/// spans 1 more gives 4, another with no span gives 3, so endCol becomes 3.
		/// </summary>
		public static void SetItemColSelect(ItemFormComp itemForm, ref int startCol, ref int endCol,
			int startSelectCol,
			int startSelectRow, int endSelectCol, int endSelectRow)
		{
			// These four lines put the smaller value first on each axis. A selection dragged from
			// column 5 back to column 2 gives start 2 and end 5. Equal values give the same value
			// for both.
			int startColSlect = startSelectCol > endSelectCol ? endSelectCol : startSelectCol;
			int endColSlect = startColSlect == startSelectCol ? endSelectCol : startSelectCol;
			int startRowSlect = startSelectRow > endSelectRow ? endSelectRow : startSelectRow;
			int endRowSlect = startRowSlect == startSelectRow ? endSelectRow : startSelectRow;
			int startColRecord = startColSlect;
			int endColRecord = endColSlect;
			// i is the 0-based row index, so it runs from startRowSlect − 1 up to endRowSlect − 1.
			for (int i = startRowSlect - 1; i < endRowSlect; i++)
			{
				CellData cellDataStart = itemForm.VerticalContentDataList[startColSlect - 1].FormCellDataList[i];
				if (cellDataStart.FatheCol != 0)
				{
					if (i == startRowSlect - 1)
					{
						startColRecord = cellDataStart.FatheCol;
					}
					else if (startColRecord < cellDataStart.FatheCol)
					{
						startColRecord = cellDataStart.FatheCol;
					}
				}

				CellData cellDataEnd = itemForm.VerticalContentDataList[endColSlect - 1].FormCellDataList[i];
				int currentCol = endColSlect;
				if (cellDataEnd.FatheCol != 0)
				{
					// FatheCol and FatherRow are 1-based, so the owner cell is read at one less on
					// each axis.
					CellData fatherCData =
						itemForm.VerticalContentDataList[cellDataEnd.FatheCol - 1]
							.FormCellDataList[cellDataEnd.FatherRow - 1];
					currentCol = cellDataEnd.FatheCol + fatherCData.ContiansAddColumn;
				}
				else
				{
					currentCol = endColSlect + cellDataEnd.ContiansAddColumn;
				}

				if (i == startRowSlect - 1)
				{
					endColRecord = currentCol;
				}
				else if (endColRecord > currentCol)
				{
					endColRecord = currentCol;
				}
			}

			startCol = startColRecord;
			endCol = endColRecord;
		}

		/// <summary>
		/// Removes delNum columns starting at the 1-based startCol. Merges that cross the block are
		/// first cut back or handed to the first column after it. Then the width and column data
		/// are removed, and the view is refreshed, input closed and the form repositioned with its
		/// upper-left corner fixed.
		/// </summary>
		public void DelColData(ItemFormComp itemForm, int startCol, int delNum)
		{
			for (int i = 0; i < itemForm.FormRowCount; i++)
			{
				// The column just left of the block may own a merge reaching into it. Its span
				// shrinks by delNum, or to zero when the merge ends inside the block.
				if (startCol > 1)
				{
					CellData fatherData = itemForm.VerticalContentDataList[startCol - 2].FormCellDataList[i];
					if (fatherData.ContiansAddColumn >= delNum)
					{
						fatherData.ContiansAddColumn -= delNum;
					}
					else
					{
						fatherData.ContiansAddColumn = 0;
					}
				}

				// j walks the block's 0-based columns. The bound startCol + delNum − 1 is also the
				// 0-based index of the first column after the block, which the checks below
				// compare against.
				for (int j = startCol - 1; j < startCol + delNum - 1; j++)
				{
					CellData cellData = itemForm.VerticalContentDataList[j].FormCellDataList[i];
					// The cell owns a merge that reaches past the block. The cell just after the
					// block in this row takes over ownership with the remaining span. The other
					// cells of the merge get FatheCol = startCol, the 1-based position the new
					// owner will have once the block is removed.
					if (cellData.ContiansAddColumn + j + 1 > startCol + delNum - 1)
					{
						for (int c = startCol + delNum - 1; c <= j + cellData.ContiansAddColumn; c++)
						{
							for (int r = i; r <= i + cellData.ContiansAddRow; r++)
							{
								CellData clonData = itemForm.VerticalContentDataList[c].FormCellDataList[r];
								if (r == i && c == startCol + delNum - 1)
								{
									// Example: startCol 2, delNum 2 removes indexes 1 and 2. A
									// cell at index 1 spanning 3 reaches index 4, so the cell at
									// index 3 becomes owner with span 1 + 3 − 3 = 1. The cell at
									// index 4 points to column 2, where index 3 lands after
									// removal.
									itemForm.VerticalContentDataList[c].FormCellDataList[r].ContiansAddColumn =
										j + cellData.ContiansAddColumn -
										(startCol + delNum - 1);
									clonData.ContiansAddRow = cellData.ContiansAddRow;
									clonData.FatheCol = 0;
									clonData.FatherRow = 0;
								}
								else
								{
									clonData.FatheCol = startCol;
								}
							}
						}
					}
				}
			}

			// Removing at startCol − 1 each time works because every removal shifts the next
			// column into that slot. The column data object is taken from itemDataForm's list and
			// removed by reference from the form's list.
			for (int j = 0; j < delNum; j++)
			{
				itemForm.itemDataForm.ColumnWidthList.RemoveAt(startCol - 1);
				VerticalContentData vconData = itemForm.itemDataForm.VerticalContentDataList[startCol - 1];
				itemForm.VerticalContentDataList.Remove(vconData);
			}

			itemForm.FormColumnCount = itemForm.FormColumnCount - delNum;
			FormDisplayManager.Instance.RefCellTextHeight(itemForm);
			DeactivateInputField();
			FormDisplayManager.Instance.ReCalcFormPosition(itemForm,
				FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, true);
		}

		/// <summary>
		/// Row counterpart of DeleteColumn. It deletes the widened row block, or calls DeleteTable
		/// when the block covers every row. It then focuses the first-column cell of startPos
		/// clamped to the remaining rows: with 4 rows and rows 3–4 deleted, 2 remain and row 2 gets
		/// focus.
		/// </summary>
		public void DeleteRow()
		{
			ItemFormComp formComp = FormDisplayManager.Instance.CurrentEditeForm;
			if (formComp == null)
			{
				Debug.LogError("当前选中的ItemFormComp未赋值");
				return;
			}

			int startPos = 0;
			int containsNum = 0;
			GetRowCtains(ref startPos, ref containsNum, formComp);
			if (containsNum >= formComp.FormRowCount)
			{
				DeleteTable();
				return;
			}

			DelRowData(formComp, startPos, containsNum);
			int clonePos = startPos;
			if (clonePos > formComp.itemDataForm.RowHeightList.Count)
			{
				clonePos = formComp.itemDataForm.RowHeightList.Count;
			}

			VerticalContent vContent = formComp.VerticalContentList[0];
			FormItem formItem = vContent.FormItemList[clonePos - 1];
			if (formItem != null)
			{
				if (FormEventManager.Instance.SetIsInputingEvent != null)
					FormEventManager.Instance.SetIsInputingEvent(false);
				DOVirtual.DelayedCall(0.5f,
					() => { FormDisplayManager.Instance.ShowTextInput(formItem); });
			}
		}

		/// <summary>
		/// Row counterpart of GetColumnCtains. It does not check isSelected, so both refs are
		/// always overwritten from the stored selection.
		/// </summary>
		public static void GetRowCtains(ref int startRow, ref int containsRowNum, ItemFormComp itemForm)
		{
			FormItemDrag.SelectedItemCellData selectedData = itemForm.FormItemDrag.SelectedCellData;
			startRow = selectedData.startRow;
			int endRow = startRow;
			int startSelectCol = selectedData.startCol;
			int startSelectRow = selectedData.startRow;
			int endSelectCol = selectedData.endCol;
			int endSelectRow = selectedData.endRow;
			SetItemRowSelect(itemForm, ref startRow, ref endRow, startSelectCol, startSelectRow, endSelectCol,
				endSelectRow);
			containsRowNum = endRow - startRow + 1;
		}

		/// <summary>
		/// Mirrors SetItemColSelect with axes swapped. It walks the selected columns, moves the
		/// start row up to the largest owner row found under a covered start cell, and sets the end
		/// row to the smallest row reached by the end cells' merges. currentCol here holds a row
		/// number.
		/// </summary>
		public static void SetItemRowSelect(ItemFormComp itemForm, ref int startRow, ref int endRow,
			int startSelectCol, int startSelectRow, int endSelectCol, int endSelectRow)
		{
			int startColSlect = startSelectCol > endSelectCol ? endSelectCol : startSelectCol;
			int endColSlect = startColSlect == startSelectCol ? endSelectCol : startSelectCol;
			int startRowSlect = startSelectRow > endSelectRow ? endSelectRow : startSelectRow;
			int endRowSlect = startRowSlect == startSelectRow ? endSelectRow : startSelectRow;
			int startRowRecord = startRowSlect;
			int endRowRecord = endRowSlect;
			for (int i = startColSlect - 1; i < endColSlect; i++)
			{
				CellData cellDateStart = itemForm.VerticalContentDataList[i].FormCellDataList[startRowSlect - 1];
				if (cellDateStart.FatherRow != 0)
				{
					if (i == startColSlect - 1)
					{
						startRowRecord = cellDateStart.FatherRow;
					}
					else if (startRowRecord < cellDateStart.FatherRow)
					{
						startRowRecord = cellDateStart.FatherRow;
					}
				}

				// The end row reached is the owner's row plus the owner's row span for a covered
				// cell, or endRowSlect plus the cell's own row span otherwise.
				CellData cellDateEnd = itemForm.VerticalContentDataList[i].FormCellDataList[endRowSlect - 1];
				int currentCol = endRowSlect;
				if (cellDateEnd.FatherRow != 0)
				{
					CellData fatherCData =
						itemForm.VerticalContentDataList[cellDateEnd.FatheCol - 1]
							.FormCellDataList[cellDateEnd.FatherRow - 1];
					currentCol = cellDateEnd.FatherRow + fatherCData.ContiansAddRow;
				}
				else
				{
					currentCol = endRowSlect + cellDateEnd.ContiansAddRow;
				}

				if (i == startColSlect - 1)
				{
					endRowRecord = currentCol;
				}
				else if (endRowRecord > currentCol)
				{
					endRowRecord = currentCol;
				}
			}

			startRow = startRowRecord;
			endRow = endRowRecord;
		}

		/// <summary>
		/// Row counterpart of DelRowData's column logic. For each column, the row just above the
		/// block loses up to delNum rows of span. Merges that run past the block pass ownership to
		/// the first row after it, and the rest of each such merge is repointed to startRow. Then
		/// heights and cells are removed and the view is refreshed.
		/// </summary>
		public void DelRowData(ItemFormComp itemForm, int startRow, int delNum)
		{
			for (int i = 0; i < itemForm.FormColumnCount; i++)
			{
				if (startRow > 1)
				{
					CellData fatherData = itemForm.VerticalContentDataList[i].FormCellDataList[startRow - 2];
					if (fatherData.ContiansAddRow >= delNum)
					{
						fatherData.ContiansAddRow -= delNum;
					}
					else
					{
						fatherData.ContiansAddRow = 0;
					}
				}

				for (int j = startRow - 1; j < startRow + delNum - 1; j++)
				{
					CellData cellData = itemForm.VerticalContentDataList[i].FormCellDataList[j];
					// Example: startRow 3, delNum 1 removes index 2. A cell at index 2 spanning 2
					// rows reaches index 4. The cell at index 3 becomes owner with row span 2 + 2
					// − 3 = 1 and keeps the old column span. The other covered cells, across
					// columns i to i + ContiansAddColumn, get FatherRow 3.
					if (cellData.ContiansAddRow + j + 1 > startRow + delNum - 1)
					{
						for (int c = startRow + delNum - 1; c <= j + cellData.ContiansAddRow; c++)
						{
							for (int r = i; r <= i + cellData.ContiansAddColumn; r++)
							{
								CellData clonData = itemForm.VerticalContentDataList[r].FormCellDataList[c];
								if (r == i && c == startRow + delNum - 1)
								{
									itemForm.VerticalContentDataList[r].FormCellDataList[c].ContiansAddRow =
										j + cellData.ContiansAddRow -
										(startRow + delNum - 1);
									clonData.ContiansAddColumn = cellData.ContiansAddColumn;
									clonData.FatheCol = 0;
									clonData.FatherRow = 0;
								}
								else
								{
									clonData.FatherRow = startRow;
								}
							}
						}
					}
				}
			}

			// Each pass removes the row at startRow − 1 from RowHeightList, LimitHeightForStr and
			// every column's cell list, keeping the three aligned. The following row slides into
			// the same slot for the next pass.
			for (int j = 0; j < delNum; j++)
			{
				itemForm.itemDataForm.RowHeightList.RemoveAt(startRow - 1);
				itemForm.itemDataForm.LimitHeightForStr.RemoveAt(startRow - 1);
				for (int r = 0; r < itemForm.FormColumnCount; r++)
				{
					VerticalContentData vconData = itemForm.VerticalContentDataList[r];
					CellData cellData = vconData.FormCellDataList[startRow - 1];
					vconData.FormCellDataList.Remove(cellData);
				}
			}

			itemForm.FormRowCount = itemForm.FormRowCount - delNum;
			FormDisplayManager.Instance.RefCellTextHeight(itemForm);
			DeactivateInputField();
			FormDisplayManager.Instance.ReCalcFormPosition(itemForm,
				FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, true);
		}

		public void DeleteTable()
		{
		}

		/// <summary>
		/// Inserts as many columns as the widened selection holds. Left inserts at the block's
		/// first column and takes that column's width. Right inserts just after the block and takes
		/// the width of its last column. Example: block at columns 2–3, so Left inserts at 2 with
		/// column 2's width and Right inserts at 4 with column 3's width.
		/// </summary>
		public void InsertColumn(FormInsertDirection direction)
		{
			ItemFormComp formComp = FormDisplayManager.Instance.CurrentEditeForm;
			if (formComp == null)
			{
				Debug.LogError("当前选中的ItemFormComp未赋值");
			}
			else
			{
				int startPos = 0;
				int containsNum = 0;
				GetColumnCtains(ref startPos, ref containsNum, formComp);
				DeactivateInputField();
				switch (direction)
				{
					case FormInsertDirection.Left:
						float fatherColWith = formComp.itemDataForm.ColumnWidthList[startPos - 1];
						InsertMoreCol(formComp, startPos, fatherColWith, containsNum, startPos, direction, true);
						break;
					case FormInsertDirection.Right:
						float fatherColWithR = formComp.itemDataForm.ColumnWidthList[startPos + containsNum - 2];
						var insertStartPos = startPos + containsNum;
						InsertMoreCol(formComp, insertStartPos, fatherColWithR, containsNum,
							startPos + containsNum - 1,
							direction);
						break;
				}
			}
		}

		/// <summary>
		/// Adds containsColNum empty columns at the 1-based startCol. The column count is raised
		/// first so the width loop covers old and new slots. New slots get the scaled inserted
		/// width, and every existing width is rescaled by GetInsertWith. Then empty column data is
		/// inserted, the spans of the column just left of the insertion are widened, and owner
		/// references to columns at or after startCol are shifted right.
		/// </summary>
		public static void InsertMoreCol(ItemFormComp itemForm, int startCol, float with, int containsColNum,
			int cloneCol,
			FormInsertDirection direction = FormInsertDirection.None, bool isUpdateData = true)
		{
			itemForm.FormColumnCount += containsColNum;
			for (int i = 0; i < itemForm.FormColumnCount; i++)
			{
				if (i >= startCol - 1 && i < startCol + containsColNum - 1)
				{
					float colAvgVal = GetInsertWith(itemForm, with, containsColNum);
					itemForm.itemDataForm.ColumnWidthList.Insert(i, colAvgVal);
				}
				else
				{
					float originColWith = GetInsertWith(itemForm, itemForm.itemDataForm.ColumnWidthList[i],
						containsColNum);
					itemForm.itemDataForm.ColumnWidthList[i] = originColWith;
				}
			}

			VerticalContentData cloneVConData = itemForm.VerticalContentDataList[cloneCol - 1];

			// Starting one column left of the insertion lets that column's merges grow across the
			// new columns. At startCol 1 there is no such column.
			int startInsCol = startCol > 1 ? startCol - 2 : startCol - 1;
			for (int i = startInsCol; i < itemForm.FormColumnCount; i++)
			{
				if (i >= startCol - 1 && i < startCol + containsColNum - 1)
				{
					// The j == 0 test means a single VerticalContentData is inserted per new
					// column, whatever the row count.
					for (int j = 0; j < itemForm.FormRowCount; j++)
					{
						if (j == 0)
						{
							VerticalContentData vconData = new VerticalContentData();
							itemForm.itemDataForm.VerticalContentDataList.Insert(i, vconData);
						}
					}
				}
				else
				{
					if (i < startCol - 1)
					{
						for (int j = 0; j < itemForm.FormRowCount; j++)
						{
							// Only merges that already span extra columns are widened; a cell with
							// span 0 keeps its width.
							CellData fatherData = itemForm.VerticalContentDataList[i].FormCellDataList[j];
							if (fatherData.ContiansAddColumn > 0)
							{
								fatherData.ContiansAddColumn += containsColNum;
							}
						}
					}
					else
					{
						for (int j = 0; j < itemForm.FormRowCount; j++)
						{
							CellData cellData = itemForm.VerticalContentDataList[i].FormCellDataList[j];
							// Cells covered by a merge owned at or after the insertion point
							// follow their owner, which moved right by containsColNum.
							if (cellData.FatheCol > 0 && cellData.FatheCol >= startCol)
							{
								cellData.FatheCol += containsColNum;
							}
						}
					}
				}
			}

			// When isUpdateData is set, text heights and position are recomputed and text input
			// opens at once on the top cell of the first new column.
			if (isUpdateData)
			{
				FormDisplayManager.Instance.RefCellTextHeight(itemForm);
				FormDisplayManager.Instance.ReCalcFormPosition(itemForm,
					FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, false);
				VerticalContent vContent = itemForm.VerticalContentList[startCol - 1];
				FormItem formItem = vContent.FormItemList[0];
				if (formItem != null) FormDisplayManager.Instance.ShowTextInput(formItem);
			}
		}

		/// <summary>
		/// Scales a width by TableSize.x / (TableSize.x + with × containsColNum), with a floor of
		/// FormSetting.MinCellWidth. Example: TableSize.x 400, with 100, one column gives 100 / 500
		/// × 400 = 80. Existing columns pass their own width, so each is shrunk by its own factor.
		/// </summary>
		public static float GetInsertWith(ItemFormComp itemForm, float with, int containsColNum)
		{
			with = with / (itemForm.TableSize.x + with * containsColNum) * itemForm.TableSize.x;
			if (with < FormSetting.MinCellWidth)
			{
				with = FormSetting.MinCellWidth;
			}

			return with;
		}

		/// <summary>
		/// UpSide inserts the new rows at the block's first row and copies that row's height.
		/// UnderSide inserts them after the block and copies the height of the block's last row.
		/// </summary>
		public void InsertRow(FormInsertDirection direction)
		{
			ItemFormComp formComp = FormDisplayManager.Instance.CurrentEditeForm;
			if (formComp == null)
			{
				Debug.LogError("当前选中的ItemFormComp未赋值");
			}
			else
			{
				int startPos = 0;
				int containsNum = 0;
				float fatherRowHeight = 0f;
				GetRowCtains(ref startPos, ref containsNum, formComp);
				DeactivateInputField();
				switch (direction)
				{
					case FormInsertDirection.UpSide:
						InsertMoreRow(formComp, startPos, containsNum, startPos, direction, true);
						break;
					case FormInsertDirection.UnderSide:
						var insertStartPos = startPos + containsNum;
						InsertMoreRow(formComp, insertStartPos, containsNum, insertStartPos - 1, direction);
						break;
				}
			}
		}

		public static void InsertMoreRow(ItemFormComp itemForm, int startRow, int containsRowNum, int cloneRow,
			FormInsertDirection direction = FormInsertDirection.None, bool isUpdateData = true)
		{
			// Each new row copies the height of cloneRow, the 1-based row read before any
			// insertion. LimitHeightForStr gets the default cell height so both lists stay
			// aligned. The new rows' cells are blank, as the cells of an inserted column are.
			itemForm.FormRowCount += containsRowNum;
			float fatherRowWith = itemForm.itemDataForm.RowHeightList[cloneRow - 1];
			for (int i = 0; i < containsRowNum; i++)
			{
				itemForm.itemDataForm.RowHeightList.Insert(startRow - 1, fatherRowWith);
				itemForm.itemDataForm.LimitHeightForStr.Insert(startRow - 1, FormSetting.CellHeight);
			}

			// Starting one row above the insertion lets that row's merges stretch over the new
			// rows. At row 1 there is no row above.
			int startRowPos = startRow - 1;
			if (startRow > 1)
			{
				startRowPos = startRow - 2;
			}

			for (int i = 0; i < itemForm.FormColumnCount; i++)
			{
				VerticalContentData vconData = itemForm.VerticalContentDataList[i];
				int clonePosRow = cloneRow;
				// Example: 5 rows, startRow 3, two new rows, so the count becomes 7. Index 1 gains
				// 2 rows of span, blank cells go in at indexes 2 and 3, and indexes 4–6 (the old
				// rows 3–5) raise any FatherRow of 3 or more by 2.
				for (int j = startRowPos; j < itemForm.FormRowCount; j++)
				{
					if (j < startRow - 1)
					{
						CellData fatherData = vconData.FormCellDataList[j];
						if (fatherData.ContiansAddRow > 0)
						{
							fatherData.ContiansAddRow += containsRowNum;
						}
					}
					else if (j >= startRow - 1 && j < startRow + containsRowNum - 1)
					{
						CellData cloneData = vconData.FormCellDataList[clonePosRow - 1];
						vconData.FormCellDataList.Insert(j, new CellData());
						if (direction == FormInsertDirection.UpSide)
						{
							clonePosRow++;
						}
					}
					else
					{
						CellData fatherData = vconData.FormCellDataList[j];
						if (fatherData.FatherRow != 0 && fatherData.FatherRow >= startRow)
						{
							fatherData.FatherRow += containsRowNum;
						}
					}
				}
			}

			// Focuses the first-column cell of the first new row without the delay used by the
			// delete actions.
			if (isUpdateData)
			{
				FormDisplayManager.Instance.RefCellTextHeight(itemForm);
				FormDisplayManager.Instance.ReCalcFormPosition(itemForm,
					FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, false);
				VerticalContent vContent = itemForm.VerticalContentList[0];
				FormItem formItem = vContent.FormItemList[startRow - 1];
				if (formItem != null) FormDisplayManager.Instance.ShowTextInput(formItem);
			}
		}

		/// <summary>
		/// Colors each cell in the normalized selection. A covered cell passes the color to its
		/// owner, so an owner can be set more than once. With no selection, every cell of the form
		/// is colored. isClear is forwarded to SetCellColor unchanged.
		/// </summary>
		public void SetItemColor(ItemFormComp itemForm, Color color, bool isClear = false)
		{
			if (itemForm == null)
			{
				Debug.LogError("当前选中的ItemFormComp未赋值");
			}
			else
			{
				FormItemDrag.SelectedItemCellData selectedData = itemForm.FormItemDrag.SelectedCellData;
				if (selectedData.isSelected)
				{
					int startColSlect = selectedData.startCol > selectedData.endCol
						? selectedData.endCol
						: selectedData.startCol;
					int endColSlect = startColSlect == selectedData.startCol
						? selectedData.endCol
						: selectedData.startCol;
					int startRowSlect = selectedData.startRow > selectedData.endRow
						? selectedData.endRow
						: selectedData.startRow;
					int endRowSlect = startRowSlect == selectedData.startRow
						? selectedData.endRow
						: selectedData.startRow;

					for (int i = startColSlect - 1; i < endColSlect; i++)
					{
						for (int j = startRowSlect - 1; j < endRowSlect; j++)
						{
							FormItem formItem = itemForm.VerticalContentList[i].FormItemList[j];
							if (formItem.cellData.FatherRow != 0)
							{
								FormItem fatherItem =
									itemForm.VerticalContentList[formItem.cellData.FatheCol - 1]
										.FormItemList[formItem.cellData.FatherRow - 1];
								fatherItem.SetCellColor(color, isClear);
							}
							else
							{
								formItem.SetCellColor(color, isClear);
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < itemForm.FormColumnCount; i++)
					{
						for (int j = 0; j < itemForm.FormRowCount; j++)
						{
							FormItem fatherItem = itemForm.VerticalContentList[i].FormItemList[j];
							fatherItem.SetCellColor(color, isClear);
						}
					}
				}
			}
		}

		/// <summary>
		/// Colors every cell of each listed form directly. Covered cells are not redirected to
		/// their owners here.
		/// </summary>
		public void SetMultiFormColor(List<ItemFormComp> itemFormList, Color color, bool isClear = false)
		{
			foreach (ItemFormComp itemForm in itemFormList)
			{
				for (int i = 0; i < itemForm.FormColumnCount; i++)
				{
					for (int j = 0; j < itemForm.FormRowCount; j++)
					{
						FormItem fatherItem = itemForm.VerticalContentList[i].FormItemList[j];
						fatherItem.SetCellColor(color, isClear);
					}
				}
			}
		}

		public void SetItemTexture(Texture2D texture)
		{
		}

		/// <summary>
		/// Filters nulls out of the selected form list. The count test uses the unfiltered list, so
		/// null entries still count toward taking the multi-form path. Otherwise it needs a
		/// selected form, then applies SetAlpha to CurrentEditeForm's selection the way
		/// SetItemColor applies color, or to all its cells when nothing is selected.
		/// </summary>
		[System.Obsolete("Please don't use this.")]
		public void SetItemOpacity(float value, bool needRecord = false, bool isFirstRecord = false)
		{
			List<ItemFormComp> itemFormList = FormModule.Instance.CurrentSelectedItemFormList;
			List<ItemFormComp> newItemFormList = new List<ItemFormComp>();
			for (int a = 0; a < itemFormList.Count; a++)
			{
				ItemFormComp temp = itemFormList[a];
				if (temp != null)
				{
					newItemFormList.Add(temp);
				}
			}

			if (itemFormList.Count > 1)
			{
				SetMultiFormOpacity(newItemFormList, value, needRecord);
			}
			else
			{
				if (FormModule.Instance.CurrentSelectedItemForm == null) return;
				ItemFormComp formComp = FormDisplayManager.Instance.CurrentEditeForm;
				if (formComp == null)
				{
					Debug.LogError("当前选中的ItemFormComp未赋值");
				}
				else
				{
					if (isFirstRecord)
					{
						isFirstRecorded = true;
					}
					else
					{
						if (needRecord && (!isFirstRecorded))
						{
							isFirstRecorded = false;
						}
					}

					FormItemDrag.SelectedItemCellData selectedData = formComp.FormItemDrag.SelectedCellData;
					if (selectedData.isSelected)
					{
						int startColSlect = selectedData.startCol > selectedData.endCol
							? selectedData.endCol
							: selectedData.startCol;
						int endColSlect = startColSlect == selectedData.startCol
							? selectedData.endCol
							: selectedData.startCol;
						int startRowSlect = selectedData.startRow > selectedData.endRow
							? selectedData.endRow
							: selectedData.startRow;
						int endRowSlect = startRowSlect == selectedData.startRow
							? selectedData.endRow
							: selectedData.startRow;
						for (int i = startColSlect - 1; i < endColSlect; i++)
						{
							for (int j = startRowSlect - 1; j < endRowSlect; j++)
							{
								FormItem formItem = formComp.VerticalContentList[i].FormItemList[j];
								if (formItem.cellData.FatherRow != 0)
								{
									FormItem fatherItem =
										formComp.VerticalContentList[formItem.cellData.FatheCol - 1]
											.FormItemList[formItem.cellData.FatherRow - 1];
									fatherItem.SetAlpha(value);
								}
								else
								{
									formItem.SetAlpha(value);
								}
							}
						}
					}
					else
					{
						for (int i = 0; i < formComp.FormColumnCount; i++)
						{
							for (int j = 0; j < formComp.FormRowCount; j++)
							{
								FormItem fatherItem = formComp.VerticalContentList[i].FormItemList[j];
								fatherItem.SetAlpha(value);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets alpha on every cell of each form. Covered cells hand the value to their owner cell,
		/// unlike SetMultiFormColor.
		/// </summary>
		private void SetMultiFormOpacity(List<ItemFormComp> list, float value, bool needRecord = false)
		{
			foreach (ItemFormComp item in list)
			{
				for (int i = 0; i < item.FormColumnCount; i++)
				{
					for (int j = 0; j < item.FormRowCount; j++)
					{
						FormItem formItem = item.VerticalContentList[i].FormItemList[j];
						if (formItem.cellData.FatherRow != 0)
						{
							FormItem fatherItem =
								item.VerticalContentList[formItem.cellData.FatheCol - 1]
									.FormItemList[formItem.cellData.FatherRow - 1];
							fatherItem.SetAlpha(value);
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
		/// Runs SetFormItemFormat on each non-null selected form. That method calls
		/// FormDisplayManager.UpdateData(itemForm, true, false).
		/// </summary>
		public void SetFormFormat(int formatId)
		{
			List<ItemFormComp> itemFormList = FormModule.Instance.CurrentSelectedItemFormList;
			List<ItemFormComp> newItemFormList = new List<ItemFormComp>();
			for (int a = 0; a < itemFormList.Count; a++)
			{
				if (itemFormList[a] != null)
				{
					newItemFormList.Add(itemFormList[a]);
				}
			}

			for (int b = 0; b < newItemFormList.Count; b++)
			{
				SetFormItemFormat(newItemFormList[b], formatId);
			}
		}

		private void SetFormItemFormat(ItemFormComp itemForm, int formatId)
		{
			if (itemForm == null)
			{
				Debug.LogError("当前选中的ItemFormComp未赋值");
			}
			else FormDisplayManager.Instance.UpdateData(itemForm, true, false);
		}

		/// <summary>
		/// Reports whether the mouse lies inside any border rectangle of the selected form. The
		/// rectangle list is rebuilt when the selected form differs from _currentForm. It is also
		/// rebuilt when its first entry compares equal to null, which for Unity objects includes
		/// destroyed ones. Any other case reuses the cached list.
		/// </summary>
		[System.Obsolete("Please don't use this.")]
		public bool IsMouseOnFormBorder()
		{
			ItemFormComp curentFormComp = FormModule.Instance.CurrentSelectedItemForm;
			if (curentFormComp == null)
			{
				return false;
			}
			else
			{
				if (_currentForm == null || _currentForm != curentFormComp)
				{
					_listFormBorderRectTrans.Clear();
					OutBorderListener[] component =
						curentFormComp.TransModel.GetComponentsInChildren<OutBorderListener>();
					for (int i = 0; i < component.Length; i++)
					{
						// Unity's implicit bool conversion skips border listeners that have no
						// RectTransform.
						if (component[i].GetComponent<RectTransform>())
						{
							_listFormBorderRectTrans.Add(component[i].GetComponent<RectTransform>());
						}
					}

					_currentForm = curentFormComp;
				}
				else
				{
					if (_listFormBorderRectTrans.Count > 0 && _listFormBorderRectTrans[0] == null)
					{
						_listFormBorderRectTrans.Clear();
						OutBorderListener[] component =
							curentFormComp.TransModel.GetComponentsInChildren<OutBorderListener>();
						for (int i = 0; i < component.Length; i++)
						{
							if (component[i].GetComponent<RectTransform>())
							{
								_listFormBorderRectTrans.Add(component[i].GetComponent<RectTransform>());
							}
						}

						_currentForm = curentFormComp;
					}
				}

				for (int j = 0; j < _listFormBorderRectTrans.Count; j++)
				{
					if (FormUtility.CheckMouseIsInPPTItem(_listFormBorderRectTrans[j], Input.mousePosition))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Closes the floating text input only while FormModule reports that input is active;
		/// otherwise it does nothing.
		/// </summary>
		public static void DeactivateInputField()
		{
			if (FormModule.Instance.IsInputing)
			{
				FormModule.Instance.FlyingTextInput.DeactivateInputField();
			}
		}

		public void CombineForm()
		{
		}

		public void SplitForm(int splitCol, int splitRow)
		{
		}
	}
}
