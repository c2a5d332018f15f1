/*
 * Starts a full load on every loader in a list and reports the integer results once all loaders
 * have finished. Each loader's OnLoadAllRes observable is collected. UniRx WhenAll waits for all
 * of them and yields their last values as one array, and that array is replayed to the subscriber
 * one value at a time before completion.
 */
using System;
using System.Collections.Generic;
using GarreLor;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using UniRx.Operators;
using CommonUtility;

/// <summary>
/// 加载所有资源
/// </summary>
namespace ResourceManager
{
    internal class LoadAll : OperatorObservableBase<int>
    {

        private readonly List<ILoader> loaders;
        /// <summary>
        /// 加载所有资源
        /// </summary>
        /// <param name="loaders"></param>
        public LoadAll(List<ILoader> loaders)
                : base(true)
        {
            this.loaders = loaders;
        }

        protected override IDisposable SubscribeCore(IObserver<int> observer, IDisposable cancel)
        {
            observer = new LoadAllObserver(observer, cancel);
            //加载loaders内所有资源
            if (!loaders.IsNullOrEmpty())
            {
                List<IObservable<int>> tasks = new List<IObservable<int>>();
                loaders.ForEach(x => tasks.Add(x.OnLoadAllRes()));

                Observable.WhenAll(tasks).Subscribe(
                    b =>
                    {
                        // Values arrive in loader order, not finish order: loaders ending with 5
                        // and 7 yield 5 then 7 even if the second finished first.
                        foreach (var item in b)
                        {
                            observer.OnNext(item);
                        }
                    }, ex => observer.OnError(ex), () =>
                    {
                        observer.OnCompleted();
                    });
            }

            // The wrapper is itself disposable, so it serves as the subscription handle.
            return observer as IDisposable ?? Disposable.Empty;
        }

        private class LoadAllObserver : OperatorObserverBase<int, int>
        {
            public LoadAllObserver(IObserver<int> observer, IDisposable cancel)
                : base(observer, cancel)
            {

            }

            public override void OnNext(int value)
            {
                observer.OnNext(value);
            }

            public override void OnError(Exception error)
            {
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
