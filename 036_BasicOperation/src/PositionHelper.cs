/*
 * Converts between canvas, screen and world positions and derives reference points on objects from
 * their BoxCollider: the center, the bottom, and the four corners of the box face spanned by the
 * object's right and up axes, plus the eight outline points a 2D gizmo handles. In the point
 * getters, objects without a BoxCollider get one from BoundsManager.AddBoxCollider2GObjRecursive,
 * which changes the object; Get2DBounds and Get2DBoundByOpDirection instead return an empty list
 * or zero. Canvas positions here are measured from the canvas center.
 */
using System.Collections.Generic;
using UnityEngine;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;

namespace BasicOperation
{
    public static class PositionHelper
    {
        public const float MENU_WIDTH = 164;
        public const float ScressXoffset = 0;
        public const float ScreenYoffset = 0;

        /// <summary>
        /// 判断一个物体是不是3D物体
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        public static bool Is3DGameObject(GameObject go)
        {
            // Only the presence of a RectTransform is checked: UI objects have one, so anything
            // without it counts as 3D.
            RectTransform rect = go.GetComponent<RectTransform>();
            if (rect == null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// UI转屏幕
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="canvas"></param>
        /// <returns></returns>
        public static Vector2 CanvasToScreenPos(Vector3 pos, RectTransform canvas)
        {
            // pos is measured from the canvas center; dividing by the canvas size and adding 0.5
            // gives a 0..1 fraction, which is then scaled to pixels. Example: a 1920×1080 canvas
            // and screen with pos (480,0) give (0.75·1920, 0.5·1080) = (1440, 540).
            Vector2 ret = new Vector2((pos.x / canvas.sizeDelta.x + 0.5f) * Screen.width, (pos.y / canvas.sizeDelta.y + 0.5f) * Screen.height);
            return ret;
        }

        public static Vector3 GetGObjCenterPosition(GameObject targetGo)
        {
            Vector3 centerPos = Vector3.zero;
            if (targetGo == null)
            {
                return centerPos;
            }
            var boxCollider = targetGo.GetComponent<BoxCollider>();
            // A collider is added when missing, so calling this changes the object.
            if (boxCollider == null)
                boxCollider = BoundsManager.Instance.AddBoxCollider2GObjRecursive(targetGo, targetGo.transform.parent);

            // bounds is the world-space axis-aligned box; its center follows the collider under
            // rotation, while the getters below take their extents from the local size instead.
            centerPos = boxCollider.bounds.center;

            return centerPos;
        }

        /// <summary>
        /// 获得一个任何物体最底部的点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Vector3 GetGObjBottomPos(GameObject obj)
        {
            Vector3 posResult = Vector3.zero;
            // A null object returns Vector3.zero rather than throwing.
            if (obj == null)
            {
                return posResult;
            }
            BoxCollider boxCollider = obj.GetComponent<BoxCollider>();
            if (boxCollider == null)
                boxCollider = BoundsManager.Instance.AddBoxCollider2GObjRecursive(obj, obj.transform.parent);

            // If AddBoxCollider2GObjRecursive gives back null, this falls through to Vector3.zero.
            if (boxCollider != null)
            {
                // The center is looked up again through GetGObjCenterPosition, which finds the
                // collider that is now present.
                Vector3 centerPos = GetGObjCenterPosition(obj);

                Vector3 lossyScale = obj.transform.lossyScale;
                Vector3 size = boxCollider.size * 0.5f;
                float halfok = 1;

                // This is half the collider's local height times the world scale. Example: size.y
                // 2 and lossyScale.y 3 give 3, so the bottom is 3 units along -up from the center.
                halfok = size.y * lossyScale.y;

                // The offset follows the object's own up axis, so a tilted object gets its bottom
                // along that tilt, not straight down in world Y.
                Vector3 changePos = obj.transform.up.normalized * (halfok);
                posResult = centerPos - changePos;
                return posResult;
            }

            return posResult;
        }

        /// <summary>
        /// 获得一个任何物体左上角的点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Vector3 GetGObjUpperLeftPos(GameObject obj)
        {
            Vector3 posResult = Vector3.zero;
            if (obj == null)
            {
                return posResult;
            }
            BoxCollider boxCollider = obj.GetComponent<BoxCollider>();
            if (boxCollider == null)
                boxCollider = BoundsManager.Instance.AddBoxCollider2GObjRecursive(obj, obj.transform.parent);

            if (boxCollider != null)
            {
                Vector3 centerPos = GetGObjCenterPosition(obj);

                Vector3 lossyScale = obj.transform.lossyScale;
                Vector3 size = boxCollider.size * 0.5f;
                float halfok = 1;
                float halfok1 = 1;

                halfok = size.y * lossyScale.y;
                halfok1 = size.x * lossyScale.x;

                Vector3 changePos1 = obj.transform.right.normalized * (halfok1);
                // right and up are unit vectors here, so the corner lies half the scaled width and
                // half the scaled height from the center; with size (2,4) and unit scale that is 1
                // along right and 2 along up.
                Vector3 changePos = obj.transform.up.normalized * (halfok);
                // The offset is +up and −right, as Get2DBoundByOpDirection's UpperLeft. The other
                // corner getters use +up +right, −up −right and −up +right, each with the same half
                // extents.
                posResult = centerPos + changePos - changePos1;
                return posResult;
            }

            return posResult;
        }

        /// <summary>
        /// 获得一个任何物体右上角的点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Vector3 GetGObjUpperRightPos(GameObject obj)
        {
            Vector3 posResult = Vector3.zero;
            if (obj == null)
            {
                return posResult;
            }
            BoxCollider boxCollider = obj.GetComponent<BoxCollider>();
            if (boxCollider == null)
                boxCollider = BoundsManager.Instance.AddBoxCollider2GObjRecursive(obj, obj.transform.parent);

            if (boxCollider != null)
            {
                Vector3 centerPos = GetGObjCenterPosition(obj);

                Vector3 lossyScale = obj.transform.lossyScale;
                Vector3 size = boxCollider.size * 0.5f;
                float halfok = 1;
                float halfok1 = 1;

                halfok = size.y * lossyScale.y;
                halfok1 = size.x * lossyScale.x;

                Vector3 changePos1 = obj.transform.right.normalized * (halfok1);
                Vector3 changePos = obj.transform.up.normalized * (halfok);
                posResult = centerPos + changePos + changePos1;
                return posResult;
            }

            return posResult;
        }

        /// <summary>
        /// 获得一个任何物体左下角的点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Vector3 GetGObjLowerLeftPos(GameObject obj)
        {
            Vector3 posResult = Vector3.zero;
            if (obj == null)
            {
                return posResult;
            }
            BoxCollider boxCollider = obj.GetComponent<BoxCollider>();
            if (boxCollider == null)
                boxCollider = BoundsManager.Instance.AddBoxCollider2GObjRecursive(obj, obj.transform.parent);

            if (boxCollider != null)
            {
                Vector3 centerPos = GetGObjCenterPosition(obj);

                Vector3 lossyScale = obj.transform.lossyScale;
                Vector3 size = boxCollider.size * 0.5f;
                float halfok = 1;
                float halfok1 = 1;

                halfok = size.y * lossyScale.y;
                halfok1 = size.x * lossyScale.x;

                Vector3 changePos1 = obj.transform.right.normalized * (halfok1);
                Vector3 changePos = obj.transform.up.normalized * (halfok);
                posResult = centerPos - changePos - changePos1;
                return posResult;
            }

            return posResult;
        }

        /// <summary>
        /// 获得一个任何物体右下角的点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Vector3 GetGObjLowerRightPos(GameObject obj)
        {
            Vector3 posResult = Vector3.zero;
            if (obj == null)
            {
                return posResult;
            }
            BoxCollider boxCollider = obj.GetComponent<BoxCollider>();
            if (boxCollider == null)
                boxCollider = BoundsManager.Instance.AddBoxCollider2GObjRecursive(obj, obj.transform.parent);

            if (boxCollider != null)
            {
                Vector3 centerPos = GetGObjCenterPosition(obj);

                Vector3 lossyScale = obj.transform.lossyScale;
                Vector3 size = boxCollider.size * 0.5f;
                float halfok = 1;
                float halfok1 = 1;

                halfok = size.y * lossyScale.y;
                halfok1 = size.x * lossyScale.x;

                Vector3 changePos1 = obj.transform.right.normalized * (halfok1);
                Vector3 changePos = obj.transform.up.normalized * (halfok);
                posResult = centerPos - changePos + changePos1;
                return posResult;
            }

            return posResult;
        }

        /// <summary>
        /// 获取一个UI。Canvas，注意：如果挂载道3D物体，不会出问题，但是坐标信息是在世界坐标系下，而非UI屏幕坐标系
        /// </summary>
        /// <returns></returns>
        public static Transform GetMainCanvas()
        {
            // Precondition: an active object named exactly Canvas must exist, because
            // GameObject.Find skips inactive objects and its result is dereferenced here.
            GameObject canvasObj = GameObject.Find("Canvas");
            return canvasObj.transform;
        }

        /// <summary>
        /// 获得包围盒的8个顶点
        /// </summary>
        /// <param name="transTarget"></param>
        /// <returns></returns>
        public static List<Vector3> Get2DBounds(Transform transTarget)
        {
            // The eight points are the four corners and four edge midpoints of the collider's face
            // in the right and up plane, not the 3D vertices of the box.
            List<Vector3> posList = new List<Vector3>();
            BoxCollider tempBoxBounds = transTarget.GetComponent<BoxCollider>();
            if (tempBoxBounds == null)
            {
                return posList;
            }
            float tx = tempBoxBounds.size.x;
            float ty = tempBoxBounds.size.y;
            float tz = tempBoxBounds.size.z;

            float pX = tempBoxBounds.center.x;
            float pY = tempBoxBounds.center.y;
            float pZ = tempBoxBounds.center.z;

            float sX = transTarget.lossyScale.x;
            float sY = transTarget.lossyScale.y;
            float sZ = transTarget.lossyScale.z;

            // These are half extents along the object's own axes, each scaled by lossyScale.
            Vector3 vYlen = transTarget.up * sY * ty * 0.5f;
            Vector3 vXlen = transTarget.right * sX * tx * 0.5f;
            Vector3 vZlen = transTarget.forward * sZ * tz * 0.5f;

            // bias moves from the pivot to the collider's center, turning its local offset into
            // world space with the same scaling.
            Vector3 bias = transTarget.up * pY * sY + transTarget.right * pX * sX + transTarget.forward * pZ * sZ;

            // The list order is upper-left, upper-center, upper-right, lower-center, lower-left,
            // middle-left, lower-right, middle-right, using the same offsets as
            // Get2DBoundByOpDirection. Example: pivot (10,0,0), no rotation, unit scale, size
            // (2,4,0) and a zero center give upper-left (9,2,0) and lower-right (11,-2,0).
            Vector3 pos1 = transTarget.position + vYlen - vXlen + bias;
            Vector3 pos2 = transTarget.position + vYlen + bias;
            Vector3 pos3 = transTarget.position + vYlen + vXlen + bias;
            Vector3 pos4 = transTarget.position - vYlen + bias;
            Vector3 pos5 = transTarget.position - vYlen - vXlen + bias;
            Vector3 pos6 = transTarget.position - vXlen + bias;
            Vector3 pos7 = transTarget.position - vYlen + vXlen + bias;
            Vector3 pos8 = transTarget.position + vXlen + bias;

            posList.Add(pos1);
            posList.Add(pos2);
            posList.Add(pos3);
            posList.Add(pos4);
            posList.Add(pos5);
            posList.Add(pos6);
            posList.Add(pos7);
            posList.Add(pos8);

            return posList;
        }

        public static Vector3 Get2DBoundByOpDirection(Transform transTarget, GizmoOperateDirection index)
        {
            Vector3 posResult = Vector3.zero;

            BoxCollider tempBoxBounds = transTarget.GetComponent<BoxCollider>();
            if (tempBoxBounds == null)
            {
                return posResult;
            }
            float tx = tempBoxBounds.size.x;
            float ty = tempBoxBounds.size.y;
            float tz = tempBoxBounds.size.z;

            float pX = tempBoxBounds.center.x;
            float pY = tempBoxBounds.center.y;
            float pZ = tempBoxBounds.center.z;

            float sX = transTarget.lossyScale.x;
            float sY = transTarget.lossyScale.y;
            float sZ = transTarget.lossyScale.z;

            Vector3 vYlen = transTarget.up * sY * ty * 0.5f;
            Vector3 vXlen = transTarget.right * sX * tx * 0.5f;
            Vector3 vZlen = transTarget.forward * sZ * tz * 0.5f;

            Vector3 bias = transTarget.up * pY * sY + transTarget.right * pX * sX + transTarget.forward * pZ * sZ;

            // A direction not listed below leaves posResult at Vector3.zero, the same as a missing
            // collider.
            switch (index)
            {
                case GizmoOperateDirection.UpperLeft:
                    posResult = transTarget.position + vYlen - vXlen + bias;
                    break;
                case GizmoOperateDirection.UpperCenter:
                    posResult = transTarget.position + vYlen + bias;
                    break;
                case GizmoOperateDirection.UpperRight:
                    posResult = transTarget.position + vYlen + vXlen + bias;
                    break;
                case GizmoOperateDirection.MiddleLeft:
                    posResult = transTarget.position - vXlen + bias;
                    break;
                case GizmoOperateDirection.MiddleRight:
                    posResult = transTarget.position + vXlen + bias;
                    break;
                case GizmoOperateDirection.LowerLeft:
                    posResult = transTarget.position - vYlen - vXlen + bias;
                    break;
                case GizmoOperateDirection.LowerCenter:
                    posResult = transTarget.position - vYlen + bias;
                    break;
                case GizmoOperateDirection.LowerRight:
                    posResult = transTarget.position - vYlen + vXlen + bias;
                    break;
            }

            return posResult;
        }

        /// <summary>
        /// 把世界坐标转换成归一化之后的ui坐标（常用于gizmo）
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="canvas"></param>
        /// <param name="cam"></param>
        /// <returns></returns>
        public static Vector2 ConvertWorldPosToScreenPos(Transform trans, Transform canvas, Camera cam)
        {
            // Any null argument returns Vector2.zero, which is also the canvas center.
            if (trans == null || canvas == null || cam == null)
            {
                return Vector2.zero;
            }
            // 获取gizmo层的画布
            RectTransform rect = canvas.GetComponent<RectTransform>();
            // Converting to Vector2 drops the viewport depth value.
            Vector2 worldToViewportPoint = cam.WorldToViewportPoint(trans.position);
            // Viewport 0..1 is mapped to coordinates centered on the canvas, the reverse layout of
            // CanvasToScreenPos. Example: a 1920×1080 canvas and viewport (0.75,0.5) give
            // (1440-960, 540-540) = (480,0).
            Vector2 calcPos = new Vector2(worldToViewportPoint.x * rect.sizeDelta.x - rect.sizeDelta.x * 0.5f, worldToViewportPoint.y * rect.sizeDelta.y - rect.sizeDelta.y * 0.5f);//归一化坐标
            return calcPos;
        }


    }
}
