using AgentSystem;
using UnityEngine;



namespace ActionSystemShell
{
    public
#if UNITY_IOS
    sealed 
#endif
    class AgentSystemHelper
    {

        /// <summary>
        /// Removes the bind agent.
        /// </summary>
        /// <param name="gameObject">Game object.</param>
        public static void RemoveBindAgent(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return;
            }
            Agent agent = AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(gameObject);
            if (agent != null)
            {
                agent.OnDestroy();
            }
            else
            {
                Debug.Log("No Agent Remove!:" + gameObject.name);
            }
        }


        /// <summary>
        /// Adds the bind agent.
        /// </summary>
        /// <returns>The bind agent.</returns>
        /// <param name="gameObject">Game object.</param>
        /// <param name="agentClassName">Agent class name.</param>
        public static Agent AddBindAgent(UnityEngine.GameObject gameObject, string agentClassName)
        {
            //移除原有的挂载agent
            RemoveBindAgent(gameObject);

            Agent agent = AgentSystem.AgentSystem.singleton.manager.InstanceOneAgent(agentClassName, 0, null, true);
            if (agent == null)
            {
                Debug.LogError("Agent create instance failed:" + agentClassName);
                return null;
            }
            agent.agentObj = gameObject;
            return agent;
        }

    }
}
