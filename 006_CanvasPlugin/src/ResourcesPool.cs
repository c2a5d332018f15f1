/*
 * Lazily created singleton that loads canvas assets through ResManager from the Canvas folder
 * under StreamingAssets. Materials load asynchronously from the fixed canvasplugin bundle and
 * arrive through a callback. Shaders and textures load synchronously from a bundle named by the
 * caller and are returned directly, cast to the requested type.
 */
using System;

using ResManagerPlugin;

using UnityEngine;

namespace CanvasPlugin
{
    public class ResourcesPool
    {
        #region public properties

        public static ResourcesPool Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ResourcesPool();
                }
                return _instance;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The callback runs only for state 1 with a non-null unit. It receives null if the loaded
        /// object is not a Material.
        /// </summary>
        public void GetMaterial(string mtName, Action<Material> callback)
        {
            Debug.Log($"## Uni Output ## cls:ResourcesPool func:GetMaterial info: get material {mtName}");
            ResManager.AsyncLoadAssetByKey<Material>(mtName, _abPath, _abName, (int s, ResUnit unit) =>
            {
                if ((s == 1) && (unit != null) && (callback != null))
                {
                    callback(unit.ResObj as Material);
                }
            });
        }

        public Shader GetShader(string abName, string shaderName, Action<Shader> callback)
        {
            Shader tmpResultObj = null;

            Debug.Log($"## Uni Output ## cls:ResourcesPool func:GetShader info: get shader {shaderName}");
            // Returns null when the load yields no unit or when the object is not a Shader.
            ResUnit tmpUnit = ResManager.Load(_abPath, abName, shaderName);

            if (tmpUnit != null)
            {
                tmpResultObj = tmpUnit.ResObj as Shader;
            }

            return tmpResultObj;
        }

        public Texture GetTexture(string abName, string texName, Action<Texture> callback)
        {
            Texture tmpResultObj = null;

            Debug.Log($"## Uni Output ## cls:ResourcesPool func:GetTexture info: get texture {texName}");
            ResUnit tmpUnit = ResManager.Load(_abPath, abName, texName);

            if (tmpUnit != null)
            {
                tmpResultObj = tmpUnit.ResObj as Texture;
            }

            return tmpResultObj;
        }

        #endregion

        #region filed
        /// <summary>
        /// This field is public and is read at each load, so changing it redirects later loads.
        /// </summary>
        public string _abPath = Application.streamingAssetsPath + $"/ThirdPlugins/Canvas/";
        private string _abName = "canvasplugin.assetbundle";

        private static ResourcesPool _instance = null;

        #endregion
    }
}
