/*
 * Keeps the latest snapshot texture for each page of the current file, so callers can fetch a page
 * image without taking a new snapshot. Init subscribes to the file and snapshot events and Release
 * unsubscribes after clearing the cache. A completed snapshot adds or updates an entry, and the
 * oldest entries are dropped once the count exceeds the limit. Switching files or closing the
 * current file empties the cache, and removing pages drops only their entries. Every read and
 * write of the list takes a lock on the list itself.
 */
using System.Collections.Generic;
using UnityEngine;
using PriviZo.PPTPage;
using PriviZo.Model;
using GalroRo;
using PriviZo.Snapshot;

namespace SylaTec
{
    /// <summary>
    /// 页面截图的纹理管理 
    /// 
    /// 优化操作:
    /// 0、当截图完成时，查看新的截图是否已经存在，在修改当前纹理
    /// 
    /// 1、当切换文件时，清除缓存。
    /// 2、当删除PPT文件时，清除缓存，当删除某个页面时，删除相对应的纹理缓存。
    /// 4、当缓存的个数达到某个上限时，向下压移一个。(表示加载该模型已经消耗掉了一些资源，清除缓存)
    /// </summary>
    public class PageTextureManager
    {
        /// <summary>
        /// Created lazily on first access to Instance; the second null check inside the lock stops
        /// two threads that both saw null from each building an instance.
        /// </summary>
        private static PageTextureManager _instance;
        public static PageTextureManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)//这种形式在一个线程访问时，其它对象会等待，直到第一个执行完毕之后其它对象才会判断instance是否为空
                    {
                        if (_instance == null)
                        {
                            _instance = new PageTextureManager();
                        }
                    }
                }
                return _instance;
            }
        }




        private PageTextureManager() { }

        private static readonly object locker = new object();

        /// <summary>
        /// Upper bound on cached entries, 10 by default. It changes only through SetMaxCacheCount,
        /// and it is enforced only when a new entry is added.
        /// </summary>
        private int cacheCount = 10;


        public void Init()
        {
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
            FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
            SnapshotManager.Instance.OnSnapshotCompeleted += Instance_OnSnapshotCompeleted;
        }
        public void Release()
        {

            ClearCache();

            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseStart -= Instance_OnFileCloseStart;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
            SnapshotManager.Instance.OnSnapshotCompeleted -= Instance_OnSnapshotCompeleted;
        }

        public void SetMaxCacheCount(int maxCacheCount)
        {
            // Zero or negative values are ignored and the previous limit stays. Lowering the limit
            // does not trim existing entries until the next new page is cached.
            if (maxCacheCount > 0)
                cacheCount = maxCacheCount;
        }

        /// <summary>
        /// One cache slot pairing a page with its most recent texture. The list keeps slots in
        /// insertion order, oldest first, and eviction relies on that order.
        /// </summary>
        private class PageTextureCache
        {
            public PageInstance page;
            public Texture texture;
        }

        private List<PageTextureCache> listCaches = new List<PageTextureCache>();

        /// <summary>
        /// Linear search comparing pages with ==. Returns null when page is null or has no entry,
        /// so callers must handle a missing texture.
        /// </summary>
        public Texture GetPageTexture(PageInstance page)
        {
            Texture result = null;
            if (page != null)
            {
                lock (listCaches)
                {
                    for (int i = 0; i < listCaches.Count; i++)
                    {
                        if (listCaches[i].page == page)
                        {
                            result = listCaches[i].texture;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        private void Instance_OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            if (e.Target != null)
            {
                // The snapshot target is cast with as, so a target that is not a GameObject
                // reaches GetPage as null.
                PageInstance page = FileManager.Instance.GetPage(e.Target as GameObject);
                if (page != null)
                {
                    // Snapshots of pages outside the current file are ignored, which keeps the
                    // cache limited to the open file.
                    if (FileManager.Instance.ContainPage(FileManager.Instance.CurrentFile, page))
                    {
                        lock (listCaches)
                        {
                            PageTextureCache cache = null;
                            for (int i = 0; i < listCaches.Count; i++)
                            {
                                if (listCaches[i].page == page)
                                {
                                    cache = listCaches[i];
                                    break;
                                }
                            }
                            // A page seen for the first time is appended at the end. A page that
                            // is already cached keeps its slot, so refreshing its texture does not
                            // protect it from eviction.
                            if (cache == null)
                            {
                                cache = new PageTextureCache();
                                cache.page = page;
                                listCaches.Add(cache);

                                // Eviction trims from the front. Example: with a limit of 10 and
                                // 11 entries after the add, RemoveRange(0, 1) drops the oldest
                                // inserted page.
                                if (listCaches.Count > cacheCount)
                                {
                                    listCaches.RemoveRange(0, listCaches.Count - cacheCount);
                                }
                            }
                            // Runs for both new and existing entries and replaces any earlier
                            // texture for the page.
                            cache.texture = e.Texture;
                        }
                        // Called after the lock is released, so the list is not held locked during
                        // the unload.
                        AssetUnloadHelper.UnloadUnusedAssets();
                    }
                }
            }
        }



        /// <summary>
        /// Any completed file switch empties the whole cache. Unlike closing a file or removing
        /// pages, it does not call the unload helper.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            ClearCache();
        }

        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            if (e.File != null)
            {
                // Closing a file other than the current one leaves the cache untouched.
                if (e.File == FileManager.Instance.CurrentFile)
                {
                    ClearCache();
                    AssetUnloadHelper.UnloadUnusedAssets();
                }
            }
        }

        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            if (e.File != null)
            {
                if (e.File == FileManager.Instance.CurrentFile)
                {
                    if (e.Pages != null && e.Pages.Count > 0)
                    {
                        lock (listCaches)
                        {
                            // Walks backwards so that RemoveAt does not shift entries that have
                            // not been checked yet.
                            for (int i = listCaches.Count - 1; i >= 0; i--)
                            {
                                if (e.Pages.Contains(listCaches[i].page))
                                {
                                    listCaches.RemoveAt(i);
                                }
                            }
                        }
                        AssetUnloadHelper.UnloadUnusedAssets();
                    }
                }
            }
        }

        /// <summary>
        /// 清除所有缓存
        /// </summary>
        public void ClearCache()
        {
            // Uses the same lock as the other methods, so a clear cannot interleave with a lookup
            // or an insert.
            lock (listCaches)
            {
                listCaches.Clear();
            }
        }
    }
}
