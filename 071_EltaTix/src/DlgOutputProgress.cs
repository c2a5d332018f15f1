/*
 * Shows export progress as a countdown dialog with a slider, a percentage, a remaining-time line
 * and a tip text. After OnEnter has found the widgets, Init supplies the estimated total seconds
 * and a cancel callback. Update then counts the remaining time down each frame and derives
 * progress from it. Cancelling closes the dialog, runs the callback and records a statistic tagged
 * with PreDialog's name.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgoutputprogress.ab")]
    internal class DlgOutputProgress : DlgModelBase, IModal
    {
        private Slider _slider;
        private Text _txtTip;
        private Text _txtProgress;
        private Text _txtLeftTimeTip;

        private Action _onCancel;
        /// <summary>
        /// Seconds left in the estimate; it counts down from _totalTime to 0.
        /// </summary>
        private float _curTime = 0.0f;
        private float _totalTime = 0.0f;
        /// <summary>
        /// The last whole second shown, so the time text is rebuilt only when the floored value
        /// changes.
        /// </summary>
        private int _tempTotalTime = 0;
        public Type PreDialog;

        protected override void OnEnter()
        {
            base.OnEnter();
            UnityEngine.Transform contain = base.transform.Find("Container");
            ExtensionMethod.AddComponent<UIMiddleCenterAdapter>(contain);
            Button btnClose = contain.Find("BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(CloseSelf);
            _slider = contain.Find("Slider").GetComponent<Slider>();
            _txtTip = contain.Find("TextTip").GetComponent<Text>();
            _txtProgress = contain.Find("TextTip/TextProgress").GetComponent<Text>();
            _txtLeftTimeTip = contain.Find("TipTime").GetComponent<Text>();
            Button btnCancel = contain.Find("BtnCancel").GetComponent<Button>();
            btnCancel.onClick.AddListener(OnCancelOutput);
            SetProgress(0.0f);
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            UnregisterModal();
        }

        private void Update()
        {
            // A zero or negative total from Init stops the countdown, and it also stops once the
            // remaining time reaches 0.
            if (_totalTime > 0.0f && _curTime > 0.0f)
            {
                _curTime -= Time.deltaTime;
                if (_curTime < 0.0f)
                {
                    _curTime = 0.0f;
                }

                int totalTime = Mathf.FloorToInt(_curTime);
                if (totalTime != _tempTotalTime)
                {
                    _tempTotalTime = totalTime;
                    UpdateLeftTime();
                    RefreshTips();
                }

                // With 10 seconds in total and 7.5 left, progress is 2.5 / 10 = 0.25, shown as
                // 25.00 percent. The value stays between 0 and 1 because _curTime only falls from
                // _totalTime toward 0.
                float progress = (_totalTime - _curTime) / _totalTime;
                SetProgress(progress);
            }
        }

        private void RefreshTips()
        {
            // More than 300 seconds left selects the big-file tip; the tip switches back once the
            // remaining time drops to 300 or below.
            if (_curTime > 5 * 60)
            {
                _txtTip.text = SylaTec.MultiLanguageDef.VideoRecord_DlgOutputProgress_Tips_BigFile;
            }
            else
            {
                _txtTip.text = SylaTec.MultiLanguageDef.VideoRecord_DlgOutputProgress_Tips;
            }
        }

        /// <summary>
        /// Uses text fields that OnEnter finds, so it has to be called after the dialog has
        /// entered.
        /// </summary>
        public void Init(float totalTime, Action onCancel)
        {
            _totalTime = totalTime;
            _curTime = totalTime;
            _onCancel = onCancel;
            RefreshTips();

            // A negative total means there is no estimate, so the remaining-time line is hidden.
            if(totalTime < 0)
            {
                _txtLeftTimeTip.gameObject.SetActive(false);
            }
            else
            {
                UpdateLeftTime();
            }
        }

        public void SetProgress(float progress)
        {
            // Only values above 1 are clamped; a value below 0 is passed through as given.
            if(progress > 1.0f)
            {
                progress = 1.0f;
            }
            _txtProgress.text = progress.ToString("P2");
            _slider.value = progress;
        }

        private void UpdateLeftTime()
        {
            _txtLeftTimeTip.text = SylaTec.MultiLanguageDef.VideoRecord_DlgOutputProgress_Container_TipTime
                                    + RecorderUtility.FormatTime(_curTime);
        }

        /// <summary>
        /// Closes the dialog before running the cancel callback, so the callback runs with the
        /// dialog already closed.
        /// </summary>
        private void OnCancelOutput()
        {
            CloseSelf();
            if (_onCancel != null)
            {
                _onCancel();
            }

            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_ExportProgress_Cancel,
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
