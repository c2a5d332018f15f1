/*
 * Serializes saving local resources to the cache. Requests wait in a shared static dictionary
 * keyed by instance, and one save at a time goes through ResFactory. Each finished save removes
 * its entry and starts the next one before the caller's callback runs.
 */
using GalroRo;
using PriviZo.DataProvider.BaseData;
using System.Collections.Generic;
using System.Linq;
using GarreLor;

namespace SylaTec.LO
{
    internal class LOCacheFileQueue<T> where T : BaseInstance
    {
        private static Dictionary<T ,AddLocalResourcesFinish> queue = new Dictionary<T, AddLocalResourcesFinish>();
        public static void Enqueue (T info ,AddLocalResourcesFinish callback )
        {
            if(info == null)
            {
                return;
            }
            // Enqueueing an instance that is already waiting only replaces its callback.
            queue[info] = callback;
            if(queue.Count == 1)
            {
                SaveResToCache(queue.ElementAt(0).Key, queue.ElementAt(0).Value);
            }
        }
        private static void OnSaveComplete(T info)
        {
            if (queue.ContainsKey(info))
            {
                queue.Remove(info);
            }
            if(queue.Count > 0)
            {
                // The next save takes the entry at the last enumeration position.
                var lasttInfo = queue.ElementAt(queue.Count - 1);
                SaveResToCache(lasttInfo.Key, lasttInfo.Value);
            }
        }
        private static void SaveResToCache(T info ,AddLocalResourcesFinish callback)
        {
            GarreLor.ResFactory.Instance.SaveLocalResourceToCache(info.Data.AbsolutePath, (resDic, errorMsg) => 
            {
                AddLocalResourcesFinish current;
                // Reading the dictionary again lets a callback replaced during the save take
                // effect.
                if (!queue.TryGetValue(info, out current)) current = callback;
                OnSaveComplete(info);
                current?.Invoke(resDic, errorMsg);
            });
        }
    }
}
