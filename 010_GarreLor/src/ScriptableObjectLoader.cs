/*
 * Specializes TABLoader for ScriptableObject and reports LoaderResType.ScriptableObject as its
 * resource type.
 */
using UnityEngine;

namespace GarreLor
{
    internal class ScriptableObjectLoader : TABLoader<ScriptableObject>
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.ScriptableObject;
        }
    }
}
