using System;
using System.IO;
using Autofac;
using BasicOperation;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// Items picked and moved by the mouse on the scene (the Player's drag line) and turned and sized by the gizmo's handles.
    /// </summary>
    [Collection("Program")]
    public class GizmoTests
    {
        private const string PageList = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)";
        private const string Insert = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/";

        [Fact]
        public void TwoPicturesAreMovedTurnedSizedAndBothSelectedByTheMouse()
        {
            // The view fills the window, as the Windows player's window rect sets it; the Linux stand-in
            // has no window rect (CanvasController), and the mouse's place in the view would be unknown.
            global::CanvasPlugin.CanvasManager.Instance.SetRect(0f, 0f, Screen.width, Screen.height);
            StartedProgram.Input("frames 120", "click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            for (int i = 0; i < 2; i++)
            {
                string png = Path.Combine(Path.GetTempPath(), "gizmo-" + Guid.NewGuid().ToString("N") + ".png");
                using (var bitmap = new System.Drawing.Bitmap(400, 300))
                {
                    bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                }
                StartedProgram.Input("click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2", "choose " + png, "click " + Insert + "InsertImage/BtnInsertImage", "frames 10");
            }
            var items = FileManager.Instance.CurrentFile.CurrentPage.ListItems;
            Assert.Equal(2, items.Count);
            Transform first = items[0].Root.transform;
            Transform second = items[1].Root.transform;
            Vector3 firstAt = first.position;

            // Both lie at the middle; the second, in front, is dragged 300 pixels right.
            StartedProgram.Input("drag 960 540 1260 540", "frames 2");
            Assert.Equal(1260f, Camera.main.WorldToScreenPoint(second.position).x, 0);
            Assert.Equal(firstAt, first.position);

            // Its gizmo's Z ring dragged sideways turns it; its corner ball dragged outwards widens it.
            float width = ((RectTransform)second).sizeDelta.x;
            Drag("RotateByZAxis", 100f, 0f);
            Assert.NotEqual(0f, second.localEulerAngles.z);
            Drag("Dragball2", 60f, 60f);
            Assert.True(((RectTransform)second).sizeDelta.x > width);

            // The first, dragged off the middle (the shell's menu buttons stand there), is selected alone;
            // Ctrl and a press on the second add it; a press on nothing clears the selection.
            StartedProgram.Input("drag 960 540 660 540", "frames 2");
            Assert.Equal(new[] { items[0] }, Selected());
            PlayerLoopHost.SetKey(KeyCode.LeftControl, true);
            StartedProgram.Input("drag 1260 540 1260 540");
            PlayerLoopHost.SetKey(KeyCode.LeftControl, false);
            StartedProgram.Input("frames 2");
            Assert.Equal(2, Selected().Count);
            StartedProgram.Input("drag 300 300 300 300");
            Assert.Empty(Selected());
        }

        /// <summary>A drag from the handle of that name of the selection's gizmo.</summary>
        private static void Drag(string handle, float dx, float dy)
        {
            Transform found = EasyGizmoManager.Instance.GetGizmo2DObjList()[0].transform.Find(handle);
            Vector2 at = RectTransformUtility.WorldToScreenPoint(global::BasicOperation.CameraManager.Instance.GizmoCam, found.position);
            StartedProgram.Input(string.Format("drag {0} {1} {2} {3}", at.x, at.y, at.x + dx, at.y + dy), "frames 2");
        }

        private static System.Collections.Generic.List<BaseInstance> Selected()
        {
            return DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems() ?? new System.Collections.Generic.List<BaseInstance>();
        }
    }
}
