/*
 * Makes one editable cell of the chart data table by extending Unity's InputField, keeping the
 * visible text apart from a backing ChartTableCell model. SaveInputField and LoadCellValue copy
 * values between the two when the owning row relays the table's save and load events. Row and
 * column indices set the stripe colour and choose between decimal-only and free-text entry.
 * Pointer and selection overrides report to the table's multiselect group and hold back normal
 * focus while Shift is down. The cell keeps a select-only look until a double click or a typed key
 * switches it into input mode.
 */
using System;
using ND3DPPTCommon;
using PriviZo.ThreeDChart;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


namespace EltaTix
{
    public class UIChartTableCell : InputField, IMultiselect
    {
        /// <summary>
        /// _timer and _clickCount hold the open double-click window used by DoubleClick.
        /// </summary>
        float _timer = 0;
        int _clickCount = 0;

        Color _selectedColor = new Color(0.6f, 0.824f, 0.945f);
        Color _transparentColor = new Color(0, 0, 0, 0f);
        Color _oddColor = new Color(0.727f, 0.86f, 0.94f);
        Color _evenColor = new Color(0.66f, 0.82f, 0.91f);
        /// <summary>
        /// Copy of the field's original selection colour, taken in Awake before
        /// SetInputFieldSelectColor overwrites selectionColor, so input mode can restore it.
        /// </summary>
        private Color _selectionColor;
        private Image _image;
        string _oldText = string.Empty;
        ChartTableCell _cell;

        public ChartTableCell Cell
        {
            get
            {
                return _cell;
            }
            set
            {
                _cell = value;
            }
        }
        /// <summary>
        /// Static, so one flag is shared by every cell. OnUpdateSelected sets it false only around
        /// the text wipe it does on the first keystroke, then sets it back to true.
        /// </summary>
        public static bool CanRecord 
        {
            get { return _canRecode; }
            set { _canRecode = value; }
        }
        private static bool _canRecode = true;
        public UIChartTableRow _tableRow;
        public UIChartTableRow TableRow
        {
            get
            {
                return _tableRow;
            }

            set
            {
                _tableRow = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The caret starts transparent. In select mode, customCaretColor is true, so this
            // colour is what shows; input mode turns customCaretColor off to bring the default
            // caret back.
            caretColor = _transparentColor;
            _selectionColor = new Color(selectionColor.r, selectionColor.g, selectionColor.b, selectionColor.a);
            onEndEdit.AddListener(RemoveMinus);
            textComponent = GetComponentInChildren<Text>();
        }

        private bool _isInputing = false;
        /// <summary>
        /// A null cell gets a fresh empty model, so the index setters below always have something
        /// to write into. Each setter reads the other index, so the content type is settled by the
        /// second call, once both indices are current.
        /// </summary>
        public void Init(UIChartTableRow tableRow, int rowIndex, int columnIndex, ChartTableCell cell = null , float width = 80)
        {
            if (cell == null)
            {
                cell = new ChartTableCell();
            }
            _cell = cell;
            SetCellRowIndex(rowIndex);
            SetCellColumnIndex(columnIndex);
            _tableRow = tableRow;

            // Shifted by one so column 0 sits at sibling 1 and column 2 at sibling 3, leaving
            // index 0 to the row's existing first child.
            transform.SetSiblingIndex(columnIndex + 1);
            GetComponent<LayoutElement>().minWidth = width;

            // Cached only for OnReverseSelection, which skips recolouring while this is still
            // null.
            _image=GetComponent<Image>();
        }
        /// <summary>
        /// Negative input is replaced, not trimmed: "-3.5" becomes "0" when editing ends. The field
        /// is then scrolled back to its start.
        /// </summary>
        private void RemoveMinus(string text)
        {
            if (text.StartsWith("-"))
            {
                SetInputFieldValue("0");
            }
            MoveTextStart(false);
        }

        /// <summary>
        /// Adding the empty string turns a null value into "", so neither the field nor the model
        /// receives null.
        /// </summary>
        public void SetData(string value)
        {
            SetInputFieldValue(value + string.Empty);
            SetCellData(value + string.Empty);
        }

        public void SetOriData(string oldText)
        {
            _oldText = oldText;
        }

        void SetCellData(string value)
        {
            _cell.Value = value;
        }

        /// <summary>
        /// A non-empty value tells the table that its data area reaches this cell's row and column;
        /// an empty value leaves the data area as it is. The null checks let this run before Init
        /// has attached a row.
        /// </summary>
        public void SetInputFieldValue(string value)
        {
            text = value;
            if (_tableRow != null && _tableRow.Table != null)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _tableRow.Table.SetDataArea(Cell.RowIndex, Cell.ColumnIndex);
                }
            }
        }

        public void LoadCellValue()
        {
            SetInputFieldValue(_cell.Value);
        }

        public void SaveInputField()
        {
            SetCellData(text);
        }

        public string GetCellData()
        {
            return _cell.Value;
        }

        /// <summary>
        /// Odd rows take _oddColor and even rows _evenColor, so row 3 and row 4 differ. Only cells
        /// with both indices above zero accept decimals: (0,2) stays Standard, (1,2) becomes
        /// DecimalNumber. It reads the Image directly because Init calls this before _image is
        /// cached.
        /// </summary>
        public void SetCellRowIndex(int rowIndex)
        {
            var color = rowIndex % 2 == 1 ? _oddColor : _evenColor;
            GetComponent<Image>().color = color;
            Cell.RowIndex = rowIndex;
            if (Cell.ColumnIndex > 0 && rowIndex > 0)
            {
                contentType = InputField.ContentType.DecimalNumber;
            }
            else
            {
                contentType = InputField.ContentType.Standard;
            }
        }

        public void SetCellColumnIndex(int columnIndex)
        {
            Cell.ColumnIndex = columnIndex;
            if (columnIndex > 0 && Cell.RowIndex > 0)
            {
                contentType = InputField.ContentType.DecimalNumber;
            }
            else
            {
                contentType = InputField.ContentType.Standard;
            }
        }

        /// <summary>
        /// Trace: the first click sets the count to 1 and starts the timer. A second click 0.3 s
        /// later finds count 2 within 0.5 s, resets the count to 0 and enters input mode. A second
        /// click after 0.8 s instead restarts the window with a count of 1.
        /// </summary>
        private void DoubleClick()
        {
            _clickCount++;
            if (_clickCount == 1)
            {
                _timer = Time.time;
            }

            if (Time.time - _timer > 0.5f)
            {
                _clickCount = 1;
                _timer = Time.time;
            }
            else if (2 == _clickCount && Time.time - _timer <= 0.5f)
            {
                _clickCount = 0;
                _isInputing = true;
                SetInputFieldInputColor();
            }
        }

        /// <summary>
        /// Reports the hover to the multiselect group for drag selection; needs Init to have set
        /// the row.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            _tableRow.Table.MultiselectGroup.OnDragMouse(this);
        }

        public void OnMultiselect()
        {
            // The selection highlight is shown only while the editor has a current chart item.
            if (ChartEditControl.Instance.CurrItemChart!=null)
            {
                GetComponent<Image>().color = _selectedColor;
            }
        }
        /// <summary>
        /// Leaves input mode and restores the stripe colour from the model's row index.
        /// </summary>
        public void OnReverseSelection()
        {
            _isInputing = false;
            if (_image!=null)
            {
                var color = _cell.RowIndex % 2 == 1 ? _oddColor : _evenColor;
                _image.color = color;
            }
        }

        private void SetInputFieldSelectColor()
        {
            customCaretColor = true;
            selectionColor = _transparentColor;
        }

        private void SetInputFieldInputColor()
        {
            customCaretColor = false;
            selectionColor = _selectionColor;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Only unshifted left clicks reach the base InputField, so right clicks and
            // Shift-clicks never give the field focus.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (!Input.GetKey(KeyCode.RightShift) && !Input.GetKey(KeyCode.LeftShift))
                {
                    base.OnPointerClick(eventData);
                }
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (!Input.GetKey(KeyCode.RightShift) && !Input.GetKey(KeyCode.LeftShift))
                {
                    base.OnPointerDown(eventData);
                }
                // Outside input mode, the selection highlight is blanked and the custom caret is
                // used, so the cell looks selected rather than edited.
                if (!_isInputing)
                {
                    SetInputFieldSelectColor();
                }

                // Every left click is counted toward a double click, whether Shift is held or not.
                DoubleClick();
            }
            // Reached for every mouse button: the table is marked as edited and the multiselect
            // group gets this cell.
            _tableRow.Table.IsEditTable = true;
            _tableRow.Table.MultiselectGroup.OnSelectAndMouseDown(this, true);
        }

        public override void OnUpdateSelected(BaseEventData eventData)
        {
            // In select mode, the first frame with typed input empties the field before the base
            // class handles the key, so typing replaces the old content instead of appending to
            // it.
            if (!_isInputing)
            {
                if (!string.IsNullOrEmpty(Input.inputString))
                {
                    CanRecord = false;
                    SetInputFieldValue(string.Empty);
                    CanRecord = true;
                    _isInputing = true;
                    SetInputFieldInputColor();
                }
            }
            base.OnUpdateSelected(eventData);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            // Shift-selects skip the base focus and leave the row and column header toggles as
            // they are.
            if (!Input.GetKey(KeyCode.RightShift) && !Input.GetKey(KeyCode.LeftShift))
            {
                base.OnSelect(eventData);
                _tableRow.Table.SetColumnTogglesOff();
                _tableRow.Table.SetRowTogglesOff();
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            // While Shift is held, the field is not deselected and keeps its focus state.
            if (!Input.GetKey(KeyCode.RightShift) && !Input.GetKey(KeyCode.LeftShift))
            {
                base.OnDeselect(eventData);
            }
        }
    }
}
