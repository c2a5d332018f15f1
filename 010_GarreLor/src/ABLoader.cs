/*
 * Loads an asset bundle from a file path in a coroutine and hands it to the caller's delegate
 * inside ABLoaderData. Loads are shared through the AssetBundleMgr singleton, keyed by path.
 * LoadResource records the path and delegate. AsycLoadAB then either starts a new
 * LoadFromFileAsync or waits on the request another loader has already registered for that path.
 * Completion runs AbLoaderFinish, then ResLoaderFinish, then ExecuteDelegate. The typed subclasses
 * at the end change only the reported resource type.
 */
using System;
using System.Collections;

using UnityEngine;

namespace GarreLor
{
    internal class ABLoaderData : ResLoaderData
    {
        public AssetBundle ab;

        public override object Get()
        {
            return ab;
        }
    }

    internal class ABLoader : ResLoader
    {
        protected AssetBundle m_Ab = null;
        protected ABLoader()
        {
            resLoaderData = new ABLoaderData();
        }

        public override LoaderResType GetResType()
        {
            return LoaderResType.None;
        }

        protected override void GetLoaderData()
        {
            base.GetLoaderData();
            ABLoaderData abLoaderData = resLoaderData as ABLoaderData;
            // When no bundle was loaded, errorMsg is left as it was.
            if (abLoaderData != null && m_Ab != null)
            {
                abLoaderData.ab = m_Ab;
                abLoaderData.errorMsg = "";
            }
        }

        public override void LoadResource(string path, DelegateLoadFinished dgLoadFinished)
        {
            SetDelegate(path, dgLoadFinished);
            CoroutineMgr.StartCoroutine(AsycLoadAB(path, AbLoaderFinish));
        }

        protected override void ResLoaderFinish()
        {
            ExecuteDelegate();
        }

        protected virtual void AbLoaderFinish()
        {
            ResLoaderFinish();
        }

        /// <summary>
        /// Hook called with each newly started request before it is awaited; empty here.
        /// </summary>
        protected virtual void AddBundleAssetsCach(string path, AssetBundleCreateRequest abcr)
        {
        }

        IEnumerator AsycLoadAB(string path, System.Action abLoaderFinish)
        {
            // On Android and iOS no existence check is made; elsewhere a missing file ends the
            // load at once with no bundle.
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer && !System.IO.File.Exists(path))
            {
                Debug.LogError(path + "== not exist");
                if (abLoaderFinish != null)
                {
                    abLoaderFinish();
                }

                yield break;
            }
            // A path without the .assetbundle suffix still finishes, so the delegate fires, but
            // ABLoaderData.ab stays null.
            if (!path.EndsWith(".assetbundle"))
            {
                if (abLoaderFinish != null)
                {
                    abLoaderFinish();
                }

                yield break;
            }
            AssetBundleMgr.AssetBundleCach abc = AssetBundleMgr.GetInstance().GetAbCreateRequest(path);
            // No usable request is cached for the path. The new request is registered before
            // yielding, so loaders that start meanwhile find it and wait instead of starting their
            // own load.
            if (abc == null || abc.abcr == null)
            {
                AssetBundleMgr.GetInstance().UnLoadAssetBundle(path, true);
                AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(path);
                AssetBundleMgr.GetInstance().AddAssetBundleCreateRequest(path, abcr);
                AddBundleAssetsCach(path, abcr);
                yield return abcr;
                m_Ab = abcr.assetBundle;
                AssetBundleMgr.GetInstance().AddAssetBundle(path, m_Ab);
                abcr = null;
            }
            else
            {
                // Another loader is already loading this path. GetAbCreateRequest has added a
                // reference for this one, and the nested ABIEnumerator coroutine keeps it
                // suspended until that request is done.
                yield return CoroutineMgr.StartCoroutine(new AssetBundleMgr.ABIEnumerator(abc.abcr));
                m_Ab = abc.ab;
            }

            // GetLoaderData fills ABLoaderData here, and ExecuteDelegate fills it again before
            // calling the delegate.
            if (abLoaderFinish != null)
            {
                GetLoaderData();
                abLoaderFinish();
            }
        }
    }

    internal class AnimationABLoader : TABLoader<AnimationClip>
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.Animation;
        }
    }

    internal class AnimationArrayABLoader : TABArrayLoader<AnimationClip>
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.AnimationArray;
        }
    }
}
