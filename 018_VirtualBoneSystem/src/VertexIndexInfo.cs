/*
 * Pairs a skin index with a vertex index inside that skin.
 */
using UnityEngine;
using LitJson;

namespace VirtualBoneSystem
{
    public struct VertexIndexInfo
    {
        public int skinIndex ;
        public int VertexIndexInSkin;
    }
}
