/*
 * Plays short Animator-driven enter and exit animations on scene objects and reports their start
 * and completion through four events. PlayAction puts a fresh Animator on the target with a
 * controller loaded from Resources, raises a start event, and starts a task. That task waits for
 * the summed clip length, removes the Animator and raises the matching completed event.
 * dicAnimatorMap links each added Animator to its waiting task, and an entry means that animation
 * is still running. IsPlaying reports this, and StopAction cancels all of them at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ND3DPPTCommon;

namespace SylaTec
{
    //转场退场动画动作管理器
    class TransitionActionManager
    {

        private static TransitionActionManager instance = null;

        private static object locker = new object();
        public static TransitionActionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new TransitionActionManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Keys are the Animators this class added and values the tasks waiting on them. Entries
        /// are removed when the wait ends, by a later PlayAction on the same target, or by
        /// StopAction.
        /// </summary>
        private Dictionary<Animator, Task> dicAnimatorMap = new Dictionary<Animator, Task>();

        /// <summary>
        /// Each of the four events is stored in an ND3DPPTCommon.WeakEvent; add and remove forward
        /// to it, and raising goes through its Raise.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<TransitionActionEventArgs>> weakOnTransitionActionOutStart = new ND3DPPTCommon.WeakEvent<EventHandler<TransitionActionEventArgs>>();
        public event EventHandler<TransitionActionEventArgs> OnTransitionActionOutStart
        {
            add
            {
                weakOnTransitionActionOutStart.Add(value);
            }
            remove
            {
                weakOnTransitionActionOutStart.Remove(value);
            }
        }

        private ND3DPPTCommon.WeakEvent<EventHandler<TransitionActionEventArgs>> weakOnTransitionActionOutCompleted = new ND3DPPTCommon.WeakEvent<EventHandler<TransitionActionEventArgs>>();
        public event EventHandler<TransitionActionEventArgs> OnTransitionActionOutCompleted
        {
            add
            {
                weakOnTransitionActionOutCompleted.Add(value);
            }
            remove
            {
                weakOnTransitionActionOutCompleted.Remove(value);
            }
        }
        private ND3DPPTCommon.WeakEvent<EventHandler<TransitionActionEventArgs>> weakOnTransitionActionInStart = new ND3DPPTCommon.WeakEvent<EventHandler<TransitionActionEventArgs>>();
        public event EventHandler<TransitionActionEventArgs> OnTransitionActionInStart
        {
            add
            {
                weakOnTransitionActionInStart.Add(value);
            }
            remove
            {
                weakOnTransitionActionInStart.Remove(value);
            }
        }

        private ND3DPPTCommon.WeakEvent<EventHandler<TransitionActionEventArgs>> weakOnTransitionActionInCompleted = new ND3DPPTCommon.WeakEvent<EventHandler<TransitionActionEventArgs>>();
        public event EventHandler<TransitionActionEventArgs> OnTransitionActionInCompleted
        {
            add
            {
                weakOnTransitionActionInCompleted.Add(value);
            }
            remove
            {
                weakOnTransitionActionInCompleted.Remove(value);
            }
        }

        private TransitionActionManager()
        {

        }

        //播放动画退场退场动画
        public bool PlayAction(string animationResPath, GameObject goTarget, bool isOut = false)
        {
            bool res = false;
            // A null target, an empty path, or a path Resources cannot load returns false without
            // touching the target.
            if (goTarget != null && !string.IsNullOrEmpty(animationResPath))
            {
                try
                {

                    RuntimeAnimatorController animatorController = Resources.Load<RuntimeAnimatorController>(animationResPath);
                    if (animatorController != null)
                    {
                        // The last part of the path names the state to play: "Anims/PageOut" plays
                        // the state "PageOut".
                        string fileName = System.IO.Path.GetFileName(animationResPath);
                        var animator = goTarget.GetComponent<Animator>();
                        // Any Animator already on the target is removed, whether this class added
                        // it or not. A pending wait for it is stopped first, so that wait's
                        // completed event never fires.
                        if (animator != null)
                        {
                            if (dicAnimatorMap.ContainsKey(animator))
                            {
                                dicAnimatorMap[animator].Stop();
                                dicAnimatorMap.Remove(animator);
                            }
                            GameObject.DestroyImmediate(animator);
                        }
                        animator = goTarget.AddComponent<Animator>();
                        animator.runtimeAnimatorController = animatorController;
                        animator.Play(fileName);
                        // The wait uses the sum of every clip in the controller, not just the
                        // played state: clips of 0.5 s and 1.0 s give 1.5 s.
                        float duration = 0;
                        if (animator.runtimeAnimatorController.animationClips != null)
                        {
                            for (int i = 0; i < animator.runtimeAnimatorController.animationClips.Length; i++)
                            {
                                if (animator.runtimeAnimatorController.animationClips[i] != null)
                                    duration += animator.runtimeAnimatorController.animationClips[i].length;
                            }
                        }
                        var argument = new TransitionActionEventArgs();
                        argument.Target = goTarget;
                        argument.Duration = duration;
                        // The start event is raised before the wait task exists, so handlers run
                        // while the Animator is already playing.
                        if (isOut)
                        {   
                            weakOnTransitionActionOutStart.Raise(this, argument);
                        }
                        else
                        {
                            weakOnTransitionActionInStart.Raise(this, argument);
                        }
                        Task task = ND3DPPTCommon.Task.CreateTask(WaitForActionCompelte(goTarget, animator, duration, isOut));
                        // The indexer assignment replaces any entry left for this key.
                        dicAnimatorMap[animator] = task;
                        res = true;
                    }
                }
                catch (System.Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
            return res;
        }

        /// <summary>
        /// True while any animation started by PlayAction has neither finished nor been stopped.
        /// </summary>
        internal bool IsPlaying()
        {
            bool ret = false;

            // 当有动画正在播放时，返回 true
            ret = dicAnimatorMap.Count > 0;

            return ret;
        }

        private IEnumerator WaitForActionCompelte(GameObject goTarget, Animator animator, float duration, bool isOutAction)
        {
            // For enter animations, one frame passes and then the target's parent is activated, so
            // the hierarchy is switched on a frame after the animation starts.
            if (!isOutAction)
            {
                yield return null;
                if (goTarget.transform.parent != null) goTarget.transform.parent.gameObject.SetActive(true);
            }
            // A zero total still waits one frame, so the completed event never fires in the same
            // frame as the start event.
            if (duration > 0)
            {
                yield return new WaitForSeconds(duration);
            }
            else
            {
                yield return null;
            }
            try
            {
                // The entry is removed before the Animator is destroyed, so IsPlaying turns false
                // once this wait ends. The completed event is raised even if removal or
                // destruction throws.
                if (dicAnimatorMap.ContainsKey(animator))
                {
                    dicAnimatorMap.Remove(animator);
                }
                GameObject.DestroyImmediate(animator);
            }
            catch (System.Exception ec)
            {
                LogHelper.LogError(ec);
            }


            var argument = new TransitionActionEventArgs();
            argument.Target = goTarget;
            argument.Duration = duration;
            if (isOutAction)
            {
                weakOnTransitionActionOutCompleted.Raise(this, argument);
            }
            else
            {
                weakOnTransitionActionInCompleted.Raise(this, argument);
            }
        }

        //此时应该关闭场景
        public void StopAction()
        {
            try
            {
                // Keys are enumerated without changing the dictionary, which is cleared after the
                // loop, since removing inside the loop would throw. Animators already destroyed
                // compare equal to null and are skipped. No completed events are raised.
                foreach (var animator in dicAnimatorMap.Keys)
                {
                    if (animator != null)
                    {
                        dicAnimatorMap[animator].Stop();
                        GameObject.DestroyImmediate(animator);
                    }
                }
            }
            catch (Exception ec)
            {
                LogHelper.LogError(ec);
            }
            dicAnimatorMap.Clear();
        }
    }

    /// <summary>
    /// Payload for all four events; Duration is the summed clip length in seconds, widened from
    /// float.
    /// </summary>
    class TransitionActionEventArgs : EventArgs
    {
        private GameObject target = null;
        private double duration = 0;

        public GameObject Target
        {
            get { return target; }
            set { target = value; }
        }

        public double Duration
        {
            get { return duration; }
            set { duration = value; }
        }
    }
}
