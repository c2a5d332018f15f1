/*
 * Drives creating and updating resources against the resource service. The create, update and logo
 * methods first validate input with CheckUploadInfo or CheckDeleteLogoInfo, and report failures
 * through the caller's callback as a ResourceInfoData whose ErrorMsg holds the message. Apart from
 * logo deletion, which only edits metadata, they then request an upload session, upload files
 * through ResUploadService, and fold the results into resData's technical-file and preview maps.
 * Finally they send the create or update through NDRRequestInterface. In the create and
 * update-with-files paths, the task in ResTaskMgr under resData.ResTaskID is rechecked between
 * asynchronous steps, so a task deleted meanwhile stops the chain with an interruption message.
 */
using System.Collections.Generic;
using ResTransfer.RequestService;
using ResTransfer.HttpClient.NDRHttpClient;
using ResTransfer.HttpClient.QUANONEXHttpClient;
using Newtonsoft.Json;
using ResTransfer.UserCenter;
using ResTransfer.HttpClient.RestClient;
using System.Text.RegularExpressions;
using System.IO;
using ResTransfer.Common.RequestInterface;
using System;

namespace ResTransfer.Upload
{
    public class ResUploadMgr
    {
        /// <summary>
        /// Created on first access through Instance and then reused, so every caller shares one
        /// progressActions map.
        /// </summary>
        private static ResUploadMgr instance = null;
        public static ResUploadMgr Instance { get { if (instance == null) { instance = new ResUploadMgr(); } return instance; } }

        /// <summary>
        /// Maps an upload ID (FileInfoData.strUploadID) to the caller's progress callback. Entries
        /// are added by CreateResource and UpdateResAndFiles and overwritten when the same ID is
        /// registered again. Once their upload reports a fraction of 1 or more, they are set to
        /// null rather than removed.
        /// </summary>
        private Dictionary<string, Action<UploadProgress>> progressActions = new Dictionary<string, Action<UploadProgress>>();

        private DateTime lastTime = DateTime.Now;

        /// <summary>
        /// Returns the live map itself, not a copy, so outside changes are seen by the progress
        /// handlers below.
        /// </summary>
        public Dictionary<string, Action<UploadProgress>> ProgressActions
        {
            get { return progressActions; }
        }

        /// <summary>
        /// 创建一个资源，获取到资源ID
        /// </summary>
        /// <param name="strUserID">用户ID</param>
        /// <param name="listFileData">上传的文件列表</param>
        /// <param name="strCoverage">上传的资源类型，22003(上传到高层建筑三维部件专题) 22001(上传到高层建筑三维场景专题 ) 22002(上传到高层建筑三维成品专题)</param>
        /// <param name="resData">上传的资源数据,包括表单数据和图片数据</param>
        /// <param name="finished">创建完成后的回调</param>
        public void CreateResource(string strUserID, List<FileInfoData> listFileData, string strCoverage, ResourceInfoData resData, CreateResourceFinished finished)
        {
			// "none" is the value CheckUploadInfo reads as a creation request: it skips the GUID
			// check and instead requires at least one existing non-preview file. The same value is
			// passed as the ID to SendUploadRequest.
			string strGuid = "none";
            string strError = CheckUploadInfo(strGuid, strUserID, listFileData ,null, strCoverage, resData);
            // The early return is taken only when a callback was supplied. A null resData is
            // replaced by an empty one so the message can still be carried back. The task is
            // dropped from ResTaskMgr before the caller hears of the failure.
            if (!string.IsNullOrEmpty(strError) && finished != null)
            {
                if (resData == null)
                {
                    resData = new ResourceInfoData();
                }
                ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                resData.IsSuccess = false;
                resData.ErrorMsg = strError;

                finished(resData);
                return;
            }
            // Callbacks are registered before the upload starts so the progress handler can find
            // them by ID. Files lacking an upload ID or a callback get no progress reports.
            for (int i = 0; i < listFileData.Count; i++)
            {
                if (listFileData[i].strUploadID != null&& listFileData[i].ProgressAction != null)
                {
                    progressActions[listFileData[i].strUploadID] = listFileData[i].ProgressAction;
                }
            }
            ResourceApi.Instance.SendUploadRequest(strGuid, strUserID, strCoverage, (UploadResponceBody getUrlResult) =>
            {
                // && binds tighter than ||, so a non-empty errorMsg fails the request on its own,
                // while an empty session_id fails it only when a callback exists. On failure a new
                // ResourceInfoData carries the message, and the task is deleted after the callback
                // runs.
                if (!string.IsNullOrEmpty(getUrlResult.errorMsg)||(string.IsNullOrEmpty(getUrlResult.session_id) && finished != null))
                {
                    ResourceInfoData finishedResult = new ResourceInfoData();
                    finishedResult.IsSuccess = false;
                    finishedResult.ErrorMsg = "上传错误，获取session失败";
                    finished(finishedResult);

                   
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    return;
                }

                // The task may have been deleted while the session request was in flight. Only a
                // task still marked as requesting goes on to upload; otherwise the else branch at
                // the end reports the interruption.
                if (ResTaskMgr.Instance.CheckResTaskIsRequest(resData.ResTaskID))
                {
                    // Uploads the data files plus resData.logoInfoData under the returned session.
                    // The first lambda receives the overall result; the second receives progress
                    // fractions keyed by the same IDs used in progressActions.
                    ResUploadService.Instance.UploadFiles(listFileData, resData.logoInfoData, getUrlResult, (UploadResult uploadResult) =>
                        {
                            // By the same precedence, a false bSuccess fails on its own, and a
                            // non-empty ErrMsg fails only when a callback exists. The reported
                            // message is whatever ErrMsg the upload service set.
                            if (!uploadResult.bSuccess || !string.IsNullOrEmpty(uploadResult.ErrMsg) && finished != null)
                            {
                                ResourceInfoData finishedResult = new ResourceInfoData();
                                finishedResult.IsSuccess = false;
                                finishedResult.ErrorMsg = uploadResult.ErrMsg;
                                finished(finishedResult);

                                ResTaskMgr.Instance.DelResTask(resData.ResTaskID);

                                return;
                            }

                            // Second task check, after the files are on the server. If the task
                            // was deleted during the upload, resData itself comes back marked as
                            // interrupted instead of a create call being made.
                            if (ResTaskMgr.Instance.CheckResTaskIsRequest(resData.ResTaskID))
                            {
                                // With at least one uploaded file, the resource takes the uuid
                                // issued with the session as its ID and gains its technical and
                                // preview entries before the create call. The task is deleted
                                // right after the request is sent, not inside its callback, which
                                // only forwards the result. With no upload results, the create
                                // uses resData's existing ResourceID and the task is left in
                                // ResTaskMgr.
                                if (uploadResult != null&&uploadResult.uploadFileResults.Count>0)
                                {
                                    resData.ResourceID = getUrlResult.uuid;
                                    SetResourceTechInfo(resData, uploadResult);
                                    //创建资源
                                    ResInforBody resInfoBody = ResourceApi.Instance.ChangeToResInfoBody(resData);
                                    NDRRequestInterface.CreateNewResource(resData.ResourceID, resInfoBody, (ResourceInfoData retResData) =>
                                       finished(retResData));
                                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);

                                }
                                else
                                {
                                    ResInforBody resInfoBody = ResourceApi.Instance.ChangeToResInfoBody(resData);
                                    NDRRequestInterface.CreateNewResource(resData.ResourceID, resInfoBody, (ResourceInfoData retData) => finished(retData));
                                }
                               

                            }
                            else
                            {
                                resData.IsSuccess = false;
                                resData.ErrorMsg = "上传任务被中断";
                                finished(resData);
                            }
                        },
                        (Dictionary<string, float> dict) =>
                        {
                            // Keys are copied first so that setting an entry to null inside the
                            // loop cannot invalidate the enumeration. Each registered ID is
                            // compared with every key in the report, so the cost grows with both
                            // counts.
                            List<string> listkeys = new List<string>(progressActions.Keys);
							foreach (string id in listkeys) 
							{
								foreach (var key in dict.Keys) 
								{
									Action<UploadProgress> act = progressActions [id];

									if (id == key&&act!=null) 
									{
										// UploadProgress receives a function that reads dict[key]
										// when called, so it sees whatever dict holds at that
										// moment. A fraction of 1 or more, such as 1.0 for a
										// finished file, nulls the entry, and the act != null test
										// then skips that ID in later reports.
										act.Invoke (new UploadProgress (()=>{return dict[key];}));
										if (dict [key] >= 1f&&progressActions.ContainsKey(id)) 
										{
											progressActions[id]=null;
										}
									}
								}
							}
                           
                        });
                }
                else
                {
                    // Reached when the task was deleted before the upload began. A new result
                    // carries the interruption message, and the task is removed afterwards.
                    ResourceInfoData finishedResult = new ResourceInfoData();
                    finishedResult.IsSuccess = false;
                    finishedResult.ErrorMsg = "中断状态，资源禁止被上传CS服务器";
                    finished(finishedResult);

                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    return;
                }
            });
        }

        /// <summary>
        /// Works like CreateResource, with three differences. resourceId must already be a GUID, so
        /// CheckUploadInfo skips the data-file checks, and listFileData may be null. Results are
        /// merged into resData's existing maps by SetResTechInfoAndPreview and sent with
        /// UpdateResInfo under resData.ResourceID. resourceId itself serves only for validation and
        /// the session request.
        /// </summary>
        public void UpdateResAndFiles(string strUserID, string resourceId, List<FileInfoData> listFileData,ResourceInfoData resData,
            string strCoverage, UpdateResourceFinished finished)
        {
            string strError = CheckUploadInfo(resourceId,strUserID, listFileData,null, strCoverage, resData);
            if (!string.IsNullOrEmpty(strError) && finished != null)
            {
                if (resData == null)
                {
                    resData = new ResourceInfoData();
                }
                ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                resData.IsSuccess = false;
                resData.ErrorMsg = strError;

                finished(resData);
                return;
            }
            //注册进度事件代理
            if (listFileData!=null)
            {
                for (int i = 0; i < listFileData.Count; i++)
                {
                    if (listFileData[i].strUploadID != null && listFileData[i].ProgressAction != null)
                    {
                        progressActions[listFileData[i].strUploadID] = listFileData[i].ProgressAction;
                    }
                }
            }
            ResourceApi.Instance.SendUploadRequest(resourceId, strUserID, strCoverage, (UploadResponceBody getUrlResult) =>
            {
                if (!string.IsNullOrEmpty(getUrlResult.errorMsg) || (string.IsNullOrEmpty(getUrlResult.session_id) && finished != null))
                {
                    ResourceInfoData finishedResult = new ResourceInfoData();
                    finishedResult.IsSuccess = false;
                    finishedResult.ErrorMsg = "上传错误，获取session失败";
                    finished(finishedResult);

                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    return;
                }

                if (ResTaskMgr.Instance.CheckResTaskIsRequest(resData.ResTaskID)){
                    // With neither files nor logos there is nothing to upload, so the else branch
                    // sends only the metadata. Otherwise a null listFileData is passed to
                    // UploadFiles along with the logos.
                    if (listFileData != null || resData.logoInfoData != null)
                    {
                        ResUploadService.Instance.UploadFiles(listFileData, resData.logoInfoData, getUrlResult, (UploadResult uploadResult) =>
                        {
                            if (!uploadResult.bSuccess || !string.IsNullOrEmpty(uploadResult.ErrMsg) && finished != null)
                            {
                                ResourceInfoData finishedResult = new ResourceInfoData();
                                finishedResult.IsSuccess = false;
                                finishedResult.ErrorMsg = uploadResult.ErrMsg;
                                finished(finishedResult);

                                ResTaskMgr.Instance.DelResTask(resData.ResTaskID);

                                return;
                            }
                            {
                                if (ResTaskMgr.Instance.CheckResTaskIsRequest(resData.ResTaskID))
                                {
                                    // Existing tech and preview entries are updated in place
                                    // rather than rebuilt. As in CreateResource, the task is
                                    // deleted only on this path, right after the update request
                                    // goes out.
                                    if (uploadResult != null && uploadResult.uploadFileResults.Count>0)
                                    {
                                        SetResTechInfoAndPreview(resData, uploadResult);
                                        ResInforBody resInfoBody = ResourceApi.Instance.ChangeToResInfoBody(resData);
                                        NDRRequestInterface.UpdateResInfo(resData.ResourceID, resInfoBody, (ResourceInfoData retResData) =>
                                            finished(retResData));
                                        ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                                    }
                                    else
                                    {
                                        ResInforBody resInfoBody = ResourceApi.Instance.ChangeToResInfoBody(resData);
                                        NDRRequestInterface.UpdateResInfo(resData.ResourceID, resInfoBody, (ResourceInfoData retData) => finished(retData));
                                    }
                                }
                                else
                                {
                                    // If the task was deleted during the upload, resData itself,
                                    // not a new object, is returned marked as interrupted.
                                    resData.IsSuccess = false;
                                    resData.ErrorMsg = "上传任务被中断";
                                    finished(resData);
                                }
                            }
                        },
                        (Dictionary<string, float> dict) =>
                        {
                            // Same progress dispatch as in CreateResource over the shared map. A
                            // report from either method can therefore reach a callback registered
                            // by the other when their upload IDs coincide.
                            List<string> listkeys = new List<string>(progressActions.Keys);
                            foreach (string id in listkeys)
                            {
                                foreach (var key in dict.Keys)
                                {
                                    Action<UploadProgress> act = progressActions[id];

                                    if (id == key && act != null)
                                    {
                                        act.Invoke(new UploadProgress(() => { return dict[key]; }));
                                        if (dict[key] >= 1f && progressActions.ContainsKey(id))
                                        {
                                            progressActions[id] = null;
                                        }
                                    }
                                }
                            }

                        });
                    }
                    else
                    {
                        // Metadata-only update for when there are no files and no logos. Nothing
                        // is uploaded, and the task is not deleted here.
                        ResInforBody resInfoBody = ResourceApi.Instance.ChangeToResInfoBody(resData);
                        NDRRequestInterface.UpdateResInfo( resData.ResourceID, resInfoBody, (ResourceInfoData retData) => finished(retData));
                    }

                }
                else
                {
                    ResourceInfoData finishedResult = new ResourceInfoData();
                    finishedResult.IsSuccess = false;
                    finishedResult.ErrorMsg = "中断状态，资源禁止被上传CS服务器";
                    finished(finishedResult);

                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    return;
                }
            });
        }

        /// <summary>
        /// 删除资源缩略图
        /// </summary>
        /// <param name="resData"></param>
        /// <param name="logoInfoData"></param>
        /// <param name="finished"></param>
        public void DeleteResLogos(ResourceInfoData resData, List<LogoInfoItem> logoInfoData, UpdateResourceFinished finished)
        {
            // Removes the given logos only from resData.preview, matched by GetLogoTag(), then
            // sends the reduced metadata with UpdateResInfo. No upload session is opened and
            // ResTaskMgr is not consulted; tags not in preview are ignored.
            string strError = CheckDeleteLogoInfo(resData, logoInfoData);
            if (!string.IsNullOrEmpty(strError) && finished != null)
            {
                if (resData == null)
                {
                    resData = new ResourceInfoData();
                }
                resData.IsSuccess = false;
                resData.ErrorMsg = strError;

                finished(resData);
                return;
            }

            // A null or empty preview leaves nothing to remove, so the caller, if one was given,
            // receives a failure saying the resource has no thumbnail entries.
            if (resData.preview!=null&&resData.preview.Count>0)
            {
                // listPreKeys is a snapshot taken before any removal. A tag listed twice passes
                // Contains again, but the second Remove finds nothing to delete.
                List<string> listPreKeys = new List<string>(resData.preview.Keys);
                string ssLogoTag = "";
                for (int i = 0; i < logoInfoData.Count; i++)
                {
                    ssLogoTag = logoInfoData[i].GetLogoTag();
                    if (listPreKeys.Contains(ssLogoTag))
                    {
                        //去除缩略信息
                        resData.preview.Remove(ssLogoTag);
                    }
                }
                ResInforBody resInfoBody = ResourceApi.Instance.ChangeToResInfoBody(resData);
                NDRRequestInterface.UpdateResInfo( resData.ResourceID, resInfoBody, (ResourceInfoData retResData) => finished(retResData));
            }
            else
            {
                if (finished != null)
                {
                    if (resData == null)
                    {
                        resData = new ResourceInfoData();
                    }
                    resData.IsSuccess = false;
                    resData.ErrorMsg = "资源在NDR上缩略图信息为空";
                    finished(resData);

                    return;
                }
            }
        }

        /// <summary>
        /// 更新缩略图
        /// </summary>
        /// <param name="strUserID"></param>
        /// <param name="resID"></param>
        /// <param name="logoInfoData"></param>
        /// <param name="resData"></param>
        /// <param name="strCoverage"></param>
        /// <param name="finished"></param>
        public void UpdateResLogos(string strUserID, string resID, List<LogoInfoItem> logoInfoData, ResourceInfoData resData, string strCoverage, UpdateResourceFinished finished)
        {
            // Passing the logos as listlogoData makes CheckUploadInfo require every logo file to
            // exist on disk, while resID must be a GUID. Unlike the other upload paths, this one
            // never reads or deletes a ResTaskMgr task.
            string strError = CheckUploadInfo( resID,strUserID, null, logoInfoData,strCoverage, resData);
            if (!string.IsNullOrEmpty(strError) && finished != null)
            {
                if (resData == null)
                {
                    resData = new ResourceInfoData();
                }
                resData.IsSuccess = false;
                resData.ErrorMsg = strError;

                finished(resData);
                return;
            }

            ResourceApi.Instance.SendUploadRequest( resID,strUserID, strCoverage,(UploadResponceBody getUrlResult) =>
            {
                if (!string.IsNullOrEmpty(getUrlResult.errorMsg) || (string.IsNullOrEmpty(getUrlResult.session_id) && finished != null))
                {
                    ResourceInfoData finishedResult = new ResourceInfoData();
                    finishedResult.IsSuccess = false;
                    finishedResult.ErrorMsg = "上传错误，获取session失败";
                    finished(finishedResult);
                    return;
                }
                // Uploads only the logos, with no data files. Failures are reported the same way
                // as in the other paths.
                ResUploadService.Instance.UploadFiles(null, logoInfoData, getUrlResult, (UploadResult uploadResult) =>
                {
                    if (!uploadResult.bSuccess || !string.IsNullOrEmpty(uploadResult.ErrMsg) && finished != null)
                    {
                        ResourceInfoData finishedResult = new ResourceInfoData();
                        finishedResult.IsSuccess = false;
                        finishedResult.ErrorMsg = uploadResult.ErrMsg;
                        finished(finishedResult);

                        return;
                    }
                }, (Dictionary<string, float> dict) =>
                {
                });

            });
        }

        /// <summary>
        /// Fills resData.techInfoData for a newly created resource: each uploaded file with a
        /// FileTag is stored under that tag, and each logo goes into preview through SetPreview.
        /// Does nothing if resData is null or the upload reported an error. techInfoData must
        /// already be non-null, since it is written through its indexer.
        /// </summary>
        private void SetResourceTechInfo(ResourceInfoData resData, UploadResult UploadResultData)
        {
            TechInfoItem item = null;
            if (resData != null && string.IsNullOrEmpty(UploadResultData.ErrMsg))
            {
                for (int i = 0; i < UploadResultData.uploadFileResults.Count; i++)
                {
                    if (!string.IsNullOrEmpty(UploadResultData.uploadFileResults[i].FileTag))
                    {
                       UploadFileResult fileInfo = UploadResultData.uploadFileResults[i];
                        TechInfoItem techInfo = new TechInfoItem(fileInfo.FileSize, fileInfo.FileServerPath, fileInfo.FileMime, fileInfo.FileMD5);
                        resData.techInfoData[fileInfo.FileTag] = techInfo;
                        // item keeps the first tagged file, which serves as the href fallback at
                        // the end of each iteration.
                        if (item == null)
                        {
                            item = techInfo;
                        }
                       
                        // The first pc, config or pc_LOD0 file becomes href and source if they are
                        // unset, and a source file becomes href if unset. Order matters: for
                        // results [texture, pc], texture is stored and, with no href yet, the
                        // fallback makes it href. Then pc finds href taken and becomes only
                        // source.
                        if (fileInfo.FileTag == "pc"|| fileInfo.FileTag == "config"|| fileInfo.FileTag =="pc_LOD0")
                        {
                            if (!resData.techInfoData.ContainsKey("href"))
                            {
                                resData.techInfoData["href"] = techInfo;
                            }
                            if (!resData.techInfoData.ContainsKey("source"))
                            {
                                resData.techInfoData["source"] = techInfo;
                            }
                        }
                        if (fileInfo.FileTag == "source")
                        {
                            if (!resData.techInfoData.ContainsKey("href"))
                            {
                                resData.techInfoData["href"] = techInfo;
                            }
                        }
                        //确保技术文件中有href key 
                        if (!resData.techInfoData.ContainsKey("href")&&item!=null)
                        {
                            resData.techInfoData["href"] = item;
                        }
                    }
                    else if (!string.IsNullOrEmpty(UploadResultData.uploadFileResults[i].LogoTag)) //缩略图key列表
                    {
                        resData.SetPreview(UploadResultData.uploadFileResults[i].LogoTag, UploadResultData.uploadFileResults[i].FileServerPath);
                    }
                }
            }
        }


        /// <summary>
        /// Merges upload results into an existing resource's maps in three passes. The first
        /// overwrites location, md5, size and format of entries whose tag already exists and
        /// records those tags. The second adds every unrecorded tag as a new entry. The last points
        /// source and href at recorded pc, pc_LOD0, config or source entries.
        /// </summary>
        private void SetResTechInfoAndPreview(ResourceInfoData resData, UploadResult uploadResult)
        {
          
            List<string> techFileTagList = null;
            List<string> previewTagList = null;

            bool hasPreview = false;// 标记资源预览图是否为空
            // previewTagList stays null when preview is null or empty. In both cases the first
            // pass finds nothing to update.
            if (resData.preview != null)
            {
                hasPreview = true;
                if (resData.preview.Count > 0)
                    previewTagList = new List<string>(resData.preview.Keys);
            }

            bool hasTechInfo = false;// 标记技术文件是否为空
            if (resData.techInfoData != null)
            {
                hasTechInfo = true;
                if (resData.techInfoData.Count > 0)
                    techFileTagList = new List<string>(resData.techInfoData.Keys);
            }
            List<string> dealTagList = new List<string>(); //处理过的技术信息的key值
            List<string> dealPreviewTagList = new List<string>();//处理过的预览图的key值
            for (int i = 0; i < uploadResult.uploadFileResults.Count; i++)
            {
                UploadFileResult fileInfo = uploadResult.uploadFileResults[i];
                if (!string.IsNullOrEmpty(fileInfo.FileTag))
                {
                    // If techInfoData was null or empty at entry, no tag can match, and the map is
                    // replaced by a new empty one. This repeats for every tagged file, but the
                    // first pass stores nothing, so the second pass always finds a non-null map to
                    // add to.
                    if (hasTechInfo && techFileTagList != null)
                    {
                        for (int j = 0; j < techFileTagList.Count; j++)
                        {
                            if (fileInfo.FileTag == techFileTagList[j])
                            {
                                resData.techInfoData[fileInfo.FileTag].location = fileInfo.FileServerPath;
                                resData.techInfoData[fileInfo.FileTag].md5 = fileInfo.FileMD5;
                                resData.techInfoData[fileInfo.FileTag].size = fileInfo.FileSize;
                                resData.techInfoData[fileInfo.FileTag].format = fileInfo.FileMime;
                                dealTagList.Add(fileInfo.FileTag);
                            }
                        }
                    }
                    else
                    {
                        resData.techInfoData = new Dictionary<string, TechInfoItem>();
                    }
                }
                else if (!string.IsNullOrEmpty(fileInfo.LogoTag)) //缩略图key列表
                {
                    // Logos follow the same rule against preview: matching tags get the new server
                    // path, and a null or empty preview becomes a new empty map for the second
                    // pass.
                    if (hasPreview && previewTagList != null)
                    {
                        for (int j = 0; j < previewTagList.Count; j++)
                        {
                            if (fileInfo.LogoTag == previewTagList[j])
                            {
                                resData.preview[fileInfo.LogoTag] = fileInfo.FileServerPath;
                                dealPreviewTagList.Add(fileInfo.LogoTag);
                            }
                        }
                    }
                    else
                    {
                        resData.preview = new Dictionary<string, string>();
                    }
                }
                else//不是技术文件，也不是缩略图的文件，当成预览图文字处理
                {
                    // An untagged file overwrites preview["png"] only if that key already existed.
                    // Otherwise this step only ensures preview is non-null, and an existing empty
                    // map is kept.
                    if (hasPreview && previewTagList != null)
                    {
                        if (previewTagList.Contains("png"))
                        {
                            resData.preview["png"] = fileInfo.FileServerPath;
                        }
                    }
                    else if (resData.preview == null)
                    {
                        resData.preview = new Dictionary<string, string>();
                    }
                }
            }

            //把剩下未处理过的文件数据当成新文件
            for (int j = 0; j < uploadResult.uploadFileResults.Count; j++)
            {
                UploadFileResult fileInfo = uploadResult.uploadFileResults[j];
                if (!string.IsNullOrEmpty(fileInfo.FileTag))
                {
                    // Tags updated in the first pass are skipped through dealTagList.
                    // Dictionary.Add throws ArgumentException on an existing key, so each new tag,
                    // and likewise each new logo tag, must appear only once in uploadFileResults.
                    if (!dealTagList.Contains(fileInfo.FileTag))
                    {
                        TechInfoItem techInfo = new TechInfoItem();
                        techInfo.location = fileInfo.FileServerPath;
                        techInfo.md5 = fileInfo.FileMD5;
                        techInfo.size = fileInfo.FileSize;
                        techInfo.format = fileInfo.FileMime;
                        resData.techInfoData.Add(fileInfo.FileTag, techInfo);
                    }
                }
                else if (!string.IsNullOrEmpty(fileInfo.LogoTag)) //缩略图key列表
                {
                    if (!dealPreviewTagList.Contains(fileInfo.LogoTag))
                    {
                        resData.preview.Add(fileInfo.LogoTag, fileInfo.FileServerPath);
                    }
                }
                else//不是技术文件，也不是缩略图的文件，当成预览图文字处理
                {
                    // Both branches write the same key, so every untagged file lands in
                    // preview["png"], and the last one in the list wins.
                    if (previewTagList != null && previewTagList.Contains("png"))
                    {
                        resData.preview["png"] = fileInfo.FileServerPath;
                    }
                    else
                    {
                        resData.preview["png"] = fileInfo.FileServerPath;
                    }
                }
            }

            //由于包含pc，pc_LOD0的资源，
            for (int j = 0; j < dealTagList.Count; j++)
            {
                string key = dealTagList[j];
                // Only tags updated in the first pass are aliased, not ones added as new, and
                // later tags overwrite earlier ones. Example: with dealTagList [pc, source], the
                // pc step sets source to pc's entry. The source step then reads that same entry,
                // so both source and href end up as pc's entry.
                if (key == "pc"||key=="pc_LOD0"||key == "config" || key == "source")
                {
                    resData.techInfoData["source"] = resData.techInfoData[key];
                    resData.techInfoData["href"] = resData.techInfoData[key];
                }
            }
        }

        /// <summary>
        /// Accepts only the hyphenated 8-4-4-4-12 hex form in any letter case, such as
        /// 3f2504e0-4f89-11d3-9a0c-0305e82c3301. Braces or the 32-digit form without hyphens fail,
        /// and null or empty returns false.
        /// </summary>
        private static bool IsGuid(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            return Regex.Match(str, @"^[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}$", RegexOptions.IgnoreCase).Success;
        }

        /// <summary>
        /// Returns the first failing rule's message, or an empty string when every rule passes, so
        /// callers test with IsNullOrEmpty. Checks run in this order: resource ID, user, coverage
        /// string, data files (creation only), logo files, then resData's metadata.
        /// </summary>
        private string CheckUploadInfo(string strResourceID, string strUserID, List<FileInfoData> listFileData, List<LogoInfoItem> listlogoData, string strCoverage, ResourceInfoData resData)
        {
           
            bool isCreate = false;
            if (strResourceID == "none")
            {
                isCreate = true;
            }
            else if (!IsGuid(strResourceID))
            {
                return "资源ID不正确";
            }
            if (string.IsNullOrEmpty(strUserID))
            {
                return "用户ID不能为空，请登录";
            }
            if (string.IsNullOrEmpty(strCoverage))
            {
                return "覆盖范围不能为空";
            }
           
            if (isCreate)
            {
                // Creation needs at least one non-preview file that exists on disk. A missing one
                // fails at once with its path in the message, and preview files are neither
                // counted nor required. listFileData is enumerated directly here, so it must be
                // non-null.
                int iTrueFileCount = 0;
                foreach (FileInfoData fileInfo in listFileData)
                {
                    if (!fileInfo.isPreview)
                    {
                        if (!File.Exists(fileInfo.strFilePath))
                        {
                            return fileInfo.strFilePath + "  资源文件不存在";
                        }
                        else
                        {
                            iTrueFileCount++;
                        }
                    }
                    else
                    {
                        File.Exists(fileInfo.strFilePath);
                    }
                }
                if (iTrueFileCount == 0)
                {
                    return "资源文件不能为空";
                }
            }
            
            if (listlogoData != null)
            {
                for (int i = 0; i < listlogoData.Count; i++)
                {
                    if (!File.Exists(listlogoData[i].strFilePath))
                    {
                        return listlogoData[i].strFilePath + "  缩略图文件不存在";
                    }
                }
            }

            // resData is checked only after the file rules. tags, categoryInfo and lifeCycle are
            // then dereferenced without null checks, so they must be set.
            if (resData == null)
            {
                return "资源信息不能为空";
            }
            if (string.IsNullOrEmpty(resData.title))
            {
                return "资源标题不能为空";
            }
            if (resData.title.Length > 100)
            {
                return "资源标题不能超过100个字符";
            }
            // Tags are joined with no separator, so the limit applies to the sum of their lengths:
            // ["abc", "de"] counts as 5.
            string ssTags = "";
            for (int i = 0; i < resData.tags.Count; i++)
            {
                ssTags += resData.tags[i];
            }
            if (ssTags.Length > 1000)
            {
                return "标签总长度不能超过1000个字符";
            }

            if (resData.categoryInfo.Count == 0)
            {
                return "资源分类不能为空";
            }

            if (string.IsNullOrEmpty(resData.lifeCycle.version))
            {
                return "版本号不能为空";
            }

            if (string.IsNullOrEmpty(resData.lifeCycle.creator))
            {
                return "创建者不能为空";
            }
            // A null coverages list is accepted. Only an empty list, or one with an item lacking
            // targetTitle, is rejected; this is separate from the strCoverage string checked
            // earlier.
            if (resData.coverages != null)
            {
                if (resData.coverages.Count == 0)
                {
                    return "覆盖范围不能为空";
                }
                foreach (CoverageItem coverageItem in resData.coverages)
                {
                    if (string.IsNullOrEmpty(coverageItem.targetTitle))
                    {
                        return "覆盖范围标题不能为空";
                    }
                }
            }

            return "";
        }

        /// <summary>
        ///多级缩略图和部件缩略图不能同时传
        /// </summary>
        /// <param name="listLogoFiles"></param>
        public string CheckLogoInfo(List<LogoInfoItem> listLogoFiles)
        {
            // Returns an error when the list mixes the png tag with any other tag, and an empty
            // string otherwise, including for a null list. Example: [png, png] passes, while [png,
            // top] fails at the second item once both flags are set.
            string ret = "";
            if (listLogoFiles!=null)
            {
                bool bFlag1 = false;//多级缩略图标志
                bool bFlag2 = false;//部件缩略图标志
                for (int i = 0; i < listLogoFiles.Count; i++)
                {
                    if (listLogoFiles[i].GetLogoTag() == "png")
                    {
                        bFlag1 = true;
                    }
                    if (listLogoFiles[i].GetLogoTag() != "png")
                    {
                        bFlag2 = true;
                    }
                    if (bFlag2&bFlag1)
                    {
                        ret = "成品库多级缩略图与部件缩略图不能同时传入，请检测资源类型";
                        break;
                    }
                }
            }
            return ret;
        }

        private string CheckDeleteLogoInfo(ResourceInfoData resData, List<LogoInfoItem> listlogoData)
        {          
            // Applies the same metadata rules as CheckUploadInfo, without the ID, user, coverage
            // and file checks, and also requires a non-empty logo list. tags, categoryInfo and
            // lifeCycle must again be non-null.
            if (listlogoData == null||listlogoData.Count ==0)
            {
                return "传入的缩略图数据不能为空";
            }
            if (resData == null)
            {
                return "资源信息不能为空";
            }
            if (string.IsNullOrEmpty(resData.title))
            {
                return "资源标题不能为空";
            }
            if (resData.title.Length > 100)
            {
                return "资源标题不能超过100个字符";
            }
            string ssTags = "";
            for (int i = 0; i < resData.tags.Count; i++)
            {
                ssTags += resData.tags[i];
            }
            if (ssTags.Length > 1000)
            {
                return "标签总长度不能超过1000个字符";
            }

            if (resData.categoryInfo.Count == 0)
            {
                return "资源分类不能为空";
            }
            
            if (string.IsNullOrEmpty(resData.lifeCycle.version))
            {
                return "版本号不能为空";
            }

            if (string.IsNullOrEmpty(resData.lifeCycle.creator))
            {
                return "创建者不能为空";
            }
            if (resData.coverages != null)
            {
                if (resData.coverages.Count == 0)
                {
                    return "覆盖范围不能为空";
                }
                foreach (CoverageItem coverageItem in resData.coverages)
                {
                    if (string.IsNullOrEmpty(coverageItem.targetTitle))
                    {
                        return "覆盖范围标题不能为空";
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Object转成json字符串
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private string GetJson(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        /// <summary>
        /// 字符串转换成object对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="v"></param>
        /// <returns></returns>
        private T GetObject<T>(string v) where T : class
        {
            return JsonConvert.DeserializeObject<T>(v);
        }

    }
}
