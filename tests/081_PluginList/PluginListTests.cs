/*
 * Runs the started program, clicks through the plug-in configuration dialog to change the module
 * list, and reads the written Launcher.config back to check the DllImportBehaviour component's
 * dllNames list.
 */
using System.Collections.Generic;
using FrameworkCore;
using RenleNix.UISystem;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.PluginList
{
    [Collection("Program")]
    public class PluginListTests
    {
        [Fact]
        public void ThePluginConfigDialogChangesTheModuleListAndWritesLauncherConfig()
        {
            const string dialog = "Canvas/DlgConfigPlugin(Clone)/Background/";
            // Rows: the ticked modules in launch order (AssemblyPlugin, PluginList, DynamicDepend, WeatherPlugin, 3DPPTEditor), then the others.
            StartedProgram.Input(
                "click Canvas/Menu/插件管理",
                "click Canvas/Menu/插件管理/插件配置",
                "click " + dialog + "Content/Item(Clone)[0]/Toggle",
                "click " + dialog + "Content/Item(Clone)[1]/Up",
                "click " + dialog + "BnClose");

            // BnClose must have closed the dialog, so no DlgConfigPlugin is left open.
            Assert.Null(FrameworkUIManager.GetInstance().GetPDType<DlgConfigPlugin>());
            VLPrefabDataMgr saved = VLPrefabDataMgr.ReadTemplateFile(StartedProgram.ConfigPath("Launcher.config"));
            VLComponentData dllImport = saved.GetComponentDataList(VLComponentType.VLComponent, "RenleNix.DllImportBehaviour")[0];
            // Unticking row 0 drops AssemblyPlugin from the ticked rows. Row 1 then holds
            // DynamicDepend, and Up moves it above PluginList, giving this order.
            Assert.Equal(new[] { "DynamicDepend", "PluginList", "WeatherPlugin", "3DPPTEditor" }, Names(dllImport));
        }

        /// <summary>
        /// Copies the dllNames JSON array into strings in their stored order, so the assert also
        /// checks launch order.
        /// </summary>
        private static string[] Names(VLComponentData data)
        {
            List<string> names = new List<string>();
            LitJson.JsonData array = data.GetJsonParamField("dllNames");
            for (int i = 0; i < array.Count; i++)
            {
                names.Add((string)array[i]);
            }
            return names.ToArray();
        }
    }
}
