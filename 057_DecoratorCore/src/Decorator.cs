/*
 * Holds the state shared by every placed decoration: the target skinned mesh renderer, the shared
 * DecalPainter, grab state and a triangle index. CreateDecoObj and FlushDecoratorPosition do
 * nothing here and are overridden by subclasses.
 */
using CommonUtility;
using UnityEngine;

namespace DecoratorCore
{
    public class Decorator
    {
        public bool      bGrab           = false;
        public int       m_triangleIndex = -1;
        public Transform obj;
        public string    resId;
        public int       typeflag;
        public bool      bController     = false;
        public SkinnedMeshRenderer skinMeshRender;

        public DecalPainter painter = null;

        /// <summary>
        /// Searches obj's hierarchy on every read, so obj must be set first, as
        /// Decorator_Mesh.CreateDecoObj does.
        /// </summary>
        public MeshRenderer meshRenderer => obj.GetComponentInChildren<MeshRenderer>();

        public virtual void Init(SkinnedMeshRenderer skinMeshRender, DecalPainter painter)
        {
            this.skinMeshRender = skinMeshRender;
            this.painter        = painter;
        }

        public virtual void CreateDecoObj(GameObject res)
        {
        }

        public virtual void FlushDecoratorPosition()
        {
        }
    }
}
