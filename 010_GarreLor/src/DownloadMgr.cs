/*
 * Turns download requests, given either a direct URL or a resource GUID, into queued HTTP
 * downloads and reports each outcome through a DownloadFinished callback. A GUID request first
 * fetches the resource's metadata through DownloadApi. It then picks a location from tech_info or
 * preview_info by category, platform, Unity version, LOD and style, and turns that location into a
 * versioned static URL on the CS host. Both paths share DownloadingTaskList: a request matching
 * one already in flight only chains its callback and progress onto that entry, and the entry is
 * removed just before the combined callback runs. Init must run before any download, because it
 * creates the list and the API client.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MyExtension.Extend;
using System.Text.RegularExpressions;
using UnityEngine.Networking;
using System.IO;
using HTTPClient.Module;
namespace GarreLor
{
    /// <summary>
    /// 下载管理器，分发下载任务
    /// </summary>
    class DownloadMgr
    {
        public delegate void DownloadFinished(DownloadData data);
        public delegate void DownloadListFinished(List<DownloadData> datas);

        private bool isInit = false;
        private static DownloadMgr instance;

        /// <summary>
        /// Static, so every instance shares it; the static GetRealDownUrl puts it in front of every
        /// URL built for a GUID download.
        /// </summary>
        private static string CsHost;
        public DownloadApi _downloadApi;

        /// <summary>
        /// 正在下载任务列表
        /// </summary>
        private List<DownloadInfo> DownloadingTaskList;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="csHost">cs地址（用于拼接文件下载地址）</param>
        /// <param name="serverHost">服务地址（用于获取资源信息）</param>
        /// <param name="fiddlerPort">抓包工具端口，为0时不抓包</param>
        public void Init(string csHost, string serverHost, int fiddlerPort = 0)
        {
            // Only the first call has any effect and later calls are ignored, so hosts can only
            // change afterwards through SetInit.
            if (isInit == false)
            {
                isInit = true;
                CsHost = csHost;
                _downloadApi = new DownloadApi(serverHost, fiddlerPort);
                DownloadingTaskList = new List<DownloadInfo>();
            }
        }

        /// <summary>
        /// Changes hosts after Init without recreating the list or the API client. URLs already
        /// stored on tasks stay as they are, but a GUID task still waiting for metadata builds its
        /// URL with whatever CsHost holds when the reply arrives.
        /// </summary>
        public void SetInit(string csHost, string serverHost)
        {
            // CsHost changes only when the new value is non-empty and differs from the current
            // one.
            if (CsHost.CompareTo(csHost) != 0 && !string.IsNullOrEmpty(csHost))
            {
                CsHost = csHost;
            }
            // The server host is replaced only when the API client exists, which means after Init,
            // and only when the value differs.
            if (_downloadApi != null && _downloadApi.ServerHost.CompareTo (serverHost) != 0 )
            {
                _downloadApi.ServerHost = serverHost;
            }

        }

        #region public

        /// <summary>
        /// 下载缩略图
        /// </summary>
        /// <param name="logoInfo">缩略图信息</param>
        /// <param name="localFloder">本地目录</param>
        /// <param name="finished">下载结果反馈</param>
        /// <param name="important">插队任务</param>
        public void DownloadLogoByGuid(DownLoadLogoData logoInfo,
            string localFloder, DownloadFinished finished, bool important)
        {
            // Logo requests go through the GUID path. FileType.Logo makes GetAssetByGuid choose
            // the URL from preview_info instead of tech_info, and logoModel supplies the parts of
            // that lookup key.
            DownloadInfo downloadInfo = new DownloadInfo(logoInfo.taskID, logoInfo.Id, logoInfo.logoModel.ResourceID, localFloder, "", "", "", LODValue.LOD0, ResStyle.NONE, false);
            downloadInfo.FileType = FileType.Logo;
            downloadInfo.logoModel = logoInfo.logoModel;

            // The platform is passed empty, so GetAssetByGuid derives it from the running
            // platform; the logo model's own image size decides the size suffix.
            GetAssetByGuid(downloadInfo, finished, "", logoInfo.logoModel.ImageSizeValue, important);
        }

        /// <summary>
        /// 通过Guid获取素材资源
        /// </summary>
        /// <param name="taskID">任务标识</param>
        /// <param name="id">每一个文件的唯一标识</param>
        /// <param name="model">下载参数</param>
        /// <param name="localFloder">本地路径</param>
        /// <param name="finished">回调</param>
        /// <param name="important">插队任务</param>
        public void DownloadAssetByGuid(string taskID, string id, DownloadModel model, string localFloder,
            DownloadFinished finished, bool important)
        {
            // The model's category, LOD, style and exact-match flag feed the tech_info key search
            // in GetUrlPathByTecinfo.
            DownloadInfo downloadInfo = new DownloadInfo(taskID, id, model.ResourceId,localFloder, model.VrLifeCategory, "", "", model.Lod, model.resStyle, model.ExactMatch);
            // The image size is only read for logo requests, so Size80 does not affect asset
            // lookups.
            GetAssetByGuid(downloadInfo, finished, "", ImageSize.Size80, important);
        }

        /// <summary>
        /// 通过文件上传路径下载
        /// </summary>
        /// <param name="taskID">任务标识</param>
        /// <param name="id">每一个文件的唯一标识</param>
        /// <param name="url">文件下载路径</param>
        /// <param name="localFloder">本地文件夹路径</param>
        /// <param name="finished">回调</param>
        /// <param name="important">插队任务</param>
        /// <param name="resStyle">风格类型</param>
        public void DownloadByUrl(
            string taskID,
            string id,
            string url,
            string localFloder,
            DownloadFinished finished, 
            bool important, 
            ResStyle resStyle = ResStyle.NONE)
        {

            // Only the id is set here; the other fields are filled once the arguments pass
            // validation.
            DownloadInfo downloadInfo = new DownloadInfo(id);
            downloadInfo.FileType = FileType.UnKnow;
            downloadInfo.LocalFloder = localFloder;

            if (string.IsNullOrEmpty(url))
            {
                // A failed task reports progress 1, so anything polling it sees it as finished.
                downloadInfo.downloadProgress = ()=> { return 1; };
                downloadInfo.Error = "url不正确, url:" + url;
                if (finished != null)
                {
                    // Argument errors are reported synchronously through finished before the
                    // method returns, and nothing is queued or added to the list.
                    DownloadData data1 = new DownloadData(id, url, LODValue.LOD0, "", "", downloadInfo.Error, resStyle, false, "", "");
                    data1.ErrorCode = ResFactoryErrorCode.ParameterError;
                    data1.TaskID = taskID;
                    finished(data1);
                }
                return;
            }

            if (string.IsNullOrEmpty(localFloder))
            {
                downloadInfo.downloadProgress = () => { return 1; };
                // This result carries only the Error text; no ErrorCode is set on it, unlike in
                // the empty-URL case.
                downloadInfo.Error = "文件不存在";
                if (finished != null)
                {
                    DownloadData data1 = new DownloadData(id, url, LODValue.LOD0, "", "", downloadInfo.Error, resStyle, false, "", "");
                    data1.TaskID = taskID;
                    finished(data1);
                }
                return;
            }

            // 获取下载对象
            downloadInfo.Url = url;
            downloadInfo.ResourceId = "";
            downloadInfo.Version = "";
            downloadInfo.TaskID = taskID;
            // If a download whose URL IsSameUrl matches is in flight, this caller's callback and
            // progress delegate are chained onto that task and no new request starts. The caller
            // then receives that task's DownloadData, with that task's Id and TaskID.
            for (int i = 0; i < DownloadingTaskList.Count; i++)
            {
                if (downloadInfo.IsSameUrl(DownloadingTaskList[i]))
                {
                    DownloadingTaskList[i].DownloadFinishCallback += finished;
                    DownloadingTaskList[i].downloadProgress += downloadInfo.downloadProgress;
                    return;
                }
            }

            downloadInfo.LocalPath = downloadInfo.LocalFloder + downloadInfo.FileName;
            string fileName = downloadInfo.FileName;
            // Everything from the last '?' onward is cut from the local file name, so
            // 'b.png?ver=3' is saved as 'b.png'.
            if (fileName.Contains("?"))
            {
                int queryIndex = fileName.LastIndexOf("?");
                fileName = fileName.Substring(0, queryIndex);
            }
            
            
            downloadInfo.LocalPath = downloadInfo.LocalFloder + fileName;


            // Assigned rather than appended because this is the first caller for the URL; later
            // duplicates add to it in the loop above.
            downloadInfo.DownloadFinishCallback = finished;
            // The task is listed before DownLoadAsset so that a duplicate request arriving during
            // the download finds it.
            DownloadingTaskList.Add(downloadInfo);
            DownLoadAsset(downloadInfo,
                (DownloadData data) =>
                {
                    // 调用任务回调前设置
                    DownloadingTaskList.Remove(downloadInfo);

                    // The task leaves the list before the chained callbacks run, so a callback
                    // that asks for the same URL again starts a new download instead of attaching
                    // to the finished one.
                    if (downloadInfo.DownloadFinishCallback != null) downloadInfo.DownloadFinishCallback(data);
                }
                , important);
        }

        public void StopAllDownloadTask()
        {
            // Only DownloadQueueMgr is told to abort; this method does not clear
            // DownloadingTaskList.
            DownloadQueueMgr.Instance.AbortAllTasks();
        }

        #endregion

        #region Private

        /// <summary>
        /// 通过Guid获取下载地址
        /// </summary>
        /// <param name="downloadInfo"></param>
        /// <param name="finished"></param>
        /// <param name="platform"></param>
        private void GetAssetByGuid(DownloadInfo downloadInfo, DownloadFinished finished, string platform, ImageSize imageSize, bool important)
        {
            // 数据修正
            if (!IsGuid(downloadInfo.ResourceId) || string.IsNullOrEmpty(downloadInfo.LocalFloder))
            {
                // A ResourceId that is not in hyphenated 8-4-4-4-12 hex form, or a missing local
                // folder, is rejected before any network call, and the task is never listed.
                downloadInfo.Error = "本地文件参数缺失";
                downloadInfo.downloadProgress = () => { return 1; };

                if (finished != null)
                {
                    DownloadData data1 = new DownloadData(downloadInfo.Id, downloadInfo.ResourceId, downloadInfo.Lod, downloadInfo.Version, downloadInfo.LocalPath, downloadInfo.Error, downloadInfo.ResStyle, false, "", "");
                    data1.ErrorCode = ResFactoryErrorCode.ParameterError;
                    data1.TaskID = downloadInfo.TaskID;
                    finished(data1);
                }
                return;
            }

            // 获取平台
            if (Application.platform == RuntimePlatform.Android)
            {
                // An explicit platform argument wins unless it is empty or the NONE name.
                // Otherwise the running platform picks ANDROID, PS4, IOS (for iOS and macOS) or
                // the literal 'pc'. Both callers here pass an empty string.
                downloadInfo.Platform = (platform == Platform.NONE.ToString() || string.IsNullOrEmpty(platform)) ? Platform.ANDROID.ToString() : platform;
            }
            else if (Application.platform == RuntimePlatform.PS4)
            {
                downloadInfo.Platform = (platform == Platform.NONE.ToString() || string.IsNullOrEmpty(platform)) ? Platform.PS4.ToString() : platform;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.OSXEditor
                || Application.platform == RuntimePlatform.OSXPlayer)
            {
                downloadInfo.Platform = (platform == Platform.NONE.ToString() || string.IsNullOrEmpty(platform)) ? Platform.IOS.ToString() : platform;
            }
            else
            {
                // GetUrlPathByTecinfo lowercases the platform, so tech_info keys start with the
                // lowercased name, for example 'android' or 'pc'.
                downloadInfo.Platform = (platform == Platform.NONE.ToString() || string.IsNullOrEmpty(platform)) ? "pc" : platform;
            }


            // 获取Unity版本
            string UnityV = Application.unityVersion;
            // Any 2017 Unity build is mapped to the fixed string '2017.4.5f1', so all 2017 builds
            // look up the same keys. Other versions are used as reported, so '2019.4.1f1' gives
            // the key part '_U3D2019.4.1f1'.
            if (UnityV.StartsWith("2017"))
            {
                downloadInfo.UnityVersion = "2017.4.5f1";
            }
            else
            {
                downloadInfo.UnityVersion = UnityV;
            }

            // An empty category becomes the NONE name. GetUrlPathByTecinfo handles NONE in its
            // resource-file branch, and the metadata callback later replaces it with the category
            // that actually matched.
            if (string.IsNullOrEmpty(downloadInfo.VrLifeCategory))
            {
                downloadInfo.VrLifeCategory = FileCategory.NONE.ToString();
            }

            // Same de-duplication as DownloadByUrl, but keyed by IsSameResource and done before
            // the metadata request, so concurrent requests for one resource share a single
            // metadata call and a single download.
            for (int i = 0; i < DownloadingTaskList.Count; i++)
            {
                if (downloadInfo.IsSameResource(DownloadingTaskList[i]))
                {
                    DownloadingTaskList[i].DownloadFinishCallback += finished;
                    DownloadingTaskList[i].downloadProgress += downloadInfo.downloadProgress;
                    return;
                }
            }
            downloadInfo.DownloadFinishCallback = finished;
            // The task is listed before the asynchronous metadata call, so duplicates arriving
            // while that call is pending attach to this entry.
            DownloadingTaskList.Add(downloadInfo);

            // 获取Json
            _downloadApi.GetDownloadInfo(downloadInfo.ResourceId, (DownloadBody info, string error) =>
            {
                // 错误信息
                if (info == null ||
                    info.tech_info == null ||
                    info.preview_info == null ||
                    info.life_cycle == null ||
                    !string.IsNullOrEmpty(error))
                {
                    // A transport error, or a reply missing tech_info, preview_info or life_cycle,
                    // ends the task as NetError. The task is removed first so that a later request
                    // starts fresh.
                    if (!string.IsNullOrEmpty(error)) downloadInfo.Error = error;
                    else { downloadInfo.Error = "网络请求出错（可能原因：传入的GUID在NDR上找不到或者网络连接有问题）"; }
                    downloadInfo.downloadProgress = () => { return 1; };

                    DownloadingTaskList.Remove(downloadInfo);
                    if (downloadInfo.DownloadFinishCallback != null)
                    {
                        DownloadData data2 = new DownloadData(downloadInfo.Id, downloadInfo.ResourceId, downloadInfo.Lod, downloadInfo.Version, downloadInfo.LocalPath, downloadInfo.Error, downloadInfo.ResStyle, false, downloadInfo.Platform, downloadInfo.VrLifeCategory);
                        data2.ErrorCode = ResFactoryErrorCode.NetError;
                        data2.TaskID = downloadInfo.TaskID;
                        downloadInfo.DownloadFinishCallback(data2);
                    }

                    return;
                }


                // 获取比对地址
                string location = "";
                Dictionary<string, DownloadBody.Tech_infoItem> dicTechInfo = info.tech_info;
                // Logo tasks resolve through preview_info and all other tasks through tech_info.
                if(downloadInfo.FileType == FileType.Logo)
                {
                    // 获取缩略图地址
                    location = GetUrlPathByPreviewInfo(info.preview_info, downloadInfo.logoModel, imageSize);
                }
                else
                {
                    // 获取素材地址
                    string resultCategoty = "";
                    // resultCategoty receives the category actually matched. It differs from the
                    // requested one only when the loose fallback found a config or source entry.
                    location = GetUrlPathByTecinfo(dicTechInfo, downloadInfo.VrLifeCategory, downloadInfo.Platform, downloadInfo.UnityVersion, downloadInfo.Lod, downloadInfo.ResStyle, downloadInfo.ExactMatch, out resultCategoty);
                    if (!string.IsNullOrEmpty(location))
                    {
                        // Only an unspecified (NONE) category is overwritten; an explicit category
                        // is kept even when the lookup had to widen.
                        if (downloadInfo.VrLifeCategory == FileCategory.NONE.ToString())
                        {
                            downloadInfo.VrLifeCategory = resultCategoty;
                        }
                    }
                }
               

                // 找不到指定地址
                if (string.IsNullOrEmpty(location))
                {
                    // No usable location means no key matched or IsLocationEnable filtered out the
                    // matched one; either way the task ends with ResourceNotFound.
                    string meg = "";
                    if(downloadInfo.FileType == FileType.Logo)
                    {
                        meg = string.Format("找不到指定资源文件 ID = {0}, Camera = {1}, LOD = {2}, LogoType = {3}"
                            , downloadInfo.ResourceId, downloadInfo.logoModel.CameraPosition.ToString(), downloadInfo.logoModel.SizeValue.ToString(), downloadInfo.logoModel.MultiLogoType.ToString());
                        MyDebug.Log("(下载过程中，GUID在NDR上的解析)" + "LogoModel 传入的LogoType，CameraPos, LodValue 三个参数匹配不到NDR上的记录！（可能原因：组合的参数不在规定内，或NDR上还未上传相应缩略图）", LogType.ERROR);
                    }
                    else
                    {
                        meg = string.Format("(下载过程中，GUID在NDR上的解析)找不到指定资源文件 ID = {0}, File = {1}, LOD = {2}, Style = {3}"
                            , downloadInfo.ResourceId, downloadInfo.VrLifeCategory, downloadInfo.Lod, downloadInfo.ResStyle);
                        MyDebug.Log(meg, LogType.ERROR);
                    }
                    downloadInfo.Error = meg;

                    downloadInfo.downloadProgress = () => { return 1; };

                    DownloadingTaskList.Remove(downloadInfo);
                    if (downloadInfo.DownloadFinishCallback != null)
                    {
                        DownloadData data2 = new DownloadData(downloadInfo.Id, downloadInfo.ResourceId, downloadInfo.Lod, downloadInfo.Version, downloadInfo.LocalPath, downloadInfo.Error, downloadInfo.ResStyle,false, downloadInfo.Platform, downloadInfo.VrLifeCategory);
                        data2.ErrorCode = ResFactoryErrorCode.ResourceNotFound;
                        data2.TaskID = downloadInfo.TaskID;
                        downloadInfo.DownloadFinishCallback(data2);
                    }

                    return;
                }

                // 获取比对对象
                string url = GetRealDownUrl(location, info.life_cycle.last_update);

                // 获取下载对象
                downloadInfo.Url = url;
                // last_update serves both as the stored version and as the ?ver= value in the URL,
                // so a resource updated on the server gets a different URL.
                downloadInfo.Version = info.life_cycle.last_update;
                // The local path is the folder plus FileName, read after Url is set; this path
                // does no '?' stripping of its own, unlike DownloadByUrl.
                downloadInfo.LocalPath = downloadInfo.LocalFloder + downloadInfo.FileName;

                // 增加回调
                DownLoadAsset(downloadInfo
                    , (DownloadData data) =>
                    {
                        // 调用任务回调前设置
                        DownloadingTaskList.Remove(downloadInfo);

                        // As on the URL path, the task is removed first, and then every chained
                        // caller is notified with the same DownloadData.
                        if (downloadInfo.DownloadFinishCallback != null) downloadInfo.DownloadFinishCallback(data);
                    }, important);
            });
        }


        private void DownLoadAsset(DownloadInfo downloadInfo, DownloadFinished finished, bool important)
        {
            // The request is built here and handed to DownloadQueueMgr, keyed by TaskID and Id,
            // rather than being run directly.
            NDCsHttpRequest httpRequest = ApiService.DownloadFromCS(downloadInfo, (string ErrorMsg) =>
            {
                // A non-empty error message becomes a minimal result with only TaskID, Id, Error
                // and DownLoadError set; success builds the result from the whole DownloadInfo.
                if (!string.IsNullOrEmpty(ErrorMsg) && finished != null)
                {
                    DownloadData data1 = new DownloadData();
                    data1.TaskID = downloadInfo.TaskID;
                    data1.Id = downloadInfo.Id;
                    data1.Error = ErrorMsg;
                    data1.ErrorCode = ResFactoryErrorCode.DownLoadError;
                    finished(data1);
                }
                else
                {
                    DownloadData downLoadData = new DownloadData(downloadInfo);
                    finished(downLoadData);
                }
            },
            downloadInfo.LocalPath);
            DownloadQueueMgr.Instance.AddCsHttpRequest(downloadInfo.TaskID,downloadInfo.Id,httpRequest);
        }

        #region 工具

        /// <summary>
        /// 获取最终实际下载地址
        /// </summary>
        /// <param name="location"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private static string GetRealDownUrl(string location, string time)
        {

            string url = "";
            string mid = "?ver=" + time;
            string startBack = "&size=";
            // When location already carries '&size=', the version is inserted before it. For
            // example, 'x/a/b.png&size=80' with time T becomes CsHost +
            // '/v0.1/static/a/b.png?ver=T&size=80'.
            if (location.Contains(startBack))
            {
                string back = location.Substring(location.IndexOf(startBack));
                string newBack = mid + back;
                location = location.Replace(back, newBack);
                // Everything up to and including the first '/' of location is dropped; without any
                // '/', IndexOf gives -1 and the whole string is kept.
                url = CsHost + "/v0.1/static/" + location.Substring(location.IndexOf("/") + 1);
            }
            else
            {
                // Without a size part the version goes last, so 'x/a/b.png' becomes CsHost +
                // '/v0.1/static/a/b.png?ver=T'.
                url = CsHost + "/v0.1/static" + "/" + location.Substring(location.IndexOf("/") + 1) + mid;
            }

            return url;
        }

        /// <summary>
        /// 判断是否为Guid
        /// </summary>
        static bool IsGuid(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // Requires exactly 8-4-4-4-12 hex digits separated by hyphens, in either case; braces
            // or surrounding spaces fail the match.
            string pattern = "^[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}$";
            return Regex.Match(str, pattern, RegexOptions.IgnoreCase).Success;
        }

        /// <summary>
        /// 是否时指定的下载地址
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        bool IsLocationEnable(string location)
        {
            if (string.IsNullOrEmpty(location))
            {
                return false;
            }

            // Rejects a location whose last '.pkg' starts within its final five characters. For
            // example, 'a/b.pkg' (length 7, index 3, and 3 < 2 is false) is rejected, while a
            // location with no '.pkg' passes if it is at least five characters long. Any path
            // containing '/ndr/resource/temp' is also rejected.
            return location.LastIndexOf(".pkg") < location.Length - 5
                && location.IndexOf("/ndr/resource/temp") < 0;
        }
        /// <summary>
        /// 根据能匹配的键返回文件的下载连接
        /// </summary>
        /// <param name="dicTechInfo"></param>
        /// <param name="key"></param>
        string GetServerLocaltion(Dictionary<string, DownloadBody.Tech_infoItem> dicTechInfo, string key)
        {
            string strLocation = "";

            DownloadBody.Tech_infoItem itemResult = new DownloadBody.Tech_infoItem();
            // Callers have already found the key, so this second lookup only applies the
            // IsLocationEnable filter; a key that exists can still yield an empty string.
            if (dicTechInfo.TryGetValue(key, out itemResult))
            {
                strLocation = IsLocationEnable(itemResult.location) ? itemResult.location : "";
            }
            return strLocation;
        }


        string GetUrlPathByPreviewInfo(Dictionary<string, string> preview_info,LogoModel logoModel, ImageSize imageSize)
        {
            // 命名规则{Camera}_{Size}_{LOD}

            // {logotype}_{camera}_{lod}
            // png_right15_720
            // pvl_rgt_960
            // gif_120
            string seprator = "_";
            string key = "";
            // Preview keys join type, camera and size with '_'. Thumb keys need a size and no
            // camera. Any other combination of set and unset fields returns an empty string.
            if(logoModel.CameraPosition != CameraPos.NONE && logoModel.SizeValue != LogoSize.NONE && logoModel.MultiLogoType == LogoType.Preview)
            {
                key = logoModel.MultiLogoType.ToString() + seprator + logoModel.CameraPosition.ToString() + seprator + logoModel.SizeValue.ToString();
            }
            else if(logoModel.SizeValue != LogoSize.NONE && logoModel.CameraPosition == CameraPos.NONE && logoModel.MultiLogoType == LogoType.Thumb)
            {
                key = logoModel.MultiLogoType.ToString() + seprator + logoModel.SizeValue.ToString();
            }
            else if(logoModel.SizeValue == LogoSize.NONE && logoModel.CameraPosition == CameraPos.NONE 
                && logoModel.MultiLogoType != LogoType.Preview && logoModel.MultiLogoType != LogoType.Thumb)
            {
                // 取显示缩略图 
                // {logotype}
                // png
                // gif
                if (logoModel.MultiLogoType == LogoType.PartResPreview)
                {
                    // PartResPreview looks up the literal key 'png' and GIF uses the enum name.
                    // Any other type with neither size nor camera leaves the key empty, which
                    // GetLogoUrlByPreview turns into an empty result.
                    key = "png";
                }
                else if (logoModel.MultiLogoType == LogoType.GIF)
                {
                    key = LogoType.GIF.ToString();
                }
                
            }
            else
            {
                return "";
            }
            return GetLogoUrlByPreview(preview_info, key, ImageSizeModel.GetImageSize(imageSize));
        }

        string GetLogoUrlByPreview(Dictionary<string, string> preview_info, string key, string imagesize)
        {
            string strResultValue = "";
            if (string.IsNullOrEmpty(key))
            {
                return strResultValue;
            }
            // On a miss TryGetValue leaves the string null, so null rather than '' is returned;
            // callers check it with IsNullOrEmpty.
            if (preview_info.TryGetValue(key, out strResultValue))
            {
                // The size query from ImageSizeModel is appended only when the stored URL has no
                // 'size=' yet. That also decides which branch GetRealDownUrl takes later.
                if (!strResultValue.Contains("size="))
                    strResultValue += imagesize;
            }

            return strResultValue;
        }

        /// <summary>
        /// 获取最适配的素材的下载地址
        /// </summary>
        /// <param name="tiItems">请求返回值中的tech_info</param>
        /// <param name="vrcategory">文件能匹配的标签</param>
        /// <param name="platform">平台</param>
        /// <param name="unityVersion">Unity版本</param>
        /// <param name="lod">Lod级别</param>
        /// <param name="resStyle">风格类型</param>
        /// <param name="exactMatch">是否精确匹配</param>
        /// <param name="strResultCategory">最终解析出来的的标签</param>
        string GetUrlPathByTecinfo(Dictionary<string, DownloadBody.Tech_infoItem> tiItems, string vrcategory, string platform, string unityVersion,LODValue lod,ResStyle resStyle, bool exactMatch, out string strResultCategory)
        {
            
            DownloadBody.Tech_infoItem itemResult = new DownloadBody.Tech_infoItem();
            string location_result = "";
            string tag = "_";           
            // Key parts are the lowercased platform, '_' plus the LOD name, and '_U3D' plus the
            // Unity version. A style adds '_' plus the lowercased style name, unless the style is
            // NONE.
            string platform_low = platform.ToLower();
            string lod_unityVer = tag + lod.ToString();
            string unityVer = tag + "U3D" + unityVersion;
            string resStyle_result = "";
            strResultCategory = vrcategory;

            if (ResStyle.NONE.ToString().ToLower() != resStyle.ToString().ToLower())
            {
                resStyle_result = tag + resStyle.ToString().ToLower();
            }

            // 组合规则
            string strKey = "";



            if (vrcategory == FileCategory.CONFIG_FILE.ToString())
            {
                // 配置文件，让其支持风格化过滤
                strKey = "config";
                // Config and source files are looked up by the fixed prefix plus the optional
                // style suffix, with no platform, LOD or version; there is no fallback to the
                // unstyled key.
                if (!string.IsNullOrEmpty(resStyle_result))
                {
                    strKey += resStyle_result;
                }

                if (tiItems.TryGetValue(strKey, out itemResult))
                {
                    location_result = GetServerLocaltion(tiItems, strKey);
                }
            }
            else if (vrcategory == FileCategory.SOURCE_FILE.ToString())
            {
                // 源文件
                strKey = "source";
                if (!string.IsNullOrEmpty(resStyle_result))
                {
                    strKey += resStyle_result;
                }
                if (tiItems.TryGetValue(strKey, out itemResult))
                {
                    location_result = GetServerLocaltion(tiItems, strKey);
                }
            }
            else if (vrcategory == FileCategory.UNITY_PACKAGE.ToString())
            {
                // UnityPackage
                strKey = "package";
                // The package key carries the Unity version but no platform or LOD, for example
                // 'package_U3D2019.4.1f1'.
                strKey += unityVer;

                if (!string.IsNullOrEmpty(resStyle_result))
                {
                    // UnityPackage 加入风格化的考虑
                    strKey += resStyle_result;
                    // With a style only the styled key is tried; there is no fallback to the
                    // unstyled package key.
                    if (tiItems.TryGetValue(strKey, out itemResult))
                    {
                        location_result = GetServerLocaltion(tiItems, strKey);
                    }
                }
                else if (tiItems.TryGetValue(strKey, out itemResult))
                {
                    location_result = GetServerLocaltion(tiItems, strKey);
                }
                else
                {
                    // As a last try for packages, the same key is looked up with a trailing '_'.
                    strKey += tag;
                    if (tiItems.TryGetValue(strKey, out itemResult))
                    {
                        location_result = GetServerLocaltion(tiItems, strKey);
                    }
                }


            }
            else
            {
                // 资源文件
                if (string.IsNullOrEmpty(resStyle_result))
                {
                    //1
                    strKey = platform_low + lod_unityVer + unityVer;
                    // With no style the search goes from most to least specific. For example,
                    // 'android_LOD0_U3D2019.4.1f1' is tried first, then 'android_U3D2019.4.1f1',
                    // then plain 'android'.
                    if (tiItems.TryGetValue(strKey, out itemResult))
                    {
                        location_result = GetServerLocaltion(tiItems, strKey);
                    }
                    //2
                    else
                    {
                        strKey = platform_low + unityVer;
                        if (tiItems.TryGetValue(strKey, out itemResult))
                        {
                            location_result = GetServerLocaltion(tiItems, strKey);
                        }
                        else if (tiItems.TryGetValue(platform_low, out itemResult))
                        {
                            location_result = GetServerLocaltion(tiItems, platform_low);
                        }
                    }
                }
                else
                {
                    //1
                    strKey = platform_low + lod_unityVer + unityVer + resStyle_result;
                    if (tiItems.TryGetValue(strKey, out itemResult))
                    {
                        location_result = GetServerLocaltion(tiItems, strKey);
                    }
                    else
                    {
                        // The second styled attempt swaps the running Unity version for
                        // '2017.4.5f1' in the full key, so an entry stored under that version is
                        // still found.
                        string key = strKey.Replace(unityVersion, "2017.4.5f1");
                        //2
                        if (tiItems.TryGetValue(key, out itemResult))//unity暂时统一处理
                        {
                            location_result = GetServerLocaltion(tiItems, key);
                        }
                        else
                        {
                            //3
                            strKey = platform_low + unityVer + resStyle_result;
                            if (tiItems.TryGetValue(strKey, out itemResult))
                            {
                                location_result = GetServerLocaltion(tiItems, strKey);
                            }
                        }
                    }
                }

                #region 不同阶段处理不同
                if(resStyle_result == ResStyle.Realistic2019.ToString())
                {
                    return location_result;
                }
                #endregion

                // 【精确到FileCategory.XX类型】或者【扩大到找FileCategory.XX的类型】
                if (exactMatch)
                {
                    // With exact matching the search stops here, so a resource whose record lacks
                    // a platform key stays unresolved instead of falling back to config or source.
                    if (string.IsNullOrEmpty(location_result))
                    {
                        MyDebug.Log(string.Format("(下载过程中，解析NDR字段)找不到指定文件标签[{0}]的资源文件", strKey), LogType.WARRNING);
                    }
                    return location_result;
                }

                // 不符合精确匹配模式则进入宽容模式，查找缺少「文件类型标签」的情况

                // 兼容之前记录没有fileCategory标签的情况

                // 不存在文件格式标签（config与souce会在另外的配置中補上format标签）
                if (string.IsNullOrEmpty(location_result))
                {
                    // Loose mode falls back first to the config key and then to the source key,
                    // both with the style suffix when one is set. A hit also rewrites
                    // strResultCategory so that the caller records the category that was really
                    // found.
                    strKey = "config";
                    if (!string.IsNullOrEmpty(resStyle_result))
                    {
                        strKey += resStyle_result;
                    }
                    if (tiItems.TryGetValue(strKey, out itemResult))
                    {
                        location_result = GetServerLocaltion(tiItems, strKey);
                        // 结果实际上属于config类型
                        strResultCategory = FileCategory.CONFIG_FILE.ToString();
                    }
                }
                if (string.IsNullOrEmpty(location_result))
                {
                    strKey = "source";
                    if (!string.IsNullOrEmpty(resStyle_result))
                    {
                        strKey += resStyle_result;
                    }
                    if (tiItems.TryGetValue(strKey, out itemResult))
                    {
                        location_result = GetServerLocaltion(tiItems, strKey);
                        // 结果实际上属于source类型
                        strResultCategory = FileCategory.SOURCE_FILE.ToString();
                    }
                }
            }

            if (string.IsNullOrEmpty(location_result))
            {
                // The warning names the last key tried; the empty result itself is handled by the
                // caller.
                MyDebug.Log(string.Format("(下载过程中，解析NDR字段)找不到指定文件标签[{0}]的资源文件", strKey), LogType.WARRNING);
            }

            return location_result;
        }

        #endregion


        #endregion
    }
}
