// Stands in for Unity's UnityEngine.ExecuteInEditMode: an editor hint, no effect in the player.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
