/*
 * Loads plugin assets from a ThirdPlugins folder tree, keyed by module and asset name. The
 * GameObject loaders first look for an asset bundle file under
 * StreamingAssets/ThirdPlugins/<module>. They fall back to Resources under ThirdPlugins/<module>
 * only when the bundle yields no GameObject, while LoadObject reads bundles only. Each call opens
 * the bundle, reads one asset and unloads the bundle at once with false, so the loaded asset stays
 * valid.
 */
using System.IO;
using UnityEngine;
using RenleNix.Tools;

namespace RenleNix.Scripts.Tools
{
    [System.Obsolete("该类已废弃,请使用ResFactory.LoadThirdPluginsRes来进行加载")]
    public class ResourceLoadUtils
    {
        /// <summary>
        /// Shared prefix of both the StreamingAssets bundle path and the Resources path.
        /// </summary>
        const string ThirdPluginsPath = "ThirdPlugins";
        const string ResourceABPackage = ".ab";
        const string ResourcePrefabPackage = ".prefab";

        /// <summary>
        /// Returns a new instance, or null after logging; for module "ui" and asset "panel" it
        /// tries StreamingAssets/ThirdPlugins/ui/panel.ab first, then the Resources path
        /// ThirdPlugins/ui/panel.
        /// </summary>
        public static GameObject LoadGameObject(string moudle, string assetName)
        {
            //优先加载AB
            string abPathPoint = GetABPathByMoudle(moudle, assetName);
            if (File.Exists(abPathPoint))
            {
                AssetBundle ab = AssetBundle.LoadFromFile(abPathPoint);
                if (ab != null)
                {
                    Object asset = ab.LoadAsset(assetName);
                    // Unloading with false frees the bundle but keeps the asset already loaded
                    // from it, so the Instantiate below still works.
                    ab.Unload(false);
                    if (asset != null)
                    {
                        // The as cast yields null when the asset is not a GameObject, which drops
                        // through to the Resources fallback.
                        GameObject go = Object.Instantiate(asset) as GameObject;
                        if (go != null)
                        {
                            return go;
                        }
                    }
                }
            }
            //加载prefab
            string prefabPathPoint = GetPrefabPathByMoudle(moudle, assetName);
            var prefab = Resources.Load<GameObject>(prefabPathPoint);
            if (prefab != null)
            {
                var go = Object.Instantiate(prefab);
                if (go != null)
                {
                    return go;
                }
            }
            Debug.LogErrorFormat("ResourceLoadUtils.LoadGameObjectByPath error: cannot be load " + assetName);
            return null;
        }
        /// <summary>
        /// Same lookup order as the non-generic overload, but the returned root object is made to
        /// carry a T component, with one added when it has none.
        /// </summary>
        public static GameObject LoadGameObject<T>(string moudle,string assetName) where T:MonoBehaviour
        {
            //优先加载AB
            string abPathPoint = GetABPathByMoudle(moudle, assetName);
            if (File.Exists(abPathPoint))
            {
                AssetBundle ab = AssetBundle.LoadFromFile(abPathPoint);
                if (ab != null)
                {
                    Object asset = ab.LoadAsset(assetName);
                    ab.Unload(false);
                    if (asset != null)
                    {
                        GameObject go = Object.Instantiate(asset) as GameObject;
                        if (go != null)
                        {
                            if (go.transform.GetComponent<T>() == null)
                            {
                                go.AddComponent<T>();
                            }
                            return go;
                        }
                    }
                }
            }
            //加载prefab
            string prefabPathPoint = GetPrefabPathByMoudle(moudle, assetName);
            var prefab = Resources.Load<GameObject>(prefabPathPoint);
            if (prefab != null)
            {
                var go = Object.Instantiate(prefab);
                if (go.transform.GetComponent<T>() == null)
                {
                    go.AddComponent<T>();
                }
                return go;
            }
            Debug.LogErrorFormat("ResourceLoadUtils.LoadGameObjectByPath error: cannot be load " + assetName);
            return null;
        }

        /// <summary>
        /// Bundle-only lookup with no Resources fallback; it logs only when the file is missing and
        /// returns null without logging when the bundle or the asset cannot be loaded.
        /// </summary>
        public static Object LoadObject(string moudle, string assetName)
        {
            string fileAbsolutePath = GetABPathByMoudle(moudle, assetName);
            
            if (!File.Exists(fileAbsolutePath))
            {
                Debug.LogErrorFormat("ResourceLoadUtils.LoadObjectByPath error: file not found:{0}", fileAbsolutePath);
                return null;
            }
            AssetBundle ab = AssetBundle.LoadFromFile(fileAbsolutePath);
            if (ab != null)
            {
                Object asset = ab.LoadAsset(assetName);
                ab.Unload(false);
                if (asset != null)
                {
                    return asset;
                }
            }
            return null;
        }


        /// <summary>
        /// Path relative to a Resources folder and without extension, as Resources.Load expects.
        /// </summary>
        private static string GetPrefabPathByMoudle(string moudle,string assetName)
        {
            return ThirdPluginsPath + "/" + moudle + "/" + assetName;
        }
        private static string GetABPathByMoudle(string moudle,string assetName)
        {
            string value = Application.streamingAssetsPath + "/" + ThirdPluginsPath + "/" + moudle + "/" + assetName;
            //预防部分AB名后缀otaku.ab
            if (!assetName.Contains(ResourceABPackage))
            {
                value += ResourceABPackage;
            }
            return value;
        }
    }
}
