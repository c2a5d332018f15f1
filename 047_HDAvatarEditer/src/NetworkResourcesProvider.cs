/*
 * Fetches avatar-editor resources from the network resource service through ResFactory and answers
 * resource queries from the local database under the Network pipeline. A request id carries a
 * network guid, a local resource name or both; a name is turned into a network guid per style
 * through LocalDataBase.GetNetGuidsByLocalGuid, a DownloadModel is built with a file category
 * picked from the id's ResType, and results come back through callbacks. Files that are already
 * cached are found with GetResLocalPath and then loaded from disk by file extension through
 * HDModuleHandle.CoroutineIns. Startup runs InitStyle, InitCompFinished, InitDBMulti, DownLoadDB
 * and DownLoadDBFinished in that order. The static NetResReflectInfoGuid set by InitStyle is the
 * fallback database guid that DownLoadDB and GetDataBasePath read later.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
//NDR资源加载
using GarreLor;
using UniRx;
using static HDAvatarEditer.HDAvartarModule;
using CommonUtility;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using static HDAvatarEditer.HDLocalDataBaseComp;

namespace HDAvatarEditer
{
    /// <summary>
    /// Most public methods report through callbacks rather than return values, and a failure is
    /// usually reported by calling the callback with null, a default value or an error string
    /// instead of throwing.
    /// </summary>
    public class NetworkResourcesProvider:IResourcesProvider
    {
        /// <summary>
        /// Built by InitStyle from the environment and user name; its info supplies
        /// CategoryNodeName, rootParCateCode and NetResReflectInfoGuid.
        /// </summary>
        private NDRNetWorkConfigInfo networkinfo = null;
        private int crunNam;
        /// <summary>
        /// 如果文档有缓存文件缓存就提出来，没有就下载
        /// </summary>
        public string TagXmlLocPath = "/SaveXml/ResTagConfig.xml";
        /// <summary>
        /// InitStyle overwrites this default. SearchTree puts it second in every category path it
        /// builds, right after the fixed top-level code.
        /// </summary>
        public string rootParCateCode = "RC01080000000000";   //根父类的编码
        public string rootCateCode = "RC";
        public string roleCompleteLib
        {
            get;
            set;
        }
        public List<ResInfo> allResInfo = new List<ResInfo>();  //数据库的所有信息
        private Dictionary<string, string> DownFileGuid = new Dictionary<string, string>(); //存放guid，path路径
        
        private Dictionary<string, string> DownPreGuid = new Dictionary<string, string>();//存放预览图的guid 和大小
        //存放每个节点的信息
        private Node TreeRoot = null;  //树的顶点
        /// <summary>
        /// Depth counter shared by SearchTree and SearchCode. SearchTree resets it to 0 before each
        /// search, so only one search can run at a time.
        /// </summary>
        private int TreeNodeNext = 0;//树的深度
        private List<structNode> CTreeInfo = new List<structNode>();
        private Dictionary<string, string> resQualityDic = new Dictionary<string, string>();
        private Dictionary<string, string> resStyleDic = new Dictionary<string, string>();
        private Dictionary<string, string> resSubjectDic = new Dictionary<string, string>();
        /// <summary>
        /// SearchTree starts from this node's ChildNode and dereferences it, so it must be set
        /// before GetCategoryCode is called.
        /// </summary>
        private Node TreeRootInNet = null;
        /// <summary>
        /// Only InitStyle writes this flag, from its isNeedUpLoad argument.
        /// </summary>
        private bool _IsNeedUpLoad = false;
        public static string RES_TYPE = "source";
        public static string RES_CATEGORY_KEY = "3d_resource_library_category";  //资源父类的类别
        /// <summary>
        /// Static and set by InitStyle, so the last InitStyle call decides the value for every
        /// instance. DownLoadDB and GetDataBasePath fall back to this guid when a style has no
        /// database guid of its own.
        /// </summary>
        public static string NetResReflectInfoGuid = "";
        /// <summary>
        /// Shared by all instances. LoadResByGuidlist removes every key that does not appear in any
        /// CharacterFactory.TaskGuids list before a batch, then clears the whole map when the batch
        /// download returns.
        /// </summary>
        public static Dictionary<string, string> TasksGuid = new Dictionary<string, string>();//taskguid和资源guid的对应

        public static string RoleCachePath = "/RoleCache";

        UnityEngine.Texture2D texture = null;
        //下载完成的委托事件
        public DownLoadFinished Del_InitResProviderFinished=null;
        public string CategoryNodeName { get; set; }
        /// <summary>
        /// Example: with ApplicationPath "D:/App" this yields "D:/App/RoleCache/cache/logo/";
        /// NDRRoleConfig below differs only in its last folder, "file".
        /// </summary>
        public static string NDRPreviewPath
        {
            get
            {
                return ResourceProviderMgr.ApplicationPath + RoleCachePath + "/cache/logo/";
            }
        }

        public static string NDRRoleConfig
        {
            get
            {
                return ResourceProviderMgr.ApplicationPath + RoleCachePath + "/cache/file/";
            }
        }

        public string NDRInfoKey
        {
            get { return "pc_U3D2017.4.5f1"; }
        }

        /// <summary>
        /// Fetched again from HDModuleHandle.ResMgr on every access. It keeps each style's common
        /// resource guids, including the database entry that InitDBMulti and DownLoadDB read and
        /// write.
        /// </summary>
        private RoleStylesProxy MultipleStyles
        {
            get
            {
                return HDModuleHandle.ResMgr.GetRoleStyleProxy();
            }
        }

        /// <summary>
        /// Returns 0 whatever task guid is passed.
        /// </summary>
        public float loadProcess(string TaskGuid)
        {
            float temp = 0;
            return temp;
        }
        /// <summary>
        /// 资源SDK接口 加载一组新接口 支持多精度
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="callback"></param>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        public void LoadResByGuidlist(List<ResId> guids, string style, int lod, LoadResourcelistFinished callback)
        {
            // Times the batch download only: it starts just before GetAssetFiles and stops as the
            // completion callback is entered.
            var sw = new Stopwatch();

            // The keys are copied into a separate list first because removing entries from
            // TasksGuid while enumerating its own key collection would throw.
            var guidList = new List<string>();
            guidList.AddRange(TasksGuid.Keys);
            var charGuids = new List<string>();
            foreach (var g in CharacterFactory.TaskGuids.Keys)
            {
                charGuids.AddRange(CharacterFactory.TaskGuids[g]);
            }
            foreach (var id in guidList)
            {
                if (!(charGuids.Contains(id)))
                {
                    TasksGuid.Remove(id);
                }
            }
            // A null or empty request passes default(RequestCharacterInfo). The later failures
            // pass a freshly built, empty RequestCharacterInfo instead, so callers must handle
            // both shapes.
            if (guids == null || guids.Count == 0)
            {
                Debug.Log("请求资源信息缺失，传入的guidlist找不到网络的guid，下载失败");
                //返回失败
                callback(default(RequestCharacterInfo));
                return;
            }
            var returnInfo = new RequestCharacterInfo();
            var downlist = new List<DownloadModel>();
            var finalguids = new List<ResId>();

            var idsInfoNoGuid = new List<string>();
            // Ids that already have a Netguid are used as given. In the else branch Netguid is
            // known to be empty, so an id is queued for lookup by name only when its LocalResName
            // is set; ids with neither value are dropped.
            foreach (var id in guids)
            {
                if (!string.IsNullOrEmpty(id.Netguid))
                {
                    finalguids.Add(id);
                }
                else
                {
                    if (!string.IsNullOrEmpty(id.Netguid) || !string.IsNullOrEmpty(id.LocalResName))
                    {
                        idsInfoNoGuid.Add(id.LocalResName);
                    }
                }
            }
            // One database query maps all queued local names to network guids for this style.
            // Names that come back with an empty value are skipped, so they never reach the
            // download list.
            var dicCheckIdInLocal = LocalDataBase.GetNetGuidsByLocalGuid(style, idsInfoNoGuid);
            if (dicCheckIdInLocal != null && dicCheckIdInLocal.Count > 0)
            {
                foreach (var item in dicCheckIdInLocal)
                {
                    if (string.IsNullOrEmpty(item.Value)) continue;
                    // The mapped guid is written back onto the request entry whose LocalResName
                    // matches by ordinal comparison, and that entry joins finalguids.
                    var resId = guids.Find(lid => string.Equals(lid.LocalResName, item.Key, StringComparison.Ordinal));
                    resId.Netguid = item.Value;
                    resId.LocalResName = item.Key;
                    finalguids.Add(resId);
                }
            }
            // One warning is logged for each requested id, not only for the unresolved ones, and
            // the callback gets the empty returnInfo.
            if (finalguids.Count == 0)
            {
                guids.ForEach(d =>
                {
                    if (!string.IsNullOrEmpty(d.LocalResName))
                        Debug.LogWarningFormat("请求资源信息缺失，传入的guid {0} 找不到网络的guid，下载失败".ToRed(), d.LocalResName.ToBlue());
                    else
                        Debug.LogWarningFormat("请求资源信息缺失，传入的guidlist 找不到网络的guid，下载失败".ToRed());
                });
                //返回失败
                callback(returnInfo);
                return;
            }

            // Only asset bundles use the requested LOD. Config files (XmlFile, json, txt) and
            // every other type are requested at LOD0. Example: lod 2 gives GetLodTypeByInt(2) for
            // an assetbundle id, but LOD0 for a json id.
            foreach (var id in finalguids)
            {
                DownloadModel download;
                if (id.ResType == RESTYPE.assetbundle.ToString())
                {
                    download = new DownloadModel(id.Netguid, NetworkResourcesProvider.GetLodTypeByInt(lod), NetworkResourcesProvider.GetStyleTypeByName(style),
                                                         FileCategory.UNITY_PACKAGE, true);

                }
                else if (id.ResType == RESTYPE.XmlFile.ToString() || id.ResType == RESTYPE.json.ToString() || id.ResType == RESTYPE.txt.ToString())
                {
                    download = new DownloadModel(id.Netguid, LODValue.LOD0, GetStyleTypeByName(style), FileCategory.CONFIG_FILE, true);
                }
                else
                {
                    download = new DownloadModel(id.Netguid, LODValue.LOD0, GetStyleTypeByName(style), FileCategory.SOURCE_FILE, true);
                }
                downlist.Add(download);

            }
            if (downlist.Count == 0)
            {
                //返回失败
                callback(returnInfo);
                return;
            }

            sw.Start();
            ResFactory.Instance.GetAssetFiles(downlist, (result) =>
            {
                sw.Stop();
                // The shared task map is cleared as soon as the batch returns, whether or not the
                // result is null.
                TasksGuid.Clear();
                if (result != null)
                {
                    returnInfo.downLoadList = new List<DownloadData>();
                    for (int loop = 0; loop < result.Count; loop++)
                    {
                        var res = result[loop];
                        // Failed entries are still added so the caller sees their Error, but their
                        // Id is left unset.
                        if (res.Error != null && res.Error.Length > 0)
                        {
                            Debug.LogWarningFormat(res.Error);
                            returnInfo.downLoadList.Add(res);
                            continue;
                        }
                        // A successful entry gets Id set to the LocalResName of the request whose
                        // Netguid equals the returned ResourceId, so callers can key results by
                        // local name.
                        var resguid = finalguids.Find((id) => id.Netguid == res.ResourceId);
                        res.Id = resguid.LocalResName;
                        returnInfo.downLoadList.Add(res);
                    }
                }
                //返回
                callback(returnInfo);
            }, false, null);


        }


        private void PrintDownLoadError(string style, int lod, List<ResId> requestList, List<DownloadData> downLoadList)
        {

            string errorMsg = "";
            // With no download results at all, every requested id is listed.
            if (downLoadList == null || downLoadList.Count == 0)
            {
                foreach (var data in requestList)
                {
                    errorMsg += string.Format("加载资源 {0} 失败！====（风格：{1}，精度：{2}）==== \n", data.GetidInfoforPrint(), style, lod);
                }
            }
            //需求资源减去下载失败资源 查看那些是下载失败的
            var result = requestList.FindAll(request => !downLoadList.Exists(down =>
            {
                // A request counts as loaded when its LocalResName matches some result's Id by
                // ordinal comparison. LoadResByGuidlist sets Id only on successful results, so
                // failed downloads end up listed here.
                if (request.LocalResName.Equals(down.Id, StringComparison.Ordinal))
                    return true;
                else
                    return false;
            }));
            // Every failure line is appended to one string, so a single warning covers the whole
            // batch.
            result.ForEach(fail => errorMsg += string.Format("加载资源 {0} 失败！====（风格：{1}，精度：{2}）==== \n", fail.LocalResName, style, lod));

            if (!string.IsNullOrEmpty(errorMsg))
            {
                Debug.LogWarning(errorMsg.ToRed());
            }
        }


        /// <summary>
        /// 资源SDK接口 加载一组新接口
        /// </summary>
        /// <param name="guidss"></param>
        /// <param name="callback"></param>
        /// <param name="style"></param>
        [Obsolete("已过时，请使用新接口：LoadResByGuidlist(List<ResId> guids, string style, int lod, LoadResourcelistFinished callback)")]
        public void LoadResByGuidlist(List<ResId> guids, LoadResourcelistFinished callback, string style)
        {
            // Forwards with lod 0.
            LoadResByGuidlist(guids, style, 0, callback);
        }
        // 获取资源库的分类信息
        #region 资源库的loadxml的方法

        public static ResStyle GetStyleTypeByName(string style)
        {
            // Matches style against the ResStyle names by ordinal, case-sensitive comparison and
            // casts the matching index back to ResStyle. Any name that does not match falls back
            // to ResStyle.Realistic. style must not be null, because Equals is called on it.
            for (int loop = 0; loop < ResStyleEnums.Length; loop++)
            {
                if (style.Equals(ResStyleEnums[loop], StringComparison.Ordinal))
                {
                    return (ResStyle)loop;
                }
            }
            return ResStyle.Realistic;
        }

        public static LODValue GetLodTypeByInt(int lod)
        {
            return ResourceProviderMgr.GetLodTypeByInt(lod);
        }

        static string[] enumvalues = Enum.GetNames(typeof(LODValue));
        /// <summary>
        /// Enum names are read once per type, and GetStyleTypeByName scans them on every call.
        /// </summary>
        static string[] ResStyleEnums = Enum.GetNames(typeof(ResStyle));
        /// <summary>
        /// 加载GUID资源
        /// </summary>
        /// <param name="fileguid"></param>
        public void LoadRoleXmlFile(string fileguid, System.Action<string, string> callback, string style)
        {
            // Downloads one configuration file. An empty guid reports a null path at once without
            // going to the network.
            if (string.IsNullOrEmpty(fileguid))
            {
                Debug.Log("GUID为空");
                callback(fileguid, null);
                return;
            }
            List<string> guids = new List<string>();
            guids.Add(fileguid);
            List<DownloadModel> downlist = new List<DownloadModel>();
            // Role XML is always requested as a CONFIG_FILE at LOD0, whatever the caller uses
            // elsewhere.
            DownloadModel download = new DownloadModel(fileguid,
                LODValue.LOD0, GetStyleTypeByName(style), FileCategory.CONFIG_FILE, true);
            downlist.Add(download);
            // When role-time debugging is on, the start and end records bracket the download; the
            // end record gets the file size only if a local path came back.
            if (HDModuleHandle.IsDebugRoleTime)
                HDModuleHandle.ModuleTime.StartRecord(fileguid, "download_roleXml", DebugModuleTime.RECORD_TYPE.DOWNLOAD);
            ResFactory.Instance.GetAssetFiles(downlist, (result) =>
            {
                long? size = null;
                // Only one model was requested, so only result[0] is read.
                if (!string.IsNullOrEmpty(result[0].LocalPath))
                {
                    var fileInfo = new FileInfo(result[0].LocalPath);
                    size = fileInfo.Length;
                }
                if (HDModuleHandle.IsDebugRoleTime)
                    HDModuleHandle.ModuleTime.EndRecord(fileguid, "download_roleXml", DebugModuleTime.RECORD_TYPE.DOWNLOAD, size);
                if (result[0].Error == null || result[0].Error.Length == 0)
                {
                    callback(fileguid, result[0].LocalPath);
                }
                else
                {
                    Debug.LogWarning("Load Resource ID：" + result[0].ResourceId + " Error:" + result[0].Error);
                    callback(fileguid, null);
                }

            }, false);
        }

        /// <summary>
        /// 根据guid加载资源
        /// </summary>
        /// <param name="fileguid"></param>
        /// <param name="callback"></param>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        public void LoadResByGuid(ResId fileguid, Action<DownLoadResultData> callback, string style, int lod)
        {
            // ResName and lod are filled in first, so every callback path, failures included,
            // carries them.
            DownLoadResultData returnData = new DownLoadResultData();
            returnData.ResName = fileguid.LocalResName;
            returnData.lod = lod;

            if (fileguid.isEmpty())
            {
                returnData.error = "GUID为空";
                callback(returnData);
                return;
            }
            //测试模式下每次都检查更新
            if(!HDModuleHandle.isCheckResouceUpdate)
            {
                string cachePath = GetResLocalPath(fileguid, style, lod);
                if (!string.IsNullOrEmpty(cachePath))
                {
                    returnData.Netguid = fileguid.Netguid;
                    returnData.Style = style;
                    returnData.CachePath = cachePath;
                    callback(returnData);
                    return;
                }
            }
            // Resolves the network guid from the local name for this style. A missing, empty or
            // unmapped entry reports an error that names the local guid.
            if (string.IsNullOrEmpty(fileguid.Netguid))
            {
                var localsGuid = new List<string> { fileguid.LocalResName };
                var dicCheckIdInLocal = LocalDataBase.GetNetGuidsByLocalGuid(style, localsGuid);
                if (dicCheckIdInLocal == null || dicCheckIdInLocal.Count == 0 || !dicCheckIdInLocal.ContainsKey(fileguid.LocalResName)
                    || string.IsNullOrEmpty(dicCheckIdInLocal[fileguid.LocalResName]))
                {
                    returnData.error = string.Format("根据本地guid： {0} ，查找不到网络的guid", fileguid.LocalResName);
                    callback(returnData);
                    return;
                }
                // The resolved guid is stored on fileguid and on returnData, so both the download
                // and the reply use it.
                fileguid.Netguid = dicCheckIdInLocal[fileguid.LocalResName];
                returnData.Netguid = fileguid.Netguid;
            }

            // Types that match no case, including unrecognised ones, keep the UNITY_PACKAGE category.
            FileCategory category = FileCategory.UNITY_PACKAGE;
            // ByteFile maps to SOURCE_FILE and text-like types map to CONFIG_FILE.
            if (fileguid.ResType == RESTYPE.assetbundle.ToString())
            {
                category = FileCategory.UNITY_PACKAGE;
            }
            else if (fileguid.ResType == RESTYPE.XmlFile.ToString() || fileguid.ResType == RESTYPE.json.ToString() || fileguid.ResType == RESTYPE.txt.ToString())
            {
                category = FileCategory.CONFIG_FILE;
            }
            else if (fileguid.ResType == RESTYPE.ByteFile.ToString())
            {
                category = FileCategory.SOURCE_FILE;
            }


            // Unlike the batch path, this casts lod straight to LODValue for every category and
            // passes false as the last model flag.
            DownloadModel download = new DownloadModel(fileguid.Netguid,
                   (LODValue)lod, GetStyleTypeByName(style), category, false);

            // Progress reports are ignored. On success the reply takes guid, platform, style,
            // version and path from the download result rather than from the request.
            ResFactory.Instance.GetAssetFile(download, result =>
            {
                if (result.Error == null || result.Error.Length == 0)
                {

                    returnData.Netguid = result.ResourceId;
                    returnData.Platform = result.Platform;
                    returnData.Style = result.resStyle.ToString();
                    returnData.Version = result.Version;
                    returnData.CachePath = result.LocalPath;
                    callback(returnData);
                }
                else
                {
                    returnData.error = string.Format("Load Resource ID：{0},Error:{1} ", result.ResourceId, result.Error);
                    callback(returnData);
                }
            }, progress =>
             {
             });
        }

        /// <summary>
        /// 以下是资源帮助类的方法
        /// </summary>
        /// <param name="ResourceID"></param>
        /// <param name="callback"></param>
        /// <param name="style"></param>
        public void GetResourceInfo(string ResourceID, GetResInfoListFinished callback = null, string style = "Realism")
        {
        }

        public void LoadCharacterRes(ResId fileGuid, Action<string, string> callback, string style)
        {
            // Only the Netguid is used. An id known just by local name reaches LoadRoleXmlFile
            // with an empty guid and gets a null path.
            LoadRoleXmlFile(fileGuid.Netguid, callback, style);
        }

        /// <summary>
        /// 加载资源预览图
        /// </summary>
        /// <param name="fileguid"></param>
        public void LoadPreviewByGuid(ResId fileguid, string style, int lod, System.Action<string> callback)
        {
            //netguid 为空  查询样式已下载的资源 找netguid
            if (string.IsNullOrEmpty(fileguid.Netguid))
            {
                // Without a Netguid, the local name is resolved through the database for this
                // style. A null name, no mapping or an empty mapping ends with a null path.
                var localsGuid = new List<string> { fileguid.LocalResName };
                var dicCheckIdInLocal = LocalDataBase.GetNetGuidsByLocalGuid(style, localsGuid);
                string netguid;
                if (dicCheckIdInLocal == null || fileguid.LocalResName == null
                    || !dicCheckIdInLocal.TryGetValue(fileguid.LocalResName, out netguid) || string.IsNullOrEmpty(netguid))
                {
                    callback(null);
                    return;
                }
                fileguid.Netguid = netguid;
            }
            // The logo request uses only the network guid; style and lod play no part in it.
            ResFactory.Instance.GetLogoFile(fileguid.Netguid, (result) =>
            {
                if (result.Error == null || result.Error.Length == 0)
                {
                    callback(result.LocalPath);
                }
                else
                {
                    callback(null);
                }
            });
        }
        /// <summary>
        /// 加载资源预览图
        /// </summary>
        /// <param name="fileguid"></param>
        [Obsolete("已过时，请使用新接口：LoadPreviewByGuid(ResId fileguid, string style, int lod, Action<string> callback)")]
        public void LoadPreviewByGuid(ResId fileguid, System.Action<string> callback, string style = "Realism")
        {
            // Forwards with lod 0.
            LoadPreviewByGuid(fileguid, style, 0, callback);
        }
        public Dictionary<string, List<ResInfo>> GetResListByCates(List<string> CategoryIDs, string style, string keywords = ""
            )
        {
            // These query methods pass straight through to LocalDataBase with
            // ResourePipline.Network, so filtering and result shape are decided there.
            return HDLocalDataBaseComp.LocalDataBase.GetResInfosByCategorys(ResourePipline.Network, CategoryIDs, style);
        }

        public Dictionary<string, List<ResInfo>> GetResInfoByTags(Dictionary<string, List<string>> categoryTags, TagsRelationship ship, string style = "Realism")
        {
            return HDLocalDataBaseComp.LocalDataBase.GetResInfoesByCatesAndTags(ResourePipline.Network, categoryTags, ship, style);
        }

        public Dictionary<string, List<ResInfo>> GetResInfoByStatus(Dictionary<string, List<string>> categoryTags, ResStatusMode resStatus, TagsRelationship ship, string style = "Realism")
        {
            return LocalDataBase.GetResInfosByCatesAndStatus(ResourePipline.Network, categoryTags, resStatus, ship, style);
        }

        public List<ResInfo> GetAllResInfoOnDB(string styleName)
        {
            // Restricted to CategoryNodeName, which InitStyle sets from the network config.
            return LocalDataBase.GetAllResInfoes(styleName, ResourePipline.Network, CategoryNodeName);
        }

        //把XML解析成List<ResInfo>
        private List<ResInfo> ReadAllResInfoFromConfig(string configpath, out int Verison)
        {
            // Verison is set to 0 and nothing here changes it. Deserialization errors are logged
            // and rethrown, and the finally block closes the stream on both the success and the
            // error path.
            Verison = 0;
            XmlSerializer mySerializer_config = new XmlSerializer(typeof(List<ResInfo>));
            List<ResInfo> _resInfos_configtemp = new List<ResInfo>();
            Stream fs = null;
            try
            {
                fs = new FileStream(configpath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);   //以序列化XML文件方式读出
                if (fs != null)
                    _resInfos_configtemp = (List<ResInfo>)mySerializer_config.Deserialize(fs);   //将config.xml文本反序列化为List<ResInfo>
                return _resInfos_configtemp;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
                throw;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                if (mySerializer_config != null)
                {

                    mySerializer_config = null;
                }
            }
        }
        /// <summary>   
        /// 根据客户需求修改 
        /// </summary>
        private void SearchTree(List<string> NodeName, out List<string> GetCateID)
        {
            // The result always starts with the fixed top-level code and rootParCateCode;
            // SearchCode then appends one code for each matched path segment below the first.
            GetCateID = new List<string>();
            TreeNodeNext = 0;
            GetCateID.Add("RC01000000000000");
            GetCateID.Add(rootParCateCode);
            GetCateID = SearchCode(NodeName, GetCateID, TreeRootInNet.ChildNode);
        }
        //递归查找获取这个分类的编码
        private List<string> SearchCode(List<string> NodeName, List<string> GetCateID, List<Node> ChildNode)
        {
            // The counter is increased before it is compared, so NodeName[0] is never matched and
            // acts as the root label. Example: for ["A","B","C"], B is matched at depth 1 and C at
            // depth 2, and depth 3 returns [top, root, codeB, codeC].
            TreeNodeNext++;  //向下走一步
            if (TreeNodeNext == NodeName.Count)
            {
                return GetCateID;
            }
            else
            {
                List<string> temppStrings = new List<string>();
                bool IsExit = false;  //判断是否已经找到 
                foreach (var child in ChildNode)
                {
                    if (child.NodeName == NodeName[TreeNodeNext])
                    {
                        IsExit = true;
                        GetCateID.Add(child.NodeCateCode);
                        temppStrings = SearchCode(NodeName, GetCateID, child.ChildNode);
                        break;
                    }
                }
                //中间没有找到节点  
                if (!IsExit)
                {
                    Debug.Log("找不到分类");
                    return temppStrings;
                }
                else
                    return temppStrings;
            }
        }
        #endregion
        #region 针对工具的方法
        //根据资源ID加载资源
        public void LoadAssetsAsyc(ResId Assetid, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            // Loads only from the local cache and starts no download. An empty guid or an uncached
            // resource gives the callback null.
            string netguid = Assetid.Netguid;
            //请求不到guid代表资源有问题
            if (netguid == null || netguid == "")
            {
                Debug.Log("ReLoad assets fail:" + netguid);
                CBforReload(null);
                return;
            }
            List<string> guids = new List<string>();
            guids.Add(netguid);
            string fullpath = "";
            fullpath = GetResLocalPath(Assetid, style,lodlevel);  //这里需要加载
            if (string.IsNullOrEmpty(fullpath))
            {
                Debug.LogWarning("[LoadAssetsAsyc] GetFilePathWithInfo (netguids{0}) is empty------" + guids[0]);
                CBforReload(null);
                return;
            }
            // The cached file is then loaded by its extension through the path overload.
            LoadAssetsAsyc(fullpath, style, lodlevel, CBforReload);
        }

        //根据资源ID加载资源
        [Obsolete("已过时，请使用新的接口：LoadAssetsAsyc(ResId Assetid, string style, int lodlevel, ReLoadAssetCallBack CBforReload)")]
        public void LoadAssetsAsyc(ResId Assetid, ReLoadAssetCallBack CBforReload, string style, LODValue lodlevel)
        {
            LoadAssetsAsyc(Assetid, style, (int)lodlevel, CBforReload);
        }


        /// <summary>
        /// 加载资源包中特定资源
        /// </summary>
        /// <param name="assetid">assetid.ResType 必须为 AssetbundleType.assetbundle</param>
        /// <param name="assetNames"> 资源名字列表</param>
        /// <param name="lodlevel"> 镜头精度 </param>
        /// <param name="CBforReload"> 返回资源对象 返回的对象，与资源字典序一致</param>
        public void LoadAssetsAsycByAssetNames(ResId Assetid, List<string> assetNames, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            // Like LoadAssetsAsyc, this loads only cached files, and it accepts only an existing
            // file whose path contains ".assetbundle".
            string netguid = Assetid.Netguid;
            //请求不到guid代表资源有问题
            if (netguid == null || netguid == "")
            {
                Debug.Log("ReLoad assets fail:" + netguid);
                CBforReload(null);
                return;
            }
            List<string> guids = new List<string>();
            guids.Add(netguid);
            string fullpath = "";
            fullpath = GetResLocalPath(Assetid, style, lodlevel);  //这里需要加载
            if (string.IsNullOrEmpty(fullpath))
            {
                CBforReload(null);
                return;
            }
            if (fullpath.Contains(".assetbundle") && File.Exists(fullpath))
            {
                // 当文件不为空，并且文件存在的时候
                try
                {
                    // The catch covers only exceptions thrown while this call runs; it reports
                    // them as a null result.
                    LoadAssetBundleByAssetNames(fullpath, assetNames,lodlevel, CBforReload);
                }
                catch (Exception ex)
                {
                    Debug.Log("!!!!!!!!!Load assets fail:" + fullpath + " error:" + ex.Message);
                    CBforReload(null);
                }
            }
            else
            {
                CBforReload(null);
            }
        }

        //根据路径异步加载bundle
        private void LoadAssetBundleAsync(string path,int lodlevel, ReLoadAssetCallBack callback)
        {
            // The lodlevel argument is not passed on; the coroutine helper gets only the path and
            // the callback.
            HDModuleHandle.CoroutineIns.LoadAssetBundleAsync(path, callback);
        }

        //根据路径异步加载bundle中指定资源
        private void LoadAssetBundleByAssetNames(string path, List<string> assetNames,int lodlevel, ReLoadAssetCallBack callback)
        {
            HDModuleHandle.CoroutineIns.LoadAssetBundleByAssetNames(path,assetNames, callback);
        }

        //根据路径异步加载bundle
        [Obsolete("已过时，请使用新的接口：LoadAssetBundleAsync(string path, int lodlevel, ReLoadAssetCallBack callback)")]
        private void LoadAssetBundleAsync(string path, ReLoadAssetCallBack callback, LODValue lodlevel)
        {
            LoadAssetBundleAsync(path, (int)lodlevel, callback);
        }

        /// <summary>
        /// Seconds from the local-time Unix epoch to strTime, read as local time. Example: in UTC+8
        /// the epoch becomes 1970-01-01 08:00, so "1970-01-01 08:00:10" gives 10. A string that
        /// cannot be parsed makes Convert.ToDateTime throw.
        /// </summary>
        private int GetRoleResCreateTime(string strTime)
        {
            int createtime = 0;
            DateTime time1 = System.Convert.ToDateTime(strTime);
            DateTime time2 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            createtime = (int)(time1 - time2).TotalSeconds;
            return createtime;  //时间
        }
        //更新数据库
        public void UpdateLocalDataBase(string stylename, UpdateDBMode mode, UpdateLocalDataBaseFinished callback)
        {
            // Completes at once by invoking callback; no database work happens here.
            callback();
        }

        //去除/   和末尾的.name字符串
        private List<string> GetCateCodeByTree(List<string> CategoryName)
        {
            List<string> GetCateID = new List<string>();
            SearchTree(CategoryName, out GetCateID);
            return GetCateID;
        }

        //输入路径并去除第一个/  并根据路径最后名称来查找类别编码
        public string GetCategoryCode(string path)
        {
            List<string> GetCateID = new List<string>();
            // Empty segments are dropped, so leading, trailing and doubled slashes are ignored.
            // Example: "/A/B/" becomes ["A","B"], A is taken as the root label, and the code of
            // B's node is returned, or null if B is not a child of the tree root.
            string[] temp = path.Split('/'); //存放分割的路径
            List<string> str = new List<string>();//存放去除/的所有名字

            foreach (var var in temp)
            {
                if (var != "")
                str.Add(var);

            }
            List<string> GetCateCode = new List<string>();
            GetCateCode = GetCateCodeByTree(str);
            if (GetCateCode.Count != 0)
            {
                // The last code in the path is the deepest match. A one-segment path returns
                // rootParCateCode.
                string code = GetCateCode[GetCateCode.Count - 1];
                return code;
            }
            else
            {
                return null;
            }

        }
        
        /// <summary>
        /// 获取发送要求结构体的数据
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="saveFilePath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<RequestCharacterInfo> GetRequestCharacterInfo(List<string> guids,string saveFilePath="",FileType type = FileType.file )
        {
            List<RequestCharacterInfo> requestinfo = new List<RequestCharacterInfo>();
            for (int i = 0; i < guids.Count; i++)
            {
                RequestCharacterInfo info = new RequestCharacterInfo();
                info.guid = guids[i];
                // Every entry gets the same Savepath and strFolder, SavePath followed by
                // saveFilePath; only guid differs between entries.
                info.Savepath = ResourceProviderMgr.SavePath + saveFilePath;
                info.strFolder = ResourceProviderMgr.SavePath + saveFilePath;
                requestinfo.Add(info);
            }
            return requestinfo;
        }

        public List<string> GetChildCates(string styleName,string cate)
        {
            return HDLocalDataBaseComp.LocalDataBase.GetChildCategory(styleName,cate);
        }


        public void UpdateCategory()
        {
        }

        public Dictionary<ResId, ResInfo> GetResInfoByGuid(List<ResId> guids, string style)
        {
            // The database is queried by Netguid, and each returned entry is keyed again by the
            // first requested ResId with that Netguid. A null reply from the database is logged
            // and returned as null.
            List<string> netGuids = new List<string>();
            foreach (ResId resId in guids)
            {
                netGuids.Add(resId.Netguid);
            }
            var dictRes = LocalDataBase.GetResInfoByGuid(ResourePipline.Network, netGuids, style);
            if (dictRes == null) { Debug.Log("GetResInfoByGuid in DB is null or failed!!!"); return null; }
            Dictionary<ResId, ResInfo> dictResIds = new Dictionary<ResId, ResInfo>();
            foreach (var item in dictRes)
            {
                ResId tempId = guids.Find(g => g.Netguid == item.Key);
                dictResIds.Add(tempId, item.Value);
            }
            return dictResIds;
        }

        /// <summary>
        /// 根据风格ID和本地guid 获取网络guid
        /// </summary>
        /// <param name="styleName">风格</param>
        /// <param name="guids">本地guid列表</param>
        /// <returns>返回网络guid列表</returns>
        public List<string> GetNetGuidByGuid(string styleName, List<string> guids)
        {

            // Each local guid becomes its network guid when one is mapped, otherwise it stays as
            // the local key. Example: {"a":"N1","b":""} gives ["N1","b"], in the dictionary's
            // enumeration order.
            var dictIdslocal = LocalDataBase.GetNetGuidsByLocalGuid(styleName, guids);
            List<string> resIds = new List<string>();
            foreach (var item in dictIdslocal)
            {
                if (string.IsNullOrEmpty(item.Value))
                    resIds.Add(item.Key);
                else
                    resIds.Add(item.Value);
            }
            return resIds;
        }

        //模糊匹配
        public Dictionary<string, List<ResInfo>> GetResInfoByFuzzySearch(string styleName,string Category, string TitleOrTag, FuzzySearchType type)
        {
            return LocalDataBase.GetResInfoByCateOnLike(styleName, ResourePipline.Network,Category,TitleOrTag,type);
        }

        //模糊匹配
        public List<ResInfo> GetResinfoByTitle(string styleName, List<ResInfo> res)
        {
            return LocalDataBase.GetResinfoByTitleOnData(styleName, ResourePipline.Network, res);
        }

        //根据资源ID加载资源
        public void LoadMultiTexAsync(ResId Resid, string style, int lodlevel,Action<TexLoaderData?> CBforReload)
        {
            // Netguid is used as given, with no lookup by local name. Each loader report is copied
            // into a TexLoaderData that carries the requested ResId and the lod as an int.
            List<string> guids = new List<string>();
            guids.Add(Resid.Netguid);
            MultisimLoad.MultisimLoader.MultiTextureLoad(guids[0], NetworkResourcesProvider.GetLodTypeByInt(lodlevel), null, (texd) =>
            {
                TexLoaderData tdata = new TexLoaderData();
                tdata.bError = texd.bError;
                tdata.bLoadFinish = texd.bLoadFinish;
                tdata.errorMsg = texd.errorMsg;
                tdata.loadObject = texd.loadObject;
                tdata.guid = Resid;
                tdata.lod = Convert.ToInt32(texd.lod);
                CBforReload(tdata);
            });
        }

        /// <summary>
        /// 根据id加载资源 netguid localgguid  localname  不提供网络怎加载
        /// </summary>
        /// <param name="style">风格</param>
        /// <param name="Resid">资源id</param>
        /// <param name="CBforReload">回调</param>
        [Obsolete("已过时，请使用新的接口：LoadMultiTexAsync(ResId Resid, string style, int lodlevel, Action<TexLoaderData?> CBforReload)")]
        public void LoadMultiTexAsync(ResId Resid, System.Action<TexLoaderData?> CBforReload, string style="Realism", LODValue lodlevel=LODValue.LOD0)
        {
            LoadMultiTexAsync(Resid, style, (int)lodlevel, CBforReload);
        }

        public void LoadTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforReload)
        {
            try
            {
                // Only cached bundles can be loaded. An uncached id, or one without a Netguid,
                // gives null, and an exception thrown during setup is logged and also reported as
                // null.
                string fullpath = GetResLocalPath(path, style, lodlevel);
                if (string.IsNullOrEmpty(fullpath))
                {
                    Debug.Log("!!!!!!!!!Load assets guid is null:" + path.LocalResName);
                    CBforReload(null);
                    return;
                }

                LoadTexAsync(fullpath, style,lodlevel, texinfo =>
                 {
                     if (texinfo != null)
                     {
                         // TexLoaderData? holds a struct, and .Value returns a copy of it, so the
                         // guid is set on a local copy and that copy is passed on.
                         var tempinfo = texinfo.Value;
                         tempinfo.guid = path;
                         CBforReload(tempinfo);
                     }
                     else
                     {
                         CBforReload(null);
                     }
                 });
            }
            catch (Exception ex)
            {
                Debug.Log("!!!!!!!!!Load assets fail:" + path + " error:" + ex.Message);
                CBforReload(null);
            }
        }

        [Obsolete("已过时，请使用新的接口：LoadTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforReload)")]
        public void LoadTexAsync(ResId path, System.Action<TexLoaderData?> CBforReload, string style = "Realism", LODValue lodlevel = LODValue.LOD0)
        {
            LoadTexAsync(path, style, (int)lodlevel, CBforReload);
        }

        public ResInfo? GetResInfoByResName(string Resname, string style)
        {
            // Resolves the local name to a network guid for this style, loads the record by that
            // guid, and overwrites ResName with the name that was queried. Null input or a name
            // with no mapping returns null.
            if (Resname == null || style == null) return null;

            var localsGuid = new List<string> { Resname };

            var dicCheckIdInLocal = LocalDataBase.GetNetGuidsByLocalGuid(style, localsGuid);
            if (dicCheckIdInLocal == null)
            {
                return null;
            }
            string Netguid;
            if (!dicCheckIdInLocal.TryGetValue(Resname, out Netguid))
            {
                return null;
            }
            ResInfo returninfo = LocalDataBase.GetResInfoByResNameInNet(Netguid, style);
            returninfo.ResName = Resname;
            return returninfo;
        }

        /// <summary>
        /// 根据风格名称和guid查找resName
        /// </summary>
        /// <param name="styleName">风格</param>
        /// <param name="guids">本地guids数组</param>
        /// <returns></returns>
        public Dictionary<string, string> GetResNameByguid(string styleName, string[] guids)
        {
           // The reverse of GetNetGuidByGuid: network guids to local names, answered by the
           // database for this style.
           return LocalDataBase.GetLocalGuidsByNetGuid(styleName, guids);
        }


        /// <summary>
        /// 可根据environment的谁不同来切换资源
        /// </summary>
        /// <param name="id"></param>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        /// <returns></returns>
        public string GetResLocalPath(ResId id, string style, int lod)
        {
            // Returns null for an empty Netguid; otherwise it asks ResFactory for a cached path.
            // Bundles are looked up at the requested LOD with flag true, config types at LOD0 with
            // flag true, and every other type as SOURCE_FILE at LOD0 with flag false. An empty
            // lookup is logged and returned unchanged.
            if (string.IsNullOrEmpty(id.Netguid)) return null;
            List<string> guids = new List<string>();
            guids.Add(id.Netguid);
            string result = "";
            if (id.ResType.Equals(RESTYPE.assetbundle.ToString(), StringComparison.Ordinal))
            {
                BasicModel model = new BasicModel(guids[0], GetLodTypeByInt(lod), GetStyleTypeByName(style),
                    FileCategory.UNITY_PACKAGE, true);

                result = ResFactory.Instance.GetFilePathWithInfo(model);
                if (string.IsNullOrEmpty(result)) Debug.Log("没有找到该资源的缓存路径：" + guids[0]);
            }
            else if (id.ResType == RESTYPE.XmlFile.ToString() || id.ResType == RESTYPE.json.ToString() || id.ResType == RESTYPE.txt.ToString())
            {
                BasicModel downloadtxt = new BasicModel(guids[0],
                        LODValue.LOD0, GetStyleTypeByName(style), FileCategory.CONFIG_FILE, true);
                result = ResFactory.Instance.GetFilePathWithInfo(downloadtxt);
                if (string.IsNullOrEmpty(result)) Debug.Log("没有找到该资源的缓存路径：" + guids[0]);
            }
            else
            {
                BasicModel downloadbyte = new BasicModel(guids[0],
                 LODValue.LOD0, GetStyleTypeByName(style), FileCategory.SOURCE_FILE, false);
                result = ResFactory.Instance.GetFilePathWithInfo(downloadbyte);
                if (string.IsNullOrEmpty(result)) Debug.Log("没有找到该资源的缓存路径：" + guids[0]);
            }
            return result;
        }

        [Obsolete("已过时，请使用新接口：GetResLocalPath(ResId id, string style, int lod)")]
        public string GetResLocalPath(ResId id, string style)
        {
            // Forwards with lod 0.
            return GetResLocalPath(id, style, 0);
        }


        public string GetLogoLocalPath(ResId resid, string style, int lod)
        {
            // style and lod are not used: the lookup always asks for the Preview logo from Camera0
            // with LogoSize.NONE.
            LogoModel model = new LogoModel(resid.Netguid, LogoType.Preview, CameraPos.Camera0, LogoSize.NONE, false);

            return ResFactory.Instance.GetLogoPathByModel(model);
        }

        [Obsolete("已过时，请使用新接口：GetLogoLocalPath(ResId resid, string style, int lod)")]
        public string GetLogoLocalPath(ResId resid, string style)
        {
            // Resolves by resource id alone, without a logo model.
            return ResFactory.Instance.GetLogoPathByResourceId(resid.Netguid);
        }


        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="resid"></param>
        /// <param name="style"></param>
        /// <param name="callback"></param>
        public void DownLoadResByStyle(ResId resid, string style, int lod, FileCategory FileType, Action<DownloadProgress> Processdel
            , Action<DownLoadResultData> callback)
        {
            DownLoadResultData result = new DownLoadResultData();
            // An empty guid or an empty style is reported through callback.error before anything
            // is requested.
            if (string.IsNullOrEmpty(resid.Netguid))
            {
                Debug.LogWarningFormat("guid is null or empty! {0} ", resid.GetidInfoforPrint());
                result.error = "guid is null or empty";
                callback(result);
                return;
            }
            if (string.IsNullOrEmpty(style))
            {
                Debug.Log("style is null or empty!");
                result.error = "style is null or empty";
                callback(result);
                return;
            }
            // The file is always requested at LOD0 whatever lod is passed, and the file category
            // comes from the caller.
            DownloadModel model = new DownloadModel(resid.Netguid, LODValue.LOD0, GetStyleTypeByName(style), FileType, false);
            ResFactory.Instance.GetAssetFile(model, r =>
            {
                if (!string.IsNullOrEmpty(r.Error))
                {
                    result.error = r.Error;
                    callback(result);
                    return;
                }
                else
                {
                    result.Netguid = r.ResourceId;
                    // Platform holds the name of the requested file category, not a value from the
                    // download result.
                    result.Platform = FileType.ToString();
                    result.Version = r.Version;
                    result.CachePath = r.LocalPath;
                    callback(result);

                }
            }, Processdel);
        }



        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="guidlist"></param>
        /// <param name="style"></param>
        /// <param name="callback"></param>
        public void DownLoadReslistByStyle(List<ResId> guidlist, string style, int lod, FileCategory FileType, System.Action<float> Processdel, System.Action<List<DownLoadResultData>> callback)
        {
            // The list is not checked: each id's Netguid goes into a model as it is, at LOD0, with
            // the caller's category.
            List<DownLoadResultData> resultlist = new List<DownLoadResultData>();
            List<DownloadModel> DownList = new List<DownloadModel>();
            foreach (var id in guidlist)
            {
                DownloadModel model = new DownloadModel(id.Netguid, LODValue.LOD0, GetStyleTypeByName(style), FileType, false);
                DownList.Add(model);
            }

            ResFactory.Instance.GetAssetFiles(DownList, (rlist) =>
            {
                // A null or empty result list gives the callback null rather than an empty list.
                if (rlist == null || rlist.Count == 0)
                {
                    Debug.Log("load allfile failed .check the guidlist!");
                    callback(null);
                    return;
                }
                foreach (var res in rlist)
                {
                    // Failed entries carry only the error, with no guid, path or version.
                    if (!string.IsNullOrEmpty(res.Error))
                    {
                        DownLoadResultData tempdata=new DownLoadResultData();
                        tempdata.error=res.Error;
                        resultlist.Add(tempdata);
                    }
                    else
                    {
                        DownLoadResultData result = new DownLoadResultData();
                        result.Netguid = res.ResourceId;
                        result.Platform = FileType.ToString();
                        result.Version = res.Version;
                        result.CachePath = res.LocalPath;
                        resultlist.Add(result);
                    }
                    
                }
                callback(resultlist);
            },false, Processdel);
        }

        //根据路径加载bundle中某个资源
        public void LoadAssetsAsyc(string fullpath, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            object[] objs = null;
            // Branches are tried in order by substring of the path, so "a.xml.assetbundle" takes
            // the bundle route. A path that matches no branch, or a file that does not exist,
            // gives the callback null.
            if (fullpath.Contains(".assetbundle") && File.Exists(fullpath))
            {
                // 当文件不为空，并且文件存在的时候
                try
                {
                    LoadAssetBundleAsync(fullpath,lodlevel, CBforReload);
                }
                catch (Exception ex)
                {
                    Debug.Log("!!!!!!!!!Load assets fail:" + fullpath + " error:" + ex.Message);
                    CBforReload(null);
                }

            }
            else if (fullpath.Contains(".xml") && File.Exists(fullpath))
            {
                objs = new object[1];
                XmlDocument xmldcument = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the document
                // loads.
                xmldcument.XmlResolver = null;
                // The XML is read synchronously and handed over as a one-element array.
                // XmlDocument.Load errors are not caught here and reach the caller.
                xmldcument.Load(fullpath);
                objs[0] = xmldcument;
                if (objs != null && objs.Length != 0)
                    CBforReload(objs);
                else
                {
                    Debug.Log("Load assets fail:" + fullpath);
                    throw new NullAssetsException("Load assets fail" + fullpath);
                }

            }
            else if (fullpath.Contains(".bytes") && File.Exists(fullpath))
            {
                try
                {
                    if (File.Exists(fullpath))
                    {
                        // Byte files are loaded through the coroutine helper.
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
                try
                {
                    // jpg files are loaded as pictures through the coroutine helper.
                    HDModuleHandle.CoroutineIns.LoadAssryPicAsync(fullpath, CBforReload);
                }
                catch (Exception ex)
                {
                    Debug.Log(string.Format("loadfile : {0} is failed,error: {1}", fullpath, ex.Message));
                }
            }
            else
            {
                Debug.LogWarningFormat("文件格式不存在！ {0} ".ToRed(), fullpath);
                CBforReload(null);
            }

        }



        //如果是bundle.需要判断获得那部分贴图
        public  void LoadTexAsync(string fullpath, string style, int lodlevel, System.Action<TexLoaderData?> CBforReload)
        {
            // The result starts out as finished with no error. Only the first loaded object
            // counts: no objects, or a first object that is not a Texture2D, marks the result as
            // an error, and the callback is still invoked in every case.
            HDModuleHandle.CoroutineIns.LoadAssetBundleAsync(fullpath, (objs) =>
             {
                 TexLoaderData tex = new TexLoaderData();
                 tex.bError = false;
                 tex.bLoadFinish = true;
                 tex.loadObject = null;
                 tex.lod = lodlevel;
                 if (objs == null || objs.Length == 0)
                 {
                     tex.errorMsg = "资源加载为空！！";
                     tex.bError = true;
                     CBforReload(tex);
                     return;
                 }
                 Texture2D texobj = objs[0] as Texture2D;
                 if (texobj == null)
                 {
                     tex.errorMsg = "资源解压 Texture2D！！，请检查Ab包资源";
                     tex.loadObject = null;
                     tex.bError = true;
                     CBforReload(tex);
                 }
                 else
                 {
                     tex.loadObject = texobj;
                     CBforReload(tex);
                 }
             });
        }
        #endregion

        /// <summary>
        /// Maps a config type to its category code in the network config. RoleStyleConfig and
        /// BoneMappingConfig share a code; SqliteData picks the test or formal code by environment;
        /// any other type returns null.
        /// </summary>
        public string GetResCodeID(CONFIGTYPE resType, string roleType = "")
        {
            string strcode = null;
            switch (resType)
            {
                case CONFIGTYPE.RoleStyleConfig:
                    strcode = NDRNetWorkConfigInfo.RoleStyleCataCode;
                    break;
                case CONFIGTYPE.BoneMappingConfig:
                    strcode = NDRNetWorkConfigInfo.RoleStyleCataCode;
                    break;
                case CONFIGTYPE.SqliteData:
                    if (NDRNetWorkConfigInfo.ndrEnv == NDREnv.TestEnv)
                    {
                        strcode = NDRNetWorkConfigInfo.SqlCataCode_Test;
                    }
                    else
                    {
                        strcode = NDRNetWorkConfigInfo.SqlCataCode_Formal;
                    }
                    break;
                case CONFIGTYPE.DMapConfigListPath:
                    strcode = NDRNetWorkConfigInfo.DmapConfigCataCode;
                    break;
                case CONFIGTYPE.ShaderConfig:
                    strcode = NDRNetWorkConfigInfo.ShaderCataCode;
                    break;
                case CONFIGTYPE.FocusConfig:

                    // Role type is compared case-insensitively. Anything other than Woman or Man,
                    // including the empty default, selects the child bone config code.
                    if (roleType.Equals("Woman", StringComparison.CurrentCultureIgnoreCase))
                        strcode = NDRNetWorkConfigInfo.WomanBoneConfigCataCode;
                    else if (roleType.Equals("Man", StringComparison.CurrentCultureIgnoreCase))
                        strcode = NDRNetWorkConfigInfo.ManBoneConfigCataCode;
                    else
                        strcode = NDRNetWorkConfigInfo.ChildBoneConfigCataCode;

                    break;
                default:
                    break;
            }
            return strcode;
        }

        public void InitStyle(NDREnv Env, string strCachePath, string Style, DownLoadFinishedMultiStyles callback, string strUserName = null, bool isNeedUpLoad = false)
        {
            // The config values are copied into fields before InitCompFinished runs, because the
            // database steps that follow read NetResReflectInfoGuid.
            _IsNeedUpLoad = isNeedUpLoad;
            networkinfo = new NDRNetWorkConfigInfo(Env, strUserName);
            CategoryNodeName = networkinfo.info.CategoryName;
            rootParCateCode = networkinfo.info.rootParCateCode;
            NetResReflectInfoGuid = networkinfo.info.NetResReflectInfoGuid;
            InitCompFinished(Style, callback);
        }
        #region 初始化完成。
        public void InitCompFinished(string styleName, DownLoadFinishedMultiStyles initFinished)
        {
            // The database step's error string is forwarded, together with the style name, to the
            // caller's callback.
            InitDBMulti(styleName, (error)=>DownLoadDBFinished(styleName, error, initFinished));
        }

        void DownLoadDBFinished(string style, string error, DownLoadFinishedMultiStyles finish)
        {
            Debug.LogFormat(CommonUtility.CommonUtility.ToGreen("[DownLoadDBFinished] {0} "), style);
            // Success is passed on as an empty error string. A null callback is skipped on both
            // paths.
            if (string.IsNullOrEmpty(error))
            {
                if (finish == null) return;
                finish(style, "");
            }
            else
            {
                if (finish == null) return;
                finish(style,error);
            }

        }

        public void InitDBMulti(string styleName, Action<string> finished)
        {
            // If the style already lists a SqliteData guid, the Netguid of the list's first entry
            // is downloaded directly. Otherwise the default NetResReflectInfoGuid is first
            // registered as the style's database entry, and the guid to download comes from
            // CheckResInfoByCateIDMulti.
            var resGuids = MultipleStyles.GetCommonResGuid(styleName);
            if (resGuids != null && resGuids.ContainsKey(CONFIGTYPE.SqliteData))
            {
                List<ResId> tempguis;
                if (resGuids.TryGetValue(CONFIGTYPE.SqliteData, out tempguis))
                {
                    // An empty Netguid here is reported as a failure instead of falling back to
                    // the default guid.
                    var selectguids = tempguis[0].Netguid;
                    if (!string.IsNullOrEmpty(selectguids)) DownLoadDB(styleName, selectguids, finished);
                    else
                    {
                        var strerr = "DBGuid is null, download the Database is failed！";
                        Debug.LogWarning(strerr);
                        finished(strerr);
                    }
                }
                else
                {
                    var strerr2 = "No corresponding database to download was found！";
                    Debug.LogWarning(strerr2);
                    finished(strerr2);
                }
            }
            else
            {
                // If the default entry cannot be registered, the style's database is not queried
                // and the failure is reported.
                if (!MultipleStyles.SetRoleCommonInfo(styleName, new CommonInfo(HDAvartarModule.SqliteName, NetResReflectInfoGuid, "")))
                {
                    Debug.LogWarningFormat("download the Datebase is failed: {0} ", NetResReflectInfoGuid);
                    if (finished != null) finished("download the Database is failed: " + NetResReflectInfoGuid);
                }
                else
                {
                    ResourceProviderMgr.CheckResInfoByCateIDMulti(styleName).Subscribe((resGuid) =>
                    {
                        // An empty reply from the check means no database was found for the style.
                        if (!resGuid.HasValue)
                        {
                            Debug.LogWarning("download the Database is failed");
                            if (finished != null) finished("download the Database is failed");
                        }
                        else
                            DownLoadDB(styleName, resGuid.Value.Netguid, finished);
                    });
                }
            }

        }

        public void DownLoadDB(string styleName, string DBGuid, Action<string> finished)
        {

            DownloadModel model = null;
            if (!string.IsNullOrEmpty(DBGuid))
            {
                // A given guid is recorded as the style's SqliteName entry before the download, so
                // GetDataBasePath later resolves that same guid. An empty guid falls back to
                // NetResReflectInfoGuid and records nothing.
                MultipleStyles.SetRoleCommonInfo(styleName, new CommonInfo(HDAvartarModule.SqliteName, DBGuid, ""));
                model = new DownloadModel(DBGuid,
                    LODValue.LOD0, GetStyleTypeByName(styleName), FileCategory.SOURCE_FILE, true);
            }
            else
                model = new DownloadModel(NetResReflectInfoGuid,
                   LODValue.LOD0, GetStyleTypeByName(styleName), FileCategory.SOURCE_FILE, true);
            Debug.LogFormat("---------[DownLoadDB : {0} , style : {1} ]",model.ResourceId,styleName);
            // Success reports an empty string. Failure reports the download error with a guid
            // appended, and returns.
            ResFactory.Instance.GetAssetFile(model, result =>
            {
                if (result.Error != null && result.Error.Length > 0)
                {
                    Debug.LogWarning("download the Datebase is failed:" + NetResReflectInfoGuid);
                    if (finished != null) finished(result.Error+" guid="+ NetResReflectInfoGuid);
                    return;
                }
                else
                {
                    Debug.LogFormat(CommonUtility.CommonUtility.ToGreen("~~~~~~~~~[DownLoadDB fffffffffinshed : {0} style : {1} ]"), model.ResourceId, styleName);
                    if (finished != null) finished("");

                }
            });
        }

        public string GetDataBasePath(string styleName)
        {
            //测试的时候 ，下载好后才会自动为common添加这个guid，里面没有这个guid
            //需要确保groupInfo 里的Common成功初始化，且第一个group 包含AllCommon
            var commonInfo = MultipleStyles.GetRoleCommonInfo(styleName, HDAvartarModule.SqliteName);
            // The default model uses NetResReflectInfoGuid with the same SOURCE_FILE, LOD0 and
            // flag settings as DownLoadDB. The guid is replaced when the style has its own
            // recorded database entry.
            BasicModel mode = new BasicModel(NetResReflectInfoGuid,
                    LODValue.LOD0, GetStyleTypeByName(styleName), FileCategory.SOURCE_FILE, true);
            if(commonInfo!=null && commonInfo.HasValue)
            {
                mode.ResourceId = commonInfo.Value.ResGuid;
                Debug.LogFormat("[GetDataBasePath] style : {0} ResStyle : {1} guid : {2} ",styleName,GetStyleTypeByName(styleName).ToString(), mode.ResourceId);
            }
            else
            {
                Debug.LogWarningFormat("Get DataBase fail, use default DataBase : guid = {0} ResStyle = {1} ", mode.ResourceId, styleName);
            }
            // Returns whatever cached path ResFactory reports for that model; the file is not
            // checked or downloaded here.
            var path = ResFactory.Instance.GetFilePathWithInfo(mode);
            return path;
        }
        #endregion

        /// <summary>
        /// 根据风格名字和分类找到所有资源名字
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="cate"></param>
        /// <returns></returns>
        public List<string> GetResNameByCate(string styleName, string cate)
        {
            // Passes straight through to the database under the Network pipeline.
            return LocalDataBase.GetAllResNameByCate(styleName, ResourePipline.Network, cate);
        }
    }
}
