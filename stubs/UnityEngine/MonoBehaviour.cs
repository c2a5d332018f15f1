// Stands in for Unity's UnityEngine.MonoBehaviour: script messages found by reflection and run in Unity's order, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly List<MonoBehaviour> s_Live = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> s_Invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();

        private bool m_Awoken;
        private bool m_OnEnableCalled;
        private bool m_Started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal static void Register(MonoBehaviour mb)
        {
            s_Live.Add(mb);
        }

        /// <summary>The script's own method of that name taking paramCount parameters (any access, base classes too), or null.</summary>
        private static MethodInfo FindMessage(Type type, string name, int paramCount)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_Messages.TryGetValue(type, out cache))
            {
                cache = new Dictionary<string, MethodInfo>();
                s_Messages[type] = cache;
            }
            string key = name + "/" + paramCount;
            MethodInfo found;
            if (!cache.TryGetValue(key, out found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsAbstract && !m.ContainsGenericParameters)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                cache[key] = found;
            }
            return found;
        }

        /// <summary>Calls a message if the script has it; an exception is logged, as Unity does, and the loop goes on.</summary>
        private object Call(string name, params object[] args)
        {
            MethodInfo m = FindMessage(GetType(), name, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>Its GameObject is (or became) active: Awake once, then OnEnable if enabled.</summary>
        internal void Activate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Call("Awake");
            }
            if (enabled && !m_OnEnableCalled && !destroyed && gameObject.activeInHierarchy)
            {
                m_OnEnableCalled = true;
                Call("OnEnable");
            }
        }

        /// <summary>Its GameObject became inactive (or it is being destroyed): OnDisable if OnEnable ran; its coroutines stop.</summary>
        internal void Deactivate()
        {
            if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                Call("OnDisable");
            }
            Coroutine.Stop(this, null);
        }

        internal override void EnabledChanged()
        {
            if (destroyed || (object)gameObject == null || !gameObject.activeInHierarchy)
            {
                return;
            }
            if (enabled)
            {
                Activate();
            }
            else if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                Call("OnDisable");
            }
        }

        internal override void DisposeComponent()
        {
            if (destroyed)
            {
                return;
            }
            if (m_Awoken)
            {
                Call("OnDestroy");
            }
            Coroutine.Stop(this, null);
            CancelInvoke();
            destroyed = true;
            s_Live.Remove(this);
        }

        /// <summary>An engine notice (OnTransformChildrenChanged, OnRectTransformDimensionsChange) to an enabled, active script.</summary>
        internal void SendEngineMessage(string name)
        {
            if (m_OnEnableCalled && !destroyed)
            {
                Call(name);
            }
        }

        /// <summary>A SendMessage call: the named method with no parameter or with the value; true if there was one.</summary>
        internal bool ReceiveMessage(string methodName, object value)
        {
            MethodInfo m = FindMessage(GetType(), methodName, 1) ?? FindMessage(GetType(), methodName, 0);
            if (m == null)
            {
                return false;
            }
            try
            {
                m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        /// <summary>The frame loop's per-script steps: Start before the first Update; Update, LateUpdate, FixedUpdate while enabled and active.</summary>
        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Live.ToArray())
            {
                if (!mb.m_Started && mb.m_OnEnableCalled && !mb.destroyed)
                {
                    mb.m_Started = true;
                    IEnumerator routine = mb.Call("Start") as IEnumerator;
                    if (routine != null)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        internal static void RunMessage(string name)
        {
            foreach (MonoBehaviour mb in s_Live.ToArray())
            {
                if (mb.m_Started && mb.m_OnEnableCalled && !mb.destroyed)
                {
                    mb.Call(name);
                }
            }
        }

        /// <summary>OnApplicationQuit or OnApplicationFocus to every script on an active GameObject.</summary>
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in s_Live.ToArray())
            {
                if (!mb.destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy)
                {
                    mb.Call(name, args);
                }
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine, methodName);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMessage(GetType(), methodName, 1);
            IEnumerator routine;
            if (m != null)
            {
                routine = m.Invoke(this, new[] { value }) as IEnumerator;
            }
            else
            {
                m = FindMessage(GetType(), methodName, 0);
                routine = m == null ? null : m.Invoke(this, null) as IEnumerator;
            }
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine(routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutine.Stop(this, c => c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutine.Stop(this, c => c == (object)routine);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutine.Stop(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutine.Stop(this, null);
        }

        /// <summary>Calls the named method (no parameters) once, time seconds of game time from now.</summary>
        public void Invoke(string methodName, float time)
        {
            s_Invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(this, new KeyValuePair<string, float>(methodName, Time.time + time)));
        }

        public void CancelInvoke()
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Key, this));
        }

        public void CancelInvoke(string methodName)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Key, this) && i.Value.Key == methodName);
        }

        /// <summary>Calls the Invokes that are due.</summary>
        internal static void RunInvokes()
        {
            foreach (var invoke in s_Invokes.ToArray())
            {
                if (invoke.Value.Value <= Time.time && s_Invokes.Remove(invoke) && !invoke.Key.destroyed)
                {
                    // A due Invoke whose method the script lacks is dropped without a word here;
                    // Unity logs an error that the method couldn't be called.
                    invoke.Key.Call(invoke.Value.Key);
                }
            }
        }
    }
}
