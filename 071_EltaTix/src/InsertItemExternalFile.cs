/*
 * Inserts any file from disk as an external-file item on a page of the open file, using the same
 * res spot and cache flow as audio insertion but with no end event. The cache callback builds one
 * ItemDataExtendFile for each cached entry whose file exists. It then queues creating the
 * ItemExtendFile, adding it to the recorded page and reporting it to ArtificialOperationItem
 * through Loom.QueueOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.ExtendFileData;
using UnityEngine;
using UnityEngine.Events;
using GarreLor;

namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    internal sealed class InsertItemExternalFile : IInsertItem
    {
        /// <summary>
        /// Accepts every path; Insert does the existence check itself.
        /// </summary>
        public bool IsValid(string resPath)
        {
            return true;
        }

        public void Insert(string resPath, Action<int, BaseInstance> callback = null)
        {
            // Empty paths and paths not found on disk end the call silently.
            if (string.IsNullOrEmpty(resPath) || !File.Exists(resPath))
            {
                return;
            }

            if (FileManager.Instance.CurrentFile != null)
            {
                // The GUID keys a res spot that holds the current file and page; the callback
                // reads the spot back and clears it, so the item goes to the page that was current
                // when Insert was called.
                var resspotGuid = Guid.NewGuid().ToString();
                ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string>() { resPath }, FileManager.Instance.CurrentFile,
                    FileManager.Instance.CurrentFile.CurrentPage);
                ResFactory.Instance.SaveLocalResourceToCache(resPath, ( Dictionary<string, string> dicRes, string errMsg) =>
                {
                    var resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                    ResFactorySync.Instance.ClearResSpot(resspotGuid);
                    if (resSpot != null)
                    {
                        // A null result is only logged; no item is created, and the spot has
                        // already been cleared.
                        if (dicRes == null)
                        {
                            LogHelper.Log("Can't get res id, is 3DP error.");
                        }
                        else
                        {
                            foreach (var res in dicRes.Keys)
                            {
                                // Entries with an empty or missing cached path are skipped without
                                // logging.
                                if (!string.IsNullOrEmpty(dicRes[res]) && File.Exists(dicRes[res]))
                                {
                                    // Each entry gets its own item at the origin with unit scale;
                                    // fileName comes from the original path, while AbsolutePath
                                    // points at the cached copy.
                                    var itemExtendFile = new ItemDataExtendFile
                                    {
                                        AbsolutePath = dicRes[res],
                                        LocalPosition = Vector3.zero,
                                        LocalRotation = Vector3.zero,
                                        LocalScale = Vector3.one,
                                        ResFile = res,
                                        fileName = Path.GetFileName(resPath),
                                    };

                                    ND3DPPTCommon.Loom.QueueOnMainThread(() =>
                                    {
                                        var item = new ItemExtendFile(itemExtendFile);
                                        FileManager.Instance.AddItem(resSpot.File, resSpot.Page, item);
                                        DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(resSpot.File, resSpot.Page,
                                            item);
                                    });
                                }
                            }
                        }
                    }
                });
            }
        }
    }
}
