using System.Collections.Generic;

namespace AgentSystem
{
    /// <summary>
    /// Replicated properties held back until the agents they refer to have their channels.
    /// </summary>
    public class AgentPropRepCache
    {
        private LinkedList<AgentPropertyBase> cache = new LinkedList<AgentPropertyBase>();

        public void AddToCache(AgentPropertyBase prop)
        {
            cache.AddLast(prop);
        }

        public LinkedList<AgentPropertyBase> GetCacheProp()
        {
            return cache;
        }
    }
}
