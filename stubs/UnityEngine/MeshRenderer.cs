// Stands in for Unity's UnityEngine.MeshRenderer: renders the MeshFilter's mesh on its GameObject (nothing is drawn).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter == null ? null : filter.sharedMesh;
            }
        }
    }
}
