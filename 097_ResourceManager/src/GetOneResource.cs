/*
 * Observable that keeps a resource id and a loader and, when subscribed, wraps the subscriber in a
 * pass-through observer and hands back an empty disposable. The wrapper forwards values unchanged.
 * On error or completion it forwards the terminal call first and then disposes itself, which
 * releases the cancel handle it received.
 */
using System;
using GarreLor;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using UniRx.Operators;
using CommonUtility;

namespace ResourceManager
{
    /// <summary>
    /// Gets the one resource.
    /// </summary>
    public class GetOneResource: OperatorObservableBase<object>
    {

        private readonly string resId;
        private readonly ILoader loader;
        /// <summary>
        /// Passing true tells the UniRx base class that subscribing needs the current-thread
        /// scheduler.
        /// </summary>
        public GetOneResource(string resId,ILoader loader)
                : base(true)
        {
            this.resId = resId;
            this.loader = loader;
        }

        protected override IDisposable SubscribeCore(IObserver<object> observer, IDisposable cancel)
        {
            observer = new ResourceObserver(observer, cancel);
            return Disposable.Empty;
        }

        private class ResourceObserver : OperatorObserverBase<object, object>
        {
            public ResourceObserver(IObserver<object> observer, IDisposable cancel)
                : base(observer, cancel)
            {

            }

            public override void OnNext(object value)
            {
                  observer.OnNext(value);  
            }

            public override void OnError(Exception error)
            {

                // Disposal sits in finally so it still runs if the downstream OnError throws.
                try
                {
                    observer.OnError(error);
                }
                finally
                {
                    Dispose();
                }
               
            }

            public override void OnCompleted()
            {
                try
                {
                    observer.OnCompleted();
                }
                finally
                {
                    Dispose();
                }
           }
        }
    }
}
