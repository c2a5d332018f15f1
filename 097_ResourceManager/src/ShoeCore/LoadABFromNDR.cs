/*
 * Observable that downloads a resource by ID through ResFactory, loads the local file as an
 * AssetBundle, emits it once and completes. On subscription the observer is wrapped in
 * LoadABFromNDRObserver and the download is scheduled on the current-thread scheduler. A download
 * error or a PNG file ends the stream with completion and no value, never with OnError. The
 * wrapper disposes itself after OnCompleted or OnError.
 */
using System;
using UniRx;
using UniRx.Operators;
using UnityEngine;
using GarreLor;
using CommonUtility;
namespace ShoeCore
{
    public class LoadABFromNDR : OperatorObservableBase<AssetBundle>
    {
        private readonly string resId;
        public LoadABFromNDR(string resId) : base(true)
        {
            this.resId = resId;
        }

        protected override IDisposable SubscribeCore(IObserver<AssetBundle> observer, IDisposable cancel)
        {
            observer = new LoadABFromNDRObserver(observer, cancel);
            // With a null or empty resId no download starts, so the stream neither emits nor
            // completes.
            UniRx.Scheduler.CurrentThread.Schedule(() =>
            { 
                if (!CommonUtility.CommonUtility.IsNullOrEmpty(resId))
                    OnNextOneResById(resId, observer);
            });  //运用当前线程来执行调度任务
            return observer as IDisposable ?? Disposable.Empty;
        }


        /// <summary>
        /// 下载监听类  给第一步用的
        /// </summary>
        /// <param name="resid"></param>
        /// <param name="observer"></param>
        private void OnNextOneResById(string resid, IObserver<AssetBundle> observer)
        {
            ResFactory.Instance.GetAssetFile(
                resid
                , result => DownloadAssetFinish(GarreLor.LoaderResType.Assetbundle, resid, result, observer)
                , null, false, ""
                );
        }

   
        /// <summary>
        /// 下载完成回调 完成第二步最后返回接口
        /// </summary>
        /// <param name="resType">Res type.</param>
        /// <param name="resid">Resid.</param>
        /// <param name="result">Result.</param>
        /// <param name="observer">Observer.</param>
        private void DownloadAssetFinish(GarreLor.LoaderResType resType, string resid, DownloadData result, IObserver<AssetBundle> observer)
        {
            if (CommonUtility.CommonUtility.IsNullOrEmpty(result.Error))
            {
                Debug.Log("直接通过guid下载资源 assebundle：" + result.LocalPath);
                LoadResAssetbundle(result.LocalPath, observer);
            }
            else
            {
                Debug.Log("资源加载失败！");
                observer.OnCompleted();
            }
        }

        private void LoadResAssetbundle(string abPath, IObserver<AssetBundle> observer)
        {
            // PNG files are not treated as bundles and end the stream without a value.
            if (abPath.EndsWith("png"))
            {
                Debug.LogFormat("不是一个ab包{0}", abPath);
                observer.OnCompleted();
            }
            else
            {
                var ab = AssetbundleManager.LoadAssetbundle(abPath);
                observer.OnNext(ab);
                observer.OnCompleted();
            }
        }
        /// <summary>
        /// Forwards values unchanged. OnError and OnCompleted pass the call on and then dispose
        /// inside finally, so disposal happens even if the downstream observer throws.
        /// </summary>
        class LoadABFromNDRObserver : OperatorObserverBase<AssetBundle, AssetBundle>
        {
            public LoadABFromNDRObserver(IObserver<AssetBundle> observer, IDisposable cancel) : base(observer, cancel)
            {
            }
            public override void OnNext(AssetBundle value)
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
