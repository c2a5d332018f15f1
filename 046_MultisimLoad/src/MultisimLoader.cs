/*
 * Static entry points load a model, a scene, one texture or a list of textures by guid at a level
 * of detail. Model and scene loads pass the level's integer value to an importer and start it.
 * Texture loads first download the asset file for a level through ResFactory, then load it as a
 * Texture2D, and report progress and completion through callbacks. When more than one level is
 * needed, the levels load one after another in decreasing enum order, and each step starts from
 * the previous step's completion callback. Single-texture loads read and update the static
 * dicLoadResult, which maps a guid to the level of its last stepped load that finished without an
 * error.
 */
using MultiLoader.Data;
using MutliLoader.ModelLoader;

namespace MultisimLoad
{
    

    public class MultisimLoader
    {
     
        /// <summary>
        /// Converts lod to its underlying integer and starts a ModelImporter with the given
        /// callbacks. All loading and callback work happens inside the importer.
        /// </summary>
        public static void MultiModelLoad(string guid, GarreLor.LODValue lod,  System.Action<float> doProcess = null,LoadComplete loadModelComplete = null, TextureUpdateComplete textureUpdateComplete = null)
        {
            int lod_int =   System.Convert.ToInt32(lod);
            ModelImporter modelImporter = new ModelImporter(guid, doProcess,  loadModelComplete, textureUpdateComplete,lod_int);
            modelImporter.ImportModel(true);
        }

        /// <summary>
        /// Follows the same pattern as MultiModelLoad, but builds a SceneImporter and calls
        /// ImportScene.
        /// </summary>
        public static void MultiSceneLoad(string guid, GarreLor.LODValue lod, System.Action<float> doProcess = null, LoadComplete loadSceneComplete = null, TextureUpdateComplete textureUpdateComplete = null)
        {
            int lod_int = System.Convert.ToInt32(lod);
            MultiLoader.SceneLoader.SceneImporter sceneImporter = new MultiLoader.SceneLoader.SceneImporter(guid, doProcess, loadSceneComplete, textureUpdateComplete, lod_int);
            sceneImporter.ImportScene(true);
        }

        public static void MultiTextureLoad(string guid, GarreLor.LODValue lod, System.Action<float> doProcess = null, LoadTextureComplete loadTextureComplete = null)
        {
            TextureLoaderData data = new TextureLoaderData();

            // The value set here is never read, because the out parameter of GetTopLodValue always
            // assigns top_lod.
            GarreLor.LODValue top_lod = GarreLor.LODValue.LOD4;
            bool get_lod_result = GetTopLodValue(guid, out top_lod);
            if (get_lod_result)//有先前加载结果
            {
                // The requested level is at or above the stored one in enum order, so only that
                // level loads, once. This path neither steps nor updates dicLoadResult, and the
                // caller's callback gets the data exactly as DownAndLoadRes fills it.
                if (top_lod <= lod)//加载的精度不大于已加载的精度
                {
                    DownAndLoadRes(guid, lod, data, doProcess, loadTextureComplete);
                }
                else //需要清理之前的
                {
                    // Every level from the stored top_lod down to lod loads again in turn. For
                    // example, with top_lod two steps above lod, three loads run: top_lod, the
                    // level between, then lod. The caller's callback fires once per step and gets
                    // the same data object each time.
                    DownAndLoadResByStep(guid, lod, top_lod, data, doProcess, loadResult =>
                    {
                        if (loadTextureComplete != null)
                        {
                            loadTextureComplete(loadResult);
                        }
                        // Because the shared data is overwritten on each step, data.lod equal to
                        // lod marks the final step. bError is only ever set to true in this class,
                        // so one failed step keeps it set for the rest of the chain, and the level
                        // is recorded only when no step failed.
                        if (!loadResult.bError && data.lod == lod)
                        {
                            AddToLoadResult(guid, lod);
                        }
                    });
                }
            }
            else//无先前加载结果
            {//需要清理之前的
                // With no stored result, top_lod is LOD4 from GetTopLodValue, so the step chain
                // starts at LOD4.
                DownAndLoadResByStep(guid, lod, top_lod, data, doProcess, loadResult =>
                {
                    if (loadTextureComplete != null)
                    {
                        loadTextureComplete(loadResult);
                    }
                    if (!loadResult.bError && data.lod == lod)
                    {
                        AddToLoadResult(guid, lod);
                    }
                });
            }
        }

        public static void MultiTextureListLoad(System.Collections.Generic.List<string> guids, GarreLor.LODValue lod, LoadTextureListComplete loadTextureListComplete = null)
        {

            // List loads always start at BottomLOD and step down to lod. They neither read nor
            // write dicLoadResult.
            GarreLor.LODValue tempLOd = BottomLOD;
            //清理上级的结果
            DownAndLoadResListByStep(guids, lod, tempLOd, loadTextureListComplete);
        }

        /// <summary>
        /// Download and load share one progress scale: download progress maps to 0..0.8 and load
        /// progress to 0.8..1.0. The two ratios must add up to 1.
        /// </summary>
        static float DownloadRadio = 0.8f;
        static float LoadRadio = 0.2f;
        /// <summary>
        /// Both the stepped texture chains and GetTopLodValue use this level as their starting
        /// level.
        /// </summary>
        static readonly GarreLor.LODValue BottomLOD = GarreLor.LODValue.LOD4;//完整加载分层的最小精度

        //把指定精度的贴图下载 加载，以及之前的相关精度的贴图也下载 加载 。
       private static void DownAndLoadResByStep(string guid, GarreLor.LODValue lod,GarreLor.LODValue toplod, TextureLoaderData data, System.Action<float> doProcess = null, LoadTextureComplete loadTextureComplete = null)
        {
            // The recursion ends once toplod has been decremented past lod in enum order. If the
            // method is called already past that point, nothing loads and no callback fires.
            if (lod > toplod)
            {
                return;
            }
         
            // The step's outcome is not checked. On error or success alike, the callback gets data
            // and the chain moves to the next level. loadTextureComplete is called without a null
            // check, and both callers pass a lambda.
            DownAndLoadRes(guid, toplod, data, doProcess, loadResult =>
            {
                loadTextureComplete(data);
                //促使循环结束
                --toplod;
                DownAndLoadResByStep(guid, lod, toplod, data, doProcess, loadTextureComplete);
            });
        }

        //静态/列表资源层级加载 
        private static void DownAndLoadResListByStep(System.Collections.Generic.List<string> guids, GarreLor.LODValue lod, GarreLor.LODValue tempLod, LoadTextureListComplete loadTextureListComplete)
        {
            // Ends the list chain by the same rule as DownAndLoadResByStep.
            if (lod > tempLod)
            {
                return;
            }
          
            // Each step gets a new data object, so each list callback describes one level only.
            // The single-texture chain instead reuses one object.
            TextureListLoaderData data = new TextureListLoaderData();
            // As in the single-texture chain, the next level starts whether this step failed or
            // succeeded.
            DownAndLoadResList(guids, tempLod, data, loadResult =>
            {
                if (loadTextureListComplete != null)
                {
                    loadTextureListComplete(data);
                }
                //促使循环结束
                --tempLod;
                DownAndLoadResListByStep(guids, lod, tempLod, loadTextureListComplete);
            });
        }

        /// <summary>
        /// Runs two phases: it downloads the file, then loads it as a Texture2D. An error in either
        /// phase fills data with bError and a null loadObject before reporting. Error fields are
        /// written only when a callback is given, so with a null callback a failure leaves data
        /// unchanged.
        /// </summary>
        private static void DownAndLoadRes(string guid, GarreLor.LODValue lod, TextureLoaderData data, System.Action<float> doProcess = null, LoadTextureComplete loadTextureComplete = null)
        {
            GarreLor.ResFactory.Instance.GetAssetFileWithLod(guid, lod, (GarreLor.DownloadData downloadData) =>
            {

                if (!string.IsNullOrEmpty(downloadData.Error))
                {
                    if (loadTextureComplete != null)
                    {
                        data.lod = lod;
                        data.bError = true;
                        data.bLoadFinish = false;
                        data.errorMsg = "下载" + lod.ToString() + "精度贴图错误：" + downloadData.Error;
                        data.loadObject = null;
                        loadTextureComplete(data);
                    }
                }
                else
                {
                    // The load starts only after the download has finished without an error.
                    GarreLor.ResFactory.Instance.LoadResWithLod(GarreLor.LoaderResType.Texture2D, guid, lod, resData =>
                   {
                       if (!string.IsNullOrEmpty(resData.errorMsg))
                       {
                           if (loadTextureComplete != null)
                           {
                               data.lod = lod;
                               data.bError = true;
                               data.bLoadFinish = false;
                               data.errorMsg = "加载" + lod.ToString() + "精度贴图错误：" + resData.errorMsg;
                               data.loadObject = null;
                               loadTextureComplete(data);
                           }
                       }
                       else
                       {
                           // A success does not reset bError or errorMsg, so values left by an
                           // earlier error in a shared data object remain.
                           data.lod = lod;
                           data.bLoadFinish = true;
                           data.loadObject = resData.Get() as UnityEngine.Texture2D;

                           if (loadTextureComplete != null)
                           {
                               loadTextureComplete(data);
                           }
                       }
                   }, (GarreLor.LoadProgress process) =>
                   {
                       if (doProcess != null)
                       {
                           // Example: load progress 0.5 reports 0.5 * 0.2 + 0.8 = 0.9. In a
                           // stepped chain this scale restarts from 0 at each level.
                           doProcess(process() * LoadRadio + DownloadRadio);
                       }
                   }
                );
                }

            }, (GarreLor.DownloadProgress process) =>
            {
                if (doProcess != null)
                {
                    // Example: download progress 0.5 reports 0.5 * 0.8 = 0.4.
                    doProcess((float)process() * DownloadRadio);
                }
            }
                );

        }

        /// <summary>
        /// Starts a download for every guid at once at one level. It reports either one error or
        /// one success after all the textures have loaded.
        /// </summary>
        private static void DownAndLoadResList(System.Collections.Generic.List<string> guids, GarreLor.LODValue lod, TextureListLoaderData data, LoadTextureListComplete loadTextureListComplete)
        {
            int guidCount = guids.Count;
            int itemp = 0;
            // An empty list is reported as an error. The step chain still goes on, and each
            // remaining level reports the same error.
            if (guidCount == 0)
            {
                if (loadTextureListComplete != null)
                {
                    data.lod = lod;
                    data.bError = true;
                    data.bLoadFinish = false;
                    data.errorMsg = "贴图列表为空";
                    data.loadObjects = null;
                    loadTextureListComplete(data);
                }
                return;
            }

            // Every per-guid callback of this call captures locker and bErrorReported. So a step
            // reports at most one error, and loads that finish after that error are dropped.
            System.Object locker = new System.Object();
            bool bErrorReported = false;
            foreach (string guid in guids)
            {
                GarreLor.ResFactory.Instance.GetAssetFileWithLod(guid, lod, (GarreLor.DownloadData downloadData) =>
                {

                    // Only the first failing guid of a list step calls the completion callback,
                    // and the success count then never reaches guidCount.
                    if (!string.IsNullOrEmpty(downloadData.Error))
                    {
                        lock (locker)
                        {
                            if (bErrorReported) return;
                            bErrorReported = true;
                        }
                        if (loadTextureListComplete != null)
                        {
                            data.lod = lod;
                            data.bError = true;
                            data.bLoadFinish = false;
                            data.errorMsg = "下载" + guid + "_" + lod.ToString() + "贴图错误：" + downloadData.Error;
                            data.loadObjects = null;
                            loadTextureListComplete(data);
                        }
                        return;
                    }
                    // Both progress arguments are null, so list loads report no progress.
                    GarreLor.ResFactory.Instance.LoadResWithLod(GarreLor.LoaderResType.Texture2D, guid, lod, resData =>
                   {
                       if (!string.IsNullOrEmpty(resData.errorMsg))
                       {
                           lock (locker)
                           {
                               if (bErrorReported) return;
                               bErrorReported = true;
                           }
                           if (loadTextureListComplete != null)
                           {
                               data.lod = lod;
                               data.bError = true;
                               data.bLoadFinish = false;
                               data.errorMsg = "加载" + guid + "_" + lod.ToString() + "贴图错误：" + resData.errorMsg;
                               data.loadObjects = null;
                               loadTextureListComplete(data);
                           }
                           return;
                       }

                       lock (locker)
                       {
                           // A texture that finishes after another guid's error is discarded
                           // without being counted.
                           if (bErrorReported) return;
                       }
                       if (loadTextureListComplete != null)
                       {
                           data.lod = lod;
                           data.bLoadFinish = true;
                           UnityEngine.Texture2D loadTex = resData.Get() as UnityEngine.Texture2D;
                           // loadObjects is appended to here and is not created in this method, so
                           // TextureListLoaderData must supply a list; after an error of this step
                           // (which sets it to null) no load gets here.
                           data.loadObjects.Add(loadTex);

                           // itemp counts successful loads under the lock, so the completion fires
                           // once, when the count reaches guidCount. For example, with three guids
                           // only the third success reports, and loadObjects then holds all three
                           // textures.
                           lock (locker)
                           {
                               ++itemp;
                               if (itemp == guidCount)
                               {
                                   loadTextureListComplete(data);
                               }
                           }

                       }

                   }, null
                  );

                },
                null
                );
            }
        }



        /// <summary>
        /// Inserts or overwrites the entry, so each guid keeps only its latest recorded level.
        /// </summary>
        static void AddToLoadResult(string guid,GarreLor.LODValue lod)
        {
            if (dicLoadResult.ContainsKey(guid))
            {
                dicLoadResult[guid] = lod;
            }
            else
            {
                dicLoadResult.Add(guid,lod);
            }
        }

        /// <summary>
        /// Returns false with lod set to LOD4 when guid has never completed a recorded load.
        /// </summary>
        static bool GetTopLodValue(string guid, out GarreLor.LODValue lod)
        {
            // On a miss, TryGetValue leaves lod at its default value, so the next branch
            // overwrites it with LOD4.
            if (dicLoadResult.TryGetValue(guid,out lod))
            {
                return true;
            }
            else
            {
                lod = GarreLor.LODValue.LOD4;
                return false;
            }
        }

        /// <summary>
        /// Static and shared by all calls, keyed by guid. Only the stepped branch of
        /// MultiTextureLoad writes to it, after its final step succeeds.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, GarreLor.LODValue> dicLoadResult = new System.Collections.Generic.Dictionary<string, GarreLor.LODValue>();

        /// <summary>
        /// Writes each guid and its recorded level to the Unity console, between a header line and
        /// a separator line.
        /// </summary>
        static void ShowLoadResult()
        {

            UnityEngine.Debug.Log("加载结果是");
            foreach (System.Collections.Generic.KeyValuePair<string,GarreLor.LODValue> item in dicLoadResult)
            {
                UnityEngine.Debug.Log(item.Key + " 加载的最高精度是 " + item.Value);
            }
            UnityEngine.Debug.Log("===================================");
        }


    }
}
