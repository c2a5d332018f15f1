// Stands in for UniRx's UniRx.AsyncSubject<T>: keeps the last value and, once completed, gives it (then
// completion) to every subscriber, also to later ones. Observable.Start answers through one.
using System;
using System.Collections.Generic;

namespace UniRx
{
    internal sealed class AsyncSubject<T> : IObserver<T>, IObservable<T>
    {
        readonly object gate = new object();
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool hasValue;
        T lastValue;
        bool stopped;
        Exception error;

        public void OnNext(T value)
        {
            lock (gate)
            {
                if (!stopped)
                {
                    hasValue = true;
                    lastValue = value;
                }
            }
        }

        public void OnError(Exception error)
        {
            End(error);
        }

        public void OnCompleted()
        {
            End(null);
        }

        void End(Exception error)
        {
            IObserver<T>[] current;
            lock (gate)
            {
                if (stopped)
                {
                    return;
                }
                stopped = true;
                this.error = error;
                current = observers.ToArray();
                observers.Clear();
            }
            foreach (IObserver<T> observer in current)
            {
                Tell(observer);
            }
        }

        void Tell(IObserver<T> observer)
        {
            if (error != null)
            {
                observer.OnError(error);
                return;
            }
            if (hasValue)
            {
                observer.OnNext(lastValue);
            }
            observer.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // A null observer is not rejected in this stub, unlike UniRx, which throws
            // ArgumentNullException.
            lock (gate)
            {
                if (!stopped)
                {
                    observers.Add(observer);
                    return Disposable.Create(() =>
                    {
                        lock (gate)
                        {
                            observers.Remove(observer);
                        }
                    });
                }
            }
            Tell(observer);
            return Disposable.Empty;
        }
    }
}
