// Stands in for Unity's UnityEngine.Assertions.Assert: the files that import UnityEngine.Assertions call none of its checks.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
