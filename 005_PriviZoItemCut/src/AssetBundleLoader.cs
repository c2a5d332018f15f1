/*
 * Loads Unity asset bundles from file paths and keeps each one in a static cache keyed by the
 * exact path string, so a later request for the same path reuses the loaded bundle instead of
 * reading the file again. The Instance getter must run before any load, because that getter is
 * what creates the cache dictionary. Prefabs and other assets are then pulled out of a bundle by
 * name and can be cloned into the scene. Destroy unloads every cached bundle and empties the
 * cache.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PriviZo.ItemCut{
	public class AssetBundleLoader
	{
		public static AssetBundleLoader _instance;
		/// <summary>
		/// Shared by every caller; entries leave it only through Destroy, which unloads and clears
		/// them all.
		/// </summary>
		public static Dictionary<string ,AssetBundle> AssetCacheDic;

	    public static AssetBundleLoader Instance{
			get{
				if (_instance == null)
				{
					// The cache is created before the instance because the load methods call Add
					// on it directly when the path is not cached yet.
					Initilize();
					_instance = new AssetBundleLoader();
				}
				return _instance;
			}
		}

        //加载ab包
        public AssetBundle LoadAssetBundle(string path)
        {
            AssetBundle abLoad = null;
            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                abLoad = AssetCacheDic[path];
            }
            else
            {
                abLoad = AssetBundle.LoadFromFile(path);
                AssetCacheDic.Add(path, abLoad);
            }
            // Runs on cache hits as well as misses, so every call also asks Unity to free assets
            // that are no longer referenced.
            Resources.UnloadUnusedAssets();
            return abLoad;
        }

        //创建一个GamerObj  ab包中读一个
        public GameObject LoadGObjFromAB(AssetBundle ab ,string name ,bool bInit = true){
            GameObject obj = null;
            if (ab != null) {
                GameObject objTemp = ab.LoadAsset(name) as GameObject;
                if(objTemp == null){
                    Debug.Log("## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return null;
                }
                // With bInit true the caller gets a new scene clone; with false it gets the prefab
                // asset held by the bundle rather than a copy.
                if (bInit)
                {
                    obj = GameObject.Instantiate(objTemp) as GameObject;

                }
                else {
                    obj = objTemp;
                }
            }
            return obj;
        }

        //创建一个GamerObj ab包中读一个
        public T LoadObjFromAB<T>(AssetBundle ab, string name) where T : Object
        {
            // default(T) is null here because T is constrained to Unity Object, a reference type.
            T obj = default(T);
            if (ab != null) {
                obj = ab.LoadAsset<T>(name) as T;
                if (obj == null)
                {
                    Debug.Log("## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return obj;
                }
            }
            return obj;
        }

        //创建一个AssetLoader 从ab包中 获得一个prefab 然后产生一个 GameObject
        public GameObject LoadGObjFromAB(string path, string objName, bool bInit = true)
        {
            GameObject obj = null;
            AssetBundle ab = null;
            //若 此Bundle 已经超出 的不需要再 去缓存 然后再读一次
            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab = AssetCacheDic[path];
            }
            else
            {
                ab = AssetBundle.LoadFromFile(path);
                AssetCacheDic.Add(path, ab);
            }

            // Reached both when a fresh load from file failed and when the cache already held a
            // null entry for this path.
            if (ab == null)
            {
                Debug.Log("## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load assetbundle fail !! ");
                return null;
            }
            GameObject objTemp = ab.LoadAsset(objName) as GameObject;
            if (objTemp == null)
            {
                Debug.Log("## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                return null;
            }
            if (bInit)
            {
                obj = GameObject.Instantiate(objTemp) as GameObject;

            }
            else
            {
                obj = objTemp;
            }
            // Only reached on success; both failure paths return before unused assets are freed.
            Resources.UnloadUnusedAssets();
            return obj;
        }

        //创建一个AssetLoader 从ab包中 获得一个prefab 然后射击一个 GameObject
        public T LoadObjFromAB<T>(string path, string objName) where T : Object
        {
            T obj;
            AssetBundle ab = null;
            //若 此Bundle 已经超出 的不需要再 去缓存 然后再读一次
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
                Debug.Log("## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load assetbundle fail !! ");
                return default(T);
            }
            obj = ab.LoadAsset<T>(objName) as T;
            if (obj == null)
            {
                Debug.Log("## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                return default(T);
            }
            Resources.UnloadUnusedAssets();
            return obj;
        }

        /// <summary>
        /// Each call starts a fresh, empty cache; Destroy only reaches bundles held in the current
        /// one.
        /// </summary>
        public static void Initilize(){

			AssetCacheDic = new Dictionary<string ,AssetBundle>();
		}

		public void Destroy(){
			if(AssetCacheDic != null){
				foreach(string key in AssetCacheDic.Keys){
					// Unload(true) also unloads the assets already loaded from the bundle, so
					// prefabs, shaders or materials obtained through this loader stop being
					// usable.
					if(AssetCacheDic[key] != null)
						AssetCacheDic[key].Unload(true);
				}
				// The singleton itself is kept, so later loads fill the same dictionary again.
				AssetCacheDic.Clear();
			}
		}
	}
}
