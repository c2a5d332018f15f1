/*
 * Combines a local and a network resource provider behind one IResourcesProvider, choosing per
 * request which source answers and falling back to the other. InitStyle must run first: it creates
 * both providers inside two promises and joins their per-style results before calling back. Most
 * loaders and lookups consult isNetPriority to pick the first source. A few, namely LoadResByGuid,
 * the list loaders and DownLoadResByStyle, always check the local path first. List operations
 * split ids between the two sources, run each part through a Promise and merge the outputs in a
 * join callback. Catalogue queries go to LocalDataBase, either through the combined MixNetAndLocal
 * pipeline or by querying each pipeline and merging with priority.
 */
using CommonUtility;
using LitJson;
using MultiLoader;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using GarreLor;
using System.Xml;
using static HDAvatarEditer.HDAvartarModule;
using static HDAvatarEditer.HDLocalDataBaseComp;

namespace HDAvatarEditer
{
    /// <summary>
    /// NetProvider and LocalProvider are assigned only in InitStyle, so any member that forwards to
    /// them reaches a null field if called before InitStyle has created them.
    /// </summary>
    public class MixResourceProvider:IResourcesProvider
    {
        /// <summary>
        /// Created fresh inside the network promise of InitStyle; each call to InitStyle replaces
        /// both providers.
        /// </summary>
        NetworkResourcesProvider NetProvider;
        LocalResourecesProvider LocalProvider;

        /// <summary>
        /// Stored on the network provider only, so reading or setting it needs NetProvider to
        /// exist; GetAllResInfoOnDB passes this value to its database query.
        /// </summary>
        public string CategoryNodeName
        {
            get
            {
                return NetProvider.CategoryNodeName;
            }

            set
            {
                NetProvider.CategoryNodeName = value;
            }
        }
        //for 视图优先级判断 当视图在本地和网络中都存在时 决定使用哪一种
        bool isNetPriority = false;
        /// <summary>
        /// isProprity fixes isNetPriority for the provider's lifetime; with the default false, the
        /// local resource wins whenever both sources have one.
        /// </summary>
        public MixResourceProvider(bool isProprity = false)
        {
            this.isNetPriority = isProprity;
        }
        /// <summary>
        /// Like CategoryNodeName, this value lives only on the network provider.
        /// </summary>
        public string roleCompleteLib
        {
            get
            {
                return NetProvider.roleCompleteLib;
            }

            set
            {
                NetProvider.roleCompleteLib = value;
            }
        }

        /// <summary>
        /// Does not consult isNetPriority. A non-empty local path for the given style and lod
        /// answers at once: the callback runs synchronously with a DownLoadResultData whose
        /// CachePath is that path. Otherwise the whole request, callback included, goes to the
        /// network provider.
        /// </summary>
        public void LoadResByGuid(ResId fileguid, Action<DownLoadResultData> callback,string style,int lod)
        {
            //判断资源类型（网络，本地，混合）
            string strPath = LocalProvider.GetResLocalPath(fileguid,style, lod);
            if (!CommonUtility.CommonUtility.IsNullOrEmpty(strPath))
            {
                DownLoadResultData result = new DownLoadResultData();
                result.ResName = fileguid.LocalResName;
                result.lod = lod;
                result.Style = style;
                result.CachePath = strPath;
                callback(result);
            }
            else
            {
                NetProvider.LoadResByGuid(fileguid, callback,style,lod);
            }
        }

        /// <summary>
        /// Tries the local logo path first and the network one second. An empty string from either
        /// source counts as missing, so callers get either a non-empty path or null, never an empty
        /// string.
        /// </summary>
        public string GetLogoLocalPath(ResId Logoid, string style,int lod)
        {
            string result = LocalProvider.GetLogoLocalPath(Logoid, style,lod);
            if (string.IsNullOrEmpty(result))
            {
                result = NetProvider.GetLogoLocalPath(Logoid, style,lod);
                if (!string.IsNullOrEmpty(result))
                    return result;
                else
                    return null;
            }
            else
                return result;
        }

        /// <summary>
        /// Always returns null; only the overload taking lod resolves paths.
        /// </summary>
        [Obsolete("已过时，请使用新接口：GetLogoLocalPath(ResId Logoid, string style, int lod)")]
        public string GetLogoLocalPath(ResId Logoid, string style)
        {
            return null;
        }

        /// <summary>
        /// Each local hit is turned into a DownloadData entry straight away, so local entries lead
        /// the final list. Ids without a local path are collected for one batched network request,
        /// and its entries are appended after the local ones when the join runs. The network
        /// provider is asked even when every id was found locally, in which case it receives an
        /// empty list.
        /// </summary>
        public void LoadResByGuidlist(List<ResId> guids,string style,int lod, LoadResourcelistFinished callback)
        {
            RequestCharacterInfo result = new RequestCharacterInfo();
            List<ResId> NetResIdList = new List<ResId>();
            List<ResId> LocalResIdList = new List<ResId>();
            result.downLoadList = new List<DownloadData>();
            //先传出来本地资源
            foreach (ResId r in guids)
            {
                string strPath = LocalProvider.GetResLocalPath(r,style, lod);
                if(string.IsNullOrEmpty(strPath))
                {
                    NetResIdList.Add(r);
                }
                else
                {
                    DownloadData data = new DownloadData("", r.LocalResName, ResourceProviderMgr.GetLodTypeByInt(lod), "", strPath, "", ResStyle.NONE, false, "", "");
                    // Id is overwritten with the local resource name right after the entry is
                    // built from the local path and the LOD type derived from lod.
                    data.Id = r.LocalResName;
                    result.downLoadList.Add(data);
                }
            }


            //本地资源之外的网络资源
            Promise<object> p_NetWork = new Promise<object>((np, data) => {

                List<ResId> ids = data as List<ResId>;
                NetProvider.LoadResByGuidlist(ids, style,lod,(RequestCharacterInfo r_result) => {
                    np.Resolve(r_result);
                });
            });
            p_NetWork.Start(NetResIdList);

            // Only p_NetWork is joined, so results[0] is read as its RequestCharacterInfo. A null
            // or empty network list leaves the local entries as the whole result.
            Promise.all<object>((allp, data) =>
            {
                object[] results = data as object[];
                
                RequestCharacterInfo info = (RequestCharacterInfo)results[0];
                if (info.downLoadList != null && info.downLoadList.Count > 0)
                {
                    result.downLoadList.AddRange(info.downLoadList);
                }
                callback(result);
            }, p_NetWork);

        }

        /// <summary>
        /// Both sources load through their own list loaders without a lod. Each resolves its
        /// promise with a RequestCharacterInfo, and the join builds a new RequestCharacterInfo
        /// holding the entries of both, skipping a null or empty list.
        /// </summary>
        [Obsolete("已过时，请使用新接口：LoadResByGuidlist(List<ResId> guids, string style, int lod, LoadResourcelistFinished callback)")]
        public void LoadResByGuidlist(List<ResId> guids, LoadResourcelistFinished callback, string style = "Realism")
        {
            List<ResId> NetResIdList = new List<ResId>();
            List<ResId> LocalResIdList = new List<ResId>();
            foreach (ResId r in guids)
            {
                string strPath = LocalProvider.GetResLocalPath(r,style);
                if (string.IsNullOrEmpty(strPath))
                {
                    NetResIdList.Add(r);
                }
                else
                {
                    LocalResIdList.Add(r);
                }
            }

            Promise<object> p_Local = new Promise<object>((lp,data) => {

                List<ResId> ids = data as List<ResId>;
                LocalProvider.LoadResByGuidlist(ids, (RequestCharacterInfo result) => {
                    lp.Resolve(result);
                },style);
            });
            p_Local.Start(LocalResIdList);

            Promise<object> p_NetWork = new Promise<object>((np, data) => {

                List<ResId> ids = data as List<ResId>;
                NetProvider.LoadResByGuidlist(ids, (RequestCharacterInfo result) =>{
                    np.Resolve(result);
                },style);
            });
            p_NetWork.Start(NetResIdList);

            Promise.all<object>((allp, data) =>
            {
                object[] results = data as object[];

                RequestCharacterInfo info_local = (RequestCharacterInfo)results[0];
                RequestCharacterInfo info_net = (RequestCharacterInfo)results[1];
                RequestCharacterInfo info = new RequestCharacterInfo();
                info.downLoadList = new List<DownloadData>();
                if(info_local.downLoadList != null && info_local.downLoadList.Count>0)
                {
                    info.downLoadList.AddRange(info_local.downLoadList);
                }
                if (info_net.downLoadList != null && info_net.downLoadList.Count > 0)
                {
                    info.downLoadList.AddRange(info_net.downLoadList);
                }
                callback.Invoke(info);
            }, p_NetWork, p_Local);

        }


        /// <summary>
        /// With local priority, the local path checked with lod picks the provider, but both
        /// providers are then called through their overload without lod. With network priority, the
        /// network load runs first, and an empty path in its callback hands the same request to the
        /// local provider, whose callback then goes straight to the caller.
        /// </summary>
        public void LoadCharacterRes(ResId fileGuid,string style, int lod, Action<string,string> callback)
        {
            if(!isNetPriority)
            {
                string strPath = LocalProvider.GetResLocalPath(fileGuid, style, lod);
                if (string.IsNullOrEmpty(strPath))
                {
                    NetProvider.LoadCharacterRes(fileGuid, callback, style);
                }
                else
                {
                    LocalProvider.LoadCharacterRes(fileGuid, callback,style);
                }
            }
            else
            {
                NetProvider.LoadCharacterRes(fileGuid,(string guid,string path)=>
                    {
                        if(string.IsNullOrEmpty(path))
                        {
                            LocalProvider.LoadCharacterRes(fileGuid, callback, style);
                        }
                        else
                        {
                            callback.Invoke(guid, path);
                        }
                    }, style);
            }
        }

        /// <summary>
        /// Chooses the source by the local path lookup without lod and never consults
        /// isNetPriority.
        /// </summary>
        [Obsolete("已过时，请使用新的接口：LoadCharacterRes(ResId fileGuid, string style, int lod, Action<string, string> callback)")]
        public void LoadCharacterRes(ResId fileGuid, Action<string, string> callback, string style = "Realism")
        {
            string result = LocalProvider.GetResLocalPath(fileGuid, style);
            if(string.IsNullOrEmpty(result))
            {
                NetProvider.LoadCharacterRes(fileGuid, callback, style);
            }
            else
            {
                LocalProvider.LoadCharacterRes(fileGuid, callback, style);
            }
        }

        /// <summary>
        /// Merging of local and network entries is left to the database query through the
        /// MixNetAndLocal pipeline; keywords is not passed on.
        /// </summary>
        public Dictionary<string, List<ResInfo>> GetResListByCates(List<string> CategoryIDs,string style, string keywords = "")
        {
            return LocalDataBase.GetResInfosByCategorys(ResourePipline.MixNetAndLocal, CategoryIDs, style);
        }

        public List<string> GetResNameByCate(string styleName, string cate)
        {
            return LocalDataBase.GetAllResNameByCate(styleName, ResourePipline.MixNetAndLocal, cate);
        }

        /// <summary>
        /// Queries the Local and Network pipelines separately and merges per category. The priority
        /// source's list is taken as is, then each entry of the other source is appended unless an
        /// entry with the same ResName and ResFrom is already there. Example with local priority:
        /// local [A, B] and network [B, C] give [A, B, C].
        /// </summary>
        public Dictionary<string, List<ResInfo>> GetResInfoByTags(Dictionary<string, List<string>> categoryTags,TagsRelationship ship,string style = "Realism")
        {
            Dictionary<string, List<ResInfo>> net_result = new Dictionary<string, List<ResInfo>>();
            Dictionary<string, List<ResInfo>> local_result = new Dictionary<string, List<ResInfo>>();
            Dictionary<string, List<ResInfo>> result = new Dictionary<string, List<ResInfo>>();
            local_result = LocalDataBase.GetResInfoesByCatesAndTags(ResourePipline.Local, categoryTags, ship,style);
            net_result = LocalDataBase.GetResInfoesByCatesAndTags(ResourePipline.Network, categoryTags, ship,style);
            foreach (var c_t in categoryTags)
            {
                result.Add(c_t.Key, new List<ResInfo>());
                // result[key] is the priority source's own list object, so FindIndex also sees
                // entries appended in this loop, and two equal entries from the other source are
                // added only once. Every key of categoryTags must exist in both query results, or
                // the Dictionary indexer throws KeyNotFoundException.
                if (isNetPriority)
                {
                    result[c_t.Key] = net_result[c_t.Key];
                    foreach (ResInfo info in local_result[c_t.Key])
                    {
                        int index = net_result[c_t.Key].FindIndex((guid) => { return ((info.ResName == guid.ResName) && (info.ResFrom == guid.ResFrom)); });
                        if (index == -1)
                        {
                            result[c_t.Key].Add(info);
                        }
                    }
                }
                else
                {
                    result[c_t.Key] = local_result[c_t.Key];
                    foreach (ResInfo info in net_result[c_t.Key])
                    {
                        int index = local_result[c_t.Key].FindIndex((guid) => { return ((info.ResName == guid.ResName) && (info.ResFrom == guid.ResFrom)); });
                        if (index == -1)
                        {
                            result[c_t.Key].Add(info);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same merge as GetResInfoByTags, with the database filtering each pipeline by
        /// resStatus as well. The same key and duplicate rules apply.
        /// </summary>
        public Dictionary<string, List<ResInfo>> GetResInfoByStatus(Dictionary<string, List<string>> categoryTags,ResStatusMode resStatus,  TagsRelationship ship,string style = "Realism")
        {
            Dictionary<string, List<ResInfo>> net_result = new Dictionary<string, List<ResInfo>>();
            Dictionary<string, List<ResInfo>> local_result = new Dictionary<string, List<ResInfo>>();
            Dictionary<string, List<ResInfo>> result = new Dictionary<string, List<ResInfo>>();
            local_result = LocalDataBase.GetResInfosByCatesAndStatus(ResourePipline.Local, categoryTags, resStatus, ship, style);
            net_result = LocalDataBase.GetResInfosByCatesAndStatus(ResourePipline.Network, categoryTags, resStatus, ship, style);
            foreach (var c_t in categoryTags)
            {
                result.Add(c_t.Key, new List<ResInfo>());
                if (isNetPriority)
                {
                    result[c_t.Key] = net_result[c_t.Key];
                    foreach (ResInfo info in local_result[c_t.Key])
                    {
                        int index = net_result[c_t.Key].FindIndex((guid) => { return ((info.ResName == guid.ResName) && (info.ResFrom == guid.ResFrom)); });
                        if (index == -1)
                        {
                            result[c_t.Key].Add(info);
                        }
                    }
                }
                else
                {
                    result[c_t.Key] = local_result[c_t.Key];
                    foreach (ResInfo info in net_result[c_t.Key])
                    {
                        int index = local_result[c_t.Key].FindIndex((guid) => { return ((info.ResName == guid.ResName) && (info.ResFrom == guid.ResFrom)); });
                        if (index == -1)
                        {
                            result[c_t.Key].Add(info);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Passes CategoryNodeName, which reads the network provider's value.
        /// </summary>
        public List<ResInfo> GetAllResInfoOnDB(string stylename)
        {
            return LocalDataBase.GetAllResInfoes(stylename, ResourePipline.MixNetAndLocal, CategoryNodeName);
        }

        /// <summary>
        /// The mode argument is not forwarded. The local provider always receives
        /// UpdateDBMode.LocalPriority, and the network provider is not asked to update.
        /// </summary>
        public void UpdateLocalDataBase(string styleName,UpdateDBMode mode, UpdateLocalDataBaseFinished callback)
        {
            LocalProvider.UpdateLocalDataBase( styleName,UpdateDBMode.LocalPriority, callback);
        }

        public List<string> GetChildCates(string styleName,string cate)
        {
            return LocalDataBase.GetChildCategory(styleName, cate);
        }

        /// <summary>
        /// With local priority, the local logo path, not the resource path, decides which provider
        /// loads the preview. With network priority, an empty path from the network callback
        /// retries the same request locally.
        /// </summary>
        public void LoadPreviewByGuid(ResId fileguid, string style, int lod, Action<string> callback)
        {
            if (!isNetPriority)
            {
                if (string.IsNullOrEmpty(LocalProvider.GetLogoLocalPath(fileguid, style, lod)))
                {
                    NetProvider.LoadPreviewByGuid(fileguid, style, lod, callback);
                }
                else
                {
                    LocalProvider.LoadPreviewByGuid(fileguid,style, lod, callback);
                }
            }
            else
            {
                NetProvider.LoadPreviewByGuid(fileguid, style, lod, (string path) =>
                {
                    if (string.IsNullOrEmpty(path))
                    {
                        LocalProvider.LoadPreviewByGuid(fileguid, style,lod, callback);
                    }
                    else
                        callback(path);
                });

            }
        }
        [Obsolete("已过时，请使用新的接口：LoadPreviewByGuid(ResId fileguid, string style, int lod, Action<string> callback)")]
        public void LoadPreviewByGuid(ResId fileguid, Action<string> callback, string style = "Realism")
        {
            // Forwards with lod 0.
            LoadPreviewByGuid(fileguid, style, 0, callback);
        }

        public void UpdateCategory()
        {
            return;
        }

        /// <summary>
        /// The priority source is added first, and the other source only fills ResIds not yet
        /// present. So for an id found in both, local priority returns the local ResInfo and
        /// network priority returns the network one.
        /// </summary>
        public Dictionary<ResId, ResInfo> GetResInfoByGuid(List<ResId> guids, string style)
        {
            List<string> netGuids = new List<string>();
            List<string> localGuids = new List<string>();
            Dictionary<ResId, ResInfo> result = new Dictionary<ResId, ResInfo>();
            foreach (ResId g in guids)
            {
                // An empty name keeps the id out of that pipeline's query. An id with both names
                // joins both queries, and an id with neither name appears in no result.
                if (!string.IsNullOrEmpty(g.LocalResName))
                    localGuids.Add(g.LocalResName);
                if (!string.IsNullOrEmpty(g.Netguid))
                    netGuids.Add(g.Netguid);
            }

            Dictionary<string, ResInfo> localinfos = LocalDataBase.GetResInfoByGuid(ResourePipline.Local, localGuids, style);
            Dictionary<string, ResInfo> netinfos = LocalDataBase.GetResInfoByGuid(ResourePipline.Network, netGuids, style);

            if (!isNetPriority)
            {
                foreach (var item in localinfos)
                {
                    // Each database hit is mapped back to the first ResId in guids whose matching
                    // name equals the hit's key.
                    ResId r = guids.Find((g) => { return g.LocalResName == item.Key; });
                    result.Add(r, item.Value);
                }
                foreach (var item in netinfos)
                {
                    ResId r = guids.Find((g) => { return g.Netguid == item.Key; });
                    if (!result.ContainsKey(r))
                        result.Add(r, item.Value);
                }
            }
            else
            {
                foreach (var item in netinfos)
                {
                    ResId r = guids.Find((g) => { return g.Netguid == item.Key; });
                    result.Add(r, item.Value);
                }
                foreach (var item in localinfos)
                {
                    ResId r = guids.Find((g) => { return g.LocalResName == item.Key; });
                    if (!result.ContainsKey(r))
                        result.Add(r, item.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the priority source's ResInfo when it is non-null, otherwise whatever the other
        /// source returns, which may also be null.
        /// </summary>
        public ResInfo? GetResInfoByResName(string Resname, string style)
        {
            if (!isNetPriority)
            {
                ResInfo? localinfo = LocalProvider.GetResInfoByResName(Resname, style);
                if (localinfo != null)
                {
                    return localinfo;
                }
                else
                {
                    return NetProvider.GetResInfoByResName(Resname, style);
                }
            }
            else
            {
                ResInfo? netinfo = NetProvider.GetResInfoByResName(Resname, style);
                if (netinfo != null)
                {
                    return netinfo;
                }
                else
                {
                    return LocalProvider.GetResInfoByResName(Resname, style);
                }
            }
        }

        /// <summary>
        /// As in GetResListByCates, merging is done by the database through the MixNetAndLocal
        /// pipeline.
        /// </summary>
        public Dictionary<string, List<ResInfo>> GetResInfoByFuzzySearch(string styleName, string Category, string TitleOrTag, FuzzySearchType type)
        {
            return LocalDataBase.GetResInfoByCateOnLike(styleName, ResourePipline.MixNetAndLocal, Category, TitleOrTag, type);
        }

        public List<ResInfo> GetResinfoByTitle(string styleName, List<ResInfo> res)
        {
            return LocalDataBase.GetResinfoByTitleOnData(styleName, ResourePipline.MixNetAndLocal, res);
        }

        #region normal loado
        /// <summary>
        /// The local path is computed before the branch so the network-first fallback can reuse it.
        /// With local priority, a non-empty path sends the load to the path-based local overload.
        /// With network priority, a null or empty object array from the network counts as a miss,
        /// and the local provider is called with that same path, which is empty if no local copy
        /// exists.
        /// </summary>
        public void LoadAssetsAsyc(ResId resid, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            string localResFullPath = LocalProvider.GetResLocalPath(resid, style, lodlevel);
            if (!isNetPriority)
            {
                if (string.IsNullOrEmpty(localResFullPath))
                {
                    NetProvider.LoadAssetsAsyc(resid,style,lodlevel,CBforReload);
                }
                else
                {
                    LocalProvider.LoadAssetsAsyc(localResFullPath, style, lodlevel,CBforReload);
                }
            }
            else
            {
                NetProvider.LoadAssetsAsyc(resid, style, lodlevel, (object[] obj) =>
                {

                    if (obj == null || obj.Length == 0)
                    {
                        LocalProvider.LoadAssetsAsyc(localResFullPath, style, lodlevel, CBforReload);
                    }
                    else
                    {
                        CBforReload.Invoke(obj);
                    }
                }
                );
            }
        }

        /// <summary>
        /// Chooses the source the same way as LoadAssetsAsyc, but the local provider receives the
        /// ResId and asset names rather than a resolved path.
        /// </summary>
        public void LoadAssetsAsycByAssetNames(ResId Assetid, List<string> assetNames, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            if (!isNetPriority)
            {
                if (string.IsNullOrEmpty(LocalProvider.GetResLocalPath(Assetid, style, lodlevel)))
                {
                    NetProvider.LoadAssetsAsycByAssetNames(Assetid, assetNames, style,lodlevel, CBforReload);
                }
                else
                {
                    LocalProvider.LoadAssetsAsycByAssetNames(Assetid, assetNames, style, lodlevel, CBforReload);
                }
            }
            else
            {
                NetProvider.LoadAssetsAsycByAssetNames(Assetid, assetNames, style, lodlevel, (object[] obj) =>
                {
                    if (obj == null || obj.Length == 0)
                    {
                        LocalProvider.LoadAssetsAsycByAssetNames(Assetid, assetNames,  style, lodlevel, CBforReload);
                    }
                    else
                    {
                        CBforReload.Invoke(obj);
                    }
                }
                );
            }
        }

        [Obsolete("已过时，请使用新的接口：LoadAssetsAsyc(ResId path, string style, int lodlevel, ReLoadAssetCallBack CBforReload)")]
        public void LoadAssetsAsyc(ResId path, ReLoadAssetCallBack CBforReload, string style, LODValue lodlevel)
        {
            // The LODValue argument is ignored; the request runs with lod 0.
            LoadAssetsAsyc(path, style, 0, CBforReload);
        }

        /// <summary>
        /// The network-first fallback happens only on a null TexLoaderData. A non-null result with
        /// bError set is passed to the caller without trying the local copy.
        /// </summary>
        public void LoadTexAsync(ResId path,string style,int lodlevel, Action<TexLoaderData?> CBforReload)
        {
            string localPath = LocalProvider.GetResLocalPath(path, style, lodlevel);
            if (!isNetPriority)
            {
                if (string.IsNullOrEmpty(localPath))
                {
                    NetProvider.LoadTexAsync(path, style, lodlevel, CBforReload);
                }
                else
                {
                    LocalProvider.LoadTexAsync(localPath, style, lodlevel, CBforReload);
                }
            }
            else
            {
                NetProvider.LoadTexAsync(path, style, lodlevel, (TexLoaderData? data) =>
                {
                    if (data != null)
                    {
                        CBforReload.Invoke(data);
                    }
                    else
                    {
                        LocalProvider.LoadTexAsync(localPath, style, lodlevel, CBforReload);
                    }
                });
            }
        }

        [Obsolete("已过时，请使用新的接口：LoadTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforReload)")]
        public void LoadTexAsync(ResId path, Action<TexLoaderData?> CBforReload, string style, LODValue lodlevel)
        {
            // The LODValue argument is ignored; the request runs with lod 0.
            LoadTexAsync(path, style, 0, CBforReload);
        }

        /// <summary>
        /// The network side uses its multi-texture loader, but a local hit or a local fallback
        /// loads through the single-texture LoadTexAsync with the resolved local path.
        /// </summary>
        public void LoadMultiTexAsync(ResId resid, string style, int lodlevel, Action<TexLoaderData?> CBforReload)
        {
            string localResFullPath = LocalProvider.GetResLocalPath(resid, style, lodlevel);
            if (!isNetPriority)
            {
                if (string.IsNullOrEmpty(localResFullPath))
                {
                    NetProvider.LoadMultiTexAsync(resid, style, lodlevel, CBforReload);
                }
                else
                {
                    LocalProvider.LoadTexAsync(localResFullPath, style, lodlevel, CBforReload);
                }
            }
            else
            {
                NetProvider.LoadMultiTexAsync(resid, style, lodlevel, (TexLoaderData? data) =>
                {
                    if (data != null)
                    {
                        CBforReload.Invoke(data);
                    }
                    else
                    {
                        LocalProvider.LoadTexAsync(localResFullPath, style, lodlevel, CBforReload);
                    }
                }
            );
            }
        }

        [Obsolete("已过时，请使用新的接口：LoadMultiTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforReload)")]
        public void LoadMultiTexAsync(ResId path, Action<TexLoaderData?> CBforReload, string style, LODValue lodlevel)
        {
            // The LODValue argument is ignored; the request runs with lod 0.
            LoadMultiTexAsync(path, style, 0, CBforReload);
        }
        #endregion
        
        /// <summary>
        /// Resolves network guids to local resource names through the database, without asking
        /// either provider.
        /// </summary>
        public Dictionary<string,string> GetResNameByguid(string styleName, string[] guids)
        {
            return LocalDataBase.GetLocalGuidsByNetGuid(styleName, guids);
        }

        /// <summary>
        /// Each source is asked only when the ResId carries the name it needs. With local priority,
        /// a set LocalResName tries the local path and falls back to the network when that is empty
        /// and Netguid is set. With network priority, a set Netguid tries the network and falls
        /// back to the local provider whenever that is empty; without Netguid, a set LocalResName
        /// goes to the local provider. Example: local priority with empty LocalResName and a set
        /// Netguid goes straight to the network. Returns an empty string when neither name is set
        /// or nothing is found.
        /// </summary>
        public string GetResLocalPath(ResId Resid, string style, int lod)
        {
            string result = "";
            if(!isNetPriority)
            {
                if(!string.IsNullOrEmpty(Resid.LocalResName))
                {
                    result = LocalProvider.GetResLocalPath(Resid, style, lod);
                    if (string.IsNullOrEmpty(result))
                    {
                        if (!string.IsNullOrEmpty(Resid.Netguid))
                        {
                            result = NetProvider.GetResLocalPath(Resid, style, lod);
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Resid.Netguid))
                    {
                        result = NetProvider.GetResLocalPath(Resid, style, lod);
                    }
                }
            }
            else
            {

                if (!string.IsNullOrEmpty(Resid.Netguid))
                {
                    result = NetProvider.GetResLocalPath(Resid, style, lod);
                    if (string.IsNullOrEmpty(result))
                    {
                        if (!string.IsNullOrEmpty(Resid.Netguid))
                        {
                            result = LocalProvider.GetResLocalPath(Resid, style, lod);
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Resid.LocalResName))
                    {
                        result = LocalProvider.GetResLocalPath(Resid, style, lod);
                    }
                }
            }
            return result;
        }

        [Obsolete("已过时，请使用新的接口：GetResLocalPath(ResId Resid, string style, int lod)")]
        public string GetResLocalPath(ResId Resid, string style)
        {
            // Forwards with lod 0.
            return GetResLocalPath(Resid,style,0);
        }

        public float loadProcess(string taskGuid)
        {
            // Progress is read from the network provider only.
            return NetProvider.loadProcess(taskGuid);
        }
        
        /// <summary>
        /// Ignores isNetPriority. A local path for style and lod sends the download to the local
        /// provider, which reports through the same progress and result callbacks.
        /// </summary>
        public void DownLoadResByStyle(ResId resid, string style, int lod, FileCategory FileType, Action<DownloadProgress> Processdel, Action<DownLoadResultData> callback)
        {
            string result = LocalProvider.GetResLocalPath(resid,style,lod);
            if (string.IsNullOrEmpty(result))
            {
                NetProvider.DownLoadResByStyle(resid,style, lod, FileType, Processdel, callback);
            }
            else
            {
                LocalProvider.DownLoadResByStyle(resid, style, lod, FileType, Processdel, callback);
            }
        }

        //下载组资源
        public void DownLoadReslistByStyle(List<ResId> guidlist, string style,int lod, FileCategory FileType, Action<float> Processdel, Action<List<DownLoadResultData>> callback)
        {
            // Ids are split by whether a local path exists, and both providers receive the same
            // Processdel, so progress values arrive from two sources independently. resultList is
            // appended by whichever provider finishes first, so the combined order follows
            // completion order, not the order of guidlist.
            List<ResId> NetResIdList = new List<ResId>();
            List<ResId> LocalResIdList = new List<ResId>();
            List<DownLoadResultData> resultList = new List<DownLoadResultData>();
            foreach (ResId r in guidlist)
            {
                string strPath = LocalProvider.GetResLocalPath(r,style, lod);
                if (string.IsNullOrEmpty(strPath))
                {
                    NetResIdList.Add(r);
                }
                else
                {
                    LocalResIdList.Add(r);
                }
            }

            // Each sub-request is started even when its id list is empty.
            Promise<object> p_Local = new Promise<object>((lp, data) => {

                List<ResId> ids = (List<ResId>)data;
                LocalProvider.DownLoadReslistByStyle(ids, style,lod, FileType, Processdel,(List<DownLoadResultData> result)=>
                {
                    resultList.AddRange(result);
                    lp.Resolve(result);
                });
            });
            p_Local.Start(LocalResIdList);

            Promise<object> p_NetWork = new Promise<object>((np, data) => {

                List<ResId> ids = (List<ResId>)data;
                NetProvider.DownLoadReslistByStyle(ids,style, lod, FileType, Processdel,(List<DownLoadResultData> result) => 
                {
                    resultList.AddRange(result);
                    np.Resolve(result);
                });
            });
            p_NetWork.Start(NetResIdList);

            // The local and network promises are passed to this join, and the callback reads the
            // shared resultList, which the local and network callbacks fill as they finish; it
            // runs only after both of them have added their entries.
            Promise.all<object>((allp, data) =>
            {
                callback.Invoke(resultList);
            }, p_Local, p_NetWork);
            
        }

        /// <summary>
        /// Loads a file by path. XML is parsed synchronously and passed as a one-element array,
        /// while .bytes, .jpg and .assetbundle files go to the shared coroutine helper, which calls
        /// back later.
        /// </summary>
        public void LoadAssetsAsyc(string fullpath, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            object[] AssetObjects = null;
            // The file type is chosen by a substring of the path, so a name like "a.xml.bytes"
            // takes the xml branch; a path matching no branch or pointing to no file gets the
            // callback with null.
            if (fullpath.Contains(".xml") && File.Exists(fullpath))
            {
                AssetObjects = new object[1];
                // XmlDocument.Load runs outside any try block, so a malformed or unreadable file
                // throws to the caller and the callback is not invoked.
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fullpath);
                AssetObjects[0] = xDoc;
                if (AssetObjects != null && AssetObjects.Length > 0)
                    CBforReload(AssetObjects);
                else
                {
                    Debug.Log("Load assets fail:" + fullpath);
                    throw new NullAssetsException("Load assets fail" + fullpath);
                }
            }
            else if (fullpath.Contains(".bytes") && File.Exists(fullpath))
            {
                // If the coroutine helper throws, the error is only logged and CBforReload is not
                // called from this branch.
                try
                {
                    if (File.Exists(fullpath))
                    {
                        HDModuleHandle.CoroutineIns.LoadAssetByteAsync(fullpath, CBforReload);
                    }
                    else
                    {
                        Debug.Log("the file:" + fullpath + "is not exist!");

                        CBforReload(null);
                    }

                }
                catch (Exception ex)
                {
                    Debug.Log(string.Format("loadfile : {0} is failed,error: {1}", fullpath, ex.Message));
                }
            }
            else if (fullpath.Contains(".jpg") && File.Exists(fullpath))
            {
                // As in the .bytes branch, an exception is only logged and the callback is not
                // called.
                try
                {
                    HDModuleHandle.CoroutineIns.LoadAssryPicAsync(fullpath, CBforReload);
                }
                catch (Exception ex)
                {
                    Debug.Log(string.Format("loadfile : {0} is failed,error: {1}", fullpath, ex.Message));
                }
            }
            else if (fullpath.Contains(".assetbundle") && File.Exists(fullpath))
            {
                // Unlike the .bytes and .jpg branches, a failure here still reports null to the
                // callback.
                try
                {
                    LoadAssetBundleAsync(fullpath, lodlevel, CBforReload);
                }
                catch (Exception ex)
                {
                    Debug.Log("!!!!!!!!!Load assets fail:" + fullpath + " error:" + ex.Message);
                    CBforReload(null);
                }
            }
            else
            {
                Debug.Log("Load assets fail:" + fullpath);
                CBforReload(null);
            }
        }

        /// <summary>
        /// lodlevel is not passed to the coroutine helper.
        /// </summary>
        void LoadAssetBundleAsync(string path, int lodlevel, ReLoadAssetCallBack callback)
        {
            HDModuleHandle.CoroutineIns.LoadAssetBundleAsync(path, callback);
        }

        /// <summary>
        /// Loads the file as an asset bundle and always reports a TexLoaderData with bLoadFinish
        /// true and lod set. bError is set when the bundle yields no objects or when its first
        /// object is not a Texture2D. Only objs[0] is examined.
        /// </summary>
        public void LoadTexAsync(string fullpath,string style,int lodlevel, Action<TexLoaderData?> CBforReload)
        {
            HDModuleHandle.CoroutineIns.LoadAssetBundleAsync(fullpath, (objs) =>
            {
                TexLoaderData result = new TexLoaderData();
                result.bError = false;
                result.bLoadFinish = true;
                result.loadObject = null;
                result.lod = lodlevel;
                if (objs == null || objs.Length == 0)
                {
                    result.errorMsg = "资源加载为空！！";
                    result.bError = true;
                    CBforReload(result);
                }
                else
                {
                    // The as cast gives null for a non-texture first object, which takes the error
                    // branch with loadObject left null.
                    Texture2D tex = objs[0] as Texture2D;
                    if (tex == null)
                    {
                        result.errorMsg = "资源解压 Texture2D！！，请检查Ab包资源";
                        result.loadObject = null;
                        result.bError = true;
                        CBforReload(result);
                    }
                    else
                    {
                        result.loadObject = tex;
                        CBforReload(result);
                    }
                }
            });
        }

        public string GetResCodeID(CONFIGTYPE resType, string roleType = "")
        {
            // Codes come from the network provider only.
            string result = NetProvider.GetResCodeID(resType, roleType);
            return result;
        }

        /// <summary>
        /// The network provider's database path wins, and the local one is used only when that is
        /// null or empty.
        /// </summary>
        public string GetDataBasePath(string styleName)
        {
            string result = NetProvider.GetDataBasePath(styleName);
            if(string.IsNullOrEmpty(result))
            {
                result = LocalProvider.GetDataBasePath(styleName);
            }
            return result;
        }

        /// <summary>
        /// Both providers are rebuilt and initialised in parallel promises, each resolving with a
        /// two-element array of style name and result string. The network provider gets strUserName
        /// and true, the local one null and false, whatever isNeedUpLoad says. After the join,
        /// callback runs once per distinct style, then the join promise resolves with null.
        /// </summary>
        public void InitStyle(NDREnv Env, string strCachePath, string styleName, DownLoadFinishedMultiStyles callback, string strUserName = null, bool isNeedUpLoad = false)
        {
            List<IPromise> plist = new List<IPromise>();
            Promise<object> p_net = new Promise<object>((np, data) => {

                NetProvider = new NetworkResourcesProvider();
                NetProvider.InitStyle(Env, strCachePath, styleName, (string style, string result) => {
                    string[] _results = new string[2] { style, result };
                    np.Resolve(_results);
                }, strUserName, true);
            });
            p_net.Start(null);
            plist.Add(p_net);

            Promise<object> p_local = new Promise<object>((lp, data) => {

                LocalProvider = new LocalResourecesProvider();
                LocalProvider.InitStyle(Env, strCachePath, styleName, (string style, string result) => {
                    string[] _results = new string[2] { style, result };
                    lp.Resolve(_results);
                },null, false);
            });
            p_local.Start(null);
            plist.Add(p_local);

            Promise.all<object>(plist.ToArray(), (allp, datas) =>
            {
                object[] results = datas as object[];
                List<object> temp = results.ToList<object>();
                List<object> newresults = new List<object>();
                // Merges entries by style name. A later entry for a style already kept has its
                // non-empty result appended to the kept entry, separated by two backslash
                // characters, and the kept array is changed in place. Example: ["Realism","a"]
                // then ["Realism","b"] give one entry whose result is "a", two backslashes, then
                // "b". An empty later result leaves the kept entry unchanged.
                for (int i = 0; i < temp.Count; i++)
                {
                    bool isExist = false;
                    for (int j = 0; j < newresults.Count; j++)
                    {
                        string[] r1 = temp[i] as string[];
                        string[] r2 = newresults[j] as string[];
                        if (r1[0] == r2[0])
                        {
                            isExist = true;
                            if(!string.IsNullOrEmpty(r1[1]))
                            {
                                r2[1] += ("\\\\" + r1[1]);
                                newresults[j] = r2;
                            }
                        }
                    }
                    if (!isExist)
                    {
                        newresults.Add(temp[i]);
                    }
                }

                // Styles are reported in the order they were first seen in the results array.
                foreach (var item in newresults)
                {
                    string[] r_item = item as string[];
                    Debug.LogFormat(CommonUtility.CommonUtility.ToBlue("Init MixResourceProvader callback style：{0}"), r_item[0]);
                    callback(r_item[0],r_item[1]);
                }

                allp.Resolve(null);
            });
            
        }

        /// <summary>
        /// As in UpdateLocalDataBase, mode is not forwarded and the local provider always gets
        /// LocalPriority.
        /// </summary>
        public void UpdateLocalDataBaseMulti(string stylename,UpdateDBMode mode, UpdateLocalDataBaseFinished callback)
        {
            LocalProvider.UpdateLocalDataBaseMulti( stylename,UpdateDBMode.LocalPriority,callback);
        }

        public void InitDBMulti(string styleName, Action<string> finished)
        {

        }

        public void DownLoadDB(string styleName, string DBGuid, Action<string> finished)
        {
            // Database downloads go to the network provider only.
            NetProvider.DownLoadDB(styleName, DBGuid, finished);
        }
    }
}
