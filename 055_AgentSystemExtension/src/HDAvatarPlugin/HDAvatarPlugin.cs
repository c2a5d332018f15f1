/*
 * Loads avatar characters for the modular framework. On module initialization it reads a JSON
 * settings file from StreamingAssets, converts its string fields into typed options and starts the
 * avatar module, then broadcasts a message when that finishes. As a custom-type factory it turns a
 * character object into a build parameter, its role name. It later rebuilds a character from that
 * parameter, either as an XML resource id or as an XML file path. The settings are kept in
 * loginInfos, which GetLoginInfo fills.
 */
using System.Collections.Generic;
using CustomTypeInterface;
using Tomato.Modularity;
using UnityEngine;
using HDAvatarEditer;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace HDAvatarPlugin
{
    [Module(ModuleName = "HDAvatarPlugin", OnDemand = true)]
    public class HDAvatarPlugin : IModule, ICustomTypeFactory
    {

        /// <summary>
        /// Single shared instance, created eagerly when the type is first used.
        /// </summary>
        public static HDAvatarPlugin instance = new HDAvatarPlugin();

        private LoginInfo loginInfos;

        public void Initialize(object parameter)
        {
            // Must run first, because every value below is parsed from loginInfos; int.Parse and
            // bool.Parse throw on a missing or malformed setting, which aborts initialization.
            GetLoginInfo();
            Debug.Log("start hdmodule init");
            // The numeric string is cast straight to the enum, so "1" selects the member whose
            // value is 1.
            HDAvatarEditer.ResourePipline ResourePip = (ResourePipline)int.Parse(loginInfos.ResourePip);
            NDREnv ndrEnv = (NDREnv)int.Parse(loginInfos.NdrEnv);
            
            InitResMgrInfo InitResMgr = new InitResMgrInfo();
            InitResMgr.StrUserName = loginInfos.StrUserName;
            InitResMgr.StrPaswd = loginInfos.StrPaswd;
            List<string> styles = loginInfos.Styles;
            int lod = int.Parse(loginInfos.Lod);
            bool isDebug = bool.Parse(loginInfos.IsDebugRoleTime);
            bool isCheckResouceUpdate = bool.Parse(loginInfos.IsCheckResouceUpdate);

            HDAvartarModule.HDModuleHandle.InitModule(styles, lod, (List<InitResultInfo> result) =>
             {
                 Debug.Log("Init sccuess!");
                 // Listeners subscribe to this message name to learn that the module is ready; the
                 // result list is passed as the payload.
                 MessageHelper.BroadcastMsg("HDAvatarPlugin_InitModuleFinished", result);
             }, isDebug, true, true, ResourePip, ndrEnv, null, isCheckResouceUpdate);
        }

        /// <summary>
        /// Returns the role name stored in the character's serialized data, which Load later
        /// accepts as its build parameter. Returns null for a null object, for an object that is
        /// not a character, and for a character without serialized data.
        /// </summary>
        public string GetBuildParam(GameObject obj)
        {
            if (obj == null)
            {
                return null;
            }
        
            Character character = obj.GetComponent<Character>();
            if (character != null ) 
            {
                if (character.CharacterSerializedata != null)
                {
                    return character.CharacterSerializedata.RoleName;
                }
            }
            Debug.Log("obj is not character type!");
            return null;
        }

        public List<string> GetDependResourceIDs(GameObject obj)
        {
            return null;
        }


        /// <summary>
        /// Early returns on bad input never invoke loadFinished, so callers get no callback in
        /// those cases.
        /// </summary>
        public void Load(string buildParam, System.Action<bool, GameObject> loadFinished, System.Action<float> loadProgress, object data = null)
        {
            if (string.IsNullOrEmpty(buildParam))
            {
                Debug.LogWarningFormat("[HDAvatarPlugin] Load 创建人物，buildParam 传入数据为空！！！ 请检查！ ");
                return;
            }
            
            bool isShowShadow = true;
            int lod = 0;
            bool buildByXmlPath = false;
            // data, when given, must be an object array with at least three entries: a bool for
            // shadows, an int LOD and a bool that chooses path-based loading. For example, {false,
            // 2, true} loads from an XML path at LOD 2 without shadow. Types are compared exactly,
            // so a boxed long or float for the LOD is rejected. Entries after the third are
            // ignored.
            if(data != null )
            {
                object[] objs = (object[])data;
                if (objs.Length >= 3)
                {
                    if(objs[0].GetType().Equals( typeof(bool))){
                        isShowShadow = System.Convert.ToBoolean(objs[0]);
                    }
                    else
                    {
                        Debug.LogWarning("data 第一个参数类型不是bool 类型 请检查！");
                        return;
                    }

                    if (objs[1].GetType().Equals(typeof(int)))
                    {
                        lod = System.Convert.ToInt32(objs[1]);
                    }
                    else
                    {
                        Debug.LogWarning("data 第二个参数类型不是int 类型 请检查！");
                        return;
                    }

                    if (objs[2].GetType().Equals(typeof(bool)))
                    {
                        buildByXmlPath = System.Convert.ToBoolean(objs[2]);
                    }
                    else
                    {
                        Debug.LogWarning("data 第三个参数类型不是bool 类型 请检查！");
                        return;
                    }
                }
                else
                {
                    Debug.LogWarningFormat("[HDAvatarPlugin] Load 创建人物，data 传入数据错误！请检查！ ");
                    return;
                }
            }
            Progress progress = null;
            // By default buildParam is treated as an XML resource id, the form that GetBuildParam
            // produces.
            if (!buildByXmlPath)
            {
                progress = CharacterFactory.LoadRole(new ResId(buildParam, "", RESTYPE.XmlFile.ToString()), lod, isShowShadow, (bool isSuccess, CharacterBase role, List<string> errMsg) =>
                 {
                     loadFinished(isSuccess, role.gameObject);
                 });
            }
            else
            {
                string type = Path.GetExtension(buildParam);
                // Only an .xml extension is accepted, compared without regard to case, so
                // "role.XML" passes while "role" or "role.json" is rejected.
                if (string.IsNullOrEmpty(type) || !type.Equals(".xml", System.StringComparison.OrdinalIgnoreCase))
                {
                    Debug.LogWarningFormat("[HDAvatarPlugin] Load 通过xmlPath创建人物，buildParam 路径错误！请检查！ ",buildParam);
                    return;
                }
                progress = CharacterFactory.LoadRole(buildParam, lod, isShowShadow, (bool isSuccess, CharacterBase role, List<string> errMsg) =>
                {
                    loadFinished(isSuccess, role.gameObject);
                });
              
            }
            // The progress callback is attached only after LoadRole returns, so any progress
            // reported during that call is not forwarded.
            progress.updateFunc = loadProgress;
        }


        public void GetLoginInfo()
        {
            // Overwrites loginInfos; Json.NET matches the JSON keys to LoginInfo's field names.
            var data = ReadDataFromConfig();
            loginInfos = JsonConvert.DeserializeObject<LoginInfo>(data);
        }

        private string ReadDataFromConfig()
        {
            string content = "";

            string relativeUrlPath = "HDAvatarPlugin/"  + "HDAvatarPlugin" + ".json";

            // On Android, StreamingAssets content sits inside the APK, so it is read through a
            // jar:file URL with WWW rather than from the file system.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW w = new WWW("jar:file://" + UnityEngine.Application.dataPath + "!/assets/" + relativeUrlPath);
                // Busy-waits on the calling thread until the request completes, which makes this
                // read synchronous.
                while (!w.isDone) { }
                content = w.text;
            }
            else
            {
                string configFilePath = UnityEngine.Application.streamingAssetsPath + "/" + relativeUrlPath;
                if (File.Exists(configFilePath))
                {
                    content = File.ReadAllText(configFilePath,Encoding.UTF8);
                }
                else
                {
                    // A missing file leaves content empty, and the caller still deserializes it.
                    Debug.LogErrorFormat(configFilePath + " is not exist");
                }
            }
            
            return content;
        }

    }
}
