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
        private const string Resources = "Canvas/DlgMain(Clone)/OptionPanel/Right/RightContainer/EduResList(Clone)/";

        [Fact]
        public void AKindChosenWithoutAChapterShowsTheGuideWhoseButtonOpensTheCourseChooser()
        {
            string saved = Path.Combine(ResourcesCenterDataMgr.RoamingPath, "Chapters20", "ChosenChapter.json");
            string kept = File.Exists(saved) ? File.ReadAllText(saved) : null;
            // No chapter chosen, as LoadBySaveConfig leaves it without a saved file.
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.Delete(saved);
            ChapterDataManager.Instance.LoadBySaveConfig();
            try
            {
                if (!Player.Player.Find(Resources + "EduResTypesContainer").activeInHierarchy)
                {
                    StartedProgram.Input("click " + Resources + "PanelControl/BtnExpand");
                }
                StartedProgram.Input("click " + Resources + "EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleMedia", "frames 2");
                var guide = UIManager.Instance.GetExistDlg<ResourcesGuideChapter>();
                Assert.True(guide.gameObject.activeInHierarchy);
                Assert.Equal(Player.Player.Find(Resources).GetComponent<ResourcesRightMenuView>().GetResourceCategoryName(ResourceCategory.MultiMedia),
                    guide.transform.Find("Title/Title").GetComponent<UnityEngine.UI.Text>().text);

                StartedProgram.Input("click " + StartedProgram.PathOf(guide.transform) + "/DataPanel/goselect", "frames 2");

                Assert.Null(UIManager.Instance.GetExistDlg<ResourcesGuideChapter>());
                Assert.True(UIManager.Instance.GetExistDlg<UICourseSelectView>().gameObject.activeSelf);
                StartedProgram.Input("click Canvas/UICourseSelectView(Clone)/UICourseSelectView/top/close", "frames 2");
            }
            finally
            {
                if (kept != null)
                {
                    File.WriteAllText(saved, kept);
                }
                ChapterDataManager.Instance.LoadBySaveConfig();
            }
        }
    }
}
