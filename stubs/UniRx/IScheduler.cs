// Stands in for UniRx's UniRx.IScheduler: where (and when) work runs: this thread, the thread pool or the main thread.
using System;

namespace UniRx
{
    public interface IScheduler
    {
        IDisposable Schedule(Action action);

        IDisposable Schedule(TimeSpan dueTime, Action action);
    }
}
