/*
 * Runs AppManager's process lifecycle: startup before the first scene, the launcher handshake that
 * triggers late initialization, hand-off to an already running instance, and teardown of every
 * module. OnApplicationStart runs statically before any scene loads and sets up logging,
 * statistics, command-line parsing and the main window handle in that order. On Windows it may
 * then end the process if ProcessHelper reports an existing one. OnLauncherListen later shows the
 * window, sets up WindowController in play or edit mode, and calls LateInitialize while
 * _lateInitFlag is false. Teardown goes through DoRelease, either directly from OnApplicationQuit
 * or one frame after Release hides the window, and it resets _lateInitFlag so a later launcher
 * message can initialize again.
 */
using Autofac;
using LitJson;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.PostProcessing;
using SylaTec;
using PriviZo;
using PriviZo.ActionComponent;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace EltaTix
{
    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {
        /// <summary>
        /// Detaches the post-processing controller from the state manager and the three
        /// transition-effect events, which are the same handlers it receives state and transition
        /// callbacks through.
        /// </summary>
        public void Release_PostprocessingModule()
        {
            try
            {
                // The controller is released before its handlers are removed. If Release throws,
                // control jumps to the catch and all four subscriptions stay attached.
                PostProcessingController.Instance.Release();

                // Removing a handler that was never added is a no-op for C# events, so this is
                // harmless when setup never subscribed it.
                SylaTec.PPTStateManager.Instance.OnStateTransitionChanged -= 
                    PostProcessingController.Instance.OnListenStateChange;
                SylaTec.TransitionPlayControl.Instance.OnTransitEffectStart -=
                    PostProcessingController.Instance.OnTransitionEffectStart;
                SylaTec.TransitionPlayControl.Instance.OnTransitEffectMid -= 
                    PostProcessingController.Instance.OnTransitionEffectMid;
                SylaTec.TransitionPlayControl.Instance.OnTransitEffectCompleted -=
                    PostProcessingController.Instance.OnTransitionEffectEnd;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, not ex.Message, so the exception type and text
                // do not appear in this entry.
                LogHelper.LogError("## Uni Output ## cls:AppManager func:Release_PostprocessingModule info: release postprocessing failed ! " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Safe to call more than once: the timer is nulled after disposal, so a second call skips
        /// it. The dictionary is cleared only when it holds entries.
        /// </summary>
        public void Release_UpdateModuleTimer()
        {
            if (tCheckUpdate != null)
            {
                tCheckUpdate.Dispose();
                tCheckUpdate = null;
            }

            if (this.UpdateLanguageDic != null && this.UpdateLanguageDic.Count > 0)
                this.UpdateLanguageDic.Clear();
        }

        /// <summary>
        /// Static callback for launcher messages. The msg argument is not read; the method acts
        /// only on MainWindowHandle, _launcher and _lateInitFlag. Example: the handle is zero, the
        /// retry below still finds nothing, and the flag is false, so nothing happens at all.
        /// </summary>
        private static void OnLauncherListen(string msg)
        {
            LogHelper.Log(string.Format("接收到Launcher的消息  演翼主窗口句柄：{0}  是否已经初始化：{1}", MainWindowHandle, _lateInitFlag));
            // The start time is captured on entry, so _initTime covers the window setup below as
            // well as LateInitialize.
            var timesinceStartup = Time.realtimeSinceStartup;
            // The handle can still be zero if the lookup done at startup failed, so the lookup is
            // retried once before deciding what to do.
            if (MainWindowHandle == IntPtr.Zero)
            {
                LogHelper.LogError("Launcher启动演翼时，演翼的窗口句柄为0，查找新的窗口句柄");
                Find_WndHandler();
                LogHelper.LogError("新的窗口句柄为：" + MainWindowHandle);
            }

            if (MainWindowHandle != IntPtr.Zero)
            {
                if (PlatformUtility.IsWindows)
                {
                    var ifshow = true;
                    // A hide flag on the parsed command line suppresses showing the window. With
                    // no launcher or parser, the window is shown.
                    if (_launcher != null && _launcher.CommandsParser != null && _launcher.CommandsParser.CommandParam.hide)
                    {
                        ifshow = false;
                    }
                    if (ifshow)
                    {
                        WindowsAPI.ShowWindow(MainWindowHandle, SHOW_WND_CMD.SW_SHOW);
                    }
                }
                // _lateInitFlag guards a one-time initialization. Once it is set, repeated
                // launcher messages only re-show the window. DoRelease clears it again.
                if (!_lateInitFlag)
                {
                    bool isOpenWithPlayMode = _launcher.LauncherDataHandler.IsOpenWithPlayMode;
                    // Preview mode forces play-mode window setup, whatever the launcher data says.
                    if (RunEnvironment.Instance.PlayModeType == PlayModeType.Preview)
                    {
                        isOpenWithPlayMode = true;
                    }
                    if (isOpenWithPlayMode)
                    {
                        WindowController.Instance.Initialize(MainWindowHandle, true);
                    }
                    else
                    {
                        // In edit mode WindowController is initialized only on Windows, while play
                        // mode initializes it on every platform.
                        if (PlatformUtility.IsWindows)
                        {
                            WindowController.Instance.Initialize(MainWindowHandle, false);
                        }
                    }

                    // The launcher is told setup succeeded before LateInitialize runs, so the
                    // success message does not wait for late initialization to finish.
                    _launcher?.CommandsParser?.SendSetupSuccessMsg();

                    Instance.LateInitialize();
                    Instance._initTime = Time.realtimeSinceStartup - timesinceStartup;


                    LogTime.Log("演翼总的初始化时间", Instance._initTime);
                }
            }
            else
            {
                // With no window handle found, an already initialized app only posts InterfaceLoad
                // to the launcher and does nothing else.
                if (_lateInitFlag)
                {
                    PostMesToLanuch(LauncherPostMessageType.InterfaceLoad);
                }
            }
        }

        #region 生命周期相关的逻辑

        /// <summary>
        /// Unity calls this before the first scene loads, when no AppManager instance exists yet,
        /// which is why the method and all the steps it calls are static. Each step is wrapped in
        /// LogTime start and end records so its duration is logged separately.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnApplicationStart()
        {
            LogHelper.Log(string.Format("Application Start {0}", Time.realtimeSinceStartup));
            Loom.ConcurrentActionCount = 5;
            Loom specialTest = Loom.Current;
            LogTime.StartRecord("(主线程初始化)日志模块初始化用时");
            // Logging is set up first so every later startup step can write to the log.
            Init_LogModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(主线程初始化)统计模块初始化用时");

            string testFile = @"C:\Yanyi.test";
            // The existence of this marker file is the only check here: if it exists, statistics
            // initialization is skipped for this run.
            if (!System.IO.File.Exists(testFile))
            {
                Init_StatisticsModule();
            }
            LogTime.EndRecord();

            LogTime.StartRecord("(主线程初始化)解析命令行用时");
            // Command parsing comes before the window lookup and window styling, which read the
            // command parameters held by _launcher.
            Parse_Command();
            LogTime.EndRecord();
            LogTime.StartRecord("(主线程初始化)发启动消息给Launcher用时");
            PostMesToLanuch(LauncherPostMessageType.AppStart);
            LogTime.EndRecord();

            LogTime.StartRecord("(主线程初始化)查找窗口句柄用时");
            if (PlatformUtility.IsWindows)
            {
                // Sets MainWindowHandle, which Init_WndStyle uses next. Outside Windows the handle
                // keeps its previous value.
                Find_WndHandler();
            }
            LogTime.EndRecord();
            LogTime.StartRecord("(主线程初始化)设置窗体样式用时");
            // Window styling is skipped in the editor and on Android. Init_WndStyle also returns
            // early for a zero handle or the Windows editor.
            if (!Application.isEditor && !PlatformUtility.IsAndroid)
            {
                Init_WndStyle(MainWindowHandle);
            }
            LogTime.EndRecord();
            LogTime.StartRecord("(主线程初始化)检测程序单例用时");
            if (PlatformUtility.IsWindows)
            {
                // Runs after the window is found and styled; if another instance is found, this
                // process is ended here and no later step runs.
                Check_AppInstance();
            }
            LogTime.EndRecord();

            LogTime.StartRecord("(主线程初始化)设置程序AppUserModeId用时");
            if (!Application.isEditor)
            {
                // important 设置任务栏中显示的AppUserModeId
                WinMsgHandler.SetAppUserModeId("ND.YanYi");
            }
            LogTime.EndRecord();

        }

        /// <summary>
        /// Chooses between two startup window states. With no launcher-supplied handle, the window
        /// is kept but made transparent. Otherwise it is hidden and shrunk to 1x1 at (-1,-1). When
        /// _launcher is null the first test fails, so the window is hidden rather than made
        /// transparent.
        /// </summary>
        private static void Init_WndStyle(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return;
            }
            if (_launcher != null && _launcher.CommandsParser.CommandParam.hwnd == IntPtr.Zero)
            {
                LogHelper.Log("## Uni Output ## module: 3DPPTEditor cls:AppManager func:Init_WndStyle info: Set Wnd Transparency " + hwnd);
                WindowsAPI.SetWndTransparency(hwnd, 0, true);
            }
            else
            {
                LogHelper.Log("## Uni Output ## module: 3DPPTEditor cls:AppManager func:Init_WndStyle info: Hide Wnd " + hwnd);
                WindowsAPI.ShowWindow(hwnd, SHOW_WND_CMD.SW_HIDE);
                WindowsAPI.MoveWindow(hwnd, -1, -1, 1, 1, false);
            }
        }

        private static void Find_WndHandler()
        {
            // The current process id narrows the lookup to this process's own window, since
            // another instance may share the product name.
            int id = System.Diagnostics.Process.GetCurrentProcess().Id;
            // Uses the handle given on the command line when a launcher exists, or zero when
            // _launcher is null.
            IntPtr hwnd = _launcher?.CommandsParser.CommandParam.hwnd ?? IntPtr.Zero;
            WindowsAPI.FindWindowHandler(Application.productName, id, hwnd, delegate (int code, IntPtr hwnd2)
            {
                // MainWindowHandle changes only if FindWindowHandler invokes this callback;
                // otherwise the previous value, possibly zero, stays.
                MainWindowHandle = hwnd2;
            });
        }

        /// <summary>
        /// Hands this launch to an already running instance and then ends the current process. The
        /// command-line arguments are packed into JSON and sent to the other instance's window as a
        /// copy-data message, and that window is shown, unless the hide flag is set.
        /// </summary>
        private static void Check_AppInstance()
        {
            // A null result means no other instance was reported, and startup continues normally.
            Process exsitProcess = ProcessHelper.GetFirstProcess(Application.productName);
            if (null != exsitProcess)
            {
                try
                {
                    string[] args = System.Environment.GetCommandLineArgs();
                    // Environment.GetCommandLineArgs includes the program path as its first
                    // element, so in practice this check passes whenever args is non-null.
                    if (args != null && args.Length >= 1)
                    {
                        LogHelper.Log(string.Format("Application start SendArgsToApplication exsitProcess id is {0}, handler is {1}",
                            exsitProcess.Id, intptrExistProcess));
                        var isWindowVisible1 = WindowsAPI.IsWindowVisible(intptrExistProcess);
                        string msg = JsonHelper.PackArray2Json(args, "args");
                        // The handle is looked up by the existing process's id. The send and show
                        // below use whatever intptrExistProcess holds after this call returns.
                        WindowsAPI.FindWindowHandler(Application.productName, exsitProcess.Id, IntPtr.Zero, delegate (int code, IntPtr hwnd)
                        {
                            intptrExistProcess = hwnd;
                        });
                        var isshow = true;
                        // With the hide flag set, neither the arguments nor the show request reach
                        // the existing instance; this process is still ended below.
                        if (_launcher != null && _launcher.CommandsParser != null && _launcher.CommandsParser.CommandParam.hide)
                        {
                            isshow = false;
                        }
                        if (isshow)
                        {
                            WindowsAPI.SendCopyDataMsg(intptrExistProcess, WindowsEvent.WE_POST_LAUNCH_CMD, msg);
                            WindowsAPI.ShowWindow(intptrExistProcess, SHOW_WND_CMD.SW_SHOW);
                        }

                    }
                    // The current process is killed even when no arguments were forwarded. The
                    // return after Kill is reached only if Kill does not end the process
                    // immediately.
                    Process current = Process.GetCurrentProcess();
                    current.CloseMainWindow();
                    current.Kill();
                    return;
                }
                catch (Exception ex)
                {
                    // If any step throws, the error is logged and this process keeps running as a
                    // second instance.
                    LogHelper.LogError(ex, "");
                }
            }
        }

        /// <summary>
        /// Stops any playing action sound when the app loses focus. Regaining focus does not resume
        /// it.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                ActionModule.Instance.StopSound();
            }
        }

        /// <summary>
        /// Quit path: closes the mutex, releases the temp config and unloads the presenter DLL,
        /// then runs the full teardown synchronously in the same call.
        /// </summary>
        private void OnApplicationQuit()
        {
            PPTMutex.Close();
            Release_AppTempConfig();
            UnloadPresenterDll();

            DoRelease();
        }
        /// <summary>
        /// Explicit release path: the window is hidden at once, and the teardown itself is deferred
        /// by one frame through LateRelease.
        /// </summary>
        public void Release()
        {
            // The same editor and Android exclusion as the startup window styling, since no native
            // window handle is used there.
            if (!Application.isEditor && !PlatformUtility.IsAndroid)
            {
                WindowsAPI.ShowWindow(MainWindowHandle, SHOW_WND_CMD.SW_HIDE);
            }

            ND3DPPTCommon.Task.CreateTask(LateRelease());
        }
        private IEnumerator LateRelease()
        {
            // Yielding null waits one frame before DoRelease runs, so teardown begins only after
            // the frame in which Release was called.
            yield return null;
            DoRelease();
        }
        private void UnloadPresenterDll()
        {
            PresenterModeApi.Instance.UnLoad();
        }
        /// <summary>
        /// Tears down every module in a fixed order and logs the time of each step. The whole
        /// sequence sits in one try, so the first exception skips every step after it. The finally
        /// block still always lowers the frame rate and unloads unused assets.
        /// </summary>
        private void DoRelease()
        {
            try
            {
                //关闭默认ui
                float subTime = Time.realtimeSinceStartup;
                // subTime keeps the start time for the total logged at the end. time is reset
                // before each module so each log entry shows only that step's duration.
                float time = Time.realtimeSinceStartup;

                UIManager.Instance.Close(DefaultUIType);

                // After the default UI, each dialog still open is closed one by one. A null or
                // empty list skips the loop.
                List<DlgBase> allExistDlgs = UIManager.Instance.GetExistDlgs();
                if (allExistDlgs != null && allExistDlgs.Count > 0)
                {
                    for (int i = 0; i < allExistDlgs.Count; i++)
                    {
                        UIManager.Instance.Close(allExistDlgs[i]);
                    }
                }


                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release ui module time " + (Time.realtimeSinceStartup - time));

                FocusControl.Instance.LostFocus(FocusControl.Instance.CurrentFocus);
                // The command-queue callback is unsubscribed before the queue is released, so
                // releasing the queue does not call back into this manager.
                CommandQueueManager.Instance.OnDealCallback -= OnDealCommandCallback;
                CommandQueueManager.Instance.Release();

                // Registered release callbacks run from last to first, so later registrations are
                // undone before earlier ones. Null entries are skipped, and the list is emptied
                // afterwards.
                for (int i = _winprocRelectList.Count - 1; i >= 0; i--)
                {
                    if (_winprocRelectList[i] != null)
                    {
                        _winprocRelectList[i]();
                    }
                }
                _winprocRelectList.Clear();

                Release_PrivateResources();
                Release_OnlineRes();
                Release_UIFitter();
                time = Time.realtimeSinceStartup;
                Release_ActionModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release act module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_TransitionEffectModule();

                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release TransitionEffectModule module time " + (Time.realtimeSinceStartup - time));
                time = Time.realtimeSinceStartup;
                Release_ChartModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release chart module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_PPTMode();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release ppt module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_3DTextModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release text module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_FormModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release form module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_HyperLinkModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release hyper link module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_CrashModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release crash module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_VoiceModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release voice module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_PhotoWall();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release photowall module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_InputModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release input module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_SettingModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release setting module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_ItemCefModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release cef module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_AutoBackupModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release backup module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_RecentlyFileModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release recentlyfile module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_LOModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release lo module time " + (Time.realtimeSinceStartup - time));

                // The clipboard paste rule is released without a timing log, unlike the steps
                // around it.
                ClipboardPasteRule.Instance.Release();

                time = Time.realtimeSinceStartup;
                Release_VideoBG();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release VideoBgPageManger module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                ImageFrameHelper.Release();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release ImageFrameHelper module time " + (Time.realtimeSinceStartup - time));

                ImageFrameHelper.Release();

                time = Time.realtimeSinceStartup;
                Release_AI();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release AIAssistant module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_BasicOpModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release basicOp module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_FileModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release file module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_ResetItemManager();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release resetItem module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_StatisticsModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release statistics module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_SnapshotModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release snapshot module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_PPTSceneModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release pptScene module time " + (Time.realtimeSinceStartup - time));


                time = Time.realtimeSinceStartup;
                LogViewerHelper.CloseLogViewer();
                LogHelper.Log(
                    " ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release logviewer module time " +
                    (Time.realtimeSinceStartup - time));

                Release_MouseCursor();

                time = Time.realtimeSinceStartup;
                Release_TmpDirectory();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release tmp dir module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_MediaMudle();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release media module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_ImgaeMoudle();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release Image module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_ImgaeCutMoudle();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release ImageCut module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_Foreground();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release Foreground module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_ExternalExeModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release External Exe module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_PresenterViewModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release PresenterView module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_AutoRunModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release AutoRun module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_MultiLanguageModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release External Multilanguage module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_OnlineFuncModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release External OnlineFunc module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                PPTRatioController.Instance.Release();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release PPTRatioController module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;

                Release_ItemShadow();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release ItemShdow module time " + (Time.realtimeSinceStartup - time));
                time = Time.realtimeSinceStartup;
                PainterManager.Instance.Release();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release Painter Exe module time " + (Time.realtimeSinceStartup - time));
                time = Time.realtimeSinceStartup;
                Release_ModelControl();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release ModelControl module time " + (Time.realtimeSinceStartup - time));
                time = Time.realtimeSinceStartup;
                Release_Guide();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release Guide module time " + (Time.realtimeSinceStartup - time));
                // Touch effects are disabled and the state machine is moved to None before the
                // parse report and focus control are released.
                GestureFX.TouchEffectManager.Instance.SetEnable(false);
                SylaTec.PPTStateManager.Instance.Transite(SylaTec.FSMStateEnum.None);
                time = Time.realtimeSinceStartup;
                Release_ParseReport();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release ParseReport module time " + (Time.realtimeSinceStartup - time));
                time = Time.realtimeSinceStartup;
                FocusControl.Instance.Release();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release FocusControl module time " + (Time.realtimeSinceStartup - time));

                // These two handlers are removed here rather than in a module release. The
                // selection object is resolved from the container just to detach from it.
                FilePickerUtility.onPrevFilePicker -= OnApplicationFreeze;
                Autofac.DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;

                time = Time.realtimeSinceStartup;
                Release_CanvasPlugin();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release Canvas module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                // Post-processing is released late, after the state machine has been set to None;
                // that method catches its own errors, so a failure there does not abort the steps
                // after it.
                Release_PostprocessingModule();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release Postprocessing module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_UpdateModuleTimer();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release Update module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                Release_VideoRecorder();
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release VideoRecorder module time " + (Time.realtimeSinceStartup - time));

                time = Time.realtimeSinceStartup;
                // ExceptionHandler.Stop has its own try, so a failure there is logged without
                // skipping the remaining resets below.
                try
                {
                    ExceptionHandler.Stop();
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex, "");
                }

                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release ExceptionHandler module time " + (Time.realtimeSinceStartup - time));

                // The default file and the model dialog cache are cleared so they do not keep
                // references after teardown.
                fileDefault = null;
                this._dlgModelBaseUIs.Clear();

                // Clearing the flag means a later launcher message with a valid window handle
                // would run LateInitialize again.
                _lateInitFlag = false;

                this.CloseOpenFileLongTimeCheck();

                LogHelper.Log(string.Format("Release compelete total time {0}", (Time.realtimeSinceStartup - subTime)));
                LogHelper.Log(string.Format("Application Quit"));
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
            finally
            {
                // Runs even after a failed teardown: the frame rate drops to one per second and
                // unused assets are unloaded.
                Application.targetFrameRate = 1;

                SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
            }
        }
        #endregion 生命周期相关的逻辑

    }
}
