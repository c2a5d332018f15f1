// Stands in for Unity's UnityEngine.MeshTopology: how Mesh.SetIndices reads its index list.
namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
    }
}
