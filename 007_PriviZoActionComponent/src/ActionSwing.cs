/*
 * Swings a transform back and forth about an axis for the action's total play time. Start derives
 * the axis and space, the length of one swing, and the amplitude from strength. Update samples a
 * swing curve and applies only the change since the previous frame as a relative Rotate. Crossing
 * into the next swing is handled by finishing the previous swing's curve first. When time runs
 * out, or on Revert or Complete, the captured starting angles are restored exactly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent {
    internal class ActionSwing : ActionBase {
        public class Param : ParamBase {
            public ActionRotateAxis rotateAxis;
            public ActionAxis axis;

            public ActionStrength strength;
            public int times;
        }

        private Space _space = Space.World;
        private Vector3 _axis = Vector3.zero;
        private float _rotateAngle = 360.0f;

        /// <summary>
        /// Seconds: total run time, length of one swing, time elapsed so far, and the elapsed time
        /// at the previous Update, from which each frame's rotation delta is measured.
        /// </summary>
        private float _totalTime = 0.0f;
        private float _perAniTime = 0.0f;
        private float _currentTime = 0.0f;
        private bool _isInfinite = false;
        private Vector3 _localEulerAngles = Vector3.zero;
        private float _prevTime = 0.0f;
        private AnimationCurve _curve = null;

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Prepare(target, ignoreTypes);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Start(target, ignoreTypes);
            Param param = Parameter as Param;


            _localEulerAngles = target.localEulerAngles;

            ActionUtility.GetAxisAndSpace(param.rotateAxis, out _axis, out _space);

            _totalTime = GetTotalPlayTime();
            int times = 1;
            // A times value of 0 or less sets each swing to 0.5 s. The run still ends at
            // _totalTime in Update.
            if (param.times <= 0) {
                _isInfinite = true;
                _perAniTime = 0.5f;
            } else {
                _isInfinite = false;
                times = param.times;
                // Example: a total of 3 s with times = 3 gives 1 s per swing.
                _perAniTime = _totalTime / (float)times;
            }

            // The amplitude is the peak angle the curve reaches: 30°, 60° or 90°. Unknown
            // strengths fall back to 30°.
            switch (param.strength) {
                case ActionStrength.Low:
                default:
                _rotateAngle = 30;
                break;

                case ActionStrength.Middle:
                _rotateAngle = 60;
                break;

                case ActionStrength.High:
                _rotateAngle = 90;
                break;
            }

            _currentTime = 0.0f;
            _prevTime = 0.0f;
            _curve = GetSwingCurve();
            if (CheckIsContainIgnoreType(ActionEffectType.Rotation)) {
                ActionCompeleted();
            }
        }

        internal override void Update() {
            if (IsRunning) {

                base.Update();

                if (Target == null) {
                    ActionCompeleted();
                    return;
                }

                float t = Time.deltaTime;
                _currentTime += t;
                if (_currentTime >= _totalTime) {
                    // Snapping back to the captured angles removes drift from the many relative
                    // rotations.
                    Target.localEulerAngles = _localEulerAngles;
                    ActionCompeleted();
                } else {
                    // These counts say which swing each of the two times falls in. The zero check
                    // avoids dividing by a zero swing length.
                    int perCount = (_perAniTime == 0.0f) ? 0 : Mathf.FloorToInt (_currentTime / _perAniTime);
                    int prevCount = (_perAniTime == 0.0f) ? 0 : Mathf.FloorToInt(_prevTime / _perAniTime);
                    if (perCount > prevCount) {
                        // Example: with 1 s swings, a previous time of 0.9 and a current time of
                        // 1.1 give (c(1) − c(0.9) + c(0.1)) × amplitude. This finishes the old
                        // swing and starts the new one. Any full swings skipped in between net to
                        // zero, because the curve starts and ends at 0.
                        float angle = _curve.Evaluate(1.0f) * _rotateAngle -
                                      _curve.Evaluate(_prevTime / _perAniTime - prevCount) * _rotateAngle +
                                      _curve.Evaluate(_currentTime / _perAniTime - perCount) * _rotateAngle;
                        Target.Rotate(_axis, angle, _space);
                    } else {
                        // Within one swing, the rotation applied is the curve difference between
                        // the two phases times the amplitude.
                        float angle = _curve.Evaluate(_currentTime / _perAniTime - perCount) * _rotateAngle;
                        float prevAngle = _curve.Evaluate(_prevTime / _perAniTime - prevCount) * _rotateAngle;
                        Target.Rotate(_axis, angle - prevAngle, _space);
                    }
                }
                _prevTime = _currentTime;
            }
        }

        internal override void Revert() {
            OnStop();
            base.Revert();
        }

        internal override void Complete() {
            OnStop();
            base.Complete();
        }

        public override List<ActionEffectType> GetActionEffectTypes() {
            List<ActionEffectType> types = new List<ActionEffectType>();
            types.Add(ActionEffectType.Rotation);
            return types;
        }


        //描述：视图RollBack, 恢复到动作之前的初始状态
        private void OnStop() {
            if ((CheckIsContainIgnoreType(ActionEffectType.Rotation) == false) && (Target != null)) {
                Target.localEulerAngles = _localEulerAngles;
            }
            _curve = null;
        }

        //描述：设置摇摆缓动曲线
        private AnimationCurve GetSwingCurve() {
            return new AnimationCurve(new Keyframe[] {
            new Keyframe() { inTangent = 6.417163f, outTangent = 6.417163f, tangentMode = 0, time = 0.0f, value = 0.0f },
            new Keyframe() { inTangent = 0.02107834f, outTangent = 0.02107834f, tangentMode = 0, time = 0.25f, value = 1.0f },
            new Keyframe() { inTangent = 0.0004976931f, outTangent = 0.0004976931f, tangentMode = 0, time = 0.75f, value = -1.0f },
            new Keyframe() { inTangent = 6.4012f, outTangent = 6.4012f, tangentMode = 0, time = 1.0f, value = 0.0f }
            }
            );
        }
    }
}
