/*
 * Dialog on DlgBase for deleting loaded items, with a toggle plus Retry and OK buttons. OnEnter
 * binds the controls and wires the buttons. Register stores the call data and delete-all flag and
 * shows the dialog. OK reports the data, the toggle state and the flag to Callback. Retry hands
 * only the data to RetryLoadCallback. Both buttons hide the dialog afterwards, and neither closes
 * it without invoking its callback if one is set.
 */
using UnityEngine;
using ND3DPPTCommon;

namespace EltaTix
{
    using UnityEngine.UI;
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "DelLoadedItemTips.prefab")]
    public class DelLoadedItemTips : DlgBase {

        [ND3DPPTCommon.Extension.TransformBind("RetryBtn")]
        Button _retryBtn;


        [ND3DPPTCommon.Extension.TransformBind("OkBtn")]
        Button _okBtn;


        [ND3DPPTCommon.Extension.TransformBind("Toggle")]
        Toggle _tog;


        public object[] CallData;

        private bool _isDelAll = false;

        /// <summary>
        /// 回调
        /// </summary>
        public UnityEngine.Events.UnityAction<object[], bool, bool> Callback;

        /// <summary>
        /// 重试回调
        /// </summary>
        public UnityEngine.Events.UnityAction<object[]> RetryLoadCallback;

        [HideInInspector]
        public RectTransform Rect;

        protected override void OnEnter()
        {
            base.OnEnter();
            ND3DPPTCommon.Extension.UiBind.AutoSetField(this, base.transform);
            IsAutoClose = true;
            Rect = base.transform.GetComponent<RectTransform>();


            //重试
            _retryBtn.onClick.AddListener(RetryLoadingFunc);
            //确定
            _okBtn.onClick.AddListener(() =>
            {
                if (Callback != null)
                {
                    // The toggle state goes in the middle: the order is data, toggle, delete-all
                    // flag. The toggle value is the one at the moment of the click.
                    Callback(CallData, _tog.isOn, _isDelAll);
                }
                base.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// The delete-all flag is stored for the OK handler only, because Retry passes just the
        /// data.
        /// </summary>
        public void Register(object[] callData, bool isDelAll)
        {
            this._isDelAll = isDelAll;
            CallData = callData;
            base.gameObject.SetActive(true);
        }


        /// <summary>
        /// 重试加载
        /// </summary>
        void RetryLoadingFunc()
        {
            // If no retry callback is set, clicking Retry still hides the dialog.
            if(RetryLoadCallback != null)
            {
                RetryLoadCallback(CallData);
            }
            base.gameObject.SetActive(false);
        }


        protected override void OnExit()
        {
            base.OnExit();
        }

    }
}
