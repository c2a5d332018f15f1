/*
 * Each test gets a camera tagged MainCamera, a canvas, and a statue with a collider and a
 * VLGraffitiPaintObjectInfo whose GUID keys every board, button and saved file. Dispose stops
 * painting, clears the manager and destroys those objects along with the brush object that
 * painting leaves behind. It then runs a frame so the destructions take effect and deletes this
 * test's own temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CYBEVIO.Game.Scripts.Player;
using CYBEVIO.VLLogicToolKit.Paint;
using CYBEVIO.VREditor.Paint;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.CYBEVIO
{
    // Graffiti boards on scene objects as the painting panel drives them (VLGraffitiPaintMgr.Instance): a board opened on
    // an object, with its follow button, saved as the object's PNG, and after a new scene's load the button brings the
    // board back from the saved picture.
    public class GraffitiPaintTests : IDisposable
    {
        private readonly GameObject cameraGo;
        private readonly GameObject canvasGo;
        private readonly GameObject statue;
        /// <summary>
        /// A new GUID for each test instance keeps the save folders apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "graffiti114_" + Guid.NewGuid().ToString("N"));

        public GraffitiPaintTests()
        {
            cameraGo = new GameObject("Main Camera");
            cameraGo.tag = "MainCamera";
            cameraGo.AddComponent<Camera>();
            canvasGo = new GameObject("MainCanvas", typeof(RectTransform));
            canvasGo.AddComponent<Canvas>();
            statue = new GameObject("Statue");
            statue.AddComponent<BoxCollider>();
            statue.AddComponent<VLGraffitiPaintObjectInfo>().GUID = "statue-1";
        }

        public void Dispose()
        {
            VLGraffitiPaintMgr.Instance.StopPaint();
            VLGraffitiPaintMgr.Instance.Clear();
            UnityEngine.Object.Destroy(statue);
            UnityEngine.Object.Destroy(canvasGo);
            UnityEngine.Object.Destroy(cameraGo);
            UnityEngine.Object.Destroy(GameObject.Find("VLTextureDrawingBrushForMouse"));
            PlayerLoopHost.RunFrame();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Fact]
        public void ABoardOpenedOnAnObjectIsSavedAndComesBackThroughItsButton()
        {
            VLGraffitiPaintObjectInfo info = statue.GetComponent<VLGraffitiPaintObjectInfo>();
            Canvas canvas = canvasGo.GetComponent<Canvas>();
            VLGraffitiPaintMgr.Instance.CreateDrawingBoard(info, canvas);
            // The board's objects are checked only after a frame has run.
            PlayerLoopHost.RunFrame();

            VLTextureDrawingBoard board = VLGraffitiPaintMgr.Instance.GetBoardById("statue-1");
            Assert.Equal("VLTextureDrawingBoards", board.Display.transform.parent.name);
            Assert.NotNull(board.Display.transform.Find("Board/DrawingBoard").GetComponent<global::CYBEVIO.VLPaint.P3D_Paintable>());
            VL_FollowObjectButton button = VLGraffitiPaintMgr.Instance.GetFollowObjectButton("statue-1");
            Assert.Equal("VL_BtnDrawingBoardOpens", button.transform.parent.name);

            // Save writes one PNG per board, named after the object's GUID.
            Assert.True(VLGraffitiPaintMgr.Instance.Save(dir));
            Assert.True(File.Exists(Path.Combine(dir, "statue-1.png")));

            // A new scene: everything cleared, the saved pictures loaded, the buttons put back on the objects.
            VLGraffitiPaintMgr.Instance.Clear();
            // The frame finishes the cleared boards' destruction. After it, the lookup by GUID
            // gives null.
            PlayerLoopHost.RunFrame();
            Assert.Null(VLGraffitiPaintMgr.Instance.GetBoardById("statue-1"));
            Assert.True(VLGraffitiPaintMgr.Instance.Load(dir));
            VLGraffitiPaintMgr.Instance.InitPaintingBtns(new List<VLGraffitiPaintObjectInfo> { info }, canvas);
            // The button is looked up again after InitPaintingBtns, and it must follow the statue
            // that the info sits on.
            button = VLGraffitiPaintMgr.Instance.GetFollowObjectButton("statue-1");
            Assert.Same(statue, button.GetFollowTarget().gameObject);

            // Invoking onClick runs the button's click handlers directly. The board comes back
            // from the loaded picture one frame later.
            button.GetComponent<Button>().onClick.Invoke();
            PlayerLoopHost.RunFrame();
            Assert.NotNull(VLGraffitiPaintMgr.Instance.GetBoardById("statue-1"));

            VLGraffitiPaintMgr.Instance.HideAll();
            Assert.False(button.IsActive);
            // While everything is hidden, Show on a single button still leaves it inactive.
            button.Show();
            Assert.False(button.IsActive);
        }
    }
}
