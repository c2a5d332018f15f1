// Stands in for Unity's UnityEngine.Profiling.Profiler: the files that import UnityEngine.Profiling take no samples.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
