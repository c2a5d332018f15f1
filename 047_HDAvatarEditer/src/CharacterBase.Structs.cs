/*
 * Nested value types that group data for characters: per-vertex morph deltas, shoe bone data, and
 * a material paired with a property name.
 */
using System.Collections.Generic;
using UnityEngine;
using ResTransfer;

namespace HDAvatarEditer
{
    public partial class CharacterBase : MonoBehaviour
    {
        /// <summary>
        /// Holds three parallel delta arrays for a morph, one each for vertex positions, normals
        /// and tangents.
        /// </summary>
        public struct MorphDataInfo
        {
            public Vector3[] DeltaVertices;
            public Vector3[] DeltaNormals;
            public Vector3[] DeltaTangents;
        }
        public struct ShoeRelativeInfo
        {
            public List<BoneInfo> StandardBonInfos;
            public List<BoneWeight> FootPartBoneWeights;
        }
        public struct TexWithMatInfo
        {
            public Material RelativeMat;
            public string PropertyName;
        }
    }
}
