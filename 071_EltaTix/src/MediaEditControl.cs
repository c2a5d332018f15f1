/*
 * Connects a VideoMenuBar's dropdowns, toggles and style picker to handlers that apply each
 * setting to every currently selected ItemVideo. The selection is fetched fresh from ItemSelection
 * on each event, and items that are not videos are skipped. Most handlers bracket each item's
 * change with OnStartChangeVideo and OnEndChangeVideo, so the before and after state becomes one
 * undo step per item. Style changes are the exception and are recorded as one step for all
 * selected videos together. Init(menu) must come first so the listeners are registered. Release
 * resets and destroys the selected media, unregisters the listeners and drops the menu reference.
 */
using PriviZo.ShapeComponent;
using UnityEngine;
using System.Collections.Generic;
using PriviZo.PPTPage;
using PriviZo.MediaComponent;
using UnityEngine.Events;
using PriviZo.UndoRedo;
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using ND3DPPTCommon;
using Autofac;
using PriviZo.DataProvider.BaseData;

namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    public class MediaEditControl
    {
        /// <summary>
        /// The menu whose controls are listened to; it is also written back when a change is
        /// refused. It is null before Init and after Release.
        /// </summary>
        VideoMenuBar _mediaplayermenu;
        /// <summary>
        /// 初始化菜单监听
        /// </summary>
        public void Init(VideoMenuBar menu)
        {
            _mediaplayermenu = menu;
            AddListeners();
        }

        /// <summary>
        /// Tears down selected media: each selected video is reset and then destroyed, and each
        /// selected audio item is only destroyed.
        /// </summary>
        private void Reset()
        {
            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        itemVideo.Reset();
                        itemVideo.Destroy();
                    }
                    ItemAudio itemAudio = selecteditmes[i] as ItemAudio;
                    if (itemAudio != null)
                    {
                        itemAudio.Destroy();
                    }
                }
            }
        }

        public void Release()
        {
            // Reset runs before the listeners are removed and the menu reference is cleared.
            Reset();
            RemoveListeners();
            _mediaplayermenu = null;
            StatisticsMediaModule.Instance.Release();
        }

        private void RemoveListeners()
        {
            // Without a menu there is nothing to unregister, so Release is safe to call even if
            // Init never ran.
            if (_mediaplayermenu == null) return;
            _mediaplayermenu.RemoveMediaPlayerMenuListners(
                 OnShowTypeDropdownValChangedListener,
                 OnPlayModeDropdownValChangedListener,
                 OnPlrEndModeDropdownValChangedListener,
                 OnPlrWndModeDropdownValChangedListener);
        }

        private void AddListeners()
        {
            if (_mediaplayermenu == null) return;

            _mediaplayermenu.AddPlrModeDropdownValChangedListener(OnPlayModeDropdownValChangedListener);
            _mediaplayermenu.AddShowTypeDropdownValChangedListener(OnShowTypeDropdownValChangedListener);

            _mediaplayermenu.AddPlrEfctModeToggleValChangedListener(OnPlrEffectModeValChangedListener);

            _mediaplayermenu.AddHidePlayerToggleValChangedListener(OnHidePlayerToggleValChangedListener);
            _mediaplayermenu.AddPlrLoopToggleValChangedListener(OnPlrLoopToggleValChangedLisener);
            _mediaplayermenu.AddPlrInWindowToggleValChangedListener(OnPlrPlayInWindowToggleValChangedListener);

            // Preview, cancel-preview and commit handlers are passed together. Only the commit
            // handler records undo, so previews never show up in undo history.
            _mediaplayermenu.SetVideoStyleChangedListener(OnVideoStylePreviewLisener, OnVideoCancelPreviewLisener, OnVideoStyleChangedLisener);
        }

        /// <summary>
        /// 开始播放条件改变
        /// </summary>
        /// <param name="index"></param>
        private void OnPlayModeDropdownValChangedListener(int index)
        {

            ProfilerLog.StartRecord("音视频-设置开始播放方式");
            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        // Switching to AUTO_PLAY while the item has FullScreenMode 0 is allowed
                        // only if no video on the current page already has that same combination.
                        if (index ==(int)PLAYING_SETTING.AUTO_PLAY && (itemVideo.Data as ItemDataVideo).FullScreenMode== 0)
                        {
                            PageInstance currentPage = FileManager.Instance.CurrentFile.CurrentPage;
                            if (!CanAddThisVideo(currentPage, itemVideo))
                            {
                                // On refusal, the dropdown is set back to the item's stored
                                // StartSetting and the handler returns. Selected items after this
                                // one are left unchanged, and the statistic event is not sent.
                                _mediaplayermenu.SetPlayerPlayModeDropdown((int)(itemVideo.Data as ItemDataVideo).StartSetting);
                                return;
                            }
                        }
                        UndoRedoOperations.UndoRedoItemVideo undoRedo = OnStartChangeVideo(itemVideo);

                        // The dropdown index is cast straight to PLAYING_SETTING, so the
                        // dropdown's option order must match the enum's order.
                        itemVideo.SetMediaPlrStartMode((PLAYING_SETTING)index);

                        OnEndChangeVideo(itemVideo, undoRedo);
                    }
                }
            }

            // The chosen index is reported as a string under the key PlayMode.
            Dictionary<string, string> paramPlayMode = new Dictionary<string, string>();
            paramPlayMode.Add("PlayMode", index.ToString());
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.VedioSetMenu_PlaymodeSet], paramPlayMode);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 视频展示模式
        /// </summary>
        /// <param name="index"></param>
        private void OnShowTypeDropdownValChangedListener(int index)
        {
            ProfilerLog.StartRecord("音视频-设置开始展示方式");
            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        UndoRedoOperations.UndoRedoItemVideo undoRedo = OnStartChangeVideo(itemVideo);

                        // The index is cast straight to MEDIA_MODE, so the dropdown's option order
                        // must match that enum.
                        itemVideo.SetMediaPlrMode((MEDIA_MODE)index);

                        OnEndChangeVideo(itemVideo, undoRedo);
                    }
                }
            }
            Dictionary<string, string> paramPlayMode = new Dictionary<string, string>();
            paramPlayMode.Add("ShowMode", index.ToString());
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.VedioSetMenu_ShowmodeSet], paramPlayMode);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 开启转场效果
        /// </summary>
        /// <param name="bcheck"></param>
        private void OnPlrEffectModeValChangedListener(bool bcheck)
        {
            ProfilerLog.StartRecord("音视频-设置转场效果");
            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        UndoRedoOperations.UndoRedoItemVideo undoRedo = OnStartChangeVideo(itemVideo);
                        // The checkbox value is passed unchanged to each selected video.
                        itemVideo.SetMediaPlrSwitchEffect(bcheck);
                        OnEndChangeVideo(itemVideo, undoRedo);
                    }
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.VedioSetMenu_EffectPlay]);
            ProfilerLog.EndRecord();
        }

        private void OnHidePlayerToggleValChangedListener(bool bcheck)
        {
            ProfilerLog.StartRecord("音视频-隐藏播放器");
            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        UndoRedoOperations.UndoRedoItemVideo undoRedo = OnStartChangeVideo(itemVideo);
                        // The checkbox value is passed unchanged to each selected video.
                        itemVideo.SetMediaPlrCtrlHide(bcheck);
                        OnEndChangeVideo(itemVideo, undoRedo);
                    }
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.VedioSetMenu_HidePlayer]);
            ProfilerLog.EndRecord();
        }


        /// <summary>
        /// 如果幻灯片中已存在其他设置全屏播放并自动播放的视频，则取消此时视频的设置
        /// </summary>
        /// <returns></returns>
        public bool CanAddThisVideo(PageInstance page, ItemVideo NewItem, bool CheckSelf = false)
        {
            // A null item is never allowed. Otherwise the result is true unless the page already
            // holds a video with FullScreenMode 0 and StartSetting AUTO_PLAY.
            if (NewItem == null) return false;
            bool Add = true;
            ItemDataVideo SelfItemDataVideo = NewItem.Data as ItemDataVideo;
            if (CheckSelf)
            {
                // With CheckSelf, an item that does not itself have FullScreenMode 0 and AUTO_PLAY
                // passes at once without scanning the page.
                if (SelfItemDataVideo.FullScreenMode != 0 || SelfItemDataVideo.StartSetting != PLAYING_SETTING.AUTO_PLAY) return Add;
            }
            // The scan does not skip NewItem, so an item already on the page with that combination
            // counts against itself.
            for (int k = 0; k < page.ListItems.Count; k++)
            {
                if (page.ListItems[k] is ItemVideo)
                {
                    ItemDataVideo ItemDataVideoTemp = (page.ListItems[k] as ItemVideo).Data as ItemDataVideo;
                    if (ItemDataVideoTemp.FullScreenMode == 0 && ItemDataVideoTemp.StartSetting == PLAYING_SETTING.AUTO_PLAY)
                    {
                        Add = false;
                        break;
                    }
                }
            }
            return Add;
        }


        /// <summary>
        /// 全屏播放/窗口播放
        /// </summary>
        /// <param name="index"></param>
        private void OnPlrWndModeDropdownValChangedListener(int index)
        {

            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        UndoRedoOperations.UndoRedoItemVideo undoRedo = OnStartChangeVideo(itemVideo);
                        // The index is not used. Each selected video gets SetMediaPlrFullScreen
                        // with no argument.
                        itemVideo.SetMediaPlrFullScreen();
                        OnEndChangeVideo(itemVideo, undoRedo);
                    }
                }
            }
        }


        /// <summary>
        /// 设置循环播放
        /// </summary>
        private void OnPlrLoopToggleValChangedLisener(bool bcheck)
        {
            ProfilerLog.StartRecord("视频-设置循环播放");
            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        UndoRedoOperations.UndoRedoItemVideo undoRedo = OnStartChangeVideo(itemVideo);
                        itemVideo.SetMediaPlrLoop(bcheck);
                        OnEndChangeVideo(itemVideo, undoRedo);
                    }
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.VedioSetMenu_LoopPlay]);
            ProfilerLog.EndRecord();
        }


        /// <summary>
        /// 窗口播放
        /// </summary>
        private void OnPlrPlayInWindowToggleValChangedListener(bool bcheck)
        {
            ProfilerLog.StartRecord("视频-窗口播放");
            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    // Null entries for non-video items are passed on, and SetItemVideoFullScreen
                    // ignores them.
                    SetItemVideoFullScreen(itemVideo, bcheck);
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.VedioSetMenu_WindowPlay]);
            ProfilerLog.EndRecord();
        }

        private void SetItemVideoFullScreen(ItemVideo item, bool bcheck)
        {

            if (item != null)
            {
                // The page check runs only when the toggle is turned off for an item that
                // autoplays. Turning it on is never refused.
                if (bcheck == false && (item.Data as ItemDataVideo).StartSetting == PLAYING_SETTING.AUTO_PLAY)
                {
                    PageInstance currentPage = FileManager.Instance.CurrentFile.CurrentPage;
                    if (!CanAddThisVideo(currentPage, item))
                    {
                        // On refusal, the toggle is set back from the item's stored FullScreenMode
                        // (on when it equals 1), and no undo step is recorded.
                        _mediaplayermenu.SetPlayInWindowToggle((item.Data as ItemDataVideo).FullScreenMode == 1);
                        return;
                    }
                }
                UndoRedoOperations.UndoRedoItemVideo undoRedo = OnStartChangeVideo(item);

                // Toggle on stores FullScreenMode.Normal, and toggle off stores
                // FullScreenMode.FullSceen.
                if (bcheck)
                {
                    item.SetMediaPlrFullScreenData((int)FullScreenMode.Normal);
                }
                else
                {
                    item.SetMediaPlrFullScreenData((int)FullScreenMode.FullSceen);
                }
                OnEndChangeVideo(item, undoRedo);
            }
        }

        /// <summary>
        /// 播放结束条件
        /// </summary>
        /// <param name="index"></param>
        private void OnPlrEndModeDropdownValChangedListener(int index)
        {
            List<BaseInstance> selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                // The end-mode dropdown is offset by two into PLAYING_SETTING: index 0 maps to
                // enum value 2, and index 1 to value 3.
                PLAYING_SETTING state = (PLAYING_SETTING)(index + 2);
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        UndoRedoOperations.UndoRedoItemVideo undoRedo = OnStartChangeVideo(itemVideo);

                        itemVideo.SetMediaPlrEndMode(state);

                        OnEndChangeVideo(itemVideo, undoRedo);
                    }
                }
            }
        }

        /// <summary>
        /// Captures the item's state before a change. It returns null for a null item, and
        /// OnEndChangeVideo then does nothing.
        /// </summary>
        private UndoRedoOperations.UndoRedoItemVideo OnStartChangeVideo(ItemVideo itemVideo)
        {
            UndoRedoOperations.UndoRedoItemVideo undoRedoItemVideo = null;
            if (itemVideo != null)
            {
                undoRedoItemVideo = new UndoRedoOperations.UndoRedoItemVideo();
                undoRedoItemVideo.StartRecord(itemVideo);
            }
            return undoRedoItemVideo;
        }

        /// <summary>
        /// Captures the after state, but pushes the operation to UndoRedoManager only when IsVaild
        /// reports true.
        /// </summary>
        private void OnEndChangeVideo(ItemVideo itmeVideo, UndoRedoOperations.UndoRedoItemVideo undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord(itmeVideo);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }
        private void OnVideoStyleChangedLisener(int ID)
        {
            ProfilerLog.StartRecord("视频-选中视频样式");
            // The current page is snapshotted before the selection is read and the style is
            // applied.
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
            var selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                List<ItemVideo> items = new List<ItemVideo>();

                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        items.Add(itemVideo);
                    }
                }

                if (items.Count > 0)
                {
                    // One operation covers all selected videos, so a single undo restores the
                    // previous style on each of them.
                    var undoRedo = new UndoRedoOperations.UndoRedoItemVideoStyle();
                    undoRedo.StartRecord(items);
                    foreach (ItemVideo item in items)
                    {
                        item.SetVideoStyle(ID);
                    }
                    undoRedo.EndRecord(items);
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// Applies a style temporarily for preview. No undo step is recorded, and no page snapshot
        /// or statistic is taken.
        /// </summary>
        private void OnVideoStylePreviewLisener(int ID)
        {
            var selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        itemVideo.PreviewVideoStyle(ID);
                    }
                }
            }
        }

        /// <summary>
        /// The ID argument is not used. Each selected video simply cancels whatever preview it is
        /// showing.
        /// </summary>
        private void OnVideoCancelPreviewLisener(int ID)
        {
            var selecteditmes = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selecteditmes != null && selecteditmes.Count > 0)
            {
                for (int i = 0; i < selecteditmes.Count; i++)
                {
                    ItemVideo itemVideo = selecteditmes[i] as ItemVideo;
                    if (itemVideo != null)
                    {
                        itemVideo.CancelPreviewVideoStyle();
                    }
                }
            }
        }
    }
}
