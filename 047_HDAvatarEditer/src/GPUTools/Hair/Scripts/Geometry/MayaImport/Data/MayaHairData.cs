using System.Collections.Generic;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.MayaImport.Data
{
    /// <summary>
    /// Strands imported from Maya strips, in scalp space: Segments points a strand.
    /// </summary>
    [System.Serializable]
    public class MayaHairData
    {
        public int Segments;
        public List<Vector3> Lines;
        public List<Vector3> Vertices;
        public int[] HairRootToScalpMap;
    }
}
