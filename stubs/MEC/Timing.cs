// Stands in for More Effective Coroutines' MovementEffects.Timing: runs IEnumerator<float> coroutines on a hidden
// object's Update or LateUpdate. A yielded value is the Time.time to resume at (WaitForOneFrame: the next frame);
// WaitUntilDone holds the coroutine until the named one has finished.
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        private class Routine
        {
            public IEnumerator<float> body;
            public CoroutineHandle handle;
            public float resumeAt;
            public CoroutineHandle? waitFor;
        }

        private static Timing instance;
        private static int lastId;
        private static CoroutineHandle? pendingWait;
        private static readonly HashSet<int> running = new HashSet<int>();
        private readonly List<Routine> updateRoutines = new List<Routine>();
        private readonly List<Routine> lateUpdateRoutines = new List<Routine>();

        private static Timing Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("Movement Effects").AddComponent<Timing>();
                }
                return instance;
            }
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return RunCoroutine(coroutine, Segment.Update);
        }

        // The first step runs at once, as the library does.
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            var routine = new Routine { body = coroutine, handle = new CoroutineHandle(++lastId) };
            running.Add(routine.handle.id);
            if (Step(routine))
            {
                var list = segment == Segment.LateUpdate ? Instance.lateUpdateRoutines : Instance.updateRoutines;
                list.Add(routine);
            }
            return routine.handle;
        }

        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            pendingWait = otherCoroutine;
            return float.NaN;
        }

        private void Update()
        {
            Advance(updateRoutines);
        }

        private void LateUpdate()
        {
            Advance(lateUpdateRoutines);
        }

        private static void Advance(List<Routine> routines)
        {
            foreach (var routine in routines.ToArray())
            {
                if (routine.waitFor.HasValue && running.Contains(routine.waitFor.Value.id))
                {
                    continue;
                }
                if (Time.time < routine.resumeAt)
                {
                    continue;
                }
                if (!Step(routine))
                {
                    routines.Remove(routine);
                }
            }
        }

        // Runs the coroutine to its next yield; false once it has ended.
        private static bool Step(Routine routine)
        {
            routine.waitFor = null;
            pendingWait = null;
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                running.Remove(routine.handle.id);
                return false;
            }
            float value = routine.body.Current;
            if (float.IsNaN(value))
            {
                routine.waitFor = pendingWait;
                routine.resumeAt = float.NegativeInfinity;
            }
            else
            {
                routine.resumeAt = value;
            }
            return true;
        }
    }
}
