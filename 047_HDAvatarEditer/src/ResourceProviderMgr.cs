/*
 * Acts as the single front for the avatar editor's resources. It picks a local, network or mixed
 * resource provider, initialises each requested role style through that provider, and then
 * forwards most queries and loads to it. For each style, initialisation builds the local database.
 * After that, LoadHDAvatarCommonRes resolves the common config files (from the JSON cache or by a
 * versioned name lookup), downloads them and parses them into the shared RoleStylesProxy.
 * Initialisation must finish before callers ask for config, Dmap, morph, shader or path data,
 * because those read the proxy and provider set up there.
 */
namespace HDAvatarEditer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;

    using UniRx;
    using ResTransfer;
    using GarreLor;

    using UnityEngine;


    using CommonUtility;

    /// <summary>
    /// Each instance owns one provider and one style proxy. The static CheckResInfoByCateIDMulti
    /// and initComponentFinishMultiStyle reach the live instance through
    /// HDAvartarModule.HDModuleHandle.ResMgr, so that instance must be the one that was
    /// initialised.
    /// </summary>
    public class ResourceProviderMgr
    {
        public static string locRes = "LocRes";

        /// <summary>
        /// Static and set only by the constructor, so the last instance built decides it for
        /// everyone. Until an instance exists it is empty, and the three path properties below then
        /// produce paths relative to the working directory.
        /// </summary>
        public static string ApplicationPath = "";

        /// <summary>
        /// Recomputed on every read, so it follows any later change to ApplicationPath or
        /// NetworkResourcesProvider.RoleCachePath instead of keeping the value from first use.
        /// </summary>
        public static string RandConfigSavePath
        {
            get
            {
                return ApplicationPath + NetworkResourcesProvider.RoleCachePath + "/CharacResFromNDR/RoleConfig/RandomRoleConfig/";
            }
        }

        public static string SavePath
        {
            get
            {
                return ApplicationPath + NetworkResourcesProvider.RoleCachePath + "/";
            }
        }

        public static string CreateRolePath
        {
            get
            {
                return ApplicationPath + NetworkResourcesProvider.RoleCachePath  + "/CreateRole/";
            }
        }

        /// <summary>
        /// Keyed by the ModelName attribute and filled only by LoadDmapNormalConfig. It is static
        /// and never cleared here, so loading a file that repeats a model name already present
        /// makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, List<DmapNormalInfo>> roleDmapNormalInfo = new Dictionary<string, List<DmapNormalInfo>>();

        /// <summary>
        /// Read once per type load. GetLodTypeByInt uses its length as the exclusive upper bound
        /// for accepted LOD numbers.
        /// </summary>
        private static string[] enumvalues = Enum.GetNames(typeof(LODValue));


        public string CategoryNodeName { get { return this.RProvider.CategoryNodeName; } }

        /// <summary>
        /// Set at the start of InitResProviderMgrMulti. initComponentFinishMultiStyle uses it to
        /// choose the database update mode. CheckResourceByVersionMulti and GetResCodeID use it to
        /// decide between local and server lookups.
        /// </summary>
        public ResourePipline CurResPipline { get; private set; }

        // 当前增加的公共资源风格
        public string[] MultipleStyles { get; private set; }

        /// <summary>
        /// Created on the first multi-style initialisation and reused afterwards. The getters below
        /// use ?. or null checks on it, so they return null or false before any initialisation.
        /// </summary>
        RoleStylesProxy MultiRoleStyles;

        public Dictionary<string, string> guidAndLocalPath = new Dictionary<string, string>();

        /// <summary>
        /// Replaced by every InitResProvider call that names a known pipeline. Most delegating
        /// methods below dereference it directly, so they need a completed InitResProviderMgr or
        /// InitResProviderMgrMulti call first.
        /// </summary>
        private IResourcesProvider RProvider = null;

        private Dictionary<string, OnLoadCharacterResFinished> dele_LoadCharacterData = new Dictionary<string, OnLoadCharacterResFinished>();

        public del_GetConfigFinish del_getconfigFinish = null;

        private List<KeyValuePair<string, string>> AllRoleType = new List<KeyValuePair<string, string>>();

        public List<string> RoleSaveTag = new List<string>();

        public del_LoadShoesFinish del_loadshoesFinish = null;

        /// <summary>
        /// Invoked once per style with the success flag, the style name and the error text, not
        /// once for the whole style set. A caller waiting for all styles must count the reports
        /// itself.
        /// </summary>
        public InitResMgrFinishedMulti InitFinishedMulti = null;

        public InitResMgrFinished del_InitFinieshed = null;

        public object lock_downloadCharacterData = new object();

        /// <summary>
        /// Progress runs from 0 to 1. InitModuleProgess raises initProgress to at most
        /// loadAllResFinish (0.8) based on how many guids in initResGuid have finished downloading.
        /// </summary>
        private float initProgress = 0f;

        private float loadAllResFinish = 0.8f;

        private float initConfig = 0.9f;

        private float initFinish = 1f;

        /// <summary>
        /// Guids whose download progress InitModuleProgess averages. If the list is empty, progress
        /// stays at its current value.
        /// </summary>
        private List<string> initResGuid = new List<string>();

        public Dictionary<CONFIGTYPE, List<ResId>> DicConfigTypeAndResList = new Dictionary<CONFIGTYPE, List<ResId>>();

        private GameObject _CoroutineProviderObj = null;

        public delegate void del_GetConfigFinish(Dictionary<KeyValuePair<string, string>, string> configInfo);

        public delegate void del_GetResByCategFinish(RequestCharacterInfo RCinfo);

        public delegate void del_LoadShoesFinish(GameObject shoe);

        /// <summary>
        /// Picks the base folder that the cache path properties are built on, according to the
        /// platform the code runs on.
        /// </summary>
        public ResourceProviderMgr()
        {
            if (UnityEngine.Application.isEditor)
            {
                // In the editor, dataPath ends in the project's Assets folder, so cutting at the
                // last slash leaves the project root. For example, C:/Proj/Assets becomes C:/Proj.
                ApplicationPath = UnityEngine.Application.dataPath.Remove(UnityEngine.Application.dataPath.LastIndexOf("/"));
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor || UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // A Windows standalone player uses its data folder itself as the base.
                ApplicationPath = UnityEngine.Application.dataPath;
            }
            else
            {
                // All other platforms use persistentDataPath, the writable per-application folder
                // Unity provides.
                ApplicationPath = UnityEngine.Application.persistentDataPath;
            }
        }


        /// <summary>
        /// 单风格加载
        /// 多风格加载时使用 InitResProviderMgrMulti
        /// </summary>
        /// <param name="Restype"></param>
        /// <param name="ResEnv"></param>
        /// <param name="callback"></param>
        /// <param name="roleStyle"></param>
        /// <param name="strUserName"></param>
        public void InitResProviderMgr(ResourePipline Restype, NDREnv ResEnv, InitResMgrFinished callback, string roleStyle , string strUserName = null)
        {
            // The single style is wrapped into a one-element list so this entry point shares the
            // multi-style path.
            var curRestype = Restype;
            var curEnv = ResEnv;
            List<string> styles = new List<string>();
            styles.Add(roleStyle);
            // The adapter drops the style name and error text, so callback only learns whether
            // this one style succeeded.
            InitResProviderMgrMulti(curRestype, curEnv, styles, (success,style,error)=> callback.Invoke(success), strUserName);
        }

        /// <summary>
        /// 多风格初始化
        /// </summary>
        /// <param name="Restype"></param>
        /// <param name="ResEnv"></param>
        /// <param name="styles"></param>
        /// <param name="callback"></param>
        /// <param name="strUserName"></param>
        public void InitResProviderMgrMulti(ResourePipline Restype, NDREnv ResEnv, List<string> styles, InitResMgrFinishedMulti callback, string strUserName = null)
        {
            // Pipeline, style array and callback are stored before InitResProvider runs.
            // initComponentFinishMultiStyle reads CurResPipline and InitFinishedMulti when each
            // style reports, and that can happen before this method returns.
            CurResPipline = Restype;

            MultipleStyles = styles.ToArray();

            // The proxy survives re-initialisation. InitRoleStyles is given the new style list
            // each time, together with the environment.
            if (MultiRoleStyles == null)
                MultiRoleStyles = new RoleStylesProxy();

            MultiRoleStyles.InitRoleStyles(styles, ResEnv);

            InitFinishedMulti = callback;

            // Per-style completion is routed to initComponentFinishMultiStyle, which continues
            // with the database setup for that style.
            InitResProvider(Restype, ResEnv, MultipleStyles, new DownLoadFinishedMultiStyles(initComponentFinishMultiStyle), strUserName, false);
        }

        /// <summary>
        /// 根据资源管线创建资源提供者 并初始化每个风格
        /// </summary>
        private void InitResProvider(ResourePipline Restype, NDREnv ResEnv, string[] mutliStyle, DownLoadFinishedMultiStyles callback, string strUserName = null, bool isNeedUpLoad = false)
        {
            // Each call creates a fresh provider for the chosen pipeline. MLFramework creates none
            // and leaves RProvider as it was, so the warning below appears only when no earlier
            // provider exists.
            switch (Restype)
            {
                case ResourePipline.Local:
                    RProvider = new LocalResourecesProvider();
                    break;
                case ResourePipline.Network:
                    RProvider = new NetworkResourcesProvider();
                    break;
                case ResourePipline.MixNetAndLocal:
                    RProvider = new MixResourceProvider(false);
                    break;
                case ResourePipline.MLFramework:
                    break;
            }

            if (RProvider != null)
            {
                // Each style is initialised separately, and the provider calls the callback once
                // per style. Uploading is switched off here regardless of the isNeedUpLoad
                // argument.
                MultipleStyles.ToList().ForEach(style => RProvider.InitStyle(ResEnv, ApplicationPath, style, callback, strUserName, false));
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("Initialize ResourceProvider failed!!");
            }
        }

        /// <summary>
        /// 单个风格初始化完成 初始化数据库
        /// </summary>
        /// <param name="style"></param>
        /// <param name="errorMsg"></param>
        public void initComponentFinishMultiStyle(string style, string errorMsg)
        {
            // A non-empty error ends the chain for this style. Failure is reported through
            // InitFinishedMulti, and no database is touched.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                UnityEngine.Debug.LogWarningFormat(CommonUtility.ToRed("[InitDataBaseComp] {0} error!!! {1} "), style, errorMsg);
                if (InitFinishedMulti != null)
                    InitFinishedMulti(false, style, errorMsg);
                return;
            }

            // The pipeline decides whether the database is refreshed network-first, local-first or
            // mixed. Any pipeline not listed, such as MLFramework, keeps the network-first
            // default.
            UpdateDBMode updateMode = UpdateDBMode.NetPriority;
            switch (CurResPipline)
            {
                case ResourePipline.Network:
                    updateMode = UpdateDBMode.NetPriority;
                    break;
                case ResourePipline.Local:
                    updateMode = UpdateDBMode.LocalPriority;
                    break;
                case ResourePipline.MixNetAndLocal:
                    updateMode = UpdateDBMode.MixNetAndLocal;
                    break;
            }

            UnityEngine.Debug.LogFormat(CommonUtility.ToGreen("[InitDataBaseComp] {0} "), style);
            // The path is resolved through the module's shared manager instance. The local
            // database component is opened for this style before the provider refreshes its
            // categories and updates the database contents.
            string dataBasePath = HDAvartarModule.HDModuleHandle.ResMgr.GetDataBasePath(style);
            HDLocalDataBaseComp.LocalDataBase.InitDataBaseCompMulti(style, dataBasePath);
            RProvider.UpdateCategory();
            // Success is reported only from inside the update-finished callback, so
            // InitFinishedMulti(true, ...) fires after the local database update has completed.
            RProvider.UpdateLocalDataBase(style, updateMode, new UpdateLocalDataBaseFinished(() => {

                UnityEngine.Debug.LogFormat(CommonUtility.ToGreen("[del_InitFinishedMulti] {0} "), style);
                if (InitFinishedMulti != null)
                    InitFinishedMulti(true, style, null);
            }));
        }

        /// <summary>
        /// Before the first initialisation this returns null after logging a warning. Callers must
        /// check the result.
        /// </summary>
        public RoleStylesProxy GetRoleStyleProxy()
        {
            if (MultiRoleStyles == null)
            {
                UnityEngine.Debug.LogWarningFormat("人物风格信息为空！可能为第一次初始化或初始化没有成功！");
            }
            return MultiRoleStyles;
        }

        /// <summary>
        /// Returns false with a warning when no style has been initialised, instead of failing on
        /// the missing proxy.
        /// </summary>
        public bool IsExistRoleStyle(string style)
        {
            if (MultiRoleStyles == null)
            {
                UnityEngine.Debug.LogWarningFormat("人物风格信息为空！请检查是否初始化！");
                return false;
            }
            return MultiRoleStyles.IsExistRoleStyle(style);
        }

        /// <summary>
        /// Returns null until the proxy exists, and otherwise whatever the proxy holds for the
        /// style.
        /// </summary>
        public RoleStyleConfig GetRoleStyleConfig(string style)
        {
            return MultiRoleStyles?.GetRoleStyleConfig(style);
        }

        /// <summary>
        /// Returns the per-role-type deformation configs of a style, keyed by role type name, or
        /// null before initialisation.
        /// </summary>
        public Dictionary<string, DEFORMATIONCONFIG> GetRoleConfigList(string style)
        {
            return MultiRoleStyles?.GetRoleConfigList(style);
        }

        /// <summary>
        /// Looks up one role type's deformation config inside the style. LoadCommomRes fills these
        /// entries.
        /// </summary>
        public DEFORMATIONCONFIG GetRoleConfig(string style, string roleType)
        {
            return MultiRoleStyles?.GetRoleConfigByRoleType(style, roleType);
        }

        /// <summary>
        /// 获取风格对应的数据库本地路径
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public string GetDataBasePath(string styleName)
        {
            // A database path already cached in the style's common info for the sqlite file wins,
            // and the provider is not consulted.
            CommonInfo? commonInfo = MultiRoleStyles?.GetRoleCommonInfo(styleName, HDAvartarModule.SqliteName);
            if (commonInfo.HasValue && !string.IsNullOrEmpty(commonInfo.Value.ResPath))
                return commonInfo.Value.ResPath;

            if (RProvider == null)
            {
                UnityEngine.Debug.LogWarningFormat("RProvider is null!! Please check !! ");
                return null;
            }

            // Without a cached path the provider is asked. A missing provider or an empty answer
            // both return null.
            string dataBasePath = RProvider.GetDataBasePath(styleName);
            if (string.IsNullOrEmpty(dataBasePath))
            {
                UnityEngine.Debug.LogWarningFormat("数据库本地路径信息为空! 风格： {0} ", styleName);
                return null;
            }

            // The path is cached back only when the style already had a common info entry.
            // Otherwise every call asks the provider again.
            if (commonInfo.HasValue)
            {
                CommonInfo info = commonInfo.Value;
                info.ResPath = dataBasePath;
                MultiRoleStyles.SetRoleCommonInfo(styleName, info);
            }
            return dataBasePath;
        }

        /// <summary>
        /// 加载公共资源
        /// </summary>
        /// <param name="style"></param>
        /// <param name="Finished"></param>
        [System.Obsolete("已过时，请使用新的接口：LoadHDAvartarCommonResByStyle(string style, int lod, Action Finished)")]
        private void LoadHDAvartarCommonResByStyle(string style, Action<string> Finished)
        {
            // The old overload always loads LOD 0.
            LoadHDAvartarCommonResByStyle(style,0, Finished);
        }

        /// <summary>
        /// 加载某个风格的公共资源 先下载公共配置表 再解析
        /// </summary>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        /// <param name="Finished"> 成功返回 空 否则 返回失败信息 </param>
        private void LoadHDAvartarCommonResByStyle(string style, int lod ,Action<string> Finished)
        {
            // Runs in two stages. The first resolves and downloads the common config ids; the
            // second parses the downloaded files into the style proxy. Finished receives null on
            // success and error text otherwise.
            UnityEngine.Debug.LogFormat("LoadHDAvartarCommonResByStyle !!!! {0} ", style);

            // The inner observable emits only after every requested file downloaded cleanly. On
            // any failure Finished is called directly and nothing is emitted, so the parsing stage
            // below never runs.
            var InitAndDownOb = Observable.CreateSafe<Dictionary<CONFIGTYPE, List<ResId>>>(observer => {

                // The true argument lets ids from the style's JSON cache be used directly instead
                // of the versioned lookup.
                InitCommonConfigResIDs(style, true).Subscribe(CommonResInfos => {

                    if (CommonResInfos == null)
                    {
                        string nullError = string.Format(CommonUtility.ToRed("CommonResInfos == null 该风格---{0} 公共资源初始化 失败！ "), style);
                        UnityEngine.Debug.LogFormat(nullError);
                        if (Finished != null) Finished(nullError);
                        return;
                    }

                    // All config types are flattened into one request list, and types with no ids
                    // are skipped. For example, two ShaderConfig ids and one RoleStyleConfig id
                    // give a list of three.
                    List<ResId> requestDownLoadList = CommonResInfos.Values
                        .Where(res => res != null && res.Count > 0)
                        .SelectMany(res => res)
                        .ToList();
                    requestDownLoadList.ForEach(res => UnityEngine.Debug.LogFormat(CommonUtility.ToYellow("requestDownLoadList {0} "), res.LocalResName));

                    // The whole list is downloaded in one provider call, so one result list covers
                    // every config type.
                    LoadResByGuidlist(requestDownLoadList, style, lod, results => {

                        List<ResId> downloadedIds = new List<ResId>();
                        string downloadError = "";
                        if (results.downLoadList != null && results.downLoadList.Count != 0)
                        {
                            foreach (var item in requestDownLoadList)
                            {
                                // A result matches a request when the result's Id equals the
                                // request's local name or its ResourceId equals the request's net
                                // guid. Requests with no matching result are silently dropped.
                                var downloadData = results.downLoadList.Find(id => id.Id == item.LocalResName || id.ResourceId == item.Netguid);
                                if (downloadData == null)
                                    continue;

                                if (string.IsNullOrEmpty(downloadData.Error))
                                {
                                    // Successful entries take the server's ResourceId as net guid
                                    // but keep the requested local name and type, so they can be
                                    // grouped back by name later.
                                    downloadedIds.Add(new ResId(downloadData.ResourceId, item.LocalResName, item.ResType));
                                }
                                else
                                {
                                    // Each new error is placed in front of the earlier text. With
                                    // failures E1 and then E2, the message reads E2 first and E1
                                    // after it.
                                    downloadError = string.Format("{0} netguid={1} localguid={2}  \n {3}", downloadData.Error, downloadData.ResourceId, item.LocalResName, downloadError);
                                }
                            }
                        }

                        // A single failed file fails the whole style, even if the other files
                        // downloaded.
                        if (!string.IsNullOrEmpty(downloadError))
                        {
                            if (Finished != null) Finished(downloadError);
                        }
                        else
                        {
                            // The per-type map is rebuilt to contain only the downloaded ids.
                            // Types whose files all went missing from the results disappear from
                            // it.
                            CombineResIds(downloadedIds, requestDownLoadList, ref CommonResInfos);
                            observer.OnNext(CommonResInfos);
                            observer.OnCompleted();
                        }
                    });

                }, () => {

                    UnityEngine.Debug.LogFormat(CommonUtility.ToGreen("InitAndDownOb complete ! style : {0} "), style);

                });

                return observer as IDisposable ?? Disposable.Empty;
            });

            InitAndDownOb.Subscribe(CommonResInfos => {     
                // An empty map means nothing was matched as downloaded, which is treated as
                // failure for the style.
                if (CommonResInfos == null || CommonResInfos.Count == 0)
                {
                    string tmpError = string.Format(CommonUtility.ToRed("CommonResInfos为空，或没有下载到公共资源， 该风格---{0} 公共资源初始化 失败！ "),style);
                    UnityEngine.Debug.LogFormat(tmpError);
                    if(Finished != null) Finished(tmpError);
                    return;
                }
      
                // Each config type is parsed in the dictionary's enumeration order, and the
                // results land in the shared style proxy.
                foreach (var commonRes in CommonResInfos)
                {
                    this.LoadCommomRes(style, lod, commonRes.Key, commonRes.Value);
                }

                UnityEngine.Debug.LogFormat(CommonUtility.ToRed("该风格---{0} 公共资源初始化结束！ "), style);

                // A null argument signals success to Finished.
                if (Finished != null) Finished(null);


            }, () => {

                UnityEngine.Debug.LogFormat(CommonUtility.ToGreen("HandleCommonResOb complete ! style : {0} "), style);

            });
        }

        /// <summary>
        /// 加载公共资源
        /// </summary>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        /// <returns> 成功返回 空 否则 返回失败信息 </returns>
        public System.IObservable<string> LoadHDAvatarCommonResMulti(string style, int lod)
        {
            UnityEngine.Debug.LogFormat("LoadHDAvatarCommonRes !!!! {0} ", style);

            // Emits exactly one string and then completes: the error text on failure, or null on
            // success.
            return Observable.CreateSafe<string>(observer => {

                // An empty style is rejected immediately without touching the provider.
                if (string.IsNullOrEmpty(style))
                {
                    string emptyStyleError = "LoadHDAvatarCommonResMulti error, there has empty style!!!!";
                    UnityEngine.Debug.LogWarning(emptyStyleError);
                    observer.OnNext(emptyStyleError);
                    observer.OnCompleted();
                    return observer as IDisposable ?? Disposable.Empty;
                }

                // The callback from the two-stage loader is turned into the single emission of
                // this observable.
                LoadHDAvartarCommonResByStyle(style, lod, err => {
                    observer.OnNext(err);
                    observer.OnCompleted();
                });

                return observer as IDisposable ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// 从本地XML表读取公共资源guid
        /// </summary>
        /// <param name="ndrEnv"></param>
        /// <param name="curRoleStyle"></param>
        /// <returns></returns>
        public static Dictionary<CONFIGTYPE, List<ResId>> GetHdAvatarCommonResGuidByLocalXml(NDREnv ndrEnv, string curRoleStyle)
        {
            Dictionary<CONFIGTYPE, List<ResId>> commonResGuids = new Dictionary<CONFIGTYPE, List<ResId>>();
            // For environment TestEnv and style Realism, the file read is
            // streamingAssets/HDAvatarEditer/TestEnv_Realism_CommonRes.xml.
            string xmlPath = UnityEngine.Application.streamingAssetsPath + "/HDAvatarEditer/" + ndrEnv + "_" + curRoleStyle + "_CommonRes.xml";
            if (!File.Exists(xmlPath))
            {
                UnityEngine.Debug.Log(xmlPath + "该公共资源netguid本地XML表不存在");
                // A missing file returns null, not an empty map, so callers can tell "no table"
                // apart from "table without entries".
                return null;
            }

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the file are not fetched
            // while loading.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(xmlPath);
            XmlNode rootNode = xmlDocument.DocumentElement;
            // Elements named after each CONFIGTYPE member are selected directly under the root
            // element. Types without such elements are skipped and get no key.
            foreach (CONFIGTYPE configType in Enum.GetValues(typeof(CONFIGTYPE)))
            {
                XmlNodeList typeNodes = rootNode.SelectNodes(configType.ToString());
                if (typeNodes.Count == 0)
                {
                    UnityEngine.Debug.Log("表中不存在该" + configType.ToString() + "类型节点");
                    continue;
                }

                List<ResId> resIds = new List<ResId>();
                foreach (XmlNode typeNode in typeNodes)
                {
                    // Each element must carry netguid and localguid attributes. Entries with an
                    // empty netguid are skipped, but their type still gets a list, possibly an
                    // empty one.
                    if (typeNode.Attributes["netguid"].Value == "")
                        continue;

                    // Every id from this table is typed as an XML file, with localguid used as the
                    // local resource name.
                    resIds.Add(new ResId(typeNode.Attributes["netguid"].Value, typeNode.Attributes["localguid"].Value, RESTYPE.XmlFile.ToString()));
                }
                commonResGuids.Add(configType, resIds);
            }
            return commonResGuids;
        }

        /// <summary>
        /// 从本地json表读取公共资源guid
        /// </summary>
        /// <param name="ndrEnv"></param>
        /// <param name="curRoleStyle"></param>
        /// <returns></returns>
        public static Dictionary<CONFIGTYPE, List<ResId>> GetHdAvatarCommonResGuidByLocalJson(NDREnv ndrEnv, string curRoleStyle)
        {
            Dictionary<CONFIGTYPE, List<ResId>> commonResGuids = new Dictionary<CONFIGTYPE, List<ResId>>();
            // Same naming rule as the XML variant but with a .json extension, for example
            // TestEnv_Realism_CommonRes.json.
            string jsonPath = UnityEngine.Application.streamingAssetsPath + "/HDAvatarEditer/" + ndrEnv + "_" + curRoleStyle + "_CommonRes.json";
            if (!File.Exists(jsonPath))
            {
                UnityEngine.Debug.Log("该路径下不存在对应风格和环境的公共资源json配置表：" + jsonPath);
                return null;
            }

            UnityEngine.Debug.Log("存在对应风格和环境的公共资源json配置表，读表加载公共资源：" + jsonPath);
            // The whole file is parsed in one go with LitJson. Top-level keys are config type
            // names, and each value is an array of entries.
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(File.ReadAllText(jsonPath));
            foreach (CONFIGTYPE configType in Enum.GetValues(typeof(CONFIGTYPE)))
            {
                string typeKey = configType.ToString();
                // Types absent from the file, or present with an empty array, are left out of the
                // result.
                if (!jsonData.Keys.Contains(typeKey) || jsonData[typeKey].Count == 0)
                    continue;

                List<ResId> resIds = new List<ResId>();
                for (int i = 0; i < jsonData[typeKey].Count; i++)
                {
                    LitJson.JsonData resData = jsonData[typeKey][i];
                    // A missing guid key counts as an empty string, so an entry may carry only one
                    // of the two guids.
                    string netguid = resData.Keys.Contains("netguid") ? resData["netguid"].ToString() : "";
                    string localguid = resData.Keys.Contains("localguid") ? resData["localguid"].ToString() : "";
                    // An entry is dropped only when both guids are empty.
                    if (netguid == "" && localguid == "")
                        continue;

                    resIds.Add(new ResId(netguid, localguid, RESTYPE.XmlFile.ToString()));
                }

                // Unlike the XML variant, a type whose entries were all dropped gets no key at
                // all.
                if (resIds.Count == 0)
                    continue;

                commonResGuids[configType] = resIds;
            }
            return commonResGuids;
        }


        /// <summary>
        /// 加载 DMap 法线配置表
        /// </summary>
        /// <param name="path"></param>
        public static void LoadDmapNormalConfig(string path)
        {
            // A null, empty or missing path does nothing and leaves roleDmapNormalInfo as it was.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }

            XmlDocument xmlDocument = new XmlDocument();
            XmlReaderSettings xmlReaderSet = new XmlReaderSettings();
            xmlReaderSet.IgnoreComments = true;//忽略注释
            XmlReader xmlReader = XmlReader.Create(path,xmlReaderSet);
            

            xmlDocument.Load(xmlReader);

            // The root element must be RoleInfo. Only its Model children are read, and each child
            // of a Model becomes one DmapNormalInfo.
            XmlNode xmlNode = xmlDocument.SelectSingleNode("RoleInfo");
            if (xmlNode == null)
            {
                return;
            }
            foreach (XmlElement node in xmlNode.ChildNodes)
            {
                if (node.Name == "Model")
                {
                    List<DmapNormalInfo> roleDmapNormal = new List<DmapNormalInfo>();
                    string modelname = node.GetAttribute("ModelName");
                    foreach (XmlElement ModelNode in node)
                    {
                        DmapNormalInfo dmapNormalTmp = new DmapNormalInfo();
                        string dmapname = ModelNode.GetAttribute("DmapName");
                        string dmapIndex = ModelNode.GetAttribute("DmapIndex");
                        string normalName = ModelNode.GetAttribute("normalName");
                        string normalIndex = ModelNode.GetAttribute("normalIndex");
                        // The Dmap name counts only if its file name without extension contains an
                        // underscore. For example, face_01.png splits into two parts and is
                        // accepted, while face.png gives one part and is not.
                        string[] split = Path.GetFileNameWithoutExtension(dmapname).Split('_');
                        // When the Dmap checks fail, the entry is still added below with its Dmap
                        // fields left at their defaults.
                        if (dmapname != null && dmapname.Length > 0 && dmapIndex != null && dmapIndex.Length > 0 && split != null && split.Length > 1)
                        {
                            dmapNormalTmp.index = dmapIndex;
                            dmapNormalTmp.dmapname = dmapname;
                        }                               

                        // Normal data is taken independently of the Dmap data. An empty normalName
                        // leaves the normal fields unset while normalIndex is ignored.
                        if (normalName != null && normalName.Length > 0)
                        {
                            dmapNormalTmp.normal = normalName;
                            dmapNormalTmp.normalIndex = normalIndex;
                        }

                        roleDmapNormal.Add(dmapNormalTmp);
                        
                    }

                    // Models without a name are parsed but not stored.
                    if (modelname != null && modelname.Length > 0)
                    {
                        roleDmapNormalInfo.Add(modelname, roleDmapNormal);
                    }
                }
            }
        }

        /// <summary>
        /// 从管理器中获取本地资源路径
        /// </summary>
        /// <param name="ResName"></param>
        /// <returns></returns>
        public string GetResLocalPath(ResId ResName, string style, int lod)
        {
            // Resolves where the provider keeps this resource for the given style and LOD. It
            // needs an initialised provider.
            return this.RProvider.GetResLocalPath(ResName, style, lod);
        }

        /// <summary>
        /// 从管理器中获取本地资源路径
        /// </summary>
        /// <param name="ResName"></param>
        /// <returns></returns>
        [System.Obsolete("已过时，请使用新接口：GetResLocalPath(ResId ResName, string style, int lod)")]
        public string GetResLocalPath(ResId ResName, string style)
        {
            // The old overload always asks for LOD 0.
            return GetResLocalPath(ResName, style, 0);
        }

        /// <summary>
        /// 读取骨骼调整配置xml
        /// </summary>
        /// <param name="XmlFileName"></param>
        /// <param name="listConfig"></param>
        protected void LoadBoneFocusConfig(ResId XmlFileName, string style, int lod, ref FOCUSCONFIG listConfig)
        {
            Stopwatch watch = new Stopwatch();

            // The path comes from the provider, so the file must already have been downloaded or
            // cached for this style and LOD.
            string strFileName = RProvider.GetResLocalPath(XmlFileName, style, lod);

            // The config is cleared or created before the file check, so a missing file leaves the
            // caller with an empty config rather than stale data.
            if (listConfig != null)
            {
                listConfig.Clear();
            }
            else
            {
                listConfig = new FOCUSCONFIG();
            }

            if (string.IsNullOrEmpty(strFileName) || !File.Exists(strFileName))
            {
                UnityEngine.Debug.LogWarning("LoadBoneFocusConfig fail!! " + strFileName);
                return;
            }

            XmlDocument xmlDocument = new XmlDocument();
            XmlReaderSettings xmlReaderSet = new XmlReaderSettings();
            xmlReaderSet.IgnoreComments = true;//忽略注释
            XmlReader xmlReader = XmlReader.Create(strFileName, xmlReaderSet);


            xmlDocument.Load(xmlReader);

            // The root must be FocusConfig. FocusPart children become entries of listParts, and
            // exception children become entries of listException.
            XmlNode xmlNode = xmlDocument.SelectSingleNode("FocusConfig");
            if (xmlNode == null)
            {
                return;
            }
            foreach (XmlElement node in xmlNode.ChildNodes)
            {
                //解析不同部位的调整数据
                if (node.Name == "FocusPart")
                {
                    // Each FocusPart child holds bone focus entries. They are stored below in
                    // listBoneFocus keyed by their integer type attribute.
                    FOCUSPART_FOCUSCONFIG focusPartConfig = new FOCUSPART_FOCUSCONFIG();
                    focusPartConfig.name = node.GetAttribute("Name");

                    //解析不同部位下的不同骨骼部位对应的局部骨骼数据
                    foreach (XmlElement childNode in node.ChildNodes)
                    {
                        BONEFOCUS_FOCUSCONFIG boneFocusConfig = new BONEFOCUS_FOCUSCONFIG();
                        // The type and name attributes are required. int.Parse throws when type is
                        // missing or not a number.
                        boneFocusConfig.type = int.Parse(childNode.GetAttribute("type"));
                        boneFocusConfig.name = childNode.GetAttribute("name");

                        string strDMapID = childNode.GetAttribute("DMapID");
                        if (null != strDMapID && strDMapID.Length > 0)
                        {
                            // DMapID is an optional comma list. For example, "3,7" becomes {3, 7},
                            // and an absent attribute leaves dmapID untouched.
                            string[] IDStringArray = strDMapID.Split(',');
                            boneFocusConfig.dmapID = new int[IDStringArray.Length];
                            for (int i = 0; i < IDStringArray.Length; i++)
                            {
                                boneFocusConfig.dmapID[i] = int.Parse(IDStringArray[i]);
                            }

                        }

                        //解析不同部位词下骨骼的具体数据
                        foreach (XmlElement ChildofChildNode in childNode.ChildNodes)
                        {
                            if (ChildofChildNode.Name == "Boneinfo")
                            {
                                BONEINFO_FOCUSCONFIG boneConfigInfo = new BONEINFO_FOCUSCONFIG();

                                boneConfigInfo.boneName = ChildofChildNode.GetAttribute("BoneName");
                                // Only Position, Scale and Rotation are recognised. Any other text
                                // leaves editType at its default.
                                switch (ChildofChildNode.GetAttribute("BoneEditType"))
                                {
                                    case "Position":
                                        boneConfigInfo.editType = Ajust_Type.Position;
                                        break;
                                    case "Scale":
                                        boneConfigInfo.editType = Ajust_Type.Scale;
                                        break;
                                    case "Rotation":
                                        boneConfigInfo.editType = Ajust_Type.Rotation;
                                        break;
                                }

                                foreach (XmlElement ChildofChildofChildNode in ChildofChildNode.ChildNodes)
                                {
                                    if (ChildofChildofChildNode.Name == "BoneMinValue")
                                    {
                                        // The min and max vectors are read with float.Parse, which
                                        // uses the current culture's number format.
                                        float globalx = float.Parse(ChildofChildofChildNode.GetAttribute("x"));
                                        float globaly = float.Parse(ChildofChildofChildNode.GetAttribute("y"));
                                        float globalz = float.Parse(ChildofChildofChildNode.GetAttribute("z"));

                                        boneConfigInfo.boneMinValue = new Vector3(globalx, globaly, globalz);
                                    }
                                    else if (ChildofChildofChildNode.Name == "BoneMaxValue")
                                    {
                                        float globalx = float.Parse(ChildofChildofChildNode.GetAttribute("x"));
                                        float globaly = float.Parse(ChildofChildofChildNode.GetAttribute("y"));
                                        float globalz = float.Parse(ChildofChildofChildNode.GetAttribute("z"));

                                        boneConfigInfo.boneMaxValue = new Vector3(globalx, globaly, globalz);
                                    }
                                    else if (ChildofChildofChildNode.Name == "mapInfo")
                                    {
                                        // mapInfo is a comma list of integers, for example "0,2,5"
                                        // becomes {0, 2, 5}.
                                        string value = ChildofChildofChildNode.GetAttribute("value");
                                        string[] mapInfoStringArray = value.Split(',');
                                        boneConfigInfo.mapInfo = new int[mapInfoStringArray.Length];
                                        for (int i = 0; i < mapInfoStringArray.Length; i++)
                                        {
                                            boneConfigInfo.mapInfo[i] = int.Parse(mapInfoStringArray[i]);
                                        }
                                    }
                                    else if (ChildofChildofChildNode.Name == "effectChildrenBones")
                                    {
                                        // IsEffective must read as a boolean, such as true or
                                        // false.
                                        boneConfigInfo.IsEffective = bool.Parse(ChildofChildofChildNode.GetAttribute("IsEffective"));
                                    }
                                }
                                //将当前 局部骨骼部位 的数据 存储起来
                                boneFocusConfig.listBoneInfo.Add(boneConfigInfo);
                            }
                        }
                        //将当前 不同部位情况下 的数据 存储起来
                        focusPartConfig.listBoneFocus.Add(boneFocusConfig.type, boneFocusConfig);
                    }
                    //将当前的 骨骼调整情况 存储起来
                    listConfig.listParts.Add(focusPartConfig);
                }
                else if (node.Name == "exception")//特殊部位的调整数据
                {
                    // Exception blocks repeat the FocusPart parsing, but their bone focus entries
                    // go into a plain list, so repeated type values are all kept.
                    EXCEPTION_FOCUSCONFIG exceptionFocusCig = new EXCEPTION_FOCUSCONFIG();
                    foreach (XmlElement childNode in node.ChildNodes)
                    {
                        BONEFOCUS_FOCUSCONFIG boneFocusConfig = new BONEFOCUS_FOCUSCONFIG();
                        boneFocusConfig.type = int.Parse(childNode.GetAttribute("type"));
                        boneFocusConfig.name = childNode.GetAttribute("name");

                        string strDMapID = childNode.GetAttribute("DMapID");
                        if (null != strDMapID && strDMapID.Length > 0)
                        {
                            string[] IDStringArray = strDMapID.Split(',');
                            boneFocusConfig.dmapID = new int[IDStringArray.Length];
                            for (int i = 0; i < IDStringArray.Length; i++)
                            {
                                boneFocusConfig.dmapID[i] = int.Parse(IDStringArray[i]);
                            }

                        }

                        //解析不同部位词下骨骼的具体数据
                        foreach (XmlElement ChildofChildNode in childNode.ChildNodes)
                        {
                            if (ChildofChildNode.Name == "Boneinfo")
                            {
                                BONEINFO_FOCUSCONFIG boneConfigInfo = new BONEINFO_FOCUSCONFIG();

                                boneConfigInfo.boneName = ChildofChildNode.GetAttribute("BoneName");
                                switch (ChildofChildNode.GetAttribute("BoneEditType"))
                                {
                                    case "Position":
                                        boneConfigInfo.editType = Ajust_Type.Position;
                                        break;
                                    case "Scale":
                                        boneConfigInfo.editType = Ajust_Type.Scale;
                                        break;
                                    case "Rotation":
                                        boneConfigInfo.editType = Ajust_Type.Rotation;
                                        break;
                                }

                                foreach (XmlElement ChildofChildofChildNode in ChildofChildNode.ChildNodes)
                                {
                                    if (ChildofChildofChildNode.Name == "BoneMinValue")
                                    {
                                        float globalx = float.Parse(ChildofChildofChildNode.GetAttribute("x"));
                                        float globaly = float.Parse(ChildofChildofChildNode.GetAttribute("y"));
                                        float globalz = float.Parse(ChildofChildofChildNode.GetAttribute("z"));

                                        boneConfigInfo.boneMinValue = new Vector3(globalx, globaly, globalz);
                                    }
                                    else if (ChildofChildofChildNode.Name == "BoneMaxValue")
                                    {
                                        float globalx = float.Parse(ChildofChildofChildNode.GetAttribute("x"));
                                        float globaly = float.Parse(ChildofChildofChildNode.GetAttribute("y"));
                                        float globalz = float.Parse(ChildofChildofChildNode.GetAttribute("z"));

                                        boneConfigInfo.boneMaxValue = new Vector3(globalx, globaly, globalz);
                                    }
                                    else if (ChildofChildofChildNode.Name == "mapInfo")
                                    {
                                        string value = ChildofChildofChildNode.GetAttribute("value");
                                        string[] mapInfoStringArray = value.Split(',');
                                        boneConfigInfo.mapInfo = new int[mapInfoStringArray.Length];
                                        for (int i = 0; i < mapInfoStringArray.Length; i++)
                                        {
                                            boneConfigInfo.mapInfo[i] = int.Parse(mapInfoStringArray[i]);
                                        }
                                    }
                                    else if (ChildofChildofChildNode.Name == "effectChildrenBones")
                                    {
                                        boneConfigInfo.IsEffective = bool.Parse(ChildofChildofChildNode.GetAttribute("IsEffective"));
                                    }
                                }
                                //将当前 局部骨骼部位 的数据 存储起来
                                boneFocusConfig.listBoneInfo.Add(boneConfigInfo);
                            }
                        }
                        //将当前 不同部位情况下 的数据 存储起来
                        exceptionFocusCig.listFocus.Add(boneFocusConfig);
                    }
                    //将当前的 骨骼调整情况 存储起来
                    listConfig.listException.Add(exceptionFocusCig);
                }
            }

            // The reader is closed after the whole tree has been walked.
            xmlReader.Close();
            xmlReader = null;
            xmlReaderSet = null;
            xmlDocument = null;
        }



        /// <summary>
        /// 初始化模块资源进度
        /// </summary>
        /// <returns></returns>
        public float InitModuleProgess()
        {
            // Only the download phase is measured here. Once initProgress reaches loadAllResFinish
            // it is no longer recalculated by this method.
            if (initProgress < loadAllResFinish)
            {
                int curFinishCounts = 0;
                foreach (string guid in initResGuid)
                {
                    float process = 0;
                    // Guids with a running task report that task's progress through the provider.
                    // Guids with no task are counted as already finished.
                    if (NetworkResourcesProvider.TasksGuid.ContainsKey(guid))
                    {
                        process = RProvider.loadProcess(NetworkResourcesProvider.TasksGuid[guid]);
                    }
                    else
                    {
                        process = 1.0f;
                    }
                    if (process >= 1.0)
                    {
                        curFinishCounts++;
                    }
                }

                if (initResGuid.Count != 0)
                {
                    // The finished fraction is scaled into the 0 to 0.8 range. For example, 3 of 4
                    // guids done gives 0.75 × 0.8 = 0.6.
                    initProgress = (float)curFinishCounts / (float)initResGuid.Count * loadAllResFinish;
                }
            }
            return initProgress;
        }

        /// <summary>
        /// 加载HDAvatar模块公共资源
        /// </summary>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        /// <param name="callback"> 成功返回 空 否则 返回失败信息 </param>
        public void LoadHDAvatarCommonRes(string style, int lod, Del_LoadAllConfigsFineshed callback)
        {
            // Adapts the observable to a callback: err is null on success, otherwise the failure
            // text.
            LoadHDAvatarCommonResMulti(style,lod).Subscribe(err => {

                if (callback != null)
                    callback(err);
            });
        }

        /// <summary>
        /// 获取dmap struct 信息
        /// </summary>
        /// <param name="rType"></param>
        /// <param name="fullpath"></param>
        /// <param name="configInfo"></param>
        public void GetDmapInfoByXML(ROLETYPE rType, string fullpath, ref DEFORMATIONCONFIG configInfo)
        {
            // Maps the role type to the physique used for physique-dependent Dmaps. Woman and
            // every unlisted role map to Origin, Child to Child and Man to Man.
            PHYSIQUE_TYPE sex = PHYSIQUE_TYPE.Origin;
            switch (rType)
            {
                case ROLETYPE.Child:
                    sex = PHYSIQUE_TYPE.Child;
                    break;
                case ROLETYPE.Man:
                    sex = PHYSIQUE_TYPE.Man;
                    break;
                case ROLETYPE.Woman:
                    sex = PHYSIQUE_TYPE.Origin;
                    break;
                default:
                    break;
            }
            XmlDocument RoleAgeText = new XmlDocument();
            RoleAgeText.XmlResolver = null;
            RoleAgeText.Load(fullpath);
            // The root must be DMAP_INFO. Only its DMAP children are read, and each child of a
            // DMAP is one texture variant of that Dmap.
            XmlNodeList DmapNodeList = RoleAgeText.SelectSingleNode("DMAP_INFO").ChildNodes;
            Dictionary<string, DmapInfo> dmapInfoDic = new Dictionary<string, DmapInfo>();
            foreach (XmlNode node in DmapNodeList)
            {
                DmapInfo Dinfo = new DmapInfo();
                if (node.Name == "DMAP")
                {
                    foreach (var item in node.ChildNodes)
                    {
                        Dinfo = new DmapInfo();
                        // Isphysique 0 marks a variant as physique-independent. Any other number
                        // gives it the physique chosen above.
                        int physique = int.Parse((item as XmlElement).GetAttribute("Isphysique"));
                        if (physique == 0)
                            Dinfo.physiqueType = PHYSIQUE_TYPE.None;
                        else
                            Dinfo.physiqueType = sex;
                        // The id comes from the parent DMAP element, so all variants under one
                        // DMAP share it.
                        string dmpID = (node as XmlElement).GetAttribute("id");
                        Dinfo.DmapID = dmpID;
                        Dinfo.DmapTexspath = new List<DMapTexInfo>();
                        DMapTexInfo dmapinfo = new DMapTexInfo();
                        dmapinfo.index = Dinfo.DmapID;
                        // An empty Normal attribute becomes -1, which marks a variant without a
                        // normal index.
                        dmapinfo.normalIndex = (item as XmlElement).GetAttribute("Normal") == "" ? -1 : Convert.ToInt32((item as XmlElement).GetAttribute("Normal"));
                        // isfatty 1 marks the fat-body variant. GetDmapTexInfoByID later picks
                        // between variants by this flag.
                        dmapinfo.fattyDmap = int.Parse((item as XmlElement).GetAttribute("isfatty")) == 1 ? true : false;
                        dmapinfo.DmapName = (item as XmlElement).GetAttribute("DmapName");
                        Dinfo.DmapTexspath.Add(dmapinfo);

                        string BoneFileGuid = (item as XmlElement).GetAttribute("BoneFileGuid");
                        if (!string.IsNullOrEmpty(BoneFileGuid))
                            Dinfo.DmapBoneEditName = BoneFileGuid;


                        // The first variant of an id creates the DmapInfo. Later variants only add
                        // their texture info to it, so their physique and bone file values are not
                        // kept.
                        if (dmapInfoDic.ContainsKey(dmpID))
                        {
                            dmapInfoDic[dmpID].DmapTexspath.Add(dmapinfo);
                        }
                        else
                            dmapInfoDic.Add(dmpID, Dinfo);
                    }
                }
            }
            // Results are appended, not replaced, so calling this twice on one config duplicates
            // the Dmaps. AllDmapConfig must already be a list.
            configInfo.AllDmapConfig.AddRange(dmapInfoDic.Values.ToList());
        }

        /// <summary>
        /// 根据资源id获取dmap struct 信息
        /// </summary>
        /// <param name="rType"></param>
        /// <param name="resid"></param>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        /// <param name="configInfo"></param>
        public void GetDmapInfoByXML(ROLETYPE rType, ResId resid, string style, int lod, ref DEFORMATIONCONFIG configInfo)
        {
            // Resolves the Dmap XML through the provider for the given style and LOD, then parses
            // it as above.
            string fullpath = RProvider.GetResLocalPath(resid, style, lod);
            GetDmapInfoByXML(rType, fullpath, ref configInfo);
        }

        /// <summary>
        /// 通过数据库获取年龄配置信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="rType"></param>
        /// <param name="configInfo"></param>
        public void GetModelAgeInfoByDBMulti(string styleName, ROLETYPE rType, ref DEFORMATIONCONFIG configInfo)
        {
            // Leaves the config untouched when the database has no age rows for this role type.
            List<ModelAgeTableInfo> ageTables = HDLocalDataBaseComp.LocalDataBase.GetModelAgeInfoByTypeMulti(styleName, rType);
            if (ageTables == null || ageTables.Count == 0)
                return;

            // The age range is fixed at 0 to 100 here. Each part row across all tables adds one
            // morph entry.
            ModelAgeInfo ageInfo = new ModelAgeInfo();
            ageInfo.minAge = 0;
            ageInfo.maxAge = 100;
            ageInfo.AgeMorphInfo = new List<ModelAgeMorphInfo>();
            foreach (var ageTable in ageTables)
            {
                foreach (var partInfo in ageTable.info)
                {
                    // blendWeights is recreated for every part, so after the loop it holds the
                    // five weights of the last part visited.
                    ageInfo.blendWeights = new List<KeyValuePair<string, float>>();

                    ModelAgeMorphInfo morphInfo = new ModelAgeMorphInfo();
                    morphInfo.texes = new List<KeyValuePair<string, KeyValuePair<Texture2D, Texture2D>>>();
                    morphInfo.texesPath = new List<KeyValuePair<string, KeyValuePair<string, string>>>();
                    morphInfo.BodyPart = partInfo.BodyPart;
                    morphInfo.materialName = partInfo.MatName;
                    morphInfo.dmapID = partInfo.DmapId;
                    morphInfo.morphName = "";
                    // One weight factor from the old-texture set drives all five texture slots of
                    // the part.
                    morphInfo.weight = partInfo.OldTexes.Weightfactor;

                    ageInfo.blendWeights.Add(new KeyValuePair<string, float>("_MainTex", morphInfo.weight));
                    ageInfo.blendWeights.Add(new KeyValuePair<string, float>("_BumpMap", morphInfo.weight));
                    ageInfo.blendWeights.Add(new KeyValuePair<string, float>("_DepthMap", morphInfo.weight));
                    ageInfo.blendWeights.Add(new KeyValuePair<string, float>("_SpecularMap", morphInfo.weight));
                    ageInfo.blendWeights.Add(new KeyValuePair<string, float>("_GlossinessMap", morphInfo.weight));

                    // Each slot pairs the origin texture path with the old-age texture path. The
                    // Texture2D list stays empty here and is left for loading later.
                    morphInfo.texesPath.Add(new KeyValuePair<string, KeyValuePair<string, string>>("_MainTex",
                        new KeyValuePair<string, string>(partInfo.OrginTexes.MainTex, partInfo.OldTexes.MainTex)));
                    morphInfo.texesPath.Add(new KeyValuePair<string, KeyValuePair<string, string>>("_BumpMap",
                        new KeyValuePair<string, string>(partInfo.OrginTexes.BumpTex, partInfo.OldTexes.BumpTex)));
                    morphInfo.texesPath.Add(new KeyValuePair<string, KeyValuePair<string, string>>("_DepthMap",
                        new KeyValuePair<string, string>(partInfo.OrginTexes.DepthTex, partInfo.OldTexes.DepthTex)));
                    morphInfo.texesPath.Add(new KeyValuePair<string, KeyValuePair<string, string>>("_SpecularMap",
                        new KeyValuePair<string, string>(partInfo.OrginTexes.SpecTex, partInfo.OldTexes.SpecTex)));
                    morphInfo.texesPath.Add(new KeyValuePair<string, KeyValuePair<string, string>>("_GlossinessMap",
                        new KeyValuePair<string, string>(partInfo.OrginTexes.GlossinessTex, partInfo.OldTexes.GlossinessTex)));

                    ageInfo.AgeMorphInfo.Add(morphInfo);
                }
                // With several tables, the material info of the last table is the one kept.
                ageInfo.matInfolist = ageTable.Matinfo;
            }
            // Replaces any earlier age configuration on the config.
            configInfo.AllModelAgeConfig = ageInfo;
        }

        /// <summary>
        ///  通过数据库获取公共资源
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="rType"></param>
        /// <param name="configInfo"></param>
        /// <param name="localGuids"></param>
        public void GetCommonResByDB(string styleName, ROLETYPE rType, ref DEFORMATIONCONFIG configInfo , ref List<string> localGuids)
        {
           
            // Only skin material rows are read. When there are none, the config gets no SkinMat
            // entry.
            List<CommonMatTableInfo> SkinMatRes = HDLocalDataBaseComp.LocalDataBase.GetCommonResByType(styleName, rType); 
            if (SkinMatRes != null && SkinMatRes.Count > 0)
            {
                CommonRes corepsTmp = new CommonRes();
                corepsTmp.ResType = COMMON_RES_TYPE.SkinMat.ToString();
                corepsTmp.ResList = new List<object>();
                for (int i = 0; i < SkinMatRes.Count; i++)
                {
                    CommonMat cCommonMatTmp = new CommonMat();
                    cCommonMatTmp.MatGuid = SkinMatRes[i].MatGuid;
                    // The material's owner is stored as text in each entry.
                    cCommonMatTmp.matbelong = SkinMatRes[i].MatBelong.ToString();                
                    corepsTmp.ResList.Add(cCommonMatTmp);
                }
                
                // All skin materials of the role type are grouped under the single SkinMat key.
                configInfo.CommonRes.Add(COMMON_RES_TYPE.SkinMat.ToString(), corepsTmp);
            }
        }

        /// <summary>
        /// 根据dmap是否为胖体获取dmap贴图信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="isfatty"></param>
        /// <returns></returns>
        public DMapTexInfo GetDmapTexInfoByID(DmapInfo info, bool isfatty)
        {
            // A Dmap with no texture variants yields the default DMapTexInfo instead of null.
            if (info.DmapTexspath == null || info.DmapTexspath.Count == 0)
                return default(DMapTexInfo);

            // The first variant whose fat flag equals isfatty wins. No match also yields the
            // default value.
            foreach (DMapTexInfo texInfo in info.DmapTexspath)
            {
                if (isfatty == texInfo.fattyDmap)
                    return texInfo;
            }
            return default(DMapTexInfo);
        }

        /// <summary>
        /// 根据ID获取dmap信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="roleType"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DmapInfo GetDmapInfoByID(string styleName, string roleType, string ID)
        {
            // Searches the role config's Dmap list linearly by id. It returns null when the style,
            // role type or id is unknown.
            DEFORMATIONCONFIG config = GetRoleConfig(styleName, roleType);
            if (config == null || config.AllDmapConfig == null || config.AllDmapConfig.Count == 0)
                return null;

            foreach (DmapInfo dmapInfo in config.AllDmapConfig)
            {
                if (dmapInfo.DmapID == ID)
                    return dmapInfo;
            }
            return null;
        }

        /// <summary>
        /// 根据分类和名称获取morph信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="roleType"></param>
        /// <param name="MorphPartCate"></param>
        /// <param name="MorphName"></param>
        /// <returns></returns>
        public MorphBSInfo GetMorphBSInfoByID(string styleName, string roleType, string MorphPartCate, string MorphName)
        {
            // When several entries share the category and morph name, the last one found is
            // returned. With no match the default value comes back.
            MorphBSInfo result = default(MorphBSInfo);
            DEFORMATIONCONFIG config = GetRoleConfig(styleName, roleType);
            if (config == null || config.AllMorphConfig == null || config.AllMorphConfig.Count == 0)
                return default(MorphBSInfo);

            foreach (MorphInfo morphInfo in config.AllMorphConfig)
            {
                if (morphInfo.MorphPartCate != MorphPartCate)
                    continue;

                foreach (MorphBSInfo bsInfo in morphInfo.BSinfo)
                {
                    if (bsInfo.morphName == MorphName)
                        result = bsInfo;
                }
            }
            return result;
        }

        /// <summary>
        /// 根据分类获取morph信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="roleType"></param>
        /// <param name="MorphPartCate"></param>
        /// <returns></returns>
        public MorphInfo GetMorphInfoByID(string styleName, string roleType, string MorphPartCate)
        {
            // The last morph group whose category matches wins. With no match the default value is
            // returned.
            MorphInfo result = default(MorphInfo);
            DEFORMATIONCONFIG config = GetRoleConfig(styleName, roleType);
            if (config == null || config.AllMorphConfig == null || config.AllMorphConfig.Count == 0)
                return result;

            foreach (MorphInfo morphInfo in config.AllMorphConfig)
            {
                if (morphInfo.MorphPartCate == MorphPartCate)
                    result = morphInfo;
            }
            return result;
        }

        /// <summary>
        /// 获取年龄信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="roleType"></param>
        /// <param name="ageid"></param>
        /// <returns></returns>
        public ModelAgeInfo GetAgeInfo(string styleName, string roleType, int ageid)
        {
            // The stored age config is returned only when its AgeId equals ageid. Otherwise the
            // default value is returned.
            DEFORMATIONCONFIG config = GetRoleConfig(styleName, roleType);
            if (config != null && config.AllModelAgeConfig.AgeId == ageid)
                return config.AllModelAgeConfig;

            return default(ModelAgeInfo);
        }

        /// <summary>
        /// 获取资源树状分类下的结果列表
        /// key ： 二级目录CategoryID ， List<portfolio> : 该目录下的所有资料集名
        /// </summary>
        /// <param name="categoryTags"></param>
        /// <returns></returns>
        public Dictionary<String, List<ResInfo>> GetResInfoByTags(Dictionary<string, List<string>> categoryTags, TagsRelationship TagsRelate ,string style ="Realism")
        {
            // The style defaults to Realism when the caller does not name one.
            return this.RProvider.GetResInfoByTags(categoryTags, TagsRelate, style);
        }

        /// <summary>
        /// 获取资源状态
        /// </summary>
        /// <param name="categoryTags"></param>
        /// <returns></returns>
        public Dictionary<String, List<ResInfo>> GetResInfoByStatus(Dictionary<string, List<string>> categoryTags, ResStatusMode resStatus, TagsRelationship ship, string style ="Realism")
        {
            // Filters by resource status as well as tags, through the provider.
            return this.RProvider.GetResInfoByStatus(categoryTags, resStatus, ship, style);
        }

        /// <summary>
        /// 根据指定CategoryID 获取该目录下所有资料集名
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<ResInfo>> GetResListByCates(string stylename,List<string> CategoryIDs)
        {
            // The third argument is passed to the provider as an empty string.
            return this.RProvider.GetResListByCates(CategoryIDs, stylename,"");
        }

        public List<string> GetResNameByCate(string stylename, string cate)
        {
            return this.RProvider.GetResNameByCate(stylename,cate);
        }

        /// <summary>
        /// 获取子目录集合
        /// </summary>
        /// <param name="paretncate"></param>
        /// <returns></returns>
        public List<string> getChildCate(string stylename,string paretncate)
        {
            // Returns the direct child categories of paretncate within the style.
            return this.RProvider.GetChildCates(stylename,paretncate);
        }

        /// <summary>
        /// 根据分类 获取在风格下的资源数据
        /// </summary>
        /// <param name="configDesp"></param>
        /// <param name="morphcate"></param>
        /// <param name="Localguids"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public List<MorphInfo> LoadMorphInfo(string configDesp, string morphcate, ref List<string> Localguids, string style)
        {
            List<MorphInfo> res = new List<MorphInfo>();

            // 得到morph资源子分类
            var childCates = RProvider.GetChildCates(style, morphcate);
            var needquerycates = new Dictionary<string, List<string>>();
            foreach (var morphcateChild in childCates)
            {
                var Cates = new List<string>();
                needquerycates.Add(morphcateChild, Cates);
            }
            // A null answer returns null. An empty answer returns an empty list.
            var needqueryRes = this.RProvider.GetResInfoByTags(needquerycates, TagsRelationship.TagsAnd, style);
            if (needqueryRes == null)
            {               
                UnityEngine.Debug.Log("morph 资源为空");
                return null;
            }
            foreach (var item in needqueryRes)
            {
                // Each returned category becomes one morph group, with skin type 0.
                MorphInfo morphinfoTmp = new MorphInfo();
                morphinfoTmp.skinType = 0;
                morphinfoTmp.MorphPartCate = item.Key;
                morphinfoTmp.BSinfo = new List<MorphBSInfo>();

                foreach (var resData in item.Value)
                {
                    MorphBSInfo bsInfoTemp = new MorphBSInfo();
                    // The resource name is used as path, morph name and display name alike.
                    bsInfoTemp.MorphPath = resData.ResName;
                    bsInfoTemp.morphName = resData.ResName;
                    bsInfoTemp.name = resData.ResName;
                    morphinfoTmp.BSinfo.Add(bsInfoTemp);
                }

                // When the style has a config for configDesp, the group is also appended to that
                // config's morph list. Repeated calls therefore add duplicates there.
                Dictionary<string, DEFORMATIONCONFIG> configlist = GetRoleConfigList( style );
                DEFORMATIONCONFIG defoconfig;
                if (configlist.TryGetValue(configDesp, out defoconfig))
                {
                    defoconfig.AllMorphConfig.Add(morphinfoTmp);
                }
                res.Add(morphinfoTmp);
            }
            return res;
        }

        /// <summary>
        /// 获取资源根据标签节点
        /// </summary>
        /// <param name="Cates"></param>
        /// <param name="ship"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public Dictionary<string, List<ResInfo>> GetResInfosByTagsAndCates(Dictionary<string, List<string>> Cates, TagsRelationship ship = TagsRelationship.TagsAnd, string style = "Realism")
        {
            return RProvider.GetResInfoByTags(Cates, ship, style);
        }

        /// <summary>
        /// 获取所有资源的简单信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public List<ResInfo> GetAllResInfo(string styleName)
        {
            // Reads every resource record of the style from the provider's database.
            return this.RProvider.GetAllResInfoOnDB(styleName);
        }

        /// <summary>
        /// 获取resTitle相同的 resinfo
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public List<ResInfo> GetResinfoByTitle(string styleName, List<ResInfo> res)
        {
            return this.RProvider.GetResinfoByTitle(styleName, res);
        }

        /// <summary>
        /// 根据GUID获取资源详细信息
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public Dictionary<ResId, ResInfo> GetResInfoByGuid(List<ResId> guids, string style = "Realism")
        {
            // Returns detailed records keyed by the requested ids.
            return this.RProvider.GetResInfoByGuid(guids, style);
        }

        /// <summary>
        /// 根据远程资源guid获取本地名称
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="netguids"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetLocalNameByNetguids(string styleName, List<string> netguids)
        {
            // Maps net guids to local names through the style's local database.
            return HDLocalDataBaseComp.LocalDataBase.GetLocalGuidsByNetGuid(styleName, netguids.ToArray());
        }

        /// <summary>
        /// 根据名称获取资源详细信息
        /// </summary>
        /// <param name="ResName"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public ResInfo? GetResInfoByResName(string ResName, string style)
        {
            // Returns null when the provider has no resource by that name in the style.
            // CheckResourceByVersionMulti relies on this.
            return this.RProvider.GetResInfoByResName(ResName, style);
        }

        public void ReloadTex(List<string> path, Action<System.Object[]> CBforReload, String style = "Realism")
        {
        }
       
        public string GetLogoLocalPath(ResId id, string style, int lod)
        {
            // Asks the provider where the preview or logo image of the resource is stored.
            return this.RProvider.GetLogoLocalPath(id, style, lod);
        }

        /// <summary>
        /// 获取本地资源路径
        /// </summary>
        /// <param name="id"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        [System.Obsolete("已过时，请使用新接口：GetLogoLocalPath(ResId id, string style, int lod)")]
        public string GetLogoLocalPath(ResId id, string style)
        {
            // The old overload always asks for LOD 0.
            return GetLogoLocalPath(id, style, 0);
        }

        /// <summary>
        /// 获取本地资源名称
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="guids"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetResNameByguid(string styleName, string[] guids)
        {
            // Maps the given guids to local resource names for the style.
            return this.RProvider.GetResNameByguid(styleName, guids);
        }

        /// <summary>
        /// morph 贴花偏移量
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="decalinfoname"></param>
        /// <returns></returns>
        public List<DecalOffsetInfo> GetDecalOffsetInfo(string styleName, string decalinfoname)
        {
            // Returns the decal offset rows that the local database stores under decalinfoname.
            return HDLocalDataBaseComp.LocalDataBase.GetDecalInfo(styleName, decalinfoname);
        }

        /// <summary>
        /// 获取角色相关的资源id
        /// </summary>
        /// <param name="Roleguid"></param>
        /// <param name="callback"></param>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        [System.Obsolete("已过时，请使用新接口：CharacterFactory.GetRolePartsIds(ResId Roleguid, Action<List<ResId>> callback, string style, int lod)")]
        public void GetRoleAllguid(ResId Roleguid, Action<List<ResId>> callback, string style, int lod)
        {
            // The style parameter is not passed on. Only the id, LOD and callback reach
            // CharacterFactory.
            CharacterFactory.GetRolePartsIds(Roleguid, lod, callback);
        }

        /// <summary>
        /// 获取logo资源路径
        /// </summary>
        /// <param name="Resid"></param>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        /// <returns></returns>
        public string GetLogoResPath(ResId Resid, string style, int lod)
        {
            // Same provider call as GetLogoLocalPath.
            return this.RProvider.GetLogoLocalPath(Resid, style, lod);
        }

        /// <summary>
        /// 版本号从大到小排序
        /// </summary>
        /// <param name="versions"></param>
        public static void VersionSort(ref List<System.Version> versions)
        {
            // Exchange sort into descending order. For [1.0, 2.1, 1.5]: pass a=0 swaps in 2.1,
            // giving [2.1, 1.0, 1.5]; pass a=1 swaps 1.0 and 1.5, giving [2.1, 1.5, 1.0].
            for (int a = 0; a < versions.Count; a++)
            {
                for (int b = a + 1; b < versions.Count; b++)
                {
                    if (versions[a] < versions[b])
                    {
                        System.Version tmp = versions[a];
                        versions[a] =  versions[b] ;
                        versions[b] = tmp;
                    }
                }
            }
        }


        #region Shader相关信息

        /// <summary>
        /// 通过Shader名称获取对应的Property信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="shadername"></param>
        /// <returns></returns>
        public  List<string> GetShaderProptery(string styleName, string shadername)
        {
            List<string> previewMorphsInfos = new List<string>();

            RoleStyleConfig styleConfig = GetRoleStyleConfig(styleName);
            if (styleConfig == null)
                return previewMorphsInfos;

            // Shader data comes from the style's parsed ShaderConfig, which LoadShaderConfigMulti
            // stored.
            var Shadersinfos = styleConfig.ShaderConfigs.ToList();

            if (Shadersinfos == null || Shadersinfos.Count == 0)
            {
                UnityEngine.Debug.LogWarning("没有找到Shader信息，检查是否存在并读取成功Shader配置表");

                return previewMorphsInfos;
            }

            // Names are compared ordinally, so case must match. A missing shader comes back as the
            // default value with an empty name.
            var ShaderInfos = Shadersinfos.Find(i => i.ShaderName.Equals(shadername, StringComparison.Ordinal));
            // The empty-name check is how a failed Find is detected, and the result then stays
            // empty.
            if (!string.IsNullOrEmpty(ShaderInfos.ShaderName) && ShaderInfos.Propertys != null)
            {
                foreach (var property in ShaderInfos.Propertys)
                {
                    previewMorphsInfos.Add(property.PropertyName);
                }
            }

          
            return previewMorphsInfos;
        }

        /// <summary>
        /// 根据Shader相关信息获取某个Channel的Property
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="channelname"></param>
        /// <param name="shadername"></param>
        /// <returns></returns>
        public  string GetPropertyByChannel(string styleName, string channelname, string shadername)
        {
            // The result is null when there is no style, no shader config, or the shader has no
            // properties. It is an empty string when no property uses the channel.
            string prop = "";
            RoleStyleConfig styleConfig = GetRoleStyleConfig(styleName);
            if (styleConfig == null)
                return null;

            ShaderInfo[] Shadersinfos = styleConfig.ShaderConfigs;

            if (Shadersinfos == null || Shadersinfos.Length == 0)
            {
                UnityEngine.Debug.LogWarning("没有找到Shader信息，检查是否存在并读取成功Shader配置表");

                return null;
            }

            // A shader that is not found yields the default value with null properties, which the
            // next check turns into null.
            var ShaderInfos = Shadersinfos.ToList().Find(s => s.ShaderName == shadername);
            if (ShaderInfos.Propertys == null || ShaderInfos.Propertys.Length == 0)
            {
                return null;
            }
            // The first property bound to the channel is taken.
            var proinfo = ShaderInfos.Propertys.ToList().Find(p => p.Channel == channelname);

            if (!string.IsNullOrEmpty(proinfo.PropertyName))
                prop = proinfo.PropertyName;

            return prop;
        }

        /// <summary>
        /// 根据材质球类型 返回该类型下的 shadername 与他的property
        /// Stickerbone  :  Body_surfaceStickerDecal_Bone  , Face_surfaceStickerDecal_Bone , Head_surfaceStickerDecal_Bone , RArm_surfaceStickerDecal_Bone , LArm_surfaceStickerDecal_Bone 
        /// var        ： Clothes_Clothes_surfaceStickerDecal_Bone  , Plate_Plate_surfaceStickerDecal_Bone 
        /// 
        /// "surfaceStickerHair_Bone" : { "Hat_Hat_surfaceStickerHair_Bone" ,"Head_surfaceStickerHair_Bone" }
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="MatType"></param>
        /// <returns></returns>
        public  Dictionary<string, List<string>>  GetShaderInfos(string styleName,string MatType)
        {

            Dictionary<string, List<string>> shaderinfos = new Dictionary<string, List<string>>();

            RoleStyleConfig styleConfig = GetRoleStyleConfig(styleName);
            if (styleConfig == null)
                return shaderinfos;

            ShaderInfo[] Shadersinfos = styleConfig.ShaderConfigs;

            if (Shadersinfos == null || Shadersinfos.Length == 0)
            {
                UnityEngine.Debug.LogWarning("没有找到Shader信息，检查是否存在并读取成功Shader配置表");

                return shaderinfos;
            }

            // Groups property names by shader, keeping only properties whose MatType matches.
            // Shaders with no matching property are left out.
            foreach (var shader in Shadersinfos)
            {
                string shaderName = shader.ShaderName;
                foreach (var property in shader.Propertys)
                {
                    string propertyName = property.PropertyName;
                    if (property.MatType == MatType)
                    {
                        // Repeated property names under one shader are stored once.
                        if (shaderinfos.ContainsKey(shaderName))
                        {
                            if (!shaderinfos[shaderName].Contains(propertyName))
                            {
                                shaderinfos[shaderName].Add(propertyName);
                            }
                        }
                        else {
                            List<string> propertyNames = new List<string>();
                            propertyNames.Add(propertyName);
                            shaderinfos.Add(shaderName, propertyNames);
                        }
                    }
                }
            }

            return shaderinfos;
        }



        #endregion

        /// <summary>
        /// 获取公共资源结构
        /// </summary>
        /// <param name="style"></param>
        /// <param name="isUseLocalJson"></param>
        public System.IObservable<Dictionary<CONFIGTYPE, List<ResId>>> InitCommonConfigResIDs(string style, bool isUseLocalJson)
        {
            return Observable.CreateSafe<Dictionary<CONFIGTYPE, List<ResId>>>(observer => {

                // Built as a map from config type to the ids to download for the style.
                Dictionary<CONFIGTYPE, List<ResId>> CommonResInfos = new Dictionary<CONFIGTYPE, List<ResId>>();

                foreach (CONFIGTYPE configType in Enum.GetValues(typeof(CONFIGTYPE)))
                {
                    // The database file is skipped here. It is handled during initialisation
                    // instead.
                    if (configType == CONFIGTYPE.SqliteData)
                    {
                        continue;
                    }
                    List<ResId> resNameList;
                    // ret is true only when the style's JSON cache lists this type. Otherwise
                    // resNameList holds names generated by the naming rule.
                    var ret = GetCommonResName(style, configType, isUseLocalJson, out resNameList);
                    if (ret)
                    {
                        //  如果找到了对应json 则直接加入
                        resNameList.ForEach(reslocalname => {

                            if (CommonResInfos.ContainsKey(configType))
                                CommonResInfos[configType].Add(reslocalname);
                            else
                                CommonResInfos.Add(configType, new List<ResId>() { reslocalname });
                        });
                    }
                    else
                    {
                        // 没有json缓存时 按版本号查找资源 找不到则直接使用无版本号资源名
                        resNameList.ForEach(resname => {

                            // Each generated name is looked up by module version. A null result
                            // means no versioned match was found.
                            GetResIDByVersion(style, resname.LocalResName, configType).Subscribe(resid => {
                                ResId tmp;
                                if (resid != null)
                                {
                                    tmp = resid.Value;
                                }
                                else
                                {
                                    // The unversioned generated name, with an empty net guid, is
                                    // used as a fallback.
                                    UnityEngine.Debug.LogFormat(CommonUtility.ToRed("没有找到版本号信息 直接用无版本号资源名 : {0} "), resname.GetidInfoforPrint());
                                    tmp = resname;
                                }
                                if (CommonResInfos.ContainsKey(configType))
                                    CommonResInfos[configType].Add(tmp);
                                else
                                    CommonResInfos.Add(configType, new List<ResId>() { tmp });
                            });
                        });

                    }
                }

                // The map is emitted when the loop ends. Lookups that report later still add into
                // this same map instance.
                observer.OnNext(CommonResInfos);
                observer.OnCompleted();

                return  observer as IDisposable ?? Disposable.Empty;

            });

           

        }

        /// <summary>
        /// 根据style获取内置公共资源名称 是否使用 本地json缓存
        /// </summary>
        /// <param name="style"></param>
        /// <param name="comResType"></param>
        /// <param name="isUseLocalJson"></param>
        /// <param name="resNameList"></param>
        /// <returns></returns>
        private bool GetCommonResName(string style, CONFIGTYPE comResType, bool isUseLocalJson ,out List<ResId> resNameList)
        {
            resNameList = new List<ResId>();
            // The proxy must exist, so this needs a completed style initialisation.
            var CommonResInfos = MultiRoleStyles.GetCommonResGuid(style);
            // The cache is used only when the caller allows it and the style's cache has this
            // type. The list is copied, so later changes do not touch the cache.
            if(CommonResInfos != null && CommonResInfos.ContainsKey(comResType) && isUseLocalJson)
            {
                resNameList = CommonResInfos[comResType].Select(res => res).ToList();
                return true;
            }
            else
            {
                // 会存在不同风格里面配置的公共资源类型不相同
                resNameList.AddRange( this.GetCommonResNameWithOutJsonCache(style,comResType));

                return false; 
            }
        }

        /// <summary>
        /// 不使用json缓存时 按命名规则生成公共配置表资源名
        /// </summary>
        /// <param name="style"></param>
        /// <param name="comResType"></param>

        private List<ResId> GetCommonResNameWithOutJsonCache(string style, CONFIGTYPE comResType )
        {
            List<ResId> resIds = new List<ResId>();
            string resName = null;
            // Dmap and focus configs exist once per role type. Every other type has one file per
            // style.
            if (comResType == CONFIGTYPE.DMapConfigListPath || comResType == CONFIGTYPE.FocusConfig)
            {
                foreach (ROLETYPE roleType in Enum.GetValues(typeof(ROLETYPE)))
                {
                    // Max is skipped, so every other ROLETYPE member gets one name.
                    if (roleType == ROLETYPE.Max)
                        continue;

                    if(comResType == CONFIGTYPE.DMapConfigListPath)
                    {
                        // For Woman in style Realism this gives
                        // Woman_DMapConfigListPath_Realism.xml.
                        resName = string.Format("{0}_{1}_{2}{3}", roleType.ToString(), comResType.ToString(), style, ".xml");
                    }
                    else if(comResType == CONFIGTYPE.FocusConfig)
                    {
                        // Focus names use the lower-case role type and no style, for example
                        // woman_FocusConfig.xml.
                        resName = string.Format("{0}_{1}{2}", roleType.ToString().ToLower(), comResType.ToString(), ".xml");
                        
                    }
                    // Generated ids carry no net guid, only a local name typed as an XML file.
                    var resId = new ResId("", resName, RESTYPE.XmlFile.ToString());
                    resIds.Add(resId);
                }
            }
            else
            {
                // For ShaderConfig in style Realism this gives ShaderConfig_Realism.xml.
                resName = string.Format("{0}_{1}{2}", comResType.ToString(),style, ".xml");
                var resId = new ResId("", resName, RESTYPE.XmlFile.ToString());
                resIds.Add(resId);
            }
            return resIds;
        }

        /// <summary>
        /// 返回指定版本号 没有找到版本号返回null
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="resName"></param>
        /// <param name="resType"></param>
        /// <returns></returns>
        private System.IObservable<ResId?> GetResIDByVersion(string styleName, string resName, CONFIGTYPE resType)
        {
            // Relays the first value from CheckResourceByVersionMulti and then completes.
            return Observable.CreateSafe<ResId?>(observer => {
                CheckResourceByVersionMulti(styleName, resName,resType).Subscribe(resInfo => {

                    observer.OnNext(resInfo);
                    observer.OnCompleted();

                });

                return observer as IDisposable ?? Disposable.Empty;

            });
        }

        /// <summary>
        /// 检查资源是否和当前版本匹配 没有匹配到返回null  
        /// 
        /// A 通过资源名加当前版本号 查找资源
        /// B 通过CategoryID 获取该分类下的资源名
        /// C 分割字符串 通过解析 文件名 获取版本号 和 当前版本最近
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="resName"></param>
        /// <param name="resType"></param>
        /// <returns></returns>
        public System.IObservable<ResId?> CheckResourceByVersionMulti(string styleName, string resName, CONFIGTYPE resType)
        {
            return Observable.CreateSafe<ResId?>(observer => {

                if (resName == null || resName.Length < 0)
                {
                    observer.OnNext(null);
                    observer.OnCompleted();
                    return observer as IDisposable ?? Disposable.Empty;
                }

                
                // 组合带版本号的资源名
                string resnewname = Path.GetFileNameWithoutExtension(resName)
                    + "_" + HDAvartarModule.HDAvartarModuleVersions.ToString()
                    + Path.GetExtension(resName);
                // The module version is inserted before the extension. For example,
                // ShaderConfig_Realism.xml becomes ShaderConfig_Realism_<version>.xml.
                UnityEngine.Debug.LogFormat("[CheckResourceByVersionMulti] 检查版本 : {0} //// {1} ",  resnewname, styleName);
                var resInfo = GetResInfoByResName(resnewname, styleName);
                if (resInfo != null)
                {
                    // In the local pipeline, a hit is returned with an empty net guid, because
                    // local resources are found by name.
                    if (CurResPipline == ResourePipline.Local)
                    {
                         var rets1 = new ResId("", resInfo.Value.ResName, RESTYPE.XmlFile.ToString());
                        observer.OnNext(rets1);
                        observer.OnCompleted();
                        return observer as IDisposable ?? Disposable.Empty;
                        
                    }

                    // 查到 匹配版本资源
                    if (!string.IsNullOrEmpty(resInfo.Value.Resguid))
                    {
                        var rets = new ResId?(new ResId(resInfo.Value.Resguid, resInfo.Value.ResName, RESTYPE.XmlFile.ToString()));
                        UnityEngine.Debug.LogFormat("[CheckResourceByVersionMulti] 当前版本资源存在 直接使用 Netguid:{0} localguid:{1} //// {2} ", rets.Value.Netguid, rets.Value.LocalResName, styleName);
                        observer.OnNext(rets);
                        observer.OnCompleted();
                        return observer as IDisposable ?? Disposable.Empty;
                    }
                }       

                // 没有找到当前版本资源 按分类查找最近版本号资源
                var CategoryID = RProvider.GetResCodeID(resType, GetRoleTypeByFocusName(Path.GetFileNameWithoutExtension(resName)));
                if (CategoryID != null && CategoryID.Length > 0)
                {
                    // Lists every resource name in that category, to be parsed for version
                    // suffixes.
                    var resNames = GetResNameByCate(styleName, CategoryID);
                    // 查询的分类的资源 为空 查看查询分类是否正确
                    if (resNames.Count > 0)
                    {
                        // Keeps only names equal to resName once the version suffix is removed,
                        // and pairs each with its parsed version.
                        GetAllResVersionInfoFinished(resNames, resName).Subscribe( resVersions => {

                            if (resVersions != null && resVersions.Count > 0)
                            {

                                // Chooses the exact module version, or else the newest version
                                // below it.
                                var ret = GetResultResGuidByVersions(resVersions);

                                UnityEngine.Debug.LogFormat("[CheckResourceByVersionMulti] 当前版本号资源不存在 获取最近版本号资源 : {0} //// {1} ", ret.HasValue ? ret.Value.LocalResName : null, styleName);

                                observer.OnNext(ret);
                                observer.OnCompleted();
                            } 

                        });
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("数据库中没有" + CategoryID + "该分类下的数据");
                    }
                }


                // Emits null as the fallback for when no exact or category match was found.
                observer.OnNext(null);
                observer.OnCompleted();
                return observer as IDisposable ?? Disposable.Empty;


            });
        }

        /// <summary>
        /// 根据FocusName 解析出人物类型字段
        /// </summary>
        /// <param name="LocalResName"></param>
        /// <returns></returns>
        private string GetRoleTypeByFocusName(string LocalResName)
        {
            // For a non-null name, Split always yields at least one element. Null therefore comes
            // back only for a null name, and otherwise the first segment is returned.
            var nameSplit = LocalResName?.Split(new char[] { '_' });
            if (nameSplit == null || nameSplit.Length == 0)
            {
                UnityEngine.Debug.LogWarningFormat("dmap common res error!!");
                    return null;
            }
            else
            {
                return nameSplit[0];
            }
        }

        /// <summary>
        /// 返回资源分类ID
        /// </summary>
        /// <param name="resType"></param>
        /// <param name="roleType"></param>
        /// <returns></returns>
        public string GetResCodeID(CONFIGTYPE resType, string roleType ="")
        {

            string ret = null;
            // Category ids exist only for network-backed pipelines. The local pipeline gets null.
            if (CurResPipline == ResourePipline.Network || CurResPipline == ResourePipline.MixNetAndLocal)
            {
                switch (resType)
                {

                    case CONFIGTYPE.RoleStyleConfig:

                        return NDRNetWorkConfigInfo.RoleStyleCataCode;
                    case CONFIGTYPE.BoneMappingConfig:
                        return NDRNetWorkConfigInfo.RoleStyleCataCode;
                    case CONFIGTYPE.FocusConfig:

                        // Focus configs are per role. With no role given, the break leads to null.
                        if (string.IsNullOrEmpty(roleType)) {
                            break;
                        }

                        // The match ignores case. Any role other than Woman or Man falls to the
                        // child bone category.
                        if (roleType.Equals("Woman", StringComparison.CurrentCultureIgnoreCase))
                            return NDRNetWorkConfigInfo.WomanBoneConfigCataCode;
                        else if (roleType.Equals("Man", StringComparison.CurrentCultureIgnoreCase))
                            return NDRNetWorkConfigInfo.ManBoneConfigCataCode;
                        else
                            return NDRNetWorkConfigInfo.ChildBoneConfigCataCode;

                    // The database category depends on whether the environment is the test one.
                    case CONFIGTYPE.SqliteData:
                        if (NDRNetWorkConfigInfo.ndrEnv == NDREnv.TestEnv)
                        {
                            return NDRNetWorkConfigInfo.SqlCataCode_Test;
                        }
                        else
                        {
                            return NDRNetWorkConfigInfo.SqlCataCode_Formal;
                        }

                    case CONFIGTYPE.DMapConfigListPath:
                        return NDRNetWorkConfigInfo.DmapConfigCataCode;
                    case CONFIGTYPE.ShaderConfig:
                        return NDRNetWorkConfigInfo.ShaderCataCode;
                }
            }

            return ret;
        }

        /// <summary>
        /// 从资源名中解析版本号 返回与resName同名的资源版本信息
        /// </summary>
        /// <param name="resDataInfos"></param>
        /// <param name="resName"></param>
        /// <returns></returns>
        public static System.IObservable<List<ResVersionInfo>> GetAllResVersionInfoFinished(List<string> resDataInfos, string resName)
        {
            return Observable.CreateSafe<List<ResVersionInfo>>(observer => {

                // Scans the given names, keeps those that carry a version suffix for resName, and
                // emits them together in one list.
                List<Version> versions = new List<Version>();

                List<ResVersionInfo> resVersions = new List<ResVersionInfo>();

                resDataInfos.ForEach(resData => {

                    if (!string.IsNullOrEmpty(resData))
                    {
                        // 取得 文件名
                        string localResName = resData;
                        // Only the part after the last slash is used, so names may include
                        // folders.
                        int characterIndex = localResName.LastIndexOf("/");
                        string result = localResName.Substring(characterIndex + 1);
                        // The version is the text after the last underscore with its extension
                        // cut. For example, Woman_FocusConfig_1.2.3.xml gives 1.2.3.
                        int underLineIndex = result.LastIndexOf("_");
                        string Version = Path.GetFileNameWithoutExtension(result.Substring(underLineIndex + 1));
                        // Accepts only one digit per field, with a non-zero major, such as 1.2.3.
                        // A value like 1.10.0 is ignored.
                        string vPattern = @"(^([1-9]{1})\.([0-9]{1})\.([0-9]{1})$)";
                        Regex r = new Regex(vPattern);
                        if (r.IsMatch(Version))
                        {
                            // 匹配成功
                            MatchCollection matchResults = r.Matches(Version);
                            foreach (Match item in matchResults)
                            {
                                // Removing _1.2.3 leaves Woman_FocusConfig, which must equal
                                // resName without its extension.
                                string tmpresName = Path.GetFileNameWithoutExtension(result.Replace("_" + item.Value, ""));

                                if (tmpresName.Equals(Path.GetFileNameWithoutExtension(resName)))
                                {
                                    ResVersionInfo resInfo = new ResVersionInfo();
                                    // The full listed name becomes the local name, with no net
                                    // guid.
                                    resInfo.resGuid = new ResId("", resData, RESTYPE.XmlFile.ToString());
                                    resInfo.resVersion = new System.Version(item.Value);
                                    resVersions.Add(resInfo);
                                }
                            }

                        }
                    }
                });

                observer.OnNext(resVersions);
                observer.OnCompleted();

                return observer as IDisposable ?? Disposable.Empty;

            });
        }
        /// <summary>
        /// One candidate file and the version parsed from its name.
        /// </summary>
        public struct ResVersionInfo
        {
            public ResId resGuid;
            public Version resVersion;
        }

        /// <summary>
        /// 返回与当前模块版本相同的资源 没有则返回小于该版本的最近版本资源
        /// </summary>
        /// <param name="ResVersionInfos"></param>
        /// <returns></returns>
        public static ResId? GetResultResGuidByVersions( List<ResVersionInfo> ResVersionInfos)
        {
            if (ResVersionInfos == null || ResVersionInfos.Count == 0)
                return null;

            ResId? result = null;
            var ResVersions = ResVersionInfos.Select(info => info.resVersion).ToList();
            // 获取最近版本号的资源
            if (ResVersions.Count > 0)
            {
                // An exact match with the module version wins, and the first such candidate is
                // taken.
                if (ResVersions.Contains(HDAvartarModule.HDAvartarModuleVersions))
                {
                    var retGuid = ResVersionInfos.Where(info => info.resVersion == HDAvartarModule.HDAvartarModuleVersions).
                        Select(v => v.resGuid).
                        FirstOrDefault();
                    result = retGuid;
                }
                else
                {
                    // 取得最近版本号
                    ResVersions.Sort((a, b) =>
                    {
                        // Descending order, so the first entry below the module version is the
                        // closest lower one. With 2.0.0, 1.2.5 and 1.1.0 against a module version
                        // of 1.3.0, the choice is 1.2.5.
                        if (a > b)
                        { return -1; }
                        else
                        {
                            if (a < b)
                            { return 1; }
                            else
                            {
                                return 0;
                            }
                        }

                    });
                    int index = -1;
                    // When every candidate is newer than the module, index stays -1 and the result
                    // is null.
                    for (int i = 0; i < ResVersions.Count; i++)
                    {
                        if (ResVersions[i] < HDAvartarModule.HDAvartarModuleVersions)
                        {
                            index = i;
                            break;
                        }
                    }

                    if (index != -1)
                    {
                        // Among candidates with the chosen version, the first in the original list
                        // order is returned.
                        var retGuid = ResVersionInfos.Where(info => info.resVersion == ResVersions[index]).
                            Select(v => v.resGuid).
                            FirstOrDefault();
                        result = retGuid;
                    }
                }   
            }

            return result;
        }

        /// <summary>
        /// 按sqlite分类查找最近版本号的数据库资源
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public static System.IObservable<ResId?> CheckResInfoByCateIDMulti(string styleName)
        {
            return Observable.CreateSafe<ResId?>(observer => {

                // The database file is named after the sqlite file without extension, followed by
                // _ and the style.
                string resName = string.Format("{0}_{1}", Path.GetFileNameWithoutExtension(HDAvartarModule.SqliteName), styleName);
                // Uses the module's shared manager, so the result follows its current pipeline.
                // The local pipeline yields null and ends here.
                string CategoryID = HDAvartarModule.HDModuleHandle.ResMgr.GetResCodeID(CONFIGTYPE.SqliteData, "");
                if (CategoryID == null)
                {
                    observer.OnNext(null);
                    observer.OnCompleted();
                    return observer as IDisposable ?? Disposable.Empty;
                }

                // The server source tag is built from the lower-cased style, so Realism gives
                // plain "source".
                string sourceName = GetSourceTag(ResFileType.SOURCE.ToString(), styleName.ToLower(), "");
                UnityEngine.Debug.LogFormat("download source name {0} CurRoleStyle : {1} ", sourceName, styleName);

                List<ResVersionInfo> resVersionInfos = new List<ResVersionInfo>();
                // Server results from both lifecycle states are merged before the version choice.
                GetAllResInfoByCategory(sourceName, CategoryID, resName).Subscribe(res => {

                    if (res != null)
                        resVersionInfos.AddRange(res);
                    // Each emission picks from everything gathered so far, using the same version
                    // rule as the config lookup.
                    observer.OnNext(GetResultResGuidByVersions(resVersionInfos));

                }, () => observer.OnCompleted());

                return observer as IDisposable ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// 根据文件类型 风格 unity版本 组合资源标签
        /// </summary>
        /// <param name="filetype"></param>
        /// <param name="strStyleType"></param>
        /// <param name="strUnityVersion"></param>
        /// <returns></returns>
        public static string GetSourceTag(string filetype, string strStyleType = "realism", string strUnityVersion = "")
        {
            string sourceTag = "";
            string separator = "_";
            // For SOURCE and CONFIG, the style is appended unless it is empty, realism or none.
            // For example, cartoon gives source_cartoon.
            if (filetype == ResFileType.SOURCE.ToString())
            {
                sourceTag = "source";
                if (!string.IsNullOrEmpty(strStyleType) && strStyleType != "realism" && strStyleType != "none")
                {
                    sourceTag = sourceTag + separator + strStyleType;
                }
            }
            else if (filetype == ResFileType.UNITY_PACKAGE.ToString())
            {
                sourceTag = "package";
                // Packages add the Unity version and then the style, but the style is added only
                // when a Unity version was given.
                if (!string.IsNullOrEmpty(strUnityVersion))
                {
                    sourceTag = sourceTag + separator + strUnityVersion;
                    if (!string.IsNullOrEmpty(strStyleType))
                    {
                        sourceTag = sourceTag + separator + strStyleType;
                    }
                }
            }
            else if (filetype == ResFileType.CONFIG.ToString())
            {
                sourceTag = "config";
                if (!string.IsNullOrEmpty(strStyleType) && strStyleType != "realism" && strStyleType != "none")
                {
                    sourceTag = sourceTag + separator + strStyleType;
                }
            }
            return sourceTag;
        }

        /// <summary>
        /// 获取分类下两种生命周期状态的资源版本信息
        /// </summary>
        /// <param name="sourcename"></param>
        /// <param name="strCategoryID"></param>
        /// <param name="resName"></param>
        /// <returns></returns>
        public static System.IObservable<List<ResVersionInfo>> GetAllResInfoByCategory(string sourcename, string strCategoryID, string resName)
        {
            return Observable.CreateSafe<List<ResVersionInfo>>(allResobserver => {

                List<ResVersionInfo> resVersionInfos = new List<ResVersionInfo>();

                // The ONLINE and CREATING queries run as separate observables, each completing
                // after its own server reply.
                var onlineResOb = Observable.CreateSafe<List<ResVersionInfo>>(observer => {
                    ResTransferCompontent.Instance.GetAllResInfoByCategory(strCategoryID,
                        new GetResListFinished(resData => GetAllResVersionInfoFinished(resData, sourcename, resName, observer)),
                        ResLifeCycleStatus.ONLINE, "Org/nd/OWNER");
                    return observer as IDisposable ?? Disposable.Empty;
                });

                var creatingResOb = Observable.CreateSafe<List<ResVersionInfo>>(observer => {
                    ResTransferCompontent.Instance.GetAllResInfoByCategory(strCategoryID,
                        new GetResListFinished(resData => GetAllResVersionInfoFinished(resData, sourcename, resName, observer)),
                        ResLifeCycleStatus.CREATING, "Org/nd/OWNER");
                    return observer as IDisposable ?? Disposable.Empty;
                });

                // WhenAll waits for both queries and then hands over both lists, which are merged
                // in that order.
                Observable.WhenAll(onlineResOb, creatingResOb).Subscribe(vInfos => {

                    if (vInfos != null)
                    {
                        foreach (var infos in vInfos)
                        {
                            resVersionInfos.AddRange(infos);
                        }
                    }

                }, () => {

                    // The merged list is emitted on completion, so it is always a list, possibly
                    // empty.
                    allResobserver.OnNext(resVersionInfos);
                    allResobserver.OnCompleted();

                });

                return allResobserver as IDisposable ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// 解析服务器返回的资源列表 取得与resName同名的资源版本信息
        /// </summary>
        private static void GetAllResVersionInfoFinished(ResListInfoData resDatas, string sourcename, string resName, System.IObserver<List<ResVersionInfo>> observer)
        {
            List<ResVersionInfo> resVersions = new List<ResVersionInfo>();
            // A failed or empty server reply emits an empty list, so WhenAll still completes.
            if (!resDatas.IsSuccess || resDatas.listRes == null || resDatas.listRes.Count == 0)
            {
                observer.OnNext(resVersions);
                observer.OnCompleted();
                return;
            }

            // Only resources that carry a file under this source tag are considered.
            var sourceResList = resDatas.listRes.Where(res => res.techInfoData.ContainsKey(sourcename)).ToList();
            foreach (var sourceRes in sourceResList)
            {
                string resLocation = sourceRes.techInfoData[sourcename].location;
                if (string.IsNullOrEmpty(resLocation))
                    continue;

                // The file name is the part of the location after the last slash. Its version
                // suffix is parsed with the same rule as the local scan.
                string fileName = resLocation.Substring(resLocation.LastIndexOf("/") + 1);
                string versionText = Path.GetFileNameWithoutExtension(fileName.Substring(fileName.LastIndexOf("_") + 1));
                Regex versionRegex = new Regex(@"(^([1-9]{1})\.([0-9]{1})\.([0-9]{1})$)");
                if (!versionRegex.IsMatch(versionText))
                    continue;

                foreach (Match match in versionRegex.Matches(versionText))
                {
                    // Removing the _version suffix must leave resName without its extension.
                    string nameWithoutVersion = Path.GetFileNameWithoutExtension(fileName.Replace("_" + match.Value, ""));
                    if (!nameWithoutVersion.Equals(Path.GetFileNameWithoutExtension(resName)))
                        continue;

                    ResVersionInfo versionInfo = new ResVersionInfo();
                    // Server candidates keep the server ResourceID as net guid and are typed as
                    // assetbundle.
                    versionInfo.resGuid = new ResId(sourceRes.ResourceID, fileName, "assetbundle");
                    versionInfo.resVersion = new System.Version(match.Value);
                    resVersions.Add(versionInfo);
                }
            }

            observer.OnNext(resVersions);
            observer.OnCompleted();
        }

        /// <summary>
        /// 加载资源根据resid
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="style"></param>
        /// <param name="lod"></param>
        /// <param name="finished"></param>
        public void LoadResByGuidListMulti(List<ResId> guids, string style, int lod, Action<List<ResId>> finished)
        {
            try
            {
                // Downloads through the provider, then turns the results into ids that carry the
                // server guid.
                RProvider.LoadResByGuidlist(guids, style, lod,
                (RequestCharacterInfo results) => 
                LoadResByGuidsFinished(results, guids, finished));
            }
            catch (System.Exception e)
            {

                // Only exceptions thrown while starting the request are caught and logged here.
                // The callback then never runs.
                UnityEngine.Debug.LogWarning(e.Message);
                UnityEngine.Debug.LogWarning(e.StackTrace);
            }

        }

        /// <summary>
        /// 资源下载完成 返回值
        /// 赋值 返回结果 ResId
        /// </summary>
        /// <param name="downloadInfos"></param>
        /// <param name="resList"></param>
        /// <param name="Finished"></param>
        private void LoadResByGuidsFinished(RequestCharacterInfo downloadInfos, List<ResId> resList ,Action<List<ResId>> Finished)
        {

            List<ResId> resinfos = new List<ResId>();

            if (downloadInfos.downLoadList != null)
            {
                foreach (var item in resList)
                {

                    // Results are matched by local name only. Requested ids with no result are
                    // dropped, and the output follows the request order.
                    var result = downloadInfos.downLoadList.Find(id => id.Id == item.LocalResName);
                    if (result != null)
                    {
                        // The net guid comes from the server result, while the name and type come
                        // from the request.
                        var resinfo = new ResId(result.ResourceId, item.LocalResName, item.ResType);
                        resinfos.Add(resinfo);
                    }

                }
            }
            
            if (Finished != null)
            {
                Finished(resinfos);
            }
        }

        /// <summary>
        /// 将下载成功的资源按配置类型重新归类
        /// </summary>
        private void CombineResIds(List<ResId> destList, List<ResId> conditions, ref Dictionary<CONFIGTYPE, List<ResId>> resMap)
        {
            // Only downloaded ids whose local name was requested are kept.
            List<ResId> result = FindResIds(destList, conditions);
            Dictionary<CONFIGTYPE, List<ResId>> combinedMap = new Dictionary<CONFIGTYPE, List<ResId>>();
            foreach (ResId resId in result)
            {
                foreach (var typeRes in resMap)
                {
                    // An id goes under every type whose original list holds its local name,
                    // compared ordinally.
                    int index = typeRes.Value.FindIndex(r => r.LocalResName.Equals(resId.LocalResName, StringComparison.Ordinal));
                    if (index == -1)
                        continue;

                    // The Contains check keeps an id from being added twice to the same type.
                    if (combinedMap.ContainsKey(typeRes.Key))
                    {
                        if (!combinedMap[typeRes.Key].Contains(resId))
                            combinedMap[typeRes.Key].Add(resId);
                    }
                    else
                    {
                        combinedMap[typeRes.Key] = new List<ResId>() { resId };
                    }
                }
            }
            // The caller's map is replaced, so types with nothing downloaded are gone afterwards.
            resMap = combinedMap;
        }

        private List<ResId> FindResIds(List<ResId> destList, List<ResId> conditions)
        {
            // Keeps the ids in destList whose LocalResName appears in conditions.
            return destList.FindAll(des => conditions.Exists(condition => des.LocalResName == condition.LocalResName));
        }

        /// <summary>
        /// 按配置类型解析公共资源
        /// </summary>
        private void LoadCommomRes(string style, int lod, CONFIGTYPE commResType, List<ResId> ResultResIds, Dictionary<string, ResId> ResIdDic = null)
        {
            // Parses each id according to the type key it was grouped under. Null or empty lists
            // do nothing.
            if (ResultResIds == null || ResultResIds.Count == 0)
                return;

            foreach (ResId resId in ResultResIds)
            {
                switch (commResType)
                {
                    case CONFIGTYPE.RoleStyleConfig:
                        // For these three types the name must contain the type name. This guards
                        // against ids that share a name with another type.
                        if (!string.IsNullOrEmpty(resId.LocalResName) && resId.LocalResName.Contains(CONFIGTYPE.RoleStyleConfig.ToString()))
                            LoadRoleStylePartConfigMulti(resId, style, lod);
                        break;
                    case CONFIGTYPE.BoneMappingConfig:
                        if (!string.IsNullOrEmpty(resId.LocalResName) && resId.LocalResName.Contains(CONFIGTYPE.BoneMappingConfig.ToString()))
                            LoadSkeletonMappingMulti(resId, style, lod);
                        break;
                    case CONFIGTYPE.ShaderConfig:
                        if (!string.IsNullOrEmpty(resId.LocalResName) && resId.LocalResName.Contains(CONFIGTYPE.ShaderConfig.ToString()))
                            LoadShaderConfigMulti(resId, style, lod);
                        break;
                    case CONFIGTYPE.DMapConfigListPath:
                        {
                            // Dmap file names start with the role type, for example
                            // Woman_DMapConfigListPath_Realism.xml.
                            string[] nameSplit = resId.LocalResName?.Split('_');
                            if (nameSplit == null || nameSplit.Length == 0)
                            {
                                UnityEngine.Debug.LogWarningFormat("dmap common res error!!");
                                break;
                            }
                            // The first segment must exactly match a member of both PHYSIQUE_TYPE
                            // and ROLETYPE, or Enum.Parse throws.
                            string roleType = nameSplit[0];
                            UnityEngine.Debug.LogFormat(" DMapConfigListPath roletype {0} ---{1} ", roleType, style);
                            if (!string.IsNullOrEmpty(roleType))
                            {
                                // The existing config for the role is extended, so focus and Dmap
                                // data loaded in either order end up on one object.
                                DEFORMATIONCONFIG config = MultiRoleStyles.GetRoleConfigByRoleType(style, roleType);
                                if (config == null)
                                    config = new DEFORMATIONCONFIG();
                                config.description = roleType;
                                config.type = (PHYSIQUE_TYPE)Enum.Parse(typeof(PHYSIQUE_TYPE), roleType);
                                ROLETYPE rType = (ROLETYPE)Enum.Parse(typeof(ROLETYPE), roleType);
                                // Age data from the database is loaded before the Dmap XML is
                                // parsed.
                                GetModelAgeInfoByDBMulti(style, rType, ref config);
                                GetDmapInfoByXML(rType, resId, style, lod, ref config);
                                MultiRoleStyles.SetRoleConfig(style, roleType, config);
                            }
                            break;
                        }
                    case CONFIGTYPE.FocusConfig:
                        {
                            string[] nameSplit = resId.LocalResName?.Split('_');
                            if (nameSplit == null || nameSplit.Length == 0)
                            {
                                UnityEngine.Debug.LogWarningFormat("dmap common res error!!");
                                break;
                            }
                            // Woman is the fallback when the prefix matches no role type.
                            string roleType = ROLETYPE.Woman.ToString();
                            foreach (ROLETYPE type in Enum.GetValues(typeof(ROLETYPE)))
                            {
                                // The match ignores case, so woman_FocusConfig.xml maps to Woman.
                                if (nameSplit[0].ToLower().Equals(type.ToString().ToLower()))
                                {
                                    roleType = type.ToString();
                                    break;
                                }
                            }
                            UnityEngine.Debug.LogFormat(" FocusConfig roletype {0} ---{1} ", roleType, style);
                            if (!string.IsNullOrEmpty(roleType))
                            {
                                DEFORMATIONCONFIG config = MultiRoleStyles.GetRoleConfigByRoleType(style, roleType);
                                if (config == null)
                                    config = new DEFORMATIONCONFIG();
                                config.description = roleType;
                                config.type = (PHYSIQUE_TYPE)Enum.Parse(typeof(PHYSIQUE_TYPE), roleType);
                                // The file replaces the role's bone focus data entirely. If the
                                // file is missing, the data is left empty.
                                LoadBoneFocusConfig(resId, style, lod, ref config.AllBoneFocusConfig);
                                MultiRoleStyles.SetRoleConfig(style, roleType, config);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// 读取风格配置表
        /// </summary>
        protected void LoadRoleStylePartConfigMulti(ResId XmlFileName, string style, int lod)
        {
            UnityEngine.Debug.LogFormat("rolestyle : {1}  @@@@@@  {0} ", style, XmlFileName.LocalResName);
            // Needs the file cached for the style and LOD. The whole parsed document is handed to
            // the proxy, which keeps the role style settings.
            string strFileName = RProvider.GetResLocalPath(XmlFileName, style, lod);
            UnityEngine.Debug.Log("rolestyconfig:" + strFileName);

            XmlDocument xmlDocument = new XmlDocument();
            XmlReaderSettings xmlReaderSet = new XmlReaderSettings();
            xmlReaderSet.IgnoreComments = true;//忽略注释
            XmlReader xmlReader = XmlReader.Create(strFileName, xmlReaderSet);
            xmlDocument.Load(xmlReader);

            MultiRoleStyles.SetRoleStyleConfig(style, xmlDocument);

            xmlReader.Close();
        }

        /// <summary>
        /// 读取骨骼映射配置表
        /// </summary>
        protected void LoadSkeletonMappingMulti(ResId XmlFileName, string style, int lod)
        {
            UnityEngine.Debug.LogFormat("SkeletonMapping : {1}  ~~~~~~~  {0} ", style, XmlFileName.LocalResName);
            // Loads the skeleton mapping document, ignoring comments, and hands it to the proxy
            // for this style.
            string strFileName = RProvider.GetResLocalPath(XmlFileName, style, lod);

            XmlDocument xmlDocument = new XmlDocument();
            XmlReaderSettings xmlReaderSet = new XmlReaderSettings();
            xmlReaderSet.IgnoreComments = true;//忽略注释
            XmlReader xmlReader = XmlReader.Create(strFileName, xmlReaderSet);
            xmlDocument.Load(xmlReader);

            MultiRoleStyles.SetHumanBoneMappingConfig(style, xmlDocument);

            xmlReader.Close();
        }

        /// <summary>
        /// 读取Shader配置表
        /// </summary>
        protected void LoadShaderConfigMulti(ResId XmlFileName, string style, int lod)
        {
            UnityEngine.Debug.LogFormat("ShaderConfig : {1}  ！！！！！！！  {0} ", style, XmlFileName.LocalResName);
            // Shader data parsed here feeds GetShaderProptery, GetPropertyByChannel and
            // GetShaderInfos.
            string strFileName = RProvider.GetResLocalPath(XmlFileName, style, lod);

            XmlDocument xmlDocument = new XmlDocument();
            XmlReaderSettings xmlReaderSet = new XmlReaderSettings();
            xmlReaderSet.IgnoreComments = true;//忽略注释
            XmlReader xmlReader = XmlReader.Create(strFileName, xmlReaderSet);
            xmlDocument.Load(xmlReader);

            MultiRoleStyles.SetShaderConfig(style, xmlDocument);

            xmlReader.Close();
        }

        /// <summary>
        /// Hands the id list, LOD and file category to the provider. The provider reports progress
        /// through DownLoadProcessdel and the results through callback.
        /// </summary>
        public void DownLoadResByGuidlist(List<ResId> guidlist, string style, int lod, GarreLor.FileCategory FileType,
                                  Action<float> DownLoadProcessdel, Action<List<DownLoadResultData>> callback)
        {
            DownLoadResultData resultdata = new DownLoadResultData();
            if (guidlist == null || guidlist.Count == 0)
            {
                UnityEngine.Debug.Log("guid is null or empty!");
                resultdata.error = "guid is null or empty!";
                callback.Invoke(null);
            }
            this.RProvider.DownLoadReslistByStyle(guidlist, style, lod, FileType, DownLoadProcessdel, callback);
            
        }

        /// <summary>
        /// Same as above for a single id, with detailed progress and a single result.
        /// </summary>
        public void DownLoadResByStyle(ResId resid, string style, int lod, GarreLor.FileCategory FileType, Action<GarreLor.DownloadProgress> DownLoadProcessdel, Action<DownLoadResultData> callback)
        {
            DownLoadResultData resultdata = new DownLoadResultData();
            if (resid.isEmpty())
            {
                UnityEngine.Debug.Log("guid is null or empty!");
                resultdata.error = "guid is null or empty!";
                callback.Invoke(resultdata);
            }
            this.RProvider.DownLoadResByStyle(resid, style, lod, FileType, DownLoadProcessdel, callback);
        }

        /// <summary>
        /// Loads with an empty style, so the provider resolves the role file without a style.
        /// </summary>
        public void LoadRoleXmlByGuid(ResId guid, int lod, Action<DownLoadResultData> callback)
        {
            this.RProvider.LoadResByGuid(guid, callback, "", lod);
        }

        /// <summary>
        /// Fetches one resource for the style and LOD. The result, including any error, arrives in
        /// callback.
        /// </summary>
        public void LoadResByGuid(ResId guid, string style, int lod, Action<DownLoadResultData> callback)
        {

            this.RProvider.LoadResByGuid(guid, callback, style, lod);
        }

        /// <summary>
        /// Downloads every id (ECharacterStyle.CS_Full: all of them are the role's) in the style
        /// and LOD of the role the link holds, loads each downloaded asset (into the resource
        /// cache when isCache), and reports each result with the role part it belongs to. The
        /// link counts the loads still running.
        /// </summary>
        public void LoadAndCacheResAll(ResId[] ids, ECharacterStyle charStyle, Action<DownLoadResultData> callback, bool isCache, ResLink link)
        {
            if (ids == null)
                return;
            // The owner of the link supplies the role's style and LOD. Without one, the first
            // initialised style and LOD 0 are used.
            var owner = link == null ? null : link.Owner;
            // If nothing has been initialised either, the style is empty.
            string style = owner != null ? owner.CharacterStyle : (MultipleStyles != null && MultipleStyles.Length > 0 ? MultipleStyles[0] : "");
            int lod = owner != null ? owner.CharacterLodLevel : 0;
            foreach (var id in ids)
            {
                var resid = id;
                // Called once per id before its load starts, including ids whose download later
                // fails.
                if (link != null) link.Add();
                var partData = new LoadPartData();
                partData.part.resid = resid;
                // Works out which body part uses this id by checking each model's skinned mesh
                // materials against the colour-mask name for that model and material slot.
                if (owner != null && owner.AvatarRole != null)
                {
                    foreach (var p in owner.AvatarRole.ModelsInBody)
                    {
                        var skin = p.model == null ? null : p.model.GetComponentInChildren<SkinnedMeshRenderer>();
                        if (skin == null) continue;
                        for (int i = 0; i < skin.sharedMaterials.Length; i++)
                        {
                            // The id is compared with the name
                            // CharacterInfo.GetColorMaskTextureName gives for the model name and
                            // slot. When several models match, the last one wins.
                            if (!resid.Equal(CharacterInfo.GetColorMaskTextureName(p.model.name, i))) continue;
                            // The sub-part name is preferred when set, and PartType always takes
                            // the main part name.
                            partData.part.PartName = string.IsNullOrEmpty(p.SubPartName) ? p.PartName : p.SubPartName;
                            partData.part.PartType = p.PartName;
                        }
                    }
                }
                // Each id loads separately, so callbacks may arrive in any order. Each id produces
                // exactly one callback.
                LoadResByGuid(resid, style, lod, result =>
                {
                    result.LoadPartData = partData;
                    // A failed download is reported with its part data, and no asset load is
                    // tried.
                    if (!string.IsNullOrEmpty(result.error))
                    {
                        callback?.Invoke(result);
                        return;
                    }
                    // The asset is loaded with the server guid and name from the result, but with
                    // the type of the requested id.
                    ResourceFactory.LoadAsset(new ResId(result.Netguid, result.ResName, resid.ResType), (r, s, l, objs) =>
                    {
                        // An empty object array is turned into an error naming the id, but the
                        // callback still fires.
                        if (objs == null || objs.Length == 0)
                            result.error = "load " + resid.GetidInfoforPrint() + " failed";
                        callback?.Invoke(result);
                    }, isCache, style, lod);
                });
            }
        }

        public void LoadResByGuidList(List<ResId> guids, string style, int lod, LoadResourcelistFinished callback)
        {
            // Same provider call as LoadResByGuidlist. Both names are kept for callers.
            this.RProvider.LoadResByGuidlist(guids, style, lod, callback);
        }

        [System.Obsolete("已过时，请使用新接口：public void LoadResByGuidList(List<ResId> guids, string style, int lod,LoadResourcelistFinished callback)")]
        public void LoadResByGuidList(List<ResId> guids, LoadResourcelistFinished callback, string style)
        {
            // The old overload always loads LOD 0.
            LoadResByGuidList(guids, style, 0, callback);
        }

        public void LoadResByGuidlist(List<ResId> localguid, string style, int lod, LoadResourcelistFinished callback)
        {
            // Passes the list straight to the provider, with no name matching afterwards.
            this.RProvider.LoadResByGuidlist(localguid, style, lod, callback);
        }

        /// <summary>
        /// 加载json文件
        /// </summary>
        public void LoadJsonFileAsync(ResId id, string style, int lod, Action<string> Callback)
        {
            // An unresolved path yields a null callback immediately. Otherwise the module's
            // coroutine helper reads the file and passes its text on.
            string jsonPath = RProvider.GetResLocalPath(id, style, lod);
            if (string.IsNullOrEmpty(jsonPath))
            {
                Callback(null);
            }
            else
            {
                HDAvartarModule.HDModuleHandle.CoroutineIns.LoadJsonFileSync(jsonPath, Callback);
            }
        }

        public static LODValue GetLodTypeByInt(int lod)
        {
            // Numbers from 0 up to one less than the number of LODValue names map to the member at
            // that position. Anything else, such as -1, gives LOD0.
            for (int i = 0; i < enumvalues.Length; i++)
            {
                if (lod == i)
                {
                    return (LODValue)i;
                }
            }
            return LODValue.LOD0;
        }

        /// <summary>
        /// 加载asset资源
        /// </summary>
        public void LoadAssetsAsyc(string path, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            // The asset at path is loaded through the provider for the style and LOD, and the
            // result goes to CBforReload.
            this.RProvider.LoadAssetsAsyc(path, style, lodlevel, CBforReload);
        }

        /// <summary>
        /// 加载纹理资源
        /// </summary>
        public void LoadTexAsync(string path, string style, int lodlevel, Action<TexLoaderData?> CBforLoad)
        {
            // Loads the texture at path for the style and LOD. The result arrives as a nullable
            // TexLoaderData.
            this.RProvider.LoadTexAsync(path, style, lodlevel, CBforLoad);
        }

        /// <summary>
        /// 加载asset资源
        /// </summary>
        public void LoadAssetsAsyc(ResId path, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            this.RProvider.LoadAssetsAsyc(path, style, lodlevel, CBforReload);
        }

        public void LoadAssetsAsycByAssetNames(ResId path, List<string> assetNames, string style, int lodlevel, ReLoadAssetCallBack CBforReload)
        {
            // Loads only the named assets from the resource.
            this.RProvider.LoadAssetsAsycByAssetNames(path, assetNames, style, lodlevel, CBforReload);
        }

        /// <summary>
        /// 加载asset资源
        /// </summary>
        [System.Obsolete("已过时，请使用新的接口：LoadAssetsAsyc(ResId path, string style, int lodlevel, ReLoadAssetCallBack CBforReload)")]
        public void LoadAssetsAsyc(ResId path, ReLoadAssetCallBack CBforReload, string style, LODValue lodlevel = LODValue.LOD0)
        {
            // Ignores lodlevel and always asks for LOD 0.
            LoadAssetsAsyc(path, style, 0, CBforReload);
        }

        /// <summary>
        /// 加载纹理资源
        /// </summary>
        public void LoadTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforLoad)
        {
            this.RProvider.LoadTexAsync(path, style, lodlevel, CBforLoad);
        }

        /// <summary>
        /// 加载纹理资源
        /// </summary>
        [System.Obsolete("已过时，请使用新的接口：LoadTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforLoad)")]
        public void LoadTexAsync(ResId path, Action<TexLoaderData?> CBforLoad, string style = "Realism", LODValue lodlevel = LODValue.LOD0)
        {
            // Ignores lodlevel and always asks for LOD 0.
            LoadTexAsync(path, style, 0, CBforLoad);
        }

        /// <summary>
        /// 加载组织结构纹理资源
        /// </summary>
        public void LoadMultiTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforLoad)
        {
            // Forwards to the provider's multi-texture loader.
            this.RProvider.LoadMultiTexAsync(path, style, lodlevel, CBforLoad);
        }

        /// <summary>
        /// 加载组织结构纹理资源
        /// </summary>
        [System.Obsolete("已过时，请使用新的接口：LoadMultiTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforLoad)")]
        public void LoadMultiTexAsync(ResId path, Action<TexLoaderData?> CBforLoad, string style = "Realism", LODValue lodlevel = LODValue.LOD0)
        {
            LoadMultiTexAsync(path, style, 0, CBforLoad);
        }

        /// <summary>
        /// 加载预览图资源
        /// </summary>
        /// <param name="fileguid"></param>
        public void LoadPreviewPic(ResId fileguid, string style, int lod, Action<string> callback)
        {
            // The callback receives a string from the provider's preview loader.
            this.RProvider.LoadPreviewByGuid(fileguid, style, lod, callback);
        }

        /// <summary>
        /// 加载预览图资源
        /// </summary>
        /// <param name="fileguid"></param>
        [System.Obsolete("已过时，请使用新接口：LoadPreviewPic(ResId fileguid, string style, int lod, Action<string> callback)")]
        public void LoadPreviewPic(ResId fileguid, Action<string> callback, string style = "Realism")
        {
            // The old overload always uses LOD 0.
            LoadPreviewPic(fileguid, style, 0, callback);
        }

        /// <summary>
        /// 打包成新结构进行数据传输
        /// </summary>
        /// <param name="Cinfo"></param>
        /// <param name="callabck"></param>
        public void LoadResourcesByCharacterInfo(CharacterInfo Cinfo, Action<AvatarRoleInfo> callabck, string style)
        {
            AvatarRoleInfo avatar = new AvatarRoleInfo();
            List<IPromise> promises = new List<IPromise>();


            // Only the role name is copied, and the callback runs before this method returns.
            avatar = new AvatarRoleInfo();
            avatar.AvatarRoleName = Cinfo.RoleName;

            callabck(avatar);
        }

        /// <summary>
        /// 读取角色xml文件
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="info"></param>
        public void DeserializeCharacterData(string filepath, ref CharacterInfo info)
        {
            // A null or empty path leaves info unchanged.
            if (string.IsNullOrEmpty(filepath))
                return;

            XmlDocument roleDocument = new XmlDocument();
            // External entities are not resolved while the role file loads.
            roleDocument.XmlResolver = null;
            roleDocument.Load(filepath);
            DeserializeCharacterInfo(roleDocument, ref info);
        }

        /// <summary>
        /// 解析角色xml
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="info"></param>
        public void DeserializeCharacterInfo(XmlDocument doc, ref CharacterInfo info)
        {
            if (doc == null)
                return;

            // The root must be CreateRoleConfig. Unknown child elements are ignored.
            XmlNode roleConfigNode = doc.SelectSingleNode("CreateRoleConfig");
            foreach (XmlNode node in roleConfigNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "RoleName":
                        info.RoleName = (node as XmlElement).GetAttribute("RoleName");
                        break;
                    case "Skeleton":
                        // The skeleton guid is read from the first child of the Skeleton element.
                        XmlElement skeletonNode = node.FirstChild as XmlElement;
                        info.SkeltonGuid = skeletonNode.GetAttribute("SkeletonGuid");
                        break;
                    case "RoleStyle":
                        info.roleStyle = (node as XmlElement).GetAttribute("RoleStyle");
                        break;
                    case "RoleParts":
                        foreach (XmlNode partNode in node.ChildNodes)
                        {
                            RolePartInfo rolepartinfo = new RolePartInfo();
                            XmlNodeList parts = partNode.ChildNodes;
                            // Each part must have its type as the first child and its path as the
                            // second. Its sex is derived from the path.
                            rolepartinfo.type = (parts[0] as XmlElement).GetAttribute("type");
                            rolepartinfo.RolepartPath = (parts[1] as XmlElement).GetAttribute("RolepartPath");
                            rolepartinfo.pType = RolePartInfo.GetRolePartSex(rolepartinfo.RolepartPath);
                            info.RoleParts.Add(rolepartinfo);
                        }
                        break;
                    case "ModifiersInfo":
                        foreach (XmlNode modifierNode in node.ChildNodes)
                        {
                            string modifierName = modifierNode.Name;
                            // Each modifier element is matched by name against ModifierData_
                            // followed by a MODIFIER_TYPE name, trying the type indices from 0 up
                            // to 22 in turn.
                            for (int i = 0; i < 23; i++)
                            {
                                MODIFIER_TYPE modifierType = (MODIFIER_TYPE)i;
                                if (!("ModifierData_" + modifierType.ToString()).Equals(modifierName))
                                    continue;

                                // Types the factory cannot build are skipped.
                                IModifierData modifierData = ModifierFactory.CreateImodifierData(modifierType);
                                if (modifierData == null)
                                    continue;

                                modifierData.Deserialize(modifierNode);
                                // If the data reports a different type after deserialising, an
                                // object of that type is created and read again. That object is
                                // the one stored.
                                if (modifierData.Type != modifierType)
                                {
                                    modifierData = ModifierFactory.CreateImodifierData(modifierData.Type);
                                    modifierData.Deserialize(modifierNode);
                                }
                                info.Modifierdatalist.Add(modifierData);
                            }
                        }
                        break;
                    case "SkinMatRelatives":
                        foreach (XmlNode matNode in node.ChildNodes)
                        {
                            MatRelativeTex mat = new MatRelativeTex();
                            // Each material needs a Matname child. The PropertyTexes list is
                            // created only when that element is present.
                            XmlNode matnameNode = matNode.SelectSingleNode("Matname");
                            mat.Matname = (matnameNode as XmlElement).GetAttribute("Matname");
                            XmlNode propertyTexesNode = matNode.SelectSingleNode("PropertyTexes");
                            if (propertyTexesNode != null && propertyTexesNode.ChildNodes != null)
                            {
                                mat.PropertiesToTex = new List<KeyValuePair<string, string>>();
                                foreach (XmlNode texNode in propertyTexesNode.ChildNodes)
                                {
                                    string property = (texNode as XmlElement).GetAttribute("Property");
                                    string tex = (texNode as XmlElement).GetAttribute("Tex");
                                    mat.PropertiesToTex.Add(new KeyValuePair<string, string>(property, tex));
                                }
                            }
                            // The first material with a given name is kept, and later duplicates
                            // are ignored.
                            if (!info.SkinMatRelatives.Exists(cmatinfo => cmatinfo.Value.Matname == mat.Matname))
                                info.SkinMatRelatives.Add(mat);
                        }
                        break;
                    case "ClothMatRelatives":
                        foreach (XmlNode matNode in node.ChildNodes)
                        {
                            MatRelativeTex mat = new MatRelativeTex();
                            XmlNode matnameNode = matNode.SelectSingleNode("Matname");
                            mat.Matname = (matnameNode as XmlElement).GetAttribute("Matname");
                            XmlNode propertyTexesNode = matNode.SelectSingleNode("PropertyTexes");
                            if (propertyTexesNode != null && propertyTexesNode.ChildNodes != null)
                            {
                                mat.PropertiesToTex = new List<KeyValuePair<string, string>>();
                                foreach (XmlNode texNode in propertyTexesNode.ChildNodes)
                                {
                                    string property = (texNode as XmlElement).GetAttribute("Property");
                                    string tex = (texNode as XmlElement).GetAttribute("Tex");
                                    mat.PropertiesToTex.Add(new KeyValuePair<string, string>(property, tex));
                                }
                            }
                            // Cloth materials follow the same first-name-wins rule as skin
                            // materials.
                            if (!info.ClothMatRelatives.Exists(cmatinfo => cmatinfo.Value.Matname == mat.Matname))
                                info.ClothMatRelatives.Add(mat);
                        }
                        break;
                }
            }

            // Origin is used when no RoleConfig modifier exists. Otherwise the last RoleConfig
            // modifier's physique decides the shape.
            string roleShape = PHYSIQUE_TYPE.Origin.ToString();
            foreach (IModifierData modifierData in info.Modifierdatalist)
            {
                if (modifierData.Type == MODIFIER_TYPE.RoleConfig)
                {
                    roleShape = ((ModifierDataRoleConfig)modifierData).physiqueType;
                }
            }
            info.roleShape = roleShape;
        }
    }
}
