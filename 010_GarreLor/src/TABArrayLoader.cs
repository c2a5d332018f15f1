/*
 * A TABLoader variant that keeps every asset of type T from a bundle as an array rather than only
 * the first. It overrides the coroutine and GetLoaderData, storing allAssets in m_t and passing
 * it, together with the bundle, to TABLoaderData<T>.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GarreLor
{
    /// <summary>
    /// 多种Asset加载器（数组类型）
    /// </summary>
    internal class TABArrayLoader<T> : TABLoader<T> where T : class
    {
        /// <summary>
        /// Unlike TABLoader, this does not call base.GetLoaderData, and a missing result only logs
        /// a warning without setting errorMsg.
        /// </summary>
        protected override void GetLoaderData()
        {
            TABLoaderData<T> abLoaderData = resLoaderData as TABLoaderData<T>;
            if (abLoaderData != null)
            {
                // m_t holds the whole Object[] from allAssets here, not a single T.
                abLoaderData.t = m_t;
                abLoaderData.ab = m_Ab;
                if(m_t != null)
                {
                    abLoaderData.errorMsg = "";
                }
                else
                {
                    MyDebug.Log("m_t is null", LogType.WARRNING);
                }
            }
        }
        protected override void AbLoaderFinish()
        {
            CoroutineMgr.StartCoroutine(AsycLoadeAsset(ResLoaderFinish));
        }
        protected IEnumerator AsycLoadeAsset(System.Action TLoaderFinished)
        {
            TABLoaderData<T> goLoaderData = resLoaderData as TABLoaderData<T>;
            if (null == goLoaderData || null == goLoaderData.ab)
            {
                if (null != TLoaderFinished)
                {
                    TLoaderFinished();
                }
                yield break;
            }

            // no longer support SceneAb
            if (goLoaderData.ab.isStreamedSceneAssetBundle)
            {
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

            m_abr = goLoaderData.ab.LoadAllAssetsAsync<T>();
            yield return m_abr;
            // An empty result means no asset in the bundle is of type T; m_t is then left
            // unchanged and only an error is logged.
            if (m_abr.allAssets.Length > 0)
                m_t = m_abr.allAssets;
            else
            {
                MyDebug.Log("load res T type error: " + resLoaderData.filePath
                    + "   is not type :" + typeof(T).ToString(), LogType.ERROR);
            }
            //卸载AB包
            goLoaderData.ab.Unload(false);
            AssetBundleMgr.GetInstance().UnLoadAssetBundle(resLoaderData.filePath, true);
            if (null != TLoaderFinished)
            {
                TLoaderFinished();
            }
        }
    }
}
