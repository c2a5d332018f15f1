/*
 * Rotates a transform's local euler angles toward a target angle by linear per-step increments,
 * without a tween library. Prepare captures the start angle and derives a fixed increment per
 * Update from the duration and Time.fixedDeltaTime. Update adds that increment and clamps it until
 * the time budget runs out. Revert restores the captured angle, and Complete snaps to the target
 * angle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent {
    internal class ActionRotateTo : ActionBase {
        public class Param : ParamBase {
            public Space relativeTo = Space.Self;
            public Vector3 endAngle = Vector3.zero;
            public float duration = 0;
        }

        private Param m_param = null;
        /// <summary>
        /// The raw local euler angles captured in Prepare; Revert restores these exact values.
        /// </summary>
        private Vector3 _oldAngle = Vector3.zero;
        private Vector3 currentAngle;
        private Vector3 endAngle;
        /// <summary>
        /// The angle added on each Update call, sized as if one call happens per fixed time step.
        /// </summary>
        private Vector3 speedAngle;
        private float executeTime;       

        public static ActionRotateTo Create(Vector3 endAngle, float duration, Space relativeTo = Space.Self) {
            var action = new ActionRotateTo();
            var parameter = action.Parameter as Param;
            parameter.relativeTo = relativeTo;
            parameter.endAngle = endAngle;
            parameter.duration = duration;
            return action;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Prepare(target, ignoreTypes);
            m_param = Parameter as Param;
            if ((target != null) && (m_param != null)) {
                _oldAngle = target.localEulerAngles;
                endAngle = _oldAngle;

                // A nonzero ActionSpeedValue replaces the duration before the step size is
                // derived, so it changes the rotation speed as well as the run time.
                if (ActionSpeedValue != 0.0f) {
                    m_param.duration = ActionSpeedValue;
                }

                currentAngle = target.localEulerAngles;
                endAngle = m_param.endAngle;

                // Both angles pass through ActionUtility.AdjustAngle before the difference is
                // taken. The step is computed from the adjusted values, not from the raw euler
                // readings.
                currentAngle = ActionUtility.AdjustAngle(currentAngle, true);
                endAngle = ActionUtility.AdjustAngle(endAngle, true);
                // Example: from y = 0 to y = 90 with duration 1 and fixedDeltaTime 0.02 gives 1.8°
                // per call, about 50 calls.
                speedAngle = ((endAngle - currentAngle) / m_param.duration) * Time.fixedDeltaTime;
                executeTime = m_param.duration;
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Start(target, ignoreTypes);

            // Start does not read the angles again. Prepare must have run on the same target, or
            // Update uses a zero increment and a zero budget.
            if (CheckIsContainIgnoreType(ActionEffectType.Rotation)) {
                ActionCompeleted();
                return;
            }
        }

        internal override void Revert() {
            if ((CheckIsContainIgnoreType(ActionEffectType.Rotation) == false) && (Target != null)) {
                Target.localEulerAngles = _oldAngle;
            }
            base.Revert();
        }

        internal override void Complete() {
            if ((CheckIsContainIgnoreType(ActionEffectType.Rotation) == false) && (Target != null)) {
                Target.localEulerAngles = endAngle;
            }
            base.Complete();
        }

        //描述：更新
        internal override void Update() {
            if (IsRunning) {
                base.Update();
                currentAngle += speedAngle;
                // The ending takes two calls. The call that uses up the budget snaps to endAngle,
                // and the next call, with the budget already ≤ 0, reports completion.
                float time = executeTime;
                executeTime -= Time.fixedDeltaTime;
                if (executeTime <= 0) {
                    if (time > 0) {
                        Target.localEulerAngles = endAngle;
                    } else {
                        ActionCompeleted();
                    }
                    return;
                }
                // Clamping follows each axis's direction of travel, so no axis passes its end value.
                currentAngle.x = (speedAngle.x >= 0 ? currentAngle.x >= endAngle.x : currentAngle.x <= endAngle.x) ? endAngle.x : currentAngle.x;
                currentAngle.y = (speedAngle.y >= 0 ? currentAngle.y >= endAngle.y : currentAngle.y <= endAngle.y) ? endAngle.y : currentAngle.y;
                currentAngle.z = (speedAngle.z >= 0 ? currentAngle.z >= endAngle.z : currentAngle.z <= endAngle.z) ? endAngle.z : currentAngle.z;
                Target.localEulerAngles = currentAngle;
            }
        }

        public override List<ActionEffectType> GetActionEffectTypes() {
            List<ActionEffectType> types = new List<ActionEffectType>();
            types.Add(ActionEffectType.Rotation);
            return types;
        }
    }
}
