// Stands in for UniRx's UniRx.Operators.OperatorObserverBase<TSource, TResult>: an observer that passes on to the
// next observer and, once disposed, passes nothing more and cancels its subscription.
using System;
using System.Threading;

namespace UniRx.Operators
{
    public abstract class OperatorObserverBase<TSource, TResult> : IDisposable, IObserver<TSource>
    {
        protected internal volatile IObserver<TResult> observer;
        IDisposable cancel;

        public OperatorObserverBase(IObserver<TResult> observer, IDisposable cancel)
        {
            this.observer = observer;
            this.cancel = cancel;
        }

        public abstract void OnNext(TSource value);

        public abstract void OnError(Exception error);

        public abstract void OnCompleted();

        public void Dispose()
        {
            observer = EmptyObserver<TResult>.Instance;
            Interlocked.Exchange(ref cancel, null)?.Dispose();
        }
    }
}
