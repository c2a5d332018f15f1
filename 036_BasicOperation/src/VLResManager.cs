/*
 * This lazily created singleton forwards an asset name to ResourceLoader.Instance.GetAsset with
 * the asset type fixed per getter, so callers never pass a type argument.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Typed access to the assets of the BasicOperation bundle loaded by ResourceLoader.
    /// </summary>
    public class VLResManager
    {
        private static VLResManager _instance;

        public static VLResManager Instance
        {
            // Created on the first read of Instance; it is a plain class, not a component, so no
            // GameObject holds it.
            get { return _instance ?? (_instance = new VLResManager()); }
        }

        public GameObject GetPrefab(string name)
        {
            return ResourceLoader.Instance.GetAsset<GameObject>(name);
        }

        public Texture2D GetTexture(string name)
        {
            return ResourceLoader.Instance.GetAsset<Texture2D>(name);
        }

        public Material GetMaterial(string name)
        {
            return ResourceLoader.Instance.GetAsset<Material>(name);
        }
    }
}
