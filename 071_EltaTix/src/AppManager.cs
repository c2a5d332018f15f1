/*
 * Starts the application in stages and releases its modules again. Awake runs on the Unity main
 * thread: it picks the roaming directory, writes a small ini holding the window handle, hooks the
 * window procedure on Windows, and then calls BackgroundInitialize. On a desktop build,
 * BackgroundInitialize adjusts the main window through the launcher that Parse_Command builds, and
 * in one branch goes on to LateInitialize. LateInitialize starts the core modules on the main
 * thread and hands the rest to two places: ThreadInitialize on a worker thread, and a queue that
 * Update drains one entry every third frame. The roaming and temp directories, the static launcher
 * and the captured Unity paths are shared state read by later steps, so the call order matters.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Autofac;
using DeskToolsComponent;
using LitJson;
using GifPlugin;
using HTTPClient;
using ND3DPPTCommon;
using EltaTix.PlayerUI;
using SylaTec;
using SylaTec.LO;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.FormPlugin;
using PriviZo.PPTPage;
using PriviZo.PPTParse;
using PriviZo.Statistic;
using Newtonsoft.Json.Linq;
using SmashPlayer;
using UnityEngine;
using GarreLor;
using PriviZo.PPTFile;

namespace EltaTix
{
    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {
        //启动器
        private static PPTLauncher _launcher;

        //监听初始化开始
        public static Action OnBeforeInit;
        //监听初始化完成
        public static Action OnInitComplete;
        //进程过程监听
        public static Action<COPYDATASTRUCT> OnWinProc;

        private EventHandler<StateTransitionEventArgs> _onStateChangedEvt;
        private Action<int, int> _onWndChangedEvt;
        public RegisterGetProcessNameDelegate registerGetProcessNameEvt;

        public string RoamingDirctory
        {
            get { return roamingDirctory; }
        }

        internal string StreamingAssetsPath { get; private set; }

        internal string DataPath { get; private set; }

        public static AppManager Instance { get { return instance; } }

        /// <summary>
        /// Unity entry point for the whole startup chain. Every step sits inside a single try, so
        /// the first exception is logged and all later steps are skipped, BackgroundInitialize
        /// included.
        /// </summary>
        private void Awake()
        {
            // Set before anything else so that code reached from the steps below can already use
            // Instance.
            instance = this;
            isEditor = Application.isEditor;
            try
            {
                LogTime.StartRecord("(主线程初始化)获取屏幕分辨率用时");
                ScreenResolutionHelper.GetScreenResolution(MainWindowHandle);
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)其它");
                // Android uses the app cache directory. Elsewhere the directory is placed under
                // the user's ApplicationData folder. For example, with productName "App" the
                // non-editor path is ApplicationData\App and the editor path is
                // ApplicationData\AppEditor, which keeps editor data apart from installed runs.
                if (PlatformUtility.IsAndroid)
                {
                    roamingDirctory = Application.temporaryCachePath;
                }
                else
                {
                    if (UnityEngine.Application.isEditor)
                    {
                        roamingDirctory = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Application.productName + "Editor");
                    }
                    else
                    {
                        roamingDirctory = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Application.productName);
                    }
                }
                //检测是否是播放模式，播放模式下默认打开播放器主界面
                if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
                {
                    // In simple-player mode the player dialog becomes the default UI and the hover
                    // cursor over items stays an arrow.
                    DefaultUIType = typeof(DlgPlayerMain);
                    ItemMouseCursor.MouseOverCursorStyle = CursorSystem.CursorStyle.Arrow;
                }

                Loom loom = Loom.Current; //主线程初始化
                // Keeps the frame rate at 1 during early startup. LateInitialize raises it to 30.
                Application.targetFrameRate = 1;
                CameraManager.UICamera.depth = 6;
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)设置运行环境用时");
                // In a development build this reads host settings from JSON. A missing NdrHost or
                // CsHost key throws there, and the exception lands in the catch below.
                Init_RunEnvironment();
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)程序临时配置读写用时");
                Init_AppTempConfig();
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)注册窗口用时");
                // The window procedure is hooked only on Windows, using the handle that also went
                // into the ini file just written.
                if (PlatformUtility.IsWindows)
                {
                    Init_WndProc(MainWindowHandle);
                }
                LogTime.EndRecord();

                // Called last, so the roaming directory, the temp config and the window hook are
                // all in place before window handling and LateInitialize begin.
                BackgroundInitialize();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Runs every frame. It refreshes the resolution viewer and then advances the
        /// delayed-initialization queue that AddDelayModule fills.
        /// </summary>
        private void Update()
        {
            UIResolutionViewer.Instance.Update();
                
            if (_waitInitStartIndex < _waitInitList.Count && _waitInitList.Count > 0)
            {
                // When the counter is 0, the next entry runs and the counter is set to 2. The next
                // two frames only count it down to 0, so the queue runs one entry every third
                // frame. For the 26 entries queued by AddDelayModule, that spreads the work over
                // about 76 frames.
                if (_waitInitFrameCount == 0)
                {
                    // The index advances before Invoke. If an entry throws, that entry is not
                    // retried, and because the counter was never reset to 2, the following entry
                    // runs on the very next frame.
                    _waitInitList[_waitInitStartIndex++].Invoke();
                    // After the last entry has run, the list is cleared and a log line marks the
                    // end of delayed initialization.
                    if (_waitInitStartIndex >= _waitInitList.Count)
                    {
                        LogHelper.Log("延迟处理初始化完成");
                        ClearWaitInitList();
                    }
                    _waitInitFrameCount = 2;
                }
                else
                    _waitInitFrameCount--;
            }
        }
        
        /// <summary>
        /// Handles commands dispatched by CommandQueueManager. LateInitialize subscribes this
        /// method. A command type not listed here throws ArgumentOutOfRangeException.
        /// </summary>
        private void OnDealCommandCallback(CommandBody command)
        {
            switch (command.Type)
            {
                case CommandType.ShowToast:
                    {
                        // Toast and dialog commands act only when Param is a string. Any other
                        // Param is ignored silently.
                        if (command.Param is string)
                        {
                            DlgToast.ShowToast(command.Param.ToString());
                        }

                        break;
                    }
                case CommandType.ShowDlg:
                    {
                        if (command.Param is string)
                        {
                            // The dialog type name is built from this class's own namespace plus
                            // Param. For example, Param "DlgPlayerMain" becomes
                            // "EltaTix.DlgPlayerMain". Type.GetType with a name that is not
                            // assembly-qualified searches only the calling assembly and the core
                            // library, and it returns null when nothing matches, in which case no
                            // dialog opens.
                            string nameSpace = MethodInfo.GetCurrentMethod().DeclaringType?.Namespace;
                            if (!string.IsNullOrEmpty(nameSpace))
                            {
                                Type type = Type.GetType($"{nameSpace}.{command.Param}");
                                if (type != null)
                                    UIManager.Instance.Open(type);
                            }
                        }

                        break;
                    }
                case CommandType.Custom:
                    {
                        // The unregister and register branches mirror each other. One releases
                        // drag-and-drop and shortcut keys and switches off box selection,
                        // dragging, 2D gizmo interaction and object selection; the other restores
                        // all of them.
                        if (command.CustomType == "UnRegisterShortcutOperation")
                        {
                            DragFile.Release();
                            ShortcutKeysManager.Instance.Release();

                            BasicOperation.SelectionManager.Instance.ISDrawBoxLineEnabled = false;
                            BasicOperation.OperationManager.Instance.DragEnabled = false;
                            BasicOperation.EasyGizmoManager.Instance.InteractableAllGizmo2D(false);
                            BasicOperation.EditorObjectSelection.Instance.SetEnabled(false);
                        }
                        else if (command.CustomType == "RegisterShortcutOperation")
                        {
                            DragFile.Register();
                            ShortcutKeysManager.Instance.Init();

                            BasicOperation.SelectionManager.Instance.ISDrawBoxLineEnabled = true;
                            BasicOperation.OperationManager.Instance.DragEnabled = true;
                            BasicOperation.EasyGizmoManager.Instance.InteractableAllGizmo2D(true);
                            BasicOperation.EditorObjectSelection.Instance.SetEnabled(true);
                        }

                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds the static launcher that BackgroundInitialize, LateInitialize and
        /// Init_AutoBackupModule read. One LauncherSender is shared by the command parser and the
        /// data handler. This must run before BackgroundInitialize on a non-editor, non-Android
        /// build, because that code dereferences _launcher without a null check.
        /// </summary>
        static void Parse_Command()
        {
            var sender = new LauncherSender();
            _launcher = new PPTLauncher
            {
                CommandsParser = new CommandsParser(sender),
                LauncherDataHandler = new LauncherDataHandler(sender)
            };

            // Removing the handler before adding it keeps exactly one subscription, even if this
            // method runs more than once.
            _launcher.LauncherDataHandler.OnReceiveLauncherEvent -= OnLauncherListen;
            _launcher.LauncherDataHandler.OnReceiveLauncherEvent += OnLauncherListen;

            //开启启动器通信
            if (!Application.isEditor)
            {
                // Communication with the launcher starts only outside the editor.
                _launcher.Launch();
            }
        }

        /// <summary>
        /// Chooses how the main window is prepared based on the launcher's hide flag. In the editor
        /// and on Android it goes straight to LateInitialize.
        /// </summary>
        void BackgroundInitialize()
        {
            LogHelper.Log("BackupInitialize 主窗口句柄：" + MainWindowHandle.ToString());
            LogTime.StartRecord("(主线程)设置窗口用时");
            if (!Application.isEditor && !PlatformUtility.IsAndroid)
            {
                // Hidden start: the current style is read and changed with two fixed masks.
                // Success is reported at once. The style change and the hide happen on a
                // background thread after a short wait, and the setup-success message is then
                // queued back onto the main thread.
                if (_launcher.CommandsParser != null && _launcher.CommandsParser.CommandParam.hide)
                {
                    long wndStyle = WindowsAPI.GetWindowLong(MainWindowHandle, (int)WindowsAPI.GWL_STYLE);
                    wndStyle |= 0x80000000L;
                    wndStyle &= 0xFF3FFFFFL;
                    SendInitSuccess();
                    // Because this thread only sleeps and calls Win32, the main thread is not
                    // blocked. Sending the launcher message goes through Loom so that it runs on
                    // the Unity main thread.
                    Thread runThread = new Thread(() => DelayHideWnd(2, wndStyle, () =>
                    {
                        Loom.QueueOnMainThread(() =>
                        {
                            LogHelper.Log("Send !!");
                            _launcher?.CommandsParser?.SendSetupSuccessMsg();
                        });
                    }));
                    // As a background thread, it cannot keep the process alive on exit.
                    runThread.IsBackground = true;
                    runThread.Start();
                }
                else if (_launcher.CommandsParser != null && !_launcher.CommandsParser.CommandParam.hide)
                {
                    // Visible start: the shadow is applied, and then DelayHideWnd runs with a
                    // frame count of 0. That means it executes synchronously on the main thread
                    // with no sleep, and its callback finishes initialization inline.
                    WindowController.Instance.SetWinShadow(MainWindowHandle);
                    long wndStyle = 0;
                    wndStyle |= 0x80000000L;
                    wndStyle &= 0xFF3FFFFFL;
                    DelayHideWnd(0, wndStyle, () =>
                    {
                        _launcher?.CommandsParser?.SendSetupSuccessMsg();

                        bool isOpenWithPlayMode = false;
                        if (_launcher != null && _launcher.CommandsParser != null)
                        {
                            // The window opens in play mode when the command line asks for it, or
                            // when EditControl reports that edit mode was not entered.
                            if (_launcher.CommandsParser.IsOpenWithPlayMode || (EditControl.Instance.isEnterEdit == false))
                            {
                                isOpenWithPlayMode = true;
                            }
                        }                   
                       
                        WindowController.Instance.Initialize(MainWindowHandle, isOpenWithPlayMode);

                        LogTime.EndRecord();

                        LateInitialize();

                        LogTime.LogSinceStartup("演翼总的初始化时间");
                    });
                }
            }
            else
            {
                LateInitialize();
            }
        }

        /// <summary>
        /// 延迟隐藏窗口
        /// </summary>
        void DelayHideWnd(int frameCount, long wndStyle, Action callback)
        {
            while (frameCount > 0)
            {
                frameCount--;
                Thread.Sleep(20);
            }
            
            WindowsAPI.SetWindowStyle(MainWindowHandle, WindowsAPI.GWL_STYLE, wndStyle);
            WindowsAPI.ShowWindow(MainWindowHandle, WindowsAPI.SW_HIDE);

            callback?.Invoke();
        }

        /// <summary>
        /// Main-thread module startup. Modules that need the temp directory, settings or language
        /// data come after those are set up. If anything throws, the catch still sends the
        /// init-success and InterfaceLoad messages, so the launcher receives both even when startup
        /// stops partway.
        /// </summary>
        public void LateInitialize()
        {
            try
            {
                PostMesToLanuch(LauncherPostMessageType.ModuleInit);

                Application.targetFrameRate = 30; //LO 解析后才允许大于30，因为解析图片会导致数量不足

                LogHelper.Log(string.Format("AppManager Initialize time {0}", Time.realtimeSinceStartup));
                OnBeforeInit?.Invoke();

                #region 赋值Unity线程中的属性，QueueOnMainThread使用
                // These values are read later, including from the worker thread and from queued
                // actions. The Unity Application properties must be read on the main thread, so
                // their values are captured here first.
                StreamingAssetsPath = Application.streamingAssetsPath;
                DataPath = Application.dataPath;
                #endregion

                LogTime.StartRecord("(主线程初始化)临时目录初始化用时");
                // Must come before Init_LOModule, which the delayed queue runs later and which
                // passes the tempDirctory set here.
                Init_TmpDirectory();
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)PPT状态机初始化用时");
                Init_PPTMode();
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)在线功能配置模块初始化用时");
                Init_OnlineFuncModule();
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)多语言模块初始化用时");
                Init_MultiLanguageModule();
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)加载配置文件用时");
                Init_SettingModule();
                LogTime.EndRecord();

                PageAnimationManager.Instance.SetIsUsePageAnimation(false);
                Init_FileModule();
                Init_SnapshotModule();
                Init_PPTSceneModule();
                Init_FileCreate();

                #region 更新后自动把之前打开的文件重新打开
                // Reopens, in order, every file saved before an update. The flag is cleared and
                // saved only after all files open. If an open throws, the catch skips that reset,
                // so the reopen is tried again at the next start.
                if (PublicSettingManager.Instance.PublicSettingModel.IsUpdateStart)
                {
                    try
                    {
                        var filePaths = LoadOpenFilesAfterUpdate();
                        if (filePaths != null && filePaths.Count > 0)
                        {
                            for (int i = 0; i < filePaths.Count; i++)
                            {
                                OpenFile.Open(filePaths[i]);
                            }
                        }
                        PublicSettingManager.Instance.PublicSettingModel.IsUpdateStart = false;
                        PublicSettingManager.Instance.SaveConfigToFile();
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
                #endregion

                LogTime.StartRecord("(主线程初始化)窗口控制初始化用时");
                Init_WndModule();
                LogTime.EndRecord();

                if(PlatformUtility.IsWindows)
                {
                    LogTime.StartRecord("(主线程初始化)崩溃模块初始化用时");
                    Init_CrashModule();
                    LogTime.EndRecord();
                }

                LogTime.StartRecord("(主线程初始化)PPT比例设置初始化用时");
                PPTRatioController.Instance.Initialize(roamingDirctory);
                LogTime.EndRecord();

                Init_BasicOpModule();

                LogTime.StartRecord("(主线程初始化)UI配置初始化用时");
                Init_UIModule();
                LogTime.EndRecord();

                // Subscribed after the UI module is initialized, so a ShowDlg command can already
                // open dialogs.
                CommandQueueManager.Instance.OnDealCallback += OnDealCommandCallback;

                if (PlatformUtility.IsAndroid)
                {
                    // Creating the named GameObject attaches an AndroidReceiver component to the
                    // scene.
                    new GameObject("UnityExchange", typeof(AndroidReceiver));
                }

                try
                {
                    LogTime.StartRecord("(主线程初始化)设置PPT状态");
                    if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
                    {
                        //更改播放器的标题 
                        if (EditControl.Instance.isEnterEdit)
                        {
                            string title = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_ProgressFailedTitle");
                            WindowController.Instance.SetWindowTitle(title);
                        }
                    }

                    // The state machine enters Edit only when neither the command line nor the
                    // launcher data asks for play mode and EditControl reports that edit mode was
                    // entered. Otherwise the code only logs which source asked for play mode. Any
                    // exception here, including from a null launcher, is logged and startup
                    // continues.
                    if (!_launcher.CommandsParser.IsOpenWithPlayMode && !_launcher.LauncherDataHandler.IsOpenWithPlayMode && EditControl.Instance.isEnterEdit)
                    {
                        LogHelper.Log("CommandsParser isEnterEdit");
                        PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                    }
                    else
                    {
                        if (_launcher.CommandsParser.IsOpenWithPlayMode)
                        {
                            LogHelper.Log("CommandsParser IsOpenWithPlayMode");
                        }
                        else if (_launcher.LauncherDataHandler.IsOpenWithPlayMode)
                        {
                            LogHelper.Log("LauncherDataHandler IsOpenWithPlayMode");
                        }
                    }
                    LogTime.EndRecord();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
                LogTime.EndRecord();

                LogTime.StartRecord("(主线程初始化)还原微软功能初始化用时");
                Init_CanvasPlugin();
                LogTime.EndRecord();

                Init_TransitionEffectModule();
                Init_PresenterViewModule();
                Init_PostprocessingModule();
                Init_ActionModule();

                LogTime.StartRecord("(主线程初始化)异常检测模块初始化用时");
                try
                {
                    ExceptionHandler.Start();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
                LogTime.EndRecord();

                // Queues the lighter modules, which Update then runs one by one after this method
                // returns.
                AddDelayModule();

                // The worker thread is a foreground thread, and it starts before the success
                // messages and OnInitComplete below.
                Thread runThread = new Thread(ThreadInitialize);
                runThread.Start();

                SendInitSuccess();

                PostMesToLanuch(LauncherPostMessageType.InterfaceLoad);

                // Records the startup time. ThreadInitialize copies it into the startup statistic.
                Instance._initTime = Time.realtimeSinceStartup;
                _lateInitFlag = true;
                OnInitComplete?.Invoke();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);

                SendInitSuccess();

                PostMesToLanuch(LauncherPostMessageType.InterfaceLoad);
            }
        }

        /// <summary>
        /// Runs on the worker thread started by LateInitialize. It initializes heavier modules and
        /// registers handlers, then sends one startup statistic and starts the update checker last.
        /// </summary>
        private void ThreadInitialize()
        {
            LogTime.StartRecord("(线程初始化)图片初始化用时");
            Init_ImageModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)表格初始化用时");
            Init_FormModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)超链接初始化用时");
            Init_HyperLinkModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)图表初始化用时");
            Init_ChartModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)图片边框初始化用时");
            ImageFrameHelper.Init();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)视频元素初始化用时");
            // MediaPlayControl is resolved from the Autofac container and initialized with the
            // screen scale ratio measured in Awake.
            MediaPlayControl mediaPlayControl = DependencyInjection.Container.Resolve<MediaPlayControl>();
            mediaPlayControl.Init(ScreenResolutionHelper.ScaleRatio);
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)输入组件初始化用时");
            Init_InputModule();
            LogTime.EndRecord();

            FilePickerUtility.onPrevFilePicker += OnApplicationFreeze;

            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;
            Init_AutoRunModule();

            LogTime.StartRecord("(线程初始化)备份模块初始化用时");
            Init_AutoBackupModule();
            LogTime.EndRecord();
            LogTime.StartRecord("(线程初始化)最近文档模块初始化用时");
            Init_RecentlyFileModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)图片裁剪初始化用时");
            Init_ImageCutModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)粘贴板初始化用时");
            Init_Clipboard();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)鼠标移进、移出UI功能初始化用时");
            DependencyInjection.Container.Resolve<EnterAndExitUI>().Init();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)展示模板初始化用时");
            Init_DisplayTemplateModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)快捷键初始化用时");
            ShortcutKeysManager.Instance.Init();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)CEF容器初始化用时");
            Init_ItemCefModule();
            LogTime.EndRecord();

            LogTime.StartRecord("(线程初始化)复位功能初始化用时");
            Init_ResetItemManager();
            LogTime.EndRecord();
            
            LogTime.StartRecord("(线程初始化)发送启动埋点数据");
            StatisticEventImpl.Instance.StartSoftWareTime = _initTime;
            // Exactly one startup event is sent: RunUpdate when the force-update flag is set,
            // which also clears the flag, and Run otherwise.
            if (_forceUpdateFlag)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RunUpdate]);
                _forceUpdateFlag = false;
            }
            else
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Run]);
            }
            LogTime.EndRecord();
            
            LogTime.StartRecord("(线程初始化)检测更新初始化用时");
            Init_UpdaterModule();
            LogTime.EndRecord();
        }
        /// <summary>
        /// Clears the queue and then fills it in the order Update will run it. Because LO parsing
        /// comes before Deal_StartUpParam, parsing is set up before the start-up parameters are
        /// handled.
        /// </summary>
        void AddDelayModule()
        {
            ClearWaitInitList();
            _waitInitList.Add(Init_UIFitter);
            _waitInitList.Add(Init_MouseCursor);
            _waitInitList.Add(Init_FocusModule);
            _waitInitList.Add(Init_3DTextModule);
            _waitInitList.Add(Deal_AssetUnload);
            _waitInitList.Add(Init_Download);
            _waitInitList.Add(Init_Foreground);
            _waitInitList.Add(Init_LOModule);
            _waitInitList.Add(Init_ParseReport);
            _waitInitList.Add(Deal_StartUpParam);
            _waitInitList.Add(Init_QualityManager);
            _waitInitList.Add(Init_Guide);
            _waitInitList.Add(Init_OnlineRes);
            _waitInitList.Add(Init_PrivateResources);
            _waitInitList.Add(Init_ItemShadow);
            _waitInitList.Add(Init_DragFile);
            _waitInitList.Add(Init_AI);
            _waitInitList.Add(Init_VoiceModule);
            _waitInitList.Add(Init_ModelControl);
            _waitInitList.Add(Register_PhotoWall);
            _waitInitList.Add(Init_VideoBG);
            _waitInitList.Add(Init_CefModule);
            _waitInitList.Add(Init_Painter);
            _waitInitList.Add(Init_Mobile);
            _waitInitList.Add(Init_VideoRecorder);
            _waitInitList.Add(Init_AutomatorModule);
        }

        #region Module Init
        /// <summary>
        /// Points the shared consumers at roaming\temp, creates that folder if needed and empties
        /// it, so files left from an earlier run are removed at startup. Failures are logged and
        /// the rest of LateInitialize continues.
        /// </summary>
        void Init_TmpDirectory()
        {
            try
            {
                SelvaNor.Instance.RoamingDirectory = roamingDirctory;

                string publicTempDir;
                // One chained assignment gives SelvaNor, the local variable and the tempDirctory
                // field the same path. Release_TmpDirectory and Init_LOModule later read that
                // field.
                SelvaNor.Instance.TempDirectory = publicTempDir = tempDirctory = Path.Combine(roamingDirctory, "temp");
                PublicSettingManager.Instance.TempDirectory = publicTempDir;
                SaveFileCacheManager.cacheDirectory = roamingDirctory;

                if (!Directory.Exists(tempDirctory))
                {
                    Directory.CreateDirectory(tempDirctory);
                }

                FileIOHelper.DeleteDirectoryContent(tempDirctory);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Empties the temp folder. If a 3D model temp folder is configured, it is emptied too,
        /// with an extra flag passed to the delete helper.
        /// </summary>
        void Release_TmpDirectory()
        {
            try
            {
                FileIOHelper.DeleteDirectoryContent(tempDirctory);
                if (!string.IsNullOrEmpty(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory))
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
        /// Only in a DEVELOPMENT build: reads the resource hosts and the update-check switch from a
        /// JSON file under StreamingAssets.
        /// </summary>
        void Init_RunEnvironment()
        {
            if (RunEnvironment.Instance.BuildType == BuildType.DEVELOPMENT)
            {
                string jsonPath = Path.Combine(Application.streamingAssetsPath, "ResFactory/ResManagerDevConfig.json");
                JObject json = JsonHelper.ParseConfig(jsonPath);
                string ndrHost = json["NdrHost"].ToString();
                ResFactory.Instance.SetNDRHost(ndrHost);

                string csHost = json["CsHost"].ToString();
                ResFactory.Instance.SetCsHost(csHost);

                // The ?. turns a missing key into null, and only the exact text "true" turns
                // update checking on. For example, "True", "1" or a missing key all give false.
                string isNeedCheckUpdate = json["IsNeedCheckUpdate"]?.ToString();
                ResFactory.Instance.IsCheckUpdate("true".Equals(isNeedCheckUpdate));
            }
        }

        /// <summary>
        /// Overwrites roaming\AppTempConfig.ini with an [Option] section. The section holds
        /// mainWnd=&lt;handle as Int32&gt; when the window handle is known, and is otherwise empty.
        /// The roaming folder is created first if it is missing.
        /// </summary>
        void Init_AppTempConfig()
        {
            if (!string.IsNullOrEmpty(roamingDirctory))
            {
                if (!Directory.Exists(roamingDirctory))
                {
                    Directory.CreateDirectory(roamingDirctory);
                }

                string fileName = Path.Combine(roamingDirctory, "AppTempConfig.ini");
                try
                {
                    StringBuilder content = new StringBuilder();
                    content.Append(string.Format("[Option]\r\n"));
                    if (MainWindowHandle != IntPtr.Zero)
                        content.Append(string.Format("mainWnd={0}\r\n", MainWindowHandle.ToInt32()));

                    File.WriteAllText(fileName, content.ToString());
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
            else
            {
                LogHelper.Log(string.Format("Init_AppTempConfig fail temp directory is empty"));
            }
        }

        /// <summary>
        /// Deletes the ini written by Init_AppTempConfig. If the file is absent, nothing is done.
        /// </summary>
        void Release_AppTempConfig()
        {
            string fileName = Path.Combine(roamingDirctory, "AppTempConfig.ini");
            try
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        void Release_ExternalExeModule()
        {
            try
            {
                MonoSingletonBase<ExternalExeModule>.Instance.Quit();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        void Release_MediaMudle()
        {
            try
            {
                // A new MediaEditControl is created just to call Release on it, while the play
                // control comes from the container.
                MediaEditControl mediaEditControl = new MediaEditControl();
                mediaEditControl.Release();
                MediaPlayControl mediaPlayControl = DependencyInjection.Container.Resolve<MediaPlayControl>();
                mediaPlayControl.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Unlike the other release methods, this one has no try, so an exception from Release
        /// reaches the caller.
        /// </summary>
        void Release_ImgaeMoudle()
        {
            InsertItemImage insertItemImage = DependencyInjection.Container.Resolve<InsertItemImage>();
            insertItemImage.Release();
        }

        void Release_ImgaeCutMoudle()
        {
            try
            {
                ImageCutEditController imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                imageCutEditController.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        void Init_PresenterViewModule()
        {
            LogTime.StartRecord("(主线程初始化)演示者模式初始化用时");
            try
            {
                // Skipped in the editor and when the presenter feature is off.
                // Release_PresenterViewModule checks the same condition, so release only happens
                // when init did.
                if (!isEditor && RunEnvironment.Instance.IsUsePresenterFun)
                {
                    PresenterViewController.Instance.InitModule();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }

        void Release_PresenterViewModule()
        {
            if (!isEditor && RunEnvironment.Instance.IsUsePresenterFun)
            {
                PresenterViewController.Instance.ReleaseModule();
            }
        }

        void Init_AutoRunModule()
        {
            AutoRunController.Instance.InitModule();
        }

        void Release_AutoRunModule()
        {
            AutoRunController.Instance.ReleaseModule();
        }

        /// <summary>
        /// Works out how the program was opened for the backup system. The launcher's filepath
        /// overrides the command-line path when it is non-empty. Any non-empty result means a file
        /// was opened; otherwise the open is treated as a plain process start.
        /// </summary>
        void Init_AutoBackupModule()
        {
            SystemOpenType systemOpenType = SystemOpenType.Open_3dppt_process;
            string filePath = _launcher?.CommandsParser?.CommandParam.filePath;

            string filePath2 = _launcher?.LauncherDataHandler?.launcherMsg.filepath;
            if (!string.IsNullOrEmpty(filePath2))
            {
                filePath = filePath2;
            }

            if (!string.IsNullOrEmpty(filePath))
                systemOpenType = SystemOpenType.Open_3dppt_file;

            LogHelper.Log("Init_AutoBackupModule:" + filePath);
            DependencyInjection.Container.Resolve<BackupSystem>().Initialize(systemOpenType);
        }

        void Release_AutoBackupModule()
        {
            try
            {
                DependencyInjection.Container.Resolve<BackupSystem>().UnInit();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        void Init_RecentlyFileModule()
        {
            try
            {
                DependencyInjection.Container.Resolve<RecentlyFileManager>().Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        void Release_RecentlyFileModule()
        {
            try
            {
                DependencyInjection.Container.Resolve<RecentlyFileManager>().UnInit();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        void Init_ActionModule()
        {
            LogTime.StartRecord("(主线程初始化)动画模块初始化用时");
            try
            {
                // All three paths sit under StreamingAssets/ThirdPlugins/ActionComponent, built
                // from the path captured in LateInitialize: the bundle file, its folder for
                // records, and the Actions subfolder.
                string path = string.Format("{0}/{1}", StreamingAssetsPath, "ThirdPlugins/ActionComponent/3dppt_action.ab");
                string recordPath = string.Format("{0}/{1}", StreamingAssetsPath, "ThirdPlugins/ActionComponent");
                string actionPath = string.Format("{0}/{1}", StreamingAssetsPath, "ThirdPlugins/ActionComponent/Actions");
                ActionModule.Instance.Initialize(path, recordPath, actionPath, MainWindowHandle);
                ActionHelper.Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }

        void Release_ActionModule()
        {
            try
            {
                ActionModule.Instance.Release();
                ActionHelper.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Runs from the delayed queue, after Init_TmpDirectory has set tempDirctory.
        /// </summary>
        void Init_LOModule()
        {
            LogTime.StartRecord("(延迟初始化)LO解析初始化用时");
            try
            {
                LOParseManager.Instance.Initialize(tempDirctory);
                // The handlers are added with +=, so calling this method a second time would make
                // each parse event call its handler twice.
                LOParseManager.Instance.OnParsePagesInsertCompletedEvent += Instance_OnParsePagesInsertCompletedEvent;
                LOParseManager.Instance.OnParseCompletedEvent += Instance_OnParseCompletedEvent;
                LOParseManager.Instance.OnFileBrokenEvent += OnPPTFileBroken;
                LOParseManager.Instance.OnParsePageCompletedEvent += OnParsePageItemsCompleted;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }
        #endregion
    }
}
