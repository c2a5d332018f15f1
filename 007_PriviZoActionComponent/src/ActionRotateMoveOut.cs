/*
 * Plays a two-stage "rotate and move out" animation on a transform with DOTween. Start launches
 * the first stage: a 15-unit drop in local Y and a +90° turn about Y, over 30% of the duration.
 * Update polls the stage flags that the tween callbacks set. When both first-stage flags are set,
 * Update launches the fade and the second stage over the remaining 70%: a move to the start
 * position plus the offset, and a -90° turn back. It reports completion once every second-stage
 * flag and the fade flag are set. Revert and Complete kill the tweens and snap the transform to
 * the start state or the end state.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ActionComponent {
    internal class ActionRotateMoveOut : ActionBase {
        /// <summary>
        /// position is an offset added to the starting local position to get the end point;
        /// duration is the total in seconds, split 30% to the first stage and 70% to the second
        /// stage and the fade.
        /// </summary>
        public class Param : ParamBase {
            public Vector3 position = Vector3.zero;
            public float duration = 0;
        }
        private Param actionParam = null;
        private Vector3 startPos = Vector3.zero;
        private Vector3 startRotate = Vector3.zero;
        private Tweener tweenerFStageYMove = null;
        private Tweener tweenerSStageXMove = null;
        private Tweener tweenerSStageYMove = null;
        private Tweener tweenerFStageRotate = null;
        private Tweener tweenerSStageRotate = null;
        /// <summary>
        /// Each stage flag is set either by its tween's OnComplete callback or directly when that
        /// effect type is ignored. Update polls these flags rather than chaining the tweens.
        /// </summary>
        private bool isRotateFStageCompeleted = false;
        private bool isRotateSStageCompeleted = false;
        private bool isFadeCompeleted = false;
        private bool isMoveYFStageCompeleted = false;
        private bool isMoveYSStageCompeleted = false;
        private bool isMoveXSStageCompeleted = false;

        /// <summary>
        /// Created lazily by SetAlphaValueChange and attached to the target; a non-null value means
        /// the fade has already been launched.
        /// </summary>
        private FadeEffect effect = null;

        /// <summary>
        /// Recomputed in Prepare from the ignore list. Start, Update, Revert and Complete all
        /// branch on these flags, so Prepare must run first for ignore types to take effect.
        /// </summary>
        private bool canDoPositionAction = true;
        private bool canDoRotationAction = true;
        private bool canDoFadeAction = true;

        public static ActionRotateMoveOut Create(Vector3 position, float duration) {
            var action = new ActionRotateMoveOut();
            var parameter = action.Parameter as Param;
            parameter.position = position;
            parameter.duration = duration;
            return action;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Prepare(target, ignoreTypes);
            canDoPositionAction = !CheckIsContainIgnoreType(ActionEffectType.Position);
            canDoRotationAction = !CheckIsContainIgnoreType(ActionEffectType.Rotation);
            canDoFadeAction = !CheckIsContainIgnoreType(ActionEffectType.Fade);

            // Recorded here as well as in Start, so Revert still has a position to restore when
            // Start was never called.
            startPos = target.localPosition;
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Start(target, ignoreTypes);

            actionParam = Parameter as Param;

            startPos = target.localPosition;
            startRotate = target.localRotation.eulerAngles;

            // A nonzero ActionSpeedValue is written into the shared Param. The override therefore
            // persists for later runs of the same action.
            if (ActionSpeedValue != 0.0f) {
                actionParam.duration = ActionSpeedValue;
            }
           
            // Cleared so a restarted action does not see the flags of its previous run.
            isRotateFStageCompeleted = false;
            isRotateSStageCompeleted = false;
            isFadeCompeleted = false;
            isMoveYFStageCompeleted = false;
            isMoveYSStageCompeleted = false;
            isMoveXSStageCompeleted = false;

            if (canDoPositionAction) {
                // Example: startPos.y = 100 and duration = 1 give a drop to y = 85 over 0.3 s.
                tweenerFStageYMove = target.DOLocalMoveY(startPos.y - 15, 0.3f * actionParam.duration).OnComplete(() => {
                    isMoveYFStageCompeleted = true;
                });
            } else {
                // With position ignored, the stage is marked done at once so Update's gate can
                // still open.
                isMoveYFStageCompeleted = true;
            }
            if (canDoRotationAction) {
                // The target is taken from the current euler angles, so the turn is relative: a Y
                // of 10 turns to 100.
                Vector3 toValue = target.localRotation.eulerAngles + new Vector3(0, 90, 0);
                tweenerFStageRotate = target.DOLocalRotate(toValue, 0.3f * actionParam.duration).OnComplete(() => {
                    isRotateFStageCompeleted = true;
                });
            } else {
                isRotateFStageCompeleted = true;
            }
        }

        private void SetAlphaValueChange(float fadetime) {
            if (Target != null) {
                // The null check makes repeated calls from Update launch the fade once; later
                // calls do nothing until Revert or Complete clear the field.
                if (effect == null) {
                    effect = Target.gameObject.AddComponent<FadeEffect>();
                    effect.OnFadeComplete += Effect_OnFadeComplete;
                    effect.PlayFadeEffect(Target.gameObject, false, fadetime);
                }
            }
        }

        private void Effect_OnFadeComplete(object sender, EventArgs e) {
            isFadeCompeleted = true;
        }

        internal override void Revert() {
            if (Target != null) {
                if (effect != null) {
                    effect.Revert();
                    // Unsubscribing keeps a destroyed effect from setting isFadeCompeleted on a
                    // later run.
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    GameObject.DestroyImmediate(effect);
                    effect = null;
                }
            }
            if (tweenerFStageYMove != null) {
                // Kill(true) jumps each tween to its end before killing it. The explicit
                // assignments below then overwrite whatever end state that left.
                tweenerFStageYMove.Kill(true);
                tweenerFStageYMove = null;
            }
            if (tweenerSStageXMove != null) {
                tweenerSStageXMove.Kill(true);
                tweenerSStageXMove = null;
            }
            if (tweenerSStageYMove != null) {
                tweenerSStageYMove.Kill(true);
                tweenerSStageYMove = null;
            }
            if (tweenerFStageRotate != null) {
                tweenerFStageRotate.Kill(true);
                tweenerFStageRotate = null;
            }
            if (tweenerSStageRotate != null) {
                tweenerSStageRotate.Kill(true);
                tweenerSStageRotate = null;
            }
            if (Target != null) {
                if (canDoPositionAction) {
                    // Restoring after the tweens are killed matters: otherwise a completing tween
                    // would leave the target at its end value.
                    Target.localPosition = startPos;
                }
                if (canDoRotationAction) {
                    Target.localRotation = Quaternion.Euler(startRotate);
                }
            }
            base.Revert();
        }

       
        internal override void Complete() {
            // If the action finishes before the second stage began, the fade effect is created
            // here so its Complete path still runs and leaves the target in the faded state.
            if (Target != null && actionParam != null && canDoFadeAction && effect == null) {
                SetAlphaValueChange(0.7f * actionParam.duration);
            }
            if (Target != null) {
                if (effect != null) {
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    effect.Complete();
                    GameObject.DestroyImmediate(effect);
                    effect = null;
                }
            }

            if (tweenerFStageYMove != null) {
                tweenerFStageYMove.Kill(true);
                tweenerFStageYMove = null;
            }
            if (tweenerSStageXMove != null) {
                tweenerSStageXMove.Kill(true);
                tweenerSStageXMove = null;
            }
            if (tweenerSStageYMove != null) {
                tweenerSStageYMove.Kill(true);
                tweenerSStageYMove = null;
            }
            if (tweenerFStageRotate != null) {
                tweenerFStageRotate.Kill(true);
                tweenerFStageRotate = null;
            }
            if (tweenerSStageRotate != null) {
                tweenerSStageRotate.Kill(true);
                tweenerSStageRotate = null;
            }
            if (Target != null && actionParam != null) {
                if (canDoPositionAction) {
                    Vector3 toValue = startPos + actionParam.position;
                    // Only x and y are set; the current z is kept. Example: startPos (0, 100, 5)
                    // with offset (200, 0, 0) ends at (200, 100, 5).
                    Target.localPosition = new Vector3(toValue.x, toValue.y, Target.localPosition.z);
                }
                if (canDoRotationAction) {
                    // The net turn is +90° then -90°, so the final rotation equals the starting
                    // one.
                    Target.localRotation = Quaternion.Euler(startRotate);
                }
            }
            base.Complete();
        }

        //描述：更新
        internal override void Update() {
            if (IsRunning) {
                base.Update();
                if (Target != null) {
                    // The second stage needs both first-stage tweens finished. The move and the
                    // turn are launched together so all three second-stage animations share the
                    // 0.7 × duration timing.
                    if (isMoveYFStageCompeleted && isRotateFStageCompeleted) {
                        if (canDoFadeAction) {
                            SetAlphaValueChange(0.7f * actionParam.duration);
                        } else {
                            isFadeCompeleted = true;
                        }
                        if (isMoveYFStageCompeleted) {
                            if (canDoPositionAction) {
                                Vector3 toValue = startPos + actionParam.position;
                                // Example: startPos (0, 100) with offset (200, 0) and duration 1
                                // moves x to 200 and y from 85 back to 100 over 0.7 s.
                                tweenerSStageXMove = Target.DOLocalMoveX(toValue.x, 0.7f * actionParam.duration).OnComplete(() => {
                                    isMoveXSStageCompeleted = true;
                                });
                                tweenerSStageYMove = Target.DOLocalMoveY(toValue.y, 0.7f * actionParam.duration).OnComplete(() => {
                                    isMoveYSStageCompeleted = true;
                                });
                            } else {
                                isMoveXSStageCompeleted = true;
                                isMoveYSStageCompeleted = true;
                            }
                        }
                        if (isRotateFStageCompeleted) {
                            if (canDoRotationAction) {
                                // Turning -90° from the current angle undoes the first stage's
                                // +90°.
                                Vector3  toValue = Target.localRotation.eulerAngles + new Vector3(0, -90, 0);
                                tweenerSStageRotate = Target.DOLocalRotate(toValue, 0.7f * actionParam.duration).OnComplete(() => {
                                    isRotateSStageCompeleted = true;
                                });
                            } else {
                                isRotateSStageCompeleted = true;
                            }
                        }
                        // Clearing the first-stage flags closes the gate, so the second-stage
                        // tweens are created on one Update only.
                        isMoveYFStageCompeleted = false;
                        isRotateFStageCompeleted = false;
                    }
                    // Completion needs all four flags. The IsRunning check keeps this branch from
                    // calling ActionCompeleted if the base Update changed the running state during
                    // this frame.
                    if (isMoveXSStageCompeleted && isMoveYSStageCompeleted && isRotateSStageCompeleted && isFadeCompeleted && IsRunning) {
                        ActionCompeleted();
                    }
                }
            }
        }

        /// <summary>
        /// The action touches position, rotation and fade. Ignoring any of these types turns that
        /// part of the action off rather than cancelling the whole action.
        /// </summary>
        public override List<ActionEffectType> GetActionEffectTypes() {
            List<ActionEffectType> types = new List<ActionEffectType>();
            types.Add(ActionEffectType.Position);
            types.Add(ActionEffectType.Rotation);
            types.Add(ActionEffectType.Fade);
            return types;
        }
    }
}
