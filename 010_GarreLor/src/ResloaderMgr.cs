/*
 * Front end for loading by path. A lazily created singleton answers repeat requests from
 * AssetsCacheMgr and otherwise hands the request to ResLoaderFactory. Requests flagged
 * isAlwaysNew, and scenes, bypass the cache. All other requests run ILoadResource, which waits
 * while another load of the same path is marked Loading. It then either replays the cached object
 * to the delegate or starts a real load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarreLor
{
    internal class ResloaderMgr
    {
        private static ResloaderMgr instance;
        private List<LoadData> loadingDataList;

        public static ResloaderMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ResloaderMgr();
                }

                return instance;
            }
        }

        public ResloaderMgr()
        {
            loadingDataList = new List<LoadData>();
        }

        public void LoadResource(LoadData loadData)
        {
            if (loadData.isAlwaysNew || loadData.LoaderType == LoaderResType.UnityScene)
            {
                DoLoadResource(loadData);
                return;
            }

            CoroutineMgr.Instance.StartCoroutine(ILoadResource(loadData));
        }

        IEnumerator ILoadResource(LoadData loadData)
        {
            string path = loadData.Path;
            LoadObject loadObj = AssetsCacheMgr.Instance.GetAssetCache(path);
            if (loadObj == null)
            {
                loadObj = new LoadObject();
                loadObj.LoadStatus = LoadStatus.Waiting;
            }
            else if (loadObj.LoadStatus == LoadStatus.Finished && (loadObj.LoadObj == null || (loadData.LoaderType == LoaderResType.Text && string.IsNullOrEmpty(loadObj.LoadObj as string))))
            {
                loadObj.LoadStatus = LoadStatus.Waiting;
            }

            // Waits one frame at a time while a load of the same path is in progress.
            while (AssetsCacheMgr.Instance.GetLoadStatus(path) == LoadStatus.Loading)
            {
                yield return null;
            }

            if (loadObj.LoadStatus == LoadStatus.Finished)
            {
                CacheResLoaderData cacheResLoaderData = new CacheResLoaderData();
                cacheResLoaderData.data = loadObj.LoadObj;
                // For a UnityEngine.Object, Equals(null) is also true once the object has been
                // destroyed, so a destroyed cached asset is loaded again.
                if (!cacheResLoaderData.data.Equals(null))
                {
                    cacheResLoaderData.filePath = path;
                    loadData?.DgLoadFinished?.Invoke(cacheResLoaderData);
                    if (loadData.ProgressAction != null)
                    {
                        // A result served from cache reports progress fixed at 1.
                        loadData.ProgressAction(new LoadProgress(() =>
                        {
                            return 1f;
                        }));
                    }
                    yield break;
                }
                else
                {
                    loadObj.LoadStatus = LoadStatus.Loading;
                }
            }

            DoLoadResource(loadData);
        }

        private void DoLoadResource(LoadData loadData)
        {
            // Marks the path Loading before the load starts, so later requests for it wait in
            // ILoadResource.
            AssetsCacheMgr.Instance.SaveAssetCache(loadData.Path, null, LoadStatus.Loading);
            ResLoaderFactory.Instance.LoadResource(loadData);
        }

        public void LoadScene(string path, DelegateLoadFinished dgLoadFinished, System.Action<LoadProgress> progressAction = null)
        {
            LoadData loadData = new LoadData(LoaderResType.UnityScene, path, true, dgLoadFinished, progressAction, false, false);
            // Scenes skip AssetsCacheMgr entirely and go straight to the factory.
            ResLoaderFactory.Instance.LoadScene(loadData.LoaderType, loadData.Path, loadData.DgLoadFinished, loadData.ProgressAction);
        }
    }
}
