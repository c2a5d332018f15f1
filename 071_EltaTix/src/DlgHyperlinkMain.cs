/*
 * Runs a modal dialog that creates, edits or removes the hyperlink on one item, which is either a
 * text item or another hyperlink holder. OnEnter finds every widget by its path in the prefab,
 * wires the listeners and calls SetCurrentItem. SetCurrentItem calls Init, which turns the
 * left-side and page toggles on to match the item's existing IHyperlinkData, and those toggles
 * fire their own handlers. On submit, the dialog builds new data from one of two sources: the file
 * browser's path text, or the active toggle in the page toggle group. It adds the tip and display
 * text, then applies the data between undo/redo recording steps. Page previews come back through
 * the snapshot event, and OnExit removes every subscription that OnEnter added.
 */
namespace EltaTix
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Autofac;
    using PriviZo.DataProvider.BaseData;
    using PriviZo.FlyingText3D.ItemText;
    using HyperlinkPlugin;
    using PriviZo.InputEvent;
    using GalroRo;
    using SylaTec;
    using PriviZo;
    using PriviZo.Hyperlink;
    using PriviZo.PPTPage;
    using PriviZo.Snapshot;
    using PriviZo.Statistic;
    using UI.Components;
    using PriviZo.UndoRedo;
    using UndoRedoOperations;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/DlgHyperlinkMain.ab")]
    class DlgHyperlinkMain : DlgModelBase ,IDlgsFriend, IModal
    {
        private Transform _fileWebPanel = null;
        private Transform _inPPTPanel = null;
        private UIFileBrowser _fileBrowser = null;
        private Toggle _tglPPTItem = null;
        /// <summary>
        /// Tip dialog opened by OnOpenHyperLinkSetTip. It is kept here so that OnExit can remove
        /// the SetTipText subscription, and it stays null if the tip dialog was never opened.
        /// </summary>
        private DlgHyperlinkTip dlgHyperlinkTip = null;
        /// <summary>
        /// Tip text submitted from the tip dialog. It stays null until SetTipText runs, and
        /// OnSubmit uses it only when it is not null.
        /// </summary>
        private string tipText = null;
        private Button _btnQuit = null;
        private Button _btnCancel = null;
        private Button _btnSubmit = null;
        private Button _btnDelete = null;
        private Button _btnSetTipText = null;
        private Toggle _tglFileOrWeb = null;
        private Toggle _tglInPPT = null;
        private Toggle _tglFirstPPT = null;
        private Toggle _tglLastPPT = null;
        private Toggle _tglNextPPT = null;
        private Toggle _tglPreviousPPT = null;
        private Toggle _tglPPTs = null;
        private Toggle _tglPPTTitle = null;
        private ToggleGroup _tglGroupInPPt = null;
        private RectTransform _tglPPTItemList = null;
        /// <summary>
        /// One toggle per document page, in page order, so a toggle's position in the list is its
        /// page index. InitPPTPanel fills it on first use; Init, OntglList and
        /// GetSwitchPageHyperlink read it by index.
        /// </summary>
        private List<Toggle> PPTItemToggleList = new List<Toggle>();
        private InputField _pathInputFiled = null;
        private InputField _inputFieldScreenShowText = null;
        private RawImage ImagePPTpreview = null;
        /// <summary>
        /// Trimmed path last reported by the file browser through SetPath. OnToggleFileWebChange
        /// reads it to jump back to that file or to disable submit.
        /// </summary>
        private string _hyperlinkPath = string.Empty;
        private Transform _container = null;
        private Text _txtTitle = null;
        private Text _txtFile = null;
        private Text _txtPPT = null;
        /// <summary>
        /// Item whose hyperlink is being edited; null means submit and delete just close the
        /// dialog. In text-input mode, OnSubmit replaces it with the helper returned by
        /// ReplaceText.
        /// </summary>
        private IHyperlinkInstance currentHyperlinkItem = null;
        /// <summary>
        /// Colours and font sizes for the two left-side labels. ChangeTextProperty applies them,
        /// and multiplies the sizes by the screen scale ratio.
        /// </summary>
        private Color32 SeletedColor = new Color32(248, 187, 67, 255);
        private Color32 NormalColor = new Color32(232, 247, 255, 255);
        private int SeletedFontsize = 16;
        private int NormalFontsize = 14;
        /// <summary>
        /// Set once the tip dialog has been opened. OnSubmit takes the new tipText only when this
        /// flag is set and tipText is not null; otherwise it keeps the item's existing tip.
        /// </summary>
        private bool isSetTipText = false;

        /// <summary>
        /// True only after the two-argument SetCurrentItem is called with true. It turns on the
        /// editable display-text field and the code paths that fill or use that field.
        /// </summary>
        private bool _isTextInputing = false;
        /// <summary>
        /// Marks the display text as entered by the user. While it is false in text-input mode,
        /// path changes overwrite the display field with the path.
        /// </summary>
        private bool _isShownTextInputed = false;
        /// <summary>
        /// Set to false in OnEnter. The toggle handlers send their statistic events only while this
        /// is true.
        /// </summary>
        public bool IsHyperLoadFinish = false;
        #region 新拖拽
        private RectTransform _canvasRect;
        private GameObject _titleDrag = null;
        private Vector2 _dragOffset = Vector2.zero;
        private bool _dragFlag = false;

        #endregion

        /// <summary>
        /// Builds the dialog state each time it opens. Assignment order matters:
        /// SetCurrentItem(null) near the end ends up switching the file/web toggle on, and its
        /// handler uses the panels, labels, submit button and file browser found above it. A
        /// renamed child in the prefab makes Find return null and throws on the GetComponent call
        /// that follows.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            HaveFriendDlgs = haveFriendDlgs();
            _container = transform.Find("Container");
            // Both components are added only when the container has neither of them; if only one
            // is present, nothing is added.
            if (_container != null && _container.GetComponent<FormBounce>() == null && _container.GetComponent<CanvasGroup>() == null)
            {
                _container.gameObject.AddComponent<FormBounce>();
                _container.gameObject.AddComponent<CanvasGroup>();
            }

            if (transform.GetComponent<FormBounce>() == null)
            {
                gameObject.AddComponent<FormBounce>();
            }

            // This panel holds the file browser. If the prefab has no UIFileBrowser on it, one is
            // added here.
            _fileWebPanel = _container.Find("Content/RightPanel/Content/FileMidPanel");
            _fileBrowser = _fileWebPanel.GetComponent<UIFileBrowser>();
            if (_fileBrowser == null)
            {
                _fileBrowser = _fileWebPanel.AddComponent<UIFileBrowser>();
            }

            _inPPTPanel = _container.Find("Content/RightPanel/Content/PPTMidPanel");

            // Close and Cancel both go through DoClose.
            _btnQuit = _container.Find("Title/BtnClose").GetComponent<Button>();
            _btnQuit.onClick.AddListener(DoClose);

            _btnCancel = _container.Find("Content/RightPanel/BottomPanel/BtnCancel").GetComponent<Button>();
            _btnCancel.onClick.AddListener(DoClose);

            _btnSubmit = _container.Find("Content/RightPanel/BottomPanel/BtnSubmit").GetComponent<Button>();
            _btnSubmit.onClick.AddListener(OnSubmit);

            _btnDelete = _container.Find("Content/RightPanel/BottomPanel/BtnDelete").GetComponent<Button>();
            _btnDelete.onClick.AddListener(OnDeleteHyperlink);

            _btnSetTipText = _container.Find("Content/RightPanel/Title/ScreenShowTextBtn").GetComponent<Button>();
            _btnSetTipText.onClick.AddListener(OnOpenHyperLinkSetTip);

            _tglFileOrWeb = _container.Find("Content/LeftPanel/LeftPanelTglGroup/LinkFileToggle").GetComponent<Toggle>();
            _tglFileOrWeb.onValueChanged.AddListener(OnToggleFileWebChange);

            _tglInPPT = _container.Find("Content/LeftPanel/LeftPanelTglGroup/LinkPPTToggle").GetComponent<Toggle>();
            _tglInPPT.onValueChanged.AddListener(OnTogglePPTChange);

            //拖拽区域
            _titleDrag = _container.Find("Title").gameObject;
            _txtTitle = _container.Find("Title/TitleText").GetComponent<Text>();
            _txtFile = _container.Find("Content/LeftPanel/LeftPanelTglGroup/LinkFileToggle/FileTxt").GetComponent<Text>();
            _txtPPT = _container.Find("Content/LeftPanel/LeftPanelTglGroup/LinkPPTToggle/PPTTxt").GetComponent<Text>();

            _pathInputFiled = _container.Find("Content/RightPanel/Content/FileMidPanel/PathContainer/PathInputField").GetComponent<InputField>();
            _inputFieldScreenShowText = _container.Find("Content/RightPanel/Title/TitleInputField").GetComponent<InputField>();
            // This listener tracks whether the user has typed their own display text; see
            // OnScreenShowTextValueChanged.
            _inputFieldScreenShowText.onValueChanged.AddListener(OnScreenShowTextValueChanged);

            
            // The four fixed page targets (first, last, next, previous), the list-expand toggle
            // and the list title all sit under the same scroll view content. That content's
            // ToggleGroup is the one GetSwitchPageHyperlink reads.
            _tglFirstPPT = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content/TglFirstPPT").GetComponent<Toggle>();
            _tglFirstPPT.onValueChanged.AddListener(OntglFirstPPT);
            _tglLastPPT = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content/TglLastPPT").GetComponent<Toggle>();
            _tglLastPPT.onValueChanged.AddListener(OntglLastPPT);
            _tglNextPPT = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content/TglNextPPT").GetComponent<Toggle>();
            _tglNextPPT.onValueChanged.AddListener(OntglNextPPT);
            _tglPreviousPPT = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content/TglPreviousPPT").GetComponent<Toggle>();
            _tglPreviousPPT.onValueChanged.AddListener(OntglPreviousPPT);
            _tglPPTs = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content/PPTGroup/PPTTitle/Toggle").GetComponent<Toggle>();
            _tglPPTs.onValueChanged.AddListener(OnPPTs);
            _tglPPTTitle = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content/PPTGroup/PPTTitle/TglPPTTitle").GetComponent<Toggle>();
            _tglPPTTitle.onValueChanged.AddListener(OnPPTTitle);
            // Registered with the global MouseManager, so OnDoubleClick gets every left
            // double-click and has to filter by target. OnExit removes it.
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.DoubleClick, EMouseKey.Left, OnDoubleClick);

            _tglGroupInPPt = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content").GetComponent<ToggleGroup>();
            // Template toggle that InitPPTPanel clones once per page into the list container found
            // on the next line.
            _tglPPTItem = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content/PPTGroup/TglPPTItemList/TglPPTItem").GetComponent<Toggle>();
            _tglPPTItemList = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTList/Scroll View/Viewport/Content/PPTGroup/TglPPTItemList").GetComponent<RectTransform>();
            ImagePPTpreview = _container.Find("Content/RightPanel/Content/PPTMidPanel/PPTView/Panel/PPTPreview").GetComponent<RawImage>();

            IsHyperLoadFinish = false;

            // Needs a scene object tagged MainCanvas; without one, GetComponent is called on null
            // and throws.
            _canvasRect = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<RectTransform>();
            _container.AddComponent<UITitleDrag>();
            _container.GetComponent<UITitleDrag>()._titleDrag = _titleDrag;
            _fileBrowser.gameObject.SetActive(true);
            // The browser is initialised before anything subscribes to it. Its submit event
            // submits this dialog, and its input changes go to SetPath.
            _fileBrowser.Init();
            _fileBrowser.onFileBrowserSubmitEvent += OnSubmit;
            _fileBrowser.onInputFieldChanged += SetPath;

            // Runs Init with no item, which puts the dialog in file/web mode. Callers can call
            // SetCurrentItem again with the real item.
            SetCurrentItem(null);

            // Delivers page preview textures requested by SnapshotSet.
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotCompeleted += Instance_OnSnapshotCompeleted;

            this.RegisterModal();
        }
        /// <summary>
        /// Undoes each subscription made in OnEnter and OnOpenHyperLinkSetTip, so that closed
        /// dialogs do not receive browser, snapshot, tip or mouse events.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            _fileBrowser.onFileBrowserSubmitEvent -= OnSubmit;
            _fileBrowser.onInputFieldChanged -= SetPath;
            if (dlgHyperlinkTip != null)
            {
                dlgHyperlinkTip.OnTipTextSubmit -= SetTipText;
            }
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotCompeleted -= Instance_OnSnapshotCompeleted;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.DoubleClick, EMouseKey.Left, OnDoubleClick);
            this.UnregisterModal();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            _inputFieldScreenShowText.interactable = _isTextInputing;

            // Only a CharInfoHyperlinkHelper can have its display text edited. A null item also
            // fails this check, so the field stays read-only.
            if (!(currentHyperlinkItem is CharInfoHyperlinkHelper))
            {
                _inputFieldScreenShowText.interactable = false;
            }

            // If a link already exists, the title switches to its edit-mode language key;
            // otherwise the prefab's default title stays.
            if (currentHyperlinkItem != null && currentHyperlinkItem.GetHyperlinkData() != null)
            {
                _txtTitle.transform.GetComponent<MultiLanguageHelper>().UpdateLanguageKey("HYPERLINK_TITLE_EDIT");
            }

            if (_isTextInputing)
            {
                // Fills the field with the item's current string. Non-empty text counts as
                // user-entered, so later path changes will not overwrite it.
                _inputFieldScreenShowText.text = (currentHyperlinkItem as CharInfoHyperlinkHelper).GetString();
                _inputFieldScreenShowText.placeholder.gameObject.SetActive(false);

                if (!string.IsNullOrEmpty(_inputFieldScreenShowText.text))
                {
                    _isShownTextInputed = true;
                }
            }

            if (currentHyperlinkItem != null)
            {
                IHyperlinkData data = currentHyperlinkItem.GetHyperlinkData();
                // Turning this on runs OnPPTs, which builds PPTItemToggleList on first use. The
                // title-page case below indexes that list, so this line must come first.
                _tglPPTs.isOn = true;

                if (data is HyperlinkSwitchPageData)
                {
                    _tglInPPT.isOn = true;

                    switch ((data as HyperlinkSwitchPageData).SwitchPageType)
                    {
                        case HyperlinkSwitchPageType.SwitchFirstPage:
                            _tglFirstPPT.isOn = true;
                            break;
                        case HyperlinkSwitchPageType.SwitchLastPage:
                            _tglLastPPT.isOn = true;
                            break;
                        case HyperlinkSwitchPageType.SwitchNextPage:
                            _tglNextPPT.isOn = true;
                            break;
                        case HyperlinkSwitchPageType.SwitchPreviousPage:
                            _tglPreviousPPT.isOn = true;
                            break;
                        case HyperlinkSwitchPageType.SwitchTitlePage:
                            _tglPPTs.isOn = true;
                            // The check is whether the stored page is past the end of the
                            // document. For example, with PageCount 5 and PageIndex 6, 5 < 7 is
                            // true, so the link is shown in the file/web panel as "#7" for the
                            // user to fix. With PageIndex 4, 5 < 5 is false, so the matching page
                            // toggle is selected.
                            if (GalroRo.FileManager.Instance.CurrentFile.PageCount < (data as HyperlinkSwitchPageData).PageIndex + 1)
                            {
                                _tglFileOrWeb.isOn = true;
                                _pathInputFiled.text = string.Format("#{0}",((data as HyperlinkSwitchPageData).PageIndex+1));
                            }
                            else
                            {
                                // The page is looked up by id first, so the selection follows the
                                // page if it has moved. The stored index is used only when the id
                                // no longer resolves.
                                PageInstance article = GalroRo.FileManager.Instance.CurrentFile.GetPageById((data as HyperlinkSwitchPageData).PageId);
                                if (article != null)
                                {
                                    PPTItemToggleList[GalroRo.FileManager.Instance.CurrentFile.GetPageIndex(article)].isOn = true;
                                }
                                else
                                {
                                    PPTItemToggleList[(data as HyperlinkSwitchPageData).PageIndex].isOn = true;
                                }
                            }
                            break;
                        default: break;
                    }
                }

                if (data is HyperlinkOpenFileData)
                {
                    _tglFileOrWeb.isOn = true;
                    // Called directly because, if the toggle was already on, setting isOn raised
                    // no event and the panel would not refresh.
                    OnToggleFileWebChange(_tglFileOrWeb.isOn);
                    // For both file and URL links, the stored target is placed in the browser's
                    // path field.
                    _fileBrowser.SetPathInputFieldText((data as HyperlinkOpenFileData).FilePath);
                }

                if (data is HyperlinkOpenURLData)
                {
                    _tglFileOrWeb.isOn = true;
                    OnToggleFileWebChange(_tglFileOrWeb.isOn);
                    _fileBrowser.SetPathInputFieldText((data as HyperlinkOpenURLData).Url);
                }

                // A new link, or one with unfinished data: the delete button is hidden and the
                // path is empty. Submit stays disabled until SetPath receives a usable path.
                if (data is HyperlinkNoneData || data == null)
                {
                    _tglFileOrWeb.isOn = true;
                    OnToggleFileWebChange(_tglFileOrWeb.isOn);
                    _btnDelete.gameObject.SetActive(false);//新增就不出现删除按钮
                    _fileBrowser.SetPathInputFieldText(string.Empty);
                    _btnSubmit.interactable = false;
                }
            }
            else 
            {
                _tglFileOrWeb.isOn = true;
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void DoClose()
        {
            UIManager.Instance.Close(this);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (_inPPTPanel.gameObject.activeSelf)
            {
                dic.Add("LinkType", "本文档中的位置");
            }
            else
            {
                dic.Add("LinkType", "现有文件或网页");
            }

            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_Cancel], dic);
        }
        /// <summary>
        /// 提交
        /// </summary>
        private void OnSubmit()
        {
            if (currentHyperlinkItem != null)
            {
                IHyperlinkData data = null;

                if (_tglFileOrWeb.isOn)
                {
                    data = GetFileOrWebHyperlink();
                }
                else if (_tglInPPT.isOn)
                {
                    data = GetSwitchPageHyperlink();
                }

                // An empty display field falls back to the link's generated name; for example,
                // "#3" gives the page name for slide 3. ReplaceText returns a new helper, and the
                // link is set on that instance.
                if (_isTextInputing)
                {
                    string str = string.Empty;

                    if (string.IsNullOrEmpty(_inputFieldScreenShowText.text))
                    {
                        str = data.HyperlinkName;
                    }
                    else
                    {
                        str = _inputFieldScreenShowText.text;
                    }

                    currentHyperlinkItem = (currentHyperlinkItem as CharInfoHyperlinkHelper).ReplaceText((currentHyperlinkItem as CharInfoHyperlinkHelper), str);
                }

                if (data != null)
                {
                    // A tip submitted through the tip dialog wins. Otherwise the item's existing
                    // tip is carried over, and the null-conditional returns null when the item had
                    // no data.
                    if (isSetTipText && tipText != null)
                    {
                        data.HyperlinkTipText = tipText;
                    }
                    else
                    {
                        data.HyperlinkTipText = currentHyperlinkItem.GetHyperlinkData()?.HyperlinkTipText;
                    }

                    // Text items record the state of every edited text before and after the
                    // change, and keep the undo step only if it proves valid. Other items get an
                    // UndoRedoHyperlinkAdd, queued before the data is set.
                    if (currentHyperlinkItem is ItemText)
                    {
                        Dictionary<BaseInstance, List<ItemText>> editItemTexts = Autofac.DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
                        UndoRedoItemTextModify undoRedo = OnStartChangeTextProperty(editItemTexts);  //框选文字，属性修改
                        currentHyperlinkItem.SetHyperlinkData(data);
                        OnEndChangeTextProperty(editItemTexts, undoRedo);
                    }
                    else
                    {
                        UndoRedoHyperlinkAdd undoRedo = new UndoRedoHyperlinkAdd(currentHyperlinkItem, data);
                        UndoRedoManager.Instance.AddOperation(undoRedo);
                        currentHyperlinkItem.SetHyperlinkData(data);
                    }
                }
            }
            // The statistic below still reads _inPPTPanel after the dialog has closed, to label
            // the link type.
            DoClose();
            
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (_inPPTPanel.gameObject.activeSelf)
            {
                dic.Add("LinkType", "本文档中的位置");
            }
            else
            {
                dic.Add("LinkType", "现有文件或网页");
            }
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_Submit], dic);
        }
        /// <summary>
        /// 删除热点
        /// </summary>
        private void OnDeleteHyperlink()
        {
            if (currentHyperlinkItem != null)
            {
                if (currentHyperlinkItem is ItemText)
                {
                    Dictionary<BaseInstance, List<ItemText>> editItemTexts = Autofac.DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
                    UndoRedoItemTextModify undoRedo = OnStartChangeTextProperty(editItemTexts);  //框选文字，属性修改
                    currentHyperlinkItem.SetHyperlinkData(null);
                    OnEndChangeTextProperty(editItemTexts , undoRedo);
                }
                else
                {
                    UndoRedoHyperlinkAdd undoRedo = new UndoRedoHyperlinkAdd(currentHyperlinkItem, null);
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                    currentHyperlinkItem.SetHyperlinkData(null);
                }
            }

            DoClose();
        }
        /// <summary>
        /// 打开提示设置窗口
        /// </summary>
        private void OnOpenHyperLinkSetTip()
        {
            dlgHyperlinkTip = UIManager.Instance.Open<DlgHyperlinkTip>();
            dlgHyperlinkTip.OnTipTextSubmit += SetTipText;
            

            if (currentHyperlinkItem != null)
            {
                if (tipText != null)
                {
                    dlgHyperlinkTip.SetTipText(tipText);
                }
                else
                {
                    var data = currentHyperlinkItem.GetHyperlinkData();
                    if (data != null && data.HyperlinkTipText != null)
                    {
                        dlgHyperlinkTip.SetTipText(data.HyperlinkTipText);
                    }
                }
            }
            // Set even if the tip dialog is closed without submitting; submit uses tipText only
            // once it has been set.
            isSetTipText = true;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (_inPPTPanel.gameObject.activeSelf)
            {
                dic.Add("LinkType", "本文档中的位置");
            }
            else
            {
                dic.Add("LinkType", "现有文件或网页");
            }
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_ClueSet], dic);
        }
        /// <summary>
        /// 文件和网页切换按钮状态变化
        /// </summary>
        /// <param name="isOn"></param>
        private void OnToggleFileWebChange(bool isOn)
        {
            _fileWebPanel.gameObject.SetActive(isOn);
            ChangeTextProperty(_txtFile, isOn);
            if (isOn)
            {
                if (!string.IsNullOrEmpty(_hyperlinkPath) && _hyperlinkPath.Length > 1)
                {
                    if (File.Exists(_hyperlinkPath))
                    {
                        _fileBrowser.GotoFile(_hyperlinkPath); //文件跳转再设置文本显示
                    }
                }
                else
                {
                    _btnSubmit.interactable = false;
                }


                if (IsHyperLoadFinish)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("LinkType", "现有文件或网页");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_LinkOperate], dic);
                }
            }
            // Copies the browser path into the display field only in text-input mode, and only
            // while the user has not typed their own display text.
            if (!_isShownTextInputed && _isTextInputing)
            {
                if (isOn)
                {
                    _inputFieldScreenShowText.text = _fileBrowser.GetPathText();
                }
            }
        }
        /// <summary>
        /// PPT和网页切换按钮状态变化
        /// </summary>
        /// <param name="isOn"></param>
        private void OnTogglePPTChange(bool isOn)
        {
            _inPPTPanel.gameObject.SetActive(isOn);
            ChangeTextProperty(_txtPPT, isOn);
            if (isOn)
            {
               
                IHyperlinkData data = null;
                if (currentHyperlinkItem != null)
                {
                    data = currentHyperlinkItem.GetHyperlinkData();
                }
               
                if (data is HyperlinkSwitchPageData)
                {
                    HyperlinkSwitchPageData inPPTData = data as HyperlinkSwitchPageData;
                    switch (inPPTData.SwitchPageType)
                    {
                        case HyperlinkSwitchPageType.None:
                            break;
                        case HyperlinkSwitchPageType.SwitchFirstPage:
                            _tglFirstPPT.isOn = true;
                            break;
                        case HyperlinkSwitchPageType.SwitchLastPage:
                            _tglLastPPT.isOn = true;
                            break;
                        case HyperlinkSwitchPageType.SwitchNextPage:
                            _tglNextPPT.isOn = true;
                            break;
                        case HyperlinkSwitchPageType.SwitchPreviousPage:
                            _tglPreviousPPT.isOn = true;
                            break;
                        case HyperlinkSwitchPageType.SwitchTitlePage:
                            // As in Init, the target page is found by id first so it follows
                            // reordering, and the stored PageIndex is used only when the page is
                            // not found.
                            PageInstance article = null;//获取跳转到的页面对象
                            article = GalroRo.FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, inPPTData.PageId);
                            int index = -1;//默认情况 - 没找到
                            if (article != null)
                            {
                                // 找到了这个页面对象，获取其的 Index -> 有可能会改变
                                index = GalroRo.FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, article);
                            }
                            else { index = inPPTData.PageIndex; }
                            if (index > 0 && index < FileManager.Instance.CurrentFile.PageCount)
                            {
                                _tglPPTs.isOn = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Submit is usable only when an active group toggle maps to link data.
                    if (_btnSubmit != null)
                    {
                        if (GetSwitchPageHyperlink() != null)
                        {
                            _btnSubmit.interactable = true;
                        }
                        else
                        {
                            _btnSubmit.interactable = false;
                        }
                    }
                }

                if (IsHyperLoadFinish)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("LinkType", "本文档中的位置");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_LinkOperate], dic);
                }
            }
        }
        /// <summary>
        /// Expands or collapses the list of page toggles. The toggle's own graphic is hidden while
        /// the list is expanded.
        /// </summary>
        private void OnPPTs(bool isOn)
        {
            InitPPTPanel(isOn);
            _tglPPTs.targetGraphic.enabled = !isOn;
            if (IsHyperLoadFinish)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_ChooseFileLocation]);
            }
        }
        /// <summary>
        /// While the list title is selected, the preview image becomes fully transparent. The label
        /// uses the same dark/light colour pair as the other page toggles.
        /// </summary>
        private void OnPPTTitle(bool isOn)
        {
            Text text = _tglPPTTitle.transform.Find("Label")?.GetComponent<Text>();
            if (isOn)
            {
                ImagePPTpreview.color = new Color(1, 1, 1, 0);
                if (text != null)
                {
                    text.color = new Color32(74, 90, 106, 255);
                }
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_ChooseFileLocation]);
            }
            else
            {
                ImagePPTpreview.color = new Color(1, 1, 1, 1);
                if (text != null)
                {
                    text.color = new Color32(221, 221, 221, 255);
                }
            }
        }
        /// <summary>
        /// The mouse listener is global, so only double-clicks on the list title or its children
        /// flip the list expansion.
        /// </summary>
        private void OnDoubleClick(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.objTarget != null && eventinfo.objTarget.transform.IsChildOf(_tglPPTTitle.transform))
            {
                _tglPPTs.isOn = !_tglPPTs.isOn;
            }
        }
        /// <summary>
        /// The submit button follows the on/off state of whichever page-group toggle changed last.
        /// The preview shows page 0.
        /// </summary>
        private void OntglFirstPPT(bool isOn)
        {
            if (_tglGroupInPPt.ActiveToggles() != null)
            {
                _btnSubmit.interactable = isOn;
            }
            Text text = _tglFirstPPT.transform.Find("Label")?.GetComponent<Text>();
            if (isOn)
            {
                SnapshotSet(0);
                if (text != null)
                {
                    text.color = new Color32(74, 90, 106, 255);
                }
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_ChooseFileLocation]);
            }
            else
            {
                if (text != null)
                {
                    text.color = new Color32(221, 221, 221, 255);
                }
            }
        }
        /// <summary>
        /// Previews the last page, PageCount - 1; for example, page 4 of a five-page document.
        /// </summary>
        private void OntglLastPPT(bool isOn)
        {
            if (_tglGroupInPPt.ActiveToggles() != null)
            {
                _btnSubmit.interactable = isOn;
            }
            Text text = _tglLastPPT.transform.Find("Label")?.GetComponent<Text>();
            if (isOn)
            {
                SnapshotSet(GalroRo.FileManager.Instance.CurrentFile.PageCount - 1);
                if (text != null)
                {
                    text.color = new Color32(74, 90, 106, 255);
                }
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_ChooseFileLocation]);
            }
            else
            {
                if (text != null)
                {
                    text.color = new Color32(221, 221, 221, 255);
                }
            }
        }
        /// <summary>
        /// The preview index is one past the current page and may fall outside the document. For
        /// example, current page 4 of 5 gives 5, which SnapshotSet clamps back to 4.
        /// </summary>
        private void OntglNextPPT(bool isOn)
        {
            if (_tglGroupInPPt.ActiveToggles() != null)
            {
                _btnSubmit.interactable = isOn;
            }
            if (isOn)
            {
                SnapshotSet(GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                if (_tglNextPPT.transform.Find("Label").GetComponent<Text>() != null)
                {
                    _tglNextPPT.transform.Find("Label").GetComponent<Text>().color = new Color32(74, 90, 106, 255);
                }
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_ChooseFileLocation]);
            }
            else
            {
                if (_tglNextPPT.transform.Find("Label").GetComponent<Text>() != null)
                {
                    _tglNextPPT.transform.Find("Label").GetComponent<Text>().color = new Color32(221, 221, 221, 255);
                }
            }
        }
        /// <summary>
        /// Current page 0 gives -1, which SnapshotSet clamps to the first page.
        /// </summary>
        private void OntglPreviousPPT(bool isOn)
        {
            if (_tglGroupInPPt.ActiveToggles() != null)
            {
                _btnSubmit.interactable = isOn;
            }
            if (isOn)
            {
                SnapshotSet(GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex - 1);
                if (_tglPreviousPPT.transform.Find("Label").GetComponent<Text>() != null)
                {
                    _tglPreviousPPT.transform.Find("Label").GetComponent<Text>().color = new Color32(74, 90, 106, 255);
                }
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_ChooseFileLocation]);
            }
            else
            {
                if (_tglPreviousPPT.transform.Find("Label").GetComponent<Text>() != null)
                {
                    _tglPreviousPPT.transform.Find("Label").GetComponent<Text>().color = new Color32(221, 221, 221, 255);
                }
            }
        }
        /// <summary>
        /// Handler for one page toggle, with index captured by InitPPTPanel. Highlighting and
        /// preview happen only while the page list is expanded; switching off always restores the
        /// light label colour.
        /// </summary>
        private void OntglList(bool isOn, int index)
        {
            if (_tglGroupInPPt.ActiveToggles() != null)
            {
                _btnSubmit.interactable = isOn;
            }
            if (isOn)
            {
                if (_tglPPTs.isOn)
                {
                    if (PPTItemToggleList[index].transform.Find("Label")?.GetComponent<Text>() != null)
                    {
                        PPTItemToggleList[index].transform.Find("Label").GetComponent<Text>().color = new Color32(74, 90, 106, 255);
                    }
                    SnapshotSet(index);
                }
            }
            else
            {
                if (PPTItemToggleList[index].transform.Find("Label")?.GetComponent<Text>() != null)
                {
                    PPTItemToggleList[index].transform.Find("Label").GetComponent<Text>().color = new Color32(221, 221, 221, 255);
                }
            }
        }
        /// <summary>
        /// 设置路径
        /// </summary>
        /// <param name="path"></param>
        private void SetPath(string path)
        {
            if(path == null) return;
            if (path.Equals("www."))
            {
                path = "http://www.";
                _fileBrowser.SetPathInputFieldText(path);
                _fileBrowser.SetInputFieldSelectLastPos();
            }

            _hyperlinkPath = path.Trim();
            
            // The display field gets the untrimmed path, while _hyperlinkPath stores the trimmed
            // one.
            if (!_isShownTextInputed && _isTextInputing)
            {
                _inputFieldScreenShowText.text = path;
            }

            if (string.IsNullOrEmpty(_hyperlinkPath) || "#".Equals(_hyperlinkPath))
            {
                _btnSubmit.interactable = false;
            }
            else
            {
                _btnSubmit.interactable = true;
            }
        }
        /// <summary>
        /// 获取跳转文件热点类型
        /// </summary>
        /// <returns></returns>
        private IHyperlinkData GetFileOrWebHyperlink()
        {
            IHyperlinkData linkData = null;
            string path = _fileBrowser.GetPathText();
            path = path.Trim();

            if (!string.IsNullOrEmpty(path))
            {
                if (path.Length >= 1 && path[0] == '#')
                {
                    string tempStr = path.Substring(1, path.Length - 1).Trim();
                    int pageIndex;
                    // "#3" gives PageIndex 2 and the name slide 3. If the page is not in the
                    // document, for example "#9" with five pages, PageId stays empty. Init later
                    // shows such a link as "#9" again.
                    if (int.TryParse(tempStr, out pageIndex) && pageIndex > 0)//跳转到ppt幻灯片
                    {
                        PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, pageIndex - 1);
                        string pageId = string.Empty;
                        if (page != null && GalroRo.FileManager.Instance.CurrentFile.ContainPage(page))
                        {
                            pageId = page.PageID;
                        }

                        linkData = new HyperlinkSwitchPageData()
                        {
                            SwitchPageType = HyperlinkSwitchPageType.SwitchTitlePage,
                            PageIndex = pageIndex - 1,
                            PageId=pageId,
                            HyperlinkName = string.Format("幻灯片{0}", pageIndex)
                        };
                    }
                    else//内容没有填完整
                    {
                        linkData = new HyperlinkNoneData()
                        {
                            NoneStr = path
                        };
                    }
                }
                else if (path.Length >= 3 && path[1] == ':' && path[2] == '\\')//打开文件
                {
                    linkData = new HyperlinkOpenFileData()
                    {
                        FilePath = path
                    };
                }
                else  //打开网页
                {
                    linkData = new HyperlinkOpenURLData()
                    {
                        Url = path
                    };
                }
            }
            return linkData;
        }
        /// <summary>
        /// 获取跳转幻灯片的热点类型
        /// </summary>
        /// <returns></returns>
        private IHyperlinkData GetSwitchPageHyperlink()
        {
            IHyperlinkData linkData = null;
            Toggle activeTog = null;
            if (_tglGroupInPPt?.ActiveToggles()?.ToList().Count>0)
            {
                activeTog = _tglGroupInPPt.ActiveToggles().ToList()[0];
            }
            if (activeTog == _tglFirstPPT)
            {
                linkData = new HyperlinkSwitchPageData()
                {
                    SwitchPageType = HyperlinkSwitchPageType.SwitchFirstPage,
                    HyperlinkName = "第一张幻灯片"
                };
            }
            else if (activeTog == _tglLastPPT)
            {
                linkData = new HyperlinkSwitchPageData()
                {
                    SwitchPageType = HyperlinkSwitchPageType.SwitchLastPage,
                    HyperlinkName = "最后一张幻灯片"
                };
            }
            else if (activeTog == _tglNextPPT)
            {
                linkData = new HyperlinkSwitchPageData()
                {
                    SwitchPageType = HyperlinkSwitchPageType.SwitchNextPage,
                    HyperlinkName = "下一张幻灯片"
                };
            }
            else if (activeTog == _tglPreviousPPT)
            {
                linkData = new HyperlinkSwitchPageData()
                {
                    SwitchPageType = HyperlinkSwitchPageType.SwitchPreviousPage,
                    HyperlinkName = "上一张幻灯片"
                };
            }
            else
            {
                if (PPTItemToggleList != null && PPTItemToggleList.Count > 0)
                {
                    for (int i = 0; i < PPTItemToggleList.Count; i++)
                    {
                        if (activeTog == PPTItemToggleList[i])
                        {
                            PageInstance page = GalroRo.FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                            linkData = new HyperlinkSwitchPageData()
                            {
                                SwitchPageType = HyperlinkSwitchPageType.SwitchTitlePage,
                                PageIndex = i,
                                PageId=page.PageID,
                                HyperlinkName = string.Format("幻灯片{0}", i + 1)
                            };
                        }
                    }
                }

            }
            return linkData;
        }

        /// <summary>
        /// Only edits made while the field has focus change the flag. Code that fills the field
        /// does not mark it as user-entered, and clearing it by hand turns path auto-fill back on.
        /// </summary>
        private void OnScreenShowTextValueChanged(string text)
        {
            if (_inputFieldScreenShowText.isFocused)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    _isShownTextInputed = true;
                }
                else
                {
                    _isShownTextInputed = false;
                }
            }
        }
        /// <summary>
        /// Keeps the current _isTextInputing value, so a dialog opened in text-input mode stays in
        /// it.
        /// </summary>
        public void SetCurrentItem(IHyperlinkInstance item)
        {
            currentHyperlinkItem = item;
            Init();
        }

        public void SetCurrentItem(IHyperlinkInstance item, bool isTextInputing)
        {
            currentHyperlinkItem = item;
            _isTextInputing = isTextInputing;
            Init();
        }
        /// <summary>
        /// 切换文字属性
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private void ChangeTextProperty(Text text, bool isOn)
        {
            if (isOn)
            {
                text.color = SeletedColor;
                text.fontSize = SeletedFontsize * ScreenResolutionHelper.ScaleRatio;
            }
            else
            {
                text.color = NormalColor;
                text.fontSize = NormalFontsize * ScreenResolutionHelper.ScaleRatio;
            }
        }
        /// <summary>
        ///  PPT列表按钮设置
        /// </summary>
        /// <param name="tgl"></param>
        /// <param name="i"></param>
        private void PPTItemSet(Toggle tgl, int i)
        {
            i = i + 1;
            Text txt = tgl.transform.Find("Label").GetComponent<Text>();
            txt.text = string.Format("{0}.PPT{1}", i, i);
            txt.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
            txt.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            (tgl.gameObject.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, txt.rectTransform.rect.width + 8);//自适应
            (tgl.gameObject.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, txt.rectTransform.rect.height + 8);
        }
        /// <summary>
        /// 设置快照
        /// </summary>
        /// <param name="pageindex"></param>
        private void SnapshotSet(int pageindex)
        {
            PageInstance article = null;
            if (pageindex >= 0 && pageindex <= FileManager.Instance.CurrentFile.PageCount - 1)
            {
                article = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, pageindex);
            }
            else if (pageindex < 0)
            {
                article = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, 0);
            }
            else
            {
                article = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.PageCount - 1);
            }
            if (article != null)
            {
                SnapshotHandler.SnapshotPage(article);
            }
            
        }
        /// <summary>
        /// PPT列表初始化
        /// </summary>
        private void InitPPTPanel(bool IsActive)
        {
            if (PPTItemToggleList.Count == 0)
            {
                _tglInPPT.isOn = true;
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
                {
                    // The loop variable is copied so each listener captures its own page number
                    // rather than the final value of i.
                    int index = i;
                    Toggle tog = Instantiate<Toggle>(_tglPPTItem, _tglPPTItemList);
                    tog.gameObject.SetActive(IsActive);
                    PPTItemSet(tog, i);
                    PPTItemToggleList.Add(tog);
                    tog.onValueChanged.AddListener(isOn =>
                    {
                        OntglList(isOn, index);
                        if (isOn)
                        {
                            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_HyperlinkEditMenu_ChooseFileLocation]);
                        }
                    });
                }
                _tglInPPT.isOn = false;
            }
            else
            {
                for (int i = 0; i < PPTItemToggleList.Count; i++)
                {
                    PPTItemToggleList[i].gameObject.SetActive(IsActive);
                }
            }
        }

        /// <summary>
        /// 设置提示文本
        /// </summary>
        private void SetTipText(object sender , HyperlinkTipEventArgs e)
        {
            tipText = e.TipText;
        }
    
        /// <summary>
        /// Returning true makes AutoCloseSelf check clicks against all open IDlgsFriend dialogs.
        /// </summary>
        public bool haveFriendDlgs()
        {
            return true;
        }

        #region 字体慢行操作传入参数变量

        /// <summary>
        /// Starts an undo record of the given texts before their hyperlink changes;
        /// OnEndChangeTextProperty must be called with the same dictionary afterwards.
        /// </summary>
        private UndoRedoItemTextModify OnStartChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            UndoRedoItemTextModify undoRedo = new UndoRedoItemTextModify();
            undoRedo.StartRecord(editItemTexts);

            return undoRedo;
        }

        /// <summary>
        /// Refreshes the edited texts' containers and borders so the record captures their final
        /// state. The undo step is queued only when IsVaild reports true.
        /// </summary>
        private void OnEndChangeTextProperty( Dictionary<BaseInstance, List<ItemText>> editItemTexts , UndoRedoItemTextModify undoRedo)
        {
            Autofac.DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);

            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }

        #endregion
        /// <summary>
        /// Closes on a click with no target. It also closes on a click outside this dialog, unless
        /// the clicked object is named "Blocker". A click inside any open friend dialog keeps it
        /// open.
        /// </summary>
        protected override void AutoCloseSelf(MouseManager.ResonseInfo eventinfo)
        {
            bool shouldClose = false;
            if(eventinfo.objTarget == null)
            {
                shouldClose = true;
            }
            else
            {
                shouldClose = !eventinfo.objTarget.transform.IsChildOf(transform);
                if (shouldClose)
                {
                    shouldClose = !eventinfo.objTarget.name.Equals("Blocker");
                }
            }
            if (HaveFriendDlgs&&shouldClose)
            {
                shouldClose =closeDlgsWithFriend(eventinfo);
            }
            if (shouldClose)
            {
                UIManager.Instance.Close(this);
            }
        }
        /// <summary>
        /// Returns false if the clicked object belongs to any open IDlgsFriend dialog, this one
        /// included, and true otherwise.
        /// </summary>
        private bool closeDlgsWithFriend(MouseManager.ResonseInfo eventinfo)
        {
            bool shouldClose = true;
            List<Transform> ts = new List<Transform>();
            List<DlgBase> tempDlgs = UIManager.Instance.GetExistDlgs(typeof(IDlgsFriend));
            for (int i = 0; i < tempDlgs.Count; i++)
            {
                ts.Add(tempDlgs[i].transform);
            }
            if (ts != null && ts.Count > 0)
            {
                for (int i = 0; i < ts.Count; i++)
                {
                    if (eventinfo.objTarget != null && eventinfo.objTarget.transform.IsChildOf(ts[i]))
                    {
                        shouldClose = false;
                        break;
                    }
                }
            }
            return shouldClose;
        }
        /// <summary>
        /// Only snapshots whose target resolves to a page update the preview; any other snapshot is
        /// ignored.
        /// </summary>
        private void Instance_OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            PageInstance article= FileManager.Instance.GetPage(e.Target as GameObject);
            if(article!=null)
                ImagePPTpreview.texture = e.Texture as Texture;
        }
        /// <summary>
        /// Paired with UnregisterModal, called from OnEnter and OnExit respectively.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }
        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
