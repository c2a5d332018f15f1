using System;
using System.Diagnostics;
using System.IO;
using GalroRo;
using PriviZo.PPTFile;
using UnityEngine;
using Xunit;

namespace Tests.ValsaRo
{
    // The mobile editor (045) as the Player starts it with its launcher file (MobileLauncher.config: module
    // 3DPPTMobileEditor), each run its own Player process with its own temp and data folders; the recent-files list
    // (Record/RecentFile_Normal.json) names a two-page deck the fixture saved with the file manager.
    public class MobileEditorTests : IClassFixture<MobileEditorTests.Deck>
    {
        private const string Recent = "Canvas/DlgMain(Clone)/UpPanel/DlgRecentMainView(Clone)/DlgRecentFileView(Clone)/Down/Scroll View/Viewport/Content/ItemPrefab(Clone)/ScrollPanel/ItemPrefab(Clone)";
        private const string Pages = "Canvas/DlgMain(Clone)/UpPanel/DlgFilePageView(Clone)";
        private const string Bar = "Canvas/DlgMain(Clone)/DownPanel/DlgDownMenuBar(Clone)/";
        // The deck loads on a thread: the frames give it time.
        private const string Open = "click " + Recent + "\nframes 2000\n";
        private readonly Deck deck;

        public MobileEditorTests(Deck deck)
        {
            this.deck = deck;
        }

        public sealed class Deck : IDisposable
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "mobile045_" + Guid.NewGuid().ToString("N"));

            public Deck()
            {
                Directory.CreateDirectory(Folder);
                using (new Tests.Resources.ResFactoryFixture())
                {
                    global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(FileManager).Assembly);
                    Autofac.DependencyInjection.Init();
                    typeof(FileManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                    FileManager files = FileManager.Instance;
                    files.Initialize("");
                    FileInstance created = null;
                    bool? saved = null;
                    files.OnFileCreateCompeleted += (s, e) => created = e.File;
                    files.OnFileSaveCompeleted += (s, e) => saved = e.Result;
                    files.Create(true);
                    files.CreateBlankPage(created);
                    files.SetFileIsDirty(created, true);
                    files.Save(created, Path.Combine(Folder, "deck.3dpx"));
                    Tests.Resources.ResourceServerFixture.RunFramesUntil(() => saved != null);
                    Assert.True(saved);
                    files.CloseFile(created);
                    PlayerLoopHost.RunFrame();
                }
            }

            public void Dispose()
            {
                Directory.Delete(Folder, true);
            }
        }

        /// <summary>Runs the mobile editor on the input lines; its recent list names the given decks. The log.</summary>
        private string RunMobileEditor(string input, params string[] decks)
        {
            string data = Path.Combine(deck.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "Record"));
            string items = string.Join(",", Array.ConvertAll(decks, d => "{\"filePath\":\"" + d + "\",\"lastTime\":" + new DateTime(2020, 1, 1).Ticks + "}"));
            File.WriteAllText(Path.Combine(data, "Record/RecentFile_Normal.json"), "{\"isFixed\":false,\"itemList\":[" + items + "]}");
            var start = new ProcessStartInfo("mono", "Player.exe MobileLauncher.config")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["TMPDIR"] = data;
            start.EnvironmentVariables["UNITY_PERSISTENT_DATA_PATH"] = data;
            using (Process player = Process.Start(start))
            {
                player.StandardInput.Write("frames 30\n" + input + "quit\n");
                player.StandardInput.Close();
                player.ErrorDataReceived += (sender, e) => { };
                player.BeginErrorReadLine();
                string log = player.StandardOutput.ReadToEnd();
                Assert.True(player.WaitForExit(120000));
                Assert.Contains("初始化3DPPTMobileEditor模块", log);
                Assert.False(log.Contains("Nothing shown at"), log);
                return log + File.ReadAllText(Path.Combine(data, "Record/RecentFile_Normal.json"));
            }
        }

        private string DeckPath => Path.Combine(deck.Folder, "deck.3dpx");

        [Fact]
        public void TheMobileEditorStartsWithItsMainViewAndRecentFiles()
        {
            string log = RunMobileEditor("click " + Bar + "RecentTog\n", DeckPath);

            Assert.Contains("YanYi Mobile Start At", log);
            Assert.DoesNotContain("Open UI asset is null", log);
        }

        [Fact]
        public void TheStartCopiesTheScenesOutOfTheAppAssetsAndStartsTheSceneModule()
        {
            string log = RunMobileEditor("frames 30\n");

            Assert.DoesNotContain("PlatformNotSupportedException", log);
            // The scene list is read from the copy of StreamingAssets/Config/Scenes.
            Assert.Contains("本地场景数：1 ids:[Default]", log);
        }

        [Fact]
        public void APptxChosenFromTheDeviceOpensWithItsPagesNoneChosenOpensNothing()
        {
            string pptx = Tests.EltaTix.DocumentTests.MakePptx(deck.Folder);
            const string OpenButton = "click Canvas/DlgMain(Clone)/UpPanel/DlgRecentMainView(Clone)/DlgRecentTopMenubar(Clone)/Panel/OpenFileBtn\n";

            // The first chooser is cancelled; LibreOffice imports the deck from the second while the frames run.
            string log = RunMobileEditor(OpenButton + "frames 5\nchoose " + pptx + "\n" + OpenButton + "frames 10000\n"
                + "click " + Pages + "/Scroll View/Viewport/Content/Item(Clone)[1]\n");

            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "AndroidReceiver.ResponseBrowser"));
            Assert.Contains("Open compeleted " + pptx, log);
            Assert.Contains("pageIndex1", log);
            // Its items (the pictures the import makes of the shapes, the text, the picture) are built on the pages, their pictures loaded.
            Assert.Contains("元素场景节点创建完成", log);
            Assert.DoesNotContain("Method is Instance_OnItemAdded", log);
            Assert.DoesNotContain("Load WWW file Error", log);
        }

        [Fact]
        public void ADeckOpensFromTheRecentListAndItsPagesSwitch()
        {
            string log = RunMobileEditor(Open + "click " + Pages + "/Scroll View/Viewport/Content/Item(Clone)[1]\n", DeckPath);

            Assert.Contains("Open compeleted " + DeckPath, log);
            Assert.Contains("pageIndex1", log);
            // Opening it moved it up the recent list: it was last opened now.
            Assert.DoesNotContain(new DateTime(2020, 1, 1).Ticks.ToString(), log);
        }

        [Fact]
        public void TheDeckPlaysFromItsFirstPageAndTheBarLeavesPlay()
        {
            string item = "click " + Pages + "/Scroll View/Viewport/Content/Item(Clone)[1]\n";
            string log = RunMobileEditor(Open + item + "click " + Pages + "/TopPanel/PlayBtn\nframes 10\n"
                + "key Escape\nframes 40\nclick Canvas/DlgPlayState(Clone)/Top/BtnExit\n" + item, DeckPath);

            // Page 2, the start page as play starts, the first page again on leaving play, page 2 from the page list shown again.
            Assert.Matches("pageIndex1\\s+[^\\n]*pageIndex0\\s+[^\\n]*pageIndex0\\s+[^\\n]*pageIndex1", log);
        }

        [Fact]
        public void TheShareTabClosesTheRecentViewAndOpensNoViewOfItsOwn()
        {
            string log = RunMobileEditor("click " + Bar + "ShareTog\nframes 5\nclick " + Bar + "RecentTog\n" + Open, DeckPath);

            Assert.Contains("UI DlgShareMainView not found UIResInfo attribute", log);
            Assert.Contains("Open compeleted", log);
        }

        [Fact]
        public void ARecentEntryThatIsNoDeckIsNotOpened()
        {
            string notes = Path.Combine(deck.Folder, "notes.txt");
            File.WriteAllText(notes, "not a deck");

            string log = RunMobileEditor("click " + Recent + "\nframes 20\n", notes);

            Assert.Contains("不能打开该文档，未知文件", log);
            Assert.DoesNotContain("Open start load", log);
        }

        [Fact]
        public void AnEntryThatFailedToOpenIsTriedAgainWhenChosenAgain()
        {
            string notes = Path.Combine(deck.Folder, "again.txt");
            File.WriteAllText(notes, "not a deck");

            // Back from the page view to the recent list, and the same entry chosen again.
            string log = RunMobileEditor("click " + Recent + "\nframes 20\nclick " + Pages + "/TopPanel/BackBtn\nframes 5\nclick " + Recent + "\nframes 20\n", notes);

            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, "不能打开该文档，未知文件").Count);
        }

        [Fact]
        public void AFileUnpinnedStaysInTheRecentList()
        {
            const string Menu = "click Canvas/DlgFileItemOperate(Clone)/ItemBtnPrefab(Clone)[1]\nframes 5\n";

            // Pinned from its row's menu, then unpinned from the pinned row's, which comes first.
            string log = RunMobileEditor("click " + Recent + "/MoreBtn\n" + Menu + "click " + Recent + "/MoreBtn\n" + Menu, DeckPath);

            Assert.Contains("\"filePath\":\"" + DeckPath + "\"", log);
        }
    }
}
