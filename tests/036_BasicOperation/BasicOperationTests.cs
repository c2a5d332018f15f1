/*
 * Drives the basic-operation plug-in in a test host. A class fixture initialises the plug-in
 * singleton once with a camera, layer numbers and a resource bundle path. The tests then select
 * items, attach 2D gizmos, drag the move handle with pointer events, and query screen sizes,
 * corner positions and polygon overlap. The plug-in's managers are singletons shared by every test
 * of the class, so each test that changes them clears the selection and gizmos and destroys its
 * objects in a finally block. The fixture's Dispose later destroys the root and the singletons.
 * PlayerLoopHost.RunFrame is run after Init and after each attach, before anything is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BasicOperation;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.BasicOperation
{
    /// <summary>
    /// The editor's start of the plug-in, as 071's BasicOperationModule makes it: its camera, layers and bundle.
    /// </summary>
    public class BasicOperationFixture : IDisposable
    {
        /// <summary>
        /// Items go on layer 8, which Init receives as a bit mask in selectableLayerBinary, 1
        /// &lt;&lt; 8 = 256.
        /// </summary>
        public const int SelectableLayer = 8;
        /// <summary>
        /// The gizmo layer is passed as an index, not a mask; the gizmo camera's culling mask is
        /// later checked against 1 &lt;&lt; 9 = 512.
        /// </summary>
        public const int GizmoLayer = 9;
        public readonly Camera MainCamera;

        /// <summary>
        /// Puts the main camera ten units back on z, so objects at the origin lie in front of it,
        /// then fills ConfigParams and hands them to the plug-in singleton.
        /// </summary>
        public BasicOperationFixture()
        {
            MainCamera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            MainCamera.transform.position = new Vector3(0, 0, -10);
            var parms = new ConfigParams();
            parms.mainRenderCamera = MainCamera;
            parms.selectableLayerBinary = 1 << SelectableLayer;
            parms.gizmoLayerIdx = GizmoLayer;
            parms.resourcePath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/BasicOperation/basicoperationres.ab");
            parms.single2DGizmo = false;
            BasicOperationPlugin.Instance.Init(parms);
            PlayerLoopHost.RunFrame();
        }

        /// <summary>
        /// Clears the selection before the root is destroyed, then destroys the listed singletons
        /// in order, and the camera last.
        /// </summary>
        public void Dispose()
        {
            SelectionManager.Instance.ClearSelection();
            Object.DestroyImmediate(BasicOperationPlugin.Instance.BasicOperationRoot.gameObject);
            // The gizmo system first: its OnDisable reaches EditorObjectSelection.Instance, which would make a new one that outlives the fixture.
            foreach (MonoBehaviour singleton in new MonoBehaviour[] { EditorGizmoSystem.Instance, EditorObjectSelection.Instance, EasyGizmoManager.Instance, HandlerManager.Instance })
            {
                // Unity's null check also treats an already destroyed object as null, so only live
                // singletons are destroyed.
                if (singleton != null)
                {
                    Object.DestroyImmediate(singleton.gameObject);
                }
            }
            Object.DestroyImmediate(MainCamera.gameObject);
        }
    }

    /// <summary>
    /// A selectable slide item, as the editor's item handlers (071's PPTMouseEventHandler) derive it.
    /// </summary>
    public class ItemHandler : MouseEventHandler
    {
    }

    /// <summary>
    /// The fixture is made once for the class, so every test here shares one initialised plug-in
    /// and its singleton state.
    /// </summary>
    public class BasicOperationTests : IClassFixture<BasicOperationFixture>
    {
        private readonly BasicOperationFixture _fixture;

        public BasicOperationTests(BasicOperationFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Builds a 2 by 1 RectTransform item on the selectable layer, carrying an ItemHandler;
        /// each caller destroys it when done.
        /// </summary>
        private static GameObject MakeItem(string name)
        {
            var item = new GameObject(name, typeof(RectTransform));
            item.layer = BasicOperationFixture.SelectableLayer;
            ((RectTransform)item.transform).sizeDelta = new Vector2(2, 1);
            item.AddComponent<ItemHandler>();
            return item;
        }

        [Fact]
        public void InitBuildsTheEditorRigAndTheSelectionIsKeptAndTold()
        {
            Transform root = BasicOperationPlugin.Instance.BasicOperationRoot;
            Assert.Equal("BasicOperation_Root", root.name);
            Assert.NotNull(root.Find("Custom Gizmo").GetComponent<CustomGizmo>());
            Assert.NotNull(HandlerManager.Instance.TransHandler);
            // The gizmo camera renders only the gizmo layer, 1 << 9 = 512.
            Assert.Equal(1 << BasicOperationFixture.GizmoLayer, CameraManager.Instance.GizmoCam.cullingMask);

            GameObject a = MakeItem("A"), b = MakeItem("B");
            // Counts every selection-change notification the listener receives during this test.
            int told = 0;
            EventHandler<SelectionEventArgs> listener = (sender, args) => told++;
            SelectionManager.Instance.RegisterSelectionListChangeListener(listener);
            try
            {
                SelectionManager.Instance.Select(new List<GameObject> { a });
                // The item a is already selected, so adding a and b keeps a once; the list is a,
                // b, and the gizmo controls the same two objects.
                SelectionManager.Instance.AddToSelectionCollection(new List<GameObject> { a, b });
                Assert.Equal(new[] { a, b }, SelectionManager.Instance.SelectedGameObjectList);
                Assert.Equal(new[] { a, b }, OperationManager.Instance.CustomGizmo.ControlledObjects);
                // One notification each for the select and the add.
                Assert.Equal(2, told);

                // A masked object cannot be selected and leaves the selection.
                SelectionManager.Instance.AddMaskedList(new List<GameObject> { b });
                Assert.Equal(new[] { a }, SelectionManager.Instance.SelectedGameObjectList);
                SelectionManager.Instance.RemoveMaskedList(new List<GameObject> { b });

                SelectionManager.Instance.ClearSelection();
                Assert.Empty(SelectionManager.Instance.SelectedGameObjectList);
                // Four after the clear, so masking, unmasking and clearing together add exactly
                // two notifications.
                Assert.Equal(4, told);
            }
            finally
            {
                // Unregistered so that later tests' selection changes do not reach this closure.
                SelectionManager.Instance.RemoveSelectionLister(listener);
                Object.DestroyImmediate(a);
                Object.DestroyImmediate(b);
            }
        }

        [Fact]
        public void AttachingAnItemGivesItA2DGizmoWithItsHandles()
        {
            GameObject item = MakeItem("Item");
            try
            {
                // Attaching also selects the item, as the selection check below shows.
                EasyGizmoManager.Instance.Attach2Target(new List<GameObject> { item });
                PlayerLoopHost.RunFrame();

                Assert.Equal(new[] { item }, SelectionManager.Instance.SelectedGameObjectList);
                MonGizmoScript gizmo = EasyGizmoManager.Instance.GetComponentInChildren<MonGizmoScript>();
                Assert.Same(item, gizmo.ControlObject);
                // Eight scale balls are expected; the one at index 3 is checked to map to
                // Scaleball through EventHelper's name lookup.
                Assert.Equal(8, gizmo.GizmoComponent.TwoDScaleballSet.Count);
                Assert.Equal(GizmoKind.Scaleball, EventHelper.GetGizmoKindByName(gizmo.GizmoComponent.TwoDScaleballSet[3].name));
                Assert.Equal(GizmoKind.MoveStep, EventHelper.GetGizmoKindByName(gizmo.GizmoComponent.MoveStep.name));
            }
            finally
            {
                // Gizmos go first, then the selection, then the item they referred to.
                EasyGizmoManager.Instance.ClearGizmos();
                SelectionManager.Instance.ClearSelection();
                Object.DestroyImmediate(item);
            }
        }
    
        [Fact]
        public void DraggingTheMoveHandlePushesTheItemInDepthAndTellsTheEnd()
        {
            GameObject item = MakeItem("Item");
            var heard = new List<string>();
            // Records the gizmo kind and object count of each control-over event, for example
            // "MoveStep 1".
            CustomGizmo.ControlOverEvent over = (kind, direction, objs) => heard.Add(kind + " " + objs.Count);
            OperationManager.Instance.RegisterCustomGizmoEventObjectsControlOverListener(over);
            try
            {
                EasyGizmoManager.Instance.Attach2Target(new List<GameObject> { item });
                PlayerLoopHost.RunFrame();
                GizmoEventHandler moveHandle = EasyGizmoManager.Instance.GetComponentInChildren<MonGizmoScript>().GizmoComponent.MoveStep.GetComponent<GizmoEventHandler>();
                // The depth is recorded before the drag to compare with afterwards.
                float depth = item.transform.position.z;

                // The pointer events of the handle, as the event system sends them for a press, a drag up and the release.
                var pointer = new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) };
                // The host's mouse position and the pointer event carry the same coordinates, so
                // the handle sees one position whichever it reads.
                PlayerLoopHost.SetMousePosition(100, 100);
                moveHandle.OnPointerDown(pointer);
                moveHandle.OnBeginDrag(pointer);
                // Three drag steps at y = 120, 140 and 160, 60 pixels up from the press at y =
                // 100.
                for (int y = 120; y <= 160; y += 20)
                {
                    PlayerLoopHost.SetMousePosition(100, y);
                    pointer.position = new Vector2(100, y);
                    moveHandle.OnDrag(pointer);
                }
                moveHandle.OnEndDrag(pointer);
                moveHandle.OnPointerUp(pointer);

                Assert.NotEqual(depth, item.transform.position.z);
                // The whole press, drag and release produces a single control-over event, naming
                // MoveStep and one object.
                Assert.Equal(new[] { "MoveStep 1" }, heard);
                // The static flag is cleared after the release, so no later test starts while the
                // handle is still under control.
                Assert.False(GizmoEventHandler.IsUnderControl);
            }
            finally
            {
                // The listener is removed first so that the cleanup below cannot add to it.
                OperationManager.Instance.RemoveCustomGizmoEventObjectsControlOverListener(over);
                EasyGizmoManager.Instance.ClearGizmos();
                SelectionManager.Instance.ClearSelection();
                Object.DestroyImmediate(item);
            }
        }

        [Fact]
        public void TheScreenSizeOfASelectionLeavesOutAModelWithoutABoxCollider()
        {
            var box = new GameObject("Box");
            box.AddComponent<BoxCollider>();
            var ball = new GameObject("Ball");
            ball.AddComponent<SphereCollider>();
            try
            {
                float[] boxOnly = BoundsManager.Instance.GetTransSizetInScreen(new List<Transform> { box.transform });
                float[] both = BoundsManager.Instance.GetTransSizetInScreen(new List<Transform> { box.transform, ball.transform });

                // The box alone gives positive width and height. Adding the ball, which has only a
                // SphereCollider, leaves both values unchanged.
                Assert.True(boxOnly[0] > 0 && boxOnly[1] > 0);
                Assert.Equal(boxOnly, both);
            }
            finally
            {
                Object.DestroyImmediate(box);
                Object.DestroyImmediate(ball);
            }
        }

        [Fact]
        public void TheUpperLeftCornerOfABoxIsOnItsLeft()
        {
            var box = new GameObject("Box");
            // The box sits at the origin with a collider 2 wide and 1 high.
            box.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
            try
            {
                // Half the width to the left and half the height up: x = -2 / 2 = -1, y = 1 / 2 =
                // 0.5, z = 0.
                Assert.Equal(new Vector3(-1, 0.5f, 0), PositionHelper.GetGObjUpperLeftPos(box));
            }
            finally
            {
                Object.DestroyImmediate(box);
            }
        }

        [Fact]
        public void SmallPolygonsATenthApartDoNotOverlap()
        {
            var triangle = new PolygonData();
            triangle.points.AddRange(new[] { new Vector2(0, 0), new Vector2(0.3f, 0), new Vector2(0, 0.3f) });
            var square = new PolygonData();
            square.points.AddRange(new[] { new Vector2(-0.4f, 0), new Vector2(-0.1f, 0), new Vector2(-0.1f, 0.3f), new Vector2(-0.4f, 0.3f) });

            // The square's right edge is at x = -0.1 and the triangle's left edge at x = 0. Across
            // that 0.1 gap the two must not be reported as intersecting.
            Assert.False(PolygonAlgrithom.IsInterSect(triangle, square));
        }
    }
}
