/*
 * Registers an on-demand module whose only entry point is a framework menu item that opens the
 * plugin import dialog.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using RenleNix;
using RenleNix.FrameworkAttribute;
using RenleNix.UISystem;
using Tomato.Modularity;

namespace DynamicDepend
{
    [Module(ModuleName = "DynamicDepend", OnDemand = true)]
    public class DynamicDependModule : IModule
    {
        Transform m_trCanvas;

        /// <summary>
        /// Nothing is set up at load, since the static menu handler below needs no module state.
        /// </summary>
        public void Initialize(object parameter)
        {
        }


        [FrameworkMenuItem("插件管理/插件导入", 48)]
        static void OnMenuShowUI()
        {
            FrameworkUIManager.GetInstance().OpenWnd<DlgDynamicDepend>(false);
        }
    }
}
