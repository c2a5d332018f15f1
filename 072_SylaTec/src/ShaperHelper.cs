using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// The action effects' shaders, by name, from the action asset bundle that FadeAction loads its own from.
    /// </summary>
    public static class ShaperHelper
    {
        public static Shader GetShader(string shaderName)
        {
            AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(FadeAction.AssetBundleAssetsPath);
            return ab != null ? AssetBundleLoader.Instance.LoadObjFromAB<Shader>(ab, shaderName) : null;
        }
    }
}
