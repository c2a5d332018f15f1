/*
 * Inserts an audio file from disk as an audio item on a page of the open file. Insert records the
 * target file and page under a GUID res spot and asks ResFactory to cache the path. The cache
 * callback builds one ItemDataAudio for each cached entry whose file exists. It then queues
 * creation, placement and registration of each item through Loom.QueueOnMainThread, and
 * OnInsertAudioEnd fires after each item is added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.MediaComponent;
using UnityEngine;
using UnityEngine.Events;
using GarreLor;

namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    internal sealed class InsertItemAudio : IInsertItem
    {
        /// <summary>
        /// Raised with the created audio line once it has been added to the page, positioned and
        /// reported to ArtificialOperationItem.
        /// </summary>
        public UnityAction<ItemAudio> OnInsertAudioEnd;

        /// <summary>
        /// Accepts every path; empty or missing paths are filtered inside Insert instead.
        /// </summary>
        public bool IsValid(string resPath)
        {
            return true;
        }

        public void Insert(string resPath, Action<int, PriviZo.DataProvider.BaseData.BaseInstance> callback = null)
        {
            // Empty paths and paths not found on disk are ignored silently.
            if (string.IsNullOrEmpty(resPath) || !File.Exists(resPath))
            {
                return;
            }

            // With no open file there is no page to insert into, so nothing happens.
            if (FileManager.Instance.CurrentFile != null)
            {
                // The res spot pins the file and the page that is current now, so the item lands
                // on that page even if the current page changes before the cache callback reads
                // the spot back.
                var resspotGuid = Guid.NewGuid().ToString();
                ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string>() { resPath }, FileManager.Instance.CurrentFile,
                    FileManager.Instance.CurrentFile.CurrentPage);
                ResFactory.Instance.SaveLocalResourceToCache(resPath, ( Dictionary<string, string> dicRes, string errMsg) =>
                {
                    var resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                    // The spot is cleared before the null checks, so it is removed even when the
                    // cache step returns nothing.
                    ResFactorySync.Instance.ClearResSpot(resspotGuid);
                    if (resSpot != null && dicRes != null)
                    {
                        // Keys become ResFile and values the cached absolute path; every key whose
                        // cached file exists yields its own audio item.
                        foreach (var res in dicRes.Keys)
                        {
                            if (!string.IsNullOrEmpty(dicRes[res]) && File.Exists(dicRes[res]))
                            {
                                // Defaults are auto start, full volume, no loop and an identity
                                // transform at the origin; the title comes from the source file
                                // name, not from the cache path.
                                var itemDataAudio = new ItemDataAudio
                                {
                                    isCrossPPTPlay = false,
                                    isHideWhenPlay = false,
                                    isLoop = false,
                                    startType = AudioStartType.auto,
                                    volume = 1,
                                    controlTimer = 0,
                                    LocalPosition = Vector3.zero,
                                    LocalRotation = Vector3.zero,
                                    LocalScale = Vector3.one,
                                    fileTitle = Path.GetFileName(resPath),
                                    AbsolutePath = dicRes[res],
                                    ResFile = res
                                };

                                ND3DPPTCommon.Loom.QueueOnMainThread(() =>
                                {
                                    var item = MediaModule.Instance.CreateAudio(itemDataAudio, null, null, "default_audio");
                                    var itemLine = MediaModule.Instance.GetAudio(item);
                                    itemLine.Data = itemDataAudio;
                                    FileManager.Instance.AddItem(resSpot.File, resSpot.Page, itemLine);
                                    ItemHelper.AdaptionPosition(itemLine, resSpot.Page.ListItems);
                                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(resSpot.File, resSpot.Page,
                                        itemLine);
                                    OnInsertAudioEnd?.Invoke(itemLine);
                                });
                            }
                        }
                    }
                });
            }
        }
    }
}
