/*
 * Scales the selected objects along one of their own axes while a side handle of a 2D scale gizmo
 * is dragged. On mouse down it records, for each object, which local axis best matches the grabbed
 * handle, the starting mouse point on the object's panel, and a snapshot of its transform. On drag
 * it projects the mouse movement onto the handle direction, turns it into a length change, and
 * applies it to localScale or RectTransform sizeDelta, with an optional minimum size. It then
 * shifts the position so the opposite edge stays put. On mouse up it reports the original and
 * final localScale and drops the per-drag state, so calls must come in down, drag, up order.
 */
namespace BasicOperation
{
    using System.Collections.Generic;
    using CanvasPlugin;
    using UnityEngine;
    using BoundsInfo = PriviZo.ShapeComponent.BoundsInfo;
    using MeshHelper = PriviZo.ShapeComponent.MeshHelper;
    using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;

    public class AxisScale : ScaleGizmoBehaviour
    {
        /// <summary>
        /// Filled in OnMouseDownEvent with one transform snapshot per object and read in
        /// OnMouseUpEvent for the original localScale; null outside a drag.
        /// </summary>
        private Dictionary<GameObject, GizmoTransfromInfo> _dicOriginalScaleObjInfo = null;
        /// <summary>
        /// One entry per object, in the same order as allObjs, so the index i used while dragging
        /// also selects param.prevScaleInfos[i] and the handler's indexed callback.
        /// </summary>
        private List<ScaleGizmoBehaviour.Scale2DInfo> _scaleInfo = null;
        /// <summary>
        /// Set in OnMouseDownEvent and cleared in OnMouseUpEvent; OnMouseDragEvent reads it, so it
        /// relies on a preceding down event.
        /// </summary>
        private Camera _mainCamera;
        /// <summary>
        /// When true only ±right and ±up are candidate axes, with no angle limit. When false
        /// ±forward are also considered, but an axis must be under 90 degrees from the drag
        /// direction to be chosen.
        /// </summary>
        public bool IgnoreZAxis = true;

        /// <summary>
        /// Null before the first mouse down and again after mouse up.
        /// </summary>
        public List<Scale2DInfo> ScaleInfo
        {
            get
            { 
               return  this._scaleInfo;
            }
        }

        public override void OnMouseDownEvent(GizmoInfo info)
        {
            //Get Scale Dragging orientation on 2D orthographic
            int i = 0;
            // info must be a ScaleGizmoInfo, since param is dereferenced without a null check.
            ScaleGizmoInfo param = info as ScaleGizmoInfo;

            this._mainCamera = CameraManager.Instance.MainCam;

            _scaleInfo = new List<ScaleGizmoBehaviour.Scale2DInfo>(param.allObjs.Length);
            this._dicOriginalScaleObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>(info.allObjs.Length);

            while (i < param.allObjs.Length)
            {
                //Try to calc scale orientation by controlling obj axis
                Transform transform = param.allObjs[i].transform;

                MouseEventHandler component = transform.GetComponent<MouseEventHandler>();

                if (component != null)
                {
                    // Both handler overloads are notified; the second also receives the object's
                    // index in allObjs.
                    component.OnScaleDownEvent(param);
                    component.OnScaleDownEvent(param, i);
                }

                Vector3 forward = Vector3.zero;

                Vector3 projectToPanelPos = Vector3.zero;

                Vector3 gizmoDragDirection = Vector3.zero;

                bool isXAxis = false;

                // The grabbed handle fixes a screen-space drag direction taken from the camera's
                // up or right vector. An unsupported handle is logged and leaves the direction at
                // zero.
                switch (param.operateDirection)
                {
                    case GizmoOperateDirection.UpperCenter:
                        gizmoDragDirection = _mainCamera.transform.up;
                        break;
                    case GizmoOperateDirection.LowerCenter:
                        gizmoDragDirection = -_mainCamera.transform.up;
                        break;
                    case GizmoOperateDirection.MiddleLeft:
                        gizmoDragDirection = -_mainCamera.transform.right;
                        break;
                    case GizmoOperateDirection.MiddleRight:
                        gizmoDragDirection = _mainCamera.transform.right;
                        break;
                    default:
                        LogHelper.Log("Axis Scale: not support " + param.operateDirection, LogHelper.LogType.Error);
                        break;
                }
                // A parent mirrored on x or y mirrors the drag direction on that axis too, so it
                // is compared with the object's axes in the same handedness; z is left as is.
                Vector3 parentLossyScale = transform.parent == null ? Vector3.one : transform.parent.lossyScale;

                gizmoDragDirection.x *= parentLossyScale.x >= 0 ? 1 : -1;
                gizmoDragDirection.y *= parentLossyScale.y >= 0 ? 1 : -1;

                // Holds only the sign of the object's x and y scale, e.g. a localScale of (-2, 3,
                // 1) gives (-1, 1, 1); dragging uses it to detect a mirrored object.
                var localScale = Vector3.one;
                if (transform.localScale.x < 0)
                    localScale.x = -localScale.x;
                if (transform.localScale.y < 0)
                    localScale.y = -localScale.y;

                // Stored in ± pairs, so entries 0-1 mean the x axis, 2-3 the y axis and 4-5 the z
                // axis.
                Vector3[] localAxis = new Vector3[6]; 
                localAxis[0] = transform.right;
                localAxis[1] = -localAxis[0];
                localAxis[2] = transform.up;
                localAxis[3] = -localAxis[2];
                localAxis[4] = transform.forward;
                localAxis[5] = -localAxis[4];

                int index = -1;

                float angle = 360f;

                // With IgnoreZAxis only the first four entries, ±right and ±up, are searched.
                var length = this.IgnoreZAxis ? 4 : localAxis.Length;

                for (int k = 0; k < length; k++)
                {
                     float value = Vector3.Angle(gizmoDragDirection, localAxis[k]);
                    
                    // Keeps the axis with the smallest angle. Example: dragging toward camera
                    // right on an object rotated 30 degrees about z gives 30 to right, 150 to
                    // -right, 60 to up and 120 to -up, so index 0 and the x axis win. If nothing
                    // qualifies, index stays -1 and the entry keeps a zero direction and panel
                    // point.
                    if (value < angle && (IgnoreZAxis || !IgnoreZAxis && value < 90f))
                    {
                        angle = value;
                        index = k;
                    }
                }
                // A forward or back match marks the entry as not scalable, and OnMouseDragEvent
                // skips it.
                bool canScale = true;
                if (index > -1)
                {
                    if (index == 0)
                    {
                        isXAxis = true;
                    }
                    else if (index == 1)
                    {
                        isXAxis = true;
                    }
                    else if (index == 2)
                    {
                        isXAxis = false;
                    }
                    else if (index == 3)
                    {
                        isXAxis = false;
                    }
                    else if (index == 4)
                    {
                        canScale = false;
                    }
                    else if (index == 5)
                    {
                        canScale = false;
                    }

                    forward = localAxis[index];
                    {
                        // The mouse position is remapped through the camera's ViewCanvasComp when
                        // it has one, matching the conversion done while dragging. Only the out
                        // point of GetMousePanelPoint is used here, as the reference for the first
                        // drag step.
                        Vector3 mouseInputPosition = Input.mousePosition;
                        ViewCanvasComp mainCameraViewCanvasComp = _mainCamera.gameObject.GetComponent<ViewCanvasComp>();
                        if (mainCameraViewCanvasComp != null)
                        {
                            mouseInputPosition = mainCameraViewCanvasComp.GetMousePosByCurView(mouseInputPosition.x, mouseInputPosition.y, Screen.width, Screen.height);
                        }
                        GetMousePanelPoint(transform, _mainCamera, mouseInputPosition, out projectToPanelPos);
                    }
                 }

                Scale2DInfo info2D = new Scale2DInfo();
                info2D.controlObjDragDirection = forward;
                info2D.prevPanelCrossPoint = projectToPanelPos;
                info2D.gizmoDragDirection = gizmoDragDirection;
                info2D.localScale = localScale;
                info2D.isXAxis = isXAxis;
                info2D.isCanScale = canScale;
                info2D.controlTran = transform;
                _scaleInfo.Add(info2D);

                // The snapshot lets OnMouseUpEvent report the scale the object had before the
                // drag.
                _dicOriginalScaleObjInfo[info.allObjs[i]] = GizmoGeneral.ParseTransfromInfo(param.allObjs[i].transform);

                // At press time the old and new scale passed to listeners are the same value.
                _onGizmoDown.Invoke(param.allObjs[i], param.allObjs[i].transform.localScale, param.allObjs[i].transform.localScale);

                i++;
            }
        }

        /// <summary>
        /// For each scalable entry, turns the mouse movement since the last processed frame into a
        /// size change along the chosen axis. It then applies that change and moves the object,
        /// then reports old and new size.
        /// </summary>
        public override void OnMouseDragEvent(GizmoInfo info)
        {
            ScaleGizmoInfo param = info as ScaleGizmoInfo;
            for (int i = 0; i < this._scaleInfo.Count; i++)
            {
                Scale2DInfo scale2DInfo = (this._scaleInfo[i]);
                if (scale2DInfo.isCanScale)
                {

                    Transform transform = scale2DInfo.controlTran;

                    MouseEventHandler component = transform.GetComponent<MouseEventHandler>();

                    // A handler returning false from either overload vetoes this object's step;
                    // the first false skips the second call. A vetoed entry keeps its old panel
                    // point, so the skipped movement counts in the next accepted step.
                    if (component != null && (!component.OnScaleDragEvent(param) || !component.OnScaleDragEvent(param, i)))
                    {
                        continue;
                    }
                    Vector3 mouseInputPosition = Input.mousePosition;
                    ViewCanvasComp mainCameraViewCanvasComp = _mainCamera.gameObject.GetComponent<ViewCanvasComp>();
                    if (mainCameraViewCanvasComp != null)
                    {
                        mouseInputPosition = mainCameraViewCanvasComp.GetMousePosByCurView(mouseInputPosition.x, mouseInputPosition.y, Screen.width, Screen.height);
                    }

                    Vector3 projectToPanelPos;
                    // If no panel point is found, the object is left unchanged this frame and its
                    // reference point is kept.
                    if (GetMousePanelPoint(transform, _mainCamera, mouseInputPosition, out projectToPanelPos))
                    {
                        //Project mouse dragging vector to control obj scaling vector
                        Vector3 dragEndVec = projectToPanelPos - scale2DInfo.prevPanelCrossPoint;
                        // Only the part of the mouse movement along the handle direction counts;
                        // its magnitude is unsigned, and the sign is restored below.
                        Vector3 projectVec = Vector3.Project(dragEndVec, scale2DInfo.gizmoDragDirection);
                       
                        float length = projectVec.magnitude;

                        float angle = Vector3.Angle(scale2DInfo.gizmoDragDirection, scale2DInfo.controlObjDragDirection);

                        // When the object's axis is not aligned with the handle, the length is
                        // damped. The factor runs from 0.9 at 0+ degrees to 0.65 at 45 degrees and
                        // above, because Lerp clamps; at 22.5 degrees it is 0.775.
                        if (!Mathf.Approximately(angle, 0))
                        {
                            //Modify the delta length by multiplying a modifier factor

                            length *= Mathf.Lerp(0.9f, 0.65f, (angle / 45f));
                        }
                        // Movement against the object's chosen axis direction makes the length
                        // negative, which shrinks the object.
                        if (Vector3.Dot(dragEndVec, scale2DInfo.controlObjDragDirection) < 0)
                        {
                            length = -length;
                        }
                        Vector3 dir = scale2DInfo.controlObjDragDirection;
                        // For an object mirrored on the chosen axis, both the length and the move
                        // direction are flipped so the visible edge follows the mouse.
                        if ((scale2DInfo.isXAxis && scale2DInfo.localScale.x < 0) || (!scale2DInfo.isXAxis && scale2DInfo.localScale.y < 0))
                        {
                            length = -length;
                            dir = -dir;
                        }
                        //Update control object position and size
                        Vector3 scale = transform.localScale;
                        // For a RectTransform, sizeDelta is the base to scale instead of
                        // localScale, with z set to 0. This base is also the old value sent to
                        // onGizmoDrag.
                        RectTransform rt = transform as RectTransform;
                        if (rt != null)
                        {
                            scale = new Vector3(rt.sizeDelta.x, rt.sizeDelta.y, 0);
                        }
                        bool calcedScale = false;
                        BoundsInfo boundsInfo;
                        // Bounds come from the caller's precomputed table when present for this
                        // transform, otherwise from the mesh.
                        if (param.dicBoundsInfo == null || !param.dicBoundsInfo.TryGetValue(transform, out boundsInfo))
                        {
                            boundsInfo = MeshHelper.CalcScalePoints(transform);
                        }
                        // Fraction of the size on the fixed side of the pivot; 0.5 when the size
                        // is zero. Example: width 10 with the pivot 3 from the left edge gives
                        // 0.3. Dragging the left handle, along -right, uses the right edge as
                        // fixed and gives 0.7.
                        float ratio = 0.5f;
                        if (scale2DInfo.isXAxis)
                        {
                            float width = Vector3.Distance(boundsInfo.right, boundsInfo.left);
                            float widthPro = Vector3.Project(transform.position - boundsInfo.left, boundsInfo.right - boundsInfo.left).magnitude;
                            if (width != 0)
                            {
                                ratio = widthPro / width;
                            }
                            if (Vector3.Dot(scale2DInfo.controlObjDragDirection, -transform.right) >= 0)
                            {
                                ratio = 1 - ratio;
                            }
                            
                        }
                        else
                        {
                            float height = Vector3.Distance(boundsInfo.up, boundsInfo.down);
                            float heightPro = Vector3.Project(transform.position - boundsInfo.down, boundsInfo.up - boundsInfo.down).magnitude;
                            if (height != 0)
                            {
                                ratio = heightPro / height;
                            }
                            if (Vector3.Dot(scale2DInfo.controlObjDragDirection, -transform.up) >= 0)
                            {
                                ratio = 1 - ratio;
                            }
                            
                        }
                        //Try to adjust scaling and position via ScaleGizmoInfo.dicScaleInfo
                        if (param.dicScaleInfo != null)
                        {
                            FloatChange floatChange;
                            if (param.dicScaleInfo.TryGetValue(transform, out floatChange))
                            {
                                calcedScale = true;
                                if (scale2DInfo.isXAxis)
                                {
                                    length = (floatChange.floatNew / floatChange.floatOld) * boundsInfo.width - boundsInfo.width;
                                    scale.x = floatChange.floatOld;
                                }
                                else
                                {
                                    length = (floatChange.floatNew / floatChange.floatOld) * boundsInfo.height - boundsInfo.height;
                                    scale.y = floatChange.floatOld;

                                }
                            }
                        }
                        bool isPrevIterate = false;

                        // prevScaleInfos must have an entry for every index in _scaleInfo. A zero
                        // minSize turns the clamp off; otherwise it is scaled into world units by
                        // the object's lossyScale.
                        Vector2 minSize = param.prevScaleInfos[i].minSize;
                        Vector3 parentScale = transform.lossyScale;
                        if (minSize != Vector2.zero)
                        {
                            //Caculate the minSize of current iterative step
                            if (rt == null)
                            {
                                minSize.x = minSize.x * parentScale.x;
                                minSize.y = minSize.y * parentScale.y;
                            }
                            else
                            {
                                minSize.x = minSize.x * parentScale.x;
                                minSize.y = minSize.y * parentScale.y;
                            }

                        }

                        float oldLength = 0f;
                        // Runs at most twice. The first pass applies the length; if the new bounds
                        // are at or below the minimum, the length is recomputed and applied once
                        // more. isPrevIterate makes the second pass break.
                        while (true)
                        {
                            if (!calcedScale)
                            {
                                if (rt == null)
                                {
                                    // The new scale is the old one times the ratio of new to old
                                    // extent. Width 10, length 5 and scale.x 2 give 3.
                                    if (scale2DInfo.isXAxis)
                                        transform.localScale = new Vector3((boundsInfo.width + length) / boundsInfo.width * scale.x, scale.y, scale.z);
                                    else
                                        transform.localScale = new Vector3(scale.x, (boundsInfo.height + length) / boundsInfo.height * scale.y, scale.z);
                                }
                                else
                                {
                                    if (scale2DInfo.isXAxis)
                                    {
                                        rt.sizeDelta = new Vector2((boundsInfo.width + length) / boundsInfo.width * scale.x, scale.y);
                                        // A negative size is stored as a positive sizeDelta plus a
                                        // mirrored localScale on that axis, so sizeDelta never
                                        // stays negative.
                                        if (rt.sizeDelta.x < 0)
                                        {
                                            rt.sizeDelta = new Vector2(-rt.sizeDelta.x, rt.sizeDelta.y);
                                            rt.localScale = new Vector3(-rt.localScale.x, rt.localScale.y, rt.localScale.z);
                                        }
                                    }
                                    else
                                    {
                                        rt.sizeDelta = new Vector2(scale.x, (boundsInfo.height + length) / boundsInfo.height * scale.y);
                                        if (rt.sizeDelta.y < 0)
                                        {
                                            rt.sizeDelta = new Vector2(rt.sizeDelta.x, -rt.sizeDelta.y);
                                            rt.localScale = new Vector3(rt.localScale.x, -rt.localScale.y, rt.localScale.z);
                                        }
                                    }

                                }
                            }
                            // Records the length of the last pass, which is what the position
                            // shift below uses.
                            oldLength = length;
                            if (!isPrevIterate)
                            {
                                isPrevIterate = true;

                                if (minSize != Vector2.zero)
                                {
                                    BoundsInfo newBoundsInfo = MeshHelper.CalcScalePoints(transform);
                                    parentScale = transform.lossyScale;
                                    //Compare with minSize
                                    bool reCalcLength = false;
                                    if (scale2DInfo.isXAxis && Mathf.Abs(newBoundsInfo.width) <= Mathf.Abs(minSize.x))
                                    {
                                        // Replaces the length with one derived from minSize, the
                                        // starting bounds and the current lossyScale, then loops
                                        // to apply it.
                                        length = (minSize.x / boundsInfo.width * scale.x - scale.x) * parentScale.x;

                                        reCalcLength = true;
                                    }
                                    if (!scale2DInfo.isXAxis && Mathf.Abs(newBoundsInfo.height) <= Mathf.Abs(minSize.y))
                                    {
                                        length = (minSize.y / boundsInfo.height * scale.y - scale.y) * parentScale.y;
                                        reCalcLength = true;
                                    }
                                    if (reCalcLength)
                                    {
                                        continue;
                                    }
                                }
                            }
                            break;
                        }

                        // The new value reported to listeners is in the same units as the old one:
                        // localScale, or sizeDelta for a RectTransform.
                        Vector3 newScale;
                        if (rt == null)
                            newScale = transform.localScale;
                        else
                            newScale = new Vector3(rt.sizeDelta.x, rt.sizeDelta.y, 0);
                        
                        // Moves the object by the fixed-side fraction of the length change along
                        // the drag direction. Combined with the resize, this keeps the edge
                        // opposite the handle in place.
                        transform.position = transform.position + dir * oldLength * ratio;
                        // The next drag frame measures from this point, so each step applies only
                        // the new movement.
                        scale2DInfo.prevPanelCrossPoint = projectToPanelPos;

                        // Writes the updated entry back into the list so the stored reference
                        // point changes.
                        _scaleInfo[i] = scale2DInfo;

                        onGizmoDrag.Invoke(transform.gameObject, scale, newScale);

                    }
                }
            }
        }

        /// <summary>
        /// Notifies handlers and listeners for every object in info.allObjs, then drops the
        /// per-drag state. Each object must have been recorded by the matching OnMouseDownEvent,
        /// since the snapshot lookup has no fallback.
        /// </summary>
        public override void OnMouseUpEvent(GizmoInfo info)
        {
            this._mainCamera = null;
            this._scaleInfo = null;
            for (int i = 0; i < info.allObjs.Length; i++)
            {
                MouseEventHandler component = info.allObjs[i].GetComponent<MouseEventHandler>();

                if (component != null)
                {
                    component.OnScaleUpEvent(info);
                    component.OnScaleUpEvent(info, i);
                }
                // Reports the snapshot's localScale against the current localScale; for a
                // RectTransform this is localScale, not sizeDelta.
                _onGizmoUp.Invoke(info.allObjs[i], _dicOriginalScaleObjInfo[info.allObjs[i]].localScale, info.allObjs[i].transform.localScale);
            }
            // Cleared last because the loop above still reads the snapshots.
            _dicOriginalScaleObjInfo = null;
        }
    }
}
