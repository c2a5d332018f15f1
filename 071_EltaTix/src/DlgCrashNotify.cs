/*
 * Shows a crash notice that lets the user upload the crash stack trace with a short note, ask for
 * a restart, and then ends every process named like this application. OnEnter finds the controls
 * by fixed child paths and wires their handlers. SetCrashInfo is meant to run before the confirm
 * button is pressed; until then the upload gets an empty trace and the time the dialog object was
 * created. Both the close button and the confirm button end in KillProcess.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgcrashnotify.ab")]
    class DlgCrashNotify : DlgModelBase
    {
        private Button btnClose;
        private Button btnConfirm;

        private Toggle toggleSendErrorLog;
        private Toggle toggleRestart;

        private InputField inputField;

        private Text textTitle;
        private Text textSendErrorLog;
        private Text textPlaceholder;
        private Text textRestart;
        private Text textConfirm;
        private Text textApologize;


        /// <summary>
        /// Stack trace passed by SetCrashInfo and sent with the upload; stays empty if SetCrashInfo
        /// is never called.
        /// </summary>
        private string carshStackTraceInfo = string.Empty;
        private DateTime crashDateTime = DateTime.Now;
        protected override void OnEnter()
        {
            base.OnEnter();

            btnClose = transform.Find("Container/TitleBar/BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(OnBtnCloseClick);

            btnConfirm = transform.Find("Container/BtnConfirm").GetComponent<Button>();
            btnConfirm.onClick.AddListener(OnBtnConfirmClick);

            toggleSendErrorLog = transform.Find("Container/ToggleSendErrorLog").GetComponent<Toggle>();
            toggleSendErrorLog.onValueChanged.AddListener(OnToggleSendErrorLogValueChanged);

            toggleRestart = transform.Find("Container/ToggleRestart").GetComponent<Toggle>();

            inputField = transform.Find("Container/InputField").GetComponent<InputField>();
            // The user's note sent along with the log is capped at 100 characters.
            inputField.characterLimit = 100;

            textApologize = transform.Find("Container/TextApologize").GetComponent<Text>();
            textTitle = transform.Find("Container/TitleBar/Text").GetComponent<Text>();
            textSendErrorLog = toggleSendErrorLog.GetComponentInChildren<Text>();

            textPlaceholder = transform.Find("Container/InputField/Placeholder").GetComponent<Text>();

            textRestart = toggleRestart.GetComponentInChildren<Text>();
            textConfirm = btnConfirm.GetComponentInChildren<Text>();


        }

        private void OnToggleSendErrorLogValueChanged(bool isOn)
        {
            // The note can only be edited while sending the log is selected; OnEnter does not sync
            // this, so the starting state comes from the prefab.
            inputField.interactable = isOn;
        }

        public void SetCrashInfo(string crashStackTrace, DateTime crashDateTime)
        {
            this.carshStackTraceInfo = crashStackTrace;
            this.crashDateTime = crashDateTime;
        }

        private void OnBtnCloseClick()
        {
            KillProcess();

        }

        private void OnBtnConfirmClick()
        {
            if (toggleSendErrorLog.isOn)
            {
                // The upload needs both the send toggle and a non-empty Application.dataPath; the
                // typed note goes with the stored trace and time.
                if (Application.dataPath != string.Empty)
                {
                    LogHelper.Log($"DlgCrashNotify do confirm click");
                    CrashManager.Instance.UploadCrashFile(carshStackTraceInfo, crashDateTime, inputField.text);
                }
            }

            // The restart is requested before KillProcess, because the kill can include this very
            // process.
            if (toggleRestart.isOn)
            {
                CrashManager.Instance.Restart();
            }

            KillProcess();
        }

        private void KillProcess()
        {
            // Matches processes by name equal to Application.productName; each match is killed,
            // and when none is found only a log line is written.
            Process[] ps = Process.GetProcessesByName(Application.productName);
            if (ps != null && ps.Length > 0)
            {
                for (int i = ps.Length - 1; i >= 0; i--)
                {
                    ps[i].Kill();
                }
            }
            else
            {
                LogHelper.Log($"Can't find process {Application.productName}");
            }
        }
    }
}
