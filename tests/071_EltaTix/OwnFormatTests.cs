/*
 * Saves a deck in the editor's own format, reopens it from the File menu, and checks that a
 * missing file opens nothing. The constructor creates a unique temp folder and waits until
 * LOParseManager is enabled, so the editor is ready before any input. OpenFromFileMenu queues the
 * path for the Player's "choose" step and then clicks Open in the File menu's dialog. The first
 * test builds a two-page deck holding a rectangle, saves it with SaveFile.DoSave, closes it,
 * reopens it and compares pages and shape.
 */
using System;
using System.IO;
using EltaTix;
using GalroRo;
using PriviZo.PPTFile;
using PriviZo.ShapeComponent;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>The editor's own file format (.3dpx: 022's scene package, written and read through 074's ND3DPAdapter).</summary>
    [Collection("Program")]
    public class OwnFormatTests
    {
        private const string Menu = "Canvas/Dlg3DPPTSetting(Clone)/container/";
        private const string PageList = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)";
        /// <summary>
        /// A GUID-named folder under the temp path, shared by both tests because it is static, so
        /// file names cannot clash with earlier runs.
        /// </summary>
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "ownformat-" + Guid.NewGuid().ToString("N"));

        public OwnFormatTests()
        {
            Directory.CreateDirectory(Dir);
            // The editor's deferred start has run.
            StartedProgram.Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable, 120);
        }

        private static void OpenFromFileMenu(string path)
        {
            // The path is queued before the clicks so that it is ready when the Open button asks
            // for a file.
            StartedProgram.Input("choose " + path, "click Canvas/DlgMain(Clone)/FileBtn", "click " + Menu + "BtnOpenFile", "frames 3");
        }

        [Fact]
        public void ADeckSavedInTheEditorsOwnFormatOpensFromTheFileMenuWithItsPages()
        {
            // Makes a new deck, adds a page, opens the shape menu, picks a rectangle preset and
            // clicks to place it on the new page.
            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn", "click " + Menu + "BtnNewFile", "frames 3",
                "click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/InsertToggle", "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/Top/InsertShape/BtnInsertShape", "frames 3",
                "click Canvas/DlgGeometryView(Clone)/Containter/Scroll View/Viewport/Content/PresetPart/rectangle/ItemGroup/2_4", "frames 3", "key Mouse0", "frames 5");
            FileInstance deck = FileManager.Instance.CurrentFile;
            // A new deck starts with one page, so a count of two shows the added page.
            Assert.Equal(2, deck.PageCount);
            Assert.IsType<ItemShape2D>(Assert.Single(deck.GetPage(1).ListItems));
            // No menu writes a .3dpx (the save dialogs' paths go to LibreOffice's .pptx save only): the editor's own
            // save does (its pages' resources gathered, then FileManager's save).
            string path = Path.Combine(Dir, "own.3dpx");
            SaveFile.DoSave(deck, path);
            // Saving runs across frames; it is complete once the deck carries the new path and is
            // no longer dirty.
            StartedProgram.Until(() => deck.FilePath == path && !FileManager.Instance.GetFileIsDirty(deck), 120);
            StartedProgram.Input("click Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 3");
            // A GetFileIndex of -1 means the deck is no longer open.
            Assert.Equal(-1, FileManager.Instance.GetFileIndex(deck));

            OpenFromFileMenu(path);
            // Its pages come one by one as the adapter loads them.
            StartedProgram.Until(() => FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile == FileManager.Instance.GetFile(path) && FileManager.Instance.CurrentFile.PageCount == 2, 120);
            FileInstance opened = FileManager.Instance.CurrentFile;
            // Reopening gives a new FileInstance, not the closed one.
            Assert.NotSame(deck, opened);
            // The rectangle drawn on the second page comes back with it.
            StartedProgram.Until(() => opened.GetPage(1).ListItems.Count == 1, 120);
            Assert.Equal(ShapeBasicType.rectangle, ((ItemDataShape2D)Assert.IsType<ItemShape2D>(opened.GetPage(1).ListItems[0]).Data).CurrentShape);
            StartedProgram.Input("click Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.CurrentFileIndex + "]/Container/BtnCloseFile", "frames 3");
            // After its tab is closed, the reopened file is no longer open.
            Assert.Null(FileManager.Instance.GetFile(path));
        }

        [Fact]
        public void ADeckFileThatIsMissingOpensNothing()
        {
            int files = FileManager.Instance.FileCount;
            string path = Path.Combine(Dir, "missing.3dpx");
            OpenFromFileMenu(path);
            StartedProgram.Input("frames 10");
            // A missing file adds no deck and is not cached as opening.
            Assert.Equal(files, FileManager.Instance.FileCount);
            Assert.False(FileOpeningCache.Instance.Contains(path));
            // The File menu's dialog has closed.
            Assert.Null(Player.Player.Find("Canvas/Dlg3DPPTSetting(Clone)"));
        }
    }
}
