/*
 * Acts as the module's entry point, loaded on demand. Initialize logs the startup time and creates
 * a GameObject named AppManager that carries an AppManager component.
 */
using BasicOperation;
using Tomato.Modularity;
using UnityEngine;

namespace ValsaRo
{
    [Module(ModuleName = "3DPPTMobileEditor", OnDemand = true)]
    class PRIRAVEXAndroidEditorModule : IModule
    {
        #region IModule接口实现
        public void Initialize(object parameter)
        {
            LogHelper.Log("YanYi Mobile Start At " + Time.realtimeSinceStartup, LogHelper.LogType.Warning);
            new GameObject("AppManager", typeof(AppManager));
        }
        #endregion
    }
}
