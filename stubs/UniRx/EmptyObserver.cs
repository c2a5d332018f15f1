// Stands in for UniRx's UniRx.InternalUtil.EmptyObserver<T>: an observer that ignores everything.
using System;

namespace UniRx
{
    internal sealed class EmptyObserver<T> : IObserver<T>
    {
        internal static readonly EmptyObserver<T> Instance = new EmptyObserver<T>();

        public void OnNext(T value)
        {
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
