// Stands in for UniRx's UniRx.ReactiveProperty<T>: a value that tells its subscribers its current value when they
// subscribe and each new value when it changes.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        readonly Subject<T> publisher = new Subject<T>();
        T value;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get
            {
                return value;
            }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    SetValueAndForceNotify(value);
                }
            }
        }

        // Sets the value and tells the subscribers even if it did not change.
        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            publisher.OnNext(value);
        }

        // Tells the subscribers that no more values will come.
        public void Dispose()
        {
            publisher.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return publisher.Subscribe(observer);
        }
    }
}
