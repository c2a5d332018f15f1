/*
 * Checks that the toolbar's brush switch starts painting on the surface manager, which shows
 * drawing board 0, and that switching it off stops painting. The `finally` block stops painting,
 * clears the boards and destroys both objects.
 */
using CYBEVIO.VREditor.Paint;
using PriviZo.Painter;
using UnityEngine;
using Xunit;

namespace Tests.Painter
{
    public class ThirdToolModuleTests
    {
        [Fact]
        public void TheToolbarPenDrawsOnTheSurfaceBoardAndStopsAgain()
        {
            // The canvas object needs a `RectTransform` from the start for the `Canvas` added
            // below.
            var canvasGo = new GameObject("MainCanvas", typeof(RectTransform));
            var toolGo = new GameObject("ThirdToolGo");
            try
            {
                // The paint manager is given the canvas before the tool component exists.
                VLSurfacePaintMgr.Instance.Init(canvasGo.AddComponent<Canvas>());
                ThirdToolModule tool = toolGo.AddComponent<ThirdToolModule>();

                tool.SetBrushToolEnable(true);
                Assert.True(VLSurfacePaintMgr.Instance.IsPainting);
                Assert.True(VLSurfacePaintMgr.Instance.GetDrawingBoard(0).activeSelf);

                tool.SetBrushToolEnable(false);
                Assert.False(VLSurfacePaintMgr.Instance.IsPainting);
            }
            finally
            {
                // Stopping and clearing here resets the shared manager even when an assertion
                // fails.
                VLSurfacePaintMgr.Instance.StopPaint();
                VLSurfacePaintMgr.Instance.ClearAllBoards();
                Object.DestroyImmediate(toolGo);
                Object.DestroyImmediate(canvasGo);
            }
        }
    }
}
