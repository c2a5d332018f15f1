/*
 * Keeps one manager per file id for each derived type T, creating it on first request and caching
 * it in a static dictionary, so repeated calls with the same id return the same object.
 */
using System.Collections.Generic;

namespace EltaTix
{
    /// <summary>
    /// 解析报告 - ItemMgr基类
    /// </summary>
    internal class ParseReportItemMgrBase<T> where T : new()
    {
        /// <summary>
        /// As a static field of a generic class, each closed type such as ParseReportFontItemMgr
        /// gets its own dictionary.
        /// </summary>
        private static Dictionary<string, T> _mgrDic = new Dictionary<string, T>();

        private static readonly object _locker = new object();

        protected string FileId;

        /// <summary>
        /// 无参实例化
        /// </summary>
        public static T GetInstance(string fileId)
        {
            // The id is checked again under the lock so two threads cannot both create a manager
            // for one id. RemoveInstance and Release do not take the lock.
            if (!_mgrDic.ContainsKey(fileId))
            {
                lock (_locker)
                {
                    if (!_mgrDic.ContainsKey(fileId))
                    {
                        // T has to derive from ParseReportItemMgrBase<T>; otherwise the as-cast on
                        // the next line yields null and assigning FileId throws.
                        T instance = new T();
                        (instance as ParseReportItemMgrBase<T>).FileId = fileId;
                        _mgrDic[fileId] = instance;
                    }
                }
            }
            return _mgrDic[fileId];
        }

        /// <summary>
        /// 删除
        /// </summary>
        public static bool RemoveInstance(string fileId)
        {
            return _mgrDic.Remove(fileId);
        }

        public static void Release()
        {
            _mgrDic.Clear();
        }
    }
}
