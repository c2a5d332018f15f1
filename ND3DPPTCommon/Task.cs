using System.Collections;
using UnityEngine;

namespace ND3DPPTCommon
{
    /// <summary>
    /// A coroutine that can be stopped, paused and waited for, run by a hidden runner object on the
    /// frame loop. The first step runs at once, as with StartCoroutine; Finished is raised when the
    /// coroutine ends or is stopped (manual is true for Stop).
    /// </summary>
    public class Task
    {
        public delegate void FinishedHandler(Task task, bool manual);
        public event FinishedHandler Finished;

        private static MonoBehaviour s_Runner;

        private readonly IEnumerator _routine;
        private bool _running;
        private bool _paused;
        private bool _stopped;

        public static Task CreateTask(IEnumerator c, bool autoStart = true)
        {
            return new Task(c, autoStart);
        }

        public Task(IEnumerator c, bool autoStart = true)
        {
            _routine = c;
            if (autoStart)
            {
                Start();
            }
        }

        public bool Running
        {
            get { return _running; }
        }

        public bool Paused
        {
            get { return _paused; }
        }

        /// <summary>
        /// Yielding this from another coroutine waits until the task has ended.
        /// </summary>
        public Coroutine Coroutine { get; private set; }

        public void Start()
        {
            if (_running)
            {
                return;
            }
            _running = true;
            _stopped = false;
            Coroutine = Runner.StartCoroutine(Run());
        }

        public void Stop()
        {
            _stopped = true;
            _running = false;
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Unpause()
        {
            _paused = false;
        }

        private IEnumerator Run()
        {
            while (_running)
            {
                if (_paused)
                {
                    yield return null;
                }
                else if (_routine != null && _routine.MoveNext())
                {
                    yield return _routine.Current;
                }
                else
                {
                    _running = false;
                }
            }
            FinishedHandler handler = Finished;
            if (handler != null)
            {
                handler(this, _stopped);
            }
        }

        private static MonoBehaviour Runner
        {
            get
            {
                if (s_Runner == null)
                {
                    GameObject go = new GameObject("ND3DPPTCommon.Task");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    Object.DontDestroyOnLoad(go);
                    s_Runner = go.AddComponent<TaskRunner>();
                }
                return s_Runner;
            }
        }

        /// <summary>
        /// The hidden object whose coroutines the tasks are.
        /// </summary>
        private class TaskRunner : MonoBehaviour
        {
        }
    }
}
