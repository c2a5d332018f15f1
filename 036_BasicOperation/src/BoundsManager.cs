/*
 * Measures objects and points against the main camera's viewport on screen, and builds and reads
 * box colliders that frame models. Most queries first gather handle points for a selection: a
 * RectTransform contributes BoundsInfo.scaleballLocation, and any other object with a BoxCollider
 * contributes the eight world-space corners from GetGObjPointsPos. CalculateBoundsOfPosInScreen or
 * CalcPointsRect then reduce those points to four extreme points. The checks compare those points
 * with the edit-area rectangle from EidtAreaBounds, which is rebuilt from Screen size and the
 * camera rect on every read. A separate path, AddBoxCollider2GObjRecursive, detaches a model,
 * resets its transform, fits one BoxCollider around all its renderers and then restores the
 * transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CanvasPlugin;
using BoundsInfo = PriviZo.ShapeComponent.BoundsInfo;
using MeshHelper = PriviZo.ShapeComponent.MeshHelper;

namespace BasicOperation
{
    /// <summary>
    /// Reached only through Instance, since the constructor is private. The edit-area values are
    /// read fresh from the camera on each use, so results follow resolution or viewport changes
    /// without any refresh call.
    /// </summary>
    public class BoundsManager
    {
        /// <summary>
        /// Directions reported by CheckBounds and CheckBoundsWithPointList. A list holds one entry
        /// per side crossed, so a selection larger than the area can report both up and down; none
        /// is not added by any method in this class.
        /// </summary>
        public enum OutBoundsType
        {
            up, down, left, right, none
        }

        /// <summary>
        /// Selects the rectangle returned by GetBoundsByType; editArea is the only value and maps
        /// to EidtAreaBounds.
        /// </summary>
        public enum BoundsType
        {
            editArea,
        }

        public enum CheckBoundsType
        {
            XYDrag
        }
        private static BoundsManager _instance;
        private static readonly object locker = new object();
        private Plane m_plane;
        private Ray m_ray;

        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock once the instance
        /// exists, and the inner test stops two threads that both passed the outer test from each
        /// constructing one.
        /// </summary>
        public static BoundsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new BoundsManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Tolerance in screen pixels for every edge test: a point counts as out only when it
        /// passes an edge by at least 0.01. For example, with the top edge at 1080, a top point at
        /// 1080.005 is inside and one at 1080.01 is out.
        /// </summary>
        float offset = 0.01f;//屏幕边界处理
        private BoundsManager()
        {

        }

        private Vector2[] _editAreaBounds;
        /// <summary>
        /// Builds a new four-element array on every read, in screen pixels with the origin at the
        /// bottom-left: 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right. Example: camera
        /// rect (0.2, 0, 0.8, 1) on a 1920x1080 screen gives [2]=(384,0), [3]=(1920,0),
        /// [0]=(384,1080), [1]=(1920,1080). Because the array is rebuilt, a caller that edits it
        /// does not change later results.
        /// </summary>
        public Vector2[] EidtAreaBounds
        {
            get
            {
                Rect r = CameraManager.Instance.MainCam.rect;
                _editAreaBounds = new Vector2[4];
                _editAreaBounds[2] = new Vector2(r.x * Screen.width, r.y * Screen.height);
                _editAreaBounds[3] = new Vector2(_editAreaBounds[2].x + EditAreaWidth, _editAreaBounds[2].y);

                _editAreaBounds[0] = new Vector2(_editAreaBounds[2].x, _editAreaBounds[2].y + EditAreaHeight);
                _editAreaBounds[1] = new Vector2(_editAreaBounds[2].x + EditAreaWidth, _editAreaBounds[2].y + EditAreaHeight);
                return _editAreaBounds;
            }
        }

        private float _editAreaHeight;

        /// <summary>
        /// Viewport height in pixels: the camera rect's normalized height times Screen.height,
        /// recomputed on each read. The backing field only holds the last value computed.
        /// </summary>
        public float EditAreaHeight
        {
            get
            {
                Rect r = CameraManager.Instance.MainCam.rect;
                _editAreaHeight = Screen.height * r.height;
                return _editAreaHeight;
            }
        }

        private float _editAreaWidth;

        /// <summary>
        /// Viewport width in pixels, computed the same way from the rect's normalized width and
        /// Screen.width.
        /// </summary>
        public float EditAreaWidth
        {
            get
            {
                Rect r = CameraManager.Instance.MainCam.rect;
                _editAreaWidth = Screen.width * r.width;
                return _editAreaWidth;
            }
        }

        /// <summary>
        /// Returns null for any value other than editArea, for example an integer cast to
        /// BoundsType, so callers pass editArea.
        /// </summary>
        public Vector2[] GetBoundsByType(BoundsType boundsType)
        {
            switch (boundsType)
            {
                case BoundsType.editArea:
                    return EidtAreaBounds;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Creates a primitive at the given world position and scale for visual checks. Reading
        /// Renderer.material gives this renderer its own material instance, so the color change
        /// does not touch the shared material.
        /// </summary>
        public GameObject TestDrawPrimitiveInPos(Vector3 pos, Vector3 scale, PrimitiveType type, Color color)
        {
            GameObject go = GameObject.CreatePrimitive(type);
            go.transform.position = pos;
            go.transform.localScale = scale;
            go.GetComponent<Renderer>().material.color = color;
            return go;
        }

        /// <summary>
        /// Returns null when the object has no BoxCollider, even if another collider type is
        /// present. With isCorner set, it returns the eight corners from GetGObjPointsPos.
        /// Otherwise it returns six face centers, each the mean of four corners: 0 top (+y), 1
        /// bottom, 2 left (-x), 3 right (+x), 4 back (-z), 5 front (+z), following the corner
        /// labels in GetGObjPointsPos.
        /// </summary>
        public Vector3[] Calc3DHandlerPoints(GameObject gobj, bool isCorner)
        {
            BoxCollider bCollider = gobj.GetComponent<BoxCollider>();
            if (bCollider == null) return null;
            Vector3[] points = GetGObjPointsPos(gobj);
            if (isCorner)
            {
                return points;
            }
            else
            {
                Vector3[] secondaryPoints = new Vector3[6];
                secondaryPoints[0] = (points[4] + points[5] + points[6] + points[7]) * 0.25f;
                secondaryPoints[1] = (points[0] + points[1] + points[2] + points[3]) * 0.25f;
                secondaryPoints[2] = (points[1] + points[2] + points[5] + points[6]) * 0.25f;
                secondaryPoints[3] = (points[0] + points[3] + points[4] + points[7]) * 0.25f;
                secondaryPoints[4] = (points[2] + points[3] + points[6] + points[7]) * 0.25f;
                secondaryPoints[5] = (points[0] + points[1] + points[4] + points[5]) * 0.25f;
                return secondaryPoints;
            }
        }

        /// <summary>
        /// 为复合模型添加包围盒
        /// </summary>
        /// <param name="gobj">模型本体,必须保证模型自己的层级在第一层</param>
        /// <param name="parent">模型父节点</param>
        public BoxCollider AddBoxCollider2GObjRecursive(GameObject gobj, Transform parent)
        {
            // Detaching first makes the stored position, rotation and scale world values.
            // Resetting them below then puts the model at the world origin, unrotated and
            // unscaled, so its world-space renderer bounds equal its local-space extents.
            gobj.transform.SetParent(null);

            //存储模型TRS信息
            Vector3 pos = gobj.transform.position;
            Quaternion rot = gobj.transform.rotation;
            Vector3 scale = gobj.transform.localScale;

            //重置模型TRS信息
            IdentityGObjTRS(gobj);
            // Colliders on the model and its children are removed so the single fitted box
            // replaces them. Object.Destroy is deferred rather than immediate.
            RemoveGObjCollidersRecursive(gobj);

            //计算模型中心点
            Bounds collisionBox = ReEncapsulateObjBoundsRecursive(gobj, string.Empty);
            // Fitting happens while the transform is identity, so the box center and size come out
            // in local units. Restoring the position, rotation and scale afterwards rotates and
            // scales the collider together with the model.
            BoxCollider col = AddBoxColliderByBounds(gobj, collisionBox);

            //还原模型TRS信息
            gobj.transform.position = pos;
            gobj.transform.rotation = rot;
            gobj.transform.localScale = scale;
            // SetParent keeps world position, rotation and scale by default, so the restored world
            // pose survives reattachment and the local values are adjusted to the parent.
            gobj.transform.SetParent(parent);
            return col;
        }

        /// <summary>
        /// 根据物体和子物体自身包围盒（non-dynamics）计算得出物体的包围盒
        /// </summary>
        /// <param name="gobj">物体</param>
        /// <param name="filterTag">过滤掉需要计算的物体</param>
        /// <returns>valid bounds in world space</returns>
        private Bounds ReEncapsulateObjBoundsRecursive(GameObject gobj, string filterTag)
        {
            // Renderer.bounds are world-space axis-aligned boxes, so the result is axis-aligned in
            // world space. A null object gives an empty box at the origin. Renderers whose
            // GameObject carries filterTag are skipped in both passes, and an empty filterTag
            // skips none.
            if (gobj == null) return new Bounds();
            Vector3 totalCenter = Vector3.zero;
            int centerCount = 0;
            Renderer[] rs = gobj.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < rs.Length; i++)
            {
                if (!string.IsNullOrEmpty(filterTag) && rs[i].gameObject.CompareTag(filterTag))
                    continue;
                totalCenter += rs[i].bounds.center;
                centerCount++;
            }
            // The mean of the counted renderers' centers seeds the box. The Encapsulate loop then
            // grows the box over every counted renderer's bounds.
            if (centerCount > 0)
                totalCenter /= centerCount;
            // Seeding with a zero-size box at the mean center keeps the result from stretching to
            // the world origin, which a default Bounds at (0,0,0) would do on the first
            // Encapsulate. With no counted renderers, the result stays a zero-size box at the
            // origin.
            Bounds bBox = new Bounds(totalCenter, Vector3.zero);

            for (int i = 0; i < rs.Length; i++)
            {
                if (!string.IsNullOrEmpty(filterTag) && rs[i].gameObject.CompareTag(filterTag))
                    continue;
                bBox.Encapsulate(rs[i].bounds);
            }
            return bBox;
        }

        /// <summary>
        /// 重置实体的位置、旋转、缩放信息
        /// </summary>
        /// <param name="gobj"></param>
        public void IdentityGObjTRS(GameObject gobj)
        {
            // Sets world position and rotation but local scale. These all match world values only
            // when the object has no parent, as in AddBoxCollider2GObjRecursive.
            if (gobj == null) return;

            gobj.transform.position = Vector3.zero;
            gobj.transform.rotation = Quaternion.identity;
            gobj.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 移除模型子节点存在的包围盒
        /// </summary>
        /// <param name="gobj"></param>
        private void RemoveGObjCollidersRecursive(GameObject gobj)
        {
            if (gobj == null) return;

            // GetComponentsInChildren includes the object itself, so its own colliders are removed
            // too.
            Collider[] cs = gobj.GetComponentsInChildren<Collider>();
            for (int i = 0; i < cs.Length; i++)
            {
                UnityEngine.Object.Destroy(cs[i]);
            }
        }

        /// <summary>
        /// 为模型本体附加自定义包围盒
        /// </summary>
        /// <param name="gobj"></param>
        /// <param name="bounds"></param>
        private BoxCollider AddBoxColliderByBounds(GameObject gobj, Bounds bounds)
        {
            if (gobj == null) return new BoxCollider();

            BoxCollider col = gobj.AddComponent<BoxCollider>();
            // Subtracting the position turns the world center into a local offset. This matches
            // the local frame because the caller reset rotation and scale to identity first; for
            // example, a bounds center of (1,2,3) with position (0,0,0) gives a local center of
            // (1,2,3).
            col.center = bounds.center - gobj.transform.position; //在模型局部坐标中刷新出正确的中心点
            col.size = bounds.size;
            return col;
        }

        /// <summary>
        /// Adds a BoxCollider when none exists, so calling this on a plain object changes it.
        /// Corners go through TransformPoint, so rotation and scale apply and the corners need not
        /// be axis-aligned. Indices 0-3 form the bottom face and 4-7 the top face, with the same x
        /// and z signs as 0-3 in that order.
        /// </summary>
        public Vector3[] GetGObjPointsPos(GameObject gobj)
        {
            if (gobj == null) return null;

            BoxCollider col = gobj.GetComponent<BoxCollider>();
            if (col == null)
                col = gobj.AddComponent<BoxCollider>();

            //计算box碰撞体的8个角点坐标，在父节点中的坐标(已经转换为世界坐标)
            Transform transParent = gobj.transform;
            Vector3 boxCenter = col.center;
            Vector3 boxSize = col.size;
            Vector3[] carBoundsPoints = new Vector3[8];
            carBoundsPoints[0] = transParent.TransformPoint(boxCenter + new Vector3(boxSize.x, -boxSize.y, boxSize.z) * 0.5f);//右下前
            carBoundsPoints[1] = transParent.TransformPoint(boxCenter + new Vector3(-boxSize.x, -boxSize.y, boxSize.z) * 0.5f);//左下前
            carBoundsPoints[2] = transParent.TransformPoint(boxCenter + new Vector3(-boxSize.x, -boxSize.y, -boxSize.z) * 0.5f);//左下后
            carBoundsPoints[3] = transParent.TransformPoint(boxCenter + new Vector3(boxSize.x, -boxSize.y, -boxSize.z) * 0.5f);//右下后
            carBoundsPoints[4] = transParent.TransformPoint(boxCenter + new Vector3(boxSize.x, boxSize.y, boxSize.z) * 0.5f);//右上前
            carBoundsPoints[5] = transParent.TransformPoint(boxCenter + new Vector3(-boxSize.x, boxSize.y, boxSize.z) * 0.5f);//左上前
            carBoundsPoints[6] = transParent.TransformPoint(boxCenter + new Vector3(-boxSize.x, boxSize.y, -boxSize.z) * 0.5f);//左上后
            carBoundsPoints[7] = transParent.TransformPoint(boxCenter + new Vector3(boxSize.x, boxSize.y, -boxSize.z) * 0.5f);//右上后
            return carBoundsPoints;
        }

        /// <summary>
        /// Uses the same corner computation and index order as GetGObjPointsPos, applied to the
        /// given collider and its own transform, without creating anything.
        /// </summary>
        public Vector3[] CalcBoxColliderBounds(BoxCollider boxcollider)
        {
            Vector3[] carBoundsPoints = new Vector3[8];
            //计算box碰撞体的8个角点坐标，在父节点中的坐标(已经转换为世界坐标)
            Transform transParent = boxcollider.transform;
            Vector3 boxCenter = boxcollider.center;
            Vector3 boxSize = boxcollider.size;
            carBoundsPoints[0] = transParent.TransformPoint(boxCenter + new Vector3(boxSize.x, -boxSize.y, boxSize.z) * 0.5f);//右下前
            carBoundsPoints[1] = transParent.TransformPoint(boxCenter + new Vector3(-boxSize.x, -boxSize.y, boxSize.z) * 0.5f);//左下前
            carBoundsPoints[2] = transParent.TransformPoint(boxCenter + new Vector3(-boxSize.x, -boxSize.y, -boxSize.z) * 0.5f);//左下后
            carBoundsPoints[3] = transParent.TransformPoint(boxCenter + new Vector3(boxSize.x, -boxSize.y, -boxSize.z) * 0.5f);//右下后
            carBoundsPoints[4] = transParent.TransformPoint(boxCenter + new Vector3(boxSize.x, boxSize.y, boxSize.z) * 0.5f);//右上前
            carBoundsPoints[5] = transParent.TransformPoint(boxCenter + new Vector3(-boxSize.x, boxSize.y, boxSize.z) * 0.5f);//左上前
            carBoundsPoints[6] = transParent.TransformPoint(boxCenter + new Vector3(-boxSize.x, boxSize.y, -boxSize.z) * 0.5f);//左上后
            carBoundsPoints[7] = transParent.TransformPoint(boxCenter + new Vector3(boxSize.x, boxSize.y, -boxSize.z) * 0.5f);//右上后
            return carBoundsPoints;
        }

        /// <summary>
        /// 获得UI在屏幕上占的宽高
        /// </summary>
        /// <param name="rectTrans"></param>
        /// <param name="cam"></param>
        /// <returns></returns>
        public Vector2 GetUISizeInScreen(RectTransform rectTrans, Camera cam)
        {
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indices 0
            // and 2 are opposite corners. Their screen difference gives width and height, and Abs
            // keeps both non-negative. For a rotated RectTransform this measures the diagonal's
            // screen extents, not the edge lengths.
            Vector2 size = new Vector2();
            Vector3[] worldPoints = new Vector3[4];
            rectTrans.GetWorldCorners(worldPoints);

            Vector3 scr_point1 = RectTransformUtility.WorldToScreenPoint(cam, worldPoints[0]);
            Vector3 scr_point3 = RectTransformUtility.WorldToScreenPoint(cam, worldPoints[2]);
            Vector3 scr_point2 = RectTransformUtility.WorldToScreenPoint(cam, worldPoints[1]);
            Vector3 scr_point4 = RectTransformUtility.WorldToScreenPoint(cam, worldPoints[3]);

            size.x = Mathf.Abs(scr_point3.x - scr_point1.x);
            size.y = Mathf.Abs(scr_point3.y - scr_point1.y);
            return size;
        }

        /// <summary>
        /// 检查 Transform 物体是否越界，复合形状应该取整体四个角点
        /// </summary>
        /// <param name="listTrans"></param>
        /// <returns>越界的方向列表，未越界时为空</returns>
        public List<OutBoundsType> CheckBounds(List<Transform> listTrans, BoundsType boundsType)
        {
            // Each non-null transform contributes points. A RectTransform adds its BoundsInfo
            // scale-handle locations, built here with the transform itself as both arguments. Any
            // other object adds its eight box corners, while objects with a non-box collider or no
            // collider add nothing.
            List<OutBoundsType> isOut = new List<OutBoundsType>();
            List<Vector3> ballList = new List<Vector3>();
            for (int i = 0; i < listTrans.Count; i++)
            {
                if (listTrans[i] == null) continue;
                RectTransform rectTrans = listTrans[i].GetComponent<RectTransform>();
                if (rectTrans != null)
                {
                    BoundsInfo boundsInfo = new BoundsInfo(listTrans[i], listTrans[i], true);
                    ballList.AddRange(boundsInfo.scaleballLocation);
                }
                else
                {
                    Collider col = listTrans[i].GetComponent<Collider>();
                    if (col != null)
                    {
                        ballList.AddRange(Calc3DHandlerPoints(listTrans[i].gameObject, true) ?? new Vector3[0]);
                    }
                }
            }

            // With no points gathered, the empty list is returned, which reads as inside on every
            // side.
            if (ballList.Count <= 0) return isOut;
            //计算传进来物体的屏幕矩形范围
            Vector2[] bounds = CalculateBoundsOfPosInScreen(ballList.ToArray());
            //获得屏幕矩形坐标的范围
            Vector2[] editBounds = GetBoundsByType(boundsType);

            // Each side is tested on its extreme point: top uses the highest point against the
            // top-left y, bottom the lowest against the bottom-right y, left the leftmost against
            // the top-left x, right the rightmost against the bottom-right x. Example: with the
            // area spanning x 384..1920, a leftmost point at x=380 adds left because 380 <=
            // 383.99.
            if (bounds[0].y >= editBounds[0].y + offset)
            {
                isOut.Add(OutBoundsType.up); //超出上边缘
            }
            if (bounds[1].y <= editBounds[3].y - offset)
            {
                isOut.Add(OutBoundsType.down); //超出下边缘
            }
            if (bounds[2].x <= editBounds[0].x - offset)
            {
                isOut.Add(OutBoundsType.left);//超出左边缘
            }
            if (bounds[3].x >= editBounds[3].x + offset)
            {
                isOut.Add(OutBoundsType.right);//超出右边缘
            }
            return isOut;
        }

        /// <summary>
        /// Applies the same four edge tests as CheckBounds to caller-supplied world points. There
        /// is no early return here: an empty list yields four zero points from CalcPointsRect,
        /// which are tested like any others.
        /// </summary>
        public List<OutBoundsType> CheckBoundsWithPointList(List<Vector3> listPoint, BoundsType boundsType)
        {
            List<OutBoundsType> isOut = new List<OutBoundsType>();
            Vector2[] bounds = CalculateBoundsOfPosInScreen(listPoint.ToArray());
            //获得屏幕矩形坐标的范围
            Vector2[] editBounds = GetBoundsByType(boundsType);

            if (bounds[0].y >= editBounds[0].y + offset)
            {
                isOut.Add(OutBoundsType.up); //超出上边缘
            }
            if (bounds[1].y <= editBounds[3].y - offset)
            {
                isOut.Add(OutBoundsType.down); //超出下边缘
            }
            if (bounds[2].x <= editBounds[0].x - offset)
            {
                isOut.Add(OutBoundsType.left);//超出左边缘
            }
            if (bounds[3].x >= editBounds[3].x + offset)
            {
                isOut.Add(OutBoundsType.right);//超出右边缘
            }
            return isOut;
        }

        /// <summary>
        /// 检查各个点是否越界
        /// </summary>
        /// <param name="listPoint"></param>
        /// <param name="boundsType"></param>
        /// <returns></returns>
        public List<bool> GetBoundState(List<Vector3> listPoint, BoundsManager.BoundsType boundsType)
        {
            // Tests each point on its own and returns one flag per input, in the same order. A
            // point is out when it passes any edge by the offset tolerance. The Vector2 conversion
            // drops the WorldToScreenPoint depth, so only projected x and y are judged.
            List<bool> isOut = new List<bool>();
            //获得屏幕矩形坐标的范围
            Vector2[] editBounds = GetBoundsByType(boundsType);

            for (int i = 0; i < listPoint.Count; i++)
            {
                Vector2 scr_point1 = CameraManager.Instance.MainCam.WorldToScreenPoint(listPoint[i]);

                if (scr_point1.y >= editBounds[0].y + offset || scr_point1.y <= editBounds[3].y - offset || scr_point1.x <= editBounds[0].x - offset || scr_point1.x >= editBounds[3].x + offset)
                {
                    isOut.Add(true);
                }
                else
                    isOut.Add(false);
            }
            return isOut;
        }

        /// <summary>
        /// 根据传入物体的顶点计算屏幕上的矩形范围
        /// </summary>
        /// <param name="balls">顶点</param>
        /// <returns>0最上top,1最下bottom,2最左left,3最右right</returns>
        public Vector2[] CalculateBoundsOfPosInScreen(Vector3[] balls)
        {
            // Projects each world point with the main camera; assigning the Vector3 result to a
            // Vector2 drops the depth. Returns null for a null array and four zero points for an
            // empty one.
            if (balls != null)
            {
                Vector2[] screenPoints = new Vector2[balls.Length];
                for (int i = 0; i < balls.Length; i++)
                {
                    screenPoints[i] = CameraManager.Instance.MainCam.WorldToScreenPoint(balls[i]);
                }
                return CalcPointsRect(screenPoints);
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the extreme points themselves, not a rectangle's corners: 0 the highest-y point,
        /// 1 the lowest-y, 2 the lowest-x, 3 the highest-x. Comparisons are strict, so on ties the
        /// first point found wins. Example: (10,5), (2,8), (6,1) give [0]=(2,8), [1]=(6,1),
        /// [2]=(2,8), [3]=(10,5).
        /// </summary>
        private Vector2[] CalcPointsRect(Vector2[] screenPoints)
        {
            if (screenPoints != null)
            {
                Vector2[] rect = new Vector2[4];
                ////赋初值，否则为空默认0，会有问题
                float minX = float.MaxValue;
                float maxX = float.MinValue;
                float minY = float.MaxValue;
                float maxY = float.MinValue;

                for (int j = 0; j < screenPoints.Length; j++)
                {
                    if (screenPoints[j].x < minX)
                    {
                        minX = screenPoints[j].x;
                        rect[2] = screenPoints[j];
                    }
                    if (screenPoints[j].x > maxX)
                    {
                        maxX = screenPoints[j].x;
                        rect[3] = screenPoints[j];
                    }
                    if (screenPoints[j].y < minY)
                    {
                        minY = screenPoints[j].y;
                        rect[1] = screenPoints[j];
                    }
                    if (screenPoints[j].y > maxY)
                    {
                        maxY = screenPoints[j].y;
                        rect[0] = screenPoints[j];
                    }
                }
                return rect;
            }
            return null;
        }

        /// <summary>
        /// Uses the same selection rule and index order as CalcPointsRect, decided on screen
        /// positions, but returns the original world points. An empty input returns four zero
        /// vectors.
        /// </summary>
        public Vector3[] CalculateBoundsOfPosInWorld(Vector3[] balls)
        {
            //TRS变换后8个point的数量
            int length = balls.Length;

            Vector3[] corner = new Vector3[4];
            if (balls.Length == length)
            {
                Vector3[] screenPoints = new Vector3[length];
                for (int i = 0; i < length; i++)
                {
                    screenPoints[i] = CameraManager.Instance.MainCam.WorldToScreenPoint(balls[i]);
                }
                ////赋初值，否则为空默认0，会有问题
                float minX = float.MaxValue;
                float maxX = float.MinValue;
                float minY = float.MaxValue;
                float maxY = float.MinValue;

                for (int j = 0; j < length; j++)
                {
                    if (screenPoints[j].x < minX)
                    {
                        minX = screenPoints[j].x;
                        corner[2] = balls[j];
                    }
                    if (screenPoints[j].x > maxX)
                    {
                        maxX = screenPoints[j].x;
                        corner[3] = balls[j];
                    }
                    if (screenPoints[j].y < minY)
                    {
                        minY = screenPoints[j].y;
                        corner[1] = balls[j];
                    }
                    if (screenPoints[j].y > maxY)
                    {
                        maxY = screenPoints[j].y;
                        corner[0] = balls[j];
                    }
                }
            }
            return corner;
        }

        /// <summary>
        /// !!!!!!!!!!!!!!!!!!注意:只能获得投影在屏幕上的四个角的位置，不是坐标转换到世界空间里的四个坐标
        /// </summary>
        /// <param name="listTrans"></param>
        /// <returns></returns>
        public Vector3[] GetFourCornorPoint(List<Transform> listTrans)
        {
            // Every RectTransform's BoundsInfo here gets the first list element as its second
            // argument, unlike CheckBounds. The result holds world points ordered top, bottom,
            // left, right by their screen position.
            List<Vector3> ballList = new List<Vector3>();
            for (int i = 0; i < listTrans.Count; i++)
            {
                if (listTrans[i] == null) continue;
                RectTransform rectTrans = listTrans[i].GetComponent<RectTransform>();
                if (rectTrans != null)
                {
                    BoundsInfo boundsInfo = new BoundsInfo(listTrans[i], listTrans[0], true);
                    ballList.AddRange(boundsInfo.scaleballLocation);
                }
                else
                {
                    Collider col = listTrans[i].GetComponent<Collider>();
                    if (col != null)
                    {
                        ballList.AddRange(Calc3DHandlerPoints(listTrans[i].gameObject, true) ?? new Vector3[0]);
                    }
                }
            }
            Vector3[] corner = CalculateBoundsOfPosInWorld(ballList.ToArray());
            return corner;
        }

        /// <summary>
        /// 获得选择的物体在屏幕中的矩形范围
        /// </summary>
        /// <param name="listTrans"></param>
        /// <returns></returns>
        public float[] GetTransSizetInScreen(List<Transform> listTrans)
        {
            // Width is rightmost x minus leftmost x, and height is highest y minus lowest y, in
            // screen pixels. An empty selection gives 0 and 0, since all four extreme points are
            // zero.
            float[] rect = new float[2];
            List<Vector3> ballList = new List<Vector3>();

            for (int i = 0; i < listTrans.Count; i++)
            {
                if (listTrans[i] == null) continue;
                RectTransform rectTrans = listTrans[i].GetComponent<RectTransform>();
                if (rectTrans != null)
                {
                    BoundsInfo boundsInfo = new BoundsInfo(listTrans[i], listTrans[0], true);
                    ballList.AddRange(boundsInfo.scaleballLocation);
                }
                else
                {
                    Collider col = listTrans[i].GetComponent<Collider>();
                    if (col != null)
                    {
                        ballList.AddRange(Calc3DHandlerPoints(listTrans[i].gameObject, true) ?? new Vector3[0]);
                    }
                }
            }
            Vector2[] corner = CalculateBoundsOfPosInScreen(ballList.ToArray());
            rect[0] = corner[3].x - corner[2].x;
            rect[1] = corner[0].y - corner[1].y;
            return rect;
        }

        /// <summary>
        /// 获得选择的物体在可编辑区域中的比例
        /// </summary>
        /// <param name="listTrans"></param>
        /// <returns></returns>
        public float[] GetProportionInEditArea(List<Transform> listTrans)
        {
            // Divides the selection's screen size by the edit-area size; for example, 768x540
            // pixels in a 1536x1080 area gives 0.5 and 0.5. Values above 1 mean the selection is
            // larger than the area. A zero-size camera rect makes the float division give Infinity
            // or NaN rather than throw.
            float[] wh = new float[2];
            wh = GetTransSizetInScreen(listTrans); //获得物体矩形大小
            float editHeight = EidtAreaBounds[0].y - EidtAreaBounds[3].y; //获得特殊矩形大小
            float editWidth = EidtAreaBounds[3].x - EidtAreaBounds[0].x;

            wh[0] = wh[0] / editWidth;
            wh[1] = wh[1] / editHeight;
            return wh;
        }

        /// <summary>
        /// fb4389 新手引导中，获取当前物体在屏幕中实际的z轴最低顶点
        /// </summary>
        /// <param name="listTrans"></param>
        /// <returns></returns>
        public Vector3 GetBottomPosInWorld(List<Transform> listTrans)
        {
            // Gathers points the same way as GetFourCornorPoint and returns the world point whose
            // screen projection is lowest (index 1). An empty selection returns Vector3.zero.
            List<Vector3> ballList = new List<Vector3>();
            for (int i = 0; i < listTrans.Count; i++)
            {
                if (listTrans[i] == null) continue;
                RectTransform rectTrans = listTrans[i].GetComponent<RectTransform>();
                if (rectTrans != null)
                {
                    BoundsInfo boundsInfo = new BoundsInfo(listTrans[i], listTrans[0], true);
                    ballList.AddRange(boundsInfo.scaleballLocation);
                }
                else
                {
                    Collider col = listTrans[i].GetComponent<Collider>();
                    if (col != null)
                    {
                        ballList.AddRange(Calc3DHandlerPoints(listTrans[i].gameObject, true) ?? new Vector3[0]);
                    }
                }
            }
            Vector3[] corner = CalculateBoundsOfPosInWorld(ballList.ToArray());
            return corner[1];
        }

        public Vector3 GetBottomPosInWorld(GameObject gobj)
        {
            // Takes points from MeshHelper.CalcScalePoints rather than from colliders, and returns
            // the one that projects lowest on screen.
            BoundsInfo boundsInfo = MeshHelper.CalcScalePoints(gobj.transform);
            Vector3[] corner = CalculateBoundsOfPosInWorld(boundsInfo.scaleballLocation);
            return corner[1];
        }

        /// <summary>
        /// Builds the four corners of a perspective camera's view rectangle at the given distance
        /// along forward; height and width here are half-extents. Unity's fieldOfView is vertical,
        /// so width is derived from height by aspect. Example: fieldOfView 60, distance 10, aspect
        /// 16/9 gives height = 10 x tan 30° ≈ 5.77 and width ≈ 10.26, a rectangle about 20.5 by
        /// 11.5 units.
        /// </summary>
        public Vector3[] GetCameraViewBoundWithDistance(float distance, Camera camera)
        {
            Vector3[] points = new Vector3[4];
            //先算出右上和左下的点
            float halfFOV = (camera.fieldOfView * 0.5f) * Mathf.Deg2Rad;
            float aspect = camera.aspect;
            float height = distance * Mathf.Tan(halfFOV);
            float width = height * aspect;
            points[0] = camera.transform.position - (camera.transform.right * width);
            points[0] += camera.transform.up * height;
            points[0] += camera.transform.forward * distance;//左上

            points[1] = camera.transform.position + (camera.transform.right * width);
            points[1] += camera.transform.up * height;
            points[1] += camera.transform.forward * distance;//右上

            points[2] = camera.transform.position - (camera.transform.right * width);
            points[2] -= camera.transform.up * height;
            points[2] += camera.transform.forward * distance;//左下

            points[3] = camera.transform.position + (camera.transform.right * width);
            points[3] -= camera.transform.up * height;
            points[3] += camera.transform.forward * distance;//右下
            return points;
        }

        /// <summary>
        /// 获得物体在屏幕上四个角的坐标
        /// </summary>
        /// <param name="listTrans"></param>
        /// <returns></returns>
        public Vector2[] GetScreenCornorPoints(List<Transform> listTrans)
        {
            //由List<Transform>转化为List<Vector3>
            List<Vector3> ballList = new List<Vector3>();
            // Gathers points the same way as GetFourCornorPoint but checks the corner array for
            // null before adding. Returns the extreme screen points ordered top, bottom, left,
            // right.
            for (int i = 0; i < listTrans.Count; i++)
            {
                if (listTrans[i] == null) continue;
                RectTransform rectTrans = listTrans[i].GetComponent<RectTransform>();
                if (rectTrans != null)
                {
                    BoundsInfo boundsInfo = new BoundsInfo(listTrans[i], listTrans[0], true);
                    ballList.AddRange(boundsInfo.scaleballLocation);
                }
                else
                {
                    Collider col = listTrans[i].GetComponent<Collider>();
                    if (col != null)
                    {
                        Vector3[] center = Calc3DHandlerPoints(listTrans[i].gameObject, true);
                        if (center != null)
                        {
                            ballList.AddRange(center);
                        }
                    }
                }
            }
            Vector2[] screenPoints = CalculateBoundsOfPosInScreen(ballList.ToArray());

            return screenPoints;
        }

        /// <summary>
        /// Converts each point to screen space one at a time, so an optional ViewCanvasComp on the
        /// main camera can remap it through GetScreenPos before the rectangle is taken.
        /// screenPointOffset is matched to objects by index; objects past its end, or all objects
        /// when it is null, get no offset. The result comes from CalcPointsRect, so it is ordered
        /// top, bottom, left, right.
        /// </summary>
        internal Vector2[] GetScreenCornorPoints(List<GameObject> listObj, Vector2[] screenPointOffset = null)
        {
            //由List<GameObject>转化为List<Vector2>
            List<Vector2> ballList = new List<Vector2>();
            Camera cam = CameraManager.Instance.MainCam;
            ViewCanvasComp cc = cam.gameObject.GetComponent<ViewCanvasComp>();

            for (int i = 0; i < listObj.Count; i++)
            {
                if (listObj[i] == null) continue;
                Vector3 offset = Vector3.zero;
                if (screenPointOffset != null && i < screenPointOffset.Length)
                    offset = (Vector3)screenPointOffset[i];

                RectTransform rectTrans = listObj[i].GetComponent<RectTransform>();
                if (rectTrans != null)
                {
                    BoundsInfo boundsInfo = new BoundsInfo(listObj[i].transform, listObj[0].transform, true);
                    for (int j = 0; j < boundsInfo.scaleballLocation.Length; j++)
                    {
                        Vector3 point = cam.WorldToScreenPoint(boundsInfo.scaleballLocation[j]);
                        if (cc != null)
                            point = (Vector3)cc.GetScreenPos(point.x, point.y, Screen.width, Screen.height);
                        // The Vector2 offset widens to a Vector3 with z = 0, and storing the sum
                        // in the Vector2 list drops depth again, so only x and y are shifted.
                        ballList.Add(point + offset);
                    }
                }
                else
                {
                    Collider col = listObj[i].GetComponent<Collider>();
                    if (col != null)
                    {
                        bool isDynamic = false;
                        ModelBoundsRange mbr = listObj[i].gameObject.GetComponent<ModelBoundsRange>();
                        // Models flagged dynamic by ModelBoundsRange are measured at an enlarged
                        // scale. Local scale is multiplied by DynamicGizmoFrameScale for the
                        // corner calculation and set back right after, so the model ends with its
                        // original scale.
                        if (mbr != null && mbr.IsDynamicModel)
                        {
                            isDynamic = true;
                        }

                        Vector3 localScale = Vector3.one;

                        if (isDynamic)
                        {
                            localScale = listObj[i].gameObject.transform.localScale;
                            listObj[i].gameObject.transform.localScale =
                                listObj[i].gameObject.transform.localScale * BasicOperationPlugin.Instance.GlobalParams.DynamicGizmoFrameScale;
                        }
                        Vector3[] center = Calc3DHandlerPoints(listObj[i].gameObject, true);
                        // Calc3DHandlerPoints returns null for a non-box collider; the loop
                        // condition then adds nothing for that object.
                        for (int j = 0; center != null && j < center.Length; j++)
                        {
                            Vector3 point = cam.WorldToScreenPoint(center[j]);
                            if (cc != null)
                                point = (Vector3)cc.GetScreenPos(point.x, point.y, Screen.width, Screen.height);
                            ballList.Add(point + offset);
                        }
                        if (isDynamic)
                        {
                            listObj[i].gameObject.transform.localScale = localScale;
                        }
                    }
                }
            }
            return CalcPointsRect(ballList.ToArray());
        }

        /// <summary>
        /// 计算该物体中的顶点距离相机最近平面的最小距离
        /// </summary>
        /// <param name="go">计算对象</param>
        /// <param name="targetCamera">目标相机，注意：距离平面是相机的nearclipping平面</param>
        /// <returns>包含最近以及最远距离的二维数组</returns>
        public float[] GetNearestAndFurthestDistFromNearPanelInViewSpace(GameObject go, Camera targetCamera)
        {
            // Returns two zeros for a null object or camera. GetGObjPointsPos adds a BoxCollider
            // to go if it has none, so this query can change the object.
            float[] dist = new float[2];
            if (go == null || targetCamera == null)
                return dist;

            Vector3[] points = BoundsManager.Instance.GetGObjPointsPos(go);
            if (points != null)
            {
                /// <remarks>
                /// 公式：dist = (P - Plane.point) * Plane.normal
                /// 平面的定义：平面上的一点 + 面法线方向
                /// 为了简化计算，故采用“垂直方向投影到相机右向量上获取距离”来进行计算距离
                /// </remarks>
                float minDist = float.MaxValue;
                float maxDist = float.MinValue;
                // The reference point is the center of the near clip plane in world space. For
                // each corner, the component along camera.right is removed and the remaining
                // length kept, so only the up and forward offsets count. Example: camera at the
                // origin facing +z, near plane 0.3, corner (2,1,5.3) gives vector (2,1,5), which
                // becomes (0,1,5) without x, length ≈ 5.10.
                Vector3 nearPanelPosWS = targetCamera.transform.position + targetCamera.transform.forward * targetCamera.nearClipPlane;
                for (int i = 0; i < points.Length; i++)
                {
                    Vector3 distVec = (points[i] - nearPanelPosWS);
                    //将该结果向量（方向朝近平面）投影到近平面法线方向即可得到最近距离
                    distVec = Vector3.ProjectOnPlane(distVec, targetCamera.transform.right);
                    if (distVec.magnitude < minDist)
                    {
                        minDist = distVec.magnitude;
                    }
                    if (distVec.magnitude > maxDist)
                    {
                        maxDist = distVec.magnitude;
                    }
                }
                dist[0] = minDist;
                dist[1] = maxDist;
            }
            return dist;
        }

        /// <summary>
        /// 在项目的Camera View Space中，获取离相机最近的点和离相机最远的点
        /// </summary>
        /// <param name="go"></param>
        /// <param name="targetCamera"></param>
        /// <returns>ViewSpace坐标数组</returns>
        public Vector3[] GetNearstAndFurthestPointInViewSpace(GameObject go, Camera targetCamera)
        {
            // Measures from the camera position rather than the near plane, removing the same
            // right-axis component. It returns the corners as GetGObjPointsPos gives them, which
            // are world-space positions: index 0 the nearest, 1 the furthest. Null inputs give two
            // zero vectors, and on equal distances the first corner wins.
            Vector3[] nearAndFurthestPoints = new Vector3[2];

            if (go == null || targetCamera == null)
                return nearAndFurthestPoints;

            Vector3[] points = BoundsManager.Instance.GetGObjPointsPos(go);
            if (points != null)
            {
                float minDist = float.MaxValue;
                float maxDist = float.MinValue;
                //计算最小距离和最大距离的两个点
                for (int i = 0; i < points.Length; i++)
                {
                    Vector3 distVec = (points[i] - targetCamera.transform.position);
                    distVec = Vector3.ProjectOnPlane(distVec, targetCamera.transform.right); //将该结果向量（方向朝近平面）投影到近平面法线方向即可得到最近距离
                    if (distVec.magnitude < minDist)
                    {
                        minDist = distVec.magnitude;
                        nearAndFurthestPoints[0] = points[i];
                    }
                    if (distVec.magnitude > maxDist)
                    {
                        maxDist = distVec.magnitude;
                        nearAndFurthestPoints[1] = points[i];
                    }
                }
            }

            return nearAndFurthestPoints;
        }
    }
}
