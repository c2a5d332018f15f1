using System.Collections.Generic;

namespace AgentSystem
{
    /// <summary>
    /// The game class's agent (AgentClass.gameClassName) and the players' logins: a login makes the player's
    /// controller (AgentClass.playerControlName), which takes back the component kept from its address's last
    /// logout; the game's Lua PostLogin/PostLogout are told.
    /// </summary>
    public class Game
    {
        public Agent gameAgent;

        private Dictionary<string, AgentComponentBase> _reconnectComps = new Dictionary<string, AgentComponentBase>();

        /// <summary>Makes the game agent, under the game class's name, when the scripts declare that class.</summary>
        public void Start()
        {
            var manager = AgentSystem.singleton.manager;
            if (manager.GetAgentClassInfo(AgentClass.gameClassName) != null)
            {
                gameAgent = manager.InstanceOneAgent(AgentClass.gameClassName, 0, AgentClass.gameClassName);
            }
        }

        public PlayerControl PostLogin(int connId, string address)
        {
            var pc = AgentSystem.singleton.manager.InstanceOneAgent(AgentClass.playerControlName, connId, null) as PlayerControl;
            if (pc == null)
            {
                return null;
            }
            pc.ipAdress = address;
            pc.CheckReconnect(address);
            if (gameAgent != null)
            {
                gameAgent.CallLuaFunc("PostLogin", new List<object> { pc.insTable });
            }
            return pc;
        }

        public void PostLogout(PlayerControl pc)
        {
            AgentComponentBase comp = pc.GetReconnectionComp();
            if (comp != null && !string.IsNullOrEmpty(pc.ipAdress))
            {
                comp.SetActive(false);
                pc.ResetCompInfo(comp);
                _reconnectComps[pc.ipAdress] = comp;
            }
            if (gameAgent != null)
            {
                gameAgent.CallLuaFunc("PostLogout", new List<object> { pc.insTable });
            }
            pc.OnDestroy();
        }

        /// <summary>The component kept from the last logout at this address, given once.</summary>
        public AgentComponentBase GetReconnectComp(string ip)
        {
            AgentComponentBase comp;
            if (ip != null && _reconnectComps.TryGetValue(ip, out comp))
            {
                _reconnectComps.Remove(ip);
                return comp;
            }
            return null;
        }
    }
}
