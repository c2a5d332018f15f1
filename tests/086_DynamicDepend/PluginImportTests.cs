using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using DynamicDepend;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.CSharp;
using RenleNix.UISystem;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.DynamicDepend
{
    [Collection("Program")]
    public class PluginImportTests
    {
        private const string PluginSource = @"
[Tomato.Modularity.Module(ModuleName = ""ZipPlugin"", OnDemand = true)]
public class ZipPluginModule : Tomato.Modularity.IModule
{
    public void Initialize(object parameter)
    {
    }

    [RenleNix.FrameworkAttribute.FrameworkMenuItem(""ZipPlugin/Hello"")]
    static void Hello()
    {
        UnityEngine.Debug.Log(""Hello from the imported plug-in"");
    }
}";

        [Fact]
        public void APluginZipIsImportedLoadedAndItsMenuEntryRuns()
        {
            string project = Path.GetDirectoryName(StartedProgram.DataPath);
            string package = Path.Combine(project, "Build", "ZipPlugin", "Plugins");
            Directory.CreateDirectory(package);
            Directory.CreateDirectory(Path.Combine(StartedProgram.DataPath, "Plugins"));
            CompilerParameters options = new CompilerParameters(new[] { typeof(Tomato.Modularity.IModule).Assembly.Location, typeof(Debug).Assembly.Location },
                Path.Combine(package, "ZipPlugin.dll"));
            Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(options, PluginSource).Errors);
            Directory.CreateDirectory(Path.Combine(project, "Imports"));
            new FastZip().CreateZip(Path.Combine(project, "Imports", "ZipPlugin.zip"), Path.Combine(project, "Build"), true, null);
            List<string> log = new List<string>();
            Application.logMessageReceived += (message, stack, type) => log.Add(message);

            StartedProgram.Input("click Canvas/Menu/插件管理", "click Canvas/Menu/插件管理/插件导入");
            DlgDynamicDepend dialog = FrameworkUIManager.GetInstance().GetPDType<DlgDynamicDepend>();
            PluginImportUtil.importFinish += dialog.Finish;
            PluginImportUtil.Import("Imports/ZipPlugin.zip");
            StartedProgram.Input(
                "click Canvas/DlgCommonTip(Clone)/Confirm",
                "click Canvas/DlgDynamicDepend(Clone)/Close",
                "click Canvas/Menu/ZipPlugin",
                "click Canvas/Menu/ZipPlugin/Hello");

            Assert.True(File.Exists(Path.Combine(StartedProgram.DataPath, "Managed", "ZipPlugin.dll")));
            Assert.False(Directory.Exists(Path.Combine(project, "Imports", "ZipPlugin")));
            Assert.Null(FrameworkUIManager.GetInstance().GetPDType<DlgCommonTip>());
            Assert.Contains("Hello from the imported plug-in", log);
        }
    }
}
