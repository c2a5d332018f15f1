/*
 * Drives the shape-format toolbar for the selected 2D shape: a paged strip of preset styles, fill
 * and outline buttons with colour pickers, outline side panels for dash type, width and arrows,
 * and a shape-type switcher. Every edit resolves the selection through GetCurrentItemShape, clones
 * the shape's Shape2DProperty, changes the clone and hands it back through OnUpdateProperty. Hover
 * previews apply without recording and are undone from _recordInfo, a snapshot retaken in ShowPage
 * and after each committed edit. Committed edits are bracketed by OnStartChangeShape and
 * OnEndChangeShape, which push an undo operation, refresh the panel and snapshot the page.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using NSVGImporter.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Autofac;
using GalroRo;
using PriviZo;
using PriviZo.UndoRedo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Statistic;
using PriviZo.ShapeComponent;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Utils;
using ND3DPPTCommon;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// Panel lifecycle comes from MenuBarBase; each override below calls the base version first and
    /// then adds this bar's own controls and state.
    /// </summary>
    internal sealed class ShapeMenuBar : MenuBarBase
    {
        #region 变量

        /// <summary>
        /// Both the page size of the preset strip and the number of slot objects built in
        /// InitDefaultStyleGroup. Page counts round up, so 15 styles give 15 / 7 = 2 full pages
        /// plus 1 for the remainder, 3 pages.
        /// </summary>
        private const int PAGE_ITEM_COUNT = 7;

        private Button _btnChangeShape;
        private Button _btnFill;
        private Image _fillColorImg;
        private Button _btnOutline;
        private Image _outlineColorImg;
        private Button _btnFillMore;
        private Button _btnOutlineMore;
        private Button _btnUp;
        private Button _btnDown;
        private Button _btnMore;
        private RectTransform _defaultStyleGroup;
        private GameObject _styleItemPrefab;
        private List<UIShapeStyleItem> _listDefaultStyleItem = new List<UIShapeStyleItem>();
        private DlgGeometryView _changeShapeDlg = null;
        /// <summary>
        /// Zero-based page of the preset strip. ShowPage changes it only for an index inside the
        /// list; RefreshPanel and OnEnable also set it.
        /// </summary>
        private int _showingPageIndex = 0;
        /// <summary>
        /// Remembers whether the last page shown came from the line list, so ShowPage can keep the
        /// same list while nothing is selected.
        /// </summary>
        private bool _isShowingLinePage = false;

        /// <summary>
        /// Each flag is set on pointer-down when that button's own dialog is already open, and
        /// cleared one frame after pointer-up. The click handlers skip opening while it is set, so
        /// pressing a button whose dialog is showing does not open it again.
        /// </summary>
        private bool _isMouseDownFillMore = false;
        private bool _isMouseDownFillOutlineMore = false;
        private bool _isMouseDownChangeShape = false;

        /// <summary>
        /// defualt value
        /// </summary>
        private static Color32 _defaultFillColor = new Color32(255, 192, 0, 255);
        /// <summary>
        /// These defaults are static, so the last chosen fill and outline colours are shared by
        /// every instance of this bar and survive disabling. A true Null flag makes the plain Fill
        /// or Outline button remove fill or outline instead of applying the colour.
        /// </summary>
        private static bool _defaultNullFillColor = false;
        private static Color32 _defaultOutlineColor = new Color32(255, 0, 0, 255);
        private static bool _defaultNullOutline = false;

        /// <summary>
        /// 记录最近一次预览的内容
        /// </summary>
        private struct RecordShapeInfo
        {
            /// <summary>
            /// Cloned property, SVG text and basic type captured by RecordShapePreview; the cancel
            /// paths restore from these.
            /// </summary>
            public Shape2DProperty shapeProperty;
            public string svgContent;
            public ShapeBasicType shapeType;
        }

        /// <summary>
        /// Snapshot that hover previews revert to. It is retaken on each ShowPage call for a
        /// selected shape and after each committed change, so a cancel returns to the last shown or
        /// committed state. Its property stays null until the first snapshot is taken.
        /// </summary>
        private RecordShapeInfo _recordInfo;

        private Text _textChangeShapeBtn;
        private Text _textEditBottom;
        private Text _textStyleBottom;
        private Text _textFillMore;
        private Text _textOutLineMore;

        /// <summary>
        /// Records which More button last opened the colour dialog, so each button's pointer-down
        /// test counts only the dialog it opened itself.
        /// </summary>
        private ShowColodEditType _showColorEditType = ShowColodEditType.None;
        private enum ShowColodEditType
        {
            None,
            FillMore,
            FillOutlineMore,
        }

        #endregion




        #region 菜单栏

        /// <summary>
        /// Looks up and wires every child control by name or path once. The methods below rely on
        /// these lookups having found their targets.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();

            // The extra reset menu bar is loaded from an asset bundle under StreamingAssets. When
            // loading returns null, the bar is built without it.
            string resetItemMenuBarExternalAssetPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/resetitemmenubar.ab");
            GameObject resItemMenuBarGo_Ab = LoadABGameObject(resetItemMenuBarExternalAssetPath);           
            if (resItemMenuBarGo_Ab != null)
            {
                resItemMenuBarGo_Ab.transform.SetParent(base.transform, false);
                var resetItemMenuBar = resItemMenuBarGo_Ab.AddComponent<ResetItemMenuBar>();
                resetItemMenuBar.ShowSplit(false);
            }

            Transform trans = base.transform;
            _btnChangeShape = trans.FindDeepChildComponent<Button>("BtnShapeChange", true);
            // Removing the runtime listeners first leaves ClickChangeShapeBtn as the only runtime
            // click handler, even if this method runs more than once.
            _btnChangeShape.onClick.RemoveAllListeners();
            _btnChangeShape.onClick.AddListener(ClickChangeShapeBtn);

            // Pointer down and up maintain _isMouseDownChangeShape, which ClickChangeShapeBtn
            // reads on the click that follows.
            PointerDownEventListener.Get(_btnChangeShape.gameObject).AddListener(OnMouseDownChangeShapeBtn);
            PointerUpEventListener.Get(_btnChangeShape.gameObject).AddListener(OnMouseUpChangeShapeBtn);

            _defaultStyleGroup = trans.FindDeepChildComponent<RectTransform>("DefaultStyleGroup", true);
            // The StyleItem child is only a template. It is hidden here, and InitDefaultStyleGroup
            // clones it into the visible slots.
            _styleItemPrefab = _defaultStyleGroup.FindDeepChild("StyleItem", true).gameObject;
            _styleItemPrefab.gameObject.SetActive(false);

            _btnFill = BindButton("Btn_Fill", OnFillBtn);
            _fillColorImg = _btnFill.transform.FindDeepChildComponent<Image>("Color", true);
            _btnOutline = BindButton("Btn_Outline", OnOutlineBtn);
            _outlineColorImg = _btnOutline.transform.FindDeepChildComponent<Image>("Color", true);

            _btnFillMore = BindButton("Btn_FillMore", OnFillMoreBtn);
            PointerDownEventListener.Get(_btnFillMore.gameObject).AddListener(OnMouseDownFillMoreBtn);
            PointerUpEventListener.Get(_btnFillMore.gameObject).AddListener(OnMouseUpFillMoreBtn);
            _btnOutlineMore = BindButton("Btn_OutlineMore", OnOutlineMoreBtn);
            PointerDownEventListener.Get(_btnOutlineMore.gameObject).AddListener(OnMouseDownFillOutlineMoreBtn);
            PointerUpEventListener.Get(_btnOutlineMore.gameObject).AddListener(OnMouseUpFillOutlineMoreBtn);

            _btnUp = BindButton("ChangeStyle/StylePart/TurnPage/BtnUp", OnUpPage);
            _btnDown = BindButton("ChangeStyle/StylePart/TurnPage/BtnDown", OnDownPage);
            _btnMore = BindButton("ChangeStyle/StylePart/TurnPage/BtnMore", OnMorePage);

            // Style data is loaded into ShapeInfo before any page is shown. The swatches then show
            // the static defaults, which may carry choices made through an earlier instance.
            LoadStyleConfig();
            RrefreshImageColor(_fillColorImg, _defaultFillColor, _defaultNullFillColor);
            RrefreshImageColor(_outlineColorImg, _defaultOutlineColor, _defaultNullOutline);

            _textChangeShapeBtn = _btnChangeShape.transform.FindDeepChildComponent<Text>("Text", true);
            _textFillMore = _btnFillMore.transform.FindDeepChildComponent<Text>("Text", true);
            _textOutLineMore = _btnOutlineMore.transform.FindDeepChildComponent<Text>("Text", true);
        }


        /// <summary>
        /// Each enable starts from the first page, makes sure the slots exist and clears the
        /// pointer flags, so no earlier press suppresses the next click. It then refreshes the
        /// panel for the current selection.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            _showingPageIndex = 0;
            InitDefaultStyleGroup();

            _isMouseDownFillMore = false;
            _isMouseDownFillOutlineMore = false;
            _isMouseDownChangeShape = false;

            RefreshPanel();
        }

        protected override void OnDisable()
        {
            base.OnDisable();            
        }

        /// <summary>
        /// The two More buttons reuse the tip keys of their main Fill and Outline buttons.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            MouseHoverTip.AddMouseHoverTip(_btnChangeShape.gameObject, MultiLanguageDef.TIP_BtnShapeChange);
            MouseHoverTip.AddMouseHoverTip(_btnFill.gameObject, MultiLanguageDef.TIP_Btn_Fill);
            MouseHoverTip.AddMouseHoverTip(_btnFillMore.gameObject, MultiLanguageDef.TIP_Btn_Fill);
            MouseHoverTip.AddMouseHoverTip(_btnOutline.gameObject, MultiLanguageDef.TIP_Btn_Outline);
            MouseHoverTip.AddMouseHoverTip(_btnOutlineMore.gameObject, MultiLanguageDef.TIP_Btn_Outline);
        }


        #endregion




        #region 数据状态

        /// <summary>
        /// 刷新界面状态
        /// </summary>
        protected override void RefreshPanel()
        {
            ItemShape2D itemShape2D = GetCurrentItemShape();   
            if (itemShape2D != null)
            {
                List<ShapeStylePropertyData> listData = null;
                // Line-like shapes use the line style list and all other shapes use the rectangle
                // list. ShowPage and OnMorePage make the same choice.
                if (IsLineShape(itemShape2D.ItemDataShape2D.CurrentGroup, itemShape2D.ItemDataShape2D.CurrentShape))
                {
                    listData = ShapeInfo.Instance.ListStyleOfLine;
                }
                else
                {
                    listData = ShapeInfo.Instance.ListStyleOfRect;
                }

                // Looks for the shape's current style id in the list. If it is found at index 15,
                // the page becomes 15 / 7 = 2.
                int styleIndex = -1;
                for (int i = 0; i < listData.Count; i++)
                {
                    if (itemShape2D.ItemDataShape2D.shapeStyleId == listData[i].id)
                    {
                        styleIndex = i;
                        break;
                    }
                }
                if (styleIndex == -1)
                {
                    // When the id is not in the list, the current page is kept unless it lies past
                    // the end. For example, page 3 with 20 styles (3 pages, indices 0 to 2) falls
                    // back to page 0.
                    int maxPageIndex = listData.Count / PAGE_ITEM_COUNT;
                    if (listData.Count % PAGE_ITEM_COUNT > 0)
                        maxPageIndex++;
                    if (_showingPageIndex >= maxPageIndex && _showingPageIndex > 0)
                        _showingPageIndex = 0;
                }
                else
                {
                    _showingPageIndex = styleIndex / PAGE_ITEM_COUNT;
                }
            }
            // ShowPage also runs with nothing selected; in that case it keeps the list that was
            // shown last.
            ShowPage(_showingPageIndex);

            // ShowPage has just set the page-turn buttons for the current page. InteractableAll
            // would overwrite them, so their state is cached here and put back afterwards.
            bool cacheUp = _btnUp.interactable;
            bool cacheDown = _btnDown.interactable;
            InteractableAll(itemShape2D != null);
            _btnUp.interactable = cacheUp;
            _btnDown.interactable = cacheDown;

            if (itemShape2D != null)
            {
                // Shapes in the Line group keep their outline controls but lose shape change and
                // fill. Only the group is tested here, so a shape whose basic type alone is
                // line-like keeps these buttons.
                if (itemShape2D.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line)
                {
                    Interactable(_btnChangeShape, false);
                    Interactable(_btnFill, false);
                    Interactable(_btnFillMore, false);
                }
                else
                {
                    Interactable(_btnChangeShape, true);
                    Interactable(_btnFill, true);
                    Interactable(_btnFillMore, true);
                }
            }
        }
        /// <summary>
        /// Switches every control, including each style slot, on or off together. RefreshPanel then
        /// narrows this for the selected shape.
        /// </summary>
        protected override void InteractableAll(bool interactable)
        {
            base.InteractableAll(interactable);
            Interactable(_btnChangeShape, interactable);
            Interactable(_btnFill, interactable);
            Interactable(_btnOutline, interactable);
            Interactable(_btnFillMore, interactable);
            Interactable(_btnOutlineMore, interactable);
            Interactable(_btnUp, interactable);
            Interactable(_btnDown, interactable);
            Interactable(_btnMore, interactable);
            for (int i = 0; i < _listDefaultStyleItem.Count; i++)
            {
                _listDefaultStyleItem[i].Interactable(interactable);
            }
        }

        /// <summary>
        /// 初始化样式子项
        /// </summary>
        private void InitDefaultStyleGroup()
        {
            // Slots are built once and reused on later enables. ShowPage hides each slot or fills
            // it with data for the current page.
            if (_listDefaultStyleItem.Count == 0)
            {
                for (int i = 0; i < PAGE_ITEM_COUNT; i++)
                {
                    GameObject styleGo = UnityEngine.Object.Instantiate(_styleItemPrefab) as GameObject;
                    styleGo.SetActive(true);
                    styleGo.transform.SetParent(_defaultStyleGroup, false);
                    UIShapeStyleItem uiItem = styleGo.AddComponent<UIShapeStyleItem>();
                    // Clicking a slot commits its style, hovering previews it, and leaving cancels
                    // the preview.
                    uiItem.OnClickItem.AddListener(OnSetShape);
                    uiItem.onPreview = OnPreview;
                    uiItem.onCancelPreview = OnCancelPreview;
                    _listDefaultStyleItem.Add(uiItem);
                }
            }
        }

        /// <summary>
        /// 打开或关闭形状选择面板
        /// </summary>
        private void ClickChangeShapeBtn()
        {
            // If the press began while the geometry dialog was already open, the click does
            // nothing here. Otherwise the click toggles the dialog, closing it when it is showing
            // and opening it when it is not. The statistic below is sent on every click.
            if (!_isMouseDownChangeShape)
            {
                if (_changeShapeDlg != null && _changeShapeDlg.gameObject.activeSelf)
                {
                    UIManager.Instance.Close(_changeShapeDlg);
                }
                else
                {
                    OpenShapePanel();
                }
            }

            //统计
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseShapeType]);
        }
        private void OnMouseDownChangeShapeBtn(PointerEventData eventData)
        {
            // Records whether a DlgGeometryView existed at the moment of pressing, which is before
            // the click event fires.
            _isMouseDownChangeShape = UIManager.Instance.GetExistDlg<DlgGeometryView>() != null;
        }
        private void OnMouseUpChangeShapeBtn(PointerEventData eventData)
        {
            // The reset waits for the end of the frame. Unity raises the click after pointer-up in
            // the same frame, so the click handler still sees the flag.
            Task.CreateTask(WaitResetChangeShapeBtn(), true);
        }
        private IEnumerator WaitResetChangeShapeBtn()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownChangeShape = false;
        }

        /// <summary>
        /// 判断是否是线类型的图形
        /// </summary>
        private bool IsLineShape(ShapeTypeGroup group, ShapeBasicType type)
        {
            // True for the Line group or for any of six basic types. For example, a FreeCurve
            // counts as a line even outside that group.
            bool isLine = 
                   group == ShapeTypeGroup.Line 
                || type == ShapeBasicType.line 
                || type == ShapeBasicType.CurveLine 
                || type == ShapeBasicType.BrokenLine 
                || type == ShapeBasicType.Bend 
                || type == ShapeBasicType.SectionArrow
                || type == ShapeBasicType.FreeCurve;
            return isLine;
        }

        /// <summary>
        /// 获取当前选择的形状
        /// </summary>
        private ItemShape2D GetCurrentItemShape()
        {
            // With exactly one selected item, that item is returned if it is an ItemShape2D. With
            // several, only the last one is considered, so [text, shape] gives the shape and
            // [shape, text] gives null. A null or empty list gives null.
            ItemSelection itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
            List<BaseInstance> list = itemSelection.GetSelectedItems();
            if (list != null && list.Count == 1)
            {
                return list[0] as ItemShape2D;
            }
            else if (list != null && list.Count > 0)
            {
                if (list[list.Count - 1] is ItemShape2D)
                {
                    return list[list.Count - 1] as ItemShape2D;
                }
            }
            return null;
        }

        /// <summary>
        /// 设置预置形状样式
        /// </summary>
        private void OnSetShape(ShapeStylePropertyData style)
        {
            // Commits a preset style. The undo record starts before the property change and ends
            // after it, and SetShapeData is told to record the change.
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                //开始操作记录
                SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);
                //设置形状属性
                SetShapeData(shape, style, true);
                OnEndChangeShape(shape, undoRedo);
            }

            //统计
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseShapeThemeType]);
        }
        private void OnPreview(ShapeItemDataBase itemData)
        {
            // Applies the hovered style without recording it. An item that is not a
            // ShapeStylePropertyData becomes null through the as cast, and SetShapeData then
            // changes nothing.
            SetShapeData(GetCurrentItemShape(), itemData as ShapeStylePropertyData, false);
        }
        private void OnCancelPreview(ShapeItemDataBase itemData)
        {
            OnCancelPropertyPreview();
        }
        /// <summary>
        /// Puts back the whole property snapshot from _recordInfo with style id -1, undoing any
        /// hover preview. It does nothing before the first snapshot exists.
        /// </summary>
        private void OnCancelPropertyPreview()
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null && _recordInfo.shapeProperty != null)
            {
                shape.OnUpdateProperty(_recordInfo.shapeProperty, -1, false);
            }
        }
        private void OnCancelSvgFilePreview()
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null && _recordInfo.shapeProperty != null)
            {
                shape.OnUpdateSvgFile(_recordInfo.svgContent, _recordInfo.shapeType, false, false);
            }
        }
        private void SetShapeData(ItemShape2D itemShape2D, ShapeStylePropertyData style, bool recordChange)
        {
            if (style != null)
            {
                // The shape argument is replaced by the current selection, so callers may pass
                // null. With nothing selected, nothing changes.
                itemShape2D = GetCurrentItemShape();
                if (itemShape2D == null)
                {
                    return;
                }
                Shape2DProperty oldProperty = itemShape2D.CurrentType.Property;
                // Works on a clone so that the live property is replaced only through
                // OnUpdateProperty. A null clone aborts the change.
                Shape2DProperty newProperty = oldProperty.Clone();
                if (newProperty == null)
                {
                    return;
                }
                // Line styles set only the outline fields, and turn fill off when the clone
                // carries fill data. Other styles set fill colour and opacity plus the same
                // outline fields. outlineType serves both as the dash table id and as the
                // DashedLineType value.
                if (style.isLine)
                {                    
                    newProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.HaveLine;                    
                    newProperty.LineStyleProperty.LineData.Width = style.outlineWidth;
                    newProperty.LineStyleProperty.LineData.Opacity = style.outlineOpacity;
                    newProperty.LineStyleProperty.LineData.Color = new SVGColor(style.outlineColor);
                    newProperty.LineStyleProperty.LineData.DashedArray = GetDashArray(style.outlineType);
                    newProperty.LineStyleProperty.LineData.DashedType = (DashedLineType)style.outlineType;
                    if (newProperty.FillProperty != null && newProperty.FillProperty.FillData != null)
                    {
                        newProperty.FillProperty.FillData.FillType = FillType.None;
                    }
                }
                else
                {
                    newProperty.FillProperty.FillData.FillType = FillType.Color;
                    newProperty.FillProperty.FillData.SvgColor = new SVGColor(style.fillColor);
                    newProperty.FillProperty.FillData.Opacity = style.fillOpacity;
                    newProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.HaveLine;                    
                    newProperty.LineStyleProperty.LineData.Width = style.outlineWidth;
                    newProperty.LineStyleProperty.LineData.Opacity = style.outlineOpacity;
                    newProperty.LineStyleProperty.LineData.Color = new SVGColor(style.outlineColor);
                    newProperty.LineStyleProperty.LineData.DashedArray = GetDashArray(style.outlineType);
                    newProperty.LineStyleProperty.LineData.DashedType = (DashedLineType)style.outlineType;
                }
                // Passes the style id here, where every other edit in this class passes -1.
                itemShape2D.OnUpdateProperty(newProperty, style.id, recordChange);
            }
        }
        /// <summary>
        /// Linear search of the dashed-line table by id. An id with no entry gives a null dash
        /// array.
        /// </summary>
        private float[] GetDashArray(int id)
        {
            foreach (DashedLineData data in ShapeInfo.Instance.ListDashedLineData)
            {
                if (data.id == id)
                {
                    return data.DashedArray;
                }
            }
            return null;
        }

        /// <summary>
        /// 打开形状选择面板
        /// </summary>
        private void OpenShapePanel()
        {
            // Falls back to rectangle as the current type when nothing is selected. The dialog is
            // anchored to the change-shape button and reports back through OnShapeStateChange.
            ShapeBasicType curShapeType = ShapeBasicType.rectangle;
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                curShapeType = shape.ItemDataShape2D.CurrentShape;
            }
            RectTransform refcorner = _btnChangeShape.GetComponent<RectTransform>();
            DlgGeometryView.OpenShapeViewPanel(refcorner, false, curShapeType, OnShapeStateChange);
        }

     
        private void OnShapeStateChange(Shape shape, DlgGeometryView.State state)
        {
            // The Cancel and Preview states leave the shape as it is; only Set swaps the SVG
            // content and basic type.
            if (state == DlgGeometryView.State.Cancel
             || state == DlgGeometryView.State.CancelAndClosePanel)
            {
            }
            else if (state == DlgGeometryView.State.Preview)
            {
            }
            else if (state == DlgGeometryView.State.Set)
            {
                ProfilerLog.StartRecord("形状-修改形状类型");

                ItemShape2D itemShape = GetCurrentItemShape();
                if (itemShape != null)
                {
                    //开始操作记录
                    SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(itemShape, true);
                    // This is the only caller that starts the undo record with svgChange true,
                    // because this edit replaces the SVG rather than a property.
                    itemShape.OnUpdateSvgFile(shape.SvgContent, shape.ShapeType, false, false);
                    OnEndChangeShape(itemShape, undoRedo);
                }

                ProfilerLog.EndRecord();
            }
        }

    
        /// <summary>
        /// 加载配置
        /// </summary>
        private void LoadStyleConfig()
        {
            // Fills the ShapeInfo style lists that RefreshPanel, ShowPage and OnMorePage read.
            ShapeInfo.Instance.GetShapeStylePropertyData();
        }

        /// <summary>
        /// 切换填充
        /// </summary>
        private void OnFillBtn()
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                // When the remembered default is no fill, the button removes fill. If the shape
                // already has none, it skips the undo record entirely. Otherwise it applies the
                // remembered colour with FillType.Color and leaves opacity as the shape had it.
                if (_defaultNullFillColor)
                {
                    if (shape.CurrentType.Property.FillProperty.FillData.FillType != FillType.None)
                    {
                        //开始操作记录
                        SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);

                        Shape2DProperty cloneProperty = shape.CurrentType.Property.Clone();
                        cloneProperty.FillProperty.FillData.FillType = FillType.None;
                        //设置属性到形状
                        shape.OnUpdateProperty(cloneProperty, -1);

                        OnEndChangeShape(shape, undoRedo);
                    }
                }
                else
                {
                    //开始操作记录
                    SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);

                    Shape2DProperty cloneProperty = shape.CurrentType.Property.Clone();
                    cloneProperty.FillProperty.FillData.FillType = FillType.Color;
                    cloneProperty.FillProperty.FillData.SvgColor = new SVGColor(_defaultFillColor);
                    //设置属性到形状
                    shape.OnUpdateProperty(cloneProperty, -1);

                    OnEndChangeShape(shape, undoRedo);
                }               
            }
        }

        /// <summary>
        /// 打开其他填充颜色
        /// </summary>
        private void OnFillMoreBtn()
        {
            // Skipped when this press started with the fill colour dialog already open.
            if (!_isMouseDownFillMore)
            {
                Color32 curColor = _defaultFillColor;
                Color32 defaultColor = _defaultFillColor;
                ItemShape2D shape = GetCurrentItemShape();
                if (shape != null && shape.CurrentType.Property.FillProperty != null)
                {
                    // The current colour is the shape's fill colour with alpha rebuilt from
                    // opacity. For example, opacity 0.5 gives (byte)127.5 = 127.
                    curColor = shape.CurrentType.Property.FillProperty.FillData.SvgColor.color;
                    curColor.a = (byte)(shape.CurrentType.Property.FillProperty.FillData.Opacity * 255);
                    // A shape without fill gets a fixed constant colour, with the current alpha,
                    // as the dialog default instead of its own colour.
                    if (shape.CurrentType.Property.FillProperty.FillData.FillType == FillType.None)
                    {
                        defaultColor = new Color32(1, 2, 3, curColor.a);
                    }
                    else
                    {
                        defaultColor = curColor;
                    }
                }

                // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
                // order. corners[0] therefore anchors the dialog at the button's bottom-left,
                // converted to screen space through the UI camera.
                Vector3[] corners = new Vector3[4];
                (_btnFillMore.transform as RectTransform).GetWorldCorners(corners);
                Vector2 pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
               DlgColorEdit.ShowColorEditPanel(pos, CollectFillColorEditResources(), curColor, defaultColor, OnSetFill);
                // Set after opening so that OnMouseDownFillMoreBtn can tell this dialog from one
                // opened by the outline button.
                _showColorEditType = ShowColodEditType.FillMore;
            }
        }
        /// <summary>
        /// 设置颜色回调
        /// </summary>
        private void OnSetFill(DlgColorEdit.State state, EditColorInfo info)
        {
            // Cancel reverts only the fill fields, Preview applies the colour without recording,
            // and Set commits it.
            if (state == DlgColorEdit.State.Cancel || state == DlgColorEdit.State.CancelAndClosePanel)
            {
                CancelFillPreview();
            }
            else if (state == DlgColorEdit.State.Preview)
            {
                SetFillColor(GetCurrentItemShape(),info, false);
            }
            else if(state == DlgColorEdit.State.Set)
            {
                ProfilerLog.StartRecord("形状-设置形状填充颜色");
                // The preview is reverted before the undo record starts, so the record's starting
                // state is the shape as it was before any preview.
                CancelFillPreview();
                ItemShape2D shape = GetCurrentItemShape();
                if (shape != null)
                {
                    //开始操作记录
                    SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);
                    SetFillColor(shape, info, true);
                    // The chosen colour becomes the Fill button's new default, the no-fill flag is
                    // cleared, and the swatch is redrawn.
                    _defaultFillColor = info.infoValue;
                    _defaultNullFillColor = false;
                    RrefreshImageColor(_fillColorImg, _defaultFillColor, _defaultNullFillColor);
                    OnEndChangeShape(shape, undoRedo);

                    // Plain colours are reported with their value; any other info type is reported
                    // as an opacity change.
                    if(info.infoType == CommonColorInfoType.Color)
                    {
                        Dictionary<string, string> eventMap = new Dictionary<string, string>();
                        eventMap.Add("ColorType", info.infoValue.ToString());
                        StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseFillColor], eventMap);
                    }
                    else
                    {
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_FillOut_ReviseOpacityType]);
                    }
                    
                }
                ProfilerLog.EndRecord();
            }
        }
        private void SetFillColor(ItemShape2D itemShape2D,EditColorInfo info, bool recordChange)
        {
            if (itemShape2D != null)
            {
                Shape2DProperty cloneProperty = itemShape2D.CurrentType.Property.Clone();
                if (cloneProperty.FillProperty.FillData.FillType == FillType.None)
                {
                    cloneProperty.FillProperty.FillData.FillType = FillType.Color;
                }
                // Splits the picked alpha out into Opacity and stores the colour itself as opaque.
                // For example, alpha 128 gives colour alpha 255 and opacity 128 / 255, about
                // 0.502. A shape with no fill is switched to colour fill first.
                byte alpha = info.infoValue.a;
                info.infoValue.a = 255;
                cloneProperty.FillProperty.FillData.SvgColor = new SVGColor(info.infoValue);
                cloneProperty.FillProperty.FillData.Opacity = alpha / 255f;
                itemShape2D.OnUpdateProperty(cloneProperty, -1, recordChange);
            }
        }
        private void CancelFillPreview()
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                // Copies only fill type, colour and opacity back from the snapshot onto a clone of
                // the current property, so other fields keep their current values.
                Shape2DProperty curProperty = shape.CurrentType.Property.Clone();
                curProperty.FillProperty.FillData.FillType = _recordInfo.shapeProperty.FillProperty.FillData.FillType;
                curProperty.FillProperty.FillData.SvgColor = _recordInfo.shapeProperty.FillProperty.FillData.SvgColor;
                curProperty.FillProperty.FillData.Opacity = _recordInfo.shapeProperty.FillProperty.FillData.Opacity;
                shape.OnUpdateProperty(curProperty, -1, false);
            }
        }
        private List<ColorItemResources> CollectFillColorEditResources()
        {
            List<ColorItemResources> list = new List<ColorItemResources>();
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                Sprite spNullFill = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/colorediticon.ab"), "icon_none_fill");
                // The no-fill entry is offered only when the shape currently has fill; otherwise
                // the list stays empty. The sprite is instantiated so that the entry holds its own
                // copy.
                if (shape.CurrentType.Property.FillProperty.FillData.FillType != FillType.None)
                {
                    list.Add(new ColorItemResources()
                    {
                        content = "无填充颜色",
                        MultiLanguageKey = "No_Color_Fill",
                        normalIcon = UnityEngine.Object.Instantiate(spNullFill),
                        showSplitLine = false,
                        haveExtendPanel = false,
                        ancorPrev = true,
                        interactable = true,
                        onMouseEnter = OnEnterNoneFill,
                        onMouseExit = OnExitNoneFill,
                        onMouseClick = OnClickNoneFill
                    });
                }
            }
            return list;
        }
        private void OnClickNoneFill()
        {
            ProfilerLog.StartRecord("形状-无颜色填充");
            // Reverts the hover preview, then commits fill type None inside an undo record. It
            // also sets the no-fill flag, so from then on the plain Fill button removes fill. The
            // swatch turns transparent.
            OnCancelPropertyPreview();
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                //开始操作记录
                SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);
                _defaultNullFillColor = true;
                Shape2DProperty cloneProperty = shape.CurrentType.Property.Clone();
                cloneProperty.FillProperty.FillData.FillType = FillType.None;

                //设置属性到形状
                shape.OnUpdateProperty(cloneProperty, -1);

                OnEndChangeShape(shape, undoRedo);
                RrefreshImageColor(_fillColorImg, _defaultFillColor, _defaultNullFillColor);
            }
            ProfilerLog.EndRecord();
        }
        /// <summary>
        /// Unrecorded preview of no fill. It returns null because this entry opens no side panel.
        /// </summary>
        private DlgBase OnEnterNoneFill(Vector2 anchorPosition)
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                Shape2DProperty curProperty = shape.CurrentType.Property.Clone();
                curProperty.FillProperty.FillData.FillType = FillType.None;
                shape.OnUpdateProperty(curProperty, -1, false);
            }
            return null;
        }
        /// <summary>
        /// Leaving the entry reverts to the snapshot.
        /// </summary>
        private void OnExitNoneFill()
        {
            OnCancelPropertyPreview();
        }

        /// <summary>
        /// mouse down or mouse up change btn state
        /// </summary>
        /// <param name="eventData"></param>
        private void OnMouseDownFillMoreBtn(PointerEventData eventData)
        {
            // True only if a colour dialog exists and this button was the one that opened it.
            _isMouseDownFillMore = UIManager.Instance.GetExistDlg<DlgColorEdit>() != null && _showColorEditType == ShowColodEditType.FillMore;
        }
        private void OnMouseUpFillMoreBtn(PointerEventData eventData)
        {
            // The reset is deferred to the end of the frame, so the click that follows pointer-up
            // still sees the flag.
            Task.CreateTask(WaitResetMouseDownFillMore(), true);
        }
        private IEnumerator WaitResetMouseDownFillMore()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownFillMore = false;
        }

        /// <summary>
        /// 形状轮廓操作
        /// </summary>
        private void OnOutlineBtn()
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                // Mirrors OnFillBtn for the outline. With the no-outline default it removes an
                // outline that is present; otherwise it turns the outline on with the remembered
                // colour. Width, dash and opacity stay as they were.
                if (_defaultNullOutline)
                {
                    if (shape.CurrentType.Property.LineStyleProperty.LineData.PropertyLineType != PropertyLineType.NoLine)
                    {
                        //开始操作记录
                        SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);

                        Shape2DProperty cloneProperty = shape.CurrentType.Property.Clone();
                        cloneProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.NoLine;
                        //设置属性到形状
                        shape.OnUpdateProperty(cloneProperty, -1);

                        OnEndChangeShape(shape, undoRedo);
                    }
                }
                else
                {
                    //开始操作记录
                    SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);

                    Shape2DProperty cloneProperty = shape.CurrentType.Property.Clone();
                    cloneProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.HaveLine;
                    cloneProperty.LineStyleProperty.LineData.Color = new SVGColor(_defaultOutlineColor);
                    //设置属性到形状
                    shape.OnUpdateProperty(cloneProperty, -1);

                    OnEndChangeShape(shape, undoRedo);
                }
            }
        }
        private void OnOutlineMoreBtn()
        {
            // Skipped when this press began with the outline colour dialog open. The colour shown
            // is the line colour with alpha taken from line opacity.
            if (!_isMouseDownFillOutlineMore)
            {
                Color32 curColor = _defaultOutlineColor;
                Color32 defaultColor = _defaultOutlineColor;
                ItemShape2D shape = GetCurrentItemShape();
                if (shape != null)
                {
                    curColor = shape.CurrentType.Property.LineStyleProperty.LineData.Color.color;
                    curColor.a = (byte)(shape.CurrentType.Property.LineStyleProperty.LineData.Opacity * 255);
                    if (shape.CurrentType.Property.LineStyleProperty.LineData.PropertyLineType == PropertyLineType.NoLine)
                    {
                        // With no outline, the dialog default is a fixed constant with full alpha,
                        // whereas the fill case keeps the current alpha.
                        defaultColor = new Color32(1, 2, 3, 255);
                    }
                    else
                    {
                        defaultColor = curColor;
                    }
                }

                Vector3[] corners = new Vector3[4];
                (_btnOutlineMore.transform as RectTransform).GetWorldCorners(corners);
                Vector2 pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
               DlgColorEdit.ShowColorEditPanel(pos, CollectFillOutlineColorEditResources(), curColor, defaultColor, OnSetFillOutline);
                // Marks the dialog as opened by the outline button, for
                // OnMouseDownFillOutlineMoreBtn.
                _showColorEditType = ShowColodEditType.FillOutlineMore;
            }
        }
        private void OnSetFillOutline(DlgColorEdit.State state, EditColorInfo info)
        {
            // Same three-state flow as OnSetFill, applied to the line colour. A committed colour
            // becomes the Outline button's default.
            if (state == DlgColorEdit.State.Cancel || state == DlgColorEdit.State.CancelAndClosePanel)
            {
                CancelFillOutlinePreview();
            }
            else if (state == DlgColorEdit.State.Preview)
            {
                SetFillOutlineColor(GetCurrentItemShape(),info, false);
            }
            else if(state == DlgColorEdit.State.Set)
            {
                ProfilerLog.StartRecord("形状-设置轮廓颜色");
                // The preview is reverted before the undo record starts, so the record begins from
                // the pre-preview state.
                CancelFillOutlinePreview();
                ItemShape2D shape = GetCurrentItemShape();
                if (shape != null)
                {
                    //开始操作记录
                    SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);
                    SetFillOutlineColor(shape, info, true);
                    _defaultOutlineColor = info.infoValue;
                    _defaultNullOutline = false;
                    RrefreshImageColor(_outlineColorImg, _defaultOutlineColor, _defaultNullOutline);
                    OnEndChangeShape(shape, undoRedo);

                    // Plain colours are reported with their value; other info types are reported
                    // as a line opacity change.
                    if(info.infoType == CommonColorInfoType.Color)
                    {
                        Dictionary<string, string> eventMap = new Dictionary<string, string>();
                        eventMap.Add("ColorType", info.infoValue.ToString());
                        StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseShapeColor], eventMap);
                    }
                    else
                    {
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_FillLine_ReviseOpacityType]);
                    }
                    
                }
                ProfilerLog.EndRecord();
            }
        }
        private void SetFillOutlineColor(ItemShape2D itemShape2D, EditColorInfo info, bool recordChange)
        {
            if (itemShape2D != null)
            {
                Shape2DProperty cloneProperty = itemShape2D.CurrentType.Property.Clone();
                // A hidden outline is turned on before it is coloured. As in SetFillColor, alpha
                // goes to Opacity and the stored colour is opaque.
                if (cloneProperty.LineStyleProperty.LineData.PropertyLineType == PropertyLineType.NoLine)
                {
                    cloneProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.HaveLine;
                }
                byte alpha = info.infoValue.a;
                info.infoValue.a = 255;
                cloneProperty.LineStyleProperty.LineData.Color = new SVGColor(info.infoValue);
                cloneProperty.LineStyleProperty.LineData.Opacity = alpha / 255f;
                itemShape2D.OnUpdateProperty(cloneProperty, -1, recordChange);
            }
        }
        private void CancelFillOutlinePreview()
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                // Restores only line type, colour and opacity from the snapshot; width, dash and
                // arrows keep their current values.
                Shape2DProperty curProperty = shape.CurrentType.Property.Clone();
                curProperty.LineStyleProperty.LineData.PropertyLineType = _recordInfo.shapeProperty.LineStyleProperty.LineData.PropertyLineType;
                curProperty.LineStyleProperty.LineData.Color = _recordInfo.shapeProperty.LineStyleProperty.LineData.Color;
                curProperty.LineStyleProperty.LineData.Opacity = _recordInfo.shapeProperty.LineStyleProperty.LineData.Opacity;
                shape.OnUpdateProperty(curProperty, -1, false);
            }
        }
        private List<ColorItemResources> CollectFillOutlineColorEditResources()
        {
            List<ColorItemResources> list = new List<ColorItemResources>();
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                // Five sprites are requested by name and then read by position 0 to 4, in the
                // order they were added here. If none loaded, no entries are offered.
                List<string> icons = new List<string>();
                icons.Add("icon_none_fill");
                icons.Add("icon_line_type");
                icons.Add("icon_line_width");
                icons.Add("icon_arrow");
                icons.Add("icon_arrow_dis");
                List<Sprite> spList = new List<Sprite>();
                LoadAssetsByAssetBundle.Instance.LoadAssetListAndAutoUnload<Sprite>(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/colorediticon.ab"), icons, ref spList);
                if (spList.Count > 0)
                {
                    // The no-outline entry appears only while the shape has an outline.
                    if (shape.CurrentType.Property.LineStyleProperty.LineData.PropertyLineType != PropertyLineType.NoLine)
                    {
                        list.Add(new ColorItemResources()
                        {
                            content = "无填充颜色",
                            MultiLanguageKey = "No_Color_Fill",
                            normalIcon = UnityEngine.Object.Instantiate(spList[0]),
                            showSplitLine = false,
                            haveExtendPanel = false,
                            ancorPrev = true,
                            interactable = true,
                            onMouseEnter = OnEnterNoneFillOutline,
                            onMouseExit = OnExitNoneFillOutline,
                            onMouseClick = OnClickNoneFillOutline
                        });
                    }

                           

                    // The line type, width and arrow entries open side panels on hover through
                    // onMouseEnter, and have no click or exit action.
                    list.Add(new ColorItemResources()
                    {
                        content = "线段类型",
                        MultiLanguageKey = "ShapeExpandPart_LineType",
                        normalIcon = UnityEngine.Object.Instantiate(spList[1]),
                        showSplitLine = false,
                        haveExtendPanel = true,
                        ancorPrev = false,
                        interactable = true,
                        onMouseEnter = OnShowFillOutlineLineType,
                        onMouseExit = null,
                        onMouseClick = null
                    });
                    list.Add(new ColorItemResources()
                    {
                        content = "线宽",
                        MultiLanguageKey = "ShapeExpandPart_LineWidth",
                        normalIcon = UnityEngine.Object.Instantiate(spList[2]),
                        showSplitLine = false,
                        haveExtendPanel = true,
                        ancorPrev = false,
                        interactable = true,
                        onMouseEnter = OnShowFillOutlineLineWidth,
                        onMouseExit = null,
                        onMouseClick = null
                    });
                    // The arrow entry is interactable only for shapes in the Line group, and
                    // carries a separate disabled icon for the other case.
                    list.Add(new ColorItemResources()
                    {
                        content = "箭头样式",
                        MultiLanguageKey = "ShapeExpandPart_RowStyle",
                        normalIcon = UnityEngine.Object.Instantiate(spList[3]),
                        disableIcon = UnityEngine.Object.Instantiate(spList[4]),
                        showSplitLine = false,
                        haveExtendPanel = true,
                        ancorPrev = false,
                        interactable = shape.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line,
                        onMouseEnter = OnShowFillOutlineArrow,
                        onMouseExit = null,
                        onMouseClick = null
                    });
                }
               
            }
            return list;
        }
        private void OnClickNoneFillOutline()
        {
            // Reverts the preview, then commits NoLine under an undo record. It also sets the
            // no-outline flag, so from then on the Outline button removes outlines. The outline
            // swatch turns transparent.
            ProfilerLog.StartRecord("形状-无形状轮廓");
            OnCancelPropertyPreview();
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                //开始操作记录
                SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);
                _defaultNullOutline = true;
                Shape2DProperty cloneProperty = shape.CurrentType.Property.Clone();
                cloneProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.NoLine;

                //设置属性到形状
                shape.OnUpdateProperty(cloneProperty, -1);

                OnEndChangeShape(shape, undoRedo);
                RrefreshImageColor(_outlineColorImg, _defaultOutlineColor, _defaultNullOutline);
            }
            ProfilerLog.EndRecord();
        }
        /// <summary>
        /// Unrecorded preview of no outline. It opens no panel, so it returns null.
        /// </summary>
        private DlgBase OnEnterNoneFillOutline(Vector2 anchorPosition)
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                Shape2DProperty curProperty = shape.CurrentType.Property.Clone();
                curProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.NoLine;
                shape.OnUpdateProperty(curProperty, -1, false);
            }
            return null;
        }
        private void OnExitNoneFillOutline()
        {
            OnCancelPropertyPreview();
        }


        /// <summary>
        /// Opens the dash-type panel at the given anchor and preselects the table entry whose id
        /// matches the shape's DashedType. It wires hover preview, hover cancel and click commit,
        /// then returns the panel to the caller.
        /// </summary>
        private DlgBase OnShowFillOutlineLineType(Vector2 anchorPos)
        {
            DlgLineType ft = UIManager.Instance.Open<DlgLineType>();
            ft.SetPos(anchorPos);
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                Shape2DProperty curShape = shape.CurrentType.Property;
                List<DashedLineData> listData = ShapeInfo.Instance.ListDashedLineData;
                for (int i = 0; i < listData.Count; i++)
                {
                    if ((int)curShape.LineStyleProperty.LineData.DashedType == listData[i].id)
                    {
                        ft.SetDefault(listData[i]);
                        break;
                    }
                }
            }
            ft.onBtnEnterEvent.AddListener(OnEnterFillOutlineLineType);
            ft.onBtnExitEvent.AddListener(OnExitFillOutlineLineType);
            ft.onBtnClickEvent.AddListener(OnClickFileOutlineLineType);
            return ft;
        }
        /// <summary>
        /// Hovering a dash entry previews it on the current selection without recording.
        /// </summary>
        public void OnEnterFillOutlineLineType(DashedLineData data)
        {
            SetLineType(GetCurrentItemShape(),data);
        }
        /// <summary>
        /// Leaving the entry reverts to the snapshot.
        /// </summary>
        public void OnExitFillOutlineLineType(DashedLineData data)
        {
            OnCancelPropertyPreview();
        }
        public void OnClickFileOutlineLineType(DashedLineData data)
        {
            // Reverts any preview before starting the undo record, then applies the dash type
            // inside it.
            ProfilerLog.StartRecord("形状-轮廓线类型");
            OnCancelPropertyPreview();
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                //开始操作记录
                SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);
                SetLineType(shape, data);
                OnEndChangeShape(shape, undoRedo);
            }
            ProfilerLog.EndRecord();
        }
        private void SetLineType(ItemShape2D itemShape2D, DashedLineData data)
        {
            if (itemShape2D != null)
            {
                Shape2DProperty cloneProperty = itemShape2D.CurrentType.Property.Clone();
                // Turning a hidden outline on also gives it a black colour and width 1, so the
                // chosen dash becomes visible. SetLineType never records by itself; committing
                // relies on the undo bracket in the click handler.
                if (cloneProperty.LineStyleProperty.LineData.PropertyLineType == PropertyLineType.NoLine)
                {
                    cloneProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.HaveLine;
                    cloneProperty.LineStyleProperty.LineData.Color = new SVGColor("#000000");
                    cloneProperty.LineStyleProperty.LineData.Width = 1;
                }
                cloneProperty.LineStyleProperty.LineData.DashedType = (DashedLineType)data.id;
                cloneProperty.LineStyleProperty.LineData.DashedArray = data.DashedArray;
                itemShape2D.OnUpdateProperty(cloneProperty, -1, false);
            }
        }


        /// <summary>
        /// Opens the width panel preselected with the current width, and wires preview, cancel and
        /// commit the same way as the dash-type panel.
        /// </summary>
        private DlgBase OnShowFillOutlineLineWidth(Vector2 anchorPos)
        {
            DlgLineWidth fw = UIManager.Instance.Open<DlgLineWidth>();
            fw.SetPos(anchorPos);
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                fw.SetDefault(shape.CurrentType.Property.LineStyleProperty.LineData.Width);
            }
            fw.onBtnEnterEvent.AddListener(OnEnterFillOutlineLineWidth);
            fw.onBtnExitEvent.AddListener(OnExitFillOutlineLineWidth);
            fw.onBtnClickEvent.AddListener(OnClickFillOutlineLineWidth);
            return fw;
        }
        public void OnEnterFillOutlineLineWidth(float width)
        {
            // Hovering a width previews it without recording.
            SetLineWidth(GetCurrentItemShape(), width);
        }
        public void OnExitFillOutlineLineWidth(float width)
        {
            OnCancelPropertyPreview();
        }
        public void OnClickFillOutlineLineWidth(float width)
        {
            // Reverts any preview, then applies the width inside an undo record.
            ProfilerLog.StartRecord("形状-轮廓线线宽");
            OnCancelPropertyPreview();
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                //开始操作记录
                SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);
                SetLineWidth(shape, width);
                OnEndChangeShape(shape, undoRedo);
            }
            ProfilerLog.EndRecord();
        }
        private void SetLineWidth(ItemShape2D itemShape2D, float width)
        {
            if (itemShape2D != null)
            {
                Shape2DProperty cloneProperty = itemShape2D.CurrentType.Property.Clone();
                // A hidden outline is switched on as a solid black line so that the new width
                // shows.
                if (cloneProperty.LineStyleProperty.LineData.PropertyLineType == PropertyLineType.NoLine)
                {
                    cloneProperty.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.HaveLine;
                    cloneProperty.LineStyleProperty.LineData.DashedType = DashedLineType.Solid;
                    cloneProperty.LineStyleProperty.LineData.Color = new SVGColor("#000000");
                }
                cloneProperty.LineStyleProperty.LineData.Width = width;
                itemShape2D.OnUpdateProperty(cloneProperty, -1, false);
            }
        }


        /// <summary>
        /// Opens the arrow panel with the current front and back arrow types, read from a clone,
        /// and wires the same three callbacks.
        /// </summary>
        private DlgBase OnShowFillOutlineArrow(Vector2 anchorPos)
        {
            DlgArrowStyle ft = UIManager.Instance.Open<DlgArrowStyle>();
            ft.SetAnchorPosition(anchorPos);
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                Shape2DProperty curShape = shape.CurrentType.Property.Clone();
                ft.SetDefaultArrowType(curShape.LineStyleProperty.LineData._arrowTypeOfFront, curShape.LineStyleProperty.LineData._arrowTypeOfBack);
            }
            ft.onMouseEnter.AddListener(OnEnterFillOutlineArrowType);
            ft.onMouseExit.AddListener(OnExitFillOutlineArrowType);
            ft.onMouseClick.AddListener(OnClickFillOutlineArrowType);
            return ft;
        }
        public void OnEnterFillOutlineArrowType(ShapeArrowType front, ShapeArrowType back)
        {
            // Hovering an arrow pair previews it without recording.
            SetArrowType(GetCurrentItemShape(), front, back);
        }
        public void OnExitFillOutlineArrowType(ShapeArrowType front, ShapeArrowType back)
        {
            OnCancelPropertyPreview();
        }
        public void OnClickFillOutlineArrowType(ShapeArrowType front, ShapeArrowType back)
        {
            // Reverts any preview, then applies both arrow ends inside an undo record.
            ProfilerLog.StartRecord("形状-箭头样式");
            OnCancelPropertyPreview();
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                //开始操作记录
                SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = OnStartChangeShape(shape, false);
                SetArrowType(shape, front, back);
                OnEndChangeShape(shape, undoRedo);
            }
            ProfilerLog.EndRecord();
        }
        private void SetArrowType(ItemShape2D itemShape2D, ShapeArrowType front, ShapeArrowType back)
        {
            if (itemShape2D != null)
            {
                // Sets both ends together from the panel's pair without recording; the click
                // handler supplies the undo bracket.
                Shape2DProperty cloneProperty = itemShape2D.CurrentType.Property.Clone();                
                cloneProperty.LineStyleProperty.LineData._arrowTypeOfFront = front;
                cloneProperty.LineStyleProperty.LineData._arrowTypeOfBack = back;
                itemShape2D.OnUpdateProperty(cloneProperty, -1, false);
            }
        }



        private void OnMouseDownFillOutlineMoreBtn(PointerEventData eventData)
        {
            // True only if a colour dialog exists and the outline button was the one that opened
            // it.
            _isMouseDownFillOutlineMore = UIManager.Instance.GetExistDlg<DlgColorEdit>() != null && _showColorEditType == ShowColodEditType.FillOutlineMore;
        }
        private void OnMouseUpFillOutlineMoreBtn(PointerEventData eventData)
        {
            // The reset is deferred to the end of the frame so the following click still sees the
            // flag.
            Task.CreateTask(WaitResetMouseDownFillOutlineMore(), true);
        }
        private IEnumerator WaitResetMouseDownFillOutlineMore()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownFillOutlineMore = false;
        }


        /// <summary>
        /// Draws a swatch. The no-fill case shows Color.clear; otherwise alpha is forced to 255 so
        /// the swatch shows the colour at full strength. Color32 is a struct, so the caller's value
        /// keeps its own alpha.
        /// </summary>
        private void RrefreshImageColor(Image img, Color32 color, bool nullFill)
        {
            if (nullFill)
            {
                img.color = Color.clear;
            }
            else
            {
                color.a = 255;
                img.color = color;
            }
        }

        /// <summary>
        /// Captures a cloned property plus the SVG and basic type into _recordInfo. With a null
        /// shape, the previous snapshot stays.
        /// </summary>
        private void RecordShapePreview(ItemShape2D itemShape2D)
        {
            if (itemShape2D != null)
            {
                _recordInfo = new RecordShapeInfo()
                {
                    shapeProperty = itemShape2D.CurrentType.Property.Clone(),
                    svgContent = itemShape2D.ItemDataShape2D.SvgDoc,
                    shapeType = itemShape2D.ItemDataShape2D.CurrentShape
                };
            }
        }

        /// <summary>
        /// Starts an undo record before a change. Only the shape-type swap passes svgChange as
        /// true. It returns null for a null shape, which OnEndChangeShape tolerates.
        /// </summary>
        private SylaTec.UndoRedoOperations.UndoRedoItemShape2D OnStartChangeShape(ItemShape2D itmeShape2D,bool svgChange)
        {
            SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo = null;
            if (itmeShape2D != null)
            {
                undoRedo = new SylaTec.UndoRedoOperations.UndoRedoItemShape2D();
                undoRedo.StartRecord(itmeShape2D, svgChange);
            }

            return undoRedo;
        }
        private void OnEndChangeShape(ItemShape2D itmeShape2D,SylaTec.UndoRedoOperations.UndoRedoItemShape2D undoRedo)
        {
            // Refreshing and re-snapshotting come first, so later previews revert to the committed
            // state. The undo record is closed after that, and is pushed together with a page
            // snapshot only when IsVaild reports it valid.
            RefreshPanel();
            RecordShapePreview(itmeShape2D);
            if (undoRedo != null)
            {
                //结束操作记录，并增加撤销操作
                undoRedo.EndRecord(itmeShape2D);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                    OnSanpshot();
                }
            }
        }
        private void OnSanpshot()
        {
            // Snapshots the current page of the current file after a committed change.
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }

        /// <summary>
        /// For an index outside the list, ShowPage leaves the slots and the page index unchanged
        /// and only recomputes the turn buttons.
        /// </summary>
        private void OnUpPage()
        {
            ShowPage(_showingPageIndex - 1);
        }
        private void OnDownPage()
        {
            ShowPage(_showingPageIndex + 1);
        }
        private void OnMorePage()
        {
            ItemShape2D shape = GetCurrentItemShape();
            if (shape != null)
            {
                List<ShapeStylePropertyData> listData = null;
                if (IsLineShape(shape.ItemDataShape2D.CurrentGroup, shape.ItemDataShape2D.CurrentShape))
                {
                    listData = ShapeInfo.Instance.ListStyleOfLine;
                }
                else
                {
                    listData = ShapeInfo.Instance.ListStyleOfRect;
                }
                // The full list opens at the style strip's top-left corner (corners[1]) with the
                // shape's style id marked. It uses the same commit, preview and cancel handlers as
                // the slots.
                Vector3[] corners = new Vector3[4];
                _defaultStyleGroup.GetWorldCorners(corners);
                Vector2 pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[1]);
                DlgShapeList dlgList = UIManager.Instance.Open<DlgShapeList>();
                dlgList.ShowShapeList(pos, listData, shape.ItemDataShape2D.shapeStyleId);
                dlgList.onSetShape = OnSetShape;
                dlgList.onPreview = OnPreview;
                dlgList.onCancelPreview = OnCancelPreview;
            }
        }
        private void ShowPage(int pageIndex)
        {
            int maxPageIndex = 0;
            ItemShape2D shape = GetCurrentItemShape();
            bool isLine = false;

            if (shape == null)
            {
                isLine = _isShowingLinePage;/* 避免空状态下切换左右页面 _defaultStyleGroup 不隐藏的情况*/
            }
            else
            {
                isLine = IsLineShape(shape.ItemDataShape2D.CurrentGroup, shape.ItemDataShape2D.CurrentShape);
                // Showing a page for a selected shape also retakes the preview snapshot.
                // RefreshPanel and OnEndChangeShape both pass through here, so the snapshot
                // follows every refresh.
                RecordShapePreview(shape);
            }
            _isShowingLinePage = isLine;

            List<ShapeStylePropertyData> listData = null;
            if (isLine)
            {
                listData = ShapeInfo.Instance.ListStyleOfLine;
            }
            else
            {
                listData = ShapeInfo.Instance.ListStyleOfRect;
            }

            // The page count rounds up: 20 styles give 20 / 7 = 2, plus 1 for the remainder, so 3
            // pages.
            maxPageIndex = listData.Count / PAGE_ITEM_COUNT;
            if (listData.Count % PAGE_ITEM_COUNT > 0)
                maxPageIndex++;

            if (pageIndex >= 0 && pageIndex < maxPageIndex)
            {
                _showingPageIndex = pageIndex;
                if (_listDefaultStyleItem.Count > 0)
                {
                    // Slot n shows style m, for seven values of m starting at pageIndex * 7. On
                    // page 2 of 20 styles, m runs from 14 to 20: slots 0 to 5 get styles 14 to 19,
                    // and slot 6 (m = 20) is hidden. The slot whose style id matches the shape's
                    // is marked selected.
                    for (int i = pageIndex * PAGE_ITEM_COUNT + PAGE_ITEM_COUNT, m = pageIndex * PAGE_ITEM_COUNT, n = 0; m < i; m++, n++)
                    {
                        if (m >= listData.Count)
                        {
                            _listDefaultStyleItem[n].gameObject.SetActive(false);
                            continue;
                        }
                        _listDefaultStyleItem[n].gameObject.SetActive(true);
                        _listDefaultStyleItem[n].Init(listData[m]);
                        if (shape != null && shape.ItemDataShape2D.shapeStyleId == listData[m].id)
                            _listDefaultStyleItem[n].MarkItemSelected();
                        else _listDefaultStyleItem[n].SetItemNormal();
                    }
                }
            }

            // No shape or a single page disables both turn buttons. The first page allows only
            // Down, the last page only Up, and middle pages allow both.
            if (maxPageIndex <= 1 || shape == null)
            {
                Interactable(_btnUp, false);
                Interactable(_btnDown, false);
            }
            else if (pageIndex <= 0)
            {
                Interactable(_btnUp, false);
                Interactable(_btnDown, true);
            }
            else if (pageIndex + 1 >= maxPageIndex)
            {
                Interactable(_btnUp, true);
                Interactable(_btnDown, false);
            }
            else
            {
                Interactable(_btnUp, true);
                Interactable(_btnDown, true);
            }


        }
        #endregion
    }
}
