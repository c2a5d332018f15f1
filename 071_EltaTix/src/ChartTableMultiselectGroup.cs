/*
 * Tracks which table cells are selected, handling plain clicks, Ctrl-clicks, Shift-click
 * rectangles and drag selection over cells laid out row by row. Cells are registered into
 * _multiselectedItems in grid order, and ColumnCount maps a flat index there to a row and column.
 * _multiselections holds the current selection in order, and lastStartItemIndex marks the anchor
 * entry that Shift ranges start from. Mouse handlers read the modifier keys from Input and pass
 * them to OnMultiselect, which edits the selection, calls OnMultiselect or OnReverseSelection on
 * items as they are picked or dropped, and then asks UIChartTable to draw a border from the first
 * selected cell to the clicked one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix
{
    public class ChartTableMultiselectGroup
    {
        protected bool _enableMultiselect = true;

        /// <summary>
        /// Every registered item, in row-major grid order; an item's position here is what the
        /// row/column arithmetic uses.
        /// </summary>
        protected List<IMultiselect> _multiselectedItems = new List<IMultiselect>();

        /// <summary>
        /// Selected items in the order they were picked; the order matters because entries after
        /// the anchor are discarded on each Shift range.
        /// </summary>
        protected List<IMultiselect> _multiselections = new List<IMultiselect>();

        /// <summary>
        /// Index into _multiselections, not into _multiselectedItems, of the entry that Shift
        /// ranges are measured from.
        /// </summary>
        protected int lastStartItemIndex = 0;

        public bool EnableMultiselect
        {
            set { _enableMultiselect = value; }
            get { return _enableMultiselect; }
        }

        public List<IMultiselect> Multiselects
        {
            get { return _multiselections; }
        }

        public delegate void SingleSelectEvent(IMultiselect select);

        public SingleSelectEvent SingleSelectCallBack;
        /// <summary>
        /// Cells per row; a flat index i lies at row i / _columnCount and column i % _columnCount,
        /// so with 4 columns index 6 is row 1, column 2.
        /// </summary>
        private int _columnCount = 4;
        public int ColumnCount
        {
            set { _columnCount = value; }
            get { return _columnCount; }
        }
        public bool IsDrag = false;
        /// <summary>
        /// Set on mouse-down so that the first OnMultiselect call of a drag keeps its Ctrl meaning,
        /// while later drag calls are treated as Shift only.
        /// </summary>
        private bool newStartItem = false;

        /// <summary>
        /// Moves an already registered item rather than duplicating it; index is not clamped, so a
        /// value above the current count makes List.Insert throw.
        /// </summary>
        public virtual void RegisterMultiselect(IMultiselect select,int index)
        {
            if (_multiselectedItems.Contains(select))
            {
                _multiselectedItems.Remove(select);
            }
            _multiselectedItems.Insert(index,select);
        }

        /// <summary>
        /// Same as the other overload, except that index is clamped to 0..Count after any existing
        /// copy is removed, so inserting never goes out of range.
        /// </summary>
        public virtual void RegisterMultiselect(int index, IMultiselect select)
        {
            if (_multiselectedItems.Contains(select))
            {
                _multiselectedItems.Remove(select);
            }

            if (index < 0)
            {
                index = 0;
            }
            else if (index > _multiselectedItems.Count)
            {
                index = _multiselectedItems.Count;
            }
            _multiselectedItems.Insert(index, select);
        }

        public virtual void UnregisterMultiselect(IMultiselect select)
        {
            // The item is deselected and the anchor adjusted before it leaves the grid list, so no
            // selection entry is left pointing at an unregistered item.
            if (_multiselections.Contains(select))
            {
                select.OnReverseSelection();
                RemoveFromSelections(select);
            }
            if (_multiselectedItems.Contains(select))
            {
                _multiselectedItems.Remove(select);
            }
        }

        public virtual void OnSelectAndMouseDown(IMultiselect select,bool isDrag = true)
        {
            bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            IsDrag = isDrag;
            // Marks the pressed cell as the start of a possible drag; see newStartItem.
            newStartItem = true;
            OnMultiselect(select, ctrl, shift);
        }

        public virtual void OnDragMouse(IMultiselect select)
        {
            if (IsDrag)
            {
                bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                // Shift is forced on so that dragging across cells stretches a rectangle from the
                // anchor to the cell under the pointer.
                OnMultiselect(select, ctrl, true);
            }
        }

        public virtual void OnSelectAndMouseUp(IMultiselect select)
        {
            bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            // Input.GetMouseButtonUp(0) is true only in the frame the left button is released;
            // then, with no modifier held and more than one cell selected, the selection collapses
            // to this cell alone.
            if (_multiselections.Count > 1 && !ctrl && !shift && Input.GetMouseButtonUp(0))
            {
                OnMultiselect(select, ctrl, shift);
            }
        }

        public virtual void SelectAll()
        {
            for (int i = 0; i < _multiselectedItems.Count; i++)
            {
                // Items that are already selected are skipped, so OnMultiselect fires once per
                // newly added item and there are no duplicates.
                if (!_multiselections.Contains(_multiselectedItems[i]))
                {
                    _multiselections.Add(_multiselectedItems[i]);
                    _multiselectedItems[i].OnMultiselect();
                }
            }
        }

        public virtual void RemoveSelect(IMultiselect select)
        {
            if (_multiselections.Contains(select))
            {
                RemoveFromSelections(select);
            }
            // Called even when the item was not selected, so the item always ends up shown as
            // deselected.
            select.OnReverseSelection();
        }

        /// <summary>
        /// Callers check Contains first; IndexOf returns -1 for an absent item and RemoveAt(-1)
        /// would throw.
        /// </summary>
        private void RemoveFromSelections(IMultiselect select)
        {
            int removed = _multiselections.IndexOf(select);
            _multiselections.RemoveAt(removed);
            // Keeps the anchor on the same item or in range. With [A,B,C] and anchor 2, removing A
            // (index 0) gives anchor 1, still C; removing C gives count 2, so anchor 2 is out of
            // range and drops to 1.
            if (removed < lastStartItemIndex || lastStartItemIndex >= _multiselections.Count)
            {
                lastStartItemIndex = Mathf.Max(0, lastStartItemIndex - 1);
            }
        }

        public virtual void ClearAllSelect()
        {
            // Null entries are skipped for the callback but still cleared along with the rest.
            for (int i = 0; i < _multiselections.Count; i++)
            {
                if (_multiselections[i] != null)
                {
                    _multiselections[i].OnReverseSelection();
                }
            }
            _multiselections.Clear();
        }

        protected virtual void OnMultiselect(IMultiselect select, bool ctrl, bool shift)
        {
            // Modifier keys are ignored when multiselect is disabled, so every click then acts as
            // a plain single select.
            bool isMultiselect = _enableMultiselect && (ctrl || shift);
            if (isMultiselect)
            {
                if (IsDrag)
                {
                    if (newStartItem)
                    {
                        newStartItem = false;
                    }
                    else
                    {
                        // After the first cell of a drag, Ctrl is dropped so the drag only
                        // reshapes the Shift rectangle instead of re-anchoring on every cell.
                        ctrl = false;
                    }
                }

                if (ctrl)
                {
                    UIChartTable.EnabelTableCellBorder = false;
                    // Re-picking a selected cell moves it to the end, making it the new anchor
                    // without calling OnMultiselect again.
                    if (_multiselections.Contains(select))
                    {
                        _multiselections.Remove(select);
                        _multiselections.Add(select);
                    }
                    else
                    {
                        _multiselections.Add(select);
                        select.OnMultiselect();
                    }
                    lastStartItemIndex = _multiselections.Count - 1;
                }

                // With Ctrl and Shift both held, the Ctrl step has just anchored on this cell, so
                // the rectangle spans this one cell.
                if (shift)
                {
                    if (_multiselections.Count > 0)
                    {
                        // Anchor and target are turned back into grid positions. With 4 columns,
                        // an anchor at index 5 (row 1, column 1) and a target at 10 (row 2, column
                        // 2) give rows 1-2 and columns 1-2, which selects indices 5, 6, 9 and 10.
                        int startIndex = _multiselectedItems.IndexOf(_multiselections[lastStartItemIndex]);
                        int startRow = startIndex / _columnCount;
                        int startColumn = startIndex % _columnCount;
                        int endIndex = _multiselectedItems.IndexOf(select);
                        int endRow = endIndex / _columnCount;
                        int endColumn = endIndex % _columnCount;

                        int upRow;
                        int downRow;

                        if (startRow < endRow)
                        {
                            downRow = endRow;
                            upRow = startRow;
                        }
                        else
                        {
                            downRow = startRow;
                            upRow = endRow;
                        }

                        int rightColumn;
                        int leftColumn;

                        if (startColumn < endColumn)
                        {
                            rightColumn = endColumn;
                            leftColumn = startColumn;
                        }
                        else
                        {
                            rightColumn = startColumn;
                            leftColumn = endColumn;
                        }

                        // Drops and deselects every entry after the anchor, so a new Shift range
                        // replaces the previous one while Ctrl picks made before the anchor stay
                        // selected. The index stays put because each removal shifts the list down.
                        for (int i = (lastStartItemIndex + 1); i < _multiselections.Count;)
                        {
                            _multiselections[i].OnReverseSelection();
                            _multiselections.Remove(_multiselections[i]);
                        }

                        for (int row = upRow; row <= downRow; row++)
                        {
                            for (int column = leftColumn; column <= rightColumn; column++)
                            {
                                int index = row * _columnCount + column;
                                // The anchor cell lies inside its own rectangle, so this check
                                // keeps it from being added twice. OnMultiselect below still runs
                                // for every cell in the rectangle.
                                if (!_multiselections.Contains(_multiselectedItems[index]))
                                {
                                    _multiselections.Add(_multiselectedItems[index]);
                                }
                               _multiselectedItems[index].OnMultiselect();
                            }
                        }
                    }
                    else
                    {
                        LogHelper.Log("Can't multiselect, because multiselect list count is 0.");
                    }
                }
            }
            else
            {
                UIChartTable.EnabelTableCellBorder = true;
                // A plain click resets the anchor to the first entry, which will be the clicked
                // cell.
                lastStartItemIndex = 0;
                // Removes everything except the clicked cell; i advances only when an entry is
                // kept, because RemoveAt shifts the rest down.
                for (int i = 0; i < _multiselections.Count;)
                {
                    if (_multiselections[i] != select)
                    {
                        _multiselections[i].OnReverseSelection();
                        _multiselections.RemoveAt(i);
                    }
                    else i++;
                }
                // SingleSelectCallBack fires only when the clicked cell was not already selected,
                // so clicking the sole selected cell again raises no event.
                if (!_multiselections.Contains(select))
                {
                    _multiselections.Add(select);
                    select.OnMultiselect();
                    if (SingleSelectCallBack != null)
                    {
                        SingleSelectCallBack(select);
                    }
                }
            }
            if (_multiselections.Count == 0)
            {
                return;
            }
            // Both the first selection and the clicked item must be UIChartTableCell instances,
            // since as yields null otherwise and reading .Cell would throw.
            UIChartTableCell startCell = _multiselections[0] as UIChartTableCell;
            UIChartTableCell thisCell = select as UIChartTableCell;
            UIChartTable.ShowCellBorder(startCell.Cell.RowIndex, startCell.Cell.ColumnIndex, thisCell.Cell.RowIndex, thisCell.Cell.ColumnIndex);
        }

        /// <summary>
        /// Tests whether itemIndex falls in the rectangle whose corners are startIndex and
        /// endIndex, assuming the start's row and column are not greater than the end's. With 4
        /// columns, start 5 and end 10, item 9 (row 2, column 1) is inside and item 8 (column 0) is
        /// not.
        /// </summary>
        private bool InLocal(int startIndex,int endIndex,int itemIndex)
        {
            int itemRow = itemIndex / _columnCount;
            int itemColumn = itemIndex % _columnCount;
            if (itemRow <= endIndex / _columnCount && itemRow >= startIndex / _columnCount
                && itemColumn <= endIndex % _columnCount && itemColumn >= startIndex % _columnCount)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
