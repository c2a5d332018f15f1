// Stands in for Unity's UnityEngine.HideInInspector: an editor hint, no effect in the player.
using System;

namespace UnityEngine
{
    public sealed class HideInInspector : Attribute
    {
    }
}
