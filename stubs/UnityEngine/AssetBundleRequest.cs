// Stands in for Unity's UnityEngine.AssetBundleRequest: loading assets from a bundle, done at once.
namespace UnityEngine
{
    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object[] assets)
        {
            allAssets = assets;
            Complete();
        }

        public Object asset
        {
            get { return allAssets.Length > 0 ? allAssets[0] : null; }
        }

        public Object[] allAssets { get; private set; }
    }
}
