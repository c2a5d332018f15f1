/*
 * Runs the program through the Player shell to check play mode and the movie export. It covers
 * starting and ending a show, the pen and laser from the play sidebar, exporting a recorded show
 * to MP4 and reading it back with ffprobe, the quality presets and cached user-defined levels, the
 * recorder's page work and its timer, a touch effect's frames, a scene's post-processing effect,
 * and the thumbnail strip's scroll buttons. Tests that change shared state (the quality type, the
 * recorder's config folder, a static flag, camera masks, layout anchors) restore it in finally
 * blocks, since every test here acts on the one started program. ExportTo and AwaitExported drive
 * the export dialog, and Probe reads the finished file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autofac;
using EltaTix;
using EltaTix.PostProcessing;
using GalroRo;
using SylaTec;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// Being in the "Program" collection keeps these tests from running alongside other collection
    /// members that drive the same program.
    /// </summary>
    [Collection("Program")]
    public class PlayTests
    {
        /// <summary>
        /// The play sidebar's left function list; toggle names such as ToggleBrush and ToggleLaser
        /// are appended to it.
        /// </summary>
        private const string Sidebar = "Canvas/DlgPlayMode(Clone)/SidebarContainer/Left/Container/FunctionList/Scroll View/Viewport/Content/";
        private const string PageList = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)";
        /// <summary>
        /// The quality dialog's lower area, which holds the preset plans, the per-level toggles and
        /// the Return button.
        /// </summary>
        private const string Quality = "Canvas/DlgQualitySetting(Clone)/Background/Down/";
        /// <summary>The export dialog opened from the title bar's save menu.</summary>
        private static readonly string[] ExportMovie = { "click Canvas/DlgMain(Clone)/Titlebar/BtnMenuPanel/BtnSavePanel/BtnSaveMore",
            "point Canvas/DlgSaveMenu(Clone)/ExportMovie", "click Canvas/DlgSaveMenu(Clone)/ExportMovie/DlgExportSetting(Clone)/container/NormalMovie" };

        [Fact]
        public void TheShowPlaysFromTheCurrentPageOrTheFirstEndsAfterTheLastAndOnEsc()
        {
            StartedProgram.Input("frames 60", "key LeftControl+M", "frames 10");
            int last = FileManager.Instance.CurrentFile.PageCount - 1;
            // Clicking the last thumbnail makes the last page current, so Shift+F5 can be seen to
            // start from it.
            StartedProgram.Input("click " + PageList + "/Top/Scroll View/Viewport/Content/Item(Clone)[" + last + "]", "frames 5");

            StartedProgram.Input("key LeftShift+F5", "frames 20");
            Assert.Equal(FSMStateEnum.Play, PPTStateManager.Instance.CurState);
            Assert.Equal(last, FileManager.Instance.CurrentFile.CurrentPageIndex);
            DlgPlayMode play = UIManager.Instance.GetExistDlg<DlgPlayMode>();
            Assert.True(play.gameObject.activeInHierarchy);
            // RightArrow on the last page does not leave play. It brings up the end-of-show tip,
            // and a click after that returns to Edit.
            StartedProgram.Input("key RightArrow", "frames 10");
            Assert.True(play.transform.Find("BtnPlayOverTip").gameObject.activeInHierarchy);
            StartedProgram.Input("key Mouse0", "frames 10");
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);

            // A plain F5 starts at the first page, even though the last page is still the selected
            // one.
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
            // With the pen on, a drag draws one stroke. Single fails on zero or several lines, and
            // more than two points shows the drag was sampled along its way. The unchanged page
            // index shows the drag did not turn the page.
            StartedProgram.Input("drag 600 400 900 500", "frames 2");
            var board = UnityEngine.Object.FindObjectOfType<global::VLPaint3D.VectorLine2D.SurfaceDrawLine>();
            Assert.True(board.GetLineData().lines.Single().points.Count > 2);
            Assert.Equal(page, FileManager.Instance.CurrentFile.CurrentPageIndex);

            StartedProgram.Input("click " + Sidebar + "ToggleLaser", "frames 5");
            Assert.NotNull(Player.Player.Find("Canvas/DlgLaserSetting(Clone)"));
            // Clicking the laser and then the pen toggle again closes the laser panel and turns
            // painting off before Escape ends the show.
            StartedProgram.Input("click " + Sidebar + "ToggleLaser", "click " + Sidebar + "ToggleBrush", "frames 5");
            Assert.Null(Player.Player.Find("Canvas/DlgLaserSetting(Clone)"));
            Assert.False(global::CYBEVIO.VREditor.Paint.VLSurfacePaintMgr.Instance.IsPainting);
            StartedProgram.Input("key Escape", "frames 20");
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
        }
    
        [Fact]
        public void TheRecordedShowIsExportedAsAMovieOnceItsFolderExists()
        {
            // The folder is only named here and is not created yet, so the first export into it
            // must fail.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string movie = Path.Combine(folder, "show.mp4");
            const string Result = "Canvas/DlgOutputResult(Clone)/Container/";
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10");
            Assert.Equal(1, FileManager.Instance.CurrentFile.PageCount);

            StartedProgram.Input(ExportMovie);
            StartedProgram.Input("choose " + movie, "click Canvas/DlgExportMovie(Clone)/BG/Bottom/Export");
            // The loop runs at most 200 rounds of 10 frames. The ?. and != true handle Find
            // returning null before the result dialog exists.
            for (int i = 0; i < 200 && Player.Player.Find(Result + "Fail")?.activeInHierarchy != true; i++)
            {
                StartedProgram.Input("frames 10");
            }
            Assert.True(Player.Player.Find(Result + "Fail").activeInHierarchy);
            Assert.False(File.Exists(movie));

            // With the folder now present, the result dialog's re-output button retries the same
            // path, and this time it succeeds.
            Directory.CreateDirectory(folder);
            StartedProgram.Input("click " + Result + "Fail/BtnReOutput");
            AwaitExported(movie);

            // One page shown for its default 5 s, recorded at the default quality (Clearly: 1920x1080, 30 fps).
            string[] probe = Probe(movie).Split(',');
            // Probe returns "width,height,rate,frames", for example "1920,1080,30/1,150". Five
            // seconds at 30 fps is 150 frames, and the range allows up to a further second's
            // worth.
            Assert.Equal(new[] { "1920", "1080", "30/1" }, probe.Take(3));
            Assert.InRange(int.Parse(probe[3]), 150, 180);
            Assert.True(new FileInfo(movie).Length > 0);
        }

        /// <summary>
        /// The export's second page, after a page with a foreground (whose fade comes before the transition), is shown and
        /// recorded once the transition to it is over, not at once.
        /// </summary>
        [Fact]
        public void TheRecordingOfAPageAfterAForegroundWaitsForTheTransitionToIt()
        {
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10", "key LeftControl+M", "frames 10",
                "click " + PageList + "/Top/Scroll View/Viewport/Content/Item(Clone)[0]", "frames 5");
            PriviZo.PPTFile.FileInstance file = FileManager.Instance.CurrentFile;
            var foregrounds = DependencyInjection.Container.Resolve<ForegroundComponent.ForegroundManager>();
            // A fresh id and an empty GameObject are enough to give page 0 a foreground, whose
            // fade must then run before the transition to page 1.
            var data = new ForegroundComponent.ForegroundDecorationData { id = "fade-" + Guid.NewGuid().ToString("N") };
            var art = new UnityEngine.GameObject("Fade");
            ForegroundControl.SetPageForegroundDecoration(file.GetPage(0), foregrounds.GetForeground(data, art));
            var work = new VideoRecorderPagePlayWork { File = file, PageIndex = 1, PlayTime = 1 };
            try
            {
                // Right after Do the current page is still 0, showing the switch waits for the
                // transition. Until then polls frames until page 1 becomes current.
                work.Do();
                Assert.Equal(0, file.CurrentPageIndex);
                StartedProgram.Until(() => file.CurrentPageIndex == 1);
            }
            finally
            {
                // Stopping the work, removing the foreground and destroying the art object keep
                // the later tests' pages free of this foreground.
                work.Stop();
                DependencyInjection.Container.Resolve<ForegroundControl>().ClearForeground(file.GetPage(0));
                UnityEngine.Object.Destroy(art);
                // The deck closed again: the editor keeps three at most, and the tests after this one make their own.
                FileManager.Instance.CloseFile(file);
            }
        }

        /// <summary>The export's timer (TaskTimer) started again from its own callback fires again.</summary>
        [Fact]
        public void ATimerStartedAgainFromItsCallbackFiresAgain()
        {
            var timer = new TaskTimer();
            int fired = 0;
            // The callback is declared first so the lambda can refer to itself when it restarts
            // the timer. It restarts only on the first firing, so exactly two firings are expected
            // within 30 frames.
            Action callback = null;
            callback = () =>
            {
                if (++fired == 1)
                {
                    timer.Start(0.1f, callback);
                }
            };
            timer.Start(0.1f, callback);
            StartedProgram.Input("frames 30");
            Assert.Equal(2, fired);
        }

        /// <summary>The export's timer (TaskTimer) started again before it fired waits the new time, not the old.</summary>
        [Fact]
        public void ATimerStartedAgainBeforeItFiredWaitsTheNewTime()
        {
            var timer = new TaskTimer();
            bool fired = false;
            // The first start, with an empty callback, is replaced at once by a 2 s start that
            // sets the flag.
            timer.Start(0.2f, () => { });
            timer.Start(2f, () => fired = true);
            // 600 ms pass before the next frames, which is more than the old 0.2 s and less than
            // the new 2 s. If the old delay still held, the flag would already be set after the 5
            // frames.
            System.Threading.Thread.Sleep(600);
            StartedProgram.Input("frames 5");
            Assert.False(fired);
            StartedProgram.Until(() => fired);
        }

        /// <summary>A touch effect's animation (as GestureInteractive plays one) shows its first frame once the frame is loaded.</summary>
        [Fact]
        public void ATouchEffectShowsItsFirstFrameOnceItsFileIsLoaded()
        {
            StartedProgram.Input("frames 60");
            string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new System.Drawing.Bitmap(4, 3))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Off Windows, as GestureInteractive's start finds this player, the pool loads the frames asynchronously.
            var windows = typeof(global::GestureFX.GestureInteractive).GetField("IsWindows", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            object kept = windows.GetValue(null);
            windows.SetValue(null, false);
            // DefaultControls builds a GameObject with a RawImage; default Resources are enough
            // because a raw image uses no sprites.
            UnityEngine.GameObject fx = UnityEngine.UI.DefaultControls.CreateRawImage(default(UnityEngine.UI.DefaultControls.Resources));
            try
            {
                var animation = fx.AddComponent<global::GestureFX.SequenceFrameAnimation>();
                // At one frame per second the first frame stays on screen long enough to be
                // observed.
                animation.FPS = 1f;
                animation.Init(new[] { png });
                // The texture's width turning 4 shows the 4x3 PNG, not some other texture, has
                // reached the image.
                StartedProgram.Until(() => fx.GetComponent<UnityEngine.UI.RawImage>().texture?.width == 4, 5);
            }
            finally
            {
                UnityEngine.Object.Destroy(fx);
                windows.SetValue(null, kept);
                // Object.Destroy takes effect at the end of the frame, so one frame passes before
                // the PNG is deleted.
                StartedProgram.Input("frames 1");
                File.Delete(png);
            }
        }

        [Fact]
        public void TheQualityDialogListsTheLevelsAndTheExportTakesThePresetOrTheLevelsChosenThere()
        {
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10");
            StartedProgram.Input(ExportMovie);
            StartedProgram.Input("click Canvas/DlgExportMovie(Clone)/BG/Bottom/QualitySetting", "frames 2");
            // The levels of StreamingAssets/Config/VideoRecorder/QualitySetting.json on the toggles, in order.
            var levels = new[] { new[] { "ResolutionRatio", "1920x1080", "1280x720", "854x480" }, new[] { "Kbps", "8000", "4000", "2000" }, new[] { "Fps", "30", "25", "15" } };
            foreach (string[] level in levels)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Each row lists a toggle group followed by its three levels. Toggle i's label
                    // must contain level i+1 in brackets, for example Fps/Toggle1 holding "(25)".
                    Assert.Contains("(" + level[i + 1] + ")", Player.Player.Find(Quality + "SelectData/DownDatas/" + level[0] + "/Toggle" + i + "/Label").GetComponent<UnityEngine.UI.Text>().text);
                }
            }
            try
            {
                // Fluency: 1280x720 at 25 fps, for the page's 5 s.
                StartedProgram.Input("click " + Quality + "PlansList/DownPlans/Fluency", "click " + Quality + "Return", "frames 2");
                string[] probe = Probe(ExportTo()).Split(',');
                Assert.Equal(new[] { "1280", "720", "25/1" }, probe.Take(3));
                // Five seconds at 25 fps is 125 frames; the upper bound allows extra frames.
                Assert.InRange(int.Parse(probe[3]), 125, 150);

                // The smallest size and rate picked: the plan turns user-defined.
                StartedProgram.Input(ExportMovie);
                StartedProgram.Input("click Canvas/DlgExportMovie(Clone)/BG/Bottom/QualitySetting", "frames 2",
                    "click " + Quality + "SelectData/DownDatas/ResolutionRatio/Toggle2", "click " + Quality + "SelectData/DownDatas/Fps/Toggle2",
                    "click " + Quality + "Return", "frames 2");
                // Toggle2 in each group is the third and smallest level, so the movie comes out at
                // 854x480 and 15 fps.
                Assert.Equal(new[] { "854", "480", "15/1" }, Probe(ExportTo()).Split(',').Take(3));
            }
            finally
            {
                // The quality choice persists in the manager, so it is set back to Clearly for the
                // export tests that expect 1920x1080 at 30 fps.
                VideoRecorderManager.Instance.SetQualityType(VideoRecorderQualityType.Clearly);
            }
        }

        [Fact]
        public void TheUserDefinedLevelsKeptFromTheLastRunAreTheQualityAgain()
        {
            // The roaming folder's cache as Release writes it: user-defined, with the smallest levels.
            string roaming = Path.Combine(Path.GetTempPath(), "roaming-" + Guid.NewGuid().ToString("N"));
            string cache = Path.Combine(roaming, "Config/VideoRecorder/QualitySetting.json");
            Directory.CreateDirectory(Path.GetDirectoryName(cache));
            // Each index 2 points at the third level of its list, so Init is expected to read back
            // the user-defined type with 854x480, 2000 and 15.
            File.WriteAllText(cache, "{\"Type\":3,\"ResolutionIndex\":2,\"BitRateIndex\":2,\"FpsIndex\":2}");
            try
            {
                VideoRecorderManager.Instance.Init(roaming);
                Assert.Equal(VideoRecorderQualityType.UserDefined, VideoRecorderManager.Instance.CurrentQualityType);
                VideoRecorderQualitySetting setting = VideoRecorderManager.Instance.GetQualitySetting(VideoRecorderManager.Instance.CurrentQualityType);
                Assert.Equal(new object[] { "854x480", 2000, 15 }, new object[] { setting.Resolution, setting.BitRate, setting.Fps });
            }
            finally
            {
                // Init runs again on the program's own roaming folder, so later exports use its
                // settings rather than this temp cache.
                VideoRecorderManager.Instance.Init(AppManager.Instance.RoamingDirctory);
            }
        }

        [Fact]
        public void TheScenesEffectIsOnTheSceneCameraDuringTheShowAndOffAfterIt()
        {
            // The effect a scene names, from its bundle (here in a folder of its own), as the scene's load hands it over.
            string folder = Path.Combine(Path.GetTempPath(), "effect-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The "bundle" is a JSON text naming a post-processing profile type, written under the
            // name the load call is given.
            File.WriteAllText(Path.Combine(folder, "glow.ab"), "{\"PostProcessingStack\": {\"type\": \"UnityEngine.PostProcessing.PostProcessingProfile\"}}");
            PostProcessingController effects = PostProcessingController.Instance;
            UnityEngine.Camera scene = effects.SceneCam, main = CameraManager.MainCamera;
            // The scene camera's active state and both cameras' masks and clear flags are kept, so
            // they can be restored whatever the show changed.
            bool shown = scene.gameObject.activeSelf;
            int sceneMask = scene.cullingMask, mainMask = main.cullingMask;
            UnityEngine.CameraClearFlags clear = main.clearFlags;
            effects.OnLoadPostprocessVal(folder, "glow.ab");
            try
            {
                StartedProgram.Input("frames 60", "key F5", "frames 20");
                Assert.Equal(FSMStateEnum.Play, PPTStateManager.Instance.CurState);
                // During the show the scene camera's PostProcessingBehaviour holds a profile, and
                // after Escape it holds none.
                Assert.NotNull(scene.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile);
                StartedProgram.Input("key Escape", "frames 20");
                Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
                Assert.Null(scene.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile);
            }
            finally
            {
                // Loading with a null name takes the effect away from the scene before the cameras
                // are reset.
                effects.OnLoadPostprocessVal(folder, null);
                // The cameras as they were: a show with an effect hands the scene's layers to the scene camera and back.
                scene.gameObject.SetActive(shown);
                scene.cullingMask = sceneMask;
                main.cullingMask = mainMask;
                main.clearFlags = clear;
            }
        }

        [Fact]
        public void TheThumbnailStripHeldLeftToItsStartStopsScrollingOnceLetGo()
        {
            const string Strip = "Canvas/DlgPlayMode(Clone)/ThumbnailPanel/ThumbnailMain";
            StartedProgram.Input("frames 60");
            // Ctrl+M is pressed until the deck has at least 8 pages, so the strip has more
            // thumbnails than its view shows.
            while (FileManager.Instance.CurrentFile.PageCount < 8)
            {
                StartedProgram.Input("key LeftControl+M", "frames 5");
            }
            StartedProgram.Input("key F5", "frames 20", "click Canvas/DlgPlayMode(Clone)/ThumbnailPanel/Index/UpBtn", "frames 30");
            UnityEngine.RectTransform pages = Player.Player.Find(Strip).GetComponent<UnityEngine.UI.ScrollRect>().content;
            UnityEngine.GameObject left = Player.Player.Find(Strip + "/LeftBtn");
            // The pages laid out from the viewport's left, where the strip's code measures them from (the view sets no layout).
            UnityEngine.Vector2 pivot = pages.pivot;
            // Anchors and pivot are moved to the left middle and the old pivot kept, so the
            // finally block can restore the layout.
            pages.anchorMin = pages.anchorMax = pages.pivot = new UnityEngine.Vector2(0f, 0.5f);
            try
            {
                // The right button held until the strip has moved on, then the left one until the strip is back at its start.
                Hold(Player.Player.Find(Strip + "/RightBtn"), () => pages.anchoredPosition.x < -1f);
                // Holding left ends once the left button stops being interactable, which is how
                // the strip marks that it is back at its start.
                Hold(left, () => !left.GetComponent<UnityEngine.UI.Button>().interactable);

                // The right button held again moves the strip on, and once it is let go the strip stays there.
                Hold(Player.Player.Find(Strip + "/RightBtn"), () => pages.anchoredPosition.x < -1f);
                StartedProgram.Input("frames 30");
                // After 30 more frames the strip is still past its start, which shows letting go
                // of the right button stopped the scrolling.
                Assert.True(pages.anchoredPosition.x < -1f);
            }
            finally
            {
                pages.anchorMin = pages.anchorMax = pages.pivot = pivot;
                StartedProgram.Input("key Escape", "frames 20");
            }
        }

        /// <summary>The left button pressed on the button (as the input module does) and held until done, then let go.</summary>
        private static void Hold(UnityEngine.GameObject button, Func<bool> done)
        {
            // One PointerEventData serves both the press and the release, so the button sees the
            // same pointer let go.
            var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            UnityEngine.EventSystems.ExecuteEvents.Execute(button, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            // The second argument to Until bounds how long the button is held when done never
            // turns true.
            StartedProgram.Until(done, 30);
            UnityEngine.EventSystems.ExecuteEvents.Execute(button, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
            StartedProgram.Input("frames 1");
        }

        /// <summary>The open export dialog's Export to a new file, waited for and its result closed; the file.</summary>
        private static string ExportTo()
        {
            // A unique temp path keeps one export's file apart from another's. The path is
            // returned whether or not the export wrote it, and Probe on a missing file then yields
            // nothing.
            string movie = Path.Combine(Path.GetTempPath(), "quality-" + Guid.NewGuid().ToString("N") + ".mp4");
            StartedProgram.Input("choose " + movie, "click Canvas/DlgExportMovie(Clone)/BG/Bottom/Export");
            AwaitExported(movie);
            return movie;
        }

        /// <summary>Frames until the movie is written and the result says so (2000 at most); then the result closed.</summary>
        private static void AwaitExported(string movie)
        {
            const string Result = "Canvas/DlgOutputResult(Clone)/Container/";
            // The loop runs at most 200 rounds of 10 frames. Both the file and the dialog's
            // Success part must be present, because either one alone can come first.
            for (int i = 0; i < 200 && !(File.Exists(movie) && Player.Player.Find(Result + "Success")?.activeInHierarchy == true); i++)
            {
                StartedProgram.Input("frames 10");
            }
            // The result dialog is closed whether or not the export succeeded.
            StartedProgram.Input("click " + Result + "BtnClose");
        }

        private static string Probe(string movie)
        {
            // ffprobe counts the decoded frames of the first video stream and prints width,
            // height, frame rate and frame count as one CSV line with no section prefix.
            var start = new ProcessStartInfo("ffprobe", "-v error -count_frames -select_streams v:0 -show_entries stream=width,height,r_frame_rate,nb_read_frames -of csv=p=0 \"" + movie + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process probe = Process.Start(start))
            {
                // Standard output is read to its end before WaitForExit, so a full output pipe
                // cannot leave the process blocked; Trim drops the trailing newline.
                string output = probe.StandardOutput.ReadToEnd().Trim();
                probe.WaitForExit();
                return output;
            }
        }
    }
}
