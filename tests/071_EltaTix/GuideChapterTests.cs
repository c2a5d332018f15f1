/*
 * Checks the guide dialog that the resource panel opens when a resource kind is picked and no
 * chapter is chosen. Each test first deletes the saved chosen-chapter file and reloads
 * ChapterDataManager, so that no chapter is chosen. It then expands the kinds strip if it is
 * folded, clicks a kind, and inspects the dialog it finds through UIManager. A finally block
 * writes the saved file back and reloads again, so that later tests in the shared "Program"
 * collection find the chapter state they started with.
 */
using System.IO;
using EltaTix;
using EltaTix.ChapterEditor;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.ChapterSelection;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>The resource centre's guide to the course chooser, shown when a kind is chosen with no chapter chosen.</summary>
    [Collection("Program")]
    public class GuideChapterTests
    {
        /// <summary>
        /// Path prefix of the resource list in the main dialog; every find and click below appends
        /// to it, and the trailing slash lets child names follow directly.
        /// </summary>
        private const string Resources = "Canvas/DlgMain(Clone)/OptionPanel/Right/RightContainer/EduResList(Clone)/";

        [Fact]
        public void AKindChosenWithoutAChapterShowsTheGuideWhoseButtonOpensTheCourseChooser()
        {
            // The chosen chapter is stored in this JSON file under the roaming folder, and the
            // test needs it to be absent.
            string saved = Path.Combine(ResourcesCenterDataMgr.RoamingPath, "Chapters20", "ChosenChapter.json");
            // The file's text is kept in memory for the finally block; null means there was no
            // file, so nothing is written back.
            string kept = File.Exists(saved) ? File.ReadAllText(saved) : null;
            // No chapter chosen, as LoadBySaveConfig leaves it without a saved file.
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            // File.Delete does nothing for a missing file but throws when the folder is missing,
            // which is why the folder is created just before.
            File.Delete(saved);
            // Reloading with no file makes the manager hold no chapter, so the clicked kind has no
            // chapter behind it.
            ChapterDataManager.Instance.LoadBySaveConfig();
            try
            {
                // The kind toggles can only be clicked while their container is shown, so the
                // expand button is clicked only when the container is hidden.
                if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
                {
                    StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
                }
                // The two frames give the click time to open the guide before it is looked up.
                StartedProgram.Input("click " + Resources + "EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleMedia", "frames 2");
                var guide = UIManager.Instance.GetExistDlg<ResourcesGuideChapter>();
                Assert.True(guide.gameObject.activeInHierarchy);
                // The guide's title must equal the panel's own name for the multimedia category,
                // which ties the guide to the kind that was clicked.
                Assert.Equal(Player.Player.Find(Resources).GetComponent<ResourcesRightMenuView>().GetResourceCategoryName(ResourceCategory.MultiMedia),
                    guide.transform.Find("Title/Title").GetComponent<UnityEngine.UI.Text>().text);

                // The button's path is built from the guide's live transform rather than written
                // out in full.
                StartedProgram.Input("click " + StartedProgram.PathOf(guide.transform) + "/DataPanel/goselect", "frames 2");

                // Using the go-select button closes the guide and shows the course chooser in its
                // place.
                Assert.Null(UIManager.Instance.GetExistDlg<ResourcesGuideChapter>());
                Assert.True(UIManager.Instance.GetExistDlg<UICourseSelectView>().gameObject.activeSelf);
                // The chooser is closed so that the next test starts from the main view.
                StartedProgram.Input("click Canvas/UICourseSelectView(Clone)/UICourseSelectView/top/close", "frames 2");
            }
            finally
            {
                // With no kept text the file stays deleted, which restores the earlier state of
                // having none.
                if (kept != null)
                {
                    File.WriteAllText(saved, kept);
                }
                // Reloading picks up the restored file, or its absence, so the in-memory chapter
                // matches the disk again.
                ChapterDataManager.Instance.LoadBySaveConfig();
            }
        }

        [Fact]
        public void AnotherKindChosenWhileTheGuideIsOpenKeepsItsToggleOnUntilItsGuideIsClosed()
        {
            string saved = Path.Combine(ResourcesCenterDataMgr.RoamingPath, "Chapters20", "ChosenChapter.json");
            string kept = File.Exists(saved) ? File.ReadAllText(saved) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.Delete(saved);
            ChapterDataManager.Instance.LoadBySaveConfig();
            // Prefix of the kind toggles; both kinds used below are its children.
            const string Kinds = Resources + "EduResTypesContainer/EduResTypesMask/EduResTypesContent/";
            try
            {
                if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
                {
                    StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
                }
                // Choosing the first kind with no chapter opens the guide.
                StartedProgram.Input("click " + Kinds + "ToggleMedia", "frames 2");
                // The kinds are shown again over the guide, and another one chosen.
                if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
                {
                    StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
                }
                // The second kind is chosen while the guide is still open.
                StartedProgram.Input("click " + Kinds + "Toggle3DResource", "frames 2");
                var models = Player.Player.Find(Kinds + "Toggle3DResource").GetComponent<UnityEngine.UI.Toggle>();
                // The new kind's toggle stays on while its guide is open.
                Assert.True(models.isOn);
                var guide = UIManager.Instance.GetExistDlg<ResourcesGuideChapter>();
                Assert.True(guide.gameObject.activeInHierarchy);

                StartedProgram.Input("click " + StartedProgram.PathOf(guide.transform) + "/Title/BtnClose", "frames 2");
                Assert.Null(UIManager.Instance.GetExistDlg<ResourcesGuideChapter>());
                // Closing the guide from its title bar turns the kind's toggle off, so no kind
                // stays chosen without a chapter.
                Assert.False(models.isOn);
            }
            finally
            {
                // The view's kind toggles are not joined to its toggle group (the prefab's wiring), so the first kind is
                // switched off here as the group would have done.
                Player.Player.Find(Kinds + "ToggleMedia").GetComponent<UnityEngine.UI.Toggle>().isOn = false;
                if (kept != null)
                {
                    File.WriteAllText(saved, kept);
                }
                // As in the first test, reloading makes the chapter state match the restored file.
                ChapterDataManager.Instance.LoadBySaveConfig();
            }
        }
    }
}
