/*
 * Wraps a TaskManager.TaskState behind a small handle. Control calls and the Running, Paused and
 * Coroutine properties pass straight through, and the state's finish is re-raised as Finished with
 * this Task as sender.
 */
using System.Collections;

namespace CharacterComponent
{
    public class Task
    {
        public delegate void FinishedHandler(Task task,bool manual);
        public event FinishedHandler Finished;

        private TaskManager.TaskState task;

        public static Task CreateTask(IEnumerator c,bool autoStart = true)
        {
            return new Task(c,autoStart);
        }

        public bool Running
        {
            get
            {
                return task.Running;
            }
        }

        public bool Paused
        {
            get
            {
                return task.Paused;
            }
        }

        public Task(IEnumerator c,bool autoStart = true)
        {
            task = TaskManager.CreateTask(c);
            // The handler is attached before Start, so a finish raised during an automatic start
            // is not missed.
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

        public UnityEngine.Coroutine Coroutine
        {
            get
            { 
                return task.Coroutine;
            }

        }

        private void TaskFinished(bool manual)
        {
            // manual is passed through unchanged; nothing is raised when no handler has
            // subscribed.
            if(Finished!=null)
            {
                Finished(this, manual);
            }
        }
    }
}
