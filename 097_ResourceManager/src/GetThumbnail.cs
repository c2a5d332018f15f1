/*
 * Requests thumbnail data from one or more loaders and relays it as a single stream of
 * ThumbnailData. With one loader, that loader receives an index list and the wrapped observer and
 * pushes results into it directly. With several, each loader gets its own index slice, and the
 * per-loader observables are merged and forwarded. The wrapping observer passes values through and
 * disposes itself after error or completion, and subscribing returns an empty disposable.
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
/// 最初调用接口-- 获取某个分类下所有的预览资源列表
/// </summary>
namespace ResourceManager
{
    internal class GetThumbnail : OperatorObservableBase<ThumbnailData>
    {

        private readonly string categoryName;
        private readonly List<ILoader> loader;
        private readonly List<int> listShowIndex;
        Func<ILoader, List<int>> sliceIndexByLoader;
      
        /// <summary>
        /// Single-loader form: the loader is put into a one-element list and the given indexes are
        /// used as they are.
        /// </summary>
        public GetThumbnail(ILoader loader, List<int> listShowIndex)
                : base(true)
        {
            List<ILoader> loaders = new List<ILoader>();
            loaders.Add(loader);
            this.loader = loaders;
            this.listShowIndex = listShowIndex;
        }

        /// <summary>
        /// Multi-loader form: listShowIndex stays null, so if the list holds exactly one loader,
        /// its indexes come from the slicing function.
        /// </summary>
        public GetThumbnail(List<ILoader> loader, Func<ILoader, List<int>> sliceIndexByLoader)
           : base(true)
        {
            this.loader = loader;
            this.sliceIndexByLoader = sliceIndexByLoader;
        }
    
        protected override IDisposable SubscribeCore(IObserver<ThumbnailData> observer, IDisposable cancel)
        {
            observer = new ThumbnailGetterObserver(observer, cancel);

            List<IObservable<ThumbnailData>> list = new List<IObservable<ThumbnailData>>();
            Debug.LogWarningFormat("Begin To GetResPrevew {0}", loader[0].GetCategoryID());

            if (CommonUtility.CommonUtility.IsNullOrEmpty(loader))
                throw new Exception("the loader your want to load is null!");

            if (loader.Count == 1)
            {
                // The loader pushes straight into the wrapped observer, so list stays empty and
                // the merge below is skipped. When there is neither an explicit index list nor a
                // slicing function, null is passed as the index list.
                loader[0].OnNextResTexture(listShowIndex ?? (sliceIndexByLoader != null ? sliceIndexByLoader(loader[0]) : null), observer);
            }
            else
            {
                // Several loaders require sliceIndexByLoader to be set, since it is called for
                // each one; e.g. three loaders give three preview observables, one per index
                // slice.
                foreach (var item in loader)
                {
                    var showIndex = sliceIndexByLoader(item);
                    list.Add(item.OnNexAllResPreview(showIndex));
                }
            }

            if (list.IsNullOrEmpty() == false)
            {
                // Merge interleaves values from all loaders in arrival order and completes only
                // after every source has completed. It stops at the first error from any source.
                list.Merge().Subscribe(b =>
                {
                    observer.OnNext(b);
                }, ex =>
                {
                    observer.OnError(ex);
                }, () =>
                {
                    observer.OnCompleted();
                });
            }

            return Disposable.Empty;
        }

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
