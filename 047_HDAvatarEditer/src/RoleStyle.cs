/*
 * Holds per-style configuration for the avatar editor: role deformation configs keyed by role
 * type, a lazily created RoleStyleConfig filled from several XML documents, a list of common
 * resource entries, and common resource ids grouped by config type. The grouped ids are read from
 * a JSON file in streaming assets. The constructor sets the style name and then reads that JSON
 * synchronously, so the style name must be non-empty for the grouped ids to be filled.
 * LocalCategoryPath builds a per-platform, per-style folder path from the locRes prefix. An
 * optional SQLite connection object can be created from a file path and handed to callers.
 */
using UnityEngine;
using System.Collections.Generic;
using ResourceManager;
using System;
using System.Xml;
using Mono.Data.Sqlite;
using LitJson;
using System.Linq;

namespace HDAvatarEditer
{
    public struct CommonInfo
    {
        public string ResName;
        public string ResGuid;
        public string ResPath;
        public CommonInfo(string ResName, string ResGuid,string resPath="")
        {
            this.ResName = ResName;
            this.ResGuid = ResGuid;
            this.ResPath = resPath;
        }
    }

    public class RoleStyle
    {
        private bool _isInit = false;
        public bool IsInitStyle
        {
            get
            {
                return _isInit;
            }
            set
            {
                _isInit = value;
            }
        }
        private string _styleName = "";
        private string _locRes = "LocRes";

        public string LocalCategoryPath
        {
            get
            {
                var path = "";
                // In the editor the folder sits beside Assets. A dataPath of ".../Proj/Assets" is
                // cut at its last slash to ".../Proj", giving
                // ".../Proj/LocRes_WindowsEditor/<style>/".
                if (UnityEngine.Application.isEditor)
                {
                    var fileAssetPath = UnityEngine.Application.dataPath.Remove(UnityEngine.Application.dataPath.LastIndexOf("/"));
                    path = string.Format("{0}/{1}_{2}/{3}/", fileAssetPath, _locRes, UnityEngine.Application.platform.ToString(), _styleName);
                }
                else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
                    UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
                {
                    // On Windows players the folder is placed inside the data folder itself rather
                    // than beside it.
                    var fileAssetPath = UnityEngine.Application.dataPath;
                    path = string.Format("{0}/{1}_{2}/{3}/", fileAssetPath, _locRes, UnityEngine.Application.platform.ToString(), _styleName);
                }
                else
                {
                    // Every other platform uses the persistent data path, the writable per-app
                    // location.
                    var fileAssetPath = UnityEngine.Application.persistentDataPath;
                    path = string.Format("{0}/{1}_{2}/{3}/", fileAssetPath, _locRes, UnityEngine.Application.platform.ToString(), _styleName);
                }
                return path;
            }
        }

        /// <summary>
        /// Deformation configs keyed by role type; a second config for the same role type replaces
        /// the first.
        /// </summary>
        private Dictionary<string, DEFORMATIONCONFIG> listRoleConfigs = new Dictionary<string, DEFORMATIONCONFIG>();//object列表的类型为deformationconfig
        private RoleStyleConfig StyleConfig;
        /// <summary>
        /// Common resource ids per config type, rebuilt by InitCommonResGuidByLocalJson.
        /// </summary>
        private Dictionary<CONFIGTYPE, List<ResId>> DicConfigTypeAndResList = new Dictionary<CONFIGTYPE, List<ResId>>();
        /// <summary>
        /// Common resource entries matched by name or guid in SetCommonInfo.
        /// </summary>
        private List<CommonInfo> commInfoList = new List<CommonInfo>();



        private SqliteConnection m_Connect = null;

        public RoleStyle(string In_StyleName, NDREnv ResEnv, string In_locRes = "LocRes")
        {
            _styleName = In_StyleName;
            commInfoList = new List<CommonInfo>();
            // The JSON read happens here, before _locRes is set; it does not use _locRes, which
            // only LocalCategoryPath reads.
            InitCommonResGuidByLocalJson(ResEnv);
            _locRes = In_locRes;
        }


        public void InitSQLDataConnect(string dataPath)
        {
            // An empty path logs a warning and leaves any earlier connection object in place.
            if (string.IsNullOrEmpty(dataPath))
            {
                UnityEngine.Debug.LogWarningFormat("dataPath is null !!! ");
                return;
            }
            string Path = string.Format("Data Source = {0}", dataPath);
            // Only builds the connection object; nothing here opens it, so opening and closing it
            // is up to the callers of GetSQLConnect.
            m_Connect = new SqliteConnection(Path);
        }

        public SqliteConnection GetSQLConnect()
        {
            return m_Connect;
        }

        /// <summary>
        /// 返回风格类型
        /// </summary>
        /// <returns></returns>
        public string GetRolyStyleName()
        {
            return _styleName;
        }

        /// <summary>
        /// 取出角色配置列表
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, DEFORMATIONCONFIG> GetRoleConfigList()
        {
            return listRoleConfigs;
        }

        /// <summary>
        /// 按角色类型取配置信息
        /// </summary>
        /// <param name="roleType">角色类型</param>
        /// <returns></returns>
        public DEFORMATIONCONFIG GetRoleConfigByRoleType(string roleType)
        {
            // Unknown role types give null rather than an exception.
            if (listRoleConfigs == null || !listRoleConfigs.ContainsKey(roleType))
            {
                return null;
            }
            return listRoleConfigs[roleType];
        }

        /// <summary>
        /// 设置角色配置信息
        /// </summary>
        /// <param name="roleType">角色类型</param>
        /// <param name="configInfo">配置信息</param>
        public void SetRoleConfig(string roleType, DEFORMATIONCONFIG configInfo)
        {
            // Adds a new role type or overwrites the existing config for it.
            if (listRoleConfigs.ContainsKey(roleType))
                listRoleConfigs[roleType] = configInfo;
            else
                listRoleConfigs.Add(roleType, configInfo);
        }

        /// <summary>
        /// 设置丽人风格属性
        /// </summary>
        public void SetRoleStyleConfig(XmlDocument doc)
        {
            // Each of the three Set*Config methods creates the shared RoleStyleConfig on first
            // use. The XML loads can therefore come in any order, and all of them feed the same
            // object.
            if (StyleConfig == null)
                StyleConfig = new RoleStyleConfig();

            StyleConfig.LoadDescriptorFromXML(doc);
        }
        public void SetHumanBoneMappingConfig(XmlDocument doc)
        {
            if (StyleConfig == null)
                StyleConfig = new RoleStyleConfig();

            StyleConfig.LoadHumanBoneMappingConfig(doc);
        }
        public void SetShaderConfig(XmlDocument doc)
        {
            if (StyleConfig == null)
                StyleConfig = new RoleStyleConfig();
            StyleConfig.LoadShaderInfoFromXML(doc);
        }
        /// <summary>
        /// 获取颜色设定信息
        /// 其中KeyPair中的Key是不变化的属性，value会随着编辑器中设置的颜色变换
        /// </summary>
        /// <returns></returns>
        public RoleStyleConfig GetRoleStyleConfig()
        {
            return StyleConfig;
        }

        /// <summary>
        /// 根据条件获取公共资源信息
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>返回符合条件的主路径GUID 和 组号GUID</returns>
        public CommonInfo? GetCommonInfo(string condition)
        {
            if (commInfoList == null)
                return null;
            // Casting to the nullable type makes FirstOrDefault yield null when no ResName
            // matches, instead of a default struct; when several entries match, the first one
            // wins.
            CommonInfo? resultInfo = commInfoList.Where(a => a.ResName == condition).Cast<CommonInfo?>().FirstOrDefault();
            return resultInfo;
        }
        /// <summary>
        /// 添加公共资源信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool SetCommonInfo(CommonInfo info)
        {
            if (commInfoList == null)
                return false;
            // An entry counts as existing if either its name or its guid matches, and the first
            // such entry is overwritten. For example, with {A, g1} present, adding {A, g2}
            // replaces it, and so does adding {B, g1}.
            int findindex = commInfoList.FindIndex(a => a.ResName == info.ResName || a.ResGuid == info.ResGuid);
            if (findindex == -1)
            {
                commInfoList.Add(info);
            }
            else
            {
                commInfoList[findindex] = info;
            }
            return true;
        }
        public bool InitCommonResGuidByLocalJson(NDREnv ndrEnv)
        {
            // Returns false without clearing the previously loaded ids.
            if (string.IsNullOrEmpty(_styleName))
            {
                UnityEngine.Debug.LogWarningFormat("风格名为空！ 请先检查初始化！");
                return false;
            }
            // The map is cleared before reading, so a missing or unreadable file leaves it empty
            // rather than holding an older style's ids.
            DicConfigTypeAndResList.Clear();
            // For environment value E and style S, the path is
            // <streamingAssets>/HDAvatarEditer/E_S_CommonRes.json.
            var JsonResPath = string.Format("{0}{1}{2}_{3}{4}", UnityEngine.Application.streamingAssetsPath, "/HDAvatarEditer/", ndrEnv, _styleName, "_CommonRes.json");
            var tempwww = new UnityEngine.WWW(JsonResPath);
            // The loop spins on the calling thread until the request completes, so the constructor
            // blocks for the whole read.
            while (!tempwww.isDone)
            {
            }
            if (!string.IsNullOrEmpty(tempwww.error))
            {
                UnityEngine.Debug.Log("该路径下不存在对应风格和环境的公共资源json配置表：" + JsonResPath + " "+ tempwww.error);
                return false;
            }
            UnityEngine.Debug.Log("存在对应风格和环境的公共资源json配置表，读表加载公共资源：" + JsonResPath);
            JsonData jsonData = JsonMapper.ToObject(tempwww.text);
            // Each CONFIGTYPE name is tried as a top-level JSON key. Other keys are ignored, and
            // missing or empty arrays are skipped.
            foreach (CONFIGTYPE entype in Enum.GetValues(typeof(CONFIGTYPE)))
            {
                if (!jsonData.Keys.Contains(entype.ToString()))
                {
                    continue;
                }
                if (jsonData[entype.ToString()].Count == 0)
                {
                    continue;
                }
                List<ResId> currendresid = new List<ResId>();
                for (int i = 0, len = jsonData[entype.ToString()].Count; i < len; ++i)
                {
                    JsonData dataInfo= jsonData[entype.ToString()][i];
                    string netguid = "";
                    string localguid = "";
                    if (dataInfo.Keys.Contains("netguid"))
                        netguid = dataInfo["netguid"].ToString();
                    if (dataInfo.Keys.Contains("localguid"))
                        localguid = dataInfo["localguid"].ToString();
                    // Entries with neither guid are dropped. Either guid alone is enough, and the
                    // other one stays empty.
                    if (netguid == "" && localguid == "")
                    {
                        continue;
                    }
                    // Every common resource id is tagged with the XmlFile resource type.
                    ResId resid = new ResId(netguid, localguid, RESTYPE.XmlFile.ToString());
                    currendresid.Add(resid);
                }
                // A type whose entries were all dropped gets no key at all, so callers of
                // GetCommonResGuid must check that a type is present.
                if (currendresid.Count == 0)
                {
                    continue;
                }
                if (!DicConfigTypeAndResList.ContainsKey(entype))
                {
                    DicConfigTypeAndResList.Add(entype, currendresid);
                }
                else
                {
                    DicConfigTypeAndResList[entype] = currendresid;
                }
            }
            return true;
        }

        public Dictionary<CONFIGTYPE, List<ResId>> GetCommonResGuid()
        {
            // Returns the live dictionary, so changes made by callers affect this style's data.
            return DicConfigTypeAndResList;
        }
    }
}
