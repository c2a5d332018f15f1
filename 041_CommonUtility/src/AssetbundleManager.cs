using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UniRx;

namespace CommonUtility
{
    /// <summary>
    /// Asset bundles opened by path and kept open, so every caller of one path gets the same bundle.
    /// </summary>
    public static class AssetbundleManager
    {
        private static readonly Dictionary<string, AssetBundle> s_Bundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// The bundle at the path (opened the first time it is asked for); null if it can't be opened.
        /// </summary>
        public static AssetBundle LoadAssetbundle(string path)
        {
            string key = Path.GetFullPath(path);
            AssetBundle bundle;
            if (!s_Bundles.TryGetValue(key, out bundle) || bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(path);
                if (bundle != null)
                {
                    s_Bundles[key] = bundle;
                }
            }
            return bundle;
        }

        /// <summary>
        /// Every asset of type T in the bundle at the path; none if the bundle can't be opened.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : UnityEngine.Object
        {
            AssetBundle bundle = LoadAssetbundle(path);
            return bundle == null ? new T[0] : bundle.LoadAllAssets<T>();
        }

        /// <summary>
        /// Every asset of type T in the bundle at the path, loaded asynchronously; an empty list if the bundle can't be
        /// opened.
        /// </summary>
        public static IObservable<List<T>> LoadAllAsync<T>(string path) where T : UnityEngine.Object
        {
            AssetBundle bundle = LoadAssetbundle(path);
            if (bundle == null)
            {
                return Observable.Create<List<T>>(observer =>
                {
                    observer.OnNext(new List<T>());
                    observer.OnCompleted();
                    return Disposable.Empty;
                });
            }
            return bundle.LoadAllAssetsAsync<T>().AsAsyncOperationObservable().Select(request => request.allAssets.Cast<T>().ToList());
        }
    }
}
