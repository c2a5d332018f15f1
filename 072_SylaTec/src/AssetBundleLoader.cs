/*
 * Loads Unity asset bundles from file and hands out prefabs, instances and typed assets from them,
 * while keeping every loaded bundle in a pending-unload list. LoadAssetBundle first looks for the
 * path in that list and reuses the bundle it finds there, so a path is opened from disk only when
 * nothing for it is pending. Each bundle it returns is queued for unloading again.
 * GetUndealUnloadDatas lets a caller claim queued entries, and UnloadAssetBundle(UnloadAbData)
 * then unloads one and drops it from the list. Only creation of the singleton is locked; the list
 * itself has no locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ND3DPPTCommon;

namespace SylaTec
{
    /// <summary>
    /// One pending unload: the bundle and its path, the frame delay requested for it, a frame
    /// counter that LoadAssetBundle resets to 0 when the bundle is reused, and a flag set once
    /// GetUndealUnloadDatas has handed the entry out.
    /// </summary>
    public class UnloadAbData
    {
        public bool unloadDealing = false;
        public string path;//ab包路径
        public AssetBundle ab = null;//ab包
        public int waitFrame;//延时帧数
        public int curFrame = 0;//当前帧数
    }

    /// <summary>
    /// ab包加载类
    /// </summary>
    public class AssetBundleLoader
    {
        private static AssetBundleLoader _instance = null;
        /// <summary>
        /// Lazily created with double-checked locking on locker; the private constructor keeps this
        /// the only instance.
        /// </summary>
        public static AssetBundleLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new AssetBundleLoader();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// 加载的缓存,不会每次都重新加载
        /// </summary>
        private readonly List<UnloadAbData> _unloadList = new List<UnloadAbData>();

        /// <summary>
        /// 构造函数
        /// </summary>
        private AssetBundleLoader()
        {
        }

        /// <summary>
        /// Returns the entries not yet handed out and marks each one as dealing, so a second call
        /// does not return them again. It returns null when the list is empty, but an empty list
        /// when every entry is already marked.
        /// </summary>
        public List<UnloadAbData> GetUndealUnloadDatas()
        {
            List<UnloadAbData> datas = null;
            if (_unloadList.Count > 0)
            {
                datas = new List<UnloadAbData>();
                foreach (var d in _unloadList)
                {
                    if (!d.unloadDealing)
                    {
                        d.unloadDealing = true;
                        datas.Add(d);
                    }
                }
            }
            return datas;
        }

        /// <summary>
        /// Removes the entry and unloads its bundle with false, so objects already loaded from it
        /// stay alive; UnloadUnusedAssets then frees assets that nothing references any more. Null
        /// data or an entry without a bundle is ignored.
        /// </summary>
        public void UnloadAssetBundle(UnloadAbData data)
        {
            if (data?.ab == null) return;
            _unloadList.Remove(data);
            data.ab.Unload(false);
            Resources.UnloadUnusedAssets();
        }
        
        /// <summary>
        /// Queues a bundle for later unloading with a default delay of 5 frames. A path that is
        /// already queued is left as it is, keeping the first entry's bundle and delay; a null ab
        /// is ignored.
        /// </summary>
        public void UnloadAssetBundle(string path, AssetBundle ab, int frameCount = 5)
        {
            if (ab == null) return;
            if (!_unloadList.Any(data => path.Equals(data.path)))
            {
                _unloadList.Add(new UnloadAbData
                {
                    path = path,
                    ab = ab,
                    waitFrame = frameCount
                });
            }
        }

        /// <summary>
        /// 加载ab资源为AssetBundle类型
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public AssetBundle LoadAssetBundle(string path)
        {
            // A pending entry for the same path means the bundle is still loaded, so it is reused
            // and its frame counter restarted instead of loading the file a second time.
            var data = _unloadList.Find(item => path.Equals(item.path));
            AssetBundle ab;
            if (data != null)
            {
                ab = data.ab;
                data.curFrame = 0;
            }
            else
            {
                ab = AssetBundle.LoadFromFile(path);
            }
            
            if (ab != null)
            {
                // Queues the bundle; for a reused one this does nothing, because its path is
                // already listed.
                UnloadAssetBundle(path, ab);
            }

            return ab;
        }

        /// <summary>
        /// 从AssetBundle中加载出GameObject类型的资源
        /// </summary>
        /// <param name="ab"></param>
        /// <param name="name"></param>
        /// <param name="bInit"></param>
        /// <returns></returns>
        public GameObject LoadGObjFromAB(AssetBundle ab, string name, bool bInit = true)
        {
            GameObject go = null;
            if (ab != null)
            {
                // The direct cast throws InvalidCastException if the named asset exists but is not
                // a GameObject.
                GameObject preFab = (GameObject)ab.LoadAsset(name);
                if(preFab == null)
                {
                   return null;
                }
                // With bInit the prefab is cloned into the scene; otherwise the prefab asset
                // itself is returned, and changes made to it change the asset.
                if (bInit)
                {
                    go = GameObject.Instantiate(preFab) as GameObject;
                }
                else
                {
                    go = preFab;
                }
            }
            return go;
        }

        public T LoadObjFromAB<T>(AssetBundle ab, string name) where T : UnityEngine.Object
        {
            T res = null;
            if (ab != null)
            {
                res = ab.LoadAsset<T>(name);
                if (res == null)
                {
                    return res;
                }
            }
            return res;
        }

        /// <summary>
        /// 从AssetBundle中加载出GameObject类型的资源
        /// </summary>
        /// <param name="path"></param>
        /// <param name="objName"></param>
        /// <param name="bInit"></param>
        /// <returns></returns>
        public UnityEngine.GameObject LoadGObjFromAB(string path, string objName, bool bInit = true)
        {
            UnityEngine.GameObject go = null;
            // Goes through LoadAssetBundle, so the bundle is reused if pending and is queued for
            // unloading even when the object is not found.
            AssetBundle ab = this.LoadAssetBundle(path);
            if (ab == null)
            {
                return null;
            }
            GameObject preFab = null;
            // A null or empty objName yields null without loading anything from the bundle.
            if (!string.IsNullOrEmpty(objName))
            {
                preFab = (GameObject)ab.LoadAsset(objName);
            }

            if (preFab == null)
            {
                return null;
            }
            if (bInit)
            {
                go = GameObject.Instantiate(preFab) as GameObject;
            }
            else
            {
                go = preFab;
            }
           
            return go;
        }

        private static object locker = new object();
    }
}
