/*
 * Loads Unity AssetBundles from disk by file path and keeps each loaded bundle in one static
 * dictionary, so a later request for the same path reuses it instead of reading the file again.
 * Callers can fetch a bundle and then pull assets out of it, or pass a path and an asset name and
 * get the asset in one call. GameObject requests return either a new scene instance or the stored
 * asset itself. The shared cache is created the first time Instance is read, and Destroy unloads
 * the cached bundles and empties it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PriviZo.TransitionEffect
{
    public class AssetBundleLoader
    {
        /// <summary>
        /// Backing field for Instance; it is public, so code that sets it directly skips the cache
        /// creation done in the getter.
        /// </summary>
        public static AssetBundleLoader _instance;
        /// <summary>
        /// assetbundle Cache
        /// </summary>
        public static Dictionary<string, AssetBundle> AssetCacheDic;
        /// <summary>
        /// The cache is created before the instance, so by the time a caller holds the instance the
        /// load methods have a dictionary to add to.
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
        /// 加载 从AssetBundle中加载
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public AssetBundle LoadAssetBundle(string path)
        {
            AssetBundle ab_item = null;
            // A cache hit returns the same AssetBundle object loaded earlier, so all callers share
            // one bundle per key; the key is the exact path string, so two spellings of one file
            // make two entries.
            if(AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab_item = AssetCacheDic[path];
            }
            else
            {
                ab_item = AssetBundle.LoadFromFile(path);

                AssetCacheDic.Add(path,ab_item);
            }
            // Runs on every call, cache hits included, so each request also asks Unity to free
            // assets that nothing references any more.
            Resources.UnloadUnusedAssets();
            return ab_item;
        }

        /// <summary>
        /// 加载 从AssetBundle中加载
        /// </summary>
        /// <param name="ab"></param>
        /// <param name="name"></param>
        /// <param name="bInit"></param>
        /// <returns></returns>
        public GameObject LoadGObjFromAB(AssetBundle ab, string name,bool bInit = true)
        {
            // Stays null and is returned as is when no bundle is passed.
            GameObject obj_bundle = null;
            if(ab != null)
            {
                // The explicit cast throws InvalidCastException if an asset with this name exists
                // but is not a GameObject; a missing name gives null and the early return below.
                GameObject obj = (GameObject)ab.LoadAsset(name);
                if (obj == null)
                {
                    Debug.Log("## Uni Output Kiran ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return null;
                }
                // With bInit the caller gets a new instance placed in the scene; without it, the
                // asset object the bundle holds, with no copy made.
                if (bInit)
                {
                    obj_bundle = GameObject.Instantiate(obj) as GameObject;
                }
                else
                {
                    obj_bundle = obj;
                }
            }
            return obj_bundle;
        }

        /// <summary>
        /// 加载 从AssetBundle中加载
        /// </summary>
        /// <param name="ab"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public T LoadObjFromAB<T>(AssetBundle ab, string name) where T : Object
        {
            // Returns null both when the bundle is null and when no asset of type T has this name;
            // unlike the path overload it does not call Resources.UnloadUnusedAssets.
            T t = default(T);
            if (ab != null)
            {
                t = ab.LoadAsset<T>(name);
                if (t == null)
                {
                    Debug.Log("## Uni Output Kiran ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return t;
                } 
            }

            return t;
        }

        /// <summary>
        /// 加载 从AssetBundle中加载
        /// </summary>
        /// <param name="path"></param>
        /// <param name="objName"></param>
        /// <param name="bInit"></param>
        /// <returns></returns>
        public GameObject LoadGObjFromAB(string path, string objName, bool bInit = true)
        {
            // Same cache lookup as LoadAssetBundle, followed by the same load as the bundle
            // overload, with a null check after each step.
            GameObject obj_bundle = null;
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
                Debug.Log("## Uni Output Kiran ## cls:AssetBundleLoader func:LoadAssetBundle info: load assetbundle fail !! ");
                return null;
            }

            GameObject obj = (GameObject)ab.LoadAsset(objName);
            if (obj == null)
            {
                Debug.Log("## Uni Output Kiran ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                return null;
            }

            if(bInit)
            {
                obj_bundle = GameObject.Instantiate(obj) as GameObject;
            }
            else
            {
                obj_bundle = obj;
            }


            // Reached only on success; both failure returns above skip it.
            Resources.UnloadUnusedAssets();

            return obj_bundle;
        }

        /// <summary>
        /// 加载 从AssetBundle中加载
        /// </summary>
        /// <param name="path"></param>
        /// <param name="objName"></param>
        /// <returns></returns>
        public T LoadObjFromAB<T>(string path, string objName) where T : Object
        {
            AssetBundle ab = null;
            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab = AssetCacheDic[path];
            }
            else
            {
                // A bundle loaded here is added to the cache, so it is unloaded by Destroy.
                ab = AssetBundle.LoadFromFile(path);

                AssetCacheDic.Add(path, ab);
            }
            if (ab == null)
            {
                Debug.Log("## Uni Output Kiran ## cls:AssetBundleLoader func:LoadAssetBundle info: load assetbundle fail !! ");
                return default(T);
            }
            T tObj = ab.LoadAsset<T>(objName);
            if (tObj == null)
            {
                Debug.Log("## Uni Output Kiran ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                return default(T);
            }

            Resources.UnloadUnusedAssets();
            return tObj;
        }

        /// <summary>
        /// 初始化内部的自定义AssetBundle缓存池
        /// </summary>
        public static void Initilize()
        {
            // Calling this again replaces the dictionary with an empty one; bundles held by the
            // old one are not unloaded here.
            AssetCacheDic = new Dictionary<string, AssetBundle>();
        }
        
        /// <summary>
        /// 反初始化loader
        /// </summary>
        public void Destroy()
        {
            if(AssetCacheDic != null)
            {
                // Unload(true) also unloads the assets that were loaded from each bundle, not only
                // the bundle data.
                foreach (string resName in AssetCacheDic.Keys)
                {
                    if (AssetCacheDic[resName] != null)
                    {
                        AssetCacheDic[resName].Unload(true);
                    }
                }
                // Cleared after the loop because changing a dictionary while enumerating its keys
                // throws.
                AssetCacheDic.Clear();
            }
        }
    }
}
