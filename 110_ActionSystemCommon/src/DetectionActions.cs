using System.Collections.Generic;
using AgentSystem;
using NLua;
using UnityEngine;

namespace ActionSystemCommon
{
    /// <summary>
    /// Finds agents around the owner object: those whose objects lie within a radius, and the one under the mouse
    /// (a ray from the main camera). ignoreLayer lists layers whose objects are skipped.
    /// </summary>
    public class DetectionActions : BaseAction, IDetectionActions
    {
        public DetectionActions(GameObject owner)
            : base(owner)
        {
        }

        public List<LuaTable> GetNearbyAgents(float radius, LuaTable ignoreLayer = null)
        {
            var ignored = LayerMaskOf(ignoreLayer);
            var agents = new List<LuaTable>();
            Vector3 center = Owner.transform.position;
            foreach (Agent agent in AgentSystem.AgentSystem.singleton.manager.listAgent)
            {
                GameObject obj = agent.agentObj;
                if (agent.bPendingDestroy || obj == null || obj == Owner || (ignored & (1 << obj.layer)) != 0)
                {
                    continue;
                }
                if (Vector3.Distance(center, obj.transform.position) <= radius)
                {
                    agents.Add(agent.insTable);
                }
            }
            return agents;
        }

        /// <summary>A table of the agent hit (agent), the point and the distance; null when no agent's object is hit.</summary>
        public LuaTable GetAgentByMouseOver(float range, LuaTable ignoreLayer = null)
        {
            Camera camera = Camera.main;
            RaycastHit hit;
            if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, range, ~LayerMaskOf(ignoreLayer)))
            {
                return null;
            }
            var manager = AgentSystem.AgentSystem.singleton.manager;
            for (Transform t = hit.collider.transform; t != null; t = t.parent)
            {
                Agent agent = manager.GetAgentByObj(t.gameObject);
                if (agent != null)
                {
                    LuaTable info = TableFactory.CreateTable();
                    info["agent"] = agent.insTable;
                    info["point"] = hit.point;
                    info["distance"] = hit.distance;
                    return info;
                }
            }
            return null;
        }

        private static int LayerMaskOf(LuaTable layers)
        {
            int mask = 0;
            if (layers != null)
            {
                foreach (object layer in layers.Values)
                {
                    mask |= 1 << (layer is string ? LayerMask.NameToLayer((string)layer) : System.Convert.ToInt32(layer));
                }
            }
            return mask;
        }
    }
}
