/*
 * Data classes handed to gizmo behaviours' mouse down, drag and up handlers. GizmoInfo carries the
 * control object, the objects to act on and the camera; the subclasses add rotate, scale and
 * shortcut data, and a handler casts the base instance to the kind it needs, as ShortcutAxisMove
 * does with ShortcutAxisMoveGizmoInfo. GizmoTransfromInfo holds one transform's values taken at a
 * press.
 */
using UnityEngine;
using System.Collections.Generic;
using BoundsInfo = PriviZo.ShapeComponent.BoundsInfo;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;

namespace BasicOperation
{
    public class GizmoInfo
    {
        /// <summary>
        /// In AxisMove the movement of this object sets the offset applied to all objects.
        /// </summary>
        public GameObject controlObj = null;
        /// <summary>
        /// The objects acted on; AxisMove and ShortcutAxisMove key their press snapshots by these.
        /// </summary>
        public GameObject[] allObjs = null;
        public Camera camera = null;
        public GizmoControlType controlType;
        public GizmoControlBounds screenBounds = default(GizmoControlBounds);
    }

    public class RotateGizmoInfo : GizmoInfo
    {
        public GIZMOROTDIR rotateDirection;
        public Vector3 prevMousePos = Vector3.zero;
        public Vector3 nowMousePos = Vector3.zero;
        public float xMove = 0;
        public float yMove = 0;
        public MonGizmoScript monGizmoScript = null;
        public bool isCurrentFacedWithCam = false;
    }

    public class ScaleGizmoInfo : GizmoInfo
    {
        /// <summary>
        /// 鼠标下落在哪个箭头
        /// </summary>
        public GizmoOperateDirection selectDirection = GizmoOperateDirection.None;
        /// <summary>
        /// 当下操作方向
        /// </summary>
        public GizmoOperateDirection operateDirection;
        public PrevScaleInfo[] prevScaleInfos = null;
        /// <summary>
        /// 记录鼠标离中心点的距离
        /// </summary>
        public Dictionary<Transform, ScaleGizmoBehaviour.FloatChange> dicScaleInfo = null;
        /// <summary>
        /// 记录每个选中物体的bound
        /// </summary>
        public Dictionary<Transform, BoundsInfo> dicBoundsInfo = null;
    }

    public class ShortcutAxisMoveGizmoInfo : GizmoInfo
    {
        /// <summary>
        /// In ShortcutAxisMove, true reverses the step along the move direction.
        /// </summary>
        public bool forward = false;
        /// <summary>
        /// Screen point whose camera ray gives ShortcutAxisMove its move direction.
        /// </summary>
        public Vector2 screenPoint = Vector2.zero;
    }

    public class ShortcutAxisScaleGizmoInfo : ScaleGizmoInfo
    {
        public bool isSlowly = false;
        public bool isExpand = false;
    }

    public class ShortcutRotateGizmoInfo : GizmoInfo
    {
        public GIZMOROTDIR rotateDirection;
        public bool addAngle;
        public bool rotateSlowly = false;
    }

    /// <summary>
    /// AxisMove reads localPosition from this snapshot at the release, ShortcutAxisMove reads
    /// position.
    /// </summary>
    public class GizmoTransfromInfo
    {
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale;
        public Vector3 position;
        public Quaternion rotation;
    }
}
