/*
 * Freezes or resumes every legacy Animation and Animator under each given object that carries a
 * ModelBoundsRange, then tells that component to pause or resume bounds calculation. StopAnimation
 * rewinds to the start and sets speed to zero. PlayAnimation only restores speed 1, so calling it
 * after StopAnimation plays from the beginning. A null array does nothing.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 动画工具。
    /// 
    /// 1、停止动画。
    /// 2、播放动画。
    /// </summary>
    public class DynamicAnimationUtility
    {
        /// <summary>
        /// 停止动画
        /// </summary>
        /// <param name="objs"></param>
        public static void StopAnimation(GameObject[] objs)
        {
            if (objs != null)
            {
                for (int i = 0; i < objs.Length; ++i)
                {
                    ModelBoundsRange bounds = objs[i].GetComponent<ModelBoundsRange>();
                    // Objects without ModelBoundsRange are skipped entirely; for the others, the
                    // component also receives the pause call after freezing.
                    if (bounds != null)
                    {
                        Animation[] anis = objs[i].GetComponentsInChildren<Animation>();
                        for (int k = 0; k < anis.Length; ++k)
                        {
                            // A component with no default clip has no state to match, so it is
                            // left untouched.
                            if (anis[k].clip == null)
                                continue;

                            var enumerator = anis[k].GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var state = enumerator.Current as AnimationState;
                                // Only the default clip's state is rewound and frozen; other
                                // states on the same component keep their time and speed.
                                if (state != null && state.clip == anis[k].clip)
                                {
                                    state.time = 0f;
                                    state.speed = 0;
                                    break;
                                }
                            }
                        }

                        Animator[] animators = objs[i].GetComponentsInChildren<Animator>();
                        for (int j = 0; j < animators.Length; ++j)
                        {
                            AnimatorStateInfo state = animators[j].GetCurrentAnimatorStateInfo(0);
                            // Restarts the current layer-0 state at normalized time 0; with speed
                            // set to 0 right after, it holds that first pose.
                            animators[j].Play(state.fullPathHash, 0, 0f);
                            animators[j].speed = 0;
                        }

                        // Called only after every Animation and Animator under the object has been
                        // frozen.
                        bounds.PauseCalcBounds();
                    }
                }
            }
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        /// <param name="objs"></param>
        public static void PlayAnimation(GameObject[] objs)
        {
            if (objs != null)
            {
                for (int i = 0; i < objs.Length; ++i)
                {
                    ModelBoundsRange bounds = objs[i].GetComponent<ModelBoundsRange>();
                    if (bounds != null)
                    {
                        Animation[] anis = objs[i].GetComponentsInChildren<Animation>();
                        for (int k = 0; k < anis.Length; ++k)
                        {
                            if (anis[k].clip == null)
                                continue;

                            var enumerator = anis[k].GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var state = enumerator.Current as AnimationState;
                                if (state != null && state.clip == anis[k].clip)
                                {
                                    // Speed is restored without touching time, so a clip stopped
                                    // by StopAnimation resumes from time 0.
                                    state.speed = 1f;
                                    break;
                                }
                            }
                        }

                        Animator[] animators = objs[i].GetComponentsInChildren<Animator>();
                        for (int j = 0; j < animators.Length; ++j)
                        {
                            // Every Animator gets speed 1, whatever speed it had before
                            // StopAnimation.
                            animators[j].speed = 1;
                        }

                        bounds.UnPauseCalcBounds();
                    }
                }
            }
        }
    }
}
