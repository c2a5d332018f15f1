/*
 * Gives the agent system control over the Unity Camera on an agent's GameObject. Each public
 * method is tagged for Lua read-write access and the ENTERFUNCTION network setting. The camera is
 * looked up among the agent object's children when a new object is assigned, and again before each
 * setter if it is still missing. The setters do nothing when no camera is found. Blur and shake
 * calls go to a CameraActions helper that is created on first use and dropped whenever the agent
 * object changes.
 */
using UnityEngine;

using AgentSystem;
using AgentAttributeInCSharp;

namespace ActionSystemCommon
{
    public class AgentComponent_Camera : AgentComponentBase, ICameraActions
    {
        Camera mCamera = null;
		ICameraActions _actions = null;
		/// <summary>
		/// Created on first access from the current agent object; stays null while Owner or its
		/// agentObj is missing.
		/// </summary>
		ICameraActions m_Actions
		{
			get
			{
				if (_actions == null && Owner != null && Owner.agentObj != null)
				{
					_actions = new CameraActions(Owner.agentObj);
				}
				return _actions;
			}
		}

        public override void NotifyNewAgentObj()
        {
			base.NotifyNewAgentObj();
			// Clearing the cached helper makes the next blur or shake call build one for the new
			// object instead of acting on the old one.
			_actions = null;

            if (Owner != null && Owner.agentObj != null)
            {
                mCamera = Owner.agentObj.GetComponentInChildren<Camera>();                
            }
        }

        /// <summary>
        /// Retries the child lookup only while no camera is cached, so a camera added after
        /// NotifyNewAgentObj is still picked up.
        /// </summary>
        void CheckCamera()
        {
            if (mCamera == null && Owner != null && Owner.agentObj != null)
            {
                mCamera = Owner.agentObj.GetComponentInChildren<Camera>();
            }
        }

        [AgentAttriInProperty(isreplicate = true)]
        public int DefalutFov = 50;

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.EREADWRITE, FuncNetPro=FUNCNETPRO.ENTERFUNCTION)]
        public override void SetActive(bool bActive = true)
        {
            CheckCamera();

            if (mCamera != null)
            {
                // Only the Camera component's enabled flag changes; the GameObject itself stays
                // active.
                mCamera.enabled = bActive;
            }
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.EREADWRITE, FuncNetPro = FUNCNETPRO.ENTERFUNCTION)]
        public void SetFov(float value)
        {
            CheckCamera();

            if (mCamera != null)
            {
                mCamera.fieldOfView = value;
            }
        }

		[AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.EREADWRITE, FuncNetPro = FUNCNETPRO.ENTERFUNCTION)]
        public void SetNearClipPlane(float value)
        {
            CheckCamera();

            if (mCamera != null)
            {
                mCamera.nearClipPlane = value;
            }
        }

		[AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.EREADWRITE, FuncNetPro = FUNCNETPRO.ENTERFUNCTION)]
        public void SetFarClipPlane(float value)
        {
            CheckCamera();

            if (mCamera != null)
            {
                mCamera.farClipPlane = value;
            }
        }
		
		[AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.EREADWRITE, FuncNetPro = FUNCNETPRO.ENTERFUNCTION)]
        public AgentSystemAction.ActionOperation FadeInBlur(float fadeTime)
        {
			return m_Actions.FadeInBlur(fadeTime);
        }
		
		[AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.EREADWRITE, FuncNetPro = FUNCNETPRO.ENTERFUNCTION)]
        public AgentSystemAction.ActionOperation FadeOutBlur(float fadeTime)
        {
            return m_Actions.FadeOutBlur(fadeTime);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.EREADWRITE, FuncNetPro = FUNCNETPRO.ENTERFUNCTION)]
        public AgentSystemAction.ActionOperation Shake(float amount, float duration)
        {
            return m_Actions.Shake(amount,duration);
        }

        
   }
}
