/*
 * Moves the selected objects one fixed step per press, in response to a shortcut rather than a
 * drag. The press snapshots each transform, reports it, then TriggerMove shifts every object by
 * ShortcutUtility.Config.moveShortcutDelta along the camera ray through the info's screen point,
 * flattened onto the plane across the world axis closest to camera up. Drag steps only report
 * unchanged positions, and the release reports world positions against the press snapshot, so the
 * press must come first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BasicOperation
{
    public class ShortcutAxisMove : MoveGizmoBehaviour
    {
        private Dictionary<GameObject, GizmoTransfromInfo> _dicOriginalMoveObjInfo = null;
        public override void OnMouseDownEvent(GizmoInfo info)
        {
            _dicOriginalMoveObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>(info.allObjs.Length);
            for (int i = 0; i < info.allObjs.Length; i++)
            {
                _dicOriginalMoveObjInfo[info.allObjs[i]] = GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform);
                _onGizmoDown.Invoke(info.allObjs[i], info.allObjs[i].transform.localPosition, info.allObjs[i].transform.localPosition);
            }

            TriggerMove(info);
        }

        public override void OnMouseDragEvent(GizmoInfo info)
        {
            for (int i = 0; i < info.allObjs.Length; i++)
            {
                // No movement happens on drag; old and new values are the same current local
                // position.
                _onGizmoDrag.Invoke(info.allObjs[i], info.allObjs[i].transform.localPosition, info.allObjs[i].transform.localPosition);
            }
        }

        public override void OnMouseUpEvent(GizmoInfo info)
        {
            for (int i = 0; i < info.allObjs.Length; i++)
            {
                GameObject obj = info.allObjs[i];
                // Reports world positions, the old one read from the press snapshot.
                _onGizmoUp.Invoke(obj, _dicOriginalMoveObjInfo[obj].position, obj.transform.position);
            }
        }

        private void TriggerMove(GizmoInfo info)
        {
            // info must be a ShortcutAxisMoveGizmoInfo; the as cast yields null otherwise and the
            // next line would fail.
            ShortcutAxisMoveGizmoInfo tempInfo = info as ShortcutAxisMoveGizmoInfo;
            // Removing the component along the world axis nearest camera up keeps the step level
            // with the camera's horizon.
            Vector3 moveDir = Vector3.ProjectOnPlane(CameraManager.Instance.MainCam.ScreenPointToRay(tempInfo.screenPoint).direction, CameraUpWordDirection()).normalized;
            for (int i = 0; i < tempInfo.allObjs.Length; i++)
            {
                GameObject obj = tempInfo.allObjs[i];
                Vector3 offsetPos = moveDir * ShortcutUtility.Config.moveShortcutDelta;
                // forward set to true reverses the step.
                offsetPos = tempInfo.forward ? -offsetPos : offsetPos;
                Vector3 camNearCenter = CameraManager.Instance.MainCam.transform.position + CameraManager.Instance.MainCam.transform.forward * CameraManager.Instance.MainCam.nearClipPlane;
                Vector3 curPos = obj.transform.position + offsetPos;
                // The vector from camera to near-plane centre points along the view, so a
                // non-negative dot means the new position is at or beyond the near plane; a step
                // that would land closer is skipped.
                if (Vector3.Dot(curPos - camNearCenter, camNearCenter - CameraManager.Instance.MainCam.transform.position) >= 0)//点乘结果大于0，说明不在近平面前
                {
                    obj.transform.position = curPos;
                }
                // Reported even when the step was skipped, with the press position as the old
                // value.
                _onGizmoDrag.Invoke(obj, _dicOriginalMoveObjInfo[obj].position, obj.transform.position);
            }
        }

        /// <summary>
        /// Returns the world axis whose dot product with the camera's up is largest, ties going to
        /// the earlier entry in the array.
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
