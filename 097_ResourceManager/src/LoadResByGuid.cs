/*
 * Downloads one asset by its id and emits the loaded objects. On subscribe, the work is scheduled
 * on the current-thread scheduler, and a non-empty id is passed to ResFactory. Its callback either
 * ends a failed download by completing with no values or passes the local path on for loading. A
 * path ending in png is decoded into one Texture2D. Any other path is opened as an AssetBundle
 * whose assets are emitted in turn, and each case ends with completion.
 */
using System;
using GarreLor;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using UniRx.Operators;
using CommonUtility;
using LoaderResType = CommonUtility.LoaderResType;

namespace ResourceManager
{
    /// <summary>
    /// Gets the one resource.
    /// </summary>
    public class LoadResByGuid : OperatorObservableBase<object>
    {
        private readonly string resId;
        public LoadResByGuid(string resId)
                : base(true)
        {
            this.resId = resId;
        }

        protected override IDisposable SubscribeCore(IObserver<object> observer, IDisposable cancel)
        {
            observer = new loadResObserver(observer, cancel);
            // With a null or empty id no download starts and the subscriber receives nothing.
            UniRx.Scheduler.CurrentThread.Schedule(() => { if (!CommonUtility.CommonUtility.IsNullOrEmpty(resId)) OnNextOneResById(resId, observer);});
            return Disposable.Empty;
        }
       
        private void OnNextOneResById(string resid, IObserver<object> observer)
        {
            ResFactory.Instance.GetAssetFile(resid, (result) => DownloadAssetFinish(LoaderResType.AssetBundle, resid, result, observer));
        }

        private void DownloadAssetFinish(LoaderResType resType,string resid,DownloadData result,IObserver<object> observer)
        {
            // An empty error string marks success. On failure only completion is sent, so
            // subscribers see an empty stream rather than an error.
            if (CommonUtility.CommonUtility.IsNullOrEmpty(result.Error))
            {
                Debug.Log("直接通过guid下载资源 assebundle："+result.LocalPath);
                LoadResAssetbundle(result.LocalPath, observer);
            }
            else
            {
                Debug.Log("资源加载失败！");
                observer.OnCompleted();
            }
        }

        private void LoadResAssetbundle(string abPath, IObserver<object> observer)
        {
            if (abPath.EndsWith("png"))
            {
                var file = CommonUtility.CommonUtility.GetImageByte(abPath);
                // The 256 by 256 size is only a starting value, since LoadImage resizes the
                // texture to the decoded image; no mipmaps are created, and Apply then uploads the
                // texture.
                var sp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
                sp.LoadImage(file);
                sp.Apply();
                observer.OnNext(sp);
                observer.OnCompleted();
                return;
            }

            var ab = CommonUtility.AssetbundleManager.LoadAssetbundle(abPath);
            var res = ab.LoadAllAssets<UnityEngine.Object>();
            // A bundle with no assets emits nothing and only completes. Otherwise every asset is
            // emitted separately; e.g. three assets give three OnNext calls before completion.
            if (res != null && res.Length > 0)
            {
                foreach (var item in res)
                {
                    observer.OnNext(item);
                }
            }
            observer.OnCompleted();
  
        }

        private class loadResObserver : OperatorObserverBase<object, object>
        {
            public loadResObserver(IObserver<object> observer, IDisposable cancel)
                : base(observer, cancel)
            {

            }

            public override void OnNext(object value)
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
