/*
 * Registers an on-demand module whose only job is a framework menu entry that opens
 * DlgAssemblyList through the framework UI manager.
 */
using Framework.PluginList;
using RenleNix;
using RenleNix.UISystem;
using Tomato;
using Tomato.Modularity;


namespace FrameworkShell
{
    [ModuleAttribute(ModuleName = "AssemblyPlugin", OnDemand = true)]
    public class AssemblyModule : IModule
    {
        public void Initialize(object parameter)
        {
        }

        [RenleNix.FrameworkAttribute.FrameworkMenuItemAttribute("性能/配置白名单")]
        private static void OnMenuResClassify()
        {
            ShowDlg();
        }

        private static void ShowDlg()
        {
            FrameworkUIManager.GetInstance().OpenWnd<DlgAssemblyList>(false);
        }
    }
}
