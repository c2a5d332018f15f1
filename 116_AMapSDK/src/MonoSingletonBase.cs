/*
 * Gives each MonoBehaviour subclass T one shared instance, found or created on first access and
 * cached in a static field per T.
 */
using UnityEngine;
using Object = System.Object;

namespace AMapSDK
{
public class MonoSingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    private static Object _singletonLock = new object();

    public static T Instance
    {
        get
        {
            // Searches the scene only while nothing is cached: with exactly one T it caches that
            // one, and with none it creates a new GameObject carrying a T.
            if (_instance == null)
            {
                lock (_singletonLock)
                {
                    T[] instances = FindObjectsOfType(typeof(T)) as T[];

                    if (instances.Length > 1)
                    {							
                        if (Application.isEditor)
                        {
                            Debug.LogWarning("MonoSingleton<T>.Instance: Only 1 singleton instance can exist in the scene. Null will be returned.");							
                        }
    
                        // With two or more, the getter returns null without caching, so every
                        // later access searches again until only one remains.
                        return null;				
                    }
    
                    if (instances.Length == 0)
                    {
                        GameObject goSingleton = new GameObject();
    
                        _instance = goSingleton.AddComponent<T>();
    
                        goSingleton.name = "(singleton) " + typeof(T).ToString();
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
}
}
