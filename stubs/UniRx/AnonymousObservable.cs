// Stands in for UniRx's Observable.Create observable: runs the subscribe function for each observer, through an
// observer that stops after OnError/OnCompleted and then cancels the subscription.
using System;
using UniRx.Operators;

namespace UniRx
{
    /// <summary>
    /// Always passes false to its base, where UniRx's Observable.Create passes true so that the
    /// subscription is scheduled on the current-thread scheduler.
    /// </summary>
    internal sealed class AnonymousObservable<T> : OperatorObservableBase<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        readonly bool safe;

        // safe: an error thrown downstream of OnNext ends the subscription (and is thrown on).
        internal AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe, bool safe) : base(false)
        {
            this.subscribe = subscribe;
            this.safe = safe;
        }

        protected override IDisposable SubscribeCore(IObserver<T> observer, IDisposable cancel)
        {
            return subscribe(new Create(observer, cancel, safe)) ?? Disposable.Empty;
        }

        sealed class Create : OperatorObserverBase<T, T>
        {
            readonly bool safe;

            internal Create(IObserver<T> observer, IDisposable cancel, bool safe) : base(observer, cancel)
            {
                this.safe = safe;
            }

            public override void OnNext(T value)
            {
                if (!safe)
                {
                    observer.OnNext(value);
                    return;
                }
                try
                {
                    observer.OnNext(value);
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            public override void OnError(Exception error)
            {
                try
                {
                    observer.OnError(error);
                }
                finally
                {
                    Dispose();
                }
            }

            public override void OnCompleted()
            {
                try
                {
                    observer.OnCompleted();
                }
                finally
                {
                    Dispose();
                }
            }
        }
    }
}
