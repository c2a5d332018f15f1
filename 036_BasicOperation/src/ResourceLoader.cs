/*
 * Loads one AssetBundle from a file path and indexes every asset in it under a key made of the
 * runtime type name, an underscore and the asset name. Typed lookups are then served from that
 * index. Initialize does the whole load synchronously and fires onLoadResourceComplete whether it
 * succeeds or fails. It then schedules the bundle to be unloaded a second later through
 * IEnumeratorHelper. Unloading with false releases the bundle but keeps the loaded assets usable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace BasicOperation
{
    public class ResourceLoader
    {
        // 引用类
        private static ResourceLoader _instance;
        public static ResourceLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ResourceLoader();
                        }
                    }
                }

                return _instance;
            }
        }

        private string resPath;
        private bool hasLoadComplete = false;
        public bool HasLoadComplete
        {
            get
            {
                return hasLoadComplete;
            }
        }

        // 存放类型化资源的字典结构
        private Dictionary<string, Object> assetDic = new Dictionary<string, Object>();

        // 加载资源最终完成的回调函数
        public UnityAction onLoadResourceComplete;

        // 构造
        private ResourceLoader()
        {

        }

        // 预加载资源
        public void Initialize(string resPath)
        {
            this.resPath = resPath;
            AssetBundle ab = AssetBundle.LoadFromFile(resPath);
            if (ab == null)
            {
                OnloadError("加载AssetBundle失败." + resPath);
                return;
            }

            // The index is filled before the unload routine is scheduled. A failed load returns
            // before this point, leaving any earlier index in place.
            OnLoadAllAssetSuccess(ab.LoadAllAssets());
            IEnumeratorHelper.StartRoutine(WaitRelease(ab));
        }
        IEnumerator WaitRelease(AssetBundle assetBundle)
        {
            yield return new WaitForSeconds(1.0f);
            if (assetBundle != null)
            {
                // If the helper host is destroyed within that second, this line never runs.
                assetBundle.Unload(false);
            }
        }
        private void OnLoadAllAssetSuccess(Object[] assets)
        {
            LogHelper.Log("加载AB包成功");
            if (assets != null)
            {
                assetDic.Clear();
                for (int i = 0; i < assets.Length; ++i)
                {
                    string typeName = assets[i].GetType().Name;

                    string path = GetTypedAssetName(typeName, assets[i].name);
                        
                    // On duplicate keys the first asset wins, and the rest are only logged.
                    if (!assetDic.ContainsKey(path))
                    {
                        assetDic.Add(path, assets[i]);
                    }
                    else
                    {
                        LogHelper.Log("错误，资源包中存在同名资源,name:" + path, LogHelper.LogType.Error);
                    }
                }

                LogHelper.Log("成功加载资源 " + assetDic.Count + " 个,路径:" + resPath);
            }
            else
            {
                LogHelper.Log("资源加载错误");
            }

            // The callback runs before hasLoadComplete is set, so on success it reads
            // HasLoadComplete as false. OnloadError sets the flag first.
            if (onLoadResourceComplete != null)
            {
                onLoadResourceComplete();
            }
            hasLoadComplete = true;
        }

        private void OnloadError(string error)
        {
            hasLoadComplete = true;
            LogHelper.Log(error, LogHelper.LogType.Error);
            if (onLoadResourceComplete != null)
            {
                onLoadResourceComplete();
            }
        }

        // 获取类型化资源
        public T GetAsset<T>(string assetName) where T : Object
        {
            Object requestObject = null;
            System.Type asssetType = typeof(T);
            string sTypeName = asssetType.Name;

            // T must be the asset's exact runtime type. GetAsset<Texture2D>("dash") looks up
            // "Texture2D_dash", while GetAsset<Object>("dash") looks up "Object_dash" and misses.
            string path = GetTypedAssetName(sTypeName, assetName);
            if (assetDic.ContainsKey(path))
            {
                assetDic.TryGetValue(path, out requestObject);
            }
            else
            {
                LogHelper.Log("不存在该资源:" + path, LogHelper.LogType.Error);
            }

            // A missing key leaves requestObject null, so the caller gets null after the error is
            // logged.
            return (T)requestObject;
        }

        private static object locker = new object();

        private string GetTypedAssetName(string typeName, string assetName)
        {
            string name = typeName + "_" + assetName;
            return name;
        }
    }
}
