/*
 * Confirmation dialog opened when the template panel is closed with an unapplied preview. Apply
 * keeps the preview and cancel reverts it; both then close this dialog and the template panel. The
 * title close button only closes this dialog and leaves the preview pending.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 模板提示面板
/// </summary>
namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgdisplaytemplatetip.ab")]
    public class DlgDisplayTemplateTip : DlgModelBase
    {
        private UnityEngine.UI.Button _btnApply;
        private UnityEngine.UI.Button _btnCanel;
        private UnityEngine.UI.Button _btnClose;
        private UnityEngine.RectTransform _container;
        private UnityEngine.GameObject _titleDrag;
        public bool isApply = false;

        protected override void OnEnable()
        {
            base.OnEnable();
            _container = transform.Find("Container").GetComponent<RectTransform>();
            _titleDrag = _container.Find("Title").gameObject;
            _btnClose = _container.Find("Title/BtnClose").GetComponent<Button>();
            // Each listener is removed before it is added because OnEnable runs on every show, so
            // each button keeps a single handler.
            _btnClose.onClick.RemoveListener(OnBtnCloseClick);
            _btnClose.onClick.AddListener(OnBtnCloseClick);
            _btnApply = _container.Find("Center/BtnApply").GetComponent<Button>();
            _btnApply.onClick.RemoveListener(OnBtnApplyClick);
            _btnApply.onClick.AddListener(OnBtnApplyClick);
            _btnCanel = _container.Find("Center/BtnCanel").GetComponent<Button>();
            _btnCanel.onClick.RemoveListener(OnBtnCanelClick);
            _btnCanel.onClick.AddListener(OnBtnCanelClick);

            // The title object becomes the drag handle given to UITitleDrag on the container.
            _container.AddComponent<UITitleDrag>();
            _container.GetComponent<UITitleDrag>()._titleDrag = _titleDrag;
        }
        protected override void OnExit()
        {
            base.OnExit();
        }

        private void OnBtnApplyClick()
        {
            TemplateController.Instance.ApplyPreviewTemplate();
            CloseSelf();
            UIManager.Instance.Close<DlgDisplayTemplate>();
        }
        private void OnBtnCanelClick()
        {
            TemplateController.Instance.RevertPreviewTemplate();
            CloseSelf();
            UIManager.Instance.Close<DlgDisplayTemplate>();
        }

        private void OnBtnCloseClick()
        {
            // Closes only this dialog; the template panel stays open with its preview still in
            // place.
            CloseSelf();
        }

    }

}
