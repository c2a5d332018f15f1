using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BirdsComponent
{
    /// <summary>
    /// Loads the birds' assets from their bundles under StreamingAssets/ThirdPlugins/Birds, each bundle
    /// loaded once and kept.
    /// </summary>
    public class AssetBundleLoader
    {
        private static readonly AssetBundleLoader instance = new AssetBundleLoader();

        private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

        public static AssetBundleLoader Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The asset of that name from the bundle of that name, or null when either is missing.
        /// </summary>
        public T LoadAseets<T>(string abName, string assetName) where T : Object
        {
            AssetBundle bundle;
            if (!_bundles.TryGetValue(abName, out bundle))
            {
                bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Birds/" + abName));
                _bundles[abName] = bundle;
            }
            if (bundle == null)
            {
                Debug.LogError("Birds bundle not found: " + abName);
                return null;
            }
            return bundle.LoadAsset<T>(assetName);
        }
    }
}
