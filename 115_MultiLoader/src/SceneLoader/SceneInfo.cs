/*
 * Describes a scene for packing and loading: its guid, texture bindings per material, lightmap
 * pairs, the textures it uses, and the list of asset bundles to build. At pack time,
 * AddUsingTexture puts each new texture guid into the current ABBuildInfo. A new bundle is opened
 * when the previous AddTexture call returned true, or when the current bundle already holds a
 * texture with the same name. UpdateGUID rewrites one guid across these collections. Instances are
 * serialized inside SceneConfig.
 */
using UnityEngine;
using GarreLor;
using System.Collections.Generic;
using MultiLoader.Data;
namespace MultiLoader.SceneLoader
{
    [SerializeField]
    public class SceneInfo
    {

        /// <summary>
        /// 场景的相对路径  暂时默认导入的是打包后的ab  ScenePath可能没用
        /// </summary>
        public string ScenePath { get; set; }

        /// <summary>
        /// 场景的GUID
        /// </summary>
        public string SceneGuid { get; set; }

        /// <summary>
        /// 材质名称->材质贴图数据
        /// </summary>
       public List<MaterialTextureData> MatTexDataList { get; set; }

        /// <summary>
        /// 烘焙贴图数据
        /// </summary>
        public List<LightmapInfo> LightmapDataList { get; set; }


        /// <summary>
        /// 使用到的所有贴图数据 guid->贴图数据
        /// </summary>
        public Dictionary<string, TextureData> UsingTextures { get; set; }

        /// <summary>
        /// 打包信息列表
        /// </summary>
        public List<ABBuildInfo> ABBuildInfoList { get; set; }

        /// <summary>
        /// If oldGUID is the scene's own guid, only SceneGuid changes and the collections are not
        /// searched.
        /// </summary>
        public void UpdateGUID(string oldGUID, string newGUID)
        {
            if (SceneGuid == oldGUID)
            {
                SceneGuid = newGUID;
                return;
            }
            for (int i = 0; i < MatTexDataList.Count; i++)
            {

                // Only fields of the values change, not the dictionary itself, so enumerating it
                // stays valid.
                foreach (KeyValuePair<string, PackTextureInfo> keyValuePair in MatTexDataList[i].TexDic)
                {
                    if (keyValuePair.Value != null && keyValuePair.Value.ResourceId == oldGUID)
                    {
                        keyValuePair.Value.ResourceId = newGUID;
                    }
                }
            }

            for (int i = 0; i < LightmapDataList.Count; i++)
            {
                LightmapInfo lightmapInfo = LightmapDataList[i];
                if (lightmapInfo.NearLightMap != null && lightmapInfo.NearLightMap.ResourceId == oldGUID)
                {
                    lightmapInfo.NearLightMap.ResourceId = newGUID;
                }
                if (lightmapInfo.FarLgihtMap != null && lightmapInfo.FarLgihtMap.ResourceId == oldGUID)
                {
                    lightmapInfo.FarLgihtMap.ResourceId = newGUID;
                }
            }

            // The entry is moved to the new key; its pack info, which holds the bundle's id, is
            // updated only when that id is the old guid. It stays under the old key when
            // packTextureInfo is null.
            if (UsingTextures.ContainsKey(oldGUID))
            {
                TextureData textureData = UsingTextures[oldGUID];
                if (textureData.packTextureInfo != null)
                {
                    UsingTextures.Remove(oldGUID);
                    if (textureData.packTextureInfo.ResourceId == oldGUID)
                    {
                        textureData.packTextureInfo.ResourceId = newGUID;
                    }
                    UsingTextures.Add(newGUID, textureData);
                }
            }



            // Bundle entries whose id is oldGUID are renamed, to match the pack infos updated
            // above.
            for (int i = 0; i < ABBuildInfoList.Count; i++)
            {
                ABBuildInfo abBuildInfo = ABBuildInfoList[i];
                if (abBuildInfo.ResourceId == oldGUID)
                {
                    abBuildInfo.ResourceId = newGUID;
                }
            }
        }

        #region 打包信息
        /// <summary>
        /// These are private, so JSON does not store them; a deserialized instance comes from the
        /// parameterless constructor and opens a new bundle on its next packed texture.
        /// </summary>
        private ABBuildInfo CurABBuildInfo;
        private bool NeedAddNewPackage;
        #endregion

        #region 打包接口
        public SceneInfo(string sceneGuid, string scenePath)
        {
            ScenePath = scenePath;
            SceneGuid = sceneGuid;
            MatTexDataList = new List<MaterialTextureData>();
            LightmapDataList = new List<LightmapInfo>();
            UsingTextures = new Dictionary<string, TextureData>();
            ABBuildInfoList = new List<ABBuildInfo>();
            NeedAddNewPackage = true;
        }

        public SceneInfo()
        {

            SceneGuid = "";
            MatTexDataList = new List<MaterialTextureData>();
            LightmapDataList = new List<LightmapInfo>();
            UsingTextures = new Dictionary<string, TextureData>();
            ABBuildInfoList = new List<ABBuildInfo>();
            NeedAddNewPackage = true;
        }


        /// <summary>
        /// A guid already present returns its existing pack info without packing again;
        /// importMaxSize and tex.width are recorded only the first time.
        /// </summary>
        public PackTextureInfo AddUsingTexture(string guid, Texture tex, string texPath, int importMaxSize)
        {
            if (UsingTextures.ContainsKey(guid))
            {
                return UsingTextures[guid].packTextureInfo;
            }

            PackTextureInfo packTextrureInfo = AddTextureToPackage(tex, texPath);

            UsingTextures.Add(guid, new TextureData(packTextrureInfo, importMaxSize, tex.width));
            return packTextrureInfo;
        }

        public void AddLightmap(PackTextureInfo nearPackTextureInfo, PackTextureInfo farPackTextureInfo)
        {
            LightmapDataList.Add(new LightmapInfo(nearPackTextureInfo, farPackTextureInfo));
        }

        public void AddMaterialTextureData(MaterialTextureData data)
        {
            MatTexDataList.Add(data);
        }

        public bool HaveMaterialTextureData(string materialName)
        {
            return MatTexDataList.Exists(data => { return data.MaterialName == materialName; });
        }
        #endregion

        #region 打包底层
        private bool CheckCurPackageHaveSameTextureName(string texName)
        {
            return CurABBuildInfo.HaveTheSameTextureInPackage(texName);
        }

        /// <summary>
        /// Example: the first texture, named "a", opens bundle 1. A later texture also named "a",
        /// under another guid, finds "a" already in bundle 1 and opens bundle 2. NeedAddNewPackage
        /// takes AddTexture's result, so a true return sends the next texture to a new bundle.
        /// </summary>
        private PackTextureInfo AddTextureToPackage(Texture texture, string texturePath)
        {
            if (NeedAddNewPackage)
            {
                AddNewPackage();
            }

            if (CurABBuildInfo.HaveTheSameTextureInPackage(texture.name))
            {
                AddNewPackage();
            }

            NeedAddNewPackage = CurABBuildInfo.AddTexture(texture, texturePath);

            // The returned info points at the id of the bundle that received the texture.
            return new PackTextureInfo(CurABBuildInfo.ResourceId, texture.name, texturePath);
        }

        private void AddNewPackage()
        {
            CurABBuildInfo = new ABBuildInfo();
            ABBuildInfoList.Add(CurABBuildInfo);
        }
       
        #endregion


    }


}
