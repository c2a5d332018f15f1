/*
 * Loads the first Texture2D from an AssetBundle and reports its type as Texture2D.
 */
using UnityEngine;

namespace GarreLor
{
    internal class Texture2DABLoader : TABLoader<Texture2D>
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.Texture2D;
        }
    }
}
