// Stands in for UniRx's UniRx.MainThreadDispatcher: the hidden object on the Unity stand-in's frame loop that
// runs UniRx's main-thread work: posted actions, timers, micro coroutines, coroutines and per-frame observers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static readonly object gate = new object();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<IEnumerator> microCoroutines = new List<IEnumerator>();
        static readonly List<Action> updates = new List<Action>();
        static readonly List<Action> lateUpdates = new List<Action>();
        static MainThreadDispatcher instance;
        static Thread mainThread;

        // Makes the dispatcher now (from the main thread), so work posted later from other threads reaches it.
        internal static void Initialize()
        {
            Instance();
        }

        // The dispatcher, made on first use (from the main thread).
        static MainThreadDispatcher Instance()
        {
            if (instance == null)
            {
                mainThread = Thread.CurrentThread;
                GameObject go = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<MainThreadDispatcher>();
            }
            return instance;
        }

        // Starts a Unity coroutine on the dispatcher; from another thread, on the next frame.
        public static void SendStartCoroutine(IEnumerator routine)
        {
            if (instance != null && Thread.CurrentThread != mainThread)
            {
                Post(() => instance.StartCoroutine(routine));
                return;
            }
            Instance().StartCoroutine(routine);
        }

        // Runs a coroutine that only yields null: one step on each frame's Update.
        public static void StartUpdateMicroCoroutine(IEnumerator routine)
        {
            Instance();
            lock (gate)
            {
                microCoroutines.Add(routine);
            }
        }

        // Runs an action (from any thread) on the main thread on the next Update.
        internal static IDisposable Post(Action action)
        {
            bool cancelled = false;
            lock (gate)
            {
                posted.Add(() =>
                {
                    if (!cancelled)
                    {
                        action();
                    }
                });
            }
            return Disposable.Create(() => cancelled = true);
        }

        // Runs an action on the main thread once the frames' scaled time has passed dueTime.
        internal static IDisposable After(TimeSpan dueTime, Action action)
        {
            double left = dueTime.TotalSeconds;
            IDisposable registration = null;
            registration = OnUpdate(() =>
            {
                left -= Time.deltaTime;
                if (left <= 0)
                {
                    registration.Dispose();
                    action();
                }
            });
            return registration;
        }

        // Calls an action on each Update from the next one on, until disposed.
        internal static IDisposable OnUpdate(Action action)
        {
            return Register(updates, action);
        }

        internal static IDisposable OnLateUpdate(Action action)
        {
            return Register(lateUpdates, action);
        }

        static IDisposable Register(List<Action> list, Action action)
        {
            Instance();
            bool removed = false;
            Action registered = () =>
            {
                if (!removed)
                {
                    action();
                }
            };
            lock (gate)
            {
                list.Add(registered);
            }
            return Disposable.Create(() =>
            {
                removed = true;
                lock (gate)
                {
                    list.Remove(registered);
                }
            });
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        void Update()
        {
            Action[] actions;
            lock (gate)
            {
                actions = posted.ToArray();
                posted.Clear();
            }
            foreach (Action action in actions)
            {
                Run(action);
            }
            IEnumerator[] routines;
            lock (gate)
            {
                routines = microCoroutines.ToArray();
            }
            foreach (IEnumerator routine in routines)
            {
                bool more = false;
                Run(() => more = routine.MoveNext());
                if (!more)
                {
                    lock (gate)
                    {
                        microCoroutines.Remove(routine);
                    }
                }
            }
            lock (gate)
            {
                actions = updates.ToArray();
            }
            foreach (Action action in actions)
            {
                Run(action);
            }
        }

        void LateUpdate()
        {
            Action[] actions;
            lock (gate)
            {
                actions = lateUpdates.ToArray();
            }
            foreach (Action action in actions)
            {
                Run(action);
            }
        }
    }
}
