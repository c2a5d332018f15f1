/*
 * Keeps one cache entry per bundle path, holding the pending AssetBundleCreateRequest, the loaded
 * AssetBundle and a reference count, behind a lazily created singleton. A loader first asks
 * GetAbCreateRequest. On a miss it registers its request with AddAssetBundleCreateRequest and,
 * once the load finishes, stores the bundle with AddAssetBundle. Each cache hit adds a reference,
 * and each UnLoadAssetBundle call removes one. The bundle is unloaded when the count reaches zero.
 * Lookups drop entries that lack the field they need, so a stale entry is discarded rather than
 * returned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarreLor
{
    internal class AssetBundleMgr
    {
        /// <summary>
        /// Keeps running until the request is done or its bundle is non-null, so a second loader can wait on a
        /// load another coroutine started.
        /// </summary>
        public class ABIEnumerator : IEnumerator
        {
            AssetBundleCreateRequest m_ab;
            public ABIEnumerator(AssetBundleCreateRequest ab)
            {
                m_ab = ab;
            }

            public object Current
            {
                get;
            }

            public bool MoveNext()
            {
                // Returning false ends the wait. Current is never assigned, so each step yields
                // null and the waiting coroutine resumes on the next frame.
                if (m_ab.isDone || m_ab.assetBundle != null) return false;
                return true;
            }

            public void Reset()
            {
            }
        }
        public class AssetBundleCach
        {
            public enum LoadingState
            {
                Loading,
                Loaded,
            }
            public string path = string.Empty;
            public AssetBundle ab = null;
            public int m_RefCount;
            public LoadingState loadingState = LoadingState.Loading;
            public AssetBundleCreateRequest abcr = null;
        }
        public AssetBundleMgr() { }
        static AssetBundleMgr s_AbMgr = null;

        /// <summary>
        /// Keyed by the exact path string, so two spellings of one file get separate entries.
        /// </summary>
        Dictionary<string, AssetBundleMgr.AssetBundleCach> m_AbCaches = new Dictionary<string, AssetBundleMgr.AssetBundleCach>();
        public static AssetBundleMgr GetInstance()
        {
            if (null == s_AbMgr)
            {
                s_AbMgr = new AssetBundleMgr();
            }
            return s_AbMgr;
        }

        public AssetBundle GetAssetbundle(string path)
        {
            if (!m_AbCaches.ContainsKey(path))
                return null;
            AssetBundleMgr.AssetBundleCach abc = m_AbCaches[path];
            if (abc == null || abc.ab == null)
            {
                m_AbCaches.Remove(path);
                return null;
            }
            // A successful lookup counts as a new reference, to be matched by an UnLoadAssetBundle
            // call.
            abc.m_RefCount++;
            return abc.ab;
        }


        public void UnLoadAssetBundle(string path, bool unload = false)
        {
            if (!m_AbCaches.ContainsKey(path))
                return;
            AssetBundleMgr.AssetBundleCach abc = m_AbCaches[path];
            if (abc == null || abc.ab == null)
            {
                m_AbCaches.Remove(path);
                return;
            }

            // Example: a first load leaves the count at 1 (0 from AddAssetBundleCreateRequest,
            // then +1 in AddAssetBundle). A second loader hitting the cache raises it to 2. One
            // unload brings it back to 1 and keeps the bundle; the next reaches 0 and unloads it.
            // unload = true unloads at once, whatever the count.
            --abc.m_RefCount;
            if (abc.m_RefCount <= 0 || unload)
            {
                // Unload(false) frees the bundle but leaves objects already loaded from it alive.
                abc.ab.Unload(false);
                m_AbCaches.Remove(path);
            }
        }

        public void RemoveAssetBundle(string path)
        {
            UnLoadAssetBundle(path);
        }

        public void AddAssetBundleCreateRequest(string path, AssetBundleCreateRequest abcr)
        {
            if (abcr == null)
                return;
            AssetBundleCach abc = null;
            if (!m_AbCaches.ContainsKey(path))
            {
                abc = new AssetBundleCach();
                abc.path = path;
                m_AbCaches.Add(path, abc);
            }
            else
            {
                abc = m_AbCaches[path];
                // Replacing an entry's request unloads the bundle it held and restarts its count
                // at 0.
                if (abc.ab != null)
                    abc.ab.Unload(false);
            }

            abc.abcr = abcr;
            abc.m_RefCount = 0;
        }

        public AssetBundleMgr.AssetBundleCach GetAbCreateRequest(string path)
        {
            if (!m_AbCaches.ContainsKey(path))
                return null;
            AssetBundleMgr.AssetBundleCach abc = m_AbCaches[path];
            if (abc == null || abc.abcr == null)
            {
                m_AbCaches.Remove(path);
                return null;
            }

            abc.m_RefCount++;

            return abc;
        }

        public void AddAssetBundle(string path, AssetBundle ab)
        {
            // A failed load removes the entry, so the next request for the path starts a fresh
            // load.
            if (ab == null)
            {
                MyDebug.Log(path + "  create ab is null", LogType.WARRNING);
                UnLoadAssetBundle(path, true);
                return;
            }
            AssetBundleCach abc = null;
            if (!m_AbCaches.ContainsKey(path))
            {
                abc = new AssetBundleCach();
                abc.path = path;
                m_AbCaches.Add(path, abc);
            }
            else
            {
                abc = m_AbCaches[path];
            }

            if (abc == null)
            {
                UnLoadAssetBundle(path, true);
                return;
            }

            abc.ab = ab;
            abc.loadingState = AssetBundleCach.LoadingState.Loaded;
            abc.m_RefCount++;
        }
    }

}
