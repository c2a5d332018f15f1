// Stands in for Unity's UnityEngine.HideFlags: editor visibility and save flags, kept as data.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        HideInInspector = 2,
        HideAndDontSave = 61,
    }
}
