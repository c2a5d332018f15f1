/*
 * Each test gets a deck of its own: the constructor adds one from the title bar's add-file button,
 * Dispose closes it with ElementTestsC.CloseCurrentDeck, and xUnit makes a new instance for each
 * test, along with a new temp folder. The web page and word card tests publish a resource to a
 * local ResourceServerFixture, point the editor at it with ResourceCentreTests.PointedAt, pick a
 * chapter with Choose and insert from the resources list; the clipboard test hands a file to
 * ClipboardManager and pastes it. All three then call SaveAndOpen, which saves the deck as .3dpx,
 * closes it and opens it again, so each test checks its item both before and after the round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EltaTix;
using EltaTix.ResourcesCenterData;
using EvvoTix;
using GalroRo;
using Newtonsoft.Json.Linq;
using PriviZo.ChapterSelection;
using PriviZo.Clipboard;
using PriviZo.ExtendFileData;
using PriviZo.PPTFile;
using Tests.FrameworkShell;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The elements that come in by the resource centre or by files (web page, word card, external file), each on a new
    /// deck, inserted as the editor joins them, saved and opened again.
    /// </summary>
    [Collection("Program")]
    public class WebCardTests : IDisposable
    {
        private const string Main = "Canvas/DlgMain(Clone)/";
        private const string Titlebar = Main + "Titlebar/";
        private const string Resources = Main + "OptionPanel/Right/RightContainer/EduResList(Clone)/";

        /// <summary>
        /// A temp folder unique to each test; it holds the pasted file and the saved deck.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "webcard-" + Guid.NewGuid().ToString("N"));

        public WebCardTests()
        {
            Directory.CreateDirectory(_folder);
            // The first 120 frames let the program settle before the new deck is added.
            StartedProgram.Input("frames 120", "click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10");
        }

        /// <summary>The test's deck closed by its tab's close button ("No" to saving it when asked).</summary>
        public void Dispose()
        {
            ElementTestsC.CloseCurrentDeck();
        }

        [Fact]
        public void AnAnimationOfTheChosenChapterIsInsertedAsAWebPageOfItsDownloadedFile()
        {
            string chapter = Guid.NewGuid().ToString("N");
            using (var platform = new ResourceServerFixture())
            using (ResourceCentreTests.PointedAt(platform.Server.Url))
            {
                string id = Guid.NewGuid().ToString();
                // Laid out like PublishImage's picture: the HTML file sits under
                // files/assets/{id}/pc so that it matches the part after ${ref-path}.
                string location = "${ref-path}/assets/" + id + "/pc/" + id + ".html";
                Directory.CreateDirectory(Path.Combine(platform.Folder, "files", "assets", id, "pc"));
                File.WriteAllText(Path.Combine(platform.Folder, "files", "assets", id, "pc", id + ".html"), "<html><body>plum</body></html>");
                Directory.CreateDirectory(Path.Combine(platform.Folder, "assets"));
                // The size of 30 is the byte length of the HTML text written above.
                File.WriteAllText(Path.Combine(platform.Folder, "assets", id + ".json"), new JObject
                {
                    ["identifier"] = id,
                    ["title"] = "plum" + chapter,
                    ["categories"] = new JObject { ["res_type"] = new JArray(new JObject { ["taxoncode"] = "$RA0104" }) },
                    ["tech_info"] = new JObject { ["href"] = new JObject { ["format"] = "text/html", ["location"] = location, ["size"] = 30 } },
                    ["relations"] = new JArray(new JObject { ["source"] = chapter })
                }.ToString());
                // Saves this chapter as the chosen one, so the media list shows the animation
                // related to it.
                Choose(chapter);
                if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
                {
                    StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
                }
                StartedProgram.Input("click " + Resources + "EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleMedia", "frames 2");
                Transform view = UIManager.Instance.GetExistDlg<ResourcesListView>().transform;
                string list = StartedProgram.PathOf(view) + "/";
                try
                {
                    // The media list's third kind, animations, once its first kind's (pictures') answer came: none.
                    StartedProgram.Until(() => Player.Player.Find(list + "DataPanel/EmptyIcon").activeSelf);
                    // Only the parent's path is taken from the third SubCategoryItem(Clone); the
                    // click then names the third item under that parent by index.
                    Transform kind = view.GetComponentsInChildren<Transform>().Where(t => t.name == "SubCategoryItem(Clone)").ElementAt(2);
                    StartedProgram.Input("click " + StartedProgram.PathOf(kind.parent) + "/SubCategoryItem(Clone)[2]", "frames 2");
                    string item = list + "DataPanel/GridDataWidget(Clone)/Viewport/Content/CommonListItem(Clone)/";
                    // The insert button is active only once the animation list has loaded.
                    StartedProgram.Until(() => Player.Player.Find(item + "Bottom/Menu/InsertBtn")?.activeInHierarchy == true);
                    StartedProgram.Input("click " + item + "Bottom/Menu/InsertBtn");
                    // The deck is new and its page starts empty, so any item means the insert has
                    // landed.
                    StartedProgram.Until(() => FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count > 0);
                }
                finally
                {
                    StartedProgram.Input("click " + list + "Title/BtnClose", "frames 2");
                    // Clears the saved chapter even when the test fails, so later tests start with
                    // none chosen.
                    Choose(null);
                }
                // LoadFile gives the path of the downloaded animation file, which is checked
                // against the published HTML.
                string file = ResourcesCenterDataMgr.Instance.LoadFile("Animation", id);
                Assert.Equal("<html><body>plum</body></html>", File.ReadAllText(file));
                ItemCefWeb page = Assert.IsType<ItemCefWeb>(Assert.Single(FileManager.Instance.CurrentFile.CurrentPage.ListItems));
                // The web page item points at the downloaded file itself.
                Assert.Equal(file, ((ItemDataCefWeb)page.Data).urlPath);

                // The same item comes back after the save and reopen, and a non-null Root means
                // its scene object was built again.
                ItemCefWeb opened = Assert.IsType<ItemCefWeb>(Assert.Single(SaveAndOpen().GetPage(0).ListItems));
                Assert.Equal(file, ((ItemDataCefWeb)opened.Data).urlPath);
                Assert.NotNull(opened.Root);
            }
        }

        [Fact]
        public void TheGroupLiteracyToolIsInsertedAsAWordCard()
        {
            using (var platform = new ResourceServerFixture())
            using (ResourceCentreTests.PointedAt(platform.Server.Url))
            {
                // The subject tools' list has the group literacy tool, which the list inserts as a word card.
                Directory.CreateDirectory(Path.Combine(platform.Folder, "assets"));
                // Only an identifier, a title and the SubjectTool category are written; the tool
                // has no file and no relations.
                File.WriteAllText(Path.Combine(platform.Folder, "assets", "GroupLiteracy.json"), new JObject
                {
                    ["identifier"] = "GroupLiteracy",
                    ["title"] = "Group literacy",
                    ["categories"] = new JObject { ["res_type"] = new JArray(new JObject { ["taxoncode"] = "SubjectTool" }) }
                }.ToString());
                if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
                {
                    StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
                }
                // A fresh, unrelated id is chosen as the chapter, since the tool's metadata names
                // none.
                Choose(Guid.NewGuid().ToString("N"));
                StartedProgram.Input("click " + Resources + "EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleSubjectTool", "frames 2");
                string list = StartedProgram.PathOf(UIManager.Instance.GetExistDlg<ResourcesListView>().transform) + "/";
                try
                {
                    string item = list + "DataPanel/GridDataWidget(Clone)/Viewport/Content/CommonListItem(Clone)/";
                    StartedProgram.Until(() => Player.Player.Find(item + "Bottom/Menu/InsertBtn")?.activeInHierarchy == true);
                    StartedProgram.Input("click " + item + "Bottom/Menu/InsertBtn", "frames 2");
                }
                finally
                {
                    StartedProgram.Input("click " + list + "Title/BtnClose", "frames 2");
                    Choose(null);
                }
            }
            // These checks run after the server is disposed, so they look only at what the insert
            // left on the page and on disk.
            string cards = Path.Combine(ResourcesCenterDataMgr.ResourcesCenterDirectoryPath, "WordCard");
            ItemCefWordCard card = Assert.IsType<ItemCefWordCard>(Assert.Single(FileManager.Instance.CurrentFile.CurrentPage.ListItems));
            Assert.Equal(cards, ((ItemDataWordCard)card.Data).urlPath);
            // The tool path must end in this exact page and query string, compared character by
            // character.
            Assert.EndsWith("nodejs/app/player/index.html?sys=pptshell&transparent=true&loadconfig=true&hide_toolbar=truer&_lang_=zh_CN", ((ItemDataWordCard)card.Data).toolPath);
            Assert.True(Directory.Exists(cards));

            ItemCefWordCard opened = Assert.IsType<ItemCefWordCard>(Assert.Single(SaveAndOpen().GetPage(0).ListItems));
            Assert.Equal(cards, ((ItemDataWordCard)opened.Data).urlPath);
            // The tool path is compared with the one from before the save, so it must survive the
            // round trip unchanged.
            Assert.Equal(((ItemDataWordCard)card.Data).toolPath, ((ItemDataWordCard)opened.Data).toolPath);
            Assert.NotNull(opened.Root);
        }

        [Fact]
        public void AFileOnTheClipboardIsPastedAsAnExternalFile()
        {
            // The start's drag-file step, which the program runs on Windows only (the platform here is Linux): the
            // external file module's bundle (the native drag and drop it also registers has no stand-in).
            ExtendFileDataModule.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/DragFile/dragfile.ab"));
            // The source file lives in the test's temp folder.
            string notes = Path.Combine(_folder, "notes.txt");
            File.WriteAllText(notes, "damson");
            // The file copied to the system clipboard, as Windows' clipboard listener hands it to the clipboard manager.
            var copied = new ClipboardFileData();
            // The file is wrapped as clipboard file data and handed to the clipboard manager as a
            // one-element list.
            copied.Content.Add(notes);
            ClipboardManager.Instance.Add(new List<object> { copied });
            // Opens the Start tab, then presses its paste button, which reads the clipboard
            // manager's content.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/StartToggle", "frames 2",
                "click " + Main + "EditPanelMask/EditPanel/StartMenuBar/LeftContainer/EditCommonPanel/Panel/BtnPaste");
            StartedProgram.Until(() => FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count > 0);

            ItemExtendFile file = Assert.IsType<ItemExtendFile>(Assert.Single(FileManager.Instance.CurrentFile.CurrentPage.ListItems));
            var data = (ItemDataExtendFile)file.Data;
            Assert.Equal("notes.txt", data.fileName);
            // A different path with the same text shows that the pasted item uses a copy of the
            // file, not the original.
            Assert.NotEqual(notes, data.AbsolutePath);
            Assert.Equal("damson", File.ReadAllText(data.AbsolutePath));
            // ResFile must be set here; after the reopen it must be the same value.
            Assert.NotEmpty(data.ResFile);

            ItemExtendFile opened = Assert.IsType<ItemExtendFile>(Assert.Single(SaveAndOpen().GetPage(0).ListItems));
            Assert.Equal("notes.txt", ((ItemDataExtendFile)opened.Data).fileName);
            Assert.Equal(data.ResFile, opened.Data.ResFile);
            Assert.Equal("damson", File.ReadAllText(opened.Data.AbsolutePath));
            Assert.NotNull(opened.Root);
        }

        /// <summary>The chapter the course selector saved (as ChapterDataManager.SaveToConfig leaves it), or none, loaded.</summary>
        private static void Choose(string chapter)
        {
            // The same file that ResourceCentreTests writes for the course selector's choice.
            string saved = Path.Combine(ResourcesCenterDataMgr.RoamingPath, "Chapters20", "ChosenChapter.json");
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            // The directory is created first so that File.Delete cannot fail on a missing folder,
            // and deleting first means a null chapter leaves no choice saved.
            File.Delete(saved);
            if (chapter != null)
            {
                File.WriteAllText(saved, new JObject
                {
                    ["SelectChapter"] = new JObject { ["identifier"] = chapter, ["title"] = "Fruit" },
                    ["SelectGrade"] = new JObject
                    {
                        ["grade"] = new JObject(), ["subject"] = new JObject { ["pattern_path"] = "" }, ["publishing"] = new JObject(), ["teach"] = new JObject()
                    }
                }.ToString());
            }
            // Reloads, so the next list or insert uses the choice just written or removed.
            ChapterDataManager.Instance.LoadBySaveConfig();
        }

        /// <summary>
        /// The deck saved in the editor's own format (.3dpx, whose items are read back by their plugins' factories: no menu
        /// writes it, the editor's own save does), closed, and opened again from the file menu.
        /// </summary>
        private FileInstance SaveAndOpen()
        {
            string path = Path.Combine(_folder, "deck.3dpx");
            FileInstance deck = FileManager.Instance.CurrentFile;
            // The save finishes over later frames; the wait ends when the deck has the new path
            // and is no longer dirty.
            SaveFile.DoSave(deck, path);
            StartedProgram.Until(() => deck.FilePath == path && !FileManager.Instance.GetFileIsDirty(deck));
            // Closes the deck by its tab, gives the saved path with choose, then opens it from the
            // file menu.
            StartedProgram.Input("click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 5",
                "choose " + path, "click " + Main + "FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnOpenFile", "frames 3");
            // The wait needs the current file to be the one at the saved path and its first page
            // loaded with exactly one item; ?. covers a page not loaded yet.
            StartedProgram.Until(() => FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile == FileManager.Instance.GetFile(path) && FileManager.Instance.CurrentFile.GetPage(0)?.ListItems.Count == 1);
            return FileManager.Instance.CurrentFile;
        }
    }
}
