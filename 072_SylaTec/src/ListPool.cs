/*
 * Keeps static pools over the ObjectPool from BasicOperation, one per closed type T: ListPool
 * clears each list as it is released, while SinglePool passes no reset action, so released objects
 * come back with their old state.
 */
using System.Collections.Generic;
using BasicOperation;

namespace SylaTec
{
    /// <summary>
    /// 列表对象池，回收时清空列表
    /// </summary>
    public static class ListPool<T>
    {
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

    /// <summary>
    /// 单个对象的对象池
    /// </summary>
    public static class SinglePool<T> where T : new()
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
