/*
 * Builds and maintains the header row of lettered column labels above the chart table. Init
 * creates one toggle cell per column from a prefab loaded in Awake, then subscribes to the table's
 * add-column and delete-column events so the header follows column changes. Each change relabels
 * and reindexes the cells from the changed position onward. The toggles share one ToggleGroup; any
 * toggle change clears the table's multiselection, and switching one on also turns the row toggles
 * off and shows that column's border.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using SylaTec;
using PriviZo.ThreeDChart;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    public class UIChartTableColumnRow : MonoBehaviour
    {
        GameObject _prefab;
        UIChartTable _table;
        public List<UIChartTableColumnRowCell> _rowCells = new List<UIChartTableColumnRowCell>();
        ToggleGroup _toggleGroup;
        public ToggleGroup ToggleGroup
        {
            get
            {
                return _toggleGroup;
            }
            set
            {
                _toggleGroup = value;
            }
        }

        void Awake()
        {
            ToggleGroup = GetComponent<ToggleGroup>();
            // Must be loaded before Init, because AddCell instantiates this prefab.
            _prefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "ChartTableColumnCell");
        }

        public void Init(int count, int index, UIChartTable table, float width = 80)
        {
            _table = table;
            for (var i = 0; i < count; i++)
            {
                // Passing the current count appends each new cell at the end.
                AddCell(_rowCells.Count, width);
            }

            _table.AddColumnEvent += AddCell;
            _table.DeleteColumnEvent += DeleteColumn;
            // Sibling 0 keeps the header ahead of the data rows, which place themselves at index +
            // 1.
            transform.SetSiblingIndex(0);
        }

        GameObject CreateCell()
        {
            GameObject go = Instantiate(_prefab, transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            return go;
        }

        bool AddCell(int columnIndex, float width = 80, ChartTableCell cell = null)
        {
            // An index equal to Count appends, and a smaller one inserts. A larger index returns
            // false and creates nothing.
            if (columnIndex>_rowCells.Count)
            {
                return false;
            }

            GameObject go = CreateCell();
            // Column 0 is labelled A and column 2 is labelled C.
            char name = Convert.ToChar((65 + columnIndex));
            UIChartTableColumnRowCell cellScript = go.GetOrAddComponent<UIChartTableColumnRowCell>();
            cellScript.Text.text = name.ToString();
            _rowCells.Insert(columnIndex, cellScript);
            cellScript.ColumnToggle.group = ToggleGroup;
            // The lambda captures the cell, so the handler reads its ColumnIndex at the moment of
            // change; ResetCellColumnIndex keeps that value current after inserts and deletes.
            cellScript.ColumnToggle.onValueChanged.AddListener( (bool isOn) => { OnColumnRowCellTglChanged(isOn, cellScript); });
            // Inserting at 1 into A, B, C relabels from 1 onward: the new cell becomes B, and the
            // old B and C become C and D.
            ResetCellColumnIndex(columnIndex);
            go.GetComponent<LayoutElement>().minWidth = width;
            return true;
        }

        void OnColumnRowCellTglChanged(bool isOn, UIChartTableColumnRowCell columnRowCell)
        {
            _table.MultiselectGroup.ClearAllSelect();
            if (isOn)
            {
                _table.SetRowTogglesOff();
            }
            _table.ShowColunmNameBorder(columnRowCell.ColumnIndex,isOn);
            _table.IsEditTable = true;
        }

        void DeleteColumn(int delIndex)
        {
            // Out-of-range indices are ignored.
            if (delIndex >= _rowCells.Count) return;
            Destroy(_rowCells[delIndex].gameObject);
            _rowCells.RemoveAt(delIndex);
            ResetCellColumnIndex(delIndex);
        }

        void ResetCellColumnIndex(int startIndex)
        {
            for (var i = startIndex; i < _rowCells.Count; i++)
            {
                char name = Convert.ToChar((65 + i));
                _rowCells[i].Text.text = name.ToString();
                _rowCells[i].SetCellColumnIndex(i);
                // The + 1 keeps sibling 0 for the header row's first child, so column 0 sits at 1.
                _rowCells[i].transform.SetSiblingIndex(i+1);
            }
        }
    }
}
