/*
 * Moves and rotates a loaded camera path so that one end sits at a chosen position and facing,
 * then plays it on an effect object at a chosen speed. Each recalculation starts from a
 * CameraPathOri snapshot of the path's original points, rotations, handles and speeds rather than
 * from the path's current values, so repeated calls do not pile up offsets. Playback rescales
 * speeds from the same snapshot, picks forward or reverse mode, and remembers the last animator
 * and callback so an earlier finish callback is detached before a new one is attached.
 */
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CameraPathManager
    {
        public CameraPathAnimator.AnimationFinishedEventHandler OnCamAnimEnd;

        private CameraPathAnimator _lastAnimator;
        /// <summary>
        /// Kept between PlayCamAnim calls so the previous finish callback can be removed from the
        /// previous animator.
        /// </summary>
        private CameraPathAnimator.AnimationFinishedEventHandler _lastCallback;

        public void LoadCamPathByPath(string path, CameraPath camPath)
        {
            if(camPath != null)
            {
                camPath.FromXML(path);
            }
        }

        /// <summary>
        /// 对相机路径进行偏移
        /// </summary>
        /// <param name="camPath"></param>
        /// <param name="camPathOri"></param>
        /// <param name="pos"></param>
        /// <param name="rot"></param>
        public void RecalculatePath(CameraPath camPath, Vector3 pos, Vector3 rot, CameraPathOri camPathOri, bool isPath2 = false)
        {
            // isPath2 anchors the last point instead of the first, so pos and rot describe where
            // the path ends rather than where it starts.
            if (camPath != null)
            {
                RecalculatePositions(camPath, camPathOri, pos, rot, isPath2);
                RecalculateOrientations(camPath, camPathOri, rot, isPath2);
            }
        }

        /// <summary>
        /// 计算朝向
        /// </summary>
        /// <param name="camPath"></param>
        /// <param name="camPathOri"></param>
        /// <param name="rot"></param>
        private void RecalculateOrientations(CameraPath camPath,CameraPathOri camPathOri, Vector3 rot, bool isPath2 = false)
        {
            if (camPath == null || camPathOri == null || (camPath != null && camPath.numberOfPoints <= 0))
            {
                return;
            }
            CameraPathOrientationList orientationList = camPath.orientationList;
            int numberOfPoints = orientationList.numberOfPoints;
            int firstIndex = isPath2 ? numberOfPoints - 1 : 0;
            Vector3 firstEuler = camPathOri.eulerAngles[firstIndex];
            firstEuler = ResetRot(firstEuler);

            // The rotation added to every orientation is the target minus the anchor's snapshot
            // rotation, wrapped into non-negative degrees. Example: rot.y 10 and anchor 350 gives
            // -340, wrapped to 20, so every stored yaw gains 20 degrees.
            Vector3 deltaEular = rot - firstEuler;
            deltaEular = ResetRot(deltaEular);

            for (int i = 0; i < numberOfPoints; i++)
            {
                CameraPathOrientation orientation = orientationList[i];
                // Built from the snapshot angle, not the current rotation, so calling this twice
                // with the same rot gives the same result.
                orientation.rotation.eulerAngles = camPathOri.eulerAngles[i] + deltaEular;
            }
        }

        /// <summary>
        /// 格式化
        /// </summary>
        /// <param name="rot"></param>
        /// <returns></returns>
        private Vector3 ResetRot(Vector3 rot)
        {
            Vector3 rotation = rot;
            rotation.x = ResetAngle(rotation.x);
            rotation.y = ResetAngle(rotation.y);
            rotation.z = ResetAngle(rotation.z);
            return rotation;
        }

        /// <summary>
        /// 计算欧拉角
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private float ResetAngle(float angle)
        {
            float _angle = angle;
            // Adds 360 until the angle is no longer negative: -450 becomes -90, then 270. Angles
            // of 360 or more come back unchanged, so the result is not always below 360.
            if (_angle < 0)
            {
                _angle += 360;
                return ResetAngle(_angle);
            }
            else
            {
                return _angle;
            }
        }

        /// <summary>
        /// 计算点的偏移
        /// </summary>
        /// <param name="camPath"></param>
        /// <param name="camPathOri"></param>
        /// <param name="pos"></param>
        /// <param name="rot"></param>
        private void RecalculatePositions(CameraPath camPath, CameraPathOri camPathOri, Vector3 pos, Vector3 rot, bool isPath2 = false)
        {
            if (camPath == null || camPathOri == null || (camPath != null && camPath.numberOfPoints <= 0) )
            {
                return;
            }

            int numberOfPoints = camPath.numberOfPoints;
            int firstIndex = isPath2 ? numberOfPoints - 1 : 0;
            CameraPathControlPoint firstPoint = camPath[firstIndex];
            Vector3 firstPos = firstPoint.worldPosition;

            Vector3 firstRot = Vector3.zero;
            CameraPathOrientationList orientationList = camPath.orientationList;
            if(orientationList != null)
            {
                int orientNum = orientationList.numberOfPoints;
                int firstIndexOri = isPath2 ? orientNum - 1 : 0;
                CameraPathOrientation orient = orientationList[firstIndexOri];
                if (orient != null)
                {
                    firstRot = camPathOri.eulerAngles[firstIndexOri];
                }
            } 

            // Rotation offset for the path: the target minus the anchor orientation's snapshot
            // angle, which stays zero when the path has no orientation list or the anchor entry is
            // null.
            firstRot = ResetRot(rot) - ResetRot(firstRot);
            firstRot = ResetRot(firstRot);

            bool isBezier = camPath.interpolation == CameraPath.Interpolation.Bezier;
            for (int i = 0; i < numberOfPoints; i++)
            {
                //point deltapos
                Vector3 deltaPos = camPathOri.worldPosition[i] - camPathOri.worldPosition[firstIndex];
                // Each point keeps its snapshot offset from the anchor, turned by the rotation
                // offset and added to pos. Example: anchor at the origin, a point at (1,0,0),
                // offset yaw 90: Quaternion.Euler(0,90,0) turns it to (0,0,-1), so the point lands
                // at pos + (0,0,-1) and the anchor itself lands exactly on pos.
                deltaPos = Quaternion.Euler(firstRot) * deltaPos;
                camPath[i].worldPosition = ResetPos(pos, deltaPos);   //将点偏移
               
                if (isBezier)
                {
                    // Bezier handles are local offsets from their point, so they are only rotated,
                    // not moved; the backward handle is rewritten only when the point keeps
                    // separate handles.
                    Vector3 deltaForward = Quaternion.Euler(firstRot) * camPathOri.pointsForwardCtrlPoints[i];
                    camPath[i].forwardControlPointLocal = deltaForward;
                    if (camPath[i].splitControlPoints)
                    {
                        Vector3 deltaBackword = Quaternion.Euler(firstRot) * camPathOri.pointsBackwardCtrlPoints[i];
                        camPath[i].backwardControlPointLocal = deltaBackword;
                    }
                }
            }
        }

        /// <summary>
        /// 计算位置
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="deltaVec3"></param>
        /// <returns></returns>
        private Vector3 ResetPos(Vector3 pos, Vector3 deltaVec3)
        {
            Vector3 resultPos = pos;

            resultPos.x += deltaVec3.x;
            resultPos.y += deltaVec3.y;
            resultPos.z += deltaVec3.z;

            return resultPos;
        }

        public void PlayCamAnim(CameraPath camPath, GameObject effectObj,bool moveback, CameraPathOri cameraPathOri, CameraPathAnimator.AnimationFinishedEventHandler callback = null,float speed = 1f)
        {
            // Nothing happens unless both the path and the effect object are present;
            // cameraPathOri must then hold a speed for each speed point.
            if (camPath != null && effectObj != null)
            {
                effectObj.SetActive(true);
                camPath.gameObject.SetActive(true);

                CameraPathSpeedList speeds = camPath.speedList;
                for (int i = 0; i < speeds.numberOfPoints; i ++)
                {
                    if (moveback)
                    {
                        // Speeds are taken from the snapshot each time, so repeated plays do not
                        // compound; moving back also multiplies by EffectManager.BackSpeedRate.
                        speeds[i].speed = cameraPathOri.speeds[i] * EffectManager.BackSpeedRate * speed;
                    }
                    else
                    {
                        speeds[i].speed = cameraPathOri.speeds[i] * speed;
                    }
                }

                CameraPathAnimator animator = camPath.GetComponent<CameraPathAnimator>();
                if(animator != null)
                {
                    animator.animationObject = effectObj.transform;
                    if (moveback)
                    {
                        animator.animationMode = CameraPathAnimator.animationModes.reverse;
                    }
                    else
                    {
                        animator.animationMode = CameraPathAnimator.animationModes.once;
                    }
                    // Stop before Play so the animation restarts even if it was already running.
                    animator.Stop();
                    animator.Play();

                    //添加事件
                    if (_lastAnimator != null && _lastCallback != null)
                    {
                        // Removes the callback of the previous play so it does not fire when a
                        // later animation finishes.
                        _lastAnimator.AnimationFinishedEvent -= _lastCallback;
                    }
                    _lastAnimator = animator;
                    _lastCallback = callback;
                    if (callback != null)
                    {
                        // Removing before adding keeps the same callback from being attached twice
                        // when the same animator is played again.
                        animator.AnimationFinishedEvent -= callback;
                        animator.AnimationFinishedEvent += callback;
                    }
                    else
                    {
                        animator.AnimationFinishedEvent -= null;
                    }
                }
            }
        }

        public void StopCamAnim(CameraPath camPath)
        {
            if(camPath == null)
            {
                return;
            }
            // Stops the animator if the path has one, then hides the path object; the finish
            // callback stays attached.
            CameraPathAnimator animator = camPath.GetComponent<CameraPathAnimator>();
            if (animator != null)
            {
                animator.Stop();
            }
            camPath.gameObject.SetActive(false);
        }
    }
}
