/*
 * Spins a target continuously at a fixed Euler rate per second, either for a set time or without
 * end. Create stores the rate and duration in Param. Start copies them into private fields along
 * with the start time. Update runs each frame while the action is running: it applies the rotation
 * and finishes the action once the time is up. A duration of -1 keeps the spin going indefinitely,
 * and a missing target finishes the action at once.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 持续旋转动作。动作一直执行，直到该旋转动作被移除。
    /// </summary>
    internal class ActionRotate : ActionBase
    {
        /// <summary>
        /// Time.time when Start ran; together with fTimeRotate it marks the moment Update ends the
        /// action.
        /// </summary>
        private float fTimeRotateBegin = 0;
        private Vector3 vec3RotationSpeed = Vector3.zero;
        private float fTimeRotate = 0;

        public static ActionRotate Create(Vector3 rotation, float duration)
        {
            ActionRotate action = new ActionRotate();

            Param p = action.Parameter as Param;
            p.m_vec3Rotation = rotation;
            p.duration = duration;

            return action;
        }

        public class Param : ParamBase
        {
            public Vector3 m_vec3Rotation;
            public float duration;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            Param param = Parameter as Param;
            if (ActionSpeedValue != 0)
            {
                // A nonzero ActionSpeedValue replaces the duration and is written back into Param,
                // so the new value stays for any later start.
                param.duration = ActionSpeedValue;
            }
            fTimeRotateBegin = Time.time;
            vec3RotationSpeed = param.m_vec3Rotation;
            fTimeRotate = param.duration;

            //如果需要Ignore就直接Complete
            if (!CheckIsContainIgnoreType(ActionEffectType.Rotation) && target != null)
            {

            }
            else
            {
                // Reached when the Rotation effect is on the ignore list or there is no target;
                // the action ends without turning anything.
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            base.Revert();
        }

        internal override void Complete()
        {
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();

                if (Target != null)
                {
                    if (fTimeRotate != -1)
                    {
                        // Example: with a begin time of 10 s and a duration of 3, rotation
                        // continues until Time.time passes 13 s.
                        if (Time.time > fTimeRotateBegin + fTimeRotate)
                        {
                            ActionCompeleted();
                        }
                        else
                        {
                            // Multiplying by deltaTime makes the vector a rate in degrees per
                            // second, so (0, 90, 0) gives a quarter turn each second.
                            Target.Rotate(vec3RotationSpeed * Time.deltaTime);
                        }
                    }
                    else
                    {
                        Target.Rotate(vec3RotationSpeed * Time.deltaTime);
                    }

                }
                else
                {
                    ActionCompeleted();
                }
            }
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> retValue = new List<ActionEffectType>();
            retValue.Add(ActionEffectType.Rotation);
            return retValue;
        }
    }
}
