/*
 * Keeps a page snapshot from capturing the other pages of the current file by reacting to
 * SnapshotManager events. When a snapshot starts, every other page's hierarchy has its layers
 * recorded in dicPageLayerCache and is moved to NoSnapshotLayer, and the target page is activated
 * if it is not the current one. When the camera is ready, word cloud items on a non-current target
 * page are re-laid out for the snapshot camera. When the snapshot completes, page activity and the
 * recorded layers are restored and the word cloud camera is set back to the main camera. Init
 * subscribes to these events and Release unsubscribes them.
 */
using System;
using System.Collections.Generic;
using GalroRo;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using UnityEngine;

namespace SylaTec
{
    public class SnapshotFileBizUtility
    {
        private static SnapshotFileBizUtility instance = null;
        private static object locker = new object();
        public static SnapshotFileBizUtility Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new SnapshotFileBizUtility();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Holds the original layer of each object moved to NoSnapshotLayer. It is filled at
        /// snapshot start and reverted and cleared at completion. Entries are assigned by key, so
        /// if an object is recorded twice the later value wins.
        /// </summary>
        private Dictionary<GameObject, int> dicPageLayerCache = new Dictionary<GameObject, int>();
        private SnapshotFileBizUtility()
        {
        }

        public void Init()
        {
            SnapshotManager.Instance.OnSnapshotStart += OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted += OnSnapshotCompeleted;
            SnapshotManager.Instance.OnCameraReady += OnSnapshotCameraReady;
        }

        public void Release()
        {
            dicPageLayerCache.Clear();

            SnapshotManager.Instance.OnSnapshotStart -= OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted -= OnSnapshotCompeleted;
            SnapshotManager.Instance.OnCameraReady -= OnSnapshotCameraReady;
        }

        /// <summary>
        /// When the target does not resolve to a page, this returns without changing anything,
        /// which leaves the cache empty for the matching completion.
        /// </summary>
        private void OnSnapshotStart(object sender, SnapshotEventArgs e)
        {
            PageInstance page = FileManager.Instance.GetPage(e.Target as GameObject);
            if (page != null)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
                    {
                        PageInstance tmpPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                        if (tmpPage != page)
                        {
                            if (tmpPage.Root != null)
                            {
                                // The layers are recorded before the hierarchy is overwritten. If
                                // the order were reversed, the cache would hold NoSnapshotLayer
                                // and reverting would change nothing.
                                Dictionary<GameObject, int> dicObjWithLayer = GetGameObjectLayer(tmpPage.Root);
                                if (dicObjWithLayer != null)
                                {
                                    foreach (GameObject gameObj in dicObjWithLayer.Keys)
                                    {
                                        dicPageLayerCache[gameObj] = dicObjWithLayer[gameObj];
                                    }
                                }
                                SetGameObjectLayer(tmpPage.Root, LayerId.NoSnapshotLayer, true);
                            }
                        }
                    }
                    // A page that is not current may be inactive and would not render.
                    // OnSnapshotCompeleted deactivates it again.
                    if (FileManager.Instance.CurrentFile.CurrentPage != page)
                    {
                        page.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Only for a target page that is not current, the word cloud utility is pointed at the
        /// snapshot camera and each ItemWordCloud refreshes its transform against it.
        /// </summary>
        private void OnSnapshotCameraReady(object sender, SnapshotEventArgs e)
        {
            PageInstance page = FileManager.Instance.GetPage(e.Target as GameObject);
            if (page != null)
            {
                if (FileManager.Instance.CurrentFile.CurrentPage != page)
                {
                    PriviZo.WordCloud.WordCloudUtility.SetCamera(e.Camera);
                    for (int i = 0; i < page.ListItems.Count; i++)
                    {
                        if (page.ListItems[i] is PriviZo.WordCloud.ItemWordCloud)
                        {
                            (page.ListItems[i] as PriviZo.WordCloud.ItemWordCloud).RefreshTransfrom();
                        }
                    }
                }
            }
        }

        private void OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            PageInstance page = FileManager.Instance.GetPage(e.Target as GameObject);

            if (page != null)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    if (FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        // The current page is reactivated first. Then the captured page is
                        // deactivated if it is a different page, which undoes the activation done
                        // at snapshot start.
                        FileManager.Instance.CurrentFile.CurrentPage.SetActive(true);
                    }
                    if (FileManager.Instance.CurrentFile.CurrentPage != page)
                    {
                        page.SetActive(false);
                    }
                }
            }

            // This runs even when the target was not a page. In that case the start handler
            // recorded nothing, so the cache is empty.
            RevertGameObjectLayer(dicPageLayerCache);
            dicPageLayerCache.Clear();
            PriviZo.WordCloud.WordCloudUtility.SetCamera(CameraManager.MainCamera);
        }

        /// <summary>
        /// Returns a map from the root and each descendant found by GetChildren to its layer. A
        /// null root gives an empty map, never null. If an exception occurs, it is logged and the
        /// entries gathered so far are returned.
        /// </summary>
        private Dictionary<GameObject, int> GetGameObjectLayer(GameObject gameObject)
        {
            Dictionary<GameObject, int> dicGameObjectLayer = new Dictionary<GameObject, int>();
            try
            {
                if (gameObject != null)
                {
                    int layerId = gameObject.layer;
                    dicGameObjectLayer.Add(gameObject, layerId);
                    List<GameObject> lstGameObject = GetChildren(gameObject.transform);
                    if (lstGameObject != null && lstGameObject.Count > 0)
                    {
                        for (int i = 0; i < lstGameObject.Count; i++)
                        {
                            dicGameObjectLayer[lstGameObject[i]] = lstGameObject[i].layer;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
            return dicGameObjectLayer;
        }

        private List<GameObject> GetChildren(Transform tran)
        {
            List<GameObject> gameObjects = null;
            if (tran != null)
            {
                gameObjects = new List<GameObject>();
                // GetComponentsInChildren also returns the root's own Transform, which the filter
                // below removes. Without includeInactive, inactive descendants are left out, so
                // they are neither recorded nor moved.
                Transform[] trans = tran.GetComponentsInChildren<Transform>();
                Array.ForEach(trans, (x) =>
                {
                    if (x != tran)
                    {
                        gameObjects.Add(x.gameObject);
                    }
                });
            }
            return gameObjects;
        }


        /// <summary>
        /// Sets the layer on the root, and when containChildren is true also on each descendant
        /// returned by GetChildren. Exceptions are logged and stop the loop partway.
        /// </summary>
        private void SetGameObjectLayer(GameObject gameObject, int layerId, bool containChildren = true)
        {
            try
            {
                if (gameObject != null)
                {
                    gameObject.layer = layerId;
                    if (containChildren)
                    {
                        List<GameObject> lstChildren = GetChildren(gameObject.transform);
                        if (lstChildren != null && lstChildren.Count > 0)
                        {
                            for (int i = 0; i < lstChildren.Count; i++)
                            {
                                lstChildren[i].layer = layerId;
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
        }

        /// <summary>
        /// Writes each recorded layer back onto its object. A null or empty map does nothing.
        /// </summary>
        private void RevertGameObjectLayer(Dictionary<GameObject, int> dicGameObjectLayer)
        {
            if (dicGameObjectLayer != null && dicGameObjectLayer.Count > 0)
            {
                foreach (GameObject gameObj in dicGameObjectLayer.Keys)
                {
                    gameObj.layer = dicGameObjectLayer[gameObj];
                }
            }
        }
    }
}
