/*
 * Downloads and loads a model bundle through ResFactoryAdapter, then replaces its material
 * textures with the ones listed in a JSON model config. ImportModel picks the route: a negative
 * Lod loads the plain model file directly; otherwise the config is fetched, its ModelGuid bundle
 * is downloaded and loaded, and LoadModelFinish keeps the GameObject. Texture replacement runs
 * right after loading or later through UpdateTexture. Each texture request raises a shared
 * counter, and when the counter returns to zero the texture-complete callback gets the collected
 * result. Progress is one value split between download and load by the static ratios.
 */
using MultiLoader.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarreLor;

namespace MutliLoader.ModelLoader
{
    /// <summary>
    /// One instance serves the single guid given to its constructor, and its fields carry state
    /// between the asynchronous callbacks: call ImportModel first, then UpdateTexture if needed.
    /// </summary>
    public class ModelImporter
    {
        /// <summary>能不能完全卸载被取消掉</summary>
        public bool UnLoadModel { get; set; }
        /// <summary>模型文件guid</summary>
        private string ModelGuid = "";

        private Action<Single> DoProcess;
        private LoadComplete LoadModelComplete;
        private TextureUpdateComplete UpdateTextureComplete;

        /// <summary>
        /// A negative value selects the plain model route, and ImportModel, the missing-config
        /// fallback and UpdateTexture all branch on it; otherwise it is passed as the LOD for
        /// texture requests.
        /// </summary>
        private Int32 Lod;
        /// <summary>
        /// False until ImportModel sets it. True means textures are replaced as soon as the model
        /// finishes loading; UpdateTexture also sets it when called before that point.
        /// </summary>
        private Boolean UpdateTextureAfterLoadScene;
        private Boolean bLoadModelFinish;
        private ResFactoryAdapter resFactoryAdapter;
        private ModelInfo CurModelInfo;
        /// <summary>
        /// Counts outstanding texture requests, plus one guard while UpdateMatAndLightTexture is
        /// still registering them; completion fires when it reaches zero.
        /// </summary>
        private Int32 TexCallbackCount = 0;
        /// <summary>
        /// Collects results across all texture requests: every resource id the model depends on, an
        /// error flag, and appended error lines.
        /// </summary>
        private TextureUpdateResult m_TextureUpdateResult;

        private GameObject CurGameObject;

        /// <summary>下载的进度所占的比例</summary>
        static Single DownloadRadio { get; set; }
        /// <summary>加载的进度所占的比例</summary>
        static Single LoadRadio { get; set; }
        /// <summary>
        /// 设置下载和加载进度，两个比例相加等于1，下载的单独占用
        /// </summary>
        /// <param name="downloadRadio">所占有的下载比例</param>
        /// <param name="loadRadio">所占有的加载比例</param>
        public static void SetDownloadAndLoadRadio(Single downloadRadio, Single loadRadio) {
            // This is an exact sum check. A rejected pair only logs and keeps the previous ratios,
            // which start at zero.
            if ((downloadRadio + loadRadio) != 1) {
                Debug.Log("下载比例加上加载比例的和不为1?");
                return;
            }
            DownloadRadio = downloadRadio;
            LoadRadio = loadRadio;
        }

        /// <summary>
        /// 模型加载构造函数
        /// </summary>
        /// <param name="guid">模型文件GUID</param>
        /// <param name="doProcesss">进度处理委托</param>
        /// <param name="loadModelComplete">加载结束后的处理委托</param>
        /// <param name="textureUpdateComplete">贴图替换结束后的处理委托</param>
        /// <param name="lod">lod层级</param>
        public ModelImporter(string guid, Action<Single> doProcesss = null, LoadComplete loadModelComplete = null, TextureUpdateComplete textureUpdateComplete = null, Int32 lod = 0) {
            this.ModelGuid = guid;
            this.DoProcess = doProcesss;
            this.LoadModelComplete = loadModelComplete;
            this.UpdateTextureComplete = textureUpdateComplete;
            this.Lod = lod;
            this.m_TextureUpdateResult = new TextureUpdateResult();
            this.resFactoryAdapter = new ResFactoryAdapter();
            // The model guid is the first dependency, so the result lists it even when the config
            // route adds nothing else.
            this.m_TextureUpdateResult.DependResourceIDs.Add(this.ModelGuid);
        }
        /// <summary>导入模型</summary>
        /// <param name="updateTextureAfterLoadScene">
        /// 如果设为true,那么模型会在加载完模型文件之后就更换贴图
        /// </param>
        public void ImportModel(Boolean updateTextureAfterLoadScene = true) {
            UpdateTextureAfterLoadScene = updateTextureAfterLoadScene;
            // Negative Lod skips the config and texture replacement entirely.
            if (this.Lod < 0) {
                this.ImportOldModel();
            } else {
                this.LoadSceneConfig();
            }
        }

        private void ImportOldModel() {
            // Plain route: download progress is forwarded unscaled, and load progress is then
            // mapped into the range from DownloadRadio upward.
            resFactoryAdapter.GetModelFile(ModelGuid, (abPath) => {
                // An empty path ends this route with only a log, so neither completion callback is
                // called.
                if (String.IsNullOrEmpty(abPath)) {
                    Debug.LogError("ImportOldModel返回的地址为空");
                    return;
                }
                resFactoryAdapter.LoadModel(abPath, this.ImportOldModelCallback, (progress) => {
                    if (this.DoProcess != null) {
                        this.DoProcess(progress * LoadRadio + DownloadRadio);
                    }
                });
            }, (progress) => {
                if (DoProcess != null) { DoProcess(progress); }
            });
        }

        /// <summary>
        /// The plain route hands the loaded data straight to the caller; it never keeps the
        /// GameObject or replaces textures.
        /// </summary>
        private void ImportOldModelCallback(ResLoaderData resData) {
            if (this.LoadModelComplete != null) {
                this.LoadModelComplete(resData);
            }
        }

        /// <summary>
        /// 更新纹理,至于是否在导入场景前调用起决定作用的是 UpdateTexturesAfterLoadScene 参数
        /// </summary>
        public void UpdateTexture() {
            if (Lod < 0) {
                Debug.LogWarning("not need to update texture");
                return;
            }
            // True here means ImportModel already asked for automatic replacement or an earlier
            // UpdateTexture queued it, so this request is ignored.
            if (UpdateTextureAfterLoadScene == true) {
                Debug.LogWarning("Don't call update texture twice");
                return;
            }
            // If the model is already loaded, textures are replaced now; otherwise the flag makes
            // LoadModelFinish do it.
            if (bLoadModelFinish) {
                this.UpdateMatAndLightTexture();
            } else {
                this.UpdateTextureAfterLoadScene = true;
            }
        }

        private void LoadSceneConfig() {
            if (this.UnLoadModel) { return; }
            // First step of the config route; the callback receives the local config path.
            resFactoryAdapter.GetModelConfig(this.ModelGuid, this.DealWithSceneConfig);
        }

        private void DealWithSceneConfig(String path) {
            if (this.UnLoadModel) { return; }
            // With no config path this falls back to the plain route, and Lod becomes -1 so later
            // UpdateTexture calls are ignored.
            if (String.IsNullOrEmpty(path)) {
                this.Lod = -1;//如果获取不到场景配置文件，那么就加载原始模型
                this.ImportOldModel();
                return;
            }
            // A read or JSON error throws out of this callback, since GetFromFile does not catch
            // it.
            this.CurModelInfo = ModelInfo.GetFromFile(path);
            if (this.CurModelInfo == null) {
                Debug.LogError("CurModelInfo is null! path:" + path);
                return;
            }
            // The config may name a different bundle guid than ModelGuid, so that guid is recorded
            // as a dependency too.
            this.m_TextureUpdateResult.DependResourceIDs.Add(this.CurModelInfo.ModelGuid);

            // Download progress maps into the range from 0 to DownloadRadio, and LOD 0 is
            // requested for the model bundle.
            this.resFactoryAdapter.GetModelFile(CurModelInfo.ModelGuid, LoadModel, (progress) => {
                if (this.DoProcess != null) { this.DoProcess(progress * DownloadRadio); }
            }, 0);
        }

        private void LoadModel(String path) {
            if (this.UnLoadModel) { return; }
            this.resFactoryAdapter.LoadModel(path, this.LoadModelFinish, (progress) => {
                // Example: with DownloadRadio 0.3, LoadRadio 0.7 and load progress 0.5, the
                // reported value is 0.3 + 0.35 = 0.65.
                if (this.DoProcess != null) { this.DoProcess(ModelImporter.DownloadRadio + progress * ModelImporter.LoadRadio); }
            });
        }

        private void LoadModelFinish(ResLoaderData data) {
            // A load error is only logged; unless unloading was requested, the data still reaches
            // LoadModelComplete and texture replacement is still attempted.
            if (!String.IsNullOrEmpty(data.errorMsg)) {
                Debug.Log("LoadModelFinish:" + data.errorMsg);
            }
            if (this.UnLoadModel) { return; }
            // Marks the model as ready, so a later UpdateTexture call replaces textures at once.
            this.bLoadModelFinish = true;
            if (this.LoadModelComplete != null) {
                this.LoadModelComplete(data);
            }
            // The as cast yields null when the loaded asset is not a GameObject; the replacement
            // then throws and is reported through the catch below.
            this.CurGameObject = data.Get() as GameObject;
            if (this.UpdateTextureAfterLoadScene) {
                try {
                    this.UpdateMatAndLightTexture();
                } catch (Exception e) {
                    this.m_TextureUpdateResult.bError = true;
                    this.m_TextureUpdateResult.errorMsg = "UpdateMatAndLightTexture() error: " + e.Message;
                    if (this.UpdateTextureComplete != null) {
                        this.UpdateTextureComplete(this.m_TextureUpdateResult);
                    }
                }
            }
        }

        private void UpdateMatAndLightTexture() {
            if (this.UnLoadModel) { return; }
            // Starts at 1 so that completions arriving while materials are still being scanned
            // cannot reach zero early. For example, two requests raise it to 3, the decrement
            // below leaves 2, and the second finished texture brings it to 0 and fires completion.
            // With no requests, that decrement fires completion at once.
            this.TexCallbackCount = 1;
            // Holds the materials handled so far, compared by name, so a material shared by
            // several renderers or slots is processed once.
            List<Material> matList = new List<Material>();
            var renders = CurGameObject.GetComponentsInChildren<Renderer>();
            foreach (var render in renders) {
                // sharedMaterials are the material assets themselves, so SetTexture changes every
                // object that uses them, not per-renderer copies.
                var mats = render.sharedMaterials;
                for (int i = 0; i < mats.Length; i++) {
                    Material mat = mats[i];

                    if (mat == null) {
                        Debug.LogWarning("Material is null " + render.gameObject.name);
                        continue;
                    }
                    //判断是否已经处理这个mat
                    if (matList.Find((matTemp) => { return mat.name == matTemp.name; })) { continue; }
                    matList.Add(mat);
                    // The config entry is matched by material name; a material with no entry is
                    // left unchanged.
                    MaterialTextureData matTexData = this.CurModelInfo.MatTexDataList.Find((item) => { return item.MaterialName == mat.name; });
                    if (matTexData == null) {
                        continue;
                    }
                    // TexDic maps a shader property name to the packed texture that should be
                    // assigned to it.
                    foreach (var item in matTexData.TexDic) {
                        PackTextureInfo textureInfo = item.Value;
                        // A missing entry marks the result as failed, but the other properties
                        // still load.
                        if (textureInfo == null) {
                            m_TextureUpdateResult.bError = true;
                            m_TextureUpdateResult.errorMsg += matTexData.MaterialName + ": textureInfo is null\n";
                            continue;
                        }
                        string properName = item.Key;
                        // Dependencies stay unique even when several materials use the same
                        // texture bundle.
                        if (!m_TextureUpdateResult.DependResourceIDs.Contains(textureInfo.ResourceId)) {
                            m_TextureUpdateResult.DependResourceIDs.Add(textureInfo.ResourceId);
                        }
                        // Each property makes its own request. The lambda captures this
                        // iteration's mat and properName, and a null texture records an error
                        // instead of clearing the property.
                        AddTextureCallback(textureInfo.ResourceId, textureInfo.TextureName, m_TextureUpdateResult, (tex) => {
                            if (tex == null) {
                                m_TextureUpdateResult.bError = true;
                                m_TextureUpdateResult.errorMsg += matTexData.MaterialName + ": texture is null\n";
                                Debug.LogWarning("Texture Update is null");
                                return;
                            }
                            mat.SetTexture(properName, tex);
                        });
                    }
                }
            }
            // Removes the guard added at the start; completion fires here only if every request
            // has already finished.
            --this.TexCallbackCount;
            if (this.TexCallbackCount == 0 && this.UpdateTextureComplete != null) {
                this.UpdateTextureComplete(m_TextureUpdateResult);
            }
        }

        private void AddTextureCallback(string guid, string texName, TextureUpdateResult result, Action<Texture> doTexture) {
            // Counted before the request, so a callback that runs immediately cannot take the
            // count to zero early.
            this.TexCallbackCount++;
            this.resFactoryAdapter.GetTexture(guid, texName, this.Lod, (tex) => {
                // Once UnLoadModel is set, the texture is dropped and the count is not
                // decremented, so completion is not reported.
                if (this.UnLoadModel) { return; }
                if (doTexture != null) {
                    doTexture(tex);
                }
                --this.TexCallbackCount;
                if (this.TexCallbackCount == 0 && this.UpdateTextureComplete != null) {
                    this.UpdateTextureComplete(result);
                }
            });
        }

    }
}
