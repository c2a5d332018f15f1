/*
 * Caches AssetBundles by file path with a per-path reference count, and loads single assets from
 * them by name. LoadAseets goes through LoadAB to load a bundle or reuse the cached one. It then
 * loads the asset named by the last '/' segment of the given path and calls UnLoadAssets to lower
 * a count. Release unloads every cached bundle and clears the singleton, so the next Instance
 * access builds a fresh object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvvoTix.MicroBlog
{
    class LoadAssetsByAssetBundle
    {
        private static LoadAssetsByAssetBundle _instance;
        public static LoadAssetsByAssetBundle Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LoadAssetsByAssetBundle();
                }
                return _instance;
            }
        }

        public LoadAssetsByAssetBundle()
        {
            Init();
        }


        /// <summary>
        /// The bundle cache is keyed by the exact path passed to LoadAB; the second dictionary
        /// counts LoadAB calls per key.
        /// </summary>
        Dictionary<string, AssetBundle> _dicAssetBundle = new Dictionary<string, AssetBundle>();
        Dictionary<string, int> _dicDependencies = new Dictionary<string, int>();


        private void Init()
        {
            Addlistener();
        }

        void Addlistener()
        {
        }

        void RemoveListener()
        {
        }

        void OnApplicationQuit()
        {
            RemoveListener();
            Release();
        }

        /// <summary>
        /// Unload(true) also destroys objects already loaded from each bundle. The dictionaries are
        /// not cleared, only the static reference is.
        /// </summary>
        public void Release()
        {
            if (_instance == null)
            {
                return;
            }

            if (_instance != null)
            {
                if (_dicAssetBundle != null)
                {
                    foreach (AssetBundle item in _dicAssetBundle.Values)
                    {
                        if (item != null)
                        {
                            item.Unload(true);
                        }
                    }
                }
                _instance = null;
            }
        }

        /// <summary>
        /// Each call adds one to the path's count. The first call reads the file, and a null result
        /// from LoadFromFile is cached, so later calls return null as well.
        /// </summary>
        public AssetBundle LoadAB(string abPath)
        {
            if (_dicAssetBundle.ContainsKey(abPath))
            {
                _dicDependencies[abPath]++;
                return _dicAssetBundle[abPath];
            }
            else
            {
                _dicDependencies[abPath] = 1;
                _dicAssetBundle[abPath] = AssetBundle.LoadFromFile(abPath);

                return _dicAssetBundle[abPath];
            }
        }

        /// <summary>
        /// Example: "ui/panels/Dlg" gives "Dlg", "Dlg" stays "Dlg", and "ui/" gives an empty
        /// string.
        /// </summary>
        public string CutOutRealName(string str)
        {
            if (!str.Contains("/"))
            {
                return str;
            }

            return str.Substring(str.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// abName is the bundle file path; only the last segment of _path is used as the asset name
        /// inside the bundle.
        /// </summary>
        public T LoadAseets<T>(string abName, string _path) where T : UnityEngine.Object
        {
            string _abName = CutOutRealName(_path);

            string path = abName;

            LoadAB(path);
            if (_dicAssetBundle.ContainsKey(path) && _dicAssetBundle[path] != null)
            {
                T t = _dicAssetBundle[path].LoadAsset<T>(_abName);

                // 加载单个资源后释放ab包
                UnLoadAssets(abName);

                return t;
            }
            else
            {
                Debug.LogError("ab包或里面资源不存在" + abName);
                return null;
            }
        }

        /// <summary>
        /// Looks up abName with ".assetbundle" appended. When the count reaches zero, it unloads
        /// with false, so assets already loaded stay usable, and removes both entries.
        /// </summary>
        private void UnLoadAssets(string abName)
        {
            abName = abName + ".assetbundle";
            if (_dicDependencies.ContainsKey(abName))
            {
                _dicDependencies[abName]--;
                if (_dicDependencies[abName] == 0)
                {
                    if (_dicAssetBundle.ContainsKey(abName))
                    {
                        AssetBundle asst = _dicAssetBundle[abName];
                        _dicAssetBundle.Remove(abName);
                        asst.Unload(false);
                        _dicDependencies.Remove(abName);
                    }
                }
            }
        }
    }
}
