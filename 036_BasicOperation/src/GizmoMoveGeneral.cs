/*
 * Limits a proposed move of one object by its distance from the camera's near plane. It measures
 * that distance through BoundsManager before and after applying the offset, then restores the
 * object, so the transform is left as it was and only the returned position carries the result.
 */
using UnityEngine;

namespace BasicOperation
{
    internal class GizmoMoveGeneral
    {
        /// <summary>
        /// 根据求出物体的target位置，要处理距离限制问题，所谓距离限制，是指两种情况：
        /// 第一，im出来的物体不能使相机穿过去，所以不能让它里相机太近
        /// 第二，im出来的物体坐标不能太远，超过相机看到的范围
        /// </summary>
        public static Vector3 GetTargetPosDealDistanceLimit(GameObject target, Vector3 offset, float minDisFromCamera, float maxDisFromCamera)
        {
            //获取相机到操作对象的距离，相机到操作对象任意一个点的距离都会在changedTranPos的变化曲线内
            Vector3 orignalPos = target.transform.position;
            // Candidate position, returned unchanged when neither limit applies.
            Vector3 turnPos = target.transform.position + offset;
            Vector3 curPos = turnPos;

            //item距离相机坐标的距离
            float originDistFromCamToItem = 0f;
            // Both stay 0 when BoundsManager returns null; only element 0 of its result is used.
            float targetDistFromCamToItem = 0f;

            //先获取offset还没有施加到物体上的时候，距离相机的距离
            float[] distData = BoundsManager.Instance.GetNearestAndFurthestDistFromNearPanelInViewSpace(target, CameraManager.Instance.MainCam);
            if (distData != null)
            {
                originDistFromCamToItem = distData[0];
            }

            //将物体坐标摆放到targetPos的位置
            target.transform.position = turnPos;
            //获取当前offset的距离
            distData = BoundsManager.Instance.GetNearestAndFurthestDistFromNearPanelInViewSpace(target, CameraManager.Instance.MainCam);
            if (distData != null)
            {
                targetDistFromCamToItem = distData[0];
            }
            // Restores the object, which was moved only to measure the distance after the offset.
            target.transform.position = orignalPos;
            if (minDisFromCamera > 0)//最近距离大于0的时候才进行操作
            {
                // Outside the minimum, a move that would cross inside it is halved: with min 1,
                // start 2 and target 0.5, the result is the start plus half the offset.
                if (originDistFromCamToItem > minDisFromCamera)
                {
                    if (targetDistFromCamToItem < minDisFromCamera)
                    {
                        //修改offset的数值，让它与原始值之间渐变
                        curPos = orignalPos + 0.5f * offset;
                    }
                }
                else
                {
                    // Already inside the minimum, any move that brings the object nearer is
                    // refused and it stays where it was.
                    if (targetDistFromCamToItem < originDistFromCamToItem)
                    {
                        //修改offset的数值，让它与原始值之间渐变
                        curPos = orignalPos;
                    }
                }
            }

            // The maximum check runs after the minimum one and overwrites its result when it
            // applies; it mirrors the minimum rules for moving farther away.
            if (maxDisFromCamera > 0)
            {
                if (originDistFromCamToItem < maxDisFromCamera)
                {
                    if (targetDistFromCamToItem > maxDisFromCamera)
                    {
                        //修改offset的数值，让它与原始值之间渐变
                        curPos = orignalPos + 0.5f * offset;
                    }
                }
                else
                {
                    if (targetDistFromCamToItem > originDistFromCamToItem)
                    {
                        //修改offset的数值，让它与原始值之间渐变
                        curPos = orignalPos;
                    }
                }
            }

            return curPos;
        }
    }
}
