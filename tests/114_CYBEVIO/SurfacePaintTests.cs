/*
 * Each test starts with InitInput on a scene object, which wires mouse input into GarraTec, and a
 * canvas handed to VLSurfacePaintMgr.Instance.Init, which places the boards under it. Drag plays a
 * held mouse moving through points, one frame per point. Lines runs a frame before collecting a
 * board's line renderers, so erased strokes are really gone by then. Two tests build a panel
 * component as its prefab would, keeping the object inactive until a private field is filled by
 * reflection.
 */
using System;
using System.IO;
using System.Reflection;
using CYBEVIO.VREditor.Paint;
using Shell.Scripts;
using Shell.UI;
using UnityEngine;
using UnityEngine.UI;
using VLPaint3D.Common;
using Xunit;

namespace Tests.CYBEVIO
{
    // The surface painting as the editor's painter (072 PainterManager) drives it: VLSurfacePaintMgr.Instance.Init with the
    // main canvas, boards created, switched, painted and erased with the mouse (input through GarraTec, wired by InitInput),
    // saved and loaded.
    public class SurfacePaintTests : IDisposable
    {
        private readonly GameObject canvasGo;
        private readonly GameObject inputGo;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "paint114_" + Guid.NewGuid().ToString("N"));

        public SurfacePaintTests()
        {
            inputGo = new GameObject("Input");
            inputGo.AddComponent<InitInput>();
            canvasGo = new GameObject("MainCanvas", typeof(RectTransform));
            VLSurfacePaintMgr.Instance.Init(canvasGo.AddComponent<Canvas>());
        }

        public void Dispose()
        {
            VLSurfacePaintMgr.Instance.StopErase();
            VLSurfacePaintMgr.Instance.StopPaint();
            VLSurfacePaintMgr.Instance.ClearAllBoards();
            UnityEngine.Object.Destroy(canvasGo);
            UnityEngine.Object.Destroy(inputGo);
            PlayerLoopHost.RunFrame();
            // InitInput adds its callbacks to GarraTec's statics: take them off again.
            foreach (FieldInfo field in typeof(GarraTec).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Every public static delegate field of GarraTec is set to null, not only the ones
                // InitInput used.
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    field.SetValue(null, null);
            }
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private static void Drag(params Vector2[] points)
        {
            // The pointer moves to the first point before the button goes down, so the stroke
            // starts there and not where the last drag ended. An empty points array throws here.
            PlayerLoopHost.SetMousePosition(points[0].x, points[0].y);
            PlayerLoopHost.SetMouseButton(0, true);
            foreach (Vector2 point in points)
            {
                PlayerLoopHost.SetMousePosition(point.x, point.y);
                PlayerLoopHost.RunFrame();
            }
            // One more frame after the release lets the stroke finish.
            PlayerLoopHost.SetMouseButton(0, false);
            PlayerLoopHost.RunFrame();
        }

        private static LineRenderer[] Lines(GameObject board)
        {
            PlayerLoopHost.RunFrame();
            // By default GetComponentsInChildren skips inactive objects.
            return board.GetComponentsInChildren<LineRenderer>();
        }

        [Fact]
        public void ADragDrawsALineOfThePenAndTheEraserTakesItAway()
        {
            GameObject board = VLSurfacePaintMgr.Instance.GetDrawingBoard(0);
            // Board 0 exists right after Init and sits in a SurfacePanels object under the canvas.
            Assert.Equal("SurfacePanels", board.transform.parent.name);
            Assert.Same(canvasGo.transform, board.transform.parent.parent);

            VLSurfacePaintMgr.Instance.StartPaint();
            VLSurfacePaintMgr.Instance.SetToolWidth(3);
            VLSurfacePaintMgr.Instance.SetToolColor(Color.blue);
            Drag(new Vector2(10, 10), new Vector2(60, 10), new Vector2(110, 10));

            LineRenderer line = Assert.Single(Lines(board));
            // Three drag points give three positions. The last equals screen point (110, 10) with
            // z 0, so here mouse coordinates reach the line unchanged.
            Assert.Equal(3, line.positionCount);
            Assert.Equal(new Vector3(110, 10, 0), line.GetPosition(2));
            Assert.Equal(3f, VLSurfacePaintMgr.Instance.GetToolWidth());

            // A drag off the line erases nothing; one across it takes the whole line.
            VLSurfacePaintMgr.Instance.StartErase();
            // The point (60, 40) is 30 px from the line at y = 10 and erases nothing. The point
            // (60, 13), 3 px away, removes the whole three-point line.
            Drag(new Vector2(60, 40));
            Assert.Single(Lines(board));
            Drag(new Vector2(60, 13));
            Assert.Empty(Lines(board));
        }

        [Fact]
        public void ASavedBoardComesBackOnANewBoardAndOnlyTheCurrentBoardShows()
        {
            VLSurfacePaintMgr.Instance.StartPaint();
            VLSurfacePaintMgr.Instance.SetToolColor(Color.green);
            Drag(new Vector2(5, 5), new Vector2(5, 55));
            string path = Path.Combine(dir, "page1");
            // Save appends .json to the path and, since this folder is new, has to create it.
            Assert.True(VLSurfacePaintMgr.Instance.Save(path));
            Assert.True(File.Exists(path + ".json"));

            Assert.True(VLSurfacePaintMgr.Instance.Load(path));
            // The strokes loaded just before are expected on board 1, which is created here as the
            // current board and hides board 0.
            Assert.True(VLSurfacePaintMgr.Instance.CreateDrawingBoard(1, true));
            GameObject first = VLSurfacePaintMgr.Instance.GetDrawingBoard(0);
            GameObject loaded = VLSurfacePaintMgr.Instance.GetDrawingBoard(1);
            LineRenderer line = Assert.Single(Lines(loaded));
            // The loaded line's second point is (5, 55), where the saved drag ended.
            Assert.Equal(new Vector3(5, 55, 0), line.GetPosition(1));
            Assert.False(first.activeSelf);

            VLSurfacePaintMgr.Instance.ChangeDrawingBoard(0);
            Assert.True(first.activeSelf);
            Assert.False(loaded.activeSelf);
            // A path with no saved file makes Load return false.
            Assert.False(VLSurfacePaintMgr.Instance.Load(Path.Combine(dir, "missing")));
        }

        [Fact]
        public void BoardsClearedAndInitedAgainInOneFrameLeaveABoardToPaintOn()
        {
            // As the painter's Init and Release clear the boards (072 PainterManager) and a painting panel then inits.
            VLSurfacePaintMgr.Instance.ClearAllBoards();
            VLSurfacePaintMgr.Instance.Init(canvasGo.GetComponent<Canvas>());
            VLSurfacePaintMgr.Instance.StartPaint();
            // Clearing and re-initing happen in one frame, so any deferred destruction lands in
            // this frame. Board 0 must still be active afterwards.
            PlayerLoopHost.RunFrame();
            Assert.True(VLSurfacePaintMgr.Instance.GetDrawingBoard(0).activeSelf);
        }

        [Fact]
        public void APageAddedBeforeAnotherLeavesThatPageItsBackground()
        {
            // The brush panel as its prefab holds it (its slider in the serialized field), over the painter's boards.
            GameObject panelGo = new GameObject("PanelBrush");
            // Unity holds back Awake and OnEnable on an inactive object, so the panel starts only
            // once the slider has been set.
            panelGo.SetActive(false);
            DlgPanelBrushControl panel = panelGo.AddComponent<DlgPanelBrushControl>();
            Slider slider = new GameObject("BgColorSlider").AddComponent<Slider>();
            slider.transform.SetParent(panelGo.transform);
            slider.wholeNumbers = true;
            slider.maxValue = 6;
            slider.value = 3;
            // _bgColorSlider is a private serialized field, so reflection fills it.
            typeof(DlgPanelBrushControl).GetField("_bgColorSlider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(panel, slider);
            panelGo.SetActive(true);
            PlayerLoopHost.RunFrame();

            panel.AddSurfacePaintPage();
            slider.value = 6;
            panel.OnAlphaSliderChanged();
            // The page set to 6 is left, another page is added, and Next is called. The page
            // reached must still show 6 and a white board.
            panel.PreSurfacePaintPage();
            panel.AddSurfacePaintPage();
            panel.NextSurfacePaintPage();
            Assert.Equal(6f, slider.value);
            Assert.True(Color.white == VLSurfacePaintMgr.Instance.GetCurrentBoardColor());
            UnityEngine.Object.Destroy(panelGo);
        }

        [Fact]
        public void TheHalfTransparentToggleMakesThePenHalfTransparent()
        {
            // The colour setting as its prefab holds it (its toggle in the serialized field), wired to the painter as
            // the painting panel wires it.
            GameObject settingGo = new GameObject("SettingColor");
            // Kept inactive until toggleAlpha is set by reflection, for the same reason as the
            // brush panel.
            settingGo.SetActive(false);
            DlgSetPaintingColor setting = settingGo.AddComponent<DlgSetPaintingColor>();
            Toggle toggle = new GameObject("Toggle").AddComponent<Toggle>();
            toggle.transform.SetParent(settingGo.transform);
            setting.outlineColorImage = settingGo.AddComponent<Image>();
            typeof(DlgSetPaintingColor).GetField("toggleAlpha", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(setting, toggle);
            settingGo.SetActive(true);
            // Colours reach the painter through OnColorChange, here wired straight to
            // SetToolColor.
            setting.OnColorChange = VLSurfacePaintMgr.Instance.SetToolColor;
            setting.EnableTransparentSet(true);
            VLSurfacePaintMgr.Instance.StartPaint();

            // Switching the toggle on sends a colour whose alpha is exactly halfTransparentValue,
            // compared without tolerance.
            toggle.isOn = true;
            Assert.Equal(setting.halfTransparentValue, VLSurfacePaintMgr.Instance.GetToolColor().a);
            UnityEngine.Object.Destroy(settingGo);
        }
    }
}
