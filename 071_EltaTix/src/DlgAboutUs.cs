/*
 * About dialog that shows the version and release time read from a version file, offers a
 * log-upload button and shows a coloured status tip that hides itself after three seconds. A
 * hidden gesture of seven logo presses opens the log-time dialog. OnEnter finds the widgets and
 * subscribes to UserOperationLog's success, failure and nothing-to-upload events, which re-enable
 * the button and show the matching tip. OnExit removes those subscriptions and unregisters the
 * modal. SetLanguage rebuilds the tip table so the messages follow the current language.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using ND3DPPTCommon;
using SylaTec;
using System.Security.AccessControl;
using PriviZo.Statistic;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgaboutus.ab")]
    public class DlgAboutUs : DlgModelBase, IModal
    {
        #region Definitions

        private const float TIP_SHOW_TIME = 3f;

        /// <summary>
        /// Indexed by upload state: 0 is empty and is used to hide the tip, 1 uploading, 2 success,
        /// 3 failure, 4 nothing to upload, 5 no network.
        /// </summary>
        private string[] TIP_MESSAGE = new string[6]
        {
            string.Empty,
            MultiLanguageDef.AboutUs_UpLoadLoging,
            MultiLanguageDef.AboutUs_UpLoadLogSuccess,
            MultiLanguageDef.AboutUs_UpLoadLogFail,
            MultiLanguageDef.AboutUs_UpLoadLogComplete,
            MultiLanguageDef.AboutUs_UpLoadLogNetDisconnect
        };

        /// <summary>
        /// Index 0 is the default colour used when hiding. Index 1 is used while uploading, 2 for
        /// success and nothing-to-upload, and 3 for failure and no network.
        /// </summary>
        readonly Color[] TIP_MESSAGE_COLOR = new Color[4]
		{
            new Color(),
            new Color(7f / 255, 209f / 255, 197f / 255, 1),
            new Color(126f / 255, 206f / 255, 244f / 255, 1),
            new Color(248f / 255, 67f / 255, 67f / 255, 1),
		};
        #endregion

        #region Widgets
        UnityEngine.UI.Button _btnClose;
        UnityEngine.UI.Button _btnUploadLog;
        UnityEngine.UI.Text _btnUploadLogText;
        UnityEngine.UI.Text _tipText;
        UnityEngine.UI.Text _currentVersionText;
        UnityEngine.UI.Text _releaseTimeText;
        UnityEngine.UI.Text _txtCompanyInfo;
        #endregion

        #region Variables

        UserOperationLog _userOperationLog = new UserOperationLog();
        /// <summary>
        /// Sent with each upload, and replaced by the displayed version once SetVersionAndTime
        /// reads a valid version file.
        /// </summary>
        string _serverVersion = "1.0.0.0";
        /// <summary>
        /// Counts logo presses and goes back to zero on the seventh.
        /// </summary>
        int _tapIconTimes = 0;
        #endregion

        #region Functions

        protected override void OnEnter()
        {
            Transform background = transform.Find("Background")?.GetComponent<Transform>();
            background.AddComponent<UIMiddleCenterAdapter>();
            background.AddComponent<FormBounce>();
            background.AddComponent<CanvasGroup>();

            base.OnEnter();

            Transform tran = transform;
            tran.AddComponent<FormBounce>();

            _btnClose = tran.FindDeepChildComponent<Button>("Background/BtnClose");
            _btnClose.onClick.AddListener(OnCloseDlgClick);
            _btnUploadLog = tran.FindDeepChildComponent<Button>("Background/BtnUploadLog");
            _btnUploadLog.onClick.AddListener(OnUploadLogClick);
            _btnUploadLogText = tran.FindDeepChildComponent<Text>("Background/BtnUploadLog/Text");
            _tipText = tran.FindDeepChildComponent<Text>("Background/LoadingTips");
            _currentVersionText = tran.FindDeepChildComponent<Text>("Background/TxtPPT/Version/Text");
            _releaseTimeText = tran.FindDeepChildComponent<Text>("Background/Time");

            // These handlers are removed again in OnExit, and the same UserOperationLog instance
            // serves every upload while the dialog is open.
            _userOperationLog.UpLoadSuccessEvent += UpLoadSuccessCallBack;
            _userOperationLog.UpLoadFailedEvent += UpLoadFailedCallBack;
            _userOperationLog.UpLoadNoneEvent += UpLoadNoneCallBack;
            _txtCompanyInfo = tran.FindDeepChildComponent<UnityEngine.UI.Text>("Background/CompanyInfo");

            // The logo is optional; without it the seven-press gesture is simply not wired.
            var anyoneCanOpenLogPanelButton = tran.Find("Background/Logo");
            if (anyoneCanOpenLogPanelButton != null)
            {
                PointerDownEventListener.Get(anyoneCanOpenLogPanelButton.gameObject).AddListener(OnLogoPointerDown);

            }

            // Must run after the text widgets are found, because it writes to them.
            SetVersionAndTime();


            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            _userOperationLog.UpLoadSuccessEvent -= UpLoadSuccessCallBack;
            _userOperationLog.UpLoadFailedEvent -= UpLoadFailedCallBack;
            _userOperationLog.UpLoadNoneEvent -= UpLoadNoneCallBack;

            UnregisterModal();
        }

        void OnCloseDlgClick()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_AboutUs_Close]);
            UIManager.Instance.Close(this);
        }

        void OnUploadLogClick()
        {
            // With no network the upload is not started at all; only the disconnect tip is shown,
            // and it hides after TIP_SHOW_TIME.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ChangeLoadingTip(true, TIP_MESSAGE_COLOR[3], TIP_MESSAGE[5]);
                Task.CreateTask(WaitForWhile(TIP_SHOW_TIME), true);
            }
            else
            {
                // The button stays disabled until one of the three upload callbacks turns it back
                // on.
                _btnUploadLog.interactable = false;
                ChangeLoadingTip(true, TIP_MESSAGE_COLOR[1], TIP_MESSAGE[1]);
                _userOperationLog.UploadFile(_serverVersion);
            }
        }

        public void UpLoadSuccessCallBack()
        {
            _btnUploadLog.interactable = true;
            ChangeLoadingTip(true, TIP_MESSAGE_COLOR[2], TIP_MESSAGE[2]);
            Task.CreateTask(WaitForWhile(TIP_SHOW_TIME), true);
            LogHelper.Log("日志上传成功");
        }
        void UpLoadFailedCallBack()
        {
            _btnUploadLog.interactable = true;
            ChangeLoadingTip(true, TIP_MESSAGE_COLOR[3], TIP_MESSAGE[3]);
            Task.CreateTask(WaitForWhile(TIP_SHOW_TIME), true);
            LogHelper.Log("日志上传失败");
        }
        void UpLoadNoneCallBack()
        {
            _btnUploadLog.interactable = true;
            // Nothing-to-upload reuses the success colour with its own message.
            ChangeLoadingTip(true, TIP_MESSAGE_COLOR[2], TIP_MESSAGE[4]);
            Task.CreateTask(WaitForWhile(TIP_SHOW_TIME), true);
            LogHelper.Log("没有日志可以上传");
        }

        /// <summary>
        /// Each shown tip starts its own timer, and whichever timer fires first hides the tip that
        /// is showing at that moment.
        /// </summary>
        IEnumerator WaitForWhile(float times)
        {
            yield return new WaitForSeconds(times);
            ChangeLoadingTip(false, TIP_MESSAGE_COLOR[0], TIP_MESSAGE[0]);
        }
        void ChangeLoadingTip(bool isActive, Color color, string tip)
        {
            _tipText.gameObject.SetActive(isActive);
            _tipText.color = color;
            _tipText.text = tip;
        }
        void SetVersionAndTime()
        {
            // The version file sits one folder above Application.dataPath. Its second line holds
            // the version and its third the release time; the first line is not read.
            var yanyiVersionPath = Path.Combine(Application.dataPath, "../YanYiVersion.dat");
            bool isHasVersionFile = false;
            if (File.Exists(yanyiVersionPath))
            {
                var lines = File.ReadAllLines(yanyiVersionPath);
                // A file with fewer than three lines is treated like a missing one, and the
                // defaults below apply.
                if (lines != null && lines.Length >= 3)
                {
                    _currentVersionText.text = string.IsNullOrEmpty(lines[1]) ? "1.0.0.0" : lines[1];
                    _releaseTimeText.text = string.IsNullOrEmpty(lines[2]) ? "Final.1999.9999.9999" : lines[2];
                    isHasVersionFile = true;

                    // The displayed text, which may be the default, becomes the version reported
                    // with uploaded logs.
                    _serverVersion = _currentVersionText.text;
                }
            }

            if (!isHasVersionFile)
            {
                _currentVersionText.text = "1.0.0.0";
                _releaseTimeText.text = "Final.1999.9999.9999";
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            TIP_MESSAGE = new string[6]
            {
            string.Empty,
            MultiLanguageDef.AboutUs_UpLoadLoging,
            MultiLanguageDef.AboutUs_UpLoadLogSuccess,
            MultiLanguageDef.AboutUs_UpLoadLogFail,
            MultiLanguageDef.AboutUs_UpLoadLogComplete,
            MultiLanguageDef.AboutUs_UpLoadLogNetDisconnect
            };
            _btnUploadLogText.text = MultiLanguageDef.AboutUs_UpLoadLog;
            _txtCompanyInfo.text = MultiLanguageDef.AboutUs_CompanyInfo;
            // The localized text holds literal backslash-n pairs, which are turned into real line
            // breaks here.
            _txtCompanyInfo.text = _txtCompanyInfo.text.Replace("\\n", "\n");
        }



        /// <summary>
        /// 点击图标7次打开日志面板
        /// </summary>
        private void OnLogoPointerDown(UnityEngine.EventSystems.PointerEventData data)
        {
            // Pre-increment means presses one to six only count. The seventh opens the panel and
            // resets the count, so another seven presses are needed.
            if (++_tapIconTimes == 7)
            {
                _tapIconTimes = 0;
                ShowLogPanel();
            }
        }

        private void ShowLogPanel()
        {
            UIManager.Instance.Open<DlgLogTime>();
        }
        #endregion
        #region ModalEffect
        /// <summary>
        /// Called at the end of OnEnter and paired with UnregisterModal in OnExit.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion
    }
}
