/*
 * Serves avatar resources from the local disk and a local SQLite catalogue, behind the
 * IResourcesProvider interface. Most lookups ask HDLocalDataBaseComp.LocalDataBase for a
 * resource's ResInfo. They then build a path of the form stylePath/category/name[/LOD]/name under
 * the folder the role-style proxy reports for the style, and pass it to callbacks or to the
 * coroutine loaders in HDModuleHandle.CoroutineIns. The scanning methods walk the style folders to
 * rebuild the catalogue, collecting entries in the shared styleallitems list before handing it to
 * UpdateDataBase. InitStyle sets CategoryNodeName, which removal, scanning and decal lookup all
 * read, so it has to run before them. Upload and update requests are answered at once with
 * per-file errors.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;
using Mono.Data.Sqlite;
using CommonUtility;
using ResTransfer;
using System.Diagnostics;
using MultiLoader.Data;
using UDebug = UnityEngine.Debug;
using Debug = UnityEngine.Debug;
using UniRx;

namespace HDAvatarEditer
{
    public class LocalResourecesProvider : IResourcesProvider
    {
        /// <summary>
        /// Root folder of the SQL data under the application path; GetDataBasePath() appends the
        /// same file name as DBName to this folder.
        /// </summary>
        public static string DBlocPath
        {
            get
            {
                return ResourceProviderMgr.ApplicationPath + "/SQLData";
            }
        }

        /// <summary>
        /// Name of the top category folder for finished roles. It is assigned only in InitStyle and
        /// read by RemoveRole, GetLocalRes, GetAllResInfoOnDB and GetAllXMLDecal, which build paths
        /// or queries with it.
        /// </summary>
        public string CategoryNodeName { get; set; }

        public string roleCompleteLib { get; set; }

        /// <summary>
        /// Every ResInfo found by GetLocalRes or GetLocalResMulti, duplicates included, handed to
        /// UpdateDataBase next to the de-duplicated list. Nothing in this class clears it, so
        /// entries from earlier scans stay in it.
        /// </summary>
        private List<ResInfo> styleallitems = new List<ResInfo>();

        /// <summary>
        /// Style stamped on every decal read by DeserializeXml; no code here assigns it after this
        /// initializer.
        /// </summary>
        private string CurRoleStyle = "Realism";//目前选中的风格名称

        public LocalResourecesProvider()
        {
        }

        #region 移除指定角色

        /// <summary>
        /// Deletes the preview image and the role file of one finished role from the style folder,
        /// then reports success. The guid is first mapped to a local name through the catalogue.
        /// When that mapping is null or empty, the guid itself is used as the folder and file name.
        /// </summary>
        public void RemoveRole(string styleName,string guid, CreateXmlsFinish callback = null)
        {
            List<string> localguids = new List<string>();
            localguids.Add(guid);
            Dictionary<string, string> localnames = HDLocalDataBaseComp.LocalDataBase.GetLocalGuidsByNetGuid(styleName, localguids.ToArray());
            var locakguid = localnames[guid];
            List<string> paths = new List<string>();
            // A null or empty local name falls back to the guid passed in, so paths always holds
            // one name here.
            if (locakguid != null && locakguid != "")
            {
                paths.Add(locakguid);
            }
            else
            {
                paths.Add(guid);
            }
            if (paths.Count == 0)
            {
                Dictionary<string,List<string>> errorInfos = new Dictionary<string, List<string>>();
                List<string> erroMsg = new List<string>();
                erroMsg.Add("删除数据在数据库没找到！");
                errorInfos.Add("ERROR",erroMsg);
                callback?.Invoke(false, errorInfos);
            }
            else
            {
                //获取风格
                string localXmlName = paths[0].Replace(".xml", ResStrAection.RES_SUFFIX_PNG);
                string stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(styleName);
                // Both paths sit in the fixed finished-role folder under CategoryNodeName. With
                // local name r1.xml, the image path is
                // stylePath/CategoryNodeName/<folder>/r1.xml/r1 plus the PNG suffix, and the
                // second path is .../r1.xml/r1.xml.
                string localroleXmlPath = string.Format("{0}/{1}/{2}/{3}/{4}", stylePath,CategoryNodeName, "成品库", paths[0], localXmlName);
                string localroleDirPath = string.Format("{0}/{1}/{2}/{3}/{4}", stylePath, CategoryNodeName, "成品库", paths[0], paths[0]);
                // Each delete is guarded by File.Exists, so a missing file is skipped and the
                // callback below still reports true.
                if (File.Exists(localroleXmlPath))
                    File.Delete(localroleXmlPath);
                if (File.Exists(localroleDirPath))
                    File.Delete(localroleDirPath);

                callback?.Invoke(true, null);
            }

        }
        #endregion
        #region 本地加载仿包
        /// <summary>
        /// Maps net guids to local names and returns one LOD0 download entry for each catalogue
        /// hit, with a path of the form stylePath/category/name/name. Names the catalogue does not
        /// know produce no entry.
        /// </summary>
        public void LoadResourceByGuidlist(List<string> guids, LoadResourcelistFinished callback, string style)
        {
            List<string> newguids = new List<string>();
            Dictionary<string, string> localnames = HDLocalDataBaseComp.LocalDataBase.GetLocalGuidsByNetGuid(style, guids.ToArray());
            foreach (var item in localnames.Keys)
            {
                // A null mapping keeps the original guid, so a resource without a separate local
                // name is still looked up under its own value.
                if (localnames[item] != null)
                    newguids.Add(localnames[item]);
                else
                    newguids.Add(item);
            }
            RequestCharacterInfo requestcharacterInfo = new RequestCharacterInfo();
            requestcharacterInfo.downLoadList = new List<GarreLor.DownloadData>();
            // Rows come back keyed by local name; each key becomes both the entry's name and the
            // last two path segments.
            Dictionary<string, ResInfo> returndata = HDLocalDataBaseComp.LocalDataBase.GetResInfoByGuid(ResourePipline.Local, newguids, style);
            foreach (var item in returndata.Keys)
            {
                string localpath = "";
                string category = returndata[item].Category;
                string stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(style);
                // {2} appears twice because the resource file sits in a folder of the same name,
                // e.g. stylePath/Hair/h1/h1.
                localpath = string.Format("{0}/{1}/{2}/{2}", stylePath, category, item);

                GarreLor.DownloadData resource = new GarreLor.DownloadData("", item, GarreLor.LODValue.LOD0, "", localpath, "", GarreLor.ResStyle.NONE, false, "", "");
                requestcharacterInfo.downLoadList.Add(resource);
            }
            // An empty result is passed on as a null list, not an empty one.
            if (requestcharacterInfo.downLoadList.Count == 0)
                requestcharacterInfo.downLoadList = null;
            callback(requestcharacterInfo);

        }

        /// <summary>
        /// 根据guids获取本地资源路径列表
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="callback"></param>
        public void LoadResByGuidlist(List<ResId> guids, string style, int lod, LoadResourcelistFinished callback)
        {
            // Builds a local file path for each ResId and skips any whose folder is missing. Names
            // containing the ASSETBUNDLE marker need a LOD subfolder:
            // stylePath/category/name/LOD/name. Other names use stylePath/category/name/name. The
            // lod integer is turned into LODValue both for the folder name and for the download
            // entry.
            RequestCharacterInfo requestcharacterInfo = new RequestCharacterInfo();
            requestcharacterInfo.downLoadList = new List<GarreLor.DownloadData>();

            // A null or empty input answers with an empty, non-null list, whereas a non-empty
            // input with no hits answers with a null list further down.
            if (guids == null || guids.Count == 0)
            {
                Debug.LogWarning("guids为空！");
                callback(requestcharacterInfo);
                return;
            }
            foreach (var guid in guids)
            {
                // A name unknown to the catalogue for this style is logged and skipped; the rest
                // of the batch goes on.
                ResInfo? resInfo = GetResInfoByResName(guid.LocalResName, style);
                if(resInfo==null)
                {
                    Debug.LogWarningFormat("本地环境下没有找到该资源!! Localguid={0} style={1}", guid.LocalResName,style);
                    continue;
                }
                string localpath = "";
                string category = resInfo.Value.Category;
                string stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(style);                
                 string error="";
                //新接口里要求资源需要区分出是否有LOD
                if (guid.LocalResName.Contains(ResStrAection.ASSETBUNDLE))
                {
                    // The folder segment is the enum name returned for lod, so bundle assets are
                    // stored once for each LOD level.
                    var tempLocalPath= string.Format("{0}/{1}/{2}/{3}", stylePath, category, guid.LocalResName, GetLodTypeByInt(lod).ToString());
                    // Only the LOD folder is checked for existence, not the file inside it.
                    if (Directory.Exists(tempLocalPath))
                    {
                        localpath = tempLocalPath + "/" + guid.LocalResName;
                    }
                    else {
                        error= string.Format("本地不存在该资源：{0} ====（风格：{1}，精度：{2}）====", guid.LocalResName, style, lod);
                        UDebug.LogWarning(error);
                        continue;
                    }
                      
                   
                }
                else {
                    // Only three placeholders are used, so a resource without the marker has one
                    // folder whatever lod is given.
                    var tempLocalPath= string.Format("{0}/{1}/{2}", stylePath, category, guid.LocalResName, GetLodTypeByInt(lod).ToString());
                    if (Directory.Exists(tempLocalPath))
                    {
                        localpath = tempLocalPath + "/" + guid.LocalResName;
                    }
                    else {
                        error= string.Format("本地不存在该无精度资源：{0} ====（风格：{1}）====", guid.LocalResName, style);
                        UDebug.LogWarning(error);
                        continue;
                    }
                   
                }
               

                // error is still empty here, because each failure branch above continues before
                // reaching this point.
                GarreLor.DownloadData resource = new GarreLor.DownloadData("", guid.LocalResName, ResourceProviderMgr.GetLodTypeByInt(lod), "", localpath, "", GarreLor.ResStyle.NONE, false, "", "");
                resource.Id = guid.LocalResName;
                resource.Error = error;
                requestcharacterInfo.downLoadList.Add(resource);


            }
            if (requestcharacterInfo.downLoadList.Count == 0)
                requestcharacterInfo.downLoadList = null;
            callback(requestcharacterInfo);
        }
        /// <summary>
        /// 根据guids获取本地资源路径列表
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="callback"></param>
        [System.Obsolete("已过时，请使用新接口：LoadResByGuidlist(List<ResId> guids, string style, int lod, LoadResourcelistFinished callback)")]
        public void LoadResByGuidlist(List<ResId> guids, LoadResourcelistFinished callback, string style = "Realism")
        {
            // Older overload; it always asks for LOD level 0.
            LoadResByGuidlist(guids, style, 0, callback);
        }
        /// <summary>
        /// Looks up one guid in the catalogue and answers with its folder path
        /// stylePath/category/name in Savepath, copying guidSymbol from the request. An empty guid
        /// answers with null; a guid the catalogue lacks answers with an empty list. The guid is
        /// queried as given, with no net-to-local mapping.
        /// </summary>
        public void LoadFileGuidsforLoad(RequestCharacterInfo fileguid, RequestGuidListForLoad callback, string style)
        {
            if (fileguid.guid == null || fileguid.guid == "")
            {
                UDebug.Log("GUID为空");
                callback(null);
                return;
            }
            List<string> sourceids = new List<string>();
            sourceids.Add(fileguid.guid);

            List<string> newguids = new List<string>();
            newguids.Add(fileguid.guid);
            List<RequestCharacterInfo> charactersinfo = new List<RequestCharacterInfo>();
            RequestCharacterInfo requestcharacterInfo = new RequestCharacterInfo();
            requestcharacterInfo.downLoadList = new List<GarreLor.DownloadData>();
            Dictionary<string, ResInfo> returndata = HDLocalDataBaseComp.LocalDataBase.GetResInfoByGuid(ResourePipline.Local, newguids, style);
            foreach (var item in returndata.Keys)
            {
                string localpath = "";
                string category = returndata[item].Category;
                string stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(style);
                localpath = string.Format("{0}/{1}/{2}", stylePath, category, item);
                requestcharacterInfo.guid = item;
                requestcharacterInfo.Savepath = localpath;
                requestcharacterInfo.guidSymbol = fileguid.guidSymbol;
                charactersinfo.Add(requestcharacterInfo);
            }
            callback(charactersinfo);
        }
        /// <summary>
        /// Local 则直接返回地址 NDR需要返回下载后的地址
        /// </summary>
        /// <param name="fileguid"></param>
        /// <param name="callback"></param>
        public void LoadResByGuid(ResId fileguid, System.Action<DownLoadResultData> callback, string style, int lod)
        {
            // The result always echoes the name, LOD and style, so a caller can match an answer to
            // its request even on failure.
            DownLoadResultData result=new DownLoadResultData();
            result.ResName = fileguid.LocalResName;
            result.lod = lod;
            result.Style = style;
            // Checked before the catalogue query, so an empty name never reaches the database.
            if (string.IsNullOrEmpty(fileguid.LocalResName))//兼容没有netguid的情况
            {
                result.error = "LocalResname is null!";
                callback(result);
                return;
            }
            List<string> sourceids = new List<string>();
            sourceids.Add(fileguid.LocalResName);
            
            RequestCharacterInfo requestcharacterInfo = new RequestCharacterInfo();
            requestcharacterInfo.downLoadList = new List<GarreLor.DownloadData>();
            Dictionary<string, ResInfo> returndata = HDLocalDataBaseComp.LocalDataBase.GetResInfoByGuid(ResourePipline.Local, sourceids, style);
            string localPath = "";
            // On a catalogue miss, error is set and CachePath stays an empty string. On a hit the
            // path comes from GetResLocalPath, which does not check the disk and returns null when
            // the row has no category.
            if(returndata==null||returndata.Count==0)
            {
                result.error = "本地没有找到该资源："+fileguid.LocalResName;
            }
            else
            {
                localPath = GetResLocalPath(fileguid, style, lod);
            }
            result.CachePath = localPath;
            callback(result);
        }
        /// <summary>
        /// 检查文件是否存在本地，并返回不存在列表
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="RequestGuidInneed"></param>
        public void CheckResourcesInLocal(List<RequestCharacterInfo> guids, out List<RequestCharacterInfo> RequestGuidInneed)
        {
            // Reports nothing as missing: in local mode the out list is always null.
            RequestGuidInneed = null;
        }
        #endregion
        #region 下载游戏需要的已经打好的AB包文件
        /// <summary>
        /// 下载游戏需要的已经打好的AB包文件[不会使用，需要提前返回具体的路径类型]
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="callback"></param>
        public void LoadCharacterRes(ResId fileGuid, System.Action<string,string> callback, string style)
        {
            // The timing key prefers the net guid and falls back to the local name; StartRecord
            // and EndRecord must get the same key to pair up.
            string guid = "";
            if (!string.IsNullOrEmpty(fileGuid.Netguid))
                guid = fileGuid.Netguid;
            else guid = fileGuid.LocalResName;
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(guid, "download_localRoleXml", DebugModuleTime.RECORD_TYPE.DOWNLOAD);
            }          
            // LoadResByGuid answers before it returns, so this callback runs inside the call. LOD
            // level 0 is always requested.
            LoadResByGuid(fileGuid,(result)=> {
                long? fileLen = null;
                // The length is read only when the computed path exists on disk.
                if (!string.IsNullOrEmpty(result.CachePath) && File.Exists(result.CachePath))
                {
                    var file = new FileInfo(result.CachePath);
                    fileLen = file.Length;
                }
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(guid, "download_localRoleXml", DebugModuleTime.RECORD_TYPE.DOWNLOAD,fileLen);
                }
                // On error the callback gets the name echoed in the result and a null path; on
                // success it gets the local name and the computed path.
                if(!string.IsNullOrEmpty(result.error))
                {
                    Debug.Log("guidlistForLoad is null or guidlistForLoad count is zero");
                    callback(result.ResName,null);
                    return;
                }
                callback(fileGuid.LocalResName,result.CachePath);
            }, style,0);
        }
        #endregion
        #region 获取资源详情列表
        /// <summary>
        /// 获取该资源的详细信息
        /// </summary>
        /// <param name="ResourceID"></param>
        /// <param name="callback"></param>
        public void GetResourceInfo(string ResourceID, string style, GetResInfoListFinished callback = null)
        {
            // ResourceID is queried as a local name with no mapping. If callback is null, the
            // query still runs and its result is dropped.
            List<string> guids = new List<string>();
            guids.Add(ResourceID);
            Dictionary<string, ResInfo> resInfo = HDLocalDataBaseComp.LocalDataBase.GetResInfoByGuid(ResourePipline.Local, guids, style);
            callback?.Invoke(resInfo);
        }

        /// <summary>
        /// 获取该类资源的详细信息(Categoty)
        /// </summary>
        /// <param name="ResourceID"></param>
        /// <param name="callback"></param>
        public Dictionary<string, List<ResInfo>> GetResListByCates(List<string> CategoryIDs, string style, string keywords = "")
        {
            Dictionary<string, List<ResInfo>> resInfo =
            HDLocalDataBaseComp.LocalDataBase.GetResInfosByCategorys(ResourePipline.Local, CategoryIDs, style);
            return resInfo;
        }

        /// <summary>
        /// 根据类别和标签组查询资源
        /// </summary>
        /// <param name="TagsName"></param>
        /// <param name="ship"></param>
        /// <param name="callback"></param>
        public Dictionary<string, List<ResInfo>> GetResInfoByTags(Dictionary<string, List<string>> categoryTags, TagsRelationship ship, string style = "Realism")
        {
            Dictionary<string, List<ResInfo>> resInfo =
                HDLocalDataBaseComp.LocalDataBase.GetResInfoesByCatesAndTags(ResourePipline.Local, categoryTags, ship, style);
            return resInfo;
        }

        /// <summary>
        /// 根据类别和标签组查询资源
        /// </summary>
        /// <param name="TagsName"></param>
        /// <param name="ship"></param>
        /// <param name="callback"></param>
        public Dictionary<string, List<ResInfo>> GetResInfoByStatus(Dictionary<string, List<string>> categoryTags, ResStatusMode resStatus, TagsRelationship ship, string style = "Realism")
        {
            // Thin wrapper that fixes the pipeline to Local.
            return HDLocalDataBaseComp.LocalDataBase.GetResInfosByCatesAndStatus(ResourePipline.Local, categoryTags, resStatus, ship, style);
        }
        #endregion

        #region 获取本地资源目录总清单
        /// <summary>
        /// 获取本地数据库里的目录中的文件信息
        /// </summary>
        /// <returns></returns>
        public List<ResInfo> GetAllResInfoOnDB(string styleName)
        {
            // CategoryNodeName is passed through, so the result depends on InitStyle having set
            // it.
            return HDLocalDataBaseComp.LocalDataBase.GetAllResInfoes(styleName, ResourePipline.Local, CategoryNodeName);
        }

        /// <summary>
        /// 获取本地配置目录中的文件信息
        /// </summary>
        /// <returns></returns>
        public List<ResInfo> GetLocalRes(string styleName)
        {
            // Scans the style folder, where each catalogue category is a folder and each subfolder
            // of it counts as one resource named after that subfolder. Subfolders that are
            // categories themselves, and everything in the CategoryNodeName folder, are skipped.
            // The returned list keeps the first resource for each name across all categories;
            // styleallitems gets every one.
            List<ResInfo> newlist = new List<ResInfo>();
            List<string> resnames = new List<string>();
            List<string> catelist = HDLocalDataBaseComp.LocalDataBase.GetAllClassify(styleName);
            var stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(styleName);

            foreach (var item in catelist)
            {
                var dirpath = stylePath + "/" + item;

                // Categories without a folder on disk are skipped silently.
                if (!Directory.Exists(dirpath))
                {
                    continue;
                }

                string[] folders = Directory.GetDirectories(dirpath);
                if (folders == null || folders.Length == 0)
                {
                    continue;
                }

                foreach (string foldername in folders)
                {
                    // Backslashes are normalized so that the last '/' splits off the folder name,
                    // e.g. Res\Hair\h1 becomes Res/Hair/h1 and then h1.
                    string foldername2 = foldername.Replace("\\", "/");
                    int sublastpos = foldername2.LastIndexOf("/");
                    var subFloderName = foldername2.Remove(0, sublastpos + 1);
                    var subguid = item + "/" + subFloderName;
                    // A subfolder whose category/name pair is itself a known category is a child
                    // category, not a resource, e.g. Hair/Long when Hair/Long is in catelist.
                    if (catelist.Contains(subguid) || item == CategoryNodeName)
                    {
                        continue;
                    }
                    ResInfo resInfo = new ResInfo();
                    resInfo.ResName = subFloderName;
                    resInfo.Category = item;
                    resInfo.ResFrom = RRESFROM.Local;
                    resInfo.resStyle = styleName;
                    // Names are compared across categories, so a second h1 in another category is
                    // left out of the result but still recorded in styleallitems.
                    if (!resnames.Contains(resInfo.ResName))
                    {
                        resnames.Add(resInfo.ResName);
                        newlist.Add(resInfo);
                    }
                    styleallitems.Add(resInfo);
                }
            }
            return newlist;
        }
        public void CreateTreeFinished()
        {

        }
        public void SearchTree(List<string> NodeName, out List<string> GetCateID)
        {
            GetCateID = new List<string>();
        }

        /// <summary>
        /// Reads the whole file into one array, then closes the reader and the stream before
        /// returning.
        /// </summary>
        protected byte[] LoadBytes(string path)
        {
            FileStream fs = File.Open(path, FileMode.Open);
            BinaryReader reader = new BinaryReader(fs);
            byte[] textbytes = new byte[fs.Length];
            textbytes = reader.ReadBytes((int)fs.Length);//读取内容  
            reader.Close();
            fs.Close();
            reader = null;
            fs = null;
            return textbytes;
        }
        /// <summary>
        /// Returns the texture only if the request has already finished when isDone is checked;
        /// otherwise it returns null.
        /// </summary>
        protected Texture2D LoadPic(string path)
        {
            WWW www = new WWW("file://" + path);
            if (www.isDone)
            {
                if (www.texture != null)
                    return www.texture;
            }
            return null;
        }
        /// <summary>
        /// File name of the SQLite data: the CONFIGTYPE.SqliteData member name followed by the
        /// sqlite suffix.
        /// </summary>
        public static string DBName = CONFIGTYPE.SqliteData.ToString() + ResStrAection.RES_SUFFIX_SQLITE;

        /// <summary>
        /// 更新本地数据库
        /// </summary>
        public void UpdateLocalDataBase(string styleName, UpdateDBMode mode, UpdateLocalDataBaseFinished callback)
        {
            // Order matters: GetLocalRes fills styleallitems before that list goes to
            // UpdateDataBase. It goes there with the de-duplicated list and with the decal list,
            // which is null when the decal folder is missing.
            List<ResInfo> lstRes = GetLocalRes(styleName);
            var decallist = GetAllXMLDecal(styleName);
            HDLocalDataBaseComp.LocalDataBase.UpdateDataBase(styleName, mode, lstRes, styleallitems,
                decallist);
            callback();
        }

        /// <summary>
        /// Deserializes a List&lt;ResInfo&gt; from an XML file; Verison is always 0 on return. Any
        /// failure is logged and rethrown, and the finally block closes the stream on both paths.
        /// </summary>
        private List<ResInfo> ReadAllResInfoFromConfig(string configpath, out int Verison)
        {
            Verison = 0;
            XmlSerializer serializer = new XmlSerializer(typeof(List<ResInfo>));
            List<ResInfo> AllFileinfo = new List<ResInfo>();

            Stream fs = null;
            try
            {
                // OpenOrCreate creates an empty file when none exists, and an empty file fails
                // XmlSerializer.Deserialize and is rethrown. FileShare.Read lets other readers
                // open the file meanwhile.
                fs = new FileStream(configpath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
                if (fs != null)
                    AllFileinfo = (List<ResInfo>)serializer.Deserialize(fs);
                return AllFileinfo;
            }
            catch (Exception exp)
            {
                Debug.Log(exp.Message);
                throw;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                if (serializer != null) { serializer = null; }
            }
        }


        #endregion

        #region 获取资源的分类列表
        /// <summary>
        /// （所有子集）
        /// </summary>
        /// <returns></returns>
        public List<string> GetChildCates(string styleName, string cate)
        {
            // Child categories as the catalogue reports them for this style.
            return HDLocalDataBaseComp.LocalDataBase.GetChildCategory(styleName, cate);
        }
        #endregion

        #region 获取logo信息


        /// <summary>
        /// 获取走征程接口
        /// 
        /// 目前统一本地只下载资源地址，NDR才下载单个文件
        /// 如果需要下载题图，使用“LoadPreviewResByGuid” 接口
        /// 
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public void LoadPreviewByGuid(ResId fileguid, string style,int lod, System.Action<string> callback)
        {
            // Answers at once with the logo path, or with null when the catalogue has no category
            // for the name or the PNG is not on disk.
            string path = GetLogoLocalPath(fileguid, style,lod);
            callback(path);
        }

        /// <summary>
        /// 获取走征程接口
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [System.Obsolete("已过时，请使用新接口：LoadPreviewByGuid(ResId fileguid, string style, int lod, Action<string> callback)")]
        public void LoadPreviewByGuid(ResId fileguid, System.Action<string> callback, string style = "Realism")
        {
            // Older overload; it always uses LOD 0.
            LoadPreviewByGuid(fileguid, style, 0, callback);
        }
        /// <summary>
        /// 区别于LoadResByGuid，他返回的是logo而不是预览的图片
        /// </summary>
        /// <param name="fileguid"></param>
        /// <param name="callback"></param>
        public void LoadPreviewResByGuid(RequestCharacterInfo fileguid, LoadResourcelistFinished callback, string style)
        {
            // An empty guid answers with a fresh, empty RequestCharacterInfo rather than null.
            if (fileguid.guid == null || fileguid.guid == "")
            {
                Debug.Log("GUID为空");
                callback(new RequestCharacterInfo());
                return;
            }
            List<string> sourceids = new List<string>();
            sourceids.Add(fileguid.guid);

            // The net guid is mapped to its local name; a null or empty mapping falls back to the
            // guid itself.
            Dictionary<string, string> localnames = HDLocalDataBaseComp.LocalDataBase.GetLocalGuidsByNetGuid(style, sourceids.ToArray());
            var locakguid = localnames[fileguid.guid];
            List<string> newguids = new List<string>();
            if (locakguid != null && locakguid != "")
            {
                newguids.Add(locakguid);
            }
            else
            {
                newguids.Add(fileguid.guid);
            }
            List<RequestCharacterInfo> charactersinfo = new List<RequestCharacterInfo>();
            RequestCharacterInfo requestcharacterInfo = new RequestCharacterInfo();
            requestcharacterInfo.downLoadList = new List<GarreLor.DownloadData>();
            Dictionary<string, ResInfo> returndata = HDLocalDataBaseComp.LocalDataBase.GetResInfoByGuid(ResourePipline.Local, newguids, style);
            foreach (var item in returndata.Keys)
            {
                string localpath = "";
                string picname = "";
                string extension = Path.GetExtension(item);
                // The extension is cut from the resource name and the PNG suffix added. coat.xml
                // becomes coat plus the suffix, and a name with no extension keeps its full text,
                // because GetExtension then returns an empty string.
                picname = item.Remove(item.Length - extension.Length, extension.Length) + ResStrAection.RES_SUFFIX_PNG;
                string category = returndata[item].Category;
                string stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(style);
                // The image sits inside the resource's own folder:
                // stylePath/category/coat.xml/coat plus the PNG suffix.
                localpath = stylePath + "/" + category + "/" + item + "/" + picname;
                requestcharacterInfo.guid = picname;
                requestcharacterInfo.Savepath = localpath;
                charactersinfo.Add(requestcharacterInfo);
            }
            // An empty result is reported when the catalogue returned no rows.
            if (charactersinfo.Count == 0)
                callback(new RequestCharacterInfo());
            else
                callback(charactersinfo[0]);
        }
        #endregion
        #region 生成，提交，更新成品接口
        /// <summary>
        /// 更新资源列表
        /// </summary>
        public void UpdateCategory()
        {
        }
        /// <summary>
        /// 用于进度相关的功能
        /// </summary>
        /// <param name="TaskGuid"></param>
        /// <returns></returns>
        public float loadProcess(string TaskGuid)
        {
            // Local loads leave no pending work to track, so progress is always reported as
            // complete.
            return 1.0f;
        }

        /// <summary>
        /// 提交角色成品
        /// </summary>
        /// <param name="roleFiles"></param>
        /// <param name="callback"> 切记，第一个值要是可上传的xml地址。第二个值要是错误信息!</param>
        public void CommitRoleFile(RoleFileInfo roleFile, System.Action<bool, string, List<string>> callback)
        {
            // The single file is passed on as a one-element list.
            List<RoleFileInfo> roleFilelist = new List<RoleFileInfo>();
            roleFilelist.Add(roleFile);
            // Each entry of the batch result becomes one call of the per-file callback, with the
            // overall flag, the xml path and its error list.
            CommitRoleFile(roleFilelist, new CreateXmlsFinish((isAllSuccess, backfileDic) =>
            {
                foreach(var item in backfileDic) {
                    callback(isAllSuccess, item.Key, item.Value);
                }
            }));
        }

        /// <summary>
        /// 提交角色成品
        /// </summary>
        /// <param name="roleFiles"></param>
        /// <param name="callback">
        /// 是否全部成功
        /// 提交的成品路径 与其对应可用于展现的错误数组
        /// </param>
        public void CommitRoleFile(List<RoleFileInfo> roleFiles, CreateXmlsFinish callback)
        {
            // Starts true, so an empty list reports success with no entries; any file sets it
            // false because local mode rejects every upload.
            bool bo = true;
            Dictionary<string, List<string>> backfileDic = new Dictionary<string, List<string>>();
            foreach (RoleFileInfo roleFile in roleFiles)
            {
                List<string> errors = new List<string>();
                errors.Add("本地模式不支持成品上传");
                // Keyed by xmlPath; two files with the same path make Dictionary.Add throw
                // ArgumentException.
                backfileDic.Add(roleFile.xmlPath, errors);
                bo = false;
            }
            callback(bo, backfileDic);
        }

        /// <summary>
        /// 更新角色成品信息
        /// </summary>
        /// <param name="roleFile"></param>
        /// <param name="callback"></param>
        public void UpdateRoleFile(RoleFileInfo roleFile, System.Action<bool, string, List<string>> callback, bool updateTitle = true, bool updateLogos = true, bool updateTags = true)
        {
            List<RoleFileInfo> roleFilelist = new List<RoleFileInfo>();
            roleFilelist.Add(roleFile);
            // The three update flags are passed unchanged to the batch overload.
            UpdateRoleFile(roleFilelist, new UpdateXmlsFinish((isAllSuccess, backfileDic) =>
            {
                foreach(var item in backfileDic) {
                    callback(isAllSuccess, item.Key, item.Value);
                }
            }),updateTitle,updateLogos,updateTags);
        }

        /// <summary>
        /// 更新角色成品信息
        /// </summary>
        /// <param name="roleFiles"></param>
        /// <param name="callback"></param>
        public void UpdateRoleFile(List<RoleFileInfo> roleFiles, UpdateXmlsFinish callback, bool updateTitle = true, bool updateLogos = true, bool updateTags = true)
        {
            // The flag is never set true, so even an empty list reports failure here, unlike
            // CommitRoleFile.
            bool bo = false;
            Dictionary<string, List<string>> backfileDic = new Dictionary<string, List<string>>();
            foreach (RoleFileInfo roleFile in roleFiles)
            {
                List<string> errors = new List<string>();
                errors.Add("本地模式不支持成品上传");
                backfileDic.Add(roleFile.xmlPath, errors);
                bo = false;
            }
            callback(bo, backfileDic);

        }
        #endregion
        #region 根据guids获取inspector面板显示信息

        /// <summary>
        /// 根据guids获取inspector面板显示信息
        /// </summary>
        /// <param name="guids"></param>
        /// <returns></returns>
        public Dictionary<ResId, ResInfo> GetResInfoByGuid(List<ResId> guids, string style = "Realism")
        {

            // Queries by local name, then maps each hit back to the first ResId whose LocalResName
            // matches. ResIds that differ only in other fields therefore collapse to one key.
            List<string> localnames = new List<string>();
            foreach (ResId resid in guids)
            {
                localnames.Add(resid.LocalResName);
            }
            Dictionary<string, ResInfo> resInfo = HDLocalDataBaseComp.LocalDataBase.GetResInfoByGuid(ResourePipline.Local, localnames, style);
            
            Dictionary<ResId, ResInfo> dic = new Dictionary<ResId, ResInfo>();
            foreach (var item in resInfo)
            {
                ResId id = guids.Find(g => g.LocalResName == item.Key);
                dic.Add(id, item.Value);
            }
            return dic;
        }
        #endregion

        #region 根据关键字模糊搜索资源列表
        /// <summary>
        /// 根据关键字模糊搜索资源列表
        /// </summary>
        /// <param name="Category"></param>
        /// <param name="TitleOrTag"></param>
        /// <param name="callback"></param>
        public Dictionary<string, List<ResInfo>> GetResInfoByFuzzySearch(string styleName, string Category, string TitleOrTag, FuzzySearchType type)
        {
            // Fuzzy search is delegated to the catalogue with the pipeline fixed to Local.
            Dictionary<string, List<ResInfo>> resinfos =
                  HDLocalDataBaseComp.LocalDataBase.GetResInfoByCateOnLike(styleName, ResourePipline.Local, Category, TitleOrTag, type);
            return resinfos;
        }
        #endregion

        #region 更新数据
        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="resUpdateInfos"></param>
        /// <param name="callback"></param>
        public void updateResInfo(List<ResInfo> resUpdateInfos, CreateXmlsFinish callback)
        {
            // There is no stored local data to change, so this always reports success with a null
            // error map.
            callback(true, null);
        }
        #endregion

        public List<ResInfo> GetResinfoByTitle(string styleName, List<ResInfo> res)
        {
            return HDLocalDataBaseComp.LocalDataBase.GetResinfoByTitleOnData(styleName, ResourePipline.Local, res);
        }
        /// <summary>
        /// 异步加载assets（obj，tex，prifab。。）
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public void LoadAssetsAsyc(ResId Assetid, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            // Resolves the ResId to a path and hands it to the path-based overload, which picks
            // the loader by file type. An empty name, or a path that could not be built, answers
            // null at once.
            string guid = Assetid.LocalResName;
            if (guid == null || guid == "")
            {
                Debug.Log("ReLoad assets fail:" + guid);
                CBforReload(null);
                return;
            }
            List<string> sourceids = new List<string>();
            sourceids.Add(guid);

            string localPath = "";
            localPath = GetResLocalPath(Assetid, style, lodlevel);
            if(string.IsNullOrEmpty(localPath))
            {
                CBforReload(null);
                return;
            }
            LoadAssetsAsyc(localPath, style, lodlevel, CBforReload);


        }
        public void LoadAssetsAsycByAssetNames(ResId Assetid, List<string>  assetNames, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            if (string.IsNullOrEmpty(Assetid.LocalResName))
            {
                Debug.Log("ReLoad assetsid is empty!");
                CBforReload(null);
                return;
            }           
            string localPath = "";
            localPath = GetResLocalPath(Assetid, style, lodlevel);
            if (string.IsNullOrEmpty(localPath))
            {
                Debug.LogWarning("[LoadAssetsAsyc] GetFilePathWithInfo (Localguids{0}) is empty------");
                CBforReload(null);
                return;
            }
            else
            {
                // Only an existing file whose path contains the ASSETBUNDLE marker can be loaded
                // by asset name; anything else answers null.
                if (localPath.Contains(ResStrAection.ASSETBUNDLE) && File.Exists(localPath))
                {

                    // A throw while starting the load is logged and answered with null.
                    try
                    {
                        HDAvartarModule.HDModuleHandle.CoroutineIns.LoadAssetBundleByAssetNames(localPath,assetNames, CBforReload);
                    }
                    catch (Exception exp)
                    {
                        Debug.Log("!!!!!!!!!Load assets fail:" + localPath + " error:" + exp.Message);
                        CBforReload(null);
                    }
                    return;

                }
                else
                {
                    CBforReload(null);
                }
            }
        }


        [System.Obsolete("已过时，请使用新接口：LoadAssetsAsyc(ResId Assetid, string style, int lodlevel, ReLoadAssetCallBack CBforReload)")]
        public void LoadAssetsAsyc(ResId Assetid, ReLoadAssetCallBack CBforReload, string style, GarreLor.LODValue lodlevel)
        {
            // Older overload: the LODValue is cast to its integer value.
            LoadAssetsAsyc(Assetid, style, (int)lodlevel, CBforReload);
        }
        /// <summary>
        /// 异步加载贴图
        /// </summary>
        /// <param name="path"></param>
        /// <param name="CBforReload"></param>
        public void LoadTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforReload)
        {
            // Resolves the path, then wraps the caller's callback so that any non-null result
            // carries the requesting ResId in guid. That includes error results; only a null
            // result is passed through untouched.
            try
            {                
                 string localPath = "";
                localPath = GetResLocalPath(path, style, lodlevel);
                if (string.IsNullOrEmpty(localPath))
                {
                    Debug.Log("!!!!!!!!!Load assets guid is null:" + path.LocalResName);
                    CBforReload(null);
                    return;
                }

                LoadTexAsync(localPath, style, lodlevel, (texinfo) => 
                {
                    if (texinfo != null)
                    {
                        // TexLoaderData is a value type, so the copy is changed and that copy is
                        // passed on.
                        TexLoaderData newtexinfo = texinfo.Value;
                        newtexinfo.guid = path;
                        CBforReload(newtexinfo);
                    }
                    else
                    {
                        CBforReload(texinfo);
                    }
                });


            }
            catch (Exception exp)
            {
                // Exceptions from the path lookup or from starting the load are logged and
                // answered with null.
                Debug.Log("!!!!!!!!!Load assets fail:" + path + " error:" + exp.Message);
                CBforReload(null);
            }
        }
        [System.Obsolete("已过时，请使用新接口：LoadTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforReload)")]
        public void LoadTexAsync(ResId path, System.Action<TexLoaderData?> CBforReload, string style, GarreLor.LODValue lodlevel)
        {
            LoadTexAsync(path, style, (int)lodlevel, CBforReload);
        }

        public void LoadMultiTexAsync(ResId path, string style, int lodlevel, System.Action<TexLoaderData?> CBforReload)
        {
            // Forwards to LoadTexAsync unchanged.
            LoadTexAsync(path, style, lodlevel, CBforReload);
        }
        [System.Obsolete("已过时，请使用新的接口：LoadMultiTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforReload)")]
        public void LoadMultiTexAsync(ResId path, System.Action<TexLoaderData?> CBforReload, string style, GarreLor.LODValue lodlevel)
        {
            // Forwards to the obsolete LoadTexAsync overload, which casts lodlevel to int.
            LoadTexAsync(path, CBforReload, style,lodlevel);
        }

        /// <summary>
        /// Single-name catalogue lookup. It answers null when the result is null, empty or lacks
        /// the exact key, so callers test for a value before using it.
        /// </summary>
        public ResInfo? GetResInfoByResName(string Resname, string style)
        {
            List<string> localnames = new List<string>();
            localnames.Add(Resname);
            Dictionary<string, ResInfo> resInfo = HDLocalDataBaseComp.LocalDataBase.GetResInfoByGuid(ResourePipline.Local, localnames, style);
            if (resInfo != null && resInfo.Count > 0 && resInfo.ContainsKey(Resname))
            {
                return resInfo[Resname];
            }
            else
            {
                return null;
            }
            
        }
        /// <summary>
        /// Each guid maps to itself; a repeated guid makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, string> GetResNameByguid(string styleName, string[] guids)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var item in guids)
            {
                dic.Add(item, item);
            }
            return dic;
        }

        #region 加载资源
        /// <summary>
        /// Yields the same path as DBlocPath plus '/' plus DBName:
        /// ApplicationPath/SQLData/SqliteData followed by the sqlite suffix.
        /// </summary>
        public string GetDataBasePath()
        {
            var dbpath = ResourceProviderMgr.ApplicationPath;
            dbpath += "/SQLData";
            dbpath += "/" + CONFIGTYPE.SqliteData.ToString() + ResStrAection.RES_SUFFIX_SQLITE;
            return dbpath;
        }

        /// <summary>
        /// Asynchronous form of GetResLocalPath. The catalogue query runs through Observable.Start
        /// and its result is observed on the main thread. The stream then emits exactly one value
        /// and completes. Unlike the synchronous form, it checks File.Exists and emits null for a
        /// missing file.
        /// </summary>
        public IObservable<string> GetResLocalPath_Async(ResId id, string style, int lod)
        {
            return UniRx.Observable.CreateSafe<string>(observer =>
            {
                UniRx.Observable
                .Start(() =>
                {
                return GetResInfoByResName(id.LocalResName, style);
                })
                .ObserveOnMainThread().Subscribe(a =>
                {
                    ResInfo? resinfoInfo = a;

                    // Null is emitted both for an unknown name and for a catalogue row without a
                    // category.
                    if (resinfoInfo == null || string.IsNullOrEmpty(resinfoInfo.Value.Category))
                {
                        observer.OnNext(null);
                        observer.OnCompleted();
                        return;
                    }
                    
                    string fullpath = "";
                    var stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(style);
                    var catepath = string.Format("{0}/{1}/{2}", stylePath, resinfoInfo.Value.Category, id.LocalResName);
                    if (id.LocalResName.Contains(ResStrAection.ASSETBUNDLE))
                        fullpath = string.Format("{0}/{1}/{2}", catepath, GetLodTypeByInt(lod).ToString(), id.LocalResName);
                    else fullpath = string.Format("{0}/{1}", catepath, id.LocalResName);

                    if (!File.Exists(fullpath))
                    {
                        observer.OnNext(null);
                        observer.OnCompleted();
                    }
                    else
                    {
                        // Collapses doubled separators, such as those from a style path that ends
                        // in '/'.
                        fullpath =fullpath.Replace("//","/");
                        observer.OnNext(fullpath);
                        observer.OnCompleted();
                    }
                });
                // The returned disposable is the observer itself when it implements IDisposable,
                // and Disposable.Empty otherwise.
                return observer as IDisposable ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// Builds the path without touching the disk. The prefix always ends in '/', so the
        /// non-bundle branch yields a doubled slash that the Replace removes. Style path S,
        /// category Hair and name h1.xml give S/Hair/h1.xml//h1.xml, which becomes
        /// S/Hair/h1.xml/h1.xml. Bundle names give S/Hair/name/&lt;LOD&gt;/name.
        /// </summary>
        public string GetResLocalPath(ResId id, string style,int lod)
        {
            ResInfo? resinfoInfo = GetResInfoByResName(id.LocalResName, style);

            if (resinfoInfo == null || string.IsNullOrEmpty(resinfoInfo.Value.Category))
            {
                return null;
            }

            StringBuilder Path= new StringBuilder();
            var stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(style);
            Path.AppendFormat("{0}/{1}/{2}/",stylePath, resinfoInfo.Value.Category, id.LocalResName);
            if (id.LocalResName.Contains(ResStrAection.ASSETBUNDLE))
                Path.AppendFormat("{0}/{1}", ResourceProviderMgr.GetLodTypeByInt(lod).ToString(), id.LocalResName);
            else Path.AppendFormat("/{0}",  id.LocalResName);
            // Replaces every '//' in the builder, including any inside the style path itself.
            Path.Replace("//", "/");
            return Path.ToString();

        }
        [System.Obsolete("已过时，请使用新接口：GetResLocalPath(ResId id, string style, int lod)")]
        public string GetResLocalPath(ResId id, string style)
        {
            // Older overload; it always uses LOD 0.
            return GetResLocalPath(id,style, 0);
        }
        /// <summary>
        /// 获取logo的本地路径
        /// </summary>
        /// <param name="Logoid"></param>
        /// <param name="callback"></param>
        public string GetLogoLocalPath(ResId resid, string style, int lod)
        {
            // The logo sits next to the resource, named after its base name plus the PNG suffix.
            // Name coat.xml under category Top gives stylePath/Top/coat.xml/coat plus the suffix.
            // Null is returned for an unknown name, an empty category, an empty name, or a file
            // not on disk.
            Stopwatch sPath = new Stopwatch();
            sPath.Start();
            ResInfo? resinfoInfo = GetResInfoByResName(resid.LocalResName, style);

            if (resinfoInfo == null || string.IsNullOrEmpty(resinfoInfo.Value.Category))
            {
                return null;
            }

          
            sPath.Stop();
            if (string.IsNullOrEmpty(resid.LocalResName))
            {
                Debug.LogWarning("GetLogoLocalPath error, resid.LocalResName is null!");
                return null;
            }
            // GetFileNameWithoutExtension drops any directory part and only the last extension, so
            // a.b.xml gives a.b.
            string extension = Path.GetFileNameWithoutExtension(resid.LocalResName);
                     
            string logoname = extension + ResStrAection.RES_SUFFIX_PNG;
                
                string path = "";

                string stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(style);
                path = stylePath + "/" + resinfoInfo.Value.Category + "/" + resid.LocalResName + "/" + logoname;

                if (File.Exists(path))
                {
                    return path;
                }
                else return null;
        }
        /// <summary>
        ///   获取logo的本地路径
        /// </summary>
        /// <param name="Logoid"></param>
        /// <param name="callback"></param>
        [System.Obsolete("已过时，请使用新的接口：GetLogoLocalPath(ResId Logoid, string style, int lod)")]
        public string GetLogoLocalPath(ResId Logoid, string style)
        {
            return GetLogoLocalPath(Logoid, style, 0);
        }

        /// <summary>
        /// Recursively adds to xmllist every file under path whose extension occurs as a substring
        /// of extName, compared without regard to case. Any IO error is logged and rethrown, which
        /// ends the whole walk.
        /// </summary>
        private void GetFile(ref List<FileInfo> xmllist, string path, string extName)
        {
            try
            {
                string[] dir = Directory.GetDirectories(path); //文件夹列表  
                DirectoryInfo fdir = new DirectoryInfo(path);
                FileInfo[] file = fdir.GetFiles();
                if (file.Length != 0 || dir.Length != 0) //当前目录文件或文件夹不为空  
                {
                    foreach (FileInfo f in file) //显示当前目录所有文件  
                    {
                        if (extName.ToLower().IndexOf(f.Extension.ToLower()) >= 0)
                        {
                            xmllist.Add(f);
                        }
                    }
                    foreach (string d in dir)
                    {
                        GetFile(ref xmllist, d, extName);//递归  
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("文件访问异常->" + e);
                throw e;
            }
        }
        /// <summary>
        /// Reads one decal description: a ResourceConfig root with DecalInfo children. Each
        /// DecalInfo carries a bodyPart attribute and PositionX, PositionY, Rotation, Scale and
        /// AlphaValue elements with min, max and default attributes. Values are kept as strings
        /// joined by commas. When there are several DecalInfo elements, later ones overwrite the
        /// fields they set.
        /// </summary>
        private XMLDecalInfo DeserializeXml(string filepath, string filename)
        {
            System.IO.StreamReader str = new StreamReader(filepath);

            string xmlcontent = str.ReadToEnd();
            XmlDocument document = new XmlDocument(); //定义XML文档接口
            // With XmlResolver set to null, external references in the document are not resolved.
            document.XmlResolver = null;
            document.LoadXml(xmlcontent);
            XMLDecalInfo resultData = new XMLDecalInfo();
            if (document == null)
                return resultData;
            resultData.decalName = filename;
            resultData.style = CurRoleStyle;

            XmlNode mainNode = document.SelectSingleNode("ResourceConfig");
            foreach (XmlNode childNode in mainNode.ChildNodes)
            {
                // Child nodes other than DecalInfo are ignored.
                if (!childNode.Name.Equals("DecalInfo")) continue;

                resultData.bodypartName = (childNode as XmlElement).GetAttribute("bodyPart");

                string posXmin = "";
                string posYmin = "";
                string posXmax = "";
                string posYmax = "";

                string posXDefault = "";
                string posYDefault = "";

                foreach (XmlNode node in childNode.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "PositionX":
                            posXmin = (node as XmlElement).GetAttribute("min");
                            posXmax = (node as XmlElement).GetAttribute("max");
                            posXDefault = (node as XmlElement).GetAttribute("default");
                            break;
                        case "PositionY":
                            posYmin = (node as XmlElement).GetAttribute("min");
                            posYmax = (node as XmlElement).GetAttribute("max");
                            posYDefault = (node as XmlElement).GetAttribute("default");
                            break;
                        case "Rotation":
                            var mins = (node as XmlElement).GetAttribute("min");
                            var maxs = (node as XmlElement).GetAttribute("max");

                            // Only the first two comma-separated parts are kept, so min 10,20,30
                            // becomes 10,20. A value with fewer than two parts leaves the field
                            // unset.
                            var minv = mins.Split(',');
                            var maxv = maxs.Split(',');
                            if (minv.Length >= 2)
                                resultData.minrotationOffset = minv[0] + "," + minv[1];
                            if (maxv.Length >= 2)
                                resultData.maxrotationOffset = maxv[0] + "," + maxv[1];
                            break;
                        case "Scale":
                            var smins = (node as XmlElement).GetAttribute("min");
                            var smaxs = (node as XmlElement).GetAttribute("max");

                            var sminv = smins.Split(',');
                            var smaxv = smaxs.Split(',');
                            if (sminv.Length >= 2)
                                resultData.minscaleOffset = sminv[0] + "," + sminv[1];
                            if (smaxv.Length >= 2)
                                resultData.maxscaleOffset = smaxv[0] + "," + smaxv[1];
                            break;
                        case "AlphaValue":
                            resultData.alphaMinValue = (node as XmlElement).GetAttribute("min");
                            resultData.alphaMaxValue = (node as XmlElement).GetAttribute("max");

                            break;


                    }
                    // Position offsets are written only once all six position values are present,
                    // which happens after both PositionX and PositionY have been read. For
                    // example, x 0..1 with default 0.5 and y 2..3 with default 2.5 give
                    // minposOffset 0,2, maxposOffset 1,3 and orginPos 0.5,2.5.
                    if (!string.IsNullOrEmpty(posXmin) && !string.IsNullOrEmpty(posYmin) &&
                        !string.IsNullOrEmpty(posXmax) && !string.IsNullOrEmpty(posYmax) &&
                        !string.IsNullOrEmpty(posXDefault) && !string.IsNullOrEmpty(posYDefault))
                    {
                        resultData.minposOffset = posXmin + "," + posYmin;
                        resultData.maxposOffset = posXmax + "," + posYmax;
                        resultData.orginPos = posXDefault + "," + posYDefault;
                    }
                }

            }
            return resultData;
        }

        #endregion

        #region 资源转换工具接口
        /// <summary>
        /// Parses a LOD number from text. Null or empty text, non-numbers and values outside the
        /// accepted range fall back to LOD0 with a log entry. The accepted range runs from -1 to
        /// two less than the number of ResLod members; with four members that is -1..2. -1 is
        /// logged as a warning and then cast as it is.
        /// </summary>
        ResTransfer.ResLod GetResLODType(string LODTypeInt)
        {
            ResTransfer.ResLod lod = ResTransfer.ResLod.LOD0;
            if (LODTypeInt == null || LODTypeInt.Length == 0)
                return lod;
            int retLod = -1;
            bool convertsucessful = int.TryParse(LODTypeInt, out retLod);
            if (convertsucessful)
            {
                int lodcounts = Enum.GetValues(typeof(ResTransfer.ResLod)).Length;
                if (retLod == -1)
                {
                    Debug.LogWarning("该资源没有资源精度。");
                }
                if (retLod >= -1 && retLod < lodcounts - 1)
                {
                    return (ResTransfer.ResLod)retLod;
                }
                else
                {
                    Debug.LogError("没有找到对应的精度：" + retLod);
                }
            }
            else
            {
                Debug.LogError("LOD数值填写不规范，请填写数字。");
            }
            return lod;
        }

        /// <summary>
        /// Static forwarder, so paths built here use the same int-to-LODValue mapping as
        /// ResourceProviderMgr.
        /// </summary>
        public static GarreLor.LODValue GetLodTypeByInt(int lod)
        {
            return ResourceProviderMgr.GetLodTypeByInt(lod);
        }


        #region 动态加载
        /// <summary>
        /// 下载资源－【同步接口】
        /// </summary>
        /// <param name="requestcharacterInfo"></param>
        /// <returns></returns>
        public void DownLoadResByStyle(ResId resid, string style, int lod, GarreLor.FileCategory FileType, System.Action<GarreLor.DownloadProgress> Processdel, System.Action<DownLoadResultData> callback)
        {
            // Local resources need no download, so this only resolves the local path through
            // LoadResByGuid.
            LoadResByGuid(resid, callback, style, lod);
        }

        /// <summary>
        /// 批量资源下载任务－【同步接口】
        /// </summary>
        /// <param name="requestcharacterInfo"></param>
        /// <returns></returns>
        public void DownLoadReslistByStyle(List<ResId> guidlist, string style, int lod, GarreLor.FileCategory FileType, System.Action<float> Processdel, System.Action<List<DownLoadResultData>> callback)
        {
            // Runs one promise for each ResId, each resolving with LoadResByGuid's answer, and
            // calls back with every result once Promise.all reports them all done. Results are
            // appended in the order the answers arrive. LoadResByGuid answers before it returns,
            // so that order matches guidlist if each promise body runs when it is started.
            List<DownLoadResultData> resultdata = new List<DownLoadResultData>();
            List<IPromise> proms = new List<IPromise>();
            foreach (var item in guidlist)
            {
                Promise<object> prom = new Promise<object>((p, data) =>
                {
                    // The ResId arrives as the untyped data given to Start and is cast back here.
                    ResId guid = (ResId)data;
                    LoadResByGuid(guid, (result) =>
                    {
                        resultdata.Add(result);
                        p.Resolve(result);
                    }, style, lod);
                });
                prom.Start(item);
                proms.Add(prom);
            }
            Promise.all<object>(proms.ToArray(), (allpromise, data) =>
            {
                callback(resultdata);
            });
        }
        #endregion
        #region 加载指定路径的资源
        /// <summary>
        /// [本地路径] 异步加载assets（obj，tex，prifab。。）
        /// 之前的版本对于同步加载-全部采用fullpath-byte[]方式加载资源，目前的动态加载全部采用异步方式进行
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public void LoadAssetsAsyc(string fullpath, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            // Picks a loader from substrings of the path, checked in this order: the bundle
            // marker, then the XML, bytes and JPG suffixes, each only for an existing file. A path
            // matching none of them, or naming a missing file, answers null. The XML case loads
            // synchronously and calls back before returning; the others go through the coroutine
            // loaders.
            object[] loadObject = null;
            if (CommonUtility.CommonUtility.IsNullOrEmpty(fullpath))
            {
                UnityEngine.Debug.LogWarningFormat(CommonUtility.CommonUtility.ToRed("文件路径为空！ {0} "),fullpath);
                CBforReload(null);
            }             
            else if (fullpath.Contains(ResStrAection.ASSETBUNDLE) && File.Exists(fullpath))
            {

                try
                {
                    LoadAssetBundleAsync(fullpath, lodlevel, CBforReload);
                }
                catch (Exception exp)
                {
                    Debug.Log("!!!!!!!!!Load assets fail:" + fullpath + " error:" + exp.Message);
                    CBforReload(null);
                }
                return;

            }
            else if (fullpath.Contains(ResStrAection.RES_SUFFIX_XML) && File.Exists(fullpath))
            {
                // The loaded XmlDocument is returned as the only element of the object array.
                loadObject = new object[1];
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(fullpath);

                loadObject[0] = document;

                if (loadObject != null && loadObject.Length != 0)
                    CBforReload(loadObject);
                else
                {
                    Debug.Log("Load assets fail:" + fullpath);
                    throw new NullAssetsException("Load assets fail" + fullpath);
                }
            }
            else if (fullpath.Contains(ResStrAection.RES_SUFFIX_BYTES) && File.Exists(fullpath))
            {
                try
                {
                    if (File.Exists(fullpath))
                    {
                        HDAvartarModule.HDModuleHandle.CoroutineIns.LoadAssetByteAsync(fullpath, CBforReload);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("the file:" + fullpath + "is not exist!");
                        CBforReload(null);
                    }

                }
                catch (Exception exp)
                {
                    UnityEngine.Debug.Log(string.Format("loadfile : {0} is failed,error: {1}", fullpath, exp.Message));
                }
            }
            else if (fullpath.Contains(ResStrAection.RES_SUFFIX_JPG) && File.Exists(fullpath))
            {
                try
                {
                    HDAvartarModule.HDModuleHandle.CoroutineIns.LoadAssryPicAsync(fullpath, CBforReload);
                }
                catch (Exception exp)
                {
                    UnityEngine.Debug.Log(string.Format("loadfile : {0} is failed,error: {1}", fullpath, exp.Message));
                }
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat(CommonUtility.CommonUtility.ToRed("文件格式不存在！ {0} "), fullpath);
                CBforReload(null);
            }
        }
        /// <summary>
        /// [本地路径] 异步加载贴图接口
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="CBforReload"></param>
        public void LoadTexAsync(string fullpath, string style, int lodlevel, Action<TexLoaderData?> CBforReload)
        {
            // Textures are read through the asset bundle loader, and the first loaded object must
            // be a Texture2D. Every outcome reports bLoadFinish true. bError and errorMsg mark an
            // empty load, or a first object of another type.
            if (CommonUtility.CommonUtility.IsNullOrEmpty(fullpath))
            {
                UnityEngine.Debug.LogWarningFormat(CommonUtility.CommonUtility.ToRed("文件路径为空！ {0} "), fullpath);
               
                CBforReload(null);
            }
            else
            {
                HDAvartarModule.HDModuleHandle.CoroutineIns.LoadAssetBundleAsync(fullpath, delegate (object[] objs)
                {
                    TexLoaderData returnTextdata = new TexLoaderData();
                    returnTextdata.bError = false;
                    returnTextdata.bLoadFinish = true;
                    returnTextdata.loadObject = null;
                    returnTextdata.lod = lodlevel;
                    if (objs == null || objs.Length == 0)
                    {
                        returnTextdata.errorMsg = "资源加载为空！！";
                        returnTextdata.bError = true;
                        CBforReload(returnTextdata);
                    }
                    else
                    {
                        // The as cast yields null for any object that is not a texture, and that
                        // is reported as an error rather than thrown.
                        Texture2D tex = objs[0] as Texture2D;
                        if (tex == null)
                        {
                            returnTextdata.errorMsg = "资源解压 Texture2D！！，请检查Ab包资源";
                            returnTextdata.loadObject = null;
                            returnTextdata.bError = true;
                            CBforReload(returnTextdata);
                        }
                        else
                        {
                            returnTextdata.loadObject = tex;
                            CBforReload(returnTextdata);
                        }

                    }
                });
            }
        }
        #endregion
        #endregion
        #region 获取各级资源ID
        /// <summary>
        /// Maps a config type to its catalogue code from NDRNetWorkConfigInfo. Role-style and
        /// bone-mapping configs share one code. For FocusConfig, Woman or Man is matched without
        /// regard to case, and any other roleType, including the default empty string, selects the
        /// child code. Types not listed return null.
        /// </summary>
        public string GetResCodeID(CONFIGTYPE resType, string roleType = "")
        {
            string catecode = null;
            switch (resType)
            {
                case CONFIGTYPE.RoleStyleConfig://风格化配置文件
                    catecode = NDRNetWorkConfigInfo.RoleStyleCataCode;
                    break;
                case CONFIGTYPE.BoneMappingConfig://骨骼绑定
                    catecode = NDRNetWorkConfigInfo.RoleStyleCataCode;
                    break;
                case CONFIGTYPE.SqliteData://Sqlite数据库
                    catecode = NDRNetWorkConfigInfo.SqlCataCode;
                    break;
                case CONFIGTYPE.DMapConfigListPath:
                    catecode = NDRNetWorkConfigInfo.DmapConfigCataCode;
                    break;
                case CONFIGTYPE.ShaderConfig:
                    catecode = NDRNetWorkConfigInfo.ShaderCataCode;
                    break;
                case CONFIGTYPE.FocusConfig://骨骼配置
                    if (roleType.Equals("Woman", StringComparison.CurrentCultureIgnoreCase)) catecode = NDRNetWorkConfigInfo.WomanBoneConfigCataCode;
                    else if (roleType.Equals("Man", StringComparison.CurrentCultureIgnoreCase)) catecode = NDRNetWorkConfigInfo.ManBoneConfigCataCode;
                    else catecode = NDRNetWorkConfigInfo.ChildBoneConfigCataCode;
                    break;
            }

            return catecode;
        }
        #endregion
        #region 异步加载assets bundle的接口，以及回调

        /// <summary>
        /// 异步加载AB包，当前依赖本地IO 现已经统一更正本地IO先加载。
        /// </summary>
        /// <param name="path"></param>
        /// <param name="callback"></param>
        private void LoadAssetBundleAsync(string path, int lodlevel, ReLoadAssetCallBack callback)
        {
            // Forwards the path and callback to the shared coroutine loader.
            HDAvartarModule.HDModuleHandle.CoroutineIns.LoadAssetBundleAsync(path, callback);
        }
        #endregion

        #region 新增数据库



        /// <summary>
        /// style  Realism 当前真人风格下数据库存在的目录
        /// SQLData  
        /// SqliteData_Realism.sqlite
        /// </summary>
        /// <returns></returns>
        public string GetDataBasePath(string styleName)
        {
            //根据Realism 风格名称，读取本地SQLData目录下匹配的数据库并返回
            return GetLocalDBNameByVersion(styleName);

        }

        /// <summary>
        /// Looks for sqlite files under stylePath/SqlCataCode, subfolders included, and asks
        /// ResourceProviderMgr which versioned file to use. The result has the form
        /// catepath/name/name. When the version query yields nothing, the default name
        /// CONFIGTYPE.SqliteData_&lt;style&gt;.sqlite is used, e.g. SqliteData_Realism.sqlite for
        /// Realism. A missing folder or no sqlite files returns null.
        /// </summary>
        private string GetLocalDBNameByVersion(string styleName)
        {
            string fullpath = "";
            string catecode = NDRNetWorkConfigInfo.SqlCataCode;
            var stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(styleName);

            string catepath = string.Format("{0}/{1}", stylePath, catecode);

            if (Directory.Exists(catepath))
            {


                DirectoryInfo dir = new DirectoryInfo(catepath);
                FileInfo[] sqliteguids = dir.GetFiles("*" + ResStrAection.RES_SUFFIX_SQLITE, SearchOption.AllDirectories);
                if (sqliteguids != null && sqliteguids.Length > 0)
                {
                    List<string> guids = new List<string>();
                    foreach (var item in sqliteguids)
                    {
                        guids.Add(item.Name);
                    }
                    if (guids.Count > 0)
                    {
                        string defaultSqlName = CONFIGTYPE.SqliteData.ToString() + "_"+styleName+"."+RESTYPE.sqlite.ToString();
                        ResourceProviderMgr.GetAllResVersionInfoFinished(guids, defaultSqlName)
                      .Subscribe(a => {
                          if (a != null && a.Count > 0)
                          {

                              // A null version id leaves fullpath empty; the default name is not
                              // used in that case.
                              ResId? dbiVersionId = ResourceProviderMgr.GetResultResGuidByVersions(a);
                              if(dbiVersionId != null)
                              {
                                fullpath = catepath + "/" + dbiVersionId.Value.LocalResName + "/" + dbiVersionId.Value.LocalResName;
                                  Debug.LogFormat("读取本地数据库路径：{0}  风格名：{1} ",fullpath,styleName);
                              }
                          
                          }
                          else
                          {
                              fullpath = catepath + "/" + defaultSqlName + "/" + defaultSqlName;
                              Debug.Log("没有找到对应版本的数据库，使用默认数据库路径：" + fullpath);
                          }                       
                      });
                    }

                        // Returns whatever the subscription has assigned to fullpath by this
                        // point.
                        return fullpath;


                    }
                else
                {
                    Debug.LogWarning("本地没有数据库资源： "+catepath);
                    return null;

                }
            }
            else
            {
                Debug.LogWarning("本地数据库分类路径不存在");
                return null;
            }
        }
        #endregion

        #region 图库增加需求
        /// <summary>
        ///  获取本地分类下的文件名称，不需要在获取下级分类文件夹里面所有文件
        /// </summary>
        /// <returns></returns>
        public List<string> GetResNameByCate(string styleName, string cate)
        {
            return HDLocalDataBaseComp.LocalDataBase.GetAllResNameByCate(styleName, ResourePipline.Local, cate);
        }
        public void InitStyle(NDREnv Env, string strCachePath, string Style, DownLoadFinishedMultiStyles callback, string strUserName = null, bool isNeedUpLoad = false)
        {
            // Set before the null check, so the category node is in place even when no callback is
            // given.
            CategoryNodeName = "角色2.0";

            if (callback == null)
                return;

            callback(Style, "");

        }
        public void UpdateLocalDataBaseMulti(string stylename, UpdateDBMode mode, UpdateLocalDataBaseFinished callback)
        {
            // File-based variant of UpdateLocalDataBase: resources are the files in each category
            // folder rather than its subfolders. As there, the scan runs first so that
            // styleallitems is filled before UpdateDataBase.
            List<ResInfo> lstRes = GetLocalResMulti(stylename);
            var decallist = GetAllXMLDecal(stylename);
            HDLocalDataBaseComp.LocalDataBase.UpdateDataBase(stylename, mode, lstRes, styleallitems,
                decallist);
            callback();
        }

        public List<ResInfo> GetLocalResMulti(string stylename)
        {
            List<ResInfo> newlist = new List<ResInfo>();
            List<string> resnames = new List<string>();
            List<string> catelist = HDLocalDataBaseComp.LocalDataBase.GetAllClassify(stylename);
            var stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(stylename);

            foreach (var item in catelist)
            {
                // The category is appended with no separator, so stylePath has to end with '/' or
                // the category has to start with one.
                var dirpath = stylePath +  item;

                if (!Directory.Exists(dirpath))
                {
                    continue;
                }

                DirectoryInfo dir = new DirectoryInfo(dirpath);

                foreach (FileInfo fileinfo in dir.GetFiles())
                {
                    string extentionname = fileinfo.Extension.ToLower();
                    // Sidecar and preview files (meta, manifest, tag and PNG) and files without an
                    // extension are not counted as resources.
                    if (extentionname == ResStrAection.RES_SUFFIX_META || extentionname == ResStrAection.RES_SUFFIX_MANIFEST || extentionname == ResStrAection.RES_SUFFIX_TAG || extentionname == ResStrAection.RES_SUFFIX_PNG || extentionname=="")
                    {
                        continue;
                    }
                    ResInfo resInfo = new ResInfo();
                    resInfo.ResName = fileinfo.Name;
                    resInfo.Category = item;
                    resInfo.ResFrom = RRESFROM.Local;
                    resInfo.resStyle = stylename;

                    string[] nameArr = resInfo.ResName.Split('.');
                    string shortName = "";
                    if (nameArr.Length > 1)
                    {
                        // Removes the last dot and what follows it: a.b.prefab gives a.b, and a
                        // name without a dot stays whole.
                        shortName = resInfo.ResName.Remove(resInfo.ResName.Length - (nameArr[nameArr.Length - 1].Length + 1), nameArr[nameArr.Length - 1].Length + 1);
                    }
                    else
                    {
                        shortName = resInfo.ResName;
                    }
                    // A sidecar shortName.tag file in the same folder supplies the tags, one per
                    // line; blank lines are dropped.
                    string tagFile = dirpath + "/" + shortName + ".tag";
                    if (File.Exists(tagFile))
                    {
                        string[] taglist = File.ReadAllLines(tagFile);
                        List<string> newtaglist = new List<string>();
                        foreach (var tag in taglist)
                        {
                            if (tag != null && tag != "")
                                newtaglist.Add(tag);
                        }
                        resInfo.Tags = newtaglist;
                    }

                    if (!resnames.Contains(resInfo.ResName))
                    {
                        resnames.Add(resInfo.ResName);
                        newlist.Add(resInfo);
                    }
                    // styleallitems gets every file, even a name already present in newlist.
                    styleallitems.Add(resInfo);
                }
            }
            return newlist;
        }
        /// <summary>
        /// Collects every XML file at any depth under the decal folder of CategoryNodeName and
        /// parses each one with DeserializeXml. Returns null rather than an empty list when the
        /// folder is missing. stylePath and CategoryNodeName are joined with no separator, as in
        /// GetLocalResMulti.
        /// </summary>
        List<XMLDecalInfo> GetAllXMLDecal(string stylename)
        {
            List<XMLDecalInfo> newlist = new List<XMLDecalInfo>();
            var stylePath = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetLocalCategoryPath(stylename);

            string decalpath = stylePath + CategoryNodeName + "/贴花/";
            if (!Directory.Exists(decalpath))
                return null;
            List<System.IO.FileInfo> xmllist = new List<System.IO.FileInfo>();
            GetFile(ref xmllist, decalpath, ".xml");
            foreach (var item in xmllist)
            {
                newlist.Add(DeserializeXml(item.FullName, item.Name));
            }
            return newlist;
        }

        /// <summary>
        /// Nothing to prepare in local mode; finished is not called.
        /// </summary>
        public void InitDBMulti(string styleName, Action<string> finished)
        {
        }
        /// <summary>
        /// Nothing to fetch in local mode; finished is not called.
        /// </summary>
        public void DownLoadDB(string styleName, string DBGuid, Action<string> finished)
        {
        }
        #endregion

        private static string[] enumvalues = Enum.GetNames(typeof(GarreLor.LODValue));

    }
}
