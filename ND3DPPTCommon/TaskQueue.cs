using System.Collections;
using System.Collections.Generic;

namespace ND3DPPTCommon
{
    /// <summary>
    /// Named queues of coroutines: the coroutines of one queue run one after another, each as a Task,
    /// in the order they were added.
    /// </summary>
    public class TaskQueue
    {
        private static readonly Dictionary<string, TaskQueue> s_Queues = new Dictionary<string, TaskQueue>();

        private readonly Queue<IEnumerator> _waiting = new Queue<IEnumerator>();
        private Task _current;

        public static TaskQueue GetTaskQueue(string id)
        {
            TaskQueue queue;
            if (!s_Queues.TryGetValue(id, out queue))
            {
                queue = new TaskQueue();
                s_Queues[id] = queue;
            }
            return queue;
        }

        /// <summary>
        /// The coroutine starts when those added before it have ended.
        /// </summary>
        public void Add(IEnumerator routine)
        {
            _waiting.Enqueue(routine);
            if (_current == null)
            {
                Next();
            }
        }

        /// <summary>
        /// Drops the waiting coroutines and stops the running one.
        /// </summary>
        public void Clear()
        {
            _waiting.Clear();
            Task current = _current;
            _current = null;
            if (current != null)
            {
                current.Finished -= OnFinished;
                current.Stop();
            }
        }

        private void Next()
        {
            if (_waiting.Count == 0)
            {
                _current = null;
                return;
            }
            _current = new Task(_waiting.Dequeue(), false);
            _current.Finished += OnFinished;
            _current.Start();
        }

        private void OnFinished(Task task, bool manual)
        {
            if (task == _current)
            {
                Next();
            }
        }
    }
}
