/*
 * Gives each MonoBehaviour subclass one shared instance through Instance, found in the loaded
 * scenes on first access or created on a new GameObject when none exists, then cached.
 */
using UnityEngine;

namespace PriviZo.Model
{
    internal class MonoSingletonBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static object _singletonLock = new object();

        public static T Instance
        {
            get
            {
                // The scene search and creation run only while nothing is cached; the lock keeps
                // two threads from creating instances at once.
                if (_instance == null)
                {
                    lock (_singletonLock)
                    {
                        T[] components = FindObjectsOfType(typeof(T)) as T[];
                        // Several existing instances make Instance return null without caching, so
                        // every access repeats the search.
                        if (components.Length > 1)
                        {
                            if (Application.isEditor)
                                Debug.LogWarning("MonoSingleton<T>.Instance: Only 1 singleton instance can exist in the scene. Null will be returned.");
                            return null;
                        }
                        if (components.Length == 0)
                        {

                            GameObject obj = new GameObject();
                            _instance = obj.AddComponent<T>();
                            obj.name = "(singleton) " + typeof(T);
                        }
                        else
                            _instance = components[0];
                    }
                }
                return _instance;
            }
        }

        public MonoSingletonBase()
        {

        }
    }
}
