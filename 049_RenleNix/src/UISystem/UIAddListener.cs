/*
 * Attaches a callback to a Button, Toggle, InputField or Slider found under a node by
 * Transform.Find, reporting success as a bool. A missing child is logged as an error and returns
 * false; a child without the expected component returns false without a log. Listeners are added,
 * never replaced, so repeated calls for the same control register the callback again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RenleNix.UISystem
{
    public static class UIAddListener
    {
        /// <summary>
        /// 添加按钮点击事件
        /// </summary>
        public static bool AddButtonListener(Transform node, string childPath, UnityAction uiCall)
        {
            // Transform.Find accepts a '/'-separated path of descendants relative to node; node
            // itself must not be null.
            var trans = node.Find(childPath);
            if (!trans)
            {
                Debug.LogErrorFormat("AddButtonListener error! childPath:{0}", childPath);
                return false;
            }
            var button = trans.GetComponent<Button>();
            if (!button || button.onClick == null) return false;

            button.onClick.AddListener(uiCall);
            return true;
        }

        /// <summary>
        /// 勾选框事件
        /// </summary>
        public static bool AddToggleListener(Transform node, string childPath, UnityAction<bool> uiCall)
        {
            var trans = node.Find(childPath);
            if (!trans)
            {
                Debug.LogErrorFormat("AddToggleListener error! childPath:{0}", childPath);
                return false;
            }
            var toggle = trans.GetComponent<Toggle>();
            if (!toggle || toggle.onValueChanged == null) return false;
            toggle.onValueChanged.AddListener(uiCall);
            return true;
        }

        /// <summary>
        /// 添加输入框输入完后回车的事件
        /// </summary>
        public static bool AddInputFieldListener(Transform node, string childPath, UnityAction<string> endEditCallback)
        {
            var trans = node.Find(childPath);
            if (!trans)
            {
                Debug.LogErrorFormat("AddInputFieldListener error! childPath:{0}", childPath);
                return false;
            }
            var inputField = trans.GetComponent<InputField>();
            // onEndEdit fires when editing ends, which also happens when the field loses focus,
            // not only on Enter.
            if (!inputField || inputField.onEndEdit == null) return false;
            inputField.onEndEdit.AddListener(endEditCallback);
            return true;
        }
        /// <summary>
        /// 添加进度条进度改变的事件
        /// </summary>
        public static bool AddSliderListener(Transform node, string childPath, UnityAction<float> uiCall)
        {
            var trans = node.Find(childPath);
            if (!trans)
            {
                Debug.LogErrorFormat("AddSliderListener error! childPath:{0}", childPath);
                return false;
            }
            var slider = trans.GetComponent<Slider>();
            if (!slider || slider.onValueChanged == null) return false;
            // The callback receives the slider's new value on every change.
            slider.onValueChanged.AddListener(uiCall);
            return true;
        }
    }
}
