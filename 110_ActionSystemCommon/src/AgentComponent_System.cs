/*
 * Gives Lua control of global volume and a way to run named actions on the owner's agent object.
 * Volume calls go through an AudioActions helper that is created on first use and then cached.
 * RunAction finds an action by class name, fills its parameters from a JSON string and then plays
 * it.
 */
using AgentAttributeInCSharp;
using AgentSystem;
using AgentSystemAction;
using NLua;
using UnityEngine;

namespace ActionSystemCommon
{
    public class AgentComponent_System : AgentComponentBase
    {
        private IAudioActions _actions;

        private IAudioActions m_Actions
        {
            get
            {
                if (_actions == null && Owner != null && Owner.agentObj != null)
                {
                    _actions = new AudioActions(Owner.agentObj);
                }

                return _actions;
            }
        }
        
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public ActionOperation SetGlobalVolume(float vol,float time)
        {
            return m_Actions.SetGlobalVolume(vol,time);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public ActionOperation RunAction(string actionClass,string jsonParam)
        {
            // An unknown class name, or a missing owner or agent object, leaves action null, so
            // the error is logged and null is returned instead of an operation.
            var action = Owner?.agentObj?.GetAction(actionClass);

            if (action!=null)
            {
                action.ParamFromJsonData(jsonParam);
                return action.Play();
            }
            else
            {
                Debug.LogErrorFormat("Can not find action class:{0}",actionClass);
                return null;
            }
        }
    }
}
