/*
 * Exposes detection queries to Lua by forwarding each call to a DetectionActions helper built from
 * the owner's agent object on first use and cached in _actions. NotifyNewAgentObj drops the cache,
 * so the next query builds a new helper for the current agent object.
 */
using System.Collections.Generic;
using AgentAttributeInCSharp;
using AgentSystem;
using NLua;

namespace ActionSystemCommon
{
    public class AgentComponent_Detection : AgentComponentBase, IDetectionActions
    {
        private IDetectionActions _actions;

        private IDetectionActions m_Actions
        {
            get
            {
                if (_actions == null && Owner != null && Owner.agentObj != null)
                {
                    _actions = new DetectionActions(Owner.agentObj);
                }

                return _actions;
            }
        }

        public override void NotifyNewAgentObj()
        {
            base.NotifyNewAgentObj();
            _actions = null;
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public List<LuaTable> GetNearbyAgents(float radius, LuaTable ignoreLayer = null)
        {
            // ignoreLayer defaults to null and is passed on unchanged, so the helper decides how a
            // missing layer filter is treated.
            return m_Actions.GetNearbyAgents(radius, ignoreLayer);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public LuaTable GetAgentByMouseOver(float range,LuaTable ignoreLayer = null)
        {
            return m_Actions.GetAgentByMouseOver(range,ignoreLayer);
        }
    }
}
