using System.Collections.Generic;
using UnityEngine;

namespace ND3DPPTCommon
{
    /// <summary>
    /// Loads assets from asset bundle files. LoadAB keeps a bundle loaded, counted per path, until as
    /// many UnLoadAssets calls; the AutoUnload loads open a bundle that is not kept just for the call.
    /// The manifest path names the bundles' manifest, whose dependencies the bundles here (views that
    /// hold all they need) never have.
    /// </summary>
    public class LoadAssetsByAssetBundle
    {
        private static LoadAssetsByAssetBundle s_Instance;

        private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
        private readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

        public static LoadAssetsByAssetBundle Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new LoadAssetsByAssetBundle();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// The bundle, kept loaded (counted by its file, whatever the path's spelling); null (logged) when the file is missing or no bundle.
        /// </summary>
        public AssetBundle LoadAB(string abPath, string manifestPath = null)
        {
            abPath = System.IO.Path.GetFullPath(abPath);
            AssetBundle bundle;
            if (_bundles.TryGetValue(abPath, out bundle))
            {
                _counts[abPath]++;
                return bundle;
            }
            bundle = AssetBundle.LoadFromFile(abPath);
            if (bundle != null)
            {
                _bundles[abPath] = bundle;
                _counts[abPath] = 1;
            }
            return bundle;
        }

        /// <summary>
        /// Gives back one LoadAB of the path; the last one unloads the bundle.
        /// </summary>
        public void UnLoadAssets(string abPath, bool unloadAllLoadedObjects)
        {
            abPath = System.IO.Path.GetFullPath(abPath);
            int count;
            if (!_counts.TryGetValue(abPath, out count))
            {
                return;
            }
            if (count > 1)
            {
                _counts[abPath] = count - 1;
                return;
            }
            _counts.Remove(abPath);
            _bundles[abPath].Unload(unloadAllLoadedObjects);
            _bundles.Remove(abPath);
        }

        /// <summary>
        /// The asset, from a bundle that stays loaded when keepLoaded (given back by UnLoadAssets).
        /// </summary>
        public T LoadAsset<T>(string abPath, string assetName, bool keepLoaded = true, bool unloadAllLoadedObjects = false, string manifestPath = null) where T : Object
        {
            if (!keepLoaded)
            {
                return LoadAssetAndAutoUnload<T>(abPath, assetName, unloadAllLoadedObjects, manifestPath);
            }
            AssetBundle bundle = LoadAB(abPath, manifestPath);
            return bundle == null ? null : Load<T>(bundle, abPath, assetName);
        }

        public T LoadAssetAndAutoUnload<T>(string abPath, string assetName, bool unloadAllLoadedObjects = false, string manifestPath = null) where T : Object
        {
            List<T> values = new List<T>();
            LoadAssetListAndAutoUnload(abPath, new List<string> { assetName }, ref values, unloadAllLoadedObjects, manifestPath);
            return values.Count > 0 ? values[0] : null;
        }

        /// <summary>
        /// Adds the assets that are found to values, in the order of the names.
        /// </summary>
        public void LoadAssetListAndAutoUnload<T>(string abPath, List<string> assetNames, ref List<T> values, bool unloadAllLoadedObjects = false, string manifestPath = null) where T : Object
        {
            AssetBundle kept;
            AssetBundle bundle = _bundles.TryGetValue(System.IO.Path.GetFullPath(abPath), out kept) ? kept : AssetBundle.LoadFromFile(abPath);
            if (bundle == null)
            {
                return;
            }
            foreach (string name in assetNames)
            {
                T asset = Load<T>(bundle, abPath, name);
                if (asset != null)
                {
                    values.Add(asset);
                }
            }
            if (bundle != kept)
            {
                bundle.Unload(unloadAllLoadedObjects);
            }
        }

        private static T Load<T>(AssetBundle bundle, string abPath, string assetName) where T : Object
        {
            T asset = bundle.LoadAsset<T>(assetName);
            if (asset == null)
            {
                Debug.LogError(string.Format("LoadAssetsByAssetBundle: no {0} \"{1}\" in {2}", typeof(T).Name, assetName, abPath));
            }
            return asset;
        }
    }
}
