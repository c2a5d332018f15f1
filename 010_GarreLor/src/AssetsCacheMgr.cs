/*
 * Keeps one shared map from a path string to a LoadObject that holds loaded data and its load
 * status. Callers write through SaveAssetCache and read through GetAssetCache, GetLoadStatus or
 * IsInAssetsCache. A null or empty path is never stored and always reads as absent. The single
 * instance is created on first access to Instance.
 */
using System.Collections.Generic;

namespace GarreLor
{
    /// <summary>
    /// 资源缓存管理器
    /// </summary>
    class AssetsCacheMgr
    {
        #region 单例

        private static AssetsCacheMgr instance;
        public static AssetsCacheMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AssetsCacheMgr();
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// 缓存
        /// </summary>
        private Dictionary<string,LoadObject> m_DicAssetCaches = new Dictionary<string, LoadObject>();

        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public LoadObject GetAssetCache(string path)
        {
            // Null is the result for a miss, whether the path is unknown or is null or empty,
            // because IsInAssetsCache rejects null and empty paths first.
            LoadObject loadObj = null;

            if (IsInAssetsCache(path))
            {
                loadObj = m_DicAssetCaches[path];
            }
            return loadObj;
        }

        /// <summary>
        /// 获取加载状态
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public LoadStatus GetLoadStatus(string path)
        {
            var loadObj = Instance.GetAssetCache(path);
            // A path with no entry reports Waiting, so callers cannot tell a path that was never
            // saved from an entry saved with Waiting.
            if (loadObj == null)
            {
                return LoadStatus.Waiting;
            }
            return loadObj.LoadStatus;

        }

        /// <summary>
        /// 移除资源缓存
        /// </summary>
        /// <param name="path"></param>
        public void RemoveAssetCache(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (m_DicAssetCaches.ContainsKey(path))
            {
                m_DicAssetCaches.Remove(path);
            }
        }

        /// <summary>
        /// 清空资源缓存
        /// </summary>
        public void RemoveAllCache()
        {
            m_DicAssetCaches.Clear();
        }

        /// <summary>
        /// 是否在资源缓存中
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IsInAssetsCache(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            return m_DicAssetCaches.ContainsKey(path);
 
        }

        public void SaveAssetCache(string path,object data,LoadStatus status)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            LoadObject loadObj = null;
            if (m_DicAssetCaches.ContainsKey(path))
            {
                loadObj = m_DicAssetCaches[path];
            }
            if (loadObj == null)
            {
                loadObj = new LoadObject();
            }
            // Finished does not change once set: later saves still replace the data but keep the
            // status. Example: save with Finished, then save with Loading and new data; the status
            // stays Finished and LoadObj holds the new data.
            if (loadObj.LoadStatus != LoadStatus.Finished)
            {
                loadObj.LoadStatus = status;
            }
            loadObj.LoadObj = data;
            // Indexer assignment adds a new entry or rewrites the existing one, so the same
            // LoadObject object is kept for a path across saves.
            m_DicAssetCaches[path] = loadObj;
        }
    }

    enum LoadStatus
    {
        Waiting,        //未加载
        Loading,        //加载中
        NetError,       //网络错误
        Finished,       //加载完成
        LoadError       //加载错误
    }


    class LoadObject
    {
       public object LoadObj;
       public LoadStatus LoadStatus;
    }
}
