/*
 * Builds the application's drop-down settings menu when the dialog is entered, wiring each button
 * to an action that usually records a statistic event, opens another dialog or starts a file
 * operation, and then closes the menu. OnEnter finds the buttons and labels and caches their
 * normal colors and sprites. RefreshSaveButtonState later swaps in those cached values or grey
 * disabled ones, depending on whether a current file exists. A recent-files panel is opened beside
 * the menu and linked to it, so closing either one closes both through OnClose. A file-switch
 * subscription, added in OnEnter and removed in OnExit, keeps the save buttons in step with the
 * current file. Keyboard listening is registered only while the dialog has focus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using PriviZo.Update;
using PriviZo.InputEvent;
using GalroRo;
using System.IO;
using ND3DPPTCommon;
using PriviZo.Clipboard;
using SylaTec;
using PriviZo.Statistic;

namespace EltaTix
{
   [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlg3dpptsetting.ab")]
   public class Dlg3DPPTSetting : DlgModelBase
   {
        /// <summary>
        /// 新建按钮
        /// </summary>
        private Button btnNewFile;
        /// <summary>
        /// 新建按钮置灰
        /// </summary>
        private Button btnNewFileEnable;
        /// <summary>
        /// 保存按钮
        /// </summary>
        private Button btnSave;
        /// <summary>
        /// 保存其他按钮
        /// </summary>
        private Button btnSaveOther;

        private Button _btnSaveVideo;

        private Text _txtSaveVideo;
        private Color _colorSaveVideo;
        private Sprite _spriteSaveVideo;
        private Sprite _spriteDisableSaveVideo;
        private Image _imageSaveVideo;

        private Image imageSave;
        private Image imageSaveOther;

        private DlgRecentlyFile dlgRecentlyFile = null;

        private Image _bgUpdateTip;

        private Text txtNewFile;
        private Text txtOpenFile;
        private Text txtPublicSetup;
        private Text txtBackup;
        private Text txtCheckUpdate;
        private Text txtUpdateLog;
        private Text txtAboutUs;
        private Text txtContractUs;
        private Text txtLogViewer;
        private Text txtSave;
        private Text txtSaveOther;
       
        private Color colorTxtSave;
        private Sprite spriteSave;
        private Sprite spriteSaveDisable;

        private Color colorSaveOther;
        private Sprite spriteSaveOther;
        private Sprite spriteSaveOtherDisable;

        private Transform transBtnClipboardViewer;

        /// <summary>
        /// Labels whose preferred widths set the menu width in RefreshItemWidth; only labels added
        /// here are measured.
        /// </summary>
        private List<Text> _txts = new List<Text>();

        /// <summary>
        /// Called when [enter].
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            // Enables the base class's auto-close handling; the per-click decision is made in the
            // AutoCloseSelf override below.
            IsAutoClose = true;

            // 新建按钮
            btnNewFile = transform.FindDeepChildComponent<Button>("BtnNewFile");
            btnNewFileEnable = transform.FindDeepChildComponent<Button>("BtnNewFileEnable");

            btnNewFile.onClick.AddListener(OnBtnNewFileClick);

            txtNewFile = transform.FindDeepChildComponent<Text>("BtnNewFile/Text");
            _txts.Add(txtNewFile);

            Transform contrainer = transform.FindDeepChildComponent<Transform>("container");

            // Counts loaded files plus files still being opened, so a file in the middle of
            // opening already uses up a slot; for example 2 loaded and 1 opening gives 3, which
            // hides the new-file button and shows the disabled one.
            var fileCount = GalroRo.FileManager.Instance.FileCount + FileOpeningCache.Instance.GetOpeningFileCount();
            var canCreateFile = fileCount < 3;

            btnNewFile.gameObject.SetActive(canCreateFile);
            btnNewFileEnable.gameObject.SetActive(!canCreateFile);
            // The disabled copy only shows that the limit is reached and must never react to
            // clicks.
            btnNewFileEnable.interactable = false;

            // 打开文件按钮
            Button btnOpenFile = transform.FindDeepChildComponent<Button>("BtnOpenFile");
            btnOpenFile.onClick.AddListener(OnBtnOpenFileClick);
            txtOpenFile = transform.FindDeepChildComponent<Text>("BtnOpenFile/Text");
            _txts.Add(txtOpenFile);

            // 保存文件按钮
            btnSave = transform.FindDeepChildComponent<Button>("BtnSave");
            btnSave.onClick.AddListener(OnBtnSaveClick);
            // The original sprite and label color are cached so RefreshSaveButtonState can restore
            // them after showing the grey disabled look.
            imageSave = btnSave.transform.Find("Image").GetComponent<Image>();
            spriteSave = imageSave.sprite;
            txtSave = transform.FindDeepChildComponent<Text>("BtnSave/Text");
            colorTxtSave = txtSave.color;
            _txts.Add(txtSave);

            // 保存其他文件按钮
            btnSaveOther = transform.FindDeepChildComponent<Button>("BtnSaveOther");
            btnSaveOther.onClick.AddListener(OnBtnSaveOtherClick);
            imageSaveOther = btnSaveOther.transform.Find("Image").GetComponent<Image>();
            spriteSaveOther = imageSaveOther.sprite;
            txtSaveOther = transform.FindDeepChildComponent<Text>("BtnSaveOther/Text");
            colorSaveOther = txtSaveOther.color;
            _txts.Add(txtSaveOther);

            _btnSaveVideo = transform.Find("container/BtnSaveVideo").GetComponent<Button>();
            if (_btnSaveVideo != null)
            {
                // The export button is shown only when the video recorder is available, and only
                // then gets a ShowExportSetting component whose exit click closes this menu.
                var bActive = VideoRecorderHelper.CheckVideoRecorderActive();
                _btnSaveVideo.gameObject.SetActive(bActive);

                if (bActive)
                {
                    var showExportSetting = _btnSaveVideo.gameObject.AddComponent<ShowExportSetting>();
                    showExportSetting.EnterName = this.GetType().Name;
                    showExportSetting.OnClickExit += OnClose;
                }
            }

            // The normal color and sprite of the export button are cached here for EnableSaveVideo
            // to restore.
            _txtSaveVideo = transform.Find("container/BtnSaveVideo/Text").GetComponent<Text>();
            if (_txtSaveVideo != null) {
                _colorSaveVideo = _txtSaveVideo.color;
            }

            _imageSaveVideo = transform.Find("container/BtnSaveVideo/Image").GetComponent<Image>();
            if (_imageSaveVideo != null) {
                _spriteSaveVideo = _imageSaveVideo.sprite;
            }

            // 公共设置按钮
            var btnPublicSetup = transform.FindDeepChildComponent<Button>("BtnPublicSetup");
            btnPublicSetup.onClick.AddListener(OnPublicSetup);
            txtPublicSetup = transform.FindDeepChildComponent<Text>("BtnPublicSetup/Text");
            _txts.Add(txtPublicSetup);

            // 备份按钮
            var btnBackup = transform.FindDeepChildComponent<Button>("BtnBackup");
            btnBackup.onClick.AddListener(OnBackup);
            txtBackup = transform.FindDeepChildComponent<Text>("BtnBackup/Text");
            _txts.Add(txtBackup);

            //检查升级按钮
            var btnCheckUpdate = transform.FindDeepChildComponent<Button>("BtnCheckUpdate");
            btnCheckUpdate.onClick.AddListener(OnCheckUpdate);
            txtCheckUpdate = transform.FindDeepChildComponent<Text>("BtnCheckUpdate/Text");
            _txts.Add(txtCheckUpdate);

            _bgUpdateTip = transform.FindDeepChildComponent<Image>("BtnCheckUpdate/UpdateTip");
           
            // The update-tip badge starts in the state stored by AppManager; showHideUpdateTip
            // writes any change back.
            var bShowTip = AppManager.GetSettingShowTip();
            showHideUpdateTip(bShowTip);

            //升级日志
            var btnUpdateLog = transform.FindDeepChildComponent<Button>("BtnUpdateLog");
            btnUpdateLog.onClick.AddListener(OnUpdateLog);
            txtUpdateLog = transform.FindDeepChildComponent<Text>("BtnUpdateLog/Text");
            _txts.Add(txtUpdateLog);

            // 关于我们
            var btnAboutUs = transform.FindDeepChildComponent<Button>("BtnAboutUs");
            btnAboutUs.onClick.AddListener(OnAboutUs);
            txtAboutUs = transform.FindDeepChildComponent<Text>("BtnAboutUs/Text");
            _txts.Add(txtAboutUs);

            // 联系我们
            var btnContractUs = transform.FindDeepChildComponent<Button>("BtnContractUs");
            btnContractUs.onClick.AddListener(OnContractUs);
            // This label is not added to _txts, so it never affects the measured menu width.
            txtContractUs = transform.FindDeepChildComponent<Text>("BtnContractUs/Text");


            // LogView
            var btnLogViewer = transform.FindDeepChildComponent<Button>("BtnLogViewer");
            btnLogViewer.onClick.AddListener(OnBtnLogViewerClick);
            txtLogViewer = transform.FindDeepChildComponent<Text>("BtnLogViewer/Text");
            _txts.Add(txtLogViewer);

            // ClipboardViewer
            transBtnClipboardViewer = transform.Find($"container/BtnClipboardViewer");
            var btnClipboardViewer = transBtnClipboardViewer.GetComponent<Button>();
            btnClipboardViewer.onClick.AddListener(OnBtnClipboardViewerClick);
            transBtnClipboardViewer.gameObject.SetActive(false);

            // Runs after all measured labels have been collected, so every one of them is included
            // in the width.
            RefreshItemWidth();

            if (!LogViewerHelper.CheckLogViewerExist())
            {
                btnLogViewer.gameObject.SetActive(false);
            }
            btnContractUs.gameObject.SetActive(false);
            txtContractUs.gameObject.SetActive(false);
            btnLogViewer.gameObject.SetActive(false);

            // In simple-player mode the open, save and save-as entries are removed from the menu.
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
            {
                btnOpenFile?.gameObject.SetActive(false);
                btnSave?.gameObject.SetActive(false);
                btnSaveOther?.gameObject.SetActive(false);
            }

            // Sets the save, save-as and export buttons for the file that is current when the menu
            // opens; the handler added next repeats this whenever the current file changes.
            RefreshSaveButtonState();

            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;

            // Passes the menu container so the recent-files panel can position itself relative to
            // it; a missing container passes null.
            InitRecentlyFile(btnOpenFile?.gameObject, contrainer);
        }

        /// <summary>
        /// Reuses an already open recent-files dialog or opens a new one, then links its close
        /// action to this menu so that closing the panel also closes the settings menu.
        /// </summary>
        private void InitRecentlyFile(GameObject mouseGObject,Transform rectTF)
        {
            dlgRecentlyFile = UIManager.Instance.GetExistDlg<DlgRecentlyFile>();
            if (dlgRecentlyFile == null)
            {
                dlgRecentlyFile = UIManager.Instance.Open<DlgRecentlyFile>();
            }

            dlgRecentlyFile.RecentlyOnCloseAction += RecentlyOnCloseAction;

            RectTransform dlgSettingRectTransform = rectTF?.GetComponent<RectTransform>();
            dlgRecentlyFile.Init(dlgSettingRectTransform);
        }

        private void RecentlyOnCloseAction()
        {
            OnClose();
        }

        /// <summary>
        /// Removes the file-switch handler so that a closed menu no longer refreshes its buttons;
        /// the recent-files link is removed separately in OnClose.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            GalroRo.FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
        }
        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Closes the menu when a click has no target or lands outside it. A click inside the
        /// recent-files panel or its right-click menu still counts as inside. For example, a click
        /// on a recent-files row is not a child of this dialog, so bNeedClose becomes true, but it
        /// is a child of _showPanel, so bNeedClose becomes false and the menu stays open.
        /// </summary>
        protected override void AutoCloseSelf(MouseManager.ResonseInfo eventinfo)
        {
            bool bNeedClose = false;
            if (eventinfo.objTarget == null)
            {
                bNeedClose = true;
            }
            else
            {
                bNeedClose = !eventinfo.objTarget.transform.IsChildOf(this.transform);
                if(bNeedClose)
                {
                    if(dlgRecentlyFile != null)
                    {
                        bNeedClose = !eventinfo.objTarget.transform.IsChildOf(dlgRecentlyFile._showPanel.transform);
                        if (dlgRecentlyFile.dlgRecenetlyFileRightButton != null)
                        {
                            // The non-short-circuit & keeps a false result from the panel check:
                            // the menu closes only if the click is outside both the panel and its
                            // right-click menu.
                            bNeedClose = !eventinfo.objTarget.transform.IsChildOf(dlgRecentlyFile.dlgRecenetlyFileRightButton.transform) & bNeedClose;
                        }
                    }                    
                }
            }

            if (bNeedClose)
            {
                OnClose();
            }
        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            RefreshSaveButtonState();
        }

        /// <summary>
        /// The visibility is saved to AppManager only when the badge image exists; otherwise the
        /// call only logs.
        /// </summary>
        public void showHideUpdateTip(bool bShow)
        {
            LogHelper.Log("Dlg3DPPT showHideUpdateTip");
            if (_bgUpdateTip != null)
            {
                _bgUpdateTip.gameObject.SetActive(bShow);
                AppManager.SetSettingShowTip(bShow);
            }
        }

        /// <summary>
        /// With a current file, the cached normal colors and sprites are restored, and video export
        /// is enabled only when the file has at least one page. Without a file, the buttons turn
        /// grey (0.76) and show disabled icons, which are loaded from the dialog's asset bundle
        /// once and then kept in fields for later calls.
        /// </summary>
        private void RefreshSaveButtonState()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                btnSave.interactable = true;
                txtSave.color = colorTxtSave;
                imageSave.sprite = spriteSave;

                btnSaveOther.interactable = true;
                txtSaveOther.color = colorSaveOther;
                imageSaveOther.sprite = spriteSaveOther;

                // A file with zero pages has nothing to export, so only the export button stays
                // disabled while save and save-as remain usable.
                if (FileManager.Instance.CurrentFile.PageCount == 0)
                {
                    DisableSaveVideo();
                }
                else
                {
                    EnableSaveVideo();
                }
            }
            else
            {
                btnSave.interactable = false;
                txtSave.color = new Color(0.76f, 0.76f, 0.76f);
                if (spriteSaveDisable == null)
                {
                    spriteSaveDisable = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlg3dpptsetting.ab"), "icon_save_disable");
                }
                imageSave.sprite = spriteSaveDisable;

                btnSaveOther.interactable = false;
                txtSaveOther.color = new Color(0.76f, 0.76f, 0.76f);
                imageSaveOther.sprite = spriteSaveOther;
                if (spriteSaveOtherDisable == null)
                {
                    spriteSaveOtherDisable = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlg3dpptsetting.ab"), "icon_save_other_disable");
                }
                imageSaveOther.sprite = spriteSaveOtherDisable;

                DisableSaveVideo();
            }
        }

        /// <summary>
        /// Greys out the export button and loads its disabled icon from the asset bundle on first
        /// use.
        /// </summary>
        private void DisableSaveVideo() {
            _btnSaveVideo.interactable = false;
            _txtSaveVideo.color = new Color(0.76f, 0.76f, 0.76f);
            if (_spriteDisableSaveVideo == null) {
                _spriteDisableSaveVideo = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlg3dpptsetting.ab"), "icon_export_disable");
            }
            _imageSaveVideo.sprite = _spriteDisableSaveVideo;
        }

        /// <summary>
        /// Restores the color and sprite cached in OnEnter, so OnEnter must run first.
        /// </summary>
        private void EnableSaveVideo() {
            _btnSaveVideo.interactable = true;
            _txtSaveVideo.color = _colorSaveVideo;
            _imageSaveVideo.sprite = _spriteSaveVideo;
        }

        #region 按钮事件

        private void OnBtnNewFileClick()
        {
            // The limit check here counts only FileCount and not files still opening; the
            // statistic event is recorded and the menu closes even when no file is created.
            if (FileManager.Instance.FileCount < 3)
            {
                // The flag is raised only around Create and cleared right after the statistic
                // call.
                StatisticEventImpl.Instance.isCreateFile = true;
                FileManager.Instance.Create(true);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.LogoMenu_NewFile));
            StatisticEventImpl.Instance.isCreateFile = false;
            OnClose();
        }

        private void OnBtnOpenFileClick()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_OpenFile]);
            // The path returned by the picker, filtered to presentation file types, goes straight
            // to OpenFile.Open.
            var result = FilePickerUtility.OpenFilePicker((FileExtendHelper.Instance.GetPPTFileFilter()), "", "选择文件");
            OpenFile.Open(result);
            OnClose();
        }

        private void OnBtnSaveClick()
        {
            // The menu is closed first and the save runs as a separate task through the DoSave
            // coroutine.
            OnClose();
            Task.CreateTask(DoSave(), true);
        }

        System.Collections.IEnumerator DoSave()
        {
            // Waits one frame, so the save check runs on a later frame after the close call has
            // returned.
            yield return null;

            if (FileManager.Instance.CurrentFile != null)
            {
                // Saves when the file has unsaved changes, is listed in PPTFileRecord, or has
                // never been given a path. A clean file with a path that is not in the record is
                // skipped, and then no statistic is recorded either.
                if ((FileManager.Instance.GetFileIsDirty(FileManager.Instance.CurrentFile) || PPTFileRecord.Instance.Contains(FileManager.Instance.CurrentFile)) || string.IsNullOrEmpty(FileManager.Instance.CurrentFile.FilePath))
                {
                    SaveFile.Save(FileManager.Instance.CurrentFile, null, null);
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.LogoMenu_SaveFile));
                }
            }
        }

        private void OnBtnSaveOtherClick()
        {
            // Save-as is started before the menu closes; the current file is passed as it is, even
            // if it is null.
            SaveFile.SaveAs(FileManager.Instance.CurrentFile);
            OnClose();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.LogoMenu_SaveAsFile));
        }

        private void OnPublicSetup()
        {
            UIManager.Instance.Open<DlgPublicSetup>();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_GeneralSet]);
            OnClose();
        }



        /// <summary>
        /// Reuses an open backup dialog or opens a new one, then initialises it with an empty
        /// string before closing the menu.
        /// </summary>
        private void OnBackup()
        {
            DlgAutoBackup dlgAutoBackup = UIManager.Instance.GetExistDlg<DlgAutoBackup>();
            if (dlgAutoBackup == null)
            {
                dlgAutoBackup = UIManager.Instance.Open<DlgAutoBackup>();
            }
            dlgAutoBackup.Init("");

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Open]);
            OnClose();
        }

        private void OnCheckUpdate()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.CheckUpdate]);
            // A failed update check is only logged. The tip is still hidden and saved as hidden,
            // the periodic check timer is stopped, and the menu closes.
            try
            {
                UpdateManager.Instance.CheckUpdate(false);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
            showHideUpdateTip(false);
            AppManager.stopCheckUpdateTimer();
            OnClose();
        }

        private void OnUpdateLog()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_UpdateLog]);
            // Errors from showing the update log are logged, and the menu closes either way.
            try
            {
                UpdateManager.Instance.ShowLogUI();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
            OnClose();
        }

        private void OnAboutUs()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_AboutUs]);
            UIManager.Instance.Open<DlgAboutUs>();
            OnClose();
        }

        /// <summary>
        /// Unlike the other entries, this one records no statistic event.
        /// </summary>
        private void OnContractUs()
        {
            UIManager.Instance.Open<DlgContractUs>();
            OnClose();
        }

        /// <summary>
        /// Only records the statistic event and closes the menu; it opens no viewer.
        /// </summary>
        private void OnBtnLogViewerClick() {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_PerformanceCheck]);
            OnClose();
        }

        /// <summary>
        /// Joins the clipboard format names with commas and shows them in a toast; for formats A
        /// and B the text is "A,B". A null or empty list shows the no-data toast instead.
        /// </summary>
        private void OnBtnClipboardViewerClick() {
            var formats = ClipboardManager.Instance.GetClipboardFormats();
            if (formats != null && formats.Count > 0)
            {
                string formatStr = string.Empty;
                for (int i = 0; i < formats.Count; i++)
                {
                    if (string.IsNullOrEmpty(formatStr))
                    {
                        formatStr = formats[i].ToString();
                    }
                    else
                    {
                        formatStr = $"{formatStr},{formats[i]}";
                    }
                }
                DlgToast.ShowToast(string.Format("粘贴板数据类型:{0}", formatStr));
            }
            else
            {
                DlgToast.ShowToast("暂无粘贴板数据类型");
            }
        }

        /// <summary>
        /// 调整item的宽度（以最长的字数作为宽度）
        /// </summary>
        private void RefreshItemWidth()
        {
            // Sets the container width to the widest label plus 70 scaled by the screen ratio,
            // keeping its current height; for example, a widest label of 120 with a ratio of 1.5
            // gives 120 + 105 = 225.
            if (_txts != null && _txts.Count > 0)
            {
                var width = 0f;
                foreach (var txt in _txts)
                {
                    width = txt.preferredWidth > width ? txt.preferredWidth : width;
                }
               
                width += (70 * ScreenResolutionHelper.ScaleRatio);
                var _rt = transform.Find($"container").GetComponent<RectTransform>();
                if (_rt != null) {
                    _rt.sizeDelta = new Vector2(width, _rt.rect.height);
                }
            }
        }

        #endregion

        /// <summary>
        /// Only these labels are set from MultiLanguageDef here; the new-file, open-file and
        /// log-viewer labels keep their current text.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            txtPublicSetup.text = MultiLanguageDef.OptionBar_CommonSettings;
            txtBackup.text = MultiLanguageDef.TitleBar_RestoreBackup;
            txtCheckUpdate.text = MultiLanguageDef.TitleBar_CheckUpdate;
            txtUpdateLog.text = MultiLanguageDef.TitleBar_UpdateLog;
            txtAboutUs.text = MultiLanguageDef.TitleBar_About;
            txtContractUs.text = MultiLanguageDef.TitleBar_ContractUs;
            txtSave.text = MultiLanguageDef.TitleBar_Save;
            txtSaveOther.text = MultiLanguageDef.TitleBar_SaveOther;
        }


        /// <summary>
        /// Called when [close].
        /// </summary>
        private void OnClose()
        {
            // The close action is removed before the panel is closed, so if closing the panel
            // raises that action, OnClose does not run again for it. The field is set to null so a
            // second OnClose skips the panel and only closes this menu.
            if (dlgRecentlyFile != null)
            {
                dlgRecentlyFile.RecentlyOnCloseAction -= RecentlyOnCloseAction;
                UIManager.Instance.Close(dlgRecentlyFile);
                dlgRecentlyFile = null;
            }
            UIManager.Instance.Close(this);
        }

        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                // Reacts only to exactly three keys held together: left Ctrl, left Alt and M. The
                // right-hand modifier keys do not count.
                if (eventinfo.keys.Count == 3)
                {
                    if (eventinfo.keys.Contains(KeyCode.LeftControl) && eventinfo.keys.Contains(KeyCode.LeftAlt) && eventinfo.keys.Contains(KeyCode.M))
                    {
                        transBtnClipboardViewer.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Keyboard events reach this menu only while it has focus; LostFocus removes the target
        /// again.
        /// </summary>
        public override void GotFocus()
        {
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(this.gameObject, new Action<ShortcutKeysResonseinfo>(OnKeyboardEventListener));
        }

        public override void LostFocus()
        {
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(this.gameObject);
        }
    }
}
