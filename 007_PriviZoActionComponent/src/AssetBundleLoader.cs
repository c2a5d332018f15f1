using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// Loads the action module's asset bundle for one use: each caller loads it, takes what it needs and unloads it
    /// again, so a bundle file is never held open between uses.
    /// </summary>
    internal class AssetBundleLoader
    {
        private static AssetBundleLoader instance;
        public static AssetBundleLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AssetBundleLoader();
                }
                return instance;
            }
        }

        /// <summary>
        /// The bundle in the file, or null when it can't be read.
        /// </summary>
        public AssetBundle LoadAssetBundle(string path)
        {
            return string.IsNullOrEmpty(path) ? null : AssetBundle.LoadFromFile(path);
        }

        public T LoadObjFromAB<T>(AssetBundle ab, string name) where T : Object
        {
            return ab == null ? null : ab.LoadAsset<T>(name);
        }

        /// <summary>
        /// The prefab of that name, as a new instance when bInit is set; null when the bundle lacks it.
        /// </summary>
        public GameObject LoadGObjFromAB(AssetBundle ab, string name, bool bInit = true)
        {
            GameObject prefab = LoadObjFromAB<GameObject>(ab, name);
            if (prefab == null || !bInit)
            {
                return prefab;
            }
            return Object.Instantiate(prefab);
        }

        /// <summary>
        /// Unloads the bundle, keeping the objects made from it. A caller may ask for the unload to wait some
        /// frames; it is done at once here, since every later use loads the bundle again.
        /// </summary>
        public void UnloadAssetBundle(string path, AssetBundle ab, int frameCount = 0)
        {
            if (ab != null)
            {
                ab.Unload(false);
            }
        }
    }
}
