using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
            // A stroke drawn with the pen is a line on the page's board.
            int page = FileManager.Instance.CurrentFile.CurrentPageIndex;
            StartedProgram.Input("drag 600 400 900 500", "frames 2");
            var board = UnityEngine.Object.FindObjectOfType<global::VLPaint3D.VectorLine2D.SurfaceDrawLine>();
            Assert.True(board.GetLineData().lines.Single().points.Count > 2);
            Assert.Equal(page, FileManager.Instance.CurrentFile.CurrentPageIndex);

            StartedProgram.Input("click " + Sidebar + "ToggleLaser", "frames 5");
            Assert.NotNull(Player.Player.Find("Canvas/DlgLaserSetting(Clone)"));
            StartedProgram.Input("click " + Sidebar + "ToggleLaser", "click " + Sidebar + "ToggleBrush", "frames 5");
            Assert.Null(Player.Player.Find("Canvas/DlgLaserSetting(Clone)"));
            Assert.False(global::CYBEVIO.VREditor.Paint.VLSurfacePaintMgr.Instance.IsPainting);
            StartedProgram.Input("key Escape", "frames 20");
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
        }
    
        [Fact]
        public void TheRecordedShowIsExportedAsAMovieOnceItsFolderExists()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string movie = Path.Combine(folder, "show.mp4");
            const string Result = "Canvas/DlgOutputResult(Clone)/Container/";
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10");
            Assert.Equal(1, FileManager.Instance.CurrentFile.PageCount);

            StartedProgram.Input("click Canvas/DlgMain(Clone)/Titlebar/BtnMenuPanel/BtnSavePanel/BtnSaveMore", "point Canvas/DlgSaveMenu(Clone)/ExportMovie",
                "click Canvas/DlgSaveMenu(Clone)/ExportMovie/DlgExportSetting(Clone)/container/NormalMovie", "choose " + movie,
                "click Canvas/DlgExportMovie(Clone)/BG/Bottom/Export");
            for (int i = 0; i < 200 && Player.Player.Find(Result + "Fail")?.activeInHierarchy != true; i++)
            {
                StartedProgram.Input("frames 10");
            }
            Assert.True(Player.Player.Find(Result + "Fail").activeInHierarchy);
            Assert.False(File.Exists(movie));

            Directory.CreateDirectory(folder);
            StartedProgram.Input("click " + Result + "Fail/BtnReOutput");
            for (int i = 0; i < 200 && !(File.Exists(movie) && Player.Player.Find(Result + "Success")?.activeInHierarchy == true); i++)
            {
                StartedProgram.Input("frames 10");
            }
            StartedProgram.Input("click " + Result + "BtnClose");

            // One page shown for its default 5 s, recorded at the default quality (1920x1080, 30 fps).
            string[] probe = Probe(movie).Split(',');
            Assert.Equal(new[] { "1920", "1080" }, new[] { probe[0], probe[1] });
            Assert.InRange(int.Parse(probe[2]), 150, 180);
            Assert.True(new FileInfo(movie).Length > 0);
        }

        private static string Probe(string movie)
        {
            var start = new ProcessStartInfo("ffprobe", "-v error -count_frames -select_streams v:0 -show_entries stream=width,height,nb_read_frames -of csv=p=0 \"" + movie + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process probe = Process.Start(start))
            {
                string output = probe.StandardOutput.ReadToEnd().Trim();
                probe.WaitForExit();
                return output;
            }
        }
    }
}
