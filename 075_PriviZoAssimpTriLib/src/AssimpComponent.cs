/*
 * Loads one asset bundle from a stored path at most once and registers six materials and two
 * textures from it in the shared ObjectPool caches, keyed by their StringDefine names. Initialize
 * must set the static path before LoadAssetBundle is called, because the loader reads only that
 * shared field.
 */
using PriviZo.ExtendFileData;
using UnityEngine;

namespace PriviZo.AssimpTriLib
{
    public class AssimpComponent
    {
        private static string _abPath;
        private static bool _isLoadAssetBundle = false;

        /// <summary>
        /// Writes a static field, so every instance shares the latest path. A path set after a
        /// successful load is ignored.
        /// </summary>
        public void Initialize(string assetBundlePath)
        {
            _abPath = assetBundlePath;
        }

        internal static void LoadAssetBundle()
        {
            // The flag is set only after a successful load, so an empty path or a failed load lets
            // a later call try again.
            if (_isLoadAssetBundle)
            {
                return;
            }

            if (string.IsNullOrEmpty(_abPath))
            {
                Debug.Log("AssimpTriLib.AssimpComponent AssetBundle path is null.");
                return;
            }

            Debug.Log("AssimpComponent AssetBundle Path: " + _abPath);

            if (_abPath.StartsWith("file://"))
            {
                _abPath = _abPath.Remove(0, 7);
            }

            var ab = AssetBundle.LoadFromFile(_abPath);

            if (ab == null)
            {
                Debug.LogError("Asset bundle is null.");
                return;
            }

            ObjectPool<Material>.Add(StringDefine.StandardMaterial, ab.LoadAsset<Material>(StringDefine.StandardMaterial));
            ObjectPool<Material>.Add(StringDefine.StandardSpecularMaterial, ab.LoadAsset<Material>(StringDefine.StandardSpecularMaterial));
            ObjectPool<Material>.Add(StringDefine.StandardBaseAlphaMaterial, ab.LoadAsset<Material>(StringDefine.StandardBaseAlphaMaterial));
            ObjectPool<Material>.Add(StringDefine.StandardSpecularAlphaMaterial, ab.LoadAsset<Material>(StringDefine.StandardSpecularAlphaMaterial));
            ObjectPool<Material>.Add(StringDefine.StandardBaseCutoutMaterial, ab.LoadAsset<Material>(StringDefine.StandardBaseCutoutMaterial));
            ObjectPool<Material>.Add(StringDefine.StandardSpecularCutoutMaterial, ab.LoadAsset<Material>(StringDefine.StandardSpecularCutoutMaterial));
            ObjectPool<Texture2D>.Add(StringDefine.NotFoundTexture, ab.LoadAsset<Texture2D>(StringDefine.NotFoundTexture));
            ObjectPool<Texture2D>.Add(StringDefine.NormalBase, ab.LoadAsset<Texture2D>(StringDefine.NormalBase));

            // Passing false releases the bundle while keeping the assets already added to the
            // pools.
            ab.Unload(false);

            Resources.UnloadUnusedAssets();

            _isLoadAssetBundle = true;
        }
    }
}
