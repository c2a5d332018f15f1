/*
 * Holds a model's packing record, serialized as JSON: the bundle guid, per-material texture
 * assignments, the textures in use keyed by guid, and the list of texture bundles built. During
 * export, AddUsingTexture places textures into the current bundle through AddTextureToPackage. A
 * new bundle starts when the previous AddTexture call returned true or the bundle already holds a
 * texture of that name. DumpToFile and GetFromFile move the record to and from disk through
 * JsonConverter, and UpdateGUID rewrites references when a resource guid is replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MultiLoader.Data;

namespace MutliLoader.ModelLoader
{
    /// <summary>
    /// 模型属性数据
    /// </summary>
    public class ModelInfo
    {
        /// <summary>
        /// The bundle that new textures go into; it is also one of the entries in ABBuildInfoList.
        /// </summary>
        public ABBuildInfo CurABBuildInfo;
        /// <summary>
        /// Being private, this is not written by DumpToFile; after GetFromFile it is true again, so
        /// the next texture opens a new bundle instead of extending a loaded one.
        /// </summary>
        private bool NeedAddNewPackage;

        public String ModelGuid { get; set; }
        public String ModelName { get; set; }
        public List<MaterialTextureData> MatTexDataList { get; set; }
        public Dictionary<String, TextureData> UsingTextures { get; set; }
        public List<ABBuildInfo> ABBuildInfoList { get; set; }

        /// <summary>
        /// 输出模型记录的资源文件名称 和 每个资源包中包含的贴图数目
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public void DumpToFile(String filePath) {
            // Json.NET writes public fields and properties, including CurABBuildInfo.
            var data = JsonConverter.ToBody(this);
            File.WriteAllText(filePath, data);
        }
        /// <summary>
        /// 从文件中读取模型记录的资源文件名称 和 每个资源包中包含的贴图数目
        /// </summary>
        public static ModelInfo GetFromFile(String filePath) {
            // A missing file or malformed JSON throws. Json.NET builds the object through the
            // parameterless constructor, so collections absent from the JSON stay empty rather
            // than null.
            var json = File.ReadAllText(filePath);
            return JsonConverter.FromBody<ModelInfo>(json);
        }
        /// <summary>
        /// 更新GUID的时候，使用替换后的GUID，这样AB加载的时候才能找到相应的资源
        /// </summary>
        /// <param name="oldGUID">旧的GUID</param>
        /// <param name="newGUID">新的GUID</param>
        public void UpdateGUID(String oldGUID, String newGUID) {
            // A match on the model guid returns at once, so texture and bundle references are
            // rewritten only when oldGUID is not the model guid.
            if (this.ModelGuid == oldGUID) {
                this.ModelGuid = newGUID;
                return;
            }
            for (int i = 0; i < this.MatTexDataList.Count; i++) {
                var mat = this.MatTexDataList[i];
                // Rewrites the bundle id that each material's textures are loaded from.
                foreach (var item in mat.TexDic) {
                    if (item.Value == null) { continue; }
                    var texInfo = item.Value;
                    if (texInfo.ResourceId == oldGUID) {
                        texInfo.ResourceId = newGUID;
                    }
                }
            }
            // The UsingTextures entry is re-keyed from oldGUID to newGUID only when it has pack
            // info, whose bundle id is also updated if it equals oldGUID.
            if (this.UsingTextures.ContainsKey(oldGUID)) {
                var tex = this.UsingTextures[oldGUID];
                if (tex.packTextureInfo != null) {
                    this.UsingTextures.Remove(oldGUID);
                    if (tex.packTextureInfo.ResourceId == oldGUID) {
                        tex.packTextureInfo.ResourceId = newGUID;
                    }
                    this.UsingTextures.Add(newGUID, tex);
                }
            }
            // Renames the built bundle itself, so stored pack infos and the bundle list stay in
            // agreement.
            for (int i = 0; i < this.ABBuildInfoList.Count; i++) {
                var ab = this.ABBuildInfoList[i];
                if (ab.ResourceId == oldGUID) {
                    ab.ResourceId = newGUID;
                }
            }
        }

        /// <summary>
        /// 重新导出的时候用的构造函数
        /// </summary>
        /// <param name="modelGuid">模型的id</param>
        /// <param name="modelName">模型的名称</param>
        public ModelInfo(String modelGuid, String modelName) {
            this.ModelGuid = modelGuid;
            this.MatTexDataList = new List<MaterialTextureData>();
            this.UsingTextures = new Dictionary<string, TextureData>();
            this.ABBuildInfoList = new List<ABBuildInfo>();
            // Both constructors start with NeedAddNewPackage true and an empty list, so the first
            // added texture creates the first bundle.
            this.NeedAddNewPackage = true;
            this.ModelName = modelName;
        }
        /// <summary>
        /// 默认构造函数，供 GetFromFile() 方法使用
        /// </summary>
        public ModelInfo() {
            this.ModelGuid = "";
            this.ModelName = "";
            this.MatTexDataList = new List<MaterialTextureData>();
            this.UsingTextures = new Dictionary<string, TextureData>();
            this.ABBuildInfoList = new List<ABBuildInfo>();
            this.NeedAddNewPackage = true;
        }
        /// <summary>添加材质纹理数据</summary>
        public void AddMaterialTextureData(MaterialTextureData data) {
            this.MatTexDataList.Add(data);
        }
        /// <summary>是否存在材质纹理数据</summary>
        public bool HaveMaterialTextureData(string materialName) {
            return this.MatTexDataList.Exists((data) => {
                return data.MaterialName == materialName;
            });
        }
        /// <summary>
        /// 添加使用到的纹理信息
        /// </summary>
        /// <param name="guid">纹理对应的guid</param>
        /// <param name="tex">纹理</param>
        /// <param name="texPath">纹理的存储路径</param>
        /// <param name="importMaxSize">纹理的原始尺寸</param>
        /// <returns>纹理的打包信息</returns>
        public PackTextureInfo AddUsingTexture(String guid, Texture tex, String texPath, int importMaxSize) {
            // A repeated guid returns the earlier pack info without packing the texture again;
            // importMaxSize and the texture's width are stored with a new entry.
            if (this.UsingTextures.ContainsKey(guid)) {
                return this.UsingTextures[guid].packTextureInfo;
            }
            var packInfo = this.AddTextureToPackage(tex, texPath);
            this.UsingTextures.Add(guid, new TextureData(packInfo, importMaxSize, tex.width));
            return packInfo;
        }

        /// <summary>重新添加资源包</summary>
        private void AddNewPackage() {
            this.CurABBuildInfo = new ABBuildInfo();
            this.ABBuildInfoList.Add(CurABBuildInfo);
        }
        /// <summary>
        /// 添加贴图
        /// </summary>
        /// <param name="texture">贴图</param>
        /// <param name="texturePath">贴图的存储路径</param>
        /// <returns>贴图的打包信息</returns>
        private PackTextureInfo AddTextureToPackage(Texture texture, string texturePath) {
            if (this.NeedAddNewPackage) {
                this.AddNewPackage();
            }
            //如果CurABBuildInfo已经打包有相同名称的贴图，那么AddNewPackage
            if (this.CurABBuildInfo.HaveTheSameTextureInPackage(texture.name)) {
                // Names must be unique within a bundle, because ResFactoryAdapter.GetTexture picks
                // a texture from a loaded bundle by name.
                this.AddNewPackage();
            }
            // AddTexture's return value decides whether the next texture starts a new bundle.
            this.NeedAddNewPackage = this.CurABBuildInfo.AddTexture(texture, texturePath);
            // The pack info points at the current bundle's id, so loading finds the bundle by
            // ResourceId and the texture by name.
            return new PackTextureInfo(this.CurABBuildInfo.ResourceId, texture.name, texturePath);
        }
    }
}
