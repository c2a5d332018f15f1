/*
 * Coordinates playback of the video and audio items on presentation pages with the rest of the
 * application. Init attaches handlers for Play/Edit state changes, page and file switches, item
 * creation, selection, full-screen toggles, window minimizing, AI speech, completed actions and
 * load errors, and Release detaches them. Handlers pause media and record it in listPlayingVideos
 * and listPlayingAudios, and later resume passes replay what those lists hold.
 * dicVideosPlrFullScreen keeps each video's full-screen mode across a Play session. EnterPage and
 * LeavePage hold the per-page start and stop rules shared by the state, page-switch and
 * file-switch handlers.
 */
using AIAssistantComponent;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.CursorSystem;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using PriviZo.UndoRedo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Autofac;
using BasicOperation;
using QUASABEX.MediaPlayer;
using PriviZo.PPTFile;
using MultiLanguage;

namespace EltaTix
{
    /// <summary>
    /// 媒体播放控制器
    /// </summary>
    [RegisterAttribute(Singleton = true)]
    public class MediaPlayControl
    {
        /// <summary>
        /// Guards Init so the subscriptions are made once per Init/Release cycle; Release sets it
        /// back to false so a later Init subscribes again. The state-based event dispatch at the
        /// end of Init runs on every call, guarded or not.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Videos this controller paused (minimizing, AI speech) or queued to start later;
        /// PlayPauseVideosInPage resumes them. Entries are dropped when the user plays or pauses a
        /// video during Play and by PauseVideosInPage and PlayAllVideosInPage, and the list is
        /// cleared on leaving Play and on a transition effect.
        /// </summary>
        private List<ItemVideo> listPlayingVideos = new List<ItemVideo>();// 主动暂停的视频列表
        /// <summary>
        /// Copy of listPlayingVideos taken when the AI speaks the app-goes-background string. A
        /// later MINISIZE style change moves it back into listPlayingVideos and empties it; while
        /// it is non-empty, OnAISpeekEnd resumes nothing.
        /// </summary>
        private List<ItemVideo> listPlayingVideosTemp = new List<ItemVideo>();// 主动暂停的视频列表
        /// <summary>
        /// Audios that PausePlayingAudiosInPage found playing and paused; PlayPauseAudiosInPage
        /// plays them again. Cleared at the start of a MINISIZE style change, on leaving Play, and
        /// by Release.
        /// </summary>
        private List<ItemAudio> listPlayingAudios = new List<ItemAudio>();
        private List<ItemVideo> listVideosPlrWindow = new List<ItemVideo>();// 放映模式下视频以窗口模式播放
        /// <summary>
        /// Maps each video of the current file to the FullScreenMode value captured by
        /// SaveVideosFullScreenMode on entering Play; ResetVideosFullScreenMode writes these values
        /// back when the state leaves Play.
        /// </summary>
        private Dictionary<ItemVideo, int> dicVideosPlrFullScreen =new Dictionary<ItemVideo, int>();
        /// <summary>
        /// Set by EnterPage when auto-run is on and it turns off a video's loop flag. It is one
        /// flag shared by all videos: LeavePage sets loop back to true on the next video it handles
        /// and clears the flag.
        /// </summary>
        private bool bAutoRunMediaPlrLoopChange = false;
        /// <summary>
        /// Changed only while in Play, by OnWindowStyleChanged and OnMinWindowEvent; exposed
        /// read-only through IsWindowMinimize.
        /// </summary>
        private bool isWindowMinimize = false; // 窗口是否最小化状态标识

        public bool IsWindowMinimize
        {
            get { return isWindowMinimize; }
        }

        // 如果PPT有切页动画PageSwitchAnimation，此开关置false
        public bool EnableSwitchPaageControl { get; set; }

        /// <summary>
        /// Page whose playing videos were paused when an AI speech began; OnAISpeekEnd resumes them
        /// only if this is still the current page. It is set to null for the video-control phrases
        /// and on a transition effect, which blocks that resume.
        /// </summary>
        private PageInstance pageTemp;

        private Task doPauseVideosTask = null;
        // 初始化控制器
        public void Init(int rate = 1)
        {
            // Attaches every handler the controller uses and stores the screen ratio and
            // resolution in MediaModule, then raises OnEnterPlayEvent or OnEnterEditEvent for the
            // current FSM state; None raises nothing. Any exception is logged and swallowed, so a
            // failure partway leaves the handlers attached so far in place while isInit stays
            // false.
            try
            {
                if (false == isInit)
                {
                    PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
                    MediaModule.Instance.GetCurrentSelectedObjListAction += GetSelectedItem;
                    GalroRo.FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
                    GalroRo.FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSSwitchCompeleted;
                    GalroRo.FileManager.Instance.OnSwitchPage += SwitchPage;
                    GalroRo.FileManager.Instance.OnItemCreated += OnItemCreated;
                    // ItemSelection is resolved from the Autofac container each time rather than
                    // kept in a field; Release resolves it again to detach, and that detach only
                    // takes effect if the container hands back the same instance.
                    ItemSelection itemSelection = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>();
                    itemSelection.onSelectedItemsChanged += OnSelectedItemChanged;
                    // 全屏播放事件
                    MediaModuleEvent.OnItemEnterFullScreenPlayEvent.AddListener(OnVideoEnterFullScreen);
                    MediaModuleEvent.OnItemExitFullScreenPlayEvent.AddListener(OnVideoExitFullScreen);
                    // 快照事件
                    MediaModuleEvent.OnSnapShotEvent.AddListener(OnSnapShot);
                    // 媒体音量调节
                    MediaModuleEvent.VideoVolumeManualChanged.AddListener(OnVideoVolumeManualChanged);
                    //音频音量
                    MediaModuleEvent.AudioVolumeManualChanged.AddListener(OnAudioVolumeManualChanged);
                    MediaModuleEvent.OnPlayOrPauseVideoAction += OnPlayOrPauseVideoAction;
                    PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotStart += Instance_OnSnapshotStart;
                    PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotCompeleted += Instance_OnSnapshotCompeleted;

                    // 监听错误
                    ItemVideo.OnLoadError += OnLoadVideoError;
                    ItemAudio.OnLoadError += OnLoadAudioError;
                    // 监听窗口状态变化
                    WindowController.Instance.OnWindowStyleChanged += OnWindowStyleChanged;
                    // 监听最小化
                    WndProcController.OnMinWindowEvent += OnMinWindowEvent;
                    // ActionSystem完成事件
                    ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompletedEvent);

                    PlayControl.Instance.OnSwitchTailPage += OnSwitchTailPageEvent;
                    PlayControl.Instance.SwitchLeaveTailPage += onSwitchLeaveTailPage;
                    ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompletedEvent);
                    // AI speech start and end, together with transition effect starts, drive the
                    // pause and resume of videos around narration handled in the AI region below.
                    AIManager.Instance.OnAISpeakStart += OnAISpeekStart;
                    TransitionPlayControl.Instance.OnTransitEffectStart += OnTransitEffectStart;
                    AIManager.Instance.OnAISpeakEnd += OnAISpeekEnd;

                    // StatisticsMediaModule is initialised here and released in Release, so its
                    // lifetime follows this controller's Init/Release pair.
                    StatisticsMediaModule.Instance.Init();

                    // rate defaults to 1 when the caller passes nothing and is stored as
                    // MediaModule.CurScreenRatio; it is written only inside the isInit guard, so
                    // later Init calls with another rate do not change it.
                    MediaModule.Instance.CurScreenRatio = rate;
                    // 分辨率
                    MediaModule.Instance.CurScreenResolution = ScreenResolutionHelper.CurScreenResolution;
                    isInit = true;
                }

                // Runs on every Init call, including repeated ones, so listeners of
                // OnEnterPlayEvent or OnEnterEditEvent receive the current mode again each time.
                switch (PPTStateManager.Instance.CurState)
                {
                    case FSMStateEnum.None:
                        break;
                    case FSMStateEnum.Play:
                        MediaModuleEvent.OnEnterPlayEvent?.Invoke();
                        break;
                    case FSMStateEnum.Edit:
                        MediaModuleEvent.OnEnterEditEvent?.Invoke();
                        break;
                }
            }
            catch (Exception exp)
            {
                LogHelper.LogError(exp);
            }
        }

        /// <summary>
        /// Cached result of looking up the GameObject named FullScreenCanvas, filled lazily by both
        /// snapshot handlers. GameObject.Find returns only active objects, so the first lookup has
        /// to happen while the canvas is active; after that the cached reference survives hiding.
        /// </summary>
        GameObject fullScreen;
        // 等header隐藏后截图
        private void Instance_OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            // 需要再play模式下截图, edit下需要隐藏，且两种不一样
            if (fullScreen == null)
            {
                // After a snapshot of any page that FileManager can resolve from the target, the
                // canvas is reactivated, undoing the hide done in Instance_OnSnapshotStart for
                // non-current pages. Targets that resolve to no page leave the canvas as it is.
                fullScreen = GameObject.Find("FullScreenCanvas");
            }

            if (fullScreen != null)
            {
                PageInstance page = FileManager.Instance.GetPage((GameObject)e.Target);
                if (page != null)
                {
                    fullScreen.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Before a page snapshot, hides FullScreenCanvas when the target page is not the current
        /// page of the current file and shows it when it is. Example: snapshotting page 3 while
        /// page 1 is showing hides the canvas until Instance_OnSnapshotCompeleted turns it back on.
        /// </summary>
        private void Instance_OnSnapshotStart(object sender, SnapshotEventArgs e)
        {
            if (fullScreen == null)
            {
                fullScreen = GameObject.Find("FullScreenCanvas");
            }

            if (fullScreen != null)
            {
                PageInstance page = FileManager.Instance.GetPage((GameObject)e.Target);
                if (page != null)
                {
                    // With no open file the null-conditional yields null, which differs from any
                    // resolved page, so the canvas is hidden.
                    if (page != FileManager.Instance.CurrentFile?.CurrentPage)
                    {
                        fullScreen.SetActive(false);
                    }
                    else
                    {
                        fullScreen.SetActive(true);
                    }
                }
            }
        }

        //释放控制器
        public void Release()
        {
            // Both paused lists are emptied before detaching so nothing recorded in this session
            // is resumed after a later Init; listPlayingVideosTemp and dicVideosPlrFullScreen are
            // left as they are.
            listPlayingVideos.Clear();
            listPlayingAudios.Clear();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            MediaModule.Instance.GetCurrentSelectedObjListAction -= GetSelectedItem;
            GalroRo.FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            GalroRo.FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSSwitchCompeleted;
            GalroRo.FileManager.Instance.OnSwitchPage -= SwitchPage;
            GalroRo.FileManager.Instance.OnItemCreated -= OnItemCreated;
            PlayControl.Instance.OnSwitchTailPage -= OnSwitchTailPageEvent;
            PlayControl.Instance.SwitchLeaveTailPage -= onSwitchLeaveTailPage;
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompletedEvent);
            ItemSelection itemSelection = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>();
            itemSelection.onSelectedItemsChanged -= OnSelectedItemChanged;
            // 全屏播放事件
            MediaModuleEvent.OnItemEnterFullScreenPlayEvent.RemoveListener(OnVideoEnterFullScreen);
            MediaModuleEvent.OnItemExitFullScreenPlayEvent.RemoveListener(OnVideoExitFullScreen);
            // 快照事件
            MediaModuleEvent.OnSnapShotEvent.RemoveListener(OnSnapShot);
            MediaModuleEvent.VideoVolumeManualChanged.RemoveListener(OnVideoVolumeManualChanged);
            MediaModuleEvent.AudioVolumeManualChanged.RemoveListener(OnAudioVolumeManualChanged);
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotStart -= Instance_OnSnapshotStart;
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotCompeleted -= Instance_OnSnapshotCompeleted;

            // 监听错误
            ItemVideo.OnLoadError -= OnLoadVideoError;
            ItemAudio.OnLoadError -= OnLoadAudioError;
            // 监听窗口状态变化
            WindowController.Instance.OnWindowStyleChanged -= OnWindowStyleChanged;
            // 监听最小化
            WndProcController.OnMinWindowEvent -= OnMinWindowEvent;
            // 媒体播放
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompletedEvent);
            // 媒体播放
            PlayControl.Instance.OnSwitchTailPage -= OnSwitchTailPageEvent;
            PlayControl.Instance.SwitchLeaveTailPage -= onSwitchLeaveTailPage;

            AIManager.Instance.OnAISpeakStart -= OnAISpeekStart;
            TransitionPlayControl.Instance.OnTransitEffectStart -= OnTransitEffectStart;
            AIManager.Instance.OnAISpeakEnd -= OnAISpeekEnd;
            StatisticsMediaModule.Instance.Release();
            isInit = false;
        }

        #region 调节音量的撤销恢复

        /// <summary>
        /// 调节音频音量事件处理
        /// </summary>
        /// <param name="audio"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void OnAudioVolumeManualChanged(ItemAudio audio, float oldValue, float newValue)
        {
            // Each manual volume change becomes one undo record holding both values; e.g. dragging
            // an audio from 0.4 to 0.7 pushes an operation whose undo restores 0.4 and whose redo
            // sets 0.7 again.
            UndoRedoOperations.UndoRedoItemAudioVolume operation = new EltaTix.UndoRedoOperations.UndoRedoItemAudioVolume(audio, oldValue, newValue);
            UndoRedoManager.Instance.AddOperation(operation);
        }

       /// <summary>
        /// 调节视频音量事件处理
        /// </summary>
        /// <param name="video"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void OnVideoVolumeManualChanged(ItemVideo video, float oldValue, float newValue)
        {
            // Same undo bookkeeping as for audio, recorded with the video operation type.
            UndoRedoOperations.UndoRedoItemVideoVolume operation = new EltaTix.UndoRedoOperations.UndoRedoItemVideoVolume(video, oldValue, newValue);
            UndoRedoManager.Instance.AddOperation(operation);
        }
        #endregion

        #region 快照处理

        /// <summary>
        /// 快照事件处理
        /// </summary>
        /// <param name="item"></param>
        private void OnSnapShot(BaseInstance item)
        {
            // 媒体快照
            if (FileManager.Instance.CurrentFile != null)
            {
                // GetPageByItem finds the page that owns the item, which need not be the current
                // page, and that page is re-snapshotted; nothing happens when no file is open.
                PageInstance page = FileManager.Instance.CurrentFile.GetPageByItem(item);
                SnapshotHelper.SnapshotPage(page);
            }
        }

        #endregion

        #region 全屏播放

        /// <summary>
        /// 进入全屏播放处理
        /// </summary>
        /// <param name="itemVideo"></param>
        private void OnVideoEnterFullScreen(ItemVideo itemVideo)
        {
            // On mobile, dragging and gizmos are turned off while a video is full screen and
            // turned back on in OnVideoExitFullScreen; on other platforms only the sibling videos
            // are affected.
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Mobile)
            {
                // 隐藏相机控制的透明面板
                OperationManager.Instance.DragEnabled = false;
                BasicOperation.MonoSingletonBase<BasicOperation.EasyGizmoManager>.Instance.ShowGizmo(false);
            }
            // Hides every other video on the current page (only in Play) so the full-screen one is
            // the only video shown, then schedules SnapMediaFullScreenImg, which captures one
            // second later.
            VideoFullScreenShowState(itemVideo, false);
            Task.CreateTask(SnapMediaFullScreenImg(), true);
        }

        /// <summary>
        /// 退出全屏播放处理
        /// </summary>
        /// <param name="itemVideo"></param>
        private void OnVideoExitFullScreen(ItemVideo itemVideo)
        {
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Mobile)
            {
                // 开启相机控制的透明面板
                OperationManager.Instance.DragEnabled = true;
                BasicOperation.MonoSingletonBase<BasicOperation.EasyGizmoManager>.Instance.ShowGizmo(true);
            }
            // Shows the sibling videos again, then schedules the page snapshot one second later
            // through SnapMediaExitFullScreenImg.
            VideoFullScreenShowState(itemVideo, true);
            Task.CreateTask(SnapMediaExitFullScreenImg(), true);
        }

        /// <summary>
        /// 全屏播放时截图
        /// </summary>
        /// <returns></returns>
        private IEnumerator SnapMediaFullScreenImg()
        {
            // Waits one second before capturing the current page in its full-screen media form;
            // with no open file the page passed on is null.
            yield return new WaitForSeconds(1.0f);
            SnapshotHandler.SnapshotMediaFullScreen(FileManager.Instance.CurrentFile?.CurrentPage);
        }

        /// <summary>
        /// 退出全屏播放时截图
        /// </summary>
        /// <returns></returns>
        private IEnumerator SnapMediaExitFullScreenImg()
        {
            // Same one-second wait, then the current page is captured in its normal full-screen
            // page form.
            yield return new WaitForSeconds(1.0f);
            SnapshotHandler.SnapshotPageFullScreen(FileManager.Instance.CurrentFile?.CurrentPage);
        }

        #endregion

        /// <summary>
        /// 媒体播放/暂停事件
        /// </summary>
        /// <param name="itemVideo"></param>
        /// <param name="bPlay"></param>
        private void OnPlayOrPauseVideoAction(ItemVideo itemVideo, bool bPlay)
        {
            // A user play or pause on a video during Play removes it from listPlayingVideos, so
            // later resume passes (window restore, AI speech end) leave that video as the user set
            // it. bPlay is not consulted; both directions remove it.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                // 若存在自动播放的视频，并且自动播放视频暂停在放映时，需要删除
                if (listPlayingVideos.Contains(itemVideo))
                {
                    LogHelper.Log("OnPlayOrPauseVideoAction Remove");
                    listPlayingVideos.Remove(itemVideo);
                }
            }
        }

        /// <summary>
        /// 窗口改变样式事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowStyleChanged(object sender, WindowStyleEventArgs e)
        {
            // Only acts in Play. MINISIZE rebuilds the paused lists from scratch: both are
            // cleared, videos saved in listPlayingVideosTemp are carried over, then every page of
            // the current file is scanned and whatever is playing is paused and recorded. NORMAL
            // or MAXSIZE resumes the recorded media; any other style only clears the minimized
            // flag.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (e.Style == WStyle.MINISIZE)
                {
                    LogHelper.Log("OnWindowStyleChanged WStyle.MINISIZE");
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        listPlayingAudios.Clear();
                        listPlayingVideos.Clear();
                        // listPlayingVideosTemp is filled only when the AI spoke the
                        // app-goes-background phrase; copying it back means videos paused by that
                        // speech resume with the others when the window returns, and emptying it
                        // lets OnAISpeekEnd resume again.
                        if (listPlayingVideosTemp.Count > 0)
                        {
                            listPlayingVideosTemp.ForEach((ItemVideo i) => listPlayingVideos.Add(i));
                            listPlayingVideosTemp.Clear();
                        }
                        // Every page is scanned, not only the current one, so media still playing
                        // from other pages, such as cross-page audio that LeavePage did not stop,
                        // is paused and recorded too.
                        for (int i = 0; i < GalroRo.FileManager.Instance.CurrentFile.PageCount; i++)
                        {
                            PageInstance page = GalroRo.FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                            if (page != null)
                            {
                                this.PausePlayingAudiosInPage(page);
                                this.PausePlayingVideosInPage(page);
                            }
                        }
                    }
                  
                    isWindowMinimize = true;
                }
                else if (e.Style == WStyle.NORMAL||e.Style == WStyle.MAXSIZE)
                {
                    // Resuming does not clear the lists; entries remain until the next MINISIZE or
                    // a state change clears them.
                    PlayPauseAudiosInPage();
                    PlayPauseVideosInPage();
                    isWindowMinimize = false;
                }
                else
                {
                    isWindowMinimize = false;
                }
            }
        }

        /// <summary>
        /// 窗口变化事件处理
        /// </summary>
        /// <param name="isMinize"></param>
        private void OnMinWindowEvent(bool isMinize)
        {
            // Same pause and resume as OnWindowStyleChanged, driven by the minimize flag from the
            // window procedure. Here the lists are appended to rather than reset first, and
            // listPlayingVideosTemp is not carried over.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    if (isMinize)
                    {
                        LogHelper.Log("OnMinWindowEvent isMinize ");
                        for (int i = 0; i < GalroRo.FileManager.Instance.CurrentFile.PageCount; i++)
                        {
                            PageInstance page = GalroRo.FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                            if (page != null)
                            {
                                this.PausePlayingAudiosInPage(page);
                                this.PausePlayingVideosInPage(page);
                            }
                        }

                        isWindowMinimize = true;
                    }
                    else
                    {
                        LogHelper.Log("OnMinWindowEvent isMinize 22222");
                        PlayPauseAudiosInPage();
                        PlayPauseVideosInPage();
                        isWindowMinimize = false;
                    }

                }


           }
        }

        /// <summary>
        /// 设置放映非全屏视频状态
        /// </summary>
        /// <param name="fullScreenItemVideo"></param>
        /// <param name="isShow"></param>
        private void VideoFullScreenShowState(ItemVideo fullScreenItemVideo, bool isShow)
        {
            // Requires an open file, a current page and the Play state; otherwise nothing changes.
            // The full-screen video itself is skipped, so with isShow false every other video on
            // the current page is deactivated and with true they are all activated.
            if (FileManager.Instance.CurrentFile != null
                && FileManager.Instance.CurrentFile.CurrentPage != null && PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                List<BaseInstance> items = FileManager.Instance.CurrentFile.CurrentPage.ListItems;
                foreach (var item in items)
                {
                    if (item is ItemVideo)
                    {
                        ItemVideo video = item as ItemVideo;
                        if (video != fullScreenItemVideo)
                        {
                            video.SetActive(isShow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取当前选中的项目（用量在默认时长设置中获取项目）
        /// </summary>
        /// <returns></returns>
        private List<GameObject> GetSelectedItem()
        {
            // Converts the selection to root GameObjects for MediaModule's
            // GetCurrentSelectedObjListAction; the result is an empty list, not null, when nothing
            // is selected.
            List<GameObject> objs = new List<GameObject>();
            ItemSelection itemSelection = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>();
            List<BaseInstance> items = itemSelection.GetSelectedItems();
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    objs.Add(items[i].Root);
                }
            }
            return objs;
        }

        #region FSM状态改变

        /// <summary>
        /// 播放器的状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // 保存全局播放模式(编辑or放映)下的视频全屏模式
            // 编辑切放映:FullScreenMode重置为图片，记录原有播放模式为windows或screen
            // 放映切编辑:FullScreenMode按记录放映模式重置
            if (e.CurState == FSMStateEnum.Play)
            {
                // Entering Play records each video's FullScreenMode before anything else; any
                // other state drops both paused lists and restores the recorded modes, so mode
                // changes made during Play do not carry into editing.
                MediaModule.Instance.CurPPTState = PPT_MODE.PLAY_MODE;
                SaveVideosFullScreenMode();
            }
            else
            {
                listPlayingVideos?.Clear();
                listPlayingAudios?.Clear();
                MediaModule.Instance.CurPPTState = PPT_MODE.EDIT_MODE;
                ResetVideosFullScreenMode();
            }
            // Page-level work needs an open file with a current page; without one only the mode
            // bookkeeping above happens.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                PageInstance pageInst = FileManager.Instance.CurrentFile.CurrentPage;
                switch (e.CurState)
                {
                    case FSMStateEnum.Play:
                        // While a page animation is in progress, the whole Play entry below,
                        // including the event, is skipped.
                        if (PageAnimationManager.Instance.CurrentPageAnimation == null)
                        {
                            MediaModuleEvent.OnEnterPlayEvent?.Invoke();
                            // Reset runs before EnterPage so videos begin from their reset state
                            // and all audio, cross-page audio included, is stopped before
                            // auto-play starts.
                            Reset(pageInst);
                            EnterPage(pageInst);
                            // With false, videos flagged to hide until played get hover handlers
                            // and, if manual-start, a hidden panel; all other videos get their
                            // panel shown.
                            SetVideoShowState(FileManager.Instance.CurrentFile.CurrentPage.ListItems, false);
                        }

                        break;
                    case FSMStateEnum.Edit:
                        MediaModuleEvent.OnEnterEditEvent?.Invoke();
                        Reset(pageInst);
                        // LeavePage with isLeavePlay false re-activates audio hidden while
                        // playing, and with isSwitchToPrev false stops only audio that is not
                        // cross-page; Reset above has already stopped all audio on this page.
                        LeavePage(pageInst, false, false);
                        // True means at least one video's player panel visibility was set, so the
                        // page snapshot is taken again to match.
                        bool isNeedResnapshot = SetVideoShowState(FileManager.Instance.CurrentFile.CurrentPage.ListItems, true);
                        if (isNeedResnapshot)
                        {
                            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                        }
                        break;
                }
            }
        }

        // 设置全局放映(非全屏模式下)下放映前是否显示视频
        // 返回值：在放映状态下，是否有显示或隐藏视频
        private bool SetVideoShowState(List<BaseInstance> items, bool isShow)
        {
            // For each video: when hiding (isShow false) and the video is flagged
            // bHideWithoutPlaying, pointer enter and exit handlers are attached and, if it is not
            // auto-play, its panel is hidden; every other case makes the panel visible. Example:
            // one auto-play hidden video and one plain video, called with false, hooks the first,
            // shows the second's panel, and returns true.
            bool returnValue = false;
            foreach (var item in items)
            {
                if (item is ItemVideo)
                {
                    ItemVideo video = item as ItemVideo;
                    ItemDataVideo mediaData = video.ItemVideoData;
                    bool isAuto = mediaData.StartSetting == PLAYING_SETTING.AUTO_PLAY;
                    if (mediaData.bHideWithoutPlaying && !isShow)
                    {
                        if (!isShow)
                        {
                            //关闭视频编辑拖动显示隐藏
                            //视频的 enter 和 exit 回调事件
                            video.VideoPlayer.MpCtrl.MediaPlayerView.onPointEnter += OnPointerEnterPlayer;
                            video.VideoPlayer.MpCtrl.MediaPlayerView.onPointerExit += OnPointerExitPlayerPanel;

                            //判断是否是自动播放，不是则直接显示交互条
                            if (!isAuto)
                            {
                                // isShow is false on this path, so a manual-start video flagged to
                                // hide has its panel hidden until the pointer enters it.
                                video.VideoPlayer.MpCtrl.MediaPlayerView.SetPlayerPanelVisible(isShow, isAuto, mediaData.bHideWithoutPlaying);
                                returnValue = true;
                            }

                        }
                    }
                    else
                    {
                        // Covers showing (isShow true) and every video not flagged to hide;
                        // visibility is always passed as true here.
                        video.VideoPlayer.MpCtrl.MediaPlayerView.SetPlayerPanelVisible(true, isAuto, mediaData.bHideWithoutPlaying);
                        returnValue = true;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 鼠标进入事件
        /// </summary>
        /// <param name="eventData"></param>
        private void OnPointerEnterPlayer(PointerEventData eventData)
        {
            // selectedObject is whatever the EventSystem currently has selected, which may be null
            // or carry no MediaPlayerView; SetPlayHideRule returns at once when the component is
            // missing.
            GameObject clickObj = eventData.selectedObject;
            if (clickObj != null)
            {
                MediaPlayerView mPlayerViewCompl = clickObj.GetComponent<MediaPlayerView>();
                SetPlayHideRule(mPlayerViewCompl, true);

            }
        }

        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        /// <param name="eventData"></param>
        private void OnPointerExitPlayerPanel(PointerEventData eventData)
        {
            // Mirror of the enter handler, passing false so the panel and cursor are withdrawn on
            // exit.
            GameObject clickObj = eventData.selectedObject;
            if (clickObj != null)
            {
                MediaPlayerView mPlayerViewCompl = clickObj.GetComponent<MediaPlayerView>();
                SetPlayHideRule(mPlayerViewCompl, false);
            }
        }

        /// <summary>
        /// 设置播放隐藏规则
        /// </summary>
        /// <param name="mPlayerViewCompl"></param>
        /// <param name="isVisible"></param>
        private void SetPlayHideRule(MediaPlayerView mPlayerViewCompl, bool isVisible)
        {
            if (mPlayerViewCompl == null) return;

            // Decides whether a hover changes the panel: auto-play looping videos react only if
            // flagged to hide while looping; auto-play non-looping ones react only if flagged to
            // hide when auto-playing; non-auto-play videos always react. Reacting means pushing or
            // removing the SizeAll cursor and setting panel visibility to isVisible.
            if (mPlayerViewCompl.IsAutoPlay)//自动播放
            {
                if (mPlayerViewCompl.IsAutoLoopPlay)//循环自动播放
                {
                    if (mPlayerViewCompl.IsAutoLoopPlayHide)//循环播放隐藏
                    {
                        SetSelectFieldCursor(isVisible, mPlayerViewCompl.PlayerPanel.gameObject);
                        mPlayerViewCompl.SetPlayerPanelVisible(isVisible, mPlayerViewCompl.IsAutoLoopPlay, true);
                    }
                }
                else//手动点击按钮或调用Play接口
                {
                    // The play button is hidden on both enter and exit for auto-play videos that
                    // do not loop, whatever their hide flag.
                    mPlayerViewCompl.SetPlayerButtonVisible(false);
                    if (mPlayerViewCompl.IsAutoPlayHide)//自动播放隐藏
                    {
                        SetSelectFieldCursor(isVisible, mPlayerViewCompl.PlayerPanel.gameObject);
                        mPlayerViewCompl.SetPlayerPanelVisible(isVisible, mPlayerViewCompl.IsAutoLoopPlay, true);
                    }
                }
            }
            else
            {
                //非自动播放，始终显示
                SetSelectFieldCursor(isVisible, mPlayerViewCompl.PlayerPanel.gameObject);
                mPlayerViewCompl.SetPlayerPanelVisible(isVisible, mPlayerViewCompl.IsAutoLoopPlay, true);
            }
        }

        /// <summary>
        /// 设置选择光标
        /// </summary>
        public void SetSelectFieldCursor(bool isTrue, GameObject gameObject)
        {
            // Showing pushes a SizeAll cursor bound to the given object with priority 50 onto
            // CursorManager's queue; hiding dequeues by style alone, since Dequeue is not told
            // which object the cursor was bound to.
            if (isTrue)
            {
                var cursorInfo = new CursorInfo()
                {
                    cursorStyle = CursorStyle.SizeAll,
                    bindObj = gameObject,
                    priority = 50
                };
                
                CursorManager.Enqueue(cursorInfo);
            }
            else
            {
                CursorManager.Dequeue(CursorStyle.SizeAll);
            }
        }

        #endregion

        #region 选中item发生改变
        private void OnSelectedItemChanged(List<BaseInstance> slctItems)
        {
            // Walks every item on the current page and shows controls only for the videos and
            // audios found in the new selection by reference comparison; unselected ones get their
            // controls hidden, and a null selection hides all. The cost is items times selected,
            // e.g. 20 items and 3 selected means at most 60 comparisons.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                PageInstance pageInst = FileManager.Instance.CurrentFile.CurrentPage;
                List<BaseInstance> items = pageInst.ListItems;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] is ItemVideo)
                    {
                        ItemVideo itemVideo = items[i] as ItemVideo;
                        bool existFlag = false;
                        if (slctItems != null)
                        {
                            for (int j = 0; j < slctItems.Count; j++)
                            {
                                if (items[i] == slctItems[j])
                                {
                                    existFlag = true;
                                    break;
                                }
                            }
                        }
                        itemVideo.SetMediaPlrCtrlsVisible(existFlag);
                    }
                    if (items[i] is ItemAudio)
                    {
                        ItemAudio itemAudio = items[i] as ItemAudio;
                        bool existFlag = false;
                        if (slctItems != null)
                        {
                            for (int j = 0; j < slctItems.Count; j++)
                            {
                                if (items[i] == slctItems[j])
                                {
                                    existFlag = true;
                                    break;
                                }
                            }
                        }
                        // When AudioController is not yet available the update is deferred to
                        // DoShowControlPanel instead of being applied now.
                        if (itemAudio.AudioController)
                        {
                            itemAudio.AudioController.ShowControlPanel(existFlag);
                        }
                        else
                        {
                            Task.CreateTask(DoShowControlPanel(itemAudio, existFlag), true);
                        }
                    }
                }
            }
        }

        private IEnumerator DoShowControlPanel(ItemAudio item, bool itemIsSelected)
        {
            // Two yields give the audio's controller a chance to appear; if it is still absent
            // after them, the selected state is dropped without another attempt.
            yield return null;
            yield return null;
            if (item.AudioController)
            {
                item.AudioController.ShowControlPanel(itemIsSelected);
            }
        }

        #endregion

        #region 切换页(通用)

        /// <summary>
        /// 重置播放器状态
        /// </summary>
        /// <param name="pageInst"></param>
        public void Reset(PageInstance pageInst)
        {
            // Resets every video and stops every audio on the page, including audio marked to play
            // across pages; SwitchPageReset is the variant that spares those during Play.
            if (pageInst != null && pageInst.ListItems != null)
            {
                List<BaseInstance> mediaItems = pageInst.ListItems;
                if (mediaItems != null && mediaItems.Count > 0)
                {
                    for (int i = 0; i < mediaItems.Count; i++)
                    {
                        if (mediaItems[i] is ItemVideo)
                        {
                            ItemVideo video = mediaItems[i] as ItemVideo;
                            if (video != null)
                            {
                                video.Reset();
                            }
                        }
                        else if (mediaItems[i] is ItemAudio)
                        {
                            ItemAudio audio = mediaItems[i] as ItemAudio;
                            if (audio != null)
                            {
                                audio.Stop();
                            }
                        }
                    }
                }
            }
        }

        public void SwitchPageReset(PageInstance pageInst)
        {
            if (pageInst != null && pageInst.ListItems != null)
            {
                List<BaseInstance> mediaItems = pageInst.ListItems;
                if (mediaItems != null && mediaItems.Count > 0)
                {
                    for (int i = 0; i < mediaItems.Count; i++)
                    {
                        if (mediaItems[i] is ItemVideo)
                        {
                            ItemVideo video = mediaItems[i] as ItemVideo;
                            if (video != null)
                            {

                                video.Reset();
                            }
                        }
                        else if (mediaItems[i] is ItemAudio)
                        {

                            ItemAudio audio = mediaItems[i] as ItemAudio;
                            if (audio != null)
                            {
                                // During Play, cross-page audio is skipped so it keeps playing
                                // into the next page; in any other state it is stopped like the
                                // rest.
                                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play
                                    && audio.IsCrossPPTPlay)
                                {
                                    continue;
                                }
                                else
                                {
                                    audio.Stop();
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 进入页面
        /// </summary>
        /// <param name="pageInst"></param>
        public void EnterPage(PageInstance pageInst)
        {
            // Videos are handled only in Play: with auto-run on their loop is turned off, restored
            // later by LeavePage; if the AI is performing a talk, the video only checks full
            // screen and playback waits for MakePlay; otherwise it is pre-played unless an action
            // controls its start, and mobile state is synced. Audio is also handled only in Play:
            // auto-start audio plays unless action-controlled, then is hidden if set to hide when
            // playing, otherwise the page is re-snapshotted.
            if (pageInst != null && pageInst.ListItems != null)
            {
                List<BaseInstance> items = pageInst.ListItems;
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i] is ItemVideo)
                        {
                            ItemVideo video = items[i] as ItemVideo;
                            if (video != null && PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {
                                // 媒体暂停模式时，进入页面非全屏播放
                                if (AutoRunController.Instance.IsUseAutoRun)
                                {
                                    if (video.GetMediaPlrLoop())
                                    {
                                        video.SetMediaPlrLoop(false);
                                        bAutoRunMediaPlrLoopChange = true;
                                    }
                                }
                                if (AITalkingDataManager.Instance.IsPerformTalk(AITalkingDataType.Talk))
                                {
                                    video.CheckFullScreen();
                                    // MakePlay is subscribed once per video on the page; LeavePage
                                    // removes one subscription per video and MakePlay removes one
                                    // when it runs, so leaving the page before the talk ends stops
                                    // these videos from being started later.
                                    AIManager.Instance.OnAISpeakEnd += MakePlay;
                                }
                                else
                                {
                                    // PrePlay is held back when an action on the page is
                                    // responsible for starting this video; OnActionCompletedEvent
                                    // starts it once that action completes.
                                    if (!CheckMediaAutoPlayWichAction(pageInst, video))
                                    {
                                        video.PrePlay();
                                    }
                                    MobileModel.Instance.SyncVideoInfo();
                                }
                            }
                        }
                        else if (items[i] is ItemAudio)
                        {
                            ItemAudio audio = items[i] as ItemAudio;
                            if (audio != null)
                            {
                                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                                {
                                    if (audio.StartType == AudioStartType.auto)
                                    {
                                        if (!CheckMediaAutoPlayWichAction(pageInst, audio))
                                        {
                                            audio.Play();
                                        }
                                    }
                                    if (audio.IsHideWhenPlay)
                                    {
                                        audio.SetActive(false);
                                    }
                                    else
                                    {
                                        SnapshotHelper.SnapshotPage(pageInst);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // 改动挺大，顾相互独立
        private bool CheckMediaAutoPlayWichAction(PageInstance page, BaseInstance item)
        {
            // Returns true only for an auto-start audio or video whose first action on the page
            // has groupId 1; manual-start items, items with no actions and other item types return
            // false. Only actions[0] is examined. EnterPage uses it to hold back auto-play and
            // OnActionCompletedEvent uses it to allow it.
            bool returnValue = false;
            // 已开启手动播放
            bool isAuto = false;
            if (item is ItemAudio)
            {
                isAuto = (item as ItemAudio).ItemDataAudio.StartType == AudioStartType.auto;
            }
            if (item is ItemVideo)
            {
                isAuto = (item as ItemVideo).ItemVideoData.StartSetting == PLAYING_SETTING.AUTO_PLAY;
            }
            if (isAuto)
            {
                // Page页面是否存在媒体播放控制(手动播放、自动结束播放）
                List<ActionData> actions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, page, item);
                if (actions != null && actions.Count > 0 && actions[0].groupId == 1)
                {
                    returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 监听AI播报完成事件
        /// </summary>
        /// <param name="isComplete">是否播报完成</param>
        public void MakePlay(bool isComplete)
        {
            // If the talk finished, auto-start videos on the current page that are not playing are
            // pre-played and mobile state is synced; if it was cut short they are queued in
            // listPlayingVideos so a later resume starts them. The handler unsubscribes itself in
            // every case, also outside Play.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (isComplete)
                {
                    PlayAllPreVideosInPage(FileManager.Instance.CurrentFile.CurrentPage);
                    MobileModel.Instance.SyncVideoInfo();
                }
                else
                {
                    AddAllPreVideoslistPlaying(FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
            AIManager.Instance.OnAISpeakEnd -= MakePlay;
        }

        /// <summary>
        /// 离开页面
        /// </summary>
        /// <param name="pageInst"></param>
        /// <param name="isSwitchToPrev">是否是切换到上一页</param>
        private void LeavePage(PageInstance pageInst, bool isLeavePlay, bool isSwitchToPrev)
        {
            // For each video, PostPlay runs with the switch-effect flag temporarily off, the saved
            // flag is then put back, and videos not flagged to hide are re-activated. For each
            // audio, hide-when-playing audio is re-activated unless isLeavePlay, and audio stops
            // unless it is cross-page and the move is forward. Example: cross-page audio going
            // from page 4 to 5 keeps playing; from 5 to 4 it stops.
            if (pageInst != null && pageInst.ListItems != null)
            {
                List<BaseInstance> items = pageInst.ListItems;
                for (int i = 0; i < items.Count; i++)
                {
                    ItemVideo video = items[i] as ItemVideo;
                    if (video != null)
                    {
                        bool isSwitchEffect = video.ItemVideoData.IsSwitchEffect;
                        // The saved IsSwitchEffect value is restored right after PostPlay, so the
                        // video's stored setting ends up as it was before.
                        video.SetMediaPlrSwitchEffect(false);
                        video.PostPlay();
                        video.SetMediaPlrSwitchEffect(isSwitchEffect);
                        //非隐藏的视频，离开页面显示
                        if (!video.ItemVideoData.bHideWithoutPlaying)
                        {
                            video.SetActive(true);
                        }

                        if (bAutoRunMediaPlrLoopChange)
                        {
                            video.SetMediaPlrLoop(true);
                            bAutoRunMediaPlrLoopChange = false;
                        }

                        AIManager.Instance.OnAISpeakEnd -= MakePlay;
                    }

                    ItemAudio audio = items[i] as ItemAudio;
                    if (audio != null)
                    {
                        ItemAudio aud = items[i] as ItemAudio;
                        if (aud.IsHideWhenPlay && !isLeavePlay)
                        {
                            aud.SetActive(true);
                        }

                        if (!aud.IsCrossPPTPlay || isSwitchToPrev)
                        {
                            aud.Stop();
                        }
                    }
                }
            }
        }
        #endregion

        #region Item创建
        /// <summary>
        /// Item创建处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnItemCreated(object sender, GalroRo.ItemCreatedEventArgs e)
        {
            // Only items created during Play matter, and only active ones with a root object. A
            // video on the current page waits for its movie to load, then DoPlayMedia starts it a
            // yield later if auto-play and a FullScreenMode of 0 triggers SetMediaPlrFullScreen.
            // Auto-start audio on the current page tries Play at once and, if that returns false,
            // retries when its creation completes.
            if (e.Items.Count == 0)
            {
                return;
            }

            if (PPTStateManager.Instance.CurState != FSMStateEnum.Play)
            {
                return;
            }

            foreach (BaseInstance item in e.Items)
            {
                // 判断是否为当前页创建
                PageInstance targetPage = FileManager.Instance.CurrentFile.CurrentPage;
                if (targetPage != null)
                {
                    if (item.Root != null && item.Root.activeSelf)
                    {
                        if (item is ItemVideo)
                        {
                            ItemVideo itemVideo = item as ItemVideo;
                            if (e.Page == targetPage)
                            {
                                // The handler variable is declared before the lambda so the lambda
                                // can remove itself; it detaches only when the player is present
                                // at load completion, making it a one-shot handler.
                                Action loadMovieCompletedAct = null;
                                loadMovieCompletedAct = () =>
                                {
                                    if (itemVideo != null && itemVideo.VideoPlayer != null)
                                    {
                                        // 若存在自动播放并且为自动播放模式时进行播放
                                        Task.CreateTask(DoPlayMedia(itemVideo), true);
                                        if (itemVideo.ItemVideoData.FullScreenMode == 0)
                                        {
                                            itemVideo.SetMediaPlrFullScreen();
                                        }
                                        itemVideo.VideoPlayer.OnLoadMovieCompletedEvent -= loadMovieCompletedAct;
                                    }
                                };
                                itemVideo.VideoPlayer.OnLoadMovieCompletedEvent += loadMovieCompletedAct;
                            }
                            // Every active created video, on the current page or not, is allowed
                            // to go full screen.
                            itemVideo.VideoPlayer.MpCtrl.MediaPlayerView.PlayerPanel.SetCanFullScreen(true);
                        }
                        else if (item is ItemAudio)
                        {
                            // 当前页新建音频进行播放
                            if (e.Page == targetPage)
                            {
                                ItemAudio itemAudio = item as ItemAudio;
                                if (itemAudio.StartType == AudioStartType.auto)
                                {
                                    // 先播放，若未创建成功，先注册OnAudioCreateCompletedCallback
                                    if (!itemAudio.Play())
                                    {
                                        // Same self-removing pattern as the video handler: the
                                        // callback plays the audio once creation completes and
                                        // then detaches, so later creation callbacks do not replay
                                        // it.
                                        UnityEngine.Events.UnityAction AudioCreateCompletedAct = null;
                                        AudioCreateCompletedAct = () =>
                                        {
                                            if (itemAudio != null)
                                            {
                                                itemAudio.Play();
                                                itemAudio.OnAudioCreateCompletedCallback -= AudioCreateCompletedAct;
                                            }
                                        };
                                        itemAudio.OnAudioCreateCompletedCallback += AudioCreateCompletedAct;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 文件操作
        /// <summary>
        /// 切换当前选中文件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SwitchPage(object sender, GalroRo.PageSwitchEventArgs e)
        {
            // 有切页动画,会延时
            if (EnableSwitchPaageControl)
            {
                // Does nothing unless EnableSwitchPaageControl is on. In Play, the previous page's
                // video panels are shown and the new page's videos are prepared with
                // SetVideoShowState false; outside Play the previous page's audio is stopped.
                // Then, if the new page exists, the previous one is cleaned up in order, audio
                // visibility, SwitchPageReset, StopVideosInPage, LeavePage, before EnterPage
                // starts the new page.
                PageInstance curPage = FileManager.Instance.GetPage(e.File, e.CurrentIndex);
                PageInstance prePage = FileManager.Instance.GetPage(e.File, e.LastIndex);

                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    // 上一页显示视频
                    if (prePage != null && prePage.ListItems != null)
                    {
                        SetVideoShowState(prePage.ListItems, true);
                    }
                    // 先显示视频，再选看当前页 视频
                    if (curPage != null && curPage.ListItems != null)
                    {
                        SetVideoShowState(curPage.ListItems, false);
                    }
                }
                else
                {
                    this.StopAudiosInPage(prePage);
                }

                if (curPage != null)
                {
                    if (prePage != null)
                    {
                        // With isSwitchPrePage false this re-activates the old page's audio items:
                        // all of them in Edit, and in Play only those hidden while playing.
                        SetPageAudioState(prePage, false);
                        SwitchPageReset(prePage);
                        StopVideosInPage(prePage);
                        LeavePage(prePage, false, false);
                    }
                    EnterPage(curPage);
                }
            }
        }

        /// <summary>
        /// 切换文件开始事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnFileSwitchStart(object sender, GalroRo.FileSwitchEventArgs e)
        {
            // 关闭文件时停止所有音频
            if (e.OldFile != null)
            {
                // Stops audio and video only on the outgoing file's current page; media on its
                // other pages is not touched here.
                this.StopAudiosInPage(e.OldFile.CurrentPage);
                this.StopVideosInPage(e.OldFile.CurrentPage);
            }
        }

        /// <summary>
        /// 文件切换完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnFileSSwitchCompeleted(object sender, GalroRo.FileSwitchEventArgs e)
        {
            // 切换文件时，如果是打开文件，播放页
            if (e.CurrentFile != null && e.CurrentFile.CurrentPage != null)
            {
               // As in OnStateTransition, page entry is skipped while a page animation is active.
               if( PageAnimationManager.Instance.CurrentPageAnimation == null)
                    EnterPage(e.CurrentFile.CurrentPage);
            }
        }

        #endregion

        #region 播放状态下切换页面

        /// <summary>
        /// 播放状态下切换页面事件
        /// </summary>
        /// <param name="pevPageIndex"></param>
        /// <param name="curPageIndex"></param>
        public void OnPlayStateSwitchPage(int pevPageIndex, int curPageIndex)
        {
            // 先停前一页，后开后一页
            PageInstance prePage = FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, pevPageIndex);
            // Only the outgoing page is handled: LeavePage gets isLeavePlay true, so
            // hide-when-playing audio stays hidden, and isSwitchToPrev true when moving back.
            // Example: from index 5 to 3, cross-page audio on page 5 stops and, in Play, page 3's
            // hide-when-playing audio is deactivated by SetPageAudioState; from 3 to 5 neither
            // happens. No page is entered here.
            if (prePage != null)
            {
                LeavePage(prePage, true, curPageIndex < pevPageIndex);

                if (curPageIndex < pevPageIndex)
                {
                    PageInstance curPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, curPageIndex);
                    if (curPage != null)
                    {
                        SetPageAudioState(curPage, curPageIndex < pevPageIndex);
                    }
                }
            }
        }

        private IEnumerator DoPlayMedia(ItemVideo item)
        {
            // The start setting is read again one yield after the movie load completes, so a video
            // switched away from auto-play in between is not started.
            yield return null;
            if (item.ItemVideoData.StartSetting == PLAYING_SETTING.AUTO_PLAY)
            {
                item.Play();
            }
        }

        /// <summary>
        /// 设置页面音频状态
        /// </summary>
        /// <param name="page"></param>
        /// <param name="isSwitchPrePage"></param>
        private void SetPageAudioState(PageInstance page, bool isSwitchPrePage)
        {
            // In Edit every audio item is activated; otherwise only hide-when-playing audio
            // changes, becoming inactive when isSwitchPrePage is true and active when false, and
            // other audio is left alone.
            if (page != null && page.ListItems != null)
            {
                List<BaseInstance> items = page.ListItems;
                for (int i = 0; i < items.Count; i++)
                {
                    ItemAudio audio = items[i] as ItemAudio;
                    if (audio != null)
                    {
                        ItemAudio aud = items[i] as ItemAudio;
                        FSMStateEnum fsmState = PPTStateManager.Instance.CurState;
                        if (fsmState == FSMStateEnum.Edit)
                        {
                            aud.SetActive(true);
                        }
                        else
                        {

                            if (aud.IsHideWhenPlay)
                            {
                                aud.SetActive(!isSwitchPrePage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Action完成事件
        /// </summary>
        /// <param name="actionData"></param>
        private void OnActionCompletedEvent(ActionData actionData)
        {
            // When an action completes in Play, its item is looked up by itemId in the current
            // file; if that item is auto-start and action-controlled, the same test EnterPage used
            // to hold it back, audio is played and video pre-played. Null actionData, other states
            // or a missing page do nothing.
            if (actionData != null)
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
                    if (page != null && page.ListItems != null)
                    {
                        BaseInstance curItem = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, actionData.itemId);
                        if (CheckMediaAutoPlayWichAction(page, curItem))
                        {
                            if (curItem is ItemAudio)
                            {
                                (curItem as ItemAudio).Play();
                            }
                            if (curItem is ItemVideo)
                            {
                                (curItem as ItemVideo).PrePlay();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 切换到结尾页

        /// <summary>
        /// 切换到结尾页事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSwitchTailPageEvent(object sender, EventArgs e)
        {
            // 切换到尾页时，停止放映中所有文件的音频-->当前文件
            this.StopAudiosInFile();
            //切换到尾页，停止当前播放视频
            StopVideosInPage(FileManager.Instance.CurrentFile.CurrentPage);
        }

        /// <summary>
        /// Leaving the tail page re-enters the current page, so its auto media starts again after
        /// entering the tail page stopped the file's audio and the page's videos.
        /// </summary>
        private void onSwitchLeaveTailPage(object sender, EventArgs e)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                EnterPage(FileManager.Instance.CurrentFile.CurrentPage);
        }

        #endregion

        #region AI交互
        /// <summary>
        /// Speech equal to one of the listed video-control phrases clears pageTemp and leaves media
        /// alone, so the end of that speech resumes nothing. Any other speech during Play pauses
        /// the current page's playing videos, recording them in listPlayingVideos, and remembers
        /// the page; for the localized app-goes-background string the recorded list is also copied
        /// into listPlayingVideosTemp.
        /// </summary>
        private void OnAISpeekStart(string content, float audioLength)
        {
            LogHelper.Log("OnAISpeekStart " + content);
            if (MultiLanguageDef.AIAssistant_Speak_VideoPaused == content ||
                    MultiLanguageDef.AIAssistant_Speak_ResumingVideo == content ||
                    MultiLanguageDef.AIAssistant_Speak_ReplayingVideo == content ||
                    MultiLanguageDef.AIAssistant_Speak_ForwardEndVideo == content ||
                    MultiLanguageDef.AIAssistant_Speak_RewoundBeginVideo == content ||
                    MultiLanguageDef.AIAssistant_MaxVolume_Speak == content ||
                    MultiLanguageDef.AIAssistant_MinVolume_Speak == content
            )
            {
                pageTemp = null;
                return;
            }
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                PausePlayingVideosInPage(FileManager.Instance.CurrentFile.CurrentPage);
                pageTemp = FileManager.Instance.CurrentFile.CurrentPage;

                if (content == MultiLanguageManager.Instance.GetStringByID("AIAssistant_AppGoBackground"))
                {
                    listPlayingVideosTemp.Clear();
                    if (listPlayingVideos.Count > 0)
                        listPlayingVideos.ForEach((ItemVideo i) => listPlayingVideosTemp.Add(i));
                }
            }
        }

        /// <summary>
        /// 智能助手AI开始播报中实现切换动效，取消监听播报结束事件执行单页播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnTransitEffectStart(object sender, EventArgs e)
        {
            // A transition effect during Play forgets the paused page and the paused videos, so
            // OnAISpeekEnd finds pageTemp null and resumes nothing.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                pageTemp = null;
                listPlayingVideos.Clear();
            }
        }

        private void OnAISpeekEnd(bool isComplete)
        {
            // Resumes paused videos only when all hold: Play state, the speech began on the page
            // still showing, the speech completed, and listPlayingVideosTemp is empty. After
            // resuming, listPlayingVideos is cleared; an interrupted speech leaves the list for a
            // later window restore.
            if (SylaTec.PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (pageTemp == FileManager.Instance.CurrentFile.CurrentPage)
                {
                    if (isComplete)
                    {
                        if (listPlayingVideosTemp.Count == 0)
                        {
                            PlayPauseVideosInPage();
                            listPlayingVideos.Clear();
                        }
                    }

                }
            }
        }
        #endregion

        #region 放映相关

        /// <summary>
        /// 停止文件中的所有音频
        /// </summary>
        private void StopAudiosInFile()
        {
            // Stops audio on every page of the current file, including cross-page audio; returns
            // at once when no file is open.
            if (GalroRo.FileManager.Instance.CurrentFile == null) return;
            for (int i = 0; i < GalroRo.FileManager.Instance.CurrentFile.PageCount; i++)
            {
                PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, i);
                if (page != null)
                {
                    this.StopAudiosInPage(page);
                }
            }
        }

        /// <summary>
        /// 停止页面中的所有音频
        /// </summary>
        /// <param name="page"></param>
        private void StopAudiosInPage(PageInstance page)
        {
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemAudio audio = page.ListItems[i] as ItemAudio;
                    if (audio != null)
                    {
                        audio.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// 停止页面中的所有视频
        /// </summary>
        /// <param name="page"></param>
        public void StopVideosInPage(PageInstance page)
        {
            // Stops each video without touching listPlayingVideos, unlike PauseVideosInPage.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if(video != null)
                    {
                        video.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// 暂停页面中的所有视频
        /// </summary>
        /// <param name="page"></param>
        public void PauseVideosInPage(PageInstance page)
        {
            // Pauses every video on the page whatever its state and removes each from
            // listPlayingVideos, so a later PlayPauseVideosInPage does not resume them.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        video.Pause();
                        if (listPlayingVideos.Contains(video))
                        {
                            listPlayingVideos.Remove(video);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 暂停页面中的正在播放的视频
        /// </summary>
        /// <param name="page"></param>
        public void PausePlayingVideosInPage(PageInstance page)
        {
            // Only videos in the mpsPlay state are paused and appended to listPlayingVideos;
            // stopped or already paused videos are left as they are and not recorded.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        MediaPlayStates playStates = video.GetMediaPlayState();
                        if(playStates == MediaPlayStates.mpsPlay)
                        {
                            LogHelper.Log("暂停正在播放视频");
                            video.Pause();
                            listPlayingVideos.Add(video);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 清空正在播放的视频
        /// </summary>
        public void ClearPlayingVideos()
        {
            listPlayingVideos.Clear();
        }

        /// <summary>
        /// 播放页面中的工程播放暂停的视频
        /// </summary>
        public void PlayPauseVideosInPage()
        {
            // Walks listPlayingVideos rather than any page: paused entries are played, entries in
            // mpsNone are pre-played, and entries already playing or in another state are skipped.
            // The list is not cleared here; callers such as OnAISpeekEnd clear it.
            if (listPlayingVideos != null && listPlayingVideos.Count > 0)
            {
                for (int i = 0; i < listPlayingVideos.Count; i++)
                {
                    ItemVideo video = listPlayingVideos[i] as ItemVideo;
                    if (video != null)
                    {
                        MediaPlayStates playStates = video.GetMediaPlayState();
                        if (playStates == MediaPlayStates.mpsPause)
                        {
                            video.Play();
                        }
                        else if (playStates == MediaPlayStates.mpsNone)
                        {
                            // 自动播放，视频已经播放结束(从开头开始暂停播放视频，播放停止后，再回到页面，此状态有AI播报冲突)
                            video.PrePlay();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存视频播放模式（全屏、非全屏）
        /// </summary>
        private void SaveVideosFullScreenMode()
        {
            // With no open file it returns before clearing, so the previous map is kept; otherwise
            // the map is rebuilt from every video on every page of the current file.
            if (GalroRo.FileManager.Instance.CurrentFile == null) return;
            dicVideosPlrFullScreen.Clear();
            for (int i = 0; i < GalroRo.FileManager.Instance.CurrentFile.PageCount; i++)
            {
                PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, i);
                if (page != null && page.ListItems != null)
                {
                    for (int j = 0; j< page.ListItems.Count; j++)
                    {
                        ItemVideo itemMedia = page.ListItems[j] as ItemVideo;
                        if (itemMedia != null)
                        {
                            dicVideosPlrFullScreen.Add(itemMedia, itemMedia.ItemVideoData.FullScreenMode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 重置全屏模式
        /// </summary>
        private void ResetVideosFullScreenMode()
        {
            // Writes the saved mode back to each recorded video through SetMediaPlrFullScreenData;
            // the map is not cleared, so it stays until the next save.
            foreach(ItemVideo itemMedia in dicVideosPlrFullScreen.Keys)
            {
                itemMedia.SetMediaPlrFullScreenData(dicVideosPlrFullScreen[itemMedia]);
            }
        }

        /// <summary>
        /// 播放页面中的有视频
        /// </summary>
        public void PlayAllVideosInPage(PageInstance page)
        {
            // Plays every video not already in mpsPlay, whatever its start setting, and removes it
            // from listPlayingVideos so a later resume pass does not play it again.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        MediaPlayStates playStates = video.GetMediaPlayState();
                        if (playStates != MediaPlayStates.mpsPlay)
                        {
                            video.Play();
                            if (listPlayingVideos.Contains(video))
                            {
                                listPlayingVideos.Remove(video);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据开启 开启播放的视频
        /// </summary>
        /// <param name="page"></param>
        public void PlayAllPreVideosInPage(PageInstance page)
        {
            // The start mode is compared as an int against AUTO_PLAY; only non-playing auto-play
            // videos are pre-played, manual-start ones stay as they are.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        MediaPlayStates playStates = video.GetMediaPlayState();
                        if (playStates != MediaPlayStates.mpsPlay)
                        {
                            if ((int)PLAYING_SETTING.AUTO_PLAY == video.GetMediaPlrStartMode())
                            {
                                video.PrePlay();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将页面中自动播放视频加到暂纯列表
        /// </summary>
        /// <param name="page"></param>
        public void AddAllPreVideoslistPlaying(PageInstance page)
        {
            // Same filter as PlayAllPreVideosInPage, but the videos are queued in
            // listPlayingVideos; PlayPauseVideosInPage later pre-plays them from mpsNone or plays
            // them from mpsPause.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        MediaPlayStates playStates = video.GetMediaPlayState();
                        if (playStates != MediaPlayStates.mpsPlay)
                        {
                            if ((int)PLAYING_SETTING.AUTO_PLAY == video.GetMediaPlrStartMode())
                            {
                                listPlayingVideos.Add(video);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置页面中的有视频为全屏模式
        /// </summary>
        public void SetFullScreenVideoInPage( PageInstance page)
        {
            // Every video on the page is switched to screen mode, with no check of its current
            // mode.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    //非windows窗口模式播放
                    if (video != null)
                    {
                        video.SwitchToScreen();
                    }
                }
            }
        }
        /// <summary>
        /// 设置页面中的有视频为窗口模式
        /// </summary>
        public void SetWindowVideoInPage(PageInstance page)
        {
            // Counterpart of SetFullScreenVideoInPage: every video on the page is switched to
            // window mode.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        video.SwitchToWindows();
                    }
                }
            }
        }
        /// <summary>
        /// 重播页面中的有视频
        /// </summary>
        public void ReplayVideoInPage(PageInstance page)
        {
            // Replays every video on the page, whatever its current state.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        video.Replay();
                    }
                }
            }
        }

        /// <summary>
        /// 获取页面中时间最长视频
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pLAYING_SETTING"></param>
        /// <returns></returns>
        public ItemVideo GetBiggestItem(PageInstance page,PLAYING_SETTING pLAYING_SETTING)
        {
            // Keeps the video with the strictly longest duration among those whose start mode
            // equals the given setting; ties keep the earlier one, and if none is longer than 0
            // the result is null. Example: matching durations 0, 12, 12, 8 return the first 12.
            float time =0;
            ItemVideo retValue = null;
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        if ((int)pLAYING_SETTING== video.GetMediaPlrStartMode())
                        {
                            if (video.GetMediaPlrVideoDuration()>time)
                            {
                                retValue = video;
                                time = video.GetMediaPlrVideoDuration();
                            }
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// 获取页面中时间最长视频
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public ItemVideo GetBiggestItem(PageInstance page)
        {
            // Same longest-duration search over all videos, without filtering by start mode.
            float time = 0;
            ItemVideo retValue = null;
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                            if (video.GetMediaPlrVideoDuration() > time)
                            {
                                retValue = video;
                                time = video.GetMediaPlrVideoDuration();
                            }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// 快进页面中的视频
        /// </summary>
        public void ForwardVideoInPage(PageInstance page,UnityAction<ItemVideo, bool> toEnd)
        {
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        // Each video moves forward by the fixed 15000f step; video is declared
                        // inside the loop, so each callback reports its own video to toEnd
                        // together with the bool Forward passes back.
                        video.Forward(15000f, (bool ret) => { toEnd(video, ret); });
                    }
                }
            }
        }

        /// <summary>
        /// 快退页面中的视频
        /// </summary>
        public void BackwardVideoInPage(PageInstance page, UnityAction<ItemVideo,bool> toStart)
        {
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        // Same per-video callback pattern as ForwardVideoInPage, stepping back by
                        // 15000f and reporting through toStart.
                        video.Backward(15000f, (bool ret) => { toStart(video, ret); });
                    }
                }
            }
        }
        /// <summary>
        /// 暂停页面中的有可以暂停的音频
        /// </summary>
        /// <param name="page"></param>
        private void PausePlayingAudiosInPage(PageInstance page)
        {
            // Only audio in the playing state is paused and recorded for PlayPauseAudiosInPage;
            // other audio is left alone.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemAudio audio = page.ListItems[i] as ItemAudio;
                    if (audio != null)
                    {
                        ItemAudio.AudioPlayBackState playState = audio.GetPlayState();
                        //正在播放可暂停
                        if (playState == ItemAudio.AudioPlayBackState.playing)
                        {
                            audio.Pause();
                            listPlayingAudios.Add(audio);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 播放最小化时暂停的音频
        /// </summary>
        private void PlayPauseAudiosInPage()
        {
            // Plays every recorded audio without checking its current state; the list is left
            // unchanged.
            if (listPlayingAudios != null && listPlayingAudios.Count > 0)
            {
                foreach (ItemAudio item in listPlayingAudios)
                {
                    item.Play();
                }
            }
        }
        /// <summary>
        /// 播放页面中的视频
        /// </summary>
        /// <param name="page"></param>
        private void PlayVideosInPage(PageInstance page)
        {
            // Plays only videos whose MediaMode is STOP_ENDFRAME; all others on the page are left
            // as they are.
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null &&
                        video.ItemVideoData.MediaMode == MEDIA_MODE.STOP_ENDFRAME)
                    {
                        video.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Steps each video's volume up by 0.1 and caps it at 1.0, then tells toTop whether the cap
        /// was reached. Example: 0.95 becomes 1.0 and toTop gets true; 0.5 becomes 0.6 and toTop
        /// gets false.
        /// </summary>
        public void IncreaseVideosVolumeInPage(PageInstance page, UnityAction<ItemVideo, bool> toTop)
        {
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        float videoVolume = video.GetMediaVolume();

                        videoVolume = (videoVolume + 0.1f) <= 1.0f
                                                              ? (videoVolume + 0.1f) : 1.0f;
                        video.SetMediaVolume(videoVolume, true);
                        if (videoVolume == 1.0f)
                        {
                            toTop(video, true);
                        }
                        else
                        {
                            toTop(video, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the increase: volume drops by 0.1 with a floor of 0. Example: 0.05 becomes 0
        /// and toBottom gets true; 0.5 becomes 0.4 and toBottom gets false.
        /// </summary>
        public void ReduceVideosVolumeInPage(PageInstance page, UnityAction<ItemVideo, bool> toBottom)
        {
            if (page != null && page.ListItems != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo video = page.ListItems[i] as ItemVideo;
                    if (video != null)
                    {
                        float videoVolume = video.GetMediaVolume();

                        videoVolume = (videoVolume - 0.1f) >= 0f
                                                                     ? (videoVolume - 0.1f) : 0f;
                        video.SetMediaVolume(videoVolume, true);
                        if (videoVolume == 0f)
                        {
                            toBottom(video, true);
                        }
                        else
                        {
                            toBottom(video, false);
                        }
                    }
                }
            }
        }
        #endregion

        #region 错误处理

        /// <summary>
        /// 视频加载错误
        /// </summary>
        /// <param name="arg0"></param>
        /// <param name="itemVideo"></param>
        private void OnLoadVideoError(Exception arg0, ItemVideo itemVideo)
        {
            // A failed video load shows a generic resource-error alert and logs the exception,
            // then removes the video from its page: ArtificialOperationItem.OnDeleteItem is
            // notified before FileManager.RemoveItem deletes it. If the video belongs to no file
            // or page, only the alert and log happen.
            DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, MultiLanguageDef.COMMON_NOTIFY, MultiLanguageDef.Load_Res_Error, null);
            LogHelper.LogError(arg0);
            FileInstance fileInstance = FileManager.Instance.GetFileByItem(itemVideo);
            if (fileInstance != null)
            {
                PageInstance pageInstance = fileInstance.GetPageByItem(itemVideo);
                if(pageInstance != null)
                {
                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItem(fileInstance, pageInstance, itemVideo);
                    FileManager.Instance.RemoveItem(fileInstance, pageInstance, itemVideo);
                }
            }
        }

        /// <summary>
        /// 音频加载错误
        /// </summary>
        /// <param name="arg0"></param>
        /// <param name="itemAudio"></param>
        private void OnLoadAudioError(Exception arg0, ItemAudio itemAudio)
        {
            // Same handling as for a failed video load: alert, log, then delete notification and
            // removal of the audio when its file and page can be found.
            DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, MultiLanguageDef.COMMON_NOTIFY, MultiLanguageDef.Load_Res_Error, null);
            LogHelper.LogError(arg0);
            FileInstance fileInstance = FileManager.Instance.GetFileByItem(itemAudio);
            if (fileInstance != null)
            {
                PageInstance pageInstance = fileInstance.GetPageByItem(itemAudio);
                if (pageInstance != null)
                {
                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItem(fileInstance, pageInstance, itemAudio);
                    FileManager.Instance.RemoveItem(fileInstance, pageInstance, itemAudio);
                }
            }
        }
        #endregion
    }
}
