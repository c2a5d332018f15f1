/*
 * Inserts local resource files as 3D items into a page, either the open file's current page or a
 * given file and page. Each request registers a res spot under a new GUID that holds the target
 * file and page, then starts asynchronous caching. The cache callback reads that spot back, clears
 * it, and uses its File and Page instead of the current file. Each cached result that exists on
 * disk has extend files copied to a temp directory, then becomes an ItemModel that is added
 * through FileManager and reported to ArtificialOperationItem. InsertByQueue runs requests one at
 * a time through a list, starting the next only when the previous callback ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using Autofac;
using Autofac.Builder;
using PriviZo.Model;
using GalroRo;
using ND3DPPTCommon;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using PriviZo.PPTFile;
using UnityEngine;
using GarreLor;
using PriviZo.ActionComponent;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using System.Runtime.InteropServices;
using PriviZo.PPTSceneModule;
using AIAssistantComponent;

namespace EltaTix
{
    [Autofac.RegisterAttribute(Singleton = true)]
    public sealed class InsertItemModel : IInsertItem
    {
        /// <summary>
        /// Accepts every path, including null or empty; the checks that matter are in Insert.
        /// </summary>
        public bool IsValid(string resPath)
        {
            return true;
        }

        /// <summary>
        /// Does nothing unless the path is non-empty, exists on disk and a file is open. The item
        /// is created later in the cache callback, not before this method returns.
        /// </summary>
        public void Insert(string resPath, Action<int, BaseInstance> callback = null)
        {
            if (!string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    // The GUID keys the res spot so the asynchronous callback can find its target
                    // file and page. ClearResSpot right after the lookup means each spot is read
                    // once.
                    string resspotGuid = Guid.NewGuid().ToString();
                    ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string> { resPath }, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                    ResFactory.Instance.SaveLocalResourceToCache(resPath, (dicRes, errMsg) =>
                    {
                        ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                        ResFactorySync.Instance.ClearResSpot(resspotGuid);
                        // A spot that can no longer be found gives null, and nothing is added for
                        // this request.
                        if (resSpot != null)
                        {
                            // Each key becomes the item's ResFile and its value is the cached file
                            // path, so one request can produce several items, one per entry whose
                            // path exists.
                            foreach (string res in dicRes.Keys)
                            {
                                if (!string.IsNullOrEmpty(dicRes[res]) && File.Exists(dicRes[res]))
                                {
                                    string path = dicRes[res];

                                    // 如果是扩展文件，先拷贝到临时目录，以确保用户可以长时间的看扩展文件
                                    
                                    if (ItemModel.CheckIsExtendFile(dicRes[res]))
                                    {
                                        // The temp directory is created only when the setting is
                                        // non-empty. With an empty setting, Path.Combine returns
                                        // just the file name, e.g. "a.fbx", which is a path
                                        // relative to the working directory.
                                        if (!string.IsNullOrEmpty(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory) && !Directory.Exists(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory))
                                        {
                                            Directory.CreateDirectory(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory);
                                        }
                                        // The copy keeps the source file name, so two sources
                                        // named "a.fbx" share one temp copy; an existing copy is
                                        // reused and never overwritten.
                                        path = Path.Combine(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory, Path.GetFileName(dicRes[res]));
                                        try
                                        {
                                            if (!File.Exists(path))
                                            {
                                                File.Copy(dicRes[res], path);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // If the copy fails, the item falls back to the cached
                                            // path.
                                            path = dicRes[res];
                                        }
                                    }

                                    ItemDataModel itemDataModel = new ItemDataModel()
                                    {
                                        AbsolutePath = path,
                                        ResFile = res,
                                        modelProgres = ItemDataModel.ModelProgres.YES,
                                    };
                                    ItemModel item = new ItemModel(itemDataModel);
                                    item.Data = itemDataModel;
                                    // The item is added to the spot's page and reported first. It
                                    // is then placed at the local position ItemPositionManager
                                    // hands out for that page, synced, and checked for visibility
                                    // by its world position.
                                    FileManager.Instance.AddItem(resSpot.File, resSpot.Page, item);
                                    Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(resSpot.File, resSpot.Page, item);
                                    item.Root.transform.localPosition = Autofac.DependencyInjection.Container.Resolve<ItemPositionManager>().AddThreeDItemPosition(resSpot.Page);
                                    item.SyncData();
                                    Autofac.DependencyInjection.Container.Resolve<ItemPositionManager>().IsInView(item.Root.transform.position);
                                }
                            }
                        }
                    }, 
                    null);
                }
            }
        }



        /// <summary>
        /// Batch form of Insert. An empty array returns at once. Empty entries are skipped when
        /// building the BasicModel list, but they still count toward the spot and nTotalNum. For
        /// example, three paths with one empty give two BasicModels and nTotalNum 3.
        /// </summary>
        public void InsertFiles(string[] filePaths, Action<int, BaseInstance> callback = null)
        {
            if(filePaths.Length <= 0)
            {
                return;
            }
            if (FileManager.Instance.CurrentFile != null)
            {
                List<string> resPaths = new List<string>(filePaths);
                string resspotGuid = Guid.NewGuid().ToString();
                ResFactorySync.Instance.AddResSpot(resspotGuid, resPaths, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);

                List<BasicModel> listBasic = new List<BasicModel>();
                for (int i = 0; i < resPaths.Count; i++)
                {
                    if (!string.IsNullOrEmpty(resPaths[i]))
                    {
                        BasicModel tempBasic = new BasicModel(resPaths[i], LODValue.LOD0, ResStyle.NONE, FileCategory.NONE, false);
                        listBasic.Add(tempBasic);
                    }
                }
                                
                // The callback receives one LocalResInfo per cached resource. A null list adds
                // nothing, but the spot is still cleared.
                ResFactory.Instance.SaveLocalResAndInfoToCache(listBasic, (listLocalResInfo, errMsg) =>
                {
                    ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                    ResFactorySync.Instance.ClearResSpot(resspotGuid);
                    if (resSpot != null && listLocalResInfo!=null)
                    {
                        // Items are collected so the whole batch is selected together and reported
                        // with a single OnAddItems call, unlike the single Insert, which reports
                        // each item with OnAddItem.
                        List<BaseInstance> listReturnItem = new List<BaseInstance>();
                        for (int i = 0; i < listLocalResInfo.Count; i++)
                        {
                            LocalResInfo data = listLocalResInfo[i];
                            if (!string.IsNullOrEmpty(data.m_filePath) && File.Exists(data.m_filePath))
                            {
                                string path = data.m_filePath;

                                // 如果是扩展文件，先拷贝到临时目录，以确保用户可以长时间的看扩展文件

                                if (ItemModel.CheckIsExtendFile(data.m_filePath))
                                {
                                    if (!string.IsNullOrEmpty(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory) && !Directory.Exists(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory))
                                    {
                                        Directory.CreateDirectory(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory);
                                    }
                                    path = Path.Combine(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory, Path.GetFileName(data.m_filePath));
                                    try
                                    {
                                        if (!File.Exists(path))
                                        {
                                            File.Copy(data.m_filePath, path);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        path = data.m_filePath;
                                    }
                                }

                                ItemDataModel itemDataModel = new ItemDataModel()
                                {
                                    AbsolutePath = path,
                                    ResFile = data.m_ResourceId,
                                    nTotalNum = filePaths.Length,
                                    modelProgres = ItemDataModel.ModelProgres.YES,
                                };
                                ItemModel item = new ItemModel(itemDataModel);
                                item.Data = itemDataModel;
                               
                                FileManager.Instance.AddItem(resSpot.File, resSpot.Page, item);
                                item.Root.transform.localPosition = Autofac.DependencyInjection.Container.Resolve<ItemPositionManager>().AddThreeDItemPosition(resSpot.Page);
                                item.SyncData();

                                listReturnItem.Add(item);
                                
                                Autofac.DependencyInjection.Container.Resolve<ItemPositionManager>().IsInView(item.Root.transform.position);
                            }
                        }
                        // 选中
                        Autofac.DependencyInjection.Container.Resolve<ItemSelection>().Select(listReturnItem);
                        Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItems(resSpot.File, resSpot.Page, listReturnItem);
                    }
                },
                null);
            }
        }



        /// <summary>
        /// Appends a request and starts it only when the queue was empty before, so Count is now 1.
        /// Otherwise the running private Insert starts the next entry when its callback finishes.
        /// For example, three quick calls start the first at once while the second and third wait.
        /// Invalid paths and a null file are dropped without queuing.
        /// </summary>
        public void InsertByQueue(string resPath, ItemDataModel itemDataModel, FileInstance file, PageInstance page)
        {
            if (!string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                if (file != null)
                {
                    queue.Add(new QueueInfo
                    {
                        resPath = resPath,  itemDataModel = itemDataModel, file = file, page = page
                    });
                    
                    // 排队情况
                    if (queue.Count == 1)
                    {
                        Insert(queue[0].resPath, queue[0].itemDataModel, queue[0].file, queue[0].page);
                    }
                }
            }
        }

        /// <summary>
        /// The head entry is the request in flight. It stays in the list until its callback ends,
        /// which is why Count == 1 after adding means nothing else is running.
        /// </summary>
        private List<QueueInfo> queue = new List<QueueInfo>();
        private struct QueueInfo
        {
            public string resPath;
            public ItemDataModel itemDataModel;
            public FileInstance file;
            public PageInstance page;
        }

        /// <summary>
        /// Unlike the public Insert, this writes AbsolutePath and ResFile into the caller's
        /// ItemDataModel instead of building a new one. It does not set a position or call
        /// SyncData, and it relies on InsertByQueue having checked the path and file.
        /// </summary>
        private void Insert(string resPath, ItemDataModel itemDataModel, FileInstance file, PageInstance page)
        {
            string resspotGuid = Guid.NewGuid().ToString();
            ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string> { resPath }, file, page);
            ResFactory.Instance.SaveLocalResourceToCache(resPath, (dicRes, errMsg) =>
            {
                ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                ResFactorySync.Instance.ClearResSpot(resspotGuid);
                if (resSpot != null)
                {
                    foreach (string res in dicRes.Keys)
                    {
                        if (!string.IsNullOrEmpty(dicRes[res]) && File.Exists(dicRes[res]))
                        {
                            string path = dicRes[res];

                            // 如果是扩展文件，先拷贝到临时目录，以确保用户可以长时间的看扩展文件
                            if (ItemModel.CheckIsExtendFile(dicRes[res]))
                            {
                                if (!string.IsNullOrEmpty(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory) && !Directory.Exists(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory))
                                {
                                    Directory.CreateDirectory(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory);
                                }
                                path = Path.Combine(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory, Path.GetFileName(dicRes[res]));
                                try
                                {
                                    if (!File.Exists(path))
                                    {
                                        File.Copy(dicRes[res], path);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    path = dicRes[res];
                                }
                            }

                            itemDataModel.AbsolutePath = path;
                            itemDataModel.ResFile = res;
                            ItemModel item = new ItemModel(itemDataModel);
                            item.Data = itemDataModel;
                            
                            FileManager.Instance.AddItem(resSpot.File, resSpot.Page, item);
                            
                            Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(resSpot.File, resSpot.Page, item);
                        }
                    }
                }

                // 排队情况
                if (queue.Count > 0)
                {
                    // The finished head is removed even when the spot was missing or nothing was
                    // added, so a failed request does not stall the queue.
                    queue.RemoveAt(0);
                }
                if (queue.Count > 0)
                {
                    // Each callback starts the next request, so queued entries run strictly in
                    // order, one cache call at a time.
                    Insert(queue[0].resPath, queue[0].itemDataModel, queue[0].file, queue[0].page);
                }

            }, null);
        }
    }
}
