/*
 * Loads Unity AssetBundles from file paths and pulls named assets out of them. Each loaded bundle
 * is kept in a static dictionary keyed by path, so repeat requests reuse it. Reading Instance
 * first matters: on first access it calls Initilize to create the empty cache that the path-based
 * loaders read and add to. Overloads that take an already loaded bundle skip the cache entirely.
 * Destroy unloads every cached bundle, together with the assets loaded from it, and empties the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriviZo.MediaComponent
{
    public class AssetBundleLoader
    {
        public static AssetBundleLoader _instance = null;
        /// <summary>
        /// Created lazily, with the cache set up just before the instance, so the cache exists
        /// whenever an instance is handed out.
        /// </summary>
        public static AssetBundleLoader Instance
        {
            get
            {

                if (_instance == null)
                {
                    Initilize();
                    _instance = new AssetBundleLoader();
                    
                }
                return _instance;
            }
        }

        /// <summary>
        /// Keys are the path strings exactly as passed in; a value can be null when the load for
        /// that path failed.
        /// </summary>
        public static Dictionary<string, AssetBundle> AssetCacheDic;

        /// <summary>
        /// 加载assetbundle
        /// </summary>
        /// <param name="path">assetbundle相对路径</param>
        public AssetBundle LoadAssetBundle(string path)
        {
            AssetBundle ab = null;
            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab = AssetCacheDic[path];
            }
            else
            {
                ab = AssetBundle.LoadFromFile(path);
                // A null bundle from a failed load is stored as well, so later calls with the same
                // path get null back from the cache without loading again.
                AssetCacheDic.Add(path, ab);
            }

            // Asks Unity to release assets that nothing references any more; the returned bundle
            // itself stays loaded.
            Resources.UnloadUnusedAssets();
            return ab;
        }


        // mode 3
        /// <summary>
        /// 从已经加载过的assetbundle中获取game object
        /// </summary>
		public GameObject LoadGObjFromAB(AssetBundle ab, string name, bool bInit = true)
        {
            GameObject obj = null;

            if (ab != null)
            {
                // The non-generic LoadAsset returns Object, so an asset of a type other than
                // GameObject makes this cast throw.
                var o = (GameObject)ab.LoadAsset(name);
                if (o == null)
                {
                    UnityEngine.Debug.Log("## Uni Output Rowan ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return null;
                }

                // With bInit set, a new scene copy is returned; otherwise the caller gets the
                // loaded asset itself.
                if (bInit) obj = GameObject.Instantiate(o);
                else
                    obj = o;
            }

            return obj;

        }

        /// <summary>
        /// 从已经加载过的assetbundle获取
        /// </summary>
		public T LoadObjFromAB<T>(AssetBundle ab, string name) where T : UnityEngine.Object
        {
            // A null bundle returns null without logging; only a missing asset inside a valid
            // bundle is logged.
            T obj = null;
            if (ab != null)
            {
                obj = ab.LoadAsset<T>(name);
                if (obj == null)
                {
                    UnityEngine.Debug.Log("## Uni Output Rowan ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return obj;
                }
            }
            return obj;
        }

        // mode 1
        /// <summary>
        /// 根据assetbundle路径加载GameObject
        /// </summary>
        /// <param name="path">assetbundle路径</param>
        /// <param name="objName">GObject名字</param>
        /// <param name="bInit">是否实例化</param>
		public GameObject LoadGObjFromAB(string path, string objName, bool bInit = true)
        {
            GameObject obj = null;
            AssetBundle ab = null;

            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab = AssetCacheDic[path];
            }
            else
            {
                ab = AssetBundle.LoadFromFile(path);
                AssetCacheDic.Add(path, ab);
            }

            // Catches both a load that just failed and a null cached earlier for this path.
            if (ab == null)
            {
                UnityEngine.Debug.Log("## Uni Output Rowan ## cls:AssetBundleLoader func:LoadAssetBundle info: load assetbundle fail !! ");
                return null;
            }

            var o = (GameObject)ab.LoadAsset(objName);
            if (o == null)
            {
                UnityEngine.Debug.Log("## Uni Output Rowan ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                return null;
            }

            if (bInit)
            {
                obj = GameObject.Instantiate(o);
            }
            else
                obj = o;

            Resources.UnloadUnusedAssets();
            return obj;
        }

        /// <summary>
        /// 根据assetbundle路径加载ab
        /// </summary>
		public T LoadObjFromAB<T>(string path, string objName) where T : UnityEngine.Object
        {
            T obj = null;
            AssetBundle ab = null;
            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab = AssetCacheDic[path];
            }
            else
            {
                ab = AssetBundle.LoadFromFile(path);
                AssetCacheDic.Add(path, ab);
            }

            if (ab == null)
            {
                UnityEngine.Debug.Log("## Uni Output Rowan ## cls:AssetBundleLoader func:LoadAssetBundle info: load assetbundle fail !! ");
                return null;
            }

            obj = ab.LoadAsset<T>(objName);

            if (obj == null)
            {
                UnityEngine.Debug.Log("## Uni Output Rowan ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                return null;
            }
            Resources.UnloadUnusedAssets();
            return obj;
        }

        /// <summary>
        /// Replaces the cache with a new empty dictionary; bundles held by the previous one are not
        /// unloaded here.
        /// </summary>
        public static void Initilize()
        {
            AssetCacheDic = new Dictionary<string, AssetBundle>();
        }

        public void Destroy()
        {
            if (AssetCacheDic != null)
            {
                foreach (string key in AssetCacheDic.Keys)
                {
                    // Unload(true) also unloads every asset already loaded from the bundle, so
                    // objects still using those assets lose them.
                    if (AssetCacheDic[key] != null)
                        AssetCacheDic[key].Unload(true);
                }

                // Only the entries are removed, so the same dictionary remains usable for later
                // loads.
                AssetCacheDic.Clear();
            }
        }
    }
}
