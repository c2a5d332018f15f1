/*
 * Animates a transform for a fixed time and then restores it. UI targets (RectTransform) pulse
 * their x and y scale with a named formula. Any other transform spins about its local Y axis at
 * 360° per second. Update runs the effect until the timer reaches the duration and then calls
 * Revert. Revert and Complete both put back the scale and rotation captured in Prepare.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent {
    internal class ActionScaleChange : ActionBase {
        public class Param : ParamBase {
            public float scaleXInitValue;
            public bool scaleXChange;
            public string scaleXFormula;
            public float scaleYInitValue;
            public bool scaleYChange;
            public string scaleYFormula;
            public float duration;
        }

        private Param m_param = null;
        private Vector3 oldScale;
        private Quaternion oldRotation;
        /// <summary>
        /// Seconds elapsed since the effect began. GetScale reads it as the formula's input, and
        /// Revert and Complete reset it to zero.
        /// </summary>
        private float timer = 0.0f;

        public static ActionScaleChange Create(float xvalue, string xformula, bool xchange, float yvalue, string yformula, bool ychange, float duration) {
            var action = new ActionScaleChange();
            var parameter = action.Parameter as Param;
            parameter.scaleXInitValue = xvalue;
            parameter.scaleXFormula = xformula;
            parameter.scaleXChange = xchange;
            parameter.scaleYInitValue = yvalue;
            parameter.scaleYFormula = yformula;
            parameter.scaleYChange = ychange;
            parameter.duration = duration;
            return action;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Prepare(target, ignoreTypes);
            m_param = Parameter as Param;
            if ((target != null) && (m_param != null)) {
                oldScale = target.localScale;
                oldRotation = target.localRotation;

                // A nonzero ActionSpeedValue replaces the duration, that is, how long the effect
                // runs.
                if (ActionSpeedValue != 0.0f) {
                    m_param.duration = ActionSpeedValue;
                }
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Start(target, ignoreTypes);

            if (CheckIsContainIgnoreType(ActionEffectType.Scale)) {
                ActionCompeleted();
                return;
            }
        }

        //描述：更新
        internal override void Update() {
            if (IsRunning) {
                base.Update();

                // The scale factors multiply the scale captured in Prepare, not the current scale,
                // so the scale does not compound from frame to frame.
                if (timer < m_param.duration) {
                    if (Target is RectTransform) {
                        float factorX = GetScale(m_param.scaleXFormula);
                        float factorY = GetScale(m_param.scaleYFormula);
                        
                        Target.localScale = new Vector3(factorX * oldScale.x, factorY*oldScale.y, Target.localScale.z);
                    } else {
                        // The rotation grows by Time.deltaTime × 360° per frame, which is one full
                        // turn per second whatever the frame rate.
                        Target.localRotation = Quaternion.Euler(Target.localRotation.eulerAngles.x, Target.localRotation.eulerAngles.y + ( Time.deltaTime * 360.0f ), Target.localRotation.eulerAngles.z);
                    }
                    timer += Time.deltaTime;
                } else {
                    // Once the duration has elapsed, the action restores itself through Revert,
                    // which also zeroes the timer.
                    Revert();
                }
            }
        }

        /// <summary>
        /// Maps the formula name to a factor with a one-second period. "Sin" and "Cos" both give 1
        /// at timer 0, 0 at 0.25 s and -1 at 0.5 s, where the axis is mirrored. Any other name,
        /// including null, gives 1 and leaves that axis at its original scale.
        /// </summary>
        private float GetScale(string scaleFormula)
        {
            float value = 1.0f;
            if (scaleFormula == "Sin")
            {
                value = Mathf.Sin(Mathf.PI/2 + 2 * Mathf.PI * timer);
            }
            else if (scaleFormula == "Cos")
            {
                value = Mathf.Cos(2 * Mathf.PI * timer);
            }
            return value;
        }

        internal override void Revert() {
            timer = 0.0f;
            // The restore is skipped when Scale is ignored, but the timer is reset either way.
            if ((CheckIsContainIgnoreType(ActionEffectType.Scale) == false) && (Target != null)) {
                Target.localScale = oldScale;
                Target.localRotation = oldRotation;
            }
            base.Revert();
        }

        internal override void Complete() {
            timer = 0.0f;
            if ((CheckIsContainIgnoreType(ActionEffectType.Scale) == false) && (Target != null)) {
                Target.localScale = oldScale;
                Target.localRotation = oldRotation;
            }
            base.Complete();
        }

        public override List<ActionEffectType> GetActionEffectTypes() {
            List<ActionEffectType> types = new List<ActionEffectType>();
            types.Add(ActionEffectType.Scale);
            return types;
        }
    }
}
