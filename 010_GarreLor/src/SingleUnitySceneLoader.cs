/*
 * Loads the first scene of an AssetBundle additively and hands back the resulting Scene value.
 * Once the bundle is ready, the AbLoaderFinish override starts a coroutine that derives the scene
 * name from its path, waits for LoadSceneAsync, and records a loaded scene of that name that is
 * not yet in the shared SceneMgr.Scenes list. The bundle is then unloaded and ResLoaderFinish is
 * invoked. GetLoaderData copies the chosen scene into SingleUnitySceneABLoaderData, and
 * GetLoaderProgress reports the scene operation.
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
    /// Result holder that exposes the loaded Scene through GetScene rather than as an object.
    /// </summary>
    internal class SingleUnitySceneABLoaderData : ABLoaderData
    {
        public Scene go;
        public Scene Assset
        {
            get { return go; }
        }

        public override Scene GetScene()
        {
            return go;
        }
    }

    /// <summary>
    /// UnityScene加载
    /// </summary>
    internal class SingleUnitySceneLoader : ABLoader
    {

        #region 变量
        private Scene m_go;
        private AsyncOperation m_ao;
        private AssetBundleRequest m_abr;
        private LoaderResType m_LoaderResType = LoaderResType.UnityScene;
        #endregion

        #region 构造
        public SingleUnitySceneLoader()
        {
            resLoaderData = new SingleUnitySceneABLoaderData();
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
            base.GetLoaderData();
            SingleUnitySceneABLoaderData dicLoaderData = resLoaderData as SingleUnitySceneABLoaderData;
            if (dicLoaderData != null)
            {
                // Scene is a struct and cannot be null, so an empty name is treated as no scene
                // found.
                if (string.IsNullOrEmpty(m_go.name))
                {
                    dicLoaderData.errorMsg = "m_go is null";
                }
                else
                {
                    dicLoaderData.errorMsg = "";
                    dicLoaderData.go = m_go;
                }
            }
        }
        #endregion

        #region AB加载完成
        protected override void AbLoaderFinish()
        {
            CoroutineMgr.StartCoroutine(AsycLoadeAsset(ResLoaderFinish));
        }
        /// <summary>
        /// Every exit path, including the early ones, invokes TLoaderFinished once, so the caller
        /// is not left waiting.
        /// </summary>
        protected IEnumerator AsycLoadeAsset(System.Action TLoaderFinished)
        {
            SingleUnitySceneABLoaderData goLoaderData = resLoaderData as SingleUnitySceneABLoaderData;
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
            if (scPath.Length > 0)
            {
                m_LoaderResType = LoaderResType.UnityScene;

                string scPath0 = scPath[0];//"Assets/Scene/LuaLoadScene.unity"
                // Example: for "Assets/Maps/Town.unity" iStart is 12 and iEnd is 16, so scName is
                // "Town"; LoadSceneAsync is given the bare name.
                int iStart = scPath0.LastIndexOf("/") + 1;
                int iEnd = scPath0.LastIndexOf(".");
                string scName = scPath0.Substring(iStart, iEnd - iStart);//获取场景名称
                // activate when finished
                m_ao = SceneManager.LoadSceneAsync(scName, LoadSceneMode.Additive);

                // Yielding the AsyncOperation resumes the coroutine only after the scene has
                // finished loading.
                yield return m_ao;

                // get first matched scene
                Scene[] scenes = new Scene[SceneManager.sceneCount];
                // Snapshot of every loaded scene, taken after the additive load so the new scene
                // is included.
                for (int i = 0; i < SceneManager.sceneCount; ++i)
                {
                    scenes[i] = SceneManager.GetSceneAt(i);
                }

                // Falls back to the first loaded scene when no unregistered scene of that name
                // exists.
                Scene scMerge = scenes[0];

                for (int i = 0; i < scenes.Length; ++i)

                {
                    Scene sc = scenes[i];

                    if (sc.name.Equals(scName))
                    {
                        // Only scenes not already registered are picked, so loading the same scene
                        // twice takes the new copy; if several match, the last one becomes scMerge
                        // and all are added. SceneMgr.Scenes is created on first use.
                        if (SceneMgr.Scenes == null || SceneMgr.Scenes.Contains(sc) == false)
                        {
                            scMerge = sc;

                            if (SceneMgr.Scenes == null)
                            {
                                SceneMgr.Scenes = new System.Collections.Generic.List<Scene>();
                            }
                            SceneMgr.Scenes.Add(sc);
                        }
                    }
                }

                m_go = scMerge;

            }
            else
            {
                // A bundle with no scene paths is logged, unloaded and finished with m_go left
                // default, so GetLoaderData reports "m_go is null".
                MyDebug.Log("Your Scene asset format error", LogType.ERROR);
                //卸载AB包
                goLoaderData.ab.Unload(false);
                AssetBundleMgr.GetInstance().UnLoadAssetBundle(resLoaderData.filePath, true);
                if (null != TLoaderFinished)
                {
                    TLoaderFinished();
                }
                yield break;
            }

            // Unload(false) frees the bundle data while keeping what was loaded from it;
            // AssetBundleMgr.UnLoadAssetBundle is then called for the same path.
            if (null != goLoaderData?.ab)
            {
                //卸载AB包
                goLoaderData?.ab.Unload(false);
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
            // Progress comes only from the scene load, so it stays 0 until LoadSceneAsync has
            // started.
            if (m_ao != null)
                return m_ao.progress;

            return 0.0f;
        }
        #endregion

    }
}
