// Stands in for Unity's UnityEngine.CombineInstance: one mesh (or sub-mesh) and its matrix, to be merged with others.
namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
