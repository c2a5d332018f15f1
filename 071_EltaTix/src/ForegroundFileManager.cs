/*
 * Stores foreground data as JSON files on disk, mapping every caller path through
 * ForegroundManager.GetForegroundPath first. CreateFile serializes any object to the mapped path
 * and creates its folder when needed. LoadLocalForeground<T> reads such a file back, or returns
 * default when it is absent. LoadLocalForegroundData scans the subfolders of a mapped directory
 * for ForegroundInfo.json and turns each one into a decoration keyed by folder name.
 * ForegroundCacheData groups recently used foregrounds with recent search words for this kind of
 * storage.
 */
using System.Collections.Generic;
using Autofac;
using Newtonsoft.Json;
using System.IO;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// Both lists start empty, so a new instance serializes as empty arrays rather than nulls.
    /// </summary>
    public class ForegroundCacheData
    {
        /// <summary>
        /// 最近使用的前景
        /// </summary>
        public List<RecentlyUsedData> recentlyUsed = new List<RecentlyUsedData>();

        /// <summary>
        /// 最近搜索的关键词
        /// </summary>
        public List<string> recentlySearch = new List<string>();
    }

    /// <summary>
    /// Registered as a container singleton; it keeps no state between calls.
    /// </summary>
    [Autofac.Register(Singleton = true)]
    public class ForegroundFileManager
    {
        public void CreateFile(object obj, string path)
        {
            string json = JsonConvert.SerializeObject(obj);
            string lastPath = ForegroundComponent.ForegroundManager.GetForegroundPath(path);
            string dirPath = Path.GetDirectoryName(lastPath);
            // Creating the folder first keeps File.WriteAllText from failing on a new path; an
            // existing file at that path is overwritten.
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            File.WriteAllText(lastPath, json);
        }

        public Dictionary<string, ForegroundComponent.ForegroundDecoration> LoadLocalForegroundData(string path)
        {
            var decos = DependencyInjection.Container.Resolve<ForegroundComponent.ForegroundManager>();
            Dictionary<string, ForegroundComponent.ForegroundDecoration> localFgResourceInfo = new Dictionary<string, ForegroundComponent.ForegroundDecoration>();
            string lastForegroundPath = ForegroundComponent.ForegroundManager.GetForegroundPath(path);
            // A null, empty or missing directory returns an empty dictionary rather than failing.
            if (!string.IsNullOrEmpty(lastForegroundPath) && Directory.Exists(lastForegroundPath))
            {
                // A missing directory is treated like an empty one.
                var resUrls = Directory.GetDirectories(lastForegroundPath);
                foreach (var resUrl in resUrls)
                {
                    string name = Path.GetFileName(resUrl);
                    var file = Path.Combine(resUrl, "ForegroundInfo.json");
                    // Subfolders without ForegroundInfo.json are skipped silently.
                    if (File.Exists(file))
                    {
                        string json = File.ReadAllText(file);
                        var foregroundInfo = JsonConvert.DeserializeObject<ForegroundComponent.ForegroundDecorationData>(json);
                        var decoration = decos.GetForegroundDecoration(foregroundInfo);
                        // The key is the subfolder name, so ".../fgA/ForegroundInfo.json" is
                        // stored under "fgA"; folder names are unique within one directory, so Add
                        // does not meet a duplicate here.
                        localFgResourceInfo.Add(name, decoration);
                    }
                }
            }
            return localFgResourceInfo;
        }

        public T LoadLocalForeground<T>(string path)
        {
            var lastPath = ForegroundComponent.ForegroundManager.GetForegroundPath(path);
            // A missing file returns default(T), which is null for class types such as
            // ForegroundCacheData, so callers must handle that case.
            if (!string.IsNullOrEmpty(lastPath) && File.Exists(lastPath))
            {
                string json = File.ReadAllText(lastPath);
                return JsonConvert.DeserializeObject<T>(json);
            }
            else return default(T);
        }
    }
}
