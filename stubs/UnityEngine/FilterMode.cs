// Stands in for Unity's UnityEngine.FilterMode: the texture filtering modes the scripts set (kept, nothing is sampled).
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
    }
}
