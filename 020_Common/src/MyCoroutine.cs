/*
 * Provides one lazily created scene object that other code uses to start Unity coroutines and to
 * run callbacks after a number of frames, a delay, or the end of another MEC coroutine. Actions
 * queued with DoAtLastInThisFrame sit in a list that a MEC loop, started in Start, drains once per
 * frame in the LateUpdate segment, so queued work runs only once this component's Start has run.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using System;
using UnityEngine.Events;
using System.Collections.Generic;
namespace Common
{

    public class MyCoroutine : MonoBehaviour
    {
        /// <summary>
        /// Created on the first read of Instance; the lock and the second null check keep two
        /// threads that both saw null from each creating an object.
        /// </summary>
        static MyCoroutine _instance = null;
        static object locker = new object();
        public static MyCoroutine Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            GameObject gp = new GameObject("MyCorotine");
                            _instance = gp.AddComponent<MyCoroutine>();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Pending actions, called in insertion order by _LateUpdate and then removed.
        /// </summary>
        List<Action> lateUpdateActions = new List<Action>();

        private void Start()
        {
            // Runs the drain loop in MEC's LateUpdate segment, so queued actions run after the
            // frame's Update calls.
            Timing.RunCoroutine(_LateUpdate(), Segment.LateUpdate);
        }

        /// <summary>
        /// 做这个要保证当前没有执行完毕的协程，要在下一帧执行完毕，否则在action调用前程序结束时update里的action将会被丢弃
        /// </summary>
        /// <param name="action"></param>
        public void DoAtLastInThisFrame(Action action)
        {
            lateUpdateActions.Add(action);
        }

        /// <summary>
        /// Uses Unity's own StartCoroutine, so the coroutine belongs to this object rather than to
        /// MEC like the helpers below.
        /// </summary>
        public Coroutine RunMyCoroutine(IEnumerator coroutine)
        {
            var tfrom = base.StartCoroutine(coroutine);
            return tfrom;
        }

        public void StopMyCoroutine(Coroutine coroutine)
        {
            base.StopCoroutine(coroutine);
        }

        /// <summary>
        /// Returns a MEC enumerator that does nothing until passed to Timing.RunCoroutine; with
        /// frameCount 2 it yields two frames before calling action, and with 0 or less it calls
        /// action on its first step.
        /// </summary>
        public IEnumerator<float> WaitFrame(int frameCount, UnityAction action)
        {
            while (frameCount-- > 0)
            {
                yield return Timing.WaitForOneFrame;
            }
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Also only an enumerator the caller must run; the action is called once the given seconds
        /// have passed.
        /// </summary>
        public IEnumerator<float> WaitTime(float time, UnityAction action)
        {
            yield return Timing.WaitForSeconds(time);
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// 这个handle返回表示当前协程运行完毕，而不是action是否运行完毕 
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public CoroutineHandle WaitUntil(CoroutineHandle handle, UnityAction action)
        {
            var result = Timing.RunCoroutine(_WaitUntil(handle, action));
            return result;
        }

        IEnumerator<float> _WaitUntil(CoroutineHandle handle, UnityAction action)
        {
            yield return Timing.WaitUntilDone(handle);
            if (action != null)
                action();
        }

        IEnumerator<float> _LateUpdate()
        {
            while (true)
            {
                if (lateUpdateActions.Count > 0)
                {
                    // Count is read on each pass, so an action queued by another action during
                    // this loop is also called before Clear empties the list.
                    for (int i = 0; i < lateUpdateActions.Count; i++)
                    {
                        if (lateUpdateActions[i] != null)
                            lateUpdateActions[i]();
                    }
                    lateUpdateActions.Clear();
                }
                yield return Timing.WaitForOneFrame;
            }
        }
    }
}
