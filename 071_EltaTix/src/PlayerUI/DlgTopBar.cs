/*
 * Provides the application's own title bar. Its buttons minimise, maximise, restore or close the
 * window through WindowController, and its text shows the current file name. The bar is shown when
 * the state machine enters Play and hidden on other transitions. In Edit it is revealed when the
 * mouse reaches the top edge and hidden when the pointer leaves it. Closing records a usage-time
 * statistic and, in NORMALPLAY mode, batch-saves dirty files first. The process is then killed,
 * either at once or from the save-completion handler.
 */
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace EltaTix.PlayerUI
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtopbar.ab")]
    internal class DlgTopBar : DlgBase
    {
        /// <summary>
        /// The "Titlebar" child, which ShowTopBar toggles and which is also handed to
        /// WindowController and the pointer-exit listener.
        /// </summary>
        private Transform _titleBarTran;
        private Button _btnMinimize;
        private Button _btnMaxmize;
        private Button _btnWindowmize;
        private Button _btnCloseApp;
        private Text _txtTitle;

        protected override void OnEnter()
        {
            base.OnEnter();

            _titleBarTran = transform.Find("Titlebar");

            _btnMinimize = _titleBarTran.Find("TitleRightBtnPanel/BtnMinimize").GetComponent<Button>();
            _btnMinimize.onClick.AddListener(OnBtnMinimizeClick);

            _btnMaxmize = _titleBarTran.Find("TitleRightBtnPanel/BtnMaxmize").GetComponent<Button>();
            _btnMaxmize.onClick.AddListener(OnBtnMaxmizeClick);

            _btnWindowmize = _titleBarTran.Find("TitleRightBtnPanel/BtnWindowmize").GetComponent<Button>();
            // The restore button starts hidden; OnWindowModeChangeNotify swaps it with the
            // maximise button as the window style changes.
            _btnWindowmize.gameObject.SetActive(false);
            _btnWindowmize.onClick.AddListener(OnBtnWindowmizeClick);

            _btnCloseApp = _titleBarTran.Find("TitleRightBtnPanel/BtnCloseApp").GetComponent<Button>();
            _btnCloseApp.onClick.AddListener(OnBtnCloseAppClick);

            _txtTitle = _titleBarTran.Find("TitleText").GetComponent<Text>();

            WindowController.Instance.AddNCHitTest(_titleBarTran.gameObject);
            WindowController.Instance.RegisterWndStyleChangedEvent(OnWindowModeChangeNotify);

            // Shows the name of a file that was already open before this dialog entered.
            if (FileManager.Instance.CurrentFile != null)
            {
                SetTitleTip(FileManager.Instance.CurrentFile.FilePath);
            }

            PointerExitEventListener.Get(_titleBarTran.gameObject).AddListener(OnPointerExitTopBar);

            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;
            FileManager.Instance.OnFileOpenStart += OnFileOpenStart;

            FileManager.Instance.OnFileCloseCompeleted += OnFileCloseCompeleted;

            PlayControl.Instance.OnReplayPPTEvent += OnReplayPPT;
        }

        protected override void OnExit()
        {
            base.OnExit();

            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
            FileManager.Instance.OnFileOpenStart -= OnFileOpenStart;

            FileManager.Instance.OnFileCloseCompeleted -= OnFileCloseCompeleted;

            PlayControl.Instance.OnReplayPPTEvent -= OnReplayPPT;
        }

        private void Update()
        {
            // Checked every frame. Input.mousePosition.y counts from the bottom, so with
            // Screen.height 1080 a mouse y of 1076 gives 4 and shows the bar. The hover statistic
            // is sent on every such frame.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                if (Screen.height - Input.mousePosition.y <= 5)
                {
                    ShowTopBar(true);
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Player_MainTitlePanel_Hover]);
                }
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();

            // Hover tips are attached here rather than in OnEnter, so they follow the language
            // setting.
            MouseHoverTip.AddMouseHoverTip(_btnMinimize.gameObject, MultiLanguageDef.TIP_BtnMinimize, TextAnchor.MiddleRight, true);
            MouseHoverTip.AddMouseHoverTip(_btnMaxmize.gameObject, MultiLanguageDef.TIP_BtnMaxmize, TextAnchor.MiddleRight, true);
            MouseHoverTip.AddMouseHoverTip(_btnWindowmize.gameObject, MultiLanguageDef.TIP_BtnWindowmize, TextAnchor.MiddleRight, true);
            MouseHoverTip.AddMouseHoverTip(_btnCloseApp.gameObject, MultiLanguageDef.TIP_BtnCloseApp, TextAnchor.MiddleRight, true);
        }

        private void OnBtnWindowmizeClick()
        {
            WindowController.Instance.ShowWnd(WStyle.NORMAL);
        }

        private void OnBtnMaxmizeClick()
        {
            WindowController.Instance.ShowWnd(WStyle.MAXSIZE);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_MaxWindow]);
        }

        private void OnBtnMinimizeClick()
        {
            WindowController.Instance.ShowWnd(WStyle.MINISIZE);
            // Stores when the minimise began, in seconds since startup, on the statistics object.
            StatisticEventImpl.Instance.MinmizeSoftWareStartTime = Time.realtimeSinceStartup; //统计最小化开始时间

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_MinWindow]);
        }

        private void OnBtnCloseAppClick()
        {
            try
            {
                //统计程序使用时间: 总时间 = 当前时间-启动时间-最小化期间的时间
                var tmp_endSoftWareTime = Time.realtimeSinceStartup;
                // Usage time in seconds, excluding minimised time. Example: end 3600, start 10,
                // minimised 600 gives 2990.
                var tmp_UseTime = tmp_endSoftWareTime - StatisticEventImpl.Instance.StartSoftWareTime - StatisticEventImpl.Instance.MinmizeSoftWareDuration;
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Close], new Dictionary<string, string>
                {
                         {"SoftwareUseTime", tmp_UseTime.ToString()},
                });
            }
            catch (Exception e)
            {
                // A statistics failure is only logged and does not stop the close sequence.
                Debug.Log($"## Uni Output ## cls:DlgMain func:OnBtnCloseAppClick Exceptioninfo:{e}");
            }

            // True means the app can quit right away. It turns false only when NORMALPLAY mode has
            // dirty files; quitting is then left to SaveFile_BatchSaveCompeleted.
            var bSave = true;

            if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
            {
                if (FileManager.Instance.FileCount > 0)
                {
                    List<PriviZo.PPTFile.FileInstance> dirtyFiles = new List<PriviZo.PPTFile.FileInstance>();
                    // Gathers every file FileManager reports as dirty, so a single batch save
                    // covers them all.
                    for (var i = 0; i < FileManager.Instance.FileCount; i++)
                    {
                        var file = FileManager.Instance.GetFile(i);
                        if (FileManager.Instance.GetFileIsDirty(file))
                            dirtyFiles.Add(file);
                    }

                    if (dirtyFiles.Count > 0)
                    {
                        bSave = false;
                        // Subscribes before starting the save so the completion is caught even if
                        // BatchSave raises it before returning.
                        SaveFile.BatchSaveCompeleted += SaveFile_BatchSaveCompeleted;
                        SaveFile.BatchSave(dirtyFiles);
                    }
                }
            }

            if (bSave)
            {
                // In the editor, nothing is released and the process is not killed.
                if (!Application.isEditor)
                {
                    AppManager.Instance.Release();
                    KillMainProcess();
                }
            }
        }

        private void OnWindowModeChangeNotify(WStyle ws)
        {
            // Maximised, or a style with the value 0x2711, shows restore instead of maximise.
            // Styles other than these and NORMAL leave both buttons as they are.
            if (ws == WStyle.MAXSIZE || (int)ws == 0x2711)
            {
                _btnMaxmize.gameObject.SetActive(false);
                _btnWindowmize.gameObject.SetActive(true);
            }
            else if (ws == WStyle.NORMAL)
            {
                _btnMaxmize.gameObject.SetActive(true);
                _btnWindowmize.gameObject.SetActive(false);
            }
        }

        private void OnBtnLogPanelClick()
        {
            UIManager.Instance.Open<Dlg3DPPTSetting>();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu]);
        }

        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Play shows the bar; every other state hides it.
            ShowTopBar(e.CurState == FSMStateEnum.Play);
        }

        private void OnPointerExitTopBar(PointerEventData data)
        {
            // In Edit, leaving the bar hides it and closes any open Dlg3DPPTSetting.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                ShowTopBar(false);
                UIManager.Instance.Close<Dlg3DPPTSetting>();
            }
        }

        private void OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            // Null args or an empty path leave the current title unchanged.
            if (e != null)
            {
                if (!string.IsNullOrEmpty(e.FilePath))
                {
                    SetTitleTip(e.FilePath);
                }
            }
        }

        private void OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            SetTitleTip(string.Empty);
        }

        private void OnReplayPPT()
        {
            ShowTopBar(false);
        }

        private void SetTitleTip(string filePath)
        {
            // Shows only the file name without folder or extension. Example:
            // "D:\\talks\\intro.pptx" shows "intro", and an empty path clears the title.
            _txtTitle.text = Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// Releases the parser (outside the editor) and the clipboard manager, then asks the main
        /// window to close before killing the current process.
        /// </summary>
        private void KillMainProcess()
        {
            if (!Application.isEditor)
                SylaTec.LO.LOParseManager.Instance.DoRelease();

            PriviZo.Clipboard.ClipboardManager.Instance.Release();

            var process = Process.GetCurrentProcess();
            if (process != null)
            {
                process.CloseMainWindow();
                process.Kill();
            }
        }

        private void SaveFile_BatchSaveCompeleted(object sender, BatchSaveFileArgs e)
        {
            // Unsubscribes first so this handler runs once per close request.
            SaveFile.BatchSaveCompeleted -= SaveFile_BatchSaveCompeleted;

            // Only a completed batch leads to quitting; any other result leaves the app running.
            // Outside the editor AppManager is released either way, but the process is killed only
            // when _updateQuitFlag is set, and the flag is reset first.
            if (e.Result == BatchOperationResult.Compeleted)
            {
                LogHelper.Log("## Uni Output ## module:3DPPTEditor cls:DlgMain func:OnBtnCloseAppClick info: Directly Quit ");

                //wait for save file compeleted
                if (!Application.isEditor)
                {
                    AppManager.Instance.Release();
                    if (AppManager._updateQuitFlag)
                    {
                        AppManager._updateQuitFlag = false;
                        KillMainProcess();
                    }
                }
            }
        }

        public void ShowTopBar(bool show)
        {
            // Does nothing if called before OnEnter has found the title bar.
            _titleBarTran?.gameObject.SetActive(show);
        }
    }
}
