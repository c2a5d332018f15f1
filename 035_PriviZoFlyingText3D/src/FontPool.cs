/*
 * Caches loaded font faces by path and reloads any cached face that has been disposed.
 */
using System.Collections.Generic;
using UnityEngine;
using SharpFont;

namespace PriviZo.FlyingText3D
{
    internal class FontPool
    {
        static Dictionary<string, Face> _pools = new Dictionary<string, Face>();

        /// <summary>
        /// On a miss with 200 faces cached, every cached face is disposed and the cache emptied, so
        /// faces returned earlier become disposed too. A failed load returns null and is not
        /// cached.
        /// </summary>
        public static Face Get(string path)
        {
            Face face;
            if (!_pools.TryGetValue(path, out face) || face.IsDisposed)
            {
                face = LoadFont.LoadFace(path);
                if (face != null)
                {
                    //设置最大缓存数量
                    if (_pools.Count >= 200)
                    {
                        foreach (var cacheFont in _pools)
                        {
                            cacheFont.Value.Dispose();
                        }
                        _pools.Clear();
                    }
                    _pools[path] = face;
                }
            }
            return face;
        }
    }
}
