/*
 * Loads plugin modules on awake by passing each configured name to the bootstrapper's LoadModule.
 * An empty or null list only logs a message.
 */
using System.Collections.Generic;
using UnityEngine;
using FrameworkCore;
using FrameworkCore.Attribute;

namespace RenleNix
{
    public class DllImportBehaviour : VLComponent
    {
        [VLSerializeField]
        public List<string> dllNames = new List<string>();

        private void OnVLAwake()
        {
            if (dllNames == null || dllNames.Count == 0)
            {
                Debug.Log("Launcher.config中未配置需要初始化的插件");
                return;
            }

            // Modules load in list order, and a repeated name is passed on again as it is.
            foreach (string dllName in dllNames)
            {
                TomatoModule.Bootstrapper.Instance.LoadModule(dllName);
            }
        }
    }
}
