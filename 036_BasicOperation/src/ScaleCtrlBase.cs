/*
 * Tracks which of four scale gizmo handles (X, Y, Z, center) the left mouse button grabs and lets
 * subclasses react through virtual hooks. On press it raycasts from the main camera against the
 * gizmo layer and maps the hit handle's list position to a CtrlType. On release it fires the up
 * hook only if a handle was grabbed, then resets the state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 作用：封装简单的放缩操作，能够继承类实现3D物体的XYZ放缩
    /// 接口：1.SetCtrlBtn 添加控制球
    ///       2.OnLButtonDownHandle()物体按下回调
    ///       3.OnLButtonUpHandle()物体松开回调
    /// </summary>
    public class ScaleCtrlBase : TransformCtrlBase
    {
        public void SetCtrlBtn(Transform _x, Transform _y, Transform _z,Transform _center)
        {
            // Clearing first makes each call replace the handles; the add order fixes the mapping,
            // index 0 to X through 3 to Center.
            m_xyzCtrlHandle.Clear();
            m_xyzCtrlHandle.Add(_x);
            m_xyzCtrlHandle.Add(_y);
            m_xyzCtrlHandle.Add(_z);
            m_xyzCtrlHandle.Add(_center);
        }

        public void SetCtrlBtn(List<Transform> _xyzHandle)
        {
            m_xyzCtrlHandle.Clear();
            m_xyzCtrlHandle.AddRange(_xyzHandle);
        }

        public override void OnLButtonDownHandle()
        {
            if (CameraManager.Instance.MainCam==null)
                return;
            // The hit index is cast straight to CtrlType, so presses are ignored unless exactly
            // four handles are registered.
            if (m_xyzCtrlHandle.Count != 4)
                return;
            GameObject _hitObj = null;
            if(SE_BaseFunction.CamareMouseRaycast(CameraManager.Instance.MainCam,out _hitObj,TagLayerManager.Instance.GizmoLayerIdx))
            {
                // Hitting the third handle gives index 2, which becomes Z; any other object gives
                // -1 and changes nothing.
                int index=m_xyzCtrlHandle.IndexOf(_hitObj.transform);
                if (index>-1)
                {
                    m_ctrlType = (CtrlType)index;
                    OnXYZCtrlDownEvent();
                }
            }

        }

        public override void OnLButtonUpHandle()
        {
            if (m_ctrlType!=CtrlType.None)
            {
                OnXYZCtrlUpEvent();
            }
            // Resetting here keeps the next release from firing the up hook again.
            m_ctrlType = CtrlType.None;
            OnButtonUpEvent();
        }

        public virtual void OnXYZCtrlDownEvent()
        {

        }

        public virtual void OnXYZCtrlUpEvent()
        {

        }

        public virtual void OnButtonUpEvent()
        {

        }

        #region 成员和公有类型
        public  enum CtrlType
        {
            X,
            Y,
            Z,
            Center,
            None
        }
        #endregion
        #region 保护成员

        private List<Transform> m_xyzCtrlHandle=new List<Transform>();

        protected CtrlType m_ctrlType=CtrlType.None;

        #endregion
        public override void DestroyHandle()
        {
            
        }
    }
}
