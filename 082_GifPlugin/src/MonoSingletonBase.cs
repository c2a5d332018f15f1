using UnityEngine;

namespace GifPlugin
{
        /// <summary>
        /// Gives each MonoBehaviour type T a lazily found or created scene instance. One existing
        /// instance is cached. More than one yields default(T) and caches nothing, so every later
        /// call searches again. With none, a new GameObject named "(singleton) " plus the type name
        /// gets T added.
        /// </summary>
        public class MonoSingletonBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static readonly object _singletonLock = new object();

        public static T Instance
        {
            get
            {
                // The null check runs outside the lock, so two threads can both enter the search;
                // the lock only serializes the search itself.
                if (MonoSingletonBase<T>._instance == null)
                {
                    lock(_singletonLock)
                    {
                        var instances = UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[];

                        if (instances.Length > 1)
                        {
                            // Only do this in editor.
                            if (Application.isEditor)
                                Debug.LogWarning("MonoSingleton<T>.Instance: Only 1 singleton instance can exist in the scene. Null will be returned.");

                            return default(T);
                        } else if (instances.Length == 0)
                        {
                            var go = new GameObject();
                            _instance = go.AddComponent<T>();
                            go.name = "(singleton) " + typeof(T).ToString();
                        }
                        else
                            _instance = instances[0];
                     }
                }
                return _instance;
            }
        }
    }
}
