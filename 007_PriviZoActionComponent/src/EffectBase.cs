/*
 * Component base whose Revert and Complete do nothing until effects override them.
 */
using UnityEngine;

namespace PriviZo.ActionComponent
{
    internal class EffectBase : MonoBehaviour
    {
        internal virtual void Revert()
        {
        }

        internal virtual void Complete()
        {
        }
    }
}
