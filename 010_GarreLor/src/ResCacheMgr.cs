/*
 * Keeps a path-keyed cache of loaded objects, each entry holding a strong and a weak reference
 * plus the real time it was last read. AddCacheDataInfo replaces any entry under the same path,
 * GetExitData refreshes the time and returns the object, and GetCacheDataInfo drops entries whose
 * weak target has gone. RelieveCache and RelieveAllCache clear the strong reference before
 * removing entries. DelCacheDataPeriodic, when called repeatedly, expires entries not read within
 * HoldTime seconds. All state lives in one dictionary reached through the lazily created Instance.
 */
using System;
using System.Collections.Generic;
using GarreLor;


namespace GarreLor
{

    /// <summary>
    /// One cache entry: while objStrongRef is set the object stays reachable, and objWeakRef lets
    /// lookups tell whether it still exists after the strong reference is dropped.
    /// </summary>
    public class CacheDataInfo
    {
        public WeakReference objWeakRef = null;
        public object objStrongRef = null;
        public float lastVisitTime = 0;
        public string strFullPath = null;
    }

    internal class ResCacheMgr
    {
        #region Singleton
        private static ResCacheMgr instance = null;

        /// <summary>
        /// Created lazily on first access; every caller then shares the same dictionary.
        /// </summary>
        public static ResCacheMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ResCacheMgr();
                }
                return instance;
            }
        }
        #endregion
        /// <summary>
        /// Seconds an entry may go unread before DelCacheDataPeriodic removes it; it is static and
        /// public, so changing it affects every later sweep.
        /// </summary>
        public static float HoldTime = 1800.0f;  //保留资源时间1800秒= 半小时
        private Dictionary<string, CacheDataInfo> listCacheData = new Dictionary<string, CacheDataInfo>();

        /// <summary>
        /// 添加到缓存
        /// </summary>
        /// <param name="path">全路径</param>
        /// <param name="data">缓存数据</param>
        public void AddCacheDataInfo(string path, object data)
        {

            if (string.IsNullOrEmpty(path) || data == null)
            {
                return;
            }
            // A duplicate path is replaced rather than rejected, so the newest object and a fresh
            // visit time win.
            if (listCacheData.ContainsKey(path))
            {
                listCacheData.Remove(path);
            }
            CacheDataInfo cacheDataInfo = new CacheDataInfo();
            cacheDataInfo.objWeakRef = new WeakReference(data);
            cacheDataInfo.objStrongRef = data;
            cacheDataInfo.strFullPath = path;
            // realtimeSinceStartup keeps counting when Time.timeScale is zero, so paused gameplay
            // still ages entries.
            cacheDataInfo.lastVisitTime = UnityEngine.Time.realtimeSinceStartup;
            listCacheData.Add(path, cacheDataInfo);
        }

        /// <summary>
        /// 获取缓存
        /// </summary>
        /// <param name="path">全路径</param>
        public object GetExitData(string path)
        {
            CacheDataInfo cdi = GetCacheDataInfo(path);
            if (null == cdi)
            {
                return null;
            }
            // Reading an entry counts as a visit and pushes its expiry forward by a full HoldTime.
            cdi.lastVisitTime = UnityEngine.Time.realtimeSinceStartup;
            // GetCacheDataInfo has just checked that the weak target is non-null, and the strong
            // reference normally keeps it alive.
            return cdi.objWeakRef.Target;
        }

        /// <summary>
        /// 获取cacheDataInfo 
        /// </summary>
        /// <param name="path">完整路径</param>
        public CacheDataInfo GetCacheDataInfo(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            CacheDataInfo cacheDataInfo;
            if (!listCacheData.TryGetValue(path, out cacheDataInfo))
            {
                return null;
            }
            // An entry whose object has been collected is purged on lookup, so callers see a miss
            // rather than a dead entry.
            if (cacheDataInfo.objWeakRef.Target == null)
            {
                listCacheData.Remove(path);
                return null;
            }
            return cacheDataInfo;
        }

        /// <summary>
        /// 根据path移除缓存
        /// </summary>
        /// <param name="path">全路径</param>
        public void RelieveCache(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            CacheDataInfo cacheDataInfo;
            if (!listCacheData.TryGetValue(path, out cacheDataInfo))
            {
                return;
            }
            // The strong reference is cleared before removal, so the object can be collected once
            // nothing else holds it.
            cacheDataInfo.objStrongRef = null;
            listCacheData.Remove(path);
        }

        /// <summary>
        /// 移除所有缓存
        /// </summary>
        public void RelieveAllCache()
        {
            if (null != listCacheData && listCacheData.Count > 0)
            {
                // Each entry's strong reference is dropped before Clear, the same as RelieveCache
                // does for one path.
                List<string> vecKeys = new List<string>(listCacheData.Keys);
                int nCount = vecKeys.Count;
                for (int i = 0; i < nCount; i++)
                {
                    listCacheData[vecKeys[i]].objStrongRef = null;
                }
                listCacheData.Clear();
            }
        }

        /// <summary>
        /// 周期删除缓存
        /// </summary>
        public void DelCacheDataPeriodic()
        {
            float curTime = UnityEngine.Time.realtimeSinceStartup;//当前引擎的时间
            if (null != listCacheData && listCacheData.Count > 0)
            {
                // Keys are copied first because entries are removed inside the loop, which a
                // dictionary does not allow during enumeration.
                List<string> vecKeys = new List<string>(listCacheData.Keys);
                int nCount = vecKeys.Count;
                for (int i = 0; i < nCount; i++)
                {
                    // This lookup also purges entries whose object is gone, so the indexing below
                    // only runs on live entries.
                    if (GetCacheDataInfo(vecKeys[i]) == null)
                        continue;
                    //半个小时为过期时间
                    if (listCacheData[vecKeys[i]].lastVisitTime + HoldTime <= curTime)
                    {
                        // Example: an entry last read at 100 s with HoldTime 1800 is dropped on
                        // the first sweep at or after 1900 s.
                        listCacheData[vecKeys[i]].objStrongRef = null;
                        listCacheData.Remove(vecKeys[i]);
                    }
                }
            }
        }
    }
}
