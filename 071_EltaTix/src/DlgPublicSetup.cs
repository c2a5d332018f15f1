/*
 * Builds and runs a tabbed settings dialog that loads values from PublicSettingManager's model
 * into toggles, an input field and dropdowns, tracks unsaved edits per tab, and writes them back
 * when the user applies. OnEnter looks up every widget by name, wires the listeners, hides tabs
 * that are not offered, and then calls OnShowPanel, which fills the widgets and clears the
 * modified flags the fill itself raised. Each tab has an _isModify flag that its widget handlers
 * set; switching tabs uses that flag to decide whether the Apply button is enabled. ApplySetting
 * copies widget values into the model and saves the config. Two background threads measure and
 * clear the download cache and hand their results back to the main thread through Loom; OnExit
 * aborts them and stops the timed tip tasks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ND3DPPTCommon;
using PriviZo.Statistic;
using GalroRo;
using Common;
using System.IO;
using System.Diagnostics;
using SylaTec;
using SylaTec.LO;
using System.Threading;
using EltaTix.ResourcesCenterData;

namespace EltaTix
{
    /// <summary>
    /// 常规设置界面为TabView布局
    /// 1.基础操作设置页面；(划词搜果是否开启;打开课件-默认应用便捷启动器//)
    /// 2.下载设置页面；(保存同步场景文件-下载路径管理//)
    /// 3.语言设置页面；
    /// 4.帧数设置页面。
    //  5.定时备份
    /// </summary>
    [UIResInfo (ResPath = "ThirdPlugins/3DPPTEditor/dlgpublicsetup.ab")]
    public class DlgPublicSetup : DlgModelBase, IModal
    {
        /// <summary>
        /// _btnOk is declared but never assigned in the shown code; only Cancel, Apply and Close
        /// get click listeners, and each of them closes the dialog.
        /// </summary>
        private UnityEngine.UI.Button _btnOk;
        private UnityEngine.UI.Button _btnCancel;
        private UnityEngine.UI.Button _btnApply;
        private UnityEngine.UI.Button _btnClose;
        private UnityEngine.UI.Text _txtTitle;
        private UnityEngine.UI.Text _txtBtnOk;
        private UnityEngine.UI.Text _txtBtnCancel;
        private UnityEngine.UI.Text _txtBtnApply;

        /// <summary>
        /// Runs when the dialog opens. It resolves every widget by name under this transform, wires
        /// the listeners, hides tabs that are not offered, and only then calls OnShowPanel.
        /// Listeners must exist before OnShowPanel runs, because OnShowPanel relies on them firing
        /// and then resets the modified flags they set.
        /// </summary>
        protected override void OnEnter()
        {
            // The inner "Panel" child gets the centering adapter and a FormBounce before
            // base.OnEnter runs. The dialog root gets its own FormBounce afterwards. Both
            // AddComponent calls expect "Panel" to exist.
            UnityEngine.Transform panel = this.transform.Find("Panel")?.GetComponent<UnityEngine.Transform>();
            panel.AddComponent<UIMiddleCenterAdapter>();
            panel.AddComponent<FormBounce>();
            base.OnEnter();

            Transform transPannel = transform;
            transPannel.AddComponent<FormBounce>();

            // All lookups pass true as the second argument and search deep, so a short name such
            // as "BtnCancel" matches anywhere below the root. Names must therefore stay unique
            // within the prefab.
            _btnCancel = transPannel.FindDeepChildComponent<UnityEngine.UI.Button>("BtnCancel", true);
            _btnApply = transPannel.FindDeepChildComponent<UnityEngine.UI.Button>("BtnApply", true);
            _btnClose = transPannel.FindDeepChildComponent<UnityEngine.UI.Button>("BtnClose", true);


            _txtTitle = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("TxtTitle", true);
            _txtBtnOk = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("BtnOk/Text", true);
            _txtBtnCancel = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("BtnCancel/Text", true);
            _txtBtnApply = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("BtnApply/Text", true);
            _btnCancel.onClick.AddListener(OnBtnCancelClick);
            _btnApply.onClick.AddListener(OnBtnApplyClick);
            _btnClose.onClick.AddListener(OnBtnCloseClick);
            //初始化常规设置pannel
            _commonSetup = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("CommonSetup", true);
            // Each tab toggle has a "Normal" child carrying a DeactiveSelf. When the toggle turns
            // on, SetDeactive(true) hides Normal, and when it turns off, Normal reappears. The
            // same pattern is repeated for every tab below.
            UnityEngine.Transform transDisableCommonSetup = transPannel.FindDeepChild("CommonSetup/Normal", true);
            DeactiveSelf deactiveCommonSetup = transDisableCommonSetup.AddComponent<DeactiveSelf>();
            _commonSetup.onValueChanged.AddListener(deactiveCommonSetup.SetDeactive);
            _togglerTextSTEnableBySelect = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("STEnableBySelect", true);
            _togglerDefaultOption = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("DefaultOption", true);
            _togglerTextSTEnableByRightMenu = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("STEnableByRightMenu", true);
            _toggleBasicOperationShortcut = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("BasicOperationSettingBlock/BasicOperationOption", true);
            // The page-animation block is hidden unconditionally. OnTogglePageAniSetting is never
            // attached to any widget here.
            Transform pageAniSetting = transform.Find("Panel/SetupPanel/CommonSetupPanel/PageAniSetting");
            if (pageAniSetting != null)
            {
                pageAniSetting.gameObject.SetActive(false);
            }


            _txtCommonSetup = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("CommonSetup/Normal/Label", true);
            _txtCommonSetupCheck = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("CommonSetup/Checkmark/Label", true);
            _txtTextTitle = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("TextSettingBlock/BgTitle/Title", true);
            _txtTextSelectEnable = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("STEnableBySelect/Label", true);
            _txtTextRightEnable = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("STEnableByRightMenu/Label", true);

            _commonSetup.onValueChanged.AddListener(OnToggleCommonSetupValueChanged);
            _togglerDefaultOption.onValueChanged.AddListener(OnToggleDefaultOptionValueChanged);
            _togglerTextSTEnableBySelect.onValueChanged.AddListener(OnToggleTextSTEnableBySelectValueChanged);
            _togglerTextSTEnableByRightMenu.onValueChanged.AddListener(OnToggleTextSTEnableByRightMenuValueChanged);
			_toggleBasicOperationShortcut.onValueChanged.AddListener(OnToggleBasicOperationShortcutValueChanged);

            // This lookup uses the plain Transform.Find on a full path from the root, so it only
            // succeeds if that exact hierarchy exists. If it is missing, nothing is hidden.
            Transform SaveOption = transPannel.Find("Panel/SetupPanel/DownloadSetupPanel/SaveThemeScene");
            if (SaveOption != null)
            {
                SaveOption.gameObject.SetActive(false);
            }
            //关闭运行环境数字课堂的 课件设置、文字选取设置
            //显示下载设置
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Bob)
            {
                // In the Bob play mode the common tab is hidden, and the download tab is both
                // shown and switched on so it becomes the opening page. The text-selection and
                // basic-operation blocks are hidden as well.
                this._commonSetup.gameObject.SetActive(false);
                RectTransform downloadPannel = transPannel.FindDeepChildComponent<RectTransform>("Panel/SetupPanel/DownloadSetupPanel", true);
                downloadPannel?.gameObject.SetActive(true);
                var mToggleDownload = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("Panel/OptionBar/DownloadSetup", true);
                mToggleDownload.isOn = true;
                var mToggleObj = transPannel.FindDeepChildComponent<RectTransform>("Panel/OptionBar/DownloadSetup/Normal", true);
                mToggleObj?.gameObject.SetActive(false);
                var mTextSettingBlock = transPannel.FindDeepChildComponent<RectTransform>("TextSettingBlock", true);
                mTextSettingBlock?.gameObject.SetActive(false);
                var mBasicOperationSettingBlock = transPannel.FindDeepChildComponent<RectTransform>("BasicOperationSettingBlock", true);
                mBasicOperationSettingBlock?.gameObject.SetActive(false);
            }

            // The spinner shown while the cache is being cleared. The Circle coroutine rotates it,
            // and ShowClearCacheTip stops that rotation.
            _waitingCircle = transPannel.FindDeepChildComponent<Transform>("WaitingCircle", true);

            //加载定时备份
            _autoBackupSetup = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("AutoBackupSetup", true);
            // Auto-backup tab wiring. The tab toggle itself is hidden further down, but its
            // listeners stay attached and ApplySetting can still turn it on.
            UnityEngine.Transform transDisableAutoBackup = transPannel.FindDeepChild("AutoBackupSetup/Normal", true);
            DeactiveSelf deactiveAutoBackup = transDisableAutoBackup.AddComponent<DeactiveSelf>();
            _autoBackupSetup.onValueChanged.AddListener(deactiveAutoBackup.SetDeactive);

            // _togglerAutoback enables or disables the backup system. _inputAutobackTime holds the
            // interval, shown as the stored value divided by 60.
            _togglerAutoback = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("BackupOption", true);
            _inputAutobackTime = transPannel.FindDeepChildComponent<UnityEngine.UI.InputField>("InputFieldBackTime", true);

            _txtAutobackTimeTitle = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("Panel/SetupPanel/AutoBackupSetupPanel/BackupIntervalBlock/BgTitle/Title", true);
            _imgAutobackTimeTitleNor = transPannel.FindDeepChild("Panel/SetupPanel/AutoBackupSetupPanel/BackupIntervalBlock/BgTitle/Normal", true).gameObject;
            _imgAutobackTimeTitleNorDis = transPannel.FindDeepChild("Panel/SetupPanel/AutoBackupSetupPanel/BackupIntervalBlock/BgTitle/Disable", true).gameObject;
            _txtAutoback_1 = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("LabelAutoback_1", true);
            _txtAutoback_2 = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("LabelAutoback_2", true);
            _txtAutobackInternalTime = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("LabelAutobackTimeText", true);
            _transTip = transPannel.FindDeepChild("Tips", true);
            _txtAutobackFileCount = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("AutoBackFileCountTips", true);
            _txtAutobackup = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("AutoBackupSetup/Normal/Label", true);
            _txtAutobackupCheck = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("AutoBackupSetup/Checkmark/Label", true);
            _txtAutobackupEnableTitle = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("BackupEnableBlock/BgTitle/Title", true);
            _txtAutobackupTimeTitle = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("BackupIntervalBlock/BgTitle/Title", true);
            _txtAutobackupTip = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("Tips", true);
            _txtAutobackupEnable = transPannel.FindDeepChildComponent<UnityEngine.UI.Text>("BackupOption/Label", true);

            // Order matters for the interval field. onValueChanged validates while the user types,
            // and onEndEdit normalizes and validates when editing ends. Both return early while
            // the backup system toggle is off.
            _autoBackupSetup.onValueChanged.AddListener(OnToggleAutoBackupValueChanged);
            _togglerAutoback.onValueChanged.AddListener(OnToggeleActiveAutobackSystem);
            _inputAutobackTime.onValueChanged.AddListener(OnBacktimeIntervalValueChanged);
            _inputAutobackTime.onEndEdit.AddListener(OnBacktimeIntervalEditEnd);
            // Pointer enter and exit call cursor hooks that have empty bodies. Pointer down
            // recolors the text white while the user edits, and OnBacktimeIntervalEditEnd restores
            // the blue colour.
            PointerEnterEventListener.Get(_inputAutobackTime.gameObject).AddListener(OnPointerEnterAutobackInput);
            PointerExitEventListener.Get(_inputAutobackTime.gameObject).AddListener(OnPointerExitAutobackInput);
            PointerDownEventListener.Get(_inputAutobackTime.gameObject).AddListener(OnPointerDownAutobackInput);

            //加载下载设置
            _downloadSetup = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("DownloadSetup", true);
            Transform transDisableDownLoadSetting = transPannel.FindDeepChild("DownloadSetup/Normal", true);
            DeactiveSelf deactiveObjDownload = transDisableDownLoadSetting.AddComponent<DeactiveSelf>();
            // Found here so it can be hidden after wiring, which keeps the directory controls out
            // of view even though their listeners are attached.
            Transform fileDownloadBlock = transPannel.FindDeepChildComponent<Transform>("FileDownloadBlock", true);
            _downloadSetup.onValueChanged.AddListener(deactiveObjDownload.SetDeactive);
            _downloadDir = transPannel.FindDeepChildComponent<UnityEngine.UI.InputField>("DownloadDir", true);
            _txtDownloadDirWarning = transPannel.FindDeepChildComponent<Text>("TxtDownloadDirWarning", true);
            _btnOpenDir = transPannel.FindDeepChildComponent<UnityEngine.UI.Button>("BtnOpenDir", true);
            _btnChangeDir = transPannel.FindDeepChildComponent<UnityEngine.UI.Button>("BtnChangeDir", true);

            _txtFileCache = transPannel.FindDeepChildComponent<Text>("FileCacheText", true);
            _clearCacheTip = transPannel.FindDeepChildComponent<Text>("ClearCacheTip", true);
            _btnClearCache = transPannel.FindDeepChildComponent<Button>("BtnClearCache", true);

            _txtDownload = transPannel.FindDeepChildComponent<Text>("DownloadSetup/Normal/Label", true);
            _txtDownloadCheck = transPannel.FindDeepChildComponent<Text>("DownloadSetup/Checkmark/Label", true);
            _txtDownloadTitle = transPannel.FindDeepChildComponent<Text>("FileDownloadBlock/BgTitle/Title", true);
            _txtDownloadDirTip = transPannel.FindDeepChildComponent<Text>("DownloadDirTip", true);
            _txtBtnOpenDir = transPannel.FindDeepChildComponent<Text>("BtnOpenDir/Text", true);
            _txtBtnChangeDir = transPannel.FindDeepChildComponent<Text>("BtnChangeDir/Text", true);
            _txtCahceTitle = transPannel.FindDeepChildComponent<Text>("FileCacheBlock/BgTitle/Title", true);
            _txtBtnClearCache = transPannel.FindDeepChildComponent<Text>("BtnClearCache/Text", true);

            // The save-theme toggle is read into the model on apply. Its row ("SaveThemeScene")
            // may have been hidden above.
            _saveThemeSceneTog = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("SaveOption", true);


            _downloadSetup.onValueChanged.AddListener(OnDownloadSetupValueChanged);
            _btnOpenDir.onClick.AddListener(OnBtnOpenDirClick);
            _btnChangeDir.onClick.AddListener(OnBtnChangeDirClick);
            _btnClearCache.onClick.AddListener(OnBtnClearCacheClick);
            _downloadDir.onValueChanged.AddListener(OnDownloadDirValueChangedClick);
            _saveThemeSceneTog.onValueChanged.AddListener(SaveThemeSceneTogValueChanged);
            // The file download block, with the directory field and the open/change buttons, is
            // hidden in every play mode.
            fileDownloadBlock.gameObject.SetActive(false);

            //加载语言设置
            _languageSetup = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("LanguageSetup", true);
            Transform transDisableLanguageSetup = transPannel.FindDeepChild("LanguageSetup/Normal", true);
            DeactiveSelf deactiveLanguageSetup = transDisableLanguageSetup.AddComponent<DeactiveSelf>();
            _languageSetup.onValueChanged.AddListener(deactiveLanguageSetup.SetDeactive);
            // The dropdown index maps directly to the LanguageType cast used in OnShowPanel and
            // ApplySetting. InitLanguageDropDownOptions builds the options in enum order.
            _dropdownLanguage = transPannel.FindDeepChildComponent<Dropdown>("LanguageDropDown", true);

            _txtLanguage = transPannel.FindDeepChildComponent<Text>("LanguageSetup/Normal/Label", true);
            _txtLanguageCheck = transPannel.FindDeepChildComponent<Text>("LanguageSetup/Checkmark/Label", true);
            _txtLanguageTitle = transPannel.FindDeepChildComponent<Text>("LanguageBlock/BgTitle/Title", true);
            _txtLanguageChoose = transPannel.FindDeepChildComponent<Text>("ChooseLanguageText", true);

            _languageSetup.onValueChanged.AddListener(OnToggleLanguageSetupValueChanged);
            _dropdownLanguage.onValueChanged.AddListener(OnDropdownLanguageValueChanged);
            // Options are filled after the listener is attached. Assigning options does not by
            // itself mark the tab modified, because only a value change calls
            // OnDropdownLanguageValueChanged.
            InitLanguageDropDownOptions();

            //加载地区设置
            _resourceSetup = transPannel.FindDeepChildComponent<UnityEngine.UI.Toggle>("ResourceSetup", true);
            Transform transDisableResourceSetup = transPannel.FindDeepChild("ResourceSetup/Normal", true);
            DeactiveSelf deactiveResourceSetup = transDisableResourceSetup.AddComponent<DeactiveSelf>();
            _resourceSetup.onValueChanged.AddListener(deactiveResourceSetup.SetDeactive);
            // The region dropdown follows the same index-to-enum scheme as the language dropdown,
            // with options built by InitResourceDropDownOptions.
            _dropdownResource = transPannel.FindDeepChildComponent<Dropdown>("ResourceDropDown", true);

            _txtResource = transPannel.FindDeepChildComponent<Text>("ResourceSetup/Normal/Label", true);
            _txtResourceCheck = transPannel.FindDeepChildComponent<Text>("ResourceSetup/Checkmark/Label", true);
            _txtResourceTitle = transPannel.FindDeepChildComponent<Text>("ResourceBlock/BgTitle/Title", true);
            _txtResourceChoose = transPannel.FindDeepChildComponent<Text>("ChooseAreaText", true);

            _resourceSetup.onValueChanged.AddListener(OnToggleResourceSetupValueChanged);
            _dropdownResource.onValueChanged.AddListener(OnDropdownResourceValueChanged);
            // The region tab is wired here but hidden further down.
            InitResourceDropDownOptions();

            //加载智能设置
            _graphicsToggle = transPannel.FindDeepChildComponent<Toggle>("GraphicsSetup", true);
            Transform graphics = transPannel.FindDeepChild("GraphicsSetup/Normal", true);
            DeactiveSelf deactiveFrameRate = graphics.AddComponent<DeactiveSelf>();
            _graphicsToggle.onValueChanged.AddListener(deactiveFrameRate.SetDeactive);
            Transform framePanel = base.transform.Find("Panel/SetupPanel/GraphicsSetupPanel");
            // The graphics panel's quality component is created on demand when the panel exists,
            // otherwise this field is null. OnShowPanel and ApplySetting read its FrameRate, so
            // they need the panel to be present.
            _dlgQualitySetup = (framePanel != null ) ? framePanel.GetOrAddComponent<UIDlgQualitySetting>() : null;
            if (_dlgQualitySetup != null)
                _dlgQualitySetup.OnQualityValueChangedEvent += OnQualityValueChanged;

            _graphicsToggle.onValueChanged.AddListener(OnToggleFrameRateValueChanged);

            _recorderSetup = transPannel.FindDeepChildComponent<Toggle>("RecorderSetup", true);
            Transform recorder = transPannel.FindDeepChild("RecorderSetup/Normal", true);
            DeactiveSelf deactiveRecorder = recorder.AddComponent<DeactiveSelf>();
            _recorderSetup.onValueChanged.AddListener(deactiveRecorder.SetDeactive);
            _dropdownRecorder = transPannel.FindDeepChildComponent<Dropdown>("RecorderBlock/RecorderDropDown", true);
            // Selecting the recorder tab re-syncs the Apply button with its pending-change flag,
            // the same way the other tabs' handlers do.
            _recorderSetup.onValueChanged.AddListener((value) =>
            {
                if (value == true)
                {
                    RefreshApplyButton(_isModifyRecord);
                }
            });
            // The recorder tab is hidden here only when recording is unavailable. The line after
            // InitRecorderDropDownOptions then hides it in every case.
            if (!Recorder.UseRecord)
            {
                _recorderSetup.gameObject.SetActive(false);
            }
            InitRecorderDropDownOptions();
            // From this point the recorder tab is hidden regardless of Recorder.UseRecord. Its
            // dropdown value is still loaded and saved.
            _recorderSetup.gameObject.SetActive(false);
            _intelligentSetup = transPannel.FindDeepChildComponent<Toggle>("IntelligentSetup", true);
            Transform intelligent = transPannel.FindDeepChild("IntelligentSetup/Normal", true);
            DeactiveSelf deactiveIntelligent = intelligent.AddComponent<DeactiveSelf>();
            _intelligentSetup.onValueChanged.AddListener(deactiveIntelligent.SetDeactive);

            _toggleIntelligentSwitch = transPannel.FindDeepChildComponent<Toggle>("IntelligentSwitchOption", true);
            _txtIntelligentSetup = transPannel.FindDeepChildComponent<Text>("IntelligentSetup/Normal/Label", true);
            _txtIntelligentSetupChect = transPannel.FindDeepChildComponent<Text>("IntelligentSetup/Checkmark/Label", true);
            _txtIntelligentServiceTitle = transPannel.FindDeepChildComponent<Text>("IntelligentServiceBlock/BgTitle/Title", true);
            _txtIntelligentSwitch = transPannel.FindDeepChildComponent<Text>("IntelligentSwitchOption/Label", true);

            _intelligentSetup.onValueChanged.AddListener(OnToggleIntelligentValueChanged);
            _toggleIntelligentSwitch.onValueChanged.AddListener(OnToggleIntelligentSwitchValueChanged);

            // The auto-backup, region and intelligent tabs are hidden in every mode. Their values
            // are still loaded in OnShowPanel and written by ApplySetting(true).
            _autoBackupSetup.gameObject.SetActive(false);
            _resourceSetup.gameObject.SetActive(false);
            _intelligentSetup.gameObject.SetActive(false);
            // Must be set before OnShowPanel, because OnShowPanel starts the size thread and
            // LoadCache iterates fileCachePaths. ClearCache fetches the paths again on its own.
            fileCachePaths = GetFileCachePath();
            // The language tab is visible only when ModuleUIManager reports the
            // "MultilanguageDlgSetup" item as active.
            _languageSetup.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("MultilanguageDlgSetup"));
            // Loads the model into the widgets and sets the initial Apply state. The dialog is
            // then registered as modal with ModalProxy.
            OnShowPanel();
            RegisterModal();
        }
        /// <summary>
        /// Tears down everything the dialog started: it aborts both cache threads, stops the four
        /// timed tasks, hides the interval tip and unregisters the modal. The task fields are
        /// cleared afterwards so the null checks in their handlers start fresh next time.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit ();
            // Aborting the clear thread can leave only some of the cache deleted. Its Loom
            // callback is then never queued.
            if (_threadClearCache != null)
            {
                _threadClearCache.Abort ();
                _threadClearCache = null;
            }

            if (_threadLoadFileCache != null)
            {
                _threadLoadFileCache.Abort ();
                _threadLoadFileCache = null;
            }

            if (_taskTip != null)
            {
                _taskTip.Stop();
            }

            if (_startCheckShowTips != null)
            {
                _startCheckShowTips.Stop();
            }

            if (_taskClearCacheFail != null)
            {
                _taskClearCacheFail.Stop ();
            }

            if (_taskShowDownloadDirWarning != null)
            {
                _taskShowDownloadDirWarning.Stop();
            }

            // The tip may still be visible if the dialog closes within the three seconds ShowTips
            // waits, so it is hidden explicitly here.
            _transTip.gameObject.SetActive(false);

            _taskTip = null;
            _startCheckShowTips = null;
            _taskClearCacheFail = null;
            _taskShowDownloadDirWarning = null;
            // Pairs with RegisterModal at the end of OnEnter.
            UnregisterModal();
        }
        #region 界面设置加载
        /// <summary>
        /// Copies the saved model into every widget. Setting isOn and value on Unity toggles and
        /// dropdowns fires their onValueChanged listeners, which raise the _isModify flags and send
        /// statistics events. Each section therefore resets its flag to false right after the
        /// assignments.
        /// </summary>
        private void OnShowPanel()
        {
            //基础设置
            _commonSetup.isOn = true;
            _togglerTextSTEnableBySelect.isOn = PublicSettingManager.Instance.PublicSettingModel.EnableShortcutToolBySelect;
            //打开课件-默认应用便捷启动器
            bool bRet = DefaultOpenExe.Instance.IsAssocFileTypeEx("YanYi_pptx", ".pptx");
            if (bRet == true)
            {
                UnityEngine.Debug.Log("IsAssocFileTypeEx bRet = true");
                _togglerDefaultOption.isOn = true;
            }
            else
            {
                UnityEngine.Debug.Log("IsAssocFileTypeEx bRet = false");
                _togglerDefaultOption.isOn = false;
            }

            _togglerTextSTEnableByRightMenu.isOn = PublicSettingManager.Instance.PublicSettingModel.EnableShortcutToolByRightMenu;
            _toggleBasicOperationShortcut.isOn = PublicSettingManager.Instance.PublicSettingModel.EnableBasicOperationShortcut;
            // Cleared after all four common toggles are set, so their listeners do not leave the
            // tab marked dirty.
            _isModifyCommon = false;

            //加载备份设置
            _togglerAutoback.isOn = PublicSettingManager.Instance.PublicSettingModel.autoBackupConfig.isSysEnable;
            // The field shows the stored interval divided by 60 with integer division. For
            // example, a stored 600 becomes 10, and 650 also shows 10.
            _saveInterCacheVal = PublicSettingManager.Instance.PublicSettingModel.autoBackupConfig.autoBackupTimeInterval/60;
            _inputAutobackTime.text = _saveInterCacheVal.ToString();
            _isModifyAutobackup = false;

            //加载下载设置
            RefreshDownloadDirText(PublicSettingManager.Instance.PublicSettingModel.downloadDirectory);
            _txtDownloadDirWarning.gameObject.SetActive(false);
            // Clears the tip text and shows "(0.00M)" immediately. StartLoadCacheThread then
            // replaces that text from a background thread once the real size is known.
            InitClearCacheTip();
            RefreshFileCacheText(0);
            // Runs LoadCache on a background thread. The result comes back through
            // RefreshClearCacheTipPos on the main thread.
            StartLoadCacheThread();

            _saveThemeSceneTog.isOn = PublicSettingManager.Instance.PublicSettingModel.saveThemeFlag;

            // When LOParseManager is enabled, its saveThemeFlag is set from the model at load time
            // as well as in ApplySetting.
            if (LOParseManager.Instance.IsEnable)
            {
                LOParseManager.Instance.saveThemeFlag = PublicSettingManager.Instance.PublicSettingModel.saveThemeFlag;
            }

            _isModifyDownload = false;

            //加载语言设置
            _dropdownLanguage.value = (int)PublicSettingManager.Instance.PublicSettingModel.language;
            _isModifyLanguage = false;

            //加载地区设置
            _dropdownResource.value = (int)PublicSettingManager.Instance.PublicSettingModel.resourceRegion;
            _isModifyResource = false;

            //加载智能设置
            _dlgQualitySetup.FrameRate = PublicSettingManager.Instance.PublicSettingModel.FrameRate;
            _isModifyQuality = false;
            _dropdownRecorder.value = PublicSettingManager.Instance.PublicSettingModel.recorderResolutionLevel;
            _isModifyRecord = false;
            _toggleIntelligentSwitch.isOn = PublicSettingManager.Instance.PublicSettingModel.intelligentSwitch;
            _isModifyIntelligent = false;

            //加载Button按钮状态
            RefreshApplyButton(false, true);
            //设置界面语言包
            SetLanguage();
        }

        #endregion

        #region 按钮事件
        /// <summary>
        /// Saves every section and closes on success. It is not attached to any button in the shown
        /// code.
        /// </summary>
        private void OnBtnSaveClick()
        {

            if (ApplySetting(true))
            {
                UIManager.Instance.Close(this);
            }

        }
        /// <summary>
        /// Discards unapplied edits by closing without saving, because the model changes only in
        /// ApplySetting. Only a pending quality change asks for confirmation first, and on Yes
        /// OnCancel reverts the quality panel after the close.
        /// </summary>
        private void OnBtnCancelClick()
        {
            // Other tabs' pending changes are dropped without a prompt.
            if (_isModifyQuality)
            {
                DlgAlertBox.Show(DlgAlertBox.AlertType.YesCancel,
                    MultiLanguageDef.DlgPublicSetup_Tips,
                    MultiLanguageDef.DlgPublicSetup_Cancel_Confirm,
                        () =>
                        {
                            UIManager.Instance.Close(this);
                            OnCancel();
                        },
                        null);
            }else
            {
                UIManager.Instance.Close(this);
            }
        }

        /// <summary>
        /// Applies all tabs, not just the visible one, and closes only if ApplySetting returns
        /// true. An invalid backup interval keeps the dialog open.
        /// </summary>
        private void OnBtnApplyClick()
        {
           
            if (_isModifyQuality)
            {
                DlgAlertBox.Show(DlgAlertBox.AlertType.YesCancel,
                     MultiLanguageDef.DlgPublicSetup_Tips,
                     MultiLanguageDef.DlgPublicSetup_Apply_Confirm,
                        () =>
                        {
                            // ApplySetting clears every _isModify flag, so the
                            // RefreshApplyButton(false) here does not disable the button. Its
                            // isInit argument defaults to false.
                            if (ApplySetting(true))
                            {
                                RefreshApplyButton(false);
                                UIManager.Instance.Close(this);
                            }
                        },
                        null);
            }
            else
            {
                if (ApplySetting(true))
                {
                    RefreshApplyButton(false);
                    UIManager.Instance.Close(this);
                }
            }
            
        }

        /// <summary>
        /// Behaves exactly like Cancel: it confirms only when quality settings were changed and
        /// reverts them through OnCancel.
        /// </summary>
        private void OnBtnCloseClick()
        {
            if (_isModifyQuality)
            {
                DlgAlertBox.Show(DlgAlertBox.AlertType.YesCancel,
                    MultiLanguageDef.DlgPublicSetup_Tips,
                    MultiLanguageDef.DlgPublicSetup_Cancel_Confirm,
                        () =>
                        {
                            UIManager.Instance.Close(this);
                            OnCancel();
                        },
                        null);
            }else
            {
                UIManager.Instance.Close(this);
            }

        }
        /// <summary>
        /// Asks the quality panel to drop its uncommitted selection. This does nothing when the
        /// panel was not found.
        /// </summary>
        private void OnCancel()
        {
            _dlgQualitySetup?.Cancel();
        }
        #endregion

        #region 公共业务功能
        /// <summary>
        /// Writes widget values into the shared model and saves it, returning false only when the
        /// backup interval is invalid. With isAll true every section is written and every flag
        /// cleared. Otherwise only the first selected tab, checked in the order of the else-if
        /// chain, is written.
        /// </summary>
        private bool ApplySetting(bool isAll)
        {
            ProfilerLog.StartRecord("常规设置界面-应用设置");
            PublicSettingModel setting = PublicSettingManager.Instance.PublicSettingModel;
            // The quality panel commits its selection before the interval is validated, so it is
            // confirmed even when this method then returns false.
            _dlgQualitySetup?.ConfirmSettings();
            // Every call in the shown code passes true.
            if (isAll)
            {
                //应用自动备份设置
                bool activeAutoBackUpSys = _togglerAutoback.isOn;
                if (activeAutoBackUpSys)
                {
                    // The interval is validated only while the backup system is on. A failure
                    // clamps the field to 3 or 120, shows the tip and selects the backup tab, and
                    // no setting has been written yet.
                    if (!CheckIsValidInput(_inputAutobackTime.text))
                    {
                        if (!_autoBackupSetup.isOn)
                        {
                            _autoBackupSetup.isOn = true;
                        }
                        return false;
                    }
                    // The entered number is multiplied by 60 for storage. For example, 15 is saved
                    // as 900, and OnShowPanel divides it back to 15.
                    setting.autoBackupConfig.autoBackupTimeInterval = Convert.ToInt32(this._inputAutobackTime.text)*60;
                }

                // The enabled state is saved even when disabled, in which case the previous
                // interval is kept unchanged.
                setting.autoBackupConfig.isSysEnable = activeAutoBackUpSys;

                setting.EnableShortcutToolBySelect = _togglerTextSTEnableBySelect.isOn;
                // The association is rewritten on every apply, whether or not this toggle changed.
                if (_togglerDefaultOption.isOn == true)
                {
                    DefaultOpenExe.Instance.AssocFileTypeEx("YanYi_pptx", ".pptx");
                }
                else
                {
                    DefaultOpenExe.Instance.UnAssocFileTypeEx("YanYi_pptx", ".pptx");
                }


                setting.EnableShortcutToolByRightMenu = _togglerTextSTEnableByRightMenu.isOn;
                setting.EnableBasicOperationShortcut = _toggleBasicOperationShortcut.isOn;
                // Trimmed so leading and trailing spaces are not stored. RefreshDownloadDirText
                // has already appended a trailing backslash.
                setting.downloadDirectory = _downloadDir.text.Trim();
                setting.saveThemeFlag = _saveThemeSceneTog.isOn;

                // The dropdown index is cast back to the enum, the reverse of the cast in
                // OnShowPanel.
                setting.language = (SylaTec.LanguageType)this._dropdownLanguage.value;
                setting.resourceRegion = (ResourceType)_dropdownResource.value;
                // The nullable Value requires the quality panel to exist, otherwise this line
                // throws.
                setting.FrameRate = (_dlgQualitySetup?.FrameRate).Value;
                setting.recorderResolutionLevel = _dropdownRecorder.value;
                setting.intelligentSwitch = this._toggleIntelligentSwitch.isOn;
                
                // Every flag is cleared because every section was just written.
                _isModifyCommon = false;
                _isModifyAutobackup = false;
                _isModifyDownload = false;
                _isModifyLanguage = false;
                _isModifyResource = false;
                _isModifyQuality = false;
                _isModifyRecord = false;
                _isModifyIntelligent = false;
            }
            else
            {
                // Only one branch runs, even if several tabs were edited. The edits on the other
                // tabs stay pending, and their flags stay set.
                if (_commonSetup.isOn)
                {
                    setting.EnableShortcutToolBySelect = _togglerTextSTEnableBySelect.isOn;
                    if (_togglerDefaultOption.isOn == true)
                    {
                        DefaultOpenExe.Instance.AssocFileTypeEx("YanYi_pptx", ".pptx");
                    }
                    else
                    {
                        DefaultOpenExe.Instance.UnAssocFileTypeEx("YanYi_pptx", ".pptx");
                    }

                    setting.EnableShortcutToolByRightMenu = _togglerTextSTEnableByRightMenu.isOn;
                    setting.EnableBasicOperationShortcut = _toggleBasicOperationShortcut.isOn;
                    _isModifyCommon = false;
                }
                else if (_autoBackupSetup.isOn)
                {
                    // Same validation as the isAll path, except that a failure does not switch
                    // tabs.
                    bool activeAutoBackUpSys = _togglerAutoback.isOn;
                    if (activeAutoBackUpSys)
                    {
                        if (!CheckIsValidInput(_inputAutobackTime.text))
                        {
                            return false;
                        }
                        setting.autoBackupConfig.autoBackupTimeInterval = Convert.ToInt32(this._inputAutobackTime.text) * 60;
                    }
                    setting.autoBackupConfig.isSysEnable = activeAutoBackUpSys;
                    _isModifyAutobackup = false;
                }
                else if (_downloadSetup.isOn)
                {
                    setting.downloadDirectory = _downloadDir.text.Trim();
                    setting.saveThemeFlag = _saveThemeSceneTog.isOn;
                    _isModifyDownload = false;
                }
                else if (_languageSetup.isOn)
                {
                    setting.language = (SylaTec.LanguageType)this._dropdownLanguage.value;
                    _isModifyLanguage = false;
                }
                else if (_resourceSetup.isOn)
                {
                    setting.resourceRegion = (ResourceType)_dropdownResource.value;
                    _isModifyResource = false;
                }
                else if (_graphicsToggle.isOn)
                {
                    setting.FrameRate = (_dlgQualitySetup?.FrameRate).Value;
                    _isModifyQuality = false;
                }
                else if (_recorderSetup.isOn)
                {
                    setting.recorderResolutionLevel = _dropdownRecorder.value;
                    _isModifyRecord = false;
                }
                else if (_intelligentSetup.isOn)
                {
                    setting.intelligentSwitch = this._toggleIntelligentSwitch.isOn;
                    _isModifyIntelligent = false;
                }

            }

            //如果处在0520教育场景中，同时应用教育场景
            if (LOParseManager.Instance.IsEnable)
            {
                // When LOParseManager is enabled, the current toggle is pushed to it directly, in
                // addition to being saved in the model.
                LOParseManager.Instance.saveThemeFlag = _saveThemeSceneTog.isOn;
            }

            // Persists the model. When isAll is false, only the section written above has changed.
            PublicSettingManager.Instance.SaveConfig();
            ProfilerLog.EndRecord();
            return true;
        }
        /// <summary>
        /// Enables the Apply button and turns its label white when canClick is true. Disabling and
        /// greying the label to (148,154,164) happen only when isInit is also true, so tab handlers
        /// passing a false flag never grey the button out.
        /// </summary>
        private void RefreshApplyButton(bool canClick, bool isInit = false)
        {
            if (canClick)
            {
                _btnApply.interactable = true;
                _btnApply.GetComponentInChildren<Text>().color = Color.white;
            }
            else
            {
                // Because of this check, RefreshApplyButton(false) without isInit leaves an
                // enabled button enabled.
                if (isInit)
                {
                    _btnApply.interactable = false;
                    _btnApply.GetComponentInChildren<Text>().color = new Color32(148, 154, 164, 255);
                }
            }
        }


        #endregion

        #region 常规设置
        /// <summary>
        /// On selection of the common tab, it logs a statistics event and sets Apply from this
        /// tab's pending flag. Deselection does nothing.
        /// </summary>
        private void OnToggleCommonSetupValueChanged(bool value)
        {
            if (value)
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet]);
                RefreshApplyButton(_isModifyCommon);
            }
        }
        /// <summary>
        /// Each of the four common-tab toggles follows this pattern: it logs an on or off
        /// statistics event, marks the tab modified and enables Apply.
        /// </summary>
        private void OnToggleTextSTEnableByRightMenuValueChanged(bool value)
        {
            if (value == true)
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet_RightShow]);
            }
            else
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet_RightShow_Close]);
            }
            // This flag is also raised by the OnShowPanel fill, which is why OnShowPanel resets it
            // afterwards.
            _isModifyCommon = true;
            RefreshApplyButton(true);
        }
        private void OnToggleTextSTEnableBySelectValueChanged(bool value)
        {
            if (value == true)
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet_SelectShow]);
            }
            else
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet_SelectShow_Close]);
            }
            _isModifyCommon = true;
            RefreshApplyButton(true);
        }
        private void OnToggleDefaultOptionValueChanged(bool value)
        {
            if (value == true)
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet_DefaultOpenExe]);
            }
            else
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet_DefaultOpenExe_Close]);
            }
            _isModifyCommon = true;
            RefreshApplyButton(true);
        }

        private void OnToggleBasicOperationShortcutValueChanged(bool value)
        {
            if(value == true)
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet_OpenShortcut]);
            }
            else
            {
                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_BasicSet_OpenShortcut_Close]);
            }
            _isModifyCommon = true;
            RefreshApplyButton(true);
        }

        /// <summary>
        /// Marks the common tab modified. No widget is wired to this handler in the shown code.
        /// </summary>
        private void OnTogglePageAniSetting(bool value)
        {
			_isModifyCommon = true;
			RefreshApplyButton(true);
        }
        #endregion

        #region 定时备份设置

        /// <summary>
        /// Re-syncs Apply with the backup tab's pending flag when the tab is selected.
        /// </summary>
        private void OnToggleAutoBackupValueChanged(bool value)
        {
            if (value)
            {
                RefreshApplyButton(_isModifyAutobackup);
            }
        }

        /// <summary>
        /// 判断输入的字符串是否符合要求并作出应当的改变。
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool CheckIsValidInput(string str)
        {
            // Starting at -1 makes null, empty and non-numeric text fail the range check. When the
            // input is out of range, this method rewrites the field and restarts the three-second
            // tip. For example, "abc" becomes "3", "150" becomes "120", and "2" becomes "3".
            int val = -1;
            if (!string.IsNullOrEmpty(str))
            {
                if (!int.TryParse(str, out val)) val = -1;
            }
            // The accepted range is 3 to 120 inclusive. Any value below 3, including the -1
            // sentinel, is clamped to "3".
            if (val < 3 || val > 120)
            {
                _inputAutobackTime.text = val > 120 ? "120" : "3";
                if (_taskTip != null) _taskTip.Stop();
                // Any running tip task is stopped first so the three-second timer restarts instead
                // of overlapping.
                _taskTip = new Task(ShowTips(), true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 修正输入到输入框时间的格式
        /// </summary>
        private string CorrectInputTime(string value)
        {
            // Strips leading zeros but always keeps the last character. For example, "007" becomes
            // "7" through two passes ("07", then "7"), "000" becomes "0", and "10" is unchanged
            // because scanning stops at the first non-zero character.
            string targetValue = value;
            if (value.Length >= 2)
            {
                // The loop stops one short of the end, so an all-zero string keeps a single "0".
                for (int i = 0; i < value.Length - 1; i++)
                {
                    if ('0'.Equals(value[i]))
                    {
                        targetValue = value.Substring(i + 1);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return targetValue;
        }

        /// <summary>
        /// When editing ends, the field is normalized and validated. The original text is validated
        /// rather than the corrected one, which gives the same number because int.TryParse accepts
        /// leading zeros.
        /// </summary>
        private void OnBacktimeIntervalEditEnd(string val)
        {
            if (!_togglerAutoback.isOn) return;
            _inputAutobackTime.text = CorrectInputTime(val);
            // Cancels the pending one-second check started by a single-digit entry, so it cannot
            // fire after this final validation.
            if (_startCheckShowTips != null) _startCheckShowTips.Stop();
            CheckIsValidInput(val);
            // Restores the blue colour that pointer-down replaced with white while editing.
            _inputAutobackTime.textComponent.color = new Color32(0x7e,0xCE,0xF4,0xff);
        }
        /// <summary>
        /// Validates while typing. A single character waits one second before it is checked, so the
        /// user can still type a second digit. Two or more characters are checked at once. For
        /// example, typing "1" and then "2" cancels the pending check and validates "12"
        /// immediately, while "1" alone becomes "3" after one second.
        /// </summary>
        private void OnBacktimeIntervalValueChanged(string val)
        {
            //此处做提示
            if (!_togglerAutoback.isOn) return;
            // Each keystroke cancels the previous delayed check, so only the latest single-digit
            // value can be validated later.
            if (_startCheckShowTips != null) _startCheckShowTips.Stop();
            _inputAutobackTime.text = CorrectInputTime(val);

            // The delayed check captures this val, which is the text before leading zeros were
            // stripped.
            if (val.Length == 1)
            {

                _startCheckShowTips = Task.CreateTask(WaitForShowTis(val));

            }
            if (val.Length >= 2)
            {
                CheckIsValidInput(val);
            }
            // Any edit counts as a change, even when validation clamped the value.
            _isModifyAutobackup = true;
            RefreshApplyButton(true);
        }
        /// <summary>
        /// Flipping the backup switch greys or restores the interval controls and marks the tab
        /// modified.
        /// </summary>
        private void OnToggeleActiveAutobackSystem(bool enable)
        {
            SetAutobackSystemActive(enable);
            _isModifyAutobackup = true;
            RefreshApplyButton(true);
        }

        /// <summary>
        /// Greys the interval labels to 145/255 (about 0.57) and disables the field when the system
        /// is off. It swaps the title's Normal and Disable images and hides the interval text.
        /// </summary>
        private void SetAutobackSystemActive(bool enable)
        {
            float lowColorVal = 145 / 255f;//low = 145
            _txtAutobackTimeTitle.color = enable ? Color.white : new Color(lowColorVal, lowColorVal, lowColorVal);
            _txtAutoback_1.color = enable ? Color.white : new Color(lowColorVal, lowColorVal, lowColorVal);
            _txtAutoback_2.color = enable ? Color.white : new Color(lowColorVal, lowColorVal, lowColorVal);
            _inputAutobackTime.enabled = enable;
            if (enable)
            {
                _txtAutobackInternalTime.color = new Color32(0x7e, 0xCE, 0xF4, 0xff);
                _txtAutobackInternalTime.gameObject.SetActive(true);
            }
            else
            {
                _txtAutobackInternalTime.gameObject.SetActive(false);
            }
            _imgAutobackTimeTitleNor.SetActive(enable);
            _imgAutobackTimeTitleNorDis.SetActive(!enable);
        }

        /// <summary>
        /// Shows the range tip for three seconds. CheckIsValidInput restarts this through _taskTip.
        /// </summary>
        private IEnumerator ShowTips()
        {
            _transTip.gameObject.SetActive(true);
            yield return new WaitForSeconds(3f);
            _transTip.gameObject.SetActive(false);
        }

        /// <summary>
        /// The delayed half of single-digit validation: after one second it clamps and tips if
        /// needed.
        /// </summary>
        private IEnumerator WaitForShowTis(string val)
        {
            yield return new WaitForSeconds(1f);
            CheckIsValidInput(val);
        }

        private void OnPointerEnterAutobackInput(PointerEventData eventData)
        {
            ShowBanAutobackCursor();
        }

        private void OnPointerExitAutobackInput(PointerEventData eventData)
        {
            HideBanAutobackCursor();
        }

        /// <summary>
        /// Recolors only while backup is enabled. The disabled field keeps its grey state.
        /// </summary>
        private void OnPointerDownAutobackInput(PointerEventData data)
        {
            if (!_togglerAutoback.isOn) return;
            _inputAutobackTime.textComponent.color = Color.white;
        }

        void ShowBanAutobackCursor()
        {
        }

        void HideBanAutobackCursor()
        {
        }

        #endregion

        #region 下载设置
        /// <summary>
        /// Re-syncs Apply on selection. The statistics event is logged on both selection and
        /// deselection.
        /// </summary>
        private void OnDownloadSetupValueChanged(bool value)
        {
            if (value)
            {
                RefreshApplyButton(_isModifyDownload);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_DownloadSet]);
        }
        /// <summary>
        /// Shows the spinner, stops any size thread still measuring, then starts the clear thread.
        /// </summary>
        private void OnBtnClearCacheClick()
        {
            // The previous result text is cleared and the button is disabled until a result
            // arrives. The size text is hidden behind the spinner.
            _clearCacheTip.text = string.Empty;
            _btnClearCache.GetComponent<Button>().interactable = false;
            _txtFileCache.gameObject.SetActive(false);
            _waitingCircle.gameObject.SetActive(true);
            _loadingCoroutine = StartCoroutine(Circle());
            if (_threadLoadFileCache != null && _threadLoadFileCache.IsAlive)
            {
                _threadLoadFileCache.Abort();
                _threadLoadFileCache = null;
            }
            // After the abort above this condition holds, so the clear thread starts and the
            // statistics event is logged on every click.
            if (_threadLoadFileCache == null || !_threadLoadFileCache.IsAlive)
            {
                //启动线程 清理缓存
                StartClearCacheThread();
                //统计
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_DownloadSet_ClearCache]);
            }

        }
		/// <summary>
		/// 更改下载路径
		/// </summary>
        private void OnBtnChangeDirClick()
        {
            // The picker result is ignored when empty, which happens when the user cancels. A
            // valid choice only updates the field, and the model changes on apply.
            string newDirectory = FilePickerUtility.OpenBrowseForFolder(string.Empty, MultiLanguageDef.SETTING_DOWNLOAD_DIR_CHOOSE);
            if(!string.IsNullOrEmpty(newDirectory))
            {
                // Paths containing a forbidden sign are rejected with a two-second warning, and
                // the field keeps its old value.
                if(CheckDownloadDir(newDirectory))
                {
                    RefreshDownloadDirText(newDirectory);
                }
                else
                {
                    if (_taskShowDownloadDirWarning != null)
                    {
                        _taskShowDownloadDirWarning.Stop();
                    }
                    // Any running warning task is stopped first so the two-second display
                    // restarts.
                    _taskShowDownloadDirWarning = Task.CreateTask(ShowDownloadWarning());
                }
            }
        }

        /// <summary>
        /// Opens Explorer with the directory selected, but only when the trimmed path exists as a
        /// directory.
        /// </summary>
        private void OnBtnOpenDirClick()
        {
            string path = _downloadDir.text.Trim();
            if (Directory.Exists(path))
            {
                Process.Start("Explorer", "/select," + path);
            }
        }
        /// <summary>
        /// Marks the download tab modified on any text change, including the change made by
        /// RefreshDownloadDirText during OnShowPanel.
        /// </summary>
        private void OnDownloadDirValueChangedClick(string value)
        {
            _isModifyDownload = true;
            RefreshApplyButton(true);
        }

        /// <summary>
        /// 初始化清理缓存提示框，bulid NBox 时 没有 初始化字号
        /// </summary>
        private void InitClearCacheTip ()
        {
            // Clears the tip and aligns it with the size text through the main-thread queue.
            _clearCacheTip.text = string.Empty;
            RefreshClearCacheTipPos();
        }

        #region 计算缓存大小
        /// <summary>
        /// 加载缓存
        /// </summary>
        private void LoadCache()
        {
            // Runs on the size thread. The long directory walk stays off the main thread, and the
            // formatted text is posted back through RefreshClearCacheTipPos.
            long cacheLength = GetFileCache ();
            RefreshFileCacheText(cacheLength);
        }
        /// <summary>
        /// 刷新缓存文件大小
        /// </summary>
        /// <param name="cacheSize"></param>
        private void RefreshClearCacheTipPos(string cacheSize = "")
        {
            // Always queued through Loom because both background threads reach this method. The
            // tip is moved onto the size text's anchored position so the two share one slot.
            Loom.QueueOnMainThread(() =>
            {
                if (_txtFileCache != null)
                {
                    _txtFileCache.text = cacheSize;
                }
                _clearCacheTip.rectTransform.anchoredPosition = _txtFileCache.rectTransform.anchoredPosition;
            });
        }

        /// <summary>
        /// 刷新下载路径显示
        /// </summary>
        /// <param name="url"></param>
        private void RefreshDownloadDirText(string url)
        {
            // A null or empty url leaves the field unchanged. Otherwise a trailing backslash is
            // added when missing, so "D:\\Down" becomes "D:\\Down\\".
            if (!string.IsNullOrEmpty(url))
            {
                if (!url.EndsWith("\\"))
                {
                    url = url + "\\";
                }
                _downloadDir.text = url;
            }
        }

        /// <summary>
        /// 刷新缓存文件大小
        /// </summary>
        /// <param name="cacheLength"></param>
        private void RefreshFileCacheText(long cacheLength)
        {
            // Zero bytes is shown as "(0.00M)" rather than "(0B)".
            if (cacheLength == 0)
            {
                RefreshClearCacheTipPos("(0.00M)");
            }
            else
            {
                // Uses binary units and picks the largest that fits, formatted with N2. For
                // example, 1536 bytes becomes "(1.50K)", 3145728 becomes "(3.00M)", and 500
                // becomes "(500B)".
                long gb = 1024 * 1024 * 1024;
                long mb = 1024 * 1024;
                long kb = 1024;
                string cacheSize = string.Empty;
                if(cacheLength >= gb)
                {
                    cacheSize = string.Format("{0:N2}G", (double)cacheLength / gb);
                }
                else if(cacheLength >= mb)
                {
                    cacheSize = string.Format("{0:N2}M", (double)cacheLength / mb);
                }
                else if(cacheLength >= kb)
                {
                    cacheSize = string.Format("{0:N2}K", (double)cacheLength / kb);
                }
                else
                {
                    cacheSize = string.Format("{0}B", cacheLength);
                }
                RefreshClearCacheTipPos (string.Format("({0})", cacheSize));
            }
        }
        #endregion

        #region 计算并清理下载缓存
        /// <summary>
        /// 获取缓存文件夹 路径
        /// </summary>
        /// <returns></returns>
        private string[] GetFileCachePath()
        {
            // Returns the two roots used both for sizing and for clearing the cache. Either path
            // may be null, which the size and delete methods treat as empty.
            string resourcesCenterDir = ResourcesCenterDataMgr.ResourcesCenterDirectoryPath;
            string recordDownloadDir = ResourcesCenterDataMgr.RecordDownloadDirectoryPath;
            string[] paths = new[] { resourcesCenterDir,recordDownloadDir};
            return paths;
        }

        /// <summary>
        /// 计算 缓存文件大小
        /// </summary>
        /// <returns></returns>
        private long GetFileCache()
        {
            // Adds up both roots. A missing or null root contributes 0.
            long length = 0;
            for (int i = 0; i < fileCachePaths.Length; i++)
            {
                length += GetFileOrDirLength(fileCachePaths[i]);
            }

            return length;
        }

        /// <summary>
        /// 计算文件或者文件夹的大小
        /// 包含子文件 且 可以统计多级子文件夹
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>大小</returns>
        private long GetFileOrDirLength(string path)
        {
            // Returns the file's size for a file, and recursively sums all files in all subfolders
            // for a directory. It returns 0 for null or for a path that does not exist.
            if (path == null) return 0;
            long length = 0;
            if (File.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path);
                length = fileInfo.Length;
            }
            else if (Directory.Exists(path))
            {
                // Counts the files directly in this folder, then recurses into each subfolder.
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                var files = directoryInfo.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    length += files[i].Length;
                }
                var dirs = directoryInfo.GetDirectories();
                for (int i = 0; i < dirs.Length; i++)
                {
                    length += GetFileOrDirLength(dirs[i].FullName);
                }
            }
            return length;
        }
        /// <summary>
        /// 显示缓存清理结果
        /// </summary>
        /// <param name="success"></param>
        private void ShowClearCacheTip(bool success)
        {
            // Success is shown in blue and failure in red. Both outcomes hide the spinner and stop
            // the Circle coroutine.
            if (success == true)
            {
                _clearCacheTip.text = SylaTec.MultiLanguageDef.SETTING_DOWNLOAD_CACHE_SUCCESS;
                _clearCacheTip.color = new Color32(85, 171, 240, 255);
            }
            else
            {
                _clearCacheTip.text = SylaTec.MultiLanguageDef.SETTING_DOWNLOAD_CACHE_FAIL;
                _clearCacheTip.color = Color.red;
            }
            // The spinner may already have been hidden by OnClearCacheSuccess, and hiding it again
            // has no effect.
            _waitingCircle.gameObject.SetActive(false);
            if (_loadingCoroutine != null)
            {
                StopCoroutine(_loadingCoroutine);
                _loadingCoroutine = null;
            }
        }
        /// <summary>
        /// 清理缓存
        /// </summary>
        private void ClearCache()
        {
            // Runs on the clear thread. It deletes the contents of both cache roots, records
            // whether any deletion failed, and posts the outcome to the main thread.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            string[] paths = GetFileCachePath();
            // A single failing root marks the whole clear as failed, but the remaining roots are
            // still attempted.
            bool success = true;
            for (int i = 0; i < paths.Length; i++)
            {
                if (DeleteFileOrDir(paths[i]) == false)
                {
                    if (success)
                    {
                        success = false;
                    }
                }
            }
            sw.Stop();
            // Pads the operation to at least one second so the spinner stays visible. For example,
            // a 300 ms clear sleeps for another 700 ms, while a clear taking over 1000 ms does not
            // sleep.
            if (sw.ElapsedMilliseconds <= 1000)
            {
                System.Threading.Thread.Sleep(1000 - (int)sw.ElapsedMilliseconds);
            }

            // UI updates must run on the main thread, so the result is queued through Loom.
            Loom.QueueOnMainThread(() =>
            {
                if (success)
                {
                    RefreshFileCacheText(0);
                    OnClearCacheSuccess();
                }
                else
                {
                    // After a failure, whatever remains is measured again so the size text stays
                    // accurate, and the failure tip is shown for two seconds.
                    StartLoadCacheThread();
                    _taskClearCacheFail = Task.CreateTask(OnClearCacheFail());
                }
            });

        }
        /// <summary>
        /// 删除文件或文件夹
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns></returns>
        private bool DeleteFileOrDir(string path)
        {
            // A null path counts as success, matching its zero size in GetFileOrDirLength.
            if (path == null)
                return true;

            // A single file is deleted directly. Errors are logged on the main thread and reported
            // as false.
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                    return true;
                }
                catch (Exception e)
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        global::LogHelper.LogError(e, "删除文件报错");
                    });
                    return false;
                }
            }
            else if (Directory.Exists(path))
            {
                // A directory is emptied but not removed: its subfolders are deleted recursively,
                // then its files. The first exception stops the loop, so the remaining entries
                // stay in place.
                try
                {
                    string[] dirs = Directory.GetDirectories(path);
                    string[] files = Directory.GetFiles(path);
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        Directory.Delete(dirs[i], true);
                    }

                    for (int i = 0; i < files.Length; i++)
                    {
                        File.Delete(files[i]);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        global::LogHelper.LogError(e, "删除文件或文件夹报错");
                    });
                    return false;
                }
            }
            else return true;
        }


        /// <summary>
        /// Shows the success tip. The size text was already reset to zero just before this is
        /// called.
        /// </summary>
        private void OnClearCacheSuccess()
        {
            _waitingCircle.gameObject.SetActive(false);
            ShowClearCacheTip(true);
        }

        /// <summary>
        /// Shows the red failure tip, then clears its text after two seconds. OnExit stops this
        /// through _taskClearCacheFail.
        /// </summary>
        private IEnumerator OnClearCacheFail()
        {
            ShowClearCacheTip(false);
            yield return new WaitForSeconds(2f);
            _clearCacheTip.text = string.Empty;
        }

        /// <summary>
        /// 开启计算缓存线程
        /// </summary>
        private void StartLoadCacheThread()
        {
            // A previous size thread is aborted before a new one starts, so only one measurement
            // writes the size text at a time.
            if (_threadLoadFileCache != null)
            {
                _threadLoadFileCache.Abort();
            }
            _threadLoadFileCache = new Thread(LoadCache);
            // As a background thread it does not keep the process alive.
            _threadLoadFileCache.IsBackground = true;
            _threadLoadFileCache.Start();
        }
        private void StartClearCacheThread()
        {
            // A previous clear thread is aborted before a new one starts.
            if (_threadClearCache != null)
            {
                _threadClearCache.Abort();
            }
            _threadClearCache = new Thread(ClearCache);
            _threadClearCache.IsBackground = true;
            _threadClearCache.Start();
        }

        /// <summary>
        /// Returns false when the path contains any of the listed characters. For example,
        /// "D:\\files#1" is rejected, while "D:\\files_1" passes.
        /// </summary>
        private bool CheckDownloadDir(string path)
        {
            string[] forbitSigns = { "!", "@", "#", "$", "%", "^", "&", "*", "=", "{", "}"};
            bool result = true;
            for (int i = 0; i < forbitSigns.Length; i++)
            {
                if (path.Contains(forbitSigns[i]))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Shows the forbidden-character warning for two seconds.
        /// </summary>
        private IEnumerator ShowDownloadWarning()
        {
            _txtDownloadDirWarning.gameObject.SetActive(true);
            yield return new WaitForSeconds(2f);
            _txtDownloadDirWarning.gameObject.SetActive(false);
        }
        #endregion
        #region 加载界面
        /// <summary>
        /// 加载界面
        /// </summary>
        /// <returns></returns>
        private IEnumerator Circle()
        {
            // Rotates the spinner by -4 degrees around z each frame until ShowClearCacheTip stops
            // the coroutine. At 60 frames per second that is 240 degrees per second, clockwise.
            while (true)
            {
                _waitingCircle.Rotate(0, 0, -4);
                yield return null;
            }
        }
        #endregion

        /// <summary>
        /// Any change to the save-theme toggle marks the download tab modified.
        /// </summary>
        private void SaveThemeSceneTogValueChanged(bool value)
        {
            _isModifyDownload = true;
            RefreshApplyButton(true);
        }

        #endregion

        #region 语言设置
        /// <summary>
        /// Re-syncs Apply on selection. The statistics event is logged on both selection and
        /// deselection.
        /// </summary>
        private void OnToggleLanguageSetupValueChanged(bool value)
        {
            if (value)
            {
                RefreshApplyButton(_isModifyLanguage);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[
                StatisticEventType.LogoMenu_GeneralSet_LanguageSet]);
        }


        /// <summary>
        /// Builds one option per LanguageType value that LanguageSetting.LanguageDic names, in enum
        /// order. The option index is cast straight back to the enum elsewhere, so that mapping
        /// holds only when the named values are 0, 1, 2 and so on without gaps.
        /// </summary>
        private void InitLanguageDropDownOptions()
        {
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            // Enum.GetValues returns the values sorted by their underlying numbers, which gives
            // the option order.
            foreach (SylaTec.LanguageType _type in Enum.GetValues(typeof(SylaTec.LanguageType)))
            {
                if (LanguageSetting.LanguageDic.ContainsKey(_type))
                {
                    string languageNameStr = LanguageSetting.LanguageDic[_type];
                    options.Add(new Dropdown.OptionData(languageNameStr));
                }
            }
            _dropdownLanguage.options = options;
        }

        /// <summary>
        /// Any selection, including the one made during OnShowPanel, marks the language tab
        /// modified and logs a statistics event.
        /// </summary>
        private void OnDropdownLanguageValueChanged(int value)
        {
            _isModifyLanguage = true;
            RefreshApplyButton(true);

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[
                StatisticEventType.LogoMenu_GeneralSet_LanguageSet_Select]);
        }
        #endregion

        #region 地区设置
        /// <summary>
        /// Re-syncs Apply with the region tab's pending flag when the tab is selected.
        /// </summary>
        private void OnToggleResourceSetupValueChanged(bool value)
        {
            if (value)
            {
                RefreshApplyButton(_isModifyResource);
            }
        }


        /// <summary>
        /// Same scheme as the language options, using ResourceSetting.ResourceDic and ResourceType.
        /// </summary>
        private void InitResourceDropDownOptions()
        {
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            foreach (ResourceType _type in Enum.GetValues(typeof(ResourceType)))
            {
                if (ResourceSetting.ResourceDic.ContainsKey(_type))
                {
                    string resourceNameStr = ResourceSetting.ResourceDic[_type];
                    options.Add(new Dropdown.OptionData(resourceNameStr));
                }
            }
            _dropdownResource.options = options;
        }

        /// <summary>
        /// Any selection marks the region tab modified.
        /// </summary>
        private void OnDropdownResourceValueChanged(int value)
        {
            _isModifyResource = true;
            RefreshApplyButton(true);
        }
        #endregion

        #region 智能设置
        /// <summary>
        /// When the graphics tab opens with no pending change, the quality panel refreshes its
        /// toggles. Then Apply is synced with the quality flag. The statistics event fires on both
        /// selection and deselection.
        /// </summary>
        private void OnToggleFrameRateValueChanged(bool value)
        {
            if (value)
            {
                // Skipped while a change is pending, so an unapplied selection is not overwritten.
                if (_isModifyQuality == false)
                {
                    _dlgQualitySetup.RefreshToggle();
                }
                RefreshApplyButton(_isModifyQuality);
            }
            // This event uses GetEventId, unlike the dictionary lookups in the other handlers.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002001));
        }

        /// <summary>
        /// Raised by the quality panel. The bChanged argument is ignored and any event marks
        /// quality modified, which then makes Cancel, Close and Apply ask for confirmation.
        /// </summary>
        private void OnQualityValueChanged(bool bChanged)
        {
            _isModifyQuality = true;
            RefreshApplyButton(_isModifyQuality);

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet_FluencySet_Select]);
        }

        /// <summary>
        /// Builds one option per recorder config title in list order, so the saved
        /// recorderResolutionLevel is an index into RecordConfigs. When recording is unavailable,
        /// no options and no listener are set.
        /// </summary>
        private void InitRecorderDropDownOptions()
        {
            if (Recorder.UseRecord)
            {
                List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
                var typeNames = Recorder.Instance.RecordConfigs;
                for (int i = 0, iMax = typeNames.Count; i < iMax; i++)
                {
                    options.Add(new Dropdown.OptionData(typeNames[i].title));
                }
                _dropdownRecorder.options = options;
                _dropdownRecorder.onValueChanged.AddListener(OnDropdownRecorderValueChanged);
            }
        }

        /// <summary>
        /// Marks the recorder tab modified on any selection.
        /// </summary>
        private void OnDropdownRecorderValueChanged(int value)
        {
            _isModifyRecord = true;
            RefreshApplyButton(true);
        }

        /// <summary>
        /// Re-syncs Apply with the intelligent tab's pending flag when the tab is selected.
        /// </summary>
        private void OnToggleIntelligentValueChanged(bool value)
        {
            if (value)
            {
                RefreshApplyButton(_isModifyIntelligent);
            }
        }

        /// <summary>
        /// Marks the intelligent tab modified when its switch changes.
        /// </summary>
        private void OnToggleIntelligentSwitchValueChanged(bool value)
        {
            _isModifyIntelligent = true;
            RefreshApplyButton(true);
        }
        #endregion

        #region 变量声明
        /// <summary>
        /// 常规设置
        /// </summary>
        private Toggle _commonSetup;

        /// <summary>
        /// The four common-tab toggles. They are loaded in OnShowPanel and read in ApplySetting.
        /// </summary>
        private Toggle _togglerTextSTEnableBySelect;
        private Toggle _togglerDefaultOption;
        private Toggle _togglerTextSTEnableByRightMenu;
        private Toggle _toggleBasicOperationShortcut;
        /// <summary>
        /// The per-tab modified flags share one pattern: widget handlers set them, tab selection
        /// reads them to enable Apply, and OnShowPanel and ApplySetting clear them.
        /// </summary>
        private bool _isModifyCommon = false;
        private Text _txtCommonSetup;
        private Text _txtCommonSetupCheck;
        private Text _txtTextTitle;
        private Text _txtTextSelectEnable;
        private Text _txtTextRightEnable;

        /// <summary>
        /// 下载设置
        /// </summary>
        private Transform _waitingCircle;//半透明遮罩
        /// <summary>
        /// Set in OnBtnClearCacheClick and stopped and cleared in ShowClearCacheTip.
        /// </summary>
        private Coroutine _loadingCoroutine;//半透明遮罩旋转协程

        /// <summary>
        /// 自动备份设置
        /// </summary>
        private Toggle _autoBackupSetup;

        private Toggle _togglerAutoback;
        private InputField _inputAutobackTime;
        /// <summary>
        /// Holds the interval as shown to the user, that is, the stored value divided by 60. The
        /// default 3 matches the lower bound of CheckIsValidInput.
        /// </summary>
        private int _saveInterCacheVal = 3;
        private Transform _transTip;
        /// <summary>
        /// _taskTip times the range tip, and _startCheckShowTips times the one-second check for
        /// single-digit input. Both are stopped before being replaced, and again in OnExit.
        /// </summary>
        private Task _taskTip;
        private Task _startCheckShowTips;
        private bool _isModifyAutobackup = false;

        private Text _txtAutobackTimeTitle;
        private GameObject _imgAutobackTimeTitleNor;
        private GameObject _imgAutobackTimeTitleNorDis;
        private Text _txtAutobackFileCount;
        private Text _txtAutoback_1;
        private Text _txtAutoback_2;
        private Text _txtAutobackInternalTime;
        private Text _txtAutobackup;
        private Text _txtAutobackupCheck;
        private Text _txtAutobackupEnableTitle;
        private Text _txtAutobackupEnable;
        private Text _txtAutobackupTimeTitle;
        private Text _txtAutobackupTip;
        /// <summary>
        ///下载设置 
        /// </summary>
        private Toggle _saveThemeSceneTog;
        private Toggle _downloadSetup;
        private InputField _downloadDir;
        private Text _txtDownloadDirWarning;
        private Task _taskShowDownloadDirWarning;
        private Button _btnOpenDir;
        private Button _btnChangeDir;
        private Text _txtFileCache;
        private Text _clearCacheTip;
        private Button _btnClearCache;
        /// <summary>
        /// Filled once in OnEnter and read by the size thread.
        /// </summary>
        private string[] fileCachePaths = null;
        /// <summary>
        /// One thread measures and one clears. Both are replaced on restart and aborted in OnExit.
        /// </summary>
        private Thread _threadLoadFileCache;
        private Thread _threadClearCache;
        private Task _taskClearCacheFail;
        private bool _isModifyDownload = false;

        private Text _txtDownload;
        private Text _txtDownloadCheck;
        private Text _txtDownloadTitle;
        private Text _txtDownloadDirTip;
        private Text _txtBtnOpenDir;
        private Text _txtBtnChangeDir;
        private Text _txtCahceTitle;
        private Text _txtBtnClearCache;
        /// <summary>
        /// 语言设置
        /// </summary>
        private Toggle _languageSetup;
        private Dropdown _dropdownLanguage;
        private bool _isModifyLanguage = false;

        private Text _txtLanguage;
        private Text _txtLanguageCheck;
        private Text _txtLanguageTitle;
        private Text _txtLanguageChoose;
        /// <summary>
        /// 地区设置
        /// </summary>
        private Toggle _resourceSetup;
        private Dropdown _dropdownResource;
        private bool _isModifyResource = false;

        private Text _txtResource;
        private Text _txtResourceCheck;
        private Text _txtResourceTitle;
        private Text _txtResourceChoose;
        /// <summary>
        /// 智能设置
        /// </summary>
        private Toggle _graphicsToggle;//帧数设置
        private UIDlgQualitySetting _dlgQualitySetup;
        /// <summary>
        /// Set by OnQualityValueChanged. It is the only flag that makes Cancel, Close and Apply ask
        /// for confirmation.
        /// </summary>
        private bool _isModifyQuality = false;
        private Toggle _recorderSetup;
        private Dropdown _dropdownRecorder;
        private bool _isModifyRecord = false;
        private Toggle _intelligentSetup;//智能助手
        private Toggle _toggleIntelligentSwitch;
        private bool _isModifyIntelligent = false;


        private Text _txtIntelligentSetup ;
        private Text _txtIntelligentSetupChect;
        private Text _txtIntelligentServiceTitle;  
        private Text _txtIntelligentSwitch;


        private const float width_Title = 16f;
        #endregion

        /// <summary>
        /// Hides its own GameObject when passed true and shows it when passed false, which lets a
        /// toggle's onValueChanged hide the tab's "Normal" graphic while the tab is selected.
        /// </summary>
        private class DeactiveSelf : MonoBehaviour
        {
            public void SetDeactive(bool deactive) { gameObject.SetActive(!deactive); }
        }
        //IModal interface member function
        #region IModal 回调函数
        public void RegisterModal()
        {
            // Adds this dialog to ModalProxy. OnEnter calls this last, and UnregisterModal in
            // OnExit removes it.
            ModalProxy.Instance.RegisterModal(this);
        }
        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion
    }
}
