using UnityEngine;

namespace VLPaint.PelmeNo
{
    /// <summary>
    /// Loads the paint toolkit's prefabs, textures and sprites by their Resources path.
    /// </summary>
    public class ResourceLoaderHelper : IVLSingleton<ResourceLoaderHelper>
    {
        public T LoadAssetByName<T>(string name) where T : Object
        {
            T asset = Resources.Load<T>(name);
            if (asset == null)
            {
                Debug.LogWarning("ResourceLoaderHelper: cannot load " + name);
            }
            return asset;
        }
    }
}
