using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NLua;
using UnityEngine;

namespace AgentSystem
{
    /// <summary>
    /// The agent runtime: one Lua state with the agent classes its scripts declare, the agents made from them
    /// (manager), the game class's agent (game), the C# components the component DLLs hold, and, out of standalone
    /// mode, the network. The host hands it the scripts (Init), drives it each frame (OnUpdate, FixedUpdate) and
    /// answers its scene callbacks (cb_*).
    /// </summary>
    public class AgentSystem
    {
        public delegate void delDestroyGameobject(GameObject obj);
        public delegate void delBindGameObject(Agent agent, string name);
        public delegate void delBingGameObject(Agent agent, GameObject obj);
        public delegate GameObject delGetGameObject(string name);
        public delegate GameObject delProduceGameobject(string className, Agent agent);

        private static AgentSystem _singleton;
        public static AgentSystem singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new AgentSystem();
                }
                return _singleton;
            }
        }

        /// <summary>The player id the server gave this client's connection.</summary>
        public static int ConnectionPlayerID = -1;

        public AgentLua _lua;
        public AgentManager manager = new AgentManager();
        public Game game = new Game();
        public bool bServer;
        public bool bStandAlone = true;

        /// <summary>The agent class XML configs (root AgentCofig): the .xml files beside the agent scripts.</summary>
        public List<string> CompConfigPaths = new List<string>();

        /// <summary>The C# components of the component DLLs by full type name.</summary>
        public Dictionary<string, Type> AgentSystemExType = new Dictionary<string, Type>();

        public delDestroyGameobject cb_DestroyGameobject;
        public delBindGameObject cb_BindGameObject;
        public delBingGameObject cb_BindGameObjectByobj;
        public delGetGameObject cb_GetGameObject;
        public delGetGameObject cb_GetGameobjectByTag;
        public delProduceGameobject cb_ProduceGameobject;

        private Dictionary<string, AgentCAction> _cActions = new Dictionary<string, AgentCAction>();

        /// <summary>
        /// Starts the Lua state (closing a running one): the engine's globals, the library paths, the component types of the DLLs, then
        /// the start script and the agent scripts, whose agent classes are then generated; the game class gets
        /// its agent. Out of standalone mode the network starts (server or client).
        /// </summary>
        public void Init(string startLua, string[] luaFiles, List<Assembly> dlls, bool isServer, List<string> libPaths, bool standAlone = true)
        {
            // A second Init starts anew: the running state is closed first.
            Close();
            bServer = isServer;
            bStandAlone = standAlone;

            _lua = new AgentLua();
            _lua.LoadCLRPackage();
            _lua.DoString(
                "luanet.load_assembly('Assembly-CSharp') luanet.load_assembly('UnityEngine') " +
                "CBaseAPI = luanet.import_type('AgentSystem.CBaseAPI') Vector3 = luanet.import_type('UnityEngine.Vector3')", "engine");

            if (libPaths != null)
            {
                foreach (string path in libPaths)
                {
                    _lua.DoString("package.path = '" + path.Replace("\\", "/") + "?.lua;' .. package.path", "engine");
                }
            }

            if (dlls != null)
            {
                foreach (Assembly dll in dlls)
                {
                    foreach (Type type in dll.GetTypes())
                    {
                        if (!type.IsAbstract && typeof(AgentComponentBase).IsAssignableFrom(type))
                        {
                            AgentSystemExType[type.FullName] = type;
                        }
                    }
                }
            }

            CompConfigPaths.Clear();
            if (luaFiles != null)
            {
                foreach (string file in luaFiles)
                {
                    string dir = Path.GetDirectoryName(file);
                    foreach (string xml in Directory.GetFiles(dir, "*.xml"))
                    {
                        if (!CompConfigPaths.Contains(xml))
                        {
                            CompConfigPaths.Add(xml);
                        }
                    }
                }
            }

            AgentClass.InitEngine(_lua);

            if (!string.IsNullOrEmpty(startLua) && File.Exists(startLua))
            {
                LoadLuaFile(startLua);
            }
            if (luaFiles != null)
            {
                foreach (string file in luaFiles)
                {
                    LoadLuaFile(file);
                }
            }

            AgentClass.GenerateAgentClass(_lua, ref manager.agentClasses);

            if (!bStandAlone)
            {
                NetworkManager.Instance.Init(bServer);
            }

            game.Start();
        }

        private void LoadLuaFile(string file)
        {
            try
            {
                _lua.DoFile(file);
            }
            catch (Exception e)
            {
                printException("load lua {0} error: {1}", file, e.Message);
            }
        }

        public void OnUpdate(double deltaTime)
        {
            if (_lua == null)
            {
                return;
            }
            if (!bStandAlone)
            {
                NetworkManager.Instance.OnUpdate(deltaTime);
            }
            foreach (Agent agent in manager.listAgent.ToArray())
            {
                if (!agent.bPendingDestroy)
                {
                    agent.OnUpdate(deltaTime);
                }
            }
        }

        public void FixedUpdate(double deltaTime)
        {
            if (_lua == null)
            {
                return;
            }
            foreach (Agent agent in manager.listAgent.ToArray())
            {
                if (!agent.bPendingDestroy)
                {
                    agent.OnFixedUpdate(deltaTime);
                }
            }
        }

        /// <summary>Destroys every agent, stops the network and closes the Lua state; the next use starts anew.</summary>
        public static void ReleaseSingleton()
        {
            if (_singleton == null)
            {
                return;
            }
            _singleton.Close();
            _singleton = null;
        }

        private void Close()
        {
            foreach (Agent agent in manager.listAgent.ToArray())
            {
                agent.OnDestroy();
            }
            if (!bStandAlone && _lua != null)
            {
                NetworkManager.Instance.DisposeMgr();
            }
            if (_lua != null)
            {
                _lua.Dispose();
                _lua = null;
            }
            AgentClass.ClassInitTag = false;
        }

        /// <summary>Runs more agent scripts (code, or files when bFile) and registers the classes they declare.</summary>
        public static void AddAddtiveAgentClass(List<string> agentClasses, bool bFile)
        {
            foreach (string code in agentClasses)
            {
                if (bFile)
                {
                    singleton._lua.DoFile(code);
                }
                else
                {
                    singleton._lua.DoString(code);
                }
            }
            AgentClass.ReloadAgentClass(singleton._lua, ref singleton.manager.agentClasses);
        }

        /// <summary>Drops the named agent classes from Lua and from the class list.</summary>
        public static void RemoveAgentClass(List<string> agentClasses)
        {
            foreach (string name in agentClasses)
            {
                singleton._lua[name] = null;
                singleton.manager.agentClasses.Remove(name);
            }
            AgentClass.ReloadAgentClass(singleton._lua, ref singleton.manager.agentClasses);
        }

        /// <summary>An agent's instance table holds its C# agent under AGENT_CSHARP.</summary>
        public bool TableIsAgent(LuaTable table)
        {
            return table != null && table[Agent.AgentLuaKey] is Agent;
        }

        /// <summary>
        /// The C# component method an action names: "Component.Type.Method" is the method Method of the
        /// component type Component.Type.
        /// </summary>
        public AgentCAction GetCActionByName(string funcName)
        {
            AgentCAction action;
            if (_cActions.TryGetValue(funcName, out action))
            {
                return action;
            }
            int dot = funcName.LastIndexOf('.');
            if (dot <= 0)
            {
                return null;
            }
            string compName = funcName.Substring(0, dot);
            Type type;
            if (!AgentSystemExType.TryGetValue(compName, out type))
            {
                type = Type.GetType(compName);
            }
            MethodInfo method = type == null ? null : type.GetMethod(funcName.Substring(dot + 1));
            if (method == null)
            {
                return null;
            }
            action = new AgentCAction { funcName = funcName, Memberinfo = method };
            _cActions[funcName] = action;
            return action;
        }

        /// <summary>The client lost the server: the agents the server replicated here go.</summary>
        public void ClientConnectCloseCB()
        {
            PrintWarning("connection to the agent server closed");
            foreach (Agent agent in manager.listAgent.ToArray())
            {
                if (agent.roleType != Agent.RoleType.Authority)
                {
                    manager.DestroyAgent(agent);
                    agent.OnDestroy();
                }
            }
        }

        /// <summary>Milliseconds of the system clock.</summary>
        public static double GetTimeStamp()
        {
            return (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        public static void PrintLog(string format, params object[] args)
        {
            Log4Net.ActionLogger.Info(format, args);
        }

        public static void PrintWarning(string format, params object[] args)
        {
            Log4Net.ActionLogger.Warning(format, args);
        }

        public static void printException(string format, params object[] args)
        {
            Log4Net.ActionLogger.Error(format, args);
        }
    }
}
