/*
 * Caches UI prefabs loaded through Unity's Resources under a package name, and can also pull a
 * single asset out of an AssetBundle file under StreamingAssets. A package name is registered with
 * a path in _dictPrefabsPath; its first load goes through Resources.Load, and the result is kept
 * in _dictPrefabs for later lookups. Init empties both dictionaries, so registrations and cached
 * assets last only until the next Init, which FrameworkUIManager runs from InitCanvas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Object = UnityEngine.Object;

namespace RenleNix.UISystem
{
    /// <summary>
    ///     Resouce管理器
    /// </summary>
    public sealed class FrameworkUIResourceManager
    {
        /// <summary>
        /// Maps a package name to its loaded asset; a null result from Resources.Load is stored too
        /// and then returned on later calls without another load, until Init clears it.
        /// </summary>
        private Dictionary<string, UnityEngine.Object> _dictPrefabs = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Maps a package name to its Resources path; the first registration for a name wins.
        /// </summary>
        private Dictionary<string, string> _dictPrefabsPath = new Dictionary<string, string>(); 

        private char[] SPLIT_CHAR = new char[] { '/', '\\' };

        public static FrameworkUIResourceManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Takes the asset name from the file name without directory or last extension, e.g.
        /// "ui/dlg/LoadingDlg.bundle" gives "LoadingDlg", then opens the bundle from
        /// StreamingAssets and loads that one asset. Nothing is cached, so each call reads the file
        /// again.
        /// </summary>
        public Object GetBundleAsset(string assetBundlePath)
        {
            string assetBundleName = assetBundlePath;
            int posIdx = assetBundlePath.LastIndexOfAny(SPLIT_CHAR);
            if (posIdx >= 0)
            {
                assetBundleName = assetBundlePath.Substring(posIdx + 1);
            }

            posIdx = assetBundleName.LastIndexOf('.');
            if (posIdx >= 0)
            {
                assetBundleName = assetBundleName.Substring(0, posIdx);
            }

            string fullpath = Application.streamingAssetsPath + "/" + assetBundlePath;
            // A missing file is logged and returns null; a bundle that fails to open returns null
            // without a log.
            if (!File.Exists(fullpath))
            {
                Debug.LogErrorFormat("FrameworkUIResourceManager.GetBundleAsset error: file not found:{0}", fullpath);
                return null;
            }

            AssetBundle bundle = AssetBundle.LoadFromFile(fullpath);
            if (!bundle)
            {
                return null;
            }

            Object o = bundle.LoadAsset(assetBundleName);
            // Unload(false) releases the bundle but keeps the loaded asset alive, which also lets
            // the next call open the same bundle again.
            bundle.Unload(false);
            return o;
        }

        /// <summary>
        ///     获取对应模块的指定Prefab
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public Object GetPrefabAsset(string packageName, string path)
        {
            // Lookup order: cached asset, then registered path, then registering the given path
            // and loading it; when the name is already registered, the path argument is ignored.
            Object result = null;
            if (!_dictPrefabs.ContainsKey(packageName) ||
                !_dictPrefabs.TryGetValue(packageName, out result))
            {
                string strPath = null;
                if (_dictPrefabsPath.ContainsKey(packageName) && _dictPrefabsPath.TryGetValue(packageName, out strPath))
                {
                    result = UnityEngine.Resources.Load(strPath);
                    _dictPrefabs.Add(packageName, result);
                }
                //没有注册过的模块
                else if (AddPrefabPath(packageName, path))
                {
                    result = UnityEngine.Resources.Load(path);
                    _dictPrefabs.Add(packageName, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup without registering anything, so an unknown package name is logged and
        /// yields null; Instantiate(string) therefore only works for names registered beforehand.
        /// </summary>
        private Object GetPrefabAsset(string packageName)
        {
            Object result = null;
            if (_dictPrefabs.ContainsKey(packageName) &&
                _dictPrefabs.TryGetValue(packageName, out result))
            {
                return result;
            }
            string strPath = null;
            if (_dictPrefabsPath.ContainsKey(packageName) && _dictPrefabsPath.TryGetValue(packageName, out strPath))
            {
                result = UnityEngine.Resources.Load(strPath);
                _dictPrefabs.Add(packageName, result);
                return result;
            }
            //没有注册过的模块
            Debug.Log(packageName + ":ssgetasset=null");
            
            return null;
        }

        /// <summary>
        /// Clears registrations as well as cached assets; loaded objects are only dropped from the
        /// dictionary, not unloaded here.
        /// </summary>
        public void Init()
        {
            //清理内存
            if (_dictPrefabsPath != null)
            {
                _dictPrefabsPath.Clear();
            }

            if (_dictPrefabs != null)
            {
                _dictPrefabs.Clear();
            }
        }

        /// <summary>
        ///     判断Resource管理器中是否已经有一个模块
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns></returns>
        public bool IsContainKey(string packageName)
        {
            return _dictPrefabsPath.ContainsKey(packageName);
        }

        /// <summary>
        ///     添加对应的 Prefab路径，以备自动加载
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="strPath"></param>
        /// <returns>添加成功返回true，已经存在返回false</returns>
        public bool AddPrefabPath(string packageName, string strPath)
        {
            // A duplicate name returns false and keeps the earlier path, even if the new path
            // differs.
            bool bret = false;
            if (!_dictPrefabsPath.ContainsKey(packageName))
            {
                _dictPrefabsPath.Add(packageName, strPath);
                bret = true;
            }

            return bret;
        }

        /// <summary>
        ///     实例化一个对应模块的预制件
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns></returns>
        public GameObject Instantiate(string packageName)
        {
            GameObject result = null;
            Object resObj = GetPrefabAsset(packageName);
            if (null == resObj)
            {
                return null;
            }

            // The clone is created in the active scene with no parent; an asset that is not a
            // GameObject gives null.
            result = UnityEngine.Object.Instantiate(resObj) as GameObject;
            if (null == result)
            {
                return null;
            }

            return result;
        }

        public void Destroy(GameObject go)
        {
            // Object.Destroy is deferred to the end of the current frame.
            UnityEngine.Object.Destroy(go);
        }

        /// <summary>
        ///     实例化一个传入的预制件
        /// </summary>
        public GameObject Instantiate(Object pPerfabs)
        {
            GameObject result = null;
            result = UnityEngine.Object.Instantiate(pPerfabs) as GameObject;
            if (null == result)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Created when the class is first used; Instance always returns this object.
        /// </summary>
        private static readonly FrameworkUIResourceManager _instance = new FrameworkUIResourceManager();
    }
}
