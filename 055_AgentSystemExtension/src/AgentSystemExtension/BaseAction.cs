/*
 * Base for helper classes that act on one game object, which is fixed at construction.
 */
using UnityEngine;
using AgentSystem;
using AgentSystemAction;

namespace AgentSystemExtension
{
    public class BaseAction
    {
        public GameObject Owner { get; private set; }

        public BaseAction(GameObject owner)
        {
            Owner = owner;
        }
    }
}
