/*
 * A serializable container for saved bindings, holding one vertex array per VirtualSkin in the
 * owning system's order.
 */
using UnityEngine;

namespace VirtualBoneSystem
{
    [System.Serializable]
    public class VirtualBoneSystemData
    {
        public System.Collections.Generic.List<VirtualVertexInfo_Vetex[]> virtualVertices_Vertex;

        public VirtualBoneSystemData()
        {
            virtualVertices_Vertex = new System.Collections.Generic.List<VirtualVertexInfo_Vetex[]>();
        }
    }
}
