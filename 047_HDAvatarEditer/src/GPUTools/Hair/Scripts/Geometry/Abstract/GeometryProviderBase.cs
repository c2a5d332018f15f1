using System.Collections.Generic;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.Abstract
{
    /// <summary>
    /// Gives the hair's strands: their vertices (GetSegmentsNum a strand), and for each strand the
    /// scalp vertex it grows from.
    /// </summary>
    public abstract class GeometryProviderBase : MonoBehaviour
    {
        public abstract List<Vector3> GetVertices();

        public abstract int[] GetHairRootToScalpMap();

        public abstract int GetSegmentsNum();

        public abstract int GetStandsNum();
    }
}
