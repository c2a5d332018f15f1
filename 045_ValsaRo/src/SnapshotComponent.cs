/*
 * Hooks into the snapshot system so that a page can be captured on its own. When a snapshot
 * starts, every other page of the current file is moved with its active descendants onto a
 * no-snapshot layer after its layers are recorded in dicPageLayerCache, and the target page is
 * shown if it is not current. When the snapshot camera is ready, word clouds on a non-current page
 * are realigned to that camera; on completion, visibility, layers and the word cloud camera are
 * put back. The cache is filled by a start and emptied by a completion, so each start pairs with
 * one completion.
 */
using System;
using System.Collections.Generic;
using GalroRo;
using SylaTec;
using ValsaRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Snapshot;
using PriviZo.WordCloud;
using UnityEngine;

namespace ValsaRo
{
    class SnapshotComponent : IComponent
    {
        /// <summary>
        /// Original layers keyed by object, shared between OnSnapshotStart and
        /// OnSnapshotCompeleted.
        /// </summary>
        Dictionary<GameObject, int> dicPageLayerCache = new Dictionary<GameObject, int>();

        public string ComponentName
        {
            get { return "截图"; }
        }

        public void Init(string tempDirctory)
        {
            SnapshotHandler.onGetSanpshotSize += OnGetSnapSize;
            // The main camera's culling mask is captured once, at Init.
            SnapshotHandler.mainCameraCullingMaskBuffer = SylaTec.CameraManager.MainCamera.cullingMask;
            SnapshotManager.Instance.OnSnapshotStart += OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted += OnSnapshotCompeleted;
            SnapshotManager.Instance.OnCameraReady += OnSnapshotCameraReady;
            PageTextureManager.Instance.Init();
        }

        

        public void Release()
        {
            SnapshotHandler.onGetSanpshotSize -= OnGetSnapSize;
            SnapshotManager.Instance.OnSnapshotStart -= OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted -= OnSnapshotCompeleted;
            SnapshotManager.Instance.OnCameraReady -= OnSnapshotCameraReady;
            PageTextureManager.Instance.Release();
        }

        /// <summary>
        /// Always reports a landscape size: 1080x1920 becomes 1920x1080, and a square size is left
        /// as it is.
        /// </summary>
        void OnGetSnapSize(out int width, out int height)
        {
            width = Screen.width;
            height = Screen.height;
            if (height > width)
            {
                var temp = height;
                height = width;
                width = temp;
            }
        }

        void OnSnapshotStart(object sender, SnapshotEventArgs e)
        {
            var page = FileManager.Instance.GetPage(e.Target as GameObject);
            if (page != null)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
                    {
                        var otherPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);

                        if (otherPage != page)
                        {
                            if (otherPage.Root != null)
                            {
                                var dic = GetGameObjectLayer(otherPage.Root);
                                if (dic != null)
                                {
                                    foreach (var key in dic.Keys)
                                    {
                                        // Indexer assignment overwrites any earlier entry for the
                                        // same object instead of throwing.
                                        dicPageLayerCache[key] = dic[key];
                                    }
                                }
                                // Layers are recorded before they are changed, so the cache holds
                                // the values to restore.
                                SetGameObjectLayer(otherPage.Root, LayerId.NoSnapshotLayer);
                            }
                        }
                    }
                    if (FileManager.Instance.CurrentFile.CurrentPage != page)
                    {
                        // A non-current target page is activated for the capture and hidden again
                        // on completion.
                        page.SetActive(true);
                    }
                }
            }
        }

        void OnSnapshotCameraReady(object sender, SnapshotEventArgs e)
        {
            var page = FileManager.Instance.GetPage(e.Target as GameObject);

            if (page != null && FileManager.Instance.CurrentFile.CurrentPage != page)
            {
                // Word clouds are refreshed against the snapshot camera only for a non-current
                // page; the main camera is set back on completion.
                WordCloudUtility.SetCamera(e.Camera);
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    if (page.ListItems[i] is ItemWordCloud)
                    {
                        (page.ListItems[i] as ItemWordCloud).RefreshTransfrom();
                    }
                }
            }
        }

        void OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            var page = FileManager.Instance.GetPage(e.Target as GameObject);
            if (page != null)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    //保证当前页能显示
                    if (FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        // The current page is reactivated first, then the target is hidden unless
                        // it is the current page.
                        FileManager.Instance.CurrentFile.CurrentPage.SetActive(true);
                    }
                    if (FileManager.Instance.CurrentFile.CurrentPage != page)
                    {
                        page.SetActive(false);
                    }
                }
            }

            // Layers are restored even when the target page is not found, since this runs outside
            // the page check.
            RevertGameObjectLayer(dicPageLayerCache);
            dicPageLayerCache.Clear();
            //计算缩略图片的payload时，也会出现拼图，这里必须设置回原来的相机
            WordCloudUtility.SetCamera(CameraManager.MainCamera);
            // Unused assets are unloaded after every capture.
            AssetUnloadHelper.UnloadUnusedAssets();
        }

        /// <summary>
        /// Returns the root and its active descendants with their layers; on an exception the
        /// partly filled map is returned after logging.
        /// </summary>
        Dictionary<GameObject, int> GetGameObjectLayer(GameObject gameObject)
        {
            Dictionary<GameObject, int> dic = new Dictionary<GameObject, int>();
            try
            {
                if (gameObject != null)
                {

                    int layer = gameObject.layer;
                    dic.Add(gameObject, layer);
                    var list = GetChildren(gameObject.transform);
                    if (list != null && list.Count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            dic[list[i]] = list[i].layer;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "");
            }

            return dic;
        }

        /// <summary>
        /// Sets the layer on the root and, by default, on its active descendants; exceptions are
        /// logged and swallowed.
        /// </summary>
        void SetGameObjectLayer(GameObject gameObject, int layerId, bool containChildren = true)
        {
            try
            {
                if (gameObject != null)
                {
                    gameObject.layer = layerId;
                    if (containChildren)
                    {
                        var list = GetChildren(gameObject.transform);
                        if (list != null && list.Count > 0)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                list[i].layer = layerId;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "");
            }
        }

        void RevertGameObjectLayer(Dictionary<GameObject, int> dicGameObjectLayer)
        {
            if (dicGameObjectLayer != null && dicGameObjectLayer.Count > 0)
            {
                foreach (var go in dicGameObjectLayer.Keys)
                {
                    go.layer = dicGameObjectLayer[go];
                }
            }
        }

        /// <summary>
        /// GetComponentsInChildren without arguments skips inactive objects, so inactive
        /// descendants keep their layer and are never recorded; the root itself is filtered out,
        /// and a null transform gives null.
        /// </summary>
        List<GameObject> GetChildren(Transform tran)
        {
            List<GameObject> result = null;
            if (tran != null)
            {
                result = new List<GameObject>();
                var listChildren = tran.GetComponentsInChildren<Transform>();
                Array.ForEach(listChildren, (Transform x) =>
                {
                    if (x != tran)
                    {
                        result.Add(x.gameObject);
                    }
                });
            }
            return result;
        }
    }
}
