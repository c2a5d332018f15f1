// The 3D text engine's own pool of loaded assets by name (its missing file, written from its callers).
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// One object per name for each T. Add replaces an object of the same name; Get gives the default (null) for an unknown name.
    /// </summary>
    internal class ObjectPool<T> where T : Object
    {
        private static readonly Dictionary<string, T> _pools = new Dictionary<string, T>();

        public static void Add(string name, T t)
        {
            _pools[name] = t;
        }

        public static T Get(string name, T defaultValue = null)
        {
            T t;
            return _pools.TryGetValue(name, out t) ? t : defaultValue;
        }

        public static void Remove(string name)
        {
            _pools.Remove(name);
        }
    }
}
