/*
 * Routes Lua animation requests for an agent to a RoleAnimationActions helper, which is created
 * lazily on first use. The helper is built only when the agent object has an Animator somewhere in
 * its children. An agent with a Character but no Animator gets no helper, so its calls are skipped
 * silently by the null-conditional forwarding. Each public method first checks that the owner
 * still has an agent object, logs and returns if not, and otherwise forwards to the matching
 * helper method.
 */
using AgentAttributeInCSharp;
using AgentSystem;
using UnityEngine;
using HDAvatarEditer;

namespace AgentSystemExtension
{
    class AgentComponent_RoleAnimation : AgentComponentBase
    {
        /// <summary>
        /// Stays null until an Animator is found, so for agents without one the getter repeats its
        /// lookups on every call.
        /// </summary>
        private IRoleAnimationAction _actions;

        private IRoleAnimationAction m_Actions
        {
            get
            {
                if (_actions == null)
                {
                    if (Owner != null && Owner.agentObj != null)
                    {
                        if (Owner.agentObj.GetComponentInChildren<Animator>() == null)
                        {
                            // Reached only when no Animator exists; it logs only when the
                            // Character is missing as well.
                            if (Owner.agentObj?.GetComponent<Character>() == null)
                            {
                                Debug.Log("Character not find");
                                return null;
                            }
                            //  暂不支持模型动画播放因为如果这么播放无法新旧动画混合
                        }
                        else
                        {
                            _actions = new RoleAnimationActions(Owner.agentObj);
                        }
                    }
                }
                return _actions;
            }
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void PlayAnimationClip(AnimationClip clip)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Animation agent obj not find");
                return;
            }
            // m_Actions is null when no helper could be built, and the call then does nothing.
            m_Actions?.PlayAnimationClip(clip);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void PlayAnimation(string resId)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Animation agent obj not find");
                return;
            }
            m_Actions?.PlayAnimation(resId);
        }


        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void PlayMorphAnimation(string resId)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Animation agent obj not find");
                return;
            }
            m_Actions?.PlayMorphAnimation(resId);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void PlayMorphAnimationClip(AnimationClip clip)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Animation agent obj not find");
                return;
            }
            // Clip-based morph playback maps onto the interface's
            // PlayMorphAnimation(AnimationClip) overload.
            m_Actions?.PlayMorphAnimation(clip);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void SampleAnimationClip(AnimationClip clip, float time)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Animation agent obj not find");
                return;
            }
            // time is passed through unchanged; its units and range are left to the helper.
            m_Actions?.SampleAnimationClip(clip, time);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void SampleMorphAnimationClip(AnimationClip clip, float time)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Animation agent obj not find");
                return;
            }
            m_Actions?.SampleMorphAnimationClip(clip, time);
        }
    }
}
