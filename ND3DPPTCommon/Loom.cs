using System;
using System.Collections.Generic;
using UnityEngine;

namespace ND3DPPTCommon
{
    /// <summary>
    /// Runs work queued from any thread on the main thread: a hidden object's Update takes the
    /// queued actions in order, each frame. Current must first be read on the main thread, which
    /// makes that object.
    /// </summary>
    public class Loom : MonoBehaviour
    {
        private static Loom s_Current;
        private static readonly List<Action> s_Queue = new List<Action>();

        /// <summary>
        /// The most queued actions one frame runs; 0 or less runs all of them.
        /// </summary>
        public static int ConcurrentActionCount { get; set; }

        public static Loom Current
        {
            get
            {
                if (s_Current == null)
                {
                    GameObject go = new GameObject("Loom");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    s_Current = go.AddComponent<Loom>();
                }
                return s_Current;
            }
        }

        public static void QueueOnMainThread(Action action)
        {
            if (action == null)
            {
                return;
            }
            lock (s_Queue)
            {
                s_Queue.Add(action);
            }
        }

        /// <summary>
        /// Takes an action back out of the queue before it has run.
        /// </summary>
        public static void DequeueOnMainThread(Action action)
        {
            lock (s_Queue)
            {
                s_Queue.Remove(action);
            }
        }

        public static void SendToUnity(Action<object> callback, object arg)
        {
            if (callback != null)
            {
                QueueOnMainThread(() => callback(arg));
            }
        }

        public static void PostToUnity(Action action)
        {
            QueueOnMainThread(action);
        }

        /// <summary>
        /// Runs the callback with its argument on the main thread (queued), or at once on this thread when onMainThread is false.
        /// </summary>
        public static void PostToUnity(Action<object> callback, object arg, bool onMainThread)
        {
            if (onMainThread)
            {
                SendToUnity(callback, arg);
            }
            else if (callback != null)
            {
                callback(arg);
            }
        }

        /// <summary>
        /// Blocks the calling worker thread for the given time.
        /// </summary>
        public static void WaitForSeconds(float seconds)
        {
            System.Threading.Thread.Sleep((int)(seconds * 1000));
        }

        private void Update()
        {
            List<Action> actions;
            lock (s_Queue)
            {
                int count = ConcurrentActionCount > 0 ? Math.Min(ConcurrentActionCount, s_Queue.Count) : s_Queue.Count;
                actions = s_Queue.GetRange(0, count);
                s_Queue.RemoveRange(0, count);
            }
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
