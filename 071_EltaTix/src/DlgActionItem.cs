/*
 * Binds a Toggle to a callback that receives both the toggle and its new value, so one handler can
 * serve several toggles; the constructor subscribes immediately and RemoveListenr undoes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class DlgActionItem
    {
        Toggle toggle;
        Action<Toggle, bool> listener;
        public DlgActionItem(Toggle toggle, Action<Toggle, bool> listener)
        {
            this.toggle = toggle;
            this.listener = listener;
            // Each instance adds its own handler, so a second RegisterListener call without
            // RemoveListenr would invoke the callback twice per change.
            RegisterListener();
        }

        /// <summary>
        /// 注册监听事件
        /// </summary>
        public void RegisterListener()
        {
            if (toggle != null)
                toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }
        /// <summary>
        /// 移除监听事件
        /// </summary>
        public void RemoveListenr()
        {
            if (toggle != null)
                toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }

        /// <summary>
        /// 监听内容修改
        /// </summary>
        void OnToggleValueChanged(bool isOn)
        {
            listener?.Invoke(toggle, isOn);
        }
    }
}
