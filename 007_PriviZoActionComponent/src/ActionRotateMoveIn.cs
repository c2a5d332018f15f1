/*
 * Plays a two-phase entrance on a target. It jumps to an offset from its resting local position,
 * slides back while turning and fading, then finishes with a short vertical rebound and a
 * counter-turn. Prepare records the resting position and which of position, rotation and fade the
 * ignore list allows. Start places the target and launches the first phase as DOTween tweens plus
 * a FadeEffect component, each setting its own flag on completion. Update waits for all four
 * flags, starts the second phase once, and calls ActionCompeleted when both second-phase flags are
 * set.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace PriviZo.ActionComponent
{
    public enum ActionEnterPoint
    {
        /// <summary>
        /// 左边飞入
        /// </summary>
        ENTER_FROM_LEFT,

        /// <summary>
        /// 右边边飞入
        /// </summary>
        ENTER_FROM_RIGHT,

        /// <summary>
        /// 顶部飞入
        /// </summary>
        ENTER_FROM_TOP,

        /// <summary>
        /// 底部飞入
        /// </summary>
        ENTER_FROM_BOTTOM,

        /// <summary>
        /// 近点进入: a fade-in enters from the near side of its rest position
        /// </summary>
        NearPoint,

        /// <summary>
        /// 远点进入: a fade-in enters from the far side of its rest position
        /// </summary>
        FarPoint,
    }

    /// <summary>
    /// 动作 旋转飞入
    /// </summary>
    internal class ActionRotateMoveIn : ActionBase
    {
        /// <summary>
        /// Same transform as Target, stored by Start; Update and the fade helper check it for null.
        /// </summary>
        private Transform itemtarget = null;
        private Vector3 endPos = Vector3.zero;
        private Vector3 startRotate = Vector3.zero;
        private Tweener tweenerXMove = null;
        private Tweener tweenerYMove = null;
        /// <summary>
        /// The second phase uses this flag and isRotateCompeleted; the four flags below them track
        /// the first phase.
        /// </summary>
        private bool isMoveCompeleted = false;
        private Tweener tweenerRotate = null;
        private bool isRotateCompeleted = false;
        private bool isFadeCompeleted = false;
        private bool isMoveXCompeleted = false;
        private bool isMoveYCompeleted = false;
        private bool isRotateAngelCompeleted = false;
        private FadeEffect effect = null;

        /// <summary>
        /// Set in Prepare from the ignore list and cleared by Complete and Revert, so later calls
        /// leave the transform alone.
        /// </summary>
        private bool canDoPositionAction = true;
        private bool canDoRotationAction = true;
        private bool canDoFadeAction = true;

        public class Param : ParamBase
        {
            public ActionEnterPoint xFrom;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            // Start records endPos again from the same localPosition before moving the target
            // away.
            endPos = target.localPosition;
            canDoPositionAction = !CheckIsContainIgnoreType(ActionEffectType.Position);
            canDoRotationAction = !CheckIsContainIgnoreType(ActionEffectType.Rotation);
            canDoFadeAction = !CheckIsContainIgnoreType(ActionEffectType.Fade);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            itemtarget = target;
            endPos = target.localPosition;
            Vector3 startPos = target.localPosition;
            // Example: resting at (0, 0, 0), the target starts at (500, 20, 0), slides to (0, -15,
            // 0) in the first phase and rises to (0, 15, 0) in the second; Complete then places it
            // at (0, 0, 0).
            startPos += new Vector3(500, 20f, 0f);
            startRotate = target.localRotation.eulerAngles;

            target.localPosition = startPos;

            isRotateCompeleted = false;
            isFadeCompeleted = false;
            isMoveXCompeleted = false;
            isMoveYCompeleted = false;
            isRotateAngelCompeleted = false;

            //设置alpha值动作
            if (canDoFadeAction)
            {
                // ActionSpeedValue scales every duration here: a value of 1 gives 0.7 s for the
                // first phase and 0.3 s for the second.
                SetAlphaValueChange(0.7f * ActionSpeedValue);
            }
            else
            {
                // A skipped effect counts as done at once, so it does not hold up the all-flags
                // check in Update.
                isFadeCompeleted = true;
            }

            // xenter 动作
            if (canDoPositionAction)
            {
                tweenerXMove = target.DOLocalMoveX(endPos.x, 0.7f * ActionSpeedValue).OnComplete(() =>
                {
                    isMoveXCompeleted = true;
                });

                tweenerYMove = target.DOLocalMoveY(endPos.y - 15, 0.7f * ActionSpeedValue).OnComplete(() =>
                {
                    isMoveYCompeleted = true;
                });
            }
            else
            {
                isMoveXCompeleted = true;
                isMoveYCompeleted = true;
            }

            if (canDoRotationAction)
            {
                // The first phase adds 90 degrees around Y and the second phase subtracts 90, so
                // the net turn is zero, matching the startRotate that Complete restores.
                Vector3 endRotate = target.localRotation.eulerAngles + new Vector3(0, 90, 0);

                tweenerRotate = target.DOLocalRotate(endRotate, 0.7f * ActionSpeedValue, RotateMode.Fast)
                    .OnComplete(() =>
                {
                    isRotateAngelCompeleted = true;
                });
            }
            else
            {
                isRotateAngelCompeleted = true;
            }
        }
        void SetAlphaValueChange(float fadetime)
        {
            if (itemtarget != null)
            {
                // A component is attached only while effect is null, so repeated calls never stack
                // FadeEffect components.
                if (effect == null)
                {
                    effect = itemtarget.gameObject.AddComponent<FadeEffect>();
                    effect.OnFadeComplete += Effect_OnFadeComplete;
                    effect.PlayFadeEffect(itemtarget.gameObject, true, fadetime);
                }
            }
        }

        private void Effect_OnFadeComplete(object sender, EventArgs e)
        {
            isFadeCompeleted = true;
        }

        internal override void Revert()
        {
            if (itemtarget != null)
            {
                if (effect != null)
                {
                    effect.Revert();
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    UnityEngine.GameObject.DestroyImmediate(effect);
                    effect = null;
                }
            }

            if (tweenerXMove != null)
            {
                // Kill(true) makes each tween jump to its end value before it is killed; the lines
                // further down then overwrite position and rotation.
                tweenerXMove.Kill(true);
                tweenerXMove = null;
            }
            if (tweenerYMove != null)
            {
                tweenerYMove.Kill(true);
                tweenerYMove = null;
            }
            if (tweenerRotate != null)
            {
                tweenerRotate.Kill(true);
                tweenerRotate = null;
            }

            if (Target != null)
            {
                LogHelper.Log(string.Format("ActionRotateMoveIn beforeLocalPos:{0};endPos:{1}", Target.localPosition, endPos), LogHelper.LogType.Info);
                if (canDoPositionAction)
                {
                    Target.localPosition = endPos;
                }
                if (canDoRotationAction)
                {
                    Target.localRotation = Quaternion.Euler(startRotate);
                }
            }

            canDoPositionAction = false;
            canDoRotationAction = false;
            canDoFadeAction = false;

            base.Revert();
        }

        internal override void Complete()
        {
            if (itemtarget != null)
            {
                if (effect != null)
                {
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    effect.Complete();
                    UnityEngine.GameObject.DestroyImmediate(effect);
                    effect = null;
                }
            }

            if (tweenerXMove != null)
            {
                tweenerXMove.Kill(true);
                tweenerXMove = null;
            }
            if (tweenerYMove != null)
            {
                tweenerYMove.Kill(true);
                tweenerYMove = null;
            }
            if (tweenerRotate != null)
            {
                tweenerRotate.Kill(true);
                tweenerRotate = null;
            }

            if (Target != null)
            {
                if (canDoPositionAction)
                {
                    Target.localPosition = endPos;
                }
                if (canDoRotationAction)
                {
                    Target.localRotation = Quaternion.Euler(startRotate);

                }
            }
            canDoPositionAction = false;
            canDoRotationAction = false;
            canDoFadeAction = false;

            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                if (itemtarget != null)
                {
                    // The first-phase flags are cleared at the end of this block, so the second
                    // phase is started only once even though Update keeps running.
                    if (isMoveXCompeleted && isMoveYCompeleted && isRotateAngelCompeleted && isFadeCompeleted)
                    {
                        // ymove
                        if (!isMoveCompeleted)
                        {
                            if (canDoPositionAction)
                            {
                                // Overwrites the first Y tween reference, so Complete and Revert
                                // kill this second tween instead.
                                tweenerYMove = itemtarget.DOLocalMoveY(endPos.y + 15, 0.3f * ActionSpeedValue).OnComplete(() =>
                                {
                                    isMoveCompeleted = true;
                                });
                            }
                            else
                            {
                                isMoveCompeleted = true;
                            }
                        }

                        // rotate
                        if (!isRotateCompeleted)
                        {
                            if (canDoRotationAction)
                            {
                                Vector3 endRotate = itemtarget.localRotation.eulerAngles + new Vector3(0, -90, 0);
                                tweenerRotate = itemtarget.DOLocalRotate(endRotate, 0.3f * ActionSpeedValue, RotateMode.Fast).OnComplete(() =>
                                {
                                    isRotateCompeleted = true;
                                });
                            }
                            else
                            {
                                isRotateCompeleted = true;
                            }

                        }


                        isMoveXCompeleted = false;
                        isMoveYCompeleted = false;
                        isRotateAngelCompeleted = false;
                        isFadeCompeleted = false;
                    }

                    // Completion needs only the two second-phase flags; when position and rotation
                    // are both ignored, the second phase sets them immediately.
                    if (isMoveCompeleted && isRotateCompeleted && IsRunning)
                    {
                        ActionCompeleted();
                    }
                }
            }
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> retValue = new List<ActionEffectType>();
            retValue.Add(ActionEffectType.Position);
            retValue.Add(ActionEffectType.Rotation);
            // Lists all three effects this action can drive, matching the three ignore checks in
            // Prepare.
            retValue.Add(ActionEffectType.Fade);
            return retValue;
        }
    }
}
