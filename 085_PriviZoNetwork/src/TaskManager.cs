using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines that can be started, paused and stopped from plain classes, on a hidden object of the
/// frame loop; a task tells when it ends (manual: it was stopped).
/// </summary>
public class TaskManager : MonoBehaviour
{
    public class TaskState
    {
        public delegate void FinishedHandler(bool manual);
        public event FinishedHandler Finished;

        private readonly IEnumerator _coroutine;
        private bool _stopped;

        public TaskState(IEnumerator coroutine)
        {
            _coroutine = coroutine;
        }

        public bool Running { get; private set; }

        public bool Paused { get; private set; }

        /// <summary>
        /// Yielding it from another coroutine waits until the task has ended.
        /// </summary>
        public Coroutine Coroutine { get; private set; }

        public void Start()
        {
            Running = true;
            Coroutine = Runner.StartCoroutine(CallWrapper());
        }

        public void Stop()
        {
            _stopped = true;
            Running = false;
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Unpause()
        {
            Paused = false;
        }

        private IEnumerator CallWrapper()
        {
            while (Running)
            {
                if (Paused)
                {
                    yield return null;
                }
                else if (_coroutine != null && _coroutine.MoveNext())
                {
                    yield return _coroutine.Current;
                }
                else
                {
                    Running = false;
                }
            }
            FinishedHandler handler = Finished;
            if (handler != null)
            {
                handler(_stopped);
            }
        }
    }

    private static TaskManager s_Runner;

    private static TaskManager Runner
    {
        get
        {
            if (s_Runner == null)
            {
                GameObject go = new GameObject("TaskManager");
                DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<TaskManager>();
            }
            return s_Runner;
        }
    }

    /// <summary>
    /// A task for the coroutine, not started yet.
    /// </summary>
    public static TaskState CreateTask(IEnumerator coroutine)
    {
        return new TaskState(coroutine);
    }
}
