// Stands in for UniRx's UniRx.ObserveExtensions: watches a value on every frame and tells each change (and the
// first value at once); ends when a watched Unity object is destroyed.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public static class ObserveExtensions
    {
        /// <summary>
        /// Unlike UniRx, which holds a source that is not a Unity object only weakly and completes
        /// once it is collected, this stub's closure keeps the source alive.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            return Observable.Create<TProperty>(observer =>
            {
                if (Gone(source))
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                TProperty last = propertySelector(source);
                observer.OnNext(last);
                return MainThreadDispatcher.OnUpdate(() =>
                {
                    if (Gone(source))
                    {
                        observer.OnCompleted();
                        return;
                    }
                    TProperty current = propertySelector(source);
                    if (!EqualityComparer<TProperty>.Default.Equals(last, current))
                    {
                        last = current;
                        observer.OnNext(current);
                    }
                });
            });
        }

        static bool Gone(object source)
        {
            UnityEngine.Object unityObject = source as UnityEngine.Object;
            return source == null || (unityObject is object && unityObject == null);
        }
    }
}
