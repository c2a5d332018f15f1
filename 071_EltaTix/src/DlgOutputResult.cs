/*
 * Shows the result of an export, with a success view that can reveal or open the output file and a
 * fail view that can quit or export again. OnEnter wires the buttons of both views; Init, called
 * afterwards, shows only the view that matches the outcome and stores the file path and the retry
 * callback. Each action closes the dialog first and records a statistic tagged with PreDialog's
 * name.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgoutputresult.ab")]
    internal class DlgOutputResult : DlgModelBase, IModal
    {
        private Transform _successNode;
        private Transform _failNode;

        private string _videoPath;
        private Action _onReOutput;
        /// <summary>
        /// Only its Name is used, as the "Enter" value of the statistics; null sends a null value.
        /// </summary>
        public Type PreDialog;

        protected override void OnEnter()
        {
            base.OnEnter();
            Transform contain = base.transform.Find("Container");
            ExtensionMethod.AddComponent<UIMiddleCenterAdapter>(contain);
            Button btnClose = contain.Find("BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(() =>
            {
                StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_ExportResult_Close,
                new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                CloseSelf();
            });
            _successNode = contain.Find("Success");
            _failNode = contain.Find("Fail");
            
            Button btnOpenFolder = _successNode.Find("BtnOpenFolder").GetComponent<Button>();
            btnOpenFolder.onClick.AddListener(OnOpenFolder);
            Button btnOpenFile = _successNode.Find("BtnOpenFile").GetComponent<Button>();
            btnOpenFile.onClick.AddListener(OnOpenFile);

            Button btnQuit = _failNode.Find("BtnQuit").GetComponent<Button>();
            btnQuit.onClick.AddListener(()=> 
            {
                StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_ExportResult_Exit,
                new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                CloseSelf();
            });            
            Button btnReOutPut = _failNode.Find("BtnReOutput").GetComponent<Button>();
            btnReOutPut.onClick.AddListener(OnReOutput);
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            UnregisterModal();
        }

        /// <summary>
        /// Needs the nodes that OnEnter finds, so it must follow it; exactly one of the success and
        /// fail nodes ends up active.
        /// </summary>
        public void Init(bool success, string videoPath, Action onReOutput)
        {
            _successNode.gameObject.SetActive(success);
            _failNode.gameObject.SetActive(!success);
            _videoPath = videoPath;
            _onReOutput = onReOutput;
        }

        private void OnOpenFolder()
        {
            CloseSelf();
            // A missing file shows a toast instead, and the statistic below is recorded in both
            // cases.
            if (System.IO.File.Exists(_videoPath))
            {
                // The /select switch makes Explorer open the containing folder with the file
                // highlighted.
                Process.Start("Explorer.exe", $"/select,{_videoPath}");
            }
            else
            {
                DlgToast.ShowToast(SylaTec.MultiLanguageDef.VideoRecord_DlgOutputResult_Toast_Tips);
            }

            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_ExportResult_Explorer,
                    new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
        }

        private void OnOpenFile()
        {
            CloseSelf();
            if (System.IO.File.Exists(_videoPath))
            {
                // Passes the file path itself to Process.Start so the system opens it.
                Process.Start(_videoPath);
            }
            else
            {
                DlgToast.ShowToast(SylaTec.MultiLanguageDef.VideoRecord_DlgOutputResult_Toast_Tips);
            }

            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_ExportResult_PlayVideo,
                    new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
        }

        /// <summary>
        /// Closes before calling back, so the callback can open new dialogs with this one already
        /// gone.
        /// </summary>
        private void OnReOutput()
        {
            CloseSelf();
            if (_onReOutput != null)
            {
                _onReOutput();
            }

            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_ExportResult_ReExport,
                    new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
        }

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
