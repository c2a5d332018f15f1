// Stands in for Best HTTP's BestHTTP.HTTPManager: runs the requests' callbacks on the main thread, once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        static readonly Queue<Action> mainThreadQueue = new Queue<Action>();
        static HTTPUpdateDelegator delegator;

        // Makes the hidden object whose Update hands the requests' results to the main thread.
        public static void Setup()
        {
            if (delegator == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                UnityEngine.Object.DontDestroyOnLoad(go);
                delegator = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        // Queues work (from any thread) for the next frame on the main thread.
        internal static void RunOnMainThread(Action action)
        {
            lock (mainThreadQueue)
            {
                mainThreadQueue.Enqueue(action);
            }
        }

        internal static void OnUpdate()
        {
            while (true)
            {
                Action action;
                lock (mainThreadQueue)
                {
                    if (mainThreadQueue.Count == 0)
                    {
                        return;
                    }
                    action = mainThreadQueue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError("BestHTTP: an error in a request callback: " + e);
                }
            }
        }
    }
}
