/*
 * Keeps an in-memory cache of recently used entries and recent search strings, loaded from and
 * saved to the file named by _cachePath through the resolved ForegroundFileManager. Init must run
 * before any other member, because it resolves the file manager and fills _foregroundCacheData,
 * which every property and method dereferences. The Add and Clear methods change the lists only in
 * memory, and nothing reaches the file until SaveForegroundCache is called. The one exception is
 * when Init finds no cache and creates a fresh one, which it writes out at once.
 */
using System;
using System.Collections.Generic;
using Autofac;
using ForegroundComponent;

namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    public class ForegroundCacheManager
    {
        private readonly string _cachePath = "ForegroundCache.json";
        private ForegroundCacheData _foregroundCacheData;
        /// <summary>
        /// Cap on RecentlyUsed. Newest entries sit at the front, so trimming cuts from index 30
        /// onward.
        /// </summary>
        private const int _recentlyUsedCount = 30;
        /// <summary>
        /// Cap on RecentlySearch. The oldest string is dropped from the front once a sixth one is
        /// added.
        /// </summary>
        private const int _recentlySearchCount = 5;
        public List<string> RecentlySearch { get { return _foregroundCacheData.recentlySearch; } }
        public List<RecentlyUsedData> RecentlyUsed { get { return _foregroundCacheData.recentlyUsed; } }
        private ForegroundFileManager _foregroundFileManager;

        public void Init()
        {
            _foregroundFileManager = Autofac.DependencyInjection.Container.Resolve<ForegroundFileManager>();
            
            string path = ForegroundManager.GetForegroundPath(_cachePath);
            LoadForegroundCache();
            // A null result from loading is treated as no usable cache, so an empty one is created
            // and saved immediately.
            if (_foregroundCacheData == null)
            {
                CreateForegroundCache();
            }
        }

        /// <summary>
        /// Pairs each cached recent entry with its decoration by id, walking the cache list in
        /// order. Ids missing from dataList are skipped, so the result can be shorter than
        /// RecentlyUsed, and an empty dataList gives an empty dictionary.
        /// </summary>
        public Dictionary<RecentlyUsedData, ForegroundDecoration> GetRecentlyUsed(Dictionary<string, ForegroundDecoration> dataList)
        {
            var recentlyUsed = new Dictionary<RecentlyUsedData, ForegroundDecoration>();
            for (int i = 0; i < _foregroundCacheData.recentlyUsed.Count; i++)
            {
                var id = _foregroundCacheData.recentlyUsed[i].id;
                if (dataList.ContainsKey(id))
                {
                    recentlyUsed.Add(_foregroundCacheData.recentlyUsed[i], dataList[id]);
                }
            }
            return recentlyUsed;
        }

        /// <summary>
        /// 添加常用
        /// </summary>
        /// <param name="id"></param>
        public void AddRecentlyUsed(string id)
        {
            // The timestamp is stored as DateTime.Now.ToString(), so its text format follows the
            // current culture.
            RecentlyUsedData recentlyUsedData = new RecentlyUsedData();
            recentlyUsedData.id = id;
            recentlyUsedData.lastUsedTime = DateTime.Now.ToString();
            // Removes stored entries with the same id, so the id moves to the front instead of
            // appearing twice.
            for (int i = 0; i < RecentlyUsed.Count; i++)
            {
                var useredData = RecentlyUsed[i];
                if (useredData.id == id)
                {
                    RecentlyUsed.RemoveAt(i);
                }
            }
            RecentlyUsed.Insert(0, recentlyUsedData);
            // Example: 30 entries plus a new id gives 31, and RemoveRange(30, 1) drops the oldest
            // entry at the end.
            if (RecentlyUsed.Count > _recentlyUsedCount)
            {
                RecentlyUsed.RemoveRange(_recentlyUsedCount, RecentlyUsed.Count - _recentlyUsedCount);
            }
        }

        /// <summary>
        /// 添加历史搜索
        /// </summary>
        /// <param name="str"></param>
        public void AddRecentlySearch(string str)
        {
            // Null or empty search text is ignored and leaves the list untouched.
            if (!string.IsNullOrEmpty(str))
            {
                AddItem<string>(str, _foregroundCacheData.recentlySearch, _recentlySearchCount);
            }
        }

        /// <summary>
        /// 清除历史搜索
        /// </summary>
        public void ClearRecentlySearch()
        {
            _foregroundCacheData.recentlySearch.Clear();
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <param name="list"></param>
        /// <param name="count"></param>
        private void AddItem<T>(T item, List<T> list, int count)
        {
            // Unlike RecentlyUsed, this list keeps the newest item at the end and evicts from
            // index 0.
            if (list == null)
            {
                return;
            }
            // An existing item is moved to the end, so the count does not change and no trimming
            // is needed. Example: [a,b,c] plus a gives [b,c,a].
            if (list.Contains(item))
            {
                int index = list.IndexOf(item);
                list.RemoveAt(index);
                list.Add(item);
                return;
            }
            list.Add(item);
            // Example with count 5: adding f to [a,b,c,d,e] makes six items, and a is removed,
            // leaving [b,c,d,e,f].
            while (list.Count > count)
            {
                list.RemoveAt(0);
            }
        }

        /// <summary>
        /// 创建前景装饰配置前缓存
        /// </summary>
        private void CreateForegroundCache()
        {
            _foregroundCacheData = new ForegroundCacheData();
            SaveForegroundCache();
        }

        /// <summary>
        /// 保存前景装饰配置文件
        /// </summary>
        public void SaveForegroundCache()
        {
            // Writes the whole cache object to _cachePath. Callers must call this after
            // AddRecentlyUsed, AddRecentlySearch or ClearRecentlySearch to persist their changes.
            _foregroundFileManager.CreateFile(_foregroundCacheData, _cachePath);
        }


        /// <summary>
        /// 加载前景装饰配置文件
        /// </summary>
        private void LoadForegroundCache()
        {
            _foregroundCacheData = _foregroundFileManager.LoadLocalForeground<ForegroundCacheData>(_cachePath);
        }

    }
}
