/*
 * Moves a target around an ellipse in the horizontal plane about a center point for a set number
 * of seconds, and can draw that path as a line. Create fills Param. Start resets the angle and
 * timer, loads an orbit prefab from the module's asset bundle and, when asked, builds the line
 * through CreateOrbit. Each Update advances the angle by speed times deltaTime and places the
 * target at the center plus the elliptical radius in that direction. Complete and Revert destroy
 * both the line instance and the loaded prefab.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 沿着Y轴旋转一周
    /// （原setion中的持续旋转动作）
    /// </summary>
    internal class ActionRotateAround : ActionBase
    {
        /// <summary>
        /// Seconds elapsed since Start, summed from deltaTime and compared against Param.second.
        /// </summary>
        private float m_tmCount = 0;
        /// <summary>
        /// Current angle in degrees around Y, measured from the +Z axis toward +X; the modulo in
        /// Update keeps it below 360.
        /// </summary>
        private float m_angleY = 0;
        private Quaternion m_rotate = Quaternion.identity;
        private GameObject m_pfbOrbit = null;
        private GameObject m_goOrbit = null;
        /// <summary>
        /// Assigned in Start; Update, CreateOrbit and both ellipse helpers read it, so none of them
        /// may run before Start.
        /// </summary>
        private Param m_param = null;

        /// <summary>
        /// 创建椭圆轨道转动	
        /// </summary>
        /// <param name="point">转动圆点</param>
        /// <param name="radiusX">椭圆轨道长半轴</param>
        /// <param name="radiusY">椭圆轨道短半轴</param>
        /// <param name="second">持续时间</param>
        /// <param name="speed">转速(速度)</param>
        /// <param name="bShowOrbit">是否显示运动轨道线</param>
        /// <param name="width">轨道线宽度</param>
        /// <param name="color">轨道线颜色</param>
        public static ActionRotateAround Create(Vector3 point, float radiusX, float radiusY, float second, float speed, bool bShowOrbit, float width, Color color)
        {
            ActionRotateAround action = new ActionRotateAround();

            Param p = action.Parameter as Param;
            p.point = point;
            p.radiusX = radiusX;
            p.radiusY = radiusY;
            p.second = second;
            p.speed = speed;

            p.bShowOrbit = bShowOrbit;
            p.width = width;
            p.color = color;

            return action;
        }

        public class Param : ParamBase
        {
            public Vector3 point;
            public float radiusX;
            public float radiusY;
            public float second;
            public float speed;

            public bool bShowOrbit;
            public float width;
            public Color color;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);

            m_param = Parameter as Param;

            m_angleY = 0;
            m_tmCount = 0;

            //如果需要Ignore就直接Complete
            if (CheckIsContainIgnoreType(ActionEffectType.Rotation))
            {
                ActionCompeleted();
            }
            else
            {
                AssetBundle currentAssetsBundle = AssetBundleLoader.Instance.LoadAssetBundle(ActionModule.Instance.AssetBundleAssetsPath);
                if (currentAssetsBundle != null)
                {
                    // The loaded object serves only as the source for the line instance and is
                    // destroyed in Complete or Revert.
                    m_pfbOrbit = AssetBundleLoader.Instance.LoadGObjFromAB(currentAssetsBundle, "VLPlay/Prefabs/Orbit", true);

                    if (m_pfbOrbit == null)
                    {
                        Debug.LogError(string.Format("Action module load asset fail {0}", "VLPlay/Prefabs/Orbit"));
                    }

                    AssetBundleLoader.Instance.UnloadAssetBundle(ActionModule.Instance.AssetBundleAssetsPath, currentAssetsBundle, 5);
                }
                else
                {
                    Debug.LogError(string.Format("Action module load asset fail {0}", ActionModule.Instance.AssetBundleAssetsPath));
                }

                // Runs even when loading failed, because CreateOrbit returns early when no prefab
                // is present.
                CreateOrbit();

            }

        }

        /// <summary>
        /// Destroys the drawn orbit and the loaded prefab and nulls both fields, so a repeated call
        /// finds nothing left to destroy; Complete does the same.
        /// </summary>
        internal override void Revert()
        {
            if (m_goOrbit != null)
            {
                UnityEngine.Object.Destroy(m_goOrbit);
                m_goOrbit = null;
            }

            if (m_pfbOrbit != null)
            {
                UnityEngine.Object.Destroy(m_pfbOrbit);
                m_pfbOrbit = null;
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (m_goOrbit != null)
            {
                UnityEngine.Object.Destroy(m_goOrbit);
                m_goOrbit = null;
            }

            if (m_pfbOrbit != null)
            {
                UnityEngine.Object.Destroy(m_pfbOrbit);
                m_pfbOrbit = null;
            }
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();

                m_tmCount += Time.deltaTime;
                // On the frame that ends the action the position is not updated, so the target
                // stays where the previous frame put it.
                if (m_tmCount > m_param.second)
                {
                    ActionCompeleted();
                    return;
                }

                m_angleY += m_param.speed * Time.deltaTime;
                m_angleY %= 360;
                m_rotate.eulerAngles = new Vector3(0, m_angleY, 0);

                // Rotating +Z by the Y angle gives (sin a, 0, cos a), so 0 degrees points along +Z
                // and 90 degrees along +X.
                Vector3 dir = m_rotate * Vector3.forward;
                float ovalRadius = GetOvalRadius(m_angleY);
                // The position is set absolutely in world space, so the target's position before
                // Start plays no part and the first frame puts it on the ellipse.
                Target.position = m_param.point + dir * ovalRadius;
            }
        }

        void CreateOrbit()
        {
            // Unity's object truth test also treats a prefab that was loaded and later destroyed
            // as missing.
            if (!m_param.bShowOrbit || !m_pfbOrbit) return;

            m_goOrbit = GameObject.Instantiate(m_pfbOrbit) as GameObject;
            m_goOrbit.transform.position = m_param.point;

            LineRenderer lr = m_goOrbit.GetComponent<LineRenderer>();
            if (lr != null)
            {
                lr.SetWidth(m_param.width, m_param.width);
                lr.SetColors(m_param.color, m_param.color);

                // 361 vertices, one per whole degree from 0 to 360 inclusive, so the loop index
                // doubles as the angle passed to GetOrbitPos.
                int count = 72 * 5 + 1;
                lr.SetVertexCount(count);

                for (int i_cnt = 0; i_cnt < count; i_cnt++)
                {
                    Vector3 pos = GetOrbitPos(i_cnt);
                    // GetOrbitPos returns an offset from the center, so the center is added here
                    // to get the world point.
                    pos = m_param.point + pos;
                    lr.SetPosition(i_cnt, pos);
                }
            }
        }

        //某个角度椭圆半径
        private float GetOvalRadius(float fAngle)
        {
            // Returns the distance from the center to the ellipse along fAngle. It is radiusX on
            // the X axis (90 and 270 degrees) and radiusY on the Z axis (0 and 180 degrees). These
            // axis cases are returned directly because the cotangent below is infinite or zero
            // there.
            float fDelt = Mathf.Abs(m_param.radiusX - m_param.radiusY);
            if (fDelt < 0.01f)
            {   //X和Y相等
                return m_param.radiusX;
            }
            else if (Mathf.Abs(fAngle) < 0.01f || Mathf.Abs(fAngle - 180) < 0.01f)
            {
                return m_param.radiusY;
            }
            else if (Mathf.Abs(fAngle - 90) < 0.01f || Mathf.Abs(fAngle - 270) < 0.01f)
            {
                return m_param.radiusX;
            }

            // Worked example with radiusX 2, radiusY 1 and angle 45: cot is 1, fResult = 4 / (1 +
            // 4) = 0.8, which is x squared, z equals x, and the radius is sqrt(1.6), about 1.265.
            float fRad = fAngle * Mathf.Deg2Rad;
            float fTan = 1.0f / Mathf.Tan(fRad);

            // Solves x²/radiusX² + z²/radiusY² = 1 with z = x·cot(angle), which gives x² = a²b² /
            // (b² + a²cot²).
            float fResult = (m_param.radiusX * m_param.radiusX * m_param.radiusY * m_param.radiusY) / (m_param.radiusY * m_param.radiusY + m_param.radiusX * m_param.radiusX * fTan * fTan);
            
            float fValue1 = Mathf.Sqrt(fResult);
            float fValue2 = fTan * fValue1;
            float fRadius = Mathf.Sqrt(fValue1 * fValue1 + fValue2 * fValue2);

            return fRadius; 
        }

        /// <summary>
        /// 获取椭圆某个角度的坐标
        /// </summary>
        private Vector3 GetOrbitPos(float fAngle)
        {
            // Uses the same ellipse as GetOvalRadius but returns the point itself, so the drawn
            // line matches the path Update follows.
            float fDelt = Mathf.Abs(m_param.radiusX - m_param.radiusY);
            if (Mathf.Abs(fAngle) < 0.01f)
            {
                return new Vector3(0, 0, m_param.radiusY);
            }
            else if (Mathf.Abs(fAngle - 180) < 0.01f)
            {
                return new Vector3(0, 0, -m_param.radiusY);
            }
            else if (Mathf.Abs(fAngle - 90) < 0.01f)
            {
                return new Vector3(m_param.radiusX, 0, 0);
            }
            else if (Mathf.Abs(fAngle - 270) < 0.01f)
            {
                return new Vector3(-m_param.radiusX, 0, 0);
            }

            float fRad = fAngle * Mathf.Deg2Rad;
            float fTan = 1.0f / Mathf.Tan(fRad);
            float fResult = (m_param.radiusX * m_param.radiusX * m_param.radiusY * m_param.radiusY) / (m_param.radiusY * m_param.radiusY + m_param.radiusX * m_param.radiusX * fTan * fTan);
            float fX = Mathf.Sqrt(fResult);
            // The square root yields only a positive x, so between 180 and 360 degrees x is
            // negated to put the point on the -X side. z then takes its sign from the cotangent:
            // at 225 degrees x is negative and cot is positive, so z is negative.
            if (fAngle > 180f && fAngle < 360f)
            {
                fX = -fX;
            }
            float fY = fTan * fX;
            return new Vector3(fX, 0, fY);
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> retValue = new List<ActionEffectType>();
            // Reports Position, since Update writes only the target's position.
            retValue.Add(ActionEffectType.Position);
            return retValue;
        }
    }
}
