/*
 * Inserts a local video file as an ItemVideo into the open file's current page, using the same
 * res-spot pattern: a spot is registered under a GUID, the file is cached asynchronously, and the
 * callback reads and clears the spot. Item creation is queued onto the main thread with Loom so
 * Unity objects are built there whatever thread the callback runs on. After the item is added and
 * positioned, its size is adapted once the video has loaded. Listeners are then notified through
 * OnInsertVideoEnd, and the item is put into edit or play mode to match the application state.
 */
using Autofac;
using Autofac.Builder;
using Newtonsoft.Json.Linq;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using GalroRo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using PriviZo.PPTSceneModule;
using GarreLor;
using System.IO;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EltaTix
{
    [Autofac.RegisterAttribute(Singleton = true)]
    sealed class InsertItemVideo : IInsertItem
    {
        /// <summary>
        /// Optional hook. It is invoked on the main thread after the video item is added and
        /// reported, and before its edit or play mode is set.
        /// </summary>
        public UnityEngine.Events.UnityAction<ItemVideo> OnInsertVideoEnd;

        /// <summary>
        /// Accepts every path; Insert does the actual checks.
        /// </summary>
        public bool IsValid(string resPath)
        {
            return true;
        }

        /// <summary>
        /// Like the model insert, this does nothing when no file is open.
        /// </summary>
        public void Insert(string resPath, Action<int, BaseInstance> callback = null)
        {
            if (!string.IsNullOrEmpty(resPath) && File.Exists(resPath) && FileManager.Instance.CurrentFile != null)
            {
                string resspotGuid = Guid.NewGuid().ToString();
                ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string> { resPath }, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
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
                                // New videos start at the origin with zero rotation and unit
                                // scale, set to click-to-play and stopped on the first frame.
                                // AdaptionPosition then moves the item relative to the page's
                                // existing items.
                                ItemDataVideo itemDataVideo = new ItemDataVideo()
                                {
                                    AbsolutePath = dicRes[res],
                                    StartSetting = PLAYING_SETTING.CLICK_TO_PLAY,
                                    MediaMode = MEDIA_MODE.STOP_FIRSTFRAME,
                                    LocalPosition = Vector3.zero,
                                    LocalRotation = Vector3.zero,
                                    LocalScale = Vector3.one,                                   
                                };
                                itemDataVideo.ResFile = res;
                                ND3DPPTCommon.Loom.QueueOnMainThread(()=> 
                                {
                                    ItemVideo itemVideo = new ItemVideo(itemDataVideo);                                    
                                    FileManager.Instance.AddItem(resSpot.File, resSpot.Page, itemVideo);
                                    ItemHelper.AdaptionPosition(itemVideo, resSpot.Page.ListItems);
                                    SceneTrack trackInfo = SceneTrackController.Instance.GetSceneTrackByPage(resSpot.Page);
                                    // The size can only be adapted after loading, because it
                                    // depends on the player's video size. trackInfo is captured at
                                    // insert time, and 0.6f matches the default ratio of
                                    // AdaptPlayerPanelSize.
                                    itemVideo.VideoPlayer.SetAfterLoadCallback((ItemVideo itemVedio) =>
                                    {
                                        ItemHelper.AdaptionSize(itemVedio, itemVedio.VideoPlayer.GetVideoSize(), trackInfo, 0.6f);
                                    });
                                    Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(resSpot.File, resSpot.Page, itemVideo);

                                    if (this.OnInsertVideoEnd != null) 
                                    {
                                        this.OnInsertVideoEnd(itemVideo);
                                    }

                                    // Only the Play state leaves edit mode. None, Edit and any
                                    // other state enter it.
                                    switch (PPTStateManager.Instance.CurState)
                                    {
                                        case SylaTec.FSMStateEnum.Play:
                                            itemVideo.LeaveEditMode();
                                            break;
                                        case SylaTec.FSMStateEnum.None:
                                        case SylaTec.FSMStateEnum.Edit:
                                        default:
                                            itemVideo.EnterEditMode();
                                            break;
                                    }

                                });                                
                            }
                        }
                    }
                }, 
                null);
            }
        }

        /// <summary>
        /// Resizes the player panel's RectTransform to the size GetAdaptionSize computes from its
        /// current sizeDelta, world position and track. The null-conditional chain returns early
        /// when the video player, its MpCtrl or its MediaPlayerView is missing.
        /// </summary>
        void AdaptPlayerPanelSize(ItemVideo item, SceneTrack trackInfo, float maxScreenRatio = 0.6f)
        {
            if (item != null)
            {
                Transform playerPanelTrans = item.VideoPlayer?.MpCtrl?.MediaPlayerView?.PlayerPanel.transform;
                if (playerPanelTrans != null)
                {
                    RectTransform rc = playerPanelTrans as RectTransform;
                    Vector2 adaptSize = ItemHelper.GetAdaptionSize(rc.sizeDelta, playerPanelTrans.position, trackInfo, maxScreenRatio);
                    LogHelper.LogError($"AdaptPlayerPanelSize sizeDelta:{rc.sizeDelta},adaptSize:{adaptSize}");
                    rc.sizeDelta = new Vector2(adaptSize.x, adaptSize.y);
                }
            }
        }
    }
}
