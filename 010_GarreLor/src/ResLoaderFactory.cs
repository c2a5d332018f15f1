/*
 * Queues load requests and throttles how many run at once. LoadResource only appends a LoadData to
 * either the asset-bundle queue or the other queue, chosen by IsAbLoader. Update later starts at
 * most one item from each queue per frame, and only while that queue's in-flight counter is under
 * its cap (other 3, bundle 2, scene 1). LoadRes picks a loader by LoaderType and hands the caller
 * a progress delegate. Its completion callback lowers the counter, reports progress 1, records the
 * path in AssetsCacheMgr and forwards the result. Direct scene loads bypass the queues but share
 * the scene counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace GarreLor
{
    /// <summary>
    /// 资源加载工厂
    /// </summary>
    class ResLoaderFactory : MonoBehaviour
    {
        /// <summary>
        /// Instance
        /// </summary>
        private static ResLoaderFactory s_LoaderFactory = null;

        /// <summary>
        /// AB包资源加载队列
        /// </summary>
        private List<LoadData> ListAbLoaderDatas = new List<LoadData>();

        /// <summary>
        /// 其它资源加载队列
        /// </summary>
        private List<LoadData> ListOtherloaderDatas = new List<LoadData>();

        /// <summary>
        /// scenes
        /// </summary>
        private List<LoadData> ListScenes = new List<LoadData>();


        /// <summary>
        /// maxAbLoadCount
        /// </summary>
        private int maxAbLoadCount = 2;

        /// <summary>
        /// maxNotImportantAbLoadCount
        /// </summary>
        private int maxNotImportantAbLoadCount = 1;

        /// <summary>
        /// 当前正在加载的AB资源个数
        /// </summary>
        private int curAbloadCount = 0;
        /// <summary>
        /// maxSceneLoadCount
        /// </summary>
        private int maxSceneLoadCount = 1;

        /// <summary>
        /// 当前正在加载的场景个数
        /// </summary>
        private int curSceneloadCount = 0;


        /// <summary>
        /// maxOtherloadCount
        /// </summary>
        private int maxOtherloadCount = 3;

        /// <summary>
        /// 当前正在加载的其它资源个数
        /// </summary>
        private int curOtherLoadCount = 0;

        /// <summary>
        /// ResLoaderFactory
        /// </summary>
        public static ResLoaderFactory Instance
        {
            get
            {
                if (s_LoaderFactory == null)
                {
                    // The first access creates the host GameObject and its component, and Unity
                    // object creation requires the main thread, so Instance must be read there.
                    s_LoaderFactory = new GameObject("ResLoaderFactory").AddComponent<ResLoaderFactory>();

                    // Keeps the factory and its queues alive across scene changes; otherwise the
                    // pending loads and the per-frame Update polling would be destroyed with the
                    // next scene.
                    DontDestroyOnLoad(s_LoaderFactory.gameObject);
                }

                return s_LoaderFactory;
            }
        }

        /// <summary>
        /// Starts at most one request per queue each frame, so a burst of queued loads is spread
        /// over several frames. Example: five queued textures with nothing running start on frames
        /// 1, 2 and 3, then the rest wait until a completion lowers curOtherLoadCount below 3.
        /// </summary>
        private void Update()
        {
            //加载其它资源
            if (curOtherLoadCount < maxOtherloadCount && ListOtherloaderDatas.Count > 0)
            {
                // FIFO: the oldest request goes first.
                LoadData tempData = ListOtherloaderDatas[0];

                ListOtherloaderDatas.RemoveAt(0);

                LoadRes(tempData);
            }
            //加载AB包资源
            if (curAbloadCount < maxAbLoadCount && ListAbLoaderDatas.Count > 0)
            {
                // Important requests jump the queue and may fill both bundle slots. The scan runs
                // in insertion order, so the oldest important request is taken first.
                bool importantFinded = false;
                if (ListAbLoaderDatas.Count > 0)
                {
                    for (int i = 0; i < ListAbLoaderDatas.Count; i++)
                    {
                        if (ListAbLoaderDatas[i].Important == true)
                        {
                            importantFinded = true;
                            LoadData tempData = ListAbLoaderDatas[i];
                            ListAbLoaderDatas.RemoveAt(i);
                            LoadRes(tempData);
                            break;
                        }
                    }

                    //如果没有紧急加载的资源，并且能允许加载非紧急加载的资源则加载非紧急资源
                    if (!importantFinded && curAbloadCount < maxNotImportantAbLoadCount)
                    {
                        // A non-important bundle starts only when no bundle load is in flight (cap
                        // 1), so ordinary requests wait while one important load runs even though
                        // a second slot is free. importantFinded also prevents reading [0] after
                        // the scan has removed the last item.
                        LoadData tempData = ListAbLoaderDatas[0];

                        ListAbLoaderDatas.RemoveAt(0);

                        LoadRes(tempData);
                    }
                }
            }
            // Drains ListScenes one at a time; the public LoadScene below starts its work directly
            // without adding to this list.
            if (curSceneloadCount < maxSceneLoadCount && ListScenes.Count > 0)
            {
                LoadData tempData = ListScenes[0];

                ListScenes.RemoveAt(0);

                LoadScene(tempData);
            }
        }

        /// <summary>
        /// 加载资源公共方法
        /// </summary>
        /// <param name="loadData">加载数据</param>
        public void LoadResource( LoadData loadData)
        {
            // A null request is dropped: nothing is queued and no callback fires.
            if (loadData == null)
                return;

            // The same IsAbLoader test later picks which counter LoadRes raises and which one the
            // completion callback lowers, so LoaderType must not change while the request is
            // queued.
            if (IsAbLoader(loadData.LoaderType))
            {            
                ListAbLoaderDatas.Add(loadData);
            }
            else
            {
                ListOtherloaderDatas.Add(loadData);
            }
        }


        /// <summary>
        /// 正式加载资源
        /// </summary>
        /// <param name="loadData">加载数据</param>
        private void LoadRes( LoadData loadData)
        {
            if (loadData == null)
                return;

            // None has no loader. It ends the request with progress 1 and an error ResLoaderData
            // only when ProgressAction is set, and it never touches the in-flight counters.
            if (loadData.LoaderType == LoaderResType.None)
            {               
                UnityEngine.Debug.LogError("ResLoaderFactory LoadRes Error! LoadData.LoaderType Can not be None!");

                if (loadData.ProgressAction!=null)
                {
                    loadData.ProgressAction(()=> { return 1; });

                    ResLoaderData errorLoader = new ResLoaderData();
                    errorLoader.errorMsg = "ResLoaderFactory LoadRes Error! LoadData.LoaderType Can not be None!";

                    loadData.DgLoadFinished(errorLoader);
                }

                return;
            }
                

            // The slot is taken before the loader starts, so the decrement in the completion
            // callback always has a matching increment.
            if (IsAbLoader(loadData.LoaderType))
            {
                curAbloadCount++;
            }
            else
            {
                curOtherLoadCount++;
            }

            ResLoader loader = null;

            // Types without a case here (Movie, ScriptableObject, VoxTerrain, Assetbundle) fall
            // through to the base ResLoader.
            switch (loadData.LoaderType)
            {
                case LoaderResType.Texture2D:
                    loader = new TextureLoader();
                    break;

                case LoaderResType.AudioClip:
                    loader = new AudioLoader();
                    break;

                case LoaderResType.Animation:
                    loader = new AnimationABLoader();
                    break;

                case LoaderResType.AnimationArray:
                    loader = new AnimationArrayABLoader();
                    break;

                case LoaderResType.Buffer:
                    loader = new ByteLoader();
                    break;

                case LoaderResType.Text:
                    loader = new StringLoader();
                    break;

                case LoaderResType.Prefab:
                    loader = new UnityGameObjectPrefabLoader();
                    break;

                case LoaderResType.GameObject:
                    loader = new GameObjectABLoader();
                    break;

                case LoaderResType.Font:
                    loader = new FontABLoader();
                    break;

                case LoaderResType.Texture2DAB:
                    loader = new Texture2DABLoader();
                    break;

                case LoaderResType.Shader:
                    loader = new ShaderABLoader();
                    break;

                case LoaderResType.PPT:
                    loader = new PPTLoader();
                    break;

                case LoaderResType.UnityScene:
                    loader = new UnitySceneLoader();
                    break;

                case LoaderResType.SkinMateria:
                    loader = new MateriaABLoader();
                    break;
                case LoaderResType.TextureList:
                    loader = new TextureListLoader();
                    break;

                default:
                    loader = new ResLoader();
                    break;
            }

            // The caller gets a delegate it can poll for live progress; the completion callback
            // replaces it with a constant 1.
            if (loadData.ProgressAction!=null)
            {
                loadData.ProgressAction(loader.GetLoaderProgress);
            }            

            loader.LoadResource(loadData.Path, (finished) => {

                if (IsAbLoader(loadData.LoaderType))
                {
                    // Decrements but clamps at zero: 2 becomes 1, 1 becomes 0 and 0 stays 0, so an
                    // extra callback cannot drive the count negative.
                    curAbloadCount = curAbloadCount - 1 > 0 ? curAbloadCount -= 1 : 0;
                }
                else
                {
                    curOtherLoadCount = curOtherLoadCount - 1 > 0 ? curOtherLoadCount -= 1 : 0;
                }

                if (loadData.ProgressAction!=null)
                {
                    loadData.ProgressAction(() => { return 1; });
                }
                // A real asset is cached under its path unless isAlwaysNew is set. Failed loads,
                // empty results and UnityScene loads store null with Finished status, so the path
                // is marked done either way.
                if (finished != null && finished.Get() != null && loadData.LoaderType != LoaderResType.UnityScene)
                {
                    var resourceCache = finished.Get();
                    if (!loadData.isAlwaysNew)
                        AssetsCacheMgr.Instance.SaveAssetCache(loadData.Path, resourceCache, LoadStatus.Finished);
                    else
                    {
                      
                        AssetsCacheMgr.Instance.SaveAssetCache(loadData.Path, null, LoadStatus.Finished);                       
                    }
                }
                else
                {
                    AssetsCacheMgr.Instance.SaveAssetCache(loadData.Path, null, LoadStatus.Finished);
                }

                // The caller's callback runs last, after the counters, progress and cache are
                // updated, and it receives the result even when that result is null.
                loadData?.DgLoadFinished?.Invoke(finished);
            });
        }

        /// <summary>
        /// 加载scene
        /// </summary>
        /// <param name="loaderType"></param>
        /// <param name="path"></param>
        /// <param name="dgLoadFinished"></param>
        public void LoadScene(LoaderResType loaderType, string path, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null)
        {
            // A null or empty path returns without calling dgLoadFinished or progressAction.
            if (string.IsNullOrEmpty(path))
                return;
            LoadData loadData = new LoadData(loaderType, path, true, dgLoadFinished, progressAction);
            LoadScene(loadData);
        }
        /// <summary>
        /// 加载scene
        /// </summary>
        /// <param name="loadData"></param>
        private void LoadScene(LoadData loadData)
        {
            if (loadData == null)
                return;

            // Counted against maxSceneLoadCount even though this path does not check the cap, so
            // Update's scene queue waits while a direct scene load runs.
            curSceneloadCount++;
            // SingleUnitySceneLoader is used whatever loadData.LoaderType says, and the result is
            // not written to AssetsCacheMgr.
            ResLoader loader = new SingleUnitySceneLoader();

            if (loadData.ProgressAction!=null)
            {
                loadData.ProgressAction(loader.GetLoaderProgress);
            }
            loader.LoadResource(loadData.Path, (finished) => {

                curSceneloadCount = curSceneloadCount - 1 > 0 ? curSceneloadCount -= 1 : 0;

                if (loadData.ProgressAction!=null)
                {
                    loadData.ProgressAction(() => { return 1; });
                }

                loadData?.DgLoadFinished?.Invoke(finished);
            });
        }


        /// <summary>
        /// 是否为ab包加载
        /// </summary>
        /// <param name="loaderType"></param>
        /// <returns></returns>
        private bool IsAbLoader(LoaderResType loaderType)
        {
            // Decides the queue, cap and counter for a type. UnityScene counts as a bundle load
            // when it arrives through LoadResource.
            if (loaderType == LoaderResType.Animation ||
                loaderType == LoaderResType.AnimationArray ||
                loaderType == LoaderResType.GameObject
                || loaderType == LoaderResType.Font
                || loaderType == LoaderResType.Texture2DAB
                || loaderType == LoaderResType.Shader
                || loaderType == LoaderResType.PPT
                || loaderType == LoaderResType.UnityScene
                || loaderType == LoaderResType.SkinMateria
                || loaderType == LoaderResType.TextureList)
            {
                return true;
            }
            return false;
        }
    }
}
