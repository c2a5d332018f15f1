/*
 * Keeps an in-memory list of file cache records mirrored in a database table reached through the
 * shared SqlClient instance, so lookups scan the list while writes go to both. Init or SetInit
 * must run first: it sets the root path, creates the table if needed, reads every row into the
 * list, and then CheckCache drops records whose path under the root no longer exists on disk. The
 * add, update and delete methods change the list at once and queue the matching database command
 * without waiting for it. The mutex wraps only the insert and update steps; other members touch
 * the list directly.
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
    /// 文件缓存客户端
    /// </summary>
    internal class FileCacheClient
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
        private List<FileCacheData> cacheAllData = new List<FileCacheData>();
        /// <summary>
        /// Created unowned; AddFileCache and UpdateCache take it with WaitOne and release it in
        /// finally, so an exception inside the guarded block does not leave it held.
        /// </summary>
        private readonly Mutex cacheMutex = new Mutex(false);

        /// <summary>
        /// 初始化缓存
        /// </summary>
        /// <param name="dataPath">缓存路径</param>
        public void Init(string dataPath, string dbName="")
        {
            
            // Only the first call loads; later calls change neither the path nor the list, even
            // when given a different path, while SetInit reloads every time.
            if (!isInit) {
                DataPath = dataPath;
                LoadAllCache();
                CheckCache();
                isInit = true;
            }

        }

        /// <summary>
        /// Reloads from the database and rechecks files on every call but leaves isInit unchanged,
        /// so Init still performs its own load once if it has not run yet.
        /// </summary>
        public void SetInit(string dataPath, string dbName) {
            DataPath = dataPath;
            LoadAllCache();
            CheckCache();
        }


        /// <summary>
        /// 添加文件缓存信息
        /// </summary>
        /// <param name="id">文件id（加密规则：资源ID + not local/logo/Logo相关信息+材质+文件后缀）</param>
        /// <param name="lod">Lod等级</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="version">当前版本</param>
        /// <param name="md5code">文件md5验证码</param>
        /// <param name="isLocal">是否是本地资源文件</param>
        /// <param name="isLogo">是否是logo文件</param>
        public void AddFileCache(string id, string resourceId, LODValue lod, string category, string platform, string filePath, string version, string md5code, bool isLocal, bool isLogo = false, ResStyle resStyle = ResStyle.NONE) {
            // Enum values are stored as their ToString names, and UpdateCache builds its lod and
            // res_style filter from the same ToString text, so both must keep matching.
            FileCacheData data = new FileCacheData();
            data.LodValue = lod.ToString();
            data.Id = id;
            data.StyleValue = resStyle.ToString();
            data.ResourceId = resourceId;
            data.Category = category;
            data.Platform = platform;
            data.FilePath = filePath;
            data.Version = version;
            data.CreateTime = System.DateTime.Now;
            data.Md5Code = md5code;
            data.IsLogo = isLogo;
            data.invalid = false;
            data.IsLocal = isLocal;
            Mutex mutex = cacheMutex;
            {
                try
                {
                    mutex.WaitOne();
                    // The record joins the list before the insert is queued, so if queuing throws,
                    // the catch can take it back out and the list does not hold a record that was
                    // never sent to the database.
                    cacheAllData.Add(data);
                    SqlClient.Instance.Insert(data)
                        .DoCommandAsync();
                }
                catch (Exception e)
                {
                    cacheAllData.Remove(data);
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
        /// <param name="id">文件id（加密规则：资源ID + not local/logo/Logo相关信息 + 材质+文件后缀）</param>
        /// <param name="lod">Lod等级</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="version">当前版本</param>
        public void UpdateCache(string id, LODValue lod, string filePath, string version, ResStyle resStyle, string category) {
                // Every in-memory record with this id gets the new path and version, whatever its
                // lod or style, while the database update below also filters on lod and res_style;
                // category changes only in the database row.
                for (var i = 0; i < cacheAllData.Count; i++) {
                    if (cacheAllData[i].Id == id) {
                        cacheAllData[i].FilePath = filePath;
                        cacheAllData[i].Version = version;
                    }
                }
                // Values are inlined into the SET clause after EscapeSql doubles their quotes; the
                // time is written as year-month-day hours:minutes:seconds with milliseconds.
                string strdata = string.Format("file_path='{0}', create_time='{1}', version='{2}', category='{3}'", EscapeSql(filePath), System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), EscapeSql(version), EscapeSql(category));
                Mutex mutex = cacheMutex;
                {
                    try
                    {
                        mutex.WaitOne();
                        SqlClient.Instance.Update<FileCacheData>()
                            .SetParamValue(strdata)
                            .Where("id='" + EscapeSql(id) +"' AND lod='"+lod.ToString()+"' AND res_style='" + resStyle.ToString()+ "'")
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
        public void Clear() {
            // Queues deletion of every row, then empties the list at once without waiting for the
            // delete to finish.
            SqlClient.Instance.Delete<FileCacheData>().DoCommandAsync();
            cacheAllData.Clear();
        }

        /// <summary>
        /// Removes the record from memory only; its database row stays and returns on the next
        /// RefreshCache or load.
        /// </summary>
        public void DelFileCacheTable(FileCacheData data) {
            if (data != null) {
                cacheAllData.Remove(data);
            }
        }

        /// <summary>
        /// The list removal uses the passed record object, but the database delete matches on id
        /// alone, so every row with that id goes, including rows whose records are still in the
        /// list.
        /// </summary>
        public void DelFileDBByID(string id, FileCacheData data) {
            if (data != null) {
                cacheAllData.Remove(data);
            }
            SqlClient.Instance.Delete<FileCacheData>().Where("id='" + EscapeSql(id) + "'").DoCommandAsync();
        }

        public void DelFileCache(FileCacheData deleteData) {
            if (deleteData != null) {
                cacheAllData.Remove(deleteData);
            }
            // The delete matches all seven columns, so only rows equal to this record on each of
            // them are removed, not other lod, style or platform variants sharing its id.
            string strwhere = string.Format("id='{0}' and resource_id='{1}' and lod='{2}' and res_style='{3}' and category='{4}' and platform='{5}' and file_path='{6}'", EscapeSql(deleteData.Id), EscapeSql(deleteData.ResourceId), EscapeSql(deleteData.LodValue), EscapeSql(deleteData.StyleValue), EscapeSql(deleteData.Category), EscapeSql(deleteData.Platform), EscapeSql(deleteData.FilePath));
            SqlClient.Instance.Delete<FileCacheData>().Where(strwhere).DoCommandAsync();
        }

        public string GetDataPath() {
            return DataPath;
        }

        public List<FileCacheData> GetAllCacheDatas() {
            // Returns a new list holding the same record objects: callers can add or remove
            // entries without affecting the cache, but changes made to a record are seen by the
            // cache too.
            List<FileCacheData> list = new List<FileCacheData>(this.cacheAllData.ToArray());
            return list;
        }

        /// <summary>
        /// 加载所有缓存信息
        /// </summary>
        private void LoadAllCache() {
            cacheAllData.Clear();
            // The table is created synchronously before the read so that a fresh database has it;
            // the read then replaces the list object.
            SqlClient.Instance.CreateTable<FileCacheData>().DoCommandSync();
            cacheAllData = SqlClient.Instance.Select().DoRead<FileCacheData>();
        }

        /// <summary>
        /// 检查数据是否缺失，文件丢失的缓存数据从数据库和内存中删除
        /// </summary>
        public void CheckCache() {
            for (int i = 0; i < cacheAllData.Count; i++) {
                // The path is a plain string join with no separator added, e.g. root "D:/cache/"
                // and stored path "models/a.bin" give "D:/cache/models/a.bin", so one of the two
                // must supply the separator.
                string id = DataPath + cacheAllData[i].FilePath;
                // An existing directory counts as present too, so records that point at folders
                // are kept.
                if (!File.Exists(id) && !Directory.Exists(id)) {
                    cacheAllData[i].invalid = true;
                }
            }
            List<FileCacheData> deleData = new List<FileCacheData>();
            for (int i = 0; i < cacheAllData.Count; i++) {
                if (cacheAllData[i].invalid) {
                    deleData.Add(cacheAllData[i]);
                }
            }
            string deleteString = "";
            for(int i = 0; i < deleData.Count; i++) {
                // Builds a quoted, comma-separated id list: ids a and o'k give "'a','o''k',", and
                // TrimEnd then drops the final comma.
                deleteString += "'" + EscapeSql(deleData[i].Id) + "',";
            }
            // Rows are deleted by id alone, so any row sharing an id with a missing record is
            // removed as well.
            SqlClient.Instance.Delete<FileCacheData>().Where("id in (" + deleteString.TrimEnd(',') + ")").DoCommandAsync();
            List<FileCacheData> all = new List<FileCacheData>();
            for (int i = 0; i < cacheAllData.Count; i++) {
                if (!cacheAllData[i].invalid) {
                    all.Add(cacheAllData[i]);
                }
            }
            // The list is replaced by a new one holding only the records whose paths were found.
            cacheAllData = all;
        }

        /// <summary>
        /// Linear scan returning the first record with this id, or null; when several lod or style
        /// variants share one id, list order decides which is returned.
        /// </summary>
        public FileCacheData FindCacheById(string id) {
            FileCacheData data = null;
            for (int i = 0; i < cacheAllData.Count; i++) {
                if (cacheAllData[i].Id == id) {
                    data = cacheAllData[i];
                    break;
                }
            }
            return data;
        }

        public FileCacheData FindFileCacheByResourceId(string resourceId, string category, string platform) {
            FileCacheData data = null;
            for (int i = 0; i < cacheAllData.Count; i++) {
                // Logo records are skipped here; FindLogoCacheByResourceId is the lookup that
                // returns those.
                if (cacheAllData[i].ResourceId == resourceId && cacheAllData[i].Category == category && cacheAllData[i].Platform == platform && !cacheAllData[i].IsLogo) {
                    data = cacheAllData[i];
                    break;
                }
            }
            return data;
        }

        public FileCacheData FindLogoCacheByResourceId(string resourceId) {
            FileCacheData data = null;
            for (int i = 0; i < cacheAllData.Count; i++) {
                if (cacheAllData[i].ResourceId == resourceId && cacheAllData[i].IsLogo) {
                    data = cacheAllData[i];
                    break;
                }
            }
            return data;
        }

        public void RefreshCache() {
            cacheAllData.Clear();
            // Rereads every row without creating the table or checking files, so records whose
            // files are gone stay until CheckCache runs again.
            cacheAllData = SqlClient.Instance.Select().DoRead<FileCacheData>();
        }

        public void CloseCache() {
            // Closes the connection of the shared SqlClient instance, which LogoCacheClient also
            // uses.
            SqlClient.Instance.CloseConnection();
        }

        private static string EscapeSql(string value) {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // it's becomes it''s; null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
