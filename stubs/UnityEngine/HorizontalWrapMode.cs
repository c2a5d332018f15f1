// Stands in for Unity's UnityEngine.HorizontalWrapMode: whether text wraps at the width of its rectangle.
namespace UnityEngine
{
    internal enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }
}
