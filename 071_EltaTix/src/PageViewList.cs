/*
 * Shows the open presentation file's pages as a vertical list of thumbnails and keeps that list in
 * step with FileManager events for added, removed, moved, switched and shown or hidden pages.
 * OnEnter wires the panel from named child transforms: the begin and end animation rows, the
 * scroll view with its PageViewListTreeCtrl, the bottom page counter and a drag handle for
 * resizing. It then subscribes to file, scene, parse, snapshot and focus events, and OnExit
 * unsubscribes the same set. User actions (selection, drag reorder, keyboard shortcuts, context
 * menus, clipboard, Ctrl+wheel width changes) change FileManager first and add undo records; the
 * list itself is usually updated from the FileManager event that follows. The tree control held in
 * _uilstPageView is the state all handlers share, so OnEnter must have run before any of them
 * fire.
 */
using DG.Tweening;
using PriviZo.Clipboard;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GalroRo;
using Autofac;
using ND3DPPTCommon;
using SylaTec;
using SylaTec.LO;

namespace EltaTix
{
    /// <summary>
    /// The attribute names the asset bundle this panel is loaded from. As a DlgFocusable that also
    /// implements the keyboard and clipboard responder interfaces, the panel receives shortcuts and
    /// copy, cut and paste only after GotFocus registers it.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/PageViewList.ab")]
    public class PageViewList : DlgFocusable, IKeyboardResponser, IClipboardResponser
    {
        /// <summary>
        /// Callback type that receives the panel's new size. RegisterPgViewListWidthChanged passes
        /// callbacks of this type to the UIDragResize on the drag handle.
        /// </summary>
        public delegate void PgViewListWidthChangedDelegate(Vector2 size);
        /// <summary>
        /// Non-null only while a collapse or expand slide runs. The click handlers start a new
        /// slide only when this is null, and SetMoveOverState kills it and clears it.
        /// </summary>
        private Tweener tweenerPageView;
        private Button btnPageViewExpand;
        private Button _btnAddNewPage;
        private RectTransform rectTransBottomContainer;
        private RectTransform _pageIndexContainer;
        private Text textCurrentPageIndexText;
        private Text textCurrentFilePageCountText;

        /// <summary>
        /// Head page-animation row above the scroll view; RefreshPageViewListPos uses its height
        /// and anchored y to push the top of the scroll view down.
        /// </summary>
        private RectTransform transBeginAction;
        /// <summary>
        /// End page-animation row below the scroll view; its height sets how far the bottom of the
        /// scroll view is raised.
        /// </summary>
        private RectTransform transEndAction;
        private Transform _bottomTran;
        /// <summary>
        /// Handle object that carries UIDragResize for dragging the right edge; ShowContainer hides
        /// it while the panel is collapsed.
        /// </summary>
        private Transform _dragTargetTran;
        private ScrollRect _scrollView;
        public PgViewListWidthChangedDelegate PgViewListWidthChangedEvt;
        private UIDragResize _dragResizeCtrl;
        private RectTransform _pgViewRectTrans;
        /// <summary>
        /// Tree control added to the Scroll View child in OnEnter, holding one item per page of the
        /// current file. Nearly every handler calls it without a null check.
        /// </summary>
        private PageViewListTreeCtrl _uilstPageView = null;
        private RectTransform scrollViewTran = null;

        //页缩略图的位置移动方向
        internal enum MoveDirect
        {
            /// <summary>
            /// NoMove means no slide is pending; Collapse and Expand record which slide is in
            /// flight so SetMoveOverState can jump to that slide's end state.
            /// </summary>
            NoMove,
            Collapse,
            Expand,
        }

        /// <summary>
        /// Local x the panel slides to: 0 for expand and minus the panel width for collapse. The
        /// value stays after the slide ends, so SetMoveOverState keeps a collapsed panel off
        /// screen.
        /// </summary>
        private float moveTargetX = 0;
        /// <summary>
        /// Set when a slide starts, reset to NoMove by the tween's completion callback or by
        /// SetMoveOverState.
        /// </summary>
        private MoveDirect moveDirect = MoveDirect.NoMove;

        /// <summary>
        /// File indexes of the dragged pages, captured in OnDragBegin before the tree reorders
        /// anything; MovePage and the move undo record receive it as the source positions.
        /// </summary>
        private List<int> listDragBeginIndexs = new List<int>();
        /// <summary>
        /// Tree indexes of the dragged pages after the drop, filled in OnDragEnd; MovePage and the
        /// undo record receive it as the destination positions.
        /// </summary>
        private List<int> listDragEndIndexs = new List<int>();
        private Image _contanerBG = null;
        /// <summary>
        /// Default panel width before resolution scaling. OnEnter scales it into _realPgViewWidth,
        /// which is used when no valid cached width exists.
        /// </summary>
        public float OriPgViewWidth = 230f;

        /// <summary>
        /// Design lower bound that OnEnter scales into _realMinWidth. Near the end of OnEnter it is
        /// overwritten with half the panel width and used as the drag limit.
        /// </summary>
        private float minWidth = 168f;
        /// <summary>
        /// Resolution-scaled lower bound, never below 168. It validates the cached width and limits
        /// Ctrl+wheel resizing.
        /// </summary>
        private float _realMinWidth = 168;
        /// <summary>
        /// Design upper bound. OnEnter later replaces it with a third of the screen width for the
        /// drag limit.
        /// </summary>
        private float maxWidth = 314f;
        /// <summary>
        /// Resolution-scaled upper bound. Like _realMinWidth, it validates the cached width and
        /// limits Ctrl+wheel resizing.
        /// </summary>
        private float _realMaxWidth = 314f;

        //页面总宽度
        private float _realPgViewWidth = 230;

        // 实时移动列表宽度时为列表增加缓冲时间
        private int _itemChangeFrameCount;

        /// <summary>
        /// Lower width bound after resolution scaling, as computed in OnEnter.
        /// </summary>
        public float RealMinWidth
        {
            get { return _realMinWidth; }
        }

        /// <summary>
        /// Upper width bound after resolution scaling, as computed in OnEnter.
        /// </summary>
        public float RealMaxWidth
        {
            get { return _realMaxWidth; }
        }

        //单独获取列表总宽度（用于拖动边界检测）
        public float RealPgViewWidth
        {
            // Returns the resolution-scaled default width from OnEnter, not the panel's current
            // width; later drags and wheel resizes do not change it.
            get { return _realPgViewWidth; }
        }

        /// <summary>
        /// OnEnter overwrites this with the panel's own RectTransform and passes the same reference
        /// to the tree control.
        /// </summary>
        public RectTransform PgViewRectTrans
        {
            get { return _pgViewRectTrans; }
            set { _pgViewRectTrans = value; }
        }

        /// <summary>
        /// Builds the panel once it is entered. It sizes the width from the cache or the scaled
        /// default, finds and equips the child objects, subscribes to events, fills the list and
        /// sets the drag limits. Child lookups use fixed names such as Top, Scroll View and
        /// Bottom/BottomContainer; if one is missing, the next call on the null Transform throws.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            //初始化PageViewList尺寸
            _pgViewRectTrans = gameObject.GetComponent<RectTransform>();
            if (_pgViewRectTrans != null)
            {
                Vector2 v2ResolutDelta = _pgViewRectTrans.sizeDelta;
                // The -1 start value is always overwritten by one of the branches below.
                float targetWidth = -1;
                _realPgViewWidth = UIResolutionHelper.CalUILengthByRes(AppManager.MainWindowHandle, OriPgViewWidth, 1600);
                // A cached width of -1 means no width has been stored, as the check below shows.
                float cachePgViewWidth = PPTRatioController.Instance.GetCachePgViewListWidth();
                _realMinWidth = UIResolutionHelper.CalUILengthByRes(AppManager.MainWindowHandle, minWidth, 1600);
                // Floors the scaled minimum at 168, so small windows cannot shrink the bound below
                // the design value.
                if (_realMinWidth <= 168)
                    _realMinWidth = 168;

                _realMaxWidth = UIResolutionHelper.CalUILengthByRes(AppManager.MainWindowHandle, 533.3333f, 1600);
                Debug.Log(string.Format(" ## Uni Output ## cls:PageViewList func:OnEnter info: pageView List Panel minWidth:{0} maxWidth:{1}", _realMinWidth, _realMaxWidth));
                // Example with scaled bounds of 168 and 500: a cache of -1 gives the scaled
                // default, a cache of 400 is used as is, and a cache of 600 or 150 falls outside
                // the range and also gives the scaled default.
                if (cachePgViewWidth == -1)
                {
                    targetWidth = _realPgViewWidth;
                }
                else
                {
                    targetWidth = cachePgViewWidth;
                    if (cachePgViewWidth < _realMinWidth || cachePgViewWidth > _realMaxWidth)
                        targetWidth = _realPgViewWidth;
                }
                Debug.Log(" ## Uni Output ## cls:PageViewList func:OnEnter info: target pageView List Panel Width: " + targetWidth);

                // Only the width changes; the height in v2ResolutDelta stays as the layout had it.
                v2ResolutDelta.x = targetWidth;

                _pgViewRectTrans.sizeDelta = v2ResolutDelta;
                // Reports the chosen size and left-menu ratio to PPTRatioController so other code
                // can query them; the ratio is read back near the end of OnEnter.
                PPTRatioController.Instance.SetPgViewList(v2ResolutDelta.x, v2ResolutDelta.y);
                PPTRatioController.Instance.SetLeftMenuRatio(v2ResolutDelta.x);
            }

            _contanerBG = GetComponent<Image>();

            // "Top" holds the begin row, the end row and the scroll view. transform.Find returns
            // null when no child has that name, and the next Find on it would then throw.
            RectTransform top = transform.Find("Top") as RectTransform;

            //开始动画的元素
            transBeginAction = top.Find("BeginAction") as RectTransform;
            PageAnimationItem pageAniBeginItem = transBeginAction.AddComponent<PageAnimationItem>();
            // Only the begin row is marked as head; the end row keeps the default of
            // PageAnimationItem.
            pageAniBeginItem.IsHead = true;

            //结束动画的元素
            transEndAction = top.Find("EndAction") as RectTransform;
            PageAnimationItem pageAniEndItem = transEndAction.AddComponent<PageAnimationItem>();

            //缩略图列表
            scrollViewTran = top.Find("Scroll View") as RectTransform;
            _scrollView = scrollViewTran.GetComponent<ScrollRect>();
            if (_scrollView != null)
            {
                // Runs on every scroll position change so ControlScrollHandle can keep the
                // scrollbar handle from shrinking below 0.3 of the track.
                _scrollView.onValueChanged.AddListener(
                    (Vector2 v2) =>
                    {
                        ControlScrollHandle(_scrollView);
                    });
            }

            // Sets the scroll sensitivity from the computed item size before any item exists;
            // later item size changes update it through OnItemSizeChnge.
            SetScrollIdentiry();

            // The tree control is added at runtime to the scroll view object and gets the panel's
            // RectTransform.
            _uilstPageView = scrollViewTran.AddComponent<PageViewListTreeCtrl>();
            if (_uilstPageView != null)
            {
                _uilstPageView.PgViewRectTrans = _pgViewRectTrans;
            }

            // The scene's sample item is turned into a PageViewItem, deactivated so it is not
            // shown as a page, and registered as the PageViewItem template.
            var itemPageView = scrollViewTran.Find("Viewport/Content/Item");
            itemPageView.AddComponent<PageViewItem>();
            itemPageView.gameObject.SetActive(false);
            _uilstPageView.AddItemTemplate<PageViewItem>(itemPageView.gameObject);

            //页面面板折叠
            btnPageViewExpand = transform.Find("BtnExpand").GetComponent<Button>();
            // Only the expand button gets a click handler here; collapsing is done through
            // SetMoveOverState and the collapse slide method.
            btnPageViewExpand.onClick.AddListener(OnBtnPageViewExpandClick);

            //底部
            _bottomTran = transform.Find("Bottom");

            //新增幻灯片页按钮
            rectTransBottomContainer = transform.Find("Bottom/BottomContainer") as RectTransform;
            _btnAddNewPage = rectTransBottomContainer.Find("Btn_AddNewPage").GetComponent<Button>();
            _btnAddNewPage.onClick.AddListener(OnBtnAddNewPageClick);
            // New pages need an open file, so the button starts disabled without one. File switch
            // and close handlers update this state later.
            _btnAddNewPage.interactable = FileManager.Instance.CurrentFile != null;
            // Sets a first hover tip; SetLanguage at the end of OnEnter replaces it with the
            // multilanguage text.
            MouseHoverTip.AddMouseHoverTip(_btnAddNewPage.gameObject, "新增幻灯片页", TextAnchor.MiddleLeft);

            //右下角总页码
            _pageIndexContainer = rectTransBottomContainer.Find("PageIndexContainer").GetComponent<RectTransform>();
            textCurrentPageIndexText = _pageIndexContainer.Find("CurrentPageIndexText").GetComponent<Text>();
            textCurrentFilePageCountText = _pageIndexContainer.Find("CurrentFilePageCountText").GetComponent<Text>();

            _dragTargetTran = transform.Find("DragTarget");
            // Resizing acts on the panel's own RectTransform and only along the east edge, so
            // dragging changes the width and leaves the height alone.
            _dragResizeCtrl = _dragTargetTran.AddComponent<UIDragResize>();
            RectTransform rectUIDragTarget = transform as RectTransform;
            RectTransform rectScorll = scrollViewTran.Find("Scrollbar Vertical") as RectTransform;
            _dragResizeCtrl.SetTarget(rectUIDragTarget);
            _dragResizeCtrl.SetDirection(UIDragDirection.East);

            //PageView动画
            PageAnimationManager.Instance.OnCurrentPageAnimationChanged += Instance_OnCurrentPageAnimationChanged;
            // Every subscription from here to the parse-event block has a matching unsubscribe in
            // OnExit; a new subscription added here needs its removal there too. Window size
            // events are registered in Start, and snapshot and scroll listeners in OnEnable.
            PageAnimationManager.Instance.OnUsePageAnimationChanged += Instance_OnUsePageAnimationChanged;

            //注册文件打开、文件关闭等事件
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            // Page add, remove and move events are how the list learns about changes, including
            // those made by its own handlers and by undo or redo.
            FileManager.Instance.OnPageAdded += OnPageAdded;
            FileManager.Instance.OnPageRemoved += OnRemovePage;
            FileManager.Instance.OnSwitchPageStart += OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            FileManager.Instance.OnPageMoved += Instance_OnFileMovePage;
            FileManager.Instance.OnFileCloseCompeleted += OnFileCloseCompeleted;
            FileManager.Instance.OnFileImportCompeleted += OnFileImportCompeleted;
            FileManager.Instance.OnPageDisplayHideEvent += OnPageDisplayHide;
            FileManager.Instance.OnPageAnimationAdded += Instance_OnPageAnimationAdded;
            FileManager.Instance.OnPageAnimationRemoved += Instance_OnPageAnimationRemoved;
            FocusControl.Instance.OnFocusChanged += Instance_OnFocusChanged;

            _uilstPageView.onSelect.AddListener(OnSelectItem);
            _uilstPageView.onDeselect.AddListener(OnDeSelectItem);
            _uilstPageView.onSelectAll.AddListener(OnSelectAllItem);
            _uilstPageView.onBeginDrag.AddListener(OnDragBegin);
            _uilstPageView.onEndDrag.AddListener(OnDragEnd);
            _uilstPageView.OnItemCreatedAction += OnItemCreated;
            _uilstPageView.OnItemRemoveAction += OnItemRemove;
            ClipboardPaste.Instance.OnPagePaste += Instance_OnPagePaste;
            // Registered for the right button's Down event even though the handler's name refers
            // to Up.
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseRightClickUp);

            //加载PPT进度
            LOParseManager.Instance.OnParsePageInsertCompletedEvent += OnParsePageInsertCompeleted;
            // Parse events turn the loading mask of a single page on when insertion completes and
            // off when its items finish parsing.
            LOParseManager.Instance.OnParsePageCompletedEvent += OnParsePageItemsCompleted;
            SceneTrackController.Instance.OnPageTrackChanged += Instance_OnPageTrackChanged;

            //场景加载完成后更新缩略图
            PPTSceneController.Instance.OnSceneLoadStart += OnPPTSceneLoadStart;
            // Scene loads (start, full or partial completion) and recording completion or cancel
            // all lead to a thumbnail refresh.
            PPTSceneController.Instance.OnSceneLoadCompleted += OnPPTSceneLoadCompleted;
            PPTSceneController.Instance.OnPartSceneLoadCompleted += OnPPTPartSceneLoadCompleted;
            PPTStateManager.Instance.OnStateTransitionChanged += OnstateTransition;

            TransitionPlayControl.Instance.OnTransitCompleted += OnTransitExit;

            VideoRecorderController.Instance.OnRecordCompleted += Instance_OnRecordCompleted;
            VideoRecorderController.Instance.OnRecordCancel += Instance_OnRecordCancel;

            // Initial sync: first the scroll view insets for animation rows, then the items, then
            // the bottom counter.
            RefreshPageViewListPos();
            RefreshPageView();
            RefreshCurrentPageIndexShow();
            // PageSelection gets this panel so it can reach the selection; OnExit passes null
            // back.
            DependencyInjection.Container.Resolve<PageSelection>().Init(this);

            //201907修复缩略图宽度时以1920分辨率计算
            rectUIDragTarget.sizeDelta = new Vector2(rectUIDragTarget.sizeDelta.x * PPTRatioController.Instance.GetLeftMenuRatio(), rectUIDragTarget.sizeDelta.y);
            minWidth = rectUIDragTarget.sizeDelta.x * 0.5f;
            maxWidth = Screen.width / 3f;
            if(_dragResizeCtrl)
                _dragResizeCtrl.SetDragLimit(minWidth, maxWidth);

            // Runs last because it uses _btnAddNewPage, which is assigned earlier in OnEnter.
            SetLanguage();
        }

        /// <summary>
        /// Reverses OnEnter: clears PageSelection, stops receiving keyboard and clipboard input,
        /// removes every event subscription, including the window events from Start, and kills any
        /// slide still running.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            // Passing null tells PageSelection the panel is gone, matching the Init(this) call in
            // OnEnter.
            DependencyInjection.Container.Resolve<PageSelection>().Init(null);
            KeyboardGeneralControl.Instance.RemoveResponser(this);
            ClipboardResponControl.Instance.RemoveResponser(this);

            PageAnimationManager.Instance.OnCurrentPageAnimationChanged -= Instance_OnCurrentPageAnimationChanged;
            PageAnimationManager.Instance.OnUsePageAnimationChanged -= Instance_OnUsePageAnimationChanged;

            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnPageAdded -= OnPageAdded;
            FileManager.Instance.OnPageRemoved -= OnRemovePage;
            FileManager.Instance.OnSwitchPageStart -= OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            FileManager.Instance.OnPageMoved -= Instance_OnFileMovePage;
            FileManager.Instance.OnFileCloseCompeleted -= OnFileCloseCompeleted;
            FileManager.Instance.OnFileImportCompeleted -= OnFileImportCompeleted;
            FileManager.Instance.OnPageDisplayHideEvent -= OnPageDisplayHide;
            FileManager.Instance.OnPageAnimationAdded -= Instance_OnPageAnimationAdded;
            FileManager.Instance.OnPageAnimationRemoved -= Instance_OnPageAnimationRemoved;
            WindowController.Instance.RemoveWndSizeChangedEvent(OnWindowSizeChanged);
            WindowController.Instance.OnWindowStyleChanged -= Instance_OnWindowStyleChanged;
            FocusControl.Instance.OnFocusChanged -= Instance_OnFocusChanged;

            _uilstPageView.onSelect.RemoveListener(OnSelectItem);
            _uilstPageView.onDeselect.RemoveListener(OnDeSelectItem);
            _uilstPageView.onSelectAll.RemoveListener(OnSelectAllItem);
            _uilstPageView.onBeginDrag.RemoveListener(OnDragBegin);
            _uilstPageView.onEndDrag.RemoveListener(OnDragEnd);
            _uilstPageView.OnItemCreatedAction -= OnItemCreated;
            _uilstPageView.OnItemRemoveAction -= OnItemRemove;
            ClipboardPaste.Instance.OnPagePaste -= Instance_OnPagePaste;

            LOParseManager.Instance.OnParsePageInsertCompletedEvent -= OnParsePageInsertCompeleted;
            LOParseManager.Instance.OnParsePageCompletedEvent -= OnParsePageItemsCompleted;
            SceneTrackController.Instance.OnPageTrackChanged -= Instance_OnPageTrackChanged;

            //场景加载完成后更新缩略图
            PPTSceneController.Instance.OnSceneLoadStart -= OnPPTSceneLoadStart;
            PPTSceneController.Instance.OnSceneLoadCompleted -= OnPPTSceneLoadCompleted;
            PPTSceneController.Instance.OnPartSceneLoadCompleted -= OnPPTPartSceneLoadCompleted;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnstateTransition;

            TransitionPlayControl.Instance.OnTransitCompleted -= OnTransitExit;

            VideoRecorderController.Instance.OnRecordCompleted -= Instance_OnRecordCompleted;
            VideoRecorderController.Instance.OnRecordCancel -= Instance_OnRecordCancel;

            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseRightClickUp);
            // Kills the slide with completion requested; the field is cleared either way.
            if (tweenerPageView != null)
            {
                tweenerPageView.Pause();
                tweenerPageView.Kill(true);
                tweenerPageView = null;
            }
            tweenerPageView = null;
        }

        /// <summary>
        /// Snapshot and Ctrl+wheel listeners are active only while the panel is enabled.
        /// SetMoveOverState moves any half-finished slide to its end state.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            SnapshotHelper.SnapshotPageRequest += new EventHandler<SnapshotPageRequestEventArgs>(SnapshotHelper_SnapshotPageRequest);
            SnapshotManager.Instance.OnSnapshotCompeleted += new EventHandler<SnapshotEventArgs>(OnSnapshotCompeleted);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Scrolling, EMouseKey.Middle, OnGeneralMouseEventListener);
            SetMoveOverState();

            // 这里需要延迟一帧进行刷新，不然会出现左下角  x/0 的现象
            Task.CreateTask(DoRefreshFilePagesShowState(), true);
        }

        /// <summary>
        /// 延迟一帧刷新页面隐藏状态，不然会出现左下角  x/0 的现象
        /// </summary>
        /// <returns></returns>
        private IEnumerator DoRefreshFilePagesShowState()
        {
            // Waits one frame before reading page visibility, as the existing summary describes
            // for the bottom-left counter.
            yield return null;
            RefreshFilePagesShowState();
        }

        /// <summary>
        /// The removals pass new delegate instances; C# delegate equality compares target and
        /// method, so they remove the handlers added in OnEnable.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            SnapshotHelper.SnapshotPageRequest -= new EventHandler<SnapshotPageRequestEventArgs>(SnapshotHelper_SnapshotPageRequest);
            SnapshotManager.Instance.OnSnapshotCompeleted -= new EventHandler<SnapshotEventArgs>(OnSnapshotCompeleted);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Scrolling, EMouseKey.Middle, OnGeneralMouseEventListener);
            // Disabling during a slide leaves the panel at the slide's target position instead of
            // stopping halfway.
            SetMoveOverState();
        }


        protected override void Start()
        {
            base.Start();
            // Window size and style handlers are registered here rather than in OnEnter; OnExit
            // removes both.
            WindowController.Instance.RegisterWndSizeChangedEvent(OnWindowSizeChanged);
            WindowController.Instance.OnWindowStyleChanged += Instance_OnWindowStyleChanged;
            // Forces the bottom row's layout to be computed once the panel first starts.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransBottomContainer);
        }

        /// <summary>
        /// Unity calls this when the panel's rect changes size; any running slide is jumped to its
        /// end and the scroll view insets are recalculated for the new height.
        /// </summary>
        void OnRectTransformDimensionsChange()
        {
            SetMoveOverState();

            RefreshPageViewListPos();//缩略图界面要自适应高度
        }

        /// <summary>
        /// Ctrl+mouse wheel changes the panel width. It acts only between the begin and end of the
        /// scroll event, with a nonzero delta, on the UI layer and with no modal dialogs open. The
        /// pointer must be over this panel, or the resize must already have started here and the
        /// pointer now be over the main menu bar.
        /// </summary>
        private void OnGeneralMouseEventListener(MouseManager.ResonseInfo eventinfo)
        {
            if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
            {
                if (!eventinfo.isEventEnd && !eventinfo.isEventBegin)
                {
                    if (eventinfo.delta != Vector2.zero)
                    {
                        if (eventinfo.objTarget != null && eventinfo.objTarget.layer == LayerId.UI && ModalProxy.Instance.Count == 0)
                        {
                            //当鼠标在界面区域或者已经被缩略图占用时，继续响应鼠标事件
                            if (eventinfo.objTarget.transform == transform || eventinfo.objTarget.transform.IsChildOf(transform) || (MouseScrollHelper.mouseScrollType == MouseScrollHelper.MouseScrollType.PageView && MouseInMenuBar(eventinfo.objTarget.transform)))
                            {
                                // Claims wheel events for the page list, so the MouseInMenuBar
                                // branch above keeps resizing when the pointer drifts onto the
                                // menu bar.
                                MouseScrollHelper.mouseScrollType = MouseScrollHelper.MouseScrollType.PageView;
                                RectTransform rectThis = transform as RectTransform;
                                // Example: a wheel delta.y of -3 gives a step of 15; scrolling
                                // down asks for a width 15 smaller and scrolling up for one 15
                                // larger.
                                float currentStep = Mathf.Abs(eventinfo.delta.y) * 5;
                                Vector2 targetSize = rectThis.sizeDelta;
                                if (eventinfo.isScrollDown)
                                {
                                    targetSize = rectThis.sizeDelta - new Vector2(currentStep, 0);
                                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_ScrollDown]);
                                }
                                else if (eventinfo.isScrollUp)
                                {
                                    targetSize = rectThis.sizeDelta + new Vector2(currentStep, 0);
                                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_ScrollUp]);
                                }
                                // PageViewScaleControl receives the requested size together with
                                // the scaled bounds, so the bounds are applied there and not here.
                                PageViewScaleControl.Instance.SetTargetSize(rectThis, targetSize, _realMinWidth, _realMaxWidth);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判断鼠标是不是在菜单栏上
        /// </summary>
        /// <returns></returns>
        private bool MouseInMenuBar(Transform tran)
        {
            // Returns false when DlgMain is not open; otherwise DlgMain decides whether the
            // transform is inside its menu bar.
            DlgMain _dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (_dlgMain != null)
            {
                return _dlgMain.TransfromInMenuBar(tran);
            }
            return false;
        }

        private void Instance_OnPageTrackChanged(object sender, SceneTrackChangedEvent e)
        {
        }

        private void OnPPTSceneLoadStart(string id)
        {
            RefreshThumbnail();
        }

        private void OnPPTPartSceneLoadCompleted(string id, string guid, bool isSuccess)
        {
            RefreshThumbnail();
        }

        private void OnPPTSceneLoadCompleted(string id, bool isSuccess)
        {
            RefreshThumbnail();
        }

        private void Instance_OnRecordCancel()
        {
            RefreshThumbnail();
        }

        private void Instance_OnRecordCompleted()
        {
            RefreshThumbnail();
        }

        /// <summary>
        /// Thumbnails are refreshed only while the panel is active in the hierarchy, so a hidden
        /// panel ignores scene load and recording events.
        /// </summary>
        private void RefreshThumbnail()
        {
            if (gameObject.activeInHierarchy)
            {
                if (_uilstPageView != null)
                {
                    _uilstPageView.RefreshThumbnail();
                }
            }
        }

        /// <summary>
        /// Leaving Play refreshes the thumbnails. Entering Play selects the current page in the
        /// list unless a page animation row is the current item.
        /// </summary>
        private void OnstateTransition(object sender, StateTransitionEventArgs e)
        {
            if (e.PreState == FSMStateEnum.Play)
            {
                RefreshThumbnail();
            }

            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Edit:
                    break;
                case FSMStateEnum.Play:
                    {
                        if (_uilstPageView != null)
                        {
                            if (PageAnimationManager.Instance.CurrentPageAnimation == null)
                            {
                                _uilstPageView.SelectItem(FileManager.Instance.CurrentFile.CurrentPage);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// After a paste, the multi-selection is cleared and SelectItem is called for each pasted
        /// page that has tree data; pages without tree data are skipped.
        /// </summary>
        private void Instance_OnPagePaste(object sender, PagePasteEventArgs e)
        {
            if (e.Pages != null && e.Pages.Count > 0)
            {
                if (_uilstPageView != null)
                {
                    _uilstPageView.DeselectMultiSelectItem();

                    for (int i = 0; i < e.Pages.Count; i++)
                    {
                        PageInstance page = e.Pages[i];
                        if (page != null)
                        {
                            UTreeData data = _uilstPageView.GetItemData(page);
                            if (data != null)
                            {
                                _uilstPageView.SelectItem(data, true, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When a begin or end animation row becomes current, the page selection is cleared. When
        /// that row is cleared, the page at the file's current index is selected again.
        /// </summary>
        private void Instance_OnCurrentPageAnimationChanged(object sender, EventArgs e)
        {
            if (PageAnimationManager.Instance.CurrentPageAnimation != null)
            {
                _uilstPageView.DeselectMultiSelectItem();
            }
            else
            {
                _uilstPageView.SelectItem(FileManager.Instance.CurrentFile.GetPage(FileManager.Instance.CurrentFile.CurrentPageIndex));
            }
        }

        /// <summary>
        /// Turning page animations on or off changes whether the begin and end rows take up space,
        /// so the insets are recomputed.
        /// </summary>
        private void Instance_OnUsePageAnimationChanged(object sender, EventArgs e)
        {
            RefreshPageViewListPos();
        }

        /// <summary>
        /// Only changes to the open file affect the visible rows; changes to other files are
        /// ignored.
        /// </summary>
        private void Instance_OnPageAnimationRemoved(object sender, PageAnimationRemoveEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                RefreshPageViewListPos();
            }
        }

        private void Instance_OnPageAnimationAdded(object sender, PageAnimationAddEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                RefreshPageViewListPos();
            }
        }

        /// <summary>
        /// Sets the scroll view's top and bottom offsets so it sits between the begin and end
        /// animation rows. This happens only when page animations are in use and the current file
        /// has a non-null head or end animation. Example: a begin row 60 high at anchored y -10
        /// gives offsetMax.y -70, and an end row 60 high gives offsetMin.y 60. In every other case
        /// both offsets are reset to 0.
        /// </summary>
        private void RefreshPageViewListPos()
        {
            bool enableCalc = true;
            if (scrollViewTran != null)
            {
                if (PageAnimationManager.Instance.IsUsePageAnimation)
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageAnimationCount > 0)
                    {
                        bool hasHead = false;
                        bool hasEnd = false;
                        for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                        {
                            PageAnimation item = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                            if (item != null)
                            {
                                if (item.isHead)
                                {
                                    hasHead = true;
                                }
                                else
                                {
                                    hasEnd = true;
                                }
                            }
                        }

                        if (hasHead || hasEnd)
                        {
                            // Once a head or end animation has been seen, the code skips the full
                            // reset below and only zeroes the side that has no row.
                            enableCalc = false;//只要进来了，就说明确实有上下辅助层的节点，就不要再执行全体清0了，有必要的情况下清0
                            if (hasHead && transBeginAction != null)
                            {
                                scrollViewTran.offsetMax = new Vector2(scrollViewTran.offsetMax.x, -transBeginAction.rect.height + transBeginAction.anchoredPosition.y);
                            }
                            else
                            {
                                scrollViewTran.offsetMax = new Vector2(scrollViewTran.offsetMax.x, 0);
                            }

                            if (hasEnd && transEndAction != null)
                            {
                                scrollViewTran.offsetMin = new Vector2(scrollViewTran.offsetMin.x, transEndAction.rect.height);
                            }
                            else
                            {
                                scrollViewTran.offsetMin = new Vector2(scrollViewTran.offsetMin.x, 0);
                            }
                        }
                    }
                }
                if (enableCalc)
                {
                    scrollViewTran.offsetMax = new Vector2(scrollViewTran.offsetMax.x, 0);
                    scrollViewTran.offsetMin = new Vector2(scrollViewTran.offsetMin.x, 0);
                }
            }
        }

        /// <summary>
        /// Shows the contents first so they are visible while sliding in, then tweens local x to 0
        /// over 0.5 seconds. On completion it hides the expand button. A click during a slide
        /// starts nothing, but the statistic is still recorded.
        /// </summary>
        private void OnBtnPageViewExpandClick()
        {
            if (tweenerPageView == null)
            {
                RectTransform selfTransform = transform as RectTransform;
                ShowContainer(true);
                moveDirect = MoveDirect.Expand;
                moveTargetX = 0;
                tweenerPageView = selfTransform.DOLocalMoveX(moveTargetX, 0.5f).OnComplete(() =>
                {
                    moveDirect = MoveDirect.NoMove;
                    tweenerPageView = null;
                    EnablePageViewCollapse(true);
                    btnPageViewExpand.gameObject.SetActive(false);
                });
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_Expand]);
        }

        private void OnBtnPageViewCollapseClick()
        {
            if (tweenerPageView == null)
            {
                RectTransform selfTransform = transform as RectTransform;
                moveDirect = MoveDirect.Collapse;
                // The target is minus the panel's width, so the panel slides fully off its left
                // edge; the contents are hidden only after the slide finishes.
                moveTargetX = -selfTransform.rect.width;
                tweenerPageView = selfTransform.DOLocalMoveX(moveTargetX, 0.5f).OnComplete(() =>
                {
                    moveDirect = MoveDirect.NoMove;
                    tweenerPageView = null;
                    EnablePageViewCollapse(false);
                    btnPageViewExpand.gameObject.SetActive(true);
                    ShowContainer(false);
                });
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_Collapse]);
        }

        /// <summary>
        /// Jumps a slide to its end state. The tween is killed, the button and contents are set as
        /// the recorded direction requires, and the panel is placed at moveTargetX. When nothing
        /// has slid yet, moveTargetX is 0, so the panel is placed at x 0.
        /// </summary>
        private void SetMoveOverState()
        {
            if (tweenerPageView != null)
            {
                tweenerPageView.Pause();
                tweenerPageView.Kill(true);
                tweenerPageView = null;
            }
            tweenerPageView = null;

            if (moveDirect == MoveDirect.Collapse)
            {
                EnablePageViewCollapse(false);
                if (btnPageViewExpand != null)
                {
                    btnPageViewExpand.gameObject.SetActive(true);
                    ShowContainer(false);
                }
            }
            else if (moveDirect == MoveDirect.Expand)
            {
                EnablePageViewCollapse(true);
                if (btnPageViewExpand != null)
                {
                    btnPageViewExpand.gameObject.SetActive(false);
                    ShowContainer(true);
                }
            }

            // Writes the position only when it differs, leaving y and z unchanged.
            if (transform != null && transform.localPosition.x != moveTargetX)
            {
                transform.localPosition = new Vector3(moveTargetX, transform.localPosition.y, transform.localPosition.z);
            }
            moveDirect = MoveDirect.NoMove;
        }

        /// <summary>
        /// Hides or shows the background image, scroll view, bottom bar and drag handle together;
        /// each is skipped when not yet assigned.
        /// </summary>
        private void ShowContainer(bool show)
        {
            if (_contanerBG != null)
            {
                _contanerBG.enabled = show;
            }
            scrollViewTran?.gameObject.SetActive(show);
            _bottomTran?.gameObject.SetActive(show);
            _dragTargetTran?.gameObject.SetActive(show);
        }

        /// <summary>
        /// Inserts a blank page right after the current one. For example, with current index 2 the
        /// new page goes to index 3. An undo record is added only when creation returns a page, and
        /// the list itself updates through OnPageAdded.
        /// </summary>
        private void OnBtnAddNewPageClick()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                PageInstance page = FileManager.Instance.CreateBlankPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                if (page != null)
                {
                    //添加Undo/Redo
                    UndoRedoOperations.UndoRedoPageAdd undoRedoAdd = new UndoRedoOperations.UndoRedoPageAdd(FileManager.Instance.CurrentFile, new List<PageInstance> { page });
                    UndoRedoManager.Instance.AddOperation(undoRedoAdd);
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_AddNewPage]);
        }

        public void EnablePageViewCollapse(bool enable)
        {
        }


        /// <summary>
        /// Opens a context menu while this panel has focus. A click on a begin or end animation row
        /// gives that row's menu. A click inside a selected page item gives the page menu: the
        /// multi-page version lacks the template entry that the single-page version adds. Anything
        /// else, including an empty selection, gives the short menu with paste and new page.
        /// </summary>
        private void OnMouseRightClickUp(MouseManager.ResonseInfo eventinfo)
        {
            //近针对后面的菜单
            if (FocusControl.Instance.CurrentFocus is PageViewList)
            {
                // Uses the clicked object from the event to find an animation row among its
                // parents.
                PageAnimationItem _pageAniItem = eventinfo.objTarget.transform.GetComponentInParent<PageAnimationItem>();
                if (_pageAniItem != null)
                {
                    DlgContextMenu _dlgCtxMenu = UIManager.Instance.Open<DlgContextMenu>();
                    List<MenuElement> eles = new List<MenuElement>();
                    eles.Add(new MenuPageAniItemRes(_pageAniItem));
                    _dlgCtxMenu.CreateMenu(eles, false);
                }
                else
                {
                    List<UTreeItem> utrees = _uilstPageView.GetSelectItems();
                    // Starts true so that no selection, a click outside the selection, or an empty
                    // page list after a click inside all fall through to the short menu.
                    bool bItem = true;
                    bool bInBox = false;
                    if (utrees != null && utrees.Count > 0)
                    {
                        for (int i = 0; i < utrees.Count; i++)
                        {
                            if (eventinfo.objTarget.transform.IsChildOf(utrees[i].transform))
                            {
                                bInBox = true;
                                break;
                            }
                        }

                        if (bInBox)
                        {
                            //创建菜单栏
                            List<PageInstance> pageInstances = GetSelectedPages();
                            if (pageInstances != null && pageInstances.Count > 1)
                            {
                                DlgContextMenu _dlgCtxMenu = UIManager.Instance.Open<DlgContextMenu>();
                                List<MenuElement> eles = new List<MenuElement>();
                                eles.Add(new MenuItemCopyPages(pageInstances));
                                eles.Add(new MenuItemCutPages(pageInstances));
                                MenuItemPastePages pasteMenu = new MenuItemPastePages();
                                // Paste is shown but disabled when no page data is on the
                                // clipboard or no file is open.
                                if (!ClipboardCanUse())
                                {
                                    pasteMenu.IsActive = false;
                                }

                                eles.Add(pasteMenu);
                                eles.Add(new MenuItemSplitLine());
                                eles.Add(new MenuItemCreateNewPPTPage(FileManager.Instance.CurrentFile != null));
                                eles.Add(new MenuItemDeletePages(pageInstances));
                                eles.Add(new MenuItemSplitLine());
                                eles.Add(new MenuItemOnTransition());
                                eles.Add(new MenuItemChangeBackGround());
                                // The foreground entry appears only when that module item is
                                // active.
                                if (ModuleUIManager.Instance.IsItemActive("RightMenuBtnForeground"))
                                {
                                    eles.Add(new MenuItemChangeForeground());
                                }
                                eles.Add(new MenuItemSplitLine());
                                // Offers Show when every selected page is hidden and Hide
                                // otherwise; see SelectedPagesIsHide.
                                if (SelectedPagesIsHide())
                                {
                                    eles.Add(new MenuItemShowPages(true));
                                }
                                else
                                {
                                    eles.Add(new MenuItemHidePages(true));
                                }
                                _dlgCtxMenu.CreateMenu(eles, false);
                                bItem = false;
                            }
                            else if (pageInstances != null && pageInstances.Count == 1)
                            {
                                DlgContextMenu _dlgCtxMenu = UIManager.Instance.Open<DlgContextMenu>();
                                List<MenuElement> eles = new List<MenuElement>();
                                eles.Add(new MenuItemCopyPages(pageInstances));
                                eles.Add(new MenuItemCutPages(pageInstances));
                                MenuItemPastePages pasteMenu = new MenuItemPastePages();
                                if (!ClipboardCanUse())
                                {
                                    pasteMenu.IsActive = false;
                                }

                                eles.Add(pasteMenu);
                                eles.Add(new MenuItemSplitLine());
                                eles.Add(new MenuItemCreateNewPPTPage(FileManager.Instance.CurrentFile != null));
                                eles.Add(new MenuItemDeletePages(pageInstances));
                                eles.Add(new MenuItemSplitLine());
                                eles.Add(new MenuItemOnTransition());
                                eles.Add(new MenuItemChangeBackGround());
                                // The template entry needs its module item to be active;
                                // CanUseTemplate only decides which argument is passed to
                                // MenuItemDisplayTemplate.
                                if (ModuleUIManager.Instance.IsItemActive("DisplayTemplate"))
                                {
                                    if (TemplateController.Instance.CanUseTemplate)
                                    {
                                        eles.Add(new MenuItemDisplayTemplate(true));
                                    }
                                    else
                                    {
                                        eles.Add(new MenuItemDisplayTemplate(false));
                                    }
                                }
                                if (ModuleUIManager.Instance.IsItemActive("RightMenuBtnForeground"))
                                {
                                    eles.Add(new MenuItemChangeForeground());
                                }
                                eles.Add(new MenuItemSplitLine());
                                if (SelectedPagesIsHide())
                                {
                                    eles.Add(new MenuItemShowPages(true));
                                }
                                else
                                {
                                    eles.Add(new MenuItemHidePages(true));
                                }
                                _dlgCtxMenu.CreateMenu(eles, false);
                                bItem = false;
                            }
                        }
                        else { bItem = true; }
                    }

                    if (bItem)
                    {
                        DlgContextMenu _dlgCtxMenu = UIManager.Instance.Open<DlgContextMenu>();
                        List<MenuElement> eles = new List<MenuElement>();
                        eles.Add(new MenuItemCopyPages(false));
                        eles.Add(new MenuItemCutPages(false));
                        MenuItemPastePages pasteMenu = new MenuItemPastePages();
                        if (!ClipboardCanUse())
                        {
                            pasteMenu.IsActive = false;
                        }

                        eles.Add(pasteMenu);
                        eles.Add(new MenuItemSplitLine());
                        eles.Add(new MenuItemCreateNewPPTPage(FileManager.Instance.CurrentFile != null));
                        _dlgCtxMenu.CreateMenu(eles, false);
                    }
                }
            }
        }

        /// <summary>
        /// True only when a file is open and the clipboard holds at least one PageData; the context
        /// menus use it to enable paste.
        /// </summary>
        private bool ClipboardCanUse()
        {
            bool canUse = false;
            if (FileManager.Instance.CurrentFile != null)
            {
                List<PageData> datas = ClipboardManager.Instance.GetClipboardContent<PriviZo.PPTPage.PageData>();
                if (datas != null && datas.Count > 0)
                {
                    canUse = true;
                }
            }
            return canUse;
        }

        #region 与UI列表计数同步修改2019-03-22
        /// <summary>
        /// Rebuilds the whole list from the current file: clears it, adds one item per page in file
        /// order and selects the current page. It then lays the list out and scrolls to that item.
        /// Thumbnails and numbers are refreshed whenever a file is open, even with zero pages; with
        /// no file the list is left empty.
        /// </summary>
        private void RefreshPageView()
        {
            _uilstPageView.ClearItems();
            if (FileManager.Instance.CurrentFile != null)
            {
                int pageCount = FileManager.Instance.CurrentFile.PageCount;
                if (pageCount > 0)
                {
                    for (int i = 0; i < pageCount; i++)
                    {
                        PageInstance pageInstance = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                        UTreeItem item = _uilstPageView.AddItem<PageViewItem>(null, pageInstance);

                        var pageViewItem = item as PageViewItem;
                        // Removing before adding keeps exactly one size-change subscription per
                        // item, even if the same item object is handed out again.
                        pageViewItem.onSizeChange -= OnItemSizeChnge;
                        pageViewItem.onSizeChange += OnItemSizeChnge;

                        if (pageInstance == FileManager.Instance.CurrentFile.CurrentPage)
                        {
                            _uilstPageView.SelectItem(i);
                        }
                    }

                    // Layout is rebuilt before ScrollToItem so the target item has its laid-out
                    // position.
                    _uilstPageView.RebuildLayout();

                    UTreeItem _treeitem = _uilstPageView.GetTreeItem(FileManager.Instance.CurrentFile.CurrentPage);
                    if (_treeitem != null)
                    {
                        _uilstPageView.SelectItem(FileManager.Instance.CurrentFile.CurrentPage);
                        _uilstPageView.ScrollToItem(_treeitem.transform as RectTransform);
                    }
                }
                _uilstPageView.RefreshThumbnail();
                _uilstPageView.RefreshNumber();
            }
        }

        /// <summary>
        /// Switches FileManager's current page only when the selected page differs from it.
        /// OnSwitchPage selects the item again, and this check stops that selection from starting
        /// another switch. PageSelection is notified in every case.
        /// </summary>
        private void OnSelectItem(UTreeItem item)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                PageViewItem viewItem = item as PageViewItem;
                if (viewItem != null && viewItem.treeData != null && viewItem.treeData.data != null)
                {
                    PageInstance selectedPage = viewItem.treeData.data as PageInstance;
                    if (selectedPage != null && selectedPage != FileManager.Instance.CurrentFile?.CurrentPage)
                    {
                        FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, selectedPage);
                    }
                }
            }
            DependencyInjection.Container.Resolve<PageSelection>().InvokePageSelectChanged();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_Select]);
        }

        private void OnDeSelectItem(UTreeItem item)
        {
            DependencyInjection.Container.Resolve<PageSelection>().InvokePageSelectChanged();
        }

        private void OnSelectAllItem()
        {
            DependencyInjection.Container.Resolve<PageSelection>().InvokePageSelectChanged();
        }

        /// <summary>
        /// Records file indexes before the tree moves anything. Pages that GetPageIndex cannot find
        /// (index below 0) are skipped, so this list can be shorter than the dragged data.
        /// </summary>
        private void OnDragBegin(List<UTreeData> dragTreeData)
        {
            listDragBeginIndexs.Clear();
            listDragEndIndexs.Clear();
            if (dragTreeData != null && dragTreeData.Count > 0)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    for (int i = 0; i < dragTreeData.Count; i++)
                    {
                        int index = FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, dragTreeData[i].data as PageInstance);
                        if (index >= 0)
                        {
                            listDragBeginIndexs.Add(index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the drop, reads each dragged page's new tree index. Example: dragging the page at
        /// file index 1 to just after index 3 gives begin [1] and end [3]. MovePage receives both
        /// lists, and an undo record and renumbering follow only when it reports a move.
        /// </summary>
        private void OnDragEnd(List<UTreeData> dragTreeData, UTreeData willReplaceTreeData, UIListTreeCtrl.DragItemStatus dragItemStatus)
        {
            listDragEndIndexs.Clear();
            if (dragTreeData != null && dragTreeData.Count > 0)
            {
                List<PageInstance> draggingPages = new List<PageInstance>();
                for (int i = 0; i < dragTreeData.Count; i++)
                {
                    if (dragTreeData[i].data != null && dragTreeData[i].data is PriviZo.PPTPage.PageInstance)
                    {
                        PriviZo.PPTPage.PageInstance pageInstance = dragTreeData[i].data as PriviZo.PPTPage.PageInstance;
                        draggingPages.Add(pageInstance);
                        int index = _uilstPageView.GetTreeItemIndexByTreeData(pageInstance);
                        if (index >= 0)
                        {
                            listDragEndIndexs.Add(index);
                        }
                    }
                }

                if (draggingPages.Count > 0)
                {
                    bool move = FileManager.Instance.MovePage(FileManager.Instance.CurrentFile, draggingPages, listDragBeginIndexs, listDragEndIndexs);
                    if (move)
                    {
                        //添加move undoredo
                        UndoRedoOperations.UndoRedoPageMove undoRedoMove = new UndoRedoOperations.UndoRedoPageMove(FileManager.Instance.CurrentFile, draggingPages, listDragBeginIndexs, listDragEndIndexs);
                        UndoRedoManager.Instance.AddOperation(undoRedoMove);

                        _uilstPageView.RefreshNumber();
                        RefreshCurrentPageIndexShow();
                    }
                }
            }
            
            // Turns the VerticalLayoutGroup of the drop target's parent back on; the comment on
            // the line explains why.
            willReplaceTreeData.treeItem.transform.parent.GetComponent<VerticalLayoutGroup>().enabled = true;//防止undo或redo后排列不正常
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_Reorder]);
        }

        /// <summary>
        /// Adds items for pages added to the open file. AddItem appends at the end, so when the
        /// insert index is not the last slot, the tree data is moved: it goes right after the tree
        /// position of the file page just before it, or to the given index when that page is not
        /// found. Example: in a 5-page list, a page added at index 2 is appended at slot 5, moved,
        /// and placed at 2 after page 1. e.Indexs must run parallel to e.Pages.
        /// </summary>
        private void OnPageAdded(object sender, PageAddEventArgs e)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (e.File == FileManager.Instance.CurrentFile)
                {
                    List<PageInstance> pages = e.Pages;
                    if (pages != null && pages.Count > 0)
                    {
                        for (int i = 0; i < pages.Count; i++)
                        {
                            PageInstance page = pages[i];
                            if (page != null)
                            {
                                UTreeItem _item = _uilstPageView.AddItem<PageViewItem>(null, page);

                                if (e.Indexs[i] < _uilstPageView.TreeRootList.Count - 1)
                                {
                                    _uilstPageView.TreeRootList.Remove(_item.treeData);
                                    int index = e.Indexs[i];
                                    if (e.Indexs[i] > 0)
                                    {
                                        PageInstance beforePage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, e.Indexs[i] - 1);
                                        int beforeIndex = _uilstPageView.GetTreeItemIndex(beforePage);
                                        if (beforeIndex >= 0)
                                        {
                                            index = beforeIndex + 1;
                                        }
                                    }
                                    _uilstPageView.TreeRootList.Insert(index, _item.treeData);
                                    // Applies the reordered TreeRootList to the control after the
                                    // manual remove and insert.
                                    _uilstPageView.ChangeData();
                                }

                                var pageViewItem = _item as PageViewItem;
                                pageViewItem.onSizeChange -= OnItemSizeChnge;
                                pageViewItem.onSizeChange += OnItemSizeChnge;
                            }
                        }

                        _uilstPageView.RebuildLayout();
                        _uilstPageView.RefreshNumber();

                        // New pages may be hidden ones, for example from a paste, so their hidden
                        // icon and mask are set now.
                        RefreshPagesShowState(pages);
                    }
                    // The counter is updated even when the event carried no pages.
                    RefreshCurrentPageIndexShow();
                }
            }
        }

        /// <summary>
        /// Removes the items of pages deleted from the open file and picks what to select
        /// afterwards. Pages and indexes must be non-empty and of equal length. The choice is made
        /// before removal, while neighbours can still be found: first the item after the highest
        /// removed index, then the item before the lowest, then the file's current page.
        /// </summary>
        private void OnRemovePage(object sender, PageRemoveEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                FileInstance file = e.File;
                List<PageInstance> pages = e.Pages;
                List<int> indexs = e.Indexs;
                if (file != null && pages != null && pages.Count > 0 && indexs != null && indexs.Count > 0 && pages.Count == indexs.Count)
                {
                    List<UTreeData> removeTreeDatas = new List<UTreeData>();
                    int beforeIndex = 0;
                    int selectedPageIndex = 0;
                    PageInstance beforePage = null;
                    PageInstance selectedPage = null;
                    for (int i = 0; i < pages.Count; i++)
                    {
                        PageInstance page = pages[i];

                        // The first entry seeds both extremes; the comparisons below use >= and
                        // <=, so on equal indexes the later page wins.
                        if (i == 0)
                        {
                            beforeIndex = indexs[i];
                            selectedPageIndex = indexs[i];

                            beforePage = page;
                            selectedPage = page;
                        }

                        if (beforeIndex >= indexs[i])
                        {
                            beforeIndex = indexs[i];
                            beforePage = page;
                        }

                        if (selectedPageIndex <= indexs[i])
                        {
                            selectedPageIndex = indexs[i];
                            selectedPage = page;
                        }

                        UTreeData treeData = _uilstPageView.GetTreeData(page);
                        if (treeData != null)
                        {
                            removeTreeDatas.Add(treeData);
                        }
                    }

                    UTreeData selectedTreeData = null;
                    if (selectedPage != null)
                    {
                        // Example: removing indexes 2 and 4 from six pages selects page 5.
                        // Removing 4 and 5 finds no next item, so the page before index 4, page 3,
                        // is selected.
                        selectedTreeData = _uilstPageView.GetNextTreeData(selectedPage);
                    }

                    if (selectedTreeData == null)
                    {
                        selectedTreeData = _uilstPageView.GetPreTreeData(beforePage);
                    }

                    if (selectedTreeData == null)
                    {
                        if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                        {
                            selectedTreeData = _uilstPageView.GetTreeData(FileManager.Instance.CurrentFile.CurrentPage);
                        }
                    }

                    if (removeTreeDatas.Count > 0)
                    {
                        for (int i = 0; i < removeTreeDatas.Count; i++)
                        {
                            _uilstPageView.RemoveItem(removeTreeDatas[i]);
                        }
                        _uilstPageView.RefreshNumber();
                    }
                    
                    if (selectedTreeData != null)
                    {
                        // Runs after the removal, and the bottom counter is refreshed after it.
                        _uilstPageView.SelectItem(selectedTreeData, false, false);
                    }
                    RefreshCurrentPageIndexShow();
                }
            }
        }

        private void OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
        }

        /// <summary>
        /// Mirrors a page switch in the open file into the list selection; the counter updates for
        /// a switch in any file.
        /// </summary>
        private void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile && FileManager.Instance.CurrentFile != null)
            {
                if (_uilstPageView != null)
                {
                    _uilstPageView.SelectItem(FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
            RefreshCurrentPageIndexShow();
        }

        /// <summary>
        /// Applies moves done in FileManager, including undo and redo, to the tree using each
        /// page's previous and target index. Only pages that have tree data are passed. The view
        /// then scrolls to the current page if it was among the moved pages.
        /// </summary>
        private void Instance_OnFileMovePage(object sender, PageMoveEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (e.PageMoveInfos != null && e.PageMoveInfos.Count > 0)
                {
                    if (_uilstPageView != null)
                    {
                        int preIndex = 0;
                        int targetIndex = 0;
                        List<UTreeData> dragTreeDatas = new List<UTreeData>();
                        List<int> preIndexs = new List<int>();
                        List<int> targetIndexs = new List<int>();
                        for (int i = 0; i < e.PageMoveInfos.Count; i++)
                        {
                            PageMoveInfo info = e.PageMoveInfos[i];
                            PageInstance page = info.Page;
                            preIndex = info.PreIndex;
                            targetIndex = info.TargetIndex;
                            UTreeData data = _uilstPageView.GetTreeData(page);
                            if (data != null)
                            {
                                dragTreeDatas.Add(data);
                                preIndexs.Add(preIndex);
                                targetIndexs.Add(targetIndex);
                            }
                        }
                        _uilstPageView.ChangeItemOrder(dragTreeDatas, preIndexs, targetIndexs);
                        _uilstPageView.RefreshNumber();

                        if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                        {
                            UTreeItem _treeitem = null;
                            for (int i = 0; i < dragTreeDatas.Count; i++)
                            {
                                if (dragTreeDatas[i] != null && dragTreeDatas[i].data == FileManager.Instance.CurrentFile.CurrentPage)
                                {
                                    _treeitem = _uilstPageView.GetTreeItem(dragTreeDatas[i]);
                                    break;
                                }
                            }
                            if (_treeitem != null)
                            {
                                _uilstPageView.ScrollToItem(_treeitem.transform as RectTransform);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A file switch rebuilds everything: insets, items, counter and the add button's state.
        /// Hidden icons and masks are then reapplied page by page, since the rebuild creates the
        /// items without them.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            RefreshPageViewListPos();
            RefreshPageView();
            RefreshCurrentPageIndexShow();
            _btnAddNewPage.interactable = FileManager.Instance.CurrentFile != null;

            //当切换的时候，要将隐藏的幻灯片设置为隐藏状态
            if (e.CurrentFile != null)
            {
                for (int i = 0; i < e.CurrentFile.PageCount; i++)
                {
                    PageInstance page = FileManager.Instance.GetPage(e.CurrentFile, i);
                    if (page != null)
                    {
                        UTreeItem _treeitem = _uilstPageView.GetTreeItem(page);
                        if (_treeitem != null)
                        {
                            (_treeitem as PageViewItem).SetHidePageIcon(!page.IsShow);
                            (_treeitem as PageViewItem).SetHidePageMask(!page.IsShow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closing the open file empties the list and disables adding pages; closing any other file
        /// enables the button.
        /// </summary>
        private void OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                _uilstPageView.ClearItems();
                _btnAddNewPage.interactable = false;
            }
            else
            {
                _btnAddNewPage.interactable = true;
            }
        }

        /// <summary>
        /// Selects the file's current page after an import, or the first row when no page is
        /// current (index -1).
        /// </summary>
        private void OnFileImportCompeleted(object sender, FileImportCompeletedEventArgs e)
        {
            if (_uilstPageView != null)
            {
                _uilstPageView.SelectItem(FileManager.Instance.CurrentFile.CurrentPageIndex == -1 ? 0 : FileManager.Instance.CurrentFile.CurrentPageIndex);
            }
        }

        /// <summary>
        /// 显示或者隐藏幻灯片PageView列表需要
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPageDisplayHide(object sender, PageShowEventArgs e)
        {
            // Uses only the changed pages when the event lists any; otherwise all pages in the
            // event are refreshed.
            if (e.changePages.Count > 0)
            {
                RefreshPagesShowState(e.changePages);
            }
            else
            {
                RefreshPagesShowState(e.pages);
            }
        }

        /// <summary>
        /// 刷新幻灯片的状态
        /// </summary>
        /// <param name="pages"></param>
        private void RefreshPagesShowState(List<PageInstance> pages)
        {
            // A null list is ignored; each page goes through RefreshPageShowState.
            if (pages != null)
            {
                foreach (PageInstance page in pages)
                {
                    RefreshPageShowState(page);
                }
            }
        }

        /// <summary>
        /// 刷新所有幻灯片的状态
        /// </summary>
        private void RefreshFilePagesShowState()
        {
            // Goes through every page of the open file; with no file open it does nothing.
            FileInstance fileInstance = FileManager.Instance.CurrentFile;
            if (fileInstance != null)
            {
                for (int i = 0; i < fileInstance.PageCount; i++)
                {
                    PageInstance pageInstance = FileManager.Instance.GetPage(fileInstance, i);
                    RefreshPageShowState(pageInstance);
                }
            }
        }

        /// <summary>
        /// 刷新一个幻灯片状态
        /// </summary>
        /// <param name="page"></param>
        private void RefreshPageShowState(PageInstance page)
        {
            // The hidden icon and the mask are both driven by !IsShow, so they always match; pages
            // without a tree item are skipped.
            if (page != null)
            {
                UTreeItem _treeitem = _uilstPageView.GetTreeItem(page);
                if (_treeitem != null)
                {
                    (_treeitem as PageViewItem).SetHidePageIcon(!page.IsShow);
                    (_treeitem as PageViewItem).SetHidePageMask(!page.IsShow);
                }
            }
        }
        #endregion

        #region 快照相关
        /// <summary>
        /// Takes a thumbnail only for a page with a root that belongs to the open file and whose
        /// item is visible and active in the hierarchy. IsImmediately chooses an immediate
        /// snapshot; otherwise a positive DelayTime chooses a delayed one, and anything else a
        /// normal one.
        /// </summary>
        private void SnapshotHelper_SnapshotPageRequest(object sender, SnapshotPageRequestEventArgs e)
        {
            if (e.Page != null && e.Page.Root != null)
            {
                if (FileManager.Instance.ContainPage(FileManager.Instance.CurrentFile, e.Page))
                {
                    UTreeItem item = _uilstPageView.GetTreeItem(e.Page);
                    if (item != null)
                    {
                        if (item.IsVisiable && item.gameObject.activeInHierarchy)
                        {
                            if (!e.IsImmediately)
                            {
                                if (e.DelayTime > 0)
                                {
                                    SnapshotHandler.SnapshotPageDelay(e.Page, e.DelayTime, false);
                                }
                                else
                                {
                                    SnapshotHandler.SnapshotPage(e.Page);
                                }
                            }
                            else
                            {
                                SnapshotHandler.SnapshotPageImmediately(e.Page, false);
                            }
                        }
                    }
                }
            }
        }

        private void OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            SetSnapShot(e);
        }

        /// <summary>
        /// Maps the snapshot's target GameObject back to its page and sets the texture only when
        /// the page is in the open file and its item is active. Unused assets are unloaded after
        /// each texture is set.
        /// </summary>
        private void SetSnapShot(SnapshotEventArgs args)
        {
            PageInstance page = FileManager.Instance.GetPage(args.Target as GameObject);
            if (page != null)
            {
                if (FileManager.Instance.ContainPage(FileManager.Instance.CurrentFile, page))
                {
                    PageViewItem viewItem = _uilstPageView.GetTreeItem(page) as PageViewItem;
                    if (viewItem != null)
                    {
                        if (viewItem.gameObject.activeInHierarchy)
                        {
                            viewItem.SetSnapshot(args.Texture);
                            AssetUnloadHelper.UnloadUnusedAssets();
                        }
                    }
                }
            }
        }
        #endregion

        #region KeyboardEventListener
        /// <summary>
        /// Handles shortcuts while the panel holds focus. Nothing is done during a drag, and the
        /// else-if chain means only the first matching shortcut runs.
        /// </summary>
        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null && eventinfo.keys != null)
            {
                if (_uilstPageView.isDragging)
                {
                    return;
                }
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SelectAll, eventinfo))
                {
                    // Selection of all items happens only with multiselect enabled, but the
                    // statistic is recorded either way.
                    if (_uilstPageView.EnableMultiselect)
                    {
                        _uilstPageView.SelectAll();
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_A_Page]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Copy, eventinfo))
                {
                    List<PageInstance> pages = GetSelectedPages();
                    ClipboardCopy.Instance.CopyPages(pages);
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_C]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Paste, eventinfo))
                {
                    // An active image cut is confirmed before pasting, so the cut finishes before
                    // paste starts.
                    if (DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode)
                    {
                        DependencyInjection.Container.Resolve<ImageCutEditController>().ConfirmCut(ImageCutEditController.CutOperateType.None, true, false, false);
                    }
                    ClipboardManager.Instance.InvokePaste();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_V]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Cut, eventinfo))
                {
                    List<PageInstance> pages = GetSelectedPages();
                    ClipboardCopy.Instance.CutPages(pages);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo, eventinfo))
                {
                    ProfilerLog.StartRecord("撤销");
                    UndoRedoManager.Instance.Undo();
                    ProfilerLog.EndRecord();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo, eventinfo))
                {
                    ProfilerLog.StartRecord("恢复");
                    UndoRedoManager.Instance.Redo();
                    ProfilerLog.EndRecord();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Delete, eventinfo))
                {
                    List<PageInstance> pages = GetSelectedPages();
                    if (FileManager.Instance.CurrentFile != null && pages != null && pages.Count > 0)
                    {
                        List<UndoRedoOperation> undoRedos = new List<UndoRedoOperation>();
                        // The delete record, wrapped in a multi-operation, is added before
                        // RemovePage runs; the list updates through OnRemovePage.
                        UndoRedoOperations.UndoRedoPageDelete undoRedoDelete = new UndoRedoOperations.UndoRedoPageDelete(FileManager.Instance.CurrentFile, pages);//添加delete
                        undoRedos.Add(undoRedoDelete);
                        SylaTec.UndoRedoOperations.UndoRedoMultiOperations undoRedoOperation = new SylaTec.UndoRedoOperations.UndoRedoMultiOperations(undoRedos);
                        UndoRedoManager.Instance.AddOperation(undoRedoOperation);

                        FileManager.Instance.RemovePage(FileManager.Instance.CurrentFile, pages);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Return, eventinfo))
                {
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        // Inserts a blank page after the current one with an undo record, the same
                        // as the add button.
                        PageInstance page = FileManager.Instance.CreateBlankPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex + 1);

                        if (page != null)
                        {
                            List<PageInstance> pages = new List<PageInstance>();
                            pages.Add(page);
                            UndoRedoOperations.UndoRedoPageAdd undoRedoAdd = new UndoRedoOperations.UndoRedoPageAdd(FileManager.Instance.CurrentFile, pages);//添加快捷键撤销redo
                            UndoRedoManager.Instance.AddOperation(undoRedoAdd);
                            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_M]);
                            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Next_PageOrAnimation]);
                        }
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ChangePageOrderUp, eventinfo))
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        List<UTreeItem> selectItems = _uilstPageView.GetSelectItems();
                        if (selectItems != null && selectItems.Count > 0)
                        {
                            // Starts at the last selected item and walks back to the nearest item
                            // not in the selection; the loop condition stops before index 0. With
                            // no such item, nothing moves and only the statistic is recorded.
                            UTreeItem lastTreeItem = _uilstPageView.GetLastSelectItem();
                            int lastTreeItemIndex = _uilstPageView.GetTreeItemIndexByTreeItem(lastTreeItem);
                            if (lastTreeItemIndex >= 0)
                            {
                                int itemIndex = lastTreeItemIndex;
                                UIDragItem prevTreeItem = null;//能用作前一页的树节点
                                while (--itemIndex > 0)
                                {
                                    UIDragItem item = _uilstPageView.GetTreeItem(itemIndex) as UIDragItem;
                                    if (item != null)
                                    {
                                        if (!selectItems.Contains(item))
                                        {
                                            prevTreeItem = item;
                                            break;
                                        }
                                    }
                                }
                                if (prevTreeItem != null)
                                {

                                    // Reorders the tree first and then reads each page's new tree
                                    // index as its target. Example: selected pages at 3 and 4 with
                                    // 2 unselected give from [3,4] and, after the move, to [2,3].
                                    // MovePage and the undo record use the same lists.
                                    List<UTreeData> selectTreeDatas = _uilstPageView.GetSelectItemData();

                                    List<PageInstance> draggingPages = new List<PageInstance>();
                                    List<int> fromIndex = new List<int>();
                                    for (int i = 0; i < selectTreeDatas.Count; i++)
                                    {
                                        if (selectTreeDatas[i].data != null && selectTreeDatas[i].data is PriviZo.PPTPage.PageInstance)
                                        {
                                            PriviZo.PPTPage.PageInstance pageInstance = selectTreeDatas[i].data as PriviZo.PPTPage.PageInstance;
                                            draggingPages.Add(pageInstance);
                                            int index = _uilstPageView.GetTreeItemIndexByTreeData(pageInstance);
                                            if (index >= 0)
                                            {
                                                fromIndex.Add(index);
                                            }
                                        }
                                    }

                                    // SameLevelPrev places the selection before prevTreeItem; the
                                    // file is changed only when this reports a change.
                                    bool isChange = _uilstPageView.ChangeItemOrder(selectTreeDatas, prevTreeItem, UIListTreeCtrl.DragItemStatus.SameLevelPrev);
                                    if (isChange)
                                    {
                                        List<int> toIndex = new List<int>();
                                        for (int i = 0; i < selectTreeDatas.Count; i++)
                                        {
                                            if (selectTreeDatas[i].data != null && selectTreeDatas[i].data is PriviZo.PPTPage.PageInstance)
                                            {
                                                PriviZo.PPTPage.PageInstance pageInstance = selectTreeDatas[i].data as PriviZo.PPTPage.PageInstance;
                                                int index = _uilstPageView.GetTreeItemIndexByTreeData(pageInstance);
                                                if (index >= 0)
                                                {
                                                    toIndex.Add(index);
                                                }
                                            }
                                        }
                                        isChange = FileManager.Instance.MovePage(FileManager.Instance.CurrentFile, draggingPages, fromIndex, toIndex);
                                        if (isChange)
                                        {
                                            //添加move undoredo
                                            UndoRedoOperations.UndoRedoPageMove undoRedoMove = new UndoRedoOperations.UndoRedoPageMove(FileManager.Instance.CurrentFile, draggingPages, fromIndex, toIndex);
                                            UndoRedoManager.Instance.AddOperation(undoRedoMove);

                                            // Thumbnails and numbers are refreshed here, since the
                                            // tree was reordered directly instead of through
                                            // OnPageMoved.
                                            _uilstPageView.RefreshThumbnail();
                                            _uilstPageView.RefreshNumber();

                                            RefreshCurrentPageIndexShow();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    Dictionary<string, string> addtribute = new Dictionary<string, string>();
                    addtribute.Add("OperateType", "Up");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_UpDown], addtribute);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ChangePageOrderDown, eventinfo))
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        List<UTreeItem> selectItems = _uilstPageView.GetSelectItems();
                        if (selectItems != null && selectItems.Count > 0)
                        {
                            // Mirror of the move-up branch: walks forward from the last selected
                            // item to the nearest unselected item before the item count, and
                            // places the selection after it with SameLevelAfter.
                            UTreeItem lastTreeItem = _uilstPageView.GetLastSelectItem();
                            int lastTreeItemIndex = _uilstPageView.GetTreeItemIndexByTreeItem(lastTreeItem);
                            if (lastTreeItemIndex >= 0)
                            {
                                int itemIndex = lastTreeItemIndex;
                                UIDragItem nextTreeItem = null;//能用作后一页的树节点
                                int treeItemCount = _uilstPageView.GetTreeItemCount();
                                while (++itemIndex < treeItemCount)
                                {
                                    UIDragItem item = _uilstPageView.GetTreeItem(itemIndex) as UIDragItem;
                                    if (item != null)
                                    {
                                        if (!selectItems.Contains(item))
                                        {
                                            nextTreeItem = item;
                                            break;
                                        }
                                    }
                                }

                                if (nextTreeItem != null)
                                {
                                    List<UTreeData> selectTreeDatas = _uilstPageView.GetSelectItemData();

                                    List<PageInstance> draggingPages = new List<PageInstance>();
                                    List<int> fromIndex = new List<int>();
                                    for (int i = 0; i < selectTreeDatas.Count; i++)
                                    {
                                        if (selectTreeDatas[i].data != null && selectTreeDatas[i].data is PriviZo.PPTPage.PageInstance)
                                        {
                                            PriviZo.PPTPage.PageInstance pageInstance = selectTreeDatas[i].data as PriviZo.PPTPage.PageInstance;
                                            draggingPages.Add(pageInstance);
                                            int index = _uilstPageView.GetTreeItemIndexByTreeData(pageInstance);
                                            if (index >= 0)
                                            {
                                                fromIndex.Add(index);
                                            }
                                        }
                                    }

                                    bool isChange = _uilstPageView.ChangeItemOrder(selectTreeDatas, nextTreeItem, UIListTreeCtrl.DragItemStatus.SameLevelAfter);
                                    if (isChange)
                                    {
                                        List<int> toIndex = new List<int>();
                                        for (int i = 0; i < selectTreeDatas.Count; i++)
                                        {
                                            if (selectTreeDatas[i].data != null && selectTreeDatas[i].data is PriviZo.PPTPage.PageInstance)
                                            {
                                                PriviZo.PPTPage.PageInstance pageInstance = selectTreeDatas[i].data as PriviZo.PPTPage.PageInstance;
                                                int index = _uilstPageView.GetTreeItemIndexByTreeData(pageInstance);
                                                if (index >= 0)
                                                {
                                                    toIndex.Add(index);
                                                }
                                            }
                                        }
                                        isChange = FileManager.Instance.MovePage(FileManager.Instance.CurrentFile, draggingPages, fromIndex, toIndex);
                                        if (isChange)
                                        {
                                            //添加move undoredo
                                            UndoRedoOperations.UndoRedoPageMove undoRedoMove = new UndoRedoOperations.UndoRedoPageMove(FileManager.Instance.CurrentFile, draggingPages, fromIndex, toIndex);
                                            UndoRedoManager.Instance.AddOperation(undoRedoMove);

                                            _uilstPageView.RefreshThumbnail();
                                            _uilstPageView.RefreshNumber();

                                            RefreshCurrentPageIndexShow();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    Dictionary<string, string> addtribute = new Dictionary<string, string>();
                    addtribute.Add("OperateType", "Down");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_UpDown], addtribute);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.PageViewListNextPage, eventinfo))
                {
                    // Next-page navigation works only in Play. It clears the multi-selection and
                    // switches to the page at current index + 1; nothing happens when GetPage
                    // returns null.
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {
                        if (FileManager.Instance.CurrentFile != null)
                        {
                            PageInstance nextPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                            if(nextPage != null)
                            {
                                _uilstPageView.DeselectMultiSelectItem();
                                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, nextPage);
                                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Next_PageOrAnimation]);
                            }
                        }
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.PageViewListPrePage, eventinfo))
                {
                    // Same as the next-page branch but with index - 1. The statistic is recorded
                    // on every press, while the next-page one is recorded only when a switch
                    // happens.
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {
                        if (FileManager.Instance.CurrentFile != null)
                        {
                            PageInstance nextPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex - 1);
                            if(nextPage != null)
                            {
                                _uilstPageView.DeselectMultiSelectItem();
                                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, nextPage);
                            }
                        }
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Prev_PageOrAnimation]);
                }
            }
        }
        #endregion

        /// <summary>
        ///获取列表中选择的Page
        /// </summary>
        /// <returns></returns>
        public List<PageInstance> GetSelectedPages()
        {
            // Never returns null. An empty list means nothing is selected; items whose data is not
            // a PageInstance are skipped.
            List<PageInstance> pages = new List<PageInstance>();

            List<UTreeItem> items = _uilstPageView.GetSelectItems();
            if (items != null && items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].treeData.data is PageInstance)
                    {
                        PageInstance page = items[i].treeData.data as PageInstance;
                        pages.Add(page);
                    }
                }
            }
            return pages;
        }

        /// <summary>
        /// Each new item's transition button leads to OnTransition; OnItemRemove removes the same
        /// listener.
        /// </summary>
        private void OnItemCreated(UTreeItem item)
        {
            PageViewItem viewItem = item as PageViewItem;
            if (viewItem != null)
            {
                viewItem.onTransition.AddListener(OnTransition);
            }
        }

        /// <summary>
        /// Removing the listener stops a removed item from still calling OnTransition.
        /// </summary>
        private void OnItemRemove(UTreeItem item)
        {
            PageViewItem viewItem = item as PageViewItem;
            if (viewItem != null)
            {
                viewItem.onTransition.RemoveListener(OnTransition);
            }
        }

        /// <summary>
        /// 点击过渡设置
        /// </summary>
        private void OnTransition(PageViewItem item)
        {
            // When the clicked item is not already selected, it is passed to SelectItem before
            // DlgTransition opens.
            List<UTreeItem> selectItems = _uilstPageView.GetSelectItems();
            if (selectItems != null)
            {
                if (!selectItems.Contains(item))
                {
                    _uilstPageView.SelectItem(item, false, false);
                }
            }

            UIManager.Instance.Open<DlgTransition>();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_ThransitionSet]);
        }

        #region IKeyboardResponser
        /// <summary>
        /// Focus makes this panel both the current and the default keyboard responder, registers it
        /// for keyboard input and makes it the clipboard responder.
        /// </summary>
        public override void GotFocus()
        {
            //接收KeyboardGeneratorControl的响应
            KeyboardGeneralControl.Instance.SetCurrentResponser(this);
            KeyboardGeneralControl.Instance.SetDefaultResponser(this);
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(gameObject, OnKeyboardEventListener);
            ClipboardResponControl.Instance.SetCurrentResponser(this);
        }

        /// <summary>
        /// Only the keyboard input target is removed here; the responder registrations stay until
        /// OnExit removes them.
        /// </summary>
        public override void LostFocus()
        {
            //取消接收KeyboardInputControl的响应
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(gameObject);
        }

        /// <summary>
        /// Keyboard input reaching the panel as a responder goes to the same handler as input from
        /// KeyboardInputControl.
        /// </summary>
        public void Response(KeyboardManager.ResonseInfo eventinfo)
        {
            OnKeyboardEventListener(eventinfo);
        }
        #endregion

        /// <summary>
        /// In Play, when focus passes to AppManager.Instance, the list is told through
        /// OnFocuseScene.
        /// </summary>
        private void Instance_OnFocusChanged(object sender, UIFocusChangedEventArgs e)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (e.CurrentFocus == AppManager.Instance)
                {
                    _uilstPageView.OnFocuseScene();
                }
            }
        }

        #region 处理2D展示的渲染事件,渲染完成后出现可点击多按钮

        private void OnParsePageInsertCompeleted(string pageID)
        {
            // A page whose parse insertion completes gets its loading mask turned on.
            SetPageMaskEnabled(pageID, true);
        }
        private void OnParsePageItemsCompleted(string fileId, string pageID)
        {
            // The mask is turned off once the page's items finish parsing; fileId is not used for
            // the match.
            SetPageMaskEnabled(pageID, false);
        }
        private void OnAddRenderItemCompleted(string pageID)
        {
        }
        private void SetPageMaskEnabled(string pageID, bool active)
        {
            // Goes through every item and sets the mask on each item whose page has the given
            // PageID.
            if (_uilstPageView != null && _uilstPageView.ItemList != null)
            {
                for (int i = 0; i < _uilstPageView.ItemList.Count; i++)
                {
                    UTreeItem item = _uilstPageView.ItemList[i];
                    if (item is PageViewItem)
                    {
                        PageViewItem page = item as PageViewItem;
                        if (page != null && page.treeData != null && page.treeData.data is PageInstance)
                        {
                            if ((page.treeData.data as PageInstance).PageID == pageID)
                            {
                                page.MaskEnabled = active;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 底部 页码显示
        /// <summary>
        /// Example: current index 0 in a 12-page file shows "1" and "/12". With no file it shows
        /// "0" and "/0", and an index of -1 also shows "0". The bottom row is laid out again at
        /// once so it fits the new text.
        /// </summary>
        private void RefreshCurrentPageIndexShow()
        {
            if (_pageIndexContainer != null)
            {
                if (textCurrentPageIndexText != null)
                {
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        textCurrentPageIndexText.text = (FileManager.Instance.CurrentFile.CurrentPageIndex + 1).ToString();
                    }
                    else
                    {
                        textCurrentPageIndexText.text = "0";
                    }
                }
                if (textCurrentFilePageCountText != null)
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount != 0)
                    {
                        textCurrentFilePageCountText.text = string.Format("/{0}", FileManager.Instance.CurrentFile?.PageCount);
                    }
                    else
                    {
                        textCurrentFilePageCountText.text = "/0";
                    }
                }

                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransBottomContainer);
            }
        }

        /// <summary>
        /// Keeps the vertical scrollbar handle at least 0.3 of the track, so long lists still have
        /// a handle large enough to grab.
        /// </summary>
        private void ControlScrollHandle(ScrollRect scrollRect)
        {
            Scrollbar scr = scrollRect.verticalScrollbar;
            if(scr != null && scr.size < 0.3f)
            {
                scr.size = 0.3f;
            }
        }
        #endregion

        #region UnExpected Exit
        private void OnTransitExit(object sender, EventArgs e)
        {
        }
        #endregion

        #region Window resize

        /// <summary>
        /// While a file is open and the presenter view is not switching monitors, a window size
        /// change stops the running transition effect.
        /// </summary>
        private void OnWindowSizeChanged(int width, int height)
        {
            if(FileManager.Instance.CurrentFile != null && !PresenterViewController.Instance.IsSwichMointor)
            {
                TransitionPlayControl.Instance.StopEffect();
            }
        }

        /// <summary>
        /// Same rule as the resize handler, applied to window style changes.
        /// </summary>
        private void Instance_OnWindowStyleChanged(object sender, WindowStyleEventArgs e)
        {
            if (FileManager.Instance.CurrentFile != null && !PresenterViewController.Instance.IsSwichMointor)
            {
                TransitionPlayControl.Instance.StopEffect();
            }
        }
        #endregion

        #region Clipboard
        /// <summary>
        /// Clipboard responder entry: copies the selected pages, the same as the copy shortcut.
        /// </summary>
        public void Copy()
        {
            List<PageInstance> pages = GetSelectedPages();
            ClipboardCopy.Instance.CopyPages(pages);
        }

        public void Cut()
        {
            List<PageInstance> pages = GetSelectedPages();
            ClipboardCopy.Instance.CutPages(pages);
        }

        public void Paste()
        {
            ClipboardManager.Instance.InvokePaste();
        }

        /// <summary>
        /// Returns the number of selected pages; 0 when nothing is selected.
        /// </summary>
        public int GetCutCopyTargetCount()
        {
            int count = 0;
            List<PageInstance> pages = GetSelectedPages();
            if (pages != null)
                count = pages.Count;
            return count;
        }
        #endregion

        /// <summary>
        /// True when no selected page is shown, which includes an empty selection. Example: three
        /// selected pages with one shown give false. The context menu uses it to choose between
        /// Show and Hide.
        /// </summary>
        public bool SelectedPagesIsHide()
        {
            bool hide = true;
            List<PageInstance> pages = GetSelectedPages();
            if (pages != null)
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    if (pages[i].IsShow)
                    {
                        hide = false;
                    }
                }
            }
            return hide;
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Replaces the hover tip set in OnEnter with the multilanguage text; it needs
            // _btnAddNewPage to be assigned.
            MouseHoverTip.AddMouseHoverTip(_btnAddNewPage.gameObject, MultiLanguageDef.TIP_BtnAddNewPage, TextAnchor.MiddleLeft);
        }

        public void RegisterPgViewListWidthChanged(PgViewListWidthChangedDelegate callback)
        {
            // Does nothing before OnEnter creates the drag control.
            if (_dragResizeCtrl != null)
            {
                _dragResizeCtrl.RegisterPgViewListWidthChangedEvt(callback);
            }
        }

        /// <summary>
        /// Item size changes can arrive from many items in one frame, but only the first in each
        /// frame updates the scroll sensitivity. For example, 40 items resizing together cause one
        /// update.
        /// </summary>
        private void OnItemSizeChnge(Vector2 size)
        {
            if (_itemChangeFrameCount != Time.frameCount)
            {
                _itemChangeFrameCount = Time.frameCount;
                UpdateScrollIdentiry(size);
            }
        }

        private void SetScrollIdentiry()
        {
            // Uses the size PageViewItem computes for an item, so sensitivity is set before any
            // item exists.
            UpdateScrollIdentiry(PageViewItem.CalcPageViewSize());
        }

        private void UpdateScrollIdentiry(Vector2 size)
        {
            if (_scrollView != null)
            {
                if (_scrollView.content != null)
                {
                    var layout = _scrollView.content.GetComponent<VerticalLayoutGroup>();
                    if (layout != null)
                    {
                        // Adds the layout spacing to the item height. Example: an item 120 high
                        // with spacing 8 gives a sensitivity of 128, so one unit of scroll moves
                        // about one item plus its gap.
                        size.y += layout.spacing;
                    }
                }

                _scrollView.scrollSensitivity = size.y;
            }
        }
    }
}
