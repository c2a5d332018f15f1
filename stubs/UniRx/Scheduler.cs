// Stands in for UniRx's UniRx.Scheduler: the schedulers: CurrentThread (now, queued behind the work already
// running on this thread), ThreadPool, and MainThread (the next frames of the frame loop).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UniRx
{
    public static class Scheduler
    {
        public static readonly IScheduler CurrentThread = new CurrentThreadScheduler();

        public static readonly IScheduler ThreadPool = new ThreadPoolScheduler();

        public static readonly IScheduler MainThread = new MainThreadScheduler();

        sealed class CurrentThreadScheduler : IScheduler
        {
            [ThreadStatic]
            static Queue<Action> queue;

            public IDisposable Schedule(Action action)
            {
                if (queue != null)
                {
                    queue.Enqueue(action);
                    // Disposing the returned handle never cancels a queued action in this stub,
                    // unlike UniRx, whose current-thread scheduler returns a handle that skips the
                    // action if disposed before it runs.
                    return Disposable.Empty;
                }
                queue = new Queue<Action>();
                try
                {
                    action();
                    while (queue.Count > 0)
                    {
                        queue.Dequeue()();
                    }
                }
                finally
                {
                    queue = null;
                }
                return Disposable.Empty;
            }

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                return Schedule(() =>
                {
                    if (dueTime > TimeSpan.Zero)
                    {
                        Thread.Sleep(dueTime);
                    }
                    action();
                });
            }
        }

        sealed class ThreadPoolScheduler : IScheduler
        {
            public IDisposable Schedule(Action action)
            {
                bool cancelled = false;
                System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                {
                    if (!cancelled)
                    {
                        action();
                    }
                });
                return Disposable.Create(() => cancelled = true);
            }

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    timer.Dispose();
                    action();
                });
                timer.Change(dueTime < TimeSpan.Zero ? TimeSpan.Zero : dueTime, System.Threading.Timeout.InfiniteTimeSpan);
                return Disposable.Create(() => timer.Dispose());
            }
        }

        sealed class MainThreadScheduler : IScheduler
        {
            public IDisposable Schedule(Action action)
            {
                return MainThreadDispatcher.Post(action);
            }

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                return MainThreadDispatcher.After(dueTime, action);
            }
        }
    }
}
