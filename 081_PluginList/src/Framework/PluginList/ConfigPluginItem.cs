/*
 * One row of the plugin configuration dialog. Awake finds the Up, Down and Toggle children and
 * sends their events to three callbacks that the owner sets, each given the module name stored by
 * Init. Init repaints the row for a name and a checked state without firing the toggle callback.
 */
using RenleNix.UISystem;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Framework.PluginList
{
    public class ConfigPluginItem : MonoBehaviour
    {
        public Button mBtnUp;
        public Button mBtnDown;
        public Toggle mToggle;
        public Text mContent;


        // 点击某个toggle时触发，参数:moduleName,isOn
        public System.Action<string, bool> OnToggleChange;
        /// <summary>
        /// Called with the module name when Up is pressed; if null, the press is ignored.
        /// </summary>
        public System.Action<string> OnUpBtnClick;
        public System.Action<string> OnDownBtnClick;


        /// <summary>
        /// Set only by Init, and only when the row has its own Text; before that the callbacks pass
        /// null.
        /// </summary>
        private string moduleName;

        private void Awake()
        {
            FrameworkUIBind bind = new FrameworkUIBind(this.transform);

            // The label is the Text on the row object itself, not on a child.
            mContent = transform.GetComponent<Text>();
            mBtnUp = bind.GetComponent<Button>("Up");
            if (mBtnUp)
            {
                mBtnUp.onClick.AddListener(OnIndexUp);
            }
            mBtnDown = bind.GetComponent<Button>("Down");
            if (mBtnDown)
            {
                mBtnDown.onClick.AddListener(OnIndexDown);
            }
            mToggle = bind.GetComponent<Toggle>("Toggle");
            if (mToggle)
            {
                mToggle.onValueChanged.AddListener(OnToggleClick);
            }
        }

        public void Init(string moduleName, bool isCheck)
        {
            if (mToggle)
            {
                // Setting isOn fires onValueChanged when the value changes, so the callback is
                // detached meanwhile; otherwise the owner would edit its lists and refresh again.
                var tempSelf = OnToggleChange;
                OnToggleChange = null;
                mToggle.isOn = isCheck;
                OnToggleChange = tempSelf;
            }
            if (mContent)
            {
                this.moduleName = moduleName;
                mContent.text = moduleName;
            }
            if (mBtnUp)
            {
                // Reorder buttons are shown only on checked rows, so unchecked names never reach
                // the Up or Down callbacks.
                mBtnUp.gameObject.SetActive(isCheck);
            }
            if (mBtnDown)
            {
                mBtnDown.gameObject.SetActive(isCheck);
            }
        }

        private void OnIndexUp()
        {
            if (OnUpBtnClick != null)
            {
                OnUpBtnClick(moduleName);
            }
        }
        private void OnIndexDown()
        {
            if (OnDownBtnClick != null)
            {
                OnDownBtnClick(moduleName);
            }
        }

        private void OnToggleClick(bool isOn)
        {
            if (OnToggleChange != null)
            {
                OnToggleChange(moduleName, isOn);
            }
        }
    }
}
