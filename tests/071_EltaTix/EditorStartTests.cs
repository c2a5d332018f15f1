/*
 * Checks the editor's start and close: the main window and deck of the running editor, a second
 * Player process that refuses to start while this one runs, and the order in which modules are
 * released when a separate Player quits. RunPlayer starts Player.exe under mono with its temp
 * folder set, feeds it frames and quit, and returns its standard output as the log to search.
 */
using System;
using System.Diagnostics;
using System.IO;
using EltaTix;
using GalroRo;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    [Collection("Program")]
    public class EditorStartTests
    {
        [Fact]
        public void TheEditorStartsWithItsMainWindowAndAnEmptyDeck()
        {
            // Thirty frames let the start finish before the window and the lists are checked.
            StartedProgram.Input("frames 30");

            Assert.NotNull(AppManager.Instance);
            DlgMain main = UIManager.Instance.GetExistDlg<DlgMain>();
            Assert.True(main != null && main.gameObject.activeInHierarchy);
            // The deck it shows (the start's new deck, one page, unless the collection's other tests ran first and edited it).
            Assert.True(FileManager.Instance.CurrentFile.PageCount >= 1);
            Assert.NotNull(UIManager.Instance.GetExistDlg<PageViewList>());
        }

        [Fact]
        public void ASecondStartRefusesWhileTheEditorRuns()
        {
            // The editor here is started first; the second Player is then given the same system
            // temp folder.
            StartedProgram.Start();

            string log = RunPlayer(Path.GetTempPath());

            // The log must hold the first marker but not the second, and this process's AppManager
            // must still exist.
            Assert.Contains("初始化DynamicDepend模块", log);
            Assert.DoesNotContain("3DFramework用时", log);
            Assert.NotNull(AppManager.Instance);
        }

        [Fact]
        public void ClosingReleasesTheModulesInAppManagersOrder()
        {
            // A new, empty temp folder, so this Player shares no mutex with the running editor and
            // both starts and closes in full.
            string machine = Path.Combine(Path.GetTempPath(), "machine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(machine);

            string log = RunPlayer(machine);

            int ui = log.IndexOf("release ui module", StringComparison.Ordinal);
            int file = log.IndexOf("release file module", StringComparison.Ordinal);
            int update = log.IndexOf("release Update module", StringComparison.Ordinal);
            // IndexOf gives −1 when a line is absent, so ui > 0 requires the ui line to be
            // present; the three lines must then follow in this order, and the log serves as the
            // failure message.
            Assert.True(ui > 0 && ui < file && file < update, log);
        }

        /// <summary>The Player as its own program, on a machine whose temp folder (where the named mutexes live) is given.</summary>
        private static string RunPlayer(string temp)
        {
            var start = new ProcessStartInfo("mono", "Player.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // TMPDIR sets the temp folder that the Player process sees.
            start.EnvironmentVariables["TMPDIR"] = temp;
            using (Process player = Process.Start(start))
            {
                player.StandardInput.Write("frames 30\nquit\n");
                // Closing stdin after "frames 30" and "quit" ends the Player's input.
                player.StandardInput.Close();
                // Standard error is read asynchronously and dropped, so a full error pipe can't
                // stall the Player while stdout is read to its end.
                player.ErrorDataReceived += (sender, e) => { };
                player.BeginErrorReadLine();
                string log = player.StandardOutput.ReadToEnd();
                // Waits at most 120000 ms, which is two minutes, for the Player to exit.
                Assert.True(player.WaitForExit(120000));
                return log;
            }
        }
    }
}
