/*
 * Specializes TABLoader for GameObject and reports LoaderResType.GameObject as its resource type.
 */
using UnityEngine;

namespace GarreLor
{
    internal class GameObjectABLoader : TABLoader<GameObject>
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.GameObject;
        }
    }
}
