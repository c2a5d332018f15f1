/*
 * Keeps screen-space 2D gizmo handles laid over the selected scene objects and drives their
 * rotate, move-step and scale-ball controls. Attach2Target sorts a selection by each object's
 * MouseEventHandler type. It hands 3D objects to TransformToolManager and binds each 2D object to
 * a pooled gizmo instance, or binds only the first object in single-gizmo mode. While 2D objects
 * are attached, LateUpdate recomputes screen bounds through GizmoGeneral.GetGizmo2DBounds and
 * moves scale balls, handles and frame lines, or only refreshes degree readouts while a rotation
 * kind is active. ShowGizmoByKind narrows the display to one handle and installs a mouse follower
 * that LateUpdate drives until ShowGizmo or kind None ends it. Instances are cloned from a lazily
 * loaded template and recycled through a pool; replacing the template destroys every instance and
 * re-attaches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace BasicOperation
{
    public class EasyGizmoManager : MonoSingletonBase<EasyGizmoManager>
    {
        /// <summary>
        /// Template that every gizmo instance is cloned from; null until the GetPrefabGizmo getter
        /// first loads it or UseNewGizmoHandlePrefab assigns one.
        /// </summary>
        private GameObject _prefabGizmo = null;

        /// <summary>
        /// Filled on first use by getEditorObjectSelection rather than in Awake.
        /// </summary>
        private EditorObjectSelection _editorObjectSelection;

        /// <summary>
        /// 2D objects from the last Attach2Target, in selection order. Entry i is bound to
        /// _gizmo2DObjList[i], and LateUpdate does nothing at all while this list is empty.
        /// </summary>
        private List<GameObject> _gizmo2DControlObjs = new List<GameObject>();
        /// <summary>
        /// 3D objects from the last Attach2Target; they are passed to TransformToolManager instead
        /// of getting a 2D gizmo.
        /// </summary>
        private List<GameObject> _gizmo3DControlObjs = new List<GameObject>();
        /// <summary>
        /// Active gizmo entries, each pairing a gizmo instance with its control object.
        /// Attach2Target sizes it to one entry per 2D object, or at most one in single-gizmo mode.
        /// </summary>
        private List<Gizmo2DControlInfo> _gizmo2DObjList = new List<Gizmo2DControlInfo>();
        /// <summary>
        /// Inactive entries waiting for reuse; AddGizmo2DToPool appends here and GetGizmo2DFromPool
        /// takes from the front.
        /// </summary>
        private List<Gizmo2DControlInfo> _gizmo2DObjPools = new List<Gizmo2DControlInfo>();
        /// <summary>
        /// When true, RefreshGizmo and CalcBounds bound each gizmo by its own object and skip
        /// objects outside the main camera frustum; ClearGizmos resets it to false.
        /// </summary>
        private bool _have2DObjOutSceneView = false;
        /// <summary>
        /// Current handle mode. ShowGizmoByKind sets it, ShowGizmo resets it to None, and
        /// LateUpdate branches on it every frame.
        /// </summary>
        private GizmoKind _gizmoKind = GizmoKind.None;

        /// <summary>
        /// Follower created by ShowGizmoByKind for rotate kinds; LateUpdate calls OnFollowMouse on
        /// it each frame until it is ended and cleared.
        /// </summary>
        private IHandleFollowMouse _handleFollowMouse = null;

        [SerializeField]
        protected bool _preserveGizmoScreenSize=true;
        protected float _gizmoBaseScale = 1.0f;

        public static float GIZMO_FRAME_PADDING = 0;
        /// <summary>
        /// Alias kept for callers of the older spelling; its getter and setter forward to
        /// GIZMO_FRAME_PADDING, so both names share one value.
        /// </summary>
        [Obsolete("Please use GIZMO_FRAME_PADDING replace.")]
        public static float GIZMO_FAME_PADDING { get => GIZMO_FRAME_PADDING; set => GIZMO_FRAME_PADDING = value; }

        /// <summary>
        /// Distance between a bounds edge and the rotate handles, used by ShowGizmoByKind to place
        /// the degree readout and the Z follower radius, in the same units as the bounds.
        /// </summary>
        public static float GIZMO_HANDLE_POS_OFFSET = 49;
        /// <summary>
        /// Extra distance added to rotate radii and degree offsets in ShowGizmoByKind; at 0 the
        /// readout sits exactly on the computed edge.
        /// </summary>
        public static float ROTATE_RADIUS_EXPAND = 0;
        public static float SAME_HANDLE_SPACING = 46;

        public static float GIZMO_FRAME_WIDTH = 1;

        /// <summary>
        /// The getter loads the default template on first read, moves it to the gizmo layer and
        /// points its Canvas at the gizmo camera. The setter only stores the value, so
        /// UseNewGizmoHandlePrefab performs that setup itself.
        /// </summary>
        private GameObject GetPrefabGizmo
        {
            get
            {
                if (_prefabGizmo == null)
                {
                    _prefabGizmo = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_GizmoHandles);
                    AppUtility.SetLayer(_prefabGizmo, TagLayerManager.Instance.GizmoLayerIdx, true);
                    Resources.UnloadUnusedAssets();

                    var canvas = _prefabGizmo.GetComponent<Canvas>();
                    canvas.worldCamera = _gizmo2DCamera;
                }
                return _prefabGizmo;
            }
            set
            {
                _prefabGizmo = value;
            }
        }
        /// <summary>
        /// Scene object found or created by InitGizmoCanvas; stays null if Awake failed before
        /// assigning it.
        /// </summary>
        public GameObject GizmoCanvas
        {
            get
            {
                return gizmoCanvas;
            }
        }
        private GameObject gizmoCanvas;
        /// <summary>
        /// Read from CameraManager on every access rather than cached, so a swapped gizmo camera is
        /// picked up by later calls.
        /// </summary>
        private Camera _gizmo2DCamera
        {
            get
            {
                return CameraManager.Instance.GizmoCam;
            }
        }
        /// <summary>
        /// False after ShowGizmo(false), set back to true by ShowGizmoByKind; SetHandleEnable and
        /// Adjust2DHandle only show shortcut buttons while it is true.
        /// </summary>
        public bool Benable
        {
            get
            {
                return benable;
            }
        }
        public bool have2DObjOutSceneView
        {
            get
            {
                return _have2DObjOutSceneView;
            }
        }

        /// <summary>
        /// Read live from OperationManager. While true, handles and scale balls are scaled to zero,
        /// shortcut buttons hidden and the link line turned off, leaving only the frame.
        /// </summary>
        private bool onlyShowFrame
        {
            get
            {
                return OperationManager.Instance.Is2DGizmoOnlyShowFrame;
            }
        }
        /// <summary>
        /// Read live each time, but the number of gizmo instances is fixed when Attach2Target runs,
        /// so toggling it afterwards changes only which bounds the existing gizmos use.
        /// </summary>
        public bool Single2DGizmo
        {
            get
            {
                return BasicOperationPlugin.Instance.GlobalParams.single2DGizmo;
            }
        }

        private EditorObjectSelection getEditorObjectSelection
        {
            get
            {
                if (_editorObjectSelection == null)
                {
                    _editorObjectSelection = EditorObjectSelection.Instance;
                }
                return _editorObjectSelection;
            }
        }
        private bool benable = true;

        /// <summary>
        /// Both properties return the live lists, so callers that add or remove entries change what
        /// LateUpdate refreshes.
        /// </summary>
        public List<GameObject> Gizmo2DControlObjs => _gizmo2DControlObjs;
        public List<GameObject> Gizmo3DControlObjs => _gizmo3DControlObjs;

        #region Unity basic event
        /// <summary>
        /// Any exception from canvas setup is logged and swallowed, so the singleton still comes
        /// up, possibly with gizmoCanvas null or only partly configured.
        /// </summary>
        void Awake()
        {
            try
            {
                InitGizmoCanvas();
            }
            catch (Exception ex)
            {
                Debug.Log("## Uni Output ## cls:EasyGizmoManager func:Awake info: Basic Op Awake Ex " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Reuses a scene object named "GizmoCanvas" if one exists, otherwise creates it under the
        /// plugin root. It then makes sure that object carries a Canvas in ScreenSpaceCamera mode
        /// and a GraphicRaycaster, so its UI handles receive pointer raycasts through the gizmo
        /// camera.
        /// </summary>
        private void InitGizmoCanvas()
        {
            gizmoCanvas = GameObject.Find("GizmoCanvas");
            if (gizmoCanvas == null)
            {
                gizmoCanvas = new GameObject("GizmoCanvas");
                // Only a newly created object is reparented; a canvas found by name keeps its
                // existing parent.
                gizmoCanvas.transform.parent = BasicOperationPlugin.Instance.BasicOperationRoot; 
            }
            AppUtility.SetLayer(gizmoCanvas, TagLayerManager.Instance.GizmoLayerIdx, true);
            var canvas = gizmoCanvas.GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = gizmoCanvas.AddComponent<Canvas>();
            }
            // ScreenSpaceCamera mode draws through worldCamera, which is assigned at the end of
            // this method.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            var graphicRaycaster = gizmoCanvas.GetComponent<GraphicRaycaster>();
            if (graphicRaycaster == null)
            {
                graphicRaycaster = gizmoCanvas.AddComponent<GraphicRaycaster>();
            }
            canvas.worldCamera = CameraManager.Instance.GizmoCam;
        }

		/// <summary>
		/// Unity runs LateUpdate after every Update, so bounds here reflect objects already moved
		/// this frame. The early return also skips the mouse follower whenever no 2D objects are
		/// attached.
		/// </summary>
		void LateUpdate()
		{
			if (_gizmo2DControlObjs.Count <= 0)
			{
				return;
			}

			switch (_gizmoKind)
			{
				case GizmoKind.None:
					{
						// Idle mode: full relayout of scale balls, handles, frame lines and
						// move-step states.
						RefreshGizmo(_gizmo2DControlObjs);
					}
					break;
				// During X or Y rotation the layout is not recomputed; only each gizmo's degree
				// readout is updated.
				case GizmoKind.RotateByXAxis:
					{
						MonGizmoScript monGizmoScript = null;
						for (int i = 0; i < _gizmo2DObjList.Count; i++)
						{
							monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
							monGizmoScript.UpdateDegree();
						}
					}
					break;
				case GizmoKind.RotateByYAxis:
					{
						for (int i = 0; i < _gizmo2DObjList.Count; i++)
						{
							var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
							monGizmoScript.UpdateDegree();
						}
					}
					break;
				// Z rotation and scale-ball modes do no per-frame layout here; the follower call
				// after the switch still runs.
				case GizmoKind.RotateByZAxis:
					{

					}
					break;
				case GizmoKind.Scaleball:
					{

					}
					break;
				// Move-step mode gets the same full relayout as idle.
				case GizmoKind.MoveStep:
					{
						RefreshGizmo(_gizmo2DControlObjs);
					}
					break;
				// Left or right step mode leaves handle positions alone and only re-evaluates
				// which step buttons are enabled. It uses the union bounds in single-gizmo mode,
				// otherwise each gizmo's own object bounds.
				case GizmoKind.MoveStepLeft:
				case GizmoKind.MoveStepRight:
					{
						if (Single2DGizmo)
						{
							CheckShortcutMoveStepInteractable(GizmoGeneral.GetGizmo2DBounds(_gizmo2DControlObjs));
						}
						else
						{
							for (int i = 0; i < _gizmo2DObjList.Count; i++)
							{
								var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
								if (monGizmoScript != null)
								{
									// Temporary one-element list borrowed from ListPool and
									// returned as soon as its bounds are computed.
									var controlObjs = ListPool<GameObject>.Get();
									controlObjs.Add(monGizmoScript.ControlObject);
									var bounds = GizmoGeneral.GetGizmo2DBounds(controlObjs);
									ListPool<GameObject>.Release(controlObjs);

									CheckShortcutMoveStepInteractable(bounds, monGizmoScript);
								}
							}
						}
					}
					break;
			}

			//检测何时进行下一次Follow操作
			if (_handleFollowMouse != null)
				_handleFollowMouse.OnFollowMouse();
		}

		/// <summary>
		/// Positions every gizmo from current screen bounds, using one of three scopes. In
		/// out-of-view mode only gizmos whose object is in controlObjs and inside the main camera
		/// frustum are updated. In single mode all gizmos use the union bounds of controlObjs.
		/// Otherwise each gizmo uses its own ControlObject, and controlObjs only matters for the
		/// empty check.
		/// </summary>
		private void RefreshGizmo(List<GameObject> controlObjs)
		{
			// Nothing to position when no objects are given; existing gizmos keep their last
			// layout.
			if (_gizmo2DObjList == null || controlObjs == null || controlObjs.Count == 0)
				return;
			// 计算相机视野
			Plane[] planesCam = GeometryUtility.CalculateFrustumPlanes(CameraManager.Instance.MainCam);
			// The frustum planes above are used only in this branch; objects without a Collider
			// count as visible.
			if (_have2DObjOutSceneView)
			{
				GizmoControlBounds boundsInfo;
				List<GameObject> tempcontrolObjs = new List<GameObject>(1);
				for (int i = 0; i < _gizmo2DObjList.Count; i++)
				{
					for (int j = 0; j < controlObjs.Count; j++)
					{
						if (controlObjs[j] != null && _gizmo2DObjList[i].controlObj == controlObjs[j])
						{
							bool isInview = true;
							Collider collider = controlObjs[j].GetComponent<Collider>();
							if (collider != null)
							{
								isInview = GeometryUtility.TestPlanesAABB(planesCam, collider.bounds);
							}
							// Gizmos whose object is outside the frustum are not touched, so they
							// keep their previous position and state.
							if (isInview)
							{
								tempcontrolObjs.Clear();
								tempcontrolObjs.Add(controlObjs[j]);
								boundsInfo = GizmoGeneral.GetGizmo2DBounds(tempcontrolObjs);
								var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
								if (monGizmoScript != null)
								{
									AdjustScaleHandlerPos(boundsInfo, monGizmoScript);
									Adjust2DHandle(boundsInfo, monGizmoScript);
									Adjust2DGizmoFrameLine(boundsInfo, monGizmoScript);
								}

								CheckShortcutMoveStepInteractable(boundsInfo);
							}
						}
					}
				}
			}
			else
			{
				// One bounds value covers all selected objects, and every gizmo is re-activated
				// and framed around it.
				if (Single2DGizmo)
				{
					GizmoControlBounds boundsInfo = GizmoGeneral.GetGizmo2DBounds(controlObjs);
					for (int i = 0; i < _gizmo2DObjList.Count; i++)
					{
						_gizmo2DObjList[i].gizmoObj.SetActive(true);
						var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
						if (monGizmoScript != null)
						{
							AdjustScaleHandlerPos(boundsInfo, monGizmoScript);
							Adjust2DHandle(boundsInfo, monGizmoScript);
							Adjust2DGizmoFrameLine(boundsInfo, monGizmoScript);
						}
					}

					CheckShortcutMoveStepInteractable(boundsInfo);
				}
				else
				{
					// Each gizmo is framed around its own control object, and its step buttons are
					// checked against those bounds alone.
					for (int i = 0; i < _gizmo2DObjList.Count; i++)
					{
						_gizmo2DObjList[i].gizmoObj.SetActive(true);
						var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
						if (monGizmoScript != null)
						{
							var singleControlObjs = ListPool<GameObject>.Get();
							singleControlObjs.Add(monGizmoScript.ControlObject);
							GizmoControlBounds boundsInfo = GizmoGeneral.GetGizmo2DBounds(singleControlObjs);
							ListPool<GameObject>.Release(singleControlObjs);

							AdjustScaleHandlerPos(boundsInfo, monGizmoScript);
							Adjust2DHandle(boundsInfo, monGizmoScript);
							Adjust2DGizmoFrameLine(boundsInfo, monGizmoScript);

							CheckShortcutMoveStepInteractable(boundsInfo, monGizmoScript);
						}
					}
				}
			}
		}

		#endregion

		#region
		/// <summary>
		/// Hides the rotate degree.
		/// </summary>
		/// <param name="gizmo">Gizmo.</param>
		private void HideRotateDegree(GameObject gizmo)
		{
			var monGizmoScript = gizmo.GetComponent<MonGizmoScript>();
			monGizmoScript.SetDegreeActive(false);
		}

		/// <summary>
		/// Passes the four edge midpoints of the bounds so the frame lines run through the middle
		/// of each side.
		/// </summary>
		private void Adjust2DGizmoFrameLine(GizmoControlBounds boundsInfo, MonGizmoScript gizmoScript)
        {
            gizmoScript.UpdateGizmoFrameLine(boundsInfo.upperCenter, boundsInfo.lowerCenter, boundsInfo.middleLeft, boundsInfo.middleRight);
        }


        /// <summary>
        /// Destroys the controlled scene objects themselves, not just their gizmos, then every
        /// active and pooled gizmo instance.
        /// </summary>
        void OnDestroy()
        {
            for (int i = 0; i < _gizmo2DControlObjs.Count; i++) //开启Gizmo的物体被销毁，删除该物体，清理列表
                MonoBehaviour.Destroy(_gizmo2DControlObjs[i]);
            _gizmo2DControlObjs.Clear();
            DestroyAllGizmo2D();
        }

        /// <summary>
        /// The fallback also applies when gizmoGo is null, and null is returned only when no 2D
        /// objects are attached.
        /// </summary>
        public GameObject GetTargetAttached(GameObject gizmoGo)
        {
            // Returns the control object bound to the given gizmo, or the first 2D control object
            // when no gizmo matches.
            for (int i = 0; i < _gizmo2DObjList.Count; i++)
            {
                if (_gizmo2DObjList[i].gizmoObj == gizmoGo)
                    return _gizmo2DObjList[i].controlObj;
            }
            if (_gizmo2DControlObjs.Count > 0)
                return _gizmo2DControlObjs[0];
            return null;
        }
        /// <summary>
        /// Rebuilds gizmos for a new selection. It pools the current entries, optionally replaces
        /// the editor selection, classifies objects by MouseEventHandler type, resizes the active
        /// entry list, binds each entry and lays everything out at once. With an empty list it only
        /// clears state and fires onAttachGizmo.
        /// </summary>
        public void Attach2Target(List<GameObject> objList, bool addToSelecttion = true)
        {
            ClearGizmos();
            // Passing false rebuilds gizmos without touching the editor selection, as
            // UseNewGizmoHandlePrefab does.
            if (addToSelecttion)
                getEditorObjectSelection.ClearAndSelectGameObjectCollection(objList);
            if (objList.Count > 0)
            {
                _gizmo2DControlObjs.Clear();
                _gizmo3DControlObjs.Clear();
                int tempCout;
                for (int i = 0; i < objList.Count; i++)
                {
					// Null entries are logged and skipped, so they get no gizmo and take no index.
					if (objList[i] == null)
					{
						LogHelper.Log("Gizmo control gameObject have null.", LogHelper.LogType.Error);
						continue;
					}
                    // Objects without a MouseEventHandler, or whose type is None, are ignored
                    // entirely.
                    var mouseEventHander = objList[i].GetComponent<MouseEventHandler>();
                    if (mouseEventHander != null)
                    {
                        switch (mouseEventHander.GetOperateGizmoType())
                        {
                            case OperateGizmoTypes.None:
                                break;
                            case OperateGizmoTypes.Type2D:
                                _gizmo2DControlObjs.Add(objList[i]);
                                break;
                            case OperateGizmoTypes.Type3D:
                                _gizmo3DControlObjs.Add(objList[i]);
                                break;
                        }
                    }
                }
				TransformToolManager.Instance.AddCtrlComponent(_gizmo3DControlObjs, true, false);
                // Target number of gizmo entries. For example, 3 selected 2D objects give 3
                // entries, or 1 in single-gizmo mode; 0 objects give 0 either way.
                tempCout = Single2DGizmo ? Mathf.Min(1, _gizmo2DControlObjs.Count) : _gizmo2DControlObjs.Count;
                // Surplus entries go back to the pool from the end, then missing ones are taken
                // from it, so the list ends with exactly tempCout entries.
                for (int i = _gizmo2DObjList.Count - 1; i >= tempCout; i--)
                {
                    AddGizmo2DToPool(_gizmo2DObjList[i]);
                }
                for (int i = _gizmo2DObjList.Count; i < tempCout; i++)
                {
                    _gizmo2DObjList.Add(GetGizmo2DFromPool());
                }

                // Entry i controls 2D object i. In single-gizmo mode only the first object is
                // bound, and the union bounds come from RefreshGizmo.
                for (int i = 0; i < _gizmo2DObjList.Count; i++)
                {
                    _gizmo2DObjList[i].controlObj = _gizmo2DControlObjs[i];
                    var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
                    if (monGizmoScript != null)
                    {
                        monGizmoScript.ControlObject = _gizmo2DObjList[i].controlObj;
                        InteractableGizmo2D(monGizmoScript, OperationManager.Instance.Is2DGizmoInteractable);

                        SetHandleEnable(monGizmoScript);
                    }
                }

                // Lays out the gizmos immediately so they are placed correctly before the next
                // LateUpdate.
                RefreshGizmo(_gizmo2DControlObjs);
                AppUtility.SetActive(EditorGizmoSystem.Instance.ActiveGizmo, true);
            }
            // Fires even when objList is empty, passing the live entry list.
            OperationManager.Instance.onAttachGizmo?.Invoke(_gizmo2DObjList);
        }

        /// <summary>
        /// Re-applies interactable state and handle visibility to existing gizmos after settings
        /// change, without re-attaching; entries whose instance was destroyed are skipped.
        /// </summary>
        internal void RefreshHandleEnable()
        {
            for (int i = 0; i < _gizmo2DObjList.Count; i++)
            {
                if (_gizmo2DObjList[i].gizmoObj != null)
                {
                    var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
                    if (monGizmoScript != null)
                    {
                        InteractableGizmo2D(monGizmoScript, OperationManager.Instance.Is2DGizmoInteractable);

                        SetHandleEnable(monGizmoScript);
                    }
                }
            }
        }

        /// <summary>
        /// Hides handles by scaling them to zero rather than deactivating them. Shortcut buttons
        /// show only when the manager is enabled, shortcuts are supported in config and frame-only
        /// mode is off.
        /// </summary>
        private void SetHandleEnable(MonGizmoScript monGizmoScript)
        {
            SetShortcutEnable(monGizmoScript.GizmoComponent, Benable && ShortcutUtility.Config.isSupportShortcut && !onlyShowFrame);

            Vector3 localScaleTrueOrFalse = onlyShowFrame ? Vector3.zero : Vector3.one;
            var gizmoComp = monGizmoScript.GizmoComponent;
            SetLocalScale(gizmoComp.RotateByXAxis, localScaleTrueOrFalse);
            SetLocalScale(gizmoComp.RotateByYAxis, localScaleTrueOrFalse);
            SetLocalScale(gizmoComp.RotateByZAxis, localScaleTrueOrFalse);
            SetLocalScale(gizmoComp.MoveStep, localScaleTrueOrFalse);
            var scaleball = gizmoComp.TwoDScaleballSet;
            if (scaleball != null && scaleball.Count > 0)
            {
                for (int i = 0; i < scaleball.Count; i++)
                {
                    SetLocalScale(scaleball[i].transform, localScaleTrueOrFalse);
                }
            }
            monGizmoScript.EnableLinkLine(!onlyShowFrame);
        }

        public void SetMoveStepActive(bool isEnable)
        {
        }


        /// <summary>
        /// The UI panel is toggled even with no 2D gizmos. In that case the method returns before
        /// resetting the mode, the enabled flag or the mouse follower.
        /// </summary>
        public void ShowGizmo(bool isEnable)
        {
            TransformToolManager.Instance.ShowUIPanel(isEnable);

            if (_gizmo2DObjList == null || _gizmo2DObjList.Count == 0)
				return;
			_gizmoKind = GizmoKind.None;
			benable = isEnable;
			if (_handleFollowMouse != null)
			{
				_handleFollowMouse.OnFollowEnd();
				_handleFollowMouse = null;
			}
			MonGizmoScript monGizmoScript;
			GizmoComp gizmoComp;
			List<GameObject> scalball;
			for (int i = 0; i < _gizmo2DObjList.Count; i++)
			{
				monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
				gizmoComp = monGizmoScript.GizmoComponent;
				scalball = gizmoComp.TwoDScaleballSet;
				// Handles become visible only when enabling and not in frame-only mode.
				Vector3 localScaleTrueOrFalse = isEnable && !onlyShowFrame ? Vector3.one : Vector3.zero;
				scalball = gizmoComp.TwoDScaleballSet;
				if (scalball != null && scalball.Count > 0)
				{
					for (int j = 0; j < scalball.Count; j++)
					{
						SetLocalScale(scalball[j].transform, localScaleTrueOrFalse);
					}
				}
				SetLocalScale(gizmoComp.RotateByXAxis, localScaleTrueOrFalse);
				SetLocalScale(gizmoComp.RotateByYAxis, localScaleTrueOrFalse);
				SetLocalScale(gizmoComp.RotateByZAxis, localScaleTrueOrFalse);
				SetLocalScale(gizmoComp.MoveStep, localScaleTrueOrFalse);

				SetShortcutEnable(gizmoComp, isEnable && ShortcutUtility.Config.isSupportShortcut && !onlyShowFrame);

				// The frame follows isEnable alone, so frame-only mode still shows the frame.
				monGizmoScript.SetGizmoFrameActive(isEnable);

				// 关掉旋转角度
				HideRotateDegree(_gizmo2DObjList[i].gizmoObj);
			}
		}

		/// <summary>
		/// A null control object makes every gizmo show the requested handle.
		/// </summary>
		public void ShowGizmoByKind(GizmoKind gizmoKind)
        {
            ShowGizmoByKind(gizmoKind, null);
        }

        /// <summary>
        /// Switches gizmos to a single handle kind and disables box selection while it is active.
        /// Kind None ends any mouse follower and re-enables box selection, but it neither changes
        /// _gizmoKind nor restores handle scales; ShowGizmo does both.
        /// </summary>
        public void ShowGizmoByKind(GizmoKind gizmoKind, GameObject controlObj)
        {
            if (gizmoKind == GizmoKind.None)
            {
                if (_handleFollowMouse != null)
                {
                    _handleFollowMouse.OnFollowEnd();
                    _handleFollowMouse = null;
                }

                SelectionManager.Instance.ISDrawBoxLineEnabled = true; // 可以继续选择
                return;
            }

            if (_gizmo2DObjList == null || _gizmo2DObjList.Count == 0)
                return;
            // The refresh runs before _gizmoKind is assigned, so Adjust2DHandle still sees the
            // previous kind during this layout.
            benable = true;
            RefreshGizmo(_gizmo2DControlObjs);
            _gizmoKind = gizmoKind;
            MonGizmoScript monGizmoScript;
            GizmoComp gizmoComp;
            List<GameObject> scalball;
            for (int i = 0; i < _gizmo2DObjList.Count; i++)
            {
                monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
                gizmoComp = monGizmoScript.GizmoComponent;
                scalball = gizmoComp.TwoDScaleballSet;
                scalball = gizmoComp.TwoDScaleballSet;
                if (scalball != null && scalball.Count > 0)
                {
                    for (int j = 0; j < scalball.Count; j++)
                    {
                        // Scale balls, degree readout and frame are hidden first; the block at the
                        // end of the loop then shows only the requested handle.
                        scalball[j].transform.localScale = Vector2.zero;
                    }
                }
                monGizmoScript.SetDegreeActive(false);
                monGizmoScript.SetGizmoFrameActive(false);

                // True for every gizmo when controlObj is null. With several gizmos, each one then
                // creates a new follower that replaces the previous one, so the last gizmo's
                // handle is followed.
                bool is1stSelObj = controlObj == null || controlObj == monGizmoScript.ControlObject;
                if (is1stSelObj)
                {
                    GizmoControlBounds boundsInfo;
                    float degreePositionXOffset;
                    float degreePositionYOffset;
                    switch (gizmoKind)
                    {
                        case GizmoKind.RotateByXAxis:
                            boundsInfo = CalcBounds(monGizmoScript);

                            degreePositionXOffset = 0f;
                            // If adaptation is on and the X handle would leave the screen's right
                            // edge, the readout moves left of middleRight by offset + expand +
                            // handle width. For example, 49 + 0 + 30 gives -79; otherwise it
                            // shifts right by ROTATE_RADIUS_EXPAND.
                            if (ShortcutUtility.Config.handlePositionAdapt && monGizmoScript.RotateXAxisHandleOutRightScreen(boundsInfo))
                            {
                                degreePositionXOffset = -(GIZMO_HANDLE_POS_OFFSET + ROTATE_RADIUS_EXPAND + monGizmoScript.GizmoComponent.RotateByXAxis.rect.width);
                            }
                            else
                            {
                                degreePositionXOffset = ROTATE_RADIUS_EXPAND;
                            }
                            // Vertical distance from the mouse to the right-edge midpoint. It is
                            // snapped to 0 within half the handle height: with a 40-high handle, a
                            // mouse 15 above gives 0 and one 30 above gives 30.
                            degreePositionYOffset = Input.mousePosition.y - boundsInfo.middleRight.y;
                            if (Mathf.Abs(degreePositionYOffset) <= gizmoComp.RotateByXAxis.sizeDelta.y * 0.5f)
                            {
                                degreePositionYOffset = 0;
                            }

                            monGizmoScript.ShowDegree(boundsInfo.middleRight + new Vector2(degreePositionXOffset, degreePositionYOffset), 336, gizmoKind);

                            var handleFollowMouse1 = new RotateXHandleFollowMouse();
                            _handleFollowMouse = handleFollowMouse1;
                            // Moves the handle by the same vertical offset so it sits under the
                            // cursor before the follower takes over.
                            gizmoComp.RotateByXAxis.anchoredPosition += new Vector2(0, degreePositionYOffset);
                            _handleFollowMouse.OnMouseDown(gizmoComp.RotateByXAxis);

                            break;
                        case GizmoKind.RotateByYAxis:
                            boundsInfo = CalcBounds(monGizmoScript);

                            degreePositionXOffset = 0;
                            var degreePositionXOffsetEx = 0f;
                            if (ShortcutUtility.Config.handlePositionAdapt && monGizmoScript.RotateYAxisHandleOutLeftScreen(boundsInfo))
                            {
                                var tempGraph = monGizmoScript.GizmoComponent.RotateByYAxis.GetComponent<BaseGraph>();
                                // Out-of-left-screen case pushes the readout right by
                                // GIZMO_HANDLE_POS_OFFSET minus the handle graph's center x; the
                                // normal case uses the negated amount. Both lift it by the graph's
                                // center y.
                                degreePositionXOffset = GIZMO_HANDLE_POS_OFFSET - tempGraph.center.x;
                                degreePositionXOffsetEx = -tempGraph.center.y;
                            }
                            else
                            {
                                var tempGraph = monGizmoScript.GizmoComponent.RotateByYAxis.GetComponent<BaseGraph>();
                                degreePositionXOffset = -(GIZMO_HANDLE_POS_OFFSET - tempGraph.center.x);
                                degreePositionXOffsetEx = -tempGraph.center.y;
                            }

                            // Despite its name this is a horizontal offset: mouse x minus
                            // middleLeft.x minus the X offset. It snaps to 0 within the full
                            // handle width, not half as in the X case.
                            degreePositionYOffset = Input.mousePosition.x - boundsInfo.middleLeft.x - degreePositionXOffset;
                            if (Mathf.Abs(degreePositionYOffset) <= gizmoComp.RotateByYAxis.sizeDelta.x)
                            {
                                degreePositionYOffset = 0;
                            }

                            // The readout goes to middleLeft, shifted horizontally by both offsets
                            // and vertically by GIZMO_HANDLE_POS_OFFSET - ROTATE_RADIUS_EXPAND
                            // plus the graph's center y term.
                            monGizmoScript.ShowDegree(boundsInfo.middleLeft + new Vector2(degreePositionXOffset + degreePositionYOffset, GIZMO_HANDLE_POS_OFFSET - ROTATE_RADIUS_EXPAND + degreePositionXOffsetEx), 336, gizmoKind);

                            var handleFollowMouse2 = new RotateYHandleFollowMouse();
                            _handleFollowMouse = handleFollowMouse2;
                            // Slides the Y handle horizontally so it lines up with the cursor
                            // before following starts.
                            gizmoComp.RotateByYAxis.anchoredPosition += new Vector2(degreePositionYOffset, 0);
                            _handleFollowMouse.OnMouseDown(gizmoComp.RotateByYAxis);
                            break;
                        case GizmoKind.RotateByZAxis:
                            boundsInfo = CalcBounds(monGizmoScript);

                            float radius = 0;
                            // Readout radius is half the bounds height plus ROTATE_RADIUS_EXPAND.
                            // When adaptation is on and the handle would leave the top of the
                            // screen it shrinks instead, clamped at 0. For example, height 300
                            // with a 40-high handle gives 150 - (49 + 0 + 40) = 61.
                            if (ShortcutUtility.Config.handlePositionAdapt && monGizmoScript.RotateZAxisHandleOutUpScreen(boundsInfo))
                            {
                                radius = boundsInfo.height * 0.5f - (GIZMO_HANDLE_POS_OFFSET + ROTATE_RADIUS_EXPAND + monGizmoScript.GizmoComponent.RotateByZAxis.rect.height);
                                if (radius < 0)
                                {
                                    radius = 0;
                                }
                            }
                            else
                            {
                                radius = boundsInfo.height * 0.5f + ROTATE_RADIUS_EXPAND;
                            }
                            monGizmoScript.ShowDegree(boundsInfo.middleCenter, radius, gizmoKind);

                            var handleFollowMouse3 = new RotateZHandleFollowMouse();
                            handleFollowMouse3.centerPos = boundsInfo.middleCenter;
                            handleFollowMouse3.offset = boundsInfo.offset;
                            // The follower circles at the handle's distance from the center: with
                            // radius 150, offset 49 and expand 0 that is 199.
                            handleFollowMouse3.radius = radius + GIZMO_HANDLE_POS_OFFSET - ROTATE_RADIUS_EXPAND;
                            _handleFollowMouse = handleFollowMouse3;
                            _handleFollowMouse.OnMouseDown(gizmoComp.RotateByZAxis);
                            break;
                    }
                }

                // Each handle is visible only on a matching gizmo and only for its own kind; every
                // other handle, including the shortcut buttons, is scaled to zero. Move-step kinds
                // only change visibility and create no follower.
                SetLocalScale(gizmoComp.RotateByXAxis, (is1stSelObj && gizmoKind == GizmoKind.RotateByXAxis) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.RotateByXAxisUp, (is1stSelObj && gizmoKind == GizmoKind.RotateByXAxisUp) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.RotateByXAxisDown, (is1stSelObj && gizmoKind == GizmoKind.RotateByXAxisDown) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.RotateByYAxis, (is1stSelObj && gizmoKind == GizmoKind.RotateByYAxis) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.RotateByYAxisUp, (is1stSelObj && gizmoKind == GizmoKind.RotateByYAxisUp) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.RotateByYAxisDown, (is1stSelObj && gizmoKind == GizmoKind.RotateByYAxisDown) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.RotateByZAxis, (is1stSelObj && gizmoKind == GizmoKind.RotateByZAxis) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.RotateByZAxisLeft, (is1stSelObj && gizmoKind == GizmoKind.RotateByZAxisLeft) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.RotateByZAxisRight, (is1stSelObj && gizmoKind == GizmoKind.RotateByZAxisRight) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.MoveStep, (is1stSelObj && gizmoKind == GizmoKind.MoveStep) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.MoveStepLeft, (is1stSelObj && gizmoKind == GizmoKind.MoveStepLeft) ? Vector3.one : Vector3.zero);
                SetLocalScale(gizmoComp.MoveStepRight, (is1stSelObj && gizmoKind == GizmoKind.MoveStepRight) ? Vector3.one : Vector3.zero);
            }

            // 不能选择其他
            SelectionManager.Instance.ISDrawBoxLineEnabled = false;
        }

		/// <summary>
		/// Uses the same bounds scope as RefreshGizmo: the gizmo's own object in out-of-view mode
		/// or when single-gizmo mode is off, otherwise the union of all 2D objects.
		/// </summary>
		private GizmoControlBounds CalcBounds(MonGizmoScript gizmoScript)
		{
			GizmoControlBounds boundsInfo;
			if (have2DObjOutSceneView)
			{
				var tempControlObjs = ListPool<GameObject>.Get();
				tempControlObjs.Add(gizmoScript.ControlObject);
				boundsInfo = GizmoGeneral.GetGizmo2DBounds(tempControlObjs);
				ListPool<GameObject>.Release(tempControlObjs);
			}
			else
			{
				if (Single2DGizmo)
				{
					boundsInfo = GizmoGeneral.GetGizmo2DBounds(_gizmo2DControlObjs);
				}
				else
				{
					var controlObjs = ListPool<GameObject>.Get();
					controlObjs.Add(gizmoScript.ControlObject);
					boundsInfo = GizmoGeneral.GetGizmo2DBounds(controlObjs);
					ListPool<GameObject>.Release(controlObjs);
				}
			}

			return boundsInfo;
		}

		/// <summary>
		/// Walks backwards because AddGizmo2DToPool removes each entry from _gizmo2DObjList; a
		/// forward loop would skip entries. The 3D list is left as is, while the 3D handle is
		/// released.
		/// </summary>
		public void ClearGizmos()
        {
            for (int i = _gizmo2DObjList.Count - 1; i >= 0; i--)
            {
                AddGizmo2DToPool(_gizmo2DObjList[i]);
            }
            TransformToolManager.Instance.ReleaseHandle();
            _have2DObjOutSceneView = false;
            _gizmo2DControlObjs.Clear();
        }

        /// <summary>
        /// Inverse of GetTargetAttached: maps a control object to its gizmo instance. It returns
        /// null for objects without their own gizmo, such as later objects in single-gizmo mode.
        /// </summary>
        public GameObject GetGizmoByObj(GameObject gizmo)
        {
            for (int i = 0; i < _gizmo2DObjList.Count; i++)
            {
                if (_gizmo2DObjList[i].controlObj == gizmo)
                    return _gizmo2DObjList[i].gizmoObj;
            }
            return null;
        }

        /// <summary>
        /// Re-binds each entry to the 2D object at the same index before toggling interactability.
        /// </summary>
        public void InteractableAllGizmo2D(bool isInteractable)
        {
            for (int i = 0; i < _gizmo2DObjList.Count; i++)
            {
                _gizmo2DObjList[i].controlObj = _gizmo2DControlObjs[i];
                var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
                if (monGizmoScript != null)
                    monGizmoScript.InteractableGizmo(isInteractable);
            }
        }

        public void InteractableGizmo2D(MonGizmoScript gizmoStript, bool isInteractable)
        {
            if (gizmoStript != null)
            {
                gizmoStript.InteractableGizmo(isInteractable);
            }

        }

        /// <summary>
		/// Uses the new gizmo handle prefab.
		/// </summary>
		/// <param name="prefab">Prefab.</param>
		public void UseNewGizmoHandlePrefab(GameObject prefab)
        {
            // A null prefab is logged and leaves the current template and gizmos unchanged.
            if (prefab == null)
            {
                LogHelper.Log("Gizmo handle prefab is null.", LogHelper.LogType.Error);
                return;
            }
            // Adds MonGizmoScript to the passed object itself, so every clone carries the script
            // the rest of this class looks up.
            if (prefab.GetComponent<MonGizmoScript>() == null)
            {
                prefab.AddComponent<MonGizmoScript>();
            }
            AppUtility.SetLayer(prefab, TagLayerManager.Instance.GizmoLayerIdx, true);
            // Reading the getter here loads the default template when none is cached yet. Only a
            // template whose name contains "(Clone)", the suffix Unity gives instantiated copies,
            // is destroyed; loaded assets are left alone.
            if (GetPrefabGizmo != null)
            {
                if (GetPrefabGizmo.name.Contains("(Clone)"))
                    GameObject.Destroy(GetPrefabGizmo);
            }
            GetPrefabGizmo = prefab;
            var canvas = GetPrefabGizmo.GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = GetPrefabGizmo.AddComponent<Canvas>();
                // A scaler and raycaster are added only when the Canvas itself was missing.
                if (GetPrefabGizmo.GetComponent<CanvasScaler>() == null) GetPrefabGizmo.AddComponent<CanvasScaler>();
                if (GetPrefabGizmo.GetComponent<GraphicRaycaster>() == null) GetPrefabGizmo.AddComponent<GraphicRaycaster>();
            }
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = _gizmo2DCamera;
            // The template stays inactive; GetGizmo2DFromPool activates each clone.
            GetPrefabGizmo.SetActive(false);

            // Existing instances were cloned from the old template, so all of them are destroyed.
            // Attach2Target then gets a copy of the control list, because its ClearGizmos call
            // empties _gizmo2DControlObjs.
            DestroyAllGizmo2D();
            Attach2Target(new List<GameObject>(_gizmo2DControlObjs), false);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 恢复使用原来的gizmo预制体.
        /// </summary>
        public void UseDefaultGizmoHandlePrefab()
        {
            // Loads the default template again through ResourceLoader and applies it through the
            // same path as any custom prefab.
            UseNewGizmoHandlePrefab(ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_GizmoHandles));
        }
        #endregion

        #region Scaleball

        /// <summary>
        /// 调整句柄与选中物体之间的位置关系
        /// </summary>
        /// <param name="obj"> 选中的物体.</param>
        public void AdjustHandler(GameObject obj)
        {
            // Wraps the object in a fresh list for the list overload.
            var objectList = new List<GameObject>();
            objectList.Add(obj);
            AdjustHandler(objectList);
        }
        /// <summary>
        /// Adjusts the handler.
        /// </summary>
        /// <param name="controlObjs">Objects.</param>
        public void AdjustHandler(List<GameObject> controlObjs)
        {
            // With no gizmo entries there is nothing to reposition, so the call is ignored.
            if (_gizmo2DObjList == null || _gizmo2DObjList.Count == 0)
                return;
            RefreshGizmo(controlObjs);
        }

        /// <summary>
        /// Adjusts the scale handler position.
        /// </summary>
        /// <param name="boundsInfo">Bounds of the controlled objects.</param>
        /// <param name="gizmoScript">Gizmo script.</param>
        private void AdjustScaleHandlerPos(GizmoControlBounds boundsInfo, MonGizmoScript gizmoScript)
        {
            // Needs at least eight scale balls and leaves them untouched otherwise. Indices map to
            // bounds points in this fixed, non-clockwise order, and balls beyond index 7 are not
            // moved, so the prefab's ball order must match.
            var gizmoComp = gizmoScript.GizmoComponent;
            var scaleball = gizmoComp.TwoDScaleballSet;
            if (scaleball == null || scaleball.Count < 8)
                return;
            (scaleball[0].transform as RectTransform).anchoredPosition = boundsInfo.upperLeft;
            (scaleball[1].transform as RectTransform).anchoredPosition = boundsInfo.upperCenter;
            (scaleball[2].transform as RectTransform).anchoredPosition = boundsInfo.upperRight;
            (scaleball[3].transform as RectTransform).anchoredPosition = boundsInfo.lowerCenter;
            (scaleball[4].transform as RectTransform).anchoredPosition = boundsInfo.lowerLeft;
            (scaleball[5].transform as RectTransform).anchoredPosition = boundsInfo.middleLeft;
            (scaleball[6].transform as RectTransform).anchoredPosition = boundsInfo.lowerRight;
            (scaleball[7].transform as RectTransform).anchoredPosition = boundsInfo.middleRight;
        }
        /// <summary>
        /// While enabled, shortcut buttons are hidden in MoveStep mode or when the bounds are
        /// small. For example, 50 by 80 hides them, and 70 by 80 shows them because neither size
        /// rule holds. Visibility is changed only when shortcuts are supported; the handle position
        /// is always updated.
        /// </summary>
        private void Adjust2DHandle(GizmoControlBounds boundsInfo, MonGizmoScript gizmoScript)
        {
            if (Benable)
            {
                bool isMoveStep = _gizmoKind == GizmoKind.MoveStep;
                if (boundsInfo.width < 60 && boundsInfo.height < 90)
                {
                    isMoveStep = true;
                }
                else if (boundsInfo.height < 60 && boundsInfo.width < 90)
                {
                    isMoveStep = true;
                }

                if (ShortcutUtility.Config.isSupportShortcut)
                {
                    SetShortcutEnable(gizmoScript.GizmoComponent, !isMoveStep && !onlyShowFrame);
                }
            }

            gizmoScript.UpdateHandlePositoin(boundsInfo);
        }

        /// <summary>
        /// Only acts when checkPosition lies within checkWidth of the line through the two points,
        /// or isInLine is set. It then tries the gizmo camera's up, down, left and right directions
        /// in that order and returns the first accepted one. It returns false, with direction zero,
        /// if none is accepted.
        /// </summary>
        bool AutoAdjustHandlePosition(Vector2 checkPosition, Vector2 linePoint1, Vector2 linePoint2, float checkWidth, Vector2[] screenRectangle, Vector3 checkBallPosition, float positionOffset, float checkScale, bool isInLine, out Vector3 direction)
        {
            direction = Vector3.zero;
            if (MathfHelper.DisPoint2Line(checkPosition, linePoint1, linePoint2) < checkWidth || isInLine)
            {
                var ballPos = checkBallPosition + _gizmo2DCamera.transform.up * checkScale;
                Vector2 ballScreenPos = checkBallPosition + _gizmo2DCamera.transform.up * positionOffset;
                float dis;
                bool flage = MathfHelper.DisPoint2LineSegment(_gizmo2DCamera.WorldToScreenPoint(ballScreenPos), linePoint1, linePoint2, out dis);

                // A direction is accepted only when the segment test succeeds, the ball's screen
                // point is outside screenRectangle, and the offset point is at least checkWidth
                // from the segment.
                if (!(flage && !MathfHelper.PointInPolygon(screenRectangle, _gizmo2DCamera.WorldToScreenPoint(ballPos))) || (flage && dis < checkWidth))
                {
                    ballPos = checkBallPosition - _gizmo2DCamera.transform.up * checkScale;
                    ballScreenPos = checkBallPosition - _gizmo2DCamera.transform.up * positionOffset;
                    flage = MathfHelper.DisPoint2LineSegment(_gizmo2DCamera.WorldToScreenPoint(ballScreenPos), linePoint1, linePoint2, out dis);
                    if (!(flage && !MathfHelper.PointInPolygon(screenRectangle, _gizmo2DCamera.WorldToScreenPoint(ballPos))) || (flage && dis < checkWidth))
                    {
                        ballPos = checkBallPosition - _gizmo2DCamera.transform.right * checkScale;
                        ballScreenPos = checkBallPosition - _gizmo2DCamera.transform.right * positionOffset;
                        flage = MathfHelper.DisPoint2LineSegment(_gizmo2DCamera.WorldToScreenPoint(ballScreenPos), linePoint1, linePoint2, out dis);
                        if (!(flage && !MathfHelper.PointInPolygon(screenRectangle, _gizmo2DCamera.WorldToScreenPoint(ballPos))) || (flage && dis < checkWidth))
                        {
                            ballPos = checkBallPosition + _gizmo2DCamera.transform.right * checkScale;
                            ballScreenPos = checkBallPosition + _gizmo2DCamera.transform.right * positionOffset;
                            flage = MathfHelper.DisPoint2LineSegment(_gizmo2DCamera.WorldToScreenPoint(ballScreenPos), linePoint1, linePoint2, out dis);
                            if (!(flage && !MathfHelper.PointInPolygon(screenRectangle, _gizmo2DCamera.WorldToScreenPoint(ballPos))) || (flage && dis < checkWidth))
                            {
                                return false;
                            }
                            else
                            {
                                direction = _gizmo2DCamera.transform.right;
                            }
                        }
                        else
                        {
                            direction = -_gizmo2DCamera.transform.right;
                        }

                    }
                    else
                    {
                        direction = -_gizmo2DCamera.transform.up;
                    }

                }
                else
                {
                    direction = _gizmo2DCamera.transform.up;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the scall ball position by index.
        /// </summary>
        /// <returns>The scall ball position by index.</returns>
        /// <param name="index">Index.</param>
        public Vector3 GetScallBallPosByIndex(int index, MonGizmoScript gizmoScript)
        {
            // Returns the world position of a scale ball, or Vector3.zero when the script is null
            // or index is at or beyond the ball count.
            Vector3 pos = Vector3.zero;
            if (gizmoScript == null)
                return pos;
            var gizmoComp = gizmoScript.GizmoComponent;
            if (index >= gizmoComp.TwoDScaleballSet.Count)
                return pos;
            pos = gizmoComp.TwoDScaleballSet[index].transform.position;
            return pos;
        }
        #endregion

        /// <summary>
        /// Reuses the first pooled entry, or creates one when the pool is empty. It instantiates a
        /// new instance when a pooled one was destroyed, parents instances under this manager
        /// without keeping world position, and returns them active. The controlObj stays null until
        /// Attach2Target binds it.
        /// </summary>
        private Gizmo2DControlInfo GetGizmo2DFromPool()
        {
            Gizmo2DControlInfo gizmo2DControlInfo;
            if (_gizmo2DObjPools.Count == 0)
            {
                gizmo2DControlInfo = new Gizmo2DControlInfo();
                gizmo2DControlInfo.gizmoObj = GameObject.Instantiate(GetPrefabGizmo) as GameObject;
                gizmo2DControlInfo.gizmoObj.transform.SetParent(transform, false);

            }
            else
            {
                gizmo2DControlInfo = _gizmo2DObjPools[0];
                // Unity's equality check also treats destroyed objects as null, so entries emptied
                // by DestroyAllGizmo2D are refilled here.
                if (gizmo2DControlInfo.gizmoObj == null)
                {
                    gizmo2DControlInfo.gizmoObj = GameObject.Instantiate(GetPrefabGizmo) as GameObject;
                    gizmo2DControlInfo.gizmoObj.transform.SetParent(transform, false);
                }

                _gizmo2DObjPools.RemoveAt(0);
            }
            if (gizmo2DControlInfo.gizmoObj.activeSelf == false)
            {
                gizmo2DControlInfo.gizmoObj.SetActive(true);
            }
            return gizmo2DControlInfo;
        }

        /// <summary>
        /// Unbinds and deactivates the entry, removes it from the active list and pools it. The
        /// Contains check keeps a repeated call from adding it twice, and a null entry is ignored.
        /// </summary>
        private void AddGizmo2DToPool(Gizmo2DControlInfo gizmoInfo)
        {
            if (gizmoInfo == null)
                return;

            gizmoInfo.controlObj = null;
            if (gizmoInfo.gizmoObj != null)
                gizmoInfo.gizmoObj.SetActive(false);

            if (_gizmo2DObjList.Contains(gizmoInfo))
            {
                _gizmo2DObjList.Remove(gizmoInfo);
            }
            if (!_gizmo2DObjPools.Contains(gizmoInfo))
                _gizmo2DObjPools.Add(gizmoInfo);
        }

        /// <summary>
        /// Destroys every active and pooled instance and drops all entries, so the next
        /// GetGizmo2DFromPool clones the current template.
        /// </summary>
        private void DestroyAllGizmo2D()
        {
            for (int i = 0; i < _gizmo2DObjList.Count; i++)
            {
                if (_gizmo2DObjList[i].gizmoObj != null)
                    GameObject.Destroy(_gizmo2DObjList[i].gizmoObj);
            }
            _gizmo2DObjList.Clear();
            for (int i = 0; i < _gizmo2DObjPools.Count; i++)
            {
                if (_gizmo2DObjPools[i].gizmoObj != null)
                    GameObject.Destroy(_gizmo2DObjPools[i].gizmoObj);
            }
            _gizmo2DObjPools.Clear();
        }

        /// <summary>
        /// When range limiting is on, the left step button is disabled at or below the min ratio of
        /// screen height and the right one at or above the max ratio. For example, with 1080 pixels
        /// and min 0.1, a height of 100 disables left. Gizmos that are not interactable keep their
        /// current state.
        /// </summary>
        private void CheckShortcutMoveStepInteractable(GizmoControlBounds boundsInfo)
        {
            if (ShortcutUtility.Config.limitMoveStepRange)
            {
                bool stepLeft = true;
                bool stepRight = true;
                if (boundsInfo.height <= Screen.height * ShortcutUtility.Config.minMoveStepRangeRatio)
                {
                    stepLeft = false;
                }
                if (boundsInfo.height >= Screen.height * ShortcutUtility.Config.maxMoveStepRangeRatio)
                {
                    stepRight = false;
                }

                if (have2DObjOutSceneView)
                {
                    for (int i = 0; i < _gizmo2DObjList.Count; i++)
                    {
                        for (int j = 0; j < _gizmo2DControlObjs.Count; j++)
                        {
                            if (_gizmo2DObjList[i].controlObj == _gizmo2DControlObjs[j])
                            {
                                var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
                                if (monGizmoScript != null && monGizmoScript.Interactable)
                                {
                                    monGizmoScript.IntertactableGizmo(GizmoKind.MoveStepLeft, stepLeft);
                                    monGizmoScript.IntertactableGizmo(GizmoKind.MoveStepRight, stepRight);
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < _gizmo2DObjList.Count; i++)
                    {
                        var monGizmoScript = _gizmo2DObjList[i].gizmoObj.GetComponent<MonGizmoScript>();
                        if (monGizmoScript != null && monGizmoScript.Interactable)
                        {
                            monGizmoScript.IntertactableGizmo(GizmoKind.MoveStepLeft, stepLeft);
                            monGizmoScript.IntertactableGizmo(GizmoKind.MoveStepRight, stepRight);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-gizmo version of the check above with the same thresholds. It is a no-op when
        /// limiting is off or gizmoScript is null, and both branches update the gizmo identically.
        /// </summary>
        private void CheckShortcutMoveStepInteractable(GizmoControlBounds boundsInfo, MonGizmoScript gizmoScript)
        {
            if (ShortcutUtility.Config.limitMoveStepRange && gizmoScript != null)
            {
                bool stepLeft = true;
                bool stepRight = true;
                if (boundsInfo.height <= Screen.height * ShortcutUtility.Config.minMoveStepRangeRatio)
                {
                    stepLeft = false;
                }
                if (boundsInfo.height >= Screen.height * ShortcutUtility.Config.maxMoveStepRangeRatio)
                {
                    stepRight = false;
                }

                if (have2DObjOutSceneView)
                {
                    if (gizmoScript.Interactable)
                    {
                        gizmoScript.IntertactableGizmo(GizmoKind.MoveStepLeft, stepLeft);
                        gizmoScript.IntertactableGizmo(GizmoKind.MoveStepRight, stepRight);
                    }
                }
                else
                {
                    if (gizmoScript.Interactable)
                    {
                        gizmoScript.IntertactableGizmo(GizmoKind.MoveStepLeft, stepLeft);
                        gizmoScript.IntertactableGizmo(GizmoKind.MoveStepRight, stepRight);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides all eight shortcut buttons together by scale.
        /// </summary>
        private void SetShortcutEnable(GizmoComp gizmoCpm, bool enable)
        {
            SetLocalScale(gizmoCpm.RotateByXAxisUp, enable ? Vector3.one : Vector3.zero);
            SetLocalScale(gizmoCpm.RotateByXAxisDown, enable ? Vector3.one : Vector3.zero);

            SetLocalScale(gizmoCpm.RotateByYAxisUp, enable ? Vector3.one : Vector3.zero);
            SetLocalScale(gizmoCpm.RotateByYAxisDown, enable ? Vector3.one : Vector3.zero);

            SetLocalScale(gizmoCpm.RotateByZAxisLeft, enable ? Vector3.one : Vector3.zero);
            SetLocalScale(gizmoCpm.RotateByZAxisRight, enable ? Vector3.one : Vector3.zero);

            SetLocalScale(gizmoCpm.MoveStepLeft, enable ? Vector3.one : Vector3.zero);
            SetLocalScale(gizmoCpm.MoveStepRight, enable ? Vector3.one : Vector3.zero);
        }

        /// <summary>
        /// Skips handles the prefab does not provide.
        /// </summary>
        private void SetLocalScale(Transform tran, Vector3 localScale)
        {
            if (tran != null)
                tran.localScale = localScale;
        }

        /// <summary>
        /// It is used to get gizmo list
        /// </summary>
        /// <returns></returns>
        public List<GameObject> GetGizmo2DObjList()
        {
            // Builds a new list on each call, so callers can change it without affecting the
            // active entries.
            List<GameObject> result = new List<GameObject>();
            for (int i = 0; i < _gizmo2DObjList.Count; i++)
            {
                result.Add(_gizmo2DObjList[i].gizmoObj);
            }
            return result;
        }
    }
}
