/*
 * Wraps GarreLor ResFactory calls behind callbacks for four jobs: fetching the scene config file,
 * downloading the scene bundle, loading the scene and fetching a named texture. SceneImporter
 * calls them in that order. GetTexture merges requests for the same guid. The first caller starts
 * the download and load, and later callers join the pending delegate in LoadingTexture. All of
 * them run once the texture list loads, and the entry is then removed.
 */
using System.Collections.Generic;
using GarreLor;
using UnityEngine;


namespace MultiLoader.SceneLoader
{
    public class ResFactoryAdapter
    {
        public ResFactoryAdapter(ResFactory resFactory)
        {
            factory = resFactory;
            LoadingTexture = new Dictionary<string, DelegateLoadFinished>();
        }

        private ResFactory factory;

        /// <summary>
        /// Maps a resource guid to the combined callbacks waiting for its texture list; an entry
        /// exists only while a request for that guid is in flight.
        /// </summary>
        private  Dictionary<string, DelegateLoadFinished> LoadingTexture;

        //场景Config

        public void GetSceneConfig(string guid, GetFileFinish dealWithConfig)
        {
            // No Error check is made here; the handler receives info.LocalPath as is, and
            // SceneImporter treats an empty path as the cue to use the old import route.
            factory.GetAssetFile(guid, (DownloadData info) =>
            {
                if (dealWithConfig != null)
                {
                    dealWithConfig(info.LocalPath);
                }
            }, null, false, "CONFIG_FILE");


        }

        public void GetSceneFile(string guid, GetFileFinish dealWithAsset, OnProgress progress, int lod = 0)
        {
            factory.GetAssetFile(guid, (DownloadData info) => {

                
                // On a download error the handler is not called, so the caller gets no path and no
                // further step runs.
                if (!string.IsNullOrEmpty(info.Error))
                {
                    Debug.LogError("下载错误："+info.Error);
                    return;

                }
                
                if (dealWithAsset != null)
                {
                    dealWithAsset (info.LocalPath);
                }
            }, (DownloadProgress result) =>
            {
                if (progress != null)
                {
                    // The progress argument is itself a delegate; invoking it reads the current
                    // value, which is cast to float.
                    progress((float)result.Invoke());
                }
            },false
            ,"");
        }

        public void LoadScene(string path, LoadSceneFinish  loadSceneFinish = null, OnProgress progress = null)
        {
           
            factory.LoadResByPath(LoaderResType.UnityScene, path, (ResLoaderData data) => {
                if (loadSceneFinish != null)
                {
                    loadSceneFinish(data);
                }
            }, (LoadProgress getProgress) =>
            {
                if (progress != null)
                {
                    progress(getProgress());
                }
            }, false);
        }

        public void GetTexture(string guid, string texName, int lod, GetTextureFinish onFinish)
        {
           

            // Each caller's callback scans the loaded texture array and delivers only the first
            // texture whose name equals texName; if the name is missing, the array is null or
            // resData is null, it logs and onFinish is never called.
            DelegateLoadFinished loadFinishedCallback = (ResLoaderData resData) => {
                if (onFinish != null)
                {
                    if (resData != null)
                    {
                        Texture[] textures = resData.Get() as Texture[];
                        if (textures != null)
                        {
                            for (int i = 0; i < textures.Length; i++)
                            {
                                if (textures[i].name == texName)
                                {
                                    onFinish(textures[i]);
                                    return;
                                }
                            }
                            Debug.LogError("不存在该贴图");
                        }
                        else
                        {
                            Debug.LogError("加载失败："+guid);
                        }
                    }
                    else
                    {
                        Debug.LogError("ResData获取失败:"+guid);
                    }
                }
     
            };
            // Example: GetTexture("A", "x") then GetTexture("A", "y") before "A" finishes; the
            // second call appends its callback and returns, so one download and load serve both,
            // and each callback picks its own name.
            if (LoadingTexture.ContainsKey(guid))
            {
                LoadingTexture[guid] += loadFinishedCallback;
                return;
            }
            else
            {
                LoadingTexture.Add(guid, loadFinishedCallback);
            }

            // The int lod is cast straight to LODValue for both the download and the load.
            factory.GetAssetFileWithLod(guid, (LODValue)lod, (DownloadData downloadData)=> {
                if (!string.IsNullOrEmpty(downloadData.Error))
                {
                    Debug.LogError("GetAssetFile Failed "+guid);
                    // Removing the entry drops every queued callback for this guid without
                    // invoking any of them.
                    LoadingTexture.Remove(guid);
                    return;
                }
                factory.LoadResWithLod(LoaderResType.TextureList, guid, (LODValue)lod, (ResLoaderData resData) => {

                    // Because the entry is removed before the callbacks run, a GetTexture call
                    // made from inside a callback starts a new request instead of joining a
                    // delegate that has already run.
                    if (LoadingTexture.ContainsKey(guid))
                    {
                        DelegateLoadFinished finishedCallback = LoadingTexture [guid];
                        LoadingTexture.Remove(guid);
                        finishedCallback(resData);
                    }
                    else
                    {
                        Debug.LogError("不存在该回调函数");
                    }
                }, null, false, "", true);
            }, null, false, "", true);




        }

    }
}
