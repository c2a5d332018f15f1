/*
 * On-demand module named ScenePlugin; Initialize ignores its parameter and calls
 * CustomTypeLoader.Instance.Init().
 */
using Tomato.Modularity;
using UnityEngine;

namespace SceneMgr._3DFrameworkPlugin
{
    [ModuleAttribute(ModuleName = "ScenePlugin", OnDemand = true)]
    public class ScenePlugin : IModule
    {
        #region IModule 成员

        public void Initialize(object parameter)
        {
            CustomTypeLoader.Instance.Init();
        }

        #endregion
    }
}
