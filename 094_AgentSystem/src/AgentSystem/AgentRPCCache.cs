using System.Collections.Generic;

namespace AgentSystem
{
    /// <summary>
    /// RPCs held back until the agents they name have their channels.
    /// </summary>
    public class AgentRPCCache
    {
        private LinkedList<AgentActionBase> cache = new LinkedList<AgentActionBase>();

        public void AddToCache(AgentActionBase action)
        {
            cache.AddLast(action);
        }

        public LinkedList<AgentActionBase> GetCache()
        {
            return cache;
        }
    }
}
