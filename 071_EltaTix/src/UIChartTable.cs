/*
 * Runs an editable data grid for a chart-editing dialog, with data rows created from an
 * asset-bundle prefab under a scrolling body and a separate header row for columns. Row and column
 * counts are kept within limits that depend on the chart type. Rows are instantiated here, but
 * columns are only counted and announced through AddColumnEvent, so row and cell components
 * listening to the events build the actual cells. Confirming measures the filled region, rejects
 * it if inner cells are empty, then raises SaveCellDataEvent and sends the values to the current
 * chart through ChartEditControl. The selection border and the scroll content transform are
 * static, so every table instance shares them.
 */
using ND3DPPTCommon;
using SylaTec;
using PriviZo.Statistic;
using PriviZo.ThreeDChart;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{

    public class UIChartTable : DlgModelBase
    {
        /// <summary>
        /// Static switch for every table: when false, the border methods only hide the shared
        /// border and the row or column header methods skip selecting the cells.
        /// </summary>
        public static bool EnabelTableCellBorder = true;

        public List<UIChartTableRow> Rows { get => _rows; set => _rows = value; }
        public int ColumnCount { get => _columnCount; set => _columnCount = value; }
        public ChartType ChartType { get => _chartType; set => _chartType = value; }

        /// <summary>
        /// Data rows in display order; the header row created in AddColumnNameRow is kept in
        /// _columnRow and is never part of this list.
        /// </summary>
        private List<UIChartTableRow> _rows = new List<UIChartTableRow>();
        private int _columnCount = 0;
        /// <summary>
        /// Kept equal to the number of entries in _rows by AddRows and DeleteRow.
        /// </summary>
        private int _rowCount = 0;

        private UIChartTableColumnRow _columnRow;
        /// <summary>
        /// Single border shared by all instances, created lazily by CreateCellBorder and parented
        /// to _chartTableContent.
        /// </summary>
        private static RectTransform _chartTableCellBorder;
        public bool IsEditTable;

        private ChartType _chartType;

        private GameObject _rowPrefab;
        private Image _rowObj;
        private Text _rowText;

        private RectTransform _chartTableBody;
        /// <summary>
        /// Static so the static CreateCellBorder can use it as the border's parent; Update copies
        /// the body's size into it every frame.
        /// </summary>
        private static RectTransform _chartTableContent;
        private Button _addBtn;
        private Dropdown _addTypeDropdown;
        private Button _ConfirmBtn;

        private ChartTableMultiselectGroup _multiselectGroup;


        /// <summary>
        /// The initial sizes are minimums: CreateTableByType uses whichever is larger, the minimum
        /// or the size stored in the chart's table.
        /// </summary>
        private const int _inititalHistogramRow = 10;//默认行数
        private const int _inititalHistogramColumn = 4;//默认列数
        private const int _inititalLineRow = 10;//默认行数
        private const int _inititalLineColumn = 4;//默认列数
        private const int _inititalPieRow = 10;//默认行数
        private const int _inititalPieColumn = 2;//默认列数

        /// <summary>
        /// These limits are copied into _limitRow and _limitColumn by CreateTable and then checked
        /// by CheckAddBtn, AddRows and AddColumn.
        /// </summary>
        public const int LimitHistogramRow = 20;//限制行数
        public const int LimitHistogramColumn = 6;//限制列数

        public const int LimitLineRow = 20;//限制行数
        public const int LimitLineColumn = 6;//限制列数

        public const int LimitPieRow = 20;//限制行数
        public const int LimitPieColumn = 2;//限制列数
        
        /// <summary>
        /// Reference cell width; it is multiplied by ScreenResolutionHelper.ScaleRatio wherever it
        /// is handed to rows or column listeners.
        /// </summary>
        private const float _initCellWidth = 60f;//默认单元格宽

        /// <summary>
        /// Both stay 0 until CreateTableByType runs CreateTable, and with a limit of 0 AddRows and
        /// AddColumn refuse every request.
        /// </summary>
        private int _limitRow;
        private int _limitColumn;
        
        private Text _textConfirm;


        /// <summary>
        /// The width argument receives the scaled cell width; the bool a listener returns is not
        /// read by this class.
        /// </summary>
        public delegate bool AddColumnDelegate(int index, float width = 80f, ChartTableCell cell = null);
        public delegate void AddRowDelegate(int index, float width = 80f, ChartTableCell cell = null);
        /// <summary>
        /// AddRowEvent is raised with the index only, so listeners receive the default width of 80
        /// and a null cell.
        /// </summary>
        public event AddRowDelegate AddRowEvent;
        public event AddColumnDelegate AddColumnEvent;
        public event UnityAction<int> DeleteRowEvent;
        public event UnityAction<int> DeleteColumnEvent;
        public event UnityAction SaveCellDataEvent;
        public event UnityAction LoadCellDataEvent;

        public ChartTableMultiselectGroup MultiselectGroup { get => _multiselectGroup; }

        public Button ConfirmBtn { get => _ConfirmBtn; set => _ConfirmBtn = value; }

        void Awake()
        {
            _rowPrefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "ChartRow", false);
            if (GetComponent<ScrollRect>() != null)
            {
                RectTransform content = GetComponent<ScrollRect>().content;
                if (content != null)
                {
                    _chartTableContent = content.GetComponent<RectTransform>();
                }
            }
            _chartTableBody = AppUtility.FindDeepChild(_chartTableContent.gameObject, "ChartTableBody").GetComponent<RectTransform>();
			_ConfirmBtn = FindDeepChildComp<Button>(gameObject, "ConfirmBtn");
			_addBtn = FindDeepChildComp<Button>(gameObject, "AddBtn");
			_addTypeDropdown = FindDeepChildComp<Dropdown>(gameObject, "AddTypeDropdown");
            // Re-evaluates the add button whenever the user switches between adding a row and
            // adding a column.
            _addTypeDropdown.onValueChanged.AddListener(OnAddTypeDropdownValueChanged);

            _rowObj = FindDeepChildComp<Image>(gameObject, "RowImage");
            _rowText = _rowObj.transform.Find("Label").GetComponent<Text>();
          
            _multiselectGroup = new ChartTableMultiselectGroup();

            if (_ConfirmBtn)
            {
                _ConfirmBtn.onClick.AddListener(OnConfirmBtnClick);
            }
            if (_addBtn)
            {
                // Adds first and checks afterwards, so the button turns non-interactable as soon
                // as the new row or column reaches the limit.
                _addBtn.onClick.AddListener(() => { AddByDropdown(); CheckAddBtn(); });
            }

            _textConfirm = FindDeepChildComp<Text>(gameObject, "ConfirmBtn/Text");

            // A single selected cell is forwarded to the current chart through
            // SingleSelectCallBack.
            _multiselectGroup.SingleSelectCallBack += SingleSelectCallBack;

            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;

            // Applies the labels once at start-up; later changes arrive through
            // Instance_OnLanguageChanged until OnDestroy unsubscribes.
            SetLanguage();
        }

        private void OnDestroy()
        {
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }

        /// <summary>
        /// Dropdown value 0 means rows and any other value means columns; the button is enabled
        /// only while the matching count is below its limit, e.g. a pie table with 20 of 20 rows
        /// disables it.
        /// </summary>
        private void CheckAddBtn()
        {
            if (_addTypeDropdown.value == 0)
            {
                if (_rowCount < _limitRow)
                {   
                        _addBtn.interactable = true;             
                }
                else
                {
                    _addBtn.interactable = false;  
                }
            }
            else
            {          
                 if (_columnCount < _limitColumn)
                 {
                        _addBtn.interactable = true;
                 }
                 else
                 {
                        _addBtn.interactable = false;
                 }
            }
        }

        private void OnAddTypeDropdownValueChanged(int value)
        {
            CheckAddBtn();
        }

        /// <summary>
        /// Only selections that are UIChartTableCell are forwarded, and only while a chart is being
        /// edited, telling it the row and column of the chosen cell.
        /// </summary>
        private void SingleSelectCallBack(IMultiselect select)
        {
            UIChartTableCell chartTableCell = select as UIChartTableCell;
            if (chartTableCell != null)
            {
                if (ChartEditControl.Instance.CurrItemChart != null)
                {
                    ChartEditControl.Instance.CurrItemChart.SetCurrCellItem(chartTableCell.Cell.RowIndex, chartTableCell.Cell.ColumnIndex, true);
                }
            }
        }

        /// <summary>
        /// Returns null when no descendant with that name exists.
        /// </summary>
        private static T FindDeepChildComp<T>(GameObject _target, string _childName,bool includeInactive = true) where T : Component
        {
          
                Transform trans = AppUtility.FindDeepChild(_target, _childName);
                if (trans != null)
                    return trans.gameObject.GetComponent<T>();

            return null;
        }

        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            SetLanguage();
        }

        /// <summary>
        /// Once the options list is non-empty, at least two options are expected: index 0 is the
        /// row entry and index 1 is the column entry, the same meaning CheckAddBtn and
        /// AddByDropdown use.
        /// </summary>
        protected override void SetLanguage()
        {
            List<Dropdown.OptionData> options = _addTypeDropdown.options;
            if (options != null && options.Count > 0)
            {
                options[0].text = MultiLanguageDef.ChartEdit_Row;
                options[1].text = MultiLanguageDef.ChartEdit_Column;
            }

            // The row label is active only for pie charts (see SetDropDown), so it is relabelled
            // only then.
            if (_rowText.gameObject.activeSelf)
            {
                _rowText.text = MultiLanguageDef.ChartEdit_Row;
            }

            DropdownAdaption(_addTypeDropdown);
        }

        /// <summary>
        /// Truncates the caption to fit, then measures every option with the item text's settings
        /// and widens the template by the amount the longest one plus 22 units of padding exceeds
        /// the dropdown, e.g. longest 120 and dropdown 100 gives 42; a negative excess becomes 0.
        /// </summary>
        private void DropdownAdaption(Dropdown dropdown)
        {
            if (dropdown != null && dropdown.options != null && dropdown.options.Count > 0)
            {
                DropdownTitleAdaption(dropdown.captionText, dropdown.options[dropdown.value].text);
                RectTransform template = dropdown.template;
                Text itemText = template.GetComponentInChildren<Text>();
                if (itemText != null)
                {
         
                    TextGenerationSettings settings = itemText.GetGenerationSettings(Vector2.zero);
                    TextGenerator textGenerator = new TextGenerator();
                    float maxWidthSize = 0f;

                    foreach (Dropdown.OptionData item in dropdown.options)
                    {
                        float textWidth = textGenerator.GetPreferredWidth(item.text, settings);
                        if (maxWidthSize < textWidth)
                        {
                            maxWidthSize = textWidth;
                        }
                    }

                    float sizeDealta = maxWidthSize + 22f - dropdown.GetComponent<RectTransform>().rect.width;
                    template.sizeDelta = new Vector2(sizeDealta > 0 ? sizeDealta : 0, template.rect.height);
                }
            }
        }


        /// <summary>
        /// The full value is set first; while its width plus "..." is wider than the caption rect,
        /// the text is cut to the share that fits, minus one character so each pass shrinks it.
        /// Example: rect 100, preferred 150, dots 10, length 16 gives Remove(9), keeping 9
        /// characters. Despite its name, isOverLength becomes false once any cut happens, and only
        /// then is "..." appended. Any exception, such as Remove getting an out-of-range index in a
        /// very narrow caption, is logged and the caption keeps its current text.
        /// </summary>
        private void DropdownTitleAdaption(Text captionText, string value)
        {
            if (captionText != null)
            {
                try
                {
                    bool isOverLength = true;
                    captionText.text = value;
                    TextGenerationSettings settings = captionText.GetGenerationSettings(Vector2.zero);
                    TextGenerator textGenerator = new TextGenerator();

                    float dotWidth = textGenerator.GetPreferredWidth("...", settings);

                    while (captionText.preferredWidth + dotWidth > captionText.rectTransform.rect.width)
                    {
                        captionText.text = captionText.text.Remove((int)((captionText.rectTransform.rect.width / (captionText.preferredWidth + dotWidth)) * captionText.text.Length - 1));
                        isOverLength = false;
                    }

                    if (!isOverLength)
                    {
                        captionText.text += "...";
                    }
                }
                catch (Exception exc)
                {
                    Debug.LogError(exc);
                }
            }
        }

        /// <summary>
        /// The header row is built in Start, after Awake has located _chartTableBody; Update and
        /// the Delete key handling read _columnRow.
        /// </summary>
        void Start()
        {
			AddColumnNameRow();
        }

        /// <summary>
        /// On a left-button press while anything is selected, the UI under the pointer is raycast;
        /// only a hit on this exact object counts, not on its children. Otherwise, in edit mode,
        /// all row and column toggles are cleared, the border is hidden and the multiselection is
        /// emptied.
        /// </summary>
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (_multiselectGroup.Multiselects.Count > 0 || GetComponent<ToggleGroup>().AnyTogglesOn() || _columnRow.ToggleGroup.AnyTogglesOn())
                {
                    PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                    pointerEventData.position = Input.mousePosition;
                    List<RaycastResult> raycastResults = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(pointerEventData, raycastResults);

                    bool isClickChartTable = false;
                    for (int i = 0; i < raycastResults.Count; i++)
                    {
                        if (raycastResults[i].gameObject == gameObject)
                        {
                            isClickChartTable = true;
                            break;
                        }
                    }
                    if (!isClickChartTable)
                    {
                        if (IsEditTable)
                        {
                            SetRowTogglesOff();
                            SetColumnTogglesOff();
                            IsEditTable = false;
                            _chartTableCellBorder.gameObject.SetActive(false);
                            _multiselectGroup.ClearAllSelect();
                        }
                    }
                }
            }
            // Releasing the button always ends a drag selection, wherever the pointer is.
            if(Input.GetMouseButtonUp(0))
            {
                _multiselectGroup.IsDrag = false;
            }


            // The Delete key is handled only while the table is in edit mode.
            if (IsEditTable)
            {
                OnDelKeyDown();
            }

            // Keeps the scroll content the same size as the body so scrolling follows rows and
            // columns being added or removed.
            _chartTableContent.sizeDelta = _chartTableBody.sizeDelta;
        }


        /// <summary>
        /// The border is shared, so disabling this table hides it.
        /// </summary>
        private void OnDisable()
        {
            if (_chartTableCellBorder)
            {
                _chartTableCellBorder.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Chooses limits and a starting size for the chart type and sets the dropdown first.
        /// Example: a pie chart with a stored 3x2 table starts at 10 rows and 2 columns with limits
        /// 20 and 2; a histogram storing 12 rows starts at 12. For other chart types the size and
        /// limits are left unchanged. The table is then cleared with UIChartTableCell.CanRecord
        /// off.
        /// </summary>
        public void CreateTableByType(ChartInfo info)
        {
            _chartType = info.chartType;
            SetDropDown(info.chartType);
            switch (info.chartType)
            {
                case ChartType.Histogram:
                    int initHistogramRow = _inititalHistogramRow > info.table.rowCount ? _inititalHistogramRow : info.table.rowCount;
                    int initHistogramColumn = _inititalHistogramColumn > info.table.columnCount ? _inititalHistogramColumn : info.table.columnCount;
                     CreateTable(LimitHistogramRow, LimitHistogramColumn, initHistogramRow, initHistogramColumn);
                    break;
                case ChartType.Line:
                    int initLineRow = _inititalLineRow > info.table.rowCount ? _inititalLineRow : info.table.rowCount;
                    int initLineColumn = _inititalLineColumn > info.table.columnCount ? _inititalLineColumn : info.table.columnCount;
                    CreateTable(LimitLineRow, LimitLineColumn, initLineRow, initLineColumn);
                    break;
                case ChartType.Pie:
                    int initPieRow = _inititalPieRow > info.table.rowCount ? _inititalPieRow : info.table.rowCount;
                    int initPieColumn = _inititalPieColumn > info.table.columnCount ? _inititalPieColumn: info.table.columnCount;
                    CreateTable(LimitPieRow, LimitPieColumn, initPieRow, initPieColumn);
                    break;
            }
            UIChartTableCell.CanRecord = false;
            ClearTable();
            UIChartTableCell.CanRecord = true;
        }

        /// <summary>
        /// Columns are adjusted before rows, so rows added here are initialised with the final
        /// column count. Shrinking removes from the end, and DeleteColumn and DeleteRow stop at
        /// two, e.g. 4 columns to 2 deletes column 3 and then column 2. _canRecode is cleared
        /// around each call, so the deletes skip collecting the removed cells' values.
        /// </summary>
        private void CreateTable(int limitRow,int limitColumn, int initRow, int initColumn)
        {
            _limitRow = limitRow;
            _limitColumn = limitColumn;

            if (_columnCount > initColumn)
            {
                for (int i = _columnCount; i > initColumn; i--)
                {
                    _canRecode = false;
                    DeleteColumn(i - 1);
                    _canRecode = true;
                }
            }
            else
            {
                for (int i = _columnCount; i < initColumn; i++)
                {
                    _canRecode = false;
                    AddColumn();
                    _canRecode = true;
                }
            }

            if (_rowCount > initRow)
            {
                for (int i = _rowCount; i > initRow; i--)
                {
                    _canRecode = false;
                    DeleteRow(i - 1);
                    _canRecode = true;
                }
            }
            else
            {
                for (int i = _rowCount; i < initRow; i++)
                {
                    _canRecode = false;
                    AddRows();
                    _canRecode = true;
                }
            }

        }

        /// <summary>
        /// Empties every data row; the header row is not in _rows and keeps its content.
        /// </summary>
        public void ClearTable()
        {
            
            MultiselectGroup.ClearAllSelect();
            if (_chartTableCellBorder)
            {
                _chartTableCellBorder.gameObject.SetActive(false);
            }
            for (int i = 0; i < _rowCount; i++)
            {
                _rows[i].ClearRowData();
            }
        }

        /// <summary>
        /// Delete empties every multiselected cell, and each entry is expected to be a
        /// UIChartTableCell. Then at most one row or column is removed per press: the first active
        /// row toggle wins, and a column is tried only when no row toggle is on. DeleteRow and
        /// DeleteColumn still refuse index 0 and refuse to go below two.
        /// </summary>
        void OnDelKeyDown()
        {
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                for (int i = 0; i < _multiselectGroup.Multiselects.Count; i++)
                {
                    (_multiselectGroup.Multiselects[i] as UIChartTableCell).SetInputFieldValue(string.Empty);
                }
                if (GetComponent<ToggleGroup>().AnyTogglesOn())
                {
                    foreach (Toggle toggle in GetComponent<ToggleGroup>().ActiveToggles())
                    {
                        if (toggle.isOn)
                        {
                            DeleteRow(toggle.GetComponentInParent<UIChartTableRow>().Index);
                            break;
                        }
                    }
                }
                else if (_columnRow.ToggleGroup.AnyTogglesOn())
                {
                    foreach (Toggle toggle in _columnRow.ToggleGroup.ActiveToggles())
                    {
                        if (toggle.isOn)
                        {
                            DeleteColumn(toggle.GetComponent<UIChartTableColumnRowCell>().ColumnIndex);
                            break;
                        }
                    }
                }
                CheckAddBtn();
            }
        }



        /// <summary>
        /// Copies the data area into chartInfo.table, then makes the material count match the
        /// series count: rows after the first for pie charts, columns after the first for other
        /// types. Example: a histogram with 4 data columns needs 3 materials; with 1 present,
        /// indices 1 and 2 are added, and with 5 present, entries 3 and 4 are released from
        /// ChartMaterialPool and removed.
        /// </summary>
        private void CreateTableInfo(ChartInfo chartInfo)
        {
            chartInfo.table.Rows.Clear();
            chartInfo.table.rowCount = _dataRowCount;
            chartInfo.table.columnCount = _dataColumnCount;
            for (int i = 0; i < _dataRowCount; i++)
            {
                ChartTableRow cr = new ChartTableRow();
                for (int j = 0; j < _dataColumnCount; j++)
                {
                    ChartTableCell cc = new ChartTableCell();
                    cc.RowIndex = _rows[i].RowCells[j].Cell.RowIndex;
                    cc.ColumnIndex = _rows[i].RowCells[j].Cell.ColumnIndex;
                    cc.Value = _rows[i].RowCells[j].Cell.Value;
                    cr.RowItems.Add(cc);
                }
                chartInfo.table.Rows.Add(cr);
            }

            int next = 0 ;
            if (chartInfo.chartType == ChartType.Pie)
            {
                next = _dataRowCount - 1;
            }
            else
            {
                next = _dataColumnCount - 1;

            }

            // Starts at the current count, so existing materials keep their settings and only new
            // series get a default colour by index.
            for (int i = chartInfo.materials.Count; i < next; i++)
            {
                ChartMaterialInfo mi = new ChartMaterialInfo();
                mi.materialType = ChartMaterialType.Color;
                mi.color1 = ChartUtility.DataColumnSolidColor(i);
                chartInfo.materials.Add(mi);
            }


            // Always removes at position next, so the list shrinks from that point to the end.
            while (next < chartInfo.materials.Count)
            {
                ChartMaterialPool.Delete(chartInfo.chartId, chartInfo.materials[next]);
                chartInfo.materials.RemoveAt(next);
            }
        }

        /// <summary>
        /// Returns null (the string default) for a row or column outside the table; callers must
        /// pass non-negative indices.
        /// </summary>
        public string GetData(int row, int column)
        {
            if (row < _rowCount && column < _columnCount)
            {
                return _rows[row].RowCells[column].GetCellData();
            }
            return default;
        }

        /// <summary>
        /// Sets both the current value and the SetOriData value of the cell; writes outside the
        /// table are ignored.
        /// </summary>
        public void SetData(int row, int column, string value)
        {
            if (row < _rowCount && column < _columnCount)
            {
                _rows[row].RowCells[column].SetData(value);
                _rows[row].RowCells[column].SetOriData(value);
            }
        }

        /// <summary>
        /// Selects a cell from code and shows the border; IsEditTable is cleared, so outside clicks
        /// and the Delete key are ignored until something sets it again.
        /// </summary>
        public void SetCurrSelectedCell(int rowIndex, int columnIndex)
        {
            IsEditTable = false;
            _multiselectGroup.OnSelectAndMouseDown(_rows[rowIndex].RowCells[columnIndex], false);
            _chartTableCellBorder.gameObject.SetActive(true);
        }



        /// <summary>
        /// Position and scale are reset after parenting to the body so that layout starts from a
        /// known state.
        /// </summary>
        private GameObject CreateRow()
        {
            GameObject rowObj = Instantiate(_rowPrefab, _chartTableBody);
            rowObj.transform.localScale = Vector3.one;
            rowObj.transform.localPosition = Vector3.zero;
            return rowObj;
        }

        private void AddRows()
        {
            AddRows(_rowCount);
        }

        /// <summary>
        /// Static, so it is shared by all tables; it only controls whether DeleteRow and
        /// DeleteColumn collect the values of removed cells, and it is separate from
        /// UIChartTableCell.CanRecord.
        /// </summary>
        public static bool CanRecord { get => _canRecode; set => _canRecode = value; }

        private static bool _canRecode = true;
        /// <summary>
        /// 在指定位置添加行
        /// </summary>
        /// <param name="index">添加行的下标</param>
        private bool AddRows(int index)
        {
            if (index <= _rows.Count && index < _limitRow)
            {
                GameObject rowObj = CreateRow();
                UIChartTableRow uiRow = rowObj.GetOrAddComponent<UIChartTableRow>();
                if (uiRow != null)
                {
                    _rowCount++;
                    if (AddRowEvent != null)
                    {
                        AddRowEvent.Invoke(index);
                    }

                    uiRow.Init(_columnCount, index, this, _initCellWidth * ScreenResolutionHelper.ScaleRatio);
                    uiRow.RegisterCells();
                    _rows.Insert(index, uiRow);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The header row gets index 0 and the column count at that moment, and the width is scaled
        /// the same way as for data rows.
        /// </summary>
        private void AddColumnNameRow()
        {
            GameObject prefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "ChartColumnRow", false);
            GameObject rowObj = Instantiate(prefab, _chartTableBody);
            rowObj.transform.localPosition = Vector3.zero;
            rowObj.transform.localScale = Vector3.one;

            _columnRow = rowObj.GetOrAddComponent<UIChartTableColumnRow>();
            _columnRow.Init(_columnCount, 0, this, _initCellWidth * ScreenResolutionHelper.ScaleRatio);
        }

        /// <summary>
        /// 删除指定行
        /// </summary>
        /// <param name="index">要删除的行的下标</param>
        private bool DeleteRow(int index)
        {
            if (_canRecode)
            {
                Dictionary<int, string> cells = new Dictionary<int, string>();
                for (int i = 0; i < _columnCount; i++)
                {
                    if (!string.IsNullOrEmpty(_rows[index].RowCells[i].Cell.Value))
                    {
                        cells.Add(i, _rows[index].RowCells[i].Cell.Value);
                    }
                }
            }

            if (_rowCount > 2 && index < _rowCount && index > 0)
            {
                if (DeleteRowEvent != null)
                {
                    DeleteRowEvent.Invoke(index);
                }

                Destroy(_rows[index].gameObject);
                _rows.RemoveAt(index);
                _rowCount--;
                return true;
            }
            return false;
        } 

        /// <summary>
        /// 尾部添加一列
        /// </summary>
        private void AddColumn()
        {
            AddColumn(_columnCount);
        }

        /// <summary>
        /// 在指定位置添加一列
        /// </summary>
        /// <param name="index">添加列的下标</param>
        private void AddColumn(int index)
        {
            if (index < _limitColumn)
            {
                _columnCount++;
                if (AddColumnEvent != null)
                {
                    AddColumnEvent(index, _initCellWidth * ScreenResolutionHelper.ScaleRatio);
                }
                _multiselectGroup.ColumnCount = _columnCount;
            }

        }
        /// <summary>
        /// 删除指定列
        /// </summary>
        /// <param name="index">要删除的列的下标</param>
        private bool DeleteColumn(int index)
        {
            if (_canRecode)
            {
                Dictionary<int, string> cells = new Dictionary<int, string>();
                for (int i = 0; i < _rowCount; i++)
                {
                    if (!string.IsNullOrEmpty(_rows[i].RowCells[index].Cell.Value))
                    {
                        cells.Add(i, _rows[i].RowCells[index].Cell.Value);
                    }
                }
            }
            if (_columnCount > 2 && index < _columnCount && index > 0)
            {
                if (DeleteColumnEvent != null)
                {
                    DeleteColumnEvent.Invoke(index);
                }
                _columnCount--;
                _multiselectGroup.ColumnCount--;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks listeners to reload the cell data they hold.
        /// </summary>
        public void ResetTableData()
        {
            LoadCellDataEvent?.Invoke();
        }
        /// <summary>
        /// Size of the filled region, counted from the top-left cell; it is set by CalcDataArea or
        /// SetDataArea and read by HaveNull, ChangeTableInfo and CreateTableInfo.
        /// </summary>
        private int _dataColumnCount = 0;
        private int _dataRowCount = 0;

        /// <summary>
        /// Only grows, and sets each count to the given index itself, not index+1: with 3 data
        /// rows, SetDataArea(5, …) makes it 5 while SetDataArea(2, …) changes nothing.
        /// </summary>
        public void SetDataArea(int rowIndex, int columnIndex)
        {
            if (!(rowIndex < _dataRowCount))
            {
                _dataRowCount = rowIndex;
            }
            if (!(columnIndex < _dataColumnCount))
            {
                _dataColumnCount = columnIndex;
            }
        }

        /// <summary>
        /// Scans the displayed text of every data cell and keeps the largest row and column that
        /// hold anything; each count is that index plus one. Example: text at (0,0), (2,1) and
        /// (1,3) gives 3 rows and 4 columns; an empty table gives 1x1.
        /// </summary>
        private void CalcDataArea()
        {
            int maxRowIndex = 0;
            int maxColumnIndex = 0;
            for (int row = 0; row < _rows.Count; row++)
            {
                for (int col = 0; col < _rows[row].RowCells.Count; col++)
                {
                    if (!string.IsNullOrEmpty(_rows[row].RowCells[col].text))
                    {
                        if (!(row < maxRowIndex))
                        {
                            maxRowIndex = row;
                        }
                        if (!(col < maxColumnIndex))
                        {
                            maxColumnIndex = col;
                        }
                    }
                }
            }

            _dataRowCount = maxRowIndex + 1;
            _dataColumnCount = maxColumnIndex + 1;
        }



        /// <summary>
        /// An area smaller than 2x2 counts as incomplete. Otherwise every cell outside row 0 and
        /// column 0 must have text, e.g. a 3x4 area with (2,2) empty returns true.
        /// </summary>
        private bool HaveNull()
        {
            if (_dataRowCount < 2 || _dataColumnCount < 2)
            {
                return true;
            }
            else
            {
                for (int row = 1; row < _dataRowCount; row++)
                {
                    for (int col = 1; col < _dataColumnCount; col++)
                    {
                        if (string.IsNullOrEmpty(_rows[row].RowCells[col].text))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }


        }

        /// <summary>
        /// Grows the table, never shrinks it, to the size stored in the current chart, within the
        /// limits, then writes the stored values with cell recording off. Cells beyond the limits
        /// are skipped by SetData's bounds check. The stored table must have rowCount rows, each
        /// with columnCount items.
        /// </summary>
        public void SetDataByItemChart()
        {
            if (ChartEditControl.Instance.CurrItemChart == null)
            {
                return;
            }

            int rowCount = ChartEditControl.Instance.CurrItemChart.ChartInfo.table.rowCount;
            int columnCount = ChartEditControl.Instance.CurrItemChart.ChartInfo.table.columnCount;

            if (rowCount > _rowCount)
            {
                int addRowCount = rowCount - _rowCount;
                for (int i = 0; i < addRowCount; i++)
                {
                    _canRecode = false;
                    AddRows();
                    _canRecode = true;
                }
            }
            if (columnCount > _columnCount)
            {
                int addColumnCount = columnCount - _columnCount;
                for (int i = 0; i < addColumnCount; i++)
                {
                    _canRecode = false;
                    AddColumn();
                    _canRecode = true;
                }
            }

            UIChartTableCell.CanRecord = false;
            for (int row = 0; row < rowCount; row++)
            {
                for (int col = 0; col < columnCount; col++)
                {
                    SetData(row, col, ChartEditControl.Instance.CurrItemChart.ChartInfo.table.Rows[row].RowItems[col].Value);
                }
            }
            UIChartTableCell.CanRecord = true;

			CheckAddBtn();
        }

        /// <summary>
        /// Spans every column: with 4 columns and index 2 the border is 259 by 24 at y -71. Each
        /// cell in the row is then selected or deselected; turning off does not hide the border
        /// here.
        /// </summary>
        public void ShowRowNameBorder(int index, bool isOn)
        {
            if (EnabelTableCellBorder)
            {
                if (isOn)
                {
                    CreateCellBorder();
                    float x = _columnCount * 61f + 15f;
                    float y = 24f;
                    _chartTableCellBorder.sizeDelta = new Vector2(x, y);

                    float posX = 0;
                    float posY = -index * 25f - 21f;

                    _chartTableCellBorder.anchoredPosition = new Vector2(posX, posY);
                }


                for (int i = 0; i < _rows[index].RowCells.Count; i++)
                {
                    if (isOn)
                    {
                        _rows[index].RowCells[i].OnMultiselect();
                    }
                    else
                    {
                        _rows[index].RowCells[i].OnReverseSelection();
                    }
                }
            }
            else
            {
                _chartTableCellBorder.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Spans every row in one column using the unscaled cell width: with 10 rows and index 1
        /// the border is 60 by 270 at x 77.
        /// </summary>
        public void ShowColunmNameBorder(int index, bool isOn)
        {
            if (EnabelTableCellBorder)
            {
                if (isOn)
                {
                    CreateCellBorder();
                    _chartTableCellBorder.gameObject.SetActive(true);
                    float x = _initCellWidth;
                    float y = _rowCount * 25f + 20f;
                    _chartTableCellBorder.sizeDelta = new Vector2(x, y);

                    float posX = index * 61f + 16f;
                    float posY = 0;

                    _chartTableCellBorder.anchoredPosition = new Vector2(posX, posY);
                }

                for (int i = 0; i < _rows.Count; i++)
                {
                    if (isOn)
                    {
                        _rows[i].RowCells[index].OnMultiselect();
                    }
                    else
                    {
                        _rows[i].RowCells[index].OnReverseSelection();
                    }
                }
            }
            else
            {
                _chartTableCellBorder.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Instantiates the border only once, under the shared content; after that it is shown only
        /// while a chart is being edited.
        /// </summary>
        public static void CreateCellBorder()
        {
            if (!_chartTableCellBorder)
            {
                GameObject prefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "ChartTableBorder", false);
                _chartTableCellBorder = Instantiate(prefab, _chartTableContent).GetComponent<RectTransform>();
                _chartTableCellBorder.transform.localPosition = Vector3.zero;
                _chartTableCellBorder.transform.localScale = Vector3.one;
            }
            if(ChartEditControl.Instance.CurrItemChart!=null)
             _chartTableCellBorder.gameObject.SetActive(true);
            else
                _chartTableCellBorder.gameObject.SetActive(false);
        }

        /// <summary>
        /// 显示单元格边框
        /// </summary>
        public static void ShowCellBorder(int startRowIndex, int startColumnIndex, int endRowIndex, int endColumnIndex)
        {
            if (EnabelTableCellBorder)
            {
                CreateCellBorder();
                if (startRowIndex > endRowIndex)
                {
                    int temp = startRowIndex;
                    startRowIndex = endRowIndex;
                    endRowIndex = temp;
                }
                if (startColumnIndex > endColumnIndex)
                {
                    int temp = startColumnIndex;
                    startColumnIndex = endColumnIndex;
                    endColumnIndex = temp;
                }

                float x = (endColumnIndex - startColumnIndex + 1) * 61f - 1f;
                float y = (endRowIndex - startRowIndex + 1) * 25f - 1f;
                _chartTableCellBorder.sizeDelta = new Vector2(x, y);

                float posX = startColumnIndex * 61f + 16f;
                float posY = -startRowIndex * 25f - 21f;

                _chartTableCellBorder.anchoredPosition = new Vector2(posX, posY);
            }
            else
            {
                _chartTableCellBorder.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Histogram and line tables let the user choose row or column. Pie forces the row option
        /// and hides the dropdown, showing a fixed row label instead; its column limit equals its
        /// starting column count, so columns could not be added anyway.
        /// </summary>
        private void SetDropDown(ChartType type)
        {
            switch (type)
            {
                case ChartType.Histogram:
                case ChartType.Line:
                    _addTypeDropdown.gameObject.SetActive(true);
                    _rowObj?.gameObject.SetActive(false);
                    break;
                case ChartType.Pie:
                    _addTypeDropdown.value = 0;
                    _addTypeDropdown.gameObject.SetActive(false);
                    _rowObj?.gameObject.SetActive(true);
                    break;
                default:break;
            }
        }

        /// <summary>
        /// Appends to the end, then reports the operation with the dropdown value as OperateType
        /// ("0" row, "1" column); both cases use the AddRow statistic entry.
        /// </summary>
        private void AddByDropdown()
        {
            switch (_addTypeDropdown.value)
            {
                case 0:
                    AddRows();
                    break;
                case 1:
                    AddColumn();
                    break;
            }
            Dictionary<string, string> paramData=new()
            {
               { "OperateType",_addTypeDropdown.value.ToString()} 
            };
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ChartEditMenu_AddRow], paramData);
        }


        /// <summary>
        /// CalcDataArea must run first because HaveNull and ChangeTableInfo read the counts it
        /// sets. SaveCellDataEvent is raised before the data area is copied from each cell's
        /// Cell.Value. This branch needs at least one listener and a current chart, since both are
        /// called without a null check. In the alert text, a literal backslash-n is turned into a
        /// line break.
        /// </summary>
        private void OnConfirmBtnClick()
        {
            CalcDataArea();
            if (!HaveNull())
            {
                SaveCellDataEvent();

                ChangeTableInfo(ChartEditControl.Instance.CurrItemChart);
                ChartEditControl.Instance.CurrItemChart.UpdateChart(true);
            }
            else
            {
                DlgAlertBox.Show(DlgAlertBox.AlertType.Yes,
                    MultiLanguageDef.COMMON_NOTIFY,
                    MultiLanguageDef.CHART_TABLE_HAS_NULL.Replace("\\n","\n"));
            }
        }

        /// <summary>
        /// Copies every cell of the data area into new rows and hands them to ChartEditControl for
        /// the given chart.
        /// </summary>
        private void ChangeTableInfo(ItemChart itemChart)
        {
            List<ChartTableRow> rows = new List<ChartTableRow>();
            for (int i = 0; i < _dataRowCount; i++)
            {
                ChartTableRow cr = new ChartTableRow();
                for (int j = 0; j < _dataColumnCount; j++)
                {
                    ChartTableCell cc = new ChartTableCell();
                    cc.RowIndex = _rows[i].RowCells[j].Cell.RowIndex;
                    cc.ColumnIndex = _rows[i].RowCells[j].Cell.ColumnIndex;
                    cc.Value = _rows[i].RowCells[j].Cell.Value;
                    cr.RowItems.Add(cc);
                }
                rows.Add(cr);
            }
            ChartEditControl.Instance.ChangeTableInfo(itemChart, rows);
        }

        /// <summary>
        /// Header toggles select columns; they are cleared only if the header row and its group
        /// exist.
        /// </summary>
        public void SetColumnTogglesOff()
        {
            if (_columnRow && _columnRow.ToggleGroup)
            {
                _columnRow.ToggleGroup.SetAllTogglesOff();
            }
        }
        /// <summary>
        /// Row selection toggles belong to the ToggleGroup on this object itself.
        /// </summary>
        public void SetRowTogglesOff()
        {
            GetComponent<ToggleGroup>().SetAllTogglesOff();
        }
    }

}
