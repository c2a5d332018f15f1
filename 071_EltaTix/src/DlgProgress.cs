/*
 * Gives one shared progress dialog through static calls. DisplayProgress opens the dialog if none
 * is held and sets its title, tip and close button. UpdateProgress moves the slider and the
 * percentage text, and ClearProgress hides and closes the dialog and forgets the instance.
 */
using DG.Tweening;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgprogressbar.ab")]
    public class DlgProgress : DlgModelBase
    {
        /// <summary>
        /// The single instance the static methods act on; it is null when no dialog is held.
        /// </summary>
        static DlgProgress _dlgProgress;
        Text _titleTxt;
        Text _tipTxt;
        Text _progressTxt;
        Slider _slider;
        Button _closeBtn;

        protected override void OnEnter()
        {
            base.OnEnter();
            _titleTxt = transform.FindDeepChildComponent<Text>("Title", true);
            _tipTxt = transform.FindDeepChildComponent<Text>("TipText", true);
            _progressTxt = transform.FindDeepChildComponent<Text>("ProgressText", true);
            _slider = transform.FindDeepChildComponent<Slider>("Slider", true);
            _closeBtn = transform.FindDeepChildComponent<Button>("BtnClose", true);

            _closeBtn.onClick.AddListener(OnClose);
        }

        public static void DisplayProgress(string title, string tip, bool showCloseBtn)
        {
            if (_dlgProgress == null)
            {
                _dlgProgress = UIManager.Instance.Open<DlgProgress>();
            }

            _dlgProgress._titleTxt.text = title;
            _dlgProgress._tipTxt.text = tip;
            _dlgProgress._closeBtn.gameObject.SetActive(showCloseBtn);
            // Every display starts at 0 percent.
            UpdateProgress(0f);
        }

        public static void UpdateProgress(float progress)
        {
            // Updates are ignored while no dialog is held.
            if (_dlgProgress != null)
            {
                // progress is a 0 to 1 fraction; the text shows whole percent rounded down, so
                // 0.456 shows 45.
                _dlgProgress._progressTxt.text = Mathf.FloorToInt(progress * 100f).ToString();
                _dlgProgress._slider.value = progress;
            }
        }

        public static void ClearProgress()
        {
            if (_dlgProgress != null)
            {
                _dlgProgress.gameObject.SetActive(false);
                UIManager.Instance.Close<DlgProgress>();
                // Cleared so the next DisplayProgress opens a new dialog.
                _dlgProgress = null;
            }
        }

        void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
