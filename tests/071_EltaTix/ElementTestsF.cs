using System;
using System.IO;
using System.Text;
using EltaTix;
using ForegroundComponent;
using GalroRo;
using GarreLor;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using Tests.FrameworkShell;
using Tests.Resources;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// Elements whose art the resource platform serves (here the local resource server, the art a blank placeholder).
    /// </summary>
    [Collection("Program")]
    public class ElementTestsF
    {
        private const string Start = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/RightContainer/";
        private const string Titlebar = "Canvas/DlgMain(Clone)/Titlebar/";

        private static PageInstance Page
        {
            get { return FileManager.Instance.CurrentFile.CurrentPage; }
        }

        private static void Until(Func<bool> done)
        {
            for (int i = 0; i < 1200 && !done(); i++)
            {
                System.Threading.Thread.Sleep(50);
                StartedProgram.Input("frames 1");
            }
            Assert.True(done());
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
                string ndr = ResFactory.Instance.GetNDRHost(), cs = ResFactory.Instance.GetCSHost();
                ResFactory.Instance.SetNDRHost(platform.Server.Url);
                ResFactory.Instance.SetCsHost(platform.Server.Url);
                try
                {
                    Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable);
                    StartedProgram.Input("frames 60", "click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                        "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2", "click " + Start + "BtnForeground", "frames 2",
                        "click Canvas/DlgMoreForeground(Clone)/Items/BtnSetForeground", "frames 5",
                        "click " + Dlg + "MainPanel/Scroll View/Viewport/Content/UIForegroundItem(Clone)/BtnApply");
                    Until(() => ForegroundControl.GetForegroundDecorationFromPage(Page) != null);
                }
                finally
                {
                    ResFactory.Instance.SetNDRHost(ndr);
                    ResFactory.Instance.SetCsHost(cs);
                }
            }
            ForegroundDecoration foreground = ForegroundControl.GetForegroundDecorationFromPage(Page);
            Assert.Equal("blank", foreground.Data.id);
            Assert.True(foreground.Root.activeSelf);
            Assert.Equal("ForegroundCamera", foreground.Root.transform.parent.name);
            Assert.Null(Player.Player.Find("Canvas/DlgLoadingForeground(Clone)"));
            StartedProgram.Input("click " + Dlg + "BGTop/BtnClose", "frames 2");

            // Saved, closed and opened again: the page's data names its foreground again.
            FileInstance deck = FileManager.Instance.CurrentFile;
            StartedProgram.Input("choose " + path, "click " + Titlebar + "BtnMenuPanel/BtnSavePanel/BtnSave");
            Until(() => deck.FilePath == path && !FileManager.Instance.GetFileIsDirty(deck));
            StartedProgram.Input("click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 5");
            StartedProgram.Input("choose " + path, "click Canvas/DlgMain(Clone)/FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnOpenFile", "frames 3");
            Until(() => PPTFileRecord.Instance.GetFile(path) != null && FileManager.Instance.CurrentFile == PPTFileRecord.Instance.GetFile(path) && !FileOpeningCache.Instance.Contains(path));
            FileInstance opened = PPTFileRecord.Instance.GetFile(path);
            Assert.Equal("blank", ForegroundControl.GetForegroundDecorationFromPage(opened.GetPage(0)).Data.id);
            // A new deck for the tests after this one, the opened one closed.
            StartedProgram.Input("click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                "click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(opened) + "]/Container/BtnCloseFile", "frames 5");
            Assert.NotNull(FileManager.Instance.CurrentFile);
        }
    }
}
