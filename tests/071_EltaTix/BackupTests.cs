using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EltaTix;
using GalroRo;
using PriviZo.PPTFile;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;
using DI = global::Autofac.DependencyInjection;

namespace Tests.EltaTix
{
    /// <summary>
    /// The editor's automatic backup of a changed deck (AutoBackup on the main window's title bar) and its restore.
    /// </summary>
    [Collection("Program")]
    public class BackupTests
    {
        private const string Menu = "Canvas/Dlg3DPPTSetting(Clone)/container/";
        private const string Tabs = "Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList/";
        private const string Alert = "Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/";

        public BackupTests()
        {
            // The editor's deferred start (LibreOffice, which writes the backup) has run.
            StartedProgram.Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable, 120);
        }

        /// <summary>A new deck from the file menu, changed by a page added from the page list's button.</summary>
        private static FileInstance ChangedDeck()
        {
            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn", "click " + Menu + "BtnNewFile", "frames 3");
            AddPage();
            return FileManager.Instance.CurrentFile;
        }

        private static void AddPage()
        {
            Transform list = UIManager.Instance.GetExistDlg<PageViewList>().transform;
            string path = list.name;
            for (Transform parent = list.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            StartedProgram.Input("click " + path + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 3");
        }

        /// <summary>The deck closed from its tab without saving.</summary>
        private static void Close(FileInstance deck)
        {
            StartedProgram.Input("click " + Tabs + "FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 3");
            StartedProgram.Input("click " + Alert + "BtnConfirmCenter", "frames 3");
        }

        [Fact]
        public void AChangedDeckIsBackedUpAfterTheIntervalAndRecorded()
        {
            AutoBackupConfig config = DI.Container.Resolve<BackupSystem>().AutoBackupConfig;
            int interval = config.autoBackupTimeInterval;
            // The backup turned on with the interval the backup settings dialog sets (in seconds).
            config.autoBackupTimeInterval = 1;
            config.isSysEnable = true;
            try
            {
                FileInstance deck = ChangedDeck();
                StartedProgram.Until(() => SqliteManager.SelectBackups(deck.Data.Id).Count > 0, 120);

                BackupModel backup = SqliteManager.SelectBackups(deck.Data.Id)[0];
                Assert.Equal(2, backup.pageCount);
                Assert.True(File.Exists(backup.filePath.Replace('\\', '/')), backup.filePath);
                Assert.Equal(PublicSettingManager.Instance.AutoBackupPath, Path.GetDirectoryName(Path.GetDirectoryName(backup.filePath.Replace('\\', '/'))));
                Assert.False(string.IsNullOrEmpty(backup.themeName));
                Close(deck);
            }
            finally
            {
                config.autoBackupTimeInterval = interval;
                config.isSysEnable = false;
            }
        }

        [Fact]
        public void ARecentDeckWhoseFileIsGoneOffersItsBackupAndRestoresIt()
        {
            AutoBackupConfig config = DI.Container.Resolve<BackupSystem>().AutoBackupConfig;
            int interval = config.autoBackupTimeInterval;
            string path = Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N") + ".pptx");
            FileInstance deck = ChangedDeck();
            StartedProgram.Input("choose " + path, "click Canvas/DlgMain(Clone)/FileBtn", "click " + Menu + "BtnSaveOther", "frames 3");
            StartedProgram.Until(() => File.Exists(path) && !FileManager.Instance.GetFileIsDirty(deck), 120);
            config.autoBackupTimeInterval = 1;
            config.isSysEnable = true;
            try
            {
                // Changed again (a third page) and backed up; then the saved file is gone.
                AddPage();
                StartedProgram.Until(() => SqliteManager.SelectBackups(deck.Data.Id).Count > 0, 120);
            }
            finally
            {
                config.autoBackupTimeInterval = interval;
                config.isSysEnable = false;
            }
            Close(deck);
            File.Delete(path);

            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn");
            Transform list = Player.Player.Find("Canvas/DlgRecentlyFile(Clone)/ShowPanel/BodyPanel/Scroll View/Viewport/Content").transform;
            int item = Enumerable.Range(0, list.childCount).First(i => list.GetChild(i).GetComponent<RecentlyFileItem>().currentFileInfo.FilePath == path);
            StartedProgram.Input("click Canvas/DlgRecentlyFile(Clone)/ShowPanel/BodyPanel/Scroll View/Viewport/Content/RecentlyFileItem(Clone)[" + item + "]");
            // Its backup is offered: the right button restores it (opens the backup's copy).
            StartedProgram.Input("click " + Alert + "BtnConfirmRight", "frames 3");
            StartedProgram.Until(() => FileManager.Instance.CurrentFile != deck && FileManager.Instance.CurrentFile.FilePath.Contains(PublicSettingManager.Instance.AutoBackupPath) && FileManager.Instance.CurrentFile.PageCount == 3, 120);
            Assert.Null(Player.Player.Find(Alert));
            Close(FileManager.Instance.CurrentFile);
        }

        [Fact]
        public void AfterARunThatEndedWithoutClosingTheNextStartOffersItsBackups()
        {
            // A machine of its own whose saved backup settings ask for a backup every second.
            string machine = Path.Combine(Path.GetTempPath(), "backup-machine-" + Guid.NewGuid().ToString("N"));
            string backups = Path.Combine(machine, "config", "3DFramework", "AutoBackup");
            Directory.CreateDirectory(backups);
            File.WriteAllText(Path.Combine(backups, "AutoBackupConfig.json"), "{\"isSysEnable\":true,\"autoBackupTimeInterval\":1,\"hardDiskMinSpace\":200}");
            const string offer = "Canvas/DlgMain(Clone)/AutoBackupPanel/CloseBtn";

            // The first run changes its deck, is backed up and quits without the window's close button.
            RunPlayer(machine, "frames 300\nclick Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)/Bottom/BottomContainer/Btn_AddNewPage\nframes 900\nquit\n");
            Assert.Contains("\"abnormalExit\": true", File.ReadAllText(Path.Combine(backups, "AutoBackupConfig.json")));
            // The next start shows the offer (its close button hides it: the second click finds nothing shown).
            string log = RunPlayer(machine, "frames 60\nclick " + offer + "\nclick " + offer + "\nquit\n");
            Assert.Equal(1, log.Split(new[] { "Nothing shown at " + offer }, StringSplitOptions.None).Length - 1);
        }

        /// <summary>The Player as its own program on the given machine (temp and config folders), fed the given input.</summary>
        private static string RunPlayer(string machine, string input)
        {
            var start = new ProcessStartInfo("mono", "Player.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            Directory.CreateDirectory(Path.Combine(machine, "tmp"));
            start.EnvironmentVariables["TMPDIR"] = Path.Combine(machine, "tmp");
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(machine, "config");
            using (Process player = Process.Start(start))
            {
                player.StandardInput.Write(input);
                player.StandardInput.Close();
                string errors = string.Empty;
                player.ErrorDataReceived += (sender, e) => errors += e.Data + "\n";
                player.BeginErrorReadLine();
                string log = player.StandardOutput.ReadToEnd();
                Assert.True(player.WaitForExit(180000));
                return log + errors;
            }
        }
    }
}
