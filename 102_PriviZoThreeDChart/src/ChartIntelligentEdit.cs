/*
 * Handles mouse interaction with one 3D chart: each frame, Update raycasts left and right clicks,
 * keeps only hits inside this object's hierarchy, and routes them to data column selection,
 * control dragging or 3D text editing. A selection is kept as a row and column index pair plus the
 * hit transform, and is pushed to the edit panel through GraphAndChart and to the rest of the app
 * through ChartEvents callbacks. A control drag runs over several frames, from ControlDragBegin
 * through ControlDraging to ControlDragEnd, gated by _controling. Text editing starts in
 * OnEditText, writes legend changes into chartInfo.table as they are typed, and ends in
 * EditTextEndEvent, which records an undo pair and turns mouse events back on.
 */
using System.Collections.Generic;
using UnityEngine;
using HighlightingSystem;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.ThreeDChart
{
    public class ChartIntelligentEdit : MonoBehaviour
    {
        /// <summary>
        /// Set true when a data column is selected by a click or from code; cleared when a left
        /// click hits neither a data column nor a control of this chart.
        /// </summary>
        private bool _isSelectedDataColumn = false;
        /// <summary>
        /// 是否已经选择了图表上的数据列
        /// </summary>
        public bool isSelectedDataColumn
        {
            get
            {
                return _isSelectedDataColumn;
            }
        }

        /// <summary>
        /// 是否正在控制交互状态
        /// </summary>
        private bool _controling = false;
        /// <summary>
        /// 当前正在交互的控制器
        /// </summary>
        private ChartControlBase _chartControl = null;
        /// <summary>
        /// 图表面板上当前正在编辑的文本
        /// </summary>
        private ItemText _itemText = null;
        /// <summary>
        /// 正在编辑的文字是否为标题
        /// </summary>
        private bool _editTextIsTitle = false;
        /// <summary>
        /// Transform of the last selected data column; ControlDraging uses it to restore the
        /// highlight during a drag.
        /// </summary>
        private Transform _selectDataColumn;
        /// <summary>
        /// 编辑文字会用到的图表模型信息（这个是共用的）
        /// </summary>
        private static ChartConfig _chartConfig;
        /// <summary>
        /// Row and column index reported by the selected DataColumn; OnDeleteKeyDown and
        /// GetSelectedDataColumn use them to address the selected cell.
        /// </summary>
        private int _selectedRowIndex = 0;
        private int _selectedColumnIndex = 0;
        /// <summary>
        /// Real time of the previous left press; two presses less than 0.35 s apart count as a
        /// double click, e.g. presses at 10.00 s and 10.20 s differ by 0.20 s and qualify.
        /// </summary>
        private float _prevMouseDownTime = 0;
        private bool _isEnableMouseEvnetHandle = true;
        /// <summary>
        /// 开始编辑文字文本时克隆的图表信息
        /// </summary>
        private ChartInfo _startEditTextChartInfoClone = null;
        /// <summary>
        /// 当前图表信息
        /// </summary>
        public ChartInfo chartInfo { get { return itemChart.ChartInfo; } }
        public ItemChart itemChart { get; set; }
        /// <summary>
        /// 当前是否正在编辑标题
        /// </summary>
        public bool isEditTitle { get => _editTextIsTitle; }
        /// <summary>
        /// 获取当前正在编辑的文本
        /// </summary>
        public ItemText itemText { get => _itemText; }

        /// <summary>
        /// For legend text the grandparent of the text model is the LegendItem node, so its sibling
        /// index is the legend item's position; -1 when no text is being edited.
        /// </summary>
        public int legendIndex
        {
            get
            {
                if (_itemText == null)
                {
                    return -1;
                }
                return _itemText.TransModel.parent.parent.GetSiblingIndex();
            }
        }

        private void Start()
        {
            // Every instance writes the same singleton into the static field, which the static
            // HideControl reads.
            _chartConfig = SingletonBase<ChartConfig>.Instance;
            Update();
        }

        /// <summary>
        /// Frame number of the last ReselectDataColumn run, so repeated calls within one frame do
        /// nothing.
        /// </summary>
        private int prevFrameCount = 0;
        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (AppUtility.IsHoverUI())
                {
                    // 如果当前是否点击在UI上
                    return;
                }

                Vector3 point = AppUtility.ConvertMousePosition(Input.mousePosition);

                // 如果当前点击到了图表的数据条件上，则可以进行智能编辑
                Ray ray = CameraManager.MainCamera.ScreenPointToRay(point);
                RaycastHit[] raycastHits = Physics.RaycastAll(ray);
                // Sorting by distance puts hits nearest first, so the first data column met in the
                // loop is the one in front.
                System.Array.Sort(raycastHits, (x, y) => { return x.distance.CompareTo(y.distance); });
                bool isHitDataLine = false;
                Transform hitTran = null;
                bool isControl = false;
                bool isHitTextModel = false;
                bool isTitle = false;
                bool isHitOther = false;
                for (int i = 0; i < raycastHits.Length; i++)
                {
                    var item = raycastHits[i];
                    Transform hitTran1 = item.transform;
                    // The hitTran == null check keeps only the nearest data column; IsParent
                    // limits this and every other case to objects under this chart.
                    if (hitTran == null && hitTran1.CompareTag(ChartConfig.ChartDataColumnTag) && IsParent(hitTran1, transform))
                    {
                        isHitDataLine = true;
                        hitTran = item.transform;
                    }
                    else if (hitTran1.CompareTag(ChartConfig.ChartControlTag) && IsParent(hitTran1, transform))
                    {
                        isControl = true;
                        // Every control hit along the ray starts a drag on that control, not only
                        // the nearest one.
                        ControlDragBegin(hitTran1);
                    }// 检查当前是否点击到了文本模型上
                    else if (hitTran1.CompareTag(Text3DSetting.TextTag) && IsParent(hitTran1, transform))
                    {
                        TextObjectInfo textObjInfo = hitTran1.GetComponentInChildren<TextObjectInfo>();
                        // A text hit counts only when TextObjectInfo confirms the pointer is in
                        // the text; otherwise the else branch below handles it.
                        if (textObjInfo != null && textObjInfo.MouseIsInText(false))
                        {
                            // 如果已经获得了焦点，双击会进入编辑状态
                            if (hitTran1.parent.name == "Title")
                            {
                                isTitle = true;
                                // The title needs a double click to edit; a single click only
                                // marks isTitle and counts as a text hit when the title already
                                // carries an input, so editing is not ended.
                                if (Time.realtimeSinceStartup - _prevMouseDownTime < 0.35f)
                                {
                                    OnEditText(hitTran1);
                                    isHitTextModel = true;
                                    if (SingletonBase<ChartEvents>.Instance.OnShowStartMenuBar != null)
                                    {
                                        SingletonBase<ChartEvents>.Instance.OnShowStartMenuBar();
                                    }
                                    // Scanning stops once editing starts, so farther hits cannot
                                    // change state in this click.
                                    break;
                                }
                                else
                                {
                                    isHitTextModel = (hitTran1.GetComponent<FlyingText3DInput>() != null);
                                }
                            }
                            else if (hitTran1.parent.name == "LegendText")
                            {
                                // Legend text enters editing on a single click, unlike the title.
                                OnEditText(hitTran1);
                                isHitTextModel = true;
                                isTitle = true;
                                if (SingletonBase<ChartEvents>.Instance.OnShowStartMenuBar != null)
                                {
                                    SingletonBase<ChartEvents>.Instance.OnShowStartMenuBar();
                                }
                                break;
                            }
                        }
                        else
                        {
                            // A hit on the Title node itself outside its text shows the start menu
                            // bar, once per click.
                            if (hitTran1.name == "Title" && !isTitle)
                            {
                                isTitle = true;
                                if (SingletonBase<ChartEvents>.Instance.OnShowStartMenuBar != null)
                                {
                                    SingletonBase<ChartEvents>.Instance.OnShowStartMenuBar();
                                }
                            }
                        }
                    }
                    else if (hitTran1.gameObject.layer == LayerMask.NameToLayer("GizmoLayer"))
                    {
                        // A gizmo hit forces text editing to end below, unless a title was hit.
                        isHitOther = true;
                    }
                }

                // A click on empty space or on unrelated objects clears the selection, the
                // highlight, the drag state and the control.
                if (!isHitDataLine && !isControl)
                {
                    _isSelectedDataColumn = false;
                    SingletonBase<SelectedEffMgr>.Instance.Clear();
                    _controling = false;
                    HideControl();
                }

                if (isHitDataLine && !isControl)
                {
                    if (_isSelectedDataColumn)
                    {
                        if (Time.realtimeSinceStartup - _prevMouseDownTime < 0.35f)
                        {
                            // 如果已经选中数据列，双击会打开编辑数据面板
                            GraphAndChart graphAndChart = GetComponentInChildren<GraphAndChart>();
                            // A second press within 0.35 s on a chart whose column is already
                            // selected opens the data edit panel through GraphAndChart.
                            graphAndChart.ShowEditDataColumn(-2, -2, itemChart);
                        }
                    }
                    _controling = false;
                    // The hit column is then (re)selected as an intelligent click, which fires the
                    // push focus event.
                    OnPointerDownDataColumn(hitTran, true);
                }

                if (!isTitle) // 如果没有击中标题，则结束编辑
                {
                    // Editing ends when no text model was hit or when a gizmo was hit.
                    if (!isHitTextModel || isHitOther)
                    {
                        OnEditTextEnd();
                    }
                }

                // Updated on every left press, including ones that started nothing, so the double
                // click window always runs from the last press.
                _prevMouseDownTime = Time.realtimeSinceStartup;
            }
            else if (_isSelectedDataColumn && _controling && Input.GetMouseButton(0))
            {
                // Drag steps run only on frames after the press, since the press frame takes the
                // first branch.
                ControlDraging();
            }
            else if (_isSelectedDataColumn && _controling && Input.GetMouseButtonUp(0))
            {
                // On release the drag ends and mouse events for the chart are switched back on.
                ControlDragEnd();
            }

            // A right button release selects the nearest data column of this chart and opens its
            // context menu; any other hits are ignored.
            if (Input.GetMouseButtonUp(1))
            {
                Vector3 point = AppUtility.ConvertMousePosition(Input.mousePosition);
                // 如果当前点击到了图表的数据条件上，则可以进行智能编辑
                Ray ray = CameraManager.MainCamera.ScreenPointToRay(point);
                RaycastHit[] raycastHits = Physics.RaycastAll(ray);
                System.Array.Sort(raycastHits, (x, y) => { return x.distance.CompareTo(y.distance); });
                for (int i = 0; i < raycastHits.Length; i++)
                {
                    Transform hitTran1 = raycastHits[i].transform;
                    if (hitTran1.CompareTag(ChartConfig.ChartDataColumnTag) && IsParent(hitTran1, transform))
                    {
                        _controling = false;
                        OnPointerDownDataColumn(hitTran1, true);
                        OnDataColumnRightMenu(hitTran1);
                        break;
                    }
                }
            }
        }

        private void OnDestroy()
        {
            // Ends an active text edit and hides the control, so no focus or highlight is left
            // behind when the chart is destroyed.
            if (_itemText != null)
            {
                OnEditTextEnd();
            }

            HideControl();
            SingletonBase<SelectedEffMgr>.Instance.Clear();
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            // Losing application focus in mid drag ends the drag, so mouse events are turned back
            // on even if the release is never seen.
            if (!focusStatus && _controling)
            {
                ControlDragEnd();
            }
        }

        /// <summary>
        /// 按下删除按钮的事件
        /// </summary>
        public void OnDeleteKeyDown()
        {
            // The selected cell is removed by the handler for the chart's type; chart types other
            // than these three do nothing.
            if (itemChart != null)
            {
                switch (itemChart.ChartInfo.chartType)
                {
                    case ChartType.Histogram:
                        InEditChart.OnDeleteHistogram(_selectedRowIndex, _selectedColumnIndex);
                        break;
                    case ChartType.Line:
                        InEditChart.OnDeleteLine(_selectedRowIndex, _selectedColumnIndex);
                        break;
                    case ChartType.Pie:
                        InEditChart.OnDeletePie(_selectedRowIndex, _selectedColumnIndex);
                        break;
                }
            }
        }

        /// <summary>
        /// isIntelligent picks which focus event fires: push for clicks on the 3D chart, pop for
        /// selection made in code. If hitTran has no DataColumn, the panel is not updated.
        /// </summary>
        private void OnPointerDownDataColumn(Transform hitTran, bool isIntelligent, bool selectCell = true)
        {
            _selectDataColumn = hitTran;
            if (hitTran == null)
            {
                return;
            }

            DataColumn dataColumn = hitTran.GetComponent<DataColumn>();
            // A transform without DataColumn still becomes _selectDataColumn but leaves the
            // selection flag, indices, highlight and panel unchanged.
            if (dataColumn != null)
            {
                dataColumn.OnMouseDownColumn();
                _isSelectedDataColumn = true;
                _selectedRowIndex = dataColumn.rowIndex;
                _selectedColumnIndex = dataColumn.columnIndex;
                if (isIntelligent)
                {
                    // 如果当前是由智能编辑触发的，则需要获得焦点（不希望使用UnityEngine.UI.Selectable.OnPointerDown获取焦点来避免排除掉选择到3D图形的情况）
                    if (SingletonBase<ChartEvents>.Instance.OnPushFocusChartDataColumn != null)
                    {
                        SingletonBase<ChartEvents>.Instance.OnPushFocusChartDataColumn();
                    }
                }
                else
                {
                    if (SingletonBase<ChartEvents>.Instance.OnPopFocusChartDataColumn != null)
                    {
                        SingletonBase<ChartEvents>.Instance.OnPopFocusChartDataColumn();
                    }
                }
                // Highlights the selected column through SelectedEffMgr; an empty click clears
                // this in Update.
                SingletonBase<SelectedEffMgr>.Instance.Select(hitTran.gameObject);
            }

            // 更新编辑面板
            if (dataColumn != null)
            {
                GraphAndChart graphAndChart = GetComponentInChildren<GraphAndChart>();
                // The panel gets realRowIndex and realColumnIndex, not the rowIndex and
                // columnIndex kept for delete.
                graphAndChart.ShowEditDataColumn(dataColumn.realRowIndex, dataColumn.realColumnIndex, null, selectCell);
            }
        }

        /// <summary>
        /// 重新进行智能编辑选择（如果当前选中智能编辑的列，则进行更新选择到数据面板上）（如果当前未选中智能编辑的列，则进行更新控制器）
        /// </summary>
        public void ReselectDataColumn()
        {
            // Guard so the reselection runs at most once per frame.
            if (Time.frameCount == prevFrameCount)
            {
                return;
            }
            prevFrameCount = Time.frameCount;

            // Looks the column object up again from the stored indices; the lookup gives null when
            // nothing is selected.
            DataColumn dataColumn = GetSelectedDataColumn();
            if (dataColumn == null)
            {
                // With no selection only the control is hidden and the data column focus popped.
                HideControl();
            }
            else
            {
                OnPointerDownDataColumn(dataColumn.transform, false);
            }
        }

        /// <summary>
        /// 选择新的数据列但不取消已选择的数据列
        /// </summary>
        /// <param name="dataColumn"></param>
        /// <param name="selectCell"></param>
        public void SelectNewDataColumn(DataColumn dataColumn, bool selectCell = true)
        {
            // Selection from code fires the pop focus event instead of the push event.
            OnPointerDownDataColumn(dataColumn.transform, false, selectCell);
        }

        private void ControlDragBegin(Transform hitTran)
        {
            // If the hit has no ChartControlBase, focus, mouse disabling and _controling are still
            // set, so drag frames do nothing until release.
            _chartControl = hitTran.GetComponent<ChartControlBase>();
            if (_chartControl != null)
            {
                _chartControl.OnMouseDownControl();
            }
            if (SingletonBase<ChartEvents>.Instance.OnPushFocusChartDataColumn != null)
            {
                SingletonBase<ChartEvents>.Instance.OnPushFocusChartDataColumn();
            }
            // Mouse events for this chart stay off until ControlDragEnd re-enables them.
            SetMouseEventEnabled(false);
            _controling = true;
        }

        private void ControlDraging()
        {
            if (_chartControl != null)
            {
                _chartControl.OnMouseDragControl();
                // Restores the highlight on the selected column if it was lost while dragging.
                Highlighter highlighter = _selectDataColumn.GetComponent<Highlighter>();
                if (highlighter != null && !highlighter.highlighted)
                {
                    SingletonBase<SelectedEffMgr>.Instance.Select(_selectDataColumn.gameObject);
                }
                // The UI data is refreshed on every drag frame, so panels follow the control live.
                UpdateChartPanelValue();
            }
        }

        private void ControlDragEnd()
        {
            if (_chartControl != null)
            {
                _chartControl.OnMouseUpControl();
            }
            // The final refresh runs even without a control; the state is then reset so Update
            // stops calling drag steps.
            UpdateChartPanelValue();
            _chartControl = null;
            _controling = false;
            SetMouseEventEnabled(true);
        }

        private void UpdateChartPanelValue()
        {
            if (SingletonBase<ChartEvents>.Instance.OnUpdateUIData != null)
            {
                SingletonBase<ChartEvents>.Instance.OnUpdateUIData();
            }
        }

        public FlyingText3DInput OnEditText(Transform textTran)
        {
            FlyingText3DInput input = textTran.GetComponentInChildren<FlyingText3DInput>();
            // With an already focused input only focus is pushed; the setup below runs once when
            // an editing session starts.
            if (input != null && input.IsFocus)
            {
                if (SingletonBase<ChartEvents>.Instance.OnPushFocusText3D != null)
                {
                    SingletonBase<ChartEvents>.Instance.OnPushFocusText3D();
                }
            }
            else
            {
                if (SingletonBase<ChartEvents>.Instance.OnDoDeactiveEditText != null)
                {
                    SingletonBase<ChartEvents>.Instance.OnDoDeactiveEditText();
                }
                // Deep copy of the chart info as the state before editing, paired with the state
                // after in the OnRecord call of EditTextEndEvent.
                _startEditTextChartInfoClone = DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo;

                // Text under a Title parent edits the chart title; any other text is treated as
                // legend text with its width capped to the draw area width.
                _editTextIsTitle = textTran.parent.name == "Title";
                AppUtility.SetLayer(textTran.gameObject, LayerMask.NameToLayer("Default"), true);
                _itemText = null;
                TextObjectInfo textObjInfo = textTran.GetComponentInChildren<TextObjectInfo>();
                if (_editTextIsTitle)
                {
                    _itemText = new ItemText(chartInfo.chartTitle.title);
                }
                else
                {
                    _itemText = new ItemText();
                    TextInfo info = ChartUtility.GetTextInfo(textObjInfo.fontSize, textObjInfo.text, textObjInfo.justify, true);
                    info.maxWidth = chartInfo.DrawAreaWidth;
                    _itemText.SetTextInfo(info);
                    textObjInfo.maxWidth = info.maxWidth;
                }
                _itemText.Root = textTran.gameObject;
                _itemText.TransModel = textTran;

                // 删除高亮的背景
                if (_itemText.TransModel != null)
                {
                    // Removes the highlight background mesh while the text is being edited.
                    Transform bgTran = _itemText.TransModel.Find("ConvexPolygonPlaneMesh");
                    if (bgTran != null)
                    {
                        Destroy(bgTran.gameObject);
                    }
                }
                // With no input component one is requested through the OnEditText event, and any
                // existing text is selected whole.
                if (input == null)
                {
                    if (SingletonBase<ChartEvents>.Instance.OnEditText != null)
                    {
                        input = SingletonBase<ChartEvents>.Instance.OnEditText(_itemText);
                        if (input != null && input.text.Length > 0)
                        {
                            input.IsSelectingWord = false;
                            input.SelectAll();
                        }
                    }
                }
                if (input != null)
                {
                    if (!_editTextIsTitle)
                    {
                        // Legend input uses the same character limit that ChartLegend applies when
                        // it truncates legend names.
                        input.characterLimit = SingletonBase<ChartConfig>.Instance.legendTextCountLimit;
                    }
                    // Handlers are removed before being added, so repeated calls on the same input
                    // never register them twice.
                    input.onEndEdit.RemoveListener(EditTextEndEvent);
                    input.onEndEdit.AddListener(EditTextEndEvent);
                    input.onValueChange.RemoveListener(OnEditTextValueChange);
                    input.onValueChange.AddListener(OnEditTextValueChange);
                }
                // Mouse events stay off until EditTextEndEvent turns them back on.
                SetMouseEventEnabled(false);
            }

            return input;
        }

        private void OnEditTextEnd()
        {
            // Uses the first input found under this chart; deactivating it only happens when it
            // has focus.
            FlyingText3DInput input = GetComponentInChildren<FlyingText3DInput>();
            if (input != null && input.IsFocus)
            {
                input.DeactivateInputField();
            }

            if (SingletonBase<ChartEvents>.Instance.OnShowStartMenuBar != null)
            {
                SingletonBase<ChartEvents>.Instance.OnShowStartMenuBar();
            }
        }

        /// <summary>
        /// Writes each change of legend text into the table and rebuilds the chart at once; title
        /// changes are not written here.
        /// </summary>
        private void OnEditTextValueChange(Transform textTran, string text)
        {
            if (!_editTextIsTitle)
            {
                int legendIndex = _itemText.TransModel.parent.parent.GetSiblingIndex();
                if (chartInfo.chartType == ChartType.Pie)
                {
                    // Pie legends come from row names and other charts from column names, as in
                    // ChartLegend.AttachLegend, so the cell is in column 0 or row 0 with the index
                    // shifted by one.
                    chartInfo.table.SetData(legendIndex + 1, 0, text);
                }
                else
                {
                    chartInfo.table.SetData(0, legendIndex + 1, text);
                }
                itemChart.UpdateChart(true);
            }
        }

        private void EditTextEndEvent(string text)
        {
            if (_itemText != null)
            {
                TextObjectInfo _textObjInfo = _itemText.TransModel.GetComponentInChildren<TextObjectInfo>();
                if (_textObjInfo != null)
                {
                    _textObjInfo.gameObject.layer = LayerMask.NameToLayer("Default");
                }
                // Empty text clears the paragraph info.
                if (string.IsNullOrEmpty(_itemText.Text))
                {
                    _itemText.ParagraphInfo.Clear();
                }
                if (!_editTextIsTitle)
                {
                    int legendIndex = _itemText.TransModel.parent.parent.GetSiblingIndex();
                    if (chartInfo.chartType == ChartType.Pie)
                    {
                        chartInfo.table.SetData(legendIndex + 1, 0, _itemText.Text);
                    }
                    else
                    {
                        chartInfo.table.SetData(0, legendIndex + 1, _itemText.Text);
                    }
                }
                // The chart is rebuilt for both title and legend edits; only legend edits refresh
                // the edit panel.
                itemChart.UpdateChart(true);
                if (!_editTextIsTitle)
                {
                    GraphAndChart graphAndChart = transform.GetComponentInChildren<GraphAndChart>();
                    graphAndChart.RefreshEditChartPanel(itemChart);
                }
                if (SingletonBase<ChartEvents>.Instance.OnRecord != null)
                {
                    // Records an undo pair: the clone taken when editing began and a fresh copy of
                    // the current chart info.
                    SingletonBase<ChartEvents>.Instance.OnRecord(_startEditTextChartInfoClone, DataConvertUtility.ConvertToInstance(chartInfo) as ChartInfo);
                }
                _itemText = null;
                FlyingText3DInput oldInput = GetComponentInChildren<FlyingText3DInput>();
                if (oldInput != null)
                {
                    // Detaches the handlers from the first input under the chart so a later
                    // session starts with none.
                    oldInput.onEndEdit.RemoveListener(EditTextEndEvent);
                    oldInput.onValueChange.RemoveListener(OnEditTextValueChange);
                }
                SetMouseEventEnabled(true);
            }
            // Cleared in every case, so legendIndex returns -1 after editing ends.
            _itemText = null;
        }

        private void OnDataColumnRightMenu(Transform dataColumnTran)
        {
            DataColumn dataColumn = dataColumnTran.GetComponent<DataColumn>();
            if (SingletonBase<ChartEvents>.Instance.OnDataColumnRightMenu != null)
            {
                SingletonBase<ChartEvents>.Instance.OnDataColumnRightMenu(dataColumn.chartInfo.chartType, dataColumn.rowIndex, dataColumn.columnIndex);
            }
        }

        /// <summary>
        /// Hides through the shared config and pops data column focus; runs on an empty click, on
        /// destroy and on a reselection without a selection.
        /// </summary>
        private static void HideControl()
        {
            if (_chartConfig != null)
            {
                _chartConfig.HideControl();
            }
            if (SingletonBase<ChartEvents>.Instance.OnPopFocusChartDataColumn != null)
            {
                SingletonBase<ChartEvents>.Instance.OnPopFocusChartDataColumn();
            }
        }

        private void SetMouseEventEnabled(bool enabled, bool check = true)
        {
            // Stores the flag and tells listeners through ChartEvents, passing this chart's
            // transform.
            _isEnableMouseEvnetHandle = enabled;
            if (SingletonBase<ChartEvents>.Instance.OnSetMouseEventEnabled != null)
            {
                SingletonBase<ChartEvents>.Instance.OnSetMouseEventEnabled(transform, enabled);
            }
        }

        /// <summary>
        /// True if child is parent itself or if any of its ancestors is; used to keep raycast hits
        /// within this chart.
        /// </summary>
        private bool IsParent(Transform child, Transform parent)
        {
            if (child == parent)
            {
                return true;
            }
            while (child.parent != null)
            {
                child = child.parent;
                if (child == parent)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsClickEditTextPanel()
        {
            bool isHit = false;
            List<RaycastResult> raycastResults = AppUtility.GetPointerOverUIObject();
            for (int i = 0; i < raycastResults.Count; i++)
            {
                RaycastResult raycastResult = raycastResults[i];
                if (raycastResult.gameObject != null && InputIgnoreDeactivate.IsIgnoreDeactivateObj(raycastResult.gameObject.transform) && raycastResult.gameObject.layer == LayerID.LayerUI)
                {
                    isHit = true;
                    break;
                }
            }

            return isHit;
        }

        private DataColumn GetSelectedDataColumn()
        {
            // Returns null while nothing is selected, without a lookup.
            if (_isSelectedDataColumn)
            {
                return ChartUtility.GetDataColumn(_selectedRowIndex, _selectedColumnIndex, chartInfo, gameObject);
            }

            return null;
        }
    }
}
