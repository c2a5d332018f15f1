/*
 * Shows the mobile-connection QR code in a dialog and keeps it current. OnEnter renders the code
 * into the RawImage and subscribes to QR content changes and to state transitions; OnExit removes
 * the close listener and both subscriptions in matching pairs. A content change re-renders the
 * code, and switching to Edit or Play closes the dialog.
 */
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using PriviZo.MobileControl;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/DlgMobileQRCode.ab")]
    public class UIDlgMobileQRCodePanel : DlgBase
    {
        private Button _btnClose;
        private RawImage _rawImage;
        
        protected override void OnEnter()
        {
            base.OnEnter();
            _btnClose = transform.Find("Container/BtnClose").GetComponent<Button>();
            _btnClose.onClick.AddListener(CloseEvent);
            _rawImage = transform.Find("Container/QRImage").GetComponent<RawImage>();
            // If no texture comes back, the image keeps whatever texture it had and only a log
            // line is written.
            Texture2D texture = MobileControlMgr.Instance.GetQRCodeTexture(256, 256, 210,23);
            if (texture != null)
            {
                _rawImage.texture = texture;
            }
            else
            {
                LogHelper.Log(string.Format("QRCode is null"));
            }
            MobileSdkMgr.Instance.OnQRContentChangedAction += SetTexture;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;
        }

        protected override void OnExit()
        {
            base.OnExit();
            _btnClose.onClick.RemoveListener(CloseEvent);
            MobileSdkMgr.Instance.OnQRContentChangedAction -= SetTexture;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
        }

        void SetTexture(QRInfo info)
        {
            // The QRInfo is not read; the texture is rebuilt from MobileControlMgr inside a
            // callback queued to the main thread, where Unity textures and UI may be touched.
            Loom.QueueOnMainThread(() =>
            {
                Texture2D texture = MobileControlMgr.Instance.GetQRCodeTexture(256,256,210,23);
                if (texture != null)
                {
                    _rawImage.texture = texture;
                }
                else
                {
                    LogHelper.Log(string.Format("QRCode is null"));
                }
            });
        }

        void CloseEvent()
        {
            UIManager.Instance.Close(this);

            // Closing by button also turns off the mobile-connect state in the play-mode dialog,
            // if one is open.
            DlgPlayMode dlg = UIManager.Instance.GetExistDlg<DlgPlayMode>();
            if (dlg != null)
            {
                dlg.SetMobileConnectIsOn(false);
            }
        }

        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Other states leave the dialog open.
            switch (e.CurState)
            {
                case FSMStateEnum.Edit:
                    UIManager.Instance.Close<UIDlgMobileQRCodePanel>();
                    break;
                case FSMStateEnum.Play:
                    UIManager.Instance.Close<UIDlgMobileQRCodePanel>();
                    break;
            }
        }
    }
}
