// Stands in for UniRx's UniRx.Subject<T>: an observable that is also an observer: what it is told, it tells its
// subscribers; after OnCompleted/OnError, new subscribers are told that at once.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly object gate = new object();
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped;
        bool disposed;
        Exception error;

        public void OnNext(T value)
        {
            foreach (IObserver<T> observer in Snapshot(false))
            {
                observer.OnNext(value);
            }
        }

        /// <summary>
        /// A null error is kept here as no error, so later subscribers are told OnCompleted;
        /// UniRx's Subject throws ArgumentNullException instead.
        /// </summary>
        public void OnError(Exception error)
        {
            lock (gate)
            {
                if (stopped)
                {
                    return;
                }
                this.error = error;
            }
            foreach (IObserver<T> observer in Snapshot(true))
            {
                observer.OnError(error);
            }
        }

        public void OnCompleted()
        {
            foreach (IObserver<T> observer in Snapshot(true))
            {
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// A null observer is not rejected here, whereas UniRx's Subject throws
        /// ArgumentNullException.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            Exception ended;
            lock (gate)
            {
                ThrowIfDisposed();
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
                ended = error;
            }
            if (ended != null)
            {
                observer.OnError(ended);
            }
            else
            {
                observer.OnCompleted();
            }
            return Disposable.Empty;
        }

        // Lets the subscribers go without telling them; the subject may not be used any more.
        public void Dispose()
        {
            lock (gate)
            {
                disposed = true;
                observers.Clear();
            }
        }

        void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("Subject");
            }
        }

        // The current subscribers; stop ends the subject and lets them go.
        IObserver<T>[] Snapshot(bool stop)
        {
            lock (gate)
            {
                ThrowIfDisposed();
                if (stopped)
                {
                    return new IObserver<T>[0];
                }
                IObserver<T>[] current = observers.ToArray();
                if (stop)
                {
                    stopped = true;
                    observers.Clear();
                }
                return current;
            }
        }
    }
}
