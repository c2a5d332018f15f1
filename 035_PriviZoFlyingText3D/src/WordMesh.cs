/*
 * Mesh data for one word: vertex and triangle arrays, a submesh count, and start indices marking
 * the front, back and edge vertices and the triangle ranges.
 */
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    public struct WordMesh
    {
        public Vector3[] vertices;
        public int[] triangles;
        public int fronVerticeStartIndex;
        public int backVerticeStartIndex;
        public int edgeVerticeStartIndex;
        public int subMeshCount;
        public int triangleStartIndex;
        public int wordArtTriangleStartIndex;
        public int edgeTriangleStartIndex;
    }
}
