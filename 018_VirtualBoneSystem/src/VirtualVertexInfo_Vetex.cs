/*
 * Binding record for one skin vertex: its mesh index, its starting data, and weights over
 * VirtualBones list indices.
 */
using UnityEngine;

namespace VirtualBoneSystem
{
    [System.Serializable]
    public class VirtualVertexInfo_Vetex
    {
        public int index;
        public Vector3 Position;
        public Vector3 Normal;
        public Vector4 Tangent;
        public BoneWeight VirtualBoneWeights;
    }
}
