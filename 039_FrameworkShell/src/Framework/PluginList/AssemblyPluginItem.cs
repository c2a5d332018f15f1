/*
 * Shows one assembly name with a check toggle and reports user changes to OnToggleChange as
 * (assemblyName, isOn). Awake binds the row's own Text and a child Toggle, so it must run before
 * Init.
 */
using System;
using Newtonsoft.Json;
using RenleNix.UISystem;
using UnityEngine;
using UnityEngine.UI;

namespace Framework.PluginList
{
    public class AssemblyPluginItem : MonoBehaviour
    {
        public Toggle mToggle;
        public Text mContent;

        public Action<string, bool> OnToggleChange;

        public string assemblyName;

        private void Awake()
        {
            FrameworkUIBind uiBind = new FrameworkUIBind(transform);
            mContent = transform.GetComponent<Text>();
            mToggle = uiBind.GetComponent<Toggle>("Toggle");
            if (mToggle)
            {
                mToggle.onValueChanged.AddListener(OnToggleClick);
            }
        }

        public void Init(string assemblyName,bool isCheck)
        {
            if (mToggle)
            {
                // The callback is parked while isOn is set, because a changed isOn raises
                // onValueChanged and would report the initial state as a user edit.
                var tempAction = OnToggleChange;
                OnToggleChange = null;
                mToggle.isOn = isCheck;
                OnToggleChange = tempAction;
            }

            if (mContent)
            {
                // Stored only when a Text exists; without one the row reports a null name.
                this.assemblyName = assemblyName;
                mContent.text = assemblyName;
            }
        }

        void OnToggleClick(bool isOn)
        {
            if (OnToggleChange != null)
            {
                OnToggleChange(assemblyName, isOn);
            }
        }
    }
}
