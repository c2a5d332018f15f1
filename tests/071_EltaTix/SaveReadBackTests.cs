using System;
using System.IO;
using System.Linq;
using _3DPPT_IMAGE;
using EltaTix;
using GalroRo;
using PriviZo.PPTFile;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// A deck saved as .pptx through LibreOffice keeps the editor's own data of each page (the LO SDK's nd:e3d): opened
    /// again, its items come back as the editor made them.
    /// </summary>
    [Collection("Program")]
    public class SaveReadBackTests
    {
        private const string Titlebar = "Canvas/DlgMain(Clone)/Titlebar/";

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
        public void ADeckWithAPictureSavedClosedAndOpenedAgainHasItsPictureBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "readback-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string png = Path.Combine(folder, "picture.png");
            using (var bitmap = new System.Drawing.Bitmap(40, 20))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable);
            StartedProgram.Input("frames 120", "click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2", "choose " + png,
                "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/InsertImage/BtnInsertImage", "frames 10");
            FileInstance deck = FileManager.Instance.CurrentFile;
            ItemImageComp inserted = Assert.IsType<ItemImageComp>(Assert.Single(deck.CurrentPage.ListItems));

            string path = Path.Combine(folder, "deck.pptx");
            StartedProgram.Input("choose " + path, "click " + Titlebar + "BtnMenuPanel/BtnSavePanel/BtnSave");
            Until(() => deck.FilePath == path && !FileManager.Instance.GetFileIsDirty(deck));
            StartedProgram.Input("click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 5");
            Assert.Equal(-1, FileManager.Instance.GetFileIndex(deck));

            StartedProgram.Input("choose " + path, "click Canvas/DlgMain(Clone)/FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnOpenFile", "frames 3");
            Until(() => PPTFileRecord.Instance.GetFile(path) != null && FileManager.Instance.CurrentFile == PPTFileRecord.Instance.GetFile(path) && !FileOpeningCache.Instance.Contains(path));
            FileInstance opened = PPTFileRecord.Instance.GetFile(path);
            ItemImageComp image = Assert.IsType<ItemImageComp>(Assert.Single(opened.GetPage(0).ListItems));
            // The item is the one the editor made (its data; the open gives it a new id), not the slide's picture.
            Assert.Equal(inserted.Data.AbsolutePath, image.Data.AbsolutePath);
            Assert.Equal(inserted.Data.Width, image.Data.Width);
            // The opened deck stays the current file for the tests after this one.
        }
    }
}
