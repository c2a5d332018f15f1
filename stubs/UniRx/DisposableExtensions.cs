// Stands in for UniRx's UniRx.DisposableExtensions: ties a subscription to a GameObject, disposed when it is destroyed.
using System;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            GameObject gameObject = gameObjectComponent.gameObject;
            ObservableDestroyTrigger trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            }
            // Unlike UniRx, nothing watches a trigger placed on an inactive object, which may
            // never receive OnDestroy.
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
