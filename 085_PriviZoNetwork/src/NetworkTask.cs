/*
 * Wraps a TaskManager.TaskState built from the given IEnumerator and forwards Start, Stop, Pause,
 * Unpause, Running, Paused and Coroutine to it. The constructor subscribes to the state's Finished
 * event before the optional immediate Start. TaskFinished then re-raises that event as this
 * wrapper's Finished, passing itself and the manual flag.
 */
using System.Collections;
using UnityEngine;

namespace PriviZo.Network
{
    public class NetworkTask
    {
        public delegate void FinishedHandler(NetworkTask task, bool manual);

        private TaskManager.TaskState task;

        public static NetworkTask CreateTask(IEnumerator c, bool autoStart = true)
        {
            return new NetworkTask(c, autoStart);
        }

        public NetworkTask(IEnumerator c, bool autoStart = true)
        {
            task = TaskManager.CreateTask(c);
            task.Finished += (t) => TaskFinished(t);

            if (autoStart)
            {
                Start();
            }
        }
        public bool Running
        {
            get { return task.Running; }
        }

        public bool Paused
        {
            get { return task.Paused; }
        }

        public event FinishedHandler Finished;

        public void Start()
        {
            task.Start();
        }

        public void Stop()
        {
            task.Stop();
        }

        public void Pause()
        {
            task.Pause();
        }

        public void Unpause()
        {
            task.Unpause();
        }

        public Coroutine Coroutine
        {
            get { return task.Coroutine; }
        }

        private void TaskFinished(bool manual)
        {
            // The event is raised only when someone has subscribed; a finish with no subscriber is
            // dropped.
            if (Finished != null)
            {
                Finished(this, manual);
            }
        }
    }
}
