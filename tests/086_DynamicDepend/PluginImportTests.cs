/*
 * Drives the plug-in import end to end through the started program. Each test compiles small
 * assemblies with the C# code provider and packs them with FastZip into a zip under the project's
 * Imports folder. It then imports that zip and checks which files land in the data path's Managed
 * and Plugins folders. The first test clicks through the import dialog by the paths of its UI
 * objects, calls PluginImportUtil.Import itself, and then runs the menu entry the loaded module
 * adds, reading Unity's log to see it ran. The second seeds installed copies of two assemblies so
 * the import meets two conflicts.
 */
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
using UnityEngine.UI;
using Xunit;

namespace Tests.DynamicDepend
{
    /// <summary>
    /// Puts these tests in the same xUnit collection as the other program tests, so they never run
    /// in parallel with them against the one started program and its UI.
    /// </summary>
    [Collection("Program")]
    public class PluginImportTests
    {
        /// <summary>
        /// Source of the plug-in: an on-demand module and a static method tagged as a framework
        /// menu item at ZipPlugin/Hello. The test later clicks that path and looks for the logged
        /// text.
        /// </summary>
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
            // The project folder is the parent of the data path. The build tree, the Imports
            // folder and the zip all live there, while installed files go under the data path.
            string project = Path.GetDirectoryName(StartedProgram.DataPath);
            // Build/ZipPlugin/Plugins is zipped from Build with relative paths, so the archive
            // holds ZipPlugin/Plugins/ZipPlugin.dll.
            string package = Path.Combine(project, "Build", "ZipPlugin", "Plugins");
            Directory.CreateDirectory(package);
            Directory.CreateDirectory(Path.Combine(StartedProgram.DataPath, "Plugins"));
            // References the assemblies that hold IModule and Debug so the source compiles against
            // them, and writes the output straight into the package folder.
            CompilerParameters options = new CompilerParameters(new[] { typeof(Tomato.Modularity.IModule).Assembly.Location, typeof(Debug).Assembly.Location },
                Path.Combine(package, "ZipPlugin.dll"));
            // Fails here if the plug-in does not compile, rather than later during the import.
            Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(options, PluginSource).Errors);
            Directory.CreateDirectory(Path.Combine(project, "Imports"));
            new FastZip().CreateZip(Path.Combine(project, "Imports", "ZipPlugin.zip"), Path.Combine(project, "Build"), true, null);
            List<string> log = new List<string>();
            // Collects every logged message from here on, so the menu entry's Debug.Log can be
            // checked at the end.
            Application.logMessageReceived += (message, stack, type) => log.Add(message);

            string dialog = "Canvas/DlgDynamicDepend(Clone)/";
            // Opens the plug-in menu and its import entry, then presses Choose and Confirm before
            // any file has been chosen.
            StartedProgram.Input("click Canvas/Menu/插件管理", "click Canvas/Menu/插件管理/插件导入", "click " + dialog + "Choose", "click " + dialog + "Confirm");
            // No file named: the open-file dialog is cancelled, nothing is listed and the import button stays off.
            Assert.Equal(0, Player.Player.Find(dialog + "Content").transform.childCount);
            // The dialog is still open, because Confirm did nothing without a chosen file.
            Assert.NotNull(Player.Player.Find(dialog + "Confirm"));

            // The choose input answers the next open-file dialog with the zip's path, so the
            // Choose click after it lists the zip.
            StartedProgram.Input("choose " + Path.Combine(project, "Imports", "ZipPlugin.zip"), "click " + dialog + "Choose");
            // The list text is the chosen names, each followed by a semicolon; here there is only
            // the one zip.
            Assert.Equal("ZipPlugin.zip;", Player.Player.Find(dialog + "Content").GetComponentInChildren<Text>().text);
            StartedProgram.Input("click " + dialog + "Confirm");
            // The confirm closes the dialog and waits for the import's end; it imports in the editor or on the Windows
            // player only (its own check), so the editor's import of the chosen package is called here.
            Assert.Null(Player.Player.Find(dialog + "Confirm"));
            // Nothing is installed yet, so the install checked below can only come from the direct
            // Import call.
            Assert.False(File.Exists(Path.Combine(StartedProgram.DataPath, "Managed", "ZipPlugin.dll")));
            // The path is relative to the project folder, matching where the zip was written.
            PluginImportUtil.Import("Imports/ZipPlugin.zip");
            // Dismisses the tip shown at the import's end, then opens the menu the newly loaded
            // module added and runs its Hello entry.
            StartedProgram.Input(
                "click Canvas/DlgCommonTip(Clone)/Confirm",
                "click Canvas/Menu/ZipPlugin",
                "click Canvas/Menu/ZipPlugin/Hello");

            // The assembly is installed into the data path's Managed folder.
            Assert.True(File.Exists(Path.Combine(StartedProgram.DataPath, "Managed", "ZipPlugin.dll")));
            // No ZipPlugin folder is left beside the zip once the import ends.
            Assert.False(Directory.Exists(Path.Combine(project, "Imports", "ZipPlugin")));
            Assert.Null(FrameworkUIManager.GetInstance().GetPDType<DlgCommonTip>());
            Assert.Contains("Hello from the imported plug-in", log);
        }

        [Fact]
        public void AConflictSkippedBeforeCoverAllKeepsTheInstalledFile()
        {
            string project = Path.GetDirectoryName(StartedProgram.DataPath);
            string plugins = Path.Combine(StartedProgram.DataPath, "Plugins");
            string package = Path.Combine(project, "BuildSkip", "SkipPkg", "Plugins");
            string managed = Path.Combine(StartedProgram.DataPath, "Managed");
            Directory.CreateDirectory(plugins);
            Directory.CreateDirectory(package);
            // Each name is compiled twice: an Old class into Plugins as the installed copy, and a
            // New class into the package. Their bytes differ, so a cover can be told apart from a
            // skip.
            foreach (string name in new[] { "SkipFirst", "SkipSecond" })
            {
                foreach (string folder in new[] { plugins, package })
                {
                    CompilerParameters options = new CompilerParameters(new string[0], Path.Combine(folder, name + ".dll"));
                    Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(options, "public class " + name + (folder == plugins ? "Old" : "New") + " { }").Errors);
                }
            }
            Directory.CreateDirectory(Path.Combine(project, "Imports"));
            // The archive is built from BuildSkip, so its entries start with SkipPkg/Plugins.
            new FastZip().CreateZip(Path.Combine(project, "Imports", "SkipPkg.zip"), Path.Combine(project, "BuildSkip"), true, null);
            try
            {
                // The import stops at a conflict and shows the file-manager tip. The test does not
                // assume which file is asked about first and reads it from the tip's text.
                PluginImportUtil.Import("Imports/SkipPkg.zip");
                string dialog = "Canvas/DlgFileManagerTip(Clone)/";
                // The conflict asked about first is the one skipped; the other is covered by "cover all".
                string skipped = Player.Player.Find(dialog + "Content").GetComponent<Text>().text.Contains("SkipFirst") ? "SkipFirst" : "SkipSecond";
                string covered = skipped == "SkipFirst" ? "SkipSecond" : "SkipFirst";
                // Keeps the installed copy's bytes from before the answers, to compare against
                // afterwards.
                byte[] installed = File.ReadAllBytes(Path.Combine(plugins, skipped + ".dll"));
                // Skip answers the first conflict, CoverAll answers every one left, and the last
                // click closes the closing tip.
                StartedProgram.Input("click " + dialog + "Skip", "click " + dialog + "CoverAll", "click Canvas/DlgCommonTip(Clone)/Confirm");

                // The skipped file keeps its old bytes in Plugins and gets no copy in Managed. The
                // covered one in Managed matches the package's build byte for byte.
                Assert.Equal(installed, File.ReadAllBytes(Path.Combine(plugins, skipped + ".dll")));
                Assert.False(File.Exists(Path.Combine(managed, skipped + ".dll")));
                Assert.Equal(File.ReadAllBytes(Path.Combine(package, covered + ".dll")), File.ReadAllBytes(Path.Combine(managed, covered + ".dll")));
            }
            finally
            {
                // Removes both names from Plugins and Managed even when an assertion fails, so
                // later imports meet no leftover conflicts. File.Delete on a missing file does
                // nothing.
                foreach (string name in new[] { "SkipFirst", "SkipSecond" })
                {
                    File.Delete(Path.Combine(plugins, name + ".dll"));
                    File.Delete(Path.Combine(managed, name + ".dll"));
                }
            }
        }
    }
}
