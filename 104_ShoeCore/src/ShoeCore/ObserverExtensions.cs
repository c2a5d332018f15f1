using System;
using UniRx;

namespace ShoeCore
{
    public static class ObserverExtensions
    {
        /// <summary>
        /// What a subscription made by Observable.Create gives back: the observer itself when it can be disposed,
        /// else nothing to dispose (as ShoeResNDRLoader writes it out).
        /// </summary>
        public static IDisposable AsDisposable<T>(this IObserver<T> observer)
        {
            return observer as IDisposable ?? Disposable.Empty;
        }
    }
}
