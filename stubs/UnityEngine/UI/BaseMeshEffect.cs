// Stands in for Unity's UnityEngine.UI.BaseMeshEffect: a component that changes the mesh of the Graphic beside it (meshes are never drawn here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
