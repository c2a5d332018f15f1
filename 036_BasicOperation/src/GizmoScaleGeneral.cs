/*
 * Resizes 2D objects when a scale gizmo handle is dragged, either along one axis or on both axes
 * at once from a corner handle. The public entry points build bounds for every object with
 * MeshHelper.CalcScalePoints, turn the drag into a size ratio measured from the handle opposite
 * the dragged one, and work out whether the drag has crossed that handle. They then pass these
 * values to private loops that call ScaleObjHorizontal and ScaleObjVertical for each selected
 * object. Those routines move the transform so the opposite edge stays in place, or skip the move
 * when scaling around the centre, and write either RectTransform.sizeDelta or localScale, clamped
 * by a BoxCollider-based minimum. The AdjustMinScale methods separately enlarge objects whose
 * collider is smaller than PrevScaleInfo.minSize, and every path reports before and after sizes as
 * ScaleResult entries.
 */
using UnityEngine;
using System.Collections.Generic;
using BoundsInfo = PriviZo.ShapeComponent.BoundsInfo;
using MeshHelper = PriviZo.ShapeComponent.MeshHelper;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;
namespace BasicOperation
{
    /// <summary>
    /// Holds no fields and every member is static, so the only state carried between drag frames is
    /// what each call writes back into the transforms.
    /// </summary>
    class GizmoScaleGeneral
    {
        #region 单独伸缩相关
        /// <summary>
        /// Public entry for a left or right edge drag. It returns null for a missing target or an
        /// empty list; otherwise it returns one result per scaled object. One ratio, taken from the
        /// target's width, is applied to every selected object, so a multi-selection stretches
        /// together. prevScaleInfos is read by the same index as allObj. When isMulti is false,
        /// only targetGO is changed.
        /// </summary>
        public static List<ScaleResult> ScaleByHorizontal
        (
            GameObject targetGO,
            GameObject[] allObj,
            PrevScaleInfo[] prevScaleInfos,
            Vector3 panelCrossPoint,
            Vector3 scaleTargetPosition,
            Vector3 upDireciton,
            Vector3 dragDirection,
            GizmoOperateDirection operateDirection,
            GizmoOperateDirection reverseGizmoOperateDirection,
            bool isMulti = true
        )
        {
            //对控件进行判空
            if (targetGO == null || allObj == null || allObj.Length == 0)
            {
                // Callers must tell this null apart from an empty list; the empty list means the
                // inputs were valid but no 2D object was scaled.
                return null;
            }
            //先计算物体的x轴方向的包围盒信息
            var scaleBoundsInfo = new Dictionary<GameObject, BoundsInfo>();
            // Bounds are stored for every object, not only the target, because the private loop
            // looks up each object's own handles by GameObject. An object listed twice simply
            // overwrites its own key.
            for (int i = 0; i < allObj.Length; i++)
            {
                // Bounds are taken before any transform is changed, so every handle position in
                // this call comes from the pre-drag state.
                scaleBoundsInfo[allObj[i]] = MeshHelper.CalcScalePoints(allObj[i].transform);
            }
            //先计算拖动控制点在主相机平面上的交点
            var dragPosition = MathfHelper.LianZX_JD(scaleTargetPosition, scaleTargetPosition + dragDirection, panelCrossPoint, panelCrossPoint + upDireciton);
            //再求出要拖动边对应控制点，并计算该控制点到平面中心的连线与拖动边方向的点积
            var prevControllPosition = scaleBoundsInfo[targetGO].scaleballLocation[(int)reverseGizmoOperateDirection];
            // dotValue is an int here but is widened to float when passed on, so it only ever
            // carries the sign +1 or -1.
            var dotValue = 1;
            // The dot product is negative once the drag point has been pulled back past the fixed
            // handle, against dragDirection. For example, if the anchor is at x=0 and
            // dragDirection is +x, a drag point at x=-1 gives -1.
            if (Vector3.Dot(dragDirection, dragPosition - prevControllPosition) < 0)
            {
                dotValue = -1;
            }
            //判断之前X轴是否为负，以及本次拖动是否需要翻转
            var prevScaleIsZero = false;
            // The flag starts as "the current x scale is negative" and is then combined with the
            // drag sign.
            if (targetGO.transform.localScale.x < 0)
            {
                prevScaleIsZero = true;
            }
            // This is an exclusive-or of "scale already negative" and "dragged past the anchor".
            // An unflipped object dragged past its anchor gives true. A flipped object dragged
            // forward again also gives true. In both cases the object takes the flip branch in
            // ScaleObjHorizontal.
            prevScaleIsZero = (prevScaleIsZero && dotValue >= 0) || (!prevScaleIsZero && dotValue < 0);
            //计算要伸缩的比例
            var offset = dragPosition - prevControllPosition;
            // width can come back negative, so its absolute value is used as the divisor.
            var prevScale = Mathf.Abs(scaleBoundsInfo[targetGO].width);
            var offsetMagnitude = offset.magnitude;
            //限制最小
            var dis = Vector3.Distance(scaleTargetPosition, CameraManager.Instance.MainCam.transform.position);
            var cornerPos = AppUtility.GetCorners(CameraManager.Instance.MainCam, dis);
            // The floor is the distance between the first two points returned by
            // AppUtility.GetCorners at that depth.
            var minOffsetMagnitude = Vector3.Distance(cornerPos[0], cornerPos[1]);
            // The width is kept from reaching zero. For example, if the corner points are 10
            // apart, any offset below 0.02 is raised to 0.02.
            if (offsetMagnitude < minOffsetMagnitude * 0.002f)
            {
                offsetMagnitude = minOffsetMagnitude * 0.002f;
            }

            // A zero-width target cannot be divided by, so it is always sent down the flip branch,
            // which builds the width from scratch.
            if (Mathf.Approximately(prevScale, 0f))
            {
                prevScaleIsZero = true;
            }

            // The ratio is new width over old width, for example 6 / 4 = 1.5. For a zero width the
            // raw length is passed instead, and ScaleObjHorizontal treats it as the new width
            // directly because its own prevWidth is also zero.
            return ScaleByHorizontal(targetGO, allObj, prevScaleInfos, scaleBoundsInfo, isMulti, prevScaleIsZero, dotValue, Mathf.Approximately(prevScale, 0f) ? offsetMagnitude : offsetMagnitude / prevScale, operateDirection, reverseGizmoOperateDirection);
        }
        /// <summary>
        /// Applies one ratio, drag sign and flip flag, all computed from the target, to each
        /// selected object's own bounds. It returns the per-object results in allObj order.
        /// </summary>
        private static List<ScaleResult> ScaleByHorizontal(GameObject target, GameObject[] allObj, PrevScaleInfo[] prevScaleInfos, Dictionary<GameObject, BoundsInfo> scaleBoundsInfo, bool isMulti, bool prevScaleIsZero, float dotValue, float scale, GizmoOperateDirection operateDirection, GizmoOperateDirection reverseGizmoOperateDirection)
        {
            //对顶级物体进行遍历，根据方向控制点进行缩放
            List<ScaleResult> results = new List<ScaleResult>();
            for (int i = 0; i < allObj.Length; i++)
            {
                // In single mode every object except the target is skipped, but the loop keeps the
                // index so that prevScaleInfos[i] still matches.
                if (false == isMulti && allObj[i] != target)
                {
                    continue;
                }
                // Objects that PositionHelper.Is3DGameObject reports as 3D are left untouched and
                // get no result entry.
                if (PositionHelper.Is3DGameObject(allObj[i]))
                {
                    continue;
                }
                // Each object is scaled against its own handles, so the same ratio gives different
                // world-space shifts for objects of different sizes.
                ScaleResult r = ScaleObjHorizontal(allObj[i].transform, prevScaleInfos[i], scaleBoundsInfo[allObj[i]], operateDirection, prevScaleIsZero, dotValue, scale, reverseGizmoOperateDirection);
                results.Add(r);

                // Once the target has been handled in single mode, nothing later in the list can
                // qualify, so the loop stops early.
                if (false == isMulti && allObj[i] == target)
                {
                    break;
                }
            }
            return results;
        }

        /// <summary>
        /// Vertical counterpart of ScaleByHorizontal for top or bottom handles. It uses the local y
        /// scale, the bounds height, and rightDireciton as the second line for the drag point. It
        /// returns null or a result list on the same terms.
        /// </summary>
        public static List<ScaleResult> ScaleByVertical(
            GameObject targetGO, 
            GameObject[] allObj, 
            PrevScaleInfo[] prevScaleInfos, 
            Vector3 panelCrossPoint,
            Vector3 scaleTargetPosition,
            Vector3 dragDirection,
            Vector3 rightDireciton,
            GizmoOperateDirection operateDirection, 
            GizmoOperateDirection reverseGizmoOperateDirection,
            bool isMulti = true)
        {
            //对控件进行判空
            if (targetGO == null || allObj == null || allObj.Length == 0)
            {
                return null;
            }
            //先计算物体的包围盒信息
            var scaleBoundsInfo = new Dictionary<GameObject, BoundsInfo>();
            // Bounds for all objects are computed before any change, for the same per-object
            // lookups as in the horizontal case.
            for (int i = 0; i < allObj.Length; i++)
            {
                scaleBoundsInfo[allObj[i]] = MeshHelper.CalcScalePoints(allObj[i].transform);
            }
            //先计算拖动控制点在主相机平面上的交点
            var dragPosition = MathfHelper.LianZX_JD(scaleTargetPosition, scaleTargetPosition + dragDirection, panelCrossPoint, panelCrossPoint + rightDireciton);
            //再求出要拖动边对应控制点，并计算该控制点到平面中心的连线与拖动边方向的点积
            var prevControllPosition = scaleBoundsInfo[targetGO].scaleballLocation[(int)reverseGizmoOperateDirection];
            // This is float from the start, unlike the horizontal version; only its sign matters.
            var dotValue = 1f;
            // The result is negative when the drag point has moved past the fixed top or bottom
            // anchor, against dragDirection.
            if (Vector3.Dot(dragDirection, dragPosition - prevControllPosition) < 0)
            {
                dotValue = -1f;
            }
            //判断之前Y轴是否为负，以及本次拖动是否需要翻转
            var prevScaleIsZero = false;
            if (targetGO.transform.localScale.y < 0)
            {
                prevScaleIsZero = true;
            }
            // This is the same exclusive-or as in the horizontal case, applied to localScale.y: a
            // negative height dragged forward, or a positive one dragged past the anchor, selects
            // the flip branch.
            prevScaleIsZero = (prevScaleIsZero && dotValue >= 0) || (!prevScaleIsZero && dotValue < 0);
            //计算要伸缩的比例
            var offset = dragPosition - prevControllPosition;
            var prevScale = Mathf.Abs(scaleBoundsInfo[targetGO].height);
            var offsetMagnitude = offset.magnitude;
            //限制最小
            var dis = Vector3.Distance(scaleTargetPosition, CameraManager.Instance.MainCam.transform.position);
            var cornerPos = AppUtility.GetCorners(CameraManager.Instance.MainCam, dis);
            var minOffsetMagnitude = Vector3.Distance(cornerPos[0], cornerPos[1]);
            // The same on-screen floor applies as for width: 0.2% of the distance between the
            // first two corner points at the target's depth.
            if (offsetMagnitude < minOffsetMagnitude * 0.002f)
            {
                offsetMagnitude = minOffsetMagnitude * 0.002f;
            }

            // A height of about zero forces the flip branch.
            if (Mathf.Approximately(prevScale, 0f))
            {
                prevScaleIsZero = true;
            }

            // The ratio is new height over current height; for example, a drag point 3 units from
            // the anchor of a 2-unit-high target gives 1.5.
            return ScaleByVertical(targetGO, allObj, prevScaleInfos, scaleBoundsInfo, isMulti, prevScaleIsZero, dotValue, offsetMagnitude / prevScale, operateDirection, reverseGizmoOperateDirection);
        }

        /// <summary>
        /// Vertical counterpart of the private horizontal loop. Every object that passes the
        /// filters is scaled by ScaleObjVertical with the target's ratio.
        /// </summary>
        private static List<ScaleResult> ScaleByVertical(
            GameObject target, 
            GameObject[] allObj, 
            PrevScaleInfo[] prevScaleInfos, 
            Dictionary<GameObject, BoundsInfo> scaleBoundsInfo, 
            bool isMulti,
            bool prevScaleIsZero,
            float dotValue,
            float scale,
            GizmoOperateDirection operateDirection,
            GizmoOperateDirection reverseGizmoOperateDirection)
        {
            //对顶级物体进行遍历，根据方向控制点进行缩放
            List<ScaleResult> results = new List<ScaleResult>();
            for (int i = 0; i < allObj.Length; i++)
            {
                if (false == isMulti && allObj[i] != target)
                {
                    continue;
                }

                // Objects without an entry in the bounds dictionary are skipped rather than
                // causing a missing-key exception.
                if (!scaleBoundsInfo.ContainsKey(allObj[i]))
                {
                    continue;
                }

                if (PositionHelper.Is3DGameObject(allObj[i]))
                {
                    continue;
                }
                // The result returned by ScaleObjVertical is stored as-is, so prevScale and
                // afterScale are sizeDelta for RectTransforms and localScale.xy otherwise.
                ScaleResult r = ScaleObjVertical(allObj[i].transform, prevScaleInfos[i], scaleBoundsInfo[allObj[i]], operateDirection, prevScaleIsZero, dotValue, scale, reverseGizmoOperateDirection);
                results.Add(r);

                // In single mode the target has just been processed, so the loop ends here.
                if (false == isMulti && allObj[i] == target)
                {
                    break;
                }
            }
            return results;
        }

        /// <summary>
        /// Post-drag correction that widens each selected 2D object whose BoxCollider width is
        /// below its recorded minSize.x. It shifts the object so that the edge opposite the dragged
        /// side stays in place. Only objects that were actually changed appear in the returned
        /// list. It returns null for missing input.
        /// </summary>
        public static List<ScaleResult> AdjustMinScaleByHorizontal
        (
            GameObject target,
            GameObject[] allObj,
            PrevScaleInfo[] prevScaleInfos,
            bool isMulti,
            GizmoOperateDirection dragDirection,
            GizmoOperateDirection reverseGizmoOperateDirection
        )
        {
            //对控件进行判空
            if (target == null || allObj == null || allObj.Length == 0)
            {
                return null;
            }
            var scaleResults = new List<ScaleResult>();
            //对顶级物体进行遍历，根据方向控制点进行缩放
            for (int i = 0; i < allObj.Length; i++)
            {
                // In single mode only the target is considered; the index is kept aligned with
                // prevScaleInfos.
                if (false == isMulti && allObj[i] != target)
                {
                    continue;
                }
                if (PositionHelper.Is3DGameObject(allObj[i]))
                {
                    continue;
                }
                //计算物体中心, 拖动轴最小标尺大小是否大于0
                var tran = allObj[i].transform;
                var bounds = MeshHelper.CalcScalePoints(tran);
                var prevScaleInfo = prevScaleInfos[i];
                // A minSize.x of zero or less means there is no minimum for this object, so it is
                // left alone.
                if (prevScaleInfo.minSize.x > 0)
                {
                    Vector3 offset = Vector3.zero;
                    // The object grows toward the dragged side, which is -right for left handles
                    // and +right for right handles. Any other direction leaves offset at zero, so
                    // the size is still fixed but the position does not move.
                    switch (dragDirection)
                    {
                        case GizmoOperateDirection.UpperLeft:
                        case GizmoOperateDirection.LowerLeft:
                        case GizmoOperateDirection.MiddleLeft:
                            offset = -tran.right;
                            break;
                        case GizmoOperateDirection.UpperRight:
                        case GizmoOperateDirection.LowerRight:
                        case GizmoOperateDirection.MiddleRight:
                            offset = tran.right;
                            break;
                    }
                    var isOffset = false;
                    float prevScale = 0f;
                    float minScale = 0f;
                    // The collider size is the measure compared with the minimum. Objects without
                    // a BoxCollider are never adjusted here.
                    var boxCollider = tran.GetComponent<BoxCollider>();
                    if (boxCollider != null)
                    {
                        // minSize.x is compared with the collider's local size, not with world
                        // width, so both are in the collider's own units.
                        if (boxCollider.size.x < prevScaleInfo.minSize.x)
                        {
                            prevScale = boxCollider.size.x;
                            minScale = prevScaleInfo.minSize.x;
                            isOffset = true;
                        }
                    }
                    if (isOffset)
                    {
                        // The size is recorded before it changes, as localScale.xy, or as
                        // sizeDelta for a RectTransform.
                        var prevScaleDir = (Vector2)tran.localScale;
                        var rectTran = tran as UnityEngine.RectTransform;
                        if (rectTran != null)
                        {
                            prevScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
                        }
                        // Moving by half the growth, converted to world units by lossyScale.x,
                        // keeps the opposite edge fixed. For example, a collider width of 0.6 with
                        // a minimum of 1 and lossyScale.x of 2 moves the object 0.4 units toward
                        // the dragged side.
                        var off = (minScale - prevScale) * tran.lossyScale.x * offset.normalized * 0.5f;
                        tran.position += off;
                        if (rectTran != null)
                        {
                            // For a RectTransform the width is set directly to the minimum, in
                            // sizeDelta units.
                            rectTran.sizeDelta = new Vector2(minScale, rectTran.sizeDelta.y);
                        }
                        else
                        {
                            // Otherwise the x scale is multiplied by min / current, for example by
                            // 1 / 0.6, which brings the collider to the minimum through scaling.
                            tran.localScale = new Vector3(tran.localScale.x * minScale / prevScale, tran.localScale.y, tran.localScale.z);
                        }

                        var currentScaleDir = (Vector2)tran.transform.localScale;
                        if (rectTran != null)
                        {
                            currentScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
                        }

                        // The result records before and after sizes so callers can apply or undo
                        // the same change.
                        var scaleResult = new ScaleResult() { scaleObj = allObj[i], prevScale = prevScaleDir, afterScale = currentScaleDir };
                        scaleResults.Add(scaleResult);
                    }
                }
            }
            return scaleResults;
        }

        /// <summary>
        /// Vertical counterpart of AdjustMinScaleByHorizontal. It uses minSize.y, the collider
        /// height, and a shift along +up for upper handles or -up for lower handles.
        /// </summary>
        public static List<ScaleResult> AdjustMinScaleByVertical
        (
            GameObject target,
            GameObject[] allObj,
            PrevScaleInfo[] prevScaleInfos,
            bool isMulti,
            GizmoOperateDirection dragDirection,
            GizmoOperateDirection reverseGizmoOperateDirection
        )
        {
            //对控件进行判空
            if (target == null || allObj == null || allObj.Length == 0)
            {
                return null;
            }
            var scaleResults = new List<ScaleResult>();
            //对顶级物体进行遍历，根据方向控制点进行缩放
            for (int i = 0; i < allObj.Length; i++)
            {
                if (false == isMulti && allObj[i] != target)
                {
                    continue;
                }
                if (PositionHelper.Is3DGameObject(allObj[i]))
                {
                    continue;
                }
                //计算物体中心, 拖动轴最小标尺大小是否大于0
                var tran = allObj[i].transform;
                var bounds = MeshHelper.CalcScalePoints(tran);
                var prevScaleInfo = prevScaleInfos[i];
                if (prevScaleInfo.minSize.y > 0)
                {
                    Vector3 offset = Vector3.zero;
                    // Middle-left and middle-right handles match no case here, so for them offset
                    // stays zero and the height is corrected without moving the object.
                    switch (dragDirection)
                    {
                        case GizmoOperateDirection.UpperLeft:
                        case GizmoOperateDirection.UpperCenter:
                        case GizmoOperateDirection.UpperRight:
                            offset = tran.up;
                            break;
                        case GizmoOperateDirection.LowerCenter:
                        case GizmoOperateDirection.LowerLeft:
                        case GizmoOperateDirection.LowerRight :
                            offset = -tran.up;
                            break;
                    }
                    var isOffset = false;
                    float prevScale = 0f;
                    float minScale = 0f;
                    var boxCollider = tran.GetComponent<BoxCollider>();
                    if (boxCollider != null)
                    {
                        // Only a collider shorter than minSize.y triggers a change; an equal
                        // height is left as is.
                        if (boxCollider.size.y < prevScaleInfo.minSize.y)
                        {
                            prevScale = boxCollider.size.y;
                            minScale = prevScaleInfo.minSize.y;
                            isOffset = true;
                        }
                    }
                    if (isOffset)
                    {
                        var prevScaleDir = (Vector2)tran.localScale;
                        var rectTran = tran as RectTransform;
                        if (rectTran != null)
                        {
                            prevScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
                        }
                        // The object is moved by half the height gained in world units, so the
                        // opposite edge stays fixed, just as in the horizontal version.
                        var off = (minScale - prevScale) * tran.lossyScale.y * offset.normalized * 0.5f;
                        tran.position += off;
                        if (rectTran != null)
                        {
                            rectTran.sizeDelta = new Vector2(rectTran.sizeDelta.x, minScale);
                        }
                        else
                        {
                            // A non-RectTransform object gets its y scale multiplied by min /
                            // current height; x and z are kept.
                            tran.localScale = new Vector3(tran.localScale.x, tran.localScale.y * minScale / prevScale, tran.localScale.z);
                        }

                        var currentScaleDir = (Vector2)tran.transform.localScale;
                        if (rectTran != null)
                        {
                            currentScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
                        }

                        var scaleResult = new ScaleResult() { scaleObj = allObj[i], prevScale = prevScaleDir, afterScale = currentScaleDir };
                        scaleResults.Add(scaleResult);
                    }
                }
            }
            return scaleResults;
        }
        #endregion        

        #region 等比伸缩相关
        /// <summary>
        /// Corner drag that scales both axes of every non-3D object at once. X is measured along
        /// dragXDirection and y along dragYDirection, each against its own opposite handle. Holding
        /// Ctrl measures both from the target's centre and turns off the position shift. With
        /// allUniform, one shared ratio is used on both axes. It returns null only when targetGO is
        /// null.
        /// </summary>
        public static List<ScaleResult> ScaleByUniform(
            GameObject targetGO,
            GameObject[] allObj,
            PrevScaleInfo[] prevScaleInfos,
            Vector3 panelCrossPoint,
            Vector3 scaleTargetPosition,
            Vector3 dragXDirection,
            Vector3 dragYDirection,
            GizmoOperateDirection dragDirection,
            GizmoOperateDirection reverseXGizmoOperateDirection,
            GizmoOperateDirection reverseYGizmoOperateDirection,
            bool allUniform = false)
        {
            if (targetGO == null)
            {
                return null;
            }
            var isAlt = false;
            //按住Ctrl键时以中心进行缩放
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                isAlt = true;
            }
            //先计算拖动点在主相机平面的交点
            var xDragPosition = MathfHelper.LianZX_JD(scaleTargetPosition, scaleTargetPosition + dragXDirection, panelCrossPoint, panelCrossPoint + targetGO.transform.up);
            var yDragPosition = MathfHelper.LianZX_JD(scaleTargetPosition, scaleTargetPosition + dragYDirection, panelCrossPoint, panelCrossPoint + targetGO.transform.right);
            //再计算物体的包围盒数据
            var scaleBoundsInfo = new Dictionary<GameObject, BoundsInfo>();
            // Bounds are collected for every object before any change, because the private loop
            // looks up each object's own handles.
            for (int i = 0; i < allObj.Length; i++)
            {
                scaleBoundsInfo[allObj[i]] = MeshHelper.CalcScalePoints(allObj[i].transform);
            }
            //求出平面上的拖拽点到平面中心的点积
            var xPrevControllPosition = scaleBoundsInfo[targetGO].scaleballLocation[(int)reverseXGizmoOperateDirection];
            var yPrevControllPosition = scaleBoundsInfo[targetGO].scaleballLocation[(int)reverseYGizmoOperateDirection];
            var xDotValue = 1f;
            var yDotValue = 1f;
            // In centre mode the drag sign is taken relative to the bounds centre, because both
            // edges move and no anchor stays fixed.
            if (isAlt)
            {
                if (Vector3.Dot(dragXDirection, xDragPosition - scaleBoundsInfo[targetGO].center) < 0)
                {
                    xDotValue = -1f;
                }
                if (Vector3.Dot(dragYDirection, yDragPosition - scaleBoundsInfo[targetGO].center) < 0)
                {
                    yDotValue = -1f;
                }
            }
            else
            {
                // Otherwise each axis's sign comes from its own fixed handle, the same test used
                // by the single-axis drags.
                if (Vector3.Dot(dragXDirection, xDragPosition - xPrevControllPosition) < 0)
                {
                    xDotValue = -1f;
                }
                if (Vector3.Dot(dragYDirection, yDragPosition - yPrevControllPosition) < 0)
                {
                    yDotValue = -1f;
                }
            }
            //判断物体本身的x,y轴是否为负，以及本次拖动是否需要翻转
            var prevScaleXIsZero = false;
            var prevScaleYIsZero = false;
            if (targetGO.transform.localScale.x < 0)
            {
                prevScaleXIsZero = true;
            }
            if (targetGO.transform.localScale.y < 0)
            {
                prevScaleYIsZero = true;
            }
            // The same exclusive-or as the single-axis drags is applied to each axis separately:
            // the flag is true when the current sign of that scale and the drag sign disagree.
            prevScaleXIsZero = (prevScaleXIsZero && xDotValue >= 0) || (!prevScaleXIsZero && xDotValue < 0);
            prevScaleYIsZero = (prevScaleYIsZero && yDotValue >= 0) || (!prevScaleYIsZero && yDotValue < 0);
            //计算出x,y轴本身的比例
            Vector3 result1 = Vector3.zero;
            Vector3 result2 = Vector3.zero;
            if (isAlt)
            {
                // In centre mode the distance from the centre to the drag point is half the new
                // size, so it is doubled. For example, a drag point 3 units from the centre gives
                // a width of 6.
                result1 = (xDragPosition - scaleBoundsInfo[targetGO].center) * 2;
                result2 = (yDragPosition - scaleBoundsInfo[targetGO].center) * 2;
            }
            else
            {
                // In edge mode the distance from the fixed handle is already the full new size.
                result1 = xDragPosition - xPrevControllPosition;
                result2 = yDragPosition - yPrevControllPosition;
            }
            var prevScaleX = Mathf.Abs(scaleBoundsInfo[targetGO].width);
            var prevScaleY = Mathf.Abs(scaleBoundsInfo[targetGO].height);
            var xOffsetMagnitude = result1.magnitude;
            var yOffsetMagnitude = result2.magnitude;
            //限制最小
            var dis = Vector3.Distance(scaleTargetPosition, CameraManager.Instance.MainCam.transform.position);
            var cornerPos = AppUtility.GetCorners(CameraManager.Instance.MainCam, dis);
            var minOffsetMagnitude = Vector3.Distance(cornerPos[0], cornerPos[1]);
            // Each axis gets the same on-screen minimum, so neither axis can fall to zero on its
            // own.
            if (xOffsetMagnitude < minOffsetMagnitude * 0.002f)
            {
                xOffsetMagnitude = minOffsetMagnitude * 0.002f;
            }
            if (yOffsetMagnitude < minOffsetMagnitude * 0.002f)
            {
                yOffsetMagnitude = minOffsetMagnitude * 0.002f;
            }
            // An axis counts as zero when its bounds size is about 0 or when the flip test chose
            // the flip branch; either way ScaleObj rebuilds that axis from the new length.
            var scaleXIsZero = Mathf.Approximately(prevScaleX, 0);
            var scaleYIsZero = Mathf.Approximately(prevScaleY, 0);
            if (prevScaleXIsZero)
            {
                scaleXIsZero = true;
            }
            if (prevScaleYIsZero)
            {
                scaleYIsZero = true;
            }
            // X falls back to the raw length for zero width, which matches the prevWidth-zero
            // handling in ScaleObjHorizontal; y is always divided by the height.
            var result3 = Mathf.Approximately(prevScaleX, 0f) ? xOffsetMagnitude : xOffsetMagnitude / prevScaleX;
            var result4 = yOffsetMagnitude / prevScaleY;
            return ScaleByUniform(allObj, prevScaleInfos, scaleBoundsInfo, scaleXIsZero, scaleYIsZero, isAlt, xDotValue, yDotValue, result3, result4, dragDirection, reverseXGizmoOperateDirection, reverseYGizmoOperateDirection, allUniform);
        }
        /// <summary>
        /// Applies the x and y ratios to each non-3D object in the list, with no single-object
        /// filter. Width is changed first, then height, and a result is built from the sizes before
        /// and after both calls.
        /// </summary>
        private static List<ScaleResult> ScaleByUniform(
            GameObject[] topParents, 
            PrevScaleInfo[] prevScaleInfos, 
            Dictionary<GameObject, BoundsInfo> scaleBoundsInfo, 
            bool prevScaleXIsZero, 
            bool prevScaleYIsZero,
            bool isCenterUniform,
            float dotXValue, 
            float dotYValue, 
            float scaleXValue,
            float scaleYValue,
            GizmoOperateDirection dragDirection,
            GizmoOperateDirection reverseXGizmoOperateDirection,
            GizmoOperateDirection reverseYGizmoOperateDirection,
            bool allUniform = false)
        {
            List<ScaleResult> results = new List<ScaleResult>();
            for (int i = 0; i < topParents.Length; i++)
            {
                // Objects reported as 3D keep their scale and get no result entry.
                if (PositionHelper.Is3DGameObject(topParents[i]))
                {
                    continue;
                }
                var tran = topParents[i].transform;
                // The before size is recorded before either axis changes, so the result covers the
                // combined two-axis change.
                var prevScaleDir = (Vector2)tran.localScale;
                var rectTran = tran as RectTransform;
                if (rectTran != null)
                {
                    prevScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
                }
                // With allUniform, both axes get the larger ratio from CalcUniformScaleRadio, so
                // the aspect ratio is kept. The flip flags and drag signs are still applied per
                // axis.
                if (allUniform)
                {
                    var radio = CalcUniformScaleRadio(scaleXValue, scaleYValue);
                    // Both branches pass the centre flag on, so while Ctrl is held each element
                    // is scaled around its centre.
                    ScaleObjHorizontal(tran, prevScaleInfos[i], scaleBoundsInfo[tran.gameObject], dragDirection, prevScaleXIsZero, dotXValue, radio, reverseXGizmoOperateDirection, isCenterUniform);
                    ScaleObjVertical(tran, prevScaleInfos[i], scaleBoundsInfo[tran.gameObject], dragDirection, prevScaleYIsZero, dotYValue, radio, reverseYGizmoOperateDirection, isCenterUniform);
                }
                else
                {
                    // Without allUniform, each axis keeps its own ratio, so a corner drag can
                    // change the aspect ratio.
                    ScaleObjHorizontal(tran, prevScaleInfos[i], scaleBoundsInfo[tran.gameObject], dragDirection, prevScaleXIsZero, dotXValue, scaleXValue, reverseXGizmoOperateDirection, isCenterUniform);
                    ScaleObjVertical(tran, prevScaleInfos[i], scaleBoundsInfo[tran.gameObject], dragDirection, prevScaleYIsZero, dotYValue, scaleYValue, reverseYGizmoOperateDirection, isCenterUniform);
                }
                // The after size is read once both axis calls have finished, which is why the
                // results those calls return are not used here.
                var currentScaleDir = (Vector2)tran.transform.localScale;
                if (rectTran != null)
                {
                    currentScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
                }
                var scaleResult = new ScaleResult() { scaleObj = tran.gameObject, prevScale = prevScaleDir, afterScale = currentScaleDir };
                results.Add(scaleResult);
            }
            return results;
        }

        /// <summary>
        /// Picks a single ratio from the two axis ratios. Every branch returns the larger of the
        /// two, for example 1.2 and 0.9 give 1.2. Equal values return that value.
        /// </summary>
        private static float CalcUniformScaleRadio(float scaleXValue, float scaleYValue)
        {
            // When neither pair of comparisons holds, as with a NaN input, none of the branches
            // runs and 0 is returned.
            float result = 0;
            if (Mathf.Abs(scaleXValue - 1.0f) <= Mathf.Abs(scaleYValue - 1.0f) && scaleXValue >= scaleYValue)
            {
                result = scaleXValue;
            }
            else if (Mathf.Abs(scaleXValue - 1.0f) <= Mathf.Abs(scaleYValue - 1.0f) && scaleXValue < scaleYValue)
            {
                result = scaleYValue;
            }
            else if (Mathf.Abs(scaleXValue - 1.0f) > Mathf.Abs(scaleYValue - 1.0f) && scaleXValue < scaleYValue)
            {
                result = scaleYValue;
            }
            else if (Mathf.Abs(scaleXValue - 1.0f) > Mathf.Abs(scaleYValue - 1.0f) && scaleXValue > scaleYValue)
            {
                result = scaleXValue;
            }
            return result;
        }        
        #endregion

        #region 控制缩放实现函数
        /// <summary>
        /// Scales one transform's height by scaleYValue relative to the fixed handle
        /// reverseYGizmoOperateDirection, then returns its size before and after the change. In the
        /// normal branch it keeps the fixed edge in place. In the flip branch it moves the object
        /// to the other side of that edge and sets the sign of its y scale. isCenterUniform skips
        /// every position change.
        /// </summary>
        private static ScaleResult ScaleObjVertical(
            Transform targetTran,
            PrevScaleInfo scaleInfo,
            BoundsInfo boundsInfo,
            GizmoOperateDirection dragDirection,
            bool prevScaleYIsZero,
            float dotYValue,
            float scaleYValue,
            GizmoOperateDirection reverseYGizmoOperateDirection,
            bool isCenterUniform = false)
        {
            Vector3 offsetDir = Vector3.zero;
            // offsetDir runs from the fixed handle to the dragged top or bottom middle handle, so
            // its length is the current height and its direction points toward the moving edge.
            // For middle-left or middle-right it stays zero.
            switch (dragDirection)
            {
                case GizmoOperateDirection.UpperLeft:
                case GizmoOperateDirection.UpperCenter:
                case GizmoOperateDirection.UpperRight:
                    offsetDir = boundsInfo.scaleballLocation[(int)GizmoOperateDirection.UpperCenter]
                                - boundsInfo.scaleballLocation[(int)reverseYGizmoOperateDirection];
                    break;
                case GizmoOperateDirection.LowerCenter:
                case GizmoOperateDirection.LowerLeft:
                case GizmoOperateDirection.LowerRight:
                    offsetDir = boundsInfo.scaleballLocation[(int)GizmoOperateDirection.LowerCenter]
                               - boundsInfo.scaleballLocation[(int)reverseYGizmoOperateDirection];
                    break;
            }
            // The before size is recorded before any change: sizeDelta for a RectTransform,
            // otherwise localScale.xy.
            var prevScaleDir = (Vector2)targetTran.localScale;
            var rectTran = targetTran as UnityEngine.RectTransform;
            if (rectTran != null)
            {
                prevScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
            }
            //计算要移动的距离
            var prevHeight = offsetDir.magnitude;
            var prevCrossHeight = scaleYValue * prevHeight;
            // Flip branch: the drag has crossed the fixed edge, or the height was zero or the sign
            // was already negative, so the size is rebuilt instead of scaled.
            if (prevScaleYIsZero)
            {
                // A computed height of about zero is ignored entirely, which leaves the object
                // unchanged for this frame.
                if (!Mathf.Approximately(prevCrossHeight, 0f))
                {
                    //如果原来的长度是小于最小尺寸，就强行生效非零的y轴
                    var boxCollider = targetTran.GetComponent<BoxCollider>();
                    if (boxCollider != null)
                    {
                        // The collider clamp raises the ratio until the collider height reaches
                        // minSize.y. For example, with a collider height of 2 and a minimum of 1,
                        // a ratio of 0.3 becomes 0.5.
                        if (Mathf.Abs(scaleYValue * boxCollider.size.y * dotYValue) < scaleInfo.minSize.y)
                        {
                            scaleYValue = Mathf.Abs(scaleInfo.minSize.y / (boxCollider.size.y * dotYValue));
                            prevCrossHeight = scaleYValue * prevHeight;
                        }
                    }
                    //当允许控件翻转时，进行操作
                    if (!scaleInfo.isForbiddenFlip)
                    {
                        offsetDir.Normalize();
                        if (!isCenterUniform)
                        {
                            // The object moves back past the anchor by half of the old height plus
                            // the new height. For example, with old height 4 and new height 2, the
                            // centre moves 3 units, from 2 above the anchor to 1 below it.
                            var offsetPos = ((prevCrossHeight + prevHeight) * offsetDir * -1) * 0.5f;
                            targetTran.position += offsetPos;
                        }
                        // The new world height is divided by the y component returned by
                        // AppUtility.GetParentScale for this transform before it is written.
                        float resultScaleY = prevCrossHeight / AppUtility.GetParentScale(targetTran.transform).y;
                        if (rectTran != null)
                        {
                            // For a RectTransform the height stays positive in sizeDelta, and the
                            // direction lives in the sign of localScale.y, which is negated only
                            // when it does not yet match resultScaleY * dotYValue.
                            bool isAbove0 = targetTran.transform.localScale.y >= 0;
                            rectTran.sizeDelta = new Vector2(rectTran.sizeDelta.x, Mathf.Abs(resultScaleY));
                            if (isAbove0)
                            {
                                if (resultScaleY * dotYValue < 0)
                                {
                                    targetTran.localScale = new Vector3(targetTran.localScale.x, -targetTran.localScale.y, targetTran.localScale.z);
                                }
                            }
                            else
                            {
                                if (resultScaleY * dotYValue >= 0)
                                {
                                    targetTran.localScale = new Vector3(targetTran.localScale.x, -targetTran.localScale.y, targetTran.localScale.z);                                    
                                }
                            }
                        }
                        else
                        {
                            // For other objects the value is divided by the collider height, since
                            // localScale scales the collider's local size; without a collider it
                            // is divided by 1. The drag sign makes the scale negative when the
                            // object flips.
                            var divide = 1f;
                            if (boxCollider != null)
                            {
                                divide = boxCollider.size.y;
                            }
                            var resultScale1 = resultScaleY * dotYValue / divide;
                            targetTran.localScale = new Vector3(targetTran.localScale.x, resultScale1, targetTran.localScale.z);
                        }
                    }
                }
            }
            //缩放prevCrossHeight倍
            else
            {
                // Normal branch: the same minimum clamp as the flip branch, applied before the
                // ratio is used.
                var boxCollider = targetTran.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    if (Mathf.Abs(scaleYValue * boxCollider.size.y * dotYValue) < scaleInfo.minSize.y)
                    {
                        scaleYValue = Mathf.Abs(scaleInfo.minSize.y / (boxCollider.size.y * dotYValue));
                        prevCrossHeight = scaleYValue * prevHeight;
                    }
                }
                if (!isCenterUniform)
                {
                    // The object moves by half the height change toward the moving edge, so the
                    // fixed edge stays put. For example, going from height 4 to height 6 moves the
                    // centre 1 unit toward the dragged side.
                    var off = (prevCrossHeight - prevHeight) * offsetDir.normalized * 0.5f;
                    targetTran.position += off;
                }
                if (rectTran != null)
                {
                    // RectTransform heights stay positive; the drag sign only affects the product
                    // inside Abs here.
                    rectTran.sizeDelta = new Vector2(rectTran.sizeDelta.x, Mathf.Abs(scaleYValue * rectTran.sizeDelta.y * dotYValue));
                }
                else
                {
                    // The y scale becomes ratio times the current size times the drag sign. In
                    // this branch that sign is +1 for a positive scale and -1 for a negative one,
                    // so the current direction is kept.
                    targetTran.localScale = new Vector3(targetTran.localScale.x, scaleYValue * Mathf.Abs(targetTran.localScale.y) * dotYValue, targetTran.localScale.z);
                }
            }
            // The after size is read back from the transform, so it includes any clamp or flip
            // applied above.
            var currentScaleDir = (Vector2)targetTran.localScale;
            if (rectTran != null)
            {
                currentScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
            }
            return  new ScaleResult() { scaleObj = targetTran.gameObject, prevScale = prevScaleDir, afterScale = currentScaleDir };
        }
      
        /// <summary>
        /// Horizontal counterpart of ScaleObjVertical. It uses the middle-left or middle-right
        /// handles, minSize.x, the collider width and localScale.x, with the same flip, clamp and
        /// centre rules.
        /// </summary>
        private static ScaleResult ScaleObjHorizontal(
            Transform targetTran,
            PrevScaleInfo scaleInfo,
            BoundsInfo boundsInfo,
            GizmoOperateDirection dragDirection,
            bool prevScaleXIsZero,
            float dotXValue,
            float scaleXValue,
            GizmoOperateDirection reverseXGizmoOperateDirection,
            bool isCenterUniform = false)
        {
            Vector3 offsetDir = Vector3.zero;
            // Left handles measure toward middle-left and right handles toward middle-right.
            // Top-centre or bottom-centre leave offsetDir at zero.
            switch (dragDirection)
            {
                case GizmoOperateDirection.UpperLeft:
                case GizmoOperateDirection.LowerLeft:
                case GizmoOperateDirection.MiddleLeft:
                    offsetDir = boundsInfo.scaleballLocation[(int)GizmoOperateDirection.MiddleLeft]
                                - boundsInfo.scaleballLocation[(int)reverseXGizmoOperateDirection];
                    break;
                case GizmoOperateDirection.UpperRight:
                case GizmoOperateDirection.LowerRight:
                case GizmoOperateDirection.MiddleRight:
                    offsetDir = boundsInfo.scaleballLocation[(int)GizmoOperateDirection.MiddleRight]
                               - boundsInfo.scaleballLocation[(int)reverseXGizmoOperateDirection];
                    break;
            }
            var prevScaleDir = (Vector2)targetTran.localScale;
            var rectTran = targetTran as UnityEngine.RectTransform;
            if (rectTran != null)
            {
                prevScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
            }
            //计算要移动的距离
            var prevWidth = offsetDir.magnitude;
            // When the handles coincide, scaleXValue is taken as the new width itself; this
            // matches the raw length the zero-width callers pass in.
            var prevCrossWidth = Mathf.Approximately(prevWidth, 0f) ? scaleXValue : scaleXValue * prevWidth;
            if (prevScaleXIsZero)
            {
                if (!Mathf.Approximately(prevCrossWidth, 0f))
                {
                    //如果原来的长度是小于最小尺寸，就强行生效非零的x轴
                    var boxCollider = targetTran.GetComponent<BoxCollider>();
                    if (boxCollider != null)
                    {
                        // The collider clamp raises the ratio so the collider width is not below
                        // minSize.x. For example, with a width of 1 and a minimum of 0.5, a ratio
                        // of 0.3 becomes 0.5.
                        if (Mathf.Abs(scaleXValue * boxCollider.size.x * dotXValue) < scaleInfo.minSize.x)
                        {
                            scaleXValue = Mathf.Abs(scaleInfo.minSize.x / (boxCollider.size.x * dotXValue));
                            prevCrossWidth = scaleXValue * prevWidth;
                        }
                    }
                    //当允许控件翻转时，进行操作
                    if (!scaleInfo.isForbiddenFlip)
                    {
                        offsetDir.Normalize();
                        if (!isCenterUniform)
                        {
                            // The object is placed on the far side of the fixed edge, with its
                            // centre moved by half of the old width plus the new width.
                            var offsetPos = ((prevCrossWidth + prevWidth) * offsetDir * -1) * 0.5f;
                            targetTran.position += offsetPos;
                        }
                        // The new width is divided by the x component returned by
                        // AppUtility.GetParentScale for this transform.
                        float resultScaleX = prevCrossWidth / AppUtility.GetParentScale(targetTran.transform).x;
                        if (rectTran != null)
                        {
                            // The RectTransform width is written as a positive value; the mirror
                            // comes from negating localScale.x when its sign does not match
                            // resultScaleX * dotXValue.
                            bool isAbove0 = targetTran.transform.localScale.x >= 0;
                            rectTran.sizeDelta = new Vector2(Mathf.Abs(resultScaleX), rectTran.sizeDelta.y);
                            if (isAbove0)
                            {
                                if (resultScaleX * dotXValue < 0)
                                {
                                    targetTran.localScale = new Vector3(-targetTran.localScale.x, targetTran.localScale.y, targetTran.localScale.z);
                                }
                            }
                            else
                            {
                                if (resultScaleX * dotXValue >= 0)
                                {
                                    targetTran.localScale = new Vector3(-targetTran.localScale.x, targetTran.localScale.y, targetTran.localScale.z);                                    
                                }
                            }
                        }
                        else
                        {
                            var divide = 1f;
                            if (boxCollider != null)
                            {
                                divide = boxCollider.size.x;
                            }
                            // Dividing by the collider width turns the target width into a
                            // localScale.x, and dotXValue gives it the flipped sign.
                            var resultScale1 = resultScaleX * dotXValue / divide;
                            targetTran.localScale = new Vector3(resultScale1, targetTran.localScale.y, targetTran.localScale.z);
                        }
                    }
                }
            }
            //缩放prevCrossWidth倍
            else
            {
                var boxCollider = targetTran.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    if (Mathf.Abs(scaleXValue * boxCollider.size.x * dotXValue) < scaleInfo.minSize.x)
                    {
                        scaleXValue = Mathf.Abs(scaleInfo.minSize.x / (boxCollider.size.x * dotXValue));
                        prevCrossWidth = scaleXValue * prevWidth;
                    }
                }
                if (!isCenterUniform)
                {
                    // The object is shifted by half the width change toward the dragged side so
                    // the anchor edge does not move, except when scaling around the centre.
                    var off = (prevCrossWidth - prevWidth) * offsetDir.normalized * 0.5f;
                    targetTran.position += off;
                }
                if (rectTran != null)
                {
                    rectTran.sizeDelta = new Vector2(Mathf.Abs(scaleXValue * rectTran.sizeDelta.x * dotXValue), rectTran.sizeDelta.y);
                }
                else
                {
                    // The current x sign is kept through Abs times the drag sign, which is +1 or
                    // -1 to match the existing scale outside the flip branch.
                    targetTran.localScale = new Vector3(scaleXValue * Mathf.Abs(targetTran.localScale.x) * dotXValue, targetTran.localScale.y, targetTran.localScale.z);
                }
            }
            var currentScaleDir = (Vector2)targetTran.localScale;
            if (rectTran != null)
            {
                currentScaleDir = new Vector2(rectTran.sizeDelta.x, rectTran.sizeDelta.y);
            }
            // The returned sizes use the same units as the other results: sizeDelta for a
            // RectTransform, otherwise localScale.xy.
            return new ScaleResult() { scaleObj = targetTran.gameObject, prevScale = prevScaleDir, afterScale = currentScaleDir };
        }     
        #endregion        
    }
}
