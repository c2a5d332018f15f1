/*
 * Drives the started program through its menus. Startup must create a Launcher object with its DLL
 * import and menu behaviours and initialize the three named modules. A menu click opens the
 * assembly list dialog, and closing that dialog writes the setting config file.
 */
using System.IO;
using System.Linq;
using FrameworkCore;
using FrameworkShell;
using Newtonsoft.Json.Linq;
using RenleNix;
using RenleNix.TomatoModule;
using RenleNix.UISystem;
using Tomato.Modularity;
using Xunit;

namespace Tests.FrameworkShell
{
    /// <summary>
    /// xUnit runs the tests in the "Program" collection one at a time, never in parallel with each
    /// other.
    /// </summary>
    [Collection("Program")]
    public class FrameworkShellTests
    {
        [Fact]
        public void TheShellStartsAndLoadsTheModulesLauncherConfigNames()
        {
            StartedProgram.Start();

            // The null check skips destroyed entries in the manager's list before names are
            // compared.
            VLGameObject launcher = VLGameObjectMgr.GetInstance().GetGameObjectList().First(go => go != null && go.Name == "Launcher");
            Assert.NotNull(launcher.GetComponent<DllImportBehaviour>());
            Assert.NotNull(launcher.GetComponent<MenuBehaviour>());
            ModuleInfo[] modules = Bootstrapper.Instance.Get().ModuleCatalog.Modules.ToArray();
            foreach (string name in new[] { "AssemblyPlugin", "PluginList", "DynamicDepend" })
            {
                // Single also fails if a module name appears twice in the catalog.
                Assert.Equal(ModuleState.Initialized, modules.Single(m => m.ModuleName == name).State);
            }
            Assert.NotNull(Player.Player.Find("Canvas/Menu/插件管理"));
        }

        [Fact]
        public void AMenuEntryOpensItsDialog()
        {
            // Each string clicks the object at that hierarchy path, in order: first the parent
            // menu entry, then its submenu entry.
            StartedProgram.Input("click Canvas/Menu/性能", "click Canvas/Menu/性能/配置白名单");

            Assert.NotNull(FrameworkUIManager.GetInstance().GetPDType<DlgAssemblyList>());
            Assert.NotNull(Player.Player.Find("Canvas/DlgAssemblyList(Clone)/Content/Item(Clone)[1]/Toggle"));
            // After the click, the submenu entry is no longer active in the hierarchy.
            Assert.False(Player.Player.Find("Canvas/Menu/性能/配置白名单").activeInHierarchy);
            StartedProgram.Input("click Canvas/DlgAssemblyList(Clone)/BtnClose");
            // Closing must remove the dialog from the UI manager, not only hide it.
            Assert.Null(FrameworkUIManager.GetInstance().GetPDType<DlgAssemblyList>());
        }

        [Fact]
        public void TheAssemblyWhiteListDialogSavesSettingConfig()
        {
            // The first listed assembly and the ShowLog switch are toggled before closing. The
            // file is read only after the close, so the assertions expect it to be written by
            // then.
            StartedProgram.Input(
                "click Canvas/Menu/性能",
                "click Canvas/Menu/性能/配置白名单",
                "click Canvas/DlgAssemblyList(Clone)/Content/Item(Clone)[1]/Toggle",
                "click Canvas/DlgAssemblyList(Clone)/ShowLog",
                "click Canvas/DlgAssemblyList(Clone)/BtnClose");

            JObject saved = JObject.Parse(File.ReadAllText(StartedProgram.ConfigPath("SettingConfig.json")));
            // The toggled first entry is expected under AssemblyBlackList as UnityEngine, with
            // WhiteListMode true and ShowLog false.
            Assert.Equal(new[] { "UnityEngine" }, saved["AssemblyBlackList"].ToObject<string[]>());
            Assert.False((bool)saved["ShowLog"]);
            Assert.True((bool)saved["WhiteListMode"]);
        }
    }
}
