/*
 * Two helpers for loaded models. AssetBundleLoadAndAutoUnload caches bundles by path for a few
 * frames: Load returns a cached bundle or loads and registers a new one. One shared task counts
 * down each entry's frames, unloads an entry when its count reaches zero, and stops once the cache
 * is empty. BoundsManager fits a BoxCollider to a model by detaching it, resetting its transform,
 * removing child colliders and wrapping all renderer bounds into one box. It then sizes the
 * collider from that box and restores the transform and parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;

namespace PriviZo.Model
{

    class AssetBundleLoadAndAutoUnload
    {
        /// <summary>
        /// Cache entry; waitRemoveFrameCount is the number of end-of-frame ticks left before the
        /// bundle is unloaded.
        /// </summary>
        private class LoadedAssetBundle
        {
            public string path;
            public AssetBundle assetBundle;
            public int waitRemoveFrameCount;
        }

        private static List<LoadedAssetBundle> _loadedAssetBundles = new List<LoadedAssetBundle>();
        /// <summary>
        /// True while CheckUnloadAssetBundle runs, so Load starts a new task only when none is
        /// marked running.
        /// </summary>
        private static bool _taskIsLive = false;

        /// <summary>
        /// On a miss, loads through LoadAssetsByAssetBundle and caches the result with a 5-frame
        /// lifetime; a failed load returns null and caches nothing. A cache hit does not reset the
        /// countdown, so a returned bundle can still be unloaded within its remaining frames.
        /// </summary>
        public static AssetBundle Load(string path)
        {
            AssetBundle assetBundle = null;
            for (int i = 0; i < _loadedAssetBundles.Count; i++)
            {
                if (_loadedAssetBundles[i].path == path)
                {
                    assetBundle = _loadedAssetBundles[i].assetBundle;
                    // An entry whose bundle now compares equal to null is dropped, and the path is
                    // loaded again below.
                    if (assetBundle == null)
                    {
                        _loadedAssetBundles.RemoveAt(i);
                    }
                    break;
                }
            }

            if (assetBundle == null)
            {
                assetBundle = LoadAssetsByAssetBundle.Instance.LoadAB(path);
                if (assetBundle != null)
                {
                    _loadedAssetBundles.Add(new LoadedAssetBundle()
                    {
                        path = path,
                        assetBundle = assetBundle,
                        waitRemoveFrameCount = 5
                    });

                    if (!_taskIsLive)
                    {
                        Task.CreateTask(CheckUnloadAssetBundle());
                    }
                }
            }

            return assetBundle;
        }

        /// <summary>
        /// At each frame end, decrements every entry and unloads those reaching zero; an entry
        /// added with 5 is unloaded at the fifth frame end the task sees. The loop exits when the
        /// list empties and then clears the flag.
        /// </summary>
        private static IEnumerator CheckUnloadAssetBundle()
        {
            _taskIsLive = true;
            while (_loadedAssetBundles.Count > 0)
            {
                yield return new WaitForEndOfFrame();

                // The index advances only when nothing is removed, because RemoveAt shifts the
                // next entry into slot i.
                for (int i = 0; i < _loadedAssetBundles.Count;)
                {
                    LoadedAssetBundle loadedAssetBundle = _loadedAssetBundles[i];
                    if (--loadedAssetBundle.waitRemoveFrameCount <= 0)
                    {
                        // Passes false, so assets already taken from the bundle are kept.
                        LoadAssetsByAssetBundle.Instance.UnLoadAssets(_loadedAssetBundles[i].path, false);
                        _loadedAssetBundles.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }
            }
            _taskIsLive = false;
        }

    }


    class BoundsManager : MonoSingletonBase<BoundsManager>
    {
        /// <summary>
        /// With position zero, no rotation and unit scale, renderer world bounds match the object's
        /// local space, so the box fits the model before its real transform is put back.
        /// </summary>
        public BoxCollider AddBoxCollider2GObjRecursive(GameObject gobj, Transform parent)
        {
            // Detached first so parent transforms do not affect the bounds read below.
            gobj.transform.SetParent(null);     //将子物体作为根节点移除

            Vector3 pos = gobj.transform.position;
            Quaternion qua = gobj.transform.rotation;
            Vector3 locale = gobj.transform.localScale;

            IdentityGObjTRS(gobj);
            RemoveGObjCollidersRecursive(gobj);
            Bounds bb = ReEncapsulateObjBoundsRecursive(gobj, string.Empty);
            BoxCollider bc = AddBoxColliderByBounds(gobj, bb);

            gobj.transform.position = pos;
            gobj.transform.rotation = qua;
            gobj.transform.localScale = locale;
            gobj.transform.SetParent(parent);

            return bc;
        }

        public void IdentityGObjTRS(GameObject gobj)
        {
            if (gobj == null)
            {
                return;
            }
            gobj.transform.position = Vector3.zero;
            gobj.transform.rotation = Quaternion.identity;
            gobj.transform.localScale = Vector3.one;
        }

        private void RemoveGObjCollidersRecursive(GameObject gobj)
        {
            if (gobj == null)
            {
                return;
            }
            var colliders = gobj.GetComponentsInChildren<Collider>();   //获取游戏物体中所有（包括子物体）的collider组件）
            for (int i = 0; i < colliders.Length; i++)
            {
                // The root's own colliders are kept, so a BoxCollider already there is reused
                // below. Destroy takes effect at the end of the frame.
                if (colliders[i].gameObject == gobj)               //自身的collider保留
                {
                    continue;
                }
                Object.Destroy(colliders[i]);
            }
        }

        private Bounds ReEncapsulateObjBoundsRecursive(GameObject gobj, string filterTag)
        {
            // Starts from the average renderer center rather than the origin, so Encapsulate does
            // not stretch the box toward the origin. With no renderers, the result is a zero-size
            // box at the origin.
            Bounds rstBox = new Bounds();
            if (gobj == null)
            {
                return rstBox;
            }
            //计算一个中心点
            Vector3 verticeCenter = Vector3.zero;
            int centerCount = 0;
            var ass = gobj.GetComponentsInChildren<Renderer>();     //获取所有Renderer组件（包括自身，子物体）
            for (int j = 0; j < ass.Length; j++)
            {
                // Renderers whose object has filterTag are skipped; an empty tag skips none.
                if (string.IsNullOrEmpty(filterTag) == false && ass[j].gameObject.CompareTag(filterTag))
                {
                    continue;
                }
                verticeCenter += ass[j].bounds.center;
                centerCount++;
            }

            if (centerCount > 0)
            {
                verticeCenter /= centerCount;
            }
            rstBox = new Bounds(verticeCenter, Vector3.zero);

            for (int k = 0; k < ass.Length; k++)
            {
                if (string.IsNullOrEmpty(filterTag) == false && ass[k].gameObject.CompareTag(filterTag))
                {
                    continue;
                }
                rstBox.Encapsulate(ass[k].bounds);
            }

            return rstBox;
        }

        private BoxCollider AddBoxColliderByBounds(GameObject gobj, Bounds bounds)
        {
            if (gobj == null)
            {
                return new BoxCollider();
            }
            BoxCollider bc = gobj.GetComponent<BoxCollider>();
            if (bc == null)
            {
                bc = gobj.AddComponent<BoxCollider>();
            }
            // The collider center is local, so the world center is offset by the object's
            // position, which is zero when called from AddBoxCollider2GObjRecursive.
            bc.center = bounds.center - gobj.transform.position;
            bc.size = bounds.size;
            return bc;
        }
    }
}
