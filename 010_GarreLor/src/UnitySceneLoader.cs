/*
 * Loads an AssetBundle either as a scene or as a prefab and hands back a single GameObject. If the
 * bundle holds scene paths, the coroutine loads the first scene additively, merges the previously
 * active scene into it, makes it active and takes its root object named SceneRoot; otherwise it
 * loads all GameObjects from the bundle and keeps the first. The branch taken sets
 * m_LoaderResType, which changes both GetResType and the operation GetLoaderProgress reads. The
 * coroutine then calls ResLoaderFinish, and GetLoaderData fills UnitySceneABLoaderData.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarreLor
{
    // 022_SceneMgr's namespace Scene would hide Unity's Scene here.
    using Scene = UnityEngine.SceneManagement.Scene;

    /// <summary>
    /// Result holder returning the GameObject through Get.
    /// </summary>
    internal class UnitySceneABLoaderData : ABLoaderData
    {
        public GameObject go;
        public GameObject Assset
        {
            get { return go; }
        }

        public override object Get()
        {
            return go;
        }
    }

    /// <summary>
    /// UnityScene加载
    /// </summary>
    internal class UnitySceneLoader : ABLoader
    {

        #region 变量
        private GameObject m_go;
        private AsyncOperation m_ao;
        private AssetBundleRequest m_abr;
        /// <summary>
        /// Starts as GameObject and becomes UnityScene only once a scene bundle is detected.
        /// </summary>
        private LoaderResType m_LoaderResType = LoaderResType.GameObject;
        #endregion

        #region 构造
        public UnitySceneLoader()
        {
            resLoaderData = new UnitySceneABLoaderData();
        }
        #endregion

        #region 获取资源类型

        /// <summary>
        /// 获取资源类型
        /// </summary>
        public override LoaderResType GetResType()
        {
            return m_LoaderResType;
        }
        #endregion

        #region 获取自定义ResLoaderData的方法
        /// <summary>
        /// 获取自定义ResLoaderData的方法
        /// </summary>
        protected override void GetLoaderData()
        {
            // The result is filled first and base.GetLoaderData runs afterwards.
            UnitySceneABLoaderData dicLoaderData = resLoaderData as UnitySceneABLoaderData;
            if (null != dicLoaderData)
            {
                if (null == m_go)
                {
                    dicLoaderData.errorMsg = "m_go is null";
                }
                else
                {
                    dicLoaderData.go = m_go;
                    dicLoaderData.errorMsg = "";
                }
            }
            base.GetLoaderData();
        }
        #endregion

        #region AB加载完成
        protected override void AbLoaderFinish()
        {
            CoroutineMgr.StartCoroutine(AsycLoadeAsset(ResLoaderFinish));
        }
        protected IEnumerator AsycLoadeAsset(System.Action TLoaderFinished)
        {
            UnitySceneABLoaderData goLoaderData = resLoaderData as UnitySceneABLoaderData;
            if (null == goLoaderData || null == goLoaderData.ab)
            {
                if (null != TLoaderFinished)
                {
                    TLoaderFinished();
                }
                yield break;
            }
            //场景加载
            string[] scPath = goLoaderData.ab.GetAllScenePaths();
            if (scPath.Length>0)
            {
                // From here GetResType reports UnityScene and progress is read from m_ao.
                m_LoaderResType = LoaderResType.UnityScene;

                string scPath0 = scPath[0];//"Assets/Scene/LuaLoadScene.unity"
                // Example: "Assets/Scene/Town.unity" gives iStart 13 and iEnd 17, so scName is
                // "Town".
                int iStart = scPath0.LastIndexOf("/") + 1;
                int iEnd = scPath0.LastIndexOf(".");
                string scName = scPath0.Substring(iStart, iEnd - iStart);//获取场景名称
                // activate when finished
                m_ao= SceneManager.LoadSceneAsync(scName, LoadSceneMode.Additive);

                yield return m_ao;

                // An additive load does not change the active scene, so this is still the scene
                // that was active before the load.
                Scene sceneMain = SceneManager.GetActiveScene();

                // get first matched scene
                Scene[] scenes = new Scene[SceneManager.sceneCount];
                for (int i = 0; i < SceneManager.sceneCount; ++i)
                { 
                    scenes[i] = SceneManager.GetSceneAt(i);
                }

                // If no scene matches, scMerge stays the first loaded scene and is still made
                // active.
                Scene scMerge = scenes[0];

                for (int i = 0; i < scenes.Length; ++i) 

                {
                    Scene sc = scenes[i];

                    if (sc.name.Equals(scName))
                    {
                        scMerge = sc;

                        // MergeScenes takes the source first, so the previously active scene's
                        // objects move into the loaded scene and the old active scene is unloaded;
                        // each scene with a matching name is merged this way.
                        SceneManager.MergeScenes(sceneMain, scMerge);
                    }
                }

                SceneManager.SetActiveScene(scMerge);
                // The SceneRoot search looks at the last scene in the snapshot taken before
                // merging; if no root object has that name, m_go stays null and GetLoaderData
                // reports an error.
                GameObject[] gos = scenes[scenes.Length-1].GetRootGameObjects();
                foreach (GameObject go in gos)
                {
                    if (go.name == "SceneRoot")
                    {
                        m_go = go;
                        break;
                    }
                }
            }
            else
            {
                // 场景不支持流加载
                if (goLoaderData.ab.isStreamedSceneAssetBundle)
                {
                    // A streamed scene bundle without scene paths is rejected, unloaded and
                    // finished with m_go null.
                    MyDebug.Log("asset format error", LogType.ERROR);
                    //卸载AB包
                    goLoaderData.ab.Unload(false);
                    AssetBundleMgr.GetInstance().UnLoadAssetBundle(resLoaderData.filePath, true);
                    if (null != TLoaderFinished)
                    {
                        TLoaderFinished();
                    }
                    yield break;
                }

                // 可以加载go
                m_abr = goLoaderData.ab.LoadAllAssetsAsync<GameObject>();
                yield return m_abr;
                // Only the first GameObject is kept; an empty result leaves m_go null.
                if (m_abr.allAssets.Length > 0)
                    m_go = m_abr.allAssets[0] as GameObject;
            }

            // Unload(false) keeps the loaded objects while freeing the bundle data;
            // AssetBundleMgr.UnLoadAssetBundle is then called for the same path.
            if (null != goLoaderData.ab)
            {
                //卸载AB包
                goLoaderData.ab.Unload(false);
            }
            AssetBundleMgr.GetInstance().UnLoadAssetBundle(resLoaderData.filePath, true);
            if (null != TLoaderFinished)
            {
                TLoaderFinished();
            }
        }

        #endregion

        #region 异步加载资源进度查询方法

        /// <summary>
        /// 异步加载资源进度查询方法
        /// </summary>
        public override float GetLoaderProgress()
        {
            // Which operation is read depends on the branch taken; before either has started, both
            // are null and 0 is returned.
            if (m_LoaderResType == LoaderResType.UnityScene)
            {
                if (m_ao != null)
                    return m_ao.progress;
            }
            else
            {
                if (m_abr != null)
                    return m_abr.progress;
            }
            return 0.0f;
        }
        #endregion

    }
}
