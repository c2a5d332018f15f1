using System;
using System.Collections.Generic;

namespace Asyn
{
    /// <summary>
    /// Work handed to the main thread from worker threads, run by ResFactory's Update each frame.
    /// </summary>
    public class MainThreadTaskManager
    {
        private static readonly MainThreadTaskManager instance = new MainThreadTaskManager();
        private readonly Queue<Action> work = new Queue<Action>();

        public static MainThreadTaskManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Queues work (from any thread) for the next frame.
        /// </summary>
        public void Post(Action action)
        {
            lock (work)
            {
                work.Enqueue(action);
            }
        }

        /// <summary>
        /// Runs the work queued so far.
        /// </summary>
        public void UpdateWork()
        {
            while (true)
            {
                Action action;
                lock (work)
                {
                    if (work.Count == 0)
                    {
                        return;
                    }
                    action = work.Dequeue();
                }
                action();
            }
        }
    }
}
