/*
 * Confirmation panel that fills its buttons from child transforms on Awake and keeps the call data
 * and delete-all flag it was handed. Register loads the data and shows the panel. The OK button
 * passes both values to Callback and then hides the panel. Close and Cancel only hide it and never
 * call back. Once a single-item Register hides the close button, this class never shows it again,
 * so it stays hidden for later registrations.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class DelItemPanel : MonoBehaviour
    {
        [ND3DPPTCommon.Extension.TransformBind("Root/CloseBtn")]
        Button _closeBtn;


        [ND3DPPTCommon.Extension.TransformBind("Root/CanceBtn")]
        Button _CanceBtn;

        [ND3DPPTCommon.Extension.TransformBind("Root/OkBtn")]
        Button _okBtn;


        public object[] CallData;

        private bool _isDelAll = false;




        public UnityEngine.Events.UnityAction<object[], bool> Callback;

        [HideInInspector]
        public RectTransform Rect;

        private void Awake()
        {
            // The button fields are not assigned anywhere else in this class, so this call has to
            // run before the listeners below are attached.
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
                    // The callback runs before the panel is hidden, so it still sees the panel as
                    // active.
                    Callback(CallData, _isDelAll);
                }
                base.gameObject.SetActive(false);
            });
        }

        public void Register(object[] callData, bool isDelAll)
        {
            _isDelAll = isDelAll;

            // Only a delete-all request keeps the close button visible.
            if (!isDelAll) {
                _closeBtn.gameObject.SetActive(false);
            }

            CallData = callData;
            base.gameObject.SetActive(true);
        }

        void ClosePanel()
        {
            base.gameObject.SetActive(false); 
        }

    }

}
