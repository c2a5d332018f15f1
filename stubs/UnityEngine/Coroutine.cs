// Stands in for Unity's UnityEngine.Coroutine: a running IEnumerator of a MonoBehaviour, stepped by the frame loop at the point its yield asks for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        /// <summary>Where in the frame the loop steps coroutines.</summary>
        internal enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame,
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private float m_ResumeTime;
        private int m_YieldFrame;
        internal bool done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            m_Stack.Push(routine);
        }

        /// <summary>Runs the routine up to its first yield now, as Unity does, and keeps it for the loop.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            s_Running.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        private void Step()
        {
            while (!done)
            {
                if (m_Stack.Count == 0 || owner.destroyed)
                {
                    done = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = current;
                m_YieldFrame = Time.frameCount;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    m_ResumeTime = Time.time + seconds.m_Seconds;
                }
                return;
            }
        }

        private bool IsReady(Phase phase)
        {
            object wait = m_Wait;
            if (wait is WaitForFixedUpdate)
            {
                return phase == Phase.FixedUpdate;
            }
            if (wait is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= m_ResumeTime;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).done;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            return Time.frameCount > m_YieldFrame;
        }

        /// <summary>Steps every coroutine whose wait ends at this point of the frame.</summary>
        internal static void Run(Phase phase)
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (!coroutine.done && coroutine.IsReady(phase))
                {
                    coroutine.Step();
                }
            }
            s_Running.RemoveAll(c => c.done);
        }

        /// <summary>Stops the owner's coroutines that match (all when match is null).</summary>
        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine coroutine in s_Running)
            {
                if (ReferenceEquals(coroutine.owner, owner) && (match == null || match(coroutine)))
                {
                    coroutine.done = true;
                }
            }
        }
    }
}
