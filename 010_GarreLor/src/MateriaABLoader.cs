/*
 * Specializes TABLoader for Material and reports LoaderResType.SkinMateria as its resource type.
 */
using UnityEngine;

namespace GarreLor
{
    internal class MateriaABLoader : TABLoader<Material>
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.SkinMateria;
        }
    }
}
