// The plug-ins' shared asset-bundle loader (namespace ResManagerPlugin, which no part holds), written from its callers in 006.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ResManagerPlugin
{
    /// <summary>
    /// Loads assets by name from asset bundles named by folder and file. A bundle is opened on first use and kept open
    /// for the later loads. Callbacks get a state: Succeeded (1) with the loaded unit, or Failed (0) with null.
    /// </summary>
    public static class ResManager
    {
        public const int Failed = 0;
        public const int Succeeded = 1;

        private static readonly Dictionary<string, AssetBundle> s_Bundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// The asset of that name from the bundle, or null when the bundle or the asset is missing.
        /// </summary>
        public static ResUnit Load(string abDir, string abName, string assetName)
        {
            AssetBundle bundle = GetBundle(abDir, abName);
            Object asset = bundle == null ? null : bundle.LoadAsset(assetName);
            return asset == null ? null : new ResUnit(asset);
        }

        /// <summary>
        /// Loads the asset of type T named key from the bundle on the frame loop; the callback runs once it is loaded,
        /// not before this returns.
        /// </summary>
        public static void AsyncLoadAssetByKey<T>(string key, string abDir, string abName, Action<int, ResUnit> callback) where T : Object
        {
            ND3DPPTCommon.Task.CreateTask(LoadAsync<T>(key, abDir, abName, callback), true);
        }

        private static IEnumerator LoadAsync<T>(string key, string abDir, string abName, Action<int, ResUnit> callback) where T : Object
        {
            yield return null;
            AssetBundle bundle = GetBundle(abDir, abName);
            Object asset = null;
            if (bundle != null)
            {
                AssetBundleRequest request = bundle.LoadAssetAsync<T>(key);
                yield return request;
                asset = request.asset;
            }
            if (asset == null)
            {
                Debug.LogError(string.Format("ResManager: {0} not found in {1}", key, Path.Combine(abDir, abName)));
            }
            if (callback != null)
            {
                callback(asset != null ? Succeeded : Failed, asset != null ? new ResUnit(asset) : null);
            }
        }

        private static AssetBundle GetBundle(string abDir, string abName)
        {
            string path = Path.GetFullPath(Path.Combine(abDir, abName));
            AssetBundle bundle;
            if (!s_Bundles.TryGetValue(path, out bundle) || bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(path);
                if (bundle != null)
                {
                    s_Bundles[path] = bundle;
                }
            }
            return bundle;
        }
    }
}
