using System.Collections.Generic;
using NLua;
using UnityEngine;

namespace AgentSystem
{
    /// <summary>
    /// The agent classes of the Lua state and the live agents: makes an agent of a class (its Lua instance, its C#
    /// side, its id) and finds agents by id, scene object, object tag or name.
    /// </summary>
    public class AgentManager
    {
        public Dictionary<string, AgentClass> agentClasses = new Dictionary<string, AgentClass>();
        public List<Agent> listAgent = new List<Agent>();

        /// <summary>Told of each agent that destroys itself, so the network drops it (NetworkManager).</summary>
        public Agent.delDestroy cb_delNotifyNetWorkDestroyAgent;

        private int _nextId = 1;

        /// <summary>
        /// A new instance of the class, as a Lua global of its own (InstanceLuaAgent), with its C# agent; a
        /// globalName makes it reachable under that name too. Null for an unknown class.
        /// </summary>
        public Agent InstanceOneAgent(string className, int ownerId, string globalName, bool bAutoStart = true)
        {
            var lua = AgentSystem.singleton._lua;
            if (lua == null || !agentClasses.ContainsKey(className))
            {
                AgentSystem.printException("InstanceOneAgent: no agent class {0}", className);
                return null;
            }
            string autoRefName = "";
            LuaTable table = AgentClass.InstanceLuaAgent(lua, className, ref autoRefName);
            if (table == null)
            {
                return null;
            }
            return CreateAgent(className, table, ownerId, globalName, autoRefName, bAutoStart);
        }

        /// <summary>The C# agent of a Lua instance table: registered, initialised (Lua Initialize) and owned.</summary>
        public Agent CreateAgent(string className, LuaTable table, int ownerId, string globalName, string autoRefName, bool bAutoStart)
        {
            var lua = AgentSystem.singleton._lua;
            Agent agent = className == AgentClass.playerControlName ? new PlayerControl(lua) : new Agent(lua);
            agent.autoRefName = autoRefName ?? "";
            agent.bAutoStart = bAutoStart;
            if (!string.IsNullOrEmpty(globalName))
            {
                agent.bGlobal = true;
                agent.globalName = globalName;
                lua[globalName] = table;
            }
            agent.cb_destroy += DestroyAgent;
            listAgent.Add(agent);
            agent.Init(className, table, _nextId++);
            agent.SetOwner(ownerId);
            return agent;
        }

        public void DestroyAgent(Agent agent)
        {
            listAgent.Remove(agent);
        }

        public AgentClass GetAgentClassInfo(string className)
        {
            AgentClass ac;
            agentClasses.TryGetValue(className, out ac);
            return ac;
        }

        public Agent GetAgentById(int id)
        {
            return listAgent.Find(a => a.id == id);
        }

        public Agent GetAgentByObj(GameObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            return listAgent.Find(a => !a.bPendingDestroy && a.agentObj == obj);
        }

        /// <summary>The agent of the object the host finds by this tag (its guid).</summary>
        public Agent GetAgentByObjByTag(string tag)
        {
            var find = AgentSystem.singleton.cb_GetGameobjectByTag;
            return find == null ? null : GetAgentByObj(find(tag));
        }

        /// <summary>The agent of the object the host finds by this name, else of a bound object so named.</summary>
        public Agent GetAgentByObjName(string objName)
        {
            var find = AgentSystem.singleton.cb_GetGameObject;
            Agent agent = find == null ? null : GetAgentByObj(find(objName));
            return agent ?? listAgent.Find(a => !a.bPendingDestroy && a.agentObj != null && a.agentObj.name == objName);
        }

        public Agent GetAgentByGlobalName(string globalName)
        {
            return listAgent.Find(a => !a.bPendingDestroy && a.bGlobal && a.globalName == globalName);
        }
    }
}
