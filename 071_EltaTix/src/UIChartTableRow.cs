/*
 * Builds one data row of the chart table: a number toggle plus one UIChartTableCell per column,
 * created from a prefab loaded in Awake. After Init, the row keeps in step with the table through
 * its events. It shifts its own index when rows are added or deleted above it, inserts or removes
 * cells on column changes, and copies values between fields and models on save and load. Each cell
 * is registered with the multiselect group under a flat key of row times column count plus column.
 */
using System.Collections.Generic;
using System.Linq;
using ND3DPPTCommon;
using SylaTec;
using PriviZo.ThreeDChart;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    public class UIChartTableRow : MonoBehaviour
    {
        /// <summary>
        /// Same values as the cell stripe colours, so the number toggle shades like the cells in
        /// its row.
        /// </summary>
        Color tableGray = new Color(0.66f, 0.82f, 0.91f);
        Color tableBlue = new Color(0.727f,0.86f,0.94f);
        UIChartTable _table;
        GameObject _prefab;
        int _rowIndex;
        Text _numberText = null;
        Toggle _numberToggle = null;
        List<UIChartTableCell> _rowCells = new List<UIChartTableCell>();

        public List<UIChartTableCell> RowCells
        {
            get
            {
                return _rowCells;
            }

            set
            {
                _rowCells = value;
            }
        }

        public UIChartTable Table
        {
            get { return _table; }
        }

        public int Index
        {
            get
            {
                return _rowIndex;
            }
        }
        void Awake()
        {
            // The first Text found among the children serves as the row number label.
            _numberText = GetComponentInChildren<Text>();
            _numberToggle = GetComponentInChildren<Toggle>();
            _prefab =LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "ChartTableCell");
        }

        public virtual void Init(int count, int index, UIChartTable table, float width = 80)
        {
            _table = table;
            // The index is set before the cells exist, so each AddCell below hands the right row
            // index to its new cell.
            SetRowIndex(index);
            for (var i = 0; i < count; i++)
            {
                AddCell(width);
            }
            RegisterCells();
            _table.AddColumnEvent += AddCell;
            _table.AddRowEvent += AddRow;
            _table.DeleteRowEvent += DeleteRow;
            _table.DeleteColumnEvent += DeleteColumn;
            _table.SaveCellDataEvent += SaveRowCellData;
            _table.LoadCellDataEvent += LoadRowCellData;
            // Joining the table's ToggleGroup lets at most one row-number toggle be on at a time.
            _numberToggle.group = table.GetComponent<ToggleGroup>();
            _numberToggle.onValueChanged.AddListener(OnColumnRowCellTglChanged);
            // The + 1 leaves sibling 0 for the column header row.
            transform.SetSiblingIndex(index + 1);
        }

        public void RegisterCells()
        {
            for (var i = 0; i < _rowCells.Count; i++)
            {
                // Example: with 4 columns, row 2, column 1 registers under key 9. The table's
                // ColumnCount must be current when this runs.
                _table.MultiselectGroup.RegisterMultiselect(_rowCells[i],_table.ColumnCount * _rowIndex + i);
            }
        }
        
        void OnColumnRowCellTglChanged(bool isOn)
        {
            _table.MultiselectGroup.ClearAllSelect();
            if (isOn)
            {
                _table.SetColumnTogglesOff();
            }
            _table.ShowRowNameBorder(_rowIndex, isOn);
            _table.IsEditTable = true;
        }
        
        void SetRowIndex(int index)
        {
            _rowIndex = index;
            // The addition runs before the concatenation, so index 0 shows "1", not "01".
            _numberText.text = _rowIndex+1 + string.Empty;
            for (var i = 0; i < _rowCells.Count; i++)
            {
                _rowCells[i].SetCellRowIndex(index);
            }

            var color = index % 2 == 1 ? tableBlue : tableGray;
            _numberToggle.GetComponent<Image>().color = color;
        }
   
        void SaveRowCellData()
        {
            for (var i = 0; i < _rowCells.Count; i++)
            {
                _rowCells[i].SaveInputField();
            }
        }

        void LoadRowCellData()
        {
            for (var i = 0; i < _rowCells.Count; i++)
            {
                _rowCells[i].LoadCellValue();
            }
        }
        GameObject CreateCell()
        {
            GameObject go = Instantiate(_prefab, transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            return go;
        }

        void AddCell(float width = 80)
        {
            AddCell(_rowCells.Count,width);
        }

        bool AddCell(int columnIndex, float width =80,ChartTableCell cell = null )
        {
            // The same insert rule as the header row: equal to Count appends, and larger fails.
            if (columnIndex > _rowCells.Count)
            {
                return false;
            }

            GameObject go = CreateCell();
            var uiTableCell = go.GetOrAddComponent<UIChartTableCell>();
            if (uiTableCell != null)
            {
                uiTableCell.Init(this, _rowIndex, columnIndex, cell, width);
                _rowCells.Insert(columnIndex, uiTableCell);
                // Later cells are renumbered and every cell is registered again, because their
                // flat keys shift after an insert.
                ResetCellColumnIndex(columnIndex);
                RegisterCells();
                return true;
            }

            return false;
        }

        void AddRow(int index, float width=80, ChartTableCell cell = null)
        {
            // An insert at or above this row pushes it down one: an insert at 2 moves row 2 to 3,
            // while an insert at 3 leaves it at 2.
            if (index > _rowIndex) return;
            SetRowIndex(_rowIndex + 1);
        }

        public void ClearRowData()
        {
            for (int i = 0; i < _rowCells.Count; i++)
            {
                _rowCells[i].SetData(string.Empty);
            }
        }

        /// <summary>
        /// Unregisters every cell and unsubscribes every table event, so the row no longer reacts
        /// to table changes.
        /// </summary>
        private void DeleteThisRow()
        {
            for (int i = 0; i < _rowCells.Count; i++)
            {
                _table.MultiselectGroup.UnregisterMultiselect(_rowCells[i]);
            }

            _table.AddRowEvent -= AddRow;
            _table.AddColumnEvent -= AddCell;
            _table.DeleteColumnEvent -= DeleteColumn;
            _table.SaveCellDataEvent -= SaveRowCellData;
            _table.DeleteRowEvent -= DeleteRow;
            _table.LoadCellDataEvent -= LoadRowCellData;
        }
        void DeleteRow(int delIndex)
        {
            // Deleting row 1 moves row 3 to 2, makes row 1 remove itself, and leaves row 0
            // unchanged.
            if (delIndex < _rowIndex)
            {
                SetRowIndex(_rowIndex - 1);
            }
            else if (delIndex == _rowIndex)
            {
                  DeleteThisRow();
            }
        }

        void DeleteColumn(int delIndex)
        {
            if (delIndex >= _rowCells.Count) return;
            // The cell is unregistered before it is destroyed, so the multiselect group never
            // holds a destroyed cell.
            _table.MultiselectGroup.UnregisterMultiselect(_rowCells[delIndex]);
            Destroy(_rowCells[delIndex].gameObject);
            _rowCells.RemoveAt(delIndex);
            ResetCellColumnIndex(delIndex);
        }

        void ResetCellColumnIndex(int startIndex)
        {
            // Only model indices change here; SetCellColumnIndex also recomputes each cell's
            // content type.
            for (var i = startIndex; i < _rowCells.Count; i++)
            {
                _rowCells[i].SetCellColumnIndex(i);
            }
        }
    
    }


}
