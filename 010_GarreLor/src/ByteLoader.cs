/*
 * Uses the base class's raw byte loading unchanged and reports LoaderResType.Buffer.
 */
using UnityEngine;
using System;

namespace GarreLor
{
    internal class ByteLoader : ResLoader
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.Buffer;
        }
    }
}
