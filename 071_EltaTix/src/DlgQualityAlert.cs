/*
 * Shows a modal dialog with a title, a message, two images, an optional bottom hint, and cancel,
 * confirm and close buttons, then reports the user's choice through stored callbacks. Show opens
 * the dialog through UIManager and writes to controls that only OnEnter assigns, so those must be
 * set by the time Open returns. Each button handler hands its callback to a task that yields once,
 * then closes the dialog through UIManager, so the callback runs only after the close has been
 * requested. OnEnter registers the dialog with ModalProxy and OnExit unregisters it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ND3DPPTCommon;
using SylaTec;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgqualityalert.ab")]
    public class DlgQualityAlert : DlgAlertBase, IModal
    {
        private Text _txtTitle;
        private Text _txtCenter;
        private Text _txtBottom;
        private Text _txtCancelButton;
        private Text _txtConfirmButton;

        private Button _btnCancel;
        private Button _btnConfirm;
        private Button _btnClose;
        
        private Image _imageLeft;
        private Image _imageRight;

        /// <summary>
        /// Show sets all three callbacks, and Cencel and Close get the same cancel action, so the
        /// title-bar close button counts as a cancel.
        /// </summary>
        private System.Action OnCencelButtonClickAction;
        private System.Action OnConfirmButtonClickAction;
        private System.Action OnCloseButtonClickAction;
        private RectTransform _rectDlgConfirm;

        /// <summary>
        /// Every path below must exist under this transform, because Find returns null for a
        /// missing child and the GetComponent call on it would then throw. The button null checks
        /// only cover a child that exists but has no Button component.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            var tsDlgConfirm = transform;
            _rectDlgConfirm = tsDlgConfirm.Find("DlgConfirm").GetComponent<RectTransform>();
            _rectDlgConfirm.AddComponent<UIMiddleCenterAdapter>();
            _rectDlgConfirm.AddComponent<FormBounce>();
            _rectDlgConfirm.AddComponent<CanvasGroup>();
            tsDlgConfirm.AddComponent<FormBounce>();

            _txtTitle = tsDlgConfirm.Find("DlgConfirm/PnlTitleBar/TxtTitle").GetComponent<Text>();
            _txtCenter = tsDlgConfirm.Find("DlgConfirm/PnlContent/TxtCenter").GetComponent<Text>();
            _txtBottom = tsDlgConfirm.Find("DlgConfirm/PnlContent/TxtBottom").GetComponent<Text>();
            _txtCancelButton = tsDlgConfirm.Find("DlgConfirm/PnlContent/PnlButton/BtnCancel/TxtBtnCancel").GetComponent<Text>();
            _txtConfirmButton = tsDlgConfirm.Find("DlgConfirm/PnlContent/PnlButton/BtnConfirm/TxtBtnConfirm").GetComponent<Text>();
            _btnCancel = tsDlgConfirm.Find("DlgConfirm/PnlContent/PnlButton/BtnCancel").GetComponent<Button>();
            _btnConfirm = tsDlgConfirm.Find("DlgConfirm/PnlContent/PnlButton/BtnConfirm").GetComponent<Button>();
            _btnClose = tsDlgConfirm.Find("DlgConfirm/PnlTitleBar/BtnClose").GetComponent<Button>();
            _imageLeft = tsDlgConfirm.Find("DlgConfirm/PnlContent/GameObject/ImgLeft").GetComponent<Image>();
            _imageRight = tsDlgConfirm.Find("DlgConfirm/PnlContent/GameObject/ImgRight").GetComponent<Image>();

            if (_btnCancel != null)
            {
                _btnCancel.onClick.AddListener(OnCencelButtonClick);
            }
            if (_btnConfirm != null)
            {
                _btnConfirm.onClick.AddListener(OnConfirmButtonClick);
            }
            if (_btnClose != null)
            {
                _btnClose.onClick.AddListener(OnConfirmCloseClick);
            }

            SetLanguage();
            // Pairs with UnregisterModal in OnExit, so ModalProxy holds the dialog while it is
            // entered.
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();

            UnregisterModal();
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
        }

        /// <summary>
        /// Returns null after logging when UIManager cannot open the dialog, so callers must check
        /// the result. Every call shows both the confirm and the cancel button.
        /// </summary>
        public static DlgQualityAlert Show(string title, string message, string alert, Sprite leftImage, Sprite rightImage, System.Action confirmAction, System.Action cancelAction)
        {
            var dlg = UIManager.Instance.Open<DlgQualityAlert>();
            if (dlg != null)
            {
                // 标题
                dlg._txtTitle.text = title;
                // 信息
                dlg._txtCenter.text = message;
                // 图片
                dlg._imageLeft.sprite = leftImage;
                dlg._imageRight.sprite = rightImage;
                
                // 提示
                if (string.IsNullOrEmpty(alert))
                {
                    dlg._txtBottom.gameObject.SetActive(false);
                }
                else
                {
                    dlg._txtBottom.gameObject.SetActive(true);
                }
                dlg._txtBottom.text = alert;
                dlg._btnCancel.gameObject.SetActive(true);
                dlg._btnConfirm.gameObject.SetActive(true);
                dlg.OnConfirmButtonClickAction = confirmAction;
                dlg.OnCencelButtonClickAction = cancelAction;
                dlg.OnCloseButtonClickAction = cancelAction;
            }
            else
            {
                LogHelper.Log("DlgQualityAlert can't open.");
            }

            return dlg;
        }

        /// <summary>
        /// The callback is handed to DelayInvokeAction before OnClose runs, so the caller's code
        /// executes after the close request rather than inside this click handler.
        /// </summary>
        private void OnCencelButtonClick()
        {
            if (OnCencelButtonClickAction != null)
            {
                Task.CreateTask(DelayInvokeAction(OnCencelButtonClickAction), true);
            }

            OnClose();
        }

        private void OnConfirmButtonClick()
        {
            if (OnConfirmButtonClickAction != null)
            {
                Task.CreateTask(DelayInvokeAction(OnConfirmButtonClickAction), true);
            }

            OnClose();
        }

        private void OnConfirmCloseClick()
        {
            if (OnCloseButtonClickAction != null)
            {
                Task.CreateTask(DelayInvokeAction(OnCloseButtonClickAction), true);
            }

            OnClose();
        }

        /// <summary>
        /// Yields once before invoking, which puts the callback on a later step than the click
        /// handler that created the task. A null action does nothing.
        /// </summary>
        private IEnumerator DelayInvokeAction(Action action)
        {
            yield return null;
            if (action != null)
            {
                action();
            }
        }

        private void OnClose()
        {
            UIManager.Instance.Close(this);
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
