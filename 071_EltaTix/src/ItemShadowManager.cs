/*
 * Shows placement aids while selected items are dragged, whether by mouse drag, the 2D transform
 * gizmo or the copy-in-mouse shortcut. At drag start it builds a shadow object for each selected
 * item and adds an occlusion material to chart and model meshes. It then starts a coroutine that
 * compares, frame by frame, the dragged shadows' positions with every other active item on the
 * current page, and creates, updates or removes shadows for those items depending on which axes
 * line up. Each frame, the shadow materials receive the visible canvas rectangle. Drag end, or
 * loss of application focus, destroys the shadows and the line camera, restores the original
 * materials, destroys the created materials and stops the coroutine. Init must run before any drag
 * so the selection service and occlusion shader exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autofac;
using ND3DPPTCommon;
using PriviZo.PPTSceneModule;
using GalroRo;
using BasicOperation;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using CanvasPlugin;
using CameraManager = SylaTec.CameraManager;

namespace EltaTix
{
    public class ItemShadowManager : MonoSingletonBase<ItemShadowManager>
    {
        private List<ItemShadow> _itemShadows = new List<ItemShadow>();
        private Dictionary<PriviZo.DataProvider.BaseData.BaseInstance, ItemShadow> _otherItemShadows = new Dictionary<BaseInstance, ItemShadow>();

        /// <summary>
        /// Distance from the page root to a point 10% up the screen. It is recomputed at each drag
        /// start and copied into every new shadow.
        /// </summary>
        private float _currHeight = 0;
        private ItemSelection _itemSelection;
        private Task _task;
        private List<BaseInstance> _otherItems;

        /// <summary>
        /// Loaded once in Init. Each material built from it goes into _mats so drag end can destroy
        /// it.
        /// </summary>
        private Shader _occShader;
        private List<Material> _mats = new List<Material>();
        /// <summary>
        /// Original materials for each renderer, in slot order; a renderer that had none is
        /// recorded as a single null.
        /// </summary>
        private Dictionary<MeshRenderer, List<Material>> _oriMats = new Dictionary<MeshRenderer, List<Material>>();

        private Material _shadowMat;

        /// <summary>
        /// Items listed here get neither a shadow nor a material swap when dragged.
        /// </summary>
        private List<BaseInstance> _noShadowItems = new List<BaseInstance>();

        /// <summary>
        /// One camera shared by every shadow during a drag. With culling mask 0 and no clearing, it
        /// draws no objects itself.
        /// </summary>
        private Camera _lineCamera;
        public void Init()
        {
            BasicOperationModule.Instance.OnMouseDragStart += Instance_OnMouseDragStart;
            BasicOperationModule.Instance.OnMouseDragEnd += Instance_OnMouseDragEnd;
            OperationManager.Instance.AddGizmo2DEventListener(Gizmo2DEventListener);

            _itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();

            string path = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/editrender.ab");
            _occShader = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Shader>(path, "Shaders/ItemShowOcclusion");
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(OnKeyboardEventListener);
        }

        public void SetUnShadowItem(BaseInstance item)
        {
            if (item != null)
            {
                _noShadowItems.Add(item);
            }
        }

        public void RemoveUnShadowItem(BaseInstance item)
        {
            if (_noShadowItems.Contains(item))
            {
                _noShadowItems.Remove(item);
            }
        }

        void OnKeyboardEventListener(PriviZo.InputEvent.KeyboardManager.ResonseInfo eventinfo)
        {
            // Pressing the shortcut ends any shadow display. Releasing it while a Ctrl key is
            // among the released keys and the left mouse button is still held starts the display
            // again.
            if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.CopyResourceInMouse, eventinfo))
            {
                Instance_OnMouseDragEnd(null, null);
            }
            else if (ShortcutKeysManager.Instance.GetShortcutKeysUp(ShortcutKeysManager.ShortcutKeysFunctionName.CopyResourceInMouse, eventinfo))
            {
                if (eventinfo.isKeyUp && (eventinfo.upKeys.Contains(KeyCode.LeftControl) || eventinfo.upKeys.Contains(KeyCode.RightControl)) && eventinfo.keys.Contains(KeyCode.Mouse0))
                {
                    Instance_OnMouseDragStart(null, null);
                }
            }
        }

        /// <summary>
        /// Only drag start and drag end of the Transform gizmo matter; other gizmo kinds and events
        /// are ignored.
        /// </summary>
        private void Gizmo2DEventListener(GizmoKind arg0, GizmoEventType arg1)
        {
            switch (arg0)
            {
                case GizmoKind.Transform:
                    {
                        switch (arg1)
                        {
                            case GizmoEventType.DragStart:
                                Instance_OnMouseDragStart(null, null);
                                break;
                            case GizmoEventType.DragEnd:
                                Instance_OnMouseDragEnd(null, null);
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Pushes the current canvas rectangle into every dragged shadow's material each frame.
        /// </summary>
        private void Update()
        {
            if (_itemShadows != null && _itemShadows.Count > 0)
            {
                for (int i = 0; i < _itemShadows.Count; i++)
                {
                    Material mat = _itemShadows[i].GetShadowMaterial();
                    SetShadowShowRect(mat);
                }
            }
        }

        /// <summary>
        /// Waits one frame, then loops once per frame while other items exist and dragged shadows
        /// remain. It stops once drag end empties _itemShadows or stops the task.
        /// </summary>
        private IEnumerator CreateOtherItemShadows()
        {
            yield return null;
            var file = FileManager.Instance.CurrentFile;
            if (file != null && file.CurrentPage != null)
            {
                _otherItems = GetOtherItems();
                Dictionary<BaseInstance, int> tempOtherShadows = new Dictionary<BaseInstance, int>();
                while (_otherItems.Count > 0 && _itemShadows != null && _itemShadows.Count > 0)
                {
                    tempOtherShadows.Clear();
                    for (int i = 0; i < _itemShadows.Count; i++)
                    {
                        var itemShadow = _itemShadows[i];
                        // Moved into page-local space so it can be compared with the other items'
                        // local positions.
                        Vector3 endPos = file.CurrentPage.Root.transform.InverseTransformPoint(itemShadow.ItemsPos);
                        int currOtherSame = 0;// 0-x,1-y,2-z
                        for (int j = 0; j < _otherItems.Count; j++)
                        {
                            BaseInstance item = _otherItems[j];
                            if (!item.Root.activeSelf)
                            {
                                continue;
                            }
                            // Bit mask of the axes within 2 units: bit 0 is x, bit 1 is y, bit 2
                            // is z. For example, matching x and z gives 1|4 = 5. Masks from
                            // several dragged shadows are OR-ed together for each item.
                            currOtherSame = ((Mathf.Abs(item.Root.transform.localPosition.x - endPos.x) < 2) ? 1 : 0)
                                | ((Mathf.Abs(item.Root.transform.localPosition.y - endPos.y) < 2) ? 1 << 1 : 0)
                                    | ((Mathf.Abs(item.Root.transform.localPosition.z - endPos.z) < 2) ? 1 << 2 : 0);
                            if (tempOtherShadows.ContainsKey(item))
                            {
                                tempOtherShadows[item] |= currOtherSame;
                            }
                            else
                            {
                                tempOtherShadows.Add(item, currOtherSame);
                            }
                        }
                        // Uses the mask left in currOtherSame after the inner loop: 7 (all three
                        // axes) gives color type 2, and any other value gives 0.
                        int ShadowColortype = currOtherSame == 7 ? 2 : 0;
                        itemShadow.SetShadowTex(ShadowColortype);
                    }

                    for (int i = 0; i < _otherItems.Count; i++)
                    {
                        BaseInstance item = _otherItems[i];
                        // Inactive items never reach tempOtherShadows, so any shadow they had is
                        // removed here.
                        if (!tempOtherShadows.ContainsKey(item))
                        {
                            if (_otherItemShadows.ContainsKey(item))
                            {
                                UnityEngine.Object.Destroy(_otherItemShadows[item].gameObject);
                                _otherItemShadows.Remove(item);
                            }
                            continue;
                        }
                        int currOtherSame = tempOtherShadows[item];
                        // Masks above 1 (any match on y or z) keep a shadow. The line shows when y
                        // matches. Color is 1 by default, 0 when z matches, and 2 when all three
                        // axes match. For example, 6 gives line on and color 0, 2 gives line on
                        // and color 1, and 5 gives line off and color 0.
                        if (currOtherSame > 1)
                        {
                            ItemShadow otherItemShadow;
                            if (!_otherItemShadows.ContainsKey(item))
                            {
                                otherItemShadow = CreateItemShadow(false);
                                otherItemShadow.LineCam = _lineCamera;
                                _otherItemShadows.Add(item, otherItemShadow);
                                otherItemShadow.Item = item.Root;
                            }
                            else
                            {
                                otherItemShadow = _otherItemShadows[item];
                            }

                            otherItemShadow.SetLineTex((currOtherSame & (1 << 1)) == 2);
                            int otherShadowColorType = 1;
                            if ((currOtherSame & (1 << 2)) == 4)
                            {
                                otherShadowColorType = 0;
                                if ((currOtherSame & (1 << 1)) == 2 && (currOtherSame & 1) == 1)
                                {
                                    otherShadowColorType = 2;
                                }
                            }
                            otherItemShadow.SetShadowTex(otherShadowColorType);
                            continue;
                        }
                        // A mask of 0 or a lone x match (1) removes any existing shadow for the
                        // item.
                        if (_otherItemShadows.ContainsKey(item))
                        {
                            UnityEngine.Object.Destroy(_otherItemShadows[item].gameObject);
                            _otherItemShadows.Remove(item);
                        }
                    }
                    yield return null;
                }
            }
        }

        List<BaseInstance> GetOtherItems()
        {
            var file = FileManager.Instance.CurrentFile;
            if (file != null && file.CurrentPage != null)
            {
                // Copies the page list so removing the selected items leaves the page unchanged.
                // Returns null without a file or page; the coroutine checks both before calling.
                List<BaseInstance> allItems = new List<BaseInstance>(file.CurrentPage.ListItems.ToArray());

                var selectedItems = _itemSelection.GetSelectedItems();
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    allItems.Remove(selectedItems[i]);
                }
                return allItems;
            }
            return null;
        }

        /// <summary>
        /// Order matters: the height is computed before CreateItemShadow copies it, and the line
        /// camera exists before shadows receive it. The camera's rotation is set only when at least
        /// one shadow is created. The coroutine starts last, after all dragged shadows exist.
        /// </summary>
        void Instance_OnMouseDragStart(object sender, EventArgs e)
        {
            CalcHeight();
            var selectedItems = _itemSelection.GetSelectedItems();
            _lineCamera = CreateLineCamera();
            for (int i = 0; i < selectedItems.Count; i++)
            {
                if (_noShadowItems.Contains(selectedItems[i]))
                {
                    continue;
                }
                ItemShadow item = CreateItemShadow(true);
                item.Item = selectedItems[i].Root;

                ChangeItemsMat(selectedItems[i]);

                item.SetLineTex(true);
                item.SetShadowTex(0);
                item.LineCam = _lineCamera;
                _lineCamera.transform.rotation = CameraManager.MainCamera.transform.rotation;
                _itemShadows.Add(item);
            }
            _task = Task.CreateTask(CreateOtherItemShadows(), true);
        }

        /// <summary>
        /// Reuses the camera if it is still alive. Under Unity's overloaded equality a destroyed
        /// camera compares equal to null, so one destroyed at drag end gets replaced.
        /// </summary>
        Camera CreateLineCamera()
        {
            if (_lineCamera != null)
            {
                return _lineCamera;
            }
            GameObject cameraObj = new GameObject();
            cameraObj.transform.position = Vector3.zero;
            var lineCam = cameraObj.AddComponent<Camera>();
            // Depth -10 makes it render before cameras with a higher depth.
            lineCam.depth = -10;
            lineCam.clearFlags = CameraClearFlags.Nothing;
            lineCam.cullingMask = 0;
            lineCam.allowHDR = false;
            lineCam.allowMSAA = false;
            lineCam.allowDynamicResolution = false;
            return lineCam;
        }

        void CalcHeight()
        {
            var file = FileManager.Instance.CurrentFile;
            if (file != null && file.CurrentPage != null)
            {
                var pageRoot = file.CurrentPage.Root.transform;
                var cam = CameraManager.MainCamera;
                Vector3 screenPos = cam.WorldToScreenPoint(pageRoot.position);
                // Screen y is measured from the bottom, so this point lies at the page root's
                // depth, 10% of the screen height above the bottom edge, and is then converted
                // back to world space.
                Vector3 topPos = cam.ScreenToWorldPoint(new Vector3(screenPos.x, Screen.height * 0.1f, screenPos.z));
                _currHeight = Vector3.Distance(topPos, pageRoot.position);
            }
        }

        /// <summary>
        /// Parented under this manager. When a page exists, the shadow takes the position and
        /// rotation of that page's scene track camera. select marks a dragged item's shadow, as
        /// opposed to another item's.
        /// </summary>
        ItemShadow CreateItemShadow(bool select)
        {
            GameObject shadow = new GameObject("ItemShadow");
            shadow.transform.SetParent(transform);
            var file = FileManager.Instance.CurrentFile;
            if (file != null && file.CurrentPage != null)
            {
                var page = file.CurrentPage;
                SceneTrack curSceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(page);
                shadow.transform.position = curSceneTrack.GetCameraPos();
                shadow.transform.eulerAngles = curSceneTrack.GetCameraRot();
            }
            var item = shadow.AddComponent<ItemShadow>();
            item._height = _currHeight;
            item.CurrSelect = select;
            item.SetShadowMaterial(_shadowMat);
            return item;
        }

        /// <summary>
        /// Visible rectangle in canvas units: width = Screen.width / scale, and the minimum is
        /// -width × offset. For example, a 1920 width with scale 2 and offset 0.5 gives width 960,
        /// xMin -480 and xMax 480. Nothing is set without a ViewCanvasComp or a material.
        /// </summary>
        void SetShadowShowRect(Material mat)
        {
            var cam = CameraManager.MainCamera;
            ViewCanvasComp viewcanvas = cam.gameObject.GetComponent<ViewCanvasComp>();
            if (viewcanvas && mat != null)
            {
                float width = (Screen.width / viewcanvas.CanvasScaleX);
                float height = (Screen.height / viewcanvas.CanvasScaleY);
                float xmin = -width * viewcanvas.CanvasOffsetX;
                float ymin = -height * viewcanvas.CanvasOffsetY;
                float xmax = width + xmin;
                float ymax = height + ymin;
                mat.SetFloat("_xMin", xmin);
                mat.SetFloat("_xMax", xmax);
                mat.SetFloat("_yMin", ymin);
                mat.SetFloat("_yMax", ymax);
            }
        }

        /// <summary>
        /// Losing focus ends the display so shadows and swapped materials do not stay behind.
        /// </summary>
        void OnApplicationFocus(bool isFocus)
        {
            if (!isFocus)
            {
                Instance_OnMouseDragEnd(null, null);
            }
        }

        /// <summary>
        /// Also reached from the shortcut and the gizmo; with no drag active the lists are already
        /// empty. Materials are restored for the current selection, and the record of originals is
        /// cleared either way.
        /// </summary>
        void Instance_OnMouseDragEnd(object sender, EventArgs e)
        {
            foreach (KeyValuePair<BaseInstance, ItemShadow> item in _otherItemShadows)
            {
                if (item.Value != null && item.Value.gameObject != null)
                {
                    UnityEngine.Object.Destroy(item.Value.gameObject);
                }
            }
            _otherItemShadows.Clear();

            if (_itemShadows != null)
            {
                for (int i = 0; i < _itemShadows.Count; i++)
                {
                    UnityEngine.Object.Destroy(_itemShadows[i].gameObject);
                    _itemShadows[i] = null;
                }
                _itemShadows.Clear();
            }

            if (_lineCamera != null)
            {
                UnityEngine.Object.Destroy(_lineCamera.gameObject);
            }

            var selectedItems = _itemSelection.GetSelectedItems();

            if (selectedItems != null)
            {
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    RevertItemsMat(selectedItems[i]);
                }
                _oriMats?.Clear();
                if (_mats != null)
                {
                    for (int i = 0; i < _mats.Count; i++)
                    {
                        UnityEngine.Object.Destroy(_mats[i]);
                    }
                    _mats?.Clear();
                }
            }

            // Stopping the coroutine keeps it from rebuilding other-item shadows after cleanup.
            if (_task != null)
            {
                _task.Stop();
            }

        }

        /// <summary>
        /// Clears the no-shadow list and unsubscribes the two drag events; the gizmo and keyboard
        /// listeners added in Init are not touched here.
        /// </summary>
        public void Release()
        {
            _noShadowItems.Clear();
            BasicOperationModule.Instance.OnMouseDragStart -= Instance_OnMouseDragStart;
            BasicOperationModule.Instance.OnMouseDragEnd -= Instance_OnMouseDragEnd;
        }

        /// <summary>
        /// Only charts and models are changed. Each renderer keeps its materials and gains one
        /// occlusion material built from its last material. For example, 2 materials become 3
        /// slots, with the third built from the second. A renderer with no materials gets only the
        /// occlusion material.
        /// </summary>
        void ChangeItemsMat(BaseInstance item)
        {
            if (item != null)
            {
                if (item is PriviZo.ThreeDChart.ItemChart || item is PriviZo.Model.ItemModel)
                {
                    MeshRenderer[] meshRenderers = item.Root.GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < meshRenderers.Length; i++)
                    {
                        var mesh = meshRenderers[i];
                        Material[] mats = mesh.materials;
                        Material[] occMats;
                        if (mats.Length > 1)
                        {
                            occMats = new Material[mats.Length + 1];
                            for (int j = 0; j < mats.Length; j++)
                            {
                                occMats[j] = mats[j];
                                RecordOriMat(mesh, mats[j]);
                            }
                            var mat = CreateOcclusionMat(mats[mats.Length - 1]);
                            occMats[mats.Length] = mat;
                        }
                        else if (mats.Length == 1)
                        {
                            occMats = new Material[mats.Length + 1];
                            occMats[0] = mats[0];
                            RecordOriMat(mesh, mats[0]);
                            var mat = CreateOcclusionMat(mats[0]);
                            occMats[1] = mat;
                        }
                        else
                        {
                            occMats = new Material[1];
                            RecordOriMat(mesh, null);
                            var mat = CreateOcclusionMat(null);
                            occMats[0] = mat;
                        }
                        mesh.materials = occMats;
                    }
                }
            }
        }

        /// <summary>
        /// Puts back each renderer's recorded list; renderers with no record keep their current
        /// materials.
        /// </summary>
        void RevertItemsMat(BaseInstance item)
        {
            if (item != null)
            {
                if (item is PriviZo.ThreeDChart.ItemChart || item is PriviZo.Model.ItemModel)
                {
                    MeshRenderer[] meshRenderers = item.Root.GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < meshRenderers.Length; i++)
                    {
                        var mesh = meshRenderers[i];
                        if (_oriMats.ContainsKey(mesh))
                        {
                            var meterials = _oriMats[mesh];
                            Material[] oriMats = meterials.ToArray();
                            mesh.materials = oriMats;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends in call order, so the list follows the renderer's original slot order.
        /// </summary>
        void RecordOriMat(MeshRenderer mr, Material oriMat)
        {
            if (!_oriMats.ContainsKey(mr))
            {
                _oriMats.Add(mr, new List<Material>());
            }
            _oriMats[mr].Add(oriMat);
        }

        /// <summary>
        /// Copies the main texture, or the texture at property id 0 when there is no main texture.
        /// The color at property id 0 is copied when its alpha is nonzero. A failed color lookup is
        /// logged and the material is still returned.
        /// </summary>
        Material CreateOcclusionMat(Material oriMat)
        {
            Material mat = new Material(_occShader);
            if (oriMat != null)
            {
                var oriMainTex = oriMat.mainTexture;
                if (oriMainTex != null)
                {
                    mat.mainTexture = oriMainTex;
                }
                else
                {
                    mat.mainTexture = oriMat.GetTexture(0);
                }
                try
                {
                    var color = oriMat.GetColor(0);
                    if (color.a != 0)
                    {
                        mat.color = color;
                    }
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError(ex);
                }
            }
            // Every created material is tracked so drag end can destroy it.
            _mats.Add(mat);
            return mat;
        }
    }
}
