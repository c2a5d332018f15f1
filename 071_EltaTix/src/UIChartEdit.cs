/*
 * Runs the chart editing side panel with three tabs: data, options and templates. OnEnter calls
 * Init to find every child control and wire its listeners, docks the panel into the main dialog's
 * right container, and then loads the current chart through SetChartData. Tab toggles route
 * through OnToggleClick. The options tab builds its colour items the first time it opens, and the
 * template tab rebuilds its items from the ChartManager callback each time. Size changes are gated
 * by SliderPointerDown: only while it is set do slider values reach the chart, and on pointer up
 * an undo step is recorded from _chartOriScale. Update pulls outside scale changes back into the
 * slider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.ThreeDChart;
using PriviZo.UndoRedo;
using PriviZo.Statistic;
using SylaTec;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgchartedit.ab")]
    public class UIChartEdit : DlgBase
    {
        #region params
        private Toggle _toggleChartData;
        private Toggle _toggleChartOption;
        private Toggle _toggleChartTemplate;
        private Text _infoText;
        private Text _infoTopText;
        private Text _chartSizeSliderText;
        private Button _confirmAllBtn;
        private Button _infoConfirmBtn;
        private Button _chartScaleMinusBtn;
        private Button _chartScaleAddBtn;
        private Dropdown _chartTypeDropdown;
        private InputField _chartTitleInputField;
        private Button _chartTitleMask;

        private UIChartSizeSlider _chartSizeSlider;

        private GameObject _chartDataPanel;
        private GameObject _chartOptionPanel;
        private GameObject _chartTemplatePanel;
        private GameObject _solidColorPanel;
        private GameObject _gradientColorPanel;
        private GameObject _materialColorPanel;
        private ToggleGroup _colorTglGroup;
        private GameObject _infoPanel;
        private GameObject _templateItemPrefab;
        private GameObject _colorItemPrefab;
        private Transform _chartTemplateContent;
        /// <summary>
        /// Normal background sprite of the title field, captured in Init and put back every frame
        /// the field is unfocused.
        /// </summary>
        private Sprite _inputFieldBGNor;

        private UIChartTable _chartTable;
        /// <summary>
        /// Last template list delivered by ChartManager through ParseChartTemplateData.
        /// </summary>
        private List<ChartTemplate> _currTemplateList;
        /// <summary>
        /// Table cell picked by the user; colour picks and confirm-all act on its row for pie
        /// charts and on its column otherwise. Null means nothing is selected.
        /// </summary>
        private ChartTableCell _currTableCell;
        /// <summary>
        /// Template items instantiated under _chartTemplateContent, kept so ClearTemplateItems can
        /// destroy them before each reload.
        /// </summary>
        private List<GameObject> _TemplateItemsList;
        /// <summary>
        /// Index of the tab last switched on: 0 data, 1 options, 2 templates. It starts at 0 to
        /// match the data panel that Init shows, so turning that toggle on again does not re-run
        /// its branch.
        /// </summary>
        private int currType;

        /// <summary>
        /// Seconds the title field has been unfocused while its mask is hidden; past 0.3 the mask
        /// is shown again.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Set once the colour items are built, so a later opening of the options tab does not add
        /// a second set.
        /// </summary>
        private bool _colorIsLoad;
        /// <summary>
        /// Chart scale last seen by Update. A difference from the chart's current scale triggers a
        /// slider resync.
        /// </summary>
        private float _chartSize;
        /// <summary>
        /// Scale at the start of a slider interaction; used as the undo "before" value and moved
        /// forward after each pointer up.
        /// </summary>
        private float _chartOriScale;

        private CanvasGroup _canvasGroup;
        private RectTransform _rectTrans;
        /// <summary>
        /// True while the user drives the slider, by drag or by the +/- buttons. Only then are
        /// slider values pushed to the chart, and Update stops overwriting the slider.
        /// </summary>
        private bool SliderPointerDown = false;

        private Text _textChartTitleText;
        private Text _textChartSizeText;
        private Text _textChartColorText;
        private Text _textSolidColorText;
        private Text _textGradientColorText;
        private Text _textMaterialText;
        private Text _textConfirmAll;
        #endregion
        #region properties

        /// <summary>
        /// Public setter replaces the table outright; Init assigns the backing field itself, so a
        /// value set before OnEnter is overwritten.
        /// </summary>
        public UIChartTable ChartTable
        {
            get
            {
                return _chartTable;
            }
            set
            {
                _chartTable = value;
            }
        }

        /// <summary>
        /// Read only; it changes through SetCurrSelectedChartItem, SetChartData and
        /// Init(ItemChart).
        /// </summary>
        public ChartTableCell CurrTableCell
        {
            get
            {
                return _currTableCell;
            }
        }

        #endregion
        /// <summary>
        /// Init must run first because SetChartData and the handlers use the references it fills
        /// in.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            Init();
            var dlg = UIManager.Instance.GetExistDlg<DlgMain>();
            // The main dialog is docked into only when it exists and implements IRightContainer;
            // otherwise the panel stays where it is.
            if (dlg != null && dlg is IRightContainer)
            {
                ((IRightContainer)dlg).ShowInRightContainer(this);
            }

            // A null or non-real chart clears the panel and makes it non-interactive instead of
            // loading data.
            SetChartData(ChartEditControl.Instance.CurrItemChart);
            // Removing the handler before adding it keeps exactly one subscription when the dialog
            // is entered more than once.
            SylaTec.PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            SylaTec.PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            // This handler is added on every enter and removed again in OnExit.
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged1;
        }

        private void Instance_OnLanguageChanged1(object sender, System.EventArgs e)
        {
            SetLanguage();
        }

        /// <summary>
        /// Anchors the panel to the right edge and stretches it vertically. Example with ScaleRatio
        /// 2: offsetMin becomes (-600, 60), so the panel is 600 units wide and stops 60 units above
        /// the bottom.
        /// </summary>
        private void Init()
        {
            _rectTrans = GetComponent<RectTransform>();
            int ratio = SylaTec.ScreenResolutionHelper.ScaleRatio;
            _rectTrans.anchorMax = new Vector2(1, 1);
            _rectTrans.anchorMin = new Vector2(1, 0);
            _rectTrans.pivot = new Vector2(1, 1);
            _rectTrans.offsetMax = new Vector2(0, 0);
            _rectTrans.offsetMin = new Vector2(-300 * ratio, 30 * ratio);
            // Template items created from here on are tracked in this new list.
            _TemplateItemsList = new List<GameObject>();

            // Each path below must exist in the loaded layout, because the Find results are
            // dereferenced without checks.
            Transform content = transform.Find("Content");
            _canvasGroup = content.GetOrAddComponent<CanvasGroup>();
            _chartDataPanel = content.Find("ChartData").gameObject;
            _chartOptionPanel = content.Find("ChartOption").gameObject;
            _chartTemplatePanel = content.Find("ChartTemplate").gameObject;
            _chartTable = _chartDataPanel.transform.Find("Mask/ChartDataContent/ChartTable").GetOrAddComponent<UIChartTable>();

            //Tab
            Transform tabPanel = transform.Find("Tab/TabContent");
            _toggleChartData = tabPanel.Find("ChartDataToggle").GetComponent<Toggle>();
            _toggleChartOption = tabPanel.Find("ChartOptionToggle").GetComponent<Toggle>();
            _toggleChartTemplate = tabPanel.Find("ChartTemplateToggle").GetComponent<Toggle>();

            // All three tabs share OnToggleClick and are told apart by the index 0, 1 or 2.
            // Listeners are cleared first so a repeated Init does not stack handlers.
            if (_toggleChartData != null)
            {
                _toggleChartData.onValueChanged.RemoveAllListeners();
                _toggleChartData.onValueChanged.AddListener((isOn) =>
                {
                    OnToggleClick(isOn, 0, _toggleChartData);
                });
            }
            if (_toggleChartOption != null)
            {
                _toggleChartOption.onValueChanged.RemoveAllListeners();
                _toggleChartOption.onValueChanged.AddListener((isOn) =>
                {
                    OnToggleClick(isOn, 1, _toggleChartOption);
                });
            }

            if (_toggleChartTemplate != null)
            {
                _toggleChartTemplate.onValueChanged.RemoveAllListeners();
                _toggleChartTemplate.onValueChanged.AddListener((isOn) =>
                {
                    OnToggleClick(isOn, 2, _toggleChartTemplate);
                });
            }
            //ChartOption
            _solidColorPanel = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/Scroll View/Viewport/Content/SolidColorContent").gameObject;
            // This group is shared by every colour item, gradient and material ones included (see
            // ParseChartColorData), so only one colour of any kind is selected at a time.
            _colorTglGroup = _solidColorPanel.GetOrAddComponent<ToggleGroup>();
            _gradientColorPanel = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/Scroll View/Viewport/Content/GradientColorContent").gameObject;
            _materialColorPanel = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/Scroll View/Viewport/Content/MaterialContent").gameObject;

            Button exitButton = transform.Find("Title/ButtonExit").GetComponent<Button>();
            if (exitButton != null)
            {
                exitButton.onClick.RemoveAllListeners();
                exitButton.onClick.AddListener(OnCloseBtnClick);
            }

            _chartTitleInputField = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartTitleInputField").GetComponent<InputField>();
            if (_chartTitleInputField != null)
            {
                _chartTitleInputField.onEndEdit.RemoveAllListeners();
                _chartTitleInputField.onEndEdit.AddListener(ChartEditControl.Instance.OnEndEditChartTitle);
            }
            _inputFieldBGNor = _chartTitleInputField.GetComponent<Image>().sprite;

            GameObject prefab = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "Chart/DlgInsertChartPanel", false, null);

            _chartTitleMask = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartTitleMask").GetComponent<Button>();

            if (_chartTitleMask != null)
            {
                _chartTitleMask.onClick.RemoveAllListeners();
                // Clicking the mask hides it to expose the input field and restarts the timer.
                // SetChartTitleMask brings the mask back once the field stays unfocused for 0.3
                // seconds.
                _chartTitleMask.onClick.AddListener(() =>
                {
                    _chartTitleMask.gameObject.SetActive(false);
                    _timer = 0;

                });
            }

            _chartSizeSlider = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartSizeContent/ChartSizeSlider").GetComponent<UIChartSizeSlider>();

            // The pointer events bracket a drag: down starts live scaling, up records the undo
            // step.
            if (_chartSizeSlider != null)
            {
                _chartSizeSlider.onValueChanged.RemoveAllListeners();
                _chartSizeSlider.onValueChanged.AddListener(OnValueChangedChartSize);
                _chartSizeSlider.OnPointerDownEvent.RemoveAllListeners();
                _chartSizeSlider.OnPointerDownEvent.AddListener(OnSliderPointerDown);
                _chartSizeSlider.OnPointerUpEvent.RemoveAllListeners();
                _chartSizeSlider.OnPointerUpEvent.AddListener(OnSliderPointerUp);
            }

            _chartSizeSliderText = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartSizeContent/SliderValue").GetComponent<Text>();

            _chartScaleMinusBtn = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartSizeContent/BtnScaleMinus").GetComponent<Button>();

            if (_chartScaleMinusBtn != null)
            {
                _chartScaleMinusBtn.onClick.RemoveAllListeners();
                // Setting the flag around the change lets OnValueChangedChartSize apply the new
                // scale to the chart. Each click moves 0.1, which is 10 points on the percentage
                // label (1.0 to 1.1 shows "110%"), and the slider clamps the value to its range.
                // These clicks do not pass through OnSliderPointerUp.
                _chartScaleMinusBtn.onClick.AddListener(() =>
                {
                    SliderPointerDown = true;
                    _chartSizeSlider.value -= 0.1f;
                    SliderPointerDown = false;
                });
            }

            _chartScaleAddBtn = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartSizeContent/BtnScaleAdd").GetComponent<Button>();

            if (_chartScaleAddBtn != null)
            {
                _chartScaleAddBtn.onClick.RemoveAllListeners();
                _chartScaleAddBtn.onClick.AddListener(() =>
                {
                    SliderPointerDown = true;
                    _chartSizeSlider.value += 0.1f;
                    SliderPointerDown = false;
                });
            }

            _chartTypeDropdown = _chartTemplatePanel.transform.Find("ChartTypeDropdown").GetComponent<Dropdown>();
            if (_chartTypeDropdown != null)
            {
                _chartTypeDropdown.onValueChanged.RemoveAllListeners();
                _chartTypeDropdown.onValueChanged.AddListener(OnTemplateDropdownValueChanged);
            }

            _confirmAllBtn = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ConfirmAll").GetComponent<Button>();

            if (_confirmAllBtn != null)
            {
                _confirmAllBtn.onClick.RemoveAllListeners();
                // Pie charts use the cell's row and other types use its column. The index is
                // lowered by one before being passed, so a histogram cell in column 3 sends 2.
                _confirmAllBtn.onClick.AddListener(() =>
                {
                    ItemChart chart = ChartEditControl.Instance.CurrItemChart;
                    if (_currTableCell != null && chart != null)
                    {
                        int rowOrColumnIndex = chart.ChartInfo.chartType == ChartType.Pie ? _currTableCell.RowIndex : _currTableCell.ColumnIndex;

                        ChartEditControl.Instance.SetAllChartItemColor(chart, rowOrColumnIndex - 1);
                    }
                });
            }

            _chartTemplateContent = _chartTemplatePanel.transform.Find("Mask/ChartTemplateContent");

            // An empty manifest path is passed as an empty string; otherwise it is resolved under
            // streamingAssetsPath.
            string path = ScreenResolutionHelper.ManifestPath;

            _templateItemPrefab = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "Chart/ChangeTemplateItem", false, string.IsNullOrEmpty(path) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, path));
            _colorItemPrefab = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "Chart/ColorItem", false, string.IsNullOrEmpty(path) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, path));
            // The data tab is visible by default, matching currType's initial 0.
            _chartDataPanel.SetActive(true);
            _chartOptionPanel.SetActive(false);
            _chartTemplatePanel.SetActive(false);

            _textChartTitleText = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartTitleText").GetComponent<Text>();
            _textChartSizeText = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartSizeText").GetComponent<Text>();
            _textChartColorText = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ChartColorText").GetComponent<Text>();
            _textSolidColorText = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/Scroll View/Viewport/Content/SolidColorText").GetComponent<Text>();
            _textGradientColorText = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/Scroll View/Viewport/Content/GradientColorText").GetComponent<Text>();
            _textMaterialText = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/Scroll View/Viewport/Content/MaterialText").GetComponent<Text>();
            _textConfirmAll = _chartOptionPanel.transform.Find("Mask/ChartOptionContent/ConfirmAll/Text").GetComponent<Text>();

            // Called last because SetLanguage reads _chartTypeDropdown, which is found earlier in
            // this method.
            SetLanguage();
        }

        /// <summary>
        /// Runs every frame. It handles the title mask and, while the options tab is current and no
        /// drag is under way, copies scale changes made elsewhere into the slider. That slider
        /// write fires OnValueChangedChartSize, but with the flag off it only refreshes the buttons
        /// and the text.
        /// </summary>
        void Update()
        {
            SetChartTitleMask();

            if (currType == 1 && ChartEditControl.Instance.CurrItemChart != null && SliderPointerDown == false)
            {
                var chart = ChartEditControl.Instance.CurrItemChart;
                if (_chartSize != chart.ItemDataChart.scale)
                {
                    _chartSize = chart.ItemDataChart.scale;
                    if (_chartSizeSlider != null)
                    {
                        _chartSizeSlider.value = _chartSize;
                    }
                    SetChartScaleText(_chartSize);
                }
            }
        }

        /// <summary>
        /// Undocks from the right container and drops the language handler added in OnEnter.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            var dlg = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlg != null && dlg is IRightContainer)
            {
                ((IRightContainer)dlg).RemoveFromRightContainer(this);
            }
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged1;
        }

        /// <summary>
        /// Subscribes to edit panel changes. If the edit area is hidden when the panel appears, the
        /// panel is moved up by the edit panel's height and grown by the same amount; OnDisable
        /// takes the height back.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            var dlg = UIManager.Instance.GetExistDlg<DlgMain>();

            if (dlg != null && dlg is IRightContainer)
            {
                dlg.EditPanelEvt += OnEditPanelChanged;

                if (dlg.IsShowEditArea == false && _rectTrans != null)
                {
                    SetPos(_rectTrans, _rectTrans.anchoredPosition.x, dlg.GetEditPanelSize().y);
                    ChangeSize(_rectTrans, 0, dlg.GetEditPanelSize().y);
                }

                ((IRightContainer)dlg).ShowInRightContainer(this);
            }
        }
        /// <summary>
        /// Unsubscribes and, only if the edit area is still hidden, shrinks the panel by the height
        /// OnEnable added. The position is left for the next OnEnable or OnEditPanelChanged to set.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            var dlg = UIManager.Instance.GetExistDlg<DlgMain>();

            if (dlg != null && dlg is IRightContainer)
            {
                if (dlg.EditPanelEvt != null)
                {
                    dlg.EditPanelEvt -= OnEditPanelChanged;
                }

                if (dlg.IsShowEditArea == false)
                    ChangeSize(_rectTrans, 0, -dlg.GetEditPanelSize().y);
            }
        }
        #region Button Click

        /// <summary>
        /// Clears the table data before hiding so the next opening starts empty. It is also the
        /// path taken when the app enters the Play state.
        /// </summary>
        public void OnCloseBtnClick()
        {
            ChartTable.ResetTableData();
            UIManager.Instance.ShowDlg(this, false);

            var dlg = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlg != null && dlg is IRightContainer)
            {
                ((IRightContainer)dlg).RemoveFromRightContainer(this);
            }
        }

        /// <summary>
        /// Only an inactive panel is switched on; an already active one is left untouched.
        /// </summary>
        public void ShowChartEditPanel()
        {
            if (gameObject.activeSelf)
            {
            }
            else
                gameObject.SetActive(true);
        }

        public void CloseChartEditPanel()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Called from Update. While the mask is hidden and the field is unfocused, time
        /// accumulates; at about 60 frames per second it takes roughly 19 frames to pass 0.3
        /// seconds and show the mask again. Time spent focused is not counted, but the total is not
        /// reset either.
        /// </summary>
        public void SetChartTitleMask()
        {
            if (!_chartTitleMask.gameObject.activeSelf)
            {
                if (!_chartTitleInputField.isFocused)
                {
                    _timer += Time.deltaTime;
                    _chartTitleInputField.GetComponent<Image>().sprite = _inputFieldBGNor;

                    if (_timer > 0.3f)
                    {
                        _chartTitleMask.gameObject.SetActive(true);
                        _timer = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Turning a tab off greys its normal colour, sets a yellow highlight and hides its panel.
        /// Turning on a tab other than the current one copies the pressed colour into normal and
        /// highlight and shows its panel. Re-selecting the current tab changes nothing.
        /// </summary>
        public void OnToggleClick(bool isOn, int toggleType, Toggle toggle)
        {
            if (!isOn)
            {
                ColorBlock cb = toggle.colors;
                cb.normalColor = new Color32(204, 204, 204, 255);
                cb.highlightedColor = new Color32(255, 220, 115, 255);

                switch (toggleType)
                {
                    case 0: toggle.colors = cb; _chartDataPanel.SetActive(false); break;
                    case 1: toggle.colors = cb; _chartOptionPanel.SetActive(false); break;
                    case 2: _chartTemplatePanel.SetActive(false); toggle.colors = cb; break;
                }
            }
            if (isOn && this.currType != toggleType)
            {
                ColorBlock cb = toggle.colors;
                cb.highlightedColor = cb.pressedColor;
                cb.normalColor = cb.pressedColor;

                switch (toggleType)
                {
                    case 0: toggle.colors = cb; _chartDataPanel.SetActive(true); break;
                    case 1:
                        {
                            toggle.colors = cb;
                            if (!_colorIsLoad)
                            {
                                // Colour items are built lazily on the first visit to the options
                                // tab.
                                ParseChartColorData(ChartTemplateData.ChartColorList);
                                _colorIsLoad = true;
                            }
                            _chartOptionPanel.SetActive(true);
                        }
                        break;
                    case 2:
                        {
                            toggle.colors = cb;
                            _chartTemplatePanel.SetActive(true);

                            // Old template items are destroyed before new ones arrive
                            // asynchronously through ParseChartTemplateData.
                            ClearTemplateItems();

                            LoadChartTemplate(_chartTable.ChartType);

                            SetChartTypeDropdown(ChartEditControl.Instance.CurrItemChart);

                            ItemChart itemchart = ChartEditControl.Instance.CurrItemChart;
                            // With more than two columns the dropdown holds only column and line,
                            // so the enum value maps directly. With three options a pie chart
                            // selects entry 0, and any other type is shifted up by one to skip the
                            // pie entry. If this assignment changes the value, the dropdown
                            // listener clears and reloads the templates again.
                            if (itemchart != null && itemchart.ChartInfo.table.columnCount > 2)
                            {
                                _chartTypeDropdown.value = (int)_chartTable.ChartType;
                            }
                            else
                            {
                                _chartTypeDropdown.value = _chartTable.ChartType == ChartType.Pie ? 0 : (int)_chartTable.ChartType + 1;
                            }
                            break;
                        }
                }
                currType = toggleType;
            }
            // Without a real chart, the panel ends up non-interactive and lets clicks pass
            // through, even after a tab switch.
            if (ChartEditControl.Instance.CurrItemChart == null || !ChartEditControl.Instance.CurrItemChart.ItemDataChart.IsRealItem)
            {
                _canvasGroup.interactable = true;
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
            }
        }

        #endregion

        #region public Function

        /// <summary>
        /// Resets the selection and the confirm-all button, refreshes the size label from the
        /// current slider value, then loads the chart.
        /// </summary>
        public void Init(ItemChart itemChart)
        {
            _confirmAllBtn.interactable = false;
            _currTableCell = null;
            SetChartScaleText(_chartSizeSlider.value);
            SetChartData(itemChart);
        }
        /// <summary>
        /// Either clears the panel and locks it, or enables it and fills it from the chart. The
        /// confirm button stays off for ChartType.None.
        /// </summary>
        public void SetChartData(ItemChart itemChart)
        {
            _currTableCell = null;
            if (itemChart == null || ChartEditControl.Instance.CurrItemChart == null || !ChartEditControl.Instance.CurrItemChart.ItemDataChart.IsRealItem)
            {
                ClearEditPanel();
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                return;
            }
            else
            {
                _canvasGroup.interactable = true;
                _canvasGroup.blocksRaycasts = true;
                ChartTable.ConfirmBtn.interactable = itemChart.ChartInfo.chartType == ChartType.None ? false : true;

                SetChartTitleInputField(itemChart.ChartInfo.chartTitle.title.Text);

                if (ChartEditControl.Instance.CurrItemChart != null)
                {
                    _chartTable.CreateTableByType(itemChart.ChartInfo);
                    _chartTable.SetDataByItemChart();
                }
                // This slider write fires OnValueChangedChartSize, but SliderPointerDown is false
                // here, so the chart is not rescaled.
                _chartSizeSlider.value = itemChart.ItemDataChart.scale;
                SetChartScaleText(itemChart.ItemDataChart.scale);

                // The loaded scale becomes the undo baseline for the next slider drag.
                _chartOriScale = itemChart.ItemDataChart.scale;

                SetChartTypeDropdown(itemChart);

            }
        }

        /// <summary>
        /// Builds blank options whose labels SetLanguage fills in. Exactly two columns gives three
        /// entries (pie, column, line); any other count gives two.
        /// </summary>
        public void SetChartTypeDropdown(ItemChart itemChart)
        {
            if (itemChart == null) { return; }
            _chartTypeDropdown.ClearOptions();

            List<Dropdown.OptionData> _options = new List<Dropdown.OptionData>();

            _options.Add(new Dropdown.OptionData());
            _options.Add(new Dropdown.OptionData());
            if (itemChart.ChartInfo.table.columnCount == 2)
            {
                _options.Add(new Dropdown.OptionData());
            }
            _chartTypeDropdown.AddOptions(_options);

            SetLanguage();
        }

        public void SetChartTitleInputField(string title)
        {
            // Null becomes an empty string.
            _chartTitleInputField.text = title == null ? string.Empty : title;
        }

        private void ClearEditPanel()
        {
            // CanRecord is switched off only for the table clear and back on afterwards, so later
            // cell edits see it true.
            UIChartTableCell.CanRecord = false;

            _chartTable.ClearTable();
            UIChartTableCell.CanRecord = true;

            _chartTitleInputField.text = string.Empty;
            // A cleared panel shows 100% size.
            _chartSizeSlider.value = 1f;
            _confirmAllBtn.interactable = false;
            ChartTable.ConfirmBtn.interactable = false;
        }

        /// <summary>
        /// Clears the table's row and column toggles before highlighting the new cell. A null cell
        /// is allowed and disables confirm-all.
        /// </summary>
        public void SetCurrSelectedChartItem(ChartTableCell tableCell)
        {
            _chartTable.SetRowTogglesOff();
            _chartTable.SetColumnTogglesOff();
            _currTableCell = tableCell;
            if (_currTableCell != null)
            {
                _chartTable.SetCurrSelectedCell(_currTableCell.RowIndex, _currTableCell.ColumnIndex);
                _confirmAllBtn.interactable = true;
            }
            else
            {
                _confirmAllBtn.interactable = false;
            }
        }

        /// <summary>
        /// The callback is subscribed before the request so a synchronous answer is not missed;
        /// ParseChartTemplateData unsubscribes itself.
        /// </summary>
        public void LoadChartTemplate(ChartType type)
        {
            ChartManager.Instance.LoadChartTemplateCallBack += ParseChartTemplateData;
            ChartManager.Instance.LoadChartTemplate(type);
        }

        /// <summary>
        /// Unsubscribing first means each LoadChartTemplate request is handled by one callback.
        /// </summary>
        public void ParseChartTemplateData(List<ChartTemplate> templateList, ChartType type)
        {
            ChartManager.Instance.LoadChartTemplateCallBack -= ParseChartTemplateData;
            _currTemplateList = templateList;
            SetTemplateListData(templateList);
        }

        /// <summary>
        /// One item per template, each given a UIChartTemplateItem; an empty list adds nothing.
        /// </summary>
        private void SetTemplateListData(List<ChartTemplate> chartTemplate)
        {
            for (int i = 0; i < chartTemplate.Count; i++)
            {
                GameObject item = CreateTemplateItem();
                UIChartTemplateItem itemTemplate = item.AddComponent<UIChartTemplateItem>();
                itemTemplate.SetItem(chartTemplate[i]);
                _TemplateItemsList.Add(item);
            }
        }

        private GameObject CreateTemplateItem()
        {
            // Scale and position are reset after parenting so the content layout places the item.
            GameObject go = Instantiate<GameObject>(_templateItemPrefab, _chartTemplateContent.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            return go;
        }

        /// <summary>
        /// Two-column charts map 0 to pie, 1 to histogram and 2 to line. Other charts map 0 to
        /// histogram and 1 to line. A missing chart counts as not two-column.
        /// </summary>
        private void OnTemplateDropdownValueChanged(int value)
        {
            ItemChart chart = ChartEditControl.Instance.CurrItemChart;
            int isTwoColumn = 0;
            if (chart != null && chart.ChartInfo.table.columnCount == 2)
            {
                isTwoColumn = 1;
            }
            ClearTemplateItems();
            switch (value)
            {
                case 0:
                    LoadChartTemplate(isTwoColumn == 1 ? ChartType.Pie : ChartType.Histogram);
                    break;
                case 1:
                    LoadChartTemplate(isTwoColumn == 1 ? ChartType.Histogram : ChartType.Line);
                    break;
                case 2: LoadChartTemplate(ChartType.Line); break;
                default: break;
            }
        }

        private void ClearTemplateItems()
        {
            for (int i = 0; i < _TemplateItemsList.Count; i++)
            {
                GameObject.Destroy(_TemplateItemsList[i]);
            }
            _TemplateItemsList.Clear();
        }

        /// <summary>
        /// The minus button is disabled at or below the slider minimum and the add button at or
        /// above the maximum. The chart is rescaled only while SliderPointerDown is set, so
        /// programmatic slider writes only refresh the UI.
        /// </summary>
        private void OnValueChangedChartSize(float size)
        {
            if (size <= _chartSizeSlider.minValue)
            {
                _chartScaleMinusBtn.interactable = false;
            }
            else
            {
                _chartScaleMinusBtn.interactable = true;
            }
            if (size >= _chartSizeSlider.maxValue)
            {
                _chartScaleAddBtn.interactable = false;
            }
            else
            {
                _chartScaleAddBtn.interactable = true;
            }

            SetChartScaleText(size);
            ItemChart chart = ChartEditControl.Instance.CurrItemChart;
            if (chart != null && SliderPointerDown)
            {
                chart.SetScale(size);
            }
        }

        /// <summary>
        /// Sets the flag and applies the current value at once, so the chart matches the slider
        /// before any drag.
        /// </summary>
        private void OnSliderPointerDown()
        {
            SliderPointerDown = true;
            float value = _chartSizeSlider.value;
            SetChartScaleText(value);
            ItemChart chart = ChartEditControl.Instance.CurrItemChart;
            if (chart != null && SliderPointerDown)
            {
                chart.SetScale(value);
            }
        }

        /// <summary>
        /// Records one undo step from the baseline to the chart's current scale, only if HaveChange
        /// reports a difference, then moves the baseline. Example: a drag from 1.0 to 1.5 records
        /// 1.0 to 1.5, and the next drag starts from 1.5.
        /// </summary>
        private void OnSliderPointerUp()
        {
            ItemChart chart = ChartEditControl.Instance.CurrItemChart;
            if (chart != null && SliderPointerDown)
            {
                var operation = new UndoRedoOperations.UndoRedoItemChartScale(chart, _chartOriScale, chart.ItemDataChart.scale);
                if (operation.HaveChange())
                {
                    UndoRedoManager.Instance.AddOperation(operation);
                }
                _chartOriScale = chart.ItemDataChart.scale;
            }
            SliderPointerDown = false;
        }

        private void SetChartScaleText(float scale)
        {
            if (_chartSizeSliderText)
            {
                // The format rounds to a whole percent: 1.234 shows "123%" and 0.9 shows "90%".
                _chartSizeSliderText.text = (scale * 100f).ToString("0") + "%";
            }
        }

        /// <summary>
        /// The outer list index selects the panel through ChartMaterialType; any other index goes
        /// to the solid colour panel. Every item joins the shared toggle group.
        /// </summary>
        public void ParseChartColorData(List<List<ChartColor>> colorList)
        {
            for (int i = 0; i < colorList.Count; i++)
            {
                for (int j = 0; j < colorList[i].Count; j++)
                {
                    GameObject go;
                    switch (i)
                    {
                        case (int)ChartMaterialType.Color: go = CreateColorItem(_solidColorPanel); break;
                        case (int)ChartMaterialType.Gradient: go = CreateColorItem(_gradientColorPanel); break;
                        case (int)ChartMaterialType.Texture: go = CreateColorItem(_materialColorPanel); break;
                        default: go = CreateColorItem(_solidColorPanel); break;
                    }

                    ColorItem chartColorItem = go.GetOrAddComponent<ColorItem>();
                    if (chartColorItem != null)
                    {
                        chartColorItem.Init();
                        chartColorItem.SetData(colorList[i][j]);
                        chartColorItem.TglSelect.group = _colorTglGroup;
                        chartColorItem.TglSelect.onValueChanged.RemoveAllListeners();
                        // Acts only on selection, not on deselection. The colour is applied to the
                        // selected cell's row for pie charts and to its column otherwise, with the
                        // index passed unshifted. A statistic event for colorType 0, 1 or 2 fires
                        // even when no chart or cell is selected.
                        chartColorItem.TglSelect.onValueChanged.AddListener((value) =>
                        {
                            if (value)
                            {
                                ItemChart chart = ChartEditControl.Instance.CurrItemChart;
                                if (chart != null && _currTableCell != null)
                                {
                                    int rowOrColumnIndex = chart.ChartInfo.chartType == ChartType.Pie ? _currTableCell.RowIndex : _currTableCell.ColumnIndex;
                                    ChartEditControl.Instance.SetChartItemColor(chartColorItem, rowOrColumnIndex);
                                }

                                if (chartColorItem.ChartColor.colorType == 0)
                                {
                                    StatisticManager.Instance.StatisticEvent(EltaTix.StatisticEventImpl.Instance.statisticData[EltaTix.StatisticEventType.InsertMenu_ChartEditMenu_ReviseChartSingleColor]);
                                }
                                if (chartColorItem.ChartColor.colorType == 1)
                                {
                                    StatisticManager.Instance.StatisticEvent(EltaTix.StatisticEventImpl.Instance.statisticData[EltaTix.StatisticEventType.InsertMenu_ChartEditMenu_ReviseChartGradualColor]);
                                }
                                if (chartColorItem.ChartColor.colorType == 2)
                                {
                                    StatisticManager.Instance.StatisticEvent(EltaTix.StatisticEventImpl.Instance.statisticData[EltaTix.StatisticEventType.InsertMenu_ChartEditMenu_ReviseChartMaterial]);
                                }
                            }
                        });
                    }
                }
            }
        }

        private GameObject CreateColorItem(GameObject parentGo)
        {
            // Scale and position are reset after parenting, as in CreateTemplateItem.
            GameObject go = Instantiate<GameObject>(_colorItemPrefab, parentGo.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            return go;
        }

        /// <summary>
        /// Only a transition into Play closes the panel; every other state is ignored.
        /// </summary>
        private void OnStateTransition(object sender, SylaTec.StateTransitionEventArgs e)
        {
            SylaTec.FSMStateEnum newState = e.CurState;
            if (newState != SylaTec.FSMStateEnum.Play)
                return;

            OnCloseBtnClick();
        }

        private void Instance_OnLanguageChanged(object sender, System.EventArgs e)
        {
            SetLanguage();
        }

        /// <summary>
        /// Labels are written only when the option count matches the chart's column count: two for
        /// more than two columns, three otherwise. The dropdown is then resized to fit the labels.
        /// </summary>
        protected override void SetLanguage()
        {
            var options = _chartTypeDropdown.options;
            if (options != null)
            {
                ItemChart chart = ChartEditControl.Instance.CurrItemChart;
                if (chart != null && chart.ChartInfo.table.columnCount > 2)
                {
                    if (options.Count == 2)
                    {
                        options[0].text = SylaTec.MultiLanguageDef.ChartEdit_ColumnChart;
                        options[1].text = SylaTec.MultiLanguageDef.ChartEdit_LineChart;
                    }
                }
                else
                {
                    if (options.Count == 3)
                    {
                        options[0].text = SylaTec.MultiLanguageDef.ChartEdit_PieChart;
                        options[1].text = SylaTec.MultiLanguageDef.ChartEdit_ColumnChart;
                        options[2].text = SylaTec.MultiLanguageDef.ChartEdit_LineChart;
                    }
                }
            }

            DropdownAdaption(_chartTypeDropdown);
        }

        /// <summary>
        /// Fits the caption text to the dropdown, then widens the list template when the widest
        /// label plus a fixed 22 units exceeds the dropdown width. Example: a widest label of 150
        /// on a 120-wide dropdown gives a sizeDelta width of 52; labels that fit give 0.
        /// dropdown.value must index an existing option.
        /// </summary>
        private void DropdownAdaption(Dropdown dropdown)
        {
            if (dropdown != null && dropdown.options != null && dropdown.options.Count > 0)
            {
                // adapt title
                DropdownTitleAdaption(dropdown.captionText, dropdown.options[dropdown.value].text);

                // adapt item
                RectTransform template = dropdown.template;
                Text item = template.GetComponentInChildren<Text>();
                if (item != null)
                {
                    // Zero extents let the generator measure each label's unwrapped preferred
                    // width.
                    TextGenerationSettings settings = item.GetGenerationSettings(new Vector2());
                    TextGenerator generator = new TextGenerator();
                    float maxWidth = 0;
                    foreach (Dropdown.OptionData data in dropdown.options)
                    {
                        float width = generator.GetPreferredWidth(data.text, settings);
                        if (maxWidth < width)
                        {
                            maxWidth = width;
                        }
                    }

                    float deltaWidth = maxWidth + 22 - dropdown.GetComponent<RectTransform>().rect.width;
                    template.sizeDelta = new Vector2(deltaWidth > 0 ? deltaWidth : 0, template.rect.height);
                }
            }
        }

        /// <summary>
        /// Repeatedly cuts the caption to the share of its length that fits beside an ellipsis,
        /// then appends "..." if anything was cut. Example: rect width 100, text width 150,
        /// ellipsis width 10 and 20 characters give 100/160*20-1 = 11.5, so 11 characters are kept.
        /// The loop runs until the text fits. Any exception, such as a negative Remove index, is
        /// logged and the caption keeps its last value.
        /// </summary>
        private void DropdownTitleAdaption(Text captionText, string value)
        {
            if (captionText != null)
            {
                try
                {
                    bool isExpand = true;
                    captionText.text = value;

                    TextGenerationSettings settings = captionText.GetGenerationSettings(new Vector2());
                    TextGenerator generator = new TextGenerator();
                    float length = generator.GetPreferredWidth("...", settings);

                    while (captionText.preferredWidth + length > captionText.rectTransform.rect.width)
                    {
                        captionText.text = captionText.text.Remove((int)(captionText.rectTransform.rect.width / (captionText.preferredWidth + length) * captionText.text.Length - 1));
                        isExpand = false;
                    }

                    if (!isExpand)
                    {
                        captionText.text += "...";
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                }
            }
        }

        /// <summary>
        /// A null RectTransform is ignored.
        /// </summary>
        private void SetPos(RectTransform rectTrans, float x, float y)
        {
            Vector2 newPos = new Vector2(x, y);
            if (rectTrans != null)
            {
                rectTrans.anchoredPosition = newPos;
            }
        }

        /// <summary>
        /// Adds the deltas to the current sizeDelta; an x of 0 keeps the width.
        /// </summary>
        private void ChangeSize(RectTransform rectTrans, float x, float y)
        {
            if (rectTrans == null) return;

            Vector2 sizeDelta = rectTrans.sizeDelta;
            if (rectTrans != null)
            {
                sizeDelta.x += x;
                sizeDelta.y += y;
                rectTrans.sizeDelta = sizeDelta;
            }
        }

        /// <summary>
        /// Hiding the edit area moves the panel to y = delta and grows it by delta; showing it
        /// moves the panel back to 0 and shrinks it by delta. Example with delta 200: hide gives y
        /// 200 and height +200, and show returns both. The calls must alternate for the size to
        /// come back to its start.
        /// </summary>
        private void OnEditPanelChanged(float delta, bool isShow)
        {
            if (_rectTrans == null) return;
            if (isShow == false)
            {
                UnityEngine.Debug.Log(" +++++++++++++++++++++++++++++++ " + delta);
                UnityEngine.Debug.Log(" +++++++++++++++++++++++++++++++ " + delta);
                SetPos(_rectTrans, _rectTrans.anchoredPosition.x, delta);
                ChangeSize(_rectTrans, 0, delta);
            }
            else
            {
                UnityEngine.Debug.Log(" ------------------------------- " + delta);
                UnityEngine.Debug.Log(" ------------------------------- " + delta);
                SetPos(_rectTrans, _rectTrans.anchoredPosition.x, 0);
                ChangeSize(_rectTrans, 0, -delta);
            }
        }
        #endregion
    }
}
