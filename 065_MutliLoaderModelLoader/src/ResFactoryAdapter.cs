/*
 * Wraps ResFactory.Instance calls behind callbacks that take plain paths, floats and textures.
 * Config and model files are downloaded to local paths, and models are loaded as GameObjects from
 * a path. Textures are loaded as a whole bundle of textures, and one is picked from it by name.
 * Texture requests for the same bundle guid are merged: the first starts the download and load,
 * later ones add their callback to a shared multicast delegate in LoadingTexture, and all of them
 * run once the bundle loads.
 */
using System;
using System.Collections.Generic;
using GarreLor;
using UnityEngine;

namespace MutliLoader.ModelLoader
{
    /// <summary>
    /// 对ResFactory的封装，作用是简化操作
    /// </summary>
    class ResFactoryAdapter
    {
        private ResFactory factory;
        /// <summary>
        /// Pending texture bundle loads keyed by guid, each holding the combined callbacks of every
        /// request waiting on it.
        /// </summary>
        private Dictionary<String, DelegateLoadFinished> LoadingTexture;

        public ResFactoryAdapter() {
            this.factory = ResFactory.Instance;
            LoadingTexture = new Dictionary<string, DelegateLoadFinished>();
        }
        /// <summary>
        /// 获取模型配置文件路径
        /// </summary>
        /// <param name="guid">模型的guid</param>
        /// <param name="dealWithConfig">获取到路径之后的处理委托</param>
        public void GetModelConfig(string guid, Action<String> dealWithConfig) {
            // Asks for the CONFIG_FILE asset of the guid; ModelImporter treats an empty local path
            // as no config.
            factory.GetAssetFile(guid, (info) => {
                if (dealWithConfig != null) { dealWithConfig(info.LocalPath); }
            }, null, false, "CONFIG_FILE");
        }
        /// <summary>
        /// 下载模型的AB包
        /// </summary>
        /// <param name="guid">模型的guid</param>
        /// <param name="dealWithAsset">下载之后的操作</param>
        /// <param name="progress">下载进度</param>
        /// <param name="lod">模型的lod</param>
        public void GetModelFile(string guid, Action<String> dealWithAsset, Action<float> progress, int lod = 0) {
            // lod is cast to LODValue. Progress arrives as a function that returns the value,
            // which is called on each report and cast to float.
            factory.GetAssetFileWithLod(guid, (LODValue)lod, (info) => {
                if (dealWithAsset != null) { dealWithAsset(info.LocalPath); }
            }, (result) => {
                if (progress != null) { progress((float)result()); }
            }, false, "", true);
        }
        /// <summary>
        /// 加载模型
        /// </summary>
        /// <param name="path">模型AB存储的路径</param>
        /// <param name="loadModelFinish">加载之后的操作</param>
        /// <param name="progress">加载进度</param>
        public void LoadModel(string path, Action<ResLoaderData> loadModelFinish = null, Action<float> progress = null) {
            // Loads a GameObject from a local path and forwards load progress the same way as the
            // download.
            factory.LoadResByPath(LoaderResType.GameObject, path, (data) => {
                if (loadModelFinish != null) { loadModelFinish(data); }
            }, (getProgress) => {
                if (progress != null) { progress(getProgress()); }
            }, false);
        }

        public void GetTexture(String guid, String texName, int lod, Action<Texture> onFinish) {
            // onFinish runs only when the loaded object is a Texture array that contains the
            // requested name; every other outcome logs an error and skips it.
            DelegateLoadFinished loadCallBack = (resData) => {
                if (onFinish != null) {
                    if (resData != null) {
                        var texture = resData.Get() as Texture[];
                        if (texture != null) {
                            for (int i = 0; i < texture.Length; i++) {
                                if (texture[i].name == texName) {
                                    onFinish(texture[i]);
                                    return;
                                }
                            }
                            Debug.LogError("不存在该贴图");
                        } else {
                            Debug.LogError("加载失败：" + guid);
                        }
                    } else {
                        Debug.LogError("ResData获取失败:" + guid);
                    }
                }
            };
            // A load for this guid is already in flight, so this callback is appended and no
            // second download starts; the lod of the first request applies to all.
            if (LoadingTexture.ContainsKey(guid)) {
                LoadingTexture[guid] += loadCallBack;
                return;
            }
            LoadingTexture.Add(guid, loadCallBack);
            factory.GetAssetFileWithLod(guid, (LODValue)lod
                , (downloadData) => {
                    if (!String.IsNullOrEmpty(downloadData.Error)) {
                        Debug.LogError("GetAssetFile Failed " + guid);
                        // On download failure the entry is removed from LoadingTexture so a
                        // later request for this guid starts a new download.
                        LoadingTexture.Remove(guid);
                        return;
                    }
                    // Loads the downloaded bundle as a texture list at the same LOD.
                    factory.LoadResWithLod(LoaderResType.TextureList
                        , guid, (LODValue)lod
                        , (resData) => {
                            // The entry is removed before invoking, so a callback that requests
                            // the same guid again starts a new load; every appended callback runs
                            // once with the same data.
                            if (LoadingTexture.ContainsKey(guid)) {
                                var callback = LoadingTexture[guid];
                                LoadingTexture.Remove(guid);
                                callback(resData);
                            } else {
                                Debug.LogError("不存在该回调函数");
                            }
                        }
                        , null, false, "", true);
                }, null, false, "", false);
        }
    }
}
