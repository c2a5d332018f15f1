/*
 * Static name-to-object registry with one dictionary per type argument, used to share the loaded
 * item prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ExtendFileData
{
    class ObjectPool<T> where T : Object
    {
        private static Dictionary<string, T> _pools = new Dictionary<string, T>();

        public static void Add(string name, T t)
        {
            // Adding an existing name replaces its object.
            _pools[name] = t;
        }

        public static T Get(string name)
        {
            T t;
            // A missing name returns null instead of throwing.
            _pools.TryGetValue(name, out t);
            return t;
        }

        public static void Remove(string name)
        {
            if (_pools.ContainsKey(name))
            {
                _pools.Remove(name);
            }
        }

        public static void Clear()
        {
            _pools.Clear();
        }
    }

}
