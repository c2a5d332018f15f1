/*
 * Builds and drives the play menu bar. OnInitialise finds the bar's buttons, texts, dropdown and
 * toggles under fixed child paths, wires click and pointer-colour handlers, and loads extra
 * sprites from asset bundles. Awake subscribes to file, page, selection and monitor-count events,
 * and OnDestroy removes the same handlers. Those handlers enable or grey out the play and
 * hide-page controls through SetInsertinteractable and RefreshBtnHidePageState. The monitor
 * dropdown is rebuilt from the display-name list kept by MonitorSetControl, and a user choice
 * writes its index back as the main monitor. The presenter-view and auto-run toggles save the
 * user's choices only after isInit is raised at the end of OnInitialise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using Common;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo;
using PriviZo.MobileControl;
using PriviZo.PPTPage;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using ND3DPPTCommon;
namespace EltaTix
{
    /// <summary>
    /// 播放目录按钮栏
    /// </summary>
    sealed class PlayMenuBar : MenuBarBase
    {
        /// <summary>
        /// Raised as the very last step of OnInitialise. The toggle handlers read it to tell a user
        /// click from an isOn assignment made during setup. Before it is set they re-sync the
        /// toggle from controller state instead of writing PlayerPrefs or sending statistics.
        /// </summary>
        private bool isInit = false;

        #region UI控件

        /// <summary>
        /// 点击第一页播放按钮
        /// </summary>
        private Button _btnPlayFirst;

        /// <summary>
        /// 点击从当前页播放按钮
        /// </summary>
        private Button _btnPlayCurrent;

        /// <summary>
        /// 点击隐藏此页按钮
        /// </summary>
        private Button _btnHidePage;

        /// <summary>
        /// 点击连接移动端按钮
        /// </summary>
        private Button _btnConnectMobile;

        /// <summary>
        /// 链接手机面板的背景
        /// </summary>
        private Image _imgConnectPhoneBgPanel;

        /// <summary>
        /// 链接手机面板
        /// </summary>
        private Image _imgConnectPhonePanel;

        /// <summary>
        /// 二维码显示
        /// </summary>
        private RawImage _rawConnectQrCode;

        /// <summary>
        /// 关闭链接手机面板按钮
        /// </summary>
        private Button _btnCloseConnectPanel;

        /// <summary>
        /// 隐藏页按钮icon
        /// </summary>
        private Image _hidePageIcon;

        /// <summary>
        /// 隐藏页按钮普通状态icon
        /// </summary>
        private Sprite _hidePageNormalSprit;

        /// <summary>
        /// 隐藏页按钮点击状态icon
        /// </summary>
        private Sprite _hidePageSelectSprit;

        /// <summary>
        /// 播放第一页文字
        /// </summary>
        private Text _txtPlayFirst;

        /// <summary>
        /// 开始播放文字
        /// </summary>
        private Text _txtPlayCurrent;

        /// <summary>
        /// 隐藏页文字
        /// </summary>
        private Text _txtHidePage;

        /// <summary>
        /// 连接移动端按钮文字
        /// </summary>
        private Text _txtConnectMobile;

        /// <summary>
        /// 显示器dropdown
        /// </summary>
        private CustomDropdownComponent _dropdownDisplayer;

        /// <summary>
        /// 预览视图toggle
        /// </summary>
        private LabelChangedToggle _tglPresenterView;

        /// <summary>
        /// 自动播动toggle
        /// </summary>
        private LabelChangedToggle _tglAutoRun;

        /// <summary>
        /// 自动播放显示文字
        /// </summary>
        private Text _txtAutoRunLabel;

        /// <summary>
        /// 显示器下拉项：自动
        /// </summary>
        private Sprite autoDisplaySprit;

        /// <summary>
        /// 显示器下拉项：主显示器
        /// </summary>
        private Sprite mainDisplaySprit;

        /// <summary>
        /// 显示器下拉项：其它显示器
        /// </summary>
        private Sprite displaySprit;
        #endregion

        /// <summary>
        /// All child lookups below depend on these exact paths in the bar's hierarchy. Each result
        /// is used straight away, so the paths must match the prefab.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            var trans = this.transform;
            this._btnPlayFirst = trans.FindDeepChildComponent<Button>("PlayPanel/TopPlay/BtnFirstPlay");
            this._btnPlayFirst.onClick.AddListener(OnBtnPlayFirstClick);
            this._txtPlayFirst = trans.FindDeepChildComponent<Text>("PlayPanel/TopPlay/BtnFirstPlay/Text");
            // Each button gets four pointer listeners that recolour its label: highlight on enter
            // and down, white on exit and up. A hover tip is also attached here, and SetLanguage
            // attaches it again with fresh text when the language changes.
            PointerEnterEventListener.Get(_btnPlayFirst.gameObject).AddListener(OnBtnPlayFirstPointEnter);
            PointerExitEventListener.Get(_btnPlayFirst.gameObject).AddListener(OnBtnPlayFirstPointExit);
            PointerDownEventListener.Get(_btnPlayFirst.gameObject).AddListener(OnBtnPlayFirstPointDown);
            PointerUpEventListener.Get(_btnPlayFirst.gameObject).AddListener(OnBtnPlayFirstPointUp);
            MouseHoverTip.AddMouseHoverTip(_btnPlayFirst.gameObject, MultiLanguageDef.PlayMenuBar_FirstPlay, TextAnchor.MiddleLeft);

            this._btnPlayCurrent = trans.FindDeepChildComponent<Button>("PlayPanel/TopPlay/BtnCurrentPlay");
            this._btnPlayCurrent.onClick.AddListener(OnBtnCurrentPagePlayClick);         
            this._txtPlayCurrent = trans.FindDeepChildComponent<Text>("PlayPanel/TopPlay/BtnCurrentPlay/Text");
            PointerEnterEventListener.Get(_btnPlayCurrent.gameObject).AddListener(OnBtnCurrentPagePlayPointEnter);
            PointerExitEventListener.Get(_btnPlayCurrent.gameObject).AddListener(OnBtnCurrentPagePlayPointExit);
            PointerDownEventListener.Get(_btnPlayCurrent.gameObject).AddListener(OnBtnCurrentPagePlayPointDown);
            PointerUpEventListener.Get(_btnPlayCurrent.gameObject).AddListener(OnBtnCurrentPagePlayPointUp);
            MouseHoverTip.AddMouseHoverTip(_btnPlayCurrent.gameObject, MultiLanguageDef.PlayMenuBar_CurrentPlay, TextAnchor.MiddleLeft);

            this._btnHidePage = trans.FindDeepChildComponent<Button>("PlayPanel/Top/BtnHidePage");
            this._btnHidePage.onClick.AddListener(OnBtnHidePageClick);
            this._txtHidePage = trans.FindDeepChildComponent<Text>("PlayPanel/Top/BtnHidePage/Text");
            PointerEnterEventListener.Get(_btnHidePage.gameObject).AddListener(OnBtnHidePagePointEnter);
            PointerExitEventListener.Get(_btnHidePage.gameObject).AddListener(OnBtnHidePagePointExit);
            PointerDownEventListener.Get(_btnHidePage.gameObject).AddListener(OnBtnHidePagePointDown);
            PointerUpEventListener.Get(_btnHidePage.gameObject).AddListener(OnBtnHidePagePointUp);
            MouseHoverTip.AddMouseHoverTip(_btnHidePage.gameObject, MultiLanguageDef.MENU_HidePage, TextAnchor.MiddleLeft);

            _hidePageIcon = trans.FindDeepChildComponent<Image>("PlayPanel/Top/BtnHidePage/nor_Img");
            // The sprite already on the icon in the prefab becomes the normal state. The alternate
            // sprite comes from an asset bundle, and LoadAbresourceForSprite returns null for it
            // if loading fails.
            _hidePageNormalSprit = _hidePageIcon.sprite;
            _hidePageSelectSprit = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/playmenubar.ab"), "play_icon_hidepage_pre");

            this._btnConnectMobile = trans.FindDeepChildComponent<Button>("PlayPanel/Third/BtnConnectMobile");
            this._btnConnectMobile.onClick.AddListener(OnBtnConnectMobileClick);
            PointerEnterEventListener.Get(_btnConnectMobile.gameObject).AddListener(OnBtnConnectPhonePointEnter);
            PointerExitEventListener.Get(_btnConnectMobile.gameObject).AddListener(OnBtnConnectPhonePointExit);
            PointerDownEventListener.Get(_btnConnectMobile.gameObject).AddListener(OnBtnConnectPhonePointDown);
            PointerUpEventListener.Get(_btnConnectMobile.gameObject).AddListener(OnBtnConnectPhonePointUp);
            MouseHoverTip.AddMouseHoverTip(_btnConnectMobile.gameObject, MultiLanguageDef.PlayMenuBar_ConnectPhone, TextAnchor.MiddleLeft);
            // The connect button is shown or hidden by the module configuration entry named here,
            // not by any state in this class.
            _btnConnectMobile.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("TitleBtnConnectPhone"));

            //取mobileControl的坐标的
            var parentParent = base.transform.parent.parent.parent;
            // The phone-connect overlay sits three levels above this bar, so it is found relative
            // to that ancestor. Its fields are only assigned when the ancestor exists.
            if (parentParent != null)
            {
                this._imgConnectPhoneBgPanel = parentParent.Find("MobileConnecBgtPanel").GetComponent<Image>();
                // The overlay starts hidden. OnBtnConnectMobileClick shows it, and a press on this
                // background, or the close button, hides it again.
                this._imgConnectPhoneBgPanel.gameObject.SetActive(false);
                PointerDownEventListener.Get(_imgConnectPhoneBgPanel.gameObject).AddListener(OnImgConnectPhoneBgPanelPointDown);
                this._imgConnectPhonePanel = parentParent.Find("MobileConnecBgtPanel/MobileConnectPanel").GetComponent<Image>();
                // The inner panel gets its own pointer-down receiver. Presses on the panel itself
                // are handled there and do not count as presses on the background around it.
                PointerDownEventListener.Get(_imgConnectPhonePanel.gameObject).AddListener(OnImgConnectPhonePanelPointDown);
                this._rawConnectQrCode = parentParent.FindDeepChildComponent<RawImage>("MobileConnecBgtPanel/MobileConnectPanel/ConnectQRCodeImage");
                this._btnCloseConnectPanel = parentParent.FindDeepChildComponent<Button>("MobileConnecBgtPanel/MobileConnectPanel/BtnCloseConnectPanel");
                this._btnCloseConnectPanel.onClick.AddListener(OnBtnCloseConnectPannelClick);
            }
            this._dropdownDisplayer = trans.FindDeepChildComponent<CustomDropdownComponent>("PlayPanel/Second/DropDown/DisplayTypeDropdown");
            // Two listener kinds are attached to the same handler. SetDropDownShowValue removes
            // and re-adds exactly this pair around programmatic changes, so both registrations
            // must stay in step with it.
            this._dropdownDisplayer.AddNonValueChangedListener(OnDisplayTypeValueChanged);
            this._dropdownDisplayer.AddChooseValueListener(OnDisplayTypeValueChanged);
            _tglPresenterView = (LabelChangedToggle)BindToggle("PresenterViewToggle", OnChoosePresenterViewToggleChanged);
            // The toggle starts from the controller's current presenter-view flag. isInit is still
            // false here, so the toggle's own handler only re-syncs the toggle and does not save
            // anything.
            if (!PresenterViewController.Instance.IsUsePresenterView)
            {
                _tglPresenterView.isOn = false;
            }
            else
            {
                _tglPresenterView.isOn = true;
            }
            // Inside the Unity editor, presenter view is switched off and the toggle locked unless
            // IsForceUsePresenter is set. This also clears the controller flag, not just the
            // toggle.
            if (Application.isEditor && !PresenterViewController.Instance.IsForceUsePresenter)
            {
                _tglPresenterView.isOn = false;
                _tglPresenterView.interactable = false;
                PresenterViewController.Instance.IsUsePresenterView = false;
            }
            _tglAutoRun = (LabelChangedToggle)BindToggle("AutoRunToggle", OnChooseAutoRunToggleChanged);
            //自动播放按钮暂不使用，隐藏掉
            _tglAutoRun.gameObject.SetActive(false);
            _txtAutoRunLabel = _tglAutoRun.transform.Find("AutoRunLabel").GetComponent<Text>();
            // A preferred-size fitter lets the label's width follow the length of its text, so
            // text of any length is not clipped.
            ContentSizeFitter fitter1 = _txtAutoRunLabel.transform.AddComponent<ContentSizeFitter>();
            fitter1.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            if (!AutoRunController.Instance.IsUseAutoRun)
            {
                _tglAutoRun.isOn = false;
            }
            else
            {
                _tglAutoRun.isOn = true;
            }
            this._txtConnectMobile = trans.FindDeepChildComponent<Text>("PlayPanel/Third/BtnConnectMobile/Text");
            // With no open file, or a file without a current page, the play and hide-page controls
            // start disabled.
            if ((null == FileManager.Instance.CurrentFile) || (null == FileManager.Instance.CurrentFile.CurrentPage))
            {
                SetInsertinteractable(false);
            }
            // The dropdown and the hide-page state are both refreshed before isInit is raised. Any
            // toggle callbacks fired up to this point still take the setup path.
            RefreshMonitorDropdownList();
            RefreshBtnHidePageState();
            isInit = true;
        }

        /// <summary>
        /// 是否允许交互（如果总页数为0则不允许交互）
        /// </summary>
        private bool buttonIsInteractable = true;

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Every subscription made here has a matching removal in OnDestroy. The PageSelection is
        /// resolved from the container in both places, so the removal only matches if the container
        /// returns the same instance both times.
        /// </summary>
        void Awake()
        {
            MonitorSetControl.Instance.OnMonitorNumChangedEvent += OnMonitorNumChanged;
            FileManager.Instance.OnFileCloseCompeleted += Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnPageAdded += Instance_OnPageAdded;
            FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
            FileManager.Instance.OnPageDisplayHideEvent += OnPageDisplayHide;
            DependencyInjection.Container.Resolve<PageSelection>().OnPageSelectChanged += PlayMenuBar_OnPageSelectChanged;
        }

        void OnDestroy()
        {
            FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnPageAdded -= Instance_OnPageAdded;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
            FileManager.Instance.OnPageDisplayHideEvent -= OnPageDisplayHide;
            DependencyInjection.Container.Resolve<PageSelection>().OnPageSelectChanged -= PlayMenuBar_OnPageSelectChanged;
            MonitorSetControl.Instance.OnMonitorNumChangedEvent -= OnMonitorNumChanged;
        }

        /// <summary>
        /// Rebuilds the display options and picks an icon for each one by comparing its text with
        /// the localized Auto and main-display labels. For example, with DisplayNum 3 the names are
        /// Auto, main, display 2, display 3, with icons auto, main, display, display. Any exception
        /// is logged and swallowed, which can leave the dropdown partly filled.
        /// </summary>
        private void RefreshMonitorDropdownList()
        {
            try
            {
                if (_dropdownDisplayer != null)
                {
                    // Both the component's option clear and a direct clear of its options list run
                    // before refilling, so no entries from the previous build remain.
                    this._dropdownDisplayer.ClearOptions();
                    _dropdownDisplayer.options.Clear();
                    List<string> displayNames = GetDisplayName();

                    // The three icons are loaded again from the bundle on every rebuild, not
                    // cached from an earlier call.
                    autoDisplaySprit = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "play_icon_dropdown_auto");
                    mainDisplaySprit = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "play_icon_dropdown_maindisplay");
                    displaySprit = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "play_icon_dropdown_display");

                    foreach (var name in displayNames)
                    {
                        Sprite sprite = null;
                        if (name == MultiLanguageDef.Common_Auto)
                        {
                            sprite = autoDisplaySprit;
                        }
                        else if (name == MultiLanguageDef.Menu_MAINDISPLAY)
                        {
                            sprite = mainDisplaySprit;
                        }
                        else
                        {
                            sprite = displaySprit;
                        }

                        UnityEngine.UI.Dropdown.OptionData option = new UnityEngine.UI.Dropdown.OptionData(name, sprite);
                        _dropdownDisplayer.options.Add(option);
                    }
                    //单屏时默认选中第一项
                    if (MonitorSetControl.Instance.DisplayNum < 2)
                    {
                        SetDropDownShowValue(0);
                    }
                    // The caption is copied from whichever option the dropdown's current value
                    // points to.
                    _dropdownDisplayer.captionText.text = _dropdownDisplayer.options[_dropdownDisplayer.value].text;
                }
                //如果屏幕数量大于1且当前主屏序号有效时
                if (MonitorSetControl.Instance.CurrentMainMonitor <= MonitorSetControl.Instance.DisplayNum && MonitorSetControl.Instance.DisplayNum > 1)
                {
                    SetDropDownShowValue(MonitorSetControl.Instance.CurrentMainMonitor);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("Func:RefreshMonitorDropdownList Excepetion:" + e);
            }
        }
        /// <summary>
        /// Detaches the dropdown handler while the value is set, so a programmatic selection
        /// neither writes CurrentMainMonitor nor sends a statistics event. The same two listeners
        /// are attached again afterwards.
        /// </summary>
        private void SetDropDownShowValue(int value)
        {
            _dropdownDisplayer.RemoveNonValueChangedListener(OnDisplayTypeValueChanged);
            _dropdownDisplayer.RemoveChooseValueListener(OnDisplayTypeValueChanged);
            _dropdownDisplayer.value = value;
            _dropdownDisplayer.AddNonValueChangedListener(OnDisplayTypeValueChanged);
            _dropdownDisplayer.AddChooseValueListener(OnDisplayTypeValueChanged);
        }
        /// <summary>
        /// 加载AB资源中的Sprite
        /// </summary>
        /// <param name="objPath"></param>
        /// <param name="spriteName"></param>
        /// <returns></returns>
        protected Sprite LoadAbresourceForSprite(string objPath, string spriteName)
        {
            Sprite sp = null;
            sp = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(objPath, spriteName);
            if (sp == null)
            {
                LogHelper.Log("##  MenuItem 中的_abCache 加载名为" + spriteName + "的预制体失败,sp为null  ##", LogHelper.LogType.Error);
            }
            return sp;
        }
        /// <summary>
        /// Clears MonitorSetControl.ListDisplayName, refills it and returns it. With two or more
        /// displays, index 0 adds both Auto and main, and each later index i adds the display label
        /// followed by i+1. For example, DisplayNum 3 gives Auto, main, display 2, display 3. With
        /// fewer than two displays, including zero, it gives just Auto and main.
        /// </summary>
        private List<string> GetDisplayName()
        {
            MonitorSetControl.Instance.ListDisplayName.Clear();
            //如果屏幕的个数大于等于2个
            if (MonitorSetControl.Instance.DisplayNum >= 2)
            {
                for (int i = 0; i < MonitorSetControl.Instance.DisplayNum; i++)
                {
                    if (i == 0)
                    {
                        MonitorSetControl.Instance.ListDisplayName.Add(string.Format("{0}", MultiLanguageDef.Common_Auto));
                        MonitorSetControl.Instance.ListDisplayName.Add(string.Format("{0}", MultiLanguageDef.Menu_MAINDISPLAY));
                    }
                    else
                    {
                        MonitorSetControl.Instance.ListDisplayName.Add(string.Format("{0}{1}", MultiLanguageDef.Menu_DISPLAY, (i + 1)));
                    }
                }
            }
            else
            {
                MonitorSetControl.Instance.ListDisplayName.Add(string.Format("{0}", MultiLanguageDef.Common_Auto));
                MonitorSetControl.Instance.ListDisplayName.Add(string.Format("{0}", MultiLanguageDef.Menu_MAINDISPLAY));
            }
            return MonitorSetControl.Instance.ListDisplayName;
        }          

        /// <summary>
        /// 是否按钮可交互
        /// </summary>
        /// <param name="isInteractable"></param>
        private void SetInsertinteractable(bool isInteractable)
        {
            buttonIsInteractable = isInteractable;

            this.Interactable(_btnPlayFirst, isInteractable);
            this.Interactable(_btnPlayCurrent, isInteractable);

            this.Interactable(_btnHidePage, isInteractable);

            try
            {
                if (!isInteractable)
                {
                    Color32 color = new Color32(125, 125, 125, 255);
                    if (_txtPlayFirst != null)
                    {
                        _txtPlayFirst.color = color;
                    }
                    if (_txtPlayCurrent != null)
                    {
                        _txtPlayCurrent.color = color;
                    }
                    
                }
                else
                {
                    Color32 color = new Color32(221, 221, 221, 255);
                    if (_txtPlayFirst != null)
                    {
                        _txtPlayFirst.color = color;
                    }
                    if (_txtPlayCurrent != null)
                    {
                        _txtPlayCurrent.color = color;
                    }
                    
                }

                // The hide-page label and button follow the same state. RefreshBtnHidePageState
                // can later override both, based on the current page selection.
                this.SetHideButtonText(isInteractable);

                if (_btnHidePage != null)
                {
                    _btnHidePage.interactable = isInteractable;
                }
                
            }
            catch (Exception ex)
            {

                LogHelper.Log("Cls:PlayMenuBar Func:SetInsertinteractable ErrorInfo:" + ex);
            }
        }

        /// <summary>
        /// 设置隐藏页按钮的文字颜色
        /// </summary>
        /// <param name="isInteractable"></param>
        private void SetHideButtonText(bool isInteractable)
        {
            Color32 color = new Color32(221, 221, 221, 255);
            if (!isInteractable)
            {
                color = new Color32(125, 125, 125, 255);
            }

            if (_txtHidePage != null)
            {
                _txtHidePage.color = color;
            }
        }

        #region UI事件

        /// <summary>
        /// 选择显示菜单click
        /// </summary>
        /// <param name="value"></param>
        private void OnDisplayTypeValueChanged(int value)
        {
            MonitorSetControl.Instance.CurrentMainMonitor = value;
            Dictionary<string, string> mapDisplayName = new Dictionary<string, string>();
            List<string> displayNames = GetDisplayName();
            if (displayNames.Count > value)
            {
                mapDisplayName.Add("DisplayName:", displayNames[value].ToString());
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PlayEntrance_ChooseDisplay), mapDisplayName);
            }
        }

        /// <summary>
        /// 使用预览视图toggle
        /// </summary>
        /// <param name="isOn"></param>
        private void OnChoosePresenterViewToggleChanged(bool isOn)
        {
            if (isInit)
            {
                PlayerPrefs.SetString("IsUsePresenterView", isOn.ToString());
                PresenterViewController.Instance.IsUsePresenterView = isOn;
                Dictionary<string, string> mapStateName = new Dictionary<string, string>();
                if (isOn)
                {
                    mapStateName.Add("IsUsePresenterMode:", "True");
                }
                else
                {
                    mapStateName.Add("IsUsePresenterMode:", "False");
                }
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PlayEntrance_UsePresenterMode_Set), mapStateName);
            }
            else
            {
                if (PresenterViewController.Instance.IsUsePresenterView)
                {
                    _tglPresenterView.isOn = true;
                    _tglPresenterView.SetCurrentColor(1);
                }
                else
                {
                    _tglPresenterView.isOn = false;
                    _tglPresenterView.SetCurrentColor(3);
                }
            }

        }

        /// <summary>
        /// 使用自动播放toggle
        /// </summary>
        /// <param name="isOn"></param>
        private void OnChooseAutoRunToggleChanged(bool isOn)
        {
            if (isInit)
            {
                PlayerPrefs.SetString("IsUseAutoRun", isOn.ToString());
                AutoRunController.Instance.IsUseAutoRun = isOn;
            }
            else
            {
                if (AutoRunController.Instance.IsUseAutoRun)
                {
                    _tglAutoRun.isOn = true;
                    _tglAutoRun.SetCurrentColor(1);
                }
                else
                {
                    _tglAutoRun.isOn = false;
                    _tglAutoRun.SetCurrentColor(3);
                }
            }

        }



        /// <summary>
        /// Re-enables the controls whenever any file is open. The hide-page icon is only refreshed
        /// when the page went into the current file.
        /// </summary>
        private void Instance_OnPageAdded(object sender, PageAddEventArgs e)
        {
            if (FileManager.Instance.FileCount != 0)
            {
                SetInsertinteractable(true);
            }
            if (FileManager.Instance.CurrentFile != null && e.File == FileManager.Instance.CurrentFile)
            {
                RefreshBtnHidePageState();
            }
        }

        /// <summary>
        /// Disables the controls once the current file has no pages left.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            if (FileManager.Instance.CurrentFile.PageCount == 0)
            {
                SetInsertinteractable(false);
            }
        }

        /// <summary>
        /// First enables the controls if any file is open, then lets the new current file's page
        /// count decide. For example, switching to a file with zero pages ends disabled. If the
        /// event carries no current file, the first step's result stands.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (FileManager.Instance.FileCount != 0)
            {
                SetInsertinteractable(true);
            }

            if (e.CurrentFile != null)
            {
                if (e.CurrentFile.PageCount == 0)
                {
                    SetInsertinteractable(false);
                }
                else
                {
                    SetInsertinteractable(true);
                }
            }
        }

        /// <summary>
        /// Only closing the last open file disables the controls. Closing one of several leaves
        /// them as they are.
        /// </summary>
        private void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            if (FileManager.Instance.FileCount == 0)
            {
                SetInsertinteractable(false);
            }
        }

        /// <summary>
        /// 点击第一页播放click
        /// </summary>
        private void OnBtnPlayFirstClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0)
            {
                PlaySwitch.Instance.PlayFromStartPage();
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PlayEntrance_PlayBegin_Click));
            }
        }

        /// <summary>
        /// The play-first label shows the highlight colour on enter and down, and white on exit.
        /// All three handlers do nothing while buttonIsInteractable is false.
        /// </summary>
        private void OnBtnPlayFirstPointEnter(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtPlayFirst.color = new Color32(248, 187, 66, 255);
            }

        }

        private void OnBtnPlayFirstPointExit(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtPlayFirst.color = new Color32(255, 255, 255, 255);
            }

        }

        private void OnBtnPlayFirstPointDown(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtPlayFirst.color = new Color32(248, 187, 66, 255);
            }
        }

        /// <summary>
        /// Release reuses the exit colour, so the label goes back to white even while the pointer
        /// is still over the button.
        /// </summary>
        private void OnBtnPlayFirstPointUp(PointerEventData eventData)
        {
            OnBtnPlayFirstPointExit(eventData);
        }

        /// <summary>
        /// 点击从当前页开始播放click
        /// </summary>
        private void OnBtnCurrentPagePlayClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                PlaySwitch.Instance.PlayFromCurrentPage();
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PlayEntrance_PlayCurrent_Click));
            }
        }

        private void OnBtnCurrentPagePlayPointEnter(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtPlayCurrent.color = new Color32(248, 187, 66, 255);
            }

        }

        private void OnBtnCurrentPagePlayPointExit(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtPlayCurrent.color = new Color32(255, 255, 255, 255);
            }


        }

        private void OnBtnCurrentPagePlayPointDown(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtPlayCurrent.color = new Color32(248, 187, 66, 255);
            }
        }

        private void OnBtnCurrentPagePlayPointUp(PointerEventData eventData)
        {
            OnBtnCurrentPagePlayPointExit(eventData);
        }

        /// <summary>
        /// 点击隐藏此页click
        /// </summary>
        private void OnBtnHidePageClick()
        {
            List<PageInstance> selectedPages = DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;

            if (selectedPages != null)
            {
                UndoRedoPageDisplayHideModify undo = new UndoRedoPageDisplayHideModify();
                undo.StartRecord(selectedPages);
                PageViewList pagelist = UIManager.Instance.GetExistDlg<PageViewList>();
              
                if (pagelist != null)
                {
                    bool pageIsHide = pagelist.SelectedPagesIsHide();
        
                    if (pageIsHide)
                    {
                        FileManager.Instance.SetPageDisplayHide(selectedPages, true);
                        _hidePageIcon.sprite = _hidePageNormalSprit;
                    }
                    else
                    {
                        FileManager.Instance.SetPageDisplayHide(selectedPages, false);
                        _hidePageIcon.sprite = _hidePageSelectSprit;
                    }

                    undo.EndRecord();
                    UndoRedoManager.Instance.AddOperation(undo);
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PlayEntrance_HidePage_Click));
        }

        private void OnBtnHidePagePointEnter(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtHidePage.color = new Color32(248, 187, 66, 255);
            }

        }

        private void OnBtnHidePagePointExit(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtHidePage.color = new Color32(255, 255, 255, 255);
            }


        }

        private void OnBtnHidePagePointDown(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                _txtHidePage.color = new Color32(248, 187, 66, 255);
            }
        }

        /// <summary>
        /// Release resets the label to white through the exit handler. That handler checks the same
        /// flag again.
        /// </summary>
        private void OnBtnHidePagePointUp(PointerEventData eventData)
        {
            if (buttonIsInteractable)
            {
                OnBtnHidePagePointExit(eventData);
            }
        }

        /// <summary>
        /// Any page show or hide change re-evaluates the icon and the enabled state from the
        /// current selection.
        /// </summary>
        private void OnPageDisplayHide(object sender, PageShowEventArgs e)
        {
            RefreshBtnHidePageState();
        }

        /// <summary>
        /// Logs the new display count and presenter setting, then rebuilds the dropdown for the new
        /// number of monitors. The choice is restored from CurrentMainMonitor when it is still in
        /// range.
        /// </summary>
        private void OnMonitorNumChanged()
        {
            LogHelper.Log("PlayMenuBar OnMonitorNumChanged Enter. DisplayNum:" + MonitorSetControl.Instance.DisplayNum + "IsUsePresenterView:" + PresenterViewController.Instance.IsUsePresenterView.ToString());
            MonitorSetControl.Instance.ListDisplayName.Clear();
            RefreshMonitorDropdownList();
        }

        /// <summary>
        /// 页面选中改变时刷新隐藏页按钮状态
        /// </summary>
        private void PlayMenuBar_OnPageSelectChanged(object sender, EventArgs e)
        {
            RefreshBtnHidePageState();
        }

        /// <summary>
        /// 刷新隐藏页按钮的状态
        /// </summary>
        private void RefreshBtnHidePageState()
        {
            List<PageInstance> pages = DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;
            if (pages != null && pages.Count > 0)
            {
                //判断选中页是否展示
                PageViewList pagelist = UIManager.Instance.GetExistDlg<PageViewList>();
                if (pagelist != null)
                {
                    bool pageIsHide = pagelist.SelectedPagesIsHide();
                
                    if (pageIsHide)
                    {
                        _hidePageIcon.sprite = _hidePageSelectSprit;
                    }
                    else
                    {
                        _hidePageIcon.sprite = _hidePageNormalSprit;
                    }
                }

                buttonIsInteractable = true;
                _btnHidePage.interactable = true;
            }
            else
            {
                buttonIsInteractable = false;
                this._btnHidePage.interactable = false;
            }

            this.SetHideButtonText(buttonIsInteractable);
        }

        /// <summary>
        /// Re-attaches the hover tips so they pick up the current language. It then relabels the
        /// dropdown options by index from a freshly built name list. Both lists come from
        /// DisplayNum, so their counts only match while the dropdown was built for the same display
        /// count.
        /// </summary>
        protected override void SetLanguage()
        {

            MouseHoverTip.AddMouseHoverTip(_btnPlayFirst.gameObject, MultiLanguageDef.PlayMenuBar_FirstPlay, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnPlayCurrent.gameObject, MultiLanguageDef.PlayMenuBar_CurrentPlay, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnHidePage.gameObject, MultiLanguageDef.MENU_HidePage, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnConnectMobile.gameObject, MultiLanguageDef.PlayMenuBar_ConnectPhone, TextAnchor.MiddleLeft);

            List<string> displayNames = GetDisplayName();
            if (_dropdownDisplayer != null)
            {
                List<UnityEngine.UI.Dropdown.OptionData> options = _dropdownDisplayer.options;
                if (options != null && options.Count > 0)
                {
                    for (int i = 0; i < options.Count; i++)
                    {
                        UnityEngine.UI.Dropdown.OptionData option = options[i];
                        option.text = displayNames[i];
                    }
                }
                // The caption is taken from the new name list at the current index, not from the
                // option, which gives the same text after the loop above.
                _dropdownDisplayer.captionText.text = displayNames[_dropdownDisplayer.value];
            }

        }

        /// <summary>
        /// A new QR texture is requested from MobileControlMgr on every click, with the numeric
        /// arguments passed as is. The overlay is shown only after the texture is assigned.
        /// </summary>
        private void OnBtnConnectMobileClick()
        {
            this._rawConnectQrCode.texture = MobileControlMgr.Instance.GetQRCodeTexture(256, 256, 210, 23);
            this._imgConnectPhoneBgPanel.gameObject.SetActive(true);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PlayEntrance_MobileConnect_Click));
        }

        /// <summary>
        /// A press anywhere on the dim background closes the overlay. Presses on the inner panel
        /// are caught by its own handler.
        /// </summary>
        private void OnImgConnectPhoneBgPanelPointDown(PointerEventData eventData)
        {
            this._imgConnectPhoneBgPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Public, so it can also be called from outside this bar to close the overlay.
        /// </summary>
        public void OnBtnCloseConnectPannelClick()
        {
            this._imgConnectPhoneBgPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The handler does nothing. Its registration is what matters, because it gives the inner
        /// panel its own pointer-down receiver.
        /// </summary>
        private void OnImgConnectPhonePanelPointDown(PointerEventData eventData)
        {
            /*
            1. 是按钮按下，Image因为接受射线，Button的鼠标抬起无效
            2. 需Image不接受射线 图片上的按钮点击有效
            */
        }
        /// <summary>
        /// The connect-button colours are not gated by buttonIsInteractable, since
        /// SetInsertinteractable never disables this button.
        /// </summary>
        private void OnBtnConnectPhonePointEnter(PointerEventData eventData)
        {
            this._txtConnectMobile.color = new Color32(248, 187, 66, 255);
        }

        private void OnBtnConnectPhonePointExit(PointerEventData eventData)
        {
            this._txtConnectMobile.color = new Color32(255, 255, 255, 255);
        }

        private void OnBtnConnectPhonePointDown(PointerEventData eventData)
        {
            this._txtConnectMobile.color = new Color32(248, 187, 66, 255);
        }

        private void OnBtnConnectPhonePointUp(PointerEventData eventData)
        {
            this.OnBtnConnectPhonePointExit(eventData);
        }
        #endregion
    }
}
