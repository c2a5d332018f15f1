/*
 * Loads asset bundle files from disk as a scene-wide singleton and shares each load among all
 * requests for the same path. LoadModel queues a request onto the pending entry in _loadPool when
 * that path is already loading, or starts LoadModelAsync otherwise. The coroutine reports progress
 * to every queued request and gives each its own clone of the first GameObject in the bundle. It
 * then calls every completion callback and removes the path from the pool, and the bundle is
 * unloaded once any scenes it contains have loaded, keeping the loaded assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace PriviZo.Model
{
    /// <summary>
    /// 模型文件加载，负责加载本地文件，并不涉及显示。
    /// </summary>
    class ThreedModelLoader : MonoSingletonBase<ThreedModelLoader>
    {
        /// <summary>
        /// 加载池，资源文件
        /// </summary>
        private Dictionary<string, List<ModelLoadInfo>> _loadPool = new Dictionary<string, List<ModelLoadInfo>>();

        /// <summary>
        /// 加载模型，并注册回调。回调函数会有多次调用过程返回加载进度。
        /// </summary>
        /// <param name="filePath">资源路径</param>
        /// <param name="progressAction">进度方式</param>
        /// <param name="completeCallback">加载成功回调</param>
        public void LoadModel(string filePath, UnityAction<float> progressAction, UnityAction<ModelLoadInfo> completeCallback)
        {
            // loadSuccess starts false and only AssetLoaded sets it true, so a missing file or an
            // unopened bundle reaches the callback as a failure.
            ModelLoadInfo modelInfo = new ModelLoadInfo();
            modelInfo.filePath = filePath;
            modelInfo.loadSuccess = false;
            modelInfo.completeAction = completeCallback;
            modelInfo.progressAction = progressAction;
            if (File.Exists(filePath))
            {
                // A second request for a path already in the pool joins that load and gets the
                // same progress and completion calls; once LoadComplete removes the key, a new
                // request starts a fresh load.
                if (_loadPool.ContainsKey(filePath))
                {
                    _loadPool[filePath].Add(modelInfo);
                }
                else
                {
                    StartCoroutine(LoadModelAsync(modelInfo));
                }
            }
            else
            {
                // A missing file completes synchronously, before LoadModel returns, with
                // loadSuccess false.
                if (completeCallback != null)
                {
                    completeCallback(modelInfo);
                }
            }
        }
        /// <summary>
        /// 加载本地模型,已经加载模型对象进行复用，进行对象深度克隆。
        /// 因为此本地模型存在依赖关系，引用模型的材质需要一起打包，所以在加载的时候
        /// 对象时直接加载需要依赖的长度。
        /// </summary>
        /// <param name="info">数据</param>
        private void LoadModel(ModelLoadInfo info)
        {
            // Synchronous variant: registers the request, reads the bundle through
            // AssetBundleLoadAndAutoUnload, and passes the first GameObject found as the main
            // asset.
            if (!_loadPool.ContainsKey(info.filePath))
            {
                _loadPool.Add(info.filePath, new List<ModelLoadInfo>() { info });
            }
            AssetBundle ab = AssetBundleLoadAndAutoUnload.Load(info.filePath);
            if (ab != null)
            {
                // Any exception while reading the assets is discarded; LoadComplete still runs
                // afterwards.
                try
                {
                    UnityEngine.Object[] objs = ab.LoadAllAssets();
                    GameObject mainAsset = null;
                    for (int i = 0; i < objs.Length; i++)
                    {
                        if (objs[i] is GameObject)
                        {
                            mainAsset = objs[i] as GameObject;
                            break;
                        }
                    }
                    AssetLoaded(info.filePath, objs, mainAsset);
                }
                catch
                {
                }

            }
            LoadComplete(info.filePath);
        }

        private IEnumerator LoadModelAsync(ModelLoadInfo info)
        {
            // The pool entry is created before the first yield, so requests arriving during
            // loading find it and are queued.
            if (!_loadPool.ContainsKey(info.filePath))
            {
                _loadPool.Add(info.filePath, new List<ModelLoadInfo>() { info });
            }

            AssetBundleCreateRequest bundleRequest = AssetBundle.LoadFromFileAsync(info.filePath);
            while (!bundleRequest.isDone)
            {
                // Bundle reading fills the first half of the progress range and asset loading the
                // second: bundle progress 0.6 is reported as 0.3, and asset progress 0.4 as 0.7.
                ProgressFeedback(info.filePath, bundleRequest.progress * 0.5f);
                yield return bundleRequest.progress;
            }

            // A bundle that failed to open skips asset loading, and LoadComplete reports every
            // queued request with loadSuccess false.
            if (bundleRequest.progress >= 1 && bundleRequest.assetBundle != null)
            {
                AssetBundleRequest assetRequest = bundleRequest.assetBundle.LoadAllAssetsAsync();
                while (assetRequest.progress < 1)
                {
                    ProgressFeedback(info.filePath, assetRequest.progress * 0.5f + 0.5f);
                    yield return assetRequest.progress;
                }

                if (bundleRequest.isDone && bundleRequest.assetBundle != null)
                {
                    List<AsyncOperation> sceneOps = new List<AsyncOperation>();
                    try
                    {
                        string[] scenePaths = bundleRequest.assetBundle.GetAllScenePaths();
                        for (int i = 0; i < scenePaths.Length; i++)
                        {
                            UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneByPath(scenePaths[i]);
                            // Scenes in the bundle are loaded additively by file name without
                            // being awaited; the bundle is unloaded once they finish.
                            sceneOps.Add(SceneManager.LoadSceneAsync(Path.GetFileNameWithoutExtension(scenePaths[i]), LoadSceneMode.Additive));
                        }

                        // The first GameObject in load order becomes the main asset; a bundle
                        // without one yields a null main asset but still counts as loaded.
                        GameObject mainAsset = null;
                        for (int i = 0; i < assetRequest.allAssets.Length; i++)
                        {
                            if (assetRequest.allAssets[i] is GameObject)
                            {
                                mainAsset = assetRequest.allAssets[i] as GameObject;
                                break;
                            }
                        }
                        AssetLoaded(info.filePath, assetRequest.allAssets, mainAsset);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        //释放资源包，已加载的资源保留。
                        StartCoroutine(UnloadAfterScenes(bundleRequest.assetBundle, sceneOps));
                    }
                }
            }
            LoadComplete(info.filePath);
        }

        private IEnumerator UnloadAfterScenes(AssetBundle bundle, List<AsyncOperation> sceneOps)
        {
            // Waits for the additive scene loads one after another; Unload(false) then frees the
            // bundle while keeping the assets already loaded from it.
            for (int i = 0; i < sceneOps.Count; i++)
            {
                while (sceneOps[i] != null && !sceneOps[i].isDone)
                {
                    yield return null;
                }
            }
            bundle.Unload(false);
        }
        /// <summary>
        /// 回调中处理进度信息。
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        private void ProgressFeedback(string key, float value)
        {
            // Calls every queued progress action for the path with the same value; paths no longer
            // in the pool are ignored.
            if (_loadPool.ContainsKey(key))
            {
                for (int i = 0; i < _loadPool[key].Count; i++)
                {
                    ModelLoadInfo item = _loadPool[key][i];
                    if (item.progressAction != null)
                    {
                        item.progressAction(value);
                    }
                }
            }
        }
        /// <summary>
        /// 赋予模型资源数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="allAssets"></param>
        /// <param name="mainAsset"></param>
        private void AssetLoaded(string key, UnityEngine.Object[] allAssets, GameObject mainAsset)
        {
            if (_loadPool.ContainsKey(key))
            {
                for (int i = 0; i < _loadPool[key].Count; i++)
                {
                    ModelLoadInfo item = _loadPool[key][i];
                    // All requests share one allAssets array.
                    item.allAssets = allAssets;
                    // Each waiting request receives its own clone, so callers can parent or
                    // destroy theirs independently; a null mainAsset gives a null clone.
                    item.mainAsset = mainAsset != null ? Instantiate(mainAsset) : null;
                    // Set even when mainAsset is null.
                    item.loadSuccess = true;
                }
            }
        }
        /// <summary>
        /// 模型加载完成
        /// </summary>
        /// <param name="key">key</param>
        private void LoadComplete(string key)
        {
            if (_loadPool.ContainsKey(key))
            {
                // Callbacks run in the order requests were queued. The key is removed only
                // afterwards, so a callback that requests the same path again joins this entry;
                // because Count is read on each pass, that request is completed in this same loop
                // with loadSuccess false.
                for (int i = 0; i < _loadPool[key].Count; i++)
                {
                    ModelLoadInfo item = _loadPool[key][i];
                    if (item != null)

                    {
                        if (item.completeAction != null)
                        {
                            item.completeAction(item);
                        }
                    }
                }
                _loadPool.Remove(key);
            }
        }
    }

    /// <summary>
    /// 模型加载信息类
    /// </summary>
    public class ModelLoadInfo
    {
        public string filePath;//路径
        /// <summary>
        /// True only after AssetLoaded ran for this request's path.
        /// </summary>
        public bool loadSuccess;//是否
        /// <summary>
        /// This request's own clone of the bundle's first GameObject, owned by the receiver.
        /// </summary>
        public UnityEngine.GameObject mainAsset;//资源对象
        public UnityEngine.Object[] allAssets;
        /// <summary>
        /// Called once with this object when the load for the path ends, or at once when the file
        /// is missing.
        /// </summary>
        public UnityAction<ModelLoadInfo> completeAction;
        public UnityAction<float> progressAction;
    }
}
