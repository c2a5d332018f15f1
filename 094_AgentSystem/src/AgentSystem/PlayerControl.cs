/*
 * Player agent that marks itself as the autonomous proxy on the client that owns it and swaps in a
 * stored component when an address reconnects. It also answers distance-based relevance queries
 * against other agents. Relevance answers are cached in a dictionary that OnUpdate clears, so each
 * other agent is measured at most once per update.
 */
using System.Collections.Generic;
using NLua;
using UnityEngine;

namespace AgentSystem
{
    public class PlayerControl : Agent
    {
        public const string RECONNECTION = "ReConnection";
        public string ipAdress;
        private Dictionary<int, bool> dictRelevancy = new Dictionary<int, bool>();

        public PlayerControl(Lua lua) : base(lua) { }

        public override void Init(string className, LuaTable lAgent, int agentId)
        {
            base.Init(className, lAgent, agentId);
        }

        public override void SetOwner(int Id)
        {
            base.SetOwner(Id);
        }

        public override void InitRoleType(bool bNetWorkCeate = false)
        {
            base.InitRoleType(bNetWorkCeate);
            // Runs after the base has set roleType. It overrides the role only on a client, and
            // only for the agent whose owner is this connection's player.
            if (false == AgentSystem.singleton.bServer && AgentSystem.ConnectionPlayerID == ownerID)
            {
                roleType = RoleType.AutonomousProxy;
            }
        }

        public override void OnUpdate(double DeltaTime)
        {
            base.OnUpdate(DeltaTime);
            dictRelevancy.Clear();
        }

        public bool CheckReconnect(string ip)
        {
            // Looks up a component kept for this address. If one exists, it is handed to
            // ReplaceComp and reactivated.
            AgentComponentBase reconnComp = AgentSystem.singleton.game.GetReconnectComp(ip);
            if (null != reconnComp)
            {
                ReplaceComp(reconnComp);
                reconnComp.SetActive(true);
                Log4Net.ActionLogger.Info("---------User " + ip + "Reconnect:--------");
                return true;
            }
            return false;
        }

        public AgentComponentBase GetReconnectionComp()
        {
            foreach (var kv in this.componentList)
            {
                var compName = kv.Value.GetType().FullName;
                // Matches on the second '_'-separated segment of the full type name. For example,
                // 'Game.Player_ReConnection' splits into 'Game.Player' and 'ReConnection' and
                // matches.
                string[] conpSplit = compName.Split('_');
                if (conpSplit.Length > 1 && conpSplit[1] == RECONNECTION)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        public bool IsNetRelevantFor(Agent other)
        {
            bool relevancy = false;
            if (dictRelevancy.TryGetValue(other.id, out relevancy))
            {
                return relevancy;
            }

            var curPos = this.GetPosition();
            var targetPos = other.GetPosition();
            // Uses the other agent's RelevantDis. Positions 10 apart with a RelevantDis of 12 give
            // true, and that answer is cached until the next OnUpdate.
            relevancy = Vector3.Distance(curPos, targetPos) <= other.RelevantDis;
            dictRelevancy.Add(other.id, relevancy);

            return relevancy;
        }
    }

}
