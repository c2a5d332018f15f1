/*
 * Shows a small tip dialog with a retry button and an OK button. Register stores the data to retry
 * with and shows the dialog. Retry passes that data to RetryLoadCallback, and either button hides
 * the dialog again.
 */
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ND3DPPTCommon.Extension;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ItemFileDelTips.prefab")]
    public class ItemFileDelTips : DlgBase
    {
        [TransformBind("RetryBtn")]
        private Button _retryBtn = null;
        [TransformBind("OkBtn")]
        private Button _okBtn = null;

        public object[] CallData;
        public UnityAction<object[]> RetryLoadCallback;
        [HideInInspector] public RectTransform Rect;
        private bool _isDelAll = false;

        protected override void OnEnter()
        {
            base.OnEnter();
            // The buttons are filled from their TransformBind paths here, which has to happen
            // before the listeners below are attached.
            UiBind.AutoSetField(this, transform);
            IsAutoClose = true;
            Rect = transform.GetComponent<RectTransform>();
            _retryBtn.onClick.AddListener(RetryLoadingFunc);
            _okBtn.onClick.AddListener(() => { this.gameObject.SetActive(false); });
        }

        public void Register(object[] callData, bool isDelAll)
        {
            _isDelAll = isDelAll;
            CallData = callData;
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Invokes the callback, if one is set, with the data from the last Register call, then
        /// hides the dialog.
        /// </summary>
        private void RetryLoadingFunc()
        {
            RetryLoadCallback?.Invoke(CallData);
            this.gameObject.SetActive(false);
        }

        protected override void OnExit()
        {
            base.OnExit();
            
        }
    }
}
