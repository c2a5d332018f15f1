/*
 * Drives a three-axis scale gizmo for one selected transform in a Unity scene. SetSingleObjTarget
 * builds the handle set from the prefab's children, the canvas size labels and a root object that
 * holds the Vectrosity lines. Each LateUpdate then picks which box edges face the camera, applies
 * the scale delta that Update gathered, and rebuilds the bounds outline and the five dimension
 * lines from freshly measured bounds. Pressing a handle freezes the edge choice and records the
 * mouse; Update projects mouse motion onto that handle's screen direction, and LateUpdate applies
 * the result with per-axis minimums. Hover, press and release change the handle tint and which
 * size labels show, and DestoryAll tears everything down on undo, redo, destroy or loss of the
 * target.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Vectrosity;

namespace BasicOperation
{
    public class ScaleCtrl : ScaleCtrlBase
    {
        /// <summary>
        /// Root for every gizmo line. It is created per SetBoundsVectors call, kept at the target's
        /// position with zero rotation, and destroying it removes all lines parented under it.
        /// </summary>
        GameObject GameParent;
        /// <summary>
        /// Canvas container for the size labels and the plus/minus widget; InitUISize places it
        /// first among the canvas children.
        /// </summary>
        GameObject UIParent;
        /// <summary>
        /// Plus/minus widget placed at the bottom-face center in canvas space. It is shown only
        /// while the uniform handle (index 3) is pressed.
        /// </summary>
        GameObject UIAddGame;

        GameObject scaleHandlePrefab;
        /// <summary>
        /// Handle instance whose children become scalePoints. It is recreated by InitScalePoint
        /// after DestoryAll has destroyed it.
        /// </summary>
        GameObject transHandle;
        /// <summary>
        /// Scene object named "EditNPC". Targets under another parent are temporarily moved under
        /// it so that bounds points are converted in its space.
        /// </summary>
        GameObject editorNpc;

        Canvas MainCanvas = null;
        /// <summary>
        /// Gizmo camera used to map screen points into canvas space, fetched lazily on first
        /// GetUIPos call.
        /// </summary>
        Camera uCamera;

        Texture2D dottedLineTexture, lineTexture;
        Material lineMaterial;
        RectTransform uiTransform;

        Transform staBoundsObj;
        Transform fixedBoundsObj;
        Transform axisBoundsObj;
        Transform variableBoundsObj;
        Transform transTarget;
        /// <summary>
        /// Transform whose bounds are measured. SetSingleObjTarget sets it to the target, and
        /// SetModel can point it elsewhere.
        /// </summary>
        Transform m_goModel;
        VectorLine staLine;
        VectorLine vecLine;
        VectorLine axisLine;
        VectorLine variableBoundsLine;

        private static ScaleCtrl _instance;

        /// <summary>
        /// Distance from the main camera at which handles are placed, so their on-screen size does
        /// not change with zoom.
        /// </summary>
        protected float fHandleCameraDis = 1.0f;
        float paintWidth = 10.0f;

        Color lineColor = Color.white;

        /// <summary>
        /// When false, the facing-edge choice and handle directions stay frozen. This keeps a
        /// drag's axis from flipping while the camera or box changes.
        /// </summary>
        bool isCalNearPoint = true;
        /// <summary>
        /// Index of the pressed handle: 0 scales z, 1 y, 2 x, 3 all axes uniformly.
        /// </summary>
        int curPointIndex = 0;
        /// <summary>
        /// Axis whose measured bound was below minScaleLength at setup; its delta is zeroed so a
        /// flat axis is never scaled. Only the last such axis is kept.
        /// </summary>
        int axisIndex = -1;
        uint currentObjId = 0;

        /// <summary>
        /// Set by Update when a non-zero delta is ready and cleared by UpdateObjScaleValue, so each
        /// delta is applied once.
        /// </summary>
        bool isUpdateData = false;
        bool isPressScale = false;
        Color hoverColor = new Color(0.16f, 0.88f, 1f);

        /// <summary>
        /// World-space offset for dimension lines and text anchors, pushing them off the box edge.
        /// </summary>
        private float m_lineOffset = 0.25f;
        /// <summary>
        /// Minimum drawn distance from the center to each axis handle; shorter axis points are
        /// pushed out to this length.
        /// </summary>
        private float m_scaleMin = 0.305f;

        /// <summary>
        /// Five dimension lines: entries 0–3 are the four bottom-ring edges from bounds entries
        /// 4–7, and entry 4 is the height between the two face centers.
        /// </summary>
        private List<DottedLengthLine> lthSizeList = new List<DottedLengthLine>();

        /// <summary>
        /// Per-frame scale delta written by Update and added to localScale in LateUpdate.
        /// </summary>
        private Vector3 m_delta = Vector3.zero;
        private Vector3 npcPos = Vector3.zero;
        private Vector3 boundSize = Vector3.zero;

        /// <summary>
        /// Smallest bound size allowed per axis; CalMinScaleVal turns it into a localScale floor.
        /// </summary>
        Vector3 minScaleLength = new Vector3(0.01f, 0.01f, 0.01f);
        /// <summary>
        /// Per-axis localScale floor computed from the bounds at setup, applied after each delta.
        /// </summary>
        Vector3 minScaleVal = Vector3.zero;
        /// <summary>
        /// Mouse position at the last applied delta. Update measures motion from it, and
        /// UpdateObjScaleValue resets it, so each frame adds only new motion.
        /// </summary>
        Vector3 mousePos = Vector3.zero;

        //存储物体更物体的相对坐标
        private List<Vector3> relateVecs = new List<Vector3>();
        private List<Vector3> textPos = new List<Vector3>();
        /// <summary>
        /// Four anchor points rebuilt each frame: depth edge center, top-face center, right edge
        /// center and bottom-face center, in that order.
        /// </summary>
        private List<Vector3> xyzPos = new List<Vector3>();

        /// <summary>
        /// Handle children in child order; the last one receives the yellow tint in
        /// SetAllTransVisible.
        /// </summary>
        List<Transform> scalePoints = new List<Transform>();
        /// <summary>
        /// Per-handle data parallel to scalePoints: the chosen edge Index and the world ScaleDir
        /// used to read the drag.
        /// </summary>
        List<XYZScalePoint> xyzScalePoints = new List<XYZScalePoint>();

        /// <summary>
        /// Only scaTooltip changes behaviour: it draws a fixed yellow outline of the starting
        /// bounds on press. No code in this class checks scaAction.
        /// </summary>
        enum ScaleMode
        {
            scaTooltip = 1,
            scaAction = 2
        }

        ScaleMode curMode = ScaleMode.scaTooltip;

        protected override void Awake()
        {
            base.Awake();
            // Last instance to wake becomes the one the static SetAsixVisible refreshes.
            _instance = this;

            // Undo and redo both tear down the whole gizmo instead of trying to follow the
            // restored transform.
            MessageHelper.AddListener(MessageName.MSG_ON_UNDO, OnUnDoReDo);
            MessageHelper.AddListener(MessageName.MSG_ON_REDO, OnUnDoReDo);

            scaleHandlePrefab = VLResManager.Instance.GetPrefab(ResDefine.GameObjectRes.SCALEHANDLEPREFAB);
            dottedLineTexture = VLResManager.Instance.GetTexture(ResDefine.TextureRes.DOTTEDLINETEXTURE);
            lineTexture = VLResManager.Instance.GetTexture(ResDefine.TextureRes.LINETEXTURE);

            lineMaterial = VLResManager.Instance.GetMaterial(ResDefine.MaterialRes.LINEMATERIAL);

            MainCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();

            // Handle exists from the start but stays hidden until a target is set.
            transHandle = Instantiate(scaleHandlePrefab);
            editorNpc = GameObject.Find("EditNPC");
            transHandle.SetActive(false);
        }

        /// <summary>
        /// Stores four flags in the static list in the order x, y, z, center, so they also survive
        /// when no instance exists yet. They apply only when the handle has exactly four children,
        /// because UpdateScaleVisible compares counts.
        /// </summary>
        public static void SetAsixVisible(bool _x, bool _y, bool _z, bool _center)
        {
            xyzVisible.Clear();
            xyzVisible.Add(_x);
            xyzVisible.Add(_y);
            xyzVisible.Add(_z);
            xyzVisible.Add(_center);

            if (_instance != null)
            { 
                _instance.UpdateScaleVisible();
            }
        }

        public override void SetSingleObjTarget(Transform so)
        {
            base.SetSingleObjTarget(so);
            transTarget = objTarget;
            // Model defaults to the target itself; call SetModel afterwards to measure another
            // transform.
            m_goModel = objTarget;

            // Order matters: InitScalePoint fills lthSizeList and its SizeText labels, which
            // SetBoundsVectors uses through UpdateScaleVec and CreatSize.
            InitScalePoint();
            SetBoundsVectors();
            UpdateScaleVisible();
        }

        public void SetModel(uint _id, Transform _goModel )
        {
            m_goModel = _goModel;
        }

        /// <summary>
        /// Casts the integer straight to ScaleMode. With the default 1 the fixed outline is drawn
        /// on press; any other value skips it.
        /// </summary>
        public void SetFixedMode(int mId = 1)
        {
            curMode = (ScaleMode)mId;
        }

        /// <summary>
        /// Handle visibility flags shared by all instances, filled only by SetAsixVisible.
        /// </summary>
        private static List<bool> xyzVisible = new List<bool>();

        private void InitScalePoint()
        {
            // Both lists are rebuilt from the handle's current children, so they always share
            // index order.
            scalePoints.Clear();
            xyzScalePoints.Clear();

            // Recreates the handle if DestoryAll destroyed it, but only when there is a target to
            // attach it to.
            if (transHandle == null && transTarget != null)
                transHandle = Instantiate(scaleHandlePrefab);

            if (transHandle == null || transTarget == null)
                return;

            transHandle.gameObject.SetActive(true);

            // Each child's id equals its child index. CalculateNear needs exactly four children,
            // and SetXYZWidth and Update assume indexes 0–3.
            for (int i = 0; i < transHandle.transform.childCount; i++)
            {
                scalePoints.Add(transHandle.transform.GetChild(i));
                XYZScalePoint point = new XYZScalePoint();
                point.id = i;
                point.ScalePoint = scalePoints[i];
                xyzScalePoints.Add(point);
            }

            SetCtrlBtn(scalePoints);
            // InitJTGame must run before InitUISize, which indexes lthSizeList[0..4] to attach the
            // labels.
            InitJTGame();
            InitUISize();
        }

        private void InitJTGame()
        {
            lthSizeList.Clear();
            // Five entries match the four ring edges plus the height line built in UpdateScaleVec.
            for (int i = 0; i < 5; i++)
            {
                DottedLengthLine dottedLine = new DottedLengthLine(i);
                dottedLine.id = i;
                lthSizeList.Add(dottedLine);
            }
        }

        private void InitUISize()
        {
            // Without a canvas no labels are attached, and later SizeText accesses depend on them.
            if (MainCanvas == null)
                return;

            UIParent = new GameObject("UISize");
            UIParent.transform.parent = MainCanvas.transform;
            UIParent.transform.localPosition = Vector3.zero;
            UIParent.transform.localScale = Vector3.one;
            UIParent.transform.SetAsFirstSibling();

            GameObject UIJiaJian = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_CenterJiaJian);
            UIAddGame = Instantiate(UIJiaJian);
            UIAddGame.transform.parent = UIParent.transform;
            UIAddGame.transform.localPosition = Vector3.zero;
            UIAddGame.transform.localScale = Vector3.one;
            UIAddGame.SetActive(false);

            GameObject sizeTextModel = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_ScaleLineHeight);

            // One label per dimension line; each starts hidden and is linked to the same list
            // index.
            for (int i = 0; i < 5; i++)
            {
                GameObject sizeText = Instantiate(sizeTextModel);
                sizeText.transform.SetParent(UIParent.transform);
                sizeText.transform.localScale = Vector3.one;
                sizeText.transform.localPosition = Vector3.zero;
                sizeText.SetActive(false);

                lthSizeList[i].SizeText = sizeText.GetComponentInChildren<Text>();
            }
        }

        public void SetBoundsVectors()
        {
            if (transTarget == null || m_goModel == null)
                return;

            // Zero rotation keeps the lines, which are built from world-space points, unaffected
            // by parenting.
            GameParent = new GameObject("ScaleEditor");
            GameParent.transform.position = transTarget.position;
            GameParent.transform.eulerAngles = Vector3.zero;
            GameParent.transform.localScale = Vector3.one;
            GameParent.layer = TagLayerManager.Instance.GizmoLayerIdx;

            // Bounds are measured with the target's rotation and position zeroed, so they align
            // with its own axes.
            Bounds bounds = SetSenceObjRotation(transTarget, m_goModel.transform);
            CalMinScaleVal(bounds);

            relateVecs = ObjectBoundsMgr.Instance.GetVecs(bounds);
            UpdateScaleVec(relateVecs);
        }

        /// <summary>
        /// Computes the localScale floor that keeps each bound at least minScaleLength long.
        /// Example: bound 2.0, minimum 0.01, scale 1 gives floor 0.01/2.0*1 = 0.005. A bound of
        /// 0.005 is below 0.01, so that axis becomes axisIndex with floor 1.0.
        /// </summary>
        private void CalMinScaleVal(Bounds bos)
        {
            if (transTarget == null)
                return;

            Vector3 curScaleValue = transTarget.localScale;
            // Reset so that only axes found flat in this call get locked.
            axisIndex = -1;

            for (int i = 0; i < 3; i++)
            {
                float boundValue = bos.size[i];

                if (boundValue < minScaleLength[i])
                {
                    axisIndex = i;
                    minScaleVal[i] = 1.0f;
                }
                else
                {
                    minScaleVal[i] = minScaleLength[i] / boundValue * curScaleValue[i];
                }
            }
        }

        private void OnUnDoReDo()
        {
            DestroyHandle();
        }

        public override void OnXYZCtrlDownEvent()
        {
            // Edges are frozen from here until button up, so ScaleDir stays fixed during the drag.
            base.OnXYZCtrlDownEvent();
            isCalNearPoint = false;
            isPressScale = true;
            mousePos = Input.mousePosition;

            // The base class's m_ctrlType, read as an integer, selects the handle. Update ignores
            // any value outside 0–3.
            curPointIndex = (int)m_ctrlType;
            Bounds bounds = SetSenceObjRotation(transTarget, objTarget);
           
            if (curMode == ScaleMode.scaTooltip)
            {
                // Draws the starting bounds as a yellow reference box that stays put while the
                // live outline changes.
                InitCubeBounds(bounds);
            }

            // Shows only the dimension labels for the pressed handle and hides the other handles.
            SetXYZWidth(curPointIndex);
            SetSingleTransVisible(curPointIndex);
            MessageHelper.Broadcast(MessageName.MSG_END_TRANSFORM);
        }

        public override void OnXYZCtrlUpEvent()
        {
            base.OnXYZCtrlUpEvent();

            //将最后的矩阵变换信息记录到撤销信息中
            MessageHelper.Broadcast(MessageName.MSG_END_TRANSFORM);
        }

        public override void OnButtonUpEvent()
        {
            base.OnButtonUpEvent();
            isPressScale = false;
            isCalNearPoint = true;
            SetAllTransVisible();
            // Index 5 matches no branch in SetXYZWidth, so all dimension lines end hidden.
            SetXYZWidth(5);

            if (fixedBoundsObj != null)
            {
                fixedBoundsObj.gameObject.SetActive(false);
            }

            if (UIAddGame != null)
            {
                UIAddGame.SetActive(false);
            }
        }

        private void InitCubeBounds(Bounds bos)
        {
            if (curMode == ScaleMode.scaTooltip)
            {
                // Reuses fixedBoundsObj and vecLine when they exist, because both are passed by
                // ref and created only when null.
                CreateCubeBounds(bos, ref fixedBoundsObj, ref vecLine, "fixedLine");
                fixedBoundsObj.gameObject.SetActive(true);
            }
        }

        protected override void Update()
        {
            base.Update();
            if (!isPressScale)
                return;

            // Guards the xyzScalePoints index, so a press that selected no valid handle scales
            // nothing.
            if (curPointIndex < 0 || curPointIndex > 3)
                return;

            Vector3 deltaMousePos = Input.mousePosition - mousePos;
            if (deltaMousePos.sqrMagnitude == 0)
                return;

            // Projects the target center and the point one unit along the handle direction to get
            // that direction on screen.
            Vector3 screenObjPos = CameraManager.Instance.MainCam.WorldToScreenPoint(transTarget.position);
            Vector3 screenDirPos = CameraManager.Instance.MainCam.WorldToScreenPoint(transTarget.position + xyzScalePoints[curPointIndex].ScaleDir);
            Vector3 screenMoveDir = screenDirPos - screenObjPos;
            screenMoveDir.z = 0;
            float sqrMoveDis = screenMoveDir.magnitude;
            // A zero projection (direction pointing at the camera) would divide by zero, so the
            // frame is skipped.
            if (sqrMoveDis == 0)
                return;

            // Mouse motion is weighted per component by the normalized screen direction and
            // divided by the projected length. Example: direction (0.6, 0.8) at 100 px and mouse
            // delta (10, 5) give (6 + 4)/100 = 0.1 scale units.
            screenMoveDir = screenMoveDir.normalized;
            screenMoveDir.x *= deltaMousePos.x;
            screenMoveDir.y *= deltaMousePos.y;
            float val;

            m_delta = Vector3.zero;
            val = (screenMoveDir.x + screenMoveDir.y) / sqrMoveDis;

            // Handle 0 subtracts from z because its ScaleDir follows ±forward; handle 3 adds the
            // same amount to every axis.
            if (curPointIndex == 0)
            {
                m_delta.z -= val;
            }

            if (curPointIndex == 1)
            {
                m_delta.y += val;
            }

            if (curPointIndex == 2)
            {
                m_delta.x += val;
            }

            if (curPointIndex == 3)
                m_delta += Vector3.one * val;

            isUpdateData = true;
        }

        private void UpdateParentPosition()
        {
            if (GameParent != null)
            {
                if (GameParent.transform.position != transTarget.position)
                {
                    GameParent.transform.position = transTarget.position;
                }
            }
        }

        private void UpdateObjScaleValue()
        {
            // Runs at most once per Update result. Resetting mousePos here makes the next delta
            // relative to this frame.
            if (isUpdateData)
            {
                isUpdateData = false;
                mousePos = Input.mousePosition;

                // Locks the flat axis found by CalMinScaleVal.
                if (axisIndex >= 0)
                {
                    m_delta[axisIndex] = 0;
                }

                transTarget.localScale += m_delta;
                Vector3 curScale = transTarget.localScale;

                // Clamps each axis to its floor. Example: x drops to 0.004 with floor 0.005 and is
                // set to 0.005. An axis exactly at zero is left as is.
                for (int i = 0; i < 3; i++)
                { 
                    if (curScale[i] == 0.0f)
                        continue;

                    if (curScale[i] < minScaleVal[i])
                    {
                        curScale[i] = minScaleVal[i];
                    }
                }

                transTarget.localScale = curScale;
            }
        }

        public void LateUpdate()
        {
            //物体的焦点销毁，则关闭物体操作; 
            if (transTarget == null)
            {
                if (GameParent != null)
                    DestoryAll();

                return;
            }

            if (CameraManager.Instance.MainCam == null)
                return;
            
            // Order matters: anchors and handles are placed from the previous bounds, then the new
            // scale is applied, then bounds and lines are rebuilt for the next frame.
            UpdateParentPosition();
            CalculateNear();
            UpdateObjScaleValue();
            UpdateVecData();
        }

        /// <summary>
        /// Builds or refreshes a 24-point discrete cube outline. It creates the VectorLine and its
        /// transform only when trans is null, then maps the cube points through changeRelativeVec
        /// and keeps the line under GameParent.
        /// </summary>
        private void CreateCubeBounds(Bounds bos, ref Transform trans, ref VectorLine curLine, string name = "line")
        {
            //创建线框物体
            List<Vector3> linePoints = new List<Vector3>(24);
            if (trans == null)
            {
                curLine = new VectorLine(name, linePoints, dottedLineTexture, paintWidth, LineType.Discrete);
                curLine.textureScale = 1;
                curLine.material = lineMaterial;
                curLine.layer = TagLayerManager.Instance.GizmoLayerIdx;
                trans = curLine.rectTransform;
            }

            // Points are world-space after changeRelativeVec, so the line's own transform is held
            // at the origin.
            trans.position = Vector3.zero;
            curLine.SetColor(Color.yellow);
            curLine.MakeCube(bos.center, bos.size.x, bos.size.y, bos.size.z);
            curLine.points3 = changeRelativeVec(curLine.points3);

            curLine.Draw3DAuto();

            if (!trans.IsChildOf(GameParent.transform))
            {
                trans.SetParent(GameParent.transform);
            }
        }

        /// <summary>
        /// Measures the model's bounds with the target's rotation and position temporarily zeroed,
        /// then restores both. The bounds therefore come out axis-aligned to the target's own
        /// frame.
        /// </summary>
        private Bounds SetSenceObjRotation(Transform obj, Transform goModel)
        {
            Vector3 oldRot = obj.eulerAngles;
            Vector3 oldPos = obj.position;
            obj.eulerAngles = Vector3.zero;
            obj.position = Vector3.zero;
            Bounds bounds = ObjectBoundsMgr.Instance.GetBounds(goModel);
            obj.eulerAngles = oldRot;
            obj.position = oldPos;

            return bounds;
        }

        /**  通过物体的八个顶点集合，来计算出每个轴向的离摄像头最近的中心点坐标
                  */
        private void CalculateNear()
        {
            //箱体的八个点加创建中心的三个点坐标
            if (relateVecs.Count != 8 || !(xyzScalePoints.Count == 4))
                return;

            // Pairs entries 4–5, 5–6, 6–7 and 7–4 into four edges. allLengthVecs[0] is opposite
            // [2], and [1] is opposite [3].
            List<Vector3> vecPoints = changeRelativeVec(relateVecs);
            List<LengthVector> allLengthVecs = new List<LengthVector>();

            for (int i = 4; i < vecPoints.Count; i++)
            {
                //在三个轴的基础上获取距离的坐标
                int pontIndex = i + 1 == vecPoints.Count ? 4 : i + 1;
                LengthVector lenVec = new LengthVector(vecPoints[i], vecPoints[pontIndex]);
                allLengthVecs.Add(lenVec);
            }

            // For each pair of opposite edges, the one whose center is nearer the camera is chosen
            // (ties go to the first). Its index feeds the labels, and its sign picks ±forward or
            // ±right as the drag direction.
            if (isCalNearPoint)
            {
                bool d = GetNearVec(allLengthVecs[0].cenVec, allLengthVecs[2].cenVec);
                bool r = GetNearVec(allLengthVecs[1].cenVec, allLengthVecs[3].cenVec);

                xyzScalePoints[0].Index = d ? 0 : 2;
                xyzScalePoints[0].ScaleDir = d ? transTarget.forward : -transTarget.forward;

                xyzScalePoints[2].Index = r ? 1 : 3;
                xyzScalePoints[2].ScaleDir = r ? transTarget.right : -transTarget.right;

                // Index 4 is the height entry in lthSizeList; handles 1 and 3 both read drag along
                // up.
                xyzScalePoints[1].Index = 4;
                xyzScalePoints[1].ScaleDir = transTarget.up;
                xyzScalePoints[3].ScaleDir = transTarget.up;
            }

            xyzPos.Clear();
            int depthIdx = xyzScalePoints[0].Index;
            int rightIdx = xyzScalePoints[2].Index;

            xyzPos.Add(allLengthVecs[depthIdx].cenVec);
            // Averages entries 0 and 2 and entries 4 and 6 to get the two face centers, the same
            // points UpdateScaleVec names upCenter and lowCenter.
            xyzPos.Add((vecPoints[0] + vecPoints[2]) / 2.0f);
            xyzPos.Add(allLengthVecs[rightIdx].cenVec);
            xyzPos.Add((vecPoints[4] + vecPoints[6]) / 2.0f);

            textPos.Clear();
            textPos.Add(xyzPos[0] + new Vector3(0, 0, -m_lineOffset));

            Vector3 yVec = (xyzPos[1] + xyzPos[3]) / 2.0f;
            textPos.Add(yVec + new Vector3(m_lineOffset, 0, 0));
            textPos.Add(xyzPos[2] + new Vector3(m_lineOffset, 0, 0));

           
            if (UIAddGame)
            {
                // Rotates the plus/minus widget to follow the on-screen bottom-to-top center line.
                // Example: horVec (-10, 0) gives angle 90, and the cross product's z is +10, so
                // the widget turns +90 degrees.
                Vector2 vec1 = GetUIPos(xyzPos[1]);
                Vector2 vec2 = GetUIPos(xyzPos[3]);
                Vector2 horVec = vec1 - vec2;

                float sqrAngle = Vector3.Angle(Vector3.up, horVec);
                float finalAngle = Vector3.Cross(Vector3.up, horVec).z > 0 ? sqrAngle : -sqrAngle;
                UIAddGame.transform.localPosition = GetUIPos(xyzPos[3]);
                UIAddGame.transform.localEulerAngles = new Vector3(0, 0, finalAngle);
            }

            SetAxisLines(xyzPos);
            UpdateScalePoint();
        }

        /// <summary>
        /// Maps local bounds points to world space through the target's position and rotation, with
        /// its scale forced to one during the transform and then restored. It returns an empty list
        /// when the target or EditNPC is missing.
        /// </summary>
        private List<Vector3> changeRelativeVec(List<Vector3> boundVecs)
        {
            if (transTarget == null || editorNpc == null)
            {
                return new List<Vector3>();
            }

            if (transTarget.parent == null || transTarget.parent == editorNpc.transform)
            {
                Vector3 curScale = transTarget.localScale;
                transTarget.localScale = Vector3.one;
                List<Vector3> relativeVecs = boundVecs.ConvertAll(x => transTarget.TransformPoint(x));
                transTarget.localScale = curScale;
                return relativeVecs;
            }

            // Targets under another parent are moved under EditNPC while converting, then returned
            // to their parent with their scale restored.
            Transform oldParent = transTarget.parent;
            Vector3 oldScale = transTarget.localScale;
            transTarget.SetParent(editorNpc.transform);
            transTarget.localScale = Vector3.one;

            List<Vector3> relativeVec = boundVecs.ConvertAll(x => transTarget.TransformPoint(x));

            transTarget.SetParent(oldParent);
            transTarget.localScale = oldScale;
            return relativeVec;
        }

        /// <summary>
        /// Single-point version of changeRelativeVec with the same temporary scale and parent
        /// handling. It returns the zero vector when the target or EditNPC is missing.
        /// </summary>
        private Vector3 ChangeSingleVec(Vector3 vec)
        {
            if ( transTarget == null || editorNpc == null)
            {
                return Vector3.zero;
            }

            if (transTarget.parent == null || transTarget.parent == editorNpc.transform)
            {
                Vector3 curScale = transTarget.localScale;
                transTarget.localScale = Vector3.one;
                Vector3 relativeVec = transTarget.TransformPoint(vec);
                transTarget.localScale = curScale;
                return relativeVec;
            }

            Transform oldParent = transTarget.parent;
            Vector3 oldScale = transTarget.localScale;
            transTarget.SetParent(editorNpc.transform);
            transTarget.localScale = Vector3.one;
            Vector3 chVec = transTarget.TransformPoint(vec);

            transTarget.SetParent(oldParent);
            transTarget.localScale = oldScale;
            return chVec;
        }

        private bool GetNearVec(Vector3 vec1, Vector3 vec2)
        {
            Vector3 camerPos = CameraManager.Instance.MainCam.transform.position;
            float dis1 = (camerPos - vec1).magnitude;
            float dis2 = (camerPos - vec2).magnitude;

            // True when vec1 is at least as close to the camera as vec2.
            return dis2 >= dis1;
        }

        public void UpdateScaleVisible()
        {
            // Applies the flags only when their count equals the handle count; otherwise
            // visibility is left as it is.
            if (scalePoints.Count == xyzVisible.Count)
            {
                for (int i = 0; i < scalePoints.Count; i++)
                {
                    if (scalePoints[i] != null)
                    {
                        scalePoints[i].gameObject.SetActive(xyzVisible[i]);
                    }
                }
            }
        }

        private void UpdateScalePoint()
        {
            if (xyzPos.Count != 4)
                return;

            Vector3 ctVec = xyzPos[3];
            // Loops over all five dimension entries but moves only the handles that exist. Axis
            // handles are pushed to at least m_scaleMin from the bottom center and then pulled to
            // the camera distance.
            for (int i = 0; i < lthSizeList.Count; i++)
            {
                if (i < scalePoints.Count)
                {
                    if (i < 3)
                    {
                        Vector3 extendVec = GetExtendPoint(ctVec, xyzPos[i], m_scaleMin);
                        scalePoints[i].localPosition = GetScaleEyePosition(extendVec);
                    }
                    else
                    {
                        scalePoints[i].localPosition = GetScaleEyePosition(xyzPos[i]);
                    }
                }

                // Anchors each label to the center stored by CreatSize, converted from bounds
                // space to world space and then into canvas space.
                Vector3 lengthVec = ChangeSingleVec(lthSizeList[i].CenterVec);
                Transform sizeParent = lthSizeList[i].SizeText.transform;
                if (sizeParent != null && sizeParent.parent != null)
                {
                    sizeParent.parent.localPosition = GetUIPos(lengthVec);
                }
            }
        }

        /// <summary>
        /// Returns endVec unchanged unless it lies closer to staVec than distance. In that case it
        /// pushes endVec out along the same direction. Example: start at the origin, end (0.1, 0,
        /// 0), distance 0.305 gives (0.305, 0, 0). A zero-length direction is left unchanged.
        /// </summary>
        private Vector3 GetExtendPoint(Vector3 staVec, Vector3 endVec, float distance)
        {
            Vector3 resultVec = endVec;
            Vector3 dirVec = endVec - staVec;
            float moveDis = dirVec.magnitude;

            if (moveDis > 0 && moveDis < distance)
            {
                resultVec = staVec + distance / moveDis * dirVec;
            }

            return resultVec;
        }

        /// <summary>
        /// Keeps the point on the same camera ray but fHandleCameraDis from the camera, so its
        /// screen position is unchanged and its size stays constant.
        /// </summary>
        private Vector3 GetScaleEyePosition(Vector3 _pos)
        {
            Vector3 direction = (_pos - CameraManager.Instance.MainCam.transform.position).normalized;
            Vector3 transPos = CameraManager.Instance.MainCam.transform.position + direction * fHandleCameraDis;

            return transPos;
        }

        private Vector2 GetUIPos(Vector3 _pos)
        {
            // Screen position comes from the main camera, while the canvas mapping uses the gizmo
            // camera; both camera and canvas rect are cached on first use.
            Vector3 pos = CameraManager.Instance.MainCam.WorldToScreenPoint(_pos);
            if (uCamera == null)
                uCamera = CameraManager.Instance.GizmoCam;

            if (uiTransform == null)
                uiTransform = MainCanvas.GetComponent<RectTransform>();

            Vector2 result = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiTransform, pos, uCamera, out result);

            return result;
        }

        public void UpdateScaleVec(List<Vector3> boundVecs )
        {
            // Rebuilds the dimension lines and the live outline from eight bounds points; any
            // other count is ignored.
            if (!(boundVecs.Count == 8))
                return;

            List<Vector3> vecPoints = changeRelativeVec(boundVecs);
            Vector3 upCenter = (vecPoints[0] + vecPoints[2]) / 2.0f;
            Vector3 lowCenter = (vecPoints[4] + vecPoints[6]) / 2.0f;

            List<LengthVector> allLengthVecs = new List<LengthVector>();
            List<Vector3> linVertexVecs = new List<Vector3>();

            for (int i = 4; i < boundVecs.Count; i++)
            {
                //在三个轴的基础上获取距离的坐标
                int pontIndex = i + 1 == vecPoints.Count ? 4 : i + 1;
                // Edge lengths and endpoints are kept in bounds space here. CreatSize converts its
                // own points later, while the outline uses the converted ring points.
                LengthVector lenVec = new LengthVector(boundVecs[i], boundVecs[pontIndex]);
                allLengthVecs.Add(lenVec);
                linVertexVecs.Add(vecPoints[i]);
            }

            SetBoundsScaleLines(upCenter, lowCenter, linVertexVecs );
            Vector3 p1 = (boundVecs[0] + boundVecs[2]) / 2.0f;
            Vector3 p2 = (boundVecs[4] + boundVecs[6]) / 2.0f;

            // The fifth entry runs from the bottom-face center to the top-face center and becomes
            // the height label.
            LengthVector hightVec = new LengthVector(p2, p1);
            allLengthVecs.Add(hightVec);

            // Runs only when there are at least as many measured entries (always five) as list
            // entries. After DestoryAll empties the list, nothing is drawn.
            if (!(allLengthVecs.Count < lthSizeList.Count))
            {
                for (int i = 0; i < lthSizeList.Count; i++)
                {
                    CreatSize(allLengthVecs[i], lthSizeList[i]);
                }
            }
        }

        public void CreatSize(LengthVector xyzVec, DottedLengthLine lgtLine)
        {
            // Shifts both endpoints by m_lineOffset along the entry's axis offset. The label text
            // formats the length, so 1.5 shows as "1.50m".
            Vector3 newStart = xyzVec.staVec + m_lineOffset * lgtLine.AsixOffset;
            Vector3 newEnd = xyzVec.endVec + m_lineOffset * lgtLine.AsixOffset;

            lgtLine.SizeText.text = xyzVec.curLength.ToString("#0.00m");

            Vector3 centerVec = (newStart + newEnd) / 2.0f;
            // Stored in bounds space; UpdateScalePoint converts it each frame to place the label.
            lgtLine.CenterVec = centerVec;

            Vector3 midLeft = (xyzVec.staVec + newStart) / 2.0f;
            Vector3 midRight = (xyzVec.endVec + newEnd) / 2.0f;
            List<Vector3> lineVecs = new List<Vector3>();

            // Six points make three discrete segments: two extension ticks from the edge to the
            // shifted ends, and the dimension line between the tick midpoints.
            lineVecs.Add(xyzVec.staVec);
            lineVecs.Add(newStart);
            lineVecs.Add(xyzVec.endVec);
            lineVecs.Add(newEnd);
            lineVecs.Add(midLeft);
            lineVecs.Add(midRight);

            List<Vector3> relateVecs = changeRelativeVec(lineVecs);
            if (lgtLine.VecTrans == null)
            {
                VectorLine newLine = new VectorLine(lgtLine.Name, relateVecs, lineTexture, 2.0f, LineType.Discrete);
                newLine.textureScale = 1;

                newLine.layer = TagLayerManager.Instance.GizmoLayerIdx;
                newLine.material = lineMaterial;
                lgtLine.VecLine = newLine;
                lgtLine.VecTrans = newLine.rectTransform;

                // A new line starts inactive; it is revealed only through the entry's visibility
                // control during hover or press.
                newLine.rectTransform.gameObject.SetActive(false);
            }

            lgtLine.VecTrans.position = Vector3.zero;
            lgtLine.VecLine.points3 = relateVecs;

            lgtLine.VecLine.SetColor(Color.white);
            lgtLine.VecLine.Draw3DAuto();

            if (!lgtLine.VecTrans.IsChildOf(GameParent.transform))
            {
                lgtLine.VecTrans.SetParent(GameParent.transform);
            }
        }

        /// <summary>
        /// Draws the live outline as discrete pairs: the segment between the two face centers, then
        /// the four ring edges closed back to the first vertex (five segments in total).
        /// </summary>
        public void SetBoundsScaleLines(Vector3 upCenter, Vector3 lowCenter, List<Vector3> lowVexs )
        {
            if (variableBoundsObj != null)
            {
                // Detaches the existing line before the rebuild; the later IsChildOf check puts it
                // back under the current GameParent.
                variableBoundsObj.SetParent(GameParent.transform.parent);
            }

            List<Vector3> roundVexs = new List<Vector3>();
            roundVexs.Add(lowCenter);
            roundVexs.Add(upCenter);

            for (int i = 0; i < lowVexs.Count; i++)
            {
                if (i == lowVexs.Count - 1)
                {
                    roundVexs.Add(lowVexs[i]);
                    roundVexs.Add(lowVexs[0]);
                    break;
                }

                roundVexs.Add(lowVexs[i]);
                roundVexs.Add(lowVexs[i + 1]);
            }

            if (variableBoundsObj == null)
            {
                variableBoundsLine = new VectorLine("variableLine", roundVexs, dottedLineTexture, paintWidth, LineType.Discrete);
                variableBoundsLine.material = lineMaterial;
                variableBoundsLine.layer = TagLayerManager.Instance.GizmoLayerIdx;
                variableBoundsObj = variableBoundsLine.rectTransform;
            }

            variableBoundsLine.textureScale = 1;
            variableBoundsObj.position = Vector3.zero;
            variableBoundsLine.SetColor(lineColor);
            variableBoundsLine.points3 = roundVexs;

            variableBoundsLine.Draw3DAuto();

            if (!variableBoundsObj.IsChildOf(GameParent.transform))
            {
                variableBoundsObj.SetParent(GameParent.transform);
            }
        }

        /**  用于创建XYZ箭头指向物体的点
        *  参数：xyzVecs 保存三个轴指向的点坐标
        *  返回：无 
        */
        public void SetAxisLines(List<Vector3> xyzVecs)
        {
            // Draws the center-to-axis lines only when at least one axis point lies within
            // m_scaleMin of the center, matching the handles that UpdateScalePoint pushed out.
            // Otherwise an empty point list clears the line.
            if (xyzVecs == null || xyzVecs.Count != 4)
                return;

            Vector3 center = xyzVecs[3];
            List<Vector3> newLinePoints = new List<Vector3>();

            for (int i = 0; i < 3; i++)
            {
                float dis = (xyzVecs[i] - center).magnitude;
                if (dis < m_scaleMin)
                {
                    newLinePoints = GetAxisLine(xyzVecs);
                    ShowAxisLines(newLinePoints);
                    return;
                }
            }

            ShowAxisLines(newLinePoints);
        }

        private List<Vector3> GetAxisLine(List<Vector3> xyzVecs)
        {
            List<Vector3> lineVecs = new List<Vector3>();
            if (xyzVecs != null && xyzVecs.Count == 4)
            {
                Vector3 center = xyzVecs[3];
                for (int i = 0; i < 3; i++)
                {
                    // Pairs each pushed-out axis point with the center, giving three discrete
                    // segments.
                    Vector3 newVec = GetExtendPoint(center, xyzVecs[i], m_scaleMin);
                    lineVecs.Add(newVec);
                    lineVecs.Add(center);
                }
            }

            return lineVecs;
        }

        public void ShowAxisLines(List<Vector3> xyzPoints)
        {
            if (GameParent == null || xyzPoints == null)
                return;

            // Copies the points so later edits to the caller's list do not change the drawn line.
            List<Vector3> lineList = new List<Vector3>();
            lineList.AddRange(xyzPoints);

            if (axisBoundsObj == null)
            {
                axisLine = new VectorLine("axisLine", lineList, dottedLineTexture, paintWidth, LineType.Discrete);
                axisLine.material = lineMaterial;
                axisLine.layer = TagLayerManager.Instance.GizmoLayerIdx;
                axisBoundsObj = axisLine.rectTransform;
            }

            axisBoundsObj.position = Vector3.zero;
            axisLine.textureScale = 1;
            axisLine.SetColor(lineColor);
            axisLine.points3 = lineList;
            axisLine.Draw3DAuto();

            if (!axisBoundsObj.IsChildOf(GameParent.transform))
            {
                axisBoundsObj.SetParent(GameParent.transform);
            }
        }
        //更新顶点数据
        public void UpdateVecData()
        {
            // Runs every LateUpdate after the scale change, so the lines and labels follow the new
            // size in the same frame.
            if (transTarget == null || m_goModel == null)
                return;

            Bounds bounds = SetSenceObjRotation(transTarget, m_goModel.transform);
            relateVecs = ObjectBoundsMgr.Instance.GetVecs(bounds);
            UpdateScaleVec(relateVecs);
        }

        public override void DestroyHandle()
        {
            DestoryAll();
        }

        public void DestoryAll()
        {
            // Clearing the target first makes LateUpdate skip all work until a new target is set.
            transTarget = null;

            // Destroying GameParent also removes every line parented under it, so the references
            // below are nulled and the lines are recreated on the next setup.
            Destroy(GameParent);
            Destroy(UIParent);
            Destroy(transHandle);
            transHandle = null;

            scalePoints.Clear();
            xyzScalePoints.Clear();
            // Emptying lthSizeList means no dimension lines are drawn until InitScalePoint runs
            // again.
            lthSizeList.Clear();

            UIAddGame = null;
            axisBoundsObj = null;
            variableBoundsObj = null;
            fixedBoundsObj = null;
            staBoundsObj = null;
            Resources.UnloadUnusedAssets();
        }

        private void SetXYZWidth(int _index)
        {
            // Hides all five lines, then shows the labels for one handle. Handle 0 shows the right
            // edge, 1 the height, 2 the depth edge and 3 all three; 5 or any other value leaves
            // them hidden.
            if (lthSizeList.Count != 5 && xyzScalePoints.Count != 4)
                return;

            int depthIdx = xyzScalePoints[0].Index;
            int rightIdx = xyzScalePoints[2].Index;

            for (int i = 0; i < lthSizeList.Count; i++)
            {
                lthSizeList[i].SetVisible(false);
            }

            if (_index == 0)
                lthSizeList[rightIdx].SetVisible(true);
            else if (_index == 1)
                lthSizeList[4].SetVisible(true);
            else if (_index == 2)
                lthSizeList[depthIdx].SetVisible(true);
            else if (_index == 3)
            {
                lthSizeList[depthIdx].SetVisible(true);
                lthSizeList[rightIdx].SetVisible(true);
                lthSizeList[4].SetVisible(true);
            }
        }

        private void SetSingleTransVisible(int _index)
        {
            for (int i = 0; i < scalePoints.Count; i++)
            {
                scalePoints[i].gameObject.SetActive(false);
            }

            // Only the pressed handle stays visible, tinted with the hover color. The uniform
            // handle also shows the plus/minus widget.
            scalePoints[_index].gameObject.SetActive(true);
            scalePoints[_index].GetComponent<Renderer>().material.color = hoverColor;

            if (_index == 3)
                if (UIAddGame)
                    UIAddGame.SetActive(true);
        }

        public override bool IsMouseHover()
        {
            GameObject curPoint;

            // Any hit on the gizmo layer counts as hover and returns true, even when the hit
            // object is not a handle.
            if (SE_BaseFunction.CamareMouseRaycast(CameraManager.Instance.MainCam, out curPoint, TagLayerManager.Instance.GizmoLayerIdx))
            {
                OnHoverScalePoint(curPoint);
                return true;
            }
            else
            {
                // A press keeps the current handle visuals even when the cursor leaves the gizmo.
                if (!isPressScale)
                {
                    CancelHover();
                }
            }

            return false;
        }

        public void OnHoverScalePoint(GameObject sPoint)
        {
            if (sPoint == null || !scalePoints.Contains(sPoint.transform))
            {
                if (!isPressScale)
                {
                    CancelHover();
                }
                return;
            }

            // The handle's index in scalePoints is also the argument SetXYZWidth expects.
            int index = scalePoints.IndexOf(sPoint.transform);
            scalePoints[index].GetComponent<Renderer>().material.color = hoverColor;
            SetXYZWidth(index);
        }

        private void CancelHover()
        {
            // Activates all handles, then reapplies the visibility flags, so handles turned off by
            // SetAsixVisible stay hidden.
            SetAllTransVisible();
            UpdateScaleVisible();
            SetXYZWidth(5);
        }

        public void SetAllTransVisible()
        {
            for (int i = 0; i < scalePoints.Count; i++)
            {
                if (scalePoints[i] != null)
                {
                    scalePoints[i].gameObject.SetActive(true);
                    Renderer ren = scalePoints[i].GetComponent<Renderer>();

                    if (ren != null)
                    {
                        ren.material.color = Color.white;
                        // The last handle, the uniform one when there are four, is tinted yellow
                        // to set it apart from the axis handles.
                        if (i == scalePoints.Count - 1)
                            ren.material.color = Color.yellow;

                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            // Destroys the lines, labels and handle created at runtime, which are not children of
            // this component's object.
            DestoryAll();
        }
    }
}
