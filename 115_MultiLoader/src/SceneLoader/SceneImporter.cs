/*
 * Loads one scene by guid in steps. It downloads the scene's JSON config, then the scene bundle
 * the config names, loads that scene, and then sets material and lightmap textures fetched at the
 * chosen LOD. A negative Lod, or an empty config path, switches to the old route, which downloads
 * and loads the bundle under the given guid and does no texture pass. Progress is one value:
 * download progress is scaled by DownloadRadio, then load progress is scaled by LoadRadio and
 * added to DownloadRadio. Setting UnLoadScene stops later steps and texture callbacks. The texture
 * pass counts outstanding requests and reports TextureUpdateResult, with every resource id found,
 * when the count reaches zero.
 */
using System.IO;
using System.Collections.Generic;
using System;
using UnityEngine;
using GarreLor;
using UnityEngine.SceneManagement;
using MultiLoader.Data;

namespace MultiLoader.SceneLoader
{
    public class SceneImporter
    {
        public string SceneGuid { get; private set; }
        public int Lod { get; private set; }
        private Action<float> m_SetProgress;
        private LoadComplete m_LoadSceneComplete;
        private TextureUpdateComplete m_TextureUpdateComplete;

        /// <summary>
        /// Set only when the config route's scene load completes; UpdateTexture uses it to choose
        /// between running the pass now and deferring it.
        /// </summary>
        private bool bLoadSceneFinish;

        private delegate void DoTexture(Texture tex);
        /// <summary>
        /// Checked at the start of each step and in each texture callback; once true, pending steps
        /// return without reporting completion.
        /// </summary>
        public bool UnLoadScene { get; set; }

        /// <summary>
        /// 暂时还不用调用  会对Loader造成影响
        /// 设置下载和加载的比例  
        /// </summary>
        /// <param name="downloadRadio">下载比例</param>
        /// <param name="loadRadio">加载比例</param>
        public static void SetDownloadAndLoadRadio(float downloadRadio, float loadRadio)
        {
            // The two ratios must sum to exactly 1 so combined progress ends at 1; otherwise the
            // call logs and keeps the previous ratios.
            if (downloadRadio+loadRadio!=1)
            {
                Debug.Log("下载比例加上加载比例的和不为1?");
                return;
            }
            DownloadRadio = downloadRadio;
            LoadRadio = loadRadio;
        }
        /// <summary>
        /// These statics are shared by every importer. With the defaults, download fills 0 to 0.2
        /// and loading fills 0.2 to 1, so load progress 0.5 reports 0.2 + 0.5 * 0.8 = 0.6.
        /// </summary>
        static float DownloadRadio = 0.2f;
        static float LoadRadio = 0.8f;
        /// <summary>
        /// 场景资源的加载职责类
        /// </summary>
        public SceneImporter(string guid, Action<float> setProgress = null ,LoadComplete loadSceneComplete = null, TextureUpdateComplete textureUpdateComplete = null,int lod = 0)
        {
            SceneGuid = guid;
            m_SetProgress = setProgress;
            m_LoadSceneComplete = loadSceneComplete;
            m_TextureUpdateComplete = textureUpdateComplete;
            m_TextureUpdateResult = new TextureUpdateResult();

            resFactoryAdapter = new ResFactoryAdapter(GarreLor.ResFactory.Instance);
            Lod = lod;
            // The constructor's guid is the first dependency id; DealWithSceneConfig later adds
            // the config's scene guid after it.
            m_TextureUpdateResult.DependResourceIDs.Add(SceneGuid);
        }
        /// <summary>
        /// 开始加载场景 配置文件
        /// </summary>
        /// <param name="updateTextureAfterLoadScene"></param>
        public void ImportScene(bool updateTextureAfterLoadScene = true)
        {
            // When this is true, LoadSceneFinish runs the texture pass itself; when it is false,
            // the caller triggers the pass through UpdateTexture.
            UpdateTextureAfterLoadScene = updateTextureAfterLoadScene;
            if (Lod<0)
            {
                Debug.Log("import old resource.");
                ImportOldScene();
                return;
            }
            LoadSceneConfig();
        }

        #region Old Import
        private void ImportOldScene()
        {
            resFactoryAdapter.GetSceneFile(SceneGuid, (string abPath) =>
            {
                if (string.IsNullOrEmpty(abPath))
                {
                    Debug.LogError("ImportOldScene返回的场景地址为空");
                    return;
                }
                // Once the bundle's local path arrives, load progress is mapped into the range
                // above DownloadRadio.
                resFactoryAdapter.LoadScene(abPath, ImportOldSceneCallback, (float progress) =>
                 {
                     if (m_SetProgress != null)
                     {
                         m_SetProgress(progress * LoadRadio + DownloadRadio);
                     }
                 });
            }, (float progress) =>
            {
                if (m_SetProgress != null)
                {
                    m_SetProgress(progress * DownloadRadio);
                }
            });
        }

        /// <summary>
        /// The old route reports only the loaded scene; m_TextureUpdateComplete is not called and
        /// bLoadSceneFinish stays false.
        /// </summary>
        private void ImportOldSceneCallback(ResLoaderData loadData)
        {
            if (m_LoadSceneComplete != null)
            {
                m_LoadSceneComplete(loadData);
            }
        }
        #endregion
        #region Update

        /// <summary>
        /// Does nothing on the old route, or while UpdateTextureAfterLoadScene is true, because
        /// LoadSceneFinish will run the pass. Otherwise it runs the pass now if the scene has
        /// loaded, or sets the flag so LoadSceneFinish runs it. A pass started here is outside the
        /// try/catch used in LoadSceneFinish, so its exceptions reach the caller.
        /// </summary>
        public void UpdateTexture()
        {
            if (Lod<0)
            {
                return;
            }
            if (UpdateTextureAfterLoadScene == true)
            {
                Debug.LogWarning("Don't call update texture twice");
                return;
            }
            if(bLoadSceneFinish)
            {
                UpdateMatAndLightTexture();
            }
            else
            {
                UpdateTextureAfterLoadScene = true;
            }
        }

        bool UpdateTextureAfterLoadScene = true;
        private void LoadSceneConfig()
        {
                if (UnLoadScene)
                {
                    return;
                }
            
            resFactoryAdapter.GetSceneConfig(SceneGuid,DealWithSceneConfig);
        }

        private void DealWithSceneConfig(string path)
        {
            if (UnLoadScene)
            {
                return;
            }
            // An empty config path falls back to the old route; Lod is set to -1 so later
            // UpdateTexture calls return early.
            if (string.IsNullOrEmpty(path))
            {
                Lod = -1;
                ImportOldScene();
                return;
            }
            string content = File.ReadAllText(path);
            // Throws if the JSON reports an error, and the exception leaves this callback before
            // the scene bundle is requested.
            SceneConfig config = SceneConfig.GetFromFile(path);

            sceneInfo = config.SceneData;
            packageData = config.PackageData;


            // The bundle guid comes from the config and may differ from SceneGuid; its download
            // fills the download range, and LoadScene receives the local path.
            m_TextureUpdateResult.DependResourceIDs.Add(sceneInfo.SceneGuid);
            resFactoryAdapter.GetSceneFile(sceneInfo.SceneGuid, LoadScene, (float progress) =>
            {
                if (m_SetProgress != null)
                {
                    m_SetProgress(progress * DownloadRadio);
                }
            });
        }

        private void LoadScene(string path)
        {
            if (UnLoadScene)
            {
                return;
            }
            resFactoryAdapter.LoadScene(path, LoadSceneFinish,(float progress) =>
             {
                 if (m_SetProgress != null)
                 {
                     m_SetProgress(DownloadRadio + progress * LoadRadio);
                 }
             } );
        }
       
        //场景加载完成的回调
        private void LoadSceneFinish(ResLoaderData data)
        {
            if (UnLoadScene)
            {
                return;
            }
            // This is set before the completion callback runs, so an UpdateTexture call made from
            // inside that callback runs the pass at once.
            bLoadSceneFinish = true;
            if (m_LoadSceneComplete != null)
            {
                m_LoadSceneComplete(data);
            }
           
            
            if (UpdateTextureAfterLoadScene == true)
            {
                // If the pass throws, the result is marked as an error and reported straight away
                // with the exception's message.
                try
                {
                    UpdateMatAndLightTexture();
                }
                catch(Exception e)
                {
                    m_TextureUpdateResult.bError = true;
                    m_TextureUpdateResult.errorMsg = "UpdateMatAndLightTexture() error: " + e.Message;
                    if (m_TextureUpdateComplete != null)
                    {
                        m_TextureUpdateComplete(m_TextureUpdateResult);
                    }
                }
              
            }
        }
        /// <summary>
        /// Needs sceneInfo from the config, so it runs only on the config route. It starts one
        /// texture request per material property and per lightmap half, and reports completion
        /// through the shared counter.
        /// </summary>
        private void UpdateMatAndLightTexture()
        {
            if (UnLoadScene)
            {
                return;
            }
            // The count starts at 1 as a guard so callbacks that finish while requests are still
            // being issued cannot reach zero early. Example: two requests raise it to 3; if both
            // return during the scan it is 1, and the closing decrement makes 0 and reports once.
            // With no requests at all, the closing decrement reports at once.
            texCallbackCount = 1;
            //更新材质
            List < Material > updateMat = new List<Material>();
            UnityEngine.SceneManagement.Scene curScene = SceneManager.GetActiveScene();
            // Only the active scene's root objects and their children are scanned.
            foreach (GameObject gameObject in curScene.GetRootGameObjects())
            {
                foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
                {
                    var materials = rend.sharedMaterials;
                    foreach (Material mat in materials)
                    {
                        if (mat == null)
                        {
                            Debug.LogWarning("Material is null " + rend.gameObject.name);
                            continue;
                        }
                        // Materials are deduplicated by name, so of two distinct materials that
                        // share a name, only the first one found gets its textures set.
                        if (updateMat.Find(matTemp => mat.name == matTemp.name))
                        {
                            continue;
                        }
                            updateMat.Add(mat);
                        // A material is matched to its config entry by name; a material with no
                        // entry keeps its current textures.
                        MaterialTextureData matData = sceneInfo.MatTexDataList.Find((MaterialTextureData item) => { return item.MaterialName == mat.name; });
                        if (matData != null)
                        {
                            foreach (KeyValuePair<string, PackTextureInfo> pair in matData.TexDic)
                            {
                                string properName;
                                PackTextureInfo textureData = pair.Value;
                                if (textureData != null)
                                {
                                    properName = pair.Key;
                                    if (!m_TextureUpdateResult.DependResourceIDs.Contains(textureData.ResourceId))
                                    {
                                        m_TextureUpdateResult.DependResourceIDs.Add(textureData.ResourceId);
                                    }
                                    // mat and properName are captured per iteration, so each
                                    // callback sets its own property on its own material when the
                                    // texture arrives.
                                    AddTextureCallback(textureData.ResourceId, textureData.TextureName, (Texture tex) =>
                                    {
                                        if (tex == null)
                                        {
                                            Debug.LogWarning("Texture Update is null");
                                            return;
                                        }

                                        mat.SetTexture(properName, tex);
                                    });
                                }
                            }
                        }

                    }

                }
            }


            //更新lightmap
            int lightmapCount = sceneInfo.LightmapDataList.Count;

            LightmapData[] curLightmaps = LightmapSettings.lightmaps;

            // When the lightmap count differs, no lightmap is updated, and completion is reported
            // once the material requests have returned.
            if (lightmapCount != curLightmaps.Length)
            {
                Debug.LogWarning("UpdateMatAndLightTexture lightmap count doesn't match");
                lightmapCount = 0;
            }

            // Config entry i is paired with current lightmap slot i; the near texture goes to
            // lightmapDir and the far one to lightmapColor.
            for (int i = 0; i < lightmapCount; i++)
            {
                LightmapInfo lightmapInfo = sceneInfo.LightmapDataList[i];
                if (lightmapInfo.NearLightMap != null)
                {
                    // A for loop's variable is shared by all closures made in the loop, so this
                    // per-iteration copy keeps each callback writing its own slot.
                    int lightmapTemp = i;
                    // An empty ResourceId is left out of the dependency list, but the texture is
                    // still requested.
                    if (!m_TextureUpdateResult.DependResourceIDs.Contains(lightmapInfo.NearLightMap.ResourceId)&&lightmapInfo.NearLightMap.ResourceId!="")
                    {
                        m_TextureUpdateResult.DependResourceIDs.Add(lightmapInfo.NearLightMap.ResourceId);
                    }
                    AddTextureCallback(lightmapInfo.NearLightMap.ResourceId, lightmapInfo.NearLightMap.TextureName, (Texture tex) =>
                    {
                        if (tex == null)
                    {
                        Debug.LogWarning("Load lightmap is null : " + lightmapInfo.NearLightMap.ResourceId + "=" + lightmapInfo.NearLightMap.TextureName);
                        return;
                    }

                        // The array is read, one slot is changed and the array is assigned back;
                        // that assignment is what applies the change to the scene's lightmaps.
                        LightmapData[] updateLightmaps = LightmapSettings.lightmaps;
                        updateLightmaps[lightmapTemp].lightmapDir = tex as Texture2D;
                        LightmapSettings.lightmaps = updateLightmaps;
                    });
                }

                if (lightmapInfo.FarLgihtMap != null)
                {

                    int lightmapTemp = i;

                    if (!m_TextureUpdateResult.DependResourceIDs.Contains(lightmapInfo.FarLgihtMap.ResourceId) && lightmapInfo.FarLgihtMap.ResourceId != "")
                    {
                        m_TextureUpdateResult.DependResourceIDs.Add(lightmapInfo.FarLgihtMap.ResourceId);
                    }
                    AddTextureCallback(lightmapInfo.FarLgihtMap.ResourceId, lightmapInfo.FarLgihtMap.TextureName, (Texture tex) =>
                    {
                        if (tex == null)
                        {
                            Debug.LogWarning("Load lightmap is null : " + lightmapInfo.FarLgihtMap.ResourceId + "-" + lightmapInfo.FarLgihtMap.TextureName);
                            return;
                        }

                        LightmapData[] updateLightmaps = LightmapSettings.lightmaps;
                        updateLightmaps[lightmapTemp].lightmapColor = tex as Texture2D;
                        LightmapSettings.lightmaps = updateLightmaps;
                    });

                }
            }


            // Releases the initial guard; completion is reported here only if every request has
            // already returned.
            texCallbackCount--;
            if (texCallbackCount == 0)
            {
                if (m_TextureUpdateComplete != null)
                {
                    m_TextureUpdateComplete(m_TextureUpdateResult);
                }
            }



        }
        #endregion
        #region Temp

        int texCallbackCount;

        TextureUpdateResult m_TextureUpdateResult;
        /// <summary>
        /// Increments the counter before requesting. A callback that arrives after UnLoadScene
        /// returns without decrementing, and a texture that GetTexture never delivers also leaves
        /// the count above zero, so in both cases completion is not reported.
        /// </summary>
        private void AddTextureCallback(string guid, string texName, DoTexture doTexture)
        {
            texCallbackCount++;
            resFactoryAdapter.GetTexture(guid, texName, Lod, (Texture tex) =>
            {
                if (UnLoadScene)
                {
                    return;
                }
                if (doTexture != null)
                {
                    doTexture(tex);
                }
                texCallbackCount--;
                if (texCallbackCount == 0)
                {
                    if (m_TextureUpdateComplete != null)
                    {
                        m_TextureUpdateComplete(m_TextureUpdateResult);
                    }
                }
            });
        }

        #endregion

        #region Attribute
        private ResFactoryAdapter resFactoryAdapter;
        /// <summary>
        /// Set from the config in DealWithSceneConfig and null on the old route; the texture pass
        /// reads its material and lightmap lists.
        /// </summary>
        private SceneInfo sceneInfo;
        private ScenePackageData packageData;
        #endregion

    }

}
