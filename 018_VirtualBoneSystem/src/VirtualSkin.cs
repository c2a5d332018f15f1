/*
 * A component on a bound object that holds its renderer, its owning system and per-vertex binding
 * data. virtualSkinRenderer calls GetComponent on every access. RootBone is read lazily from the
 * renderer's root bone on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VirtualBoneSystem
{
    //挂载到需要绑定虚拟骨骼的物体上
    public class VirtualSkin : MonoBehaviour
    {
        public VirtualBoneSystem owner;
        public SkinnedMeshRenderer virtualSkinRenderer => GetComponent<SkinnedMeshRenderer>();

        public List<VirtualVertexInfo_Vetex> virtualVertexs = new List<VirtualVertexInfo_Vetex>();

        private GameObject _RootBone;

        public GameObject RootBone
        {
            get => _RootBone ?? (_RootBone = virtualSkinRenderer.rootBone.gameObject);
            set => _RootBone = value;
        }
    }
}
