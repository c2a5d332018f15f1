/*
 * Moves the selected objects along a plane as the mouse moves vertically, with the mouse x pinned
 * to its value at the press. OnMouseDownEvent first calls InitWhenClickMoveStep, which records the
 * press mouse position, each object's world position and the plane the drag ray is cast onto, then
 * snapshots each transform for the release. Each drag step lets MouseEventHandler components hold
 * their object back, then UpdateTargetPosInZAxis turns the new ray hit into one world offset taken
 * from the control object, limits it per object through GizmoMoveGeneral and applies it. Down,
 * drag and up report old and new local positions through the gizmo callbacks and share the press
 * state, so a press must come first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BasicOperation
{
    public class AxisMove : MoveGizmoBehaviour
    {
        private enum MouseFollowType
        {
            screenOffset, worldOffset
        }
        /// <summary>
        /// Private and not reassigned in this class, so worldOffset is the mode that runs: the
        /// object keeps its world offset from the press point, whereas screenOffset keeps its
        /// screen offset from the cursor.
        /// </summary>
        private MouseFollowType followType = MouseFollowType.worldOffset;
        /// <summary>
        /// When true, vertical mouse motion is mirrored while the camera lies on the negative side
        /// of planeZMove; false by default and not set anywhere here.
        /// </summary>
        private bool needReverseOpInUpHalfScreen = false;

        private enum ZMovePlaneStyle
        {
            worldHorizontal, cameraHorizontal
        }
        /// <summary>
        /// Chooses the drag plane normal: worldHorizontal takes the world axis closest to the
        /// camera's up, cameraHorizontal takes the camera's up itself.
        /// </summary>
        private ZMovePlaneStyle zmovePlaneStyle = ZMovePlaneStyle.worldHorizontal;

        /// <summary>
        /// Passed to GizmoMoveGeneral.GetTargetPosDealDistanceLimit, which applies each limit only
        /// when it is above zero, so -1 disables both.
        /// </summary>
        private float minDisFromCamera = -1f;
        private float maxDisFromCamera = -1f;


        /// <summary>
        /// Every later mouse sample has its x replaced by this, so horizontal mouse motion never
        /// moves the objects.
        /// </summary>
        private float originMouseX = 0f;
        private Vector3 lastMousePos = Vector3.zero;
        private Vector3 currentMousePos = Vector3.zero;
        /// <summary>
        /// Plane the drag ray is cast onto; it passes through the press point in worldOffset mode
        /// or the control object's start position in screenOffset mode.
        /// </summary>
        private Plane planeZMove;
        /// <summary>
        /// Faces the camera through the selected object and is used only to find the press point
        /// originRayPosInTPlane.
        /// </summary>
        private Plane PlaneTrans;
        private Ray _ray;
        /// <summary>
        /// World position of each object at the press, always including the control object.
        /// </summary>
        private Dictionary<GameObject, Vector3> _dicOriginTransPos = new Dictionary<GameObject, Vector3>();
        /// <summary>
        /// Press point on PlaneTrans; its offset to the control object's start position is added to
        /// later hits so the object does not jump to the cursor.
        /// </summary>
        private Vector3 originRayPosInTPlane = Vector3.zero;
        private Vector3 currentRayPosInPlane = Vector3.zero;
        private Vector3 TargetPos = Vector3.zero;
        private Vector3 originCamPos = Vector3.zero;
        /// <summary>
        /// Screen vector from the press mouse position to the selected object, used by screenOffset
        /// mode.
        /// </summary>
        private Vector3 mouseOffsetInScreen = Vector3.zero;
        private float dist = 0f;
        private Vector3 lastMouseTemp = Vector3.zero;

        /// <summary>
        /// Transform snapshot taken at the press and read at the release; null outside a gesture.
        /// </summary>
        private Dictionary<GameObject, GizmoTransfromInfo> _dicOriginalMoveObjInfo = null;
        public override void OnMouseDownEvent(GizmoInfo info)
        {
           // Runs before the handlers so the planes and start positions come from the mouse
           // position at the press.
           InitWhenClickMoveStep(info.controlObj, info.allObjs, info.camera);

           _dicOriginalMoveObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>(info.allObjs.Length);
           for (int i = 0; i < info.allObjs.Length; i++)
           {
               MouseEventHandler handler = info.allObjs[i].GetComponent<MouseEventHandler>();
               if (handler != null)
               {
                   // At the press every handler is notified; only drag steps can hold an object
                   // back.
                   handler.OnMoveStepDownEvent(info);
               }
               _dicOriginalMoveObjInfo[info.allObjs[i]] = GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform);
               // The press reports the same local position as both old and new value.
               _onGizmoDown.Invoke(info.allObjs[i], info.allObjs[i].transform.localPosition, info.allObjs[i].transform.localPosition);
           }
        }

        public override void OnMouseDragEvent(GizmoInfo info)
        {
            //在移动到新的位置之前，先记录各个transform的位置
            Dictionary<GameObject, Vector3> dicPrevLocalPos = new Dictionary<GameObject, Vector3>();
            List<GameObject> objList = new List<GameObject>();
            for (int i = 0; i < info.allObjs.Length; i++)
            {
                MouseEventHandler handler = info.allObjs[i].GetComponent<MouseEventHandler>();
                // A handler returning false keeps its object out of this step: it neither moves
                // nor gets a drag callback. Objects without a handler always take part.
                if (handler != null && !handler.OnMoveStepDragEvent(info))
                    continue;
                objList.Add(info.allObjs[i]);
            }

            for (int i = 0; i < objList.Count; i++)
            {
                // Recorded before the move so each drag callback gets the before and after local
                // positions of the same step.
                dicPrevLocalPos[objList[i]] = objList[i].transform.localPosition;
            }

            // Only the kept objects move, but the control object still defines the offset even if
            // it was held back.
            UpdateTargetPosInZAxis(info.controlObj, objList.ToArray());

            for (int i = 0; i < objList.Count; i++)
            {
                _onGizmoDrag.Invoke(objList[i], dicPrevLocalPos[objList[i]], objList[i].transform.localPosition);
            }
        }

        public override void OnMouseUpEvent(GizmoInfo info)
        {
            for (int i = 0; i < info.allObjs.Length; i++)
            {
                MouseEventHandler handler = info.allObjs[i].GetComponent<MouseEventHandler>();
                if (handler != null)
                {
                    handler.OnMoveStepUpEvent(info);
                }
                // Each object here must have been in allObjs at the press, because its start local
                // position is read from that snapshot.
                _onGizmoUp.Invoke(info.allObjs[i], _dicOriginalMoveObjInfo[info.allObjs[i]].localPosition, info.allObjs[i].transform.localPosition);
             }

            // Cleared, so every release needs its own press first; the lookup above reads this
            // dictionary.
            _dicOriginalMoveObjInfo = null;
        }
        /// <summary>
        /// 初始化参数
        /// </summary>
        private void InitWhenClickMoveStep(GameObject targetObj, GameObject[] allObjs, Camera camera)
        {
            Transform selectTransform = targetObj.transform;
            if (selectTransform != null)
            {
                lastMousePos = Input.mousePosition;
                // lastMouseTemp holds the raw mouse position of the previous step, which
                // UpdateTargetPosInZAxis needs to mirror vertical motion.
                lastMouseTemp = lastMousePos;

                //*****1.找到点击坐标的ray3d
                _ray = CameraManager.Instance.MainCam.ScreenPointToRay(Input.mousePosition);

                //*****2.准备移动
                _dicOriginTransPos.Clear();
                foreach (GameObject obj in allObjs)
                {
                    _dicOriginTransPos.Add(obj, obj.transform.position);
                }
                // UpdateTargetPosInZAxis reads the control object's start position from this
                // dictionary, so it must be present.
                if (!_dicOriginTransPos.ContainsKey(targetObj))
                {
                    //万一选中的轴不在allObjs列表里面，比如使用快捷键进行旋转时，此时其实不应该基于targetObj进行移动的
                    //但是在使用快捷键时，AxisMove脚本其他代码并不会用，存在bug的潜在可能，所以还是加上这个做个补偿
                    _dicOriginTransPos.Add(targetObj, targetObj.transform.position);
                }

                originMouseX = Input.mousePosition.x;
                originCamPos = camera.transform.position;

                //*****3.确定移动平面
                switch (followType)
                {
                    case MouseFollowType.worldOffset:
                        Vector3 normalZMove = Vector3.zero;
                        switch (zmovePlaneStyle)
                        {
                            case ZMovePlaneStyle.cameraHorizontal:
                                normalZMove = CameraManager.Instance.MainCam.transform.up;
                                break;
                            default:
                                normalZMove = CameraUpWordDirection();
                                break;
                        }
                        // PlaneTrans faces the camera and passes through the selected object, so
                        // the press ray meets it under the cursor at the object's depth.
                        Vector3 normalTrans = -camera.transform.forward.normalized;
                        Vector3 rejectvec = Vector3.Project(normalTrans, normalZMove);
                        normalZMove = (normalZMove - rejectvec).normalized;
                        if (PlaneTrans.Equals(null))
                        {
                            PlaneTrans = new Plane(normalTrans, selectTransform.position);
                        }
                        else
                        {
                            PlaneTrans.SetNormalAndPosition(normalTrans, selectTransform.position);
                        }
                        //获取初始射线与PlaneTrans平面的交点到射线原点的距离
                        PlaneTrans.Raycast(_ray, out dist);
                        // Plane.Raycast gives 0 for a ray parallel to the plane, leaving
                        // originRayPosInTPlane from the previous press; a hit behind the ray
                        // origin comes back negative and its absolute value is used.
                        if (dist != 0)
                        {
                            dist = Mathf.Abs(dist);
                            //获取在锁定平面上点击的位置
                            originRayPosInTPlane = _ray.GetPoint(dist);
                        }
                        if (planeZMove.Equals(null))
                        {
                            // planeZMove passes through the press point, so a drag ray from the
                            // unchanged mouse position hits that point again and gives a zero
                            // offset.
                            planeZMove = new Plane(normalZMove, originRayPosInTPlane);
                        }
                        else
                        {
                            planeZMove.SetNormalAndPosition(normalZMove, originRayPosInTPlane);
                        }
                        break;
                    case MouseFollowType.screenOffset:
                        Vector3 selectObjScreenPos = CameraManager.Instance.MainCam.WorldToScreenPoint(selectTransform.position);
                        // Screen offset from cursor to object; each drag adds it back so the
                        // object stays the same screen distance from the cursor.
                        mouseOffsetInScreen = selectObjScreenPos - lastMousePos;
                        Vector3 normalZMove2 = Vector3.zero;
                        switch (zmovePlaneStyle)
                        {
                            case ZMovePlaneStyle.cameraHorizontal:
                                normalZMove2 = CameraManager.Instance.MainCam.transform.up;
                                break;
                            default:
                                normalZMove2 = Vector3.up;
                                break;
                        }
                        if (planeZMove.Equals(null))
                        {
                            // In this mode the plane passes through the control object's start
                            // position, with world up as the default normal.
                            planeZMove = new Plane(normalZMove2, _dicOriginTransPos[targetObj]);
                        }
                        else
                        {
                            planeZMove.SetNormalAndPosition(normalZMove2, _dicOriginTransPos[targetObj]);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        
        private void UpdateTargetPosInZAxis(GameObject targetObj, GameObject[] allObjs)
        {
            //避免发生瞬移,暂存上次的鼠标位置,位移量的计算只考虑yz值
            currentMousePos = Input.mousePosition;
            currentMousePos.x = originMouseX;
            //这里不单是对上下翻转相机时，需要做操作的取反，也可能是因为相机离在近平面的时候，整个物体在相机背后，操作的时候也需要取反
            if (needReverseOpInUpHalfScreen)
            {
                bool isHalfScreen = planeZMove.GetSide(Camera.main.transform.position);
                if (!isHalfScreen)
                {
                    // Mirrors this step's raw vertical motion around the last used y: with
                    // lastMousePos.y at 100 and the raw mouse moving from 100 to 110, y becomes
                    // 90.
                    float deltaY = currentMousePos.y - lastMouseTemp.y;
                    float y = lastMousePos.y - deltaY;
                    currentMousePos.y = y;
                }
            }
            // Movements under 0.0001 pixels skip the move, but the last positions below are still
            // updated.
            if (Vector3.Distance(lastMousePos, currentMousePos) > 0.0001f)
            {
                //计算出新鼠标位置对应的ray3d
                Vector3 newScreenPoint = Vector3.zero;
                switch (followType)
                {
                    case MouseFollowType.screenOffset:
                        //这个模式主要是，不希望物体跳跃，而是根据屏幕位置保持与鼠标的偏移
                        newScreenPoint = currentMousePos + mouseOffsetInScreen;
                        break;
                    case MouseFollowType.worldOffset:
                        //而这个模式仅考虑鼠标移动的增量
                        newScreenPoint = currentMousePos;
                        break;
                    default:
                        break;
                }
                _ray = CameraManager.Instance.MainCam.ScreenPointToRay(newScreenPoint);
                //移动
                planeZMove.Raycast(_ray, out dist);
                // Only a hit in front of the ray origin moves anything; on a miss the objects stay
                // put for this step.
                if (dist > 0)
                {
                    dist = Mathf.Abs(dist);
                    currentRayPosInPlane = _ray.GetPoint(dist);
                    switch (followType)
                    {
                        case MouseFollowType.screenOffset:
                            TargetPos = currentRayPosInPlane;
                            break;
                        case MouseFollowType.worldOffset:
                            // Adds the press offset: object start (0,0,5) and press point (0,1,5)
                            // give dir (0,-1,0), so a hit at (0,3,5) puts the target at (0,2,5).
                            Vector3 dir = _dicOriginTransPos[targetObj] - originRayPosInTPlane;
                            TargetPos = currentRayPosInPlane + dir;
                            break;
                        default:
                            break;
                    }

                    // One world offset, measured from the control object's current position, is
                    // applied to every object; each result is limited on its own, so objects can
                    // end up moving by different amounts.
                    Vector3 offset = TargetPos - targetObj.transform.position;
                    for (int i = 0; i < allObjs.Length; i++)
                    {
                        allObjs[i].transform.position = GizmoMoveGeneral.GetTargetPosDealDistanceLimit(allObjs[i], offset, minDisFromCamera, maxDisFromCamera);
                    }
                }
            }
            lastMousePos = currentMousePos;
            // lastMouseTemp keeps the raw mouse y while lastMousePos keeps the possibly mirrored
            // one; both have x pinned.
            lastMouseTemp = Input.mousePosition;
            lastMouseTemp.x = originMouseX;
        }

        /// <summary>
        /// Returns the world axis whose dot product with the camera's up is largest; the strict
        /// comparison gives ties to the earlier axis, so camera up (0, 0.707, 0.707) yields
        /// Vector3.up rather than Vector3.forward.
        /// </summary>
        private Vector3 CameraUpWordDirection()
        {
            //将摄像机当前的上单位向量与六个向量进行点乘运算，
            //那个点乘值最大的就是在世界坐标系下的上方向；
            Vector3[] worldDirection = { Vector3.up, Vector3.forward, Vector3.left, Vector3.right, Vector3.back, Vector3.down };
            Vector3 cameraUpDir = CameraManager.Instance.MainCam.transform.up;
            float maxValue = float.MinValue;
            int index = 0;
            for (int i = 0; i < worldDirection.Length; i++)
            {
                float dotValue = Vector3.Dot(cameraUpDir, worldDirection[i]);
                if (dotValue > maxValue)
                {
                    maxValue = dotValue;
                    index = i;
                }
            }

            return worldDirection[index];
        }
    }
}
