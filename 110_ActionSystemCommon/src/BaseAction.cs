/*
 * Holds the GameObject an action works on, set once at construction.
 */
using UnityEngine;

namespace ActionSystemCommon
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
