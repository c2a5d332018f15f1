/*
 * A single persistent component that starts and drives the agent system. Init stores the two guid
 * lookup delegates. On Android it then copies the Lua script zip from StreamingAssets into
 * persistent data and unpacks it. NewInitGameConfig then reads GModeConfig.xml under the chosen
 * root, registers this component's callbacks and enables the system. Update and FixedUpdate pass
 * frame times to AgentSystem.singleton each frame. Release deletes the unpacked scripts on Android
 * and releases that singleton, and ReStart runs Release and then the Init steps again.
 */
using UnityEngine;
using System;
using System.IO;
using AgentSystem;

namespace ActionSystemShell
{
    public class AgentSystemMaster : MonoBehaviour
    {
        /// <summary>
        /// Empty until SetRootPath or the first persiPath read fills it. Once it is non-empty,
        /// persiPath returns it unchanged.
        /// </summary>
        private string _rootPath = "";
        private string _luaResZipFile = "Lua_Scripts.zip";
        private string _resStaticPath;
        private string _resDynamicPath;


        /// <summary>
        /// Picks the root once: persistentDataPath on Android, where CopyScripts unpacks the
        /// scripts, otherwise StreamingAssets. Because the result is cached in _rootPath, a later
        /// SetRootPath call still overrides it.
        /// </summary>
        private string persiPath
        {
            get {
                if (string.IsNullOrEmpty(_rootPath))
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        _rootPath = _resDynamicPath;
                    }
                    else
                    {
                        _rootPath = _resStaticPath;
                    }
                }

                return _rootPath;
            }
        }

        /// <summary>
        /// Accepts only a non-empty path to an existing directory. Otherwise it logs, returns false
        /// and keeps the previous root. To change which GModeConfig.xml is read, call it before
        /// NewInitGameConfig.
        /// </summary>
        public bool SetRootPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                _rootPath = path;
                return true;
            }
            
            Debug.LogFormat("<color=red> Set Lua Root Folder ERROR: {0} </color>" , path);
            return false;
        }

        private static AgentSystemMaster _instance = null;
        /// <summary>
        /// The first access builds a GameObject kept across scene loads, so Update and FixedUpdate
        /// keep forwarding frames after a scene change. AddComponent runs Awake at once on this
        /// active object, so both resource paths are set before the instance is returned.
        /// </summary>
        public static AgentSystemMaster singleton
        {
            get
            {
                if (_instance == null)
                {
                    GameObject obj = new GameObject("AgentSystemMaster");
                    DontDestroyOnLoad(obj);
                    _instance = obj.AddComponent<AgentSystemMaster>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Order matters on Android: the zip must be unpacked before NewInitGameConfig, because the
        /// config path points inside the unpacked Lua_Scripts folder.
        /// </summary>
        public void Init(GetGameObjectByGuid del = null, GetGameobjectGuid delGetGuid = null)
        {
            delGetGameObjectByGuid = del;
            delGetGameobjectGuid = delGetGuid;

            if (Application.platform == RuntimePlatform.Android)
            {
                CopyScripts();
            }

            NewInitGameConfig();
        } 
        
        /// <summary>
        /// Init, CopyScripts, RemoveScripts and persiPath all read these two fields, so they depend
        /// on Awake having run first.
        /// </summary>
        public void Awake()
        {
            _resStaticPath = Application.streamingAssetsPath;    // StreamingAssets
            _resDynamicPath = Application.persistentDataPath;    // Android/data/package/files
        }

        public void Release()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Only the unpacked Lua_Scripts folder is deleted; the copied zip stays in
                // persistent data and is overwritten by the next CopyScripts.
                RemoveScripts();
            }
            AgentSystem.AgentSystem.ReleaseSingleton();
        }

        
        /// <summary>
        /// On Android the scripts are unpacked again, as Init does, before NewInitGameConfig.
        /// </summary>
        public void ReStart()
        {
            Release();
            if (Application.platform == RuntimePlatform.Android)
            {
                CopyScripts();
            }
            // On this second pass LuaAgentSystem already holds commonInfo, so InitGameConfig keeps
            // the systemInfo it built on its first successful call.
            NewInitGameConfig();
        }

        void Update()
        {
            AgentSystem.AgentSystem.singleton.OnUpdate(Time.deltaTime);
        }

        void FixedUpdate()
        {
            AgentSystem.AgentSystem.singleton.FixedUpdate(Time.fixedDeltaTime);
        }

        /// <summary>
        /// Supplied through Init; GetGameObjectByTag and RemoveBindAgent fall back to null when
        /// these are not set.
        /// </summary>
        public delegate GameObject GetGameObjectByGuid(string guid);
        public GetGameObjectByGuid delGetGameObjectByGuid;

        public delegate string GetGameobjectGuid(GameObject obj);
        public GetGameobjectGuid delGetGameobjectGuid;


        /// <summary>
        /// GameObject.Find sees only active objects, so the fallback scans
        /// Resources.FindObjectsOfTypeAll, which also returns inactive objects, and takes the first
        /// name match. On failure agentObj stays null from the Find result.
        /// </summary>
        public void BindGameObject(Agent agent, string name)
        {
            agent.agentObj = GameObject.Find(name);
            if (agent.agentObj != null)
            {
                Debug.Log(agent.agentObj);
                return;
            }

            foreach (var gameObj in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[])
            {
                if (gameObj.name == name)
                {
                    agent.agentObj = gameObj;
                    Debug.Log(gameObj.gameObject);
                    return;
                }
            }

            Debug.Log("Bind Gameobj Failed:" + name);
        }

        public void BindGameObjectByObj(Agent agent, GameObject obj)
        {
            agent.agentObj = obj;
        }

        public GameObject GetGameObjectByName(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>
        /// The parameter is treated as a guid and resolved only through delGetGameObjectByGuid,
        /// returning null when no delegate was given.
        /// </summary>
        public GameObject GetGameObjectByTag(string guid)
        {
            if (delGetGameObjectByGuid != null)
            {
                return delGetGameObjectByGuid(guid);
            }

            return null;
        }

        public void DestoryObj(GameObject go)
        {
            if(go != null) { }
        }

        /// <summary>
        /// Any agent found for obj's guid is destroyed before a new agentClass instance is created.
        /// If creation fails, it logs, returns null and leaves obj without an agent.
        /// </summary>
        public Agent AddBindAgent(GameObject obj, string agentClass)
        {
            RemoveBindAgent(obj);

            Agent agent = AgentSystem.AgentSystem.singleton.manager.InstanceOneAgent(agentClass, 0, null);
            if (agent == null)
            {
                Debug.LogError("Agent create instance failed:" + agentClass);
                return null;
            }
            agent.agentObj = obj;
            return agent;
        }

        public void RemoveBindAgent(GameObject obj)
        {
            if (obj != null)
            {
                // With no guid delegate, objTag is null and that null is what the manager lookup
                // receives.
                string objTag = delGetGameobjectGuid?.Invoke(obj);
                var findAgent = AgentSystem.AgentSystem.singleton.manager.GetAgentByObjByTag(objTag);
                if (findAgent != null)
                {
                    findAgent.OnDestroy();
                }
                else
                {
                    Debug.Log("No Agent Remove!:" + obj.name);
                }
            }
        }

        /// <summary>
        /// The zip is read through WWW because on Android StreamingAssets lives inside the package,
        /// not on the file system. It is written to persistent data, then unpacked there; UnZip
        /// receives the zip path and the target folder.
        /// </summary>
        private void CopyScripts()
        {
            string srcPath = _resStaticPath + "/" + _luaResZipFile;
            CopyDirectory(srcPath, _resDynamicPath);

            string[] args = new string[2];
            args[0] = _resDynamicPath + "/" + _luaResZipFile;
            args[1] = _resDynamicPath;
            UnZipClass unZip = new UnZipClass();
            unZip.UnZip(args);
        }

        private void RemoveScripts()
        {
            DeleteFolder(_resDynamicPath + "/Lua_Scripts/");
        }

        private void CopyDirectory(string sourcePath, string destinationPath)
        {
            byte[] data = LoadFile(sourcePath);
            CreateFile(destinationPath, _luaResZipFile, data);
        }
        private void CreateFile(string path, string name, byte[] info)
        {
            FileStream fileStream = File.Create(path + "/" + name);
            fileStream.Write(info, 0, info.Length);
            fileStream.Flush();
            fileStream.Close();
        }
        private byte[] LoadFile(string filePath)
        {
            // Busy-waits on the main thread until the request finishes, so the whole zip is read
            // synchronously.
            WWW www = new WWW(filePath);
            while (!www.isDone);
            return www.bytes;
        }

        /// <summary>
        /// Depth-first delete: the ReadOnly flag is cleared so File.Delete succeeds, subfolders
        /// recurse, and the directory is removed once it is empty. A missing directoryPath makes
        /// Directory.GetFileSystemEntries throw.
        /// </summary>
        private void DeleteFolder(string directoryPath)
        {
            foreach (string file in Directory.GetFileSystemEntries(directoryPath))
            {
                if (File.Exists(file))
                {
                    FileInfo fileInfo = new FileInfo(file);
                    if (fileInfo.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    {
                        fileInfo.Attributes = FileAttributes.Normal;
                    }
                    File.Delete(file);
                }
                else
                {
                    DeleteFolder(file);
                }
            }
            Directory.Delete(directoryPath);
        }
        
        /// <summary>
        /// Callbacks are attached to AgentSystem.singleton before EnableAgentSystem calls Init on
        /// it, and InitGameConfig must run first because it builds the systemInfo that
        /// EnableAgentSystem passes on.
        /// </summary>
        public void NewInitGameConfig()
        {
            string configPath = persiPath + "/Lua_Scripts/GModeConfig.xml";
            LuaAgentSystem agentSystem = LuaAgentSystem.GetInstance();
            agentSystem.InitGameConfig(configPath);

            // 添加C#法术系统回调
            agentSystem.AddAgentSystemCallback(DestoryObj, BindGameObject,
                 BindGameObjectByObj, GetGameObjectByName, GetGameObjectByTag);

            agentSystem.EnableAgentSystem();
        }
    }
}
