/*
 * Generic AssetBundle loader that, once the bundle has loaded, asynchronously loads all assets of
 * type T and keeps the first. LoadResource stores the callback and defers to ABLoader. The
 * AbLoaderFinish override runs the coroutine, which rejects missing or streamed-scene bundles,
 * unloads the bundle after loading and then calls ResLoaderFinish to execute the stored delegate.
 * GetLoaderData fills TABLoaderData<T>, and progress follows the asset request; subclasses fix T
 * and the reported type.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GarreLor
{
    /// <summary>
    /// 多种Asset加载器
    /// </summary>
    internal class TABLoader<T> : ABLoader where T : class
    {
        
        /// <summary>
        /// Loaded result; it is typed as object so a subclass can store an array here.
        /// </summary>
        protected object m_t;

        protected AssetBundleRequest m_abr; 

        #region 构造函数

        /// <summary>
        /// Protected, so only subclasses create these loaders; each one starts with a
        /// TABLoaderData&lt;T&gt; as its result holder.
        /// </summary>
        protected TABLoader()
        {
            resLoaderData = new TABLoaderData<T>();
        }

        #endregion

        #region Public

        /// <summary>
        /// Reports None; subclasses override it to name their resource type.
        /// </summary>
        public override LoaderResType GetResType()
        {
            return LoaderResType.None;
        }

        /// <summary>
        /// 通用LoaderData获取方法 不同类型的Loader需要override该方法
        /// </summary>
        protected override void GetLoaderData()
        {
            base.GetLoaderData();
            TABLoaderData<T> abLoaderData = resLoaderData as TABLoaderData<T>;
            if (abLoaderData != null)
            {
                // If the stored asset is not a T the cast yields null, and errorMsg is set below.
                abLoaderData.t = m_t as T;
                if (m_t != null)
                {
                    abLoaderData.errorMsg = "";
                }
                else
                {
                    abLoaderData.errorMsg = "m_t is null";
                }
            }
        }

        public override void LoadResource(string path, DelegateLoadFinished dgLoadFinished)
        {
            // The delegate is stored before base.LoadResource so it is in place when loading
            // finishes.
            SetDelegate(path, dgLoadFinished);
            base.LoadResource(path,dgLoadFinished);
        }

        protected override void AbLoaderFinish()
        {
            CoroutineMgr.StartCoroutine(AsycLoadeAsset(ResLoaderFinish));
        }

        #endregion

        #region Private

        /// <summary>
        /// AB包 的资源加载协程
        /// </summary>
        protected IEnumerator AsycLoadeAsset(System.Action TLoaderFinished)
        {
            TABLoaderData<T> goLoaderData = resLoaderData as TABLoaderData<T>;
            // A missing data holder or bundle is logged and finished immediately, with m_t not
            // set.
            if (null == goLoaderData || null == goLoaderData.ab)
            {
                MyDebug.Log("asset plateform format error：" + resLoaderData.filePath, LogType.ERROR);
                if (null != TLoaderFinished)
                {
                    TLoaderFinished();
                }
                yield break;
            }

            // no longer support SceneAb
            if (goLoaderData.ab.isStreamedSceneAssetBundle)
            {
                MyDebug.Log("asset format error：" + resLoaderData.filePath, LogType.ERROR);
                //卸载AB包
                goLoaderData.ab.Unload(false);
                AssetBundleMgr.GetInstance().UnLoadAssetBundle(resLoaderData.filePath, true);
                if (null != TLoaderFinished)
                {
                    TLoaderFinished();
                }
                yield break;
            }

            m_abr = goLoaderData.ab.LoadAllAssetsAsync<T>();
            yield return m_abr;
            // Only the first asset of type T is kept; any others in the same bundle are ignored.
            if (m_abr.allAssets.Length > 0)
                m_t = m_abr.allAssets[0] as T;
            else
            {
                MyDebug.Log("load res T type error: " + resLoaderData.filePath
                    + "   is not type :" + typeof(T).ToString(), LogType.ERROR);
            }
            //卸载AB包
            goLoaderData.ab.Unload(false);
            // The bundle was unloaded with false, which keeps already loaded assets alive;
            // AssetBundleMgr.UnLoadAssetBundle is then called for the same path.
            AssetBundleMgr.GetInstance().UnLoadAssetBundle(resLoaderData.filePath, true);
            if (null != TLoaderFinished)
            {
                TLoaderFinished();
            }
        }

        protected override void ResLoaderFinish()
        {
            // Finishing means running the delegate stored by SetDelegate.
            ExecuteDelegate();
        }

        #endregion

        #region 异步加载资源进度查询方法

        /// <summary>
        /// 异步加载资源进度查询方法
        /// </summary>
        public override float GetLoaderProgress()
        {
            // Returns 0 until the asset request exists, which is only after the bundle has loaded.
            if (m_abr != null)
                return m_abr.progress;
            return 0.0f;
        }
        #endregion
    }
}
