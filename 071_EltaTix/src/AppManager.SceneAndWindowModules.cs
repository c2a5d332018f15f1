/*
 * Holds paired setup and teardown routines for the app's modules: 3D scene, display templates,
 * foreground, UI fitting, window events, window messages, clipboard, settings, input, logging,
 * voice, embedded web items, canvas, video background, quality and post-processing. Most Init
 * methods start singletons or container-resolved services and attach AppManager handlers to their
 * events. Their matching Release methods detach the same handlers and release the services. Most
 * bodies catch and log exceptions, so one failing module does not stop the caller from starting
 * the next. Window, window-message and clipboard setup also record their Release method in
 * _winprocRelectList, and some setups are timed with LogTime.StartRecord/EndRecord.
 */
using Autofac;
using BasicOperation;
using Common;
using EvvoTix;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.Clipboard;
using PriviZo.InputEvent;
using PriviZo.PPTPage;
using PriviZo.UIFitter;
using SmashPlayer;
using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Timers;
    using UnityEngine;

namespace EltaTix
{
	/// <summary>
	/// PPT游戏运行平台入口类。主要服务于PC客户端和在线编辑器调用。
	/// </summary>
    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {
		#region 初始化
		#region 延迟初始化
		#region 模块初始化
		/// <summary>
		/// StartRecord and EndRecord sit outside the try, so the timing entry is closed even when
		/// AutomatorManager.Initialize throws. The exception is only logged.
		/// </summary>
		void Init_AutomatorModule()
        {
            LogTime.StartRecord("(延迟初始化)U3D测试组件初始化用时");
            {
                try
                {
                    AutomatorManager.Instance.Initialize();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }       
            }
            LogTime.EndRecord();
        }

        /// <summary>
        /// Starts the scene stack in order: image background, texture tasks, camera, event hooks,
        /// data managers, the scene controller, then transition data. The load and track handlers
        /// are attached before PPTSceneController.Initialize runs, so any load event raised during
        /// initialization reaches them.
        /// </summary>
        void Init_PPTSceneModule()
        {
            try
            {
                LogTime.StartRecord("(主线程初始化)场景模块初始化用时");
                {                  
                    ImageBgComponent.ImageScene.Instance.Initialize(AppManager.MainWindowHandle);

                    TextureTaskManager.Instance.Initialize(10);

                    CameraController.Instance.Initialize();

                    PPTSceneController.Instance.OnSceneLoadStart += OnSceneLoadStart;
                    PPTSceneController.Instance.OnSceneLoadCompleted += OnPPTSceneLoadCompleted;
                    SceneTrackController.Instance.OnPageTrackChanged += Instance_OnPageTrackChanged;

                    // The data, resource and theme managers all read from the same folder, e.g.
                    // "<streamingAssets>/Config". The scene controller instead gets the roaming
                    // "Config" folder plus "<streamingAssets>/Config/Scenes", and
                    // OnPPTSceneCreated as its creation callback.
                    string scenariPath = Path.Combine(Application.streamingAssetsPath, "Config");
                    SceneDataManager.Instance.Init(scenariPath);
                    SceneResourceManager.Instance.Init(scenariPath);
                    ThemeManager.Instance.Init(scenariPath);

                    PPTSceneController.Instance.Initialize(Path.Combine(RoamingDirctory, "Config"), Path.Combine(scenariPath, "Scenes"), OnPPTSceneCreated);

                    SceneTransitionCustomizedDataManager.Instance.Init();
                }  
                LogTime.EndRecord();
            }
            catch (Exception e)
            {              
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Mirrors Init_PPTSceneModule and detaches the same three handlers; method-group delegates
        /// compare equal by target and method, so -= finds them. Everything shares one try. If an
        /// early Release throws, the later releases and unsubscriptions in the block are skipped
        /// and only the error is logged.
        /// </summary>
        void Release_PPTSceneModule()
        {
            try
            {
                ImageBgComponent.ImageScene.Instance.Release();              
                TextureTaskManager.Instance.Release();             
                CameraController.Instance.Release();

                PPTSceneController.Instance.OnSceneLoadStart -= OnSceneLoadStart;
                PPTSceneController.Instance.OnSceneLoadCompleted -= OnPPTSceneLoadCompleted;
                SceneTrackController.Instance.OnPageTrackChanged -= Instance_OnPageTrackChanged;
                SceneDataManager.Instance.Release();
                SceneResourceManager.Instance.Release();
                ThemeManager.Instance.Release();

                PPTSceneController.Instance.Release();
                // The track controller is cleared rather than released. It was never initialized
                // in Init_PPTSceneModule, only subscribed to.
                SceneTrackController.Instance.Clear();
                SceneTransitionCustomizedDataManager.Instance.Release();
            }
            catch (Exception e)
            {               
                LogHelper.LogError(e);
            }
        }

		/// <summary>
		/// Unlike its neighbours, this logs through LogHelper.Log and writes only the stack trace,
		/// not the exception message.
		/// </summary>
		void Init_DisplayTemplateModule()
        {
            try
            {
                TemplateController.Instance.Init();
            }
            catch (Exception ex)
            {
                LogHelper.Log("## Uni Output ## cls:AppManager func:Init_DisplayTemplateModule info: Init DisplayTemplate Module Exception !! " + ex.StackTrace);
            }
        }

        void Release_DisplayTemplateModule()
        {
        }

		/// <summary>
		/// ForegroundControl comes from the Autofac container rather than a static Instance.
		/// Release_Foreground resolves the type again, so the pair only targets one object if the
		/// container hands back the same instance each time.
		/// </summary>
		void Init_Foreground()
		{
			try
			{
				LogTime.StartRecord("(延迟初始化)前景装饰初始化用时");
				{
					ForegroundControl foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();  
					foregroundControl.Init();
				}
				LogTime.EndRecord();
			}
			catch (Exception e)
			{
				LogHelper.LogError(e);
			}
		}
		void Release_Foreground()
		{
			try
			{
			    var ins = DependencyInjection.Container.Resolve<ForegroundControl>();
				ins.Release();
			}
			catch (Exception e)
			{
				LogHelper.LogError(e);
			}
		}

		void Init_UIFitter()
		{
			try
			{
				LogTime.StartRecord("(延迟初始化)窗口比例管理初始化用时");
				{
					UIFitterGroupManager.Instance.Init();//窗口比例管理
				}
				LogTime.EndRecord();
			}
			catch (Exception e)
			{
				LogHelper.LogError(e);
			}
		}

        /// <summary>
        /// Measures how long the release takes in seconds with realtimeSinceStartup and writes it
        /// through UnityEngine.Debug.Log instead of LogHelper.
        /// </summary>
        void Release_UIFitter()
        {
            try
            {
                float time = UnityEngine.Time.realtimeSinceStartup;

                UIFitterGroupManager.Instance.Release();

                UnityEngine.Debug.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release_UIFitter info: release UIFitterGroupManager module time " + (UnityEngine.Time.realtimeSinceStartup - time));
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        #endregion

        #region 不延迟初始化
        #region 窗口-模块
        /// <summary>
        /// Hooks the app-closed and cursor-changed window events to AppManager handlers.
        /// Registering Release_WndModule sits outside the try, so it is recorded even if hooking
        /// the events threw.
        /// </summary>
        void Init_WndModule()
        {
            try
            {
                WindowController.Instance.RegisterAppClosedEvent(OnTerminateCloseApplication);
                WindowController.Instance.RegisterWndCursorChangedEvent(OnWinWindowCursurChange);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }           
            
            // A new delegate built from the same method on the same instance compares equal, so
            // Contains stops a repeated Init from adding Release_WndModule twice.
            if (!_winprocRelectList.Contains(Release_WndModule))
            {
                _winprocRelectList.Add(Release_WndModule);
            }
        }

        /// <summary>
        /// Has no try of its own, so an exception from WindowController reaches the caller.
        /// </summary>
        void Release_WndModule()
        {
            float time = UnityEngine.Time.realtimeSinceStartup;

            WindowController.Instance.RemoveAppClosedEvent(OnTerminateCloseApplication);
            WindowController.Instance.RemoveWndCursorChangedEvent(OnWinWindowCursurChange);

            LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release_WndModule info: release wnd module time " + (UnityEngine.Time.realtimeSinceStartup - time));
        }
        #endregion

        /// <summary>
        /// Builds three WM_COPYDATA handlers, each tagged with its own ExUserID, and adds them to
        /// WndProcController. It then hooks the native window procedure of hwnd through
        /// WinMsgHandler. General messages, minimize and restore are routed to WndProcController's
        /// static handlers.
        /// </summary>
        void Init_WndProc(IntPtr hwnd)
        {
            try
            {
                WndCopyDataFileOpenHandler OFCopyDataHandler = new WndCopyDataFileOpenHandler();
                OFCopyDataHandler.ExUserID = 2004;
                // This handler ignores both the id and the payload and always calls
                // OnLauncherListen with an empty string.
                OFCopyDataHandler.RegisterCopyDataEvent((int id, object val) =>
                {
                    OnLauncherListen(string.Empty);
                });
                WndCopyDataLauncherHandler LauncherCopyDataHandler = new WndCopyDataLauncherHandler();
                LauncherCopyDataHandler.ExUserID = 2001;
                // Casts the payload to COPYDATASTRUCT and hands it to _launcher. The
                // null-conditional skips the call when no launcher is set.
                LauncherCopyDataHandler.RegisterCopyDataEvent((int id, object val) =>
                  {
                      _launcher?.HandleData((COPYDATASTRUCT)val);
                  });
                WndCopyDataDefaultHandler DefaultCopyDataHandler = new WndCopyDataDefaultHandler();
                DefaultCopyDataHandler.ExUserID = 1000;
                // Forwards the payload to whoever subscribed to OnWinProc. With no subscribers,
                // the message is dropped.
                DefaultCopyDataHandler.RegisterCopyDataEvent((int id, object val) =>
                {
                    if (OnWinProc != null)
                    {
                        OnWinProc((COPYDATASTRUCT)val);
                    }
                });
                WndProcController.Instance.AddCopyDataHandler(OFCopyDataHandler);
                WndProcController.Instance.AddCopyDataHandler(LauncherCopyDataHandler);
                WndProcController.Instance.AddCopyDataHandler(DefaultCopyDataHandler);

                // WinMsgHandler is bound to the window before any callback is registered, so the
                // three Register calls below act on that window.
                WinMsgHandler.Init(hwnd);
                WinMsgHandler.OnWindProcDelegate winProcDelegate = new WinMsgHandler.OnWindProcDelegate(WndProcController.OnWinProc);
                WinMsgHandler.RegisterWinProcHandle(winProcDelegate);

                WinMsgHandler.OnWindMiniSizeDelegate winMiniSizeProcDelegate = new WinMsgHandler.OnWindMiniSizeDelegate(WndProcController.OnWinMiniSizeProc);
                WinMsgHandler.RegisterWindMiniSizeHandle(winMiniSizeProcDelegate);

                WinMsgHandler.OnWindRestoreDelegate winRestoreProcDelegate = new WinMsgHandler.OnWindRestoreDelegate(WndProcController.OnWinRestroreProc);
                WinMsgHandler.RegisterWindRestoreHandle(winRestoreProcDelegate);

            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            if (!_winprocRelectList.Contains(Release_WndProc))
            {
                _winprocRelectList.Add(Release_WndProc);
            }
        }

        /// <summary>
        /// Teardown happens only inside the Unity editor. In a player build the method returns
        /// without touching WndProcController or WinMsgHandler, and without logging a time.
        /// </summary>
        void Release_WndProc()
        {
            if (Application.isEditor)
            {
                float time = UnityEngine.Time.realtimeSinceStartup;
                try
                {
                    WndProcController.Instance.Release();
                    WinMsgHandler.release();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release_WndProc info: release wnd Proc module time " + (UnityEngine.Time.realtimeSinceStartup - time));
            }
        }

        /// <summary>
        /// Has no try, so a failure here propagates and skips registering Release_Clipboard. Paste
        /// rules are set up before the manager is bound to the main window, and the paste helper
        /// gets the app's temp directory.
        /// </summary>
        void Init_Clipboard()
        {
            ClipboardPasteRule.Instance.Init();
            ClipboardManager.Instance.Initialize(AppManager.MainWindowHandle);
            ClipboardPaste.Instance.TempDirctory = this.tempDirctory;

            if (!_winprocRelectList.Contains(Release_Clipboard))
            {
                _winprocRelectList.Add(Release_Clipboard);
            }
        }

        /// <summary>
        /// Releases only ClipboardManager. The paste rules and the paste helper set up in
        /// Init_Clipboard are left as they are.
        /// </summary>
        void Release_Clipboard()
        {
            float time = UnityEngine.Time.realtimeSinceStartup;

            ClipboardManager.Instance.Release();

            LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release_Clipboard info: release clipboard module time " + (UnityEngine.Time.realtimeSinceStartup - time));
        }

        /// <summary>
        /// The apply and load-completed handlers are attached before LoadConfig, so a
        /// load-completed event raised by that call is received.
        /// </summary>
        void Init_SettingModule()
        {

            try
            {
                PublicSettingManager.Instance.OnApplyProcessEvent += Instance_OnApplyProcessEvent;
                PublicSettingManager.Instance.OnLoadCompletedEvent += Instance_OnLoadCompletedEvent;

                PublicSettingManager.Instance.LoadConfig();

                // On the first run the 3D model temp directory is empty, so a folder is picked and
                // saved, and nothing is deleted. On later runs the saved folder is kept and its
                // contents are cleared at startup.
                if (string.IsNullOrEmpty(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory))
                {
                    #region 3D模型临时目录适配
                    if (PlatformUtility.IsAndroid)
                    {
                        // On Android the folder is "NDTemp" under Unity's temporary cache path.
                        // Elsewhere it is "NDTemp" on the disk reported to have the most free
                        // space.
                        PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory = Path.Combine(Application.temporaryCachePath, "NDTemp");
                    }
                    else
                    {
                        PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory = Path.Combine(ApplicationEnviromentHelper.GetMaxHardDiskFreeSpace(), "NDTemp");
                    }
                    #endregion

                    // Saved right away so the chosen folder is reused on the next launch instead
                    // of being picked again.
                    PublicSettingManager.Instance.SaveConfigToFile();
                }
                else
                {
                    FileIOHelper.DeleteDirectoryContent(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory, true);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Detaches the two handlers attached in Init_SettingModule. The loaded configuration is
        /// left in place.
        /// </summary>
        void Release_SettingModule()
        {
            PublicSettingManager.Instance.OnApplyProcessEvent -= Instance_OnApplyProcessEvent;
            PublicSettingManager.Instance.OnLoadCompletedEvent -= Instance_OnLoadCompletedEvent;
        }

        void Init_InputModule()
        {
            try
            {
                // 响应鼠标左键单击事件
                MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseLeftClickDown);
                // 响应鼠标左键抬起
                MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseLeftClickUp);
                //响应鼠标右键抬起事件
                MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
                // 响应鼠标左键双击事件
                MouseManager.Instance.AddMouseEventListener(EMouseEvent.DoubleClick, EMouseKey.Left, OnMouseDoubleClick);

                // Middle-button movement goes to the general mouse listener rather than a
                // dedicated handler.
                MouseManager.Instance.AddMouseEventListener(EMouseEvent.Moving, EMouseKey.Middle, OnGeneralMouseEventListener);
                
                //绑定键盘事件分发控制器事件
                KeyboardInputControl.Instance.AddResponseKeyboardTarget(GeneralKeyboardEventListener);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Removal must repeat the exact event, key and handler triples used in Init_InputModule,
        /// or the listener stays attached. There is no try here, so an exception reaches the
        /// caller.
        /// </summary>
        void Release_InputModule()
        {
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseLeftClickDown);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseLeftClickUp);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.DoubleClick, EMouseKey.Left, OnMouseDoubleClick);

            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Moving, EMouseKey.Middle, OnGeneralMouseEventListener);
            
            //移除键盘事件分发控制器事件
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(GeneralKeyboardEventListener);
        }

        /// <summary>
        /// Logs through UnityEngine.Debug first because LogHelper is only set up further down in
        /// this method.
        /// </summary>
        static void Init_LogModule()
        {
            UnityEngine.Debug.Log("Init_LogModule");
            try
            {
                string logParentDir = string.Empty;
                // Editor sessions log under "<AppData>/<productName>Editor" and players under
                // "<AppData>/<productName>", so the two never share log files.
                if (Application.isEditor)
                {
                    logParentDir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        Application.productName + "Editor"
                        );
                }
                else
                {
                    logParentDir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        Application.productName
                        );
                }

                // The log folder is "Log/yanyi" under the chosen parent. dllDir is the folder one
                // level above Unity's data folder.
                var logDirectory = Path.Combine(logParentDir, "Log/yanyi");
                var dllDir = Application.dataPath + "/../";
                LogHelper.Initialize(dllDir, logDirectory, 5);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Loads the voice commands (the user's, or the shipped defaults on a first run); Release stops voice control.
        /// </summary>
        void Init_VoiceModule()
        {
            try
            {
                VoiceControl.VoiceControlDataManager.Instance.LoadFromLocal();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
        }

        void Release_VoiceModule()
        {
            AI.VoiceControlManager.StopControl();
        }

        /// <summary>
        /// Attaches snapshot handlers to the web-item loaded and word-card loaded events.
        /// Release_ItemCefModule removes the same method groups.
        /// </summary>
        void Init_ItemCefModule()
        {
            try
            {
                ItemCefModuleEvent.OnICLoadedEvent.AddListener(OnItemCefLoaded);
                ItemCefModuleEvent.OnICWordCardLoadedEvent.AddListener(OnItemCefWordCardLoaded);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        void Release_ItemCefModule()
        {
            ItemCefModuleEvent.OnICLoadedEvent.RemoveListener(OnItemCefLoaded);
            ItemCefModuleEvent.OnICWordCardLoadedEvent.RemoveListener(OnItemCefWordCardLoaded);
        }

        /// <summary>
        /// Sizes the canvas to leave room for the bottom panel, then keeps it fitted as panels
        /// change, page views change, edit/play state switches and the window resizes. The x offset
        /// is fixed at 0. The y offset is the DlgMain bottom panel height when the dialog exists,
        /// otherwise 0. Both offsets are captured once here and reused by every later resize.
        /// </summary>
        public void Init_CanvasPlugin()
        {
            try
            {
                // The closures below capture dlgMain and pgViewList as shared variables. When
                // enterEditModeAct reassigns dlgMain, the other closures see the new dialog.
                DlgMain dlgMain = null;
                PageViewList pgViewList = null;

                dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                float xOffsetPixel = 0.0f;
                float yOffsetPixel = 0.0f;

                if (dlgMain != null)
                {
                    yOffsetPixel = dlgMain.GetBottomPanelHeight();
                }

                CanvasController.Instance.Initialize(xOffsetPixel, yOffsetPixel);

                // Hiding the edit panel shifts the cached canvas rect by half the panel delta and
                // applies it. The callback stores that rect and resizes the no-page button, which
                // takes y negated. Example: delta 200 with y 100 gives y 0. Showing the panel
                // recomputes the full size from the window instead, dropping the shift.
                Action<float, bool> editPanelChangedAct = (float delta, bool bShow) =>
                {
                    Rect canvasRect = CanvasController.Instance.CacheRect;
                    if (!bShow)
                    {
                        canvasRect.y -= Mathf.Abs(delta * 0.5f);                         
                        CanvasPlugin.CanvasManager.Instance.SetRect(canvasRect.x, canvasRect.y, canvasRect.width, canvasRect.height, () =>
                        {
                            CanvasController.Instance.CacheRect = canvasRect;
                            if (dlgMain != null && dlgMain.BtnNoPage != null)
                            {
                                dlgMain.BtnNoPage.SetSize(canvasRect.x, -canvasRect.y, canvasRect.width, canvasRect.height, dlgMain.DlgMainRectTrans);
                            }
                        });
                    }
                    else
                    {
                        float wndWidth = 0;
                        float wndHeight = 0;
                        // Uses Screen size in the Windows editor and the Win32 window rect in a
                        // Windows player. On any other platform both stay 0.
                        if (Application.platform == RuntimePlatform.WindowsEditor)
                        {
                            wndWidth = Screen.width;
                            wndHeight = Screen.height;
                        }
                        else if (Application.platform == RuntimePlatform.WindowsPlayer)
                        {
                            Rect wndRect = Win32.GetWndRectByUnityRect(AppManager.MainWindowHandle);
                            wndWidth = wndRect.width;
                            wndHeight = wndRect.height;
                        }

                        CanvasController.Instance.ChangeCanvasSize((int)wndWidth, (int)wndHeight, xOffsetPixel, yOffsetPixel, () =>
                          {
                              if (dlgMain != null && dlgMain.BtnNoPage != null)
                              {
                                  canvasRect = CanvasController.Instance.CacheRect;
                                  if (dlgMain != null && dlgMain.BtnNoPage != null)
                                  {
                                      dlgMain.BtnNoPage.SetSize(canvasRect.x, -canvasRect.y, canvasRect.width, canvasRect.height, dlgMain.DlgMainRectTrans);
                                  }
                              }
                          });
                    }                
                };

                // The size argument is never read. Each call re-reads the window size and refits
                // the canvas with the fixed offsets.
                Action<Vector2> pgViewChangedAct = (Vector2 size) =>
                {
                    float wndWidth = 0;
                    float wndHeight = 0;
                    if (Application.platform == RuntimePlatform.WindowsEditor)
                    {
                        wndWidth = Screen.width;
                        wndHeight = Screen.height;
                    }
                    else if (Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        Rect wndRect = Win32.GetWndRectByUnityRect(AppManager.MainWindowHandle);
                        wndWidth = wndRect.width;
                        wndHeight = wndRect.height;
                    }

                    CanvasController.Instance.ChangeCanvasSize((int)wndWidth, (int)wndHeight, xOffsetPixel, yOffsetPixel, () =>
                    {
                        if (dlgMain != null && dlgMain.BtnNoPage != null)
                        {
                            Rect canvasRect = CanvasController.Instance.CacheRect;
                            dlgMain.BtnNoPage.SetSize(canvasRect.x, -canvasRect.y, canvasRect.width, canvasRect.height, dlgMain.DlgMainRectTrans);
                        }

                        // After a resize, the AI role canvas is re-shown only when AIManager is
                        // initialized, its role camera is active and enabled, and it is not
                        // editing.
                        if (AIManager.Instance.IsInit && AIManager.Instance.RoleCamera != null && AIManager.Instance.RoleCamera.isActiveAndEnabled && !AIManager.Instance.IsEditing())
                        {
                            AIManager.Instance.SetRoleCanvasActive(true);
                        }
                    });


                };

                // Fetches DlgMain again because the dialog captured at startup may not have
                // existed yet. The show-button callback is registered on every entry into edit
                // mode. The edit-panel and page-list hooks are set up once, guarded by
                // _dlgCreated.
                Action enterEditModeAct = () =>
                {
                    dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                    if (dlgMain != null && dlgMain.BtnNoPage != null)
                    {
                        dlgMain.BtnNoPage.RegisterShowBtnEvt((bool isShow) =>
                        {
                            Rect canvasRect = CanvasController.Instance.CacheRect;
                            dlgMain.BtnNoPage.SetSize(canvasRect.x, -canvasRect.y, canvasRect.width, canvasRect.height, dlgMain.DlgMainRectTrans);
                        });

                        if (!_dlgCreated)
                        {
                            // Clearing EditPanelEvt before adding leaves this closure as its only
                            // subscriber.
                            dlgMain.EditPanelEvt = null;
                            dlgMain.EditPanelEvt += (float delta, bool bShow) =>
                            {
                                if (editPanelChangedAct != null)
                                {
                                    editPanelChangedAct(delta, bShow);
                                }
                            };

                            pgViewList = UIManager.Instance.GetExistDlg<PageViewList>();
                            if (pgViewList != null)
                            {
                                pgViewList.RegisterPgViewListWidthChanged((Vector2 size) =>
                                {
                                    if (pgViewChangedAct != null)
                                    {
                                        pgViewChangedAct(size);
                                    }
                                });
                            }
                            // Set only when DlgMain was found. If it was missing, the hooks are
                            // tried again on the next entry into edit mode, and
                            // Release_CanvasPlugin resets the flag for the next Init.
                            _dlgCreated = true;
                        }
                    }

                    CanvasController.Instance.LeavePlayMode();
                };

                // Applies the current state once at startup. Later changes arrive through
                // _onStateChangedEvt.
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    if (enterEditModeAct != null)
                    {
                        enterEditModeAct();
                    }
                }
                else
                {
                    CanvasController.Instance.EnterPlayMode();
                }

                TransitionPlayControl.Instance.OnTransitEffectStart += CanvasController.Instance.OnTransitEffectStart;
                TransitionPlayControl.Instance.OnTransitEffectAdd += CanvasController.Instance.OnTransitEffectAddComp;
                TransitionPlayControl.Instance.OnTransitEffectCompleted += CanvasController.Instance.OnTransitEffectComplete;
                TransitionPlayControl.Instance.OnTransitEffectEnd += CanvasController.Instance.OnTransitEffectEnd;

                // Stored in a field because each lambda is a separate delegate instance, and
                // Release_CanvasPlugin needs this exact instance to unsubscribe. Null args are
                // ignored, and any state other than Edit enters play mode.
                _onStateChangedEvt = (object sender, StateTransitionEventArgs args) =>
                  {
                      if (args != null)
                      {
                          if (args.CurState == FSMStateEnum.Edit)
                          {
                              if (enterEditModeAct != null)
                              {
                                  enterEditModeAct();
                              }
                          }
                          else
                          {
                              CanvasController.Instance.EnterPlayMode();
                          }
                      }
                  };
                PPTStateManager.Instance.OnStateTransitionChanged += _onStateChangedEvt;

                // The reported width and height are only logged. The refit inside pgViewChangedAct
                // reads the window size again itself.
                _onWndChangedEvt = (int width, int height) =>
                  {
                      UnityEngine.Debug.Log(String.Format(" ## Uni Output ## cls:AppManager func:Init_CanvasPlugin info: current Wnd width:{0} height:{1} ", width, height));
                      if (pgViewChangedAct != null)
                      {
                          pgViewChangedAct(new Vector2(width, height));
                      }
                  };
                WindowController.Instance.RegisterWndSizeChangedEvent(_onWndChangedEvt);

            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Detaches everything Init_CanvasPlugin attached. The null checks cover an Init that threw
        /// before the two handler fields were assigned. The transition handlers are method groups
        /// on CanvasController.Instance, so removal only matches while Instance is the same object
        /// as at Init.
        /// </summary>
        public void Release_CanvasPlugin()
        {
            try
            {
                _dlgCreated = false;

                TransitionPlayControl.Instance.OnTransitEffectStart -= CanvasController.Instance.OnTransitEffectStart;
                TransitionPlayControl.Instance.OnTransitEffectAdd -= CanvasController.Instance.OnTransitEffectAddComp;
                TransitionPlayControl.Instance.OnTransitEffectCompleted -= CanvasController.Instance.OnTransitEffectComplete;
                TransitionPlayControl.Instance.OnTransitEffectEnd -= CanvasController.Instance.OnTransitEffectEnd;

                if (_onStateChangedEvt != null)
                    PPTStateManager.Instance.OnStateTransitionChanged -= _onStateChangedEvt;

                if (_onWndChangedEvt != null)
                    WindowController.Instance.RemoveWndSizeChangedEvent(_onWndChangedEvt);

                CanvasController.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Queues the page lookup and snapshot through Loom, so they run on the main thread
        /// whatever thread raises the load event. The try only covers queuing; an exception inside
        /// the queued work is not caught here.
        /// </summary>
        private void OnItemCefLoaded(ItemCefWeb itemCefWeb)
        {
            try
            {
                // CEFWeb Snapshot
                Loom.QueueOnMainThread(() =>
                {
                    PageInstance Pi = FileManager.Instance.GetPage(itemCefWeb);
                    SnapshotHelper.SnapshotPage(Pi);
                });
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Same flow as OnItemCefLoaded, for word-card items.
        /// </summary>
        private void OnItemCefWordCardLoaded(ItemCefWordCard itemCefWeb)
        {
            try
            {
                // CEFWeb Snapshot
                Loom.QueueOnMainThread(() =>
                {
                    PageInstance Pi = FileManager.Instance.GetPage(itemCefWeb);
                    SnapshotHelper.SnapshotPage(Pi);
                });
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// The timing entry is closed even when VideoBgPageManger.Init throws, because StartRecord
        /// and EndRecord sit outside the try.
        /// </summary>
        void Init_VideoBG()
        {
            LogTime.StartRecord("(延迟初始化)视频背景初始化用时");
            {
                try
                {
                    VideoBgPageManger.Init();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
            LogTime.EndRecord();
        }

        /// <summary>
        /// No try here, so a failure in VideoBgPageManger.Release reaches the caller.
        /// </summary>
        void Release_VideoBG()
        {
            VideoBgPageManger.Release();
        }

        void Init_QualityManager()
        {
            LogTime.StartRecord("(延迟初始化)画质初始化用时");
            {
                try
                {
                    // QualityManager is resolved from the container and initialized with the
                    // roaming directory.
                    DependencyInjection.Container.Resolve<SylaTec.QualityManager>().Init(RoamingDirctory);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }         
            LogTime.EndRecord();
        }

        /// <summary>
        /// Starts post-processing and adds its scene camera to the cameras managed for culling
        /// masks. It then follows edit/play state changes and the transition start, mid and
        /// completed events; completed is wired to OnTransitionEffectEnd. A failure logs only the
        /// stack trace. EndRecord sits outside the try, so the timing entry is closed either way.
        /// </summary>
        void Init_PostprocessingModule()
        {
            LogTime.StartRecord("(主线程初始化)镜头后处理功能初始化用时");
            try
            {
                EltaTix.PostProcessing.PostProcessingController.Instance.Initialize();
                SylaTec.CameraManager.AddCullingMaskCamera(EltaTix.PostProcessing.PostProcessingController.Instance.SceneCam);
                PPTStateManager.Instance.OnStateTransitionChanged += EltaTix.PostProcessing.PostProcessingController.Instance.OnListenStateChange;
                TransitionPlayControl.Instance.OnTransitEffectStart += EltaTix.PostProcessing.PostProcessingController.Instance.OnTransitionEffectStart;
                TransitionPlayControl.Instance.OnTransitEffectMid += EltaTix.PostProcessing.PostProcessingController.Instance.OnTransitionEffectMid;
                TransitionPlayControl.Instance.OnTransitEffectCompleted += EltaTix.PostProcessing.PostProcessingController.Instance.OnTransitionEffectEnd;
            }
            catch (Exception e)
            {
                LogHelper.LogError("## Uni Output ## cls:AppManager func:Init_PostprocessingModule info: init postprocessing failed ! " + e.StackTrace);
            }
            LogTime.EndRecord();
        }
        #endregion

	    #endregion
	    #endregion	
	}
}
