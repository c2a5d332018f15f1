// Stands in for UniRx's UniRx.Disposable: ready-made IDisposables (one that does nothing, one that runs an action once).
using System;
using System.Threading;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = Create(() => { });

        public static IDisposable Create(Action disposeAction)
        {
            return new ActionDisposable(disposeAction);
        }

        sealed class ActionDisposable : IDisposable
        {
            Action action;

            internal ActionDisposable(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref action, null)?.Invoke();
            }
        }
    }
}
