/*
 * Keeps a process-wide set of file paths in a lazily created singleton, stored in a list that
 * never holds duplicates. Every member locks the list itself, so writers and readers can run on
 * different threads. Members that take a path ignore null or empty paths.
 */
using System.Collections.Generic;

namespace EltaTix
{
    /// <summary>
    /// 记录正在打开中的文件，为防止用户再次打开未完成打开的文件
    /// </summary>
    public class FileOpeningCache
    {

        private static FileOpeningCache instance = null;
        private static object locker = new object();
        /// <summary>
        /// Double-checked locking on a separate locker object creates the single instance on first
        /// use.
        /// </summary>
        public static FileOpeningCache Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new FileOpeningCache();
                        }
                    }
                }
                return instance;
            }
        }

        List<string> listOpeningPath = new List<string>();

        private FileOpeningCache()
        {

        }

        /// <summary>
        /// Adding a path that is already present does nothing, so one Remove is enough to clear it.
        /// </summary>
        public void Add(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                lock (listOpeningPath)
                {
                    if (!listOpeningPath.Contains(path))
                    {
                        listOpeningPath.Add(path);
                    }
                }
            }
        }

        public void Remove(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                lock (listOpeningPath)
                {
                    if (listOpeningPath.Contains(path))
                    {
                        listOpeningPath.Remove(path);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null or empty path without taking the lock.
        /// </summary>
        public bool Contains(string path)
        {
            var ret = false;
            if (!string.IsNullOrEmpty(path))
            {
                lock (listOpeningPath)
                {
                    ret = listOpeningPath.Contains(path);
                }
            }
            return ret;
        }

        public int GetOpeningFileCount()
        {
            var ret = 0;
            lock (listOpeningPath)
            {
                ret = listOpeningPath.Count;
            }
            return ret;
        }

        /// <summary>
        /// Returns a copy taken under the lock, so later changes to the cache do not affect it.
        /// When no paths are held it returns null rather than an empty list, so callers must check
        /// for null.
        /// </summary>
        public List<string> GetOpeningFile()
        {
            List<string> retList = null;
            lock (listOpeningPath)
            {
                if (listOpeningPath.Count > 0)
                {
                    retList = new List<string>();
                    retList.AddRange(listOpeningPath);
                }
            }
            return retList;
        }

        public void Clear()
        {
            lock (listOpeningPath)
            {
                listOpeningPath.Clear();
            }
        }
    }
}
