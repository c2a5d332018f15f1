using NLua;

namespace AgentSystem
{
    /// <summary>
    /// The C# API the agent scripts reach as the Lua global CBaseAPI (GetAgent, GetOwnerPC, and CreateObj behind
    /// each class's New).
    /// </summary>
    public static class CBaseAPI
    {
        /// <summary>The instance table of the agent made under this global name.</summary>
        public static LuaTable GetAgent(string name)
        {
            var agent = AgentSystem.singleton.manager.GetAgentByGlobalName(name);
            return agent == null ? null : agent.insTable;
        }

        /// <summary>The instance table of this side's player controller (owned by this connection's player).</summary>
        public static LuaTable GetOwnerPC()
        {
            var system = AgentSystem.singleton;
            var pc = system.manager.listAgent.Find(a => a is PlayerControl && !a.bPendingDestroy &&
                (system.bStandAlone || a.ownerID == AgentSystem.ConnectionPlayerID));
            return pc == null ? null : pc.insTable;
        }

        /// <summary>Gives the instance table a class's New made its C# agent; a name makes it a global.</summary>
        public static void CreateObj(string className, LuaTable table, int ownerId, string name)
        {
            AgentSystem.singleton.manager.CreateAgent(className, table, ownerId, name, "", true);
        }
    }
}
