using EltaTix;
using GalroRo;
using SylaTec;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    [Collection("Program")]
    public class PlayTests
    {
        private const string Sidebar = "Canvas/DlgPlayMode(Clone)/SidebarContainer/Left/Container/FunctionList/Scroll View/Viewport/Content/";
        private const string PageList = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)";

        [Fact]
        public void TheShowPlaysFromTheCurrentPageOrTheFirstEndsAfterTheLastAndOnEsc()
        {
            StartedProgram.Input("frames 60", "key LeftControl+M", "frames 10");
            int last = FileManager.Instance.CurrentFile.PageCount - 1;
            StartedProgram.Input("click " + PageList + "/Top/Scroll View/Viewport/Content/Item(Clone)[" + last + "]", "frames 5");

            StartedProgram.Input("key LeftShift+F5", "frames 20");
            Assert.Equal(FSMStateEnum.Play, PPTStateManager.Instance.CurState);
            Assert.Equal(last, FileManager.Instance.CurrentFile.CurrentPageIndex);
            DlgPlayMode play = UIManager.Instance.GetExistDlg<DlgPlayMode>();
            Assert.True(play.gameObject.activeInHierarchy);
            StartedProgram.Input("key RightArrow", "frames 10");
            Assert.True(play.transform.Find("BtnPlayOverTip").gameObject.activeInHierarchy);
            StartedProgram.Input("key Mouse0", "frames 10");
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);

            StartedProgram.Input("key F5", "frames 20");
            Assert.Equal(FSMStateEnum.Play, PPTStateManager.Instance.CurState);
            Assert.Equal(0, FileManager.Instance.CurrentFile.CurrentPageIndex);
            StartedProgram.Input("key Escape", "frames 20");
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
        }
    
        [Fact]
        public void ThePenAndTheLaserPanelAreToggledFromThePlaySidebar()
        {
            StartedProgram.Input("frames 60", "key F5", "frames 20", "click " + Sidebar + "ToggleBrush", "frames 5");
            Assert.True(global::CYBEVIO.VREditor.Paint.VLSurfacePaintMgr.Instance.IsPainting);
            Assert.NotNull(Player.Player.Find("Canvas/DlgBrushSetting(Clone)"));

            StartedProgram.Input("click " + Sidebar + "ToggleLaser", "frames 5");
            Assert.NotNull(Player.Player.Find("Canvas/DlgLaserSetting(Clone)"));
            StartedProgram.Input("click " + Sidebar + "ToggleLaser", "click " + Sidebar + "ToggleBrush", "frames 5");
            Assert.Null(Player.Player.Find("Canvas/DlgLaserSetting(Clone)"));
            Assert.False(global::CYBEVIO.VREditor.Paint.VLSurfacePaintMgr.Instance.IsPainting);
            StartedProgram.Input("key Escape", "frames 20");
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
        }
    }
}
