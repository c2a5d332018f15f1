/*
 * Manages the local cache of downloaded files and logos. Init or SetInit opens the SQL store
 * through SqlClient, creates the file and logo cache clients and the cache folders under the data
 * path, and every later call depends on those clients. Save methods add a record or update the
 * matching one, lookups filter all file records by resource id and then by category, platform,
 * LOD, style and version, and Del methods remove both the disk file and its record. Clear methods
 * drop records by folder or by local and version flags, while CleanCacheFiles empties folders on
 * disk without touching records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ObnoBex;

namespace GarreLor
{
    class FileCacheMgr
    {
        /// <summary>
        /// Set only after a successful first Init; a failed Init leaves it false, so the next Init
        /// retries the database setup.
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// Null until Init or SetInit succeeds; every path getter and lookup dereferences it, so
        /// calling them earlier throws NullReferenceException.
        /// </summary>
        public FileCacheClient _fileCacheClient = null;
        public LogoCacheClient _logoCacheClient = null;

        #region 初始化数据库

        /// <summary>
        /// 全局只能调用一次
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="dbName"></param>
        public void Init(string dataPath, string dbName = "")
        {
            // Later calls skip database and client creation and only re-run SetCachePath, which
            // recreates any cache folder deleted since.
            if (!isInit)
            {
                // On failure neither the clients nor the folders are created; an empty dataPath is
                // not caught here and reaches the caller as ArgumentNullException.
                if (!BuildSqlClientDB(dataPath, dbName))
                {
                    return;
                }

                //本地缓存
                _fileCacheClient = new FileCacheClient();
                _logoCacheClient = new LogoCacheClient();
                _fileCacheClient.Init(dataPath, dbName);
                _logoCacheClient.Init(dataPath, dbName);
                isInit = true;
            }
            try
            {
                // Directory errors are already logged inside CreateDirectory; this catch logs any
                // other exception so it does not escape Init.
                SetCachePath();
            }
            catch (Exception e)
            {
                MyDebug.Log(e.Message, LogType.ERROR);
            }
        }

        /// <summary>
        /// Re-initialises unconditionally: it calls SqlClient.ReInit and replaces both clients with
        /// new instances, without checking or changing isInit, so it can move the cache to another
        /// data path or database after Init.
        /// </summary>
        public void SetInit(string dataPath, string dbName)
        {
            if (!BuildSqlClientDB(dataPath, dbName, true))
            {
                return;
            }

            //本地缓存
            _fileCacheClient = new FileCacheClient();
            _logoCacheClient = new LogoCacheClient();
            _fileCacheClient.SetInit(dataPath, dbName);
            _logoCacheClient.SetInit(dataPath, dbName);

            try
            {
                SetCachePath();
            }
            catch (Exception e)
            {
                MyDebug.Log(e.Message, LogType.ERROR);
            }
        }
        /// <summary>
        /// 设定缓存目录
        /// </summary>
        public void SetCachePath()
        {
            // Creates the five standard folders; the pptscene folder is made on demand in
            // GetPPTSceneCacheFloder instead, and the temp folder belongs to ApiService.
            string logoPath = GetLogoCacheFloder();
            string filePath = GetFileCacheFloder();
            string pluginPath = GetPluginCacheFloder();
            string otherPath = GetOtherCacheFloder();
            string localFilePath = GetLocalFileCacheFloder();

            CreateDirectory(logoPath);
            CreateDirectory(filePath);
            CreateDirectory(pluginPath);
            CreateDirectory(otherPath);
            CreateDirectory(localFilePath);
        }
        /// <summary>
        /// Makes sure dataPath exists and opens the SQL store, returning false with a logged error
        /// when either step fails; isReInit selects SqlClient.ReInit instead of Init.
        /// </summary>
        private bool BuildSqlClientDB(string dataPath, string dbName, bool isReInit = false)
        {
            if (string.IsNullOrEmpty(dataPath))
            {
                throw new ArgumentNullException("DataPath is Empty");
            }
            if (!Directory.Exists(dataPath))
            {
                try
                {
                    Directory.CreateDirectory(dataPath);
                }
                catch (Exception e)
                {
                    MyDebug.Log(e.Message, LogType.ERROR);
                    return false;
                }
            }
            try
            {
                if (isReInit)
                {
                    SqlClient.Instance.ReInit(dataPath, dbName);
                }
                else
                {
                    SqlClient.Instance.Init(dataPath, dbName);
                }
            }
            catch (Exception e)
            {
                MyDebug.Log(e.Message, LogType.ERROR);
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Folder names relative to the data path. The readonly instance fields copy CACHE_PATH
        /// when each manager is constructed, so changing the static later would not affect existing
        /// managers.
        /// </summary>
        private static string CACHE_PATH = "cache/";
        public readonly string CACHE_LOGO_PATH = CACHE_PATH + "logo/";
        public readonly string CACHE_FILE_PATH = CACHE_PATH + "file/";
        public readonly string CACHE_PLUGIN_PATH = CACHE_PATH + "plugin/";
        public readonly string CACHE_OTHER_PATH = CACHE_PATH + "other/";
        public readonly string CACHE_LOCALFILE_PATH = CACHE_PATH + "localfile/";
        public readonly string CACHE_PPTSCENE_PATH = CACHE_PATH + "pptscene/";

        /// <summary>
        /// 得到缓存base路径
        /// </summary>
        /// <returns></returns>
        public string GetLogoCacheFloder() 
        {
            // Paths are joined by plain concatenation, so GetDataPath must return a path ending in
            // a separator; for example "D:/data/" yields "D:/data/cache/logo/".
            return _fileCacheClient.GetDataPath() + CACHE_LOGO_PATH;
        }
        public string GetFileCacheFloder()
        {
            return _fileCacheClient.GetDataPath() + CACHE_FILE_PATH;
        }
        public string GetPluginCacheFloder()
        {
            return _fileCacheClient.GetDataPath() + CACHE_PLUGIN_PATH;
        }
        public string GetOtherCacheFloder()
        {
            return _fileCacheClient.GetDataPath() + CACHE_OTHER_PATH;
        }
        public string GetLocalFileCacheFloder() 
        {
            return _fileCacheClient.GetDataPath() + CACHE_LOCALFILE_PATH;
        }
        /// <summary>
        /// The 3D PPT scenes' packed archives (created when first asked for).
        /// </summary>
        public string GetPPTSceneCacheFloder()
        {
            string path = _fileCacheClient.GetDataPath() + CACHE_PPTSCENE_PATH;
            // CreateDirectory does nothing when the folder already exists, so repeated calls only
            // return the path.
            System.IO.Directory.CreateDirectory(path);
            return path;
        }
        public string GetTempCacheFloder()
        {
            return ApiService.TempPath;
        }

        /// <summary>
        /// 保存缓存
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="filePath"></param>
        /// <param name="lod"></param>
        /// <param name="category"></param>
        public void SaveFileCache(string id, string resourceId, string filePath, LODValue lod, ResStyle resStyle, string category = "",
            string platform = "", string version = "", string MD5Code="", bool bLocal = false)
        {
            try
            {
                // An empty category becomes the name of FileCategory.NONE, and an empty or "NONE"
                // platform becomes the running platform; FindFileCacheByResourceId applies the
                // same defaults, so rows saved this way are found again by calls with empty
                // arguments.
                if(string.IsNullOrEmpty(category))
                {
                    category = GetDefaultCategory();
                }
                if(string.IsNullOrEmpty(platform) || platform == Platform.NONE.ToString())
                {
                    platform = GetDefaultPlatform();
                }
                FileCacheData cacheData = null;
                // The lookup passes an empty version with exactMatch true, so a row with the same
                // id, category, platform, LOD and style is found whatever its version; a new
                // version then updates that row instead of adding a second one.
                cacheData = FindFileCacheByResourceId(resourceId, category, platform, "", lod, resStyle, true);
                if (cacheData == null)
                {
                    _fileCacheClient.AddFileCache(id, resourceId, lod, category, platform, filePath, version, MD5Code, bLocal, false, resStyle);
                }
                else if(cacheData.FilePath != filePath || cacheData.Version != version)
                {
                    // Reached only when the stored path or version differs; saving identical
                    // values leaves the row untouched.
                    _fileCacheClient.UpdateCache(cacheData.Id, lod, filePath, version, resStyle, category);
                }            
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void SaveLogoCache(string Id, string version, string logoPath, LogoModel addModel)
        {
            try
            {
                // An existing logo row is updated only when its path changed, so a new version
                // with the same path is not written.
                LogoCacheData logoCacheData = FindLogoCacheByModel(addModel);
                if (logoCacheData == null)
                {
                    _logoCacheClient.AddFileCache(Id, version, logoPath, addModel);
                }
                else if (logoCacheData.LogoPath != logoPath)
                {
                    _logoCacheClient.UpdateCache(logoCacheData.Id,  logoPath, version);
                }            
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void CleanCacheFiles(CachePath type)
        {
            string cachePath = "";

            // NONE empties the logo, file, plugin, other and localfile folders; every other listed
            // value empties one folder. Only disk contents are removed; the database rows stay as
            // they are.
            switch(type)
            {
                case CachePath.NONE:
                    ClearAllCacheFile();
                    return;
                case CachePath.File:
                    cachePath = GetFileCacheFloder();
                    break;
                case CachePath.LocalFile:
                    cachePath = GetLocalFileCacheFloder();
                    break;
                case CachePath.LoGo:
                    cachePath = GetLogoCacheFloder();
                    break;
                case CachePath.Other:
                    cachePath = GetOtherCacheFloder();
                    break;
                case CachePath.Plugin:
                    cachePath = GetPluginCacheFloder();
                    break;
                case CachePath.Temp:
                    // Temp resolves to ApiService.TempPath, outside the data-path cache tree, and
                    // is not part of the NONE case.
                    cachePath = GetTempCacheFloder();
                    break;
                default:
                    break;
            }

            ClearLocalFile(cachePath);
        }
        /// <summary>
        /// Empties a folder but keeps the folder itself: subfolders are deleted recursively first,
        /// then the top-level files. Each failure is logged as a warning and the loop moves on, so
        /// one locked entry does not stop the rest.
        /// </summary>
        private void ClearLocalFile(string path)
        {
            if (Directory.GetDirectories(path).Length != 0)
            {
                string[] dirNames = Directory.GetDirectories(path);
                foreach (string name in dirNames)
                {
                    try
                    {
                        // Attribute flags are tested by their text name; a read-only entry is
                        // reset to Normal first, since deleting a read-only file raises an error.
                        if (File.GetAttributes(name).ToString().IndexOf("ReadOnly") != -1)
                        {
                            File.SetAttributes(name, System.IO.FileAttributes.Normal);
                        }
                        Directory.Delete(name, true);
                    }
                    catch (Exception e)
                    {
                        MyDebug.Log(e.Message, LogType.WARRNING);
                    }
                }
            }

            if (Directory.GetFiles(path).Length != 0)
            {
                string[] fileNames = Directory.GetFiles(path);
                foreach (string name in fileNames)
                {
                    try
                    {
                        if (File.GetAttributes(name).ToString().IndexOf("ReadOnly") != -1)
                        {
                            File.SetAttributes(name, System.IO.FileAttributes.Normal);
                        }
                        File.Delete(name);

                    }
                    catch (Exception e)
                    {
                        MyDebug.Log(e.Message, LogType.WARRNING);
                    }
                }
            }
        }

        /// <summary>
        /// The pptscene and temp folders are not emptied here.
        /// </summary>
        private void ClearAllCacheFile()
        {
            //得到各个id路径
            string logoPath = GetLogoCacheFloder();
            string filePath = GetFileCacheFloder();
            string pluginPath = GetPluginCacheFloder();
            string otherPath = GetOtherCacheFloder();
            string localFilePath = GetLocalFileCacheFloder();
            //清除缓存LocalFile里面的文件
            ClearLocalFile(localFilePath);
            //清除缓存Logo里面的文件
            ClearLocalFile(logoPath);
            //清除缓存File里面的文件
            ClearLocalFile(filePath);
            //清除缓存Plugin里面的文件
            ClearLocalFile(pluginPath);
            //清除缓存Other里面的文件
            ClearLocalFile(otherPath);
        }
        /// <summary>
        /// 删除缓存及文件
        /// </summary>
        public bool DelFileCache(BasicModel model)
        {
            // Platform is passed empty so the running platform is used; with an empty model
            // version, the model's ExactMatch flag decides whether CONFIG_FILE and SOURCE_FILE
            // rows are tried as fallbacks.
            FileCacheData cacheData = FindFileCacheByResourceId(model.ResourceId, model.Category, "", model.Version, model.Lod, model.resStyle, model.ExactMatch);
            if (cacheData != null)
            {
                string filePath = _fileCacheClient.GetDataPath() + cacheData.FilePath;
                bool bRet = DeleteFile(filePath);
                // The record is deleted even when the file could not be removed, so the return
                // value reports only the disk deletion: false can mean the row is gone but the
                // file was missing.
                _fileCacheClient.DelFileCache(cacheData);
                return bRet;
            }
            MyDebug.Log("找不到相应的资源", LogType.WARRNING);
            return false;
        }

        public bool DelUrlCache(string url)
        {
            // The URL serves as the resource id, with LOD0, style NONE, default category and
            // platform and no exact match, so CONFIG_FILE and SOURCE_FILE rows are also tried.
            FileCacheData cacheData = FindFileCacheByResourceId(url, "", "", "", LODValue.LOD0, ResStyle.NONE, false);
            if (cacheData != null)
            {
                string filePath = _fileCacheClient.GetDataPath() + cacheData.FilePath;
                bool bRet = DeleteFile(filePath);
                _fileCacheClient.DelFileCache(cacheData);
                return bRet;
            }
            MyDebug.Log("找不到相应的资源", LogType.WARRNING);
            return false;
        }

        /// <summary>
        /// 删除下载缓存及文件
        /// </summary>
        public bool DelFileCacheByModel(DownloadModel model)
        {
            // Uses the download model's VrLifeCategory as the category and passes no version, so
            // the version-independent branch of the lookup applies.
            FileCacheData cacheData = FindFileCacheByResourceId(model.ResourceId, model.VrLifeCategory, "", "", model.Lod, model.resStyle, model.ExactMatch);
            if (cacheData != null)
            {
                string filePath = _fileCacheClient.GetDataPath() + cacheData.FilePath;
                bool bRet = DeleteFile(filePath);
                _fileCacheClient.DelFileCache(cacheData);
                return bRet;
            }
            MyDebug.Log("找不到相应的资源", LogType.WARRNING);
            return false;
        }

        public bool DelLogoCache(LogoModel model)
        {
            LogoCacheData cacheData = FindLogoCacheByModel(model);
            if (cacheData != null)
            {
                string filePath = _logoCacheClient.GetDataPath() + cacheData.LogoPath;
                bool bRet = DeleteFile(filePath);
                // Logo files resolve under the logo client's data path; as with file entries, the
                // record is removed whether or not the file deletion succeeded.
                _logoCacheClient.DelLogoCache(cacheData);
                return bRet;
            }
            MyDebug.Log("找不到相应的Logo资源", LogType.WARRNING);
            return false;
        }
        
        public bool DeleFileByUrl(string url)
        {
            FileCacheData cacheData = FindFileCacheByResourceId(url, "", "", "", LODValue.LOD0, ResStyle.NONE, false);
            if(cacheData != null)
            {
                string filePath = _logoCacheClient.GetDataPath() + cacheData.FilePath;
                bool bRet = DeleteFile(filePath);
                _fileCacheClient.DelFileCache(cacheData);
                return bRet;
            }
            MyDebug.Log("找不到相应的Url资源", LogType.WARRNING);
            return false;
        }

        /// <summary>
        /// 清除文件下载缓存
        /// </summary>
        public void ClearFileCache()
        {
            // Rows stored under cache/file/ are removed one by one through the client, then a bulk
            // SQL delete targets the remaining non-local rows that have a version; the value
            // returned by DoCommandAsync is not used here.
            List<FileCacheData> allCacheDatas = _fileCacheClient.GetAllCacheDatas();
            for (int i = 0; i < allCacheDatas.Count; i++)
            {
                if (allCacheDatas[i].FilePath.Contains(CACHE_FILE_PATH))
                {
                    _fileCacheClient.DelFileCacheTable(allCacheDatas[i]);
                }
            }
            SqlClient.Instance.Delete<FileCacheData>().Where("isLocal='0' and length(version) > 0").DoCommandAsync(); ;
        }

        /// <summary>
        /// 清除Logo缓存
        /// </summary>
        public void ClearLogoCache()
        {
            _logoCacheClient.CleanLogoDB();
        }

        /// <summary>
        /// 清除本地源资源缓存
        /// </summary>
        public void ClearLocalFileCache()
        {
            List<FileCacheData> allCacheDatas = _fileCacheClient.GetAllCacheDatas();
            for (int i = 0; i < allCacheDatas.Count; i++)
            {
                if (allCacheDatas[i].IsLocal)
                {
                    _fileCacheClient.DelFileCacheTable(allCacheDatas[i]);
                }
            }
            // Every row flagged local is removed, first per row through the client and then by a
            // bulk SQL delete.
            SqlClient.Instance.Delete<FileCacheData>().Where("isLocal='1'").DoCommandAsync(); ;

        }

        /// <summary>
        /// 清除其他缓存
        /// </summary>
        public void ClearOtherCache()
        {
            List<FileCacheData> allCacheDatas = _fileCacheClient.GetAllCacheDatas();
            for (int i = 0; i < allCacheDatas.Count; i++)
            {
                if (allCacheDatas[i].FilePath.Contains(CACHE_OTHER_PATH))
                {
                    _fileCacheClient.DelFileCacheTable(allCacheDatas[i]);
                }
            }
            // Non-local rows with an empty version count as the other cache, the complement of the
            // versioned rows ClearFileCache deletes in bulk.
            SqlClient.Instance.Delete<FileCacheData>().Where("isLocal='0' and length(version) = 0").DoCommandAsync(); ;
        }

        /// <summary>
        /// 清除插件模块缓存
        /// </summary>
        public void ClearPluginCache()
        {
            List<FileCacheData> allCacheDatas = _fileCacheClient.GetAllCacheDatas();
            for (int i = 0; i < allCacheDatas.Count; i++)
            {
                if (allCacheDatas[i].FilePath.Contains(CACHE_PLUGIN_PATH))
                {
                    // Plugin rows are removed only through DelFileDBByID; no bulk SQL delete
                    // follows.
                    _fileCacheClient.DelFileDBByID(allCacheDatas[i].Id, allCacheDatas[i]);
                }
            }

        }

        /// <summary>
        /// Delegates entirely to the two clients; the cache folders on disk are not emptied here.
        /// </summary>
        public void ClearAllCache()
        {
            _fileCacheClient.Clear();
            _logoCacheClient.CleanLogoDB();
        }

        /// <summary>
        /// 获取文件缓存路径
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public string GetFilePathByResourceId(string resourceId, string category, string platform, string version, LODValue lodValue, ResStyle resStyle, bool exactMatch)
        {
            // Returns the absolute path of the matched record, or "" when none matches; whether
            // the file exists on disk is not checked.
            FileCacheData cacheData = FindFileCacheByResourceId(resourceId, category, platform, version, lodValue, resStyle, exactMatch);
            if (cacheData != null)
            {
                return _fileCacheClient.GetDataPath() + cacheData.FilePath;
            }
            return "";
        }

        public List<string> GetFilePathsByResourceId(string resourceId)
        {
            // Collects one absolute path per non-logo record of this id, across all categories,
            // LODs, styles, platforms and versions; an unknown id gives an empty list.
            List<string> result = new List<string>();
            List<FileCacheData> cacheDatas = FindFileCachesByResourceId(resourceId);
            for (int i = 0; i < cacheDatas.Count; i++)
            {
                FileCacheData cacheData = cacheDatas[i];
                string fullPath = _fileCacheClient.GetDataPath() + cacheData.FilePath;
                result.Add(fullPath);
            }


            return result;
        }

        /// <summary>
        /// 获取Logo路径
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public string FindLogoPathByModel(LogoModel model)
        {
            LogoCacheData cacheData = FindLogoCacheByModel(model);
            if (cacheData != null)
            {
                return _logoCacheClient.GetDataPath() + cacheData.LogoPath;
            }
            return "";
        }

        /// <summary>
        /// 获取Logo路径
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public string LogoFilePath(string LocalLogoPath)
        {
            // Only prefixes the logo client's data path; no record lookup is made.
            return _logoCacheClient.GetDataPath() + LocalLogoPath;
        }
        /// <summary>
        /// 通过文件计算的MD5码判断是否本地已经存在
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns>返回存在的资源ID，若本地存在就返回存在的路径</returns>
        public string GetResourceIdByMd5Code(string md5code, string sourcePath, out string filePath)
        {
            filePath = "";

            // Candidates are local rows whose stored MD5 equals md5code; with none, both the id
            // and filePath come back empty.
            List<FileCacheData> allCacheDatas = _fileCacheClient.GetAllCacheDatas();
            List<FileCacheData> dataList = new List<FileCacheData>();
            for (int i = 0; i < allCacheDatas.Count; ++i)
            {
                if (allCacheDatas[i].IsLocal && allCacheDatas[i].Md5Code.CompareTo(md5code) == 0)
                {
                    dataList.Add(allCacheDatas[i]);
                }
            }

            if (dataList.Count == 0)
            {
                filePath = "";
                return "";
            }

            //获取文件后缀名
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(sourcePath);
            string srcExt = "";

            // When the source file is missing its extension stays empty and the first candidate is
            // accepted; otherwise a candidate must have the same extension text from
            // GetExtensionName as the source.
            if (System.IO.File.Exists(sourcePath))
            {
                srcExt = GetFileExtension.GetExtensionName(sourcePath);
            }

            string resId = "";
            string destFilePath = "";
            for (int i = 0; i < dataList.Count; ++i)
            {
                destFilePath = this._fileCacheClient.GetDataPath() + dataList[i].FilePath;
                string destExt = GetFileExtension.GetExtensionName(destFilePath);

                if (string.IsNullOrEmpty(srcExt))
                {
                    resId = dataList[i].ResourceId;
                    break;
                }
                else if (srcExt.CompareTo(destExt) == 0)
                {
                    resId = dataList[i].ResourceId;
                    break;
                }
            }

            filePath = destFilePath;
            return resId;
        }
        public string GetMd5CodeByResourceId(string resourceId)
        {
            // Takes the first row with this id in client order, whatever its category, LOD or logo
            // flag; an unknown id returns "".
            FileCacheData cacheData = _fileCacheClient.GetAllCacheDatas().FirstOrDefault(o => o.ResourceId == resourceId);
            if (cacheData == null)
            {
                return "";
            }
            return cacheData.Md5Code;
        }

        /// <summary>
        /// 通过参数查找文件路径
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="category"></param>
        /// <param name="platform"></param>
        /// <param name="version"></param>
        /// <param name="lod"></param>
        /// <returns></returns>
        public FileCacheData FindFileCacheByResourceId(string resourceId, string category,
            string platform, string version, LODValue lod, ResStyle resStyle, bool exactMatch)
        {
            // Reads every record from the client and narrows the list in memory; ids are compared
            // case-sensitively and logo rows are excluded.
            List<FileCacheData> cacheDatas = _fileCacheClient.GetAllCacheDatas();
            List<FileCacheData> ret = new List<FileCacheData>();

            //根据ResourceId过滤
            for (int i = 0; i < cacheDatas.Count; i++)
            {
                FileCacheData cacheData = cacheDatas[i];
                if (cacheData.ResourceId == resourceId && cacheData.IsLogo == false)
                {
                    ret.Add(cacheData);
                }
            }

            if (ret.Count == 0)
            {
                return null;
            }

            // Empty category and platform get the same defaults SaveFileCache applies, so a call
            // with "" finds rows saved with "".
            if (string.IsNullOrEmpty(category))
            {
                category = GetDefaultCategory();
            }
            if (string.IsNullOrEmpty(platform))
            {
                platform = GetDefaultPlatform();
            }
            // With no version the match ignores version and exactMatch decides whether fallbacks
            // are allowed; LOD and style are always compared by their enum names.
            if (string.IsNullOrEmpty(version))
            {
                if (exactMatch)
                {
                    return ret.FirstOrDefault(o => o.ResourceId == resourceId &&
                                                                         o.Category == category &&
                                                                         o.LodValue == lod.ToString() &&
                                                                         o.StyleValue == resStyle.ToString() &&
                                                                         o.Platform == platform && !o.IsLogo);
                }
                else
                {
                    // Fallback order when not exact: the requested category, then CONFIG_FILE,
                    // then SOURCE_FILE. For example a call with category "" looks for NONE, then
                    // CONFIG_FILE, then SOURCE_FILE rows, each still needing the same LOD, style
                    // and platform.
                    FileCacheData fileDataCache = ret.FirstOrDefault(o => o.ResourceId == resourceId &&
                                                                        o.Category == category && 
                                                                        o.LodValue == lod.ToString() && 
                                                                        o.StyleValue == resStyle.ToString() &&
                                                                        o.Platform == platform && !o.IsLogo);
                    if(fileDataCache == null)
                    {
                        category = FileCategory.CONFIG_FILE.ToString();
                        fileDataCache = ret.FirstOrDefault(o => o.ResourceId == resourceId &&
                                                                        o.Category == category &&
                                                                        o.LodValue == lod.ToString() &&
                                                                        o.StyleValue == resStyle.ToString() &&
                                                                        o.Platform == platform && !o.IsLogo);
                    }

                    if (fileDataCache == null)
                    {
                        category = FileCategory.SOURCE_FILE.ToString();
                        fileDataCache = ret.FirstOrDefault(o => o.ResourceId == resourceId &&
                                                                        o.Category == category &&
                                                                        o.LodValue == lod.ToString() &&
                                                                        o.StyleValue == resStyle.ToString() &&
                                                                        o.Platform == platform && !o.IsLogo);
                    }
                    return fileDataCache;
                }
            }
            else
            {
                // A given version must match exactly and exactMatch is ignored, so no category
                // fallback happens on this branch.
                return ret.FirstOrDefault(o => o.ResourceId == resourceId &&
                                                                         o.Category == category &&
                                                                         o.LodValue == lod.ToString() &&
                                                                         o.StyleValue == resStyle.ToString() &&
                                                                         o.Platform == platform &&
                                                                         o.Version == version && !o.IsLogo);
            }
        }

        /// <summary>
        /// 获取所有缓存
        /// </summary>
        /// <returns></returns>
        public List<FileCacheData> GetAllFileCache()
        {
            return _fileCacheClient.GetAllCacheDatas();
        }
        public List<LogoCacheData> GetAllLogoCache()
        {
            return _logoCacheClient.GetAllCacheDatas();
        }
        public LogoCacheData FindLogoCacheByModel(LogoModel model)
        {
            return _logoCacheClient.FindLogoCacheByModel(model);
        }
        public List<FileCacheData> FindFileCachesByResourceId(string resourceId)
        {
            // Same id and logo filter as FindFileCacheByResourceId, without any further narrowing.
            List<FileCacheData> ret = new List<FileCacheData>();
            List<FileCacheData> cacheDatas = _fileCacheClient.GetAllCacheDatas();
            for (int i = 0; i < cacheDatas.Count; i++)
            {
                if (cacheDatas[i].ResourceId == resourceId && cacheDatas[i].IsLogo == false)
                {
                    ret.Add(cacheDatas[i]);
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取文件路径
        /// </summary>
        /// <param name="cacheData"></param>
        /// <returns></returns>
        public string GetFilePath(FileCacheData cacheData)
        {
            // A null record yields "" rather than an exception.
            if (cacheData != null)
            {
                return _fileCacheClient.GetDataPath() + cacheData.FilePath;
            }
            return "";
        }



        /// <summary>
        /// 关闭数据库，清除SessionId
        /// </summary>
        public void CloseCache()
        {
            // Only the file client is closed; the logo client is not touched here.
            _fileCacheClient.CloseCache();
        }
        /// <summary>
        /// 刷新文件缓存
        /// </summary>
        public void ReFreshCache()
        {
            _fileCacheClient.RefreshCache();
            _logoCacheClient.RefreshCache();
        }

        private string GetDefaultCategory()
        {
            return FileCategory.NONE.ToString();
        }

        private string GetDefaultPlatform()
        {
            string platform = "";
            // Maps the Unity runtime to a cache platform name: macOS player and editor share the
            // IOS name with iPhone, and every other runtime, Windows included, falls back to
            // WINDOWS.
            if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                platform = Platform.ANDROID.ToString();
            }
            else if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.PS4)
            {
                platform = Platform.PS4.ToString();
            }
            else if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer
                || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer
                || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
            {
                platform = Platform.IOS.ToString();
            }
            else
            {
                platform = Platform.WINDOWS.ToString();
            }

            return platform;
        }
        private void CreateDirectory(string path)
        {
            try
            {
                // Paths containing "jar:file" are archive URLs such as Android's packaged assets,
                // which System.IO cannot create, so they are skipped; other errors are logged
                // rather than thrown.
                if (!path.Contains("jar:file"))
                {
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                }
            }
            catch (Exception e)
            {
                MyDebug.Log(string.Format("创建文件夹[{0}]异常，原因[{1}]", path, e.Message), LogType.ERROR);
            }
        }
        private bool DeleteFile(string delFilePath)
        {
            // Returns true only when the file existed and was deleted; a missing file is logged as
            // an error and returns false.
            if (File.Exists(delFilePath))
            {
                try
                {
                    File.Delete(delFilePath);
                }
                catch (Exception e)
                {
                    MyDebug.Log(string.Format("删除文件失败[{0}]异常，原因[{1}]", delFilePath, e.Message), LogType.ERROR);
                    return false;
                }
                return true;
            }
            MyDebug.Log("本地找不到此文件", LogType.ERROR);
            return false;
        }
        private void DeleteDir(string delDir)
        {
            // Deletes the folder with everything in it; a missing folder is ignored and errors are
            // logged.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(delDir);
                if (dir.Exists)
                {
                    dir.Delete(true);
                }
            }
            catch (Exception e)
            {
                MyDebug.Log(string.Format("删除文件夹失败[{0}]异常，原因[{1}]", delDir, e.Message), LogType.ERROR);
            }
        }
    }
}
