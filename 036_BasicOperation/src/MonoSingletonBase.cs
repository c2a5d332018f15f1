/*
 * Gives each MonoBehaviour type T one shared scene instance through Instance. Instance finds or
 * creates that object on first read and caches it separately for each T. It can be read for any
 * MonoBehaviour T, whether or not T derives from this class.
 */
using UnityEngine;

namespace BasicOperation
{
    public class MonoSingletonBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_singletonLock)
                    {
                        T[] instances = Object.FindObjectsOfType(typeof(T)) as T[];
                        // With two or more instances, null is returned and nothing is cached, so
                        // each later read searches the scene again.
                        if (instances.Length > 1)
                        {
                            if (Application.isEditor)
                            {
                                Debug.LogWarning("MonoSingleton<T>.Instance: Only 1 singleton instance can exist in the scene. Null will be returned.");
                            }
                            return default(T);
                        }

                        // FindObjectsOfType skips inactive objects, so an inactive instance leads
                        // to a new one being created here.
                        if (instances.Length == 0)
                        {
                            GameObject singletonObject = new GameObject();
                            _instance = singletonObject.AddComponent<T>();
                            singletonObject.name = "(singleton) " + typeof(T).ToString();
                        }
                        else
                        {
                            _instance = instances[0];
                        }
                    }
                }
                return _instance;
            }
        }

        private static object _singletonLock = new object();
    }
}
