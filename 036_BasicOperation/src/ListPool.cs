/*
 * Hands out reusable List<T> instances from one static pool per element type, created with a
 * callback that clears a list, to avoid new allocations.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace BasicOperation
{
    static class ListPool<T>
    {
        // Object pool to avoid allocations.
        private static readonly ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>(null, l => l.Clear());

        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        public static void Release(List<T> toRelease)
        {
            s_ListPool.Release(toRelease);
        }
    }
}
