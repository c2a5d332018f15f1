// Stands in for Unity's UnityEngine.DisallowMultipleComponent: AddComponent refuses a second one on the same GameObject.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
