/*
 * Delete-confirmation dialog built on DlgBase, whose prefab and bundle are named by UIResInfo.
 * When the dialog enters, OnEnter binds the Cancel and OK buttons, turns on IsAutoClose and
 * attaches their listeners. Register then stores the call data and delete-all flag and shows the
 * dialog. OK hands both stored values to Callback before hiding the dialog. Cancel hides it
 * without calling back.
 */
using UnityEngine;
using ND3DPPTCommon;

namespace EltaTix
{
    using UnityEngine.UI;
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "DelItemTips.prefab")]
    public class DelItemTips : DlgBase {

        [ND3DPPTCommon.Extension.TransformBind("CanceBtn")]
        Button _CanceBtn;


        [ND3DPPTCommon.Extension.TransformBind("OkBtn")]
        Button _okBtn;


        public object[] CallData;


        private bool _isDelAll = false;

        /// <summary>
        /// 回调
        /// </summary>
        public UnityEngine.Events.UnityAction<object[], bool> Callback;

        [HideInInspector]
        public RectTransform Rect;

        protected override void OnEnter()
        {
            base.OnEnter();
            // The button fields are filled here on entry rather than in Awake, and the listeners
            // below depend on them.
            ND3DPPTCommon.Extension.UiBind.AutoSetField(this, base.transform);
            IsAutoClose = true;
            Rect = base.transform.GetComponent<RectTransform>();


            //关闭按钮
            _CanceBtn.onClick.AddListener(ClosePanel);
            //点击确定按钮 关闭该弹框
            _okBtn.onClick.AddListener(() =>
            {
                if (Callback != null)
                {
                    // The arguments are the data from the latest Register call and its delete-all
                    // flag, in that order.
                    Callback(CallData, _isDelAll);
                }
                base.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Only the stored values change here. The listeners attached in OnEnter read them when a
        /// button is clicked.
        /// </summary>
        public void Register(object[] callData, bool isDelAll)
        {
            this._isDelAll = isDelAll;
            CallData = callData;
            base.gameObject.SetActive(true);
        }

        void ClosePanel()
        {
            base.gameObject.SetActive(false);
        }


        protected override void OnExit()
        {
            base.OnExit();
        }

    }
}
