using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GarreLor
{
    /// <summary>
    /// Local files in the cache: saves files and folders into the cache's localfile folder (indexed by their MD5, so a
    /// file saved twice is kept once), exports cached resources to a folder with their index (ResCacheData.xml) and
    /// imports such a folder back. Files are copied by CopyFileClient threads; the results come back on the main thread
    /// from Update.
    /// </summary>
    internal class LocalFileCacheMgr
    {
        /// <summary>
        /// Set by ResFactory when a save, export or import ends, so it reports the last progress.
        /// </summary>
        public bool isOver = true;

        private FileCacheMgr fileCacheMgr;
        private readonly CopyFileClient copyClient = new CopyFileClient();
        private readonly Queue<Action> mainThreadWork = new Queue<Action>();

        public void SetFileCacheMgr(FileCacheMgr mgr)
        {
            fileCacheMgr = mgr;
        }

        /// <summary>
        /// Hands the finished checks and copies to their callbacks.
        /// </summary>
        public void Update()
        {
            while (true)
            {
                Action action;
                lock (mainThreadWork)
                {
                    if (mainThreadWork.Count == 0)
                    {
                        break;
                    }
                    action = mainThreadWork.Dequeue();
                }
                action();
            }
            copyClient.Update();
        }

        public float GetCopyProgress(string taskID)
        {
            return copyClient.GetCopyProgress(taskID);
        }

        /// <summary>
        /// "" when path is a file or folder that can be saved, else why not.
        /// </summary>
        public string CheckResPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "路径为空";
            }
            return File.Exists(path) || Directory.Exists(path) ? "" : "资源路径不存在";
        }

        public string GetResMD5(string resID)
        {
            return fileCacheMgr.GetMd5CodeByResourceId(resID);
        }

        public void StopLocalFileCacheTask()
        {
            copyClient.StopCopyTask();
        }

        public void CleanLocalFileDB()
        {
            fileCacheMgr.ClearLocalFileCache();
        }

        public void ClearLocalFileDir()
        {
            fileCacheMgr.CleanCacheFiles(CachePath.LocalFile);
        }

        /// <summary>
        /// Saves the models' files (FilePath) into the cache. A file whose content is cached already keeps its entry;
        /// the others are copied to the localfile folder under the model's resource id (a new one unless it is a GUID).
        /// finish gets each file's id and cached path (each id once unless getDuplicate).
        /// </summary>
        public void AddLocalResToCache(string taskID, List<BasicModel> models, LocalResourcesInfoAddFinishs finish, bool getDuplicate)
        {
            // The sources and MD5s of the files found new, filled by the check before it hands its result over.
            Dictionary<LocalResInfo, CopyFileResult> pending = new Dictionary<LocalResInfo, CopyFileResult>();
            ThreadParam param = new ThreadParam(models, (hasFiles, taskFiles, errMsg) => RunOnMainThread(() =>
            {
                List<LocalResInfo> result = new List<LocalResInfo>();
                foreach (LocalResInfo info in hasFiles)
                {
                    if (getDuplicate || !result.Exists(r => r.m_ResourceId == info.m_ResourceId))
                    {
                        result.Add(info);
                    }
                }
                if (!string.IsNullOrEmpty(errMsg) || taskFiles.Count == 0)
                {
                    finish?.Invoke(result, errMsg);
                    return;
                }
                List<CopyFileResult> copies = new List<CopyFileResult>();
                for (int i = 0; i < taskFiles.Count; i++)
                {
                    copies.Add(pending[taskFiles[i]]);
                }
                Copy(taskID, copies, true, copied =>
                {
                    foreach (CopyFileResult copy in copied._listResult)
                    {
                        LocalResInfo info = taskFiles.Find(t => t.m_ResourceId == copy._GUID);
                        if (string.IsNullOrEmpty(copied._errMsg))
                        {
                            fileCacheMgr.SaveFileCache(Guid.NewGuid().ToString(), info.m_ResourceId, info.m_filePath, info.m_Lod, info.m_Style, info.m_Category, "", "", copy._M5DCode, true);
                            info.m_filePath = fileCacheMgr.GetLocalFileCacheFloder() + Path.GetFileName(info.m_filePath);
                            result.Add(info);
                        }
                    }
                    finish?.Invoke(result, copied._errMsg);
                });
            }), getDuplicate);
            Thread thread = new Thread(() => CheckFiles(param, pending));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// On a worker thread: each file's MD5, and whether the cache holds that content already.
        /// </summary>
        private void CheckFiles(ThreadParam param, Dictionary<LocalResInfo, CopyFileResult> pending)
        {
            List<LocalResInfo> hasFiles = new List<LocalResInfo>();
            List<LocalResInfo> taskFiles = new List<LocalResInfo>();
            Dictionary<string, LocalResInfo> seen = new Dictionary<string, LocalResInfo>();
            string error = "";
            try
            {
                foreach (BasicModel model in param._listFiles)
                {
                    string md5 = Md5Of(model.FilePath);
                    string cachedPath;
                    string resId = fileCacheMgr.GetResourceIdByMd5Code(md5, model.FilePath, out cachedPath);
                    if (!string.IsNullOrEmpty(resId))
                    {
                        hasFiles.Add(new LocalResInfo(resId, cachedPath, model));
                        continue;
                    }
                    LocalResInfo known;
                    if (seen.TryGetValue(md5, out known))
                    {
                        if (param._bDuplicate)
                        {
                            hasFiles.Add(known);
                        }
                        continue;
                    }
                    string id = IsGuid(model.ResourceId) ? model.ResourceId : Guid.NewGuid().ToString();
                    string name = id + (File.Exists(model.FilePath) ? Path.GetExtension(model.FilePath) : "");
                    LocalResInfo info = new LocalResInfo(id, fileCacheMgr.CACHE_LOCALFILE_PATH + name, model);
                    CopyFileResult copy = new CopyFileResult(model, fileCacheMgr.GetLocalFileCacheFloder() + name, md5);
                    copy._GUID = id;
                    pending[info] = copy;
                    seen[md5] = info;
                    taskFiles.Add(info);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            param._finish(hasFiles, taskFiles, error);
        }

        /// <summary>
        /// Copies the cached files of the models (each variant of an id when not byModel) to destPath, keeping their
        /// paths under the cache root, and writes their index there. finish gets the models exported, or null.
        /// </summary>
        public void ExportResCache(string taskID, List<BasicModel> models, string destPath, ExportCacheFinishs finish, bool byModel)
        {
            List<CopyFileResult> copies = new List<CopyFileResult>();
            List<ResCacheData> index = new List<ResCacheData>();
            List<BasicModel> exported = new List<BasicModel>();
            foreach (BasicModel model in models)
            {
                List<FileCacheData> records = new List<FileCacheData>();
                if (byModel)
                {
                    FileCacheData record = fileCacheMgr.FindFileCacheByResourceId(model.ResourceId, model.Category, model.Platform, model.Version, model.Lod, model.resStyle, model.ExactMatch);
                    if (record != null)
                    {
                        records.Add(record);
                    }
                }
                else
                {
                    records.AddRange(fileCacheMgr.FindFileCachesByResourceId(model.ResourceId));
                }
                foreach (FileCacheData record in records)
                {
                    BasicModel source = new BasicModel(record.ResourceId, Parse(record.LodValue, LODValue.LOD0), Parse(record.StyleValue, ResStyle.NONE), record.Category);
                    source.FilePath = fileCacheMgr.GetFilePath(record);
                    copies.Add(new CopyFileResult(source, destPath + record.FilePath, record.Md5Code));
                    index.Add(ToCacheData(taskID, record));
                }
                if (records.Count > 0)
                {
                    exported.Add(model);
                }
            }
            if (copies.Count == 0)
            {
                finish?.Invoke(null, "缓存中找不到要导出的资源");
                return;
            }
            Copy(taskID, copies, true, copied =>
            {
                string error = copied._errMsg;
                if (string.IsNullOrEmpty(error))
                {
                    error = new ResCacheXmlParse().WriteResCacheToXML(destPath, index);
                }
                finish?.Invoke(string.IsNullOrEmpty(error) ? exported : null, error);
            });
        }

        /// <summary>
        /// Imports a folder written by ExportResCache: its files into the cache and its index into the database.
        /// finish gets the resource ids imported, or null.
        /// </summary>
        public void ImportResCache(string taskID, string sourcePath, ImportCacheFinish finish, bool cover)
        {
            Import(taskID, sourcePath, null, cover, false, (datas, error) =>
            {
                List<string> ids = null;
                if (datas != null)
                {
                    ids = new List<string>();
                    foreach (ResCacheData data in datas)
                    {
                        if (!ids.Contains(data.m_ResID))
                        {
                            ids.Add(data.m_ResID);
                        }
                    }
                }
                finish?.Invoke(ids, error);
            });
        }

        /// <summary>
        /// Imports the models' entries of a folder written by ExportResCache (each matching the model's variant when
        /// accurate, else any entry of its id). finish gets the models imported, or null.
        /// </summary>
        public void ImportAppointedResCache(string taskID, string sourcePath, List<BasicModel> models, ImportResFinish finish, bool cover, bool accurate)
        {
            Import(taskID, sourcePath, models, cover, accurate, (datas, error) =>
            {
                List<BasicModel> imported = null;
                if (datas != null)
                {
                    imported = models.FindAll(m => datas.Exists(d => accurate ? d.ExactMatch(m) : d.FuzzyMatch(m)));
                }
                finish?.Invoke(imported, error);
            });
        }

        private void Import(string taskID, string sourcePath, List<BasicModel> models, bool cover, bool accurate, Action<List<ResCacheData>, string> finish)
        {
            List<ResCacheData> datas;
            string error = new ResCacheXmlParse().ReadResCacheFromXML(sourcePath, out datas);
            if (!string.IsNullOrEmpty(error))
            {
                finish(null, error);
                return;
            }
            if (models != null)
            {
                datas = datas.FindAll(d => models.Exists(m => accurate ? d.ExactMatch(m) : d.FuzzyMatch(m)));
            }
            if (datas.Count == 0)
            {
                finish(null, "导入目录中找不到要导入的资源");
                return;
            }
            string root = fileCacheMgr._fileCacheClient.GetDataPath();
            List<CopyFileResult> copies = new List<CopyFileResult>();
            foreach (ResCacheData data in datas)
            {
                BasicModel source = new BasicModel(data.m_ResID, Parse(data.m_LodValue, LODValue.LOD0), Parse(data.m_Style, ResStyle.NONE), data.m_Category);
                source.FilePath = sourcePath + data.m_FilePath;
                copies.Add(new CopyFileResult(source, root + data.m_FilePath, data.m_MD5));
            }
            Copy(taskID, copies, cover, copied =>
            {
                if (!string.IsNullOrEmpty(copied._errMsg))
                {
                    finish(null, copied._errMsg);
                    return;
                }
                foreach (ResCacheData data in datas)
                {
                    fileCacheMgr.SaveFileCache(Guid.NewGuid().ToString(), data.m_ResID, data.m_FilePath, Parse(data.m_LodValue, LODValue.LOD0),
                        Parse(data.m_Style, ResStyle.NONE), data.m_Category, data.m_Platform, data.m_Version, data.m_MD5, data.m_IsLocal);
                }
                finish(datas, "");
            });
        }

        /// <summary>
        /// Copies on a CopyFileClient thread (the destination folders made first); done gets the task on the main
        /// thread.
        /// </summary>
        private void Copy(string taskID, List<CopyFileResult> copies, bool cover, Action<CopyFileParam> done)
        {
            foreach (CopyFileResult copy in copies)
            {
                string folder = Path.GetDirectoryName(copy._DestResPath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
            }
            copyClient.StartCopyResources(taskID, copies, param => done(param), cover);
        }

        private void RunOnMainThread(Action action)
        {
            lock (mainThreadWork)
            {
                mainThreadWork.Enqueue(action);
            }
        }

        private static ResCacheData ToCacheData(string taskID, FileCacheData record)
        {
            ResCacheData data = new ResCacheData();
            data.m_TaskID = taskID;
            data.m_ResID = record.ResourceId;
            data.m_LodValue = record.LodValue;
            data.m_Style = record.StyleValue;
            data.m_Category = record.Category;
            data.m_Platform = record.Platform;
            data.m_FilePath = record.FilePath;
            data.m_Version = record.Version;
            data.m_CreateTime = record.CreateTime;
            data.m_MD5 = record.Md5Code;
            data.m_IsLogo = record.IsLogo;
            data.m_IsLocal = record.IsLocal;
            return data;
        }

        private static T Parse<T>(string text, T fallback) where T : struct
        {
            T value;
            return Enum.TryParse(text, true, out value) ? value : fallback;
        }

        private static bool IsGuid(string text)
        {
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, "^[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The MD5 (hex) of a file, or of a folder's files (their relative paths and contents).
        /// </summary>
        private static string Md5Of(string path)
        {
            using (MD5 md5 = MD5.Create())
            {
                if (File.Exists(path))
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        return Hex(md5.ComputeHash(stream));
                    }
                }
                StringBuilder all = new StringBuilder();
                List<string> files = new List<string>(Directory.GetFiles(path, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    all.Append(file.Substring(path.Length)).Append(':').Append(Md5Of(file)).Append('\n');
                }
                return Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(all.ToString())));
            }
        }

        private static string Hex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }
    }
}
