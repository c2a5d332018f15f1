/*
 * Drives the resource centre's course selection against a local resource server. Publish writes a
 * category tree, one teaching material with one chapter, and one picture related to that chapter
 * into the fixture's folder. ChapterDataManager is then made to load the stage groups again, and
 * the test clicks through stage, grade, subject, publisher and chapter, waiting for each panel's
 * item to arrive from the server. It checks the saved chapter file, the teaching-material code,
 * the hover tip and the media list. The finally block closes the list, deletes the saved choice
 * and has ChapterDataManager load from its saved configuration again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EltaTix;
using EltaTix.ChapterEditor;
using EltaTix.ResourcesCenterData;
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
    /// Choosing the course (stage, grade, subject, publisher, chapter) in the resource centre against the local resource
    /// server, by the Player's input on the started editor.
    /// </summary>
    [Collection("Program")]
    public class CourseTests
    {
        /// <summary>
        /// Path prefixes that Player.Find and the "click" inputs join with a child path; "(Clone)"
        /// is the name Unity gives an instantiated prefab.
        /// </summary>
        private const string Resources = "Canvas/DlgMain(Clone)/OptionPanel/Right/RightContainer/EduResList(Clone)/";
        private const string Select = "Canvas/UICourseSelectView(Clone)/UICourseSelectView/";
        /// <summary>
        /// The grade, subject and version panels all sit under this scroll content of the
        /// course-select view.
        /// </summary>
        private const string Free = Select + "bg/center/teachingmaterial/center/Viewport/ContentFree/";

        [Fact]
        public void TheChapterChosenStageByStageIsSavedAndItsResourcesListed()
        {
            // A fresh 32-hex-digit id (the "N" format has no hyphens), so the saved-file check and
            // the "pear" + chapter title can only match what this run published.
            string chapter = Guid.NewGuid().ToString("N");
            // The file the chapter choice is written to; the finally block deletes it.
            string saved = Path.Combine(ResourcesCenterDataMgr.RoamingPath, "Chapters20", "ChosenChapter.json");
            // The server fixture is created first and disposed last, so the program stops pointing
            // at its URL before the server goes away.
            using (var platform = new ResourceServerFixture())
            using (ResourceCentreTests.PointedAt(platform.Server.Url))
            {
                // Publishing comes before Init, so the files are on the server when the groups
                // request goes out.
                Publish(platform.Folder, chapter);
                // The resource panel's start asked for the stages' groups when no server was there: asked again.
                typeof(ChapterDataManager).GetField("_isLoadGroup", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ChapterDataManager.Instance, false);
                ChapterDataManager.Instance.Init();
                // _groupModels stays null until the groups response has been read; the loop runs
                // frames until it is set.
                FieldInfo groups = typeof(ChapterDataManager).GetField("_groupModels", BindingFlags.NonPublic | BindingFlags.Instance);
                ResourceServerFixture.RunFramesUntil(() => groups.GetValue(ChapterDataManager.Instance) != null);
                // The expand button is clicked only while the types container is hidden, so the
                // chapter toggle below can be reached.
                if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
                {
                    StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
                }
                // The two frames let the course-select view appear before its primary-stage button
                // is clicked.
                StartedProgram.Input("click " + Resources + "EduResTypesContainer/ToggleEduRes", "frames 2",
                    "click " + Select + "bg/center/period/chosegroup/primary");
                // Each panel's items come from the server, so every click waits for its item to
                // exist. Publish gives each panel exactly one item, so the path without an index
                // finds it.
                ResourceServerFixture.RunFramesUntil(() => Player.Player.Find(Free + "gradepanel/primaryp/items/UICourseNameItem(Clone)") != null);
                StartedProgram.Input("click " + Free + "gradepanel/primaryp/items/UICourseNameItem(Clone)");
                ResourceServerFixture.RunFramesUntil(() => Player.Player.Find(Free + "subjectpanel/UICourseNameItem(Clone)") != null);
                StartedProgram.Input("click " + Free + "subjectpanel/UICourseNameItem(Clone)");
                ResourceServerFixture.RunFramesUntil(() => Player.Player.Find(Free + "versionpanel/UICourseNameItem(Clone)") != null);
                StartedProgram.Input("click " + Free + "versionpanel/UICourseNameItem(Clone)");
                // Null until the chapters load, and then "?.Count == 1" is false; Publish gives
                // the material one chapter.
                ResourceServerFixture.RunFramesUntil(() => ChapterDataManager.Instance.GetRootChapterInfos()?.Count == 1);
                string chapters = Select + "bg/center/chapterpanel/";
                StartedProgram.Input("click " + Select + "bg/center/teachingmaterial/bottom/nextstep", "frames 2");
                // "Fruit" is the chapter title written by Publish.
                Assert.Equal("Fruit", Player.Player.Find(chapters + "panel/chapterlist/bottompanel/panel1/Viewport/Content/UIChapterNameItem(Clone)/Label").GetComponent<UnityEngine.UI.Text>().text);
                // Stays null unless the resources list opened, so the finally block closes the
                // list only when it is there.
                string list = null;
                try
                {
                    StartedProgram.Input("click " + chapters + "panel/chapterlist/bottompanel/panel1/Viewport/Content/UIChapterNameItem(Clone)",
                        "click " + chapters + "bottom/nextstep", "frames 2");

                    // The saved JSON's SelectChapter.identifier is the id this run published.
                    Assert.Equal(chapter, (string)JObject.Parse(File.ReadAllText(saved))["SelectChapter"]["identifier"]);
                    // The code is the pattern root followed by the stage, grade, subject and
                    // publisher codes of the clicked path, the same string as the material's
                    // taxonpath in Publish.
                    Assert.Equal("K12/$ON020000/$ON020100/$SB0100/$E001000", ChapterDataManager.Instance.TeachingMaterialCode);
                    // The mouse resting on the chapter button shows the chosen chapter.
                    StartedProgram.Input("point " + Resources + "EduResTypesContainer/ToggleEduRes");
                    var shown = UIManager.Instance.GetExistDlg<UIChapterView>();
                    // The dialog already exists; the check waits for the hover to make it active.
                    ResourceServerFixture.RunFramesUntil(() => shown.gameObject.activeSelf);
                    Assert.Equal("Fruit", shown.transform.Find("Image/bg/content").GetComponent<UnityEngine.UI.Text>().text);
                    StartedProgram.Input("click " + Resources + "EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleMedia", "frames 2");
                    // PathOf gives the list view's place in the hierarchy, so its items and close
                    // button can be addressed.
                    list = StartedProgram.PathOf(UIManager.Instance.GetExistDlg<ResourcesListView>().transform) + "/";
                    string item = list + "DataPanel/GridDataWidget(Clone)/Viewport/Content/CommonListItem(Clone)/";
                    ResourceServerFixture.RunFramesUntil(() => Player.Player.Find(item) != null);
                    // The picture is listed because its relation's source is this chapter.
                    Assert.Equal("pear" + chapter, Player.Player.Find(item + "Mask/NameBg/Name").GetComponent<UnityEngine.UI.Text>().text);
                }
                finally
                {
                    if (list != null)
                    {
                        StartedProgram.Input("click " + list + "Title/BtnClose", "frames 2");
                    }
                    File.Delete(saved);
                    ChapterDataManager.Instance.LoadBySaveConfig();
                }
            }
        }

        /// <summary>
        /// On the server: the groups of stages, the K12 stages (primary: one grade, one subject, one publisher), the Kpro
        /// stage, one teaching material of that publisher with one chapter, and a picture of that chapter.
        /// </summary>
        private static void Publish(string folder, string chapter)
        {
            // CreateDirectory does nothing when the folder is already there.
            Directory.CreateDirectory(Path.Combine(folder, "categories", "groups"));
            Directory.CreateDirectory(Path.Combine(folder, "categories", "relations"));
            Directory.CreateDirectory(Path.Combine(folder, "assets"));
            // Four groups: two named K12, one KPRO, and one whose pattern name holds two names
            // joined by a comma and carries a description.
            File.WriteAllText(Path.Combine(folder, "categories", "groups", "101PPT_dev.json"), new JArray(
                new JObject { ["pattern_name"] = "K12" }, new JObject { ["pattern_name"] = "K12" }, new JObject { ["pattern_name"] = "KPRO" },
                new JObject { ["pattern_name"] = "UNIV,ORG", ["description"] = "高校、机构" }).ToString());
            // An empty array: the KPRO pattern has no levels.
            File.WriteAllText(Path.Combine(folder, "categories", "relations", "KPRO.json"), "[]");
            // One chain, stage1 > grade1 > subject1 > press1, plus stage2 with no levels. Each
            // pattern_path adds the parent codes below the stage: grade "K12", subject
            // "K12/$ON020100", press "K12/$ON020100/$SB0100".
            File.WriteAllText(Path.Combine(folder, "categories", "relations", "K12.json"), new JArray(
                Level("stage1", "$ON020000", "小学", "K12", Level("grade1", "$ON020100", "一年级", "K12",
                    Level("subject1", "$SB0100", "语文", "K12/$ON020100", Level("press1", "$E001000", "人教版", "K12/$ON020100/$SB0100")))),
                Level("stage2", "$ON030000", "初中", "K12")).ToString());
            string material = Guid.NewGuid().ToString();
            // The asset file is named after the material's identifier.
            File.WriteAllText(Path.Combine(folder, "assets", material + ".json"), new JObject
            {
                ["identifier"] = material,
                ["title"] = "语文一年级",
                ["categories"] = new JObject { ["edu"] = new JArray(new JObject { ["taxonpath"] = "K12/$ON020000/$ON020100/$SB0100/$E001000" }) },
                ["chapters"] = new JArray(new JObject { ["identifier"] = chapter, ["title"] = "Fruit", ["parent"] = material })
            }.ToString());
            // The picture gets an id of its own, and its file is named after that id.
            string picture = Guid.NewGuid().ToString();
            File.WriteAllText(Path.Combine(folder, "assets", picture + ".json"), new JObject
            {
                ["identifier"] = picture,
                ["title"] = "pear" + chapter,
                ["categories"] = new JObject { ["res_type"] = new JArray(new JObject { ["taxoncode"] = "$RA0101" }) },
                ["preview"] = new JObject(),
                ["relations"] = new JArray(new JObject { ["source"] = chapter })
            }.ToString());
        }

        /// <summary>
        /// Builds one level node. Its children go in level_items, so with no children that is an
        /// empty array, and have_chapter is true on every level.
        /// </summary>
        private static JObject Level(string id, string code, string title, string pattern, params JObject[] below)
        {
            return new JObject
            {
                ["identifier"] = id, ["target"] = new JObject { ["nd_code"] = code, ["title"] = title }, ["pattern_path"] = pattern,
                ["have_chapter"] = true, ["level_items"] = new JArray(below)
            };
        }
    }
}
