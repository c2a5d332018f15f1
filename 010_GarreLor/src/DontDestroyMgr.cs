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
                // The object is created without DontDestroyOnLoad here, so a scene load can
                // destroy it and a new one is then made.
                if (DontDestroyGameObject == null)
                {
                    DontDestroyGameObject = new GameObject("ResFactoryDontDestroy");
                }
                return DontDestroyGameObject;
            }
        }
    }
}
