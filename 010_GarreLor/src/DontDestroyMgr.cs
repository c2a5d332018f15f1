using UnityEngine;

namespace GarreLor
{
    /// <summary>
    /// Lazily supplies one named GameObject shared by callers needing a persistent parent.
    /// </summary>
    internal class DontDestroyMgr
    {
        private static GameObject DontDestroyGameObject;
        public static GameObject GetDontDestroyGameObject
        {
            get
            {
                // The object is marked DontDestroyOnLoad here, so it survives scene loads;
                // a new one is made only if it was destroyed.
                if (DontDestroyGameObject == null)
                {
                    DontDestroyGameObject = new GameObject("ResFactoryDontDestroy");
                    UnityEngine.Object.DontDestroyOnLoad(DontDestroyGameObject);
                }
                return DontDestroyGameObject;
            }
        }
    }
}
