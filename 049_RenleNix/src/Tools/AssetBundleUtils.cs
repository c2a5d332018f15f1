/*
 * Loads one asset by name from a bundle file at a path relative to StreamingAssets and returns it
 * as any Object type; a missing file is logged and gives null, and a bundle that cannot be opened
 * gives null without logging.
 */
using System;
using System.IO;
using UnityEngine;

namespace RenleNix.Tools
{
    public class AssetBundleUtils
    {
        public static UnityEngine.Object LoadGameObject(string abPath, string assetName)
        {
            string fileAbsolutePath = UnityEngine.Application.streamingAssetsPath + "/" + abPath;

            if (!File.Exists(fileAbsolutePath))
            {
                Debug.LogErrorFormat("AssetBundleUtils.LoadGameObject error: file not found:{0}", fileAbsolutePath);
                return null;
            }

            var ab = AssetBundle.LoadFromFile(fileAbsolutePath);

            if (!ab)
            {
                return null;
            }
            var obj = ab.LoadAsset(assetName);
            // Unloading with false keeps the returned asset valid.
            ab.Unload(false);
            return obj;
        }
    }
}
