/*
 * Wraps a coroutine state object from TaskManager.CreateTask and forwards Start, Stop, Pause,
 * Unpause and the Running and Paused flags. It relays the inner Finished event as its own
 * Finished, with the Task itself as the sender and the manual flag passed on unchanged.
 */
using UnityEngine;
using System.Collections;

namespace RallaTor.Scripts.Core
{
    public class Task
    {

        TaskManager.TaskState task;

        public static Task CreateTask(IEnumerator c, bool autoStart = true)
        {
            return new Task(c, autoStart);
        }

        public bool Running { get { return task.Running; } }
        public bool Paused { get { return task.Paused; } }


        public delegate void FinishedHandler(Task task, bool manual);
        public event FinishedHandler Finished;

        public Task(IEnumerator c, bool autoStart = true)
        {
            task = TaskManager.CreateTask(c);
            // Subscribed before the optional Start, so the relay is already attached when the
            // coroutine begins.
            task.Finished += new TaskManager.TaskState.FinishedHandler(TaskFinished);
            if (autoStart)
            {
                Start();
            }
        }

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

        // Wait until task is finished.
        public Coroutine Coroutine { get { return task.Coroutine; } }

        private void TaskFinished(bool manual)
        {
            // Copied to a local so that an unsubscribe between the check and the call cannot leave
            // it null.
            FinishedHandler handler = Finished;
            if (handler != null)
                handler(this, manual);
        }
    }
}
