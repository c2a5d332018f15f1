/*
 * Checks CanvasManager's setup of the edit area. Initialize gets the slide camera, a roaming
 * folder and a callback that here stores each reported camera object by its state; frames run
 * until state 1 has reported. The first test places the area and checks its scale, offsets and
 * pointer mapping; the second gives a truncated config file and expects both cameras anyway.
 */
using System.Collections.Generic;
using System.IO;
using CanvasPlugin;
using UnityEngine;
using Xunit;

namespace Tests.CanvasPlugin
{
    public class CanvasManagerTests
    {
        [Fact]
        public void EditAreaIsPlacedInTheWindowAndThePointerIsMappedIntoIt()
        {
            var slideCamera = new GameObject("SlideCamera").AddComponent<Camera>();
            var cameras = new Dictionary<int, GameObject>();
            bool placed = false;
            float width = Screen.width, height = Screen.height;

            // As the editor's canvas controller starts it: its camera, no roaming folder.
            CanvasManager.Instance.Initialize(slideCamera, "", (state, info, camera) => cameras[state] = camera);
            CanvasManager.Instance.SetRect(width / 4f, 0f, width / 2f, height / 2f, () => placed = true);
            // Up to ten frames, stopping once the placement callback has run and state 1 has
            // reported its camera.
            for (int i = 0; i < 10 && !(placed && cameras.ContainsKey(1)); i++)
            {
                PlayerLoopHost.RunFrame();
            }

            Assert.True(placed);
            Assert.Same(slideCamera.gameObject, cameras[0]);
            Assert.NotNull(cameras[1].GetComponent<Camera>());
            Assert.NotNull(cameras[1].GetComponent<BackgroundColorComp>());
            ViewCanvasComp view = slideCamera.GetComponent<ViewCanvasComp>();
            // The half-size area at the top, a quarter in from the left: the image is drawn at twice the scale.
            Assert.Equal(2f, view.CanvasScaleX);
            Assert.Equal(2f, view.CanvasScaleY);
            Assert.Equal(-0.5f, view.CanvasOffsetX, 4);
            Assert.Equal(-1f, view.CanvasOffsetY, 4);
            // The area's centre (y from the bottom) is the middle of the view it shows.
            Vector2 centre = view.GetMousePosByCurView(width / 2f, height * 0.75f, width, height);
            // For a 1920 by 1080 window the area spans x 480 to 1440 and y 540 to 1080 from the
            // bottom, so the point (960, 810) is expected to map to (960, 540).
            Assert.Equal(width / 2f, centre.x, 3);
            Assert.Equal(height / 2f, centre.y, 3);
        }

        [Fact]
        public void AHalfWrittenConfigStillGivesTheViewAndWorkCameras()
        {
            var slideCamera = new GameObject("SlideCamera").AddComponent<Camera>();
            var cameras = new Dictionary<int, GameObject>();
            string roaming = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(roaming);
            // The JSON breaks off after PosY, so the file cannot be parsed; Initialize is expected
            // to go on regardless.
            File.WriteAllText(Path.Combine(roaming, "CanvasConfig.json"), "{\"PosX\": 10, \"PosY\":");
            try
            {
                CanvasManager.Instance.Initialize(slideCamera, roaming, (state, info, camera) => cameras[state] = camera);
                for (int i = 0; i < 10 && !cameras.ContainsKey(1); i++)
                {
                    PlayerLoopHost.RunFrame();
                }
            }
            finally
            {
                Directory.Delete(roaming, true);
            }

            Assert.Same(slideCamera.gameObject, cameras[0]);
            Assert.NotNull(cameras[1].GetComponent<Camera>());
        }
    }
}
