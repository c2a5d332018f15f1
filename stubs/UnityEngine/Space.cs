// Stands in for Unity's UnityEngine.Space: whether Transform.Rotate/Translate work in local or world axes.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }
}
