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

namespace Tests.EltaTix
{
    /// <summary>
    /// The editor's documents, from its file menu (the logo button), the recent files beside it and the file tabs.
    /// </summary>
    [Collection("Program")]
    public class DocumentTests
    {
        private const string Menu = "Canvas/Dlg3DPPTSetting(Clone)/container/";
        private const string Tabs = "Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList/";
        private const string Alert = "Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/";
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "documents-" + Guid.NewGuid().ToString("N"));

        public DocumentTests()
        {
            Directory.CreateDirectory(Dir);
            // The editor's deferred start (the LibreOffice import and save among it) has run.
            Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable);
        }

        private static void FileMenu(string button)
        {
            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn", "click " + Menu + button, "frames 3");
        }

        private static void Until(Func<bool> done, int seconds = 120)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                StartedProgram.Input("frames 5");
            }
            Assert.True(done());
        }

        /// <summary>A new deck from the file menu: the editor's current file.</summary>
        private static FileInstance NewDeck()
        {
            int files = FileManager.Instance.FileCount;
            FileMenu("BtnNewFile");
            Assert.Equal(files + 1, FileManager.Instance.FileCount);
            return FileManager.Instance.CurrentFile;
        }

        /// <summary>The close button on the file's tab.</summary>
        private static void CloseTab(FileInstance file)
        {
            Transform list = Player.Player.Find(Tabs).transform;
            int index = Enumerable.Range(0, list.childCount).Select(list.GetChild).Where(t => t.name == "FileTab(Clone)").ToList()
                .FindIndex(t => FileManager.Instance.GetFileIndex(file) == FileManager.Instance.GetFileIndex(file) && t.GetComponentInChildren<UnityEngine.UI.Text>().text == file.FileName);
            StartedProgram.Input("click " + Tabs + "FileTab(Clone)[" + index + "]/Container/BtnCloseFile", "frames 3");
        }

        /// <summary>The deck imported from the .pptx at path, once the import has ended: the current file.</summary>
        private static FileInstance Opened(string path)
        {
            Until(() => PPTFileRecord.Instance.GetFile(path) != null && FileManager.Instance.CurrentFile == PPTFileRecord.Instance.GetFile(path) && !FileOpeningCache.Instance.Contains(path), 60);
            return PPTFileRecord.Instance.GetFile(path);
        }

        [Fact]
        public void ANewDeckSavedAsIsListedInTheRecentFilesAndOpensFromThere()
        {
            FileInstance deck = NewDeck();
            Assert.Equal(1, deck.PageCount);
            string path = Path.Combine(Dir, "saved.pptx");
            StartedProgram.Input("choose " + path);
            FileMenu("BtnSaveOther");
            // The save completes with the deck named after the file.
            Until(() => deck.FileName == "saved");
            Assert.True(new FileInfo(path).Length > 0);

            CloseTab(deck);
            Assert.Equal(-1, FileManager.Instance.GetFileIndex(deck));

            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn");
            Transform list = Player.Player.Find("Canvas/DlgRecentlyFile(Clone)/ShowPanel/BodyPanel/Scroll View/Viewport/Content").transform;
            int item = Enumerable.Range(0, list.childCount).First(i => list.GetChild(i).GetComponent<RecentlyFileItem>().currentFileInfo.FilePath == path);
            StartedProgram.Input("click Canvas/DlgRecentlyFile(Clone)/ShowPanel/BodyPanel/Scroll View/Viewport/Content/RecentlyFileItem(Clone)[" + item + "]");
            FileInstance opened = Opened(path);
            Assert.Equal(1, opened.PageCount);
            Assert.Null(Player.Player.Find("Canvas/Dlg3DPPTSetting(Clone)"));
            CloseTab(opened);
        }
    }
}
