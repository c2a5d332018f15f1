/*
 * Draws on a deck page with PainterManager and checks what lands on the surface painting's drawing
 * boards. The deck comes from FileManager with a blank page added, so pages 0 and 1 exist.
 * StartPaint on a page shows that page's board and hides the other. A pressed mouse moved across
 * three frames leaves one LineRenderer, and ClearInkMark removes it. The finally block undoes the
 * shared state: painting is stopped, boards are cleared, the deck is closed, the canvas is
 * destroyed and GarraTec's static delegates are emptied.
 */
using System;
using System.Reflection;
using CYBEVIO.VREditor.Paint;
using GalroRo;
using PriviZo.PPTFile;
using SylaTec;
using UnityEngine;
using VLPaint3D.Common;
using Xunit;

namespace Tests.SylaTec
{
    // The editor's painter as the editor starts it (PainterManager.Init on the main canvas): a page gets its own drawing
    // board on 114's surface painting, the pen draws there in the chosen colour and width, and another page's board
    // takes its place.
    public class PainterTests : IClassFixture<Tests.Resources.ResFactoryFixture>
    {
        [Fact]
        public void EachPageIsPaintedOnItsOwnBoardInTheChosenColourAndWidth()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)) { tag = "MainCanvas" };
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(FileManager).Assembly);
            Autofac.DependencyInjection.Init();
            FileManager.Instance.Initialize("");
            FileInstance deck = null;
            // The deck is only known through this event, so the handler is added before Create,
            // and it has fired by the time CreateBlankPage needs it.
            FileManager.Instance.OnFileCreateCompeleted += (s, e) => deck = e.File;
            FileManager.Instance.Create(true);
            FileManager.Instance.CreateBlankPage(deck);
            try
            {
                PainterManager painter = PainterManager.Instance;
                painter.Init(System.IO.Path.GetTempPath());
                painter.SetBrushWidth(BrushWidthType.Big);
                painter.SetBrushColor(BrushColorType.Color_C00000);
                painter.StartPaint(deck, deck.GetPage(0));
                // Kept so the test can later check that the same board object is hidden and shown
                // again rather than made anew.
                GameObject first = VLSurfacePaintMgr.Instance.GetDrawingBoard(0);
                // The button is pressed at (10, 10), and the mouse then moves to x = 10, 60 and
                // 110 with one frame each, making a single stroke.
                PlayerLoopHost.SetMousePosition(10, 10);
                PlayerLoopHost.SetMouseButton(0, true);
                foreach (int x in new[] { 10, 60, 110 })
                {
                    PlayerLoopHost.SetMousePosition(x, 10);
                    PlayerLoopHost.RunFrame();
                }
                PlayerLoopHost.SetMouseButton(0, false);
                // Two frames after the release let the stroke finish before it is inspected.
                PlayerLoopHost.RunFrame();
                PlayerLoopHost.RunFrame();

                LineRenderer line = Assert.Single(first.GetComponentsInChildren<LineRenderer>());
                // The last point equals the last mouse position, (110, 10).
                Assert.Equal(new Vector3(110, 10, 0), line.GetPosition(line.positionCount - 1));
                // Big gives a tool width of 10.
                Assert.Equal(10f, VLSurfacePaintMgr.Instance.GetToolWidth());
                Assert.Equal(painter.GetBrushColor(BrushColorType.Color_C00000), VLSurfacePaintMgr.Instance.GetToolColor());

                painter.StartPaint(deck, deck.GetPage(1));
                Assert.False(first.activeSelf);
                Assert.True(VLSurfacePaintMgr.Instance.GetDrawingBoard(1).activeSelf);
                painter.StartPaint(deck, deck.GetPage(0));
                Assert.True(first.activeSelf);
                painter.ClearInkMark();
                PlayerLoopHost.RunFrame();
                Assert.Empty(first.GetComponentsInChildren<LineRenderer>());
            }
            finally
            {
                PainterManager.Instance.StopPaint();
                VLSurfacePaintMgr.Instance.ClearAllBoards();
                FileManager.Instance.CloseFile(deck);
                UnityEngine.Object.Destroy(canvas);
                // The frame lets the deferred Destroy calls take effect.
                PlayerLoopHost.RunFrame();
                // The painter adds its input callbacks to GarraTec's statics: take them off again.
                foreach (FieldInfo field in typeof(GarraTec).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                        field.SetValue(null, null);
                }
            }
        }
    }
}
