/*
 * Gathers what AgentSystem.Init needs and hands it over. InitGameConfig reads the game config,
 * scans the framework and project folders for LuaAgents and LuaCodes .lua files and builds the Lua
 * library search paths. It also loads component assemblies into a LuaAgentSystemInfo.
 * EnableAgentSystem then passes that info to AgentSystem.singleton.Init, so it must follow a
 * successful InitGameConfig. LuaAgentInfo holds file lists and merges them with +.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using AgentSystem;
using System.Reflection;
using System;

namespace ActionSystemShell
{
    public class LuaAgentSystemInfo
    {
        public string startLua;

        public List<string> agentLuaPaths;
        public List<string> acConfigPaths;
        public List<string> luaLibPaths;
        public List<Assembly> acDlls;
    }

    public class LuaAgentInfo
    {
        // Lua agent files
        public List<string> agentLuaFiles;

        // normal lua files
        public List<string> pureLuaFiles;

        /// <summary>
        /// Returns a new list holding only agentLuaFiles; pureLuaFiles is not included.
        /// </summary>
        public List<string> GetAllLuaFiles()
        {
            List<string> allLuaFiles = new List<string>();
            if (this.agentLuaFiles != null && this.agentLuaFiles.Count > 0)
            {
                allLuaFiles.AddRange(agentLuaFiles);
            }


            return allLuaFiles;
        }


        /// <summary>
        /// If one operand is null, the other instance itself is returned, not a copy. Two non-null
        /// operands give a new instance whose lists hold one's files followed by another's.
        /// </summary>
        public static LuaAgentInfo operator +(LuaAgentInfo one, LuaAgentInfo another)
        {
            LuaAgentInfo info = null;
            if (one == null)
            {
                info = another;
            }

            else if (another == null)
            {
                info = one;
            }

            else
            {
                info = new LuaAgentInfo();
                info.agentLuaFiles = AppendList(one.agentLuaFiles, another.agentLuaFiles);
                info.pureLuaFiles = AppendList(one.pureLuaFiles, another.pureLuaFiles);
            }

            return info;
        }

        /// <summary>
        /// Returns null only when both inputs are null; otherwise the result is a new list, so
        /// later changes do not touch either input.
        /// </summary>
        private static List<string> AppendList(List<string> one, List<string> another)
        {
            List<string> appended = null;
            if (one == null)
            {
                appended = (another == null ? null : new List<string>(another));
            }

            else if (another == null)
            {
                appended = new List<string>(one);
            }

            else
            {
                appended = new List<string>(one);
                appended.AddRange(another);
            }

            return appended;
        }
    }

    /// <summary>
    /// 为Lua法术系统提供 加载脚本 和 加载C#组件 的功能
    /// </summary>
    public class LuaAgentSystem
    {
        /// <summary>
        /// Chooses the Init call in InitAgentSystem; false adds a trailing false argument.
        /// </summary>
        public bool standAlone = true;

        /// <summary>
        /// When non-empty, these override the config's framework and project paths; they must be
        /// set before InitGameConfig.
        /// </summary>
        public string luaFrameworkPath;
        public string luaProjectPath;

        private LuaAgentInfo commonInfo;

        private LuaAgentSystemInfo systemInfo;

        private static LuaAgentSystem _instance = null;
        public static LuaAgentSystem GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LuaAgentSystem();
            }

            return _instance;
        }

        /// <summary>
        /// Returns whether the config file existed. Only the first successful call while commonInfo
        /// is null builds commonInfo and systemInfo; later calls read the config and change
        /// nothing. For example, framework "/d/F" adds "/d/F/", "/d/F/LuaAgents/" and
        /// "/d/F/LuaCodes/", and the project path's three come after.
        /// </summary>
        public bool InitGameConfig(string configPath)
        {
            GameModeConfig gmConfig = GameModeConfig.Create(configPath);

            if (gmConfig != null && commonInfo == null)
            {
                string actualFrameworkPath =
                    string.IsNullOrEmpty(luaFrameworkPath) ? gmConfig.frameworkPath : luaFrameworkPath;

                string actualProjectPath =
                    string.IsNullOrEmpty(luaProjectPath) ? gmConfig.projectPath : luaProjectPath;

                // This must run before systemInfo is built, because agentLuaPaths comes from
                // commonInfo. commonInfo stays null when both folders are missing, and the list is
                // then empty.
                InitCommon(actualFrameworkPath, actualProjectPath);

                List<string> luaLibPaths = new List<string>();

                if (!string.IsNullOrEmpty(actualFrameworkPath))
                {
                    luaLibPaths.Add(actualFrameworkPath + "/");
                    luaLibPaths.Add(actualFrameworkPath + "/LuaAgents/");
                    luaLibPaths.Add(actualFrameworkPath + "/LuaCodes/");
                }

                if (!string.IsNullOrEmpty(actualProjectPath))
                {
                    luaLibPaths.Add(actualProjectPath + "/");
                    luaLibPaths.Add(actualProjectPath + "/LuaAgents/");
                    luaLibPaths.Add(actualProjectPath + "/LuaCodes/");
                }

                systemInfo = new LuaAgentSystemInfo()
                {
                    startLua = gmConfig.agentGame,
                    agentLuaPaths = commonInfo != null ? commonInfo.GetAllLuaFiles() : new List<string>(),
                    acDlls = LoadACDLL(gmConfig.agentComPath, gmConfig.agentCompDLLNames),
                    luaLibPaths = luaLibPaths
                };
            }

            return gmConfig != null;
        }


        public void Update()
        {
            double dt = Time.deltaTime;
            AgentSystem.AgentSystem.singleton.OnUpdate(dt);
        }

        public void EnableAgentSystem()
        {
            // systemInfo is null until InitGameConfig succeeds.
            InitAgentSystem(systemInfo, standAlone);

            Debug.Log("Lua was enabled");
        }

        public void DisableAgentSystem()
        {
            AgentSystem.AgentSystem.ReleaseSingleton();

            Debug.Log("Lua was disable");
        }

        private void InitAgentSystem(LuaAgentSystemInfo info, bool isStandAlone)
        {
            if (isStandAlone)
            {
                AgentSystem.AgentSystem.singleton.Init(info.startLua, info.agentLuaPaths.ToArray(), info.acDlls, false, info.luaLibPaths);
            }
            else
            {
                AgentSystem.AgentSystem.singleton.Init(info.startLua, info.agentLuaPaths.ToArray(), info.acDlls, false, info.luaLibPaths, false);
            }

        }

        /// <summary>
        /// Each non-null delegate is converted through its Invoke method group to the event's
        /// delegate type and added with +=, so calling this twice registers each handler twice.
        /// </summary>
        public void AddAgentSystemCallback(AgentSystem.AgentSystem.delDestroyGameobject destroyGO = null,
            AgentSystem.AgentSystem.delBindGameObject bindGO = null,
            AgentSystem.AgentSystem.delBingGameObject bindGOByObj = null, 
            AgentSystem.AgentSystem.delGetGameObject getGOByName = null, 
            AgentSystem.AgentSystem.delGetGameObject getGOByTag = null)
        {
            if (destroyGO != null)
                AgentSystem.AgentSystem.singleton.cb_DestroyGameobject += destroyGO.Invoke;

            if(bindGO != null)
                AgentSystem.AgentSystem.singleton.cb_BindGameObject += bindGO.Invoke;

            if (bindGOByObj != null)
                AgentSystem.AgentSystem.singleton.cb_BindGameObjectByobj += bindGOByObj.Invoke;

            if (getGOByName != null)
                AgentSystem.AgentSystem.singleton.cb_GetGameObject += getGOByName.Invoke;

            if (getGOByTag != null)
                AgentSystem.AgentSystem.singleton.cb_GetGameobjectByTag += getGOByTag.Invoke;
        }


        /// <summary>
        /// Phase one loads every ".dll" file in dllPath from its bytes, matching the extension
        /// case-sensitively, and removes each loaded assembly's own name, not its file name, from
        /// dllNames. Phase two loads the remaining names with Assembly.Load. For names [A, B] and a
        /// folder holding A, A comes from bytes and only B is loaded by name. This changes the
        /// caller's list, and failed loads are skipped.
        /// </summary>
        private List<Assembly> LoadACDLL(string dllPath, List<string> dllNames)
        {
            List<Assembly> assemblyList = new List<Assembly>();

            if (Directory.Exists(dllPath))
            {
                var paths = Directory.GetFileSystemEntries(dllPath);
                foreach (var s in paths)
                {
                    string ext = Path.GetExtension(s);
                    if (ext == ".dll")
                    {
                        var asb = SafeLoad(File.ReadAllBytes(s));
                        if (asb == null)
                            continue;
                        assemblyList.Add(asb);

                        if (dllNames != null)
                        {
                            string dllName = asb.GetName().Name;
                            if (dllNames.Contains(dllName))
                                dllNames.Remove(dllName);
                        }
                    }
                }
            }

            if (dllNames != null)
            {
                int len = dllNames.Count;
                for (int i = 0; i < len; i++)
                {
                    Assembly asb = SafeLoad(dllNames[i]);
                    if (asb != null)
                        assemblyList.Add(asb);
                }
            }

            return assemblyList;
        }


        void InitCommon(string frameworkPath, string projectPath)
        {
            LuaAgentInfo framework = LoadFolder(frameworkPath);
            LuaAgentInfo project = LoadFolder(projectPath);
            commonInfo = framework + project;
        }

        /// <summary>
        /// Both overloads log the failure and return null, so callers only need a null check.
        /// </summary>
        private Assembly SafeLoad(string assemblyName)
        {
            Assembly assB = null;

            try
            {
                assB = Assembly.Load(assemblyName);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogFormat("<color=yellow>load {0} dll error : {1}  </color>", assemblyName, e.Message);
                return assB;
            }

            return assB;
        }

        private Assembly SafeLoad(byte[] assemblyData)
        {
            Assembly assB = null;

            try
            {
                assB = Assembly.Load(assemblyData);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogFormat("<color=yellow>load dll error : {0}  </color>", e.Message);
                return assB;
            }

            return assB;
        }

        /// <summary>
        /// Returns null for a missing directory. Only direct subfolders named exactly LuaAgents or
        /// LuaCodes are used, and anything else is ignored.
        /// </summary>
        private LuaAgentInfo LoadFolder(string dir)
        {
            if (Directory.Exists(dir))
            {
                LuaAgentInfo info = new LuaAgentInfo();

                var paths = Directory.GetDirectories(dir);
                foreach (var p in paths)
                {
                    string subFolder = Path.GetFileName(p);
                    if (subFolder == "LuaAgents")
                    {
                        LoadAgentInfo(p, ref info);
                    }

                    else if (subFolder == "LuaCodes")
                    {
                        if (info.pureLuaFiles == null)
                            info.pureLuaFiles = new List<string>();

                        AppendLuaFile(p, ref info.pureLuaFiles);
                    }
                }

                return info;
            }

            return null;
        }

        /// <summary>
        /// Lists .lua files in dir case-insensitively, without recursing. A missing directory
        /// leaves ret as passed.
        /// </summary>
        public static void LoadAgentInfo(string dir, ref LuaAgentInfo ret)
        {
            if (Directory.Exists(dir))
            {
                ret = new LuaAgentInfo();
                ret.agentLuaFiles = new List<string>();

                var paths = Directory.GetFileSystemEntries(dir);
                foreach (var piece in paths)
                {
                    string ext = Path.GetExtension(piece);
                    if (ext.Equals(".lua", StringComparison.OrdinalIgnoreCase))
                    {
                        ret.agentLuaFiles.Add(piece);
                    }
                }
            }
        }

        /// <summary>
        /// set must already exist, and a missing path throws. Only direct entries with a .lua
        /// extension, in any case, are appended.
        /// </summary>
        public static void AppendLuaFile(string path, ref List<string> set)
        {
            var paths = Directory.GetFileSystemEntries(path);
            foreach (var piece in paths)
            {
                string ext = Path.GetExtension(piece);
                if (ext.Equals(".lua", StringComparison.OrdinalIgnoreCase))
                {
                    set.Add(piece);
                }
            }
        }
    }
}
