/*
 * Rotates the object's local Euler angles by a fixed step at fixed time intervals, either a set
 * number of times or without end. Awake records the starting angles. OnEnable resumes and, when
 * Restart is set, puts the object back to those angles and clears the counters. OnDisable pauses,
 * and Update applies the steps while running.
 */
namespace EltaTix
{
    using UnityEngine;

    /// <summary>
    /// 匀速旋转.
    /// </summary>
    public class RegularRotation : MonoBehaviour
    {

        /// <summary>
        /// 每次匀速旋转的角度.
        /// </summary>
        public Vector3 RotateAngle = new Vector3(0, 0, -45);

        /// <summary>
        /// 每次匀速旋转的时间.
        /// </summary>
        public float DeltaTime = 0.05f;

        /// <summary>
        /// 记录当前时间.
        /// </summary>
        float _curDeltaTime;

        /// <summary>
        /// 匀速旋转的次数,设为0则无限旋转.
        /// </summary>
        public int Times;

        /// <summary>
        /// Steps taken so far; only OnEnable with Restart set brings it back to zero.
        /// </summary>
        int _curTimes;

        /// <summary>
        /// 重新激活后是否从初始状态重新开始.
        /// </summary>
        public bool Restart;

        Vector3 _recordRotation;

        bool _running;

        public void Awake()
        {
            _recordRotation = transform.localEulerAngles;
        }

        protected void OnEnable()
        {
            _running = true;
            if (Restart)
            {
                transform.localEulerAngles = _recordRotation;	//回到起始位置.
                _curDeltaTime = 0;
                _curTimes = 0;
            }
        }

        protected void OnDisable()
        {
            _running = false;
        }

        void Update()
        {
            if (_running)
            {
                // Any Times of zero or below counts as unlimited; otherwise stepping stops once
                // _curTimes reaches Times.
                if (Times <= 0 || _curTimes < Times)
                {
                    _curDeltaTime += Time.deltaTime;
                    // Example: with DeltaTime 0.05 and frames of about 0.0167 s, a step happens
                    // about every third frame; the time beyond DeltaTime is discarded when the
                    // timer resets to zero rather than carried over.
                    if (_curDeltaTime >= DeltaTime)
                    {
                        _curDeltaTime = 0;
                        _curTimes++;
                        transform.localEulerAngles += RotateAngle;
                    }
                }
            }
        }
    }
}
