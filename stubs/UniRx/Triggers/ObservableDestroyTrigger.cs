// Stands in for UniRx's UniRx.Triggers.ObservableDestroyTrigger: disposes what was tied to its GameObject when
// that is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    internal sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        readonly List<IDisposable> disposables = new List<IDisposable>();
        bool destroyed;

        internal void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (destroyed)
            {
                disposable.Dispose();
                return;
            }
            disposables.Add(disposable);
        }

        /// <summary>
        /// Unlike UniRx's trigger, destroying here only disposes; no destroy observable is told.
        /// </summary>
        void OnDestroy()
        {
            destroyed = true;
            foreach (IDisposable disposable in disposables)
            {
                disposable.Dispose();
            }
            disposables.Clear();
        }
    }
}
