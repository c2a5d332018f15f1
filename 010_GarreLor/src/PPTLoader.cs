/*
 * Uses the base class's raw byte loading unchanged and reports LoaderResType.PPT.
 */
using UnityEngine;

namespace GarreLor
{
    internal class PPTLoader : ResLoader
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.PPT;
        }
    }
}
