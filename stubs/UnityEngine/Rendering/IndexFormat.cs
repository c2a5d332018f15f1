// Stands in for Unity's UnityEngine.Rendering.IndexFormat: the index width of a Mesh (kept only).
namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1,
    }
}
