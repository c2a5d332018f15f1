/*
 * Shows a modal information dialog with a title, a message and two images, and only a close
 * button. Show opens it through UIManager and writes to controls that OnEnter assigns, so those
 * must be set by the time Open returns. It returns null after logging when the dialog cannot open.
 * The close button hands any stored callback to a task that yields once, then asks UIManager to
 * close the dialog. OnEnter and OnExit register and unregister the dialog with ModalProxy.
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
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgqualityinfo.ab")]
    public class DlgQualityInfo : DlgAlertBase, IModal
    {
        private Text _txtTitle;
        private Text _txtCenter;
        private Button _btnClose;
        private Image _imageLeft;
        private Image _imageRight;

        private System.Action OnCloseButtonClickAction;
        private RectTransform _rectDlgConfirm;
        
        /// <summary>
        /// Every path below must exist under this transform, since a null result from Find would
        /// make the GetComponent call throw. The close button's null check only covers a child that
        /// exists but has no Button component.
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
            _btnClose = tsDlgConfirm.Find("DlgConfirm/PnlTitleBar/BtnClose").GetComponent<Button>();
            _imageLeft = tsDlgConfirm.Find("DlgConfirm/PnlContent/GameObject/ImgLeft").GetComponent<Image>();
            _imageRight = tsDlgConfirm.Find("DlgConfirm/PnlContent/GameObject/ImgRight").GetComponent<Image>();

            if (_btnClose != null)
            {
                _btnClose.onClick.AddListener(OnConfirmCloseClick);
            }

            SetLanguage();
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

        public static DlgQualityInfo Show(string title, string message, Sprite leftImage, Sprite rightImage)
        {
            var dlg = UIManager.Instance.Open<DlgQualityInfo>();
            if (dlg != null)
            {
                // 标题
                dlg._txtTitle.text = title;
                // 信息
                dlg._txtCenter.text = message;
                // 图片
                dlg._imageLeft.sprite = leftImage;
                dlg._imageRight.sprite = rightImage;
            }
            else
            {
                LogHelper.Log("DlgQualityInfo can't open.");
            }

            return dlg;
        }

        /// <summary>
        /// A stored callback is deferred by one yield of DelayInvokeAction, so it runs only after
        /// OnClose has requested the close.
        /// </summary>
        private void OnConfirmCloseClick()
        {
            if (OnCloseButtonClickAction != null)
            {
                Task.CreateTask(DelayInvokeAction(OnCloseButtonClickAction), true);
            }

            OnClose();
        }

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
