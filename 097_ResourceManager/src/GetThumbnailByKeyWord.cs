/*
 * Observable for thumbnail data by keyword, holding one loader and the keyword string. Subscribing
 * wraps the subscriber in a pass-through observer and returns an empty disposable.
 */
using System;
using System.Collections.Generic;
using GarreLor;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using UniRx.Operators;
using CommonUtility;

namespace ResourceManager
{
    internal class GetThumbnailByKeyWord : OperatorObservableBase<ThumbnailData>
    {

        private readonly string keyword;
        private readonly ILoader loaders;
        public GetThumbnailByKeyWord(ILoader loaders, string keyword)
                : base(true)
        {
            this.loaders = loaders;
            this.keyword = keyword;
        }

        protected override IDisposable SubscribeCore(IObserver<ThumbnailData> observer, IDisposable cancel)
        {
            observer = new ThumbnailGetterObserver(observer, cancel);

            List<IObservable<ThumbnailData>> list = new List<IObservable<ThumbnailData>>();
           
            return Disposable.Empty;
        }

        /// <summary>
        /// Forwards each value unchanged. After an error or completion it disposes itself,
        /// releasing the cancel handle, so the base class drops any later notifications.
        /// </summary>
        private class ThumbnailGetterObserver : OperatorObserverBase<ThumbnailData, ThumbnailData>
        {
            public ThumbnailGetterObserver(IObserver<ThumbnailData> observer, IDisposable cancel)
                : base(observer, cancel)
            {

            }

            public override void OnNext(ThumbnailData value)
            {
                observer.OnNext(value);
            }

            public override void OnError(Exception error)
            {
                // The try/finally keeps disposal running even when the downstream OnError throws;
                // OnCompleted below follows the same pattern.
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
