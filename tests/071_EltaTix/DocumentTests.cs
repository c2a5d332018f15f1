/*
 * Exercises the editor's file handling through simulated input: new decks, save-as, opening,
 * recent files, closing with the unsaved-changes alert, and batch save. A "choose" input is queued
 * before the menu click that opens a file dialog, and the dialog takes that path. Decks to open
 * are flat ODP files that soffice converts to .pptx; the media deck is also rewritten as a zip so
 * its video and audio are stored inside the package. Opened polls until an import has finished,
 * and CloseTab finds a deck's tab by its index in FileManager. Every test closes the decks it
 * opened, so file counts and indexes start from the same state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using EltaTix;
using GalroRo;
using _3DPPT_IMAGE;
using PriviZo.MediaComponent;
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
        /// <summary>
        /// Static, so all tests of one class load share one folder; the Guid keeps separate runs
        /// apart.
        /// </summary>
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "documents-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test; after the
        /// first call CreateDirectory does nothing.
        /// </summary>
        public DocumentTests()
        {
            Directory.CreateDirectory(Dir);
            // The editor's deferred start (the LibreOffice import and save among it) has run.
            StartedProgram.Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable, 120);
        }

        private static void FileMenu(string button)
        {
            // Opens the file menu, clicks the named button, then runs three frames so the action
            // takes effect before the caller checks it.
            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn", "click " + Menu + button, "frames 3");
        }

        /// <summary>A new deck from the file menu: the editor's current file.</summary>
        private static FileInstance NewDeck()
        {
            // The count check shows a file was added; the caller then gets CurrentFile as the new
            // deck.
            int files = FileManager.Instance.FileCount;
            FileMenu("BtnNewFile");
            Assert.Equal(files + 1, FileManager.Instance.FileCount);
            return FileManager.Instance.CurrentFile;
        }

        /// <summary>The close button on the file's tab (the tabs stand in the files' order).</summary>
        private static void CloseTab(FileInstance file)
        {
            // The file's index in FileManager is the "[n]" selector of its tab, so it must be read
            // while the file is still open; after closing it becomes -1.
            StartedProgram.Input("click " + Tabs + "FileTab(Clone)[" + FileManager.Instance.GetFileIndex(file) + "]/Container/BtnCloseFile", "frames 3");
        }

        /// <summary>A change to the deck: a page added from the page list's button.</summary>
        private static void AddPage()
        {
            // The page list's full hierarchy path is built by walking up its parents, from the
            // root name down to the list's own name.
            Transform list = UIManager.Instance.GetExistDlg<PageViewList>().transform;
            string path = list.name;
            for (Transform parent = list.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            StartedProgram.Input("click " + path + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 3");
        }

        /// <summary>
        /// A two-page deck that LibreOffice makes in dir from a flat ODP, as tests/093 make theirs (a text box and a 40x20 red
        /// picture, a shape).
        /// </summary>
        internal static string MakePptx(string dir)
        {
            string picture;
            // A 40x20 bitmap filled red and saved as PNG. Its base64 form becomes the embedded
            // binary data that IsThePicture looks for.
            using (var bitmap = new System.Drawing.Bitmap(40, 20))
            using (var png = new MemoryStream())
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.Red);
                }
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                picture = Convert.ToBase64String(png.ToArray());
            }
            // Page one holds a text box and the picture; page two holds a rectangle drawn as a
            // custom shape with a path over a 21600x21600 viewBox.
            return Pptx(dir, "made", "<draw:page draw:master-page-name=\"Default\"><draw:frame svg:x=\"2cm\" svg:y=\"1cm\" svg:width=\"10cm\" svg:height=\"2cm\"><draw:text-box><text:p>Hello deck</text:p></draw:text-box></draw:frame>" +
                "<draw:frame svg:x=\"14cm\" svg:y=\"1cm\" svg:width=\"4cm\" svg:height=\"2cm\"><draw:image><office:binary-data>" + picture + "</office:binary-data></draw:image></draw:frame></draw:page>" +
                "<draw:page draw:master-page-name=\"Default\"><draw:custom-shape svg:x=\"3cm\" svg:y=\"5cm\" svg:width=\"8cm\" svg:height=\"4cm\"><draw:enhanced-geometry svg:viewBox=\"0 0 21600 21600\" draw:type=\"rectangle\" draw:enhanced-path=\"M 0 0 L 21600 0 21600 21600 0 21600 0 0 Z N\"/></draw:custom-shape></draw:page>");
        }

        /// <summary>The .pptx LibreOffice makes in dir from a flat ODP of the given pages (and automatic styles beside the page layout).</summary>
        internal static string Pptx(string dir, string name, string pages, string styles = "")
        {
            // Declares every prefix that the pages and styles passed in may use.
            const string ns = "xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:style=\"urn:oasis:names:tc:opendocument:xmlns:style:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" xmlns:fo=\"urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0\" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" xmlns:xlink=\"http://www.w3.org/1999/xlink\"";
            // A 25.4 x 19.05 cm page layout (a 4:3 ratio). Every draw:page names the "Default"
            // master page, which uses that layout.
            File.WriteAllText(Path.Combine(dir, name + ".fodp"), "<?xml version=\"1.0\"?><office:document " + ns + " office:mimetype=\"application/vnd.oasis.opendocument.presentation\">" +
                "<office:automatic-styles><style:page-layout style:name=\"pm1\"><style:page-layout-properties fo:page-width=\"25.4cm\" fo:page-height=\"19.05cm\"/></style:page-layout>" + styles + "</office:automatic-styles>" +
                "<office:master-styles><style:master-page style:name=\"Default\" style:page-layout-name=\"pm1\"/></office:master-styles><office:body><office:presentation>" +
                pages + "</office:presentation></office:body></office:document>");
            Process.Start(new ProcessStartInfo("soffice", "--headless --norestore -env:UserInstallation=file://" + dir + "/profile --convert-to pptx --outdir " + dir + " " + dir + "/" + name + ".fodp") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }).WaitForExit();
            return Path.Combine(dir, name + ".pptx");
        }

        /// <summary>The deck imported from the .pptx at path, once the import has ended: the current file.</summary>
        private static FileInstance Opened(string path)
        {
            // All three conditions must hold: the record knows the file, it is the current file,
            // and it has left the opening cache, which is when the import has ended. The call
            // waits up to 300.
            StartedProgram.Until(() => PPTFileRecord.Instance.GetFile(path) != null && FileManager.Instance.CurrentFile == PPTFileRecord.Instance.GetFile(path) && !FileOpeningCache.Instance.Contains(path), 300);
            return PPTFileRecord.Instance.GetFile(path);
        }

        [Fact]
        public void ANewDeckSavedAsIsListedInTheRecentFilesAndOpensFromThere()
        {
            FileInstance deck = NewDeck();
            Assert.Equal(1, deck.PageCount);
            string path = Path.Combine(Dir, "saved.pptx");
            // Queued before the menu click, so the save dialog takes this path.
            StartedProgram.Input("choose " + path);
            FileMenu("BtnSaveOther");
            // The save completes with the deck named after the file.
            StartedProgram.Until(() => deck.FileName == "saved", 120);
            Assert.True(new FileInfo(path).Length > 0);

            CloseTab(deck);
            // An index of -1 means the deck is no longer among the open files.
            Assert.Equal(-1, FileManager.Instance.GetFileIndex(deck));

            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn");
            Transform list = Player.Player.Find("Canvas/DlgRecentlyFile(Clone)/ShowPanel/BodyPanel/Scroll View/Viewport/Content").transform;
            // First throws when no recent entry has this path, so a save that was not recorded
            // fails here.
            int item = Enumerable.Range(0, list.childCount).First(i => list.GetChild(i).GetComponent<RecentlyFileItem>().currentFileInfo.FilePath == path);
            StartedProgram.Input("click Canvas/DlgRecentlyFile(Clone)/ShowPanel/BodyPanel/Scroll View/Viewport/Content/RecentlyFileItem(Clone)[" + item + "]");
            FileInstance opened = Opened(path);
            Assert.Equal(1, opened.PageCount);
            // Opening from the recent list has also closed the file menu.
            Assert.Null(Player.Player.Find("Canvas/Dlg3DPPTSetting(Clone)"));
            CloseTab(opened);
        }

        [Fact]
        public void APptxOpenedFromTheFileMenuIsImportedWithItsPages()
        {
            string path = MakePptx(Dir);
            StartedProgram.Input("choose " + path);
            FileMenu("BtnOpenFile");
            FileInstance opened = Opened(path);
            Assert.Equal(2, opened.PageCount);
            CloseTab(opened);
            // After its tab is closed, the opened file is gone from the record.
            Assert.Null(PPTFileRecord.Instance.GetFile(path));
        }

        /// <summary>The textures of the page's picture items (the page's background among them), as they show.</summary>
        private static Texture2D[] PictureTextures(FileInstance deck)
        {
            // Takes page 0's picture items and the texture of each one's RawImage, including
            // inactive ones. The cast throws if a RawImage shows a texture that is not a
            // Texture2D.
            return deck.GetPage(0).ListItems.OfType<ItemImageComp>().Select(i => (Texture2D)i.Root.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture).ToArray();
        }

        /// <summary>Whether the texture is MakePptx's picture: 40x20, red.</summary>
        private static bool IsThePicture(Texture2D texture)
        {
            // A null texture, a different size, or a pixel at (0, 0) that is not red all make this
            // false.
            return texture != null && texture.width == 40 && texture.height == 20 && texture.GetPixel(0, 0) == Color.red;
        }

        [Fact]
        public void AnImportedDecksPictureAndBackgroundShowAndThePictureIsKeptWhenSavedAsANewPptx()
        {
            string path = MakePptx(Dir);
            StartedProgram.Input("choose " + path);
            FileMenu("BtnOpenFile");
            FileInstance opened = Opened(path);
            Texture2D[] textures = PictureTextures(opened);
            // The background and the text box's fill, drawn by the import into its own pictures, and the picture.
            Assert.Equal(3, textures.Length);
            Assert.All(textures, Assert.NotNull);
            // Single with a predicate: exactly one of the textures is the picture.
            Assert.Single(textures, IsThePicture);

            string saved = Path.Combine(Dir, "picture.pptx");
            StartedProgram.Input("choose " + saved);
            FileMenu("BtnSaveOther");
            StartedProgram.Until(() => opened.FileName == "picture", 120);
            CloseTab(opened);
            StartedProgram.Input("choose " + saved);
            FileMenu("BtnOpenFile");
            // Reopening the saved file shows that the save kept the picture.
            FileInstance readBack = Opened(saved);
            Assert.Single(PictureTextures(readBack), IsThePicture);
            CloseTab(readBack);
        }

        /// <summary>
        /// A two-page deck with its media kept in the .pptx, as PowerPoint keeps them (ppt/media): a text box and a
        /// 2-second film ffmpeg makes, then a WAV. LibreOffice writes the media as links; they become the package's own.
        /// </summary>
        private static string MakeMediaPptx(string dir)
        {
            // Two lavfi inputs mapped to two outputs: a 2-second 64x48 test pattern at 10 fps in
            // yuv420p as film.mp4, and a 1-second sine tone as tone.wav, both written in dir.
            Process.Start(new ProcessStartInfo("ffmpeg", "-loglevel error -y -f lavfi -i testsrc=duration=2:size=64x48:rate=10 -f lavfi -i sine=duration=1 -map 0 -pix_fmt yuv420p film.mp4 -map 1 tone.wav") { WorkingDirectory = dir, UseShellExecute = false }).WaitForExit();
            // {0} is the media file's href, filled in for each frame below.
            const string Plugin = "<draw:plugin xlink:href=\"{0}\" draw:mime-type=\"application/vnd.sun.star.media\"/>";
            string path = Pptx(dir, "media", "<draw:page draw:master-page-name=\"Default\"><draw:frame svg:x=\"2cm\" svg:y=\"1cm\" svg:width=\"10cm\" svg:height=\"2cm\"><draw:text-box><text:p>Hello media</text:p></draw:text-box></draw:frame>" +
                "<draw:frame svg:x=\"2cm\" svg:y=\"5cm\" svg:width=\"8cm\" svg:height=\"6cm\">" + string.Format(Plugin, "film.mp4") + "</draw:frame></draw:page>" +
                "<draw:page draw:master-page-name=\"Default\"><draw:frame svg:x=\"2cm\" svg:y=\"5cm\" svg:width=\"2cm\" svg:height=\"2cm\">" + string.Format(Plugin, "tone.wav") + "</draw:frame></draw:page>");
            // Update mode lets the slide relationships be rewritten and the media added in the
            // same package.
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Update))
            {
                // ToList copies the matching entries first, because the loop deletes and creates
                // entries in the archive it reads from.
                foreach (ZipArchiveEntry rels in zip.Entries.Where(e => e.FullName.StartsWith("ppt/slides/_rels/")).ToList())
                {
                    string text;
                    using (var reader = new StreamReader(rels.Open()))
                    {
                        // Each external target ending in film.mp4 or tone.wav becomes
                        // "../media/<name>", counted from ppt/slides, and its TargetMode attribute
                        // is dropped.
                        text = Regex.Replace(reader.ReadToEnd(), "Target=\"[^\"]*/(film.mp4|tone.wav)\" TargetMode=\"External\"", "Target=\"../media/$1\"");
                    }
                    // The old entry is deleted and a new one with the same name holds just the
                    // rewritten text.
                    rels.Delete();
                    using (var writer = new StreamWriter(zip.CreateEntry(rels.FullName).Open()))
                    {
                        writer.Write(text);
                    }
                }
                // These entry names are where the rewritten targets point.
                zip.CreateEntryFromFile(Path.Combine(dir, "film.mp4"), "ppt/media/film.mp4");
                zip.CreateEntryFromFile(Path.Combine(dir, "tone.wav"), "ppt/media/tone.wav");
            }
            return path;
        }

        [Fact]
        public void ADeckWithItsVideoAndAudioKeptInThePptxOpensWithAVideoAndAnAudioItem()
        {
            string path = MakeMediaPptx(Dir);
            // The bytes are read before the files are deleted, so they can be compared with what
            // the import took out of the package.
            byte[] film = File.ReadAllBytes(Path.Combine(Dir, "film.mp4"));
            byte[] tone = File.ReadAllBytes(Path.Combine(Dir, "tone.wav"));
            // The links are gone from the deck: what opens is what it keeps.
            File.Delete(Path.Combine(Dir, "film.mp4"));
            File.Delete(Path.Combine(Dir, "tone.wav"));
            StartedProgram.Input("choose " + path);
            FileMenu("BtnOpenFile");
            FileInstance opened = Opened(path);
            Assert.Equal(2, opened.PageCount);
            // The video item's file holds exactly the bytes that were packed into the package.
            Assert.Equal(film, File.ReadAllBytes(opened.GetPage(0).ListItems.OfType<ItemVideo>().Single().ItemVideoData.VideoPath));
            ItemAudio audio = opened.GetPage(1).ListItems.OfType<ItemAudio>().Single();
            Assert.Equal(tone, File.ReadAllBytes(audio.Data.AbsolutePath));
            // Its icon, drawn on the frame's fill by the import.
            Assert.True(File.Exists(audio.ItemDataAudio.iconPath));
            CloseTab(opened);
        }

        [Fact]
        public void ClosingAChangedDeckAsksFirstCancelKeepsItNoClosesItUnsaved()
        {
            FileInstance deck = NewDeck();
            // Adding a page makes the deck dirty, which is what makes closing it show the alert.
            AddPage();
            Assert.Equal(2, deck.PageCount);
            Assert.True(FileManager.Instance.GetFileIsDirty(deck));

            CloseTab(deck);
            // The right button closes the alert and leaves the deck open.
            StartedProgram.Input("click " + Alert + "BtnConfirmRight", "frames 3");
            Assert.Null(Player.Player.Find(Alert));
            Assert.NotEqual(-1, FileManager.Instance.GetFileIndex(deck));

            CloseTab(deck);
            // The center button closes the deck without saving it.
            StartedProgram.Input("click " + Alert + "BtnConfirmCenter", "frames 3");
            Assert.Equal(-1, FileManager.Instance.GetFileIndex(deck));
            Assert.Null(Player.Player.Find(Alert));
        }

        [Fact]
        public void ClosingAChangedDeckAndAnsweringYesSavesItThenClosesIt()
        {
            FileInstance deck = NewDeck();
            AddPage();
            string path = Path.Combine(Dir, "closed.pptx");

            CloseTab(deck);
            // The deck has no path yet, so the left (save) button opens the save dialog, which
            // takes the queued path. The deck's tab then closes.
            StartedProgram.Input("choose " + path, "click " + Alert + "BtnConfirmLeft");
            StartedProgram.Until(() => FileManager.Instance.GetFileIndex(deck) == -1, 120);
            Assert.True(File.Exists(path));
        }

        [Fact]
        public void SaveAllOnAChangedDeckSavedBeforeSavesItAndEndsTheBatchOnce()
        {
            FileInstance deck = NewDeck();
            string path = Path.Combine(Dir, "saveall.pptx");
            StartedProgram.Input("choose " + path);
            FileMenu("BtnSaveOther");
            StartedProgram.Until(() => deck.FileName == "saveall", 120);
            AddPage();
            Assert.True(FileManager.Instance.GetFileIsDirty(deck));

            // Counts how many times the batch end fires; the handler is removed in the finally
            // block, because the event is static and would otherwise keep counting in later tests.
            int ended = 0;
            EventHandler<BatchSaveFileArgs> onEnded = (sender, e) => ended++;
            SaveFile.BatchSaveCompeleted += onEnded;
            try
            {
                // What the tab menu's "save all files" runs for the changed decks.
                SaveFile.BatchSaveWithoutConfirm(new System.Collections.Generic.List<FileInstance> { deck });
                StartedProgram.Until(() => ended > 0, 120);
                // Ten more frames after the first end, so a second firing would show as a count of
                // 2.
                StartedProgram.Input("frames 10");
                Assert.Equal(1, ended);
                // The batch save cleared the deck's dirty flag.
                Assert.False(FileManager.Instance.GetFileIsDirty(deck));
            }
            finally
            {
                SaveFile.BatchSaveCompeleted -= onEnded;
            }
            CloseTab(deck);
        }

        [Fact]
        public void ACancelledSaveAsLeavesTheDeckUnsavedAndARecentFileThatIsGoneOffersItsRemoval()
        {
            FileInstance deck = NewDeck();
            string name = deck.FileName;
            // No file named: the save-file dialog is cancelled, its path empty.
            FileMenu("BtnSaveOther");
            StartedProgram.Input("frames 10");
            Assert.Equal(name, deck.FileName);
            // The deck kept its name and still has no path.
            Assert.True(string.IsNullOrEmpty(deck.FilePath));

            string path = Path.Combine(Dir, "gone.pptx");
            StartedProgram.Input("choose " + path);
            FileMenu("BtnSaveOther");
            StartedProgram.Until(() => deck.FileName == "gone", 120);
            // The file is deleted after the save, so the recent entry points at a file that no
            // longer exists.
            File.Delete(path);
            int files = FileManager.Instance.FileCount;
            StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn");
            Transform list = Player.Player.Find("Canvas/DlgRecentlyFile(Clone)/ShowPanel/BodyPanel/Scroll View/Viewport/Content").transform;
            // As above, First throws if the save left no recent entry.
            int item = Enumerable.Range(0, list.childCount).First(i => list.GetChild(i).GetComponent<RecentlyFileItem>().currentFileInfo.FilePath == path);
            StartedProgram.Input("click Canvas/DlgRecentlyFile(Clone)/ShowPanel/BodyPanel/Scroll View/Viewport/Content/RecentlyFileItem(Clone)[" + item + "]");
            // The entry's file is gone (and has no backup): its removal is offered, nothing opens.
            StartedProgram.Input("click " + Alert + "BtnConfirmLeft", "frames 3");
            // The file count is unchanged: nothing was opened.
            Assert.Equal(files, FileManager.Instance.FileCount);
            // The recent files come from the RecentlyFileManager resolved from the container; none
            // of them has the deleted path anymore.
            Assert.DoesNotContain(global::Autofac.DependencyInjection.Container.Resolve<RecentlyFileManager>().LoadByMonth(), f => f.FilePath == path);
            Assert.Null(Player.Player.Find(Alert));
            CloseTab(deck);
        }
    }
}
