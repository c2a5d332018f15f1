/*
 * Drives a screen-space 2D gizmo made of a selection frame, rotate and move-step handles, link
 * lines and eight-slot scale balls, and keeps it in step with the object in ControlObject.
 * OnEnable finds the child RectTransforms by name, stores them in the GizmoComp in GizmoComponent
 * and in private fields, and then registers with OperationManager. OnDisable unregisters. Callers
 * then feed edge midpoints into UpdateGizmoFrameLine and UpdateHandlePositoin to lay the parts
 * out. The interactability methods pass their settings on to each child GizmoEventHandler. The
 * geometry queries read positions from the scale-ball list.
 */
using UnityEngine;
using System.Collections.Generic;
namespace BasicOperation
{
    public class MonGizmoScript : MonoBehaviour
    {
        /// <summary>
        /// The scene object this gizmo operates on. UpdateGizmoFrameLine reads the rotation of its
        /// root item, and the two type queries ask its MouseEventHandler.
        /// </summary>
        GameObject _controlObject;
        public GameObject ControlObject
        {
            set{ _controlObject = value;}
            get{ return _controlObject ;}
        }

        /// <summary>
        /// Only stored and returned by this class; no method here reads it.
        /// </summary>
        GameObject _selectedGizmo;
        public GameObject SelectedGizmo
        {
            set{ _selectedGizmo = value;}
            get{ return _selectedGizmo ;}
        }

        /// <summary>
        /// Holds the handle references and the scale-ball list that OnEnable fills. Every layout
        /// and query method reads its handles through this value.
        /// </summary>
        GizmoComp _gizmoComponent;
        public GizmoComp GizmoComponent
        {
            set{ _gizmoComponent = value;}
            get{ return _gizmoComponent ;}
        }

        /// <summary>
        /// Written only by InteractableGizmo(bool). The per-kind and play-status variants change
        /// the child handlers without touching it, so Interactable reports the last blanket
        /// setting.
        /// </summary>
        private bool _interactable = true ;
        public bool Interactable
        {
            get{ return _interactable ;}
        }

        /// <summary>
        /// When true, the frame lines take the root object's rotation, and SetGizmoFrameActive
        /// ignores requests to hide the frame. ChangeForNormal resets it to false.
        /// </summary>
        private bool _isFitBound = false ;
        /// <summary>
        /// Cached selection box style. UpdateGizmoFrameLine compares it with the live setting on
        /// each call, so a style change switches which set of frame lines is shown.
        /// </summary>
        private ObjectSelectionBoxStyle _selectionBoxStyle;

        void Start()
        {
            // Unity calls Start after the first OnEnable, so until this runs the cached style
            // holds the enum's default value.
            _selectionBoxStyle = EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle;
        }
        public bool IsFitBound
        {
            get { return _isFitBound; }
        }
        /// <summary>
        /// Shows the four handle roots again. For each scale ball it turns the Image on, hides the
        /// first child and sets a Z rotation of -90 degrees, then clears the fit-bound state. The
        /// loop indexes slots 0 to 7 directly, so TwoDScaleballSet must hold eight balls or the
        /// list indexer throws.
        /// </summary>
        public void ChangeForNormal()
        {
            _gizmoComponent.RotateByXAxis.gameObject.SetActive(true);
            _gizmoComponent.RotateByYAxis.gameObject.SetActive(true);
            _gizmoComponent.RotateByZAxis.gameObject.SetActive(true);
            _gizmoComponent.MoveStep.gameObject.SetActive(true);
            for (int i = 0; i < 8; i++)
            {
                _gizmoComponent.TwoDScaleballSet[i].GetComponent<UnityEngine.UI.Image>().enabled = true;
                _gizmoComponent.TwoDScaleballSet[i].transform.GetChild(0).gameObject.SetActive(false);
                _gizmoComponent.TwoDScaleballSet[i].transform.localRotation = Quaternion.Euler(0,0,-90);
            }
            _isFitBound = false;
        }

        /// <summary>
        /// Solid frame edges, shown when the selection style is anything other than DashLine.
        /// </summary>
        RectTransform _upperLineFrameLine;
        RectTransform _lowerLineFrameLine;
        RectTransform _leftLineFrameLine;
        RectTransform _rightLineFrameLine;

        /// <summary>
        /// Dashed frame edges, shown only for ObjectSelectionBoxStyle.DashLine. They are laid out
        /// the same way as the solid set.
        /// </summary>
        RectTransform _upperDashLineFrameLine;
        RectTransform _lowerDashLineFrameLine;
        RectTransform _leftDashLineFrameLine;
        RectTransform _rightDashLineFrameLine;

        /// <summary>
        /// Link lines that join each frame edge to its handle. UpdateHandlePositoin positions and
        /// sizes them, and they are shown in both frame styles.
        /// </summary>
        RectTransform _upLinkRT;
        RectTransform _lowerLinkRT;
        RectTransform _leftLinkRT;
        RectTransform _rightLinkRT;

        /// <summary>
        /// A hidden template found under the gizmo and handed to DrawDegree.ShowDegree. _drawDegree
        /// draws the rotation angle.
        /// </summary>
        GameObject _degreePrefab;
        DrawDegree _drawDegree;

        /// <summary>
        /// Transform.Find returns null for a missing child, and "as RectTransform" yields null for
        /// a plain Transform. Any missing part is therefore left null, and the methods below check
        /// most fields before use.
        /// </summary>
        void OnEnable()
        {
            Transform gizmoGO = this.transform;
            _gizmoComponent.RotateByXAxis = gizmoGO.Find("RotateByXAxis") as RectTransform;
            _gizmoComponent.RotateByXAxisUp = gizmoGO.Find("RotateByXAxisUp") as RectTransform;
            _gizmoComponent.RotateByXAxisDown = gizmoGO.Find("RotateByXAxisDown") as RectTransform;
            _gizmoComponent.RotateByYAxis = gizmoGO.Find("RotateByYAxis") as RectTransform;
            _gizmoComponent.RotateByYAxisUp = gizmoGO.Find("RotateByYAxisUp") as RectTransform;
            _gizmoComponent.RotateByYAxisDown = gizmoGO.Find("RotateByYAxisDown") as RectTransform;
            _gizmoComponent.RotateByZAxis = gizmoGO.Find("RotateByZAxis") as RectTransform;
            _gizmoComponent.RotateByZAxisLeft = gizmoGO.Find("RotateByZAxisLeft") as RectTransform;
            _gizmoComponent.RotateByZAxisRight = gizmoGO.Find("RotateByZAxisRight") as RectTransform;
            _gizmoComponent.MoveStep = gizmoGO.Find("MoveStep") as RectTransform;
            _gizmoComponent.MoveStepLeft = gizmoGO.Find("MoveStepLeft") as RectTransform;
            _gizmoComponent.MoveStepRight = gizmoGO.Find("MoveStepRight") as RectTransform;
            // A fresh list is built on each enable, so disabling and re-enabling does not
            // duplicate entries.
            _gizmoComponent.TwoDScaleballSet = new List<GameObject>();
            // Missing "Dragball" children are skipped rather than stored as null. If one is
            // absent, later balls shift down a slot, and list index i no longer matches the child
            // named Dragball i.
            for (int i = 0; i < 8; i++)
            {
                var twoDScaleball = gizmoGO.Find("Dragball" + i);
                if (twoDScaleball != null)
                {
                    _gizmoComponent.TwoDScaleballSet.Add(twoDScaleball.gameObject);
                }
            }
            _upperLineFrameLine = gizmoGO.Find("UpperLineFrameLine") as RectTransform;
            _lowerLineFrameLine = gizmoGO.Find("LowerLineFrameLine") as RectTransform;
            _leftLineFrameLine = gizmoGO.Find("LeftLineFrameLine") as RectTransform;
            _rightLineFrameLine = gizmoGO.Find("RightLineFrameLine") as RectTransform;

            _upperDashLineFrameLine = gizmoGO.Find("UpperDashLineFrameLine") as RectTransform;
            _lowerDashLineFrameLine = gizmoGO.Find("LowerDashLineFrameLine") as RectTransform;
            _leftDashLineFrameLine = gizmoGO.Find("LeftDashLineFrameLine") as RectTransform;
            _rightDashLineFrameLine = gizmoGO.Find("RightDashLineFrameLine") as RectTransform;


            _upLinkRT = gizmoGO.Find("UpLink") as RectTransform;
            _lowerLinkRT = gizmoGO.Find("LowerLink") as RectTransform;
            _leftLinkRT = gizmoGO.Find("LeftLink") as RectTransform;
            _rightLinkRT = gizmoGO.Find("RightLink") as RectTransform;


            // If no DegreePrefab child exists the field stays null, and ShowDegree then passes
            // null on to DrawDegree.
            _degreePrefab = gizmoGO.Find("DegreePrefab")?.gameObject;
            // The template is hidden at once so only copies made from it are ever visible.
            _degreePrefab?.SetActive(false);
           
            
            _drawDegree = gizmoGO.Find("ZRotateDegree")?.GetComponent<DrawDegree>();
          

            // Registration comes after all lookups, so the manager only sees a gizmo whose
            // references are already resolved. OnDisable undoes it.
            OperationManager.Instance.Register2DMonGizmo(this);
        }

        void OnDisable()
        {
            OperationManager.Instance.Unregister2DMonGizmo(this);
        }

        /// <summary>
        /// Lets each child GizmoEventHandler run its own DeleteGizmo before the whole gizmo is
        /// destroyed. GetComponentsInChildren with no argument skips inactive children, so handlers
        /// on hidden parts are not called. Destroy takes effect at the end of the frame, when
        /// OnDisable unregisters the gizmo.
        /// </summary>
        public void DeleteGizmo()
        {
            GizmoEventHandler[] gizmoEventHandler = this.gameObject.GetComponentsInChildren<GizmoEventHandler>();
            if (gizmoEventHandler != null)
            {
                for (int i = 0; i < gizmoEventHandler.Length; i++)
                {
                    gizmoEventHandler[i].DeleteGizmo();
                }
            }
            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// 设置交互性
        /// </summary>
        public void InteractableGizmo(bool interactable)
        {
            // Records the blanket setting first, then applies the same value to every active child
            // handler.
            _interactable = interactable;


            GizmoEventHandler[] gizmoEventHandler = this.gameObject.GetComponentsInChildren<GizmoEventHandler>();
            for (int i = 0; i < gizmoEventHandler.Length; i++)
            {
                gizmoEventHandler[i].InteractableGizmo(interactable);
            }
        }

        /// <summary>
        /// Works out each child's GizmoKind from its GameObject name through EventHelper. Only
        /// handlers whose kind equals gizmoKind are changed; the others and the _interactable flag
        /// stay as they were.
        /// </summary>
        public void IntertactableGizmo(GizmoKind gizmoKind, bool interactable)
        {
            GizmoEventHandler[] gizmoEventHandler = this.gameObject.GetComponentsInChildren<GizmoEventHandler>();
            for (int i = 0; i < gizmoEventHandler.Length; i++)
            {
                GizmoKind  type = EventHelper.GetGizmoKindByName(gizmoEventHandler[i].name);
                if (gizmoKind==type)
                    gizmoEventHandler[i].InteractableGizmo(interactable);

            }
        }

        /// <summary>
        /// In play mode only scale balls and children of kind None can be enabled. With
        /// interactable true, a Scaleball handler gets true and a rotate handler gets false. With
        /// interactable false, every active child handler is disabled.
        /// </summary>
        public void InteractableGizmoOnPlayStatus(bool interactable)
        {
            GizmoEventHandler[] gizmoEventHandler = this.gameObject.GetComponentsInChildren<GizmoEventHandler>();
            for (int i = 0; i < gizmoEventHandler.Length; i++)
            {
                GizmoKind type = EventHelper.GetGizmoKindByName(gizmoEventHandler[i].name);
                if (interactable &&(type == GizmoKind.Scaleball||type==GizmoKind.None))
                {
                    gizmoEventHandler[i].InteractableGizmo(true);
                }
                else
                {
                    gizmoEventHandler[i].InteractableGizmo(false);
                }   
            }
        }

        /// <summary>
        /// Projects balls 0 and 6 through GizmoCam and takes the absolute screen difference on each
        /// axis. For example, balls at screen (100,300) and (260,180) give a size of (160,120). It
        /// returns zero when the list is null, and it needs at least seven entries.
        /// </summary>
        public Vector2 GetGizmoPixelSize()
        {
            Vector2 size = Vector2.zero;
            if (_gizmoComponent.TwoDScaleballSet == null)
                return size;

            List<GameObject> scaleBallSet = _gizmoComponent.TwoDScaleballSet;
            var point1 = scaleBallSet[0].transform.position;
            var point3 = scaleBallSet[6].transform.position;
            var screen1 = (Vector2)CameraManager.Instance.GizmoCam.WorldToScreenPoint(point1);
            var screen3 = (Vector2)CameraManager.Instance.GizmoCam.WorldToScreenPoint(point3);
            size.x = Mathf.Abs(screen1.x - screen3.x);
            size.y = Mathf.Abs(screen1.y - screen3.y);
            return size;
        }

        /// <summary>
        /// Builds on-screen axis directions from balls 1, 3, 5 and 7 projected through the given
        /// camera. WorldToScreenPoint returns a Vector3, and assigning it to the Vector2 refs drops
        /// z. If the list is null, the method returns before zeroing, so the caller's xAxis and
        /// yAxis keep their incoming values.
        /// </summary>
        public void GetXYRotAxis(GameObject obj, Camera cam,bool bfacedWithCam, ref Vector2 xAxis, ref Vector2 yAxis)
        {
            if (_gizmoComponent.TwoDScaleballSet == null)
                return;
            xAxis = Vector3.zero;
            yAxis = Vector3.zero;
            List<GameObject> scaleBallSet = _gizmoComponent.TwoDScaleballSet;
            var up = cam.WorldToScreenPoint(scaleBallSet[1].transform.position);
            var down = cam.WorldToScreenPoint(scaleBallSet[3].transform.position);
            var left = cam.WorldToScreenPoint(scaleBallSet[5].transform.position);
            var right = cam.WorldToScreenPoint(scaleBallSet[7].transform.position);
            // Suppose up=(200,300), down=(200,100), left=(100,200) and right=(300,200). Facing the
            // camera gives yAxis=(0,200) and xAxis=(-200,0). Not facing gives yAxis=(0,-200) and
            // xAxis=(200,0).
            if (bfacedWithCam)
            {
                yAxis = up - down;
                xAxis = left - right;
            }
            else
            {
                yAxis = down - up;
                xAxis = right - left;
            }
            // A mirrored object flips its axis too. The test is exact, so a scale of -0.5 or
            // -1.0001 leaves the axis unflipped.
            if (obj.transform.localScale.x == -1)
                xAxis = -xAxis;
            if (obj.transform.localScale.y == -1)
                yAxis = -yAxis;


        }

        /// <summary>
        /// 鼠标到gizmo边缘的距离
        /// </summary>
        public float GetDisFromTwoScaleball(int index0, int index1, Vector2 screenPos)
        {
            // Measures from screenPos to the segment between two balls, using the x and y of their
            // transform.position directly with no camera projection. MathfHelper writes the
            // distance through the out parameter. The method returns 0 when the list is null.
            float minDis = 0;
            if (_gizmoComponent.TwoDScaleballSet == null)
                return minDis;

            Vector2 p1 = _gizmoComponent.TwoDScaleballSet[index0].transform.position;
            Vector2 p2 = _gizmoComponent.TwoDScaleballSet[index1].transform.position;
            MathfHelper.DisPoint2LineSegment(screenPos, p1, p2, out minDis);
            return minDis;
        }

        public void UpdateGizmoFrameLine(Vector2 upperCenter, Vector2 lowerCenter, Vector2 middleLeft, Vector2 middleRight)
        {
            // Snaps the midpoints to whole pixels before sizes are taken, so the edges line up on
            // pixel boundaries. For example, upper (200,300.4) becomes (200,300) and lower
            // (200,99.6) becomes (200,100).
            upperCenter = RoundToInt(upperCenter);
            lowerCenter = RoundToInt(lowerCenter);
            middleLeft = RoundToInt(middleLeft);
            middleRight = RoundToInt(middleRight);

            // Continuing that example with middleLeft (120,200) and middleRight (280,200):
            // horiSize is 160 and vertiSize is 200.
            float horiSize = Vector2.Distance(middleRight, middleLeft);
            float vertiSize = Vector2.Distance(upperCenter, lowerCenter);
            // With no root item the method returns before any change, including the style check,
            // so the frame keeps its last layout.
            GameObject root = TransformHelper.GetRootItem(_controlObject);
            if (root == null)
            {
                return;
            }
            Transform target = root.transform;

            // A style switch made in the selection settings is picked up here. The cache is
            // updated and SetGizmoFrameActive(true) shows the matching set of lines and hides the
            // other.
            if(_selectionBoxStyle != EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle)
            {
                _selectionBoxStyle = EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle;
                SetGizmoFrameActive(true);
            }

            // Read on every call, so a colour change in the selection settings reaches the frame
            // and link lines on the next update.
            Color oriLineColor = EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor;
            if (_selectionBoxStyle == ObjectSelectionBoxStyle.DashLine)
            {
                if (_upperDashLineFrameLine != null) _upperDashLineFrameLine.anchoredPosition = upperCenter;
                if (_lowerDashLineFrameLine != null) _lowerDashLineFrameLine.anchoredPosition = lowerCenter;
                if (_leftDashLineFrameLine != null) _leftDashLineFrameLine.anchoredPosition = middleLeft;
                if (_rightDashLineFrameLine != null) _rightDashLineFrameLine.anchoredPosition = middleRight;

                _upperDashLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, horiSize);
                _lowerDashLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, horiSize);
                // The side edges are sized along their own horizontal axis with the vertical
                // length. They are turned 90 degrees below so that they stand upright.
                _leftDashLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, vertiSize);
                _rightDashLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, vertiSize);

                // Every edge gets the same thickness along its own vertical axis, whichever
                // direction it faces.
                _upperDashLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EasyGizmoManager.GIZMO_FRAME_WIDTH);
                _lowerDashLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EasyGizmoManager.GIZMO_FRAME_WIDTH);
                _leftDashLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EasyGizmoManager.GIZMO_FRAME_WIDTH);
                _rightDashLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EasyGizmoManager.GIZMO_FRAME_WIDTH);

                // When fitted to the bounds, the edges take the root's local rotation. The sides
                // add the same 90-degree turn on top so they stay at right angles to the top and
                // bottom.
                if (_isFitBound )
                {
                    if (_upperDashLineFrameLine != null) _upperDashLineFrameLine.transform.localRotation = target.localRotation;
                    if (_lowerDashLineFrameLine != null) _lowerDashLineFrameLine.transform.localRotation = target.localRotation;
                    if (_leftDashLineFrameLine != null) _leftDashLineFrameLine.transform.localRotation = target.localRotation * Quaternion.Euler(0, 0, 90);
                    if (_rightDashLineFrameLine != null) _rightDashLineFrameLine.transform.localRotation = target.localRotation * Quaternion.Euler(0, 0, 90);
                }
                else
                {
                    if (_upperDashLineFrameLine != null) _upperDashLineFrameLine.transform.localRotation = Quaternion.identity;
                    if (_lowerDashLineFrameLine != null) _lowerDashLineFrameLine.transform.localRotation = Quaternion.identity;
                    if (_leftDashLineFrameLine != null) _leftDashLineFrameLine.transform.localRotation = Quaternion.Euler(0, 0, 90);
                    if (_rightDashLineFrameLine != null) _rightDashLineFrameLine.transform.localRotation = Quaternion.Euler(0, 0, 90);
                }

                SetColor(_upperDashLineFrameLine, oriLineColor);
                SetColor(_lowerDashLineFrameLine, oriLineColor);
                SetColor(_leftDashLineFrameLine, oriLineColor);
                SetColor(_rightDashLineFrameLine, oriLineColor);
            }
            else
            {
                // The solid set is laid out step for step like the dashed branch above.
                if (_upperLineFrameLine != null)_upperLineFrameLine.anchoredPosition = upperCenter;
                if (_lowerLineFrameLine != null)_lowerLineFrameLine.anchoredPosition = lowerCenter;
                if (_leftLineFrameLine != null)_leftLineFrameLine.anchoredPosition = middleLeft;
                if (_rightLineFrameLine != null)_rightLineFrameLine.anchoredPosition = middleRight;

                _upperLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, horiSize);
                _lowerLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, horiSize);
                _leftLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, vertiSize);
                _rightLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, vertiSize);

                _upperLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EasyGizmoManager.GIZMO_FRAME_WIDTH);
                _lowerLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EasyGizmoManager.GIZMO_FRAME_WIDTH);
                _leftLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EasyGizmoManager.GIZMO_FRAME_WIDTH);
                _rightLineFrameLine?.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EasyGizmoManager.GIZMO_FRAME_WIDTH);

                if (_isFitBound )
                {
                    if (_upperLineFrameLine != null) _upperLineFrameLine.transform.localRotation = target.localRotation;
                    if (_lowerLineFrameLine != null) _lowerLineFrameLine.transform.localRotation = target.localRotation;
                    if (_leftLineFrameLine != null) _leftLineFrameLine.transform.localRotation = target.localRotation * Quaternion.Euler(0, 0, 90);
                    if (_rightLineFrameLine != null) _rightLineFrameLine.transform.localRotation = target.localRotation * Quaternion.Euler(0, 0, 90);
                }
                else
                {
                    if (_upperLineFrameLine != null) _upperLineFrameLine.transform.localRotation = Quaternion.identity;
                    if (_lowerLineFrameLine != null) _lowerLineFrameLine.transform.localRotation = Quaternion.identity;
                    if (_leftLineFrameLine != null) _leftLineFrameLine.transform.localRotation = Quaternion.Euler(0, 0, 90);
                    if (_rightLineFrameLine != null) _rightLineFrameLine.transform.localRotation = Quaternion.Euler(0, 0, 90);
                }

                SetColor(_upperLineFrameLine, oriLineColor);
                SetColor(_lowerLineFrameLine, oriLineColor);
                SetColor(_leftLineFrameLine, oriLineColor);
                SetColor(_rightLineFrameLine, oriLineColor);

            }
            // The link lines take the same colour in either style.
            SetColor(_upLinkRT, oriLineColor);
            SetColor(_lowerLinkRT, oriLineColor);
            SetColor(_leftLinkRT, oriLineColor);
            SetColor(_rightLinkRT, oriLineColor);
        }

        /// <summary>
        /// While the gizmo is fitted to the bounds, hide requests return early and the frame stays
        /// visible. Otherwise exactly one edge set is shown, chosen by the cached style, and the
        /// link lines follow active whatever the style.
        /// </summary>
        public void SetGizmoFrameActive(bool active)
        {
            if (_isFitBound && !active)
                return;

            bool isActiveNormalFrame = active && _selectionBoxStyle != ObjectSelectionBoxStyle.DashLine;
            bool isActiveDashFrame = active && _selectionBoxStyle == ObjectSelectionBoxStyle.DashLine;

            _upperLineFrameLine?.gameObject.SetActive(isActiveNormalFrame);
            _lowerLineFrameLine?.gameObject.SetActive(isActiveNormalFrame);
            _leftLineFrameLine?.gameObject.SetActive(isActiveNormalFrame);
            _rightLineFrameLine?.gameObject.SetActive(isActiveNormalFrame);

            _upperDashLineFrameLine?.gameObject.SetActive(isActiveDashFrame);
            _lowerDashLineFrameLine?.gameObject.SetActive(isActiveDashFrame);
            _leftDashLineFrameLine?.gameObject.SetActive(isActiveDashFrame);
            _rightDashLineFrameLine?.gameObject.SetActive(isActiveDashFrame);

            _upLinkRT?.gameObject.SetActive(active);
            _lowerLinkRT?.gameObject.SetActive(active);
            _leftLinkRT?.gameObject.SetActive(active);
            _rightLinkRT?.gameObject.SetActive(active);
        }

        /// <summary>
        /// Hides or shows the link lines by scaling them to zero or one instead of deactivating
        /// them. This stays separate from the active state that SetGizmoFrameActive controls, so a
        /// zero-scaled link stays invisible even while active.
        /// </summary>
        public void EnableLinkLine(bool enable)
        {
            Vector3 scale;
            if (enable)
                scale = Vector3.one;
            else
                scale = Vector3.zero;

            if (_upLinkRT != null)
            {
                _upLinkRT.localScale = scale;
            }

            if (_lowerLinkRT != null)
            {
                _lowerLinkRT.localScale = scale;
            }

            if (_leftLinkRT != null)
            {
                _leftLinkRT.localScale = scale;
            }

            if (_rightLinkRT != null)
            {
                _rightLinkRT.localScale = scale;
            }
        }

        /// <summary>
        /// Skips a null RectTransform or one without an Image, so missing frame parts are passed
        /// over quietly.
        /// </summary>
        void SetColor(RectTransform rt, Color color)
        {
            if (rt != null)
            {
                UnityEngine.UI.Image img = rt.GetComponent<UnityEngine.UI.Image>();
                if (img != null)
                {
                    img.color = color;
                }
            }
        }

        #region degree image

        /// <summary>
        /// Both calls do nothing when no ZRotateDegree child with a DrawDegree component was found.
        /// </summary>
        public void ShowDegree(Vector2 centerPosition, float radius, GizmoKind gizmoKind)
        {
            _drawDegree?.ShowDegree(centerPosition, radius, _degreePrefab, gizmoKind);
            SetDegreeActive(true);
        }

        public void UpdateDegree()
        {
            _drawDegree?.UpdateByMouse();
        }

        public void SetDegreeActive(bool active)
        {
            _drawDegree?.gameObject.SetActive(active);
        }
        #endregion

        /// <summary>
        /// Falls back to Type3D when there is no control object, or it has no MouseEventHandler.
        /// </summary>
        public OperateGizmoTypes GetOperateGizmoType()
        {
            if (ControlObject != null)
            {
                MouseEventHandler handler = ControlObject.GetComponent<MouseEventHandler>();
                if (handler != null)
                {
                   return handler.GetOperateGizmoType();
                }

            }
            return OperateGizmoTypes.Type3D;
        }

        /// <summary>
        /// Falls back to Object3D in the same two cases as GetOperateGizmoType.
        /// </summary>
        public ObjectType GetObjectType()
        {
            if (ControlObject != null)
            {
                MouseEventHandler handler = ControlObject.GetComponent<MouseEventHandler>();
                if (handler != null)
                {
                    return handler.GetObjectType();
                }

            }
            return ObjectType.Object3D;
        }

        #region gizmo position     
        
        /// <summary>
        /// Places each handle group outside one edge of the frame: X-rotate at the right, Y-rotate
        /// at the left, Z-rotate at the top and MoveStep at the bottom. It also sizes the link line
        /// from that edge to the handle. When handlePositionAdapt is on and the handle would leave
        /// the screen, the group is mirrored inside the frame instead. Only the main handle is
        /// null-checked, so its sibling handles, the link line and the Circle component must exist.
        /// </summary>
        public void UpdateHandlePositoin(GizmoControlBounds boundsInfo)
        {
            GizmoComp gizmoCom = GizmoComponent;
            float minHoriOffset = EasyGizmoManager.GIZMO_HANDLE_POS_OFFSET;
            float nonOriHoriOffset = EasyGizmoManager.SAME_HANDLE_SPACING;

            if (gizmoCom.RotateByXAxis != null)
            {
                // Suppose middleRight is (500,200), the offset is 40 and the circle center x is 3.
                // The inside placement is (500-40-6, 200) = (454,200). The outside placement below
                // is (540,200).
                if (ShortcutUtility.Config.handlePositionAdapt && RotateXAxisHandleOutRightScreen(boundsInfo))
                {
                    Circle cr = gizmoCom.RotateByXAxis.GetComponent<Circle>();
                    gizmoCom.RotateByXAxis.anchoredPosition = boundsInfo.middleRight + Vector2.left * minHoriOffset - new Vector2(cr.center.x * 2, 0);
                    gizmoCom.RotateByXAxisUp.anchoredPosition = boundsInfo.middleRight + Vector2.left * minHoriOffset + new Vector2(0, nonOriHoriOffset) - new Vector2(cr.center.x * 2, 0);
                    gizmoCom.RotateByXAxisDown.anchoredPosition = boundsInfo.middleRight + Vector2.left * minHoriOffset + new Vector2(0, -nonOriHoriOffset) - new Vector2(cr.center.x * 2, 0);

                    // With radius 10 in the same example, linkSize is 40-10+3 = 33. The link then
                    // starts at x 467 and reaches the frame edge.
                    float linkSize = minHoriOffset - cr.radius + cr.center.x;
                    Vector2 linkPos = boundsInfo.middleRight - new Vector2(linkSize, 0);
                    linkPos.y = RoundToHalf(linkPos.y);
                    _rightLinkRT.anchoredPosition = linkPos;
                    _rightLinkRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, linkSize);

                }
                else
                {
                    // Outside placement puts the link at the edge midpoint itself, with the same
                    // length formula as the inside case.
                    gizmoCom.RotateByXAxis.anchoredPosition = boundsInfo.middleRight + Vector2.right * minHoriOffset;
                    gizmoCom.RotateByXAxisUp.anchoredPosition = boundsInfo.middleRight + Vector2.right * minHoriOffset + new Vector2(0, nonOriHoriOffset);
                    gizmoCom.RotateByXAxisDown.anchoredPosition = boundsInfo.middleRight + Vector2.right * minHoriOffset + new Vector2(0, -nonOriHoriOffset);


                    Circle cr = gizmoCom.RotateByXAxis.GetComponent<Circle>();
                    _rightLinkRT.anchoredPosition = new Vector2(boundsInfo.middleRight.x, RoundToHalf(boundsInfo.middleRight.y));
                    _rightLinkRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, minHoriOffset - cr.radius + cr.center.x);

                }
            }
           

            if (gizmoCom.RotateByYAxis != null)
            {
                if (ShortcutUtility.Config.handlePositionAdapt && RotateYAxisHandleOutLeftScreen(boundsInfo))
                {
                    Circle cr = gizmoCom.RotateByYAxis.GetComponent<Circle>();
                    // The left-side mirror also shifts down by the circle center's y, as the
                    // outside placement does, so both placements keep the same vertical alignment.
                    gizmoCom.RotateByYAxis.anchoredPosition = boundsInfo.middleLeft + Vector2.right * minHoriOffset - new Vector2(cr.center.x * 2, cr.center.y);
                    gizmoCom.RotateByYAxisUp.anchoredPosition = boundsInfo.middleLeft + Vector2.right * minHoriOffset + new Vector2(0, nonOriHoriOffset) - new Vector2(cr.center.x * 2, cr.center.y);
                    gizmoCom.RotateByYAxisDown.anchoredPosition = boundsInfo.middleLeft + Vector2.right * minHoriOffset + new Vector2(0, -nonOriHoriOffset) - new Vector2(cr.center.x * 2, cr.center.y);

                    // Here the center x is subtracted, not added as on the right side. With offset
                    // 40, radius 10 and center x 3, linkSize is 27.
                    float linkSize = minHoriOffset - cr.radius - cr.center.x;
                    Vector2 linkPos = boundsInfo.middleLeft + new Vector2(linkSize, 0);
                    linkPos.y = RoundToHalf(linkPos.y);
                    _leftLinkRT.anchoredPosition = linkPos;
                    _leftLinkRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, linkSize);
                }
                else
                {
                    Circle cr = gizmoCom.RotateByYAxis.GetComponent<Circle>();
                    gizmoCom.RotateByYAxis.anchoredPosition = boundsInfo.middleLeft + Vector2.left * minHoriOffset - new Vector2(0, cr.center.y);
                    gizmoCom.RotateByYAxisUp.anchoredPosition = boundsInfo.middleLeft + Vector2.left * minHoriOffset + new Vector2(0, nonOriHoriOffset) - new Vector2(0, cr.center.y);
                    gizmoCom.RotateByYAxisDown.anchoredPosition = boundsInfo.middleLeft + Vector2.left * minHoriOffset + new Vector2(0, -nonOriHoriOffset) - new Vector2(0, cr.center.y);

                  
                    _leftLinkRT.anchoredPosition = new Vector2(boundsInfo.middleLeft.x, RoundToHalf(boundsInfo.middleLeft.y));
                    _leftLinkRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, minHoriOffset - cr.radius - cr.center.x);
                }
            }
           

            if (gizmoCom.RotateByZAxis != null)
            {
                if (ShortcutUtility.Config.handlePositionAdapt && RotateZAxisHandleOutUpScreen(boundsInfo))
                {
                    Circle cr = gizmoCom.RotateByZAxis.GetComponent<Circle>();
                    // Top handles flip downward inside the frame. The Up link is sized along its
                    // vertical axis because it runs between the top edge and the handle.
                    gizmoCom.RotateByZAxis.anchoredPosition = boundsInfo.upperCenter + Vector2.down * minHoriOffset - new Vector2(0, cr.center.y * 2);
                    gizmoCom.RotateByZAxisLeft.anchoredPosition = boundsInfo.upperCenter + Vector2.down * minHoriOffset + new Vector2(-nonOriHoriOffset, 0) - new Vector2(0, cr.center.y * 2);
                    gizmoCom.RotateByZAxisRight.anchoredPosition = boundsInfo.upperCenter + Vector2.down * minHoriOffset + new Vector2(nonOriHoriOffset, 0) - new Vector2(0, cr.center.y * 2);

                    float linkSize = minHoriOffset - cr.radius + cr.center.y + 2;//加上Z轴渲染的大小

                    Vector2 linkPos = boundsInfo.upperCenter - new Vector2(0, linkSize);
                    linkPos.x = RoundToHalf(linkPos.x);
                    _upLinkRT.anchoredPosition = linkPos;
                    _upLinkRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, linkSize);

                }
                else
                {
                    // Siblings sit SAME_HANDLE_SPACING to either side horizontally, whereas the
                    // left and right groups are spaced vertically.
                    gizmoCom.RotateByZAxis.anchoredPosition = boundsInfo.upperCenter + Vector2.up * minHoriOffset;
                    gizmoCom.RotateByZAxisLeft.anchoredPosition = boundsInfo.upperCenter + Vector2.up * minHoriOffset + new Vector2(-nonOriHoriOffset, 0);
                    gizmoCom.RotateByZAxisRight.anchoredPosition = boundsInfo.upperCenter + Vector2.up * minHoriOffset + new Vector2(nonOriHoriOffset, 0);

                    Circle cr = gizmoCom.RotateByZAxis.GetComponent<Circle>();
                    _upLinkRT.anchoredPosition = new Vector2(RoundToHalf(boundsInfo.upperCenter.x),boundsInfo.upperCenter.y);
                    _upLinkRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, minHoriOffset - cr.radius + cr.center.y + 2);//加上Z轴渲染的大小
                }
            }
            

            if (gizmoCom.MoveStep != null)
            {
                if (ShortcutUtility.Config.handlePositionAdapt && MoveStepHandleOutBottomScreen(boundsInfo))
                {
                    Circle cr = gizmoCom.MoveStep.GetComponent<Circle>();
                    // Bottom handles flip upward inside the frame. The link starts linkSize above
                    // lowerCenter so that it ends on the frame edge.
                    gizmoCom.MoveStep.anchoredPosition = boundsInfo.lowerCenter + Vector2.up * minHoriOffset - new Vector2(0, cr.center.y * 2);
                    gizmoCom.MoveStepLeft.anchoredPosition = boundsInfo.lowerCenter + Vector2.up * minHoriOffset + new Vector2(-nonOriHoriOffset, 0) - new Vector2(0, cr.center.y * 2);
                    gizmoCom.MoveStepRight.anchoredPosition = boundsInfo.lowerCenter + Vector2.up * minHoriOffset + new Vector2(nonOriHoriOffset, 0) - new Vector2(0, cr.center.y * 2);


                    float linkSize = minHoriOffset - cr.radius - cr.center.y;
                    Vector2 linkPos = boundsInfo.lowerCenter + new Vector2(0, linkSize);
                    linkPos.x = RoundToHalf(linkPos.x);
                    _lowerLinkRT.anchoredPosition = linkPos;
                    _lowerLinkRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, linkSize);
                }
                else
                {
                    // Outside placement puts MoveStep below the frame, with the link starting at
                    // the bottom edge midpoint and reaching downward by the formula's length.
                    gizmoCom.MoveStep.anchoredPosition = boundsInfo.lowerCenter + Vector2.down * minHoriOffset;
                    gizmoCom.MoveStepLeft.anchoredPosition = boundsInfo.lowerCenter + Vector2.down * minHoriOffset + new Vector2(-nonOriHoriOffset, 0);
                    gizmoCom.MoveStepRight.anchoredPosition = boundsInfo.lowerCenter + Vector2.down * minHoriOffset + new Vector2(nonOriHoriOffset, 0);


                    Circle cr = gizmoCom.MoveStep.GetComponent<Circle>();
                    _lowerLinkRT.anchoredPosition = new Vector2(RoundToHalf(boundsInfo.lowerCenter.x), boundsInfo.lowerCenter.y);
                    _lowerLinkRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, minHoriOffset - cr.radius - cr.center.y);
                }
            }
            
            
        }

        /// <summary>
        /// 旋转X轴之间超出屏幕右边
        /// </summary>
        public bool RotateXAxisHandleOutRightScreen(GizmoControlBounds boundsInfo)
        {
            // Treats boundsInfo as screen pixels measured from the left, because it compares with
            // Screen.width. For example, with Screen.width 1920, middleRight.x 1890, offset 40 and
            // width 32: 1890+40+16 = 1946, which is greater than 1920, so it returns true.
            if (GizmoComponent.RotateByXAxis == null)
            {
                return false;
            }
            float width = GizmoComponent.RotateByXAxis.rect.width;
            return boundsInfo.middleRight.x + EasyGizmoManager.GIZMO_HANDLE_POS_OFFSET + width * 0.5f > Screen.width;
        }

        /// <summary>
        /// 旋转Y轴之间超出屏幕左边
        /// </summary>
        public bool RotateYAxisHandleOutLeftScreen(GizmoControlBounds boundsInfo)
        {
            // Sizes the handle by RotateByXAxis's rect width, as the other edge checks do, and
            // returns false when that handle is missing. For example, middleLeft.x 30, offset 40
            // and width 32 give 30-40-16 = -26, which is below 0, so it returns true.
            if (GizmoComponent.RotateByXAxis == null)
            {
                return false;
            }
            float width = GizmoComponent.RotateByXAxis.rect.width;
            return boundsInfo.middleLeft.x - EasyGizmoManager.GIZMO_HANDLE_POS_OFFSET - width * 0.5f < 0;
        }

        /// <summary>
        /// 旋转Z轴之间超出屏幕上面
        /// </summary>
        public bool RotateZAxisHandleOutUpScreen(GizmoControlBounds boundsInfo)
        {
            // Compares against Screen.height, treating y as growing upward from the bottom edge.
            // For example, upperCenter.y 1060, offset 40, width 32 and height 1080 give 1116,
            // which is greater than 1080, so it returns true.
            if (GizmoComponent.RotateByXAxis == null)
            {
                return false;
            }
            float width = GizmoComponent.RotateByXAxis.rect.width;
            return boundsInfo.upperCenter.y + EasyGizmoManager.GIZMO_HANDLE_POS_OFFSET + width * 0.5f > Screen.height;
        }

        /// <summary>
        /// MoveStep超出屏幕下面
        /// </summary>
        public bool MoveStepHandleOutBottomScreen(GizmoControlBounds boundsInfo)
        {
            // Returns true when the handle's lower half would fall below y 0. For example,
            // lowerCenter.y 20 gives 20-40-16 = -36, which is below 0, so the handle is flipped
            // inside.
            if (GizmoComponent.RotateByXAxis == null)
            {
                return false;
            }
            float width = GizmoComponent.RotateByXAxis.rect.width;
            return boundsInfo.lowerCenter.y - EasyGizmoManager.GIZMO_HANDLE_POS_OFFSET - width * 0.5f < 0;
        }

        /// <summary>
        /// Mathf.RoundToInt sends exact halves to the even integer, so 2.5 becomes 2 and 3.5
        /// becomes 4.
        /// </summary>
        Vector2 RoundToInt(Vector2 v)
        {
            v.x = Mathf.RoundToInt(v.x);
            v.y = Mathf.RoundToInt(v.y);
            return v;
        }

        /// <summary>
        /// Floors the value and adds 0.5, which lands on a pixel center so one-pixel link lines
        /// draw sharply. For example, 200.7 and 200.0 both give 200.5, and -0.3 gives -0.5.
        /// </summary>
        float RoundToHalf(float f)
        {
            int rounded = Mathf.FloorToInt(f);
            return rounded + 0.5f;
        }
        #endregion
    }
}
