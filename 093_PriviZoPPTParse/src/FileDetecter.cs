/*
 * Runs a callback for each registered file path once that file exists on disk, by polling from a
 * thread-pool worker. CreateTask stores the callback in a dictionary keyed by path and appends the
 * path to a FIFO queue; RunTask starts a loop that checks only the queue head. A later path is
 * therefore not checked until every earlier path has appeared. When the head file exists, the loop
 * dequeues it, takes its callback out of the dictionary and invokes it on the worker thread.
 * StopTask clears the flag the loop tests on each pass.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    public class FileDetecter
    {
        private Queue<string> _tasks = new Queue<string>();
        /// <summary>
        /// Registering the same path twice replaces the callback but queues the path twice; when
        /// the second copy reaches the head, it finds no entry and is just dequeued.
        /// </summary>
        private Dictionary<string, Action> _dic = new Dictionary<string, Action>();

        public void CreateTask(string path, Action callback)
        {
            lock (_dic)
            {
                _dic[path] = callback;
            }

            lock (_tasks)
            {
                _tasks?.Enqueue(path);
            }
        }

        private bool _working;

        /// <summary>
        /// Each call starts another worker loop; the flag is shared, so StopTask ends all of them.
        /// </summary>
        public void RunTask()
        {
            _working = true;
            ThreadPool.QueueUserWorkItem((state) =>
            {
                // The flag is checked only between passes, so a callback already running finishes
                // before the loop exits.
                while (_working)
                {
                    string head = null;
                    lock (_tasks)
                    {
                        if (_tasks.Count > 0)
                        {
                            // Peek rather than Dequeue keeps the path queued until its file
                            // appears, which preserves strict order.
                            head = _tasks.Peek();
                        }
                    }

                    if (head != null)
                    {
                        string path = head;

                        if (!string.IsNullOrEmpty(path))
                        {
                            if (File.Exists(path))
                            {
                                PLog.LogFormat(
                                    "<Dev> ## Uni Log ## Cls:FileDetecter Func:RunTask File:{0} Info:find file", path);
                                Action callback;
                                lock (_tasks)
                                {
                                    // Removes the head read above; this loop is the only place
                                    // that removes items.
                                    _tasks.Dequeue();
                                }

                                callback = null;
                                bool found;
                                lock (_dic)
                                {
                                    found = _dic.TryGetValue(path, out callback);
                                    if (found)
                                    {
                                        _dic.Remove(path);
                                    }
                                }

                                if (found)
                                {

                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                }

                                // Skips the sleep so the next queued path is checked at once.
                                continue;
                            }
                        }
                    }

                    // Waits 10 ms when the queue is empty or the head file does not exist yet.
                    Thread.Sleep(10);
                }
            });
        }

        public void StopTask()
        {
            _working = false;
        }
    }
}
