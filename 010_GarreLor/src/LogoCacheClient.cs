/*
 * Mirrors logo image cache records between an in-memory list and a database table through the
 * shared SqlClient instance. Init or SetInit sets the root path, creates the table if needed,
 * loads all rows, and then CheckCache discards records whose logo path under the root no longer
 * exists. Each record is matched by resource id plus logo type, size, camera position and image
 * size, all stored as strings, which is how FindLogoCacheByModel finds a model's entry. Writes
 * change the list immediately and queue the database command without waiting; only inserts and
 * updates run under the mutex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ObnoBex;
using Object = System.Object;

namespace GarreLor
{
    /// <summary>
    /// logo缓存客户端
    /// </summary>
    internal class LogoCacheClient
    {
        /// <summary>
        /// 是否初始化
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// 本地缓存路径
        /// </summary>
        private string DataPath;
        private string DbName;
        /// <summary>
        /// 本地缓存数据
        /// </summary>
        private List<LogoCacheData> logoCacheAllDatas = new List<LogoCacheData>();
        /// <summary>
        /// Taken by AddFileCache and UpdateCache and released in finally, so an exception inside
        /// does not leave it held.
        /// </summary>
        private readonly Mutex cacheMutex = new Mutex(false);


        /// <summary>
        /// 初始化缓存
        /// </summary>
        /// <param name="dataPath">缓存路径</param>
        public void Init(string dataPath, string dbName="")
        {
            
            // Later calls do nothing, even with a different path; SetInit reloads every time.
            if (!isInit) {
                DataPath = dataPath;
                LoadAllLogoCache();
                CheckCache();
                isInit = true;
            }

        }

        /// <summary>
        /// Reloads and rechecks files on every call without setting isInit.
        /// </summary>
        public void SetInit(string dataPath, string dbName) {
            DataPath = dataPath;
            LoadAllLogoCache();
            CheckCache();
        }

        /// <summary>
        /// 添加文件缓存信息
        /// </summary>
        /// <param name="Id">文件id（加密规则：资源ID + not local/logo/Logo相关信息 + 文件后缀）</param>
        /// <param name="logoPath">文件路径</param>
        public void AddFileCache(string Id, string version, string logoPath, LogoModel addModel) {
            LogoCacheData data = new LogoCacheData();
            data.Id = Id;
            data.Version = version;
            data.ResourceId = addModel.ResourceID;
            // Model values are stored as their ToString text, and LodValue holds the model's
            // SizeValue; FindLogoCacheByModel rebuilds the same strings to compare, so changing
            // how any of them is stored breaks lookups.
            data.LogoType = addModel.MultiLogoType.ToString();
            data.CameraPos = addModel.CameraPosition.ToString();
            data.LodValue = addModel.SizeValue.ToString();
            data.ImageSizeValue = addModel.ImageSizeValue.ToString();
            data.LogoPath = logoPath;
            data.CreateTime = System.DateTime.Now;
            Mutex mutex = cacheMutex;
            {
                try
                {
                    mutex.WaitOne();
                    // Added to the list first so that, if queuing the insert throws, the catch can
                    // remove it again before rethrowing.
                    logoCacheAllDatas.Add(data);
                    SqlClient.Instance.Insert(data)
                        .DoCommandAsync();
                }
                catch (Exception e)
                {
                    logoCacheAllDatas.Remove(data);
                    throw e;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// 更新缓存信息
        /// </summary>
        /// <param name="id">文件id</param>
        /// <param name="filePath">文件路径</param>
        public void UpdateCache(string id, string filePath, string version) {
                // Every in-memory record with this id gets the new path and version, and the
                // database row is also matched by id alone.
                for (var i = 0; i < logoCacheAllDatas.Count; i++) {
                    if (logoCacheAllDatas[i].Id == id) {
                        logoCacheAllDatas[i].LogoPath = filePath;
                        logoCacheAllDatas[i].Version = version;
                    }
                }
                // Quotes in the path and version are doubled before being inlined; the time is
                // written with milliseconds.
                string strdata = string.Format("logo_path='{0}', create_time='{1}', version='{2}'", EscapeSql(filePath), System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), EscapeSql(version));
                Mutex mutex = cacheMutex;
                {
                    try
                    {
                        mutex.WaitOne();
                        SqlClient.Instance.Update<LogoCacheData>()
                            .SetParamValue(strdata)
                            .Where("id='" + EscapeSql(id) + "'")
                            .DoCommandAsync();
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
        }

        /// <summary>
        /// 清理所有文件缓存
        /// </summary>
        public void CleanLogoDB() {
            // Queues deletion of every logo row and empties the list without waiting for the
            // delete.
            SqlClient.Instance.Delete<LogoCacheData>().DoCommandAsync();
            logoCacheAllDatas.Clear();
        }

        /// <summary>
        /// A null record does nothing; otherwise the list entry is removed and every row with its
        /// id is deleted.
        /// </summary>
        public void DelLogoCache(LogoCacheData data) {
            if (data != null) {
                logoCacheAllDatas.Remove(data);
                {
                    SqlClient.Instance.Delete<LogoCacheData>().Where("id='" + EscapeSql(data.Id) + "'").DoCommandAsync();
                }
            }
        }

        /// <summary>
        /// Changes the database only; an entry with this id stays in the list until RefreshCache or
        /// a reload.
        /// </summary>
        public void DelLogoDB(string id) {
            SqlClient.Instance.Delete<LogoCacheData>().Where("id='" + EscapeSql(id) + "'").DoCommandAsync();
        }

        public void RefreshCache() {
            logoCacheAllDatas.Clear();
            // Rereads all rows without creating the table or checking files.
            logoCacheAllDatas = SqlClient.Instance.Select().DoRead<LogoCacheData>();
        }

        /// <summary>
        /// 加载所有缓存信息
        /// </summary>
        private void LoadAllLogoCache() {
            logoCacheAllDatas.Clear();
            // The table is created synchronously first so that reading a fresh database finds it.
            SqlClient.Instance.CreateTable<LogoCacheData>().DoCommandSync();
            logoCacheAllDatas = SqlClient.Instance.Select().DoRead<LogoCacheData>();
        }

        /// <summary>
        /// 检查数据是否缺失，文件丢失的缓存数据从数据库和内存中删除
        /// </summary>
        public void CheckCache() {
            for (int i = 0; i < logoCacheAllDatas.Count; i++) {
                // Root and logo path are joined with no separator added, e.g. "D:/logos/" plus
                // "abc.png" gives "D:/logos/abc.png".
                string id = DataPath + logoCacheAllDatas[i].LogoPath;
                if (!File.Exists(id) && !Directory.Exists(id)) {
                    logoCacheAllDatas[i].invalid = true;
                }
            }
            List<LogoCacheData> deleData = new List<LogoCacheData>();
            for (int i = 0; i < logoCacheAllDatas.Count; i++) {
                if (logoCacheAllDatas[i].invalid) {
                    deleData.Add(this.logoCacheAllDatas[i]);
                }
            }
            string deleteString = "";
            for(int i = 0; i < deleData.Count; i++) {
                // Ids a and b give "'a','b',"; TrimEnd then drops the final comma.
                deleteString += "'" + EscapeSql(deleData[i].Id) + "',";
            }
           
            // Deletes by id, so every row sharing an id with a missing logo is removed too.
            SqlClient.Instance.Delete<LogoCacheData>().Where("id in (" + deleteString.TrimEnd(',') + ")").DoCommandAsync();
            
            List<LogoCacheData> all = new List<LogoCacheData>();
            for (int i = 0; i < this.logoCacheAllDatas.Count; i++) {
                if (!logoCacheAllDatas[i].invalid) {
                    all.Add(this.logoCacheAllDatas[i]);
                }
            }
            // Only records whose path exists as a file or directory remain.
            this.logoCacheAllDatas = all;
        }

        public string GetDataPath() {
            return DataPath;
        }

        public LogoCacheData FindLogoCacheByModel(LogoModel model) {
            LogoCacheData data = null;
            for (int i = 0; i < logoCacheAllDatas.Count; i++) {
                // The first record matching all five fields wins, or null if none does; the
                // model's values go through ToString so they compare against the text AddFileCache
                // stored.
                if (logoCacheAllDatas[i].ResourceId == model.ResourceID &&
                    logoCacheAllDatas[i].LogoType == model.MultiLogoType.ToString() &&
                    logoCacheAllDatas[i].LodValue == model.SizeValue.ToString() &&
                    logoCacheAllDatas[i].CameraPos == model.CameraPosition.ToString() &&
                    logoCacheAllDatas[i].ImageSizeValue == model.ImageSizeValue.ToString()) {
                    data = logoCacheAllDatas[i];
                    break;
                }
            }

            return data;
        }

        public List<LogoCacheData> GetAllCacheDatas() {
            // A new list of the same record objects, so membership changes by the caller do not
            // reach the cache.
            List<LogoCacheData> list = new List<LogoCacheData>(this.logoCacheAllDatas.ToArray());
            return list;
        }

        private static string EscapeSql(string value) {
            // Doubles single quotes for use inside a quoted SQL literal; null passes through.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
