/*
 * Gives a MonoBehaviour type one shared instance, found in the scene or created on demand, through
 * a lazily filled static Instance property.
 */
using System;
using UnityEngine;

namespace ImageBgComponent
{

    public class MonoSingletonBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        /// <summary>
        /// Static fields exist per closed generic type, so each T has its own instance and lock.
        /// </summary>
        private static System.Object _singletonLock = new System.Object();

        public static T Instance
        {
            get
            {
                if (MonoSingletonBase<T>._instance == null)
                {
                    lock (_singletonLock)
                    {
                        T[] array = UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[];
                        // With more than one T in the scene it returns null without caching
                        // anything, so the search repeats on every read.
                        if (array.Length > 1)
                        {
                            if (Application.isEditor)
                                Debug.LogWarning("MonoSingleton<T>.Instance: Only 1 singleton instance can exist in the scene. Null will be returned.");
                            return default(T);
                        }
                        if (array.Length == 0)
                        {
                            // When none is found, a new GameObject named "(singleton) " plus the
                            // type name is created, and its added component is cached.
                            GameObject gameObject = new GameObject();
                            MonoSingletonBase<T>._instance = gameObject.AddComponent<T>();
                            gameObject.name = "(singleton) " + typeof(T).ToString();
                        }
                        else
                            MonoSingletonBase<T>._instance = array[0];
                    }
                }
                return MonoSingletonBase<T>._instance;
            }
        }
    }

}
