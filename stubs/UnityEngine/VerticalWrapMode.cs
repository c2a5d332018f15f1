// Stands in for Unity's UnityEngine.VerticalWrapMode: whether lines below the height of its rectangle are cut.
namespace UnityEngine
{
    internal enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }
}
