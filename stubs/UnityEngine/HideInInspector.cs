// Stands in for Unity's UnityEngine.HideInInspector: an editor hint, no effect in the player.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
