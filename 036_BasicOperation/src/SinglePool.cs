/*
 * Keeps one static pool per type T of reusable instances, created without callbacks, and T needs a
 * public parameterless constructor.
 */
using UnityEngine.Events;

namespace BasicOperation
{
    static class SinglePool<T> where T : new()
    {
        private static readonly ObjectPool<T> s_ListPool = new ObjectPool<T>(null, null);
        public static T Get()
        {
            return s_ListPool.Get();
        }

        public static void Release(T toRelease)
        {
            s_ListPool.Release(toRelease);
        }
    }
}
