/*
 * Result objects for answers taken from cache. One wraps any already-loaded object for Get; the
 * other holds a Scene returned by GetScene.
 */
using UnityEngine;

namespace GarreLor
{
    internal class CacheResLoaderData : ResLoaderData
    {
        public object data;

        public override object Get()
        {
            return data;
        }


    }
    internal class CacheSceneLoaderData : ResLoaderData
    {
        public UnityEngine.SceneManagement.Scene data;

        public override UnityEngine.SceneManagement.Scene GetScene()
        {
            return data;
        }
    }
}
