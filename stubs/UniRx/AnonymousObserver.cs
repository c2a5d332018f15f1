// Stands in for UniRx's subscribing observer (ObservableExtensions.Subscribe): calls the given actions and nothing
// after the first OnError or OnCompleted.
using System;

namespace UniRx
{
    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        /// <summary>
        /// This is a plain flag, whereas UniRx's subscribing observer stops through Interlocked, so
        /// only one of two racing OnError or OnCompleted calls gets through.
        /// </summary>
        bool stopped;

        internal AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!stopped)
            {
                onNext(value);
            }
        }

        public void OnError(Exception error)
        {
            if (!stopped)
            {
                stopped = true;
                onError(error);
            }
        }

        public void OnCompleted()
        {
            if (!stopped)
            {
                stopped = true;
                onCompleted();
            }
        }
    }
}
