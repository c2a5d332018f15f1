/*
 * Serves resource files and logos from a local cache or from the server, deciding for each request
 * whether the cached copy is still current. Each request is checked as a GUID and looked up
 * through FileCacheMgr. It is then compared with the server's download info: a cached Version that
 * differs from life_cycle.last_update, or a missing file, leads to a download through DownloadMgr
 * and a new cache record. Dependencies come from a recursive walk over each resource's declared
 * dependency list, and the batch, pre-download and resume flows send one async query per item and
 * count the replies to know when to report. Progress goes to DownloadQueueMgr, and Init must run
 * first because it creates both managers.
 */
using VLHTTPClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;

namespace GarreLor
{
    /// <summary>
    /// Each request keeps its working state in locals captured by its callbacks. The only state
    /// shared between requests is the two managers and the IsOffline and IsCheckUpdate flags.
    /// </summary>
    internal class ResFileMgr
    {

        /// <summary>
        /// GetFileFinished carries one file result and GetLogoFinished a logo result paired with
        /// its model; GetTotalBytesFinished carries a summed size and GetLinkFinished the
        /// dependency list built by GetLinkGuids.
        /// </summary>
        public delegate void GetFileFinished(DownloadData data);
        public delegate void GetLogoFinished(DelegateLogoData data);
        public delegate void GetTotalBytesFinished(ResFileSizeData data);
        public delegate void GetLinkFinished(List<DownloadModel> linkModel);


        /// <summary>
        /// Becomes true once Init has built both managers; while it is true, further Init calls are
        /// ignored.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// When true, the logo and single-file entry points answer only from disk and never contact
        /// the server; a missing file comes back as an error result instead of a download.
        /// </summary>
        public bool IsOffline = false;
        /// <summary>
        /// Init sets this to true. While it is false, a cached file that is not an imported local
        /// record is accepted without comparing its Version to the server's last_update; while it
        /// is true, the server's value decides.
        /// </summary>
        public bool IsCheckUpdate = false;
        /// <summary>
        /// Issues the server info queries and the actual transfers. It is created only in Init, and
        /// nearly every method dereferences it.
        /// </summary>
        private DownloadMgr _downloadMgr;

        /// <summary>
        /// Holds the cache index and folder layout. ChangeCachePath replaces the instance, so a
        /// caller holding the old reference keeps using the previous cache.
        /// </summary>
        public FileCacheMgr _cacheMgr;

        /// <summary>
        /// Builds and initialises both managers on the first call only: dataPath and dbName go to
        /// the cache manager, while the two hosts and fiddlerPort go to the download manager.
        /// </summary>
        public void Init(string csHost, string serverHost, string dataPath, string dbName = "",int fiddlerPort = 0)
        {

            // A repeated call with different arguments changes nothing. Hosts are changed
            // afterwards through SetInit, and the cache location through ChangeCachePath.
            if (!isInit)
            {
                _downloadMgr = new DownloadMgr();
                _downloadMgr.Init(csHost, serverHost, fiddlerPort);

                _cacheMgr = new FileCacheMgr();
                _cacheMgr.Init(dataPath, dbName);

                isInit = true;
                // Turning update checks on here means that, after Init, every non-imported cache
                // hit is checked against the server unless a caller clears the flag.
                IsCheckUpdate = true;
            }
        }



        /// <summary>
        /// Repoints the existing download manager at new hosts. Init must have run first, since
        /// _downloadMgr is only created there.
        /// </summary>
        public void SetInit(string csHost, string serverHost)
        {
            _downloadMgr.SetInit(csHost, serverHost);
        }


        /// <summary>
        ///  下载logo的接口
        /// </summary>
        /// <param name="logoInfo"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        public void GetLogoFilePrivate(DownLoadLogoData logoInfo, ResFileMgr.GetLogoFinished finished = null, Action<DownloadProgress> progressAction = null)
        {

            // Validates in stages and reports every failure as ParameterError through finished.
            // The stages are a null model, then an empty ResourceID, then one that fails IsGuid.
            // Offline mode reads only from disk; otherwise the request goes to GetLogoFile as a
            // high-priority task.
            string Error = "";

            // With no model there is nothing to key the result on, so the error result carries
            // empty ids but still echoes taskID so the caller can match the reply to its request.
            if (logoInfo.logoModel == null)
            {
                MyDebug.Log("传入的logoModel为null ", LogType.WARRNING);
                if (finished != null)
                {
                    DownloadData data = new DownloadData("", "", LODValue.LOD0, "", "", "传入的logoModel为null ", ResStyle.NONE, false);

                    data.ErrorCode = ResFactoryErrorCode.ParameterError;
                    data.TaskID = logoInfo.taskID;

                    DelegateLogoData dle = new DelegateLogoData(data, logoInfo.logoModel);
                    finished.Invoke(dle);
                }
                return;
            }

            // The empty case is tested apart from IsGuid only to give its own message; both
            // failures are reported by the shared block below.
            if (string.IsNullOrEmpty(logoInfo.logoModel.ResourceID))
            {
                MyDebug.Log("传入的GUID为空！", LogType.WARRNING);
                Error = "传入的GUID为空";
            }
            else if (!IsGuid(logoInfo.logoModel.ResourceID))
            {
                MyDebug.Log("传入的GUID不符合规范：：：" + logoInfo.logoModel.ResourceID, LogType.ERROR);
                Error = "传入的GUID不符合规范";
            }

            if (!string.IsNullOrEmpty(Error))
            {
                if (finished != null)
                {
                    DownloadData ddata = new DownloadData("", logoInfo.logoModel.ResourceID, LODValue.LOD0, "", "", Error, ResStyle.NONE, false);
                    ddata.ErrorCode = ResFactoryErrorCode.ParameterError;
                    ddata.TaskID = logoInfo.taskID;
                    DelegateLogoData dle = new DelegateLogoData(ddata, logoInfo.logoModel);
                    finished.Invoke(dle);
                }
                return;
            }

            // GetLogoPathByModel returns an empty string when the file is missing, and that
            // becomes a ResourceNotFound error. On success the progress callback receives a
            // DownloadProgress whose function returns 0, since nothing is transferred.
            if (IsOffline)
            {
                string localpath = GetLogoPathByModel(logoInfo.logoModel);
                DownloadData data = new DownloadData(logoInfo.Id, logoInfo.logoModel.ResourceID, LODValue.LOD0, "", localpath, string.IsNullOrEmpty(localpath) ? "资源不存在" : "", ResStyle.NONE, false);
                data.TaskID = logoInfo.taskID;
                if (!string.IsNullOrEmpty(data.Error))
                {
                    data.ErrorCode = ResFactoryErrorCode.ResourceNotFound;
                }
                DelegateLogoData dle = new DelegateLogoData(data, logoInfo.logoModel);

                if (finished != null)
                {
                    finished.Invoke(dle);
                }
                if (progressAction != null && string.IsNullOrEmpty(data.Error))
                {
                    DownloadProgress dp = new DownloadProgress(() =>
                    {
                        return 0;
                    });
                    progressAction.Invoke(dp);
                }
                return;
            }

            // The wrapper only forwards the result. important is passed as true, so the logo is
            // queued with high priority.
            GetLogoFile(logoInfo, new GetLogoFinished((DelegateLogoData data) => {
                if (finished != null)
                {
                    finished.Invoke(data);
                }

                return;
            }), true, progressAction);
        }
        /// <summary>
        /// 单资源下载
        /// </summary>
        /// <param name="logoInfo">logoInfo</param>
        /// <param name="finished">下载结果的回调</param>
        /// <param name="important">是否设为高优先级</param>
        /// <param name="progressAction">进度的回调</param>
        public void GetLogoFile(DownLoadLogoData logoInfo, GetLogoFinished finished, bool important, System.Action<DownloadProgress> progressAction = null)
        {
            // Looks up the logo's cache record and whether its file is still on disk. The server
            // callback below captures both values, and together they decide which branch answers.
            string localPath = "";
            LogoCacheData logoCache = _cacheMgr.FindLogoCacheByModel(logoInfo.logoModel);
            bool isLoalExits = LocalLogoExists(logoCache, out localPath);

            // A cached logo with update checks off is returned at once, marked as current, without
            // any server query.
            if (isLoalExits)
            {
                if (!IsCheckUpdate)
                {
                    DownloadData tmpInfo = new DownloadData(logoCache.Id, logoInfo.logoModel.ResourceID, LODValue.LOD0, "", localPath, "", ResStyle.NONE, true);
                    tmpInfo.TaskID = logoInfo.taskID;
                    DelegateLogoData tmpData = new DelegateLogoData(tmpInfo, logoInfo.logoModel);
                    if (finished != null)
                    {
                        finished.Invoke(tmpData);
                    }

                    return;
                }
                else
                {

                    // isAlwaysNew answers the caller right away from the cache and clears the
                    // task's progress entry, but still queries the server below. Every later path
                    // that sees isAlwaysNew together with a local file returns silently, so a
                    // refreshed download only updates the cache and the caller is not called back
                    // again.
                    if (logoInfo.logoModel.isAlwaysNew)
                    {
                        DownloadData tmpInfo = new DownloadData(logoCache.Id, logoInfo.logoModel.ResourceID, LODValue.LOD0, "", localPath, "", ResStyle.NONE, true);
                        tmpInfo.TaskID = logoInfo.taskID;
                        DelegateLogoData tmpData = new DelegateLogoData(tmpInfo, logoInfo.logoModel);
                        if (finished != null)
                        {
                            finished.Invoke(tmpData);
                        }
                        DownloadQueueMgr.Instance.SetProgressNull(logoInfo.taskID);
                    }
                }
            }
            // A reply counts as failed when info, tech_info, preview_info or life_cycle is
            // missing, or when error is non-empty; the same completeness test appears in every
            // server callback in this class.
            _downloadMgr._downloadApi.GetDownloadInfo(logoInfo.logoModel.ResourceID, delegate (DownloadBody info, string error)
            {
                if (info == null || info.tech_info == null || info.preview_info == null || info.life_cycle == null || !string.IsNullOrEmpty(error))
                {
                    MyDebug.Log("(下载Logo)_此GUID网络请求NDR失败：" + logoInfo.logoModel.ResourceID);

                    // Each exit path of this callback calls DeleteNetInfo for the resource ID
                    // before it finishes, whatever the outcome.
                    NetResInfoMgr.Instance.DeleteNetInfo(logoInfo.logoModel.ResourceID);

                    if (logoInfo.logoModel.isAlwaysNew && isLoalExits)
                    {
                        return;
                    }


                    // When the query fails but a file is on disk, the cached logo is returned
                    // without an error, so a failed check does not hide a usable logo.
                    if (isLoalExits)
                    {
                        DownloadData logodata = new DownloadData(logoCache.Id, logoInfo.logoModel.ResourceID, LODValue.LOD0, "", localPath, "", ResStyle.NONE, true);
                        logodata.TaskID = logoInfo.taskID;
                        DelegateLogoData dleLogodata = new DelegateLogoData(logodata, logoInfo.logoModel);
                        if (finished != null)
                        {
                            finished.Invoke(dleLogodata);
                            return;
                        }
                    }
                    else
                    {
                        // A failed query becomes a NetError result only when nothing usable is
                        // cached.
                        DownloadData data = new DownloadData(logoInfo.Id, logoInfo.logoModel.ResourceID, LODValue.LOD0, "", "", "网络请求异常（可能原因：传入的GUID在NDR上找不到或者网络连接有问题），本地查找不到对应的资源", ResStyle.NONE, true);
                        data.TaskID = logoInfo.taskID;
                        data.ErrorCode = ResFactoryErrorCode.NetError;
                        DelegateLogoData dleData = new DelegateLogoData(data, logoInfo.logoModel);
                        if (finished != null)
                        {

                            finished.Invoke(dleData);
                            return;
                        }
                    }



                    return;
                }

                // When the server's last_update equals the cached Version, the cached file is
                // current and is returned without downloading.
                if (!logoInfo.logoModel.isAlwaysNew && isLoalExits && logoCache != null)
                {

                    if (logoCache.Version == info.life_cycle.last_update)
                    {
                        DownloadData logodata = new DownloadData(logoCache.Id, logoInfo.logoModel.ResourceID, LODValue.LOD0, "", localPath, "", ResStyle.NONE, true);

                        logodata.TaskID = logoInfo.taskID;
                        DelegateLogoData dleData = new DelegateLogoData(logodata, logoInfo.logoModel);
                        NetResInfoMgr.Instance.DeleteNetInfo(logoInfo.logoModel.ResourceID);
                        if (finished != null)
                        {
                            finished.Invoke(dleData);
                            return;
                        }
                    }
                }

                // A download happens when there is no record, the version changed, or the file is
                // gone; the new file is saved into the logo cache folder.
                if (logoCache == null || logoCache.Version != info.life_cycle.last_update || !isLoalExits)
                {
                    string savePath = _cacheMgr.GetLogoCacheFloder();

                    _downloadMgr.DownloadLogoByGuid(logoInfo, savePath,
                    delegate (DownloadData data)
                    {
                        NetResInfoMgr.Instance.DeleteNetInfo(logoInfo.logoModel.ResourceID);

                        if (data != null && string.IsNullOrEmpty(data.Error) && !string.IsNullOrEmpty(data.LocalPath))
                        {
                            try
                            {
                                // The record stores CACHE_LOGO_PATH plus the bare file name, not
                                // the absolute path; LocalLogoExists later resolves it through
                                // LogoFilePath. A failure while saving is logged, and the download
                                // result is still reported.
                                _cacheMgr.SaveLogoCache(data.Id, data.Version, _cacheMgr.CACHE_LOGO_PATH + GetFileName(data.LocalPath), logoInfo.logoModel);
                            }
                            catch (Exception e)
                            {
                                MyDebug.Log("GetLogoFile Exception:" + e, LogType.WARRNING);
                            }
                        }

                        // The isAlwaysNew branch above has already answered, so the fresh download
                        // is not reported a second time.
                        if (logoInfo.logoModel.isAlwaysNew && isLoalExits)
                        {
                            return;
                        }

                        DelegateLogoData dle = new DelegateLogoData(data, logoInfo.logoModel);
                        if (finished != null)
                        {
                            finished.Invoke(dle);
                        }
                    }, important);
                }
                else
                {

                    // Reached when the cache is current and the caller was already answered,
                    // either by the matching-version block or by the isAlwaysNew branch; only
                    // DeleteNetInfo runs here.
                    NetResInfoMgr.Instance.DeleteNetInfo(logoInfo.logoModel.ResourceID);
                }
            });

        }

        /// <summary>
        /// 单资源下载
        /// </summary>
        /// <param name="model">下载模型</param>
        /// <param name="finished">下载结果的回调</param>
        /// <param name="isAlwaysDown">是否重新下载</param>
        /// <param name="important">是否设为高优先级任务</param>
        /// <param name="progressAction">进度条的回调</param>
        public void GetAssetFilePrivate(string taskID, DownloadModel model, GetFileFinished finished, bool isAlwaysDown, bool important, System.Action<DownloadProgress> progressAction = null)
        {

            // Acts as the front end for a single file request. A null model or a bad ID is
            // reported as ParameterError, together with a progress callback that returns 0.
            // Offline mode answers from disk, and any other request is passed to GetAssetFile as a
            // SingleDownLoad.
            string error = "";
            if (model == null)
            {
                MyDebug.Log("传入的Model为null !", LogType.WARRNING);
                // progressAction is only reached inside this finished check, so a null finished
                // also suppresses the progress report for a null model.
                if (finished != null)
                {
                    DownloadData data = new DownloadData("", "", LODValue.LOD0, "", "", "传入的Model为null ", ResStyle.NONE, false);
                    data.ErrorCode = ResFactoryErrorCode.ParameterError;
                    data.TaskID = taskID;
                    if (progressAction != null)
                    {
                        DownloadProgress dp = new DownloadProgress(() =>
                        {
                            return 0;
                        });
                        progressAction.Invoke(dp);
                    }
                    if (finished != null)
                    {
                        finished.Invoke(data);
                    }
                }
                return;
            }

            if (string.IsNullOrEmpty(model.ResourceId))
            {
                error = "资源GUID为空";
                MyDebug.Log(error, LogType.ERROR);
            }
            else if (!IsGuid(model.ResourceId))
            {
                error = "传入的GUID不符合规范:::" + model.ResourceId;
                MyDebug.Log(error, LogType.ERROR);
            }


            // Unlike the null-model case, this error result keeps the requested ResourceId, Lod
            // and resStyle, so the caller can tell which request failed.
            if (!string.IsNullOrEmpty(error))
            {
                DownloadData ddata = new DownloadData("", model.ResourceId, model.Lod, "", "", error, model.resStyle, false);
                ddata.ErrorCode = ResFactoryErrorCode.ParameterError;
                ddata.TaskID = taskID;
                if (progressAction != null)
                {
                    DownloadProgress dp = new DownloadProgress(() =>
                    {
                        return 0;
                    });
                    progressAction.Invoke(dp);
                }
                if (finished != null)
                {
                    finished.Invoke(ddata);
                }


                return;
            }

            // Offline lookups use GetFilePathByResourceId, which returns an empty string unless
            // the file exists. A missing file is reported with ParameterError, and progress is
            // sent only when a path was found.
            if (IsOffline)
            {
                string localPath = GetFilePathByResourceId(model.ResourceId, model.VrLifeCategory, "", "", model.Lod, model.resStyle, model.ExactMatch);
                DownloadData data = new DownloadData(model.Id, model.ResourceId, model.Lod, "", localPath, string.IsNullOrEmpty(localPath) ? "资源不存在" : "", model.resStyle, false);
                if (!string.IsNullOrEmpty(data.Error))
                {
                    data.ErrorCode = ResFactoryErrorCode.ParameterError;
                }
                data.TaskID = taskID;
                if (finished != null)
                {
                    finished.Invoke(data);
                }
                if (progressAction != null && string.IsNullOrEmpty(data.Error))
                {
                    DownloadProgress dp = new DownloadProgress(() =>
                    {
                        return 0;
                    });
                    progressAction.Invoke(dp);
                }
                return;
            }


            // model.Id becomes the result Id, and isAlwaysDown and important are passed through
            // unchanged.
            GetAssetFile(taskID, model.Id, model,

            new GetFileFinished(
            (DownloadData data) =>
            {
                finished?.Invoke(data);
            }
            ), isAlwaysDown, important, InterFaceType.SingleDownLoad);
        }

        /// <summary>
        ///  一个资源下载
        /// </summary>
        /// <param name="q_taskID">下载任务的TaskId</param>
        /// <param name="id">下载任务的Id</param>
        /// <param name="model">下载的模型</param>
        /// <param name="finished">回调</param>
        /// <param name="isAlwaysDown">是否覆盖下载</param>
        /// <param name="important">是否设置为重要继续下载的优先级</param>
        /// <param name="interfaceType">传入的接口类型</param>
        public void GetAssetFile(string q_taskID, string id, DownloadModel model, GetFileFinished finished, bool isAlwaysDown, bool important, InterFaceType interfaceType)
        {

            // Resolves one file for the single, batch and pre-download flows. interfaceType
            // decides two things: whether the file's size is credited to the task queue, and
            // whether a combined resource also fetches its config file.
            string Error = "";

            // A null model is treated like an empty ID. The error result carries empty ids, unlike
            // GetAssetFilePrivate, which keeps the requested ones.
            if (model == null || string.IsNullOrEmpty(model.ResourceId))
            {
                Error = "资源GUID为空";
                MyDebug.Log(Error, LogType.WARRNING);
            }
            else if (!IsGuid(model.ResourceId))
            {
                Error = "传入的GUID不符合规范:::" + model.ResourceId;
                MyDebug.Log(Error, LogType.ERROR);
            }

            if (!string.IsNullOrEmpty(Error))
            {
                DownloadData data = new DownloadData("", "", LODValue.LOD0, "", "", Error, ResStyle.NONE, false);

                data.ErrorCode = ResFactoryErrorCode.ParameterError;
                data.TaskID = q_taskID;
                if (finished != null)
                {
                    finished.Invoke(data);
                }

                return;

            }

            // The cache is searched by ID, category, LOD, style and ExactMatch, with empty
            // platform and version arguments. IsLocalFileExists returns false for a null record or
            // a missing file, so isLoalExits being true implies that cacheData is non-null.
            FileCacheData cacheData = _cacheMgr.FindFileCacheByResourceId(model.ResourceId, model.VrLifeCategory, "", "", model.Lod, model.resStyle, model.ExactMatch);
            string fileapath = "";
            bool isLoalExits = IsLocalFileExists(cacheData, out fileapath);

            if (isLoalExits && cacheData != null)
            {
                // Records flagged IsLocal are returned without any server query, even with update
                // checks on, so a download never replaces them.
                if (cacheData.IsLocal)
                {
                    DownloadData resultdata = new DownloadData(id, model.ResourceId, model.Lod, "", fileapath, "", model.resStyle, false);
                    resultdata.TaskID = q_taskID;
                    if (finished != null)
                    {
                        finished.Invoke(resultdata);
                    }


                    return;
                }
                else
                {

                    // With update checks off, the cached file is accepted as it is. For batch and
                    // pre-download tasks, UpdatePreDownData first credits the file's size to the
                    // task; it runs before DeleteNetInfo, and because no tech info is passed it
                    // reads the stored info through FindResourceInfo.
                    if (!IsCheckUpdate)
                    {
                        if (interfaceType.CompareTo(InterFaceType.PreDownLoad) == 0 || interfaceType.CompareTo(InterFaceType.BatchDownLoad) == 0)
                        {
                            UpdatePreDownData(q_taskID, model, interfaceType);
                            NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);
                        }


                        DownloadData resultdata1 = new DownloadData(cacheData.Id, model.ResourceId, model.Lod, cacheData.Version, fileapath, "", model.resStyle, true, cacheData.Platform, cacheData.Category);
                        resultdata1.TaskID = q_taskID;

                        if (finished != null)
                        {
                            finished.Invoke(resultdata1);

                        }


                        return;
                    }
                    else
                    {
                        //必须重新下载的情况
                        if (isAlwaysDown)
                        {
                            // isAlwaysDown with update checks on: the caller gets the cached copy
                            // now and the task's progress entry is cleared, but the server is
                            // still queried below and a download may follow. Later paths that see
                            // isAlwaysDown together with a local file return without calling back
                            // again.
                            if (interfaceType.CompareTo(InterFaceType.PreDownLoad) == 0 || interfaceType.CompareTo(InterFaceType.BatchDownLoad) == 0)
                            {
                                UpdatePreDownData(q_taskID, model, interfaceType);

                            }

                            DownloadQueueMgr.Instance.SetProgressNull(q_taskID);
                            DownloadData resultdata = new DownloadData(cacheData.Id, model.ResourceId, model.Lod, cacheData.Version, fileapath, "", model.resStyle, true, cacheData.Platform, cacheData.Category);
                            resultdata.TaskID = q_taskID;

                            if (finished != null)
                            {
                                finished.Invoke(resultdata);
                            }
                        
                      
                        }
                    }
                }

            }


            // From here on, the server's info decides. A failed query is handled first, and the
            // outcome depends on whether a file is on disk and on isAlwaysDown.
            _downloadMgr._downloadApi.GetDownloadInfo(model.ResourceId, delegate (DownloadBody info, string error)
            {
                if (info == null || info.tech_info == null || info.preview_info == null || info.life_cycle == null || !string.IsNullOrEmpty(error))
                {
                    MyDebug.Log("(下载资源)此GUID请求网络失败：：：" + model.ResourceId, LogType.ERROR);

                    NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);

                    // The isAlwaysDown branch above has already answered the caller, so a failed
                    // check stays silent.
                    if (isAlwaysDown && isLoalExits)
                    {
                        return;
                    }

                    // When the network fails but a file is usable, the cached copy is returned
                    // with isLocalNew false, which marks it as not confirmed current.
                    if (isLoalExits & !isAlwaysDown)
                    {


                        DownloadData resultdata = new DownloadData(id, model.ResourceId, model.Lod, cacheData.Version, fileapath, "", model.resStyle, false, cacheData.Platform, cacheData.Category);
                        resultdata.TaskID = q_taskID;
                        if (finished != null)
                        {
                            MyDebug.Log("网络请求异常，使用本地资源 === ");
                            finished.Invoke(resultdata);

                        }
                        return;

                    }
                    else
                    {

                        // Only when no file is on disk does a failed query become a NetError
                        // result.
                        DownloadData resultdata = new DownloadData(id, model.ResourceId, model.Lod, "", "", "网络请求异常（可能原因：传入的GUID在NDR上找不到或者网络连接有问题），本地查找不到对应的资源", model.resStyle, false);
                        resultdata.ErrorCode = ResFactoryErrorCode.NetError;
                        resultdata.TaskID = q_taskID;

                        if (finished != null)
                        {
                            finished.Invoke(resultdata);
                        }
                        return;
                    }

                }

                // For a single download, the matched tech item's size is passed to
                // UpdateBatchProgressBytes, but only when that item has a download location.
                if (interfaceType.CompareTo(InterFaceType.SingleDownLoad) == 0)
                {
                    DownloadBody.Tech_infoItem tiItem = GetResTechItemInfo(info.tech_info, model.VrLifeCategory, model.Lod, model.resStyle, model.ExactMatch);
                    if (tiItem != null)
                    {
                        if (!string.IsNullOrEmpty(tiItem.location))
                        {
                            DownloadQueueMgr.Instance.UpdateBatchProgressBytes(q_taskID, tiItem.size);
                        }
                    }
                }




                //预下载支持带依赖文件下载中的xml下载
                if (interfaceType.CompareTo(InterFaceType.PreDownLoad) == 0)
                {
                    // In pre-download mode, a combined resource (see IsCombineRes) needs its
                    // config file as well as the main file. The config record is looked up with
                    // ExactMatch on. If it is missing, stale or off disk, it is downloaded under a
                    // fresh GUID used as its Id and saved to the cache, with no callback to the
                    // caller.
                    if (IsCombineRes(info.tech_info))
                    {
                        string saveVrlifeCate = model.VrLifeCategory;
                        string savepath = "";
                        FileCacheData TempcacheData = _cacheMgr.FindFileCacheByResourceId(model.ResourceId, FileCategory.CONFIG_FILE.ToString(), "", "", model.Lod, model.resStyle, true);

                        bool TempisLoalExits = IsLocalFileExists(TempcacheData, out savepath);
                        //下载xml资源
                        if (TempcacheData == null || TempcacheData.Version != info.life_cycle.last_update || !TempisLoalExits)
                        {
                            string savePaths = _cacheMgr.GetFileCacheFloder();
                            string ID = Guid.NewGuid().ToString();

                            // The shared model's category is switched to CONFIG_FILE for this call
                            // and restored right after it, so one model object drives both the
                            // config download and the main download.
                            model.VrLifeCategory = FileCategory.CONFIG_FILE.ToString();

                            _downloadMgr.DownloadAssetByGuid(q_taskID, ID, model, savePaths, delegate (DownloadData data)
                            {

                                if (data != null && string.IsNullOrEmpty(data.Error) && !string.IsNullOrEmpty(data.LocalPath))
                                {
                                    _cacheMgr.SaveFileCache(ID, model.ResourceId, _cacheMgr.CACHE_FILE_PATH + GetFileName(data.LocalPath), model.Lod, model.resStyle
                                     , data.VrLifeCategory, "", data.Version, "", false);

                                }
                            }, important);
                        }

                        // After the category is restored, the main file is looked up again with
                        // ExactMatch forced on, and the model keeps ExactMatch true afterwards.
                        // cacheData and isLoalExits are refreshed for the checks below.
                        model.VrLifeCategory = saveVrlifeCate;
                        model.ExactMatch = true;
                        cacheData = _cacheMgr.FindFileCacheByResourceId(model.ResourceId, model.VrLifeCategory, "", "", model.Lod, model.resStyle, true);
                        isLoalExits = IsLocalFileExists(cacheData, out fileapath);
                    }
                }

                // If the Version equals last_update, the file is on disk and isAlwaysDown is off,
                // the cached copy is returned marked as current. For batch and pre-download tasks,
                // progress is first credited from the fresh tech info.
                if (cacheData != null)
                {
                    if (cacheData.Version == info.life_cycle.last_update)
                    {
                        if (isLoalExits && !isAlwaysDown)
                        {

                            if (interfaceType.CompareTo(InterFaceType.PreDownLoad) == 0 || interfaceType.CompareTo(InterFaceType.BatchDownLoad) == 0)
                            {

                                UpdatePreDownData(q_taskID, model, interfaceType, info.tech_info);

                            }

                            DownloadData resultdata = new DownloadData(cacheData.Id, model.ResourceId, model.Lod, cacheData.Version, fileapath, "", model.resStyle, true, cacheData.Platform, cacheData.Category);
                            resultdata.TaskID = q_taskID;
                            NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);
                            if (finished != null)
                            {
                                finished.Invoke(resultdata);
                                return;
                            }
                        }
                    }
                }

                // All other cases download into the file cache folder. For example, a record with
                // Version A while the server reports B is downloaded, and so is a record whose
                // file was deleted, whatever its Version.
                if (cacheData == null || !isLoalExits || cacheData.Version != info.life_cycle.last_update)
                {

                    string savePath =  _cacheMgr.GetFileCacheFloder();
                   
                    _downloadMgr.DownloadAssetByGuid(q_taskID, id, model, savePath, delegate (DownloadData data)
                    {

                        NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);


                        if (data != null && string.IsNullOrEmpty(data.Error) && !string.IsNullOrEmpty(data.LocalPath))
                        {
                            // The record stores CACHE_FILE_PATH plus the bare file name, together
                            // with the category and Version the download reports, so the next
                            // lookup compares that Version with the server's again.
                            _cacheMgr.SaveFileCache(id, model.ResourceId, _cacheMgr.CACHE_FILE_PATH + GetFileName(data.LocalPath), model.Lod, model.resStyle
                            , data.VrLifeCategory, "", data.Version, "", false);

                        }
                        // With isAlwaysDown and a local file, the caller already holds the cached
                        // copy, so the refreshed download only updates the cache.
                        if (isAlwaysDown && isLoalExits)
                        {
                            return;
                        }


                        if (finished != null)
                        {
                            finished.Invoke(data);
                        }



                    }, important);
                }
                else
                {
                    // The cache is current and the caller was answered earlier, either by the
                    // current-version block or, under isAlwaysDown, by the early answer; no
                    // download is needed.
                    NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);
                }




            });

        }

        /// <summary>
        /// 多资源下载
        /// </summary>
        /// <param name="taskID">下载任务的id</param>
        /// <param name="models">下载的模型列表</param>
        /// <param name="finished">回调</param>
        /// <param name="isAlwaysDown">是否必须下载</param>
        /// <param name="bPreDownload">是否预下载的接口调用</param>
        /// <param name="isTwoCallback">是否可以两次回调（true的话是分开矫正回调，false是一起矫正回调）</param>
        public void GetAssetFiles(string taskID, List<DownloadModel> models, GetFilesFinished finished, bool isAlwaysDown, bool bPreDownload, bool isTwoCallback = false)
        {

            // A null or empty list reports null rather than an empty list.
            if (models == null || models.Count == 0)
            {
                if (finished != null)
                {
                    finished.Invoke(null);
                }
                return;
            }
            // The count is taken once up front and compared with the reply counters below, so the
            // list must not change while its items are resolving.
            int tmpModelCount = 0;
            tmpModelCount = models.Count;

            List<DownloadData> needDown = new List<DownloadData>();

            // For a normal batch, the sizes of all items are summed first without failing fast.
            // Each item is then resolved through GetAssetFile as a high-priority BatchDownLoad.
            if (!bPreDownload)
            {
                //count不完整或者有缺失的情况下，需要在下完全部资源再进行矫正
                GetTotalBytes(models, delegate (ResFileSizeData result)
                {
                    if (result == null || !result.isSuccess)
                    {
                        List<DownloadData> tmpSet = new List<DownloadData>();
                        if (finished != null)
                        {
                            finished.Invoke(tmpSet);
                        }


                        return;
                    }
                    // Byte-based progress is used only when every item's size resolved; otherwise
                    // progress falls back to counting finished items below.
                    if (result.bCountCorrect)
                    {

                        DownloadQueueMgr.Instance.UpdateBatchProgressBytes(taskID, result.bytes);
                    }
                    // successCount counts results without an error, and comeBackCount counts every
                    // result, so the final report fires once all items have answered, even if some
                    // of them failed.
                    int successCount = 0;
                    int comeBackCount = 0;
                    for (int i = 0; i < models.Count; i++)
                    {
                        GetAssetFile(taskID, models[i].Id, models[i], delegate (DownloadData infoDatas)
                        {

                            comeBackCount++;

                            // With isTwoCallback, results whose isLocalNew is true are left out.
                            // GetAssetFile sets that flag on cached answers it accepts without
                            // downloading, except for imported IsLocal records.
                            if (isTwoCallback)
                            {
                                if (!infoDatas.isLocalNew)
                                {
                                    needDown.Add(infoDatas);
                                }
                            }
                            else
                            {
                                needDown.Add(infoDatas);
                            }

                            if (string.IsNullOrEmpty(infoDatas.Error))
                            {
                                successCount++;
                            }
                            // Count-based progress. For example, with 4 items and bCountCorrect
                            // false, the third success is reported as 3 of 4.
                            if (!result.bCountCorrect)
                            {
                                DownloadQueueMgr.Instance.UpdateBatchProgressBySpecial(taskID, successCount, tmpModelCount);
                            }

                            //完成后的矫正
                            if (successCount.CompareTo(tmpModelCount) == 0)
                            {
                                // When every item has succeeded, progress is set to the full count
                                // once more, so it ends at the total in either mode.
                                DownloadQueueMgr.Instance.UpdateBatchProgressBySpecial(taskID, successCount, tmpModelCount);

                            }

                            // The batch reports only after the last reply, with the progress stage
                            // marked finish, and passes every collected result.
                            if (tmpModelCount == comeBackCount)
                            {
                                ProgressCheck.ProgressBatchGet(null, successCount, tmpModelCount, taskID, "finish");
                                finished.Invoke(needDown);
                            }
                        }, isAlwaysDown, true, InterFaceType.BatchDownLoad);
                    }


                }, false);
            }
            else
            {
                // Pre-download mode skips the size pass and the success bookkeeping. It reports
                // once the collected list reaches the input count.
                for (int i = 0; i < models.Count; i++)
                {
                    GetAssetFile(taskID, models[i].Id, models[i], delegate (DownloadData infoDatas)
                    {
                        needDown.Add(infoDatas);

                        if (tmpModelCount == needDown.Count)
                        {
                            finished(needDown);
                        }
                    }, isAlwaysDown, true, InterFaceType.PreDownLoad);
                }

            }
        }


        /// <summary>
        /// 通过Url下载文件
        /// </summary>
        /// <param name="taskID">任务Id</param>
        /// <param name="id">下载的Id</param>
        /// <param name="url">资源的Url</param>
        /// <param name="finished">Url的下载回调</param>
        /// <param name="isAlwaysDown">是否覆盖相同路径资源</param>
        /// <param name="important">是否为重要资源</param>
        /// <param name="resStyle">额外追加的标识</param>
        public void GetFileByUrl(string taskID, string id, string url, GetFileFinished finished, bool isAlwaysDown, bool important, ResStyle resStyle, System.Action<DownloadProgress> progressAction = null)
        {

            // A URL is cached like a resource, with the URL text as its resource id.
            // IsLocalFileExist looks it up with the default category and the running platform.
            string localpath = "";
            if (IsLocalFileExist(url, "", "", LODValue.LOD0, out localpath, resStyle))
            {
                // A cache hit returns at once, without checking whether the content behind the URL
                // has changed.
                DownloadData data = new DownloadData(id, url, LODValue.LOD0, "", localpath, "", resStyle, false);
                data.TaskID = taskID;
                if (finished != null)
                {
                    finished.Invoke(data);
                }


                return;
            }

            // A miss downloads into the other-cache folder. On success, the file is saved under
            // CACHE_OTHER_PATH plus its file name, with empty category, platform and version
            // fields.
            string savePath = _cacheMgr.GetOtherCacheFloder();
            _downloadMgr.DownloadByUrl(taskID, id, url, savePath, delegate (DownloadData data)
            {
                if (data != null && string.IsNullOrEmpty(data.Error) && !string.IsNullOrEmpty(data.LocalPath))
                {
                    _cacheMgr.SaveFileCache(id, url, _cacheMgr.CACHE_OTHER_PATH + GetFileName(data.LocalPath), LODValue.LOD0, resStyle, "", "", "", "", false);

                }

                if (finished != null)
                {
                    finished.Invoke(data);
                }


            }, important, resStyle);
        }


        /// <summary>
        /// 资源任务下载的进度计算
        /// </summary>
        /// <param name="existFiles">当前下载完的资源数量</param>
        /// <param name="totalFiles">总资源数量</param>
        /// <returns>资源任务下载的进度（0-1）</returns>
        public float DownLoadListProgress(int existFiles, int totalFiles)
        {
            // Returns existFiles divided by totalFiles, capped at 1 and rounded to two decimals; a
            // total below 1 gives 0. For example, 3 of 7 gives 0.4285…, reported as 0.43, and 9 of
            // 7 gives 1.
            float tmp_EF = existFiles;
            float tmp_TF = totalFiles;

            if (tmp_TF < 1)
            {
                return 0f;
            }

            return (float)Math.Round(Math.Min(tmp_EF / tmp_TF, 1f), 2);
        }

        /// <summary>
        /// 判断资源是否存在本地
        /// </summary>
        /// <param name="model">资源模型</param>
        /// <param name="cacheData">缓存数据</param>
        /// <returns>本地文件的地址</returns>
        public string JudgeDatasLocal(DownloadModel model, out FileCacheData cacheData)
        {
            // Makes two lookups: first the record, then the path the cache manager builds for the
            // same keys. The path is returned only if that file exists, and an empty string
            // otherwise, but cacheData is set even when the file is missing.
            cacheData = _cacheMgr.FindFileCacheByResourceId(model.ResourceId, model.VrLifeCategory, "", "", model.Lod, model.resStyle, model.ExactMatch);
            if (cacheData != null)
            {
                string localPath = _cacheMgr.GetFilePathByResourceId(model.ResourceId, model.VrLifeCategory, "", "", model.Lod, model.resStyle, model.ExactMatch);
                if (!string.IsNullOrEmpty(localPath) && System.IO.File.Exists(localPath))
                {
                    return localPath;
                }
            }
            return "";
        }


        /// <summary>
        /// 根据信息获取本地资源的绝对路径（offline模式）
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="category"></param>
        /// <param name="platform"></param>
        /// <param name="version"></param>
        /// <param name="lodValue"></param>
        /// <param name="resStyle"></param>
        /// <param name="exactMatch"></param>
        /// <returns></returns>
        public string GetFilePathByResourceId(string resourceId, string category, string platform, string version, LODValue lodValue, ResStyle resStyle, bool exactMatch)
        {

            // File.Exists is also false for a null or empty path, so a lookup miss returns an
            // empty string as well.
            string localPath = _cacheMgr.GetFilePathByResourceId(resourceId, category, platform, version, lodValue, resStyle, exactMatch);
            if (!File.Exists(localPath))
            {
                MyDebug.Log("(查找本地缓存)找不到对应的资源:::" + resourceId, LogType.WARRNING);
                return "";
            }
            return localPath;


        }

        public string GetLogoPathByModel(LogoModel model)
        {
            // When the file is missing, the log names the model's logo type, camera position and
            // size, so the missing variant can be identified.
            string localPath = _cacheMgr.FindLogoPathByModel(model);
            if (!File.Exists(localPath))
            {
                MyDebug.Log("(查找本地缓存)本地缺失对应的Logo资源：" + model.ResourceID + "   " + model.MultiLogoType.ToString() + "_" + model.CameraPosition.ToString()+"_"+model.SizeValue.ToString(), LogType.WARRNING);
                return "";
            }
            return localPath;

        }


        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="model">资源模型</param>
        /// <returns>true为删除成功</returns>
        public bool DelFileCachePrivate(BasicModel model)
        {

            // A null model, or a ResourceId that fails IsGuid, returns false without touching the
            // cache; otherwise the cache manager's result is returned.
            if (model == null)
            {
                MyDebug.Log("(删除资源)传入参数为空", LogType.WARRNING);
                return false;
            }
            //ID格式不规范就释放资源
            if (!IsGuid(model.ResourceId))
            {
                MyDebug.Log("(删除资源)传入GUID不合法", LogType.WARRNING);
                return false;
            }

            return _cacheMgr.DelFileCache(model);
        }


        public bool DelFileCacheByModel(DownloadModel model)
        {

            // Uses the same guard as DelFileCachePrivate but calls the cache manager's model-based
            // delete; DeleteCacheWhenStop uses this for FILE tasks.
            if (model == null)
            {
                MyDebug.Log("(删除资源)传入参数为空", LogType.WARRNING);
                return false;
            }
            //ID格式不规范就释放资源
            if (!IsGuid(model.ResourceId))
            {
                MyDebug.Log("(删除资源)传入GUID不合法", LogType.WARRNING);
                return false;
            }


            return _cacheMgr.DelFileCacheByModel(model);
        }

        /// <summary>
        /// 删除Logo资源
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool DelLogoRes(LogoModel model)
        {
            // Requires a non-empty ResourceID in GUID form. The cache manager chooses which logo
            // variant to delete from the whole model.
            if (model == null || string.IsNullOrEmpty(model.ResourceID))
            {
                MyDebug.Log("(删除Logo)传入的参数（GUID）不能为空", LogType.WARRNING);
                return false;
            }

            if (!IsGuid(model.ResourceID))
            {
                MyDebug.Log("(删除Logo)资源ID格式不规范", LogType.WARRNING);
                return false;
            }

            return _cacheMgr.DelLogoCache(model);
        }


        /// <summary>
        /// 通过Url删除资源
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool DeleFileByUrl(string url)
        {

            // Only an empty URL is rejected. No GUID check applies, because URL entries are keyed
            // by the URL text.
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            return _cacheMgr.DeleFileByUrl(url);
        }
        /// <summary>
        /// 是否是Guid 
        /// </summary>
        /// <param name="str">需要判断的字符串</param>
        /// <returns></returns>
        public bool IsGuid(string str)
        {
            // Accepts only the dashed 8-4-4-4-12 hex layout, in either letter case. For example,
            // 1234abcd-0000-4abc-9def-0123456789ab passes, while the same digits without dashes or
            // wrapped in braces fail.
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            Match match = Regex.Match(str, "^[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}$",
                         RegexOptions.IgnoreCase);
            return match.Success;
        }


        /// <summary>
        /// 查找资源是否已经存在
        /// </summary>
        /// <param name="modelInfo"></param>
        /// <param name="finished"></param>
        /// <returns></returns>
        public void IsResExist(BasicModel modelInfo, CheckResExistFinish finished)
        {
            // Answers whether a resource and all of its dependencies are on disk. The root check
            // is synchronous, so if the root file is missing the answer is false without any
            // server query.
            if (!File.Exists(GetFilePathByResourceId(modelInfo.ResourceId, modelInfo.Category, modelInfo.Platform, modelInfo.Version, modelInfo.Lod, modelInfo.resStyle, modelInfo.ExactMatch)))
            {
                finished.Invoke(false);
                return;
            }

            // GetLinkGuids adds pending dependencies to listModelInfo and marks visited IDs in
            // isCheck. It calls back several times, and only a call made while listModelInfo is
            // empty carries the complete list.
            List<DownloadModel> listModelInfo = new List<DownloadModel>();

            DownloadModel upmodesl = new DownloadModel(modelInfo.ResourceId, modelInfo.Lod, modelInfo.resStyle, modelInfo.Category);
            upmodesl.ExactMatch = modelInfo.ExactMatch;
            Dictionary<string, bool> isCheck = new Dictionary<string, bool>();

            GetLinkGuids(upmodesl, delegate (List<DownloadModel> GetListfinish)
            {
                if (GetListfinish != null)
                {

                    if (listModelInfo.Count == 0)
                    {
                        // The walk has settled, so the visited set is emptied.
                        isCheck.Clear();
                        isCheck = null;

                        if (GetListfinish.Count == 0)
                        {
                            finished(true);
                            return;
                        }

                        // ParsingInfo keeps entries whose first field is not a GUID, so this pass
                        // rejects the whole set if any single entry is malformed.
                        bool isAll = true;
                        for (int i = 0; i < GetListfinish.Count; i++)
                        {
                            if (!IsGuid(GetListfinish[i].ResourceId))
                            {
                                isAll = false;
                            }
                        }
                        if (!isAll)
                        {
                            for (int i = 0; i < GetListfinish.Count; i++)
                            {
                                NetResInfoMgr.Instance.DeleteNetInfo(GetListfinish[i].ResourceId);
                            }
                            finished(false);
                            return;
                        }

                        // Each dependency gets its own server query, and CheckNum counts the
                        // replies. The answer is sent when the count reaches the list size. isExit
                        // is false if any query failed or any required file was missing.
                        if (GetListfinish.Count > 0)
                        {
                            int CheckNum = 0;
                            bool isExit = true;
                            for (int i = 0; i < GetListfinish.Count; i++)
                            {
                                DownloadModel prmodel = GetListfinish[i];

                                _downloadMgr._downloadApi.GetDownloadInfo(prmodel.ResourceId, delegate (DownloadBody checkDataInfo, string checkError)
                                {
                                    CheckNum++;
                                    if (checkDataInfo == null || checkDataInfo.life_cycle == null || !string.IsNullOrEmpty(checkError))
                                    {
                                        MyDebug.Log("网络异常", LogType.WARRNING);
                                        isExit = false;
                                    }

                                    //判断xml下载的三类资源是否已经完整
                                    if (checkDataInfo != null && checkDataInfo.tech_info != null && IsCombineRes(checkDataInfo.tech_info))
                                    {

                                        // For a combined resource, the config file must exist too.
                                        // The main file is then looked up with ExactMatch forced
                                        // on, which changes the shared model object.
                                        string savepath = "";
                                        FileCacheData TempcacheData = _cacheMgr.FindFileCacheByResourceId(prmodel.ResourceId, FileCategory.CONFIG_FILE.ToString(), "", "", prmodel.Lod, prmodel.resStyle, true);
                                        bool TempisLoalExits = IsLocalFileExists(TempcacheData, out savepath);
                                        if (!TempisLoalExits)
                                        {
                                            MyDebug.Log("预下载的列表资源中本地xml资源有缺失", LogType.WARRNING);
                                            isExit = false;
                                        }

                                        prmodel.ExactMatch = true;

                                    }

                                    if (!File.Exists(GetFilePathByResourceId(prmodel.ResourceId, prmodel.VrLifeCategory, "", "", prmodel.Lod, prmodel.resStyle, prmodel.ExactMatch)))
                                    {
                                        isExit = false;
                                    }

                                    NetResInfoMgr.Instance.DeleteNetInfo(prmodel.ResourceId);

                                    if (CheckNum == GetListfinish.Count)
                                    {
                                        finished(isExit);
                                        CheckNum = 0;
                                    }

                                });

                            }
                        }

                    }
                }
            }, listModelInfo, isCheck);

        }


        /// <summary>
        /// 查找资源是否需要请求更新
        /// </summary>
        public void CheckResNeedUpdate(BasicModel resModel, CheckResExistFinish infoData)
        {
            // Answers true when the server has a newer version of the resource or of any
            // dependency, or when a dependency file is missing. An invalid ID, an uncached or
            // imported resource, or a network failure answers false.
            if (!IsGuid(resModel.ResourceId))
            {
                MyDebug.Log("资源ID格式有误，不用更新", LogType.WARRNING);
                infoData.Invoke(false);
                return;
            }

            FileCacheData cacheData = _cacheMgr.FindFileCacheByResourceId(resModel.ResourceId, resModel.Category, "", "", resModel.Lod, resModel.resStyle, resModel.ExactMatch);
            string fileapath = "";

            if (!IsLocalFileExists(cacheData, out fileapath))
            {
                MyDebug.Log("本地无此资源，不用更新", LogType.WARRNING);
                infoData.Invoke(false);
                return;
            }

            if (cacheData.IsLocal)
            {
                MyDebug.Log("此资源是本地导入缓存的资源,不需要检查", LogType.WARRNING);
                infoData.Invoke(false);

                return;
            }


            _downloadMgr._downloadApi.GetDownloadInfo(resModel.ResourceId, delegate (DownloadBody info, string error)
            {
                if (info == null || info.tech_info == null || info.preview_info == null || info.life_cycle == null || !string.IsNullOrEmpty(error))
                {
                    MyDebug.Log("网络异常", LogType.WARRNING);
                    infoData.Invoke(false);

                    return;
                }
                // The root's own version is compared first; a mismatch answers true without
                // walking the dependencies.
                bool returldata = (cacheData.Version == info.life_cycle.last_update) ? false : true;
                if (returldata)
                {
                    infoData.Invoke(returldata);
                    return;
                }



                // The dependency walk follows the same pattern as in IsResExist: act only once the
                // pending list is empty, and reject the set if any ID is malformed.
                List<DownloadModel> listModelInfo = new List<DownloadModel>();

                DownloadModel upmodesl = new DownloadModel(resModel.ResourceId, resModel.Lod, resModel.resStyle, resModel.Category);
                upmodesl.ExactMatch = resModel.ExactMatch;
                Dictionary<string, bool> isCheck = new Dictionary<string, bool>();

                GetLinkGuids(upmodesl, delegate (List<DownloadModel> GetListfinish)
                {
                    if (GetListfinish != null)
                    {

                        if (listModelInfo.Count == 0)
                        {
                            isCheck.Clear();
                            isCheck = null;

                            if (GetListfinish.Count == 0)
                            {
                                infoData.Invoke(false);

                                return;
                            }

                            bool isAll = true;
                            for (int i = 0; i < GetListfinish.Count; i++)
                            {
                                if (!IsGuid(GetListfinish[i].ResourceId))
                                {
                                    isAll = false;
                                }
                            }
                            if (!isAll)
                            {
                                for (int i = 0; i < GetListfinish.Count; i++)
                                {
                                    NetResInfoMgr.Instance.DeleteNetInfo(GetListfinish[i].ResourceId);
                                }
                                infoData.Invoke(false);
                                return;
                            }

                            if (GetListfinish.Count > 0)
                            {
                                int CheckCount = 0;
                                bool isNeedUpdate = false;
                                for (int i = 0; i < GetListfinish.Count; i++)
                                {
                                    DownloadModel prmodel = GetListfinish[i];

                                    // For each dependency, a failed query answers false at once. A
                                    // combined resource sets isNeedUpdate when its config file is
                                    // missing or stale. A missing main file answers true at once.
                                    // Otherwise, a Version that differs from last_update sets
                                    // isNeedUpdate.
                                    _downloadMgr._downloadApi.GetDownloadInfo(prmodel.ResourceId, delegate (DownloadBody checkDataInfo, string checkError)
                                    {
                                        if (checkDataInfo == null || checkDataInfo.life_cycle == null || !string.IsNullOrEmpty(checkError))
                                        {
                                            MyDebug.Log("网络异常", LogType.WARRNING);
                                            infoData.Invoke(false);

                                            NetResInfoMgr.Instance.DeleteNetInfo(prmodel.ResourceId);
                                            return;
                                        }

                                        if (IsCombineRes(checkDataInfo.tech_info))
                                        {
                                            string savepath = "";
                                            FileCacheData TempcacheData = _cacheMgr.FindFileCacheByResourceId(prmodel.ResourceId, FileCategory.CONFIG_FILE.ToString(), "", "", prmodel.Lod, prmodel.resStyle, true);

                                            bool TempisLoalExits = IsLocalFileExists(TempcacheData, out savepath);
                                            if (!TempisLoalExits)
                                            {
                                                MyDebug.Log("预下载的列表资源中本地资源xml有缺失", LogType.WARRNING);
                                                isNeedUpdate = true;
                                            }
                                            else if (TempcacheData.Version != checkDataInfo.life_cycle.last_update)
                                            {
                                                isNeedUpdate = true;
                                            }
                                            prmodel.ExactMatch = true;
                                        }

                                        FileCacheData cacheData1 = _cacheMgr.FindFileCacheByResourceId(prmodel.ResourceId, prmodel.VrLifeCategory, "", "", prmodel.Lod, prmodel.resStyle, prmodel.ExactMatch);

                                        // The early returns skip the CheckCount increment, so once
                                        // one of them has answered, the count never reaches the
                                        // list size and the closing callback does not fire.
                                        bool isLoalExits = IsLocalFileExists(cacheData1, out fileapath);
                                        if (!isLoalExits)
                                        {
                                            MyDebug.Log("预下载的列表资源中本地资源有缺失", LogType.WARRNING);
                                            infoData.Invoke(true);
                                            return;
                                        }

                                        if (cacheData1.Version != checkDataInfo.life_cycle.last_update)
                                        {
                                            isNeedUpdate = true;
                                        }

                                        NetResInfoMgr.Instance.DeleteNetInfo(prmodel.ResourceId);

                                        CheckCount++;
                                        if (CheckCount == GetListfinish.Count)
                                        {
                                            infoData.Invoke(isNeedUpdate);
                                        }

                                    });

                                }
                            }
                        }
                    }
                }, listModelInfo, isCheck);
            });
        }



        /// <summary>
        /// 预下载单资源的方法
        /// </summary>
        /// <param name="taskID">下载的任务Id</param>
        /// <param name="model">下载的模型数据</param>
        /// <param name="finished">下载完的回调</param>
        /// <param name="progressAction">进度的回调</param>
        /// <returns></returns>
        public string PreDownLoad(string taskID, DownloadModel model, GetListFilesFinished finished, Action<ProgressData> progressAction)
        {

            // Queues a pre-download of a resource and its whole dependency tree under taskID, and
            // returns taskID before any of that work finishes. finished later receives true only
            // if the root and every dependency downloaded without error. Invalid input returns an
            // empty string after reporting false and zero progress.
            if (model == null || !IsGuid(model.ResourceId))
            {
                MyDebug.Log("资源ID格式有误", LogType.WARRNING);
                if (finished != null)
                {
                    finished(false);
                }
                if (progressAction != null)
                {
                    ProgressData pdata = new ProgressData();
                    pdata.downloadedBytes = 0;
                    pdata.totalDownloadedBytes = 0;
                    pdata.progress = 0;
                    progressAction.Invoke(pdata);
                }

                return "";
            }



            // The task is registered before the dependency walk, with only the root as a FILE
            // entry; dependencies are added as PreFile entries once they are known.
            List<ResDownloadTask> ListResTasks = new List<ResDownloadTask>();
            ResDownloadTask resInfo = new ResDownloadTask(model.Id);
            resInfo.ResParamenterGet.resType = ResType.FILE;
            resInfo.ResParamenterGet.fileModel = model;
            ListResTasks.Add(resInfo);

            TaskItem taskItem = new TaskItem(taskID);
            taskItem.ResTasks = ListResTasks;
            taskItem.GetProgress.InterfaceTypeGet = InterFaceType.PreDownLoad;
            taskItem.GetProgress.PreProgressAction = progressAction;

            DownloadQueueMgr.Instance.AddDownLoadTask(taskID, taskItem);

            List<DownloadModel> listModel = new List<DownloadModel>();

            Dictionary<string, bool> isCheck = new Dictionary<string, bool>();

            GetLinkGuids(model, delegate (List<DownloadModel> GetListfinish)
            {
                if (GetListfinish != null)
                {
                    if (listModel.Count == 0)
                    {
                        isCheck.Clear();
                        isCheck = null;
                        //检查传入的ID的格式是否有问题来判断是否是旧版的包
                        bool isAll = true;
                        for (int i = 0; i < GetListfinish.Count; i++)
                        {
                            if (!IsGuid(GetListfinish[i].ResourceId))
                            {
                                isAll = false;
                            }
                        }
                        // A single malformed dependency ID fails the whole pre-download, and an
                        // empty ProgressData is sent to reset the caller's progress.
                        if (!isAll)
                        {
                            for (int i = 0; i < GetListfinish.Count; i++)
                            {
                                NetResInfoMgr.Instance.DeleteNetInfo(GetListfinish[i].ResourceId);
                            }
                            if (finished != null)
                            {
                                finished(false);
                            }

                            if (progressAction != null)
                            {

                                ProgressData pdata = new ProgressData();
                                progressAction.Invoke(pdata);
                            }


                            return;
                        }






                        // The walk may list the root itself as a dependency, so matching entries
                        // are removed and the root is downloaded only once, by the call below. The
                        // category takes part in the match only when the root uses ExactMatch.
                        for (int i = 0; i < GetListfinish.Count; i++)
                        {
                            DownloadModel mm = GetListfinish[i];
                            if (!model.ExactMatch)
                            {
                                if (mm.ResourceId == model.ResourceId && mm.Lod == model.Lod && mm.resStyle == model.resStyle)
                                {
                                    GetListfinish.Remove(mm);
                                }
                            }
                            else
                            {
                                if (mm.ResourceId == model.ResourceId && mm.Lod == model.Lod && mm.resStyle == model.resStyle && mm.VrLifeCategory == model.VrLifeCategory)
                                {
                                    GetListfinish.Remove(mm);
                                }
                            }

                        }


               
                        // The size pass covers the dependencies plus the root and runs in
                        // fail-fast pre-download mode, so one unresolved item aborts the whole
                        // task before anything downloads.
                        List<DownloadModel> tempListNeedDownLoad = new List<DownloadModel>();

                        for (int i = 0; i < GetListfinish.Count; i++)
                        {
                            tempListNeedDownLoad.Add(GetListfinish[i]);
                        }
                        tempListNeedDownLoad.Add(model);
                        GetTotalBytes(tempListNeedDownLoad, delegate (ResFileSizeData result)
                        {
                            if (result == null || !result.isSuccess)
                            {
                                if (finished != null)
                                {
                                    for (int i = 0; i < GetListfinish.Count; i++)
                                    {
                                        NetResInfoMgr.Instance.DeleteNetInfo(GetListfinish[i].ResourceId);
                                    }
                                    MyDebug.Log("获取下载总字节数出现错误", LogType.WARRNING);
                                    finished.Invoke(false);

                                }

                                if (progressAction != null)
                                {
                                    ProgressData pdata = new ProgressData();
                                    progressAction.Invoke(pdata);
                                }

                                return;
                            }
                            // The summed byte count is passed to the queue as the task's byte
                            // total.
                            DownloadQueueMgr.Instance.UpdateBatchProgressBytes(taskID, result.bytes);
                            // The root is fetched first as PreDownLoadOne, and the model's
                            // bPreDownUseReturnRes flag is passed as isAlwaysDown.
                            GetAssetFile(taskID, model.Id, model, delegate (DownloadData infoData)
                            {
                                if (!string.IsNullOrEmpty(infoData.Error))
                                {
                                    MyDebug.Log("传入的GUID（本身下载）就出现错误：" + infoData.Error, LogType.WARRNING);

                                    if (finished != null)
                                    {
                                        finished.Invoke(false);
                                    }

                                    //失败的时候置空返回
                                    if (infoData.Error.CompareTo("下载任务中断") != 0)
                                    {
                                        // An interrupted download still reports false, but it
                                        // skips the progress reset, so the caller's progress is
                                        // not zeroed.
                                        if (progressAction != null)
                                        {
                                            ProgressData pdata = new ProgressData();
                                            progressAction.Invoke(pdata);
                                        }
                                    }

                                    return;

                                }

                                // When the root is the only item, success is reported with
                                // progress 1 and the full byte count. Both calls sit inside the
                                // finished null check, so without finished no progress is sent
                                // either.
                                if (GetListfinish.Count == 0)
                                {
                                    if (finished != null)
                                    {
                                        finished.Invoke(true);


                                        if (progressAction != null)
                                        {

                                            ProgressData pdata = new ProgressData();
                                            pdata.downloadedBytes = result.bytes;
                                            pdata.totalDownloadedBytes = result.bytes;
                                            pdata.progress = 1;
                                            progressAction.Invoke(pdata);
                                        }

                                        return;
                                    }
                                }
                                else
                                {
                                    bool SuccessDownLoad = true;

                                    // Each dependency gets a fresh GUID as its Id and is added to
                                    // the task as a PreFile entry. The queue is updated before
                                    // GetAssetFiles starts, so their progress lands on entries
                                    // that already exist.
                                    for (int i = 0; i < GetListfinish.Count; i++)
                                    {
                                        string ID = Guid.NewGuid().ToString();
                                        GetListfinish[i].Id = ID;
                                        ResDownloadTask preResInfo = new ResDownloadTask(ID);
                                        preResInfo.ResParamenterGet.resType = ResType.PreFile;
                                        preResInfo.ResParamenterGet.fileModel = GetListfinish[i];
                                        ListResTasks.Add(preResInfo);
                                    }

                                    taskItem.ResTasks = ListResTasks;
                                    DownloadQueueMgr.Instance.UpdateDownloadTasks(taskID, taskItem);

                                    // GetAssetFiles runs in pre-download mode and collects every
                                    // result; a single result with an error makes the whole
                                    // pre-download fail.
                                    GetAssetFiles(taskID, GetListfinish, delegate (List<DownloadData> listInfos)
                                    {

                                        if (listInfos.Count > 0)
                                        {
                                            for (int i = 0; i < listInfos.Count; i++)
                                            {
                                                if (!string.IsNullOrEmpty(listInfos[i].Error))
                                                {
                                                    MyDebug.Log("预下载依赖的GUID：" + listInfos[i].ResourceId + "。下载中错误的信息为：" + listInfos[i].Error, LogType.WARRNING);

                                                    SuccessDownLoad = false;
                                                }
                                            }
                                        }

                                        if (SuccessDownLoad)
                                        {
                                            if (progressAction != null)
                                            {
                                                ProgressData pdata = new ProgressData();
                                                pdata.downloadedBytes = result.bytes;
                                                pdata.totalDownloadedBytes = result.bytes;
                                                pdata.progress = 1;
                                                progressAction.Invoke(pdata);
                                            }
                                        }

                                        finished(SuccessDownLoad);
                                    }, model.bPreDownUseReturnRes, true, false);
                                }
                            }, model.bPreDownUseReturnRes, true, InterFaceType.PreDownLoadOne);
                        }, true);

                    }
                }
                else
                {
                    // A null list from the walk is treated as a failure to parse the dependency
                    // info.
                    MyDebug.Log("解析依赖出错（可能原因:资源依赖的信息格式不对！）", LogType.WARRNING);

                    if (finished != null)
                    {
                        finished(false);
                    }

                    if (progressAction != null)
                    {

                        ProgressData pdata = new ProgressData();
                        progressAction.Invoke(pdata);
                    }

                    return;
                }
            }, listModel, isCheck);


            // taskID is returned immediately; the outcome arrives later through finished and
            // progressAction.
            return taskID;
        }

        /// <summary>
        /// 删除预下载资源
        /// </summary>
        /// <param name="modelInfo"></param>
        public void DelPreDownloadCache(BasicModel modelInfo, Action<bool> finished)
        {
            // Deletes the cached root and then every dependency found by GetLinkGuids, including
            // the config files of combined resources. The root's deletion result is reported only
            // when there are no dependencies. With dependencies, the final callback passes true
            // once every query has replied, whatever the individual deletions returned.
            if (modelInfo == null || !IsGuid(modelInfo.ResourceId))
            {
                MyDebug.Log("传入参数不合法", LogType.WARRNING);
                finished?.Invoke(false);
                return;
            }

            bool isSuccess = DelFileCachePrivate(modelInfo);

            List<DownloadModel> listModelInfo = new List<DownloadModel>();

            DownloadModel upmodesl = new DownloadModel(modelInfo.ResourceId, modelInfo.Lod, modelInfo.resStyle, modelInfo.Category);
            upmodesl.ExactMatch = modelInfo.ExactMatch;
            Dictionary<string, bool> isCheck = new Dictionary<string, bool>();

            GetLinkGuids(upmodesl, delegate (List<DownloadModel> callBack)
            {
                if (callBack != null)
                {
                    if (listModelInfo.Count == 0)
                    {

                        isCheck.Clear();
                        isCheck = null;

                        if (callBack.Count == 0)
                        {
                            finished.Invoke(isSuccess);
                            return;
                        }

                        if (callBack.Count > 0)
                        {
                            int CheckNum = 0;
                            for (int i = 0; i < callBack.Count; i++)
                            {
                                DownloadModel prmodel = callBack[i];

                                _downloadMgr._downloadApi.GetDownloadInfo(prmodel.ResourceId, delegate (DownloadBody checkDataInfo, string checkError)
                                {

                                    // A failed query is only logged. The dependency's main record
                                    // is still deleted, but its config file is removed only when
                                    // tech info arrived and showed a combined resource.
                                    CheckNum++;
                                    if (checkDataInfo == null || checkDataInfo.life_cycle == null || !string.IsNullOrEmpty(checkError))
                                    {
                                        MyDebug.Log("网络异常", LogType.WARRNING);
                                    }
                                    //判断xml下载的三类资源是否已经完整
                                    if (checkDataInfo != null && checkDataInfo.tech_info != null && IsCombineRes(checkDataInfo.tech_info))
                                    {
                                        BasicModel tempModel = new BasicModel(prmodel.ResourceId, prmodel.Lod, prmodel.resStyle, FileCategory.CONFIG_FILE, true);
                                        DelFileCachePrivate(tempModel);
                                        prmodel.ExactMatch = true;
                                    }

                                    BasicModel delModel = new BasicModel(prmodel.ResourceId, prmodel.Lod, prmodel.resStyle, prmodel.VrLifeCategory);
                                    delModel.ExactMatch = prmodel.ExactMatch;
                                    DelFileCachePrivate(delModel);

                                    NetResInfoMgr.Instance.DeleteNetInfo(prmodel.ResourceId);
                                    if (CheckNum == callBack.Count)
                                    {
                                        finished.Invoke(true);
                                        CheckNum = 0;
                                    }

                                });
                            }
                        }


                    }
                }

            }, listModelInfo, isCheck);
        }


        /// <summary>
        /// 获取多资源的总字节数
        /// </summary>
        /// <param name="listModels">查询的资源列表</param>
        /// <param name="callBack">回调</param>
        public void GetFilesTotalSize(List<DownloadModel> listModels, GetFileBytesFinished callBack)
        {
            // Sums the download sizes of a list of resources, one server query per item, and
            // reports once a size or an error has been recorded for every item. A failed item
            // contributes 0 and carries its own error text, and the batch error is set if any item
            // failed. An empty list makes no query and never calls back.
            double totalBytes = 0;
            List<SingleModelSize> listSizes = new List<SingleModelSize>();
            bool isSuccess = true;
            for (int i = 0; i < listModels.Count; i++)
            {
                DownloadModel model = listModels[i];
                _downloadMgr._downloadApi.GetDownloadInfo(model.ResourceId, delegate (DownloadBody info, string error)
                {
                    if (info == null || info.tech_info == null || info.preview_info == null || info.life_cycle == null || !string.IsNullOrEmpty(error))
                    {
                        MyDebug.Log("网络请求异常（可能原因：传入的GUID在NDR上找不到或者网络连接有问题::" + model.ResourceId, LogType.ERROR);

                        string tmpErr = "网络请求异常（可能原因：传入的GUID在NDR上找不到或者网络连接有问题";
                        SingleModelSize tmpSingle = new SingleModelSize(model.ResourceId, 0, tmpErr);

                        listSizes.Add(tmpSingle);
                        isSuccess = false;
                    }
                    else
                    {
                        // The size comes from the tech item that matches the model's category,
                        // LOD, style and ExactMatch; an item without a location counts as failed.
                        DownloadBody.Tech_infoItem tiItem = GetResTechItemInfo(info.tech_info, model.VrLifeCategory, model.Lod, model.resStyle, model.ExactMatch);
                        if (tiItem == null || string.IsNullOrEmpty(tiItem.location))
                        {
                            isSuccess = false;
                            string tmpErr = "传入的参数找不到对应的下载链接";
                            SingleModelSize tmpSingle = new SingleModelSize(model.ResourceId, 0, tmpErr);
                            listSizes.Add(tmpSingle);
                        }
                        else
                        {
                            string tmpErr = "";
                            SingleModelSize tmpSingle = new SingleModelSize(model.ResourceId, tiItem.size, tmpErr);
                            listSizes.Add(tmpSingle);
                            totalBytes += tiItem.size;
                        }
                    }


                    // listSizes grows by one entry per reply, so this test passes once, on the
                    // last reply.
                    if (listModels.Count == listSizes.Count)
                    {
                        string tmpErr = "";
                        if (!isSuccess)
                        {
                            tmpErr = "此批次请求总字节数有问题，具体请查看每个资源情况";
                        }
                        FilesByteSize tmpFiles = new FilesByteSize(totalBytes, tmpErr, listSizes);
                        if (callBack != null)
                        {
                            callBack.Invoke(tmpFiles);
                        }
                        return;
                    }

                });
            }

        }



        /// <summary>
        /// 继续下载功能（旧版）
        /// </summary>
        /// <param name="taskItem"></param>
        /// <param name="finished"></param>
        /// <param name="callbask"></param>
        public void TaskDownLoadContinue(TaskItem taskItem, GetDataFinished finished, Action<ProgressData> callbask)
        {
            // Resumes a stored task by re-running each entry according to its ResType and
            // collecting one DataInfo per reply. When the collected count equals the task count,
            // the task state becomes Success if no result has an ErrorMsg and Failded otherwise,
            // and finished receives the whole set.
            List<ResDownloadTask> listTasks = taskItem.ResTasks;

            // An empty task reports its stored progress and an error result, then continues; the
            // loop below does nothing for it.
            if (listTasks.Count == 0)
            {
                ProgressData pdata = new ProgressData();
                pdata.progress = taskItem.GetProgress.DataBytes.progress;
                if (callbask != null)
                {
                    callbask.Invoke(pdata);
                }

                ContinueDatas datasCallbackFinish = new ContinueDatas();
                datasCallbackFinish.Error = "此时为启动状态";
                if (finished != null)
                {
                    finished.Invoke(datasCallbackFinish);
                }
            }

            // Progress is now routed to callbask through PreProgressAction, and the single and
            // batch progress callbacks are cleared.
            taskItem.GetProgress.PreProgressAction = callbask;
            taskItem.GetProgress.SingledownLoadProgress = null;
            taskItem.GetProgress.BatchDownLoadProgress = null;
            ContinueDatas datasCallback = new ContinueDatas();
            datasCallback.Error = "";
            // The FILE and LOGO branches share successCount. It drives count-based progress when
            // the task is a batch whose byte total is 0.
            int successCount = 0;

            for (int i = 0; i < listTasks.Count; i++)
            {
                ResType resType = listTasks[i].ResParamenterGet.resType;
                switch (resType)
                {
                    case ResType.PreFile:
                        ContinueGetAssetFile(taskItem.TaskID, listTasks[i].ResParamenterGet.fileModel, ResType.PreFile, delegate (DataInfo data)
                        {
                            if (data != null)
                            {
                                datasCallback.DataInfos.Add(data);
                            }
                            // Completion compares the number of collected results with the task
                            // count, and only non-null results are added. The error scan then
                            // walks the results in the order they arrived.
                            if (datasCallback.DataInfos.Count == listTasks.Count)
                            {


                                bool isSucessAll = true;
                                for (int s = 0; s < listTasks.Count; s++)
                                {
                                    if (!string.IsNullOrEmpty(datasCallback.DataInfos[s].ErrorMsg))
                                    {
                                        datasCallback.Error = "继续下载结果有错误";
                                        isSucessAll = false;
                                        break;
                                    }
                                }

                                if (isSucessAll)
                                {
                                    DownloadQueueMgr.Instance.ChangeTaskState(taskItem.TaskID, ResDownloadStatus.Success, true, taskItem);
                                }
                                else
                                {
                                    DownloadQueueMgr.Instance.ChangeTaskState(taskItem.TaskID, ResDownloadStatus.Failded, false, taskItem);
                                }

                                if (finished != null)
                                {
                                    finished.Invoke(datasCallback);
                                }



                            }

                        });

                        break;
                    case ResType.FILE:
                        ContinueGetAssetFile(taskItem.TaskID, listTasks[i].ResParamenterGet.fileModel, ResType.FILE, delegate (DataInfo data)
                        {
                            if (data != null)
                            {
                                datasCallback.DataInfos.Add(data);
                            }

                            if (string.IsNullOrEmpty(data.ErrorMsg))
                            {
                                successCount++;
                            }

                            // A batch whose byte total is 0 reports progress by the count of
                            // finished items; for example, 2 of 5 files done is reported as 2
                            // against 5.
                            if (taskItem.GetProgress.InterfaceTypeGet.CompareTo(InterFaceType.BatchDownLoad) == 0 && taskItem.GetProgress.DataBytes.totalDownloadedBytes == 0)
                            {
                                DownloadQueueMgr.Instance.UpdateBatchProgressBySpecial(taskItem.TaskID, successCount, listTasks.Count, taskItem);
                            }

                            if (datasCallback.DataInfos.Count == listTasks.Count)
                            {

                                bool isSucessAll = true;
                                for (int s = 0; s < listTasks.Count; s++)
                                {
                                    if (!string.IsNullOrEmpty(datasCallback.DataInfos[s].ErrorMsg))
                                    {
                                        datasCallback.Error = "继续下载结果有错误";
                                        isSucessAll = false;
                                        break;
                                    }
                                }

                                if (isSucessAll)
                                {
                                    DownloadQueueMgr.Instance.ChangeTaskState(taskItem.TaskID, ResDownloadStatus.Success, true, taskItem);
                                }
                                else
                                {
                                    DownloadQueueMgr.Instance.ChangeTaskState(taskItem.TaskID, ResDownloadStatus.Failded, false, taskItem);
                                }

                                if (finished != null)
                                {
                                    finished.Invoke(datasCallback);
                                }



                            }

                        });

                        break;
                    case ResType.LOGO:
                        // The logo request is rebuilt from the stored model, with the task entry's
                        // ID as its Id so the result maps back to that entry.
                        DownLoadLogoData logodata = new DownLoadLogoData(listTasks[i].ResParamenterGet.logoModel, taskItem.TaskID);
                        logodata.Id = listTasks[i].ID;
                        ContinueGetLogoFile(logodata, delegate (DataInfo data)
                        {
                            if (data != null)
                            {
                                datasCallback.DataInfos.Add(data);
                            }

                            if (string.IsNullOrEmpty(data.ErrorMsg))
                            {
                                successCount++;
                            }
                            if (taskItem.GetProgress.InterfaceTypeGet.CompareTo(InterFaceType.BatchDownLoad) == 0 && taskItem.GetProgress.DataBytes.totalDownloadedBytes == 0)
                            {
                                DownloadQueueMgr.Instance.UpdateBatchProgressBySpecial(taskItem.TaskID, successCount, listTasks.Count, taskItem);
                            }

                            if (datasCallback.DataInfos.Count == listTasks.Count)
                            {

                                bool isSucessAll = true;
                                for (int s = 0; s < listTasks.Count; s++)
                                {
                                    if (!string.IsNullOrEmpty(datasCallback.DataInfos[s].ErrorMsg))
                                    {
                                        datasCallback.Error = "继续下载结果有错误";
                                        isSucessAll = false;
                                        break;
                                    }
                                }

                                if (isSucessAll)
                                {
                                    DownloadQueueMgr.Instance.ChangeTaskState(taskItem.TaskID, ResDownloadStatus.Success, true, taskItem);
                                }
                                else
                                {
                                    DownloadQueueMgr.Instance.ChangeTaskState(taskItem.TaskID, ResDownloadStatus.Failded, false, taskItem);
                                }

                              
                                if (finished != null)
                                {
                                    finished.Invoke(datasCallback);
                                }
                            }
                        });

                        break;
                    case ResType.URL:

                        // URL entries reuse GetFileByUrl with important set, and its DownloadData
                        // is converted into a DataInfo.
                        GetFileByUrl(taskItem.TaskID, listTasks[i].ID, listTasks[i].ResParamenterGet.Url, delegate (DownloadData data)
                        {
                            if (data != null)
                            {
                                DataInfo infoData = new DataInfo(data.ResourceId, data.LocalPath, data.Error);
                                datasCallback.DataInfos.Add(infoData);
                            }

                            if (datasCallback.DataInfos.Count == listTasks.Count)
                            {

                                bool isSucessAll = true;
                                for (int s = 0; s < listTasks.Count; s++)
                                {
                                    if (!string.IsNullOrEmpty(datasCallback.DataInfos[s].ErrorMsg))
                                    {
                                        datasCallback.Error = "继续下载结果有错误";
                                        isSucessAll = false;
                                        break;
                                    }
                                }

                                if (isSucessAll)
                                {
                                    DownloadQueueMgr.Instance.ChangeTaskState(taskItem.TaskID, ResDownloadStatus.Success, true, taskItem);
                                }
                                else
                                {
                                    DownloadQueueMgr.Instance.ChangeTaskState(taskItem.TaskID, ResDownloadStatus.Failded, false, taskItem);
                                }

                                if (finished != null)
                                {
                                    finished.Invoke(datasCallback);
                                }
                            }
                        }, true, true, ResStyle.NONE);

                        break;
                }
            }
        }

        #region DownLoad
        private void ContinueGetAssetFile(string taskID, DownloadModel model, ResType resType, GetInfoFinish finish)
        {

            // Resumes one file. Unlike GetAssetFile, it always queries the server first, even for
            // imported IsLocal records, so a network failure yields a NetError result even when
            // the file is on disk.
            DataInfo callbackData = new DataInfo();
            string Error = "";

            //ID格式不规范就不继续走接口
            if (model == null || string.IsNullOrEmpty(model.ResourceId))
            {
                Error = "资源GUID为空";
                MyDebug.Log(Error, LogType.WARRNING);
            }

            else if (!IsGuid(model.ResourceId))
            {
                Error = "传入的GUID不符合规范";
                MyDebug.Log(Error, LogType.WARRNING);
            }

            if (!string.IsNullOrEmpty(Error))
            {
                callbackData.ResourceID = "";
                callbackData.LocalPath = "";
                callbackData.ErrorMsg = Error;
                callbackData.ErrorCode = ResFactoryErrorCode.ParameterError;
                callbackData.Id = "";

                if (finish != null)
                {
                    finish(callbackData);
                }
                return;
            }




            FileCacheData cacheData = _cacheMgr.FindFileCacheByResourceId(model.ResourceId, model.VrLifeCategory, "", "", model.Lod, model.resStyle, model.ExactMatch);
            string fileapath = "";
            bool isLoalExits = IsLocalFileExists(cacheData, out fileapath);


            _downloadMgr._downloadApi.GetDownloadInfo(model.ResourceId, delegate (DownloadBody info, string error)
            {

                if (info == null || info.tech_info == null || info.preview_info == null || info.life_cycle == null || !string.IsNullOrEmpty(error))
                {
                    NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);
                    callbackData.ResourceID = model.ResourceId;
                    callbackData.LocalPath = "";
                    callbackData.ErrorMsg = "网络异常";
                    callbackData.ErrorCode = ResFactoryErrorCode.NetError;
                    callbackData.Id = model.Id;
                    if (finish != null)
                    {
                        finish.Invoke(callbackData);
                    }

                    return;
                }


                if (isLoalExits && cacheData != null)
                {


                    //支持xml依赖资源下载
                    InterFaceType tmpInterfaceType = InterFaceType.SingleDownLoad;
                    // For PreFile entries of a combined resource, a missing or stale config file
                    // is fetched in the background with no callback. The main file is then looked
                    // up again with ExactMatch forced on.
                    if (resType.CompareTo(ResType.PreFile) == 0)
                    {
                        tmpInterfaceType = InterFaceType.PreDownLoad;
                        if (IsCombineRes(info.tech_info))
                        {
                            string saveVrlifeCate = model.VrLifeCategory;
                            string savepath = "";
                            FileCacheData TempcacheData = _cacheMgr.FindFileCacheByResourceId(model.ResourceId, FileCategory.CONFIG_FILE.ToString(), "", "", model.Lod, model.resStyle, true);

                            bool TempisLoalExits = IsLocalFileExists(TempcacheData, out savepath);
                            //下载xml资源
                            if (TempcacheData == null || !TempisLoalExits || TempcacheData.Version != info.life_cycle.last_update)
                            {
                                string savePaths = _cacheMgr.GetFileCacheFloder();
                                string ID = Guid.NewGuid().ToString();

                                model.VrLifeCategory = FileCategory.CONFIG_FILE.ToString();

                                _downloadMgr.DownloadAssetByGuid(taskID, ID, model, savePaths, delegate (DownloadData data)
                                {

                                    if (data != null && string.IsNullOrEmpty(data.Error) && !string.IsNullOrEmpty(data.LocalPath))
                                    {
                                        _cacheMgr.SaveFileCache(ID, model.ResourceId, _cacheMgr.CACHE_FILE_PATH + GetFileName(data.LocalPath), model.Lod, model.resStyle
                                         , data.VrLifeCategory, "", data.Version, "", false);

                                    }
                                }, true);
                            }

                            model.VrLifeCategory = saveVrlifeCate;
                            model.ExactMatch = true;
                            cacheData = _cacheMgr.FindFileCacheByResourceId(model.ResourceId, model.VrLifeCategory, "", "", model.Lod, model.resStyle, true);
                            isLoalExits = IsLocalFileExists(cacheData, out fileapath);
                        }
                    }





                    if (cacheData != null && isLoalExits)
                    {
                        // A local file is accepted when update checks are off, when it is an
                        // imported record, or when its Version matches last_update; the entry's
                        // progress is credited before the result is sent.
                        if (!IsCheckUpdate || cacheData.IsLocal || cacheData.Version == info.life_cycle.last_update)
                        {
                            //预下载进度计数
                            UpdatePreDownData(taskID, model, tmpInterfaceType, info.tech_info);

                            NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);
                            callbackData.ResourceID = model.ResourceId;
                            callbackData.LocalPath = fileapath;
                            callbackData.ErrorMsg = "";
                            callbackData.Id = model.Id;
                            if (finish != null)
                            {
                                finish.Invoke(callbackData);
                                return;
                            }
                        }
                    }
                }

                // Every other case downloads with high priority. A failed download sets
                // DownLoadError, and the remaining result fields are copied from the download data
                // in both cases.
                string savePath = _cacheMgr.GetFileCacheFloder();
                _downloadMgr.DownloadAssetByGuid(taskID, model.Id, model, savePath, delegate (DownloadData data)
                {
                    NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);
                    if (data != null && string.IsNullOrEmpty(data.Error) && !string.IsNullOrEmpty(data.LocalPath))
                    {
                        _cacheMgr.SaveFileCache(model.Id, model.ResourceId, _cacheMgr.CACHE_FILE_PATH + GetFileName(data.LocalPath), model.Lod, model.resStyle, data.VrLifeCategory, "", data.Version, "", false);

                    }
                    else
                    {
                        callbackData.ErrorCode = ResFactoryErrorCode.DownLoadError;
                    }
                    callbackData.ResourceID = model.ResourceId;
                    callbackData.LocalPath = data.LocalPath;
                    callbackData.ErrorMsg = data.Error;
                    callbackData.Id = data.Id;
                    if (finish != null)
                    {
                        finish.Invoke(callbackData);
                    }
                }, true);
            });
        }

        private void ContinueGetLogoFile(DownLoadLogoData logoInfo, GetInfoFinish finish)
        {
            // Resumes one logo: query the server, then reuse the cached logo when its Version
            // matches or update checks are off; otherwise download it to the logo folder and save
            // the record. A failed query gives NetError even when a cached file exists.
            DataInfo callback = new DataInfo();

            string Error = "";
            //ID格式不规范就不继续走接口
            if (logoInfo == null || string.IsNullOrEmpty(logoInfo.logoModel.ResourceID))
            {
                Error = "资源GUID为空";
                MyDebug.Log(Error, LogType.WARRNING);
            }

            else if (!IsGuid(logoInfo.logoModel.ResourceID))
            {
                Error = "传入的GUID不符合规范";
                MyDebug.Log(Error, LogType.WARRNING);
            }


            if (!string.IsNullOrEmpty(Error))
            {

                callback.Id = "";
                callback.ResourceID = "";
                callback.LocalPath = "";
                callback.ErrorMsg = Error;
                callback.ErrorCode = ResFactoryErrorCode.ParameterError;

                if (finish != null)
                {
                    finish.Invoke(callback);
                }
                return;

            }

            string localPath = "";
            LogoCacheData logoCache = _cacheMgr.FindLogoCacheByModel(logoInfo.logoModel);
            bool isLoalExits = LocalLogoExists(logoCache, out localPath);

            _downloadMgr._downloadApi.GetDownloadInfo(logoInfo.logoModel.ResourceID, delegate (DownloadBody info, string error)
            {

                if (info == null || info.tech_info == null || info.preview_info == null || info.life_cycle == null || !string.IsNullOrEmpty(error))
                {
                    NetResInfoMgr.Instance.DeleteNetInfo(logoInfo.logoModel.ResourceID);
                    callback.ErrorMsg = "网络异常";
                    callback.LocalPath = "";
                    callback.ResourceID = logoInfo.logoModel.ResourceID;
                    callback.ErrorCode = ResFactoryErrorCode.NetError;
                    callback.Id = logoInfo.Id;
                    if (finish != null)
                    {
                        finish.Invoke(callback);
                    }

                    return;
                }


                if (isLoalExits)
                {


                    if (logoCache.Version == info.life_cycle.last_update || !IsCheckUpdate)
                    {
                        callback.ErrorMsg = "";
                        callback.LocalPath = localPath;
                        callback.ResourceID = logoInfo.logoModel.ResourceID;
                        callback.Id = logoInfo.Id;
                        if (finish != null)
                        {
                            finish.Invoke(callback);
                        }

                        return;
                    }






                }

                string savePath = _cacheMgr.GetLogoCacheFloder();
                _downloadMgr.DownloadLogoByGuid(logoInfo, savePath, delegate (DownloadData data)
                {
                    NetResInfoMgr.Instance.DeleteNetInfo(logoInfo.logoModel.ResourceID);
                    if (data != null && string.IsNullOrEmpty(data.Error) && !string.IsNullOrEmpty(data.LocalPath))
                    {

                        try
                        {
                            _cacheMgr.SaveLogoCache(data.Id, data.Version, _cacheMgr.CACHE_LOGO_PATH + GetFileName(data.LocalPath), logoInfo.logoModel);
                        }
                        catch (Exception e)
                        {
                            MyDebug.Log("GetLogoFile Exception:" + e, LogType.WARRNING);
                        }

                    }
                    else
                    {
                        callback.ErrorCode = ResFactoryErrorCode.DownLoadError;
                    }

                    callback.ErrorMsg = data.Error;
                    callback.LocalPath = data.LocalPath;
                    callback.ResourceID = data.ResourceId;
                    callback.Id = data.Id;

                    if (finish != null)
                    {
                        finish.Invoke(callback);

                    }
                }, true);

            });

        }
        #endregion
        //---------文件缓存部分--------------------



        public void ChangeCachePath(string dataPath, string dbName)
        {
            // When a manager already exists, it is replaced with a fresh FileCacheMgr; the manager
            // is then initialised with the new data path and database name through SetInit.
            if (_cacheMgr != null)
            {
                _cacheMgr = null;
                _cacheMgr = new FileCacheMgr();
            }


            _cacheMgr.SetInit(dataPath, dbName);
        }



        /// <summary>
        /// 获取缓存的路径
        /// </summary>
        /// <param name="type">路径的标志</param>
        public string GetCachePath(CachePath type)
        {
            // Maps each CachePath value to the matching folder of the cache manager; a value
            // without a case, such as NONE, returns an empty string.
            string chePath = "";

            switch (type)
            {
                case CachePath.File:
                    chePath = _cacheMgr.GetFileCacheFloder();
                    break;
                case CachePath.LocalFile:
                    chePath = _cacheMgr.GetLocalFileCacheFloder();
                    break;
                case CachePath.LoGo:
                    chePath = _cacheMgr.GetLogoCacheFloder();
                    break;
                case CachePath.Other:
                    chePath = _cacheMgr.GetOtherCacheFloder();
                    break;
                case CachePath.Plugin:
                    chePath = _cacheMgr.GetPluginCacheFloder();
                    break;
                case CachePath.Temp:
                    chePath = _cacheMgr.GetTempCacheFloder();
                    break;
                case CachePath.PPTSCENE:
                    chePath = _cacheMgr.GetPPTSceneCacheFloder();
                    break;
                default:
                    break;

            }

            return chePath;
        }

        /// <summary>
        /// 删除缓存的资源
        /// </summary>
        /// <param name="listResInfo">需要删除的资源列表</param>
        public void DeleteCacheWhenStop(List<ResDownloadTask> listResInfo)
        {
            // Removes the cache entries of a stopped task's items. FILE, LOGO and URL entries go
            // through the matching delete helpers, each of which repeats its own validation, and
            // other types are left alone. A null list does nothing.
            if (listResInfo != null)
            {
                for (int i = 0; i < listResInfo.Count; i++)
                {
                    ResType resType = listResInfo[i].ResParamenterGet.resType;
                    switch (resType)
                    {
                        case ResType.FILE:

                            DelFileCacheByModel(listResInfo[i].ResParamenterGet.fileModel);
                            break;
                        case ResType.LOGO:

                            DelLogoRes(listResInfo[i].ResParamenterGet.logoModel);
                            break;
                        case ResType.URL:

                            DeleFileByUrl(listResInfo[i].ResParamenterGet.Url);
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// 清除缓存路径下的资源部分
        /// </summary>
        /// <param name="type">缓存路径标志</param>
        public void CleanCacheFiles(CachePath type)
        {

            // Running downloads are stopped before any files are removed, except when only the
            // LocalFile folder is cleaned.
            if (type != CachePath.LocalFile)
            {
                _downloadMgr.StopAllDownloadTask();
            }


            _cacheMgr.CleanCacheFiles(type);
        }
        /// <summary>
        /// 清除某个缓存路径下的缓存数据
        /// </summary>
        /// <param name="type"></param>
        public void CleanCacheDate(CachePath type)
        {
            // Every download is stopped, whatever the type, and then the records for the chosen
            // type are cleared. NONE clears all records, and a type without a case clears nothing.
            _downloadMgr.StopAllDownloadTask();

            switch (type)
            {
                case CachePath.NONE:
                    _cacheMgr.ClearAllCache();
                    break;
                case CachePath.File:
                    _cacheMgr.ClearFileCache();
                    break;
                case CachePath.LoGo:
                    _cacheMgr.ClearLogoCache();
                    break;
                case CachePath.Other:
                    _cacheMgr.ClearOtherCache();
                    break;
                case CachePath.Plugin:
                    _cacheMgr.ClearPluginCache();
                    break;
                default:
                    break;

            }

        }

        /// <summary>
        ///  获取所有的缓存数据
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllCahceTmp()
        {
            // Lists the ResourceIds of file cache records that pass IsGuid. Records keyed by a URL
            // through GetFileByUrl fail that test and are left out.
            List<string> mm = new List<string>();
            foreach (FileCacheData sm in _cacheMgr.GetAllFileCache())
            {
                if (IsGuid(sm.ResourceId))
                {
                    mm.Add(sm.ResourceId);
                }

            }

            return mm;
        }

        //清理文件
        public void ClearCacheFile()
        {

            // The file cache folder and its contents are deleted recursively first, then the file
            // records are cleared, and SetCachePath runs last on the emptied cache.
            DirectoryInfo CahceFod = new DirectoryInfo(_cacheMgr.GetFileCacheFloder());
            if (CahceFod.Exists)
            {

                CahceFod.Delete(true);
            }


            _cacheMgr.ClearFileCache();

            _cacheMgr.SetCachePath();
        }

        //关闭缓存
        public void CloseCache()
        {
            _cacheMgr.CloseCache();
        }

        //刷新缓存
        public void RefreshCache()
        {
            _cacheMgr.ReFreshCache();
        }

        #region Private Funcation
        //通过Model列表信息判断是否有相同的资源
        private bool CompareMode1(List<DownloadModel> NowModels, DownloadModel model)
        {
            // Returns false as soon as the list holds an entry with the same ResourceId, Lod and
            // resStyle, and true otherwise, so true means the model is not yet listed. For
            // example, with a list holding X at LOD0 and NONE, the same model gives false and X at
            // another LOD gives true.
            for (int i = 0; i < NowModels.Count; i++)
            {
                if (NowModels[i].ResourceId == model.ResourceId)
                {
                    if (NowModels[i].Lod.ToString() == model.Lod.ToString())
                    {
                        if (NowModels[i].resStyle.ToString() == model.resStyle.ToString())
                        {

                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 通过不断访问服务器后去依赖信息的model
        /// </summary>
        /// <param name="model">传入的下载模型</param>
        /// <param name="finished">获取Model列表的回调事件</param>
        private void GetLinkGuids(DownloadModel model, GetLinkFinished finished, List<DownloadModel> listTaskModels, Dictionary<string, bool> isCheckOver)
        {
            // Walks the dependency tree through server queries. Each node adds its direct
            // dependencies to listTaskModels, recurses into each, and removes a child once that
            // child's walk calls back, then calls finished with everything gathered so far. For
            // example, if A needs B and C, and B needs D, the pending list goes [B,C], [B,C,D],
            // [B,C], [C], and finally [], when A's callback carries [B,C,D].
            List<DownloadModel> listLinkModels = new List<DownloadModel>();

            _downloadMgr._downloadApi.GetDownloadInfo(model.ResourceId, delegate (DownloadBody info, string error)
            {
                // A failed query ends this branch with an empty list rather than an error, so an
                // unreachable dependency looks like a leaf.
                if (info == null || info.tech_info == null || info.preview_info == null || info.life_cycle == null || !string.IsNullOrEmpty(error))
                {
                    MyDebug.Log("网络请求异常（可能原因：传入的GUID在NDR上找不到或者网络连接有问题）", LogType.WARRNING);

                    if (finished != null)
                    {
                        finished.Invoke(listLinkModels);
                    }
                    return;
                }


                // An ID found in isCheckOver is not expanded again, which ends cycles such as A
                // needing B while B needs A.
                bool isOverCheck = false;
                if (isCheckOver.ContainsKey(model.ResourceId))
                {
                    isOverCheck = true;
                }

                DownloadListIDInfo tmpInfo = new DownloadListIDInfo();
                if (info != null)
                {
                    //解析得到需要预下载的文件列表
                    tmpInfo = ParsingInfo(info.GetDependResList(), model.ExactMatch);
                }

                // A node with no dependencies, or one already visited, calls back at once with an
                // empty list.
                if (tmpInfo.ListID.Count == 0 || isOverCheck)
                {

                    if (finished != null)
                    {

                        finished.Invoke(listLinkModels);
                    }
                    return;
                }

                if (!isCheckOver.ContainsKey(model.ResourceId))
                {
                    isCheckOver.Add(model.ResourceId, true);
                }


                //最终得到的列表
                for (int i = 0; i < tmpInfo.ListID.Count; i++)
                {
                    listLinkModels.Add(tmpInfo.ListID[i]);

                    // All children are added to the pending list before any recursion starts, so
                    // the list cannot become empty while siblings are still outstanding.
                    listTaskModels.Add(tmpInfo.ListID[i]);


                }

                //遍历调用获取链接GUID
                for (int i = 0; i < tmpInfo.ListID.Count; i++)
                {
                    DownloadModel infoModel = tmpInfo.ListID[i];

                    GetLinkGuids(infoModel, delegate (List<DownloadModel> ret)
                    {
                        if (ret != null)
                        {
                            for (int j = 0; j < ret.Count; j++)
                            {

                                // Results merged from a child skip entries already present with
                                // the same ResourceId, Lod and resStyle.
                                if (CompareMode1(listLinkModels, ret[j]))
                                {
                                    DownloadModel prmodel = ret[j];

                                    listLinkModels.Add(prmodel);
                                }
                            }

                            // The child is removed from the pending list only while a matching
                            // entry is still in it.
                            if (!CompareMode1(listTaskModels, infoModel))
                            {
                                listTaskModels.Remove(infoModel);
                            }


                            if (finished != null)
                            {

                                finished.Invoke(listLinkModels);
                            }
                        }
                    }, listTaskModels, isCheckOver);


                }

            });
        }

        /// <summary>
        ///获取资源列表的总字节数
        /// </summary>
        /// <param name="models">下载模型列表</param>
        /// <param name="finished">回调</param>
        /// <param name="bPreDownLoad">是否用于预下载</param>
        private void GetTotalBytes(List<DownloadModel> models, GetTotalBytesFinished finished, bool bPreDownLoad)
        {

            // Sums the sizes of the tech items matched for each model, one server query per model.
            // An empty list reports isSuccess and bCountCorrect as false. In pre-download mode,
            // the first unresolved item reports failure and later replies are ignored. Otherwise a
            // failure only clears bCountCorrect, and the last reply reports success with the
            // partial sum; sizes 100, unresolved and 250 give 350 bytes, isSuccess true and
            // bCountCorrect false.
            ResFileSizeData result = new ResFileSizeData();
            if (models == null || models.Count == 0)
            {
                result.isSuccess = false;
                result.bCountCorrect = false;
                if (finished != null)
                {

                    finished.Invoke(result);
                }
                return;

            }

            double totalBytes = 0;
            int count = 0;
            bool failed = false;
            for (int i = 0; i < models.Count; i++)
            {
                DownloadModel model = models[i];
                _downloadMgr._downloadApi.GetDownloadInfo(model.ResourceId, delegate (DownloadBody info, string error)
                {
                    // count advances on every reply, success or failure. The final callback fires
                    // once count equals models.Count, whatever order the replies come in, unless a
                    // pre-download item has already failed and reported.
                    count++;
                    if (failed)
                    {
                        return;
                    }
                    if (info == null || info.tech_info == null || info.preview_info == null || info.life_cycle == null || !string.IsNullOrEmpty(error))
                    {
                        MyDebug.Log("网络请求异常（可能原因：传入的GUID在NDR上找不到或者网络连接有问题）:::" + model.ResourceId, LogType.ERROR);
                        result.bCountCorrect = false;

                        if (bPreDownLoad)
                        {
                            failed = true;
                            result.isSuccess = false;
                            if (finished != null)
                            {
                                finished.Invoke(result);
                            }

                            return;
                        }

                    }
                    else
                    {
                        DownloadBody.Tech_infoItem tiItem = GetResTechItemInfo(info.tech_info, model.VrLifeCategory, model.Lod, model.resStyle, model.ExactMatch);
                        if (tiItem == null || string.IsNullOrEmpty(tiItem.location))
                        {
                            result.bCountCorrect = false;
                            if (bPreDownLoad)
                            {
                                failed = true;
                                result.isSuccess = false;
                                if (finished != null)
                                {
                                    finished.Invoke(result);
                                }
                                return;
                            }

                        }
                        else
                        {
                            totalBytes += tiItem.size;
                        }
                    }

                    if (models.Count == count)
                    {
                        result.isSuccess = true;
                        result.bytes = totalBytes;
                        if (finished != null)
                        {
                            finished.Invoke(result);
                        }

                    }

                });
            }

        }

        /// <summary>
        /// 获取资源对应技术需求的下载链接
        /// </summary>
        /// <param name="tiItems">服务器返回的资源的技术需求数据</param>
        /// <param name="vrcategory">资源需求的文件格式类型</param>
        /// <param name="lod">资源需求的LOD等级</param>
        /// <param name="resStyle">资源的格式</param>
        /// <param name="exactMatch">是否严格匹配</param>
        /// <returns></returns>
        private DownloadBody.Tech_infoItem GetResTechItemInfo(Dictionary<string, DownloadBody.Tech_infoItem> tiItems, string vrcategory, LODValue lod, ResStyle resStyle, bool exactMatch)
        {

            //启用标志：vrlifecycle_version  U3D2017.4.5f1
            DownloadBody.Tech_infoItem retValue = null;

            // The key is built from parts: platformstr is _U3D followed by the running engine
            // version, lodstr is an underscore plus the LOD name, and styleStr is an underscore
            // plus the lower-cased style, left empty for NONE.
            string splits = "_";
            string platformstr = splits + "U3D" + Application.unityVersion;
            string lodstr = splits + lod.ToString();
            string styleStr = "";
            if (ResStyle.NONE.ToString().ToLower() != resStyle.ToString().ToLower())
            {
                styleStr = splits + resStyle.ToString().ToLower();
            }


            string platfrom;
            // The platform part is lower-cased: android, ps4, ios (also used for the macOS editor
            // and player), and pc for everything else. GetDefaultPlatform falls back to WINDOWS
            // instead, so the two mappings differ.
            if (Application.platform == RuntimePlatform.Android)
            {
                platfrom = Platform.ANDROID.ToString();
            }
            else if (Application.platform == RuntimePlatform.PS4)
            {
                platfrom = Platform.PS4.ToString();

            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                platfrom = Platform.IOS.ToString();
            }
            else
            {
                platfrom = "pc";
            }

            platfrom = platfrom.ToLower();

            string keystr;
            // Config and source files use a fixed word plus the style suffix, such as config or
            // config_<style>.
            if (vrcategory == FileCategory.CONFIG_FILE.ToString())
            {
                keystr = "config";
                if (!string.IsNullOrEmpty(styleStr))
                {
                    keystr += styleStr;
                }

                retValue = GetTechItemByKey(keystr, tiItems);
            }
            else if (vrcategory == FileCategory.SOURCE_FILE.ToString())
            {
                keystr = "source";
                if (!string.IsNullOrEmpty(styleStr))
                {
                    keystr += styleStr;
                }

                retValue = GetTechItemByKey(keystr, tiItems);
            }
            else if (vrcategory == FileCategory.UNITY_PACKAGE.ToString())
            {
                // Packages use package plus the engine tag. With a style, only that one key is
                // tried; without one, the bare key is tried, then the same key with a trailing
                // underscore.
                keystr = "package";


                //带特殊标志符
                string ver = platformstr;

                keystr += ver;

                //带样式有两种情况
                //1.来自编辑器标记打包的.source.package资源
                if (!string.IsNullOrEmpty(styleStr))
                {
                    keystr += styleStr;
                    if (tiItems.ContainsKey(keystr))
                    {
                        retValue = GetTechItemByKey(keystr, tiItems);
                    }

                }
                //2.带.package.config资源
                else
                {
                    if (tiItems.ContainsKey(keystr))
                    {

                        retValue = GetTechItemByKey(keystr, tiItems);
                    }
                    else
                    {
                        keystr += splits;
                        if (tiItems.ContainsKey(keystr))
                        {

                            retValue = GetTechItemByKey(keystr, tiItems);

                        }

                    }
                }




            }
            else
            {

                //没样式
                if (string.IsNullOrEmpty(styleStr))
                {
                    //前两个条件加起来
                    keystr = platfrom + lodstr + platformstr;

                    // Other categories try the most specific key first. For example, on Android at
                    // LOD0 with no style, the keys tried are android_LOD0_U3D<ver>, then
                    // android_U3D<ver>, then android.
                    if (tiItems.ContainsKey(keystr))
                    {
                        retValue = GetTechItemByKey(keystr, tiItems);
                    }
                    else
                    {
                        keystr = platfrom + platformstr;
                        if (tiItems.ContainsKey(keystr))
                        {
                            retValue = GetTechItemByKey(keystr, tiItems);
                        }
                        else
                        {
                            //加平台起来
                            retValue = GetTechItemByKey(platfrom, tiItems);
                        }
                    }
                }
                //有样式
                else
                {
                    // With a style, only two keys are tried: platform, LOD, engine tag and style,
                    // then the same without the LOD.
                    keystr = platfrom + lodstr + platformstr + styleStr;

                    if (tiItems.ContainsKey(keystr))
                    {
                        retValue = GetTechItemByKey(keystr, tiItems);
                    }
                    else
                    {
                        keystr = platfrom + platformstr + styleStr;

                        retValue = GetTechItemByKey(keystr, tiItems);
                    }
                }

                // ExactMatch returns here, so a missing exact key is not replaced by a config or
                // source file.
                if (exactMatch)
                {
                    if (retValue == null || string.IsNullOrEmpty(retValue.location))
                    {
                        MyDebug.Log(string.Format("找不到指定文件标签[{0}]的资源文件", keystr), LogType.WARRNING);
                    }
                    return retValue;
                }



                //查找不到对应的资源，就找数据存在的data类型
                if (retValue == null || string.IsNullOrEmpty(retValue.location))
                {

                    // Without ExactMatch, a missing platform file falls back to config and then to
                    // source, each with the style suffix.
                    keystr = "config";
                    if (!string.IsNullOrEmpty(styleStr))
                    {
                        keystr += styleStr;

                    }
                    retValue = GetTechItemByKey(keystr, tiItems);
                }

                if (retValue == null || string.IsNullOrEmpty(retValue.location))
                {

                    keystr = "source";
                    if (!string.IsNullOrEmpty(styleStr))
                    {
                        keystr += styleStr;

                    }
                    retValue = GetTechItemByKey(keystr, tiItems);
                }
            }



            // keystr holds the last key tried, and the warning names it.
            if (retValue == null || string.IsNullOrEmpty(retValue.location))
            {
                MyDebug.Log(string.Format("找不到指定文件标签[{0}]的资源文件", keystr), LogType.WARRNING);
            }


            return retValue;
        }

        private void UpdatePreDownData(string taskID, DownloadModel model, InterFaceType interfaceType, Dictionary<string, DownloadBody.Tech_infoItem> tiItems = null)
        {
            // Credits one model's expected size to the task's progress under model.Id, with 0
            // bytes done. Tech info comes from the argument or, when none is passed, from
            // FindResourceInfo. For the pre-download of a combined resource, ExactMatch is forced
            // on the model and stays on after the call.
            Dictionary<string, DownloadBody.Tech_infoItem> tiItemInfo = new Dictionary<string, DownloadBody.Tech_infoItem>();
            if (tiItems == null)
            {
                DownloadBody infoData = NetResInfoMgr.Instance.FindResourceInfo(model.ResourceId);

                if (infoData != null && infoData.tech_info != null)
                {
                    tiItemInfo = infoData.tech_info;
                }
            }
            else
            {
                tiItemInfo = tiItems;
            }


            if (IsCombineRes(tiItemInfo))
            {
                if (interfaceType.CompareTo(InterFaceType.PreDownLoad) == 0)
                {
                    model.ExactMatch = true;
                }
            }

            DownloadBody.Tech_infoItem tiItem = GetResTechItemInfo(tiItemInfo, model.VrLifeCategory, model.Lod, model.resStyle, model.ExactMatch);
            // A null item, as when no key matches, leaves progress untouched.
            if (tiItem != null)
            {
                DownloadQueueMgr.Instance.UpdateBatchProgress(taskID, model.Id, tiItem.size, 0);
            }



        }

        private DownloadBody.Tech_infoItem GetTechItemByKey(string key, Dictionary<string, DownloadBody.Tech_infoItem> tiItems)
        {

            // TryGetValue leaves value null on a miss, so an unknown key yields null rather than
            // an exception.
            DownloadBody.Tech_infoItem value = null;

            tiItems.TryGetValue(key, out value);
            return value;
        }


        /// <summary>
        /// 将服务器返回的字符串解析出来
        /// </summary>
        /// <param name="ListIDInfo">依赖关系的Guid列表</param>
        /// <param name="exactMatch">是否严格匹配解析</param>
        /// <returns></returns>
        private DownloadListIDInfo ParsingInfo(List<string> ListIDInfo, bool exactMatch)
        {
            // Turns dependency strings of the forms id, id_lod, id_style and id_lod_style into
            // download models with an empty category and the caller's ExactMatch. isSuccess starts
            // as true, and a null list comes back empty.
            DownloadListIDInfo ParsInfo = new DownloadListIDInfo();
            ParsInfo.isSuccess = true;


            if (ListIDInfo == null)
            {
                return ParsInfo;
            }

            for (int i = 0; i < ListIDInfo.Count; i++)
            {
                if (!string.IsNullOrEmpty(ListIDInfo[i]))
                {

                    string[] listInfo = ListIDInfo[i].Split('_');

                    // A malformed ID is logged and clears isSuccess, but the entry is still added;
                    // callers reject such lists with their own IsGuid pass.
                    if (!IsGuid(listInfo[0]))
                    {
                        ParsInfo.isSuccess = false;
                        MyDebug.Log("预下载依赖的GUID格式有问题!  ::: " + ListIDInfo[i], LogType.WARRNING);

                    }
                    // Strings with four or more underscore-separated parts match no case and are
                    // dropped.
                    switch (listInfo.Length)
                    {
                        case 3:

                            DownloadModel dioge = new DownloadModel(listInfo[0], ConversionString.GetLodValue(listInfo[1]), ConversionString.GetStyleValue(listInfo[2]), "");
                            dioge.ExactMatch = exactMatch;
                            ParsInfo.ListID.Add(dioge);
                            break;
                        case 2:
                            DownloadModel diog = new DownloadModel();
                            // With two parts, the second is read as a LOD when
                            // ConversionString.IsLodValue accepts it, and otherwise as a style
                            // with LOD0.
                            if (ConversionString.IsLodValue(listInfo[1]))
                            {
                                diog = new DownloadModel(listInfo[0], ConversionString.GetLodValue(listInfo[1]), ResStyle.NONE, "");
                            }
                            else
                            {
                                diog = new DownloadModel(listInfo[0], LODValue.LOD0, ConversionString.GetStyleValue(listInfo[1]), "");
                            }

                            diog.ExactMatch = exactMatch;
                            ParsInfo.ListID.Add(diog);
                            break;
                        case 1:
                            DownloadModel modeldial = new DownloadModel(listInfo[0], LODValue.LOD0, ResStyle.NONE, "");
                            modeldial.ExactMatch = exactMatch;
                            ParsInfo.ListID.Add(modeldial);
                            break;
                    }


                }
            }

            return ParsInfo;
        }


        /// <summary>
        /// 判断时候是xml下载的三类下载资源
        /// </summary>
        /// <param name="tech_info">服务器返回的资源技术需求</param>
        /// <returns></returns>
        private bool IsCombineRes(Dictionary<string, DownloadBody.Tech_infoItem> tech_info)
        {
            // Returns true only when at least one key contains config and at least one key
            // contains the fixed engine-version tag; the two may be different keys. For example,
            // keys config and pc alone give false.
            bool isCombine = false;

            int IsCombineconfigRes = 0;
            int IsCombineU3DRes = 0;
            foreach (KeyValuePair<string, DownloadBody.Tech_infoItem> kv in tech_info)
            {

                if (kv.Key.Contains("config"))
                {
                    IsCombineconfigRes = 1;
                }

                if (kv.Key.Contains("_U3D2017.4.5f1"))
                {
                    IsCombineU3DRes = 1;
                }
            }


            if (IsCombineconfigRes > 0 && IsCombineU3DRes > 0)
            {
                isCombine = true;
            }
            return isCombine;
        }

        /// <summary>
        /// 判断Logo是否存在本地
        /// </summary>
        /// <param name="model">logo查询信息模型</param>
        /// <param name="localPath">返回本地的绝对路径</param>
        /// <returns></returns>
        private bool IsLocalLogoExist(LogoModel model, out string localPath)
        {
            // Looks the path up by model directly rather than from a cache record; it returns true
            // only when the path is non-empty and the file exists.
            localPath = _cacheMgr.FindLogoPathByModel(model);
            if (!string.IsNullOrEmpty(localPath) && System.IO.File.Exists(localPath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断Logo是否存在本地
        /// </summary>
        /// <param name="data">logo数据模型</param>
        /// <param name="localPath">返回本地的绝对路径</param>
        /// <returns></returns>
        private bool LocalLogoExists(LogoCacheData data, out string localPath)
        {

            // Resolves the record's stored LogoPath into a full path through LogoFilePath. A null
            // record or an empty LogoPath returns false with an empty path.
            if (data == null || string.IsNullOrEmpty(data.LogoPath))
            {
                localPath = "";
                return false;

            }




            localPath = _cacheMgr.LogoFilePath(data.LogoPath);
            if (!string.IsNullOrEmpty(localPath) && System.IO.File.Exists(localPath))
            {
                return true;
            }

            return false;
        }




        /// <summary>
        /// 判断本地资源是否存在
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        private bool IsLocalFileExist(string resourceId, string category, string platform, LODValue lod, out string localPath, ResStyle resStyle = ResStyle.NONE)
        {


            // Fills an empty category with the default NONE, and an empty or NONE platform with
            // the running platform. The file is then looked up without ExactMatch and without a
            // version.
            if (string.IsNullOrEmpty(category))
            {
                category = GetDefaultCategory().ToString();

            }

            if (string.IsNullOrEmpty(platform) || platform == Platform.NONE.ToString())
            {
                platform = GetDefaultPlatform().ToString();
            }

            localPath = _cacheMgr.GetFilePathByResourceId(resourceId, category, platform, "", lod, resStyle, false);
            if (!string.IsNullOrEmpty(localPath) && System.IO.File.Exists(localPath))
            {
                return true;
            }


            return false;
        }

        private bool IsLocalFileExists(FileCacheData cacheData, out string localPath)
        {

            // A null record gives false and an empty path. Otherwise the cache manager resolves
            // the record's path, and the file must exist on disk.
            if (cacheData == null)
            {
                localPath = "";
                return false;
            }

            localPath = _cacheMgr.GetFilePath(cacheData);


            if (!string.IsNullOrEmpty(localPath) && System.IO.File.Exists(localPath))
            {
                return true;
            }

            return false;
        }

        //获取默认类型
        private FileCategory GetDefaultCategory()
        {
            return FileCategory.NONE;
        }

        //默认的平台
        private Platform GetDefaultPlatform()
        {
            // macOS editor and player count as IOS here, and anything not listed falls back to
            // WINDOWS.
            if (Application.platform == RuntimePlatform.Android)
            {
                return Platform.ANDROID;
            }
            else if (Application.platform == RuntimePlatform.PS4)
            {
                return Platform.PS4;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                return Platform.IOS;
            }

            return Platform.WINDOWS;
        }

        private string GetFileName(string localPath)
        {
            // Returns only the last path segment, so a/b/c.bin gives c.bin. An empty path, or one
            // that FileInfo rejects, gives an empty string.
            if (string.IsNullOrEmpty(localPath))
            {
                return "";
            }
            try
            {
                System.IO.FileInfo info = new System.IO.FileInfo(localPath);

                return info.Name;
            }
            catch (Exception)
            {
                return "";
            }

        }
        #endregion
    }
}
