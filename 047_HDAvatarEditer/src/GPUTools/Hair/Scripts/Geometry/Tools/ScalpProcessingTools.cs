/*
 * Brute-force nearest-vertex search that compares every strand root with every scalp vertex.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.Tools
{
    public static class ScalpProcessingTools
    {
        /// <summary>
        /// For each strand (segments vertices from its root), the index of the scalp vertex
        /// nearest to its root.
        /// </summary>
        public static List<int> HairRootToScalpIndices(List<Vector3> scalpVertices, List<Vector3> hairVertices, int segments)
        {
            var result = new List<int>();
            // Roots are every segments-th vertex: with 5, indices 0, 5, 10 and so on. 23 vertices
            // give 5 entries, the last for a 3-vertex tail.
            for (var i = 0; i < hairVertices.Count; i += segments)
            {
                var root = hairVertices[i];
                var nearest = 0;
                var nearestDistance = float.MaxValue;
                for (var j = 0; j < scalpVertices.Count; j++)
                {
                    // Squared distance orders points the same way true distance does, without a
                    // square root.
                    var distance = (scalpVertices[j] - root).sqrMagnitude;
                    // Strict less-than keeps the lowest index on a tie; an empty scalp list yields
                    // 0.
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearest = j;
                    }
                }
                result.Add(nearest);
            }
            return result;
        }
    }
}
