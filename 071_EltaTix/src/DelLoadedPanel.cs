/*
 * MonoBehaviour panel version of the loaded-item delete prompt, bound to controls under "Root"
 * when it wakes. Register stores the call data and delete-all flag and shows the panel. OK reports
 * the data, the toggle state and the flag to Callback, then hides the panel. Close and Cancel hide
 * it without calling back. Unlike DelItemPanel, Register leaves the close button as it is.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class DelLoadedPanel : MonoBehaviour
    {
        [ND3DPPTCommon.Extension.TransformBind("Root/CloseBtn")]
        Button _closeBtn;


        [ND3DPPTCommon.Extension.TransformBind("Root/CanceBtn")]
        Button _CanceBtn;

        [ND3DPPTCommon.Extension.TransformBind("Root/OkBtn")]
        Button _okBtn;


        [ND3DPPTCommon.Extension.TransformBind("Root/Toggle")]
        Toggle _tog;


        public object[] CallData;
        private bool _isDelAll = false;




        public UnityEngine.Events.UnityAction<object[], bool, bool> Callback;

        [HideInInspector]
        public RectTransform Rect;

        private void Awake()
        {
            ND3DPPTCommon.Extension.UiBind.AutoSetField(this, base.transform);
            Rect = base.gameObject.GetComponent<RectTransform>();

            //关闭按钮
            _closeBtn.onClick.AddListener(ClosePanel);
            _CanceBtn.onClick.AddListener(ClosePanel);
            //点击确定按钮 关闭该弹框
            _okBtn.onClick.AddListener(()=> 
            {
                if(Callback != null)
                {
                    // The argument order is data, toggle, delete-all flag, which differs from the
                    // order of Register's parameters.
                    Callback(CallData, _tog.isOn, _isDelAll);
                }
                base.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// The toggle is not reset here, so a new registration starts with whatever state the
        /// toggle was left in.
        /// </summary>
        public void Register(object[] callData, bool isDelAll)
        {
            this.CallData = callData;
            this._isDelAll = isDelAll;
            base.gameObject.SetActive(true);
        }

        void ClosePanel()
        {
            base.gameObject.SetActive(false);    
        }
    }
}
