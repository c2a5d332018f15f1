/*
 * Drives a small export-choice dialog that offers up to three export options and closes itself
 * once one is picked. OnEnter finds the three buttons, shows or hides each one according to the UI
 * manager's item switches, wires their click handlers and then sizes the container to the widest
 * visible label. Every handler records a statistic tagged with EnterName and then goes through
 * CloseAndNotifyEvent, so OnClickExit fires after the dialog closes, whichever option was chosen.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgexportsetting.ab")]
    public class DlgExportSetting : DlgModelBase, IModal
    {
        /// <summary>
        /// Holds the button labels only between their collection in OnEnter and the width pass in
        /// RefreshItemWidth, which empties it again.
        /// </summary>
        private readonly List<Text> _texts = new List<Text>();
        public event Action OnClickExit;
        /// <summary>
        /// Sent as the "Enter" value of every statistic this dialog records.
        /// </summary>
        public string EnterName;
        private Button normalMovie;
        private Button interactionsMovie;
        private Button threeDInteractionsFile;

        protected override void OnEnter()
        {
            base.OnEnter();
            this.normalMovie = this.transform.Find("container/NormalMovie").GetComponent<Button>();
            this.interactionsMovie = this.transform.Find("container/InteractionsMovie").GetComponent<Button>();
            this.threeDInteractionsFile = this.transform.Find("container/ThreeDInteractionsFile").GetComponent<Button>();
            _texts.Add(this.normalMovie.GetComponentInChildren<Text>());
            _texts.Add(this.interactionsMovie.GetComponentInChildren<Text>());
            _texts.Add(this.threeDInteractionsFile.GetComponentInChildren<Text>());
            // Visibility has to be set before RefreshItemWidth runs, because the width pass skips
            // labels that are not active in the hierarchy.
            this.normalMovie.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgExportSettingNormal"));
            this.interactionsMovie.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgExportSettingInteraction"));
            this.threeDInteractionsFile.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgExportSetting3DInteraction"));
            // Removing each handler before adding it keeps one listener per button when OnEnter
            // runs again on the same instance.
            this.normalMovie.onClick.RemoveListener(this.ExportNormalMovie);
            this.interactionsMovie.onClick.RemoveListener(this.ExportInteractionsMovie);
            this.threeDInteractionsFile.onClick.RemoveListener(this.ExportThreeDInteractionsFile);
            this.normalMovie.onClick.AddListener(this.ExportNormalMovie);
            this.interactionsMovie.onClick.AddListener(this.ExportInteractionsMovie);
            this.threeDInteractionsFile.onClick.AddListener(this.ExportThreeDInteractionsFile);

            RegisterModal();
            RefreshItemWidth();
        }

        protected override void OnExit()
        {
            base.OnExit();
            UnregisterModal();
        }

        /// <summary>
        /// Of the three handlers, only this one opens a follow-up dialog; the other two just record
        /// their statistic and close.
        /// </summary>
        private void ExportNormalMovie()
        {
            UIManager.Instance.Open<DlgExportMovie>();
            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_NormalVideo,
                new Dictionary<string, string> { { "Enter", this.EnterName } });
            CloseAndNotifyEvent();
        }

        private void ExportInteractionsMovie()
        {
            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_InteractionsMovie,
                new Dictionary<string, string> { { "Enter", this.EnterName } });
            CloseAndNotifyEvent();
        }

        public void ExportThreeDInteractionsFile()
        {
            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_ThreeDInteractionsFile,
                new Dictionary<string, string> { { "Enter", this.EnterName } });

            CloseAndNotifyEvent();
        }

        /// <summary>
        /// Closes first and then raises OnClickExit, so subscribers run after the dialog has been
        /// closed.
        /// </summary>
        private void CloseAndNotifyEvent()
        {
            CloseSelf();
            OnClickExit?.Invoke();
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        /// <summary>
        /// Takes the largest preferredWidth among the visible labels, adds 70 units scaled by the
        /// screen ratio, and applies that as the container width while keeping its current height.
        /// For example, visible widths of 120 and 180 with a scale ratio of 1.5 give 180 + 105 =
        /// 285. If no label is visible the width stays 0 and the container is left unchanged.
        /// </summary>
        private void RefreshItemWidth()
        {
            if (_texts != null && _texts.Count > 0)
            {
                float width = 0.0f;
                foreach (var text in _texts)
                {
                    if (text != null && text.gameObject.activeInHierarchy)
                    {
                        width = text.preferredWidth > width ? text.preferredWidth : width;
                    }
                }
                if (width != 0.0f)
                {
                    width += 70 * ScreenResolutionHelper.ScaleRatio;
                    RectTransform rect = transform.Find("container").GetComponent<RectTransform>();
                    if(rect != null)
                    {
                        rect.sizeDelta = new Vector2(width, rect.rect.height);
                    }
                }
                // Emptying the list lets the next OnEnter collect labels again without measuring
                // stale entries.
                _texts.Clear();
            }
        }
    }
}
