/*
 * Runs a scale gizmo for one selected object: four handles around its bounding box scale depth,
 * height, width or all axes, and dotted lines with length labels show the box. SetSingleObjTarget
 * builds the handles, labels and lines once, then computes the pixel-to-scale ratio.
 * OnXYZCtrlDownEvent starts a press and Update turns vertical mouse movement into a per-axis
 * delta. LateUpdate applies that delta with the bottom held in place, then recomputes the box
 * corners and moves handles, labels and lines to match. Undo, redo and OnDestroy tear everything
 * down through DestoryAll, and the static xyzVisible flags control which handles show.
 */
using ItemBounds = PriviZo.ThreeDChart.ItemBounds;
using System;
using System.Collections.Generic;
using UnityEngine;
using CanvasPlugin;
using Vectrosity;
using UnityEngine.UI;

namespace BasicOperation
{
    /// <summary>
    /// 交互控件 - 简化模式 - 物体缩放
    /// </summary>
    public class ScaleCtrlSimplify : ScaleCtrlBase
    {
        /// <summary>
        /// SetFixedMode casts an int into this enum, so 1 selects the tooltip mode and 2 the action
        /// mode; only the tooltip mode draws the extra fixed cube on press.
        /// </summary>
        enum ScaleMode
        {
            scaTooltip = 1, // 提示
            scaAction = 2, // 动作
        }


        #region attr
        #region comm变量
        //缩放后物体到相机的距离
        protected float fHandleCameraDis = 1.0f;

        //画线宽度数值
        private float paintWidth = 10.0f;

        //NPC包围盒颜色
        private Color lineColor = Color.white;

        #endregion

        #region controller 变量
        // 交互物体父对象
        private GameObject GameParent;
        // 控件父物体
        private GameObject UIParent;
        /// <summary>
        /// Instance of the centre plus/minus prefab; it is shown only while the uniform handle
        /// (index 3) is pressed and is rotated each frame to follow the box's vertical axis on
        /// screen.
        /// </summary>
        private GameObject UIAddGame;

        /// <summary>
        /// While true, CalculateNear re-picks which bottom edges face the camera each frame; it is
        /// false during a drag so the handles do not jump to the other side mid-drag.
        /// </summary>
        private bool isCalNearPoint = true;
        /// <summary>
        /// Handle being dragged; Update acts only on 0 (depth, z), 1 (height, y), 2 (width, x) and
        /// 3 (uniform), and ignores any other value.
        /// </summary>
        private int curPointIndex = 0;
        /// <summary>
        /// Set by CalMinScaleVal to the last axis whose bounds were below minScaleLength; it stays
        /// -1 when no axis qualifies.
        /// </summary>
        private int axisIndex = -1;
        private uint currentObjId = 0;
        /// <summary>
        /// Hand-off from Update to LateUpdate: Update computes m_delta and raises this, and
        /// UpdateObjScaleValue applies the delta once and clears it.
        /// </summary>
        private bool isUpdateData = false;
        /// <summary>
        /// True from OnXYZCtrlDownEvent until OnButtonUpEvent; Update computes no delta and hover
        /// resets are suppressed while it is false.
        /// </summary>
        private bool isPressScale = false;

        //鼠标控件悬浮显示颜色
        private Color hoverColor = new Color(0.16f, 0.88f, 1.0f);

        //模型距离 最短长度
        private float m_lineOffset = 0.25f;
        /// <summary>
        /// Minimum world distance between the bottom centre and each side handle anchor; shorter
        /// spans are pushed out by GetExtendPoint, and SetAxisLines then draws helper lines.
        /// </summary>
        private float m_scaleMin = 0.305f;

        /// <summary>
        /// Local-axis scale change for the current frame, added directly to localScale by
        /// EnsureBottomStatic.
        /// </summary>
        private Vector3 m_delta = Vector3.zero;
        private Vector3 npcPos = Vector3.zero;
        private Vector3 boundSize = Vector3.zero;

        //限制最小缩放大小
        private Vector3 minScaleLength = new Vector3(0.01f, 0.01f, 0.01f);

        //最小缩放系数
        private Vector3 minScaleVal = Vector3.zero;

        /// <summary>
        /// Prefab whose children are the handles; child order fixes the handle indices used
        /// throughout (0 depth, 1 height, 2 width, 3 uniform).
        /// </summary>
        private GameObject scaleHandlePrefab;
        /// <summary>
        /// Handle instance, created in Awake and re-created in InitScalePoint if DestoryAll
        /// destroyed it.
        /// </summary>
        private GameObject transHandle;
        private Canvas MainCanvas;
        /// <summary>
        /// Gizmo camera, looked up lazily by GetUIPos and reused afterwards.
        /// </summary>
        private Camera uCamera;

        private Texture2D dottedLineTexture;
        private Texture2D lineTexture;
        private Material lineMaterial;

        // UI
        private RectTransform uiTransform;

        //界面信息
        private Transform staBoundsObj = null;
        /// <summary>
        /// These hold the rect transforms of the created VectorLines; a null slot means the next
        /// draw creates a new line, and DestoryAll nulls all of them.
        /// </summary>
        private Transform fixedBoundsObj = null;
        private Transform axisBoundsObj = null;
        private Transform variableBoundsObj = null;

        /// <summary>
        /// Five dimension lines: indices 0 to 3 follow the four bottom edges in corner order, and
        /// index 4 is the vertical line through the box centre.
        /// </summary>
        private List<DottedLengthLine> lthSizeList = new List<DottedLengthLine>();

        /// <summary>
        /// Mouse position at the last applied step; UpdateObjScaleValue resets it, so each frame's
        /// delta covers only the movement since the previous frame.
        /// </summary>
        private Vector3 mousePos = Vector3.zero;

        //包围顶点
        List<Vector3> relateVecs = new List<Vector3>();

        List<Vector3> textPos = new List<Vector3>();
        /// <summary>
        /// Four world anchors rebuilt by CalculateNear: [0] the chosen depth-side edge midpoint,
        /// [1] the top centre, [2] the chosen width-side edge midpoint, [3] the bottom centre.
        /// </summary>
        List<Vector3> xyzPos = new List<Vector3>();

        List<Transform> scalePoints = new List<Transform>();
        /// <summary>
        /// One entry per handle, holding the edge index it sits on and its drag direction;
        /// CalculateNear requires exactly four.
        /// </summary>
        List<XYZScalePoint> xyzScalePoints = new List<XYZScalePoint>();

        //缩放提示模式
        private ScaleMode curMode = ScaleMode.scaTooltip;
        #endregion

        #region store变量
        //物体选中状态
        private bool hasInit = false;
        /// <summary>
        /// On-screen pixels that correspond to a scale change of 1; -1 means no BoxCollider was
        /// found, and Update then falls back to the projected length of the handle direction.
        /// </summary>
        private float scaleRatio = 1.0f;

        //交互平面包围盒交互点父物体
        private Transform transTarget;
        #endregion

        #region sence变量，用于计算包围盒
        /// <summary>
        /// Transform whose bounds are measured; SetSingleObjTarget resets it to the target and
        /// SetModel can replace it.
        /// </summary>
        private Transform m_goModel;
        #endregion

        #endregion

        #region respon CONTROLLER
        //限制面片边缘线条画线
        private VectorLine staLine;
        private VectorLine vecLine;
        private VectorLine axisLine;
        private VectorLine variableBoundsLine;

        /// <summary>
        /// Most recently awakened instance; the static SetAsixVisible forwards to it.
        /// </summary>
        private static ScaleCtrlSimplify _instance;

        /// <summary>
        /// Registers undo/redo listeners, loads the handle prefab, line textures and material, and
        /// creates the handle instance hidden until a target is set.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _instance = this;

            MessageHelper.AddListener(MessageName.MSG_ON_UNDO, OnUnDoReDo);
            MessageHelper.AddListener(MessageName.MSG_ON_REDO, OnUnDoReDo);

            // 交互缩放物体
            scaleHandlePrefab = VLResManager.Instance.GetPrefab(ResDefine.GameObjectRes.SCALEHANDLEPREFAB);

            // 贴图 未过滤
            dottedLineTexture = VLResManager.Instance.GetTexture(ResDefine.TextureRes.DOTTEDLINETEXTURE);
            lineTexture = VLResManager.Instance.GetTexture(ResDefine.TextureRes.LINETEXTURE);
            // 画线材质
            lineMaterial = VLResManager.Instance.GetMaterial(ResDefine.MaterialRes.LINEMATERIAL);

            // 交互界面
            MainCanvas = MonoSingletonBase<EasyGizmoManager>.Instance.GizmoCanvas.GetComponent<Canvas>();
            transHandle = GameObject.Instantiate(scaleHandlePrefab) as GameObject;
            transHandle.SetActive(false);
        }

        //单例模式下被设置为静态方法
        static List<bool> xyzVisible = new List<bool>();
        /// <summary>
        /// Stores the flags in handle order x, y, z, centre. They are static, so flags set before
        /// any instance exists are applied on the next SetSingleObjTarget, and they take effect
        /// only when their count equals the number of handle children.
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
        #endregion

        #region respon FUNCTION

        /// <summary>
        /// After the base call, objTarget is copied into both transTarget and m_goModel, so a model
        /// set earlier through SetModel is replaced; call SetModel after this method.
        /// </summary>
        public override void SetSingleObjTarget(Transform so)
        {
            base.SetSingleObjTarget(so);

            transTarget = objTarget;
            m_goModel = objTarget;

            // Handles, labels and bounds are built only when not yet set up (first target or after
            // DestoryAll); later targets just refresh the ratio and visibility.
            if (!hasInit)
            {
                hasInit = true;
                InitScalePoint();
                SetBoundsVectors();
            }

            InitScaleRation();
            UpdateScaleVisible();
        }

        /// <summary>
        /// 计算控件大小比例系数
        /// </summary>
        private void InitScaleRation()
        {
            // -1 is the sentinel that Update checks; it remains when there is no target or no
            // BoxCollider.
            scaleRatio = -1.0f;

            if (objTarget != null)
            {
                BoxCollider bCollider = objTarget.GetComponent<BoxCollider>();
                if (bCollider != null)
                {
                    Camera mainCam = CameraManager.Instance.MainCam;

                    //获取物体3D空间的顶点 x、y和z轴向量
                    Vector3 up = objTarget.TransformPoint(bCollider.center + Vector3.up * bCollider.size.y);
                    Vector3 right = objTarget.TransformPoint(bCollider.center + Vector3.right * bCollider.size.x);
                    Vector3 forward = objTarget.TransformPoint(bCollider.center + Vector3.forward * bCollider.size.z);

                    //世3D空间转为2D空间
                    Vector2 center = (Vector2)mainCam.WorldToScreenPoint(objTarget.position);
                    Vector2 va_y = (Vector2)mainCam.WorldToScreenPoint(up);
                    Vector2 va_x = (Vector2)mainCam.WorldToScreenPoint(right);
                    Vector2 va_z = (Vector2)mainCam.WorldToScreenPoint(forward);

                    //x、y和z值
                    Vector2 dis_2d_y = va_y - center;
                    // The horizontal screen part is zeroed because Update scales only by vertical
                    // mouse movement, so only vertical screen extent is compared.
                    dis_2d_y.x = 0;

                    Vector2 dis_2d_x = va_x - center;
                    dis_2d_x.x = 0;

                    Vector2 dis_2d_z = va_z - center;
                    dis_2d_z.x = 0;

                    // The largest vertical extent wins. Example: if the three offsets are 120, 40
                    // and 80 pixels high, the ratio is 120, and a later 60 pixel upward drag gives
                    // a delta of 0.5.
                    scaleRatio = dis_2d_y.magnitude;
                    scaleRatio = Mathf.Max(scaleRatio, dis_2d_x.magnitude);
                    scaleRatio = Mathf.Max(scaleRatio, dis_2d_z.magnitude);
                }
            }
        }


        /// <summary>
        /// 子类中通过判断子类 如果要求添加 模型替代碰撞盒 使得模型可点击
        /// </summary>
        public void SetModel(uint _id, Transform _goModel)
        {
            // Replaces the bounds source; UpdateVecData reads it every LateUpdate, so the new
            // model's bounds are used from the next frame on.
            m_goModel = _goModel;
        }

        public void SetFixedMode(int mId = 1)
        {
            curMode = (ScaleMode)mId;
        }

        /// <summary>
        /// 初始化缩放坐标点
        /// </summary>
        private void InitScalePoint()
        {
            // scalePoints is rebuilt here but xyzScalePoints is only appended to; DestoryAll
            // clears both before a rebuild. Each XYZScalePoint id equals its child index.
            scalePoints.Clear();
            if (transHandle == null) transHandle = GameObject.Instantiate(scaleHandlePrefab) as GameObject;
            // With no target the method returns before the handle is activated or any labels are
            // created.
            if (transHandle == null || transTarget == null) return;

            // 激活
            transHandle.gameObject.SetActive(true);
            for (int i = 0; i < transHandle.transform.childCount; i++)
            {
                scalePoints.Add(transHandle.transform.GetChild(i));

                XYZScalePoint xyzpoint = new XYZScalePoint();
                xyzpoint.id = i;
                xyzpoint.ScalePoint = scalePoints[i];
                xyzScalePoints.Add(xyzpoint);
            }

            SetCtrlBtn(scalePoints);

            // The label entries must exist before InitUISize assigns a Text to each of them.
            InitJTGame();
            InitUISize();
        }

        private void InitJTGame()
        {
            // Five entries, matching the four bottom edges and the height line that UpdateScaleVec
            // fills.
            for (int i = 0; i < 5; i++)
            {
                DottedLengthLine line = new DottedLengthLine(i);
                line.id = i;
                lthSizeList.Add(line);
            }
        }

        private void InitUISize()
        {
            // Without a gizmo canvas no label UI is created.
            if(MainCanvas == null) return;
            UIParent = new GameObject("UISize");
            UIParent.transform.parent = MainCanvas.transform;
            UIParent.transform.localPosition = Vector3.zero;
            UIParent.transform.localScale = Vector3.one;
            // Makes the label container the first child, so it renders beneath the canvas's other
            // gizmo UI.
            UIParent.transform.SetAsFirstSibling();

            GameObject resJiajian = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_CenterJiaJian);
            UIAddGame = (GameObject)Instantiate(resJiajian);

            UIAddGame.transform.parent = UIParent.transform;
            UIAddGame.transform.localPosition = Vector3.zero;
            UIAddGame.transform.localScale = Vector3.one;

            UIAddGame.SetActive(false);

            GameObject resScaleLinOne = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_ScaleLineHeight);
            for (int i = 0; i < 5; i++)
            {
                GameObject objGame = (GameObject)Instantiate(resScaleLinOne);

                objGame.transform.SetParent(UIParent.transform);
                objGame.transform.localScale = Vector3.one;
                objGame.transform.localPosition = Vector3.zero;
                objGame.SetActive(false);

                // UpdateScalePoint positions the Text's parent transform, not the Text itself.
                lthSizeList[i].SizeText = objGame.GetComponentInChildren<Text>();
            }
        }

        /// <summary>
        /// 坐标位置关系最少三个默认 Z Y X轴正方向
        /// </summary>
        public void SetBoundsVectors()
        {
            // Creates the world-axis-aligned root that holds all line objects, then measures the
            // model in the target's own frame and builds the lines and labels from its eight
            // corners.
            if (transTarget == null || m_goModel == null) return;
            GameParent = new GameObject("ScaleEditor");

            GameParent.transform.position = transTarget.position;
            GameParent.transform.eulerAngles = Vector3.zero;
            GameParent.transform.localScale = Vector3.one;

            GameParent.layer = TagLayerManager.Instance.GizmoLayerIdx;

            Bounds bounds = SetSenceObjRotation(transTarget, m_goModel.transform);

            // Minimum scales are computed once, from the bounds at setup time.
            CalMinScaleVal(bounds);

            relateVecs = ObjectBoundsMgr.Instance.GetVecs(bounds);//返回的顶点排序 循环上面四个点 循环下面四个点

            UpdateScaleVec(relateVecs);
        }

        /// <summary>
        /// Per-axis floor on localScale that keeps each box side at least minScaleLength long.
        /// Example: a side of 2 at scale 4 gives 0.01 / 2 * 4 = 0.02. An axis already below 0.01
        /// gets 1.0 and is recorded in axisIndex.
        /// </summary>
        private void CalMinScaleVal(Bounds bos)
        {
            if (transTarget == null) return;
            Vector3 oldScl = transTarget.localScale;

            for (int i = 0; i < 3; i++)
            {
                float boundLgt = bos.size[i];
                if (boundLgt < minScaleLength[i])
                {
                    axisIndex = i;
                    minScaleVal[i] = 1.0f;
                }
                else
                {
                    minScaleVal[i] = (minScaleLength[i] / boundLgt) * oldScl[i];
                }
            }
        }

        /// <summary>
        /// 撤销响应事件
        /// </summary>
        private void OnUnDoReDo()
        {
            // Any undo or redo removes the whole gizmo; a target has to be set again afterwards.
            this.DestroyHandle();
        }

        /// <summary>
        /// The control type is forced to Center, so the press drives the handle at the index
        /// CtrlType.Center converts to. The start mouse position is recorded and the near-side
        /// choice frozen, then only the pressed handle and its labels are shown. Handlers are
        /// notified through both OnScaleDownEvent overloads.
        /// </summary>
        public override void OnXYZCtrlDownEvent()
        {
            m_ctrlType = CtrlType.Center;
            base.OnXYZCtrlDownEvent();
            isCalNearPoint = false;
            isPressScale = true;
            mousePos = Input.mousePosition;
            curPointIndex = (int)m_ctrlType;

            // Bounds here come from objTarget itself, not from m_goModel.
            Bounds bos = SetSenceObjRotation(transTarget, objTarget);
            if (curMode == ScaleMode.scaTooltip)
            {
                //tips效果较多的包围盒边线
                this.InitCubeBounds(bos);
            }

            SetXYZWidth(curPointIndex);
            SetSingleTransVisible(curPointIndex);
            MouseEventHandler evenData = base.gameObject.GetComponent<MouseEventHandler>();
            if (evenData != null)
            {
                evenData.OnScaleDownEvent(null);
                evenData.OnScaleDownEvent(null, -1);
            }
        }

        /*
        * 当前操作完成了弹起操作 
        */
        public override void OnXYZCtrlUpEvent()
        {
            base.OnXYZCtrlUpEvent();
        }

        /// <summary>
        /// 本控件按钮弹起
        /// </summary>
        public override void OnButtonUpEvent()
        {
            // Ends the drag: the near-side choice is re-enabled, all handles are restored, and the
            // plus/minus sprite and fixed cube are hidden.
            base.OnButtonUpEvent();

            isPressScale = false;
            isCalNearPoint = true;
            SetAllTransVisible();
            // 5 matches no branch in SetXYZWidth, so every length label is hidden.
            SetXYZWidth(5);

            if (fixedBoundsObj != null)
            {
                fixedBoundsObj.gameObject.SetActive(false);
            }

            if (UIAddGame != null)
            {
                UIAddGame.SetActive(false);
            }

            //事件分发
            MouseEventHandler evenData = base.gameObject.GetComponent<MouseEventHandler>();
            if (evenData != null)
            {
                evenData.OnScaleUpEvent(null);
                evenData.OnScaleUpEvent(null, -1);
            }
        }

        private void InitCubeBounds(Bounds bos)
        {
            if (curMode == ScaleMode.scaTooltip)
            {
                CreateCubeBounds(bos, ref fixedBoundsObj, ref vecLine, "fixedLine");
                fixedBoundsObj.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Computes the scale delta only; it is applied in LateUpdate, after handle positions are
        /// recomputed for the frame.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (!isPressScale) return;

            if (curPointIndex < 0 || curPointIndex > 3) return;

            Vector3 offsetPointer = Input.mousePosition - mousePos;
            // With no mouse movement nothing is computed and isUpdateData stays false.
            if (offsetPointer.sqrMagnitude == 0) return;

            //鼠标按下和移动加锁
            MouseEventHandler evenData = base.gameObject.GetComponent<MouseEventHandler>();
            if (evenData != null)
            {
                // Either drag handler overload can veto the frame by returning false.
                if (!evenData.OnScaleDragEvent(null) || !evenData.OnScaleDragEvent(null, -1))
                {
                    return;
                }
            }

            //从3d坐标转换为2d坐标（屏幕坐标系）
            Vector3 screenPoint = CameraManager.Instance.MainCam.WorldToScreenPoint(transTarget.position);
            // The handle's drag direction projected to screen; its length is used only when
            // scaleRatio is -1.
            Vector3 forwardPoint = CameraManager.Instance.MainCam.WorldToScreenPoint(transTarget.position + xyzScalePoints[curPointIndex].ScaleDir);

            Vector3 forwardVector = forwardPoint - screenPoint;
            forwardVector.z = 0;

            float v = forwardVector.magnitude;
            if (scaleRatio != -1.0f)
            {
                v = scaleRatio;
            }
            // A zero divisor means no delta can be derived, so the frame is skipped.
            if (v == 0) return;

            forwardVector.Normalize();
            forwardVector.x *= offsetPointer.x;
            forwardVector.y *= offsetPointer.y;

            m_delta = Vector3.zero;
            // Only vertical mouse movement counts. Example: with scaleRatio 120 and the mouse 30
            // pixels higher, scaleVal is 0.25, so handle 1 adds 0.25 to y, handle 0 takes 0.25
            // from z, and handle 3 adds 0.25 to all axes.
            float scaleVal = offsetPointer.y / v;

            if (curPointIndex == 0) m_delta.z -= scaleVal;
            if (curPointIndex == 1) m_delta.y += scaleVal;
            if (curPointIndex == 2) m_delta.x += scaleVal;
            if (curPointIndex == 3) m_delta += Vector3.one * scaleVal;

            isUpdateData = true;
        }

        /// <summary>
        /// Only the position follows the target; GameParent keeps zero rotation because the line
        /// points are already computed in world space.
        /// </summary>
        private void UpdateParentPosition()
        {
            if (GameParent != null)
            {
                //物体模型放置后的父物体
                if (GameParent.transform.position != transTarget.position)
                {
                    GameParent.transform.position = transTarget.position;
                }
            }
        }

        /// <summary>
        /// Applies the frame's delta, then raises each non-zero scale axis to its minimum.
        /// </summary>
        private void UpdateObjScaleValue()
        {
            if (isUpdateData)
            {
                isUpdateData = false;
                // Resetting the reference here makes the next Update measure only new movement.
                mousePos = Input.mousePosition;

                // Only a recorded axis index above zero has its delta zeroed.
                if (axisIndex > 0)
                {
                    m_delta[axisIndex] = 0.0f;
                }

                EnsureBottomStatic(m_delta);

                Vector3 oldScl = transTarget.localScale;

                // Example: with minScaleVal.x 0.02 and a new x scale of 0.015, x is set to 0.02;
                // axes at exactly 0 are left alone.
                for (int i = 0; i < 3; i++)
                {
                    if (oldScl[i] == 0) continue;
                    else if (oldScl[i] < minScaleVal[i])
                    {
                        oldScl[i] = minScaleVal[i];
                    }
                }

                transTarget.localScale = oldScl;
            }
        }

        /// <summary>
        /// 放置物体底部紧贴flat（模型中点坐标做基准点）
        /// </summary>
        private void EnsureBottomStatic(Vector3 scaleDelta)
        {
            if (transTarget != null)
            {
                BoxCollider collider = transTarget.GetComponent<BoxCollider>();
                ItemBounds npcBounds = transTarget.GetComponent<ItemBounds>();
                if (collider != null)
                {

                    Vector3 point = collider.center - Vector3.up * collider.size.y * 0.5f;
                    point = transTarget.TransformPoint(point);

                    transTarget.localScale += m_delta;

                    if (npcBounds != null)
                    {
                        // The ItemBounds component is updated between the scale change and the
                        // second measurement.
                        npcBounds.Update();
                    }

                    Vector3 newpoint = collider.center - Vector3.up * collider.size.y * 0.5f;
                    newpoint = transTarget.TransformPoint(newpoint);

                    Vector3 retpoint = point - newpoint;
                    transTarget.position += retpoint;
                }
            }
        }

        /// <summary>
        /// Per-frame order: follow position, place handles from the current corners, apply the
        /// pending scale, then rebuild the corners and lines. When the target is gone, the gizmo is
        /// torn down; this stops repeating once the destroyed GameParent compares equal to null.
        /// </summary>
        public void LateUpdate()
        {
            if (transTarget == null)
            {
                if (GameParent != null) DestoryAll();
                return;
            }

            if (CameraManager.Instance.MainCam == null) return;
            UpdateParentPosition();

            CalculateNear();

            UpdateObjScaleValue();
            UpdateVecData();
            //隐藏物体
            bool targetShown = transTarget.gameObject.activeInHierarchy;
            // Handles and lines follow the target's visibility, and the labels are hidden with it.
            transHandle.SetActive(targetShown);
            GameParent.SetActive(targetShown);
            if (!targetShown)
            {
                UIAddGame.SetActive(false);

                for (int i = 0; i < lthSizeList.Count; i++)
                {
                    lthSizeList[i].SetVisible(false);
                }
            }
        }

        /// <summary>
        /// Draws a cube as discrete point pairs (capacity 24 for its 12 edges) from bounds in the
        /// target's frame, mapped to world by changeRelativeVec. The line is created only when the
        /// ref slot is null and is reused afterwards, and it is kept under GameParent.
        /// </summary>
        private void CreateCubeBounds(Bounds bos, ref Transform trans, ref VectorLine curLine, string name = "line")
        {
            List<Vector3> points = new List<Vector3>(24);
            if (trans == null)
            {
                curLine = new VectorLine(name, points, dottedLineTexture, paintWidth, LineType.Discrete);
                curLine.textureScale = 1;
                curLine.material = lineMaterial;
                curLine.layer = TagLayerManager.Instance.GizmoLayerIdx;
                trans = curLine.rectTransform;
            }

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
        /// 物体正交状态绘画包围盒
        /// </summary>
        private Bounds SetSenceObjRotation(Transform obj, Transform goModel)
        {
            Vector3 neweuler = obj.eulerAngles;
            Vector3 oldPos = obj.position;
            obj.eulerAngles = Vector3.zero;
            obj.position = Vector3.zero;

            Bounds bos = ObjectBoundsMgr.Instance.GetBounds(goModel);

            obj.eulerAngles = neweuler;
            obj.position = oldPos;
            return bos;
        }


        /// <summary>
        /// Needs eight corners and four handles. Bottom corners 4 to 7 form a loop of four edges;
        /// edges 0 and 2 are opposite each other, as are edges 1 and 3. For handles 0 and 2, the
        /// midpoint nearer the camera is chosen (ties go to the first), and that side sets the
        /// handle's direction sign.
        /// </summary>
        private void CalculateNear()
        {
            if (relateVecs.Count != 8) return;

            if (xyzScalePoints.Count != 4) return;

            List<Vector3> vecs = changeRelativeVec(relateVecs);

            List<LengthVector> cenVecs = new List<LengthVector>();
            for (int i = 4; i < vecs.Count; i++)
            {
                // The last corner wraps back to corner 4, closing the bottom loop.
                int end = ((i + 1) == vecs.Count) ? 4 : (i + 1);
                LengthVector lVec = new LengthVector(vecs[i], vecs[end]);
                cenVecs.Add(lVec);
            }

            //计算离相机最近的包围盒点
            if (isCalNearPoint)
            {
                bool isNearX = GetNearVec(cenVecs[0].cenVec, cenVecs[2].cenVec);
                bool isNearY = GetNearVec(cenVecs[1].cenVec, cenVecs[3].cenVec);
                xyzScalePoints[0].Index = isNearX ? 0 : 2;
                xyzScalePoints[0].ScaleDir = isNearX ? transTarget.forward : -transTarget.forward;

                xyzScalePoints[2].Index = isNearY ? 1 : 3;
                xyzScalePoints[2].ScaleDir = isNearY ? transTarget.right : -transTarget.right;

                //y轴正方向
                xyzScalePoints[1].Index = 4;
                xyzScalePoints[1].ScaleDir = transTarget.up;
                xyzScalePoints[3].ScaleDir = transTarget.up;
            }
            else
            {
                // During a drag the choice is frozen; only a missing uniform direction is filled
                // in.
                if (xyzScalePoints[3].ScaleDir == Vector3.zero)
                {
                    xyzScalePoints[3].ScaleDir = transTarget.up;
                }
            }

            xyzPos.Clear();
            int idX = xyzScalePoints[0].Index;
            int idY = xyzScalePoints[2].Index;

            xyzPos.Add(cenVecs[idX].cenVec);
            // Top and bottom centres are midpoints of the diagonal corners 0/2 and 4/6.
            xyzPos.Add((vecs[0] + vecs[2]) / 2);
            xyzPos.Add(cenVecs[idY].cenVec);
            xyzPos.Add((vecs[4] + vecs[6]) / 2);

            //修改文本坐标
            textPos.Clear();
            textPos.Add(xyzPos[0] + new Vector3(0, 0, -m_lineOffset));
            Vector3 offsetVec = (xyzPos[1] + xyzPos[3]) / 2;
            textPos.Add(offsetVec + new Vector3(m_lineOffset, 0, 0));
            textPos.Add(xyzPos[2] + new Vector3(m_lineOffset, 0, 0));

            // The bool conversion is false both for null and for a destroyed object.
            if ((bool)UIAddGame)
            {
                Vector2 endpos1 = GetUIPos(xyzPos[1]);
                Vector2 endpos2 = GetUIPos(xyzPos[3]);

                // The sprite is rotated so its up axis follows the bottom-to-top direction on
                // screen. Example: a top directly right of the bottom gives angle 90 and a
                // negative cross z, so the rotation is -90, turning up to the right.
                Vector3 newqv = endpos1 - endpos2;
                float mangleX = Vector3.Angle(Vector3.up, newqv);
                float tanA = (Vector3.Cross(Vector3.up, newqv)).z > 0 ? mangleX : -mangleX;

                UIAddGame.transform.localPosition = GetUIPos(xyzPos[3]);
                UIAddGame.transform.localEulerAngles = new Vector3(0, 0, tanA);
            }

            //包围盒缩放比最小时间的辅助线
            SetAxisLines(xyzPos);
            UpdateScalePoint();
        }

        /// <summary>
        /// Maps frame points to world space with localScale forced to 1, because the bounds already
        /// include scale; the original scale is restored afterwards. Returns an empty list when
        /// there is no target.
        /// </summary>
        private List<Vector3> changeRelativeVec(List<Vector3> boundVecs)
        {
            if (transTarget == null) return new List<Vector3>();

            if (transTarget.parent == null)
            {
                Vector3 oldScl = transTarget.localScale;

                transTarget.localScale = Vector3.one;
                List<Vector3> newVecs = boundVecs.ConvertAll(x => { return transTarget.TransformPoint(x); });

                transTarget.localScale = oldScl;
                return newVecs;
            }

            Transform oldTrans = transTarget.parent;
            Vector3 oldLocalScale = transTarget.localScale;

            transTarget.localScale = Vector3.one;
            List<Vector3> vecs = boundVecs.ConvertAll(x => { return transTarget.TransformPoint(x); });
            transTarget.SetParent(oldTrans);

            transTarget.localScale = oldLocalScale;
            return vecs;
        }

        /// <summary>
        /// Single-point form of changeRelativeVec, returning Vector3.zero when there is no target.
        /// </summary>
        private Vector3 ChangeSingleVec(Vector3 vec)
        {
            if (transTarget == null) return Vector3.zero;

            if (transTarget.parent == null)
            {
                Vector3 oldScl = transTarget.localScale;

                transTarget.localScale = Vector3.one;
                Vector3 newVecs = transTarget.TransformPoint(vec);

                transTarget.localScale = oldScl;
                return newVecs;
            }

            Transform oldTrans = transTarget.parent;
            Vector3 oldLocalScale = transTarget.localScale;

            transTarget.localScale = Vector3.one;
            Vector3 newVec = transTarget.TransformPoint(vec);
            transTarget.SetParent(oldTrans);

            transTarget.localScale = oldLocalScale;
            return newVec;
        }

        /// <summary>
        /// 判断向量vec1和vec2 那个更加靠近相机
        /// </summary>
        private bool GetNearVec(Vector3 vec1, Vector3 vec2)
        {
            Vector3 cenVec = CameraManager.Instance.MainCam.transform.position;
            float v1Lgt = (cenVec - vec1).magnitude;
            float v2Lgt = (cenVec - vec2).magnitude;
            return v2Lgt >= v1Lgt;
        }


        /// <summary>
        /// 各轴是否可见被事件调用
        /// </summary>
        public void UpdateScaleVisible()
        {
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

        /// <summary>
        /// Places the handles and label positions. Side handles 0 to 2 use anchors pushed out to at
        /// least m_scaleMin from the bottom centre; index 3 uses the bottom centre. Label 4 has no
        /// handle and only moves its text.
        /// </summary>
        private void UpdateScalePoint()
        {
            if (xyzPos.Count != 4) return;

            Vector3 centerPos = xyzPos[3];
            for (int i = 0; i < lthSizeList.Count; i++)
            {
                if (i < scalePoints.Count)
                {
                    if (i < 3)
                    {
                        Vector3 extendPoint = GetExtendPoint(centerPos, xyzPos[i], m_scaleMin);
                        // The anchor is replaced by the point on the camera's line of sight at a
                        // fixed distance, so each handle keeps a constant screen size over its
                        // anchor. It is set as localPosition, so this holds only while transHandle
                        // sits at the origin untransformed.
                        scalePoints[i].localPosition = GetScaleEyePosition(extendPoint);
                    }
                    else
                    {
                        scalePoints[i].localPosition = GetScaleEyePosition(xyzPos[i]);
                    }
                }

                // CenterVec is stored in the target's frame by CreatSize, so it is mapped to world
                // before being converted to canvas space.
                Vector3 uiPos = ChangeSingleVec(lthSizeList[i].CenterVec);
                if (lthSizeList[i].SizeText != null)
                {
                    Transform uiTrans = lthSizeList[i].SizeText.transform;
                    if (uiTrans != null && uiTrans.parent != null)
                    {
                        uiTrans.parent.localPosition = GetUIPos(uiPos);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes endVec along the same direction to exactly distance when it is closer but not
        /// equal to staVec. Example: start (0,0,0), end (0.1,0,0), distance 0.305 gives
        /// (0.305,0,0); longer or zero-length spans return endVec unchanged.
        /// </summary>
        private Vector3 GetExtendPoint(Vector3 staVec, Vector3 endVec, float distance)
        {
            Vector3 curVec = endVec;
            Vector3 dirVec = endVec - staVec;
            float lgt = dirVec.magnitude;

            if ((lgt > 0) && (lgt < distance))
            {
                curVec = staVec + (distance / lgt) * dirVec;
            }

            return curVec;
        }

        /// <summary>
        /// Returns the point fHandleCameraDis along the ray from the main camera towards _pos.
        /// </summary>
        private Vector3 GetScaleEyePosition(Vector3 _pos)
        {
            Vector3 dirVec = (_pos - CameraManager.Instance.MainCam.transform.position).normalized;
            Vector3 retPos = CameraManager.Instance.MainCam.transform.position + dirVec * fHandleCameraDis;
            return retPos;
        }

        /// <summary>
        /// 获取UI空间的点位
        /// </summary>
        private Vector2 GetUIPos(Vector3 _pos)
        {
            Vector3 screenPos = CameraManager.Instance.MainCam.WorldToScreenPoint(_pos);

            if (uCamera == null) uCamera = CameraManager.Instance.GizmoCam;
            if (uiTransform == null) uiTransform = MainCanvas.GetComponent<RectTransform>();
            Vector2 uiPos = Vector2.zero;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiTransform, screenPos, uCamera, out uiPos);

            return uiPos;
        }

        /// <summary>
        /// Rebuilds the dotted box lines and all five dimension lines from eight frame corners. The
        /// lines get world points, while the dimension data stays in the frame because CreatSize
        /// converts it itself.
        /// </summary>
        public void UpdateScaleVec(List<Vector3> boundVecs)
        {
            if (boundVecs.Count != 8) return;

            List<Vector3> vecs = changeRelativeVec(boundVecs);

            Vector3 cenUpVec = (vecs[0] + vecs[2]) / 2;
            Vector3 cenLowVec = (vecs[4] + vecs[6]) / 2;


            List<LengthVector> cenVecList = new List<LengthVector>();
            List<Vector3> cenVecs = new List<Vector3>();
            for (int i = 4; i < boundVecs.Count; i++)
            {
                int end = ((i + 1) == vecs.Count) ? 4 : (i + 1);
                LengthVector lVec = new LengthVector(boundVecs[i], boundVecs[end]);

                cenVecList.Add(lVec);
                cenVecs.Add(vecs[i]);
            }

            // Bottom corners are passed in world space.
            SetBoundsScaleLines(cenUpVec, cenLowVec, cenVecs);

            //加签距离必须保持包围盒前后对应
            Vector3 up = (boundVecs[0] + boundVecs[2]) / 2;
            Vector3 low = (boundVecs[4] + boundVecs[6]) / 2;
            // The height line runs from bottom centre to top centre and becomes label 4.
            LengthVector lxVec = new LengthVector(low, up);

            cenVecList.Add(lxVec);

            for (int i = 0; i < cenVecList.Count && i < lthSizeList.Count; i++)
            {
                CreatSize(cenVecList[i], lthSizeList[i]);
            }
        }

        /// <summary>
        /// Builds one dimension line as three discrete segments: an extension tick at each end,
        /// offset m_lineOffset along AsixOffset, and a dimension line halfway along the ticks. The
        /// label shows curLength with two decimals and a trailing m, so 1.5 becomes 1.50m.
        /// </summary>
        public void CreatSize(LengthVector xyzVec, DottedLengthLine lgtLine)
        {
            Vector3 upVec = xyzVec.staVec + m_lineOffset * lgtLine.AsixOffset;
            Vector3 downVec = xyzVec.endVec + m_lineOffset * lgtLine.AsixOffset;

            lgtLine.SizeText.text = xyzVec.curLength.ToString("#0.00m");
            Vector3 uiPos = (upVec + downVec) / 2;
            lgtLine.CenterVec = uiPos;

            Vector3 offsetVec1 = (xyzVec.staVec + upVec) / 2;
            Vector3 offsetVec2 = (xyzVec.endVec + downVec) / 2;

            List<Vector3> lColiders = new List<Vector3>();
            lColiders.Add(xyzVec.staVec);
            lColiders.Add(upVec);
            lColiders.Add(xyzVec.endVec);
            lColiders.Add(downVec);
            lColiders.Add(offsetVec1);
            lColiders.Add(offsetVec2);

            List<Vector3> nPoints = changeRelativeVec(lColiders);

            if (lgtLine.VecTrans == null)
            {
                VectorLine curLine = new VectorLine(lgtLine.Name, nPoints, lineTexture, 2.0f, LineType.Discrete);
                curLine.textureScale = 1;
                curLine.layer = TagLayerManager.Instance.GizmoLayerIdx;
                curLine.material = lineMaterial;
                lgtLine.VecLine = curLine;
                lgtLine.VecTrans = curLine.rectTransform;
                // A new line starts hidden.
                curLine.rectTransform.gameObject.SetActive(false);
            }

            lgtLine.VecTrans.position = Vector3.zero;
            lgtLine.VecLine.points3 = nPoints;
            lgtLine.VecLine.SetColor(Color.white);
            lgtLine.VecLine.Draw3DAuto();
            if (!lgtLine.VecTrans.IsChildOf(GameParent.transform))
            {
                lgtLine.VecTrans.SetParent(GameParent.transform);
            }

        }

        /// <summary>
        /// Builds point pairs: the vertical centre segment, then the four bottom edges closed back
        /// to the first corner, so four corners give ten points.
        /// </summary>
        public void SetBoundsScaleLines(Vector3 upCenter, Vector3 lowCenter, List<Vector3> lowVexs)
        {
            if (variableBoundsObj != null)
            {
                // The line is moved out to GameParent's parent before redrawing and reattached at
                // the end, both with SetParent.
                variableBoundsObj.SetParent(GameParent.transform.parent);
            }

            List<Vector3> points = new List<Vector3>();
            points.Add(lowCenter);
            points.Add(upCenter);

            for (int i = 0; i < lowVexs.Count; i++)
            {
                if (i == (lowVexs.Count - 1))
                {
                    points.Add(lowVexs[i]);
                    points.Add(lowVexs[0]);
                    break;
                }
                points.Add(lowVexs[i]);
                points.Add(lowVexs[i + 1]);
            }

            if (variableBoundsObj == null)
            {
                variableBoundsLine = new VectorLine("variableLine", points, dottedLineTexture, paintWidth, LineType.Discrete);
                variableBoundsLine.material = lineMaterial;
                variableBoundsLine.layer = TagLayerManager.Instance.GizmoLayerIdx;
                variableBoundsObj = variableBoundsLine.rectTransform;
            }

            variableBoundsLine.textureScale = 1;
            variableBoundsObj.position = Vector3.zero;
            variableBoundsLine.SetColor(lineColor);
            variableBoundsLine.points3 = points;
            variableBoundsLine.Draw3DAuto();

            if (!variableBoundsObj.IsChildOf(GameParent.transform))
            {
                variableBoundsObj.SetParent(GameParent.transform);
            }
        }

        /// <summary>
        /// 物体轴与包围盒过近时
        /// </summary>
        public void SetAxisLines(List<Vector3> xyzVecs)
        {
            if (xyzVecs == null || xyzVecs.Count != 4) return;

            Vector3 axis = xyzVecs[3];
            List<Vector3> xyzPoints = new List<Vector3>();
            for (int i = 0; i < 3; i++)
            {
                float distance = (xyzVecs[i] - axis).magnitude;
                if (distance < m_scaleMin)
                {
                    xyzPoints = GetAxisLine(xyzVecs);
                    ShowAxisLines(xyzPoints);
                    return;
                }
            }

            ShowAxisLines(xyzPoints);
        }

        /// <summary>
        /// Returns six points, one extended-anchor and centre pair per side axis, or an empty list
        /// for bad input.
        /// </summary>
        private List<Vector3> GetAxisLine(List<Vector3> xyzVecs)
        {
            List<Vector3> retVec = new List<Vector3>();
            if (xyzVecs != null && xyzVecs.Count == 4)
            {
                Vector3 axis = xyzVecs[3];
                for (int i = 0; i < 3; i++)
                {
                    Vector3 xyzPoint = GetExtendPoint(axis, xyzVecs[i], m_scaleMin);
                    retVec.Add(xyzPoint);
                    retVec.Add(axis);
                }
            }

            return retVec;
        }

        /// <summary>
        /// The line is created once and then redrawn with a copy of the given points.
        /// </summary>
        public void ShowAxisLines(List<Vector3> xyzPoints)
        {
            if (GameParent == null || xyzPoints == null) return;
            List<Vector3> boundPoints = new List<Vector3>();
            boundPoints.AddRange(xyzPoints);

            if (axisBoundsObj == null)
            {
                axisLine = new VectorLine("axisLine", boundPoints, dottedLineTexture, paintWidth, LineType.Discrete);
                axisLine.material = lineMaterial;
                axisLine.layer = TagLayerManager.Instance.GizmoLayerIdx;
                axisBoundsObj = axisLine.rectTransform;
            }

            axisBoundsObj.position = Vector3.zero;
            axisLine.textureScale = 1;
            axisLine.SetColor(lineColor);
            axisLine.points3 = boundPoints;
            axisLine.Draw3DAuto();

            if (!axisBoundsObj.IsChildOf(GameParent.transform))
            {
                axisBoundsObj.SetParent(GameParent.transform);
            }
        }
        #endregion

        #region update FUNCTION
        /// <summary>
        /// Remeasures the box every frame, so lines and labels follow the scale just applied.
        /// </summary>
        public void UpdateVecData()
        {
            if (transTarget == null || m_goModel == null) return;
            Bounds bos = SetSenceObjRotation(transTarget, m_goModel.transform);
            relateVecs = ObjectBoundsMgr.Instance.GetVecs(bos);
            UpdateScaleVec(relateVecs);
        }
        #endregion

        #region destroy FUNCTION
        public override void DestroyHandle()
        {
            DestoryAll();
        }

        /// <summary>
        /// Destroy is deferred by Unity. Resetting hasInit and clearing the lists makes the next
        /// SetSingleObjTarget rebuild everything, and the nulled line transforms make new lines get
        /// created.
        /// </summary>
        public void DestoryAll()
        {
            transTarget = null;
            hasInit = false;
            UnityEngine.Object.Destroy(this.GameParent);
            UnityEngine.Object.Destroy(this.UIParent);
            UnityEngine.Object.Destroy(this.transHandle);

            this.scalePoints.Clear();
            this.xyzScalePoints.Clear();
            this.lthSizeList.Clear();

            UIAddGame = null;

            this.axisBoundsObj = null;
            this.variableBoundsObj = null;
            this.fixedBoundsObj = null;
            this.staBoundsObj = null;

            // Unloads assets no longer referenced, such as those of the destroyed objects.
            Resources.UnloadUnusedAssets();
        }
        #endregion

        #region update show FUNCTION
        /// <summary>
        /// Hides all five labels, then shows those for the given handle: depth shows the label on
        /// the edge the width handle uses, width shows the one on the depth handle's edge, height
        /// shows label 4, uniform shows all three. Any other index leaves them hidden.
        /// </summary>
        private void SetXYZWidth(int _index)
        {
            if (this.lthSizeList.Count != 5 && xyzScalePoints.Count != 4) return;

            int xID = xyzScalePoints[0].Index;
            int yID = xyzScalePoints[2].Index;

            for (int i = 0; i < lthSizeList.Count; i++)
            {
                lthSizeList[i].SetVisible(false);
            }

            if (_index == 0) lthSizeList[yID].SetVisible(true);
            else if (_index == 1) lthSizeList[4].SetVisible(true);
            else if (_index == 2) lthSizeList[xID].SetVisible(true);
            else if (_index == 3)
            {
                lthSizeList[xID].SetVisible(true);
                lthSizeList[yID].SetVisible(true);
                lthSizeList[4].SetVisible(true);
            }
        }

        /// <summary>
        /// Shows only the pressed handle, tinted with the hover colour; the uniform handle also
        /// shows the plus/minus sprite.
        /// </summary>
        private void SetSingleTransVisible(int _index)
        {
            for (int i = 0; i < scalePoints.Count; i++)
            {
                scalePoints[i].gameObject.SetActive(false);
            }

            scalePoints[_index].gameObject.SetActive(true);
            scalePoints[_index].GetComponent<Renderer>().material.color = hoverColor;

            if (_index == 3 && (bool)UIAddGame) UIAddGame.SetActive(true);
        }
        #endregion

        /// <summary>
        /// Any hit on the gizmo layer counts as hover and returns true, even if it is not a handle;
        /// with no hit and no active drag the highlight is reset.
        /// </summary>
        public override bool IsMouseHover()
        {
            GameObject objHit;
            if (SE_BaseFunction.CamareMouseRaycast(CameraManager.Instance.MainCam, out objHit, TagLayerManager.Instance.GizmoLayerIdx))
            {
                OnHoverScalePoint(objHit);
                return true;
            }

            if (!isPressScale)
            {
                CancelHover();
            }
            return false;
        }

        /// <summary>
        /// Highlights a hovered handle and shows its labels; a hit on anything else resets the
        /// highlight unless a drag is active.
        /// </summary>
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
            int index = scalePoints.IndexOf(sPoint.transform);
            scalePoints[index].GetComponent<Renderer>().material.color = hoverColor;
            SetXYZWidth(index);
        }

        /// <summary>
        /// SetAllTransVisible activates every handle, so the visibility flags are reapplied right
        /// after it, and then the labels are hidden.
        /// </summary>
        private void CancelHover()
        {
            SetAllTransVisible();
            UpdateScaleVisible();
            SetXYZWidth(5);
        }


        /// <summary>
        /// Resets handle colours: the last handle (the uniform one) is yellow, the others white.
        /// </summary>
        public void SetAllTransVisible()
        {
            for (int i = 0; i < scalePoints.Count; i++)
            {
                if (scalePoints[i] != null)
                {
                    scalePoints[i].gameObject.SetActive(true);
                    Renderer rd = scalePoints[i].GetComponent<Renderer>();
                    if (rd != null)
                    {
                        rd.material.color = Color.white;
                        if (i == scalePoints.Count - 1) rd.material.color = Color.yellow;
                    }
                }
            }
        }

        /// <summary>
        /// Destroying the component removes its gizmo objects and clears its state through
        /// DestoryAll.
        /// </summary>
        protected override void OnDestroy()
        {
            DestoryAll();
        }
    }
}
