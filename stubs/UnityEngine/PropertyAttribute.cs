// Stands in for Unity's UnityEngine.PropertyAttribute: base of the inspector-drawing attributes (editor only).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
