/*
 * Main editing window that finds its UI nodes by hierarchy path, wires each button to a handler,
 * and keeps buttons and panels in step with the file, page, undo, scale, selection and download
 * state reported by singleton managers. OnEnter builds everything and subscribes to file, page,
 * scale, state, double-click and selection events, which OnExit removes; OnEnable and OnDisable
 * add and remove the undo-redo, import, scroll, action, AI and mobile-close handlers. Ribbon tabs
 * are registered in _menuBarToggle by menu bar type, and OnSwitchToMenuBar is the one path that
 * turns a tab on from code, used by scroll, double-click, selection and action handlers. The left
 * and right side containers stack dialogs in layers so that only the top layer stays visible. Two
 * "opening" record lists decide whether the create-page button shows while files load.
 */
using _3DPPT_IMAGE;
using Autofac;
using DG.Tweening;
using ND3DPPTCommon;
using GalroRo;
using EltaTix;
using EltaTix.ImportItem;
using EltaTix.UI.Image;
using EltaTix.UndoRedoOperations;
using EltaTix.VoiceControl;
using SylaTec;
using SylaTec.LO;
using PriviZo;
using PriviZo.Clipboard;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.InputEvent;
using PriviZo.MediaComponent;
using PriviZo.MobileControl;
using PriviZo.Model;
using PriviZo.Network.ContentManager;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.ShapeComponent;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Autofac.DependencyInjection;
using EMouseEvent = PriviZo.InputEvent.EMouseEvent;
using EMouseKey = PriviZo.InputEvent.EMouseKey;

namespace EltaTix
{
    using SylaTec;
    /// <summary>
    /// 视图-主界面，主界面显示的元素，调用各个came管理器，规划渲染编辑内容
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmain.ab")]
    public class DlgMain : DlgFocusable, IRightContainer
    {
        /// <summary>
        /// Raised by EditPanelMove after the ribbon panel is moved, with the panel's rect height as
        /// the offset and the new shown state, so subscribers can shift their own layout by the
        /// same distance.
        /// </summary>
        public delegate void EditPanelDelegate(float offset, bool bShow);

        /// <summary>
        /// User-chosen layout mode, changed only by ShowEditArea: true keeps the ribbon panel
        /// pinned open; false is the collapsed mode where the panel slides in when a tab is clicked
        /// and hides on any mouse event outside it.
        /// </summary>
        private bool _isShowEditArea = true;
        private Button btnMinimize = null;
        private Button btnMaxmize = null;
        private Button btnWindowmize = null;

        private Button btnCloseApp = null;
        private Button btnActivity = null;
        private Button _hideEditArea = null;
        private Button _showEditArea = null;
        /// <summary>
        /// Whether the ribbon panel is displayed right now, as opposed to the mode in
        /// _isShowEditArea; EditPanelMove compares against it to skip a move to the state it is
        /// already in. OnEnter seeds it from the panel's active flag.
        /// </summary>
        private bool _editPanelIsShow = false;
        private Transform _titleBarTran = null;
        private Transform _editPanel = null;
        private Transform _autoBackupPanel = null;
        private Image _editPanelMaskImage = null;
        private Transform _menuPanel = null;
        /// <summary>
        /// One-shot flag set by OnSwitchToMenuBar just before it turns a toggle on in collapsed
        /// mode, so MenuBarOnValueChanged can consume it and not slide the panel in for a switch
        /// made by code.
        /// </summary>
        private bool _isCodeSwitchToMenuBar;
        /// <summary>
        /// Menu bar component type mapped to its bar and tab toggle, filled by BindMenuBar in
        /// OnEnter; the scroll handler steps through its values in enumeration order to find the
        /// neighbouring tab.
        /// </summary>
        private Dictionary<Type, MenuBarInfo> _menuBarToggle = new Dictionary<Type, MenuBarInfo>();

        //底部
        private Button btnPlayCurrent = null;
        private Button btnNormalScale = null;
        private Button btnDecScale = null;
        private Button btnAddScale = null;
        private Text textScaleValue = null;
        private Slider sliderScale = null;

        //标题栏按钮
        private RectTransform _toolBtnPanel = null;
        private Button _btnSave = null;
        private Button _btnUndo = null;
        private Button _btnRedo = null;
        private Button _btnPlay = null;
        private Button _btnOpen = null;
        private Button _btnSaveMore = null;
        private Button _btnRecord = null;
        private Image _bgBtnSave = null;
        private Image _bgBtnSaveMore = null;
        private Image _bgUpdateTip = null;
        private Text _txtBtnVoice = null;
        /// <summary>
        /// Link-enabled text in the auto-backup panel; a click on its link runs
        /// OnBackupRestoreClick.
        /// </summary>
        private LinkImageText _txtBackup = null;

        // 容器左
        private Transform transLeftContainer = null;
        private Transform transLeftObliqueContainer = null;
        /// <summary>
        /// Left-side dialogs grouped by hierarchy layer; OnExit closes every dialog listed here and
        /// InspectLeftContainer checks them for an active one, while the layered show and hide
        /// logic of the left side works on leftContainerInfo.
        /// </summary>
        private Dictionary<int /*hierarchy*/, List<DlgBase>> dicLeftContainerDlgs = new Dictionary<int, List<DlgBase>>();
        /// <summary>
        /// Left container groups, each a Hierarchy, a Context and a dialog list; the group with the
        /// highest Hierarchy, ties broken by highest Context, is the one treated as on top by
        /// GetMaxHierarchyAndContextInfo.
        /// </summary>
        private List<DlgMainContainerItemInfo> leftContainerInfo = new List<DlgMainContainerItemInfo>();

        // 容器右
        private Transform transRightContainer = null;
        private Transform transRightObliqueContainer = null;
        /// <summary>
        /// Right container layers keyed by hierarchy; the largest key is the visible layer.
        /// ShowInRightContainer opens a new layer at max key plus one, so the first dialog on an
        /// empty side lands at key 0 and is parented to the oblique container.
        /// </summary>
        private Dictionary<int, List<DlgBase>> dicRightContainerDlgs = new Dictionary<int, List<DlgBase>>();

        //推送下载按钮
        private Button _pptSceneInsertBtn=null;
        private Button btnDownload = null;
        private Image btnDownloadImg = null;
        private Transform _loadingAnim = null;
        private Transform _singleDigit = null;
        private Transform _hundredsDigit = null;
        private Transform _thousandsTrans = null;
        private Text _loadedNum = null;
        private Transform _loadFailTrans = null;
        /// <summary>
        /// Success and failure counts behind the download button badge; RegisterDownLoadNum raises
        /// them and ClearDownLoadShow resets both to zero when the download list is opened.
        /// </summary>
        private int _downSucessNum = 0;
        private int _downFailNum = 0;
        //连接手机
        private Button btnConnectPhone = null;
        private Text _txtConnectPhone = null;

        private Button btnFiletransfer = null;
        private Text _textFiletransfer = null;
        private Image imgConnectPhoneBgPanel = null;
        private Image imgConnectPhonePanel = null;
        private RawImage rawConnectQRCode = null;
        private Button btnCloseConnectPanel = null;


        // 文件按钮
        private Button btnFile = null;
        private Text txtFile = null;
        private UICreatePageBtn btnNoPage = null;
        private RectTransform _dlgMainRectTrans = null;
        private PageViewList _pgViewList = null;
        public EditPanelDelegate EditPanelEvt;
        private RectTransform _bottomPanelRectTrans = null;
        /// <summary>
        /// Built in OnEnter once the bottom panel is found; the page view list width callback calls
        /// it with the new size and the list's minimum and maximum widths so the bottom toolbar can
        /// follow the list's right edge.
        /// </summary>
        private Action<Vector2, float, float> _refreshBottomPanelAct = null;
        private DownloadListView _downloadListView = null;
        /// <summary>
        /// Tween of the ribbon panel; EditPanelMove rewinds it when it is still playing and flips
        /// _editPanelIsShow to match the rewound state.
        /// </summary>
        private Tween _editPanelTween = null;
        /// <summary>
        /// Paths of non-.pptx files whose open has started but not yet completed, been cancelled or
        /// been closed; while any entry remains and no current file exists, the create-page button
        /// stays hidden.
        /// </summary>
        private List<string> listOpeningFilePathRecord = new List<string>();
        /// <summary>
        /// File instances whose open is still pending; used like the path list, and also to hide
        /// the create-page button when the current file itself is still loading.
        /// </summary>
        private List<FileInstance> listOpeningFileRecord = new List<FileInstance>();

        /// <summary>
        /// Read-only view of the layout mode; true means the ribbon panel is pinned open.
        /// </summary>
        public bool IsShowEditArea
        {
            get { return _isShowEditArea; }
        }

        public Button BtnPlayCurrent
        {
            get
            {
                return btnPlayCurrent;
            }

            set
            {
                btnPlayCurrent = value;
            }
        }

        #region 暴露的API
        /// <summary>
        /// The floating create-page button shown when the current file has no pages or no file is
        /// open.
        /// </summary>
        public UICreatePageBtn BtnNoPage
        {
            get
            {
                return btnNoPage;
            }
        }

        public RectTransform DlgMainRectTrans
        {
            get
            {
                return _dlgMainRectTrans;
            }

            set
            {
                _dlgMainRectTrans = value;
            }
        }
        #endregion//暴露的API
        /// <summary>
        /// Builds the whole window; the order matters: _titleBarTran must be found first since most
        /// buttons are looked up under it, the left container is filled before the bottom panel so
        /// lastPgViewWidth is known, and manager subscriptions, backup, language and switch effect
        /// setup run last, after every control they touch exists.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            _dlgMainRectTrans = this.transform as RectTransform;
            _titleBarTran = this.transform.Find("Titlebar");

            btnDownload = _titleBarTran.Find("TitleRightBtnPanel/BtnDownLoad").GetComponent<Button>();
            // Visibility of each optional title button is decided by a module configuration key;
            // several of the following buttons repeat this pattern with their own keys.
            btnDownload?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("TitleBtnDownLoad"));
            btnDownloadImg = btnDownload.gameObject.GetComponent<Image>();
            btnDownload.onClick.AddListener(OnBtnDownloadClick);
            _loadingAnim = btnDownload.transform.Find("LoadingAnim");
            _singleDigit = btnDownload.transform.Find("SingleDigit");
            _hundredsDigit = btnDownload.transform.Find("Hundreds");
            _thousandsTrans = btnDownload.transform.Find("Thousands");
            _loadedNum = btnDownload.transform.Find("LoadedNum").GetComponent<Text>();
            _loadFailTrans = btnDownload.transform.Find("LoadFail");
            // Resting badge state: icon fully opaque and every count, failure and loading element
            // hidden until the download manager reports activity.
            btnDownloadImg.color = new Color(1, 1, 1, 1);
            _loadingAnim.gameObject.SetActive(false);
            _singleDigit.gameObject.SetActive(false);
            _hundredsDigit.gameObject.SetActive(false);
            _thousandsTrans.gameObject.SetActive(false);
            _loadedNum.gameObject.SetActive(false);
            _loadFailTrans.gameObject.SetActive(false);
            MouseHoverTip.AddMouseHoverTip(btnDownload.gameObject, "下载管理器", TextAnchor.MiddleLeft);
            // The manager's callbacks are assigned, not added to, so this window replaces any
            // earlier handler: each finished download calls RegisterDownLoadNum with its success
            // flag, and the start or end of loading calls SetDownloadState.
            HttpDownloadBigFileManager.Instance.RegisterDownLoadNumEvent = RegisterDownLoadNum;
            HttpDownloadBigFileManager.Instance.SetDownloadStateEvent = SetDownloadState;
            {
                if (_titleBarTran != null)
                {
                    var filesPanel = _titleBarTran.Find("FilesPanel");
                    if (filesPanel != null)
                    {
                        // FilesPanel is added at runtime to the existing node, so the prefab does
                        // not need to carry the component.
                        filesPanel.gameObject.AddComponent<FilesPanel>();
                    }
                    else
                    {
                        UnityEngine.Debug.LogError(" ## Uni Output ## cls:DlgMain func:OnEnter info: Transform files panel failed ! ");
                    }
                }
            }
            btnMinimize = _titleBarTran.Find("TitleRightBtnPanel/BtnMinimize").GetComponent<Button>();
            btnMinimize.onClick.AddListener(OnBtnMinimizeClick);

            btnMaxmize = _titleBarTran.Find("TitleRightBtnPanel/BtnMaxmize").GetComponent<Button>();
            btnMaxmize.onClick.AddListener(OnBtnMaxmizeClick);

            btnWindowmize = _titleBarTran.Find("TitleRightBtnPanel/BtnWindowmize").GetComponent<Button>();
            // The restore-window button starts hidden; OnWindowModeChangeNotify swaps it with the
            // maximize button when the window style changes.
            btnWindowmize.gameObject.SetActive(false);
            btnWindowmize.onClick.AddListener(OnBtnWindowmizeClick);

            btnCloseApp = _titleBarTran.Find("TitleRightBtnPanel/BtnCloseApp").GetComponent<Button>();
            btnCloseApp.onClick.AddListener(OnBtnCloseAppClick);

            //files count
            var filesCount = _titleBarTran.Find("TitleRightBtnPanel/FilesCount");
            // FilesCountUI is attached at runtime to the files-count node under the title bar's
            // right button panel.
            filesCount.AddComponent<FilesCountUI>();

            _hideEditArea = TransformHelper.FindComponent<Button>(_titleBarTran, "TitleRightBtnPanel/BtnHideEdit", OnHideEditEvent);
            _showEditArea = TransformHelper.FindComponent<Button>(_titleBarTran, "TitleRightBtnPanel/BtnShowEdit", OnShowEditEvent);
            btnActivity = TransformHelper.FindComponent<Button>(_titleBarTran, "TitleRightBtnPanel/BtnActivity", OnBtnActivity);
            // One configuration key hides both the hide and show edit-area buttons, so when it is
            // off the collapsed ribbon mode cannot be entered from the title bar.
            if (!ModuleUIManager.Instance.IsItemActive("TitleBtnBtnHideEdit"))
            {
                _hideEditArea.gameObject.SetActive(false);
                _showEditArea.gameObject.SetActive(false);
            }

            _editPanel = this.transform.Find("EditPanelMask/EditPanel");
            if (_editPanel == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: editPanel not found !! ");
            }

            _editPanelMaskImage = this.transform.Find("EditPanelMask").GetComponent<Image>();
            if (_editPanelMaskImage == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: editPanel Mask Img not found !! ");
            }
            // The mask image starts disabled; ShowEditArea enables it while a switch is under way
            // and EditPanelMove disables it once the panel has moved.
            ShowEditPanelMaskImage(false);

            // Seeded from the prefab's active state so that the first EditPanelMove compares
            // against the panel's real visibility.
            _editPanelIsShow = _editPanel.gameObject.activeSelf;
            _menuPanel = this.transform.Find("ToggleMenuPanel");
            if (_menuPanel == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: menuPanel not found !! ");
            }

            var editPanelImg = _editPanel.Find("EditPanelBG").GetComponent<Image>();
            if (editPanelImg == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: editPanel Img not found !! ");
            }
            if (editPanelImg != null)
            {
                // Unity skips raycast hits on pixels whose alpha is below 0.1, so fully
                // transparent parts of the ribbon background let clicks pass to what lies behind.
                editPanelImg.alphaHitTestMinimumThreshold = 0.1f;
            }



            btnConnectPhone = _titleBarTran.FindDeepChildComponent<Button>("TitleRightBtnPanel/BtnConnectPhone");
            if (btnConnectPhone == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: connect Phone Btn not found !! ");
            }
            btnConnectPhone.onClick.AddListener(OnBtnConnectPhoneClick);

            _txtConnectPhone = _titleBarTran.FindDeepChildComponent<Text>("TitleRightBtnPanel/BtnConnectPhone/Text");
            if (_txtConnectPhone == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: connect Phone Text not found !! ");
            }
            // A MultiLanguageHelper is added at runtime with the simplified Chinese default text,
            // and UpdateLanguageKey binds it to the key that supplies the text in other languages.
            MultiLanguageHelper strElement_Mobile_BtnConnect = _txtConnectPhone.transform.AddComponent<MultiLanguageHelper>();
            strElement_Mobile_BtnConnect.SimplifiedChineseContent = "手机遥控";
            strElement_Mobile_BtnConnect.UpdateLanguageKey("Mobile_BtnConnect");
            btnConnectPhone.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("TitleBtnConnectPhone"));


            btnFiletransfer = _titleBarTran.FindDeepChildComponent<Button>("TitleRightBtnPanel/BtnFiletransfer");
            if (btnFiletransfer == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: file Transfer not found !! ");
            }
            btnFiletransfer.onClick.AddListener(OnBtnFiletransferClick);

            _textFiletransfer = _titleBarTran.FindDeepChildComponent<Text>("TitleRightBtnPanel/BtnFiletransfer/Text");
            if (_textFiletransfer == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: file Transfer text not found !! ");
            }
            MultiLanguageHelper strElement_Mobile_BtnTransfer = _textFiletransfer.transform.AddComponent<MultiLanguageHelper>();
            strElement_Mobile_BtnTransfer.SimplifiedChineseContent = "手机传输";
            strElement_Mobile_BtnTransfer.UpdateLanguageKey("Mobile_BtnTransfer");
            btnFiletransfer.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("TitleBtnFiletransfer"));

            _btnRecord = _titleBarTran.FindDeepChildComponent<Button>("TitleRightBtnPanel/BtnRecord", true);
            if (_btnRecord == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: record Btn not found !! ");
            }
            _btnRecord.onClick.AddListener(OnRecord);

            MouseHoverTip.AddMouseHoverTip(_btnRecord.gameObject, "录制", TextAnchor.MiddleLeft);
            _btnRecord?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("TitleBtnRecord"));

            imgConnectPhoneBgPanel = this.transform.Find("MobileConnecBgtPanel").GetComponent<Image>();
            if (imgConnectPhoneBgPanel == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: connect phone Bg Panel not found !! ");
            }
            imgConnectPhoneBgPanel.gameObject.SetActive(false);
            // A pointer press on the dimmed background behind the phone panel closes the panel.
            PointerDownEventListener.Get(imgConnectPhoneBgPanel.gameObject).AddListener(OnImgConnectPhoneBgPanelPointDown);
            imgConnectPhonePanel = this.transform.Find("MobileConnecBgtPanel/MobileConnectPanel").GetComponent<Image>();
            if (imgConnectPhonePanel != null)
            {
                var tempText = imgConnectPhonePanel.transform.Find("BottomLeftDescTips");
                if (tempText != null)
                {
                    var mplh = tempText.GetComponent<MultiLanguageHelper>();
                    if (mplh != null)
                    {
                        // Whenever the localized tip text below the QR code is set,
                        // SetMobilePanelHeight resizes the phone panel to fit the new text height.
                        mplh.OnSetContentEvent += SetMobilePanelHeight;
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: connect phone Panel img not found !! ");
            }
            PointerDownEventListener.Get(imgConnectPhonePanel.gameObject).AddListener(OnImgConnectPhonePanelPointDown);

            rawConnectQRCode = this.transform.FindDeepChildComponent<RawImage>("MobileConnecBgtPanel/MobileConnectPanel/ConnectQRCodeImage");
            if (rawConnectQRCode == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: raw Connect QRCode not found !! ");
            }

            btnCloseConnectPanel = this.transform.FindDeepChildComponent<Button>("MobileConnecBgtPanel/MobileConnectPanel/BtnCloseConnectPanel");
            if (btnCloseConnectPanel == null)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:DlgMain func:Enter info: close Connect Panel not found !! ");
            }
            btnCloseConnectPanel.onClick.AddListener(OnBtnCloseConnectPannelClick);
            imgConnectPhonePanel.transform.Find("BottomLeftDescTips").GetComponent<MultiLanguageHelper>().OnSetContentEvent += SetMobilePanelHeight;


            Transform tranBtnNoPage = this.transform.Find("BtnNoPage");
            if (tranBtnNoPage != null)
            {
                // GetOrAddComponent reuses a UICreatePageBtn already on the node, and Register
                // hooks OnBtnNoPageClick as its click action.
                btnNoPage = tranBtnNoPage.gameObject.GetOrAddComponent<UICreatePageBtn>();
                if (btnNoPage != null)
                {
                    btnNoPage.Register(OnBtnNoPageClick);
                }
            }
            else
            {
                UnityEngine.Debug.LogError(" ## Uni Output ## cls:DlgMain func:OnEnter info: not found Transform Btn No Page !");
            }

            //查找标题栏文件按钮
            if (_titleBarTran != null)
            {
                Transform tranToolBtnPanel = _titleBarTran.transform.Find("BtnMenuPanel");
                if (tranToolBtnPanel != null)
                {
                    // Its anchored x is later copied by OnBtnSaveAsClick to align the save menu
                    // under the title bar's tool buttons.
                    _toolBtnPanel = tranToolBtnPanel.gameObject.GetComponent<RectTransform>();
                    if (_toolBtnPanel == null)
                    {
                        UnityEngine.Debug.LogError(" ## Uni Output ## cls:DlgMain func:OnEnter info: Button tool buttons panel find rect failed !! ");
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError(" ## Uni Output ## cls:DlgMain func:OnEnter info: Button tool buttons panel !! ");
                }
            }

            _btnSave = _titleBarTran.FindDeepChildComponent<Button>("BtnMenuPanel/BtnSavePanel/BtnSave");
            _btnSave.onClick.AddListener(OnBtnSaveClick);

            _bgBtnSave = _titleBarTran.FindDeepChildComponent<Image>("BtnMenuPanel/BtnSavePanel/BgSave");

            _btnSaveMore = _titleBarTran.FindDeepChildComponent<Button>("BtnMenuPanel/BtnSavePanel/BtnSaveMore");
            if (_btnSaveMore != null)
            {
                // The lambda passes the save-more button's own object to OnBtnSaveAsClick, which
                // opens the save menu.
                _btnSaveMore.onClick.AddListener(() =>
                {
                    OnBtnSaveAsClick(_btnSaveMore.gameObject);
                });
            }

            _bgBtnSaveMore = _titleBarTran.FindDeepChildComponent<Image>("BtnMenuPanel/BtnSavePanel/BgSaveMore");

            _btnUndo = _titleBarTran.FindDeepChildComponent<Button>("BtnMenuPanel/BtnUndo");
            _btnUndo.onClick.AddListener(OnBtnUndoClick);
            _btnUndo?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("TitleBtnUndo"));

            _btnRedo = _titleBarTran.FindDeepChildComponent<Button>("BtnMenuPanel/BtnRedo");
            _btnRedo.onClick.AddListener(OnBtnRedoClick);
            _btnRedo?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuClipbrd"));

            _btnPlay = _titleBarTran.FindDeepChildComponent<Button>("BtnMenuPanel/BtnPlay");
            _btnPlay.onClick.AddListener(OnBtnPlayClick);

            _btnOpen = _titleBarTran.FindDeepChildComponent<Button>("BtnMenuPanel/BtnOpen");
            _btnOpen.onClick.AddListener(OnBtnOpenClick);

            Button _btnVoice = _titleBarTran.FindDeepChildComponent<Button>("TitleRightBtnPanel/BtnVoice");
            _btnVoice.onClick.AddListener(OnBtnVoiveClick);
            _txtBtnVoice = _titleBarTran.FindDeepChildComponent<Text>("TitleRightBtnPanel/BtnVoice/Text");

            _btnVoice.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("TitleBtnVoice"));
            MouseHoverTip.AddMouseHoverTip(_btnVoice.gameObject, "语音控制", TextAnchor.MiddleLeft);

            // 文件
            Transform tranBtnFile = this.transform.Find("FileBtn");
            if (tranBtnFile != null)
            {
                btnFile = tranBtnFile.GetComponent<Button>();
                if (btnFile != null)
                {
                    btnFile.onClick.AddListener(OnBtnFileClick);
                }
                // Update badge on the file button; OnBtnFileClick moves it into the settings
                // dialog and showHideUpdateTip lets other code set it.
                _bgUpdateTip = tranBtnFile.Find("UpdateTip").GetComponent<Image>();
                txtFile = btnFile.transform.Find("Text").GetComponent<Text>();
                if (txtFile != null)
                {
                    MultiLanguageHelper Multi = txtFile.transform.AddComponent<MultiLanguageHelper>();
                    Multi.SimplifiedChineseContent = "文件";
                    Multi.UpdateLanguageKey("Dlgmain_ToggleMenuPanel_File");
                }
            }

            // The Start tab is on when the window opens, so its start time and start event are
            // recorded here once; the toggle listener below repeats this on each later activation.
            StatisticEventImpl.Instance.StartMenuStartTime = UnityEngine.Time.realtimeSinceStartup;
            StatisticManager.Instance.StatisticEventMap((StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_Start]),
              new Dictionary<string, string>() { { "StartStartTime", UnityEngine.Time.realtimeSinceStartup.ToString() } });
            // Tabs are registered in this order, and _menuBarToggle only gains entries here, so
            // the scroll handler steps between tabs in this sequence: Start, Insert, Animation,
            // Format, Switch, Play.
            BindMenuBar<StartMenuBar>("ToggleMenuPanel/StartToggle", "EditPanelMask/EditPanel/StartMenuBar");
            TransformHelper.FindComponent<Toggle>(this.transform, "ToggleMenuPanel/StartToggle")?.
                onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        StatisticEventImpl.Instance.StartMenuStartTime = UnityEngine.Time.realtimeSinceStartup;
                        StatisticManager.Instance.StatisticEventMap((StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_Start]),
                          new Dictionary<string, string>() { { "StartStartTime", UnityEngine.Time.realtimeSinceStartup.ToString() } });

                    }
                    else
                    {
                        // Time spent on the Start tab is the current time minus the stored start
                        // time; for example, a tab opened at 100.0 s and left at 130.5 s sends
                        // 30.5.
                        float StartMenuUseDuration = UnityEngine.Time.realtimeSinceStartup - StatisticEventImpl.Instance.StartMenuStartTime;
                        StatisticManager.Instance.StatisticEventMap((StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_End]),
                          new Dictionary<string, string>() { { "StartMenuUseDuration", StartMenuUseDuration.ToString() } });

                    }
                });
            BindMenuBar<InsertMenuBar>("ToggleMenuPanel/InsertToggle", "EditPanelMask/EditPanel/InsertMenuBar", ModuleUIManager.Instance.IsItemActive("InsertToggle"));
            TransformHelper.FindComponent<Toggle>(this.transform, "ToggleMenuPanel/InsertToggle")?.
                onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.MenuPanel_InsertMenu_Click));
                    }
                });
            BindMenuBar<AnimationMenuBar>("ToggleMenuPanel/ActionToggle", "EditPanelMask/EditPanel/AnimationMenuBar", ModuleUIManager.Instance.IsItemActive("ActionToggle"));
            TransformHelper.FindComponent<Toggle>(this.transform, "ToggleMenuPanel/ActionToggle")?.
                onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_TabClick]));
                    }
                });            
            BindMenuBar<FormatMenuBar>("ToggleMenuPanel/FormatToggle", "EditPanelMask/EditPanel/FormatMenuBar");
            BindMenuBar<SwitchMenuBar>("ToggleMenuPanel/SwitchToggle", "EditPanelMask/EditPanel/SwitchMenuBar/SwitchPanel");
            BindMenuBar<PlayMenuBar>("ToggleMenuPanel/PlayToggle", "EditPanelMask/EditPanel/PlayMenuBar", ModuleUIManager.Instance.IsItemActive("PlayToggle"));
            // The Format tab starts hidden; JudgeFormatMenuBarShow shows it once something is
            // selected and hides it again when the selection empties.
            Transform formatToggle = this.transform.FindDeepChild("ToggleMenuPanel/FormatToggle");
            formatToggle.gameObject.SetActive(false);

            // 左容器
            transLeftContainer = this.transform.Find("OptionPanel/Left");
            transLeftObliqueContainer = this.transform.Find("OptionPanel/Left/LeftContainer");

            // Page list width when it is first opened; the bottom toolbar is placed from it below,
            // and the width-changed callback keeps it current.
            float lastPgViewWidth = 0.0f;
            _pgViewList = UIManager.Instance.Open<PageViewList>();
            if (_pgViewList != null)
            {
                lastPgViewWidth = _pgViewList.PgViewRectTrans.rect.width;
                // The page list becomes the first left group; if it fails to open, an empty
                // placeholder dialog takes its place so the left container still has a base group.
                ShowInLeftContainer(_pgViewList);

                if (lastPgViewWidth != 0.0f)
                {
                    float scale = _pgViewList.RealPgViewWidth / lastPgViewWidth;
                }

                // Each page list resize is forwarded to the bottom panel refresher with the list's
                // width limits, and the captured local is updated with the new width.
                _pgViewList.RegisterPgViewListWidthChanged((Vector2 vec2) =>
                {
                    if (_refreshBottomPanelAct != null)
                    {
                        _refreshBottomPanelAct(vec2, _pgViewList.RealMinWidth, _pgViewList.RealMaxWidth);
                    }
                    lastPgViewWidth = vec2.x;
                });
            }
            else
            {
                ShowInLeftContainer(DlgEmpty.Create());
            }

            // 右容器
            transRightContainer = this.transform.Find("OptionPanel/Right");
            transRightObliqueContainer = this.transform.Find("OptionPanel/Right/RightContainer");

            DlgEduResList temRightEduRes;
            {
                // The right container's base layer is the education resource list when its key is
                // active, otherwise an empty placeholder.
                if (ModuleUIManager.Instance.IsItemActive("DlgEduResList"))
                {
                    temRightEduRes = UIManager.Instance.Open<DlgEduResList>();
                    ShowInRightContainer(temRightEduRes);
                }
                else
                {
                    ShowInRightContainer(DlgEmpty.Create());
                }
            }

            //自动备份，异常重启按钮
            _autoBackupPanel = this.transform.Find("AutoBackupPanel");
            //备份提示
            Transform backupText = _autoBackupPanel?.Find("BackupText");
            _txtBackup = backupText.gameObject.GetComponent<LinkImageText>();
            if (_txtBackup)
            {
                _txtBackup.text = MultiLanguageDef.DlgAutoBackup_Tip_EnableClickBackup;
                _txtBackup.onHrefClick.AddListener(OnBackupRestoreClick);
            }

            Button _btnbackupclose = _autoBackupPanel?.Find("CloseBtn").GetComponent<Button>();
            _btnbackupclose.onClick.AddListener(OnBackupCloseClick);

            Transform bottomPanel = this.transform.Find("BottomPanel");
            {
                if (bottomPanel != null)
                {
                    _bottomPanelRectTrans = bottomPanel.gameObject.GetComponent<RectTransform>();
                    if (_bottomPanelRectTrans != null)
                    {
                        // The bottom panel's left edge is pinned to x 0 and its width set to the
                        // full screen width before the page list position is applied; on a 1920
                        // pixel wide screen it starts 1920 wide.
                        Vector2 anchoredPos = _bottomPanelRectTrans.anchoredPosition;
                        anchoredPos.x = 0.0f;

                        Vector2 sz = _bottomPanelRectTrans.sizeDelta;
                        sz.x = Screen.width - Mathf.Abs(anchoredPos.x);

                        _bottomPanelRectTrans.anchoredPosition = anchoredPos;
                        _bottomPanelRectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sz.x);

                        // Refresher for page list resizes: when the background-change dialog is
                        // open and active its width is added as offsetX, and the panel only moves
                        // when the new width lies within the list's limits; with limits 150 to
                        // 400, a width of 420 is ignored.
                        _refreshBottomPanelAct = ((Vector2 vec2, float min, float max) =>
                        {
                            float offsetX = 0.0f;
                            DlgBackgroundChange dlgBg = UIManager.Instance.GetExistDlg<DlgBackgroundChange>();
                            if (dlgBg != null && dlgBg.gameObject.activeInHierarchy)
                            {
                                offsetX = dlgBg.GetComponent<RectTransform>().rect.width;
                            }

                            float x = vec2.x;
                            if ((Mathf.Abs(vec2.x) >= min) &&
                                (Mathf.Abs(vec2.x) <= max))
                            {
                                SetBottomPanelPos(x, 0.0f, offsetX);
                            }
                        });

                        // Initial placement uses the page list width read before it was moved into
                        // the left container.
                        SetBottomPanelPos(lastPgViewWidth, 0.0f);
                        bottomPanel.gameObject.SetActive(UIManager.Instance.IsItemActive(this, "BottomPanel"));

                        Transform btnPlayFirst = bottomPanel.Find("BtnPlayFirst");
                        if (btnPlayFirst != null)
                        {
                            btnPlayCurrent = btnPlayFirst.GetComponent<Button>();
                            if (btnPlayCurrent != null)
                            {
                                btnPlayCurrent.onClick.AddListener(OnBtnPlayCurrentClick);
                            }
                        }
                        btnNormalScale = bottomPanel.Find("BtnNormalScale").GetComponent<Button>();
                        btnNormalScale.onClick.AddListener(OnBtnNormalScaleClick);
                        btnNormalScale.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("BottomBtnNormalScale"));

                        btnDecScale = bottomPanel.Find("Tool/BtnDecScale").GetComponent<Button>();
                        // The scale step buttons use a ButtonPressTimeClock and listen to its
                        // timing event instead of onClick.
                        ButtonPressTimeClock decScalePressClock = btnDecScale.gameObject.AddComponent<ButtonPressTimeClock>();
                        decScalePressClock.onTimingClock.AddListener(OnBtnDecScaleClick);

                        btnAddScale = bottomPanel.Find("Tool/BtnAddScale").GetComponent<Button>();
                        ButtonPressTimeClock addScalePressClock = btnAddScale.gameObject.AddComponent<ButtonPressTimeClock>();
                        addScalePressClock.onTimingClock.AddListener(OnBtnAddScaleClick);

                        textScaleValue = bottomPanel.Find("Tool/TextScaleValue").GetComponent<Text>();

                        sliderScale = bottomPanel.Find("Tool/SliderScale").GetComponent<Slider>();
                        sliderScale.onValueChanged.AddListener(OnScaleSliderValueChanged);
                        sliderScale.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("BottomTool"));
                        // Pointer down and up on the slider are hooked so OnSliderPointerUp can
                        // log the drag direction.
                        OnMouseComponent.AddComponentIn(sliderScale.transform, OnSliderPointerUp, OnSliderPointerDown);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError(" ## Uni Ouptut ## cls:DlgMain func:OnEnter info: Transform bottom panel not found ! ");
                }
            }

            // NoteManager receives the bottom panel and right container and is shut down by
            // ExitNote in OnExit.
            NoteManager.Instance.EnterNote(bottomPanel, transRightContainer);


            WindowController.Instance.AddNCHitTest(_titleBarTran.gameObject);
            WindowController.Instance.RegisterWndStyleChangedEvent(OnWindowModeChangeNotify);

            // Every subscription from here to the selection handler is removed in OnExit; the
            // undo, import, scroll, action, AI and mobile ones live in OnEnable and OnDisable
            // instead.
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenStart += Instance_OnFileOpenStart;
            FileManager.Instance.OnFileOpenCancel += Instance_OnFileOpenCancel;
            FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnFileCloseCompeleted += Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnPageAdded += Instance_OnPageAdded;
            FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;

            PageScaleController.Instance.OnPageScaleChanged += Instance_OnPageScaleChanged;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.DoubleClick, EMouseKey.Left, OnMouseDoubleClick);
            Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;

            // Sets the undo and redo buttons from the stack counts before any undo event has
            // fired.
            RefreshUndoRedoButtonInteractable();

            InitBackup();
            // SetLanguage reads many of the buttons found above, so it must run after all lookups.
            SetLanguage();
            Container.Resolve<SwitchEffectManager>().Init();
        }
        /// <summary>
        /// Sets up auto-backup outside the editor and only when BackupSystem reports enough disk
        /// space; it attaches AutoBackup to the title bar and shows the restore panel after an
        /// abnormal exit that left a backup GUID when the app was opened through its own process
        /// type.
        /// </summary>
        private void InitBackup()
        {
            #region editor returned

            if (Application.isEditor)
            {
                return;
            }

            #endregion

            var backupsystem = Container.Resolve<BackupSystem>();

            bool spaceEnouth = backupsystem.SpaceDisk();
            if (!spaceEnouth)
            {
                return;
            }
            if (_titleBarTran)
            {
                var auto_backup = _titleBarTran.gameObject.AddComponent<AutoBackup>();
                auto_backup.Initialize();
            }

            string guid = backupsystem.AutoBackupConfig.backupGUID;
            var fr = backupsystem.AbnormalExit;
            if (fr && !string.IsNullOrEmpty(guid))
            {
                var type = backupsystem.OpenType;
                if (type == SystemOpenType.Open_3dppt_process)
                {
                    _autoBackupPanel.gameObject.SetActive(true);
                }
            }
            // The exit tag is set true here at startup, and OnBtnCloseAppClick sets it false on a
            // normal close through the close button.
            backupsystem.SetBackupExitTag(true);
            LogHelper.Log("InitBackup:SetBackupExitTag");
        }

        /// <summary>
        /// 程序可以接收信息时候的反馈
        /// </summary>
        /// <param name="focus"></param>
        void OnApplicationFocus(bool focus)
        {
            // Unity calls OnApplicationFocus with false when the application loses focus, so
            // FocusLeave is true while the window is in the background.
            Container.Resolve<BackupSystem>().FocusLeave = !focus;
        }

        /// <summary>
        /// Every subscription here is undone in OnDisable, so these handlers only run while the
        /// window is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            UndoRedoManager.Instance.OnOperationAdded += Instance_OnOperationAdded;
            UndoRedoManager.Instance.OnOperationClear += Instance_OnOperationClear;
            UndoRedoManager.Instance.OnRedoCompeleted += Instance_OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted += Instance_OnUndoCompeleted;
            UndoRedoManager.Instance.OnUndoRedoStackChanged += Instance_OnUndoRedoStackChanged;
            ModelEventManager.Instance.OnModelEventImport += Container.Resolve<ImportItemModel>().Instance_OnModelImport;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Scrolling, EMouseKey.Middle, OnMouseScrollListener);

            ActionSelection actionSelection = Container.Resolve<ActionSelection>();
            if (actionSelection != null)
            {
                actionSelection.OnActionClick += OnActionClicked;
            }
            AIManager.Instance.OnAIAssistantSelected += OnAISelected;
            MobileModel.Instance.OnCloseAppByMobile += OnCloseByMobile;
            // Undo events are not received while disabled, so the buttons are refreshed on every
            // enable to pick up changes made in between.
            RefreshUndoRedoButtonInteractable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            UndoRedoManager.Instance.OnOperationAdded -= Instance_OnOperationAdded;
            UndoRedoManager.Instance.OnOperationClear -= Instance_OnOperationClear;
            UndoRedoManager.Instance.OnRedoCompeleted -= Instance_OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted -= Instance_OnUndoCompeleted;
            UndoRedoManager.Instance.OnUndoRedoStackChanged -= Instance_OnUndoRedoStackChanged;
            ModelEventManager.Instance.OnModelEventImport -= Container.Resolve<ImportItemModel>().Instance_OnModelImport;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Scrolling, EMouseKey.Middle, OnMouseScrollListener);
            ActionSelection actionSelection = Container.Resolve<ActionSelection>();
            if (actionSelection != null)
            {
                actionSelection.OnActionClick -= OnActionClicked;
            }
            AIManager.Instance.OnAIAssistantSelected -= OnAISelected;
            MobileModel.Instance.OnCloseAppByMobile -= OnCloseByMobile;
        }

        /// <summary>
        /// Re-attaches the hover tips with the current language strings; it relies on OnEnter
        /// having found every button it reads.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            MouseHoverTip.AddMouseHoverTip(_btnSave.gameObject, MultiLanguageDef.TIP_BtnSave, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnSaveMore.gameObject, MultiLanguageDef.TIP_BtnSave, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnUndo.gameObject, MultiLanguageDef.TIP_BtnUndo, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnRedo.gameObject, MultiLanguageDef.TIP_BtnRedo, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnPlay.gameObject, MultiLanguageDef.HINT_PLAYFROMFIRST_TITLE, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnOpen.gameObject, MultiLanguageDef.TIP_BtnOpen, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnConnectPhone.gameObject, MultiLanguageDef.TIP_BtnConnectPhone, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnFiletransfer.gameObject, MultiLanguageDef.TIP_BtnFiletransfer, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_hideEditArea.gameObject, MultiLanguageDef.TIP_BtnHideEdit, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_showEditArea.gameObject, MultiLanguageDef.TIP_BtnShowEdit, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnMinimize.gameObject, MultiLanguageDef.TIP_BtnMinimize, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnMaxmize.gameObject, MultiLanguageDef.TIP_BtnMaxmize, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnWindowmize.gameObject, MultiLanguageDef.TIP_BtnWindowmize, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnCloseApp.gameObject, MultiLanguageDef.TIP_BtnCloseApp, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnPlayCurrent.gameObject, MultiLanguageDef.TIP_BtnPlayFirst, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnDecScale.gameObject, MultiLanguageDef.TIP_BtnDecScale, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnAddScale.gameObject, MultiLanguageDef.TIP_BtnAddScale, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnNormalScale.gameObject, MultiLanguageDef.TIP_BtnNormalScale, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(sliderScale.gameObject, MultiLanguageDef.TIP_SliderScale, TextAnchor.MiddleLeft);

            NoteManager.Instance.SetLanguage();
        }

        #region UndoRedo
        /// <summary>
        /// Undo and redo events for any stack arrive here; only when the stack maps to the current
        /// file are the buttons refreshed, so background files do not change them. The next four
        /// handlers apply the same rule.
        /// </summary>
        void Instance_OnUndoCompeleted(object sender, UndoEventArgs e)
        {
            var undoableObject = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (undoableObject == FileManager.Instance.CurrentFile)
            {
                RefreshUndoRedoButtonInteractable();
            }
        }

        void Instance_OnRedoCompeleted(object sender, RedoEventArgs e)
        {
            var undoableObject = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (undoableObject == FileManager.Instance.CurrentFile)
            {
                RefreshUndoRedoButtonInteractable();
            }
        }

        void Instance_OnOperationClear(object sender, UndoRedoOpeationClearEventArgs e)
        {
            var undoableObject = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (undoableObject == FileManager.Instance.CurrentFile)
            {
                RefreshUndoRedoButtonInteractable();
            }
        }

        void Instance_OnOperationAdded(object sender, UndoRedoOpeationAddEventArgs e)
        {
            var undoableObject = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (undoableObject == FileManager.Instance.CurrentFile)
            {
                RefreshUndoRedoButtonInteractable();
            }
        }

        void Instance_OnUndoRedoStackChanged(object sender, UndoRedoStackChangeEventArgs e)
        {
            // A stack change event carries the newly current stack, which is what is compared with
            // the current file.
            var undoableObject = UndoRedoManager.Instance.GetStackMappingObject(e.CurrentStack);
            if (undoableObject == FileManager.Instance.CurrentFile)
            {
                RefreshUndoRedoButtonInteractable();
            }
        }

        /// <summary>
        /// Each button is interactable exactly when the manager's matching count is above zero;
        /// with 0 undo entries and 2 redo entries, undo is disabled and redo enabled.
        /// </summary>
        void RefreshUndoRedoButtonInteractable()
        {
            InteractableUndoButton(UndoRedoManager.Instance.GetUndoCount() > 0);
            InteractableRedoButton(UndoRedoManager.Instance.GetRedoCount() > 0);
        }

        void InteractableRedoButton(bool interactable)
        {
            _btnRedo.interactable = interactable;
        }

        void InteractableUndoButton(bool interactable)
        {
            _btnUndo.interactable = interactable;
        }
        #endregion//UndoRedo

        #region titleBar Buttons

        /// <summary>
        /// Saves the current file only when it has unsaved changes or has no file path yet; the
        /// save statistic is sent even when nothing is saved or no file is open.
        /// </summary>
        void OnBtnSaveClick()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.GetFileIsDirty(FileManager.Instance.CurrentFile)
                    || string.IsNullOrEmpty(FileManager.Instance.CurrentFile.FilePath))
                {
                    SaveFile.Save(FileManager.Instance.CurrentFile, null, null);
                }
            }

            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_Save]));
        }

        /// <summary>
        /// Opens the save menu; while it is open both save buttons have MultiSelectBehaviour turned
        /// off and their backgrounds tinted translucent black to show a pressed state, which
        /// OnSaveMenuExit reverses.
        /// </summary>
        void OnBtnSaveAsClick(GameObject gObj)
        {
            if (_btnSaveMore != null)
            {
                MultiSelectBehaviour ms = _btnSaveMore.GetComponent<MultiSelectBehaviour>();
                if (ms != null) ms.enabled = false;
            }
            if (_btnSave != null) _btnSave.GetComponent<MultiSelectBehaviour>().enabled = false;
            if (_bgBtnSave != null) _bgBtnSave.color = new Color(0f, 0f, 0f, 0.196f);
            if (_bgBtnSaveMore != null) _bgBtnSaveMore.color = new Color(0f, 0f, 0f, 0.196f);

            DlgSaveMenu dlgSaveMenu = UIManager.Instance.Open<DlgSaveMenu>();
            if (dlgSaveMenu != null)
            {
                if (_toolBtnPanel != null)
                {
                    RectTransform rf = dlgSaveMenu.GetComponent<RectTransform>();
                    if (rf != null)
                    {
                        Vector2 pos = rf.anchoredPosition;
                        // Only x is changed, aligning the menu with the title bar's tool button
                        // panel while keeping the menu's own vertical position.
                        pos.x = _toolBtnPanel.anchoredPosition.x;
                        rf.anchoredPosition = pos;
                    }
                }

                dlgSaveMenu.onExitAction += OnSaveMenuExit;
            }

            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_SaveMore]));
        }

        /// <summary>
        /// Removes itself from the menu's exit action so a later save menu does not call it twice,
        /// then clears the tint and turns the buttons' MultiSelectBehaviour back on.
        /// </summary>
        void OnSaveMenuExit(DlgBase dlgBase)
        {
            dlgBase.onExitAction -= OnSaveMenuExit;
            _bgBtnSave.color = new Color(0f, 0f, 0f, 0f);
            _bgBtnSaveMore.color = new Color(0f, 0f, 0f, 0f);
            _btnSave.GetComponent<MultiSelectBehaviour>().enabled = true;
            _btnSaveMore.GetComponent<MultiSelectBehaviour>().enabled = true;
        }

        void OnBtnRedoClick()
        {
            // ProfilerLog start and end bracket the redo call so its duration is recorded.
            ProfilerLog.StartRecord("恢复");
            UndoRedoManager.Instance.Redo();
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_Redo]));
            ProfilerLog.EndRecord();
        }

        void OnBtnUndoClick()
        {
            ProfilerLog.StartRecord("撤销");
            UndoRedoManager.Instance.Undo();
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_Undo]));
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// Playing from the first page needs a current file with at least one page; otherwise
        /// nothing happens and no statistic is sent.
        /// </summary>
        void OnBtnPlayClick()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.CurrentFile.PageCount > 0)
                {
                    PlaySwitch.Instance.PlayFromStartPage();
                    StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_Play]));
                }
            }
        }

        /// <summary>
        /// Windows uses a native picker filtered to presentation types and opens the returned path;
        /// Android opens a system browser filtered to the pptx MIME type and opens the path only if
        /// one came back. Other platforms just log a warning, but the statistic is sent on every
        /// platform.
        /// </summary>
        void OnBtnOpenClick()
        {
            if (PlatformUtility.IsWindows)
            {
                string filePath = FilePickerUtility.OpenFilePicker(FileExtendHelper.Instance.GetPPTFileFilter(), "", "选择文件");
                OpenFile.Open(filePath);
            }
            else if (PlatformUtility.IsAndroid)
            {
                AndroidSender.OpenBrowserMulit(new string[] {"application/vnd.openxmlformats-officedocument.presentationml.presentation" }, (filePath) =>
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        OpenFile.Open(filePath);
                    }
                });
            }
            else
            {
                LogHelper.Log("No support open ppt file picker in this platform.", LogHelper.LogType.Warning);
            }

            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_OpenPPT]));
        }

        void OnBtnVoiveClick()
        {
            VoiceSettingProxy.OpenVoiceSettingPanel();
        }

        /// <summary>
        /// Opens the settings dialog; if the update badge on the file button is showing, the badge
        /// is handed to the dialog and hidden here.
        /// </summary>
        void OnBtnFileClick()
        {
            UIManager.Instance.Open<Dlg3DPPTSetting>();
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu]));
            if (_bgUpdateTip.gameObject.activeInHierarchy)
            {
                Dlg3DPPTSetting dlg3DPPTSetting = null;
                dlg3DPPTSetting = UIManager.Instance.GetExistDlg<Dlg3DPPTSetting>();
                if (dlg3DPPTSetting != null)
                {
                    UnityEngine.Debug.Log("dlg3DPPTSetting != null");
                    dlg3DPPTSetting.showHideUpdateTip(true);
                    _bgUpdateTip.gameObject.SetActive(false);
                }
            }
        }

        void OnRecord()
        {
        }

        /// <summary>
        /// Toggles the download list: an open list is closed; otherwise it is opened at (-125, -32)
        /// with a height of screen height minus 64, so 1016 on a 1080 pixel screen, and the badge
        /// is cleared.
        /// </summary>
        void OnBtnDownloadClick()
        {
            _downloadListView = UIManager.Instance.GetExistDlg<DownloadListView>();
            if (_downloadListView != null)
            {
                UIManager.Instance.Close(_downloadListView);
            }
            else
            {
                _downloadListView = UIManager.Instance.Open<DownloadListView>();

                RectTransform downloadListRect = _downloadListView.transform as RectTransform;
                downloadListRect.anchoredPosition = new Vector2(-125, -32);
                downloadListRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Screen.height - 32 - 32);

                _downloadListView.BtnDownLoadObj = btnDownload.gameObject;
                // The finished tab is chosen only when at least one download succeeded and none
                // failed; any failure, or no result at all, opens the downloading tab.
                bool bisDownLoading = true;
                if (_downSucessNum > 0 && _downFailNum == 0)
                {
                    bisDownLoading = false;
                }
                _downloadListView.SwithTab(bisDownLoading);
                ClearDownLoadShow();
            }
        }

        /// <summary>
        /// Each timing event of the shrink button lowers the page scale by 0.01.
        /// </summary>
        void OnBtnDecScaleClick()
        {
            PageScaleController.Instance.DecPageScale(0.01f);
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_ScaleControl_Shrink]));
        }

        /// <summary>
        /// Resets the page scale to 1.
        /// </summary>
        void OnBtnNormalScaleClick()
        {
            PageScaleController.Instance.SetPageScale(1);
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_ScaleControl_Default]));
        }
        /// <summary>
        /// 改变loading状态
        /// </summary>
        /// <param name="isLoading"></param>
        public void SetDownloadState(bool isLoading)
        {
            if (isLoading)
            {
                btnDownloadImg.color = new Color(1, 1, 1, 0);
                _loadingAnim.gameObject.SetActive(true);
            }
            else
            {
                btnDownloadImg.color = new Color(1, 1, 1, 1);
                _loadingAnim.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 注册下载数量
        /// </summary>
        /// <param name="isSucess"></param>
        public void RegisterDownLoadNum(bool isSucess)
        {
            if (isSucess)
            {
                _downSucessNum++;
            }
            else
            {
                _downFailNum++;
            }

            if (_downFailNum > 0)
            {
                _singleDigit.gameObject.SetActive(false);
                _hundredsDigit.gameObject.SetActive(false);
                _thousandsTrans.gameObject.SetActive(false);
                _loadedNum.gameObject.SetActive(false);
                _loadFailTrans.gameObject.SetActive(true);
            }
            else
            {
                _loadFailTrans.gameObject.SetActive(false);
                if (_downSucessNum < 10)
                {
                    _loadedNum.text = _downSucessNum.ToString();
                    _singleDigit.gameObject.SetActive(true);
                    _hundredsDigit.gameObject.SetActive(false);
                    _thousandsTrans.gameObject.SetActive(false);
                }
                else if (_downSucessNum >= 10 && _downSucessNum < 100)
                {
                    _loadedNum.text = _downSucessNum.ToString();
                    _singleDigit.gameObject.SetActive(false);
                    _hundredsDigit.gameObject.SetActive(true);
                    _thousandsTrans.gameObject.SetActive(false);
                }
                else
                {
                    _loadedNum.text = "99";
                    _singleDigit.gameObject.SetActive(false);
                    _hundredsDigit.gameObject.SetActive(false);
                    _thousandsTrans.gameObject.SetActive(true);
                }
                _loadedNum.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Resets both counters and hides every badge element; OnBtnDownloadClick calls it each
        /// time the list is opened.
        /// </summary>
        public void ClearDownLoadShow()
        {
            _downSucessNum = 0;
            _downFailNum = 0;
            _singleDigit.gameObject.SetActive(false);
            _hundredsDigit.gameObject.SetActive(false);
            _thousandsTrans.gameObject.SetActive(false);
            _loadedNum.gameObject.SetActive(false);
            _loadFailTrans.gameObject.SetActive(false);
        }

        #endregion// titleBar buttons

        /// <summary>
        /// Removes the OnEnter subscriptions and closes every dialog in both side containers; the
        /// dialogs are first copied to a separate list because RemoveFrom... edits the container
        /// collections, which cannot change while their keys are being enumerated.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();

            WindowController.Instance.RemoveWndStyleChangedEvent(OnWindowModeChangeNotify);

            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenStart -= Instance_OnFileOpenStart;
            FileManager.Instance.OnFileOpenCancel -= Instance_OnFileOpenCancel;
            FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnPageAdded -= Instance_OnPageAdded;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;

            PageScaleController.Instance.OnPageScaleChanged -= Instance_OnPageScaleChanged;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.DoubleClick, EMouseKey.Left, OnMouseDoubleClick);
            Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;

            List<DlgBase> uiTagList = new List<DlgBase>();

            foreach (int key in dicLeftContainerDlgs.Keys)
            {
                if (dicLeftContainerDlgs[key] != null)
                {
                    for (int i = dicLeftContainerDlgs[key].Count - 1; i >= 0; i--)
                    {
                        uiTagList.Add(dicLeftContainerDlgs[key][i]);
                    }
                }
            }
            foreach (int key in dicRightContainerDlgs.Keys)
            {
                if (dicRightContainerDlgs[key] != null)
                {
                    for (int i = dicRightContainerDlgs[key].Count - 1; i >= 0; i--)
                    {
                        uiTagList.Add(dicRightContainerDlgs[key][i]);
                    }
                }
            }

            for (int i = 0; i < uiTagList.Count; i++)
            {
                DlgBase tmpDlg = uiTagList[i];
                // Each dialog is removed from both sides since it is not known which side it
                // belongs to; removing from the other side only re-shows that side's top dialogs.
                RemoveFromLeftContainer(tmpDlg);
                RemoveFromRightContainer(tmpDlg);
                UIManager.Instance.Close(tmpDlg);
            }

            NoteManager.Instance.ExitNote();
        }

        /// <summary>
        /// The whole main window is hidden while the presentation plays and shown again when the
        /// state returns to Edit; the None state leaves it as is.
        /// </summary>
        void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.Play:
                    {
                        UIManager.Instance.ShowDlg(this, false);
                    }
                    break;
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Edit:
                    {//编辑器动作
                        UIManager.Instance.ShowDlg(this, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Records that an open has begun: .pptx paths go to PPTFileRecord together with the file,
        /// other non-empty paths to the local path list without duplicates, and the file instance
        /// to the instance list. The create-page button is hidden and imported models are hidden
        /// until the open ends.
        /// </summary>
        void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.FilePath))
            {
                // Lowered so an upper-case ".PPTX" extension takes the same branch.
                string format = Path.GetExtension(e.FilePath).ToLower();
                if (format == ".pptx")
                {
                    PPTFileRecord.Instance.Add(e.File, e.FilePath);
                }
                else
                {
                    if (!listOpeningFilePathRecord.Contains(e.FilePath))
                    {
                        listOpeningFilePathRecord.Add(e.FilePath);
                    }
                }
            }

            btnNoPage.gameObject.SetActive(false);
            if (e.File != null)
            {
                if (!listOpeningFileRecord.Contains(e.File))
                {
                    listOpeningFileRecord.Add(e.File);
                }
            }

            Container.Resolve<ImportItemModel>().SetModelVisable(false);
        }

        /// <summary>
        /// Drops the cancelled open from both lists and then decides the create-page button: with a
        /// current file it stays hidden if that file has pages or is itself still opening; without
        /// one it stays hidden while any other open is pending. Imported models are shown again.
        /// </summary>
        void Instance_OnFileOpenCancel(object sender, FileOpenCancelEventArgs e)
        {
            if (e.File != null)
            {
                if (listOpeningFileRecord.Contains(e.File))
                {
                    listOpeningFileRecord.Remove(e.File);
                }
            }

            if (listOpeningFilePathRecord.Contains(e.FilePath))
            {
                listOpeningFilePathRecord.Remove(e.FilePath);
            }

            if (FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.CurrentFile.PageCount > 0
                    || listOpeningFileRecord.Contains(FileManager.Instance.CurrentFile))
                {
                    btnNoPage.gameObject.SetActive(false);
                }
                else
                {
                    btnNoPage.gameObject.SetActive(true);
                    btnNoPage.RefreshTextPos();
                }
            }
            else
            {
                if (listOpeningFilePathRecord.Count > 0 || listOpeningFileRecord.Count > 0)
                {
                    btnNoPage.gameObject.SetActive(false);
                }
                else
                {
                    btnNoPage.gameObject.SetActive(true);
                    btnNoPage.RefreshTextPos();
                }
            }

            Container.Resolve<ImportItemModel>().SetModelVisable(true);
        }

        /// <summary>
        /// When the finished file is the current one, the create-page button shows only if it has
        /// no pages; the file is then removed from both opening lists and imported models are shown
        /// again.
        /// </summary>
        void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (!(e.File.PageCount > 0))
                {
                    btnNoPage.gameObject.SetActive(true);
                    btnNoPage.RefreshTextPos();
                }
                else
                {
                    btnNoPage.gameObject.SetActive(false);
                }
            }

            if (!string.IsNullOrEmpty(e.FilePath))
            {
                if (listOpeningFilePathRecord.Contains(e.FilePath))
                {
                    listOpeningFilePathRecord.Remove(e.FilePath);
                }
            }

            if (listOpeningFileRecord.Contains(e.File))
            {
                listOpeningFileRecord.Remove(e.File);
            }

            Container.Resolve<ImportItemModel>().SetModelVisable(true);
        }

        /// <summary>
        /// A closed file is removed from both opening lists, by instance and by its file path.
        /// </summary>
        void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            if (e.File != null)
            {
                if (listOpeningFileRecord.Contains(e.File))
                {
                    listOpeningFileRecord.Remove(e.File);
                }

                if (listOpeningFilePathRecord.Contains(e.File.FilePath))
                {
                    listOpeningFilePathRecord.Remove(e.File.FilePath);
                }
            }
        }

        /// <summary>
        /// After a file switch the create-page button is hidden while the new file is still
        /// opening, otherwise shown only when it has no pages; both play buttons need at least one
        /// page. With no current file the play buttons are disabled and the create-page button
        /// appears unless some open is pending.
        /// </summary>
        void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (listOpeningFilePathRecord.Contains(e.CurrentFile.FilePath))
                {
                    btnNoPage.gameObject.SetActive(false);
                }
                else if (listOpeningFileRecord.Contains(e.CurrentFile))
                {
                    btnNoPage.gameObject.SetActive(false);
                }
                else
                {
                    if (!(FileManager.Instance.CurrentFile.PageCount > 0))
                    {
                        btnNoPage.gameObject.SetActive(true);
                        btnNoPage.RefreshTextPos();
                    }
                    else
                    {
                        btnNoPage.gameObject.SetActive(false);
                    }
                }

                if (!(FileManager.Instance.CurrentFile.PageCount > 0))
                {
                    _btnPlay.interactable = false;
                    btnPlayCurrent.interactable = false;
                }
                else
                {
                    _btnPlay.interactable = true;
                    btnPlayCurrent.interactable = true;
                }
            }
            else
            {
                _btnPlay.interactable = false;
                btnPlayCurrent.interactable = false;
                if (listOpeningFilePathRecord.Count > 0 || listOpeningFileRecord.Count > 0)
                {
                    btnNoPage.gameObject.SetActive(false);
                }
                else
                {
                    btnNoPage.gameObject.SetActive(true);
                    btnNoPage.RefreshTextPos();
                }
            }

            // Both save buttons are usable exactly when a current file exists.
            if (_btnSave != null)
            {
                _btnSave.interactable = FileManager.Instance.CurrentFile != null;
            }

            if (_btnSaveMore != null)
            {
                _btnSaveMore.interactable = FileManager.Instance.CurrentFile != null;
            }
        }

        /// <summary>
        /// Only changes to the current file matter: removing its last page disables both play
        /// buttons and shows the create-page button, otherwise play stays enabled.
        /// </summary>
        void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (!(e.File.PageCount > 0))
                {
                    _btnPlay.interactable = false;
                    btnPlayCurrent.interactable = false;
                    btnNoPage.gameObject.SetActive(true);
                    btnNoPage.RefreshTextPos();
                }
                else
                {
                    _btnPlay.interactable = true;
                    btnPlayCurrent.interactable = true;
                    btnNoPage.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Adding a page to the current file guarantees at least one page, so the create-page
        /// button is hidden and both play buttons enabled.
        /// </summary>
        void Instance_OnPageAdded(object sender, PageAddEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                btnNoPage.gameObject.SetActive(false);
                _btnPlay.interactable = true;
                btnPlayCurrent.interactable = true;
            }
        }

        /// <summary>
        /// In Edit state, a left double-click on a registered item opens the Format tab and the
        /// child menu bar that matches the item type; video, audio, image and photo wall items also
        /// need their configuration key, and video items check the photo wall key.
        /// </summary>
        void OnMouseDoubleClick(PriviZo.InputEvent.MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.objTarget != null)
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    BaseInstance realItem = Container.Resolve<ItemSelection>().GetItem(eventinfo.objTarget);
                    if (realItem != null)
                    {
                        if (realItem is ItemText)
                        {
                            // OnSwitchToMenuBar returns null when no toggle was registered for
                            // FormatMenuBar, in which case the cast gives null as well.
                            FormatMenuBar formatMenu = (OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar);
                            formatMenu.ShowChildMenuBar<TextFormatMenuBar>();
                        }
                        else if (realItem is ItemVideo)
                        {
                            if (ModuleUIManager.Instance.IsItemActive("PhotoWallBar"))
                            {
                                FormatMenuBar formatMenu = (OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar);
                                formatMenu.ShowChildMenuBar<VideoMenuBar>();
                            }
                        }
                        else if (realItem is ItemAudio)
                        {
                            if (ModuleUIManager.Instance.IsItemActive("AudioMenuBar"))
                            {
                                FormatMenuBar formatMenu = (OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar);
                                formatMenu.ShowChildMenuBar<AudioMenuBar>();
                            }
                        }
                        else if (realItem is ItemMathComp)
                        {
                            // A math item opens the formula web dialog only when exactly one item
                            // is selected and its data is marked as a real item; an existing
                            // dialog is reused, otherwise a new one is opened, and its formula is
                            // loaded.
                            var tmplist = Container.Resolve<ItemSelection>().GetSelectedItems();
                            if (tmplist == null)
                                return;
                            int nCount = tmplist.Count;
                            if (nCount == 1)
                            {
                                ItemMathComp pItemMath = realItem as ItemMathComp;
                                ItemDataMath itemDataMath = (ItemDataMath)pItemMath.Data;
                                if (itemDataMath.IsRealItem)
                                {
                                    //先不需求把公式使用起来，先用isRealItem区分是否是真实的公式组件，保证程序不因此会崩溃。
                                    DlgMathWeb pDlg = UIManager.Instance.GetExistDlg<DlgMathWeb>();
                                    if (pDlg == null)
                                    {
                                        pDlg = UIManager.Instance.Open<DlgMathWeb>();
                                    }
                                    pDlg.InitWeb(itemDataMath.Formula);
                                }
                            }

                        }
                        else if (realItem is ItemImageComp)
                        {
                            if (ModuleUIManager.Instance.IsItemActive("ImageMenuBar"))
                            {
                                FormatMenuBar formatMenu = (OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar);
                                formatMenu.ShowChildMenuBar<ImageMenuBar>();
                            }
                        }
                        else if (realItem is PhotoWallComp)
                        {
                            if (ModuleUIManager.Instance.IsItemActive("PhotoWallBar"))
                            {
                                FormatMenuBar formatMenu = (OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar);
                                formatMenu.ShowChildMenuBar<PhotoWallBar>();

                            }
                        }
                        else if (realItem is ItemShape2D)
                        {
                            FormatMenuBar formatMenu = (OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar);
                            formatMenu.ShowChildMenuBar<ShapeMenuBar>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scrolling over the ribbon, tab bar or title bar steps to the neighbouring tab, but only
        /// with no modal open, over a UI-layer object that is not inside a scroll view or dropdown,
        /// and with Ctrl and Shift released so those scroll gestures keep their own meaning.
        /// </summary>
        void OnMouseScrollListener(MouseManager.ResonseInfo eventInfo)
        {
            if (ModalProxy.Instance.Count == 0 && eventInfo.objTarget != null && eventInfo.objTarget.layer == (int)LayerId.UI)
            {
                Transform tran = eventInfo.objTarget.transform;
                if (TransfromInMenuBar(tran) &&
                    tran.GetComponentInParent<ScrollRect>() == null &&
                    tran.GetComponentInParent<Dropdown>() == null &&
                    !Input.GetKey(KeyCode.LeftControl) &&
                    !Input.GetKey(KeyCode.RightControl) &&
                    !Input.GetKey(KeyCode.LeftShift) &&
                    !Input.GetKey(KeyCode.RightShift))
                {
                    // isdone stays true until the tab that is on has been passed; after that the
                    // first active tab that is off is switched to. With Start on and Insert
                    // hidden, scrolling down moves to Animation. There is no wrap-around, so
                    // nothing happens past the last or before the first tab.
                    bool isdone = true;
                    if (eventInfo.isScrollDown)
                    {
                        for (int i = 0; i < _menuBarToggle.Values.Count; i++)
                        {
                            var info = _menuBarToggle.Values.ElementAt(i);
                            if (isdone)
                            {
                                if (info.toggle.gameObject.activeSelf && info.toggle.isOn)
                                {
                                    isdone = false;
                                }
                            }
                            else
                            {
                                if (info.toggle.gameObject.activeSelf && !info.toggle.isOn)
                                {
                                    OnSwitchToMenuBar(info.menubar.GetType());
                                    break;
                                }
                            }
                        }
                    }
                    else if (eventInfo.isScrollUp)
                    {
                        for (int i = _menuBarToggle.Values.Count - 1; i >= 0; i--)
                        {
                            var info = _menuBarToggle.Values.ElementAt(i);
                            if (isdone)
                            {
                                if (info.toggle.gameObject.activeSelf && info.toggle.isOn)
                                {
                                    isdone = false;
                                }
                            }
                            else
                            {
                                if (info.toggle.gameObject.activeSelf && !info.toggle.isOn)
                                {
                                    OnSwitchToMenuBar(info.menubar.GetType());
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the transform lies under the ribbon panel, the tab bar or the title bar; a
        /// null transform gives false.
        /// </summary>
        public bool TransfromInMenuBar(Transform tran)
        {
            return tran != null && (tran.IsChildOf(_editPanel) || tran.IsChildOf(_menuPanel) || tran.IsChildOf(_titleBarTran));
        }

        /// <summary>
        /// Receives keys while this window has focus, registered in GotFocus. A single-key press of
        /// the SwitchFile shortcut moves to the next open file and wraps from the last to index 0,
        /// so with 3 files and index 2 it switches to 0; that shortcut returns even when fewer than
        /// two files are open. Any other input goes to the current keyboard responder.
        /// </summary>
        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                if (eventinfo.keys.Count == 1)
                {
                    if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SwitchFile, eventinfo))
                    {
                        if (FileManager.Instance.CurrentFile != null &&
                            FileManager.Instance.FileCount > 1)
                        {
                            FileInstance toFile = null;
                            int index = FileManager.Instance.GetFileIndex(FileManager.Instance.CurrentFile);
                            if (index < FileManager.Instance.FileCount - 1)
                            {
                                toFile = FileManager.Instance.GetFile(index + 1);
                            }
                            else
                            {
                                toFile = FileManager.Instance.GetFile(0);
                            }

                            if (toFile != null)
                            {
                                FileManager.Instance.SwitchCurrentFile(toFile);
                            }
                        }

                        return;
                    }
                }

                IKeyboardResponser keyResponse = KeyboardGeneralControl.Instance.GetCurrentResponser();
                if (keyResponse != null)
                {
                    keyResponse.Response(eventinfo);
                }
            }
        }

        /// <summary>
        /// The slider value is used directly as the page scale, where 1 is normal size.
        /// </summary>
        void OnScaleSliderValueChanged(float sliderValue)
        {
            PageScaleController.Instance.SetPageScale(sliderValue);
        }

        /// <summary>
        /// The statistic follows the drag direction: releasing to the right of the press point
        /// counts as enlarging, any other release, including no movement, as shrinking.
        /// </summary>
        void OnSliderPointerUp(PointerEventData pointerEventData)
        {
            if (pointerEventData.pressPosition.x < pointerEventData.position.x)
            {
                //放大
                StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_ScaleControl_Enlarge]));
            }
            else
            {
                //缩小
                StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_ScaleControl_Shrink]));
            }
        }

        void OnSliderPointerDown(PointerEventData pointerEventData)
        {
        }

        /// <summary>
        /// Each timing event of the enlarge button raises the page scale by 0.01.
        /// </summary>
        void OnBtnAddScaleClick()
        {
            PageScaleController.Instance.AddPageScale(0.01f);
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_ScaleControl_Enlarge]));
        }

        /// <summary>
        /// The label shows the scale rounded to two decimals as a percentage, so a scale of 1.5
        /// shows "150%", and the slider is moved to the same value.
        /// </summary>
        void Instance_OnPageScaleChanged(object sender, EventArgs e)
        {
            int pageScale = (int)(System.Math.Round(PageScaleController.Instance.CurrentPageScale, 2) * 100.0);
            textScaleValue.text = string.Format("{0}%", pageScale);
            sliderScale.value = PageScaleController.Instance.CurrentPageScale;
        }

        /// <summary>
        /// Returns the ribbon panel's four corners in screen pixels, in the bottom-left, top-left,
        /// top-right, bottom-right order of GetWorldCorners, projected with the UI camera; null
        /// when the panel is missing or is not a RectTransform.
        /// </summary>
        public Vector2[] GetMenuRegionScreenCorners()
        {
            Vector2[] result = null;

            if (_editPanel != null)
            {
                RectTransform rtTran = _editPanel as RectTransform;
                if (rtTran != null)
                {
                    result = new Vector2[4];
                    Vector3[] vecCorners = new Vector3[4];
                    rtTran.GetWorldCorners(vecCorners);
                    for (int i = 0; i < vecCorners.Length; i++)
                    {
                        Vector2 vec2 = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, vecCorners[i]);
                        result[i] = vec2;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unity calls this when the window's rect changes size, so the create-page button's text
        /// is repositioned to match.
        /// </summary>
        void OnRectTransformDimensionsChange()
        {
            if (btnNoPage != null)
            {
                btnNoPage.RefreshTextPos();
            }
        }

        /// <summary>
        /// Shows or hides the update badge on the file button; OnBtnFileClick clears it once the
        /// settings dialog has taken it over.
        /// </summary>
        public void showHideUpdateTip(bool bShow)
        {
            if (_bgUpdateTip != null)
            {
                _bgUpdateTip.gameObject.SetActive(bShow);
            }
        }

        #region btn no page
        /// <summary>
        /// With a file open, a blank page is created and an undo operation is recorded so the
        /// addition can be undone; with no file open, a new file is created instead.
        /// </summary>
        void OnBtnNoPageClick()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                PageInstance newPage = FileManager.Instance.CreateBlankPage(FileManager.Instance.CurrentFile);
                if (newPage != null)
                {
                    UndoRedoPageAdd uneoData = new UndoRedoPageAdd(FileManager.Instance.CurrentFile, new List<PageInstance> { newPage });
                    UndoRedoManager.Instance.AddOperation(uneoData);
                }
            }
            else
            {
                FileManager.Instance.Create(true);
            }
        }
        #endregion

        /// <summary>
        /// Playing from the current page requires both a current file and a selected current page.
        /// </summary>
        void OnBtnPlayCurrentClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                PlaySwitch.Instance.PlayFromCurrentPage();
                StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_StartPlay]));
            }
        }

        /// <summary>
        /// Opens the settings dialog and sends the logo menu statistic, without the update badge
        /// handling done by OnBtnFileClick.
        /// </summary>
        void OnBtnLogPanelClick()
        {
            UIManager.Instance.Open<Dlg3DPPTSetting>();
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu]));
        }

        /// <summary>
        /// Full screen shows the restore button in place of maximize, normal shows maximize; any
        /// other style, such as minimized, leaves both buttons unchanged.
        /// </summary>
        void OnWindowModeChangeNotify(WStyle ws)
        {

            // 最大
            if (ws == WStyle.FULLSCREEN)
            {
                btnMaxmize.gameObject.SetActive(false);
                btnWindowmize.gameObject.SetActive(true);
            }
            // 窗口
            else if (ws == WStyle.NORMAL)
            {
                btnMaxmize.gameObject.SetActive(true);
                btnWindowmize.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Places the phone panel relative to the button's bottom-right corner: screen width and
        /// half the button width are subtracted from its x, and screen height from its y. On a 1920
        /// by 1080 screen with the corner at (1700, 1040) and a 100 wide button, the panel goes to
        /// (-270, -40).
        /// </summary>
        void OnBtnConnectPhoneClick()
        {
            RectTransform btnConnectPhoneRect = btnConnectPhone.GetComponent<RectTransform>();
            float btnConnectPhoneWidthHalf = Mathf.Round(btnConnectPhoneRect.sizeDelta.x / 2);
            Vector3[] vecCorners = new Vector3[4];
            btnConnectPhoneRect.GetWorldCorners(vecCorners);
            Vector2 vecCorner = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, vecCorners[3]);
            vecCorner.y -= Screen.height;
            vecCorner.x -= Screen.width + btnConnectPhoneWidthHalf;
            imgConnectPhonePanel.rectTransform.anchoredPosition = vecCorner;
            // The QR texture is fetched fresh on every click before the panel is shown.
            rawConnectQRCode.texture = MobileControlMgr.Instance.GetQRCodeTexture(256, 256, 210, 23);
            imgConnectPhoneBgPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clicking the restore link runs BackupFile, hides the backup panel and sends the restore
        /// statistic.
        /// </summary>
        void OnBackupRestoreClick(string arg0)
        {
            var backupsystem = Container.Resolve<BackupSystem>();
            backupsystem.BackupFile();
            _autoBackupPanel?.gameObject.SetActive(false);
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Abnormal_Restore]));
        }

        void OnBackupCloseClick()
        {
            _autoBackupPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Computes the file-transfer button's centre x and its top edge relative to the screen
        /// top, saves the QR code to a temp JPG, and passes the path, position and value to
        /// MobileControlMgr. With corner x values 1500 and 1580 and a top y of 1070 on a 1080
        /// screen, it sends x 1540 and y -4.
        /// </summary>
        public void OpenFiletransferNoti(string value)
        {
            RectTransform btnConnectPhoneTransRect = btnFiletransfer.GetComponent<RectTransform>();
            Vector3[] vecCorners = new Vector3[4];
            btnConnectPhoneTransRect.GetWorldCorners(vecCorners);
            Vector3 vecLeftBottom = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, vecCorners[0]);
            Vector3 vecCorner = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, vecCorners[2]);
            vecLeftBottom.x = Mathf.RoundToInt(vecLeftBottom.x);
            vecCorner.x = Mathf.RoundToInt(vecCorner.x);
            vecCorner.y = Mathf.RoundToInt(vecCorner.y) - Screen.height + 6;
            LogHelper.Log("点击的位置x:" + ((vecLeftBottom.x + vecCorner.x) / 2) + "y:" + vecCorner.y);

            Texture2D textureTemp = MobileControlMgr.Instance.GetQRCodeTexture(256, 256, 210, 23);
            string textureLocalTemp = Path.Combine(SelvaNor.Instance.TempDirectory, "connectPhoneTexture2d.jpg");
            try
            {
                // The QR pixels are copied into a new uncompressed ARGB32 texture before
                // EncodeToJPG; if copying or writing fails the error is only logged and the same
                // path is still passed on.
                Texture2D t2dConnectPhoneTexture = new Texture2D(textureTemp.width, textureTemp.height, TextureFormat.ARGB32, false);
                var colorTemps = textureTemp.GetPixels();
                t2dConnectPhoneTexture.SetPixels(colorTemps);
                var t2dbytes = t2dConnectPhoneTexture.EncodeToJPG();
                File.WriteAllBytes(textureLocalTemp, t2dbytes);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
            }

            MobileControlMgr.Instance.SetPPTFileTransfer(textureLocalTemp,
              (vecLeftBottom.x + vecCorner.x) / 2,
              vecCorner.y, value);
        }

        void OnBtnFiletransferClick()
        {
            // The title button passes an empty value; other callers of OpenFiletransferNoti can
            // pass their own.
            OpenFiletransferNoti(string.Empty);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.SoftwareTitle_PhoneTransmit));
        }

        public void OnBtnCloseConnectPannelClick()
        {
            imgConnectPhoneBgPanel.gameObject.SetActive(false);
        }

        private void OnImgConnectPhoneBgPanelPointDown(PointerEventData eventData)
        {
            imgConnectPhoneBgPanel.gameObject.SetActive(false);
        }
        void OnImgConnectPhonePanelPointDown(PointerEventData eventData)
        {
        }


        void OnBtnWindowmizeClick()
        {
            ProfilerLog.StartRecord("窗口切换");
            WindowController.Instance.ShowWnd(WStyle.NORMAL);
            ProfilerLog.EndRecord();
        }

        void OnBtnMaxmizeClick()
        {
            ProfilerLog.StartRecord("最大化");
            WindowController.Instance.ShowWnd(WStyle.FULLSCREEN);
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_MaxWindow]));
            ProfilerLog.EndRecord();
        }

        void OnBtnMinimizeClick()
        {
            ProfilerLog.StartRecord("最小化");
            WindowController.Instance.ShowWnd(WStyle.MINISIZE);
            StatisticEventImpl.Instance.MinmizeSoftWareStartTime = UnityEngine.Time.realtimeSinceStartup;
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_MinWindow]));
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// Ends the process: outside the editor the LO parser is forcibly released first, then the
        /// clipboard, and only then is the main window closed and the process killed, since no code
        /// runs after Kill.
        /// </summary>
        void KillMainProcess()
        {
            #region editor returned

            if (!Application.isEditor)
            {
                //不管当前状态是什么状态，暴力停止插件播放
                LOParseManager.Instance.DoRelease(true);
            }
            #endregion

            ClipboardManager.Instance.Release();
            Process process = Process.GetCurrentProcess();
            if (process != null)
            {
                process.CloseMainWindow();
                process.Kill();
            }
        }

        /// <summary>
        /// Normal close path: updates backup status and clears the exit tag, then sends usage time
        /// as now minus start time minus minimized time, so 3600 − 10 − 300 gives 3290 seconds.
        /// Unsaved files are batch saved and quitting waits for SaveFile_BatchSaveCompeleted;
        /// otherwise the app is released at once.
        /// </summary>
        void OnBtnCloseAppClick()
        {
            var backupsystem = Container.Resolve<BackupSystem>();
            //退出如果是关闭程序：如果有文件未保存提示保存,否则直接退出！...不再提示是否退出
            backupsystem.UpdateBackupStatus();
            backupsystem.SetBackupExitTag(false);
            LogHelper.Log("OnBtnCloseAppClick:SetBackupExitTag");

            try
            {
                float endTime = UnityEngine.Time.realtimeSinceStartup;
                float SoftWareTimes = endTime - StatisticEventImpl.Instance.StartSoftWareTime - StatisticEventImpl.Instance.MinmizeSoftWareDuration;
                StatisticManager.Instance.StatisticEventMap((StatisticEventImpl.Instance.statisticData[StatisticEventType.Close]),
                  new Dictionary<string, string>() { { "SoftwareUseTime", SoftWareTimes.ToString() } });
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(string.Format("## Uni Output ## cls:DlgMain func:OnBtnCloseAppClick Exceptioninfo:{0}", ex));
            }

            bool bDirectlyQuit = true;
            if (FileManager.Instance.FileCount > 0)
            {
                //配置文件需要保存是，提示保存
                List<FileInstance> dirtyList = new List<FileInstance>();
                for (int i = 0; i < FileManager.Instance.FileCount; i++)
                {
                    FileInstance file = FileManager.Instance.GetFile(i);
                    if (FileManager.Instance.GetFileIsDirty(file))
                    {
                        dirtyList.Add(file);
                    }
                }

                if (dirtyList.Count > 0)
                {
                    //批量保存
                    bDirectlyQuit = false;
                    // The completion handler is attached before BatchSave starts, so a save that
                    // finishes at once is still handled.
                    SaveFile.BatchSaveCompeleted += SaveFile_BatchSaveCompeleted;
                    SaveFile.BatchSave(dirtyList);

                    MobileModel.Instance.SendCloseApp();
                }
            }

            //直接退出
            if (bDirectlyQuit)
            {
                // Outside the editor the process is killed only when AppManager's update-quit flag
                // is set, and the flag is cleared first; in the editor the app is released and
                // re-initialized after a delay instead of exiting.
                if (!Application.isEditor)
                {
                    MobileModel.Instance.SendCloseApp();

                    AppManager.Instance.Release();
                    if (AppManager._updateQuitFlag)
                    {
                        AppManager._updateQuitFlag = false;
                        KillMainProcess();
                    }
                }
                else
                {
                    AppManager.Instance.Release();
                    ND3DPPTCommon.Task.CreateTask(DoLateInitialize(), true);
                }
            }
        }

        /// <summary>
        /// Waits 0.5 s of scaled game time, then runs AppManager's late initialization again so
        /// editor sessions keep running after a close.
        /// </summary>
        private IEnumerator DoLateInitialize()
        {
            yield return new WaitForSeconds(0.5f);
            AppManager.Instance.LateInitialize();
        }

        private void OnBtnActivity()
        {
            PSQUtility.ShowPSQ();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.SoftwareTitle_ActivityCenter));
        }

        /// <summary>
        /// Removes itself first so a later batch save cannot trigger a quit; only a Compeleted
        /// result continues the shutdown, any other result leaves the app running.
        /// </summary>
        void SaveFile_BatchSaveCompeleted(object sender, BatchSaveFileArgs e)
        {
            SaveFile.BatchSaveCompeleted -= SaveFile_BatchSaveCompeleted;
            if (e.Result == BatchOperationResult.Compeleted)
            {
                LogHelper.Log("## Uni Output ## module:3DPPTEditor cls:DlgMain func:OnBtnCloseAppClick info: Directly Quit ");
                if (!Application.isEditor)
                {
                    AppManager.Instance.Release();
                    if (AppManager._updateQuitFlag)
                    {
                        AppManager._updateQuitFlag = false;
                        KillMainProcess();
                    }
                }
                else
                {
                    AppManager.Instance.Release();
                    ND3DPPTCommon.Task.CreateTask(DoLateInitialize(), true);
                }
            }
        }

        void OnShowEditEvent()
        {
            ShowEditArea(true);
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_OnekeyOpen]));
        }

        void OnHideEditEvent()
        {
            ShowEditArea(false);
            StatisticManager.Instance.StatisticEvent((StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_OnekeyOpen]));
        }

        void OnActionClicked(object sender, EventArgs e)
        {
            OnSwitchToMenuBar(typeof(AnimationMenuBar));
        }

        /// <summary>
        /// Selecting the AI assistant moves the ribbon to the Start tab.
        /// </summary>
        void OnAISelected()
        {
            OnSwitchToMenuBar(typeof(StartMenuBar));
        }

        /// <summary>
        /// A close request from the paired phone goes through the same path as the close button,
        /// including the unsaved-file check.
        /// </summary>
        void OnCloseByMobile()
        {
            OnBtnCloseAppClick();
        }

        /// <summary>
        /// Switches the layout mode: the hide and show buttons trade places, and in collapsed mode
        /// each tab toggle gets MenuBarOnValueChanged so picking a tab slides the panel in, while
        /// pinned mode removes it. Then the panel is moved to match.
        /// </summary>
        void ShowEditArea(bool show)
        {
            _isShowEditArea = show;
            _hideEditArea.gameObject.SetActive(_isShowEditArea);
            _showEditArea.gameObject.SetActive(!_isShowEditArea);
            ShowEditPanelMaskImage(true);
            if (_isShowEditArea)
            {
                _menuBarToggle?.Values.ToList().ForEach(info =>
                    {
                        info.toggle?.onValueChanged.RemoveListener(MenuBarOnValueChanged);
                    });
            }
            else
            {
                _menuBarToggle?.Values.ToList().ForEach(info =>
                    {
                        info.toggle?.onValueChanged.AddListener(MenuBarOnValueChanged);
                    });
            }
            EditPanelMove(_isShowEditArea);
        }

        /// <summary>
        /// Slides the ribbon panel by its own height and gives that height to the page list or
        /// takes it back; for example, with a 120 high panel and a page list 800 high, hiding moves
        /// the panel up 120 and grows the list to 920. Nothing happens when the panel is already in
        /// the requested state.
        /// </summary>
        void EditPanelMove(bool show, bool fast = false)
        {
            if (_editPanelIsShow == show)
                return;

            Rect rect = _editPanel.GetComponent<RectTransform>().rect;

            bool isExcute = true;
            if (show)
            {
                // Rewinding a running tween returns the panel to where the tween started, so the
                // shown flag is flipped to match that position before the checks below.
                if (_editPanelTween != null && _editPanelTween.IsPlaying())
                {
                    _editPanelTween.Rewind();
                    _editPanelIsShow = !_editPanelIsShow;
                }

                if (!_editPanelIsShow)
                {
                    _editPanelIsShow = true;
                    _editPanel.gameObject.SetActive(true);

                    Vector2 pos = _editPanel.localPosition;
                    pos.y -= rect.height;
                    _editPanel.localPosition = pos;

                    if (_pgViewList != null && _pgViewList.PgViewRectTrans != null)
                    {
                        Vector2 sizeDelta = _pgViewList.PgViewRectTrans.sizeDelta;
                        sizeDelta.y -= rect.height;
                        _pgViewList.PgViewRectTrans.sizeDelta = sizeDelta;
                    }
                    if (EditPanelEvt != null)
                    {
                        EditPanelEvt(rect.height, show);
                    }

                    ShowEditPanelMaskImage(false);
                }
            }
            else
            {
                if (_editPanelTween != null && _editPanelTween.IsPlaying())
                {
                    _editPanelTween.Rewind();
                    _editPanelIsShow = !_editPanelIsShow;
                }

                if (_editPanelIsShow)
                {
                    _editPanelIsShow = false;
                    Vector2 pos = _editPanel.localPosition;
                    pos.y += rect.height;
                    _editPanel.localPosition = pos;

                    if (_pgViewList != null && _pgViewList.PgViewRectTrans != null)
                    {
                        Vector2 sizeDelta = _pgViewList.PgViewRectTrans.sizeDelta;
                        sizeDelta.y += rect.height;
                        _pgViewList.PgViewRectTrans.sizeDelta = sizeDelta;
                    }
                    _editPanel.gameObject.SetActive(false);

                    if (EditPanelEvt != null)
                    {
                        EditPanelEvt(rect.height, show);
                    }

                    ShowEditPanelMaskImage(false);
                }
            }

            // fast finishes any tween at once and resyncs the flag with the panel's actual active
            // state.
            if (fast)
            {
                _editPanelTween.Complete();
                _editPanelIsShow = _editPanel.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// Width and height of the ribbon panel's rect, or zero when the panel or its RectTransform
        /// is missing.
        /// </summary>
        public Vector2 GetEditPanelSize()
        {
            Vector2 vec = Vector2.zero;
            if (_editPanel != null)
            {
                RectTransform rt = _editPanel.GetComponent<RectTransform>();
                if (rt != null)
                {
                    vec.x = rt.rect.width;
                    vec.y = rt.rect.height;
                }
            }

            return vec;
        }

        void ShowEditPanelMaskImage(bool show)
        {
            if (_editPanelMaskImage != null)
            {
                _editPanelMaskImage.enabled = show;
            }
        }

        /// <summary>
        /// Returns a DOTween local-Y move of 0.3 s by default, or null when the transform is null.
        /// </summary>
        Tween DOLocalMoveY(Transform trans, float endValue, float time = 0.3f)
        {
            return trans?.DOLocalMoveY(endValue, time);
        }

        /// <summary>
        /// In collapsed mode a tab turning on slides the panel in, unless the switch came from
        /// OnSwitchToMenuBar, in which case its one-shot flag is cleared and the panel stays put.
        /// </summary>
        private void MenuBarOnValueChanged(bool ison)
        {
            if (ison && !_isShowEditArea)
            {
                if (_isCodeSwitchToMenuBar)
                {
                    _isCodeSwitchToMenuBar = false;
                }
                else
                {
                    EditPanelMove(true);
                }
            }
        }

        /// <summary>
        /// In collapsed mode any mouse event whose target is missing or lies outside the ribbon
        /// panel, the tab bar and the show-edit button hides the panel at once.
        /// </summary>
        protected override void OnMouseEvent(PriviZo.InputEvent.MouseManager.ResonseInfo eventinfo)
        {
            base.OnMouseEvent(eventinfo);
            if (gameObject.activeSelf && !_isShowEditArea)
            {
                if (eventinfo.objTarget == null ||
                  (!eventinfo.objTarget.transform.IsChildOf(_editPanel) &&
                   !eventinfo.objTarget.transform.IsChildOf(_menuPanel) &&
                   !eventinfo.objTarget.Equals(_showEditArea.gameObject)))
                {
                    EditPanelMove(false, true);
                }
            }
        }
        #region MENU BAR
        /// <summary>
        /// Gets or adds the menu bar component T on the named node and lets the bar request tab
        /// switches through OnSwitchToMenuBar. The pair is registered only when the toggle is
        /// found, replacing any earlier entry for T, and active=false hides the tab. The returned
        /// transform is null when the bar node is missing.
        /// </summary>
        private Transform BindMenuBar<T>(string toggleName, string menuBarName, bool active = true) where T : MenuBarBase
        {
            Transform menuBarTransform = this.transform.FindDeepChild(menuBarName);
            T menubar = default(T);
            if (menuBarTransform != null)
            {
                menubar = menuBarTransform.GetOrAddComponent<T>();
                menubar.onSwitchToMenu += OnSwitchToMenuBar;
            }

            Toggle toggle = this.transform.FindDeepChildComponent<Toggle>(toggleName);
            if (toggle == null)
            {
                LogHelper.Log("Can't get menu bar toggle. Menu bar is " + typeof(T), LogHelper.LogType.Info);
            }
            else
            {
                _menuBarToggle[typeof(T)] = new MenuBarInfo() { menubar = menubar, toggle = toggle };
                toggle.gameObject.SetActive(active);
            }
            return menuBarTransform;
        }

        /// <summary>
        /// Turns the tab for the given bar type on, first activating its toggle if hidden, and
        /// returns the bar. For an unregistered type, info stays the default struct, so null is
        /// returned and no tab changes.
        /// </summary>
        public MenuBarBase OnSwitchToMenuBar(Type menuBarType)
        {
            MenuBarInfo info;
            if (_menuBarToggle.TryGetValue(menuBarType, out info))
            {
                if (info.toggle != null && !info.toggle.isOn)
                {
                    if (!info.toggle.gameObject.activeSelf)
                    {
                        info.toggle.gameObject.SetActive(true);
                    }
                    // Marks this as a switch made by code so MenuBarOnValueChanged does not slide
                    // the collapsed panel in.
                    if (!_isShowEditArea)
                        _isCodeSwitchToMenuBar = true;
                    info.toggle.isOn = true;
                }
            }

            return info.menubar;
        }

        /// <summary>
        /// Pairs a ribbon menu bar with the tab toggle that shows it; menubar can be null when the
        /// bar node was not found.
        /// </summary>
        private struct MenuBarInfo
        {
            public MenuBarBase menubar;
            public Toggle toggle;
        }

        #endregion

        #region 右容器
        /// <summary>
        /// Adds the dialog to the current top layer instead of opening a new one, then hides the
        /// dialogs of every other layer. A dialog carrying CalcCornerPos is not placed in the
        /// oblique container. On an empty side the key is -1, so the dialog goes to the plain
        /// container.
        /// </summary>
        public void AppendInRightContainer(DlgBase dlg)
        {
            if (dlg != null)
            {
                RemoveFromRightContainer(dlg);
                int key = GetMaxKey(dicRightContainerDlgs);
                var cal = dlg.GetComponent<CalcCornerPos>();
                if (key == 0 && transRightObliqueContainer != null && !cal)
                {
                    dlg.transform.SetParent(transRightObliqueContainer, false);
                    // Sibling index 0 places it before the other children, and Unity draws earlier
                    // siblings beneath later ones.
                    dlg.transform.SetSiblingIndex(0);
                }
                else if (transRightContainer != null)
                {
                    dlg.transform.SetParent(transRightContainer, false);
                }

                if (!dicRightContainerDlgs.ContainsKey(key))
                {
                    dicRightContainerDlgs.Add(key, new List<DlgBase>() { dlg });
                }
                else
                {
                    if (!dicRightContainerDlgs[key].Contains(dlg))
                    {
                        dicRightContainerDlgs[key].Add(dlg);
                    }
                }

                List<DlgBase> dlgs = new List<DlgBase>();
                foreach (int aKey in dicRightContainerDlgs.Keys)
                {
                    if (aKey != key)
                    {
                        for (int i = 0; i < dicRightContainerDlgs[aKey].Count; i++)
                        {
                            dlgs.Add(dicRightContainerDlgs[aKey][i]);
                        }
                    }
                }

                for (int index = dlgs.Count - 1; index >= 0; index--)
                {
                    UIManager.Instance.ShowDlg(dlgs[index], false);
                }
            }
        }

        /// <summary>
        /// Opens a new top layer at max key plus one and hides every dialog already in the
        /// container before adding it. For example, with {0:[A]}, showing B hides A and gives
        /// {0:[A], 1:[B]}. The note panel is then narrowed.
        /// </summary>
        public void ShowInRightContainer(DlgBase dlg)
        {
            if (dlg != null && transRightContainer != null)
            {
                RemoveFromRightContainer(dlg);
                int key = -1;
                key = GetMaxKey(dicRightContainerDlgs);
                key += 1;
                if (key == 0 && transRightObliqueContainer != null)
                {
                    dlg.transform.SetParent(transRightObliqueContainer, false);
                }
                else if (transRightContainer != null)
                {
                    dlg.transform.SetParent(transRightContainer, false);
                }

                List<DlgBase> dlgs = new List<DlgBase>();
                foreach (int aKey in dicRightContainerDlgs.Keys)
                {
                    for (int i = 0; i < dicRightContainerDlgs[aKey].Count; i++)
                    {
                        dlgs.Add(dicRightContainerDlgs[aKey][i]);
                    }
                }

                for (int index = dlgs.Count - 1; index >= 0; index--)
                {
                    UIManager.Instance.ShowDlg(dlgs[index], false);
                }

                if (!dicRightContainerDlgs.ContainsKey(key))
                {
                    dicRightContainerDlgs.Add(key, new List<DlgBase>() { dlg });
                }
                else
                {
                    dicRightContainerDlgs[key].Add(dlg);
                }

                NoteManager.Instance.NarrowNotePanel();
            }
        }

        /// <summary>
        /// Removes the dialog, drops layers left empty and re-shows the layer that now counts: its
        /// own layer if it still has dialogs, otherwise the new top layer. With {0:[A], 1:[B]},
        /// removing B deletes layer 1 and shows A again.
        /// </summary>
        public void RemoveFromRightContainer(DlgBase dlg)
        {
            if (dlg != null)
            {
                int onShowKey = -1;
                int belongKey = GetBelongKey(dicRightContainerDlgs, dlg);
                if (belongKey >= 0)
                {
                    RemoveExistDlg(dicRightContainerDlgs, dlg);
                    if (dicRightContainerDlgs.ContainsKey(belongKey))
                    {
                        onShowKey = belongKey;
                    }
                    else
                    {
                        onShowKey = GetMaxKey(dicRightContainerDlgs);
                    }
                }

                List<DlgBase> dlgs = new List<DlgBase>();
                if (dicRightContainerDlgs.ContainsKey(onShowKey))
                {
                    for (int i = 0; i < dicRightContainerDlgs[onShowKey].Count; i++)
                    {
                        dlgs.Add(dicRightContainerDlgs[onShowKey][i]);
                    }
                }

                for (int index = 0; index < dlgs.Count; index++)
                {
                    UIManager.Instance.ShowDlg(dlgs[index], true);
                }
            }
        }

        /// <summary>
        /// True if any dialog registered on the right side is active itself; inactive parents are
        /// not considered.
        /// </summary>
        public bool InspectRightContainer()
        {
            foreach (int aKey in dicRightContainerDlgs.Keys)
            {
                for (int index = 0; index < dicRightContainerDlgs[aKey].Count; index++)
                {
                    if (dicRightContainerDlgs[aKey][index].gameObject.activeSelf)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region 左容器

        /// <summary>
        /// Adds the dialog to the top left group when the contexts match, otherwise to the group at
        /// the same hierarchy with the given context, which is created when missing. It then hides
        /// dialogs of other hierarchies and all but the last dialog of its own group, while other
        /// contexts on the same hierarchy keep their visibility.
        /// </summary>
        public void AppendInLeftContainer(DlgBase dlg, int ContextIndex)
        {
            if (dlg != null)
            {
                RemoveFromLeftContainer(dlg);

                DlgMainContainerItemInfo info = GetMaxHierarchyAndContextInfo(leftContainerInfo);
                if (info != null)
                {
                    int hierachy = info.Hierarchy;
                    if (info.Context == ContextIndex)
                    {
                        info.Dlgs.Add(dlg);
                    }
                    else
                    {
                        info = GetContainerItemInfo(leftContainerInfo, info.Hierarchy, ContextIndex);
                        if (info == null)
                        {
                            info = (new DlgMainContainerItemInfo(hierachy, ContextIndex, new List<DlgBase>() { dlg }));
                            leftContainerInfo.Add(info);
                        }
                        else
                        {
                            info.Dlgs.Add(dlg);
                        }
                    }
                }

                var cal = dlg.GetComponent<CalcCornerPos>();
                // Only hierarchy 0 goes into the oblique container, and a dialog carrying
                // CalcCornerPos goes to the plain container instead.
                if (info.Hierarchy == 0 && transLeftObliqueContainer != null && !cal)
                {
                    dlg.transform.SetParent(transLeftObliqueContainer, false);
                }
                else if (transLeftContainer != null)
                {
                    dlg.transform.SetParent(transLeftContainer, false);
                }

                List<DlgBase> dlgInfos = new List<DlgBase>();
                foreach (DlgMainContainerItemInfo info2 in leftContainerInfo)
                {
                    if (info.Hierarchy != info2.Hierarchy)
                    {
                        dlgInfos.AddRange(info2.Dlgs);
                    }
                    else
                    {
                        if (info.Context == info2.Context)
                        {
                            for (int i = 0; i < info2.Dlgs.Count - 1; i++)
                            {
                                dlgInfos.Add(info2.Dlgs[i]);
                            }
                        }
                    }
                }

                for (int index = dlgInfos.Count - 1; index >= 0; index--)
                {
                    UIManager.Instance.ShowDlg(dlgInfos[index], false);
                }
            }
        }

        /// <summary>
        /// True if any dialog registered in dicLeftContainerDlgs is active itself.
        /// </summary>
        public bool InspectLeftContainer()
        {
            foreach (int aKey in dicLeftContainerDlgs.Keys)
            {
                for (int index = 0; index < dicLeftContainerDlgs[aKey].Count; index++)
                {
                    if (dicLeftContainerDlgs[aKey][index].gameObject.activeSelf)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a new group holding only this dialog, with the top group's Hierarchy, or 0 on an
        /// empty side, and Context 0, then hides the dialogs of groups on other hierarchies.
        /// </summary>
        public void ShowInLeftContainer(DlgBase dlg)
        {
            if (dlg != null && transLeftContainer != null)
            {
                RemoveFromLeftContainer(dlg);
                DlgMainContainerItemInfo info = GetMaxHierarchyAndContextInfo(leftContainerInfo);
                if (info == null)
                {
                    info = (new DlgMainContainerItemInfo(0, 0, new List<DlgBase>() { dlg }));
                    leftContainerInfo.Add(info);
                }
                else
                {
                    info = (new DlgMainContainerItemInfo(info.Hierarchy, 0, new List<DlgBase>() { dlg }));
                    leftContainerInfo.Add(info);
                }

                if (info.Hierarchy == 0 && transLeftObliqueContainer != null)
                {
                    dlg.transform.SetParent(transLeftObliqueContainer, false);
                }
                else if (transLeftContainer != null)
                {
                    dlg.transform.SetParent(transLeftContainer, false);
                }

                List<DlgBase> dlgInfos = new List<DlgBase>();
                foreach (DlgMainContainerItemInfo aInfo in leftContainerInfo)
                {
                    if (aInfo.Hierarchy != info.Hierarchy)
                    {
                        dlgInfos.AddRange(aInfo.Dlgs);
                    }
                }

                for (int index = dlgInfos.Count - 1; index >= 0; index--)
                {
                    UIManager.Instance.ShowDlg(dlgInfos[index], false);
                }
            }
        }

        /// <summary>
        /// Removes the dialog from every left group, then shows the last dialog of each group that
        /// matches the top group's Hierarchy and Context.
        /// </summary>
        public void RemoveFromLeftContainer(DlgBase dlg)
        {
            List<int> remKeys = new List<int>();

            for (int i = 0; i < leftContainerInfo.Count; i++)
            {
                DlgMainContainerItemInfo aInfo = leftContainerInfo[i];
                if (aInfo != null)
                {
                    List<DlgBase> judge = aInfo.Dlgs;
                    if (judge != null)
                    {
                        if (judge.Contains(dlg))
                        {
                            judge.Remove(dlg);
                        }

                        if (judge.Count <= 0)
                        {
                            remKeys.Add(i);
                        }
                    }
                    else
                    {
                        remKeys.Add(i);
                    }
                }
            }

            DlgMainContainerItemInfo info = GetMaxHierarchyAndContextInfo(leftContainerInfo);
            if (info != null)
            {
                foreach (DlgMainContainerItemInfo aInfo in leftContainerInfo)
                {
                    if (info.Hierarchy == aInfo.Hierarchy)
                    {
                        if (info.Context == aInfo.Context)
                        {
                            List<DlgBase> judge = aInfo.Dlgs;
                            if (judge != null && judge.Count > 0)
                            {
                                UIManager.Instance.ShowDlg(judge[judge.Count - 1], true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the group with the highest Hierarchy, ties broken by the highest Context; the
        /// strict comparisons keep the earliest of equal entries. From (0,0), (0,2), (1,0) it
        /// returns (1,0); a null or empty list gives null.
        /// </summary>
        private DlgMainContainerItemInfo GetMaxHierarchyAndContextInfo(List<DlgMainContainerItemInfo> Infos)
        {
            DlgMainContainerItemInfo info = null;
            if (Infos != null && Infos.Count > 0)
            {
                info = Infos[0];
                foreach (DlgMainContainerItemInfo aInfo in Infos)
                {
                    if (aInfo.Hierarchy > info.Hierarchy)
                    {
                        info = aInfo;
                    }
                    else if (aInfo.Hierarchy == info.Hierarchy)
                    {
                        if (aInfo.Context > info.Context)
                        {
                            info = aInfo;
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Exact match on Hierarchy and Context; if several groups match, the last one in the list
        /// is returned, and null when none do.
        /// </summary>
        private DlgMainContainerItemInfo GetContainerItemInfo(List<DlgMainContainerItemInfo> Infos, int hierarchy, int context)
        {
            DlgMainContainerItemInfo info = null;
            foreach (DlgMainContainerItemInfo aInfo in Infos)
            {
                if (aInfo != null)
                {
                    if (aInfo.Hierarchy == hierarchy && aInfo.Context == context)
                    {
                        info = aInfo;
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Returns the largest layer key, or -1 for a null or empty dictionary;
        /// ShowInRightContainer adds one to this, so its first layer is 0.
        /// </summary>
        private int GetMaxKey(Dictionary<int /*hierarchy*/, List<DlgBase>> dic)
        {
            int max = -1;
            if (dic != null)
            {
                foreach (int key in dic.Keys)
                {
                    if (key > max)
                    {
                        max = key;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Key of the first layer containing the dialog, or -1 when it is in none or either
        /// argument is null.
        /// </summary>
        private int GetBelongKey(Dictionary<int, List<DlgBase>> dic, DlgBase dlg)
        {
            int result = -1;
            if (dic != null && dlg != null)
            {
                foreach (int key in dic.Keys)
                {
                    if (dic[key].Contains(dlg))
                    {
                        result = key;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the dialog from every layer, then deletes the layers left empty after the loop,
        /// because removing keys while enumerating Keys would throw.
        /// </summary>
        private void RemoveExistDlg(Dictionary<int, List<DlgBase>> dic, DlgBase dlg)
        {
            if (dic != null && dlg != null)
            {
                List<int> remKeys = null;
                foreach (int key in dic.Keys)
                {
                    if (dic[key].Contains(dlg))
                    {
                        dic[key].Remove(dlg);
                    }

                    if (dic[key].Count == 0)
                    {
                        if (remKeys == null)
                        {
                            remKeys = new List<int>();
                        }
                        remKeys.Add(key);
                    }
                }

                if (remKeys != null && remKeys.Count > 0)
                {
                    for (int i = 0; i < remKeys.Count; i++)
                    {
                        dic.Remove(remKeys[i]);
                    }
                }
            }
        }
        #endregion

        #region 实现父类函数
        /// <summary>
        /// While the window has focus, its keyboard input goes to OnKeyboardEventListener;
        /// LostFocus below removes that target.
        /// </summary>
        public override void GotFocus()
        {
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(this.gameObject, OnKeyboardEventListener);
        }

        public override void LostFocus()
        {
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(this.gameObject);
        }
        #endregion

        /// <summary>
        /// Ignored while the window is inactive or the AI assistant is selected. Otherwise the
        /// Format tab's visibility follows the selection, and a non-empty selection switches to
        /// that tab.
        /// </summary>
        private void OnSelectedItemsChange(List<BaseInstance> items)
        {
            if (!this.gameObject.activeSelf || AIManager.Instance.IsSelected)
                return;
            JudgeFormatMenuBarShow(items);
            if (items != null && items.Count > 0)
            {
                FormatMenuBar menu = (OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar);
            }
        }
        /// <summary>
        /// On an empty selection, an open Format tab first hands over to the Start tab and destroys
        /// its shown child bar, then the Format tab is hidden; on a non-empty selection the tab is
        /// shown again. Only the first FormatMenuBar entry found is changed.
        /// </summary>
        private void JudgeFormatMenuBarShow(List<BaseInstance> items)
        {
            if (items == null || items.Count == 0)
            {
                for (int i = 0; i < _menuBarToggle.Count; i++)
                {
                    var kv = _menuBarToggle.ElementAt(i);
                    if (kv.Value.menubar is FormatMenuBar)
                    {
                        if (kv.Value.toggle.isOn)
                        {
                            if (kv.Value.menubar.gameObject.activeSelf)
                            {
                                OnSwitchToMenuBar(typeof(StartMenuBar));
                                FormatMenuBar formatmenu = kv.Value.menubar as FormatMenuBar;
                                formatmenu.DestroyShowingChildMenuBar();
                            }
                        }
                        kv.Value.toggle.gameObject.SetActive(false);
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _menuBarToggle.Count; i++)
                {
                    var kv = _menuBarToggle.ElementAt(i);
                    if (kv.Value.menubar is FormatMenuBar)
                    {
                        if (!kv.Value.toggle.gameObject.activeSelf)
                        {
                            kv.Value.toggle.gameObject.SetActive(true);

                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Grows the phone panel by how much the tip text's preferred height exceeds its rect
        /// height, or shrinks it when the text needs less; a text preferring 60 in a 40 high rect
        /// adds 20 to the panel.
        /// </summary>
        void SetMobilePanelHeight()
        {
            if (imgConnectPhonePanel != null)
            {
                RectTransform btnConnectPhoneRect = imgConnectPhonePanel.transform.Find("BottomLeftDescTips") as RectTransform;
                Text text = btnConnectPhoneRect.GetComponent<Text>();
                if (text == null) btnConnectPhoneRect.gameObject.AddComponent<Text>();
                float temp = text.preferredHeight - btnConnectPhoneRect.sizeDelta.y;
                Vector2 tmpSize = imgConnectPhonePanel.rectTransform.sizeDelta;
                tmpSize.y += temp;
                imgConnectPhonePanel.rectTransform.sizeDelta = tmpSize;
            }
        }
        /// <summary>
        /// 设置下方工具条位置
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="offsetX">修改宽度</param>
        public void SetBottomPanelPos(float x, float y, float offsetX = 0.0f, float offsetY = 0.0f)
        {
            if (_bottomPanelRectTrans != null)
            {
                Vector2 pos = _bottomPanelRectTrans.anchoredPosition;
                pos.x = x + offsetX;
                _bottomPanelRectTrans.anchoredPosition = pos;

                SetBottomPanelSize(-x, 0.0f);
            }
            else
            {
                UnityEngine.Debug.LogError(" ## Uni Output ## cls:DlgMain func:SetBottomPanelSize info: not found bottom panel ! ");
            }
        }

        /// <summary>
        /// 获取底部工具条高度
        /// </summary>
        /// <returns></returns>
        public float GetBottomPanelHeight()
        {
            float height = 0.0f;
            if (_bottomPanelRectTrans != null)
            {
                height = _bottomPanelRectTrans.rect.height;
            }

            return height;
        }

        /// <summary>
        /// 获取底部工具条宽度
        /// </summary>
        /// <returns></returns>
        public Vector2 GetBottomPanelSize()
        {
            Vector2 size = Vector2.zero;
            if (_bottomPanelRectTrans != null)
            {
                size = _bottomPanelRectTrans.sizeDelta;
            }

            return size;
        }

        /// <summary>
        /// 获取底部工具条坐标
        /// </summary>
        /// <returns></returns>
        public Vector2 GetBottomPanelPos()
        {
            Vector2 pos = Vector2.zero;
            if (_bottomPanelRectTrans != null)
            {
                pos = _bottomPanelRectTrans.anchoredPosition;
            }

            return pos;
        }

        /// <summary>
        /// 为底部操作条 设置偏移距离，不设置会使用默认的 Offset
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public void SetBottomPanelOffset(float left = 0.0f, float right = 0.0f)
        {
            if (_bottomPanelRectTrans != null)
            {
                if (left != 0.0f)
                {
                    Vector2 offsetLeft = new Vector2(left, 0.0f);
                    _bottomPanelRectTrans.offsetMin += offsetLeft;
                }

                if (right != 0.0f)
                {
                    Vector2 offsetRight = new Vector2(right, 0.0f);
                    _bottomPanelRectTrans.offsetMax += offsetRight;
                }
            }
            else
            {
                UnityEngine.Debug.LogError(" ## Uni Output ## cls:DlgMain func:SetBottomPanelSize info: not found bottom panel ! ");
            }
        }

        /// <summary>
        /// 设置底部工具条大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetBottomPanelSize(float width, float height)
        {
            if (_bottomPanelRectTrans != null)
            {
                Vector2 size = _bottomPanelRectTrans.sizeDelta;
                size.x = width;
                _bottomPanelRectTrans.sizeDelta = size;
            }
            else
            {
                UnityEngine.Debug.LogError(" ## Uni Output ## cls:DlgMain func:SetBottomPanelSize info: not found bottom panel ! ");
            }
        }
    }
}
