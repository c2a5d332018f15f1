/*
 * Keeps an in-memory map from string keys to image-file records, each holding a file path and an
 * optional pixel width and height. Cache stores a record and TryGetCache looks one up, returning
 * false on a miss instead of throwing.
 */
using System.Collections.Generic;

namespace SylaTec.LO
{
    class LOImageFileCacheManager
    {
        public LOImageFileCacheManager()
        {
            _imgCacheDic = new Dictionary<string, LOImageFileCache>();
        }

        private Dictionary<string, LOImageFileCache> _imgCacheDic;

        public void Cache(string key, LOImageFileCache cache)
        {
            // The indexer replaces any record already stored under the same key, where
            // Dictionary.Add would throw.
            _imgCacheDic[key] = cache;
        }

        public bool TryGetCache(string key, out LOImageFileCache cache)
        {
            return _imgCacheDic.TryGetValue(key, out cache);
        }
    }

    class LOImageFileCache
    {
        public LOImageFileCache(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// The single-argument constructor leaves Width and Height at 0.
        /// </summary>
        public LOImageFileCache(string filePath, int width, int height)
        {
            FilePath = filePath;
            Width = width;
            Height = height;
        }

        public string FilePath { get; private set; }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

}
