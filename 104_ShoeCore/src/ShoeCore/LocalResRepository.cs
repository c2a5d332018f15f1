using System;
using System.Linq;
using UnityEngine;

using CommonUtility;

using System.Collections.Generic;

namespace ShoeCore
{
    public static class LocalResRepository
    {
        public static string localResRootPath
        {
            get { return string.Format("{0}/ShoeEditor/AssetBundle/", Application.streamingAssetsPath); }
        }

        /// <summary>
        /// 本地环境中需要的一些资源统一管理的地方
        /// </summary>
        public static List<UnityEngine.Object> LocalResCache = new List<UnityEngine.Object>();

        public static object FindGameObjectByName(string name)
        {

            if (LocalResCache.IsNullOrEmpty())
            {
                var shoePrefabs = AssetbundleManager.LoadAll<GameObject>(localResRootPath + "ShoePartData.assetbundle").ToList();
                var decorates = AssetbundleManager.LoadAll<GameObject>(localResRootPath + "ShoeDecorate.assetbundle").ToList();
                var Textures = AssetbundleManager.LoadAll<Texture2D>(localResRootPath + "ShoeTexture.assetbundle");
                var Materials = AssetbundleManager.LoadAll<Material>(localResRootPath + "ShoeMaterials.assetbundle");
                var decalTexs = AssetbundleManager.LoadAll<Texture2D>(localResRootPath + "ShoeDecal.assetbundle");

                shoePrefabs.Concat(decorates).ToList().ForEach(x => LocalResCache.Add(x));
                decalTexs.ToList().ForEach(x => LocalResCache.Add(x));
                Textures.ToList().ForEach(x => LocalResCache.Add(x));
                Materials.ToList().ForEach(x => LocalResCache.Add(x));
            }

            return LocalResCache.Find(x => x.name == name);
        }
    }
}
