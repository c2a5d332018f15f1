/*
 * Tests the editor's resource centre end to end against a local resource server fixture, driving
 * the running program with StartedProgram.Input clicks and frame waits. Each test publishes PNG
 * entries into the fixture's folder with PublishImage, then points the content hosts and URL
 * settings at that server with PointedAt, whose returned disposable puts the earlier values back.
 * SearchImages and CloseSearch open and tear down the search dialog. Where an outcome depends on a
 * download, the tests wait with RunFramesUntil rather than fixed frame counts. Each test undoes
 * its UI changes in finally blocks, because the tests drive one shared running program.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using _3DPPT_IMAGE;
using EltaTix;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using GalroRo;
using Newtonsoft.Json.Linq;
using PriviZo.ChapterSelection;
using PriviZo.Network;
using PriviZo.Network.ContentManager;
using Tests.FrameworkShell;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The resource centre against the local resource server, by the Player's input on the started editor.
    /// </summary>
    [Collection("Program")]
    public class ResourceCentreTests
    {
        /// <summary>
        /// Hierarchy path prefix of the resource list panel; the tests and SearchImages append
        /// child names to it to reach its buttons.
        /// </summary>
        private const string Resources = "Canvas/DlgMain(Clone)/OptionPanel/Right/RightContainer/EduResList(Clone)/";
        private const string Preview = "Canvas/DlgResourcePreview(Clone)/ResourcePreview/";
        /// <summary>
        /// The title bar button that opens the download list; the tests click it again to close the
        /// list.
        /// </summary>
        private const string Download = "Canvas/DlgMain(Clone)/Titlebar/TitleRightBtnPanel/BtnDownLoad";
        private const string Downloaded = "Canvas/DownloadList(Clone)/";

        /// <summary>
        /// Finds a published picture by search, downloads it by opening its preview, then inserts
        /// it into the current page from the Downloaded tab of the download list.
        /// </summary>
        [Fact]
        public void AnImageFoundBySearchIsDownloadedByItsPreviewAndInsertedFromTheDownloadList()
        {
            // The server's using encloses PointedAt's, so the hosts are restored before the server
            // is disposed.
            using (var platform = new ResourceServerFixture())
            using (PointedAt(platform.Server.Url))
            {
                // A six-character hex suffix keeps the title unique, for example "apple3f9a1c", so
                // the search matches only this test's picture.
                string title = "apple" + Guid.NewGuid().ToString("N").Substring(0, 6);
                string id = PublishImage(platform.Folder, title, out byte[] picture);
                string search = SearchImages(title);
                try
                {
                    // The item path has no index, so it relies on the unique title making the
                    // searched picture the one result in the grid.
                    string item = search + "T4/Grid/GridDataGrid/GridDataWidget(Clone)/Viewport/Content/CommonListItem(Clone)/";
                    StartedProgram.Input("click " + item + "Bottom/Menu/PreViewBtn");
                    var likes = Player.Player.Find(Preview + "Content/InfoPanel/OptPanel/LikedBtn/Text").GetComponent<UnityEngine.UI.Text>();
                    // Opening the preview is enough to download the file: LoadFile returns an
                    // empty string until the local copy exists. The loop also waits for the likes
                    // label to show the 3 likes PublishImage gave the entry.
                    ResourceServerFixture.RunFramesUntil(() => ResourcesCenterDataMgr.Instance.LoadFile("Image", id) != string.Empty && likes.text == "赞(3)");
                    Assert.Equal(picture, File.ReadAllBytes(ResourcesCenterDataMgr.Instance.LoadFile("Image", id)));
                    Assert.Equal("赞(3)", likes.text);
                    // Closes the preview, opens the download list and switches to its Downloaded
                    // tab, with two frames after each step for the UI to build.
                    StartedProgram.Input("click " + Preview + "TitlePanel/BtnClose", "click " + Download, "frames 2", "click " + Downloaded + "Root/Tab/Downloaded", "frames 2");
                    Transform content = Player.Player.Find(Downloaded + "Root/TabPage/DownloadedPage/DownloadedList/Viewport/Content").transform;
                    // Counts only the DownloadedItem children, skipping other children such as day
                    // headers, because the [index] selector in the insert path numbers those items
                    // only.
                    int index = Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(c => c.name == "DownloadedItem(Clone)").ToList()
                        .FindIndex(c => c.Find("InfoPanel/Title").GetComponent<UnityEngine.UI.Text>().text == title);
                    // The page's item count before the insert; the insert completes over later
                    // frames, so the wait compares against this count.
                    int before = FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count;

                    StartedProgram.Input("click " + Downloaded + "Root/TabPage/DownloadedPage/DownloadedList/Viewport/Content/DownloadedItem(Clone)[" + index + "]/InfoPanel/InsertBtn");
                    ResourceServerFixture.RunFramesUntil(() => FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count > before);

                    Assert.Equal(before + 1, FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count);
                    Assert.IsType<ItemDataImage>(FileManager.Instance.CurrentFile.CurrentPage.ListItems.Last().Data);
                }
                finally
                {
                    // Clears and closes the search even on failure. The download list is closed
                    // only if it exists, since clicking its button while the list is closed would
                    // open it.
                    CloseSearch(search);
                    if (UIManager.Instance.GetExistDlg<DownloadListView>() != null)
                    {
                        StartedProgram.Input("click " + Download, "frames 2");
                    }
                }
            }
        }

        /// <summary>
        /// Checks that deleting the first item under today's header removes that download but
        /// leaves the header in place above the remaining items.
        /// </summary>
        [Fact]
        public void DeletingTheNewestDownloadOfTheDayKeepsTheDaysHeaderOverItsOtherDownloads()
        {
            using (var platform = new ResourceServerFixture())
            using (PointedAt(platform.Server.Url))
            {
                // Two pictures downloaded one after the other today, as the preview's download button starts them.
                string newest = null;
                // After the loop, newest holds the second title, the "quince" one.
                foreach (string title in new[] { "plum", "quince" })
                {
                    newest = title + Guid.NewGuid().ToString("N").Substring(0, 6);
                    string id = PublishImage(platform.Folder, newest, out _);
                    // Starts the download through the data manager directly, as the preview's
                    // button does, without opening any dialog.
                    ResourcesCenterDataMgr.Instance.DownloadFile("Image", new ResourceEntity { Identifier = id, Title = newest });
                    // Waiting for each download to finish before starting the next fixes their
                    // order, so the second picture is the newest.
                    ResourceServerFixture.RunFramesUntil(() => HttpDownloadBigFileManager.Instance.DownloadedList.Any(d => d.identifier == id));
                }
                StartedProgram.Input("click " + Download, "frames 2", "click " + Downloaded + "Root/Tab/Downloaded", "frames 2");
                try
                {
                    Transform content = Player.Player.Find(Downloaded + "Root/TabPage/DownloadedPage/DownloadedList/Viewport/Content").transform;
                    // Today's header, then the day's downloads, newest first.
                    Transform first = Enumerable.Range(0, content.childCount).Select(content.GetChild).First(c => c.name == "DownloadedItem(Clone)");
                    // The first DownloadedItem, right under today's header, must be the newest
                    // download.
                    Assert.Equal(newest, first.Find("InfoPanel/Title").GetComponent<UnityEngine.UI.Text>().text);

                    // The unindexed DownloadedItem path hits the first item, the newest. Deleting
                    // asks for confirmation, which the OK button of the tips dialog gives.
                    StartedProgram.Input("click " + Downloaded + "Root/TabPage/DownloadedPage/DownloadedList/Viewport/Content/DownloadedItem(Clone)/InfoPanel/DeleteBtn", "frames 2",
                        "click " + Downloaded + "DelLoadedItemTips(Clone)/OkBtn", "frames 2");

                    // The deletion removes the entry from the manager's downloaded list, not only
                    // from the view.
                    Assert.DoesNotContain(HttpDownloadBigFileManager.Instance.DownloadedList, d => d.TitleName == newest);
                    // Child 0 is still the day header, and its text is today's label.
                    Assert.Equal("DownloadTimeSplit(Clone)", content.GetChild(0).name);
                    Assert.Equal("今天", content.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
                    // A download still follows the header, so the header was kept for the day's
                    // other items.
                    Assert.Equal("DownloadedItem(Clone)", content.GetChild(1).name);
                }
                finally
                {
                    if (UIManager.Instance.GetExistDlg<DownloadListView>() != null)
                    {
                        StartedProgram.Input("click " + Download, "frames 2");
                    }
                }
            }
        }

        /// <summary>
        /// Saves a chosen chapter, reloads it, opens the media list and checks that the chapter's
        /// picture is listed and can be inserted, which downloads it.
        /// </summary>
        [Fact]
        public void ThePicturesOfTheChosenChapterAreListedAndOneIsInsertedFromTheList()
        {
            // The chapter id is the picture's relation source and the saved selection, which ties
            // the listed picture to this chapter.
            string chapter = Guid.NewGuid().ToString("N");
            // File the course selector reads its last chapter from, under the roaming path in
            // Chapters20.
            string saved = Path.Combine(ResourcesCenterDataMgr.RoamingPath, "Chapters20", "ChosenChapter.json");
            using (var platform = new ResourceServerFixture())
            using (PointedAt(platform.Server.Url))
            {
                string id = PublishImage(platform.Folder, "pear" + chapter, out byte[] picture, chapter);
                // The chapter the course selector saved (as ChapterDataManager.SaveToConfig leaves it).
                Directory.CreateDirectory(Path.GetDirectoryName(saved));
                // Writes the shape LoadBySaveConfig reads: the chosen chapter's identifier and
                // title, plus grade parts given as empty objects and an empty pattern_path.
                File.WriteAllText(saved, new JObject
                {
                    ["SelectChapter"] = new JObject { ["identifier"] = chapter, ["title"] = "Fruit" },
                    ["SelectGrade"] = new JObject
                    {
                        ["grade"] = new JObject(), ["subject"] = new JObject { ["pattern_path"] = "" }, ["publishing"] = new JObject(), ["teach"] = new JObject()
                    }
                }.ToString());
                // Loads the selection from the written file, so the resource list filters by the
                // new chapter.
                ChapterDataManager.Instance.LoadBySaveConfig();
                // The type buttons are hidden while the panel is collapsed, so it is expanded
                // first.
                if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
                {
                    StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
                }
                StartedProgram.Input("click " + Resources + "EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleMedia", "frames 2");
                // The list's path comes from the live dialog's transform instead of a fixed
                // string.
                string list = StartedProgram.PathOf(UIManager.Instance.GetExistDlg<ResourcesListView>().transform) + "/";
                try
                {
                    string item = list + "DataPanel/GridDataWidget(Clone)/Viewport/Content/CommonListItem(Clone)/";
                    // The list fills from the server over several frames, so the test waits for
                    // its first item.
                    ResourceServerFixture.RunFramesUntil(() => Player.Player.Find(item) != null);
                    Assert.Equal("pear" + chapter, Player.Player.Find(item + "Mask/NameBg/Name").GetComponent<UnityEngine.UI.Text>().text);
                    int before = FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count;

                    // The picture has not been downloaded yet, so the insert has to download it,
                    // which the byte check below confirms.
                    StartedProgram.Input("click " + item + "Bottom/Menu/InsertBtn");
                    ResourceServerFixture.RunFramesUntil(() => FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count > before);

                    Assert.Equal(picture, File.ReadAllBytes(ResourcesCenterDataMgr.Instance.LoadFile("Image", id)));
                    Assert.IsType<ItemDataImage>(FileManager.Instance.CurrentFile.CurrentPage.ListItems.Last().Data);
                }
                finally
                {
                    // Closes the list, then removes the saved chapter and reloads the selection,
                    // so later tests do not start with this chapter chosen.
                    StartedProgram.Input("click " + list + "Title/BtnClose", "frames 2");
                    File.Delete(saved);
                    ChapterDataManager.Instance.LoadBySaveConfig();
                }
            }
        }

        /// <summary>
        /// Checks that a second placeholder insert of the same picture, which fails, reports false
        /// only to its own callback and not again to the first one.
        /// </summary>
        [Fact]
        public void APictureInsertedByItsPlaceholderIsNotToldFailedByALaterDownloadOfIt()
        {
            // Starts the program directly, since no helper that starts it runs before the fixture
            // is created.
            StartedProgram.Start();
            // Not in a using: the server is disposed partway through while PointedAt still points
            // at it, so the second download fails.
            var platform = new ResourceServerFixture();
            using (PointedAt(platform.Server.Url))
            {
                string title = "fig" + Guid.NewGuid().ToString("N").Substring(0, 6);
                var entity = new ResourceEntity { Identifier = PublishImage(platform.Folder, title, out _), Title = title };
                // As the resource lists insert a picture that is not downloaded yet.
                var told = new List<bool>();
                // FakeInsert reports its outcome through onInsertComplete; collecting every call
                // in a list shows whether the callback fires more than once.
                new InsertPlaceholder { onInsertComplete = told.Add }.FakeInsert("Image", entity);
                ResourceServerFixture.RunFramesUntil(() => told.Count > 0);
                // Exactly one call, with true: the picture was downloaded and inserted.
                Assert.Equal(new[] { true }, told);

                // The picture inserted so once more, when its server has gone.
                platform.Dispose();
                // Nullable so the wait can tell "not called yet" from a false result.
                bool? again = null;
                new InsertPlaceholder { onInsertComplete = b => again = b }.FakeInsert("Image", entity);
                ResourceServerFixture.RunFramesUntil(() => again != null);

                Assert.False(again);
                // The first callback's list still holds only its single true; the failed download
                // did not call it again.
                Assert.Equal(new[] { true }, told);
                // Removes the download record left by the failed attempt, so later tests do not
                // meet it.
                HttpDownloadBigFileManager.Instance.RemoveDownloadingObject(HttpDownloadBigFileManager.Instance.GetDownloadingInfo(entity.Identifier));
            }
        }

        [Fact]
        public void ASearchWithoutTheServerShowsTheNetworkError()
        {
            // Takes a server's address and then disposes that server, leaving a URL that nothing
            // answers.
            string address;
            using (var platform = new ResourceServerFixture())
            {
                address = platform.Server.Url;
            }
            using (PointedAt(address))
            {
                string search = SearchImages("pear");
                try
                {
                    // With no server, the search must end on the network error view and not stay
                    // on the loading indicator.
                    Assert.True(Player.Player.Find(search + "T4/Wiferror").activeSelf);
                    Assert.False(Player.Player.Find(search + "T4/Loading").activeSelf);
                }
                finally
                {
                    CloseSearch(search);
                }
            }
        }

        /// <summary>
        /// A picture of the media kind ($RA0101) on the server (of the chapter, when given) liked three times, its file and
        /// preview the same small PNG; its id.
        /// </summary>
        private static string PublishImage(string folder, string title, out byte[] picture, string chapter = null)
        {
            // A 4 by 4 texture encoded as PNG gives small, known bytes that the tests compare with
            // the downloaded file.
            var texture = new Texture2D(4, 4);
            picture = texture.EncodeToPNG();
            string id = Guid.NewGuid().ToString();
            // The location names the file through the ${ref-path} placeholder; the next lines
            // write the file under folder/files at the rest of that path.
            string location = "${ref-path}/assets/" + id + "/pc/" + id + ".png";
            Directory.CreateDirectory(Path.Combine(folder, "files", "assets", id, "pc"));
            File.WriteAllBytes(Path.Combine(folder, "files", "assets", id, "pc", id + ".png"), picture);
            Directory.CreateDirectory(Path.Combine(folder, "assets"));
            // Writes the entry's metadata to assets/id.json; with no chapter, the relation's
            // source is null.
            File.WriteAllText(Path.Combine(folder, "assets", id + ".json"), new JObject
            {
                ["identifier"] = id,
                ["title"] = title,
                ["categories"] = new JObject { ["res_type"] = new JArray(new JObject { ["taxoncode"] = "$RA0101" }) },
                ["tech_info"] = new JObject { ["href"] = new JObject { ["format"] = "image/png", ["location"] = location, ["size"] = picture.Length } },
                ["preview"] = new JObject { ["png"] = location },
                ["relations"] = new JArray(new JObject { ["source"] = chapter }),
                ["statisticals"] = new JObject { ["likes"] = 3 }
            }.ToString());
            return id;
        }

        /// <summary>
        /// The search list opened from the resource list, its media tab's pictures searched for the words until they are
        /// shown (or the search ends); the search list's path.
        /// </summary>
        private static string SearchImages(string words)
        {
            if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
            {
                StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
            }
            // The search button opens the SearchListView dialog, whose path is then read from its
            // transform.
            StartedProgram.Input("click " + Resources + "EduResTypesContainer/SearchContainer/BtnSearch", "frames 2");
            string search = StartedProgram.PathOf(UIManager.Instance.GetExistDlg<SearchListView>().transform) + "/";
            // Chooses the category at index 4 (the media pictures), then types the words and
            // starts the search.
            StartedProgram.Input("click " + search + "T2/CategoryPanel/Viewport/Content/SubCategoryItem(Clone)[4]", "frames 2",
                "type " + search + "T1/SearchPanel/SearchWidget(Clone)/SearchArea/InputField " + words,
                "click " + search + "T1/SearchPanel/SearchWidget(Clone)/SearchBtn");
            // The loading indicator is hidden both when results arrive and when the search fails,
            // so this wait also ends for the no-server test.
            ResourceServerFixture.RunFramesUntil(() => !Player.Player.Find(search + "T4/Loading").activeSelf);
            return search;
        }

        /// <summary>The search cleared (the search list keeps no words for its next opening) and the list closed.</summary>
        private static void CloseSearch(string search)
        {
            // Clears the input before going back, so the next opening of the search list starts
            // with no words.
            StartedProgram.Input("click " + search + "T1/SearchPanel/SearchWidget(Clone)/SearchArea/InputField/ClearBtn", "click " + search + "T1/BackBtn", "frames 2");
        }

        /// <summary>
        /// The resource centre's hosts (read once from HelperNetUrl.ini) pointed at the address, and its settings (media list,
        /// teaching materials, chapters) as the shipped HelperNetUrl.ini has them (an earlier test may have pointed the
        /// settings at another file), until disposed.
        /// </summary>
        internal static IDisposable PointedAt(string url)
        {
            // Saves the five hosts in the order the restore action reads them by index.
            string[] hosts = { ContentManager.EspHost, ContentManager.GatewayHost, ContentManager.LifecycleHost, ContentManager.ContentHost, ContentManager.PptServiceHost };
            string host = url.Substring("http://".Length);
            ContentManager.EspHost = ContentManager.GatewayHost = ContentManager.LifecycleHost = ContentManager.ContentHost = ContentManager.PptServiceHost = host;
            // Called for its side effect of loading the settings before the dictionary is read, so
            // the values set below are not overwritten by a later first read.
            UrlManager.GetCsUrl(UrlManager.CsUriType.None);
            // Reads the private static settings dictionary by reflection, since UrlManager does
            // not expose it.
            var settings = (Dictionary<string, string>)typeof(UrlManager).GetField("dicNet", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // A copy of the current settings, kept so the restore action can put them back.
            var kept = new Dictionary<string, string>(settings);
            // Each line is split at its first '|', so "a|b|c" sets key "a" to "b|c". A line
            // without '|' makes Substring throw.
            foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "RallaTorPlugin/Login/HelperNetUrl.ini")))
            {
                settings[line.Substring(0, line.IndexOf('|'))] = line.Substring(line.IndexOf('|') + 1);
            }
            // The restore action brings back the five hosts and the saved settings.
            return new Restore(() =>
            {
                ContentManager.EspHost = hosts[0];
                ContentManager.GatewayHost = hosts[1];
                ContentManager.LifecycleHost = hosts[2];
                ContentManager.ContentHost = hosts[3];
                ContentManager.PptServiceHost = hosts[4];
                // Clears before refilling, so keys the ini added but the copy lacked do not
                // survive the restore.
                settings.Clear();
                foreach (var setting in kept)
                {
                    settings[setting.Key] = setting.Value;
                }
            });
        }

        /// <summary>
        /// Runs the given action on each Dispose call; it keeps no flag against a second call.
        /// </summary>
        private sealed class Restore : IDisposable
        {
            private readonly Action undo;

            public Restore(Action undo)
            {
                this.undo = undo;
            }

            public void Dispose()
            {
                undo();
            }
        }
    }
}
