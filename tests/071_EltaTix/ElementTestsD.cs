using EltaTix;
using GalroRo;
using PriviZo.PPTPage;
using SylaTec;
using Tests.FrameworkShell;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The page's scene and foreground, each from the Start tab's buttons and their dialogs.
    /// </summary>
    [Collection("Program")]
    public class ElementTestsD
    {
        private const string Start = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/RightContainer/";

        private static PageInstance Page
        {
            get { return FileManager.Instance.CurrentFile.CurrentPage; }
        }

        [Fact]
        public void DlgScenePreviewAppliesNoSceneWhileNoneIsChosen()
        {
            const string Dlg = "Canvas/DlgScenePreview(Clone)/Container/Bg2/";
            StartedProgram.Input("frames 60", "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2");
            SceneData scene = SceneDataManager.Instance.CurrentScene;

            StartedProgram.Input("click " + Start + "EditBackgroundPanel", "frames 5");

            // No scene server here: the dialog says the scene list's request failed, and nothing is chosen to apply.
            Assert.Equal(MultiLanguageDef.Scene_SceneDataManager_RequestSceneError,
                Player.Player.Find("Canvas/DlgToast(Clone)/Container/Tip").GetComponent<Text>().text);
            // The tag bar set up (its rows of tags spaced).
            Assert.NotEqual(0, Player.Player.Find(Dlg + "Top/TagBar/Mask/VerticalLayoutGroup/FlowLayoutGroup").GetComponent<FlowLayoutGroup>().SpacingX);
            Assert.False(Player.Player.Find(Dlg + "Bottom/ApplyBtn").GetComponent<Button>().interactable);
            StartedProgram.Input("click " + Dlg + "Bottom/ApplyBtn", "frames 5");
            Assert.Same(scene, SceneDataManager.Instance.CurrentScene);
            Assert.Null(SceneDataManager.Instance.LoadingScene);
            StartedProgram.Input("click " + Dlg + "Top/Close", "frames 5");
            Assert.Null(Player.Player.Find("Canvas/DlgScenePreview(Clone)"));
        }

        [Fact]
        public void TheForegroundDialogOpensFromItsMenuAndClearingAPageWithoutOneLeavesItWithout()
        {
            const string Dlg = "Canvas/DlgForeground(Clone)/BGBottom/";
            StartedProgram.Input("frames 60", "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2",
                "click " + Start + "BtnForeground", "frames 2", "click Canvas/DlgMoreForeground(Clone)/Items/BtnSetForeground", "frames 5",
                "click " + Dlg + "CategoryPanel/CategoryLayout/BtnAll", "frames 5");

            Assert.Null(Player.Player.Find("Canvas/DlgMoreForeground(Clone)"));
            // No foreground here (none shipped, no resource platform): the dialog says so.
            Assert.True(Player.Player.Find(Dlg + "MainPanel/Scroll View/RecommendPanel").activeSelf);
            Assert.Equal(MultiLanguageDef.Foreground_No_Result,
                Player.Player.Find(Dlg + "MainPanel/Scroll View/RecommendPanel/TextNoContent").GetComponent<Text>().text);
            StartedProgram.Input("click " + Dlg + "BGTop/BtnClose", "frames 2",
                "click " + Start + "BtnForeground", "frames 2", "click Canvas/DlgMoreForeground(Clone)/Items/BtnClearCurrForeground", "frames 5");

            Assert.Null(Player.Player.Find("Canvas/DlgForeground(Clone)"));
            Assert.Null(ForegroundControl.GetForegroundDecorationFromPage(Page));
            Assert.Null(Player.Player.Find("Canvas/DlgLoadingForeground(Clone)"));
        }
    }
}
