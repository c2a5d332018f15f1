using System;
using System.IO;
using GalroRo;
using PriviZo.PPTFile;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>The editor's own file format (.3dpx) and the editor's documents beyond DocumentTests.</summary>
    [Collection("Program")]
    public class DocumentTestsB
    {
        private const string Menu = "Canvas/Dlg3DPPTSetting(Clone)/container/";
        private const string PageList = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)";
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "documentsB-" + Guid.NewGuid().ToString("N"));

        public DocumentTestsB()
        {
            Directory.CreateDirectory(Dir);
            // The editor's deferred start has run.
            Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable);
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

        [Fact]
        public void ADeckSavedInTheEditorsOwnFormatOpensFromTheFileMenuWithItsPages()
        {
            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn", "click " + Menu + "BtnNewFile", "frames 3",
                "click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            FileInstance deck = FileManager.Instance.CurrentFile;
            Assert.Equal(2, deck.PageCount);
            // No menu writes a .3dpx (the save dialog's path goes to LibreOffice's .pptx save only): FileManager's own save does.
            string path = Path.Combine(Dir, "own.3dpx");
            FileManager.Instance.Save(deck, path);
            Until(() => deck.FilePath == path);
            StartedProgram.Input("click Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 3");
            Assert.Equal(-1, FileManager.Instance.GetFileIndex(deck));

            StartedProgram.Input("choose " + path, "click Canvas/DlgMain(Clone)/FileBtn", "click " + Menu + "BtnOpenFile", "frames 3");
            // Its pages come one by one as the adapter loads them.
            Until(() => FileManager.Instance.CurrentFile == FileManager.Instance.GetFile(path) && FileManager.Instance.CurrentFile?.PageCount == 2);
        }
    }
}
