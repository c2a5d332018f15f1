/*
 * Drives a second presenter window during slideshow play: a native window, created through
 * PresenterModeApi on a secondary display, shows thumbnails, the next-slide title and speaker
 * notes while the main window plays on another display. InitModule reads the saved switch and
 * subscribes to file, page, state and crash events. The Play transition, or a file or page-count
 * event during play, calls EnterPresenterWindow, which subscribes a second set of action, media
 * and transition listeners and creates the native window; the Edit transition calls
 * ExitPresenterMode, which removes that set and closes the window. Messages from the native window
 * arrive as JSON through a static callback, are queued to the main thread and dispatched to
 * button, thumbnail, key and menu handlers that drive PlayControl. Handlers share the singleton's
 * fields: the two window handles, the entered flag, the painter flag and the current page's audio
 * and video items used for click hit-testing.
 */
using BasicOperation;
using DG.Tweening;
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using PriviZo.MediaComponent;
using PriviZo.MobileControl;
using PriviZo.Statistic;
using PriviZo.TransitionEffect;
using Newtonsoft.Json;
using QUASABEX.MediaPlayer;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using SylaTec.LO;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using static PriviZo.FlyingText3D.CmdRichText;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using LitJson;

namespace EltaTix
{
    /// <summary>
    /// Reached only through Instance, because the constructor is private; the static callback and
    /// the static StopScreenEffectImmediate reach the fields through that one object.
    /// </summary>
    public class PresenterViewController
    {
        /// <summary>
        /// Setting this changes only the in-memory switch; ReadPresenterModeConfig is what loads it
        /// from PlayerPrefs.
        /// </summary>
        public bool IsUsePresenterView { get=> isUsePresenterView; set => isUsePresenterView = value; }
        /// <summary>
        /// Handle returned by CreatePresenterModeWndByNo; it is IntPtr.Zero when no presenter
        /// window was created, and ExitPresenterMode resets it to zero.
        /// </summary>
        public IntPtr HDCPresWnd { get => hdcPresWnd; }
        /// <summary>
        /// Main play window handle, captured from AppManager in InitModule and zero before that.
        /// </summary>
        public IntPtr HDCMainWnd { get => hdcMainWnd; }
        /// <summary>
        /// The setter also sets the brush button's selected look in the presenter window, so code
        /// that must change the flag without touching the button writes isUsePainter directly, as
        /// Instance_OnPainterStateChanged and DoRevertState do.
        /// </summary>
        public bool IsUsePainter
        {
            set
            {
                isUsePainter = value;
                PresenterModeApi.Instance.SetBtnBrushSelect(hdcPresWnd, isUsePainter);
            }

            get => isUsePainter;
        }
        /// <summary>
        /// Set only when EnterPresenterWindow found a presenter display, cleared by
        /// ExitPresenterMode; handlers branch on it to either open the window or only update its
        /// slide count.
        /// </summary>
        public bool IsEnterPresenterView { get => isEnterPresenterView; }
        /// <summary>
        /// True only while OnSwichMonitor runs, since that method sets and clears it in the same
        /// call.
        /// </summary>
        public bool IsSwichMointor { get => isSwichMointor; }
        /// <summary>
        /// Lets a single-display machine open the presenter window; EnterPresenterWindow clears it
        /// as soon as more than one display is found.
        /// </summary>
        public bool IsForceUsePresenter { get => isForceUsePresenterView; }
        /// <summary>
        /// Next click-triggered action after the last completed one, or the play data matched to a
        /// reverted action; ExitPresenterMode sets it back to null.
        /// </summary>
        public PlayActionData ReferActionData { get => referActionData; set => referActionData = value; }
        /// <summary>
        /// Raised first by StartScreenEffect, before editing is disabled and the fade begins.
        /// </summary>
        public Action OnScreenEffectStartEvent
        {
            get => onScreenEffectStartEvent;
            set => onScreenEffectStartEvent = value;
        }

        /// <summary>
        /// Raised by StopScreenEffectImmediate after page, brush and editing state are restored,
        /// and only when an effect was active.
        /// </summary>
        public Action OnScreenEffectCompletedEvent
        {
            get => onScreenEffectCompletedEvent;
            set => onScreenEffectCompletedEvent = value;
        }

        /// <summary>
        /// Double-checked lock: the outer test skips locking once the instance exists, and the
        /// inner test stops two threads that both passed the outer test from each creating one.
        /// </summary>
        public static PresenterViewController Instance
        {
            get {
				if (_instace == null)
				{
					lock (locker)
					{
						if (_instace == null)
						{
							_instace = new PresenterViewController();
						}
					}
				}
				return _instace;
			}
        }

        /// <summary>
        /// Private so that Instance is the only way to get the controller.
        /// </summary>
        private PresenterViewController()
        {
        }
        private IntPtr hdcPresWnd = IntPtr.Zero;
        private IntPtr hdcMainWnd = IntPtr.Zero;
        private bool isUsePainter = false;
        private bool isEnterPresenterView = false;
        private bool isSwichMointor = false;
        bool isForceUsePresenterView = false;
        private PlayActionData referActionData = null;
        //演示者模式开关
        private bool isUsePresenterView = false;
        /// <summary>
        /// Style restored when play ends; it starts as maximized and only OnWindowModeChangeNotify
        /// updates it.
        /// </summary>
        private WStyle curentWindowStyle = WStyle.MAXSIZE;
        /// <summary>
        /// Kept by OnWindowSytleChanage so that SetPlayWindowShow can bring a minimized main window
        /// back to full screen before a monitor swap.
        /// </summary>
        private bool isWindowMin = false;
        /// <summary>
        /// Audio and video items of the current page, hit-tested by OnMediaAreaClick; rebuilt on
        /// page switch and thumbnail requests, extended when items are created, and emptied on exit
        /// and release.
        /// </summary>
        private List<BaseInstance> curPageMedias = new List<BaseInstance>();
        private Action onScreenEffectStartEvent = null;

        private Action onScreenEffectCompletedEvent = null;

        /// <summary>
        /// Static field assigned in InitModule and passed to CreatePresenterModeWndByNo, so the
        /// same delegate object stays referenced for as long as the class is loaded.
        /// </summary>
        private static PresenterModeApi.PresenterCallbackDelegate PresenterCallback;

        #region 初始化和  释放
		/// <summary>
		/// Used only for the lock in Instance.
		/// </summary>
		private static object locker = new object();

		private static PresenterViewController _instace = null;

		/// <summary>
		/// Must run before any show: it sets hdcMainWnd, calls PresenterModeApi.Load, sets the
		/// native log folder and assigns PresenterCallback, and EnterPresenterWindow uses all of
		/// these. The subscriptions made here last for the module's life and ReleaseModule removes
		/// them.
		/// </summary>
		public void InitModule()
        {
            // Read first, so handlers subscribed below already see the saved switch when they
            // fire.
            ReadPresenterModeConfig();
            hdcMainWnd = AppManager.MainWindowHandle;
            MonitorSetControl.Instance.Init();
            PresenterModeApi.Instance.Load();
            // ApplicationData is the per-user roaming folder; the relative log path is appended
            // with Windows separators.
            string logDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            logDir += "\\YanYi\\Log\\PresenterMode";
            PresenterModeApi.Instance.SetLogDir(logDir);
            // Assigned before any window can be created, because EnterPresenterWindow hands this
            // field to the native side.
            PresenterCallback = OnPresenterEvent;
            LOParseManager.Instance.OnParsePageNumberCompletedEvent += Instance_OnParsePageNumberEvent;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
            PPTStateManager.Instance.OnStateTransitionChanged += OnInstanceStateTransition;
            CrashManager.Instance.OnApplicationCrash += Instance_OnApplicationCrash;
            WindowController.Instance.RegisterWndStyleChangedEvent(OnWindowModeChangeNotify);
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            LOParseManager.Instance.OnParsePageCompletedEvent += OnParsePageItemsCompleted;
            PainterManager.Instance.OnPainterStateChanged += Instance_OnPainterStateChanged;
        }

		/// <summary>
		/// A missing key defaults to on. A stored string of exactly "True" or "true" turns
		/// presenter mode on, and any other value, such as "TRUE" or "1", turns it off.
		/// </summary>
		public void ReadPresenterModeConfig()
        {
            if (PlayerPrefs.HasKey("IsUsePresenterView")) {
                string usePresenter =PlayerPrefs.GetString("IsUsePresenterView");
                if (String.Equals(usePresenter, "True")||String.Equals(usePresenter, "true")) {
                    isUsePresenterView = true;
                }
                else
                {
                    isUsePresenterView = false;
                }
            }
            else
            {
                isUsePresenterView = true;
            }
        }

        /// <summary>
        /// Unsubscribes the InitModule handlers and then exits with isForce true. That skips the
        /// screen-effect release, the display revert and the window move, but still drops the
        /// play-time listeners and closes the native window.
        /// </summary>
        public void ReleaseModule()
        {
            curPageMedias.Clear();
            MonitorSetControl.Instance.Release();
            LOParseManager.Instance.OnParsePageNumberCompletedEvent -= Instance_OnParsePageNumberEvent;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnInstanceStateTransition;
            CrashManager.Instance.OnApplicationCrash -= Instance_OnApplicationCrash;
            WindowController.Instance.RemoveWndStyleChangedEvent(OnWindowModeChangeNotify);
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            LOParseManager.Instance.OnParsePageCompletedEvent -= OnParsePageItemsCompleted;
            // curentWindowStyle is passed by reference, but with isForce true ExitPresenterMode
            // never writes to it.
            ExitPresenterMode(ref curentWindowStyle, true);
        }
        #endregion
        /// <summary>
        /// Runs when a file's page count is known. During play of the current file with presenter
        /// mode on, it either opens the presenter window or tells the open window the new slide
        /// count, sized to the presenter display.
        /// </summary>
        private void Instance_OnParsePageNumberEvent(FileInstance file, int pageNum)
        {
            if (file != null && file == FileManager.Instance.CurrentFile)
            {
                if (isUsePresenterView)
                {
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {
                        if (!isEnterPresenterView)
                        {
                            // A file that PPTFileRecord already knows by its path does not open
                            // the window from this event.
                            if (PPTFileRecord.Instance.GetFile(file.FilePath) == null)
                            {
                                EnterPresenterWindow(file);
                            }
                        }
                        else
                        {
                            MonitorMsgHandler.ScreenInfo viceWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.PresenterWindow);
                            if (viceWindowInfo != null)
                            {
                                PresenterModeApi.Instance.ReAddSlideCount(hdcPresWnd, pageNum, viceWindowInfo.screenWidth, viceWindowInfo.screenHeight);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same enter-or-resize logic as the page-number handler, but requires a non-empty
        /// file name. When the window is already open it also refreshes the notes for the new
        /// file's current page. Exceptions are logged and go no further than this handler.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            try
            {
                if (e.CurrentFile != null)
                {
                    // 进入演示者模式
                    if (isUsePresenterView)
                    {
                        if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                        {

                            if (!isEnterPresenterView)
                            {
                                if (!string.IsNullOrEmpty(e.CurrentFile.FileName))
                                {
                                    EnterPresenterWindow(e.CurrentFile);
                                }
                            }
                            else
                            {
                                MonitorMsgHandler.ScreenInfo viceWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.PresenterWindow);
                                if (viceWindowInfo != null)
                                {
                                    PresenterModeApi.Instance.ReAddSlideCount(hdcPresWnd, e.CurrentFile.PageCount, viceWindowInfo.screenWidth, viceWindowInfo.screenHeight);
                                    SetNoteContent(e.CurrentFile);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Cls:PresenterViewConroller Func:Instance_OnFileSwitchCompeleted ExceptionInfo:" + ex);
            }
        }

       

        /// <summary>
        /// Only updates the slide count of an already open presenter window; unlike the two file
        /// handlers above, it never opens one. A PageCount of zero passes the check.
        /// </summary>
        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (e.File != null && e.File.PageCount >= 0)
                {
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {

                        // 进入演示者模式
                        if (isUsePresenterView && isEnterPresenterView)
                        {
                            MonitorMsgHandler.ScreenInfo viceWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.PresenterWindow);
                            if (viceWindowInfo != null)
                            {
                                PresenterModeApi.Instance.ReAddSlideCount(hdcPresWnd, e.File.PageCount, viceWindowInfo.screenWidth, viceWindowInfo.screenHeight);
                            }
                        }
                    }
                }
            }
        }

        #region PPT事件响应
        /// <summary>
        /// Unsubscribes itself first, so a later crash report does not run it again, and then
        /// closes the native window if a handle is held.
        /// </summary>
        private void Instance_OnApplicationCrash(object sender, CrashExceptionEventArgs e)
        {
            CrashManager.Instance.OnApplicationCrash -= Instance_OnApplicationCrash;
            if (hdcPresWnd != IntPtr.Zero)
            {
                PresenterModeApi.Instance.ClosePresenterWnd(hdcPresWnd);
            }
        }

        /// <summary>
        /// Play opens the presenter window when it is enabled. With presenter mode off on a
        /// multi-display machine, Play instead stretches the main window to its play display. Edit
        /// clears the shown-page list, exits presenter mode and restores the window style recorded
        /// before play; editor runs skip the window moves.
        /// </summary>
        private void OnInstanceStateTransition(object sender, StateTransitionEventArgs e)
        {
            try
            {
                switch (e.CurState)
                {
                    case FSMStateEnum.None:
                        break;
                    case FSMStateEnum.Play:
                        if (isUsePresenterView)
                        {
                            if (!isEnterPresenterView)
                            {
                                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                                {
                                    EnterPresenterWindow(FileManager.Instance.CurrentFile);
                                }
                            }
                        }//双屏情况下
                        else if (MonitorSetControl.Instance.DisplayNum > 1 && !Application.isEditor)
                        {
                            MonitorMsgHandler.ScreenInfo mainWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.MainPlayWindow);
                            if (mainWindowInfo != null)
                            {
                                // The first move sizes the window to the full target screen; the
                                // second makes it full screen where it now stands, and
                                // the trailing true appears to leave the size unchanged.
                                WinWindow.DoMoveWindow(hdcMainWnd, WStyle.NORMAL, mainWindowInfo.screenLeft, mainWindowInfo.screenTop, mainWindowInfo.screenWidth, mainWindowInfo.screenHeight, 5);
                                WinWindow.DoMoveWindow(hdcMainWnd, WStyle.FULLSCREEN, mainWindowInfo.screenLeft, mainWindowInfo.screenTop, 0, 0, 5, true);
                            }
                            else
                            {
                                LogHelper.Log("Cls:PresenterViewController fun:OnInstanceStateTransition info:mainWindowInfo is null, curPlayMode:" + FSMStateEnum.Play);
                            }
                        }
                        break;
                    case FSMStateEnum.Edit:
                        // Empties the played-page list kept for this show, so the next Play starts
                        // from nothing.
                        PlaySwitch.Instance.ListPageShow.Clear();
                        // Called with isForce false, so the screen effect is released and the
                        // display setting reverted before the window style below is applied.
                        ExitPresenterMode(ref curentWindowStyle, false);
                        if (!Application.isEditor)
                        {
                            // Re-applies the pre-play style at the current position and then shows
                            // the window in that style.
                            WinWindow.DoMoveWindow(hdcMainWnd, curentWindowStyle, 0, 0, 0, 0, 5, true);
                            WindowController.Instance.ShowWnd(curentWindowStyle);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError("cls:presenterViewController func:OnInstanceStateTransition info:" + ex);
            }
        }

        /// <summary>
        /// Subscribed only while the presenter window is open. Before a page is left (e.LastIndex),
        /// that page gets a thumbnail snapshot, but only if it has at least one action.
        /// </summary>
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            FileInstance fileInstance = FileManager.Instance.CurrentFile;
            if (fileInstance != null)
            {
                PageInstance lastPageInstance = FileManager.Instance.GetPage(fileInstance, e.LastIndex);
                if (lastPageInstance != null)
                {
                    List<ActionData> actionDatas = FileManager.Instance.GetActions(fileInstance, lastPageInstance);
                    if (actionDatas != null && actionDatas.Count>0)
                    {
                        SnapshotHandler.SnapshotPage(lastPageInstance);
                    }
                }
            }
        }

        /// <summary>
        /// On each page switch during play with the presenter window open, this syncs the
        /// presenter's page index, rebuilds the clickable media list, snapshots the new page and
        /// refreshes the notes. Whether or not presenter mode is on, it records the zero-based
        /// index in PlaySwitch.ListPageShow.
        /// </summary>
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (e.File != null && e.File.CurrentPage!=null)
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    if (isUsePresenterView)
                    {
                        if (isEnterPresenterView)
                        {
                            // PageViewShowControl counts pages from 1 while FileManager counts
                            // from 0, so page index 2 becomes 3.
                            PageViewShowControl.Instance.CurPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex + 1;
                            // Rebuilt before the snapshot and notes, so a big-image click
                            // afterwards hit-tests this page's media.
                            AddCurPageMediaList();
                            SnapshotHandler.SnapshotPageFullScreen(e.File?.CurrentPage);
                            SetNoteContent(e.File);
                        }
                    }
                    // Contains before Add keeps the list free of duplicates, and the sort keeps it
                    // ascending: visiting pages 0, 3, 1 leaves 0, 1, 3.
                    if (!SylaTec.PlaySwitch.Instance.ListPageShow.Contains(e.File.CurrentPageIndex))
                    {
                        SylaTec.PlaySwitch.Instance.ListPageShow.Add(e.File.CurrentPageIndex);
                        SylaTec.PlaySwitch.Instance.ListPageShow.Sort((x,y)=>x.CompareTo(y));
                    }
                }
            }
        }

        /// <summary>
        /// The notes are refreshed only when the parsed page is still the file's current page,
        /// because SetNoteContent always reads the current page.
        /// </summary>
        private void OnParsePageItemsCompleted(string fileId, string pageID)
        {
            FileInstance file = FileManager.Instance.GetFileById(fileId);
            if (file != null)
            {
                PageInstance page = FileManager.Instance.GetPage(file, pageID);
                if (page != null)
                {
                    if (page == file?.CurrentPage)
                    {
                        SetNoteContent(file);
                    }
                }
            }
        }

        /// <summary>
        /// Only records styles outside a show, and never FULLSCREEN or MINISIZE, so the style
        /// restored after play is one the user picked, not one the show forced.
        /// </summary>
        private void OnWindowModeChangeNotify(WStyle ws)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                if (ws != WStyle.FULLSCREEN && ws != WStyle.MINISIZE)
                {
                    curentWindowStyle = ws;
                }
            }
        }
        #endregion

        #region Presenter PageView回调
        /// <summary>
        /// On reaching the tail page, the brush is hidden and its button disabled, and the notes
        /// pane is emptied with all three style marks off.
        /// </summary>
        private void OnSwitchTailPage(object sender, EventArgs e)
        {
            SetBrushEnableState(false);
            PresenterModeApi.Instance.SetRemarks(hdcPresWnd, string.Empty, false, false, false);
        }

        /// <summary>
        /// On leaving the tail page, the brush button is enabled again (the brush is shown again if
        /// painting was on) and the current page's notes come back.
        /// </summary>
        private void OnSwitchLeaveTailPage(object sender, EventArgs e)
        {
            SetBrushEnableState(true);
            SetNoteContent(FileManager.Instance.CurrentFile);
        }



        /// <summary>
        /// After a successful scene load, one coroutine is queued per page. Each waits a frame,
        /// then takes a full-screen snapshot if its page is current and a plain snapshot otherwise,
        /// so every page gets a thumbnail image. A failed load does nothing.
        /// </summary>
        private void OnSceneLoadComplete(string id, bool isSuccess)
        {
            if (isSuccess)
            {
                FileInstance file = FileManager.Instance.CurrentFile;
                if (file != null)
                {
                    for (int i = 0; i < file.PageCount; i++)
                    {
                        PageInstance page = FileManager.Instance.GetPage(file, i);
                        ND3DPPTCommon.Task.CreateTask(WaitForOneFrameSnap(page));
                    }
                }
            }
        }

        private void OnActionStart(ActionData actionData)
        {
            if(FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
            {
                return;
            }
        }

        /// <summary>
        /// Does nothing while the black background is shown. Otherwise, if the presenter's page
        /// differs from the played page, it first jumps the player to the presenter's page. It then
        /// looks up the next click-triggered action and, when there is one, marks the presenter
        /// page as waiting for it.
        /// </summary>
        private void OnActionCompeleted(ActionData actionData)
        {
            if(!(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage !=null))
            {
                return;
            }
            if (ScreenEffectControl.Instance.IsBlackBackShow)
            {
                return;
            }
            // Example: a presenter index of 4 (one-based) against a current index of 2
            // (zero-based) differs, so the player switches immediately to index 3.
            if (PageViewShowControl.Instance.CurPageIndex - 1 != FileManager.Instance.CurrentFile.CurrentPageIndex)
            {
                PlayControl.Instance.SwitchPageImmediate(PageViewShowControl.Instance.CurPageIndex-1);
            }
            // When there is no next click action, referActionData becomes null and
            // CurPageActionState keeps its previous value.
            if (actionData != null)
            {
                referActionData = PlayActionControl.Instance.GetNextClickPlayAction(actionData);
                if (referActionData != null)
                {
                    PageViewShowControl.Instance.CurPageActionState = CurNPageStateEnum.NextPlayAction;
                }
                LogHelper.Log($"OnActionCompeleted actionName:{actionData.actionTemplateId};referActionData:{referActionData!=null};referActionName:{referActionData?.Action?.actionTemplateId};CurPageIndex:{PageViewShowControl.Instance.CurPageIndex};CurrentPageIndex:{FileManager.Instance.CurrentFile.CurrentPageIndex};CurPageActionState:{PageViewShowControl.Instance.CurPageActionState}");
            }
        }

        /// <summary>
        /// On undoing an action, referActionData is pointed at that action's play data, unless a
        /// one-key action run has completed.
        /// </summary>
        private void OnActionRevert(ActionData actionData)
        {
            if (actionData != null && !PlayActionControl.Instance.IsOneKeyActionComplete)
            {
                referActionData = PlayActionControl.Instance.GetPlayActionData(actionData);
            }
        }

        /// <summary>
        /// Writes the field, not the property, so this event does not update the presenter's brush
        /// button.
        /// </summary>
        private void Instance_OnPainterStateChanged(object sender, PainterStateChangedEventArgs e)
        {
            isUsePainter = e.IsOn;
        }

        /// <summary>
        /// Video play or pause, video end and video resize all refresh the current page's
        /// full-screen snapshot; a null item is ignored.
        /// </summary>
        private void OnPlayOrPauseVideoAction(ItemVideo itemVideo, bool bPlay)
        {
            if (itemVideo != null)
            {
                SnapshotHandler.SnapshotPageFullScreen(FileManager.Instance.CurrentFile?.CurrentPage);
            }
        }

        private void OnPlayMovieCompleted(ItemVideo itemVideo)
        {
            if (itemVideo != null)
            {
                SnapshotHandler.SnapshotPageFullScreen(FileManager.Instance.CurrentFile?.CurrentPage);
            }
        }

        private void OnVideoSizeChangedEvent(ItemVideo itemVideo)
        {
            if (itemVideo != null)
            {
                SnapshotHandler.SnapshotPageFullScreen(FileManager.Instance.CurrentFile?.CurrentPage);
            }
        }

        /// <summary>
        /// Newly created items join the media list; AddMediaList filters out anything that is not
        /// audio or video.
        /// </summary>
        private void Instance_OnItemCreated(object sender, ItemCreatedEventArgs e)
        {
            if (e.Items!=null && e.Items.Count > 0)
            {
                AddMediaList(e.Items);
            }
        }

        /// <summary>
        /// Clears the list and refills it from the current page's items, so the list never holds
        /// media from two pages.
        /// </summary>
        private void AddCurPageMediaList()
        {
            curPageMedias.Clear();
            FileInstance file = FileManager.Instance.CurrentFile;
            PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
            if (file!=null && page != null && page.ListItems!=null && page.ListItems.Count > 0)
            {
                AddMediaList(page.ListItems);
            }
        }

        /// <summary>
        /// Keeps only ItemAudio and ItemVideo and appends them without checking for duplicates.
        /// </summary>
        private void AddMediaList(List<BaseInstance> items)
        {
            if (items == null) throw new ArgumentNullException("items");
            foreach (var item in items)
            {
                if (item is ItemAudio || item is ItemVideo)
                {
                    curPageMedias.Add(item);
                }
            }
        }

        /// <summary>
        /// Hit-tests the click against each media item's screen box, takes the hit with the
        /// smallest local z and toggles it. Playing audio pauses, and audio in any other state
        /// plays; a video in mpsPlay pauses, any other video plays, and a snapshot is queued.
        /// Returns true only when a media item was toggled; an exception is logged and returns the
        /// value set before it.
        /// </summary>
        private bool OnMediaAreaClick(UnityEngine.Vector2 location)
        {
            bool ret = false;
            List<BaseInstance> selectMedias = null;
            try
            {
                selectMedias = new List<BaseInstance>();
                foreach (BaseInstance item in curPageMedias)
                {
                    if(DetectAreaMedia(item, location))
                    {
                        selectMedias.Add(item);
                    }
                }
                LogHelper.Log($"OnMediaAreaClick selectCount:{selectMedias.Count}");
                if(selectMedias.Count > 0)
                {
                    // Sorted ascending by local z, so index 0 has the smallest z; for equal z the
                    // comparer returns 0, and List.Sort does not keep their order.
                    selectMedias.Sort((left, right) =>
                    {
                        if (left.Root.transform.localPosition.z > right.Root.transform.localPosition.z)
                            return 1;
                        else if (left.Root.transform.localPosition.z == right.Root.transform.localPosition.z)
                            return 0;
                        else
                            return -1;
                    });
                    // Only the first item is toggled, even when several overlap the point.
                    if(selectMedias[0] is ItemAudio)
                    {
                        ret = true;
                        ItemAudio itemAudio = selectMedias[0] as ItemAudio;
                        LogHelper.Log("OnMediaAreaClick itemState:" + itemAudio.GetPlayState());
                        if (itemAudio.GetPlayState() == ItemAudio.AudioPlayBackState.playing)
                        {
                            itemAudio.Pause();
                        }
                        else
                        {
                            itemAudio.Play();
                        }
                    }
                    if (selectMedias[0] is ItemVideo)
                    {
                        ret = true;
                        ItemVideo itemVideo = selectMedias[0] as ItemVideo;
                        if (itemVideo.GetMediaPlayState() == MediaPlayStates.mpsPlay)
                        {
                            itemVideo.Pause();
                        }
                        else
                        {
                            itemVideo.Play();
                        }
                        // Deferred a frame through WaitForOneFrameSnap instead of capturing at
                        // once.
                        Task.CreateTask(WaitForOneFrameSnap(FileManager.Instance.CurrentFile?.CurrentPage));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Cls:PresenterController func:OnMediaAreaClick exceptionInfo:" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Gets the item's 2D bounding corners, mirrors their y about Screen.height and tests
        /// whether the point lies strictly inside the resulting box, so a point on an edge misses.
        /// A full-screen video counts as covering the whole screen. Errors are logged and count as
        /// a miss.
        /// </summary>
        private bool DetectAreaMedia(BaseInstance item, UnityEngine.Vector2 location)
        {
            bool ret = false;
            if (item != null)
            {
                try
                {
                    UnityEngine.Vector3[] v = new Vector3[4];
                    List<GameObject> t = new List<GameObject>();
                    t.Add(item.Root);
                    GizmoControlBounds gizmoControlBounds = BasicOperation.GizmoGeneral.GetGizmo2DBounds(t);
                    UnityEngine.Vector2 upperLeft = gizmoControlBounds.upperLeft;
                    UnityEngine.Vector2 upperRight = gizmoControlBounds.upperRight;
                    UnityEngine.Vector2 lowerRight = gizmoControlBounds.lowerRight;
                    UnityEngine.Vector2 lowerLeft = gizmoControlBounds.lowerLeft;
                    LogHelper.Log("DetectAreaMedia upperLeft:" + upperLeft + ";upperRight:" + upperRight
                        + ";lowerRight:" + lowerRight + ";lowerLeft:" + lowerLeft + ";height:" + Screen.height + ";width:" + Screen.width);
                    // Example: with Screen.height 1080, a corner at y 900 becomes 180.
                    upperLeft.y = Screen.height - upperLeft.y;
                    upperRight.y = Screen.height - upperRight.y;
                    lowerRight.y = Screen.height - lowerRight.y;
                    lowerLeft.y = Screen.height - lowerLeft.y;
                    if (item is ItemVideo)
                    {
                        ItemVideo temp = item as ItemVideo;
                        if (temp.GetCurVideoWindowMode() == Window_MODE.FULLSCREEN)
                        {
                            LogHelper.Log("video fullscreen Enter");
                            upperLeft = UnityEngine.Vector2.zero;
                            upperRight = new UnityEngine.Vector2(Screen.width, 0);
                            lowerRight = new UnityEngine.Vector2(Screen.width, Screen.height);
                            lowerLeft = new UnityEngine.Vector2(0, Screen.height);
                        }
                    }
                    float xmin = 0, xmax = 0;
                    // x bounds come from the two top corners only, and y bounds from the two left
                    // corners only. Example: upperLeft (100, 200) and upperRight (500, 200) give
                    // xmin 100 and xmax 500.
                    xmin = upperLeft.x - upperRight.x > 0 ? upperRight.x : upperLeft.x;
                    xmax = upperLeft.x - upperRight.x < 0 ? upperRight.x : upperLeft.x;
                    float ymin = 0, ymax = 0;
                    ymin = upperLeft.y - lowerLeft.y > 0 ? lowerLeft.y : upperLeft.y;
                    ymax = upperLeft.y - lowerLeft.y < 0 ? lowerLeft.y : upperLeft.y;
                    LogHelper.Log("DetectAreaMedia xmin:" + xmin + ";xmax:" + xmax + ";ymin:" + ymin + ";ymax:" + ymax);
                    if (location.x > xmin && location.x < xmax)
                    {
                        if (location.y > ymin && location.y < ymax)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError("DetectAreaMedia insfo:" + e.ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// Play-time window listener: sets isWindowMin on MINISIZE and clears it on any other
        /// style.
        /// </summary>
        private void OnWindowSytleChanage(WStyle e)
        {
            switch (e)
            {
                case WStyle.MINISIZE:
                    if (!isWindowMin)
                    {
                        isWindowMin = true;
                    }
                    break;
                default:
                    if (isWindowMin)
                    {
                        isWindowMin = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// After a page transition finishes, the player is realigned with the presenter's page if
        /// they differ, using the same one-based to zero-based shift as OnActionCompeleted.
        /// </summary>
        private void OnTransitEffectEnd()
        {
            if (PageViewShowControl.Instance.CurPageIndex - 1 != FileManager.Instance.CurrentFile.CurrentPageIndex)
            {
                PlayControl.Instance.SwitchPageImmediate(PageViewShowControl.Instance.CurPageIndex - 1);
            }
        }

        /// <summary>
        /// Callback handed to the native presenter window, carrying a JSON message. All work is
        /// queued onto the main thread through Loom before any Unity or manager call. Each message
        /// goes through the switch below and then through the right-menu and statistics
        /// dispatchers, and each of the three acts only on its own message types.
        /// </summary>
        private static void OnPresenterEvent(string strMsg)
        {
            Loom.QueueOnMainThread(() =>
            {
                LogHelper.Log("cls:PresenterViewController func:OnPresenterEvent info strMsg:" + strMsg);
                // Deserialized with Json.NET into PresenterMsg, whose msg_type selects the branch.
                PresenterMsg Msg = JsonConvert.DeserializeObject<PresenterMsg>(strMsg);
                switch (Msg.msg_type)
                {
                    case MsgType.MsgReqThumbnail:
                        // req_thumb_index is one-based, so a request for 1 fetches page 0.
                        var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, Msg.req_thumb_index-1);
                        if(page != null)
                        {
                            Instance.AddCurPageMediaList();
                            // The media list is rebuilt before the deferred snapshot of the
                            // requested page.
                            ND3DPPTCommon.Task.CreateTask(Instance.WaitForOneFrameSnap(page));
                        }
                        break;
                    case MsgType.MsgWindowClose:
                        // Closing the presenter window ends the show; the Edit transition then
                        // runs ExitPresenterMode.
                        PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                        break;
                    case MsgType.MsgBtnBrush:
                        Instance.OnBrushClick();
                        break;
                    case MsgType.MsgBtnSlideBlack:
                        Instance.OnBlackEffectClick();
                        break;
                    case MsgType.MsgBtnSwitchMonitor:
                        Instance.OnSwichMonitor();
                        break;
                    case MsgType.MsgBtnTaskBar:
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PresenterWindow_ShowHideTaskBar));
                        break;
                    case MsgType.MsgBigLayoutBtnDown:
                        Instance.OnBigLayoutBtnClick(Msg);
                        break;
                    case MsgType.MsgSmallLayoutBtnDown:
                        Instance.OnSmallLayoutBtnClick(Msg);
                        break;
                    case MsgType.MsgItemSelected:
                        Instance.OnBottomItemSelected(Msg);
                        break;
                    case MsgType.MsgWndKeyDown:
                        Instance.OnPresenterWindowKeyDownEvent(Msg);
                        break;
                    case MsgType.MsgBtnPreDown:
                        Instance.OnSwichLastPage();
                        break;
                    case MsgType.MsgBtnNextDown:
                        Instance.OnSwichNextPage();
                        break;
                }
                // Called for every message, not only for those the switch missed; both methods
                // ignore types they do not handle.
                Instance.OnPresenterRightMenu(Msg);
                Instance.OnPresenterOperateStatistic(Msg);
            });
        }

        /// <summary>
        /// 演示者界面右键菜单栏
        /// </summary>
        /// <param name="Msg"></param>
        private void OnPresenterRightMenu(PresenterMsg Msg)
        {
            if(Msg != null)
            {
                switch (Msg.msg_type)
                {
                    case MsgType.MsgMenuPrePage:
                        Instance.OnSwichLastPage();
                        break;
                    case MsgType.MsgMenuNextPage:
                        Instance.OnSwichNextPage();
                        break;
                    case MsgType.MsgMenuPlayOver:
                        PresenterModeApi.Instance.ClosePresenterWnd(Instance.hdcPresWnd);
                        PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                        break;
                }
            }
        }

        /// <summary>
        /// 演示者界面中按钮操作打点
        /// </summary>
        /// <param name="Msg"></param>
        private void OnPresenterOperateStatistic(PresenterMsg Msg)
        {
            if(Msg != null)
            {
                switch (Msg.msg_type)
                {
                    case MsgType.MsgBuryPointRestartTime:
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PresenterWindow_ReClock));
                        break;
                    case MsgType.MsgBuryPointPauseTime:
                        StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PresenterWindow_StartPauseTimer), new Dictionary<string, string>(){{ "operateType", "pause"}});
                        break;
                    case MsgType.MsgBuryPointContinueTime:
                        StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PresenterWindow_StartPauseTimer), new Dictionary<string, string>() { { "operateType", "start" } });
                        break;
                    case MsgType.MsgBuryPointFontPlus:
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PresenterWindow_EnlargeRemarkTextSize));
                        break;
                    case MsgType.MsgBuryPointFontMinus:
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PresenterWindow_ShrinkRemarkTextSize));
                        break;
                }
            }
        }

        #endregion

        #region private方法
        /// <summary>
        /// Opens the presenter window when more than one display exists, or on one display when
        /// forced. It first initialises the screen effect and page view and subscribes the
        /// play-time listeners. It then creates the native window on the presenter display, sets
        /// its title, notes and next-slide title, and moves the main window to the play display.
        /// </summary>
        private void EnterPresenterWindow(FileInstance file)
        {
            bool canEnter = false;
            if (file != null)
            {
                // Example: two displays set canEnter and clear the force flag; one display enters
                // only if the flag is already set; zero displays never enter.
                if (MonitorSetControl.Instance.DisplayNum > 1)
                {
                    isForceUsePresenterView = false;
                    canEnter = true;
                }
                else if (isForceUsePresenterView && MonitorSetControl.Instance.DisplayNum == 1)
                {
                    canEnter = true;
                }
            }
            LogHelper.Log("presenterViewController EnterPresenterWindow isForceUsePresenterView:" + isForceUsePresenterView + ";canEnter:" + canEnter + ";DisplayNum:" + MonitorSetControl.Instance.DisplayNum);
            if (canEnter)
            {
                // curPage is one-based, so current index 0 gives 1.
                int curPage = file.CurrentPageIndex + 1;
                int pageCount = file.PageCount;
                ScreenEffectControl.Instance.InitScreenEffect();
                PageViewShowControl.Instance.Init();
                FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
                PlayControl.Instance.OnSwitchTailPage += OnSwitchTailPage;
                PlayControl.Instance.SwitchLeaveTailPage += OnSwitchLeaveTailPage;
                PPTSceneController.Instance.OnSceneLoadCompleted += OnSceneLoadComplete;
                FileManager.Instance.OnItemCreated += Instance_OnItemCreated;
                TransitionEffectComponent.Instance.OnTransitEffectEndListener += OnTransitEffectEnd;
                ActionModuleEvent.OnActionStartEvent.AddListener(OnActionStart);
                ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompeleted);
                ActionModuleEvent.OnActionRevertEvent.AddListener(OnActionRevert);
                MediaModuleEvent.OnPlayOrPauseVideoAction += OnPlayOrPauseVideoAction;
                MediaModuleEvent.OnPlayMovieCompletedEvent += OnPlayMovieCompleted;
                MediaModuleEvent.VideoSizeChangedCompletedEvent.AddListener(OnVideoSizeChangedEvent);
                WindowController.Instance.RegisterWndStyleChangedEvent(OnWindowSytleChanage);
                // Culture names such as en-US are passed to the native side as en_US.
                string multiLanguage = MultiLanguageDef.CurrentLanguage.Replace("-", "_");
                PresenterModeApi.Instance.SetUILanguage(multiLanguage);
                //获取当前副屏
                MonitorMsgHandler.ScreenInfo viceWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.PresenterWindow);
                // When forced, both the presenter window and, below, the main window use display
                // entry 0.
                if (isForceUsePresenterView)
                {
                    viceWindowInfo = MonitorSetControl.Instance.ListDisplayInfo[0];
                }
                if (viceWindowInfo != null)
                {
                    // If viceWindowInfo is null, no window is created, the handle stays zero and
                    // isEnterPresenterView stays false, so later events call this method again.
                    hdcPresWnd = PresenterModeApi.Instance.CreatePresenterModeWndByNo(5, PresenterCallback, pageCount, curPage, viceWindowInfo.screenLeft, viceWindowInfo.screenTop, viceWindowInfo.screenWidth, viceWindowInfo.screenHeight);
                    // Both thumbnail slots for the current page are set with empty image paths
                    // here.
                    PresenterModeApi.Instance.SetPresenterSubThumbnail(HDCPresWnd, curPage, string.Empty, true, false);
                    PresenterModeApi.Instance.SetPresenterThumbnail(HDCPresWnd, curPage, 0, 0, string.Empty, string.Empty, false);
                    LogHelper.Log(string.Format("CLS:PresenterViewController fun:EnterPresenterWindow CurrentPresenterWindowInfo Index:{0}, LeftCorner_Pos:{1},LeftCorner_TopPos:{2}, screenWidth:{3}, screenHeight:{4}"
                        , MonitorSetControl.Instance.CurrentPresenterWindowIndex, viceWindowInfo.screenLeft, viceWindowInfo.screenTop, viceWindowInfo.screenWidth, viceWindowInfo.screenHeight));
                    isEnterPresenterView = true;
                }
                else
                {
                    LogHelper.Log("cls:PresenterViewController func:EnterPresenterWindow viceWindowInfo is null");
                }

                // Full screen, title and notes are applied only when a native window handle
                // exists.
                if (hdcPresWnd != IntPtr.Zero)
                {
                    PresenterModeApi.Instance.SetFullScreen(hdcPresWnd, true);
                    PresenterModeApi.Instance.SetWndTitle(hdcPresWnd, file?.FileName);
                    SetNoteContent(file);

                }
                // On the last slide with no click actions left, the next-slide title shows the
                // play-end text; otherwise PageViewShowControl picks it from the current page.
                // Example: page 10 of 10 with no pending action shows the end text.
                if (curPage == file.PageCount && !PlayActionControl.Instance.IsPageWithUnPlayAction(file.CurrentPage))
                {
                    PresenterModeApi.Instance.SetNextSlideTitle(Instance.HDCPresWnd, MultiLanguageDef.PresenterTitle_PlayEnd);
                }
                else
                {
                    PageViewShowControl.Instance.SetNextPageTitleShow(file.CurrentPage, string.Empty);
                }
                // The same one-based index that OnSwitchPage keeps in sync.
                PageViewShowControl.Instance.CurPageIndex = curPage;
                MonitorMsgHandler.ScreenInfo mainWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.MainPlayWindow);
                if (isForceUsePresenterView)
                {
                    mainWindowInfo = MonitorSetControl.Instance.ListDisplayInfo[0];
                }
                if (mainWindowInfo != null && !Application.isEditor)
                {
                    LogHelper.Log(string.Format("CLS:PresenterViewController fun:EnterPresenterWindow CurrentPlayWindowInfo Index:{0}, LeftCorner_Pos:{1},LeftCorner_TopPos:{2}, screenWidth:{3}, screenHeight:{4}"
                        , MonitorSetControl.Instance.CurrentPlayWindowIndex, mainWindowInfo.screenLeft, mainWindowInfo.screenTop, mainWindowInfo.screenWidth, mainWindowInfo.screenHeight));
                    // The main window goes to the play display at that display's size in NORMAL
                    // style; it is not made full screen here.
                    WinWindow.DoMoveWindow(hdcMainWnd, WStyle.NORMAL, mainWindowInfo.screenLeft, mainWindowInfo.screenTop, mainWindowInfo.screenWidth, mainWindowInfo.screenHeight, 5, false);
                }
                else
                {
                    LogHelper.Log("cls:PresenterViewController func:EnterPresenterWindow mainWindowInfo is null");
                }
            }
        }

        /// <summary>
        /// Acts only while presenter mode is on and the window is open, and clears
        /// isEnterPresenterView first, so a second call does nothing. With isForce true it skips
        /// the effect release, the display revert and the main-window move. windowStyle is written
        /// only when the move runs, and receives curentWindowStyle. Listener removal, closing the
        /// window outside the editor and the handle and list resets always run.
        /// </summary>
        private void ExitPresenterMode(ref WStyle windowStyle, bool isForce)
        {
            if (isUsePresenterView && isEnterPresenterView)
            {
                isEnterPresenterView = false;
                referActionData = null;
                if (!isForce)
                {
                    ScreenEffectControl.Instance.ReleaseScreenEffect();
                    RevertDisplaySet();
                    MonitorMsgHandler.ScreenInfo mainWindowInfo = MonitorSetControl.Instance.MainMonitorInfo;
                    if (mainWindowInfo != null && !Application.isEditor)
                    {
                        WStyle style = curentWindowStyle;
                        // Moves the main window to the main monitor in NORMAL style, keeping its
                        // size; the caller then applies the returned style.
                        WinWindow.DoMoveWindow(hdcMainWnd, WStyle.NORMAL, mainWindowInfo.screenLeft, mainWindowInfo.screenTop, 0, 0, 5, true);
                        windowStyle = style;
                    }
                    else
                    {
                        LogHelper.Log("Cls:PresenterViewController fun:ExitPresenterMode info:mainWindowInfo is null, curPlayMode:" + FSMStateEnum.Edit);
                    }
                }
                FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
                PlayControl.Instance.OnSwitchTailPage -= OnSwitchTailPage;
                PlayControl.Instance.SwitchLeaveTailPage -= OnSwitchLeaveTailPage;
                PPTSceneController.Instance.OnSceneLoadCompleted -= OnSceneLoadComplete;
                FileManager.Instance.OnItemCreated -= Instance_OnItemCreated;
                TransitionEffectComponent.Instance.OnTransitEffectEndListener -= OnTransitEffectEnd;
                ActionModuleEvent.OnActionStartEvent.RemoveListener(OnActionStart);
                ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompeleted);
                ActionModuleEvent.OnActionRevertEvent.RemoveListener(OnActionRevert);
                MediaModuleEvent.OnPlayOrPauseVideoAction -= OnPlayOrPauseVideoAction;
                MediaModuleEvent.OnPlayMovieCompletedEvent -= OnPlayMovieCompleted;
                MediaModuleEvent.VideoSizeChangedCompletedEvent.RemoveListener(OnVideoSizeChangedEvent);
                WindowController.Instance.RemoveWndStyleChangedEvent(OnWindowSytleChanage);
                PageViewShowControl.Instance.Release();
                if (!Application.isEditor)
                {
                    PresenterModeApi.Instance.ClosePresenterWnd(hdcPresWnd);
                }
                hdcPresWnd = IntPtr.Zero;
                curPageMedias.Clear();
            }
        }

        #region 页面按钮响应
        /// <summary>
        /// Toggles painting from the presenter's brush button. It is ignored while the black
        /// background shows, and on the tail page it only turns painting off. Turning painting on
        /// also changes the main window's z-order; SWP_NOSIZE and SWP_NOMOVE keep its size and
        /// position.
        /// </summary>
        private void OnBrushClick()
        {
            if (ScreenEffectControl.Instance.IsBlackBackShow)
            {
                return;
            }
            if (PlayControl.Instance.IsTailPage)
            {
                Instance.IsUsePainter = false;
            }
            else
            {
                if (!Instance.IsUsePainter)
                {
                    bool ret = MobileControlMgr.Instance.SetPPTBrushOpen(true);
                    WindowsAPI.SetWindowPos(AppManager.MainWindowHandle, -2, 0, 0, 0, 0, WindowsAPI.SWP_NOSIZE | WindowsAPI.SWP_NOMOVE);
                    Instance.IsUsePainter = true;
                }
                else
                {
                    MobileControlMgr.Instance.SetPPTBrushClose();
                    Instance.IsUsePainter = false;
                }
            }
        }

        /// <summary>
        /// Both directions log the same statistic id; PlayControl does the page switch itself.
        /// </summary>
        private void OnSwichNextPage()
        {
            PlayControl.Instance.SwitchNextPage();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Presenter_MiddleButton_SwichPage));
        }

        private void OnSwichLastPage()
        {
            PlayControl.Instance.SwitchLastPage();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Presenter_MiddleButton_SwichPage));
        }

        /// <summary>
        /// Toggles the black screen. On the tail page it only clears the fade mode. While a fade is
        /// still running, a click is ignored. Otherwise it removes a black screen that is showing,
        /// or starts a new one with the brush disabled, and records which of the two happened.
        /// </summary>
        private void OnBlackEffectClick()
        {
            if (PlayControl.Instance.IsTailPage)
            {
                ScreenEffectControl.Instance.IsScreenEffectDieoutMode = false;
            }
            else
            {
                if (!ScreenEffectControl.Instance.IsScreenEffectDieoutMode)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    if (ScreenEffectControl.Instance.IsBlackBackShow)
                    {
                        StopScreenEffectImmediate();
                        dic.Add("ModeType:", "复屏");
                    }
                    else
                    {
                        // Set before StartScreenEffect, because the delayed StopDieoutScreenEffect
                        // acts only while this flag is still true.
                        ScreenEffectControl.Instance.IsScreenEffectDieoutMode = true;
                        Instance.StartScreenEffect();
                        SetBrushEnableState(false);
                        dic.Add("ModeType:", "熄屏");
                    }
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PresenterWindow_BlackScreen),dic);
                }
            }
        }

        /// <summary>
        /// Enabling shows the brush again only if painting was on, and always enables the button.
        /// Disabling hides the brush and unselects and disables the button. DoRevertState writes
        /// the pre-hide flag back one frame later, so a later enable can show the brush again even
        /// if the flag was cleared in between.
        /// </summary>
        private void SetBrushEnableState(bool isEnable)
        {
            if (isEnable)
            {
                if (Instance.IsUsePainter)
                {
                    bool isSucceed = MobileControlMgr.Instance.SetPPTBrushShow();
                    PresenterModeApi.Instance.SetBtnBrushSelect(Instance.hdcPresWnd, true);
                }
                PresenterModeApi.Instance.SetBtnBrushEnabled(Instance.hdcPresWnd, true);
            }
            else
            {
                if (IsUsePainter)
                {
                    bool temp = IsUsePainter;
                    MobileControlMgr.Instance.SetPPTBrushHide();
                    ND3DPPTCommon.Task.CreateTask(DoRevertState(temp));
                }
                PresenterModeApi.Instance.SetBtnBrushSelect(Instance.hdcPresWnd, false);
                PresenterModeApi.Instance.SetBtnBrushEnabled(Instance.hdcPresWnd, false);
            }
        }

        /// <summary>
        /// Waits one frame and then restores the flag through the field, so the brush button's
        /// selected look, just cleared, stays off.
        /// </summary>
        private IEnumerator DoRevertState(bool tempUseMark)
        {
            yield return null;
            isUsePainter = tempUseMark;
        }

        /// <summary>
        /// Swaps the play and presenter display indexes, then moves the main window full screen
        /// onto the new play display and tells the native window to move to the new presenter
        /// display. A minimized main window is restored first.
        /// </summary>
        private void OnSwichMonitor()
        {
            LogHelper.Log(string.Format("CLS:PresenterViewController fun:SwichMonitorBefore CurrentPlayWindowInfo Index:{0}", MonitorSetControl.Instance.CurrentPlayWindowIndex));
            LogHelper.Log(string.Format("CLS:PresenterViewController fun:SwichMonitorBefore CurrentPresenterWindowInfo Index:{0}", MonitorSetControl.Instance.CurrentPresenterWindowIndex));
            isSwichMointor = true;
            SetPlayWindowShow();
            int temp = MonitorSetControl.Instance.CurrentPlayWindowIndex;
            MonitorSetControl.Instance.CurrentPlayWindowIndex = MonitorSetControl.Instance.CurrentPresenterWindowIndex;
            MonitorSetControl.Instance.CurrentPresenterWindowIndex = temp;
            MonitorMsgHandler.ScreenInfo mainWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.MainPlayWindow);
            if (mainWindowInfo != null)
            {
                // A NORMAL move sized to the whole target display comes first, then a FULLSCREEN
                // call at that spot with zero size and the trailing true, the same pair used on
                // the Play transition.
                WinWindow.DoMoveWindow(Instance.hdcMainWnd, WStyle.NORMAL, mainWindowInfo.screenLeft, mainWindowInfo.screenTop, mainWindowInfo.screenWidth, mainWindowInfo.screenHeight, 5, false);
                WinWindow.DoMoveWindow(Instance.hdcMainWnd, WStyle.FULLSCREEN, mainWindowInfo.screenLeft, mainWindowInfo.screenTop, 0, 0, 5, true);
            }
            else
            {
                LogHelper.Log(string.Format("CLS:PresenterViewController fun:OnSwichMonitor Exception Info:mainWindowInfo isNull"));
            }
            MonitorMsgHandler.ScreenInfo viceWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.PresenterWindow);
            if (viceWindowInfo != null)
            {
                PresenterModeApi.Instance.SwitchMonitor(Instance.hdcPresWnd, viceWindowInfo.screenLeft, viceWindowInfo.screenTop, viceWindowInfo.screenWidth, viceWindowInfo.screenHeight);
            }
            else
            {
                LogHelper.Log(string.Format("CLS:PresenterViewController fun:OnSwichMonitor Exception Info:viceWindowInfo is Null"));
            }
            isSwichMointor = false;
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PresenterWindow_SwichDisplay));
            LogHelper.Log(string.Format("CLS:PresenterViewController fun:OnSwichMonitor CurrentPlayWindowInfo Index:{0}, LeftCorner_Pos:{1},LeftCorner_TopPos:{2}, screenWidth:{3}, screenHeight:{4}"
            , MonitorSetControl.Instance.CurrentPlayWindowIndex, viceWindowInfo?.screenLeft, viceWindowInfo?.screenTop, viceWindowInfo?.screenWidth, viceWindowInfo?.screenHeight));
            LogHelper.Log(string.Format("CLS:PresenterViewController fun:OnSwichMonitor CurrentPresenterWindowInfo Index:{0}, LeftCorner_Pos:{1},LeftCorner_TopPos:{2}, screenWidth:{3}, screenHeight:{4}"
            , MonitorSetControl.Instance.CurrentPresenterWindowIndex, mainWindowInfo?.screenLeft, mainWindowInfo?.screenTop, mainWindowInfo?.screenWidth, mainWindowInfo?.screenHeight));
        }

        /// <summary>
        /// Acts only while minimized, and brings the main window back full screen on its play
        /// display.
        /// </summary>
        private void SetPlayWindowShow()
        {
            LogHelper.Log("CLS:PresenterViewController func:SetPlayWindowShow isWindowMin:" + isWindowMin);
            if (isWindowMin)
            {
                MonitorMsgHandler.ScreenInfo mainWindowInfo = MonitorSetControl.Instance.GetDisplayInfo(MonitorSetControl.EnumWindowType.MainPlayWindow);
                if (mainWindowInfo != null)
                {
                    WinWindow.DoMoveWindow(Instance.hdcMainWnd, WStyle.FULLSCREEN, mainWindowInfo.screenLeft, mainWindowInfo.screenTop, 0, 0, 5, true);
                }
            }
        }

        /// <summary>
        /// Handles a click on the presenter's large current-slide image. During a fade it does
        /// nothing, and with the black background shown it only restores the page. Otherwise a hit
        /// on a media item toggles that item. A miss advances the show: on the last slide it shows
        /// the tail page, and on the tail page it ends the show. The statistic is recorded unless
        /// an exception is thrown.
        /// </summary>
        private void OnBigLayoutBtnClick(PresenterMsg Msg)
        {
            try
            {
                if (!ScreenEffectControl.Instance.IsScreenEffectDieoutMode)
                {
                    if (ScreenEffectControl.Instance.IsBlackBackShow)
                    {
                        StopScreenEffectImmediate();
                    }
                    else
                    {
                        Vector2 clickPos = new Vector2(Msg.pos_x, Msg.pos_y);
                        LogHelper.Log("OnBigLayoutBtnClick cliclPos:" + clickPos);
                        bool isPlayMedia = OnMediaAreaClick(clickPos);
                        LogHelper.Log("OnBigLayoutBtnClick MediaPlayResult:" + isPlayMedia.ToString());
                        if (!isPlayMedia)
                        {
                            // curr_thumb_index is one-based, so equal to PageCount means the last
                            // slide, or the tail page after it.
                            if (Msg.curr_thumb_index == FileManager.Instance.CurrentFile.PageCount) //尾页
                            {
                                if (PlayControl.Instance.IsTailPage)
                                {
                                    PresenterModeApi.Instance.ClosePresenterWnd(Instance.hdcPresWnd);
                                    PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                                }
                                else
                                {
                                    // The presenter index is set before advancing, so
                                    // OnActionCompeleted and OnTransitEffectEnd compare against
                                    // the clicked page.
                                    PageViewShowControl.Instance.CurPageIndex = Msg.curr_thumb_index;
                                    // 最后一页大图点击  没有播放出视频 应该显示尾页
                                    PlayControl.Instance.SwitchNextPage();
                                }
                            }
                            else
                            {
                                PageViewShowControl.Instance.CurPageIndex = Msg.curr_thumb_index;
                                PlayControl.Instance.SwitchNextPage();
                            }
                        }
                    }
                }
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Presenter_BigImage_Click));
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Cls:PresenterViewController Func:OnBigLayoutBtnClick ExceptionInfo:" + ex);
            }
        }

        /// <summary>
        /// Same advance-or-end logic as a missed big-image click, but it always stops the screen
        /// effect first and never checks media.
        /// </summary>
        private void OnSmallLayoutBtnClick(PresenterMsg Msg)
        {
            StopScreenEffectImmediate();
            if (Msg.curr_thumb_index == FileManager.Instance.CurrentFile.PageCount) //尾页
            {
                if (PlayControl.Instance.IsTailPage)
                {
                    PresenterModeApi.Instance.ClosePresenterWnd(Instance.hdcPresWnd);
                    PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                }
                else
                {
                    PageViewShowControl.Instance.CurPageIndex = Msg.curr_thumb_index;
                    PlayControl.Instance.SwitchNextPage();
                }
            }
            else
            {
                PageViewShowControl.Instance.CurPageIndex = Msg.curr_thumb_index;
                PlayControl.Instance.SwitchNextPage();
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Presenter_SmallImage_Click));
        }

        /// <summary>
        /// Jumps to a thumbnail picked in the bottom strip. Picking the last slide while on the
        /// tail page steps back one page. Otherwise the page is switched only when the check type
        /// is SubItemChecked: immediately while a transition plays, through FileManager otherwise.
        /// The page is then marked in the page view.
        /// </summary>
        private void OnBottomItemSelected(PresenterMsg Msg)
        {
            StopScreenEffectImmediate();
            ThumbnailItemCheckType selType = (ThumbnailItemCheckType)Msg.selected_thumb_check_type;
            int curIndex = PageViewShowControl.Instance.CurPageIndex;
            // The presenter index is updated before any switch, whether or not a switch follows.
            PageViewShowControl.Instance.CurPageIndex = Msg.selected_thumb_index;
            if (PlayControl.Instance.IsTailPage && Msg.selected_thumb_index == FileManager.Instance.CurrentFile.PageCount)
            {
                PlayControl.Instance.SwitchLastPage();
            }
            else
            {
                // selected_thumb_index is one-based, so thumbnail 3 maps to page index 2.
                var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, Msg.selected_thumb_index - 1);
                if (page != null)
                {
                    if (selType == ThumbnailItemCheckType.SubItemChecked)
                    {
                        if (TransitionPlayControl.Instance.CheckIsPlaying())
                        {
                            PlayControl.Instance.SwitchPageImmediate(Msg.selected_thumb_index - 1);
                        }
                        else {
                            FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, page);
                        }
                        PageViewShowControl.Instance.SetNextPageShowMark(Msg.selected_thumb_index - 1, true);

                    }
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Presenter_BottomThumb_Click));
        }


        /// <summary>
        /// Waits one frame and then snapshots. The current page gets a full-screen capture and
        /// resets the presenter page state to EnterPage; any other page gets a plain snapshot. The
        /// current page is compared after the wait, so a switch during that frame changes which
        /// branch runs.
        /// </summary>
        private IEnumerator WaitForOneFrameSnap(PageInstance page)
        {
            yield return null;
            if (page != null)
            {
                if (page == FileManager.Instance.CurrentFile.CurrentPage)
                {
                    PageViewShowControl.Instance.CurPageActionState = CurNPageStateEnum.EnterPage;
                    SnapshotHandler.SnapshotPageFullScreen(page);
                }
                else
                {
                    SnapshotHandler.SnapshotPage(page);
                }
            }
        }

        /// <summary>
        /// Maps Windows virtual-key codes sent by the presenter window, Enter and the four arrows,
        /// to navigation. Left and up go back, right and down go forward, and Enter goes forward or
        /// ends the show on the tail page; other keys are ignored.
        /// </summary>
        private void OnPresenterWindowKeyDownEvent(PresenterMsg Msg)
        {
            MsgKyeDownType msgDownType = MsgKyeDownType.None;
            switch (Msg.wnd_key_down_msg)
            {
                case 0x0D:
                    msgDownType = MsgKyeDownType.VKEnter;
                    break;
                case 0x25:
                    msgDownType = MsgKyeDownType.VKLeft;
                    break;
                case 0x26:
                    msgDownType = MsgKyeDownType.VKUp;
                    break;
                case 0x27:
                    msgDownType = MsgKyeDownType.VKRight;
                    break;
                case 0x28:
                    msgDownType = MsgKyeDownType.VKDown;
                    break;
                default:
                    msgDownType = MsgKyeDownType.None;
                    break;
            }
            switch (msgDownType)
            {
                case MsgKyeDownType.VKEnter:
                    if (PlayControl.Instance.IsTailPage)
                    {
                        PresenterModeApi.Instance.ClosePresenterWnd(Instance.hdcPresWnd);
                        PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                    }
                    else
                    {
                        PlayControl.Instance.SwitchNextPage();
                    }
                    break;
                case MsgKyeDownType.VKLeft:
                    PlayControl.Instance.SwitchLastPage();
                    break;
                case MsgKyeDownType.VKUp:
                    PlayControl.Instance.SwitchLastPage();
                    break;
                case MsgKyeDownType.VKRight:
                    PlayControl.Instance.SwitchNextPage();
                    break;
                case MsgKyeDownType.VKDown:
                    PlayControl.Instance.SwitchNextPage();
                    break;
            }
        }

        /// <summary>
        /// Rich-text tags are parsed out of the notes, with noteContent updated by reference, and
        /// each bold, italic or underline head tag present turns that style on in the presenter's
        /// notes; with no page the notes pane is cleared.
        /// </summary>
        private void SetNoteContent(FileInstance file)
        {
            bool showMark0Bg = false;
            bool showMark1Bg = false;
            bool showMark2Bg = false;
            string noteContent = string.Empty;
            if (file != null && file.CurrentPage != null)
            {
                noteContent = file.CurrentPage.NoteContent;
                if (!string.IsNullOrEmpty(noteContent))
                {
                    // ParseString comes from the static import of CmdRichText and strips the tags
                    // from noteContent in place.
                    List<TagData> tagData = ParseString(ref noteContent);
                    if (tagData != null && tagData.Count > 0)
                    {
                        foreach (var item in tagData)
                        {
                            // Example: notes with a bold head tag and an underline head tag turn
                            // marks 0 and 2 on and leave mark 1 off.
                            if (item.isHeadTag)
                            {
                                if (item.tagType == RichTextTagType.Bold)
                                {
                                    showMark0Bg = true;
                                }
                                if (item.tagType == RichTextTagType.Italic)
                                {
                                    showMark1Bg = true;
                                }
                                if (item.tagType == RichTextTagType.Underline)
                                {
                                    showMark2Bg = true;
                                }
                            }
                        }
                    }
                }
            }
            PresenterModeApi.Instance.SetRemarks(hdcPresWnd, noteContent, showMark0Bg, showMark1Bg, showMark2Bg);
        }

        /// <summary>
        /// Restores the main monitor choice saved in PlayerPrefs and recomputes the window indexes;
        /// without the key nothing changes.
        /// </summary>
        private void RevertDisplaySet()
        {
            if (UnityEngine.PlayerPrefs.HasKey("currentMainMonitor"))
            {
                MonitorSetControl.Instance.CurrentMainMonitor = UnityEngine.PlayerPrefs.GetInt("currentMainMonitor");
                MonitorSetControl.Instance.SetWinowIndexInfo();
            }
        }

        /// <summary>
        /// Starts the black-screen fade: raises the start event, disables dragging and selection,
        /// shows the black background and camera, saves images before and during the fade, and
        /// queues StopDieoutScreenEffect to finish it after 1.5 seconds.
        /// </summary>
        public void StartScreenEffect()
        {
            if (onScreenEffectStartEvent != null)
            {
                onScreenEffectStartEvent();
            }
            Instance.SetBasicOperateState(false);
            ScreenEffectControl.Instance.SetBackImgShowState(true);
            ScreenEffectControl.Instance.SetCameraShowState(true);
            ScreenEffectControl.Instance.SaveBlackScreenImage();
            ScreenEffectControl.Instance.PlayDieOutScreenEffect();
            ScreenEffectControl.Instance.SaveScreenEffectImage(false);
            ND3DPPTCommon.Task.CreateTask(Instance.StopDieoutScreenEffect());
        }

        /// <summary>
        /// After 1.5 seconds it ends the fade only if dieout mode is still set, and then marks the
        /// presenter's black-screen button selected. If StopScreenEffectImmediate has cleared the
        /// mode in the meantime, it does nothing.
        /// </summary>
        private IEnumerator StopDieoutScreenEffect()
        {
            yield return new WaitForSeconds(1.5f);
            if (ScreenEffectControl.Instance.IsScreenEffectDieoutMode)
            {
                ScreenEffectControl.Instance.IsScreenEffectDieoutMode = false;
                PresenterModeApi.Instance.SetBtnSlideBlackSelect(HDCPresWnd, true);
                ScreenEffectControl.Instance.StopDieOutScreenEffect();
                ScreenEffectControl.Instance.SaveScreenEffectImage(true);
            }
        }

        /// <summary>
        /// Hides the black background and camera, refreshes the current page's snapshot and, on the
        /// tail page, sets the presenter thumbnail to the cached tail image. RefreshThumb is turned
        /// off when the presenter index and played page differ, for example presenter index 5
        /// against current index 2.
        /// </summary>
        private void RebackPPTPage()
        {
            ScreenEffectControl.Instance.SetBackImgShowState(false);
            ScreenEffectControl.Instance.SetCameraShowState(false);
            if (PageViewShowControl.Instance.CurPageIndex != FileManager.Instance.CurrentFile.CurrentPageIndex + 1)
            {
                PageViewShowControl.Instance.RefreshThumb = false;
            }
            SnapshotHandler.SnapshotPageFullScreen(FileManager.Instance.CurrentFile?.CurrentPage);
            if (PlayControl.Instance.IsTailPage)
            {
                string url = Path.Combine(PageViewShowControl.Instance.ThumbCacheFolderPath, string.Format("{0}", "imageTail.png"));
                PresenterModeApi.Instance.SetPresenterThumbnail(hdcPresWnd, PageViewShowControl.Instance.CurPageIndex, 0, 0, url, string.Empty, true);
            }
            ScreenEffectControl.Instance.IsScreenEffectDieoutMode = false;
        }

        /// <summary>
        /// 立刻停止熄屏效果，返回PPT原始状态下的快照
        /// </summary>
        public static void StopScreenEffectImmediate()
        {
            if (ScreenEffectControl.Instance.IsScreenEffectDieoutMode || ScreenEffectControl.Instance.IsBlackBackShow)
            {

                ScreenEffectControl.Instance.IsScreenEffectDieoutMode = false;
                ScreenEffectControl.Instance.StopDieOutScreenEffect();
                Instance.RebackPPTPage();
                Instance.SetBrushEnableState(true);
                Instance.SetBasicOperateState(true);
                if (Instance.OnScreenEffectCompletedEvent != null)
                {
                    Instance.OnScreenEffectCompletedEvent();
                }
            }
        }

        /// <summary>
        /// Turns OperationManager dragging and editor selection off for the black screen and back
        /// on when it ends.
        /// </summary>
        private void SetBasicOperateState(bool isEnable)
        {
            OperationManager.Instance.DragEnabled = isEnable;
            EditorObjectSelection.Instance.SetEnabled(isEnable);
        }

        #endregion



        #endregion
    }
}
