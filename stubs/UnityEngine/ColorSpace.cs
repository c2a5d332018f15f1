// Stands in for Unity's UnityEngine.ColorSpace: the project's colour space, which the scripts compare against.
namespace UnityEngine
{
    public enum ColorSpace
    {
        Linear = 1,
    }
}
