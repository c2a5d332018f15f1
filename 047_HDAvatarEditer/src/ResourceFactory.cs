/*
 * Static facade that routes each kind of resource load to one shared loader instance. Load methods
 * forward the guid, callback, cache flag, style and lod unchanged. Check methods only ask that
 * loader's cache whether an entry at the given lod or a lower-numbered one exists. Because the
 * loaders are static fields, their caches and pending-request queues are shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
namespace HDAvatarEditer
{
    public static class ResourceFactory
    {
        /// <summary>
        /// Plain and multi-lod textures use two separate TextureLoader instances, so they keep
        /// separate caches and queues.
        /// </summary>
        static TextureLoader _TextureLoader = new TextureLoader(true);
        /// <summary>
        /// The second flag turns on multi-lod mode, where one download can satisfy waiting requests
        /// at several lods.
        /// </summary>
        static TextureLoader _MultiTextureLoader = new TextureLoader(true, true);
        static AssetLoader _AssetLoader = new AssetLoader(true);
        static DecalLoader _DecalLoader = new DecalLoader(true);
        static DmapBoneLoader _DmapBoneLoader = new DmapBoneLoader(true);
        static JsonFileLoader<List<BoneInfo>> _BoneInfoLoader = new JsonFileLoader<List<BoneInfo>>();
        static JsonFileLoader<List<BoneWeight>> _BoneWeightsLoader = new JsonFileLoader<List<BoneWeight>>();

        #region Texture LOADER

        /// <summary>
        /// The callback may run synchronously when the texture is already cached at this lod or a
        /// lower-numbered one. A result is only stored when isNeedCache is true, because this
        /// loader has caching switched on.
        /// </summary>
        public static void LoadTexture(ResId guid, Action<ResId, string, int, TexLoaderData?> onResourceLoaded, bool isNeedCache = false, string style = "Realism", int lod = 0)
        {

            _TextureLoader.Load(guid, onResourceLoaded, isNeedCache, style, lod);
        }

        /// <summary>
        /// Only inspects the cache. It returns true when an entry matches guid and style with a lod
        /// no greater than lod, and completeGuid then receives the cached ResId.
        /// </summary>
        public static bool CheckTexture(ResId guid, string style, int lod, out ResId completeGuid)
        {
            return _TextureLoader.CheckResource(guid, style, lod, out completeGuid);
        }

        #endregion

        #region Asset LOADER

        /// <summary>
        /// Unlike LoadTexture, every argument must be passed explicitly.
        /// </summary>
        public static void LoadAsset(ResId guid, Action<ResId, string, int, object[]> onResourceLoaded, bool isNeedCache, string style, int lod)
        {
            _AssetLoader.Load(guid, onResourceLoaded, isNeedCache, style, lod);
        }
        public static bool CheckAsset(ResId guid, string style, int lod, out ResId completeGuid)
        {
            return _AssetLoader.CheckResource(guid, style, lod, out completeGuid);
        }

        #endregion

        #region AssetsByNameLoader

        /// <summary>
        /// Shares _AssetLoader, and therefore its cache, with LoadAsset. A cache hit also requires
        /// the cached object[] to hold as many items as assetNames.
        /// </summary>
        public static void LoadAssetByAssetNames(ResId guid, List<string> assetNames, Action<ResId, string, int, object[]> onResourceLoaded, bool isNeedCache = false, string style = "Realism", int lod = 0)
        {
            _AssetLoader.LoadByAssetNames(guid, assetNames, onResourceLoaded, isNeedCache, style, lod);
        }

        #endregion

        #region MultiTextureLoader

        /// <summary>
        /// lod keys the waiting request and the cache lookup, while exp_lod is the lod actually
        /// requested from the resource manager.
        /// </summary>
        public static void LoadMultiTexture(ResId guid, Action<ResId, string, int, TexLoaderData?> onResourceLoaded, bool isNeedCache = false, string style = "Realism", int lod = 0, int exp_lod = 0)
        {
            _MultiTextureLoader.Load(guid, onResourceLoaded, isNeedCache, style, lod, exp_lod);
        }

        #endregion

        #region DecalLoader

        /// <summary>
        /// Decal results come back as nullable DecalInfo through the same queue-and-cache flow as
        /// textures.
        /// </summary>
        public static void LoadDecal(ResId guid, Action<ResId, string, int, DecalInfo?> onResourceLoaded, bool isNeedCache, string style, int lod)
        {
            _DecalLoader.Load(guid, onResourceLoaded, isNeedCache, style, lod);
        }
        public static bool CheckDecal(ResId guid, string style, int lod, out ResId completeGuid)
        {
            return _DecalLoader.CheckResource(guid, style, lod, out completeGuid);
        }
        #endregion

        #region DmapBoneLoader

        /// <summary>
        /// Loads RangeValue lists through _DmapBoneLoader, which has caching on.
        /// </summary>
        public static void LoadDmapBone(ResId guid, Action<ResId, string, int, List<RangeValue>> onResourceLoaded, bool isNeedCache, string style, int lod)
        {
            _DmapBoneLoader.Load(guid, onResourceLoaded, isNeedCache, style, lod);
        }
        public static bool CheckDmapBone(ResId guid, string style, int lod, out ResId completeGuid)
        {
            return _DmapBoneLoader.CheckResource(guid, style, lod, out completeGuid);
        }

        #endregion

        #region JsonFileLoader<List<BoneInfo>>

        /// <summary>
        /// Results are delivered as a List&lt;BoneInfo&gt; through the shared JSON loader.
        /// </summary>
        public static void LoadBoneInfoInJson(ResId guid, Action<ResId, string, int, List<BoneInfo>> onResourceLoaded, bool isNeedCache, string style, int lod)
        {
            _BoneInfoLoader.Load(guid, onResourceLoaded, isNeedCache, style, lod);
        }

        #endregion

        #region JsonFileLoader<List<BonecWeight>>

        /// <summary>
        /// Same flow as LoadBoneInfoInJson, using a separate loader for List&lt;BoneWeight&gt;.
        /// </summary>
        public static void LoadBoneWeightInJson(ResId guid, Action<ResId, string, int, List<BoneWeight>> onResourceLoaded, bool isNeedCache, string style, int lod)
        {
            _BoneWeightsLoader.Load(guid, onResourceLoaded, isNeedCache, style, lod);
        }

        #endregion

        public static void RealseAllRes()
        {

        }
    }


}
