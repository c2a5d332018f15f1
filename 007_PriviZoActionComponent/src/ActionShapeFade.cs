/*
 * Runs a shape-based fade on a UI object through an attached ShapeFadeEffect component. Start
 * swaps the visuals with CutImageAnimation, then adds the effect, subscribes to its completion
 * event and plays it. The action finishes when that event fires. Revert and Complete finish or
 * undo the effect, destroy it, and switch the visuals back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ActionComponent {
    internal class ActionShapeFade : ActionBase {
        public class Param : ParamBase {
            public bool isIn;
            public string texturePath;
            public float fadeTime;
        }

        /// <summary>
        /// Attached in Start and destroyed by Revert or Complete, so each run owns a fresh
        /// component.
        /// </summary>
        private ShapeFadeEffect effect = null;
        private float m_fBeginTime;

        public static ActionShapeFade Create(bool isIn, float fadeTime, string texturePath) {
            var action = new ActionShapeFade();
            var parameter = action.Parameter as Param;
            parameter.isIn = isIn;
            parameter.texturePath = texturePath;
            parameter.fadeTime = fadeTime;
            return action;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Prepare(target, ignoreTypes);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null) {
            base.Start(target, ignoreTypes);
            Param param = Parameter as Param;
            // With a fade time of 0 or less, Start launches nothing. The speed override is applied
            // only inside this branch, so it cannot turn a zero fade into a timed one.
            if (param.fadeTime > 0.0f) {
                if (ActionSpeedValue != 0.0f) {
                    param.fadeTime = ActionSpeedValue;
                }

                m_fBeginTime = Time.time;
                if (CheckIsContainIgnoreType(ActionEffectType.Fade)) {
                    ActionCompeleted();
                } else {
                    // Before the effect plays, the RawImage on the target is enabled and the first
                    // child, if named with "Shape2D=", is hidden.
                    CutImageAnimation(true);
                    effect = Target.gameObject.AddComponent<ShapeFadeEffect>();
                    effect.OnFadeComplete += Effect_OnFadeComplete;

                    effect.PlayShapeFadeEffect(Target.gameObject, param.isIn, param.fadeTime, param.texturePath);
                }
            }
        }

        internal override void Revert() {
            if (Target != null) {
                if (effect != null)
                {
                    effect.Revert();
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    GameObject.DestroyImmediate(effect);
                    effect = null;
                }
         
                CutImageAnimation(false);
            }
            base.Revert();
        }

        internal override void Complete() {
            if (Target != null) {
                if (effect != null) {
                    // Unsubscribing first means any OnFadeComplete raised during effect.Complete
                    // no longer reaches ActionCompeleted.
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    effect.Complete();
                    GameObject.DestroyImmediate(effect);
                    effect = null;
                }
            }

            // Unlike Revert, the visuals are switched back only when Fade is not ignored.
            if (Target != null && CheckIsContainIgnoreType(ActionEffectType.Fade) == false) {
                CutImageAnimation(false);
            }
            base.Complete();
        }

        private void Effect_OnFadeComplete(object sender, EventArgs e) {
            ActionCompeleted();
        }

        /// <summary>
        /// Acts only when the first child's name contains "Shape2D=". It shows that child and hides
        /// the target's RawImage, or the reverse, so exactly one of the two is visible. A target
        /// with no children, or with a differently named first child, is left untouched.
        /// </summary>
        private void CutImageAnimation(bool isImageShow) {
            if (Target.childCount > 0) {
                Transform animFGO = Target.GetChild(0);

                if (animFGO != null) {
                    if (animFGO.name.Contains("Shape2D=")) {
                        animFGO.gameObject.SetActive(!isImageShow);
                        Graphic image = Target.gameObject.GetComponent<RawImage>();
                        if (image != null) {
                            image.enabled = isImageShow;
                        }
                    }
                }
            }
        }

        public override List<ActionEffectType> GetActionEffectTypes() {
            List<ActionEffectType> types = new List<ActionEffectType>();
            types.Add(ActionEffectType.Fade);
            return types;
        }
    }
}
