/*
 * Specializes TABLoader for Font and reports LoaderResType.Font as its resource type.
 */
using UnityEngine;

namespace GarreLor
{
    internal class FontABLoader : TABLoader<Font>
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.Font;
        }
    }
}
