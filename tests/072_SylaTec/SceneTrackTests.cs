/*
 * Writes two camera points and two path points as JSON into a temp folder, initialises
 * SceneTrackController on it with a ratio of 2 for every page, and sets page 0 to follow track 0.
 * The page moves to track 1: the change event and TrackIndex both give 1, and its board takes path
 * point 1's position and turn. Its scale is that point's (3, 2, 1) times 2, which is (6, 4, 2).
 * The camera comes from camera point 1, at (100, 5, 0), not from the path point's (110, 5, 0).
 */
using System;
using System.IO;
using GalroRo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using SylaTec;
using UnityEngine;
using Xunit;

namespace Tests.SylaTec
{
    // The scene's camera tracks as the editor loads them (071 AppManager.RefreshSceneTrack: SceneTrackController.Initialize
    // with the scene folder and the page ratio): a page set after track 0 gets track 1, its board placed, turned and
    // scaled (times the ratio) at that track's page point, and the page's track gives that track's camera.
    public class SceneTrackTests : IClassFixture<Tests.Resources.ResFactoryFixture>
    {
        [Fact]
        public void APageFollowingTrackZeroIsPlacedOnTrackOne()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tracks_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // All values are whole numbers, so they print without a decimal separator whatever the
            // culture.
            string V(float x, float y, float z) => "{\"x\":" + x + ",\"y\":" + y + ",\"z\":" + z + "}";
            File.WriteAllText(Path.Combine(folder, "CameraPoint.json"), "{\"CamPointInfos\":[{\"Position\":" + V(0, 0, 0) + ",\"Rotation\":" + V(0, 0, 0) + ",\"FOV\":60},"
                + "{\"Position\":" + V(100, 5, 0) + ",\"Rotation\":" + V(0, 90, 0) + ",\"FOV\":40}]}");
            File.WriteAllText(Path.Combine(folder, "PathPoint.json"), "{\"PathPointInfos\":[{\"Position\":" + V(0, 0, 10) + ",\"Rotation\":" + V(0, 0, 0) + ",\"Scale\":" + V(1, 1, 1) + "},"
                + "{\"Position\":" + V(110, 5, 0) + ",\"Rotation\":" + V(0, 90, 0) + ",\"Scale\":" + V(3, 2, 1) + "}]}");
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(FileManager).Assembly);
            Autofac.DependencyInjection.Init();
            FileManager.Instance.Initialize("");
            FileInstance deck = null;
            FileManager.Instance.OnFileCreateCompeleted += (s, e) => deck = e.File;
            FileManager.Instance.Create(true);
            // Starts at -2 so that neither a missing event nor an index of -1 can pass as 1.
            int changedTo = -2;
            EventHandler<SceneTrackChangedEvent> changed = (s, e) => changedTo = e.SceneTrackIndex;
            SceneTrackController tracks = SceneTrackController.Instance;
            tracks.OnPageTrackChanged += changed;
            try
            {
                // The controller is a singleton; Clear drops tracks left by other tests.
                tracks.Clear();
                tracks.Initialize(folder, (file, index) => 2f);
                PageInstance page = deck.GetPage(0);
                page.DisplayTemplatePageSizeValue = 1f;

                tracks.SetPageSceneTrack(page, 0, -1, 0);

                Assert.Equal(1, changedTo);
                Assert.Equal(1, page.TrackIndex);
                Assert.Equal(new Vector3(110, 5, 0), page.Root.transform.position);
                // Compared to three decimal places, because Euler angles read back from a rotation
                // are not exact.
                Assert.Equal(90f, page.Root.transform.rotation.eulerAngles.y, 3);
                Assert.Equal(new Vector3(6, 4, 2), page.Root.transform.localScale);
                Assert.Equal(new Vector3(100, 5, 0), tracks.GetSceneTrackByPage(page).GetCameraPos());
            }
            finally
            {
                tracks.OnPageTrackChanged -= changed;
                tracks.Clear();
                FileManager.Instance.CloseFile(deck);
                PlayerLoopHost.RunFrame();
            }
        }
    }
}
