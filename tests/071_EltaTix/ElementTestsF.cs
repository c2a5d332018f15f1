/*
 * Tests elements whose art comes from a local ResourceServerFixture or from shipped plugin
 * folders, then saves each one in a new deck, closes that deck and opens it again.
 * SavedClosedAndOpened and Close are shared by both tests. Each test swaps global state (the
 * resource hosts and the network monitor's checker) inside try and puts the defaults back in
 * finally, because later tests in the "Program" collection use the same singletons. The foreground
 * test points the monitor at a closed address so the monitor reports no network. The presenter
 * test serves the file the checker asks for, so the network reads as up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EltaTix;
using ForegroundComponent;
using GalroRo;
using GarreLor;
using PriviZo.NetMonitor;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using Tests.FrameworkShell;
using Tests.Resources;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// Elements whose art is shipped or served as a blank placeholder: a foreground (its bundle from the local resource
    /// server), the AI presenter (its character from ThirdPlugins/AIAssistant); each saved with a new deck and read back.
    /// </summary>
    [Collection("Program")]
    public class ElementTestsF
    {
        private const string Start = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/RightContainer/";
        /// <summary>
        /// The prefix ends in a slash because control names are appended to it directly.
        /// </summary>
        private const string Titlebar = "Canvas/DlgMain(Clone)/Titlebar/";

        /// <summary>
        /// Read on every access, since opening or adding a deck changes which file is current.
        /// </summary>
        private static PageInstance Page
        {
            get { return FileManager.Instance.CurrentFile.CurrentPage; }
        }

        /// <summary>The current deck saved as a .pptx at path by the title bar's save button, closed and opened again from the file menu.</summary>
        private static FileInstance SavedClosedAndOpened(string path)
        {
            // The deck is held because the current file changes once it is closed and reopened.
            FileInstance deck = FileManager.Instance.CurrentFile;
            // "choose" gives the save its path. The wait holds until the deck records that path
            // and is no longer dirty, so the file is fully written before the tab closes.
            StartedProgram.Input("choose " + path, "click " + Titlebar + "BtnMenuPanel/BtnSavePanel/BtnSave");
            StartedProgram.Until(() => deck.FilePath == path && !FileManager.Instance.GetFileIsDirty(deck));
            // The tab is found by the deck's index in the file manager, which the indexed path
            // uses.
            StartedProgram.Input("click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 5");
            StartedProgram.Input("choose " + path, "click Canvas/DlgMain(Clone)/FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnOpenFile", "frames 3");
            // Opening is complete only once the record knows the path, that file is current, and
            // it has left the opening cache.
            StartedProgram.Until(() => PPTFileRecord.Instance.GetFile(path) != null && FileManager.Instance.CurrentFile == PPTFileRecord.Instance.GetFile(path) && !FileOpeningCache.Instance.Contains(path));
            return PPTFileRecord.Instance.GetFile(path);
        }

        /// <summary>A new deck for the tests after this one, the opened one closed.</summary>
        private static void Close(FileInstance opened)
        {
            // A new deck is added before the opened one is closed, so a current file still exists
            // afterwards.
            StartedProgram.Input("click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                "click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(opened) + "]/Container/BtnCloseFile", "frames 5");
            Assert.NotNull(FileManager.Instance.CurrentFile);
        }

        [Fact]
        public void TheShippedForegroundIsDownloadedAppliedToAPageFromItsDialogAndSavedWithTheDeck()
        {
            const string Dlg = "Canvas/DlgForeground(Clone)/BGBottom/";
            string path = Path.Combine(Path.GetTempPath(), "foreground-" + Guid.NewGuid().ToString("N") + ".pptx");
            using (var platform = new ResourceServerFixture())
            {
                // The bundle of the foreground that ThirdPlugins/Foreground/blank/ForegroundInfo.json names.
                platform.Publish("Blank", "blank.ab", Encoding.UTF8.GetBytes("{\"Blank.prefab\": {\"name\": \"Blank\", \"components\": [{\"type\": \"UnityEngine.Transform\"}]}}"),
                    null, "71a2484e-0d9a-4c79-9a86-eb792ac550eb");
                // The original hosts are kept so finally can restore them.
                string ndr = ResFactory.Instance.GetNDRHost(), cs = ResFactory.Instance.GetCSHost();
                ResFactory.Instance.SetNDRHost(platform.Server.Url);
                ResFactory.Instance.SetCsHost(platform.Server.Url);
                // No online search (the network monitor finds no server): the dialog lists the local foregrounds at once.
                string closed;
                // Starting and then disposing a fixture gives a URL that nothing serves once the
                // fixture is disposed.
                using (var gone = new ResourceServerFixture())
                {
                    closed = gone.Server.Url;
                }
                PriviZo.NetMonitor.NetMonitor monitor = NetMonitorSingleton.Instance;
                // The checker polls only that closed address, so the monitor finds no server.
                monitor.CreateChecker(new HttpClientCheckerFactory(new List<string> { closed + "/up.txt" }, 0.2f));
                try
                {
                    // Waits until the monitor reports no network before the dialog opens, so the
                    // dialog lists the local foregrounds.
                    ResourceServerFixture.RunFramesUntil(() => !monitor.HasNetwork);
                    // The deck is not added until the LO parse manager reports that it is enabled.
                    StartedProgram.Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable);
                    StartedProgram.Input("frames 60", "click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                        "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2", "click " + Start + "BtnForeground", "frames 2",
                        "click Canvas/DlgMoreForeground(Clone)/Items/BtnSetForeground", "frames 5",
                        "click " + Dlg + "MainPanel/Scroll View/Viewport/Content/UIForegroundItem(Clone)/BtnApply");
                    // Apply fetches the bundle from the local server, and this waits until the
                    // page has a foreground decoration.
                    StartedProgram.Until(() => ForegroundControl.GetForegroundDecorationFromPage(Page) != null);
                }
                finally
                {
                    ResFactory.Instance.SetNDRHost(ndr);
                    ResFactory.Instance.SetCsHost(cs);
                    // Restores the monitor's checker with a UnityNetCheckerFactory.
                    monitor.CreateChecker(new UnityNetCheckerFactory());
                }
            }
            ForegroundDecoration foreground = ForegroundControl.GetForegroundDecorationFromPage(Page);
            Assert.Equal("blank", foreground.Data.id);
            Assert.True(foreground.Root.activeSelf);
            // The foreground's root is parented under the object named ForegroundCamera.
            Assert.Equal("ForegroundCamera", foreground.Root.transform.parent.name);
            Assert.Null(Player.Player.Find("Canvas/DlgLoadingForeground(Clone)"));
            StartedProgram.Input("click " + Dlg + "BGTop/BtnClose", "frames 2");

            // Saved, closed and opened again: the page's data names its foreground again, and it shows.
            FileInstance opened = SavedClosedAndOpened(path);
            // The reopened deck's first page names the same foreground, and its root is active.
            Assert.Equal("blank", ForegroundControl.GetForegroundDecorationFromPage(opened.GetPage(0)).Data.id);
            Assert.True(ForegroundControl.GetForegroundDecorationFromPage(opened.GetPage(0)).Root.activeSelf);
            // Leaves a new deck current for later tests.
            Close(opened);
        }

        [Fact]
        public void APresenterIsChosenInsertedGivenALineInItsDialogAndSavedWithTheDeck()
        {
            const string Choose = "Canvas/DlgAIAssistantChoose(Clone)/Container/Top/";
            const string Edit = "Canvas/DlgAIAssistantEdit(Clone)/Container/Top/";
            string path = Path.Combine(Path.GetTempPath(), "presenter-" + Guid.NewGuid().ToString("N") + ".pptx");
            using (var platform = new ResourceServerFixture())
            {
                // The network up (the choice asks for it): the monitor finds the server's file.
                Directory.CreateDirectory(Path.Combine(platform.Folder, "files"));
                // The file that the checker's URL below asks for, so the checker's requests
                // succeed.
                File.WriteAllText(Path.Combine(platform.Folder, "files", "up.txt"), "up");
                PriviZo.NetMonitor.NetMonitor monitor = NetMonitorSingleton.Instance;
                monitor.CreateChecker(new HttpClientCheckerFactory(new List<string> { platform.Server.Url + "/v0.1/static/up.txt" }, 0.2f));
                try
                {
                    // Waits until the monitor reports the network as up, because the presenter
                    // choice needs it.
                    ResourceServerFixture.RunFramesUntil(() => monitor.HasNetwork);
                    StartedProgram.Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable);
                    StartedProgram.Input("frames 60", "click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                        "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2",
                        "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/AIAssistantMenuBar(Clone)/AIButton", "frames 5");
                    // The chooser lists both local presenters, each registered at the start with its four clips (the bundles of
                    // ThirdPlugins/AIAssistant/AssetBundle/Windows/Local, cached under resource ids).
                    AIAssistantItem[] listed = Player.Player.Find(Choose + "Scroll View/Viewport/Content").GetComponentsInChildren<AIAssistantItem>();
                    // Both local presenters are listed, in this order.
                    Assert.Equal(new[] { "刘博士", "小猴子" }, listed.Select(item => item.GetData().Data.Name));
                    Dictionary<string, Dictionary<string, string>> clips = global::AIAssistant.CharacterAnimationData.Instance.DtAnimation;
                    // Each presenter's Url keys its clip table, and the sorted keys must be
                    // exactly these four clips.
                    Assert.All(listed, item => Assert.Equal(new[] { "Entrance", "Exeunt", "Idle", "Talk" }, clips[item.GetData().Data.Url].Keys.OrderBy(key => key)));
                    // Picks the first listed presenter. Next inserts it and opens the edit dialog.
                    StartedProgram.Input("click " + Choose + "Scroll View/Viewport/Content/ItemPrefab(Clone)", "frames 2", "click " + Choose + "Bottom/NextButton", "frames 20");

                    // The shipped character (ThirdPlugins/AIAssistant: its table and blank bundle) built under the item, its clips
                    // among the deck's resources.
                    var ai = Assert.IsType<AIAssistantComponent.ItemAIAssistant>(Assert.Single(Page.ListItems));
                    Assert.Equal("刘博士", ai.itemAIAAssistantData.characterData.Name);
                    // The character's object is a direct child of the item's root.
                    Assert.Same(ai.Root.transform, ai.character.CharacterObj.transform.parent);
                    string[] own = clips[ai.itemAIAAssistantData.characterData.Url].Values.ToArray();
                    // The presenter's clip ids are among the resources listed by the scene node
                    // data above the item.
                    Assert.Subset(new HashSet<string>(ai.Root.GetComponentInParent<CalsaVo.SceneNodeDataComponent>().DataResList), new HashSet<string>(own));
                    // Types the line into the first talk row's input field, commits it with
                    // Return, and closes the dialog with Finish.
                    StartedProgram.Input("type \"" + Edit + "Middle/Edit/Talk/Scroll View/Viewport/Content/1/InputField\" Welcome to the deck", "key Return", "frames 5",
                        "click " + Edit + "Bottom/FinishButton", "frames 10");
                    Assert.Equal("Welcome to the deck", Assert.Single(ai.itemAIAAssistantData.talkList).Content);
                    Assert.Null(Player.Player.Find("Canvas/DlgAIAssistantEdit(Clone)"));

                    FileInstance opened = SavedClosedAndOpened(path);
                    var read = Assert.IsType<AIAssistantComponent.ItemAIAssistant>(Assert.Single(opened.GetPage(0).ListItems));
                    Assert.Equal("刘博士", read.itemAIAAssistantData.characterData.Name);
                    Assert.Equal("Welcome to the deck", Assert.Single(read.itemAIAAssistantData.talkList).Content);
                    Assert.Subset(new HashSet<string>(read.Root.GetComponentInParent<CalsaVo.SceneNodeDataComponent>().DataResList), new HashSet<string>(own));
                    // After reopening, every clip id still resolves to a file path.
                    Assert.All(own, clip => Assert.False(string.IsNullOrEmpty(ResFactory.Instance.GetFilePathByResourceId(clip))));
                    Close(opened);
                }
                finally
                {
                    // Restores the monitor's checker with a UnityNetCheckerFactory, even when an
                    // assert failed.
                    monitor.CreateChecker(new UnityNetCheckerFactory());
                }
            }
        }
    }
}
