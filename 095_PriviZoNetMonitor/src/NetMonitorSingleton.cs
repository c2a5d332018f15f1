/*
 * Finds or creates the single NetMonitor in the scene and caches it in a static field behind a
 * double-checked lock.
 */
using System;
using UnityEngine;

namespace PriviZo.NetMonitor
{
    public static class NetMonitorSingleton
    {
        private static readonly object Lock = new object();

        private static NetMonitor _instance;

        public static NetMonitor Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                lock (Lock)
                {
                    if (_instance != null) return _instance;
                    var instances = UnityEngine.Object.FindObjectsOfType(typeof(NetMonitor)) as NetMonitor[];

                    // With more than one NetMonitor present it returns null without caching, so
                    // each later access searches the scene again.
                    if (instances.Length > 1)
                    {
                        if (Application.isEditor)
                            Debug.LogWarning(
                                "MonoSingleton<NetMonitor>.Instance: Only 1 singleton instance can exist in the scene. Null will be returned.");
                        return null;
                    }

                    if (instances.Length == 0)
                    {
                        // When no NetMonitor exists, a new GameObject carries the component and is
                        // kept across scene loads through DontDestroyOnLoad.
                        var obj = new GameObject();
                        _instance = obj.AddComponent<NetMonitor>();
                        obj.name = "(singleton) " + typeof(NetMonitor);
                        UnityEngine.Object.DontDestroyOnLoad(obj);
                        return _instance;
                    }

                    // An existing scene instance is cached as it is, without DontDestroyOnLoad.
                    _instance = instances[0];

                    return _instance;
                }
            }
        }
    }
}
