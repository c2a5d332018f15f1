/*
 * Starts and stops the editor's feature modules for AppManager. Most Init_ methods wrap one
 * subsystem's start-up in a try/catch that logs the error, and most also time it between paired
 * LogTime.StartRecord and EndRecord calls. Several Init_ methods attach AppManager handlers to
 * events on singletons or container-resolved services: parsing, the Edit/Play state machine,
 * snapshots, gizmos and item reset. The matching Release_ methods shut the subsystem down and
 * detach those same named handlers. The updater path loads an update SDK, may terminate a set of
 * processes and then the app itself, and starts a repeating check timer whose static state
 * stopCheckUpdateTimer tears down.
 */
using Autofac;
using ND3DPPTCommon;
using SylaTec;
using PriviZo.AssimpTriLib;
using PriviZo.Clipboard;
using PriviZo.DataProvider;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace EltaTix
{
    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {
        #region release
        /// <summary>
        /// Releases the parse manager, passing whether the app runs in the Unity editor, then
        /// detaches the four parse callbacks; an exception in any step is logged and the rest of
        /// the block is skipped.
        /// </summary>
        private void Release_LOModule()
        {
            try
            {
                SylaTec.LO.LOParseManager.Instance.DoRelease(UnityEngine.Application.isEditor);
                SylaTec.LO.LOParseManager.Instance.OnParsePagesInsertCompletedEvent -= Instance_OnParsePagesInsertCompletedEvent;
                SylaTec.LO.LOParseManager.Instance.OnParseCompletedEvent -= Instance_OnParseCompletedEvent;
                SylaTec.LO.LOParseManager.Instance.OnFileBrokenEvent -= OnPPTFileBroken;
                SylaTec.LO.LOParseManager.Instance.OnParsePageCompletedEvent -= OnParsePageItemsCompleted;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        
        /// <summary>
        /// Applies cached commands first. If the launcher handed over a non-empty file path, opens
        /// that file and then calls SetLauncherDefaultData on the handler; a null or empty path
        /// skips both steps.
        /// </summary>
        private void Deal_StartUpParam()
        {
            try
            {
                LogTime.StartRecord("(延迟初始化)启动参数处理用时");

                _launcher.CommandsParser.ApplyCacheCommands();

                if (_launcher != null && _launcher.LauncherDataHandler != null && !string.IsNullOrEmpty(_launcher.LauncherDataHandler.launcherMsg.filepath))
                {
                    LogHelper.Log("打开Launcher启动的PPTX文件  " + _launcher.LauncherDataHandler.launcherMsg.filepath);
                    OpenFile.Open(_launcher.LauncherDataHandler.launcherMsg.filepath);
                    _launcher.LauncherDataHandler.SetLauncherDefaultData();
                }

                LogTime.EndRecord();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// EndRecord sits outside the try, so the timing record is closed even when Initialize
        /// throws.
        /// </summary>
        private void Init_AI()
        {
            LogTime.StartRecord("(延迟初始化)AI助手初始化用时");
            try
            {
                AIManager.Instance.Initialize();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }
        /// <summary>
        /// The error is logged here instead of being thrown, so a failing AI release does not reach
        /// the caller.
        /// </summary>
        private void Release_AI()
        {
            try
            {
                AIManager.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        private void Init_ItemShadow()
        {
            LogTime.StartRecord("(延迟初始化)元素辅助线初始化用时");
            try
            {
                ItemShadowManager.Instance.Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }

        private void Release_ItemShadow()
        {
            try
            {
                ItemShadowManager.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }


        /// <summary>
        /// Timed like the other deferred inits; the record closes after the catch, whether or not a
        /// step threw.
        /// </summary>
        private void Init_ModelControl()
        {

            LogTime.StartRecord("(延迟初始化)模型控制初始化用时");

            try
            {
                // The model import component is initialized from the assimp.ab bundle under
                // StreamingAssetsPath/ThirdPlugins/3DModel before ModelController.Initialize runs.
                PriviZo.AssimpTriLib.AssimpComponent _aComponent = new AssimpComponent();
                _aComponent.Initialize(Path.Combine(StreamingAssetsPath, "ThirdPlugins/3DModel/assimp.ab"));
                ModelController.Instance.Initialize();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            LogTime.EndRecord();

        }
        private void Release_ModelControl()
        {
            try
            {
                ModelController.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }



        private void Init_Panorama()
        {
        }

        /// <summary>
        /// Mobile connection runs only on Windows; on any other platform neither the init nor its
        /// release registration happens.
        /// </summary>
        private void Init_Mobile()
        {
            if (PlatformUtility.IsWindows)
            {
                
                LogTime.StartRecord("(延迟初始化)手机连接初始化用时");

                try
                {
                    MobileModel.Instance.Init();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }

                //wndProc+异步任务释放顺序无关
                if (!_winprocRelectList.Contains(new Action(this.Release_Mobile)))
                {
                    // A freshly built Action over the same instance method compares equal to one
                    // already in the list, so the Contains check keeps Release_Mobile from being
                    // queued twice if Init_Mobile runs again.
                    _winprocRelectList.Add(new Action(this.Release_Mobile));
                }

                LogTime.EndRecord();
            }
        }

        private void Release_Mobile()
        {
            if (PlatformUtility.IsWindows)
            {
                // Time.realtimeSinceStartup is in seconds and ignores time scale; the elapsed time
                // is logged even when UnInit threw, because the catch only logs.
                float startTime = Time.realtimeSinceStartup;
                try
                {
                    MobileModel.Instance.UnInit();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
                LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release info: release MobileModel module time " + (Time.realtimeSinceStartup - startTime));
            }
        }

        /// <summary>
        /// Starts the recording controller, then the manager with RoamingDirctory; neither call is
        /// inside a try/catch, so an exception here reaches the caller.
        /// </summary>
        private void Init_VideoRecorder()
        {
            LogTime.StartRecord("(延迟初始化)视频导出初始化用时");
            VideoRecorderController.Instance.Init();
            VideoRecorderManager.Instance.Init(RoamingDirctory);
            LogTime.EndRecord();
        }

       

        /// <summary>
        /// Releases in the same order as Init_VideoRecorder: controller first, then manager.
        /// </summary>
        private void Release_VideoRecorder()
        {
            VideoRecorderController.Instance.Release();
            VideoRecorderManager.Instance.Release();
        }

        private void Init_MouseCursor()
        {
            try
            {
                LogTime.StartRecord("(延迟初始化)鼠标光标初始化用时");
                CursorSystem.CursorManager.Init();
                LogTime.EndRecord();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// Logs how many real seconds ReleaseSelf took, measured the same way as in Release_Mobile.
        /// </summary>
        private void Release_MouseCursor()
        {
            float startTime = Time.realtimeSinceStartup;
            CursorSystem.CursorManager.ReleaseSelf();
            LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release_MouseCursor info: release cursorSys module time " + (Time.realtimeSinceStartup - startTime));
        }

        private void Init_OnlineFuncModule()
        {
        }
        private void Release_OnlineFuncModule()
        {
        }

        /// <summary>
        /// Guide start-up runs only when the run environment's play mode is Guide, while
        /// Release_Guide calls GuideManager.Release in every mode.
        /// </summary>
        private void Init_Guide()
        {
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Guide)
            {
                LogTime.StartRecord("(延迟初始化)引导初始化用时");

                try
                {
                    GuideManager.Instance.Start();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }

                LogTime.EndRecord();
            }
        }
        private void Release_Guide()
        {
            try
            {
                GuideManager.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// ParseReportManager is resolved from the Autofac container on each call; whether Init and
        /// Release reach the same instance depends on how the container registers it.
        /// </summary>
        private void Init_ParseReport()
        {
            LogTime.StartRecord("(延迟初始化)解析report初始化用时");
            try
            {
                Autofac.DependencyInjection.Container.Resolve<ParseReportManager>().Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }
        private void Release_ParseReport()
        {
            try
            {
                Autofac.DependencyInjection.Container.Resolve<ParseReportManager>().Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Starts the basic operation module, attaches the item operation listener from the
        /// container, then registers OnAttachGizmo so newly attached gizmos get the pointer-down
        /// hook.
        /// </summary>
        private void Init_BasicOpModule()
        {
            LogTime.StartRecord("(主线程初始化)基础操作组件初始化用时");
            try
            {
                BasicOperationModule.Instance.Initialize();
                Autofac.DependencyInjection.Container.Resolve<DealItemBasicOperation>().RegistListener();
                BasicOperation.OperationManager.Instance.RegisterAttachGizmoListener(OnAttachGizmo);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            LogTime.EndRecord();
        }

        /// <summary>
        /// Mirrors Init_BasicOpModule step for step, passing the same OnAttachGizmo method group
        /// that was registered.
        /// </summary>
        private void Release_BasicOpModule()
        {
            BasicOperationModule.Instance.Release();
            Autofac.DependencyInjection.Container.Resolve<DealItemBasicOperation>().RemoveListener();
            BasicOperation.OperationManager.Instance.RemoveAttachGizmoListener(OnAttachGizmo);
        }
        /// <summary>
        /// For every gizmo that has an object, finds each GizmoEventHandler beneath it, inactive
        /// children included because GetComponentsInChildren gets true, and hooks
        /// OnPointerDownGizmoHandler to its pointer-down event. A null list or a gizmo with no
        /// object is skipped.
        /// </summary>
        private void OnAttachGizmo(List<BasicOperation.Gizmo2DControlInfo> gizmos)
        {
            if (gizmos != null)
            {
                for (int i = 0; i < gizmos.Count; i++)
                {
                    if (gizmos[i].gizmoObj != null)
                    {
                        BasicOperation.GizmoEventHandler[] eventHandlerArr = gizmos[i].gizmoObj.GetComponentsInChildren<BasicOperation.GizmoEventHandler>(true);
                        for (int k = 0; k < eventHandlerArr.Length; k++)
                        {
                            // Removing before adding leaves one subscription per handler even when
                            // the same gizmo is reported again; a handler seen on three attach
                            // calls still fires OnPointerDownGizmoHandler once per press.
                            eventHandlerArr[k].onPointerDown.RemoveListener(OnPointerDownGizmoHandler);
                            eventHandlerArr[k].onPointerDown.AddListener(OnPointerDownGizmoHandler);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pressing a gizmo first ends any active 3D text input. Then, for each selected item that
        /// is a form component backed by a real item, resets the drag's selected cell data and
        /// clears the form's select behaviour; other selected items are left unchanged.
        /// </summary>
        private void OnPointerDownGizmoHandler(UnityEngine.EventSystems.PointerEventData eventData)
        {
            Text3DInputUtility.Instance.DeactivateInput();
            List<PriviZo.DataProvider.BaseData.BaseInstance> instances = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (instances != null)
            {
                for (int i = 0; i < instances.Count; i++)
                {
                    if (instances[i] is PriviZo.Form.ItemFormComp)
                    {
                        PriviZo.Form.ItemFormComp itemFormComp = instances[i] as PriviZo.Form.ItemFormComp;
                        if (itemFormComp.itemDataForm.IsRealItem)
                        {
                            itemFormComp.FormItemDrag.ResetSelectedCellData();

                            PriviZo.Form.FormDisplayManager.Instance.ClearFormSelectBehaviour(itemFormComp);
                        }
                    }
                }
            }
        }





        /// <summary>
        /// Gives the state manager a table of exactly two states, Edit and Play, before
        /// subscribing, so the transition handlers are attached only once the table is in place; if
        /// Initialize throws, neither handler is attached.
        /// </summary>
        private void Init_PPTMode()
        {
            try
            {

                //PPT模式初始化
                Dictionary<FSMStateEnum, FSMState> _statesDict = new Dictionary<FSMStateEnum, FSMState>();
                _statesDict[FSMStateEnum.Edit] = new EditState();
                _statesDict[FSMStateEnum.Play] = new PlayState();
                PPTStateManager.Instance.Initialize(_statesDict);

                PPTStateManager.Instance.OnBeforeStateTransition += OnBeforeStateTransition;
                PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Only detaches the two transition handlers; the state table passed in Init_PPTMode is not
        /// released here.
        /// </summary>
        private void Release_PPTMode()
        {
            PPTStateManager.Instance.OnBeforeStateTransition -= OnBeforeStateTransition;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        }

        /// <summary>
        /// All updater work is Windows only, and every step inside is covered by one try/catch.
        /// </summary>
        private void Init_UpdaterModule()
        {
            LogHelper.Log("Init_UpdaterModule");

            if(PlatformUtility.IsWindows)
            {
                try
                {
                    string updaterPath = string.Empty;
                    // In the editor the SDK is looked for in an Updater folder beside the data
                    // folder, in a build in the data folder's parent itself; DataPath
                    // /app/Game_Data gives /app/Game_Data/../Updater in the editor and
                    // /app/Game_Data/../ in a build.
                    if (isEditor)
                    {
                        updaterPath = Path.Combine(DataPath + "/../" , "Updater");
                    }
                    else
                    {
                        updaterPath = DataPath + "/../";
                    }
                    // When the folder is missing only a log line is written, but the update
                    // callbacks, the statistics request and Init_Timer below still run.
                    if (!string.IsNullOrEmpty(updaterPath) && System.IO.Directory.Exists(updaterPath))
                    {
                        PriviZo.Update.UpdateManager.Instance.LoadUpdateSDK(updaterPath, MainWindowHandle);
                        PriviZo.Update.UpdateManager.Instance.Initialize();
                        nint window = System.IntPtr.Zero;
                        window = default(nint);
                        // ShouldExit is asked with a zero window handle; a true result ends the
                        // app only outside the Unity editor.
                        bool exit = PriviZo.Update.UpdateManager.Instance.ShouldExit(window);
                        if (exit)
                        {
                            if (Application.isEditor == false)
                            {
                                // The listed processes are terminated by name before the app
                                // exits. Each name has its own try/catch, so one failing lookup or
                                // Kill does not stop the remaining names.
                                List<string> killNameList = new List<string>();
                                killNameList.Add("ndnode");
                                killNameList.Add("QuariVikClients");
                                killNameList.Add("3DCefClients");
                                killNameList.Add("NDVLCPlayer");
                                killNameList.Add("NatureLanProcess");
                                killNameList.Add("LoSdkServer");

                                killNameList.Add("python");
                                killNameList.Add("soffice");

                                killNameList.Add("soffice");
                                killNameList.Add("PPTMonitor");
                                killNameList.Add("PPTServices");
                                killNameList.Add("launcher");

                                for (int i = 0; i < killNameList.Count; i++)
                                {
                                    try
                                    {
                                        string processName = killNameList[i];
                                        Process[] processes = Process.GetProcessesByName(processName);
                                        if (processes != null && processes.Length != 0)
                                        {
                                            // Walks the matches from last to first and kills every
                                            // non-null one; when no process has the name, only a
                                            // not-found line is logged.
                                            for (int k = processes.Length - 1; k >= 0; k--)
                                            {
                                                if (processes[k] != null)
                                                {
                                                    LogHelper.Log(string.Format("UpdateModule Exit kill process {0}", processName));
                                                    processes[k].Kill();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            LogHelper.Log(string.Format("UpdateModule Exit process {0} not found", processName));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.LogError(ex);
                                    }
                                }

                                #region Exit

                                // Before ending itself the app releases the parse manager with
                                // true as its flag and the clipboard manager, then asks the main
                                // window to close and kills the current process.
                                SylaTec.LO.LOParseManager.Instance.DoRelease(true);
                                PriviZo.Clipboard.ClipboardManager.Instance.Release();

                                Process process = Process.GetCurrentProcess();
                                if (process != null)
                                {
                                    process.CloseMainWindow();
                                    process.Kill();
                                }

                                #endregion
                            }
                        }

                        // The language table is filled before it is read, and the updater is given
                        // entry 0 of it as its current language.
                        InitUpdateLanguageDic();

                        PriviZo.Update.UpdateManager.Instance.SetOptionW(PriviZo.Update.OptionType.NET_UPDATE_CURRENT_LANG, UpdateLanguageDic[0]);
                    }
                    else
                    {
                        LogHelper.Log("Update sdk not exist");
                    }
                    PriviZo.Update.UpdateManager.Instance.OnUpdateProcCallBack += Instance_OnUpdateProcCallBack;
                    PriviZo.Update.UpdateManager.Instance.OnUpdateStatisticsCallBack += Instance_OnUpdateStatisticsCallBack;
                    PriviZo.Update.UpdateManager.Instance.OnUpdateCheckCallBack += Instance_OnUpdateCheckCallBack;
                    PriviZo.Update.UpdateManager.Instance.GetStatisticsData();

                    // Starts the repeating update check, which Init_Timer creates only outside the
                    // editor.
                    Init_Timer();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
        }

        /// <summary>
        /// Static, so it needs no AppManager instance. Closes the update tip panel if open, hides
        /// the main dialog's tip and clears the show-tip setting. Disposes the check timer and
        /// nulls it so a later Init_Timer creates a new one, and stops the close-tip timer without
        /// disposing it.
        /// </summary>
        public static void stopCheckUpdateTimer()
        {
            UIUpdateTipPanel tipPanel = UIManager.Instance.GetExistDlg<UIUpdateTipPanel>();
            if (tipPanel != null)
            {
                UIManager.Instance.Close<UIUpdateTipPanel>();
            }

            var mainDlg = UIManager.Instance.GetExistDlg<DlgMain>();
            if (mainDlg != null)
            {
                mainDlg.showHideUpdateTip(false);
            }

            SetSettingShowTip(false);


            if (tCheckUpdate != null)
            {
                LogHelper.Log("tCheckUpdate != null");
                tCheckUpdate.Dispose();
                tCheckUpdate = null;
            }

            #region 是否需要
            if (tCloseTip != null)
            {
                tCloseTip.Stop();
            }
            #endregion
        }
        /// <summary>
        /// Close-tip timer handler: closes the tip panel only when _updateTipPanel is set.
        /// </summary>
        void tCloseTip_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            LogHelper.Log("tCloseTip_Elapsed");
            if (_updateTipPanel != null)
            {
                UIManager.Instance.Close<UIUpdateTipPanel>();
            }
        }

        /// <summary>
        /// Adds keys 0, 1 and 2 only where missing, so repeated calls neither throw on a duplicate
        /// key nor overwrite an existing value.
        /// </summary>
        void InitUpdateLanguageDic()
        {
            if (UpdateLanguageDic.ContainsKey(0) == false)
                UpdateLanguageDic.Add(0, "zh_CN");
            if (UpdateLanguageDic.ContainsKey(1) == false)
                UpdateLanguageDic.Add(1, "zh_HK");
            if (UpdateLanguageDic.ContainsKey(2) == false)
                UpdateLanguageDic.Add(2, "en_US");
        }


        /// <summary>
        /// Creates the check timer once and only outside the editor; a non-null tCheckUpdate means
        /// one already exists, and only a log line is written.
        /// </summary>
        void Init_Timer()
        {
            LogHelper.Log("Init_Timer");

            if (isEditor == false)
            {
                LogHelper.Log("!Application.isEditor");
                try
                {
                    if (tCheckUpdate == null)
                    {
                        LogHelper.Log("tCheckUpdate == null");
                        System.Threading.TimerCallback cb = new System.Threading.TimerCallback(timerCall);
                        // Due time 0 fires the first check at once, and the period 30 * 60 * 1000
                        // = 1,800,000 ms repeats it every 30 minutes; System.Threading.Timer runs
                        // timerCall on a thread-pool thread, not Unity's main thread.
                        tCheckUpdate = new System.Threading.Timer(cb, null, 0, 30 * 60 * 1000);
                    }
                    else
                    {
                        LogHelper.Log("tCheckUpdate != null");
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
            else
            {
                LogHelper.Log("!Application.isEditor false");
            }
        }

        /// <summary>
        /// Static flag read back by GetSettingShowTip; stopCheckUpdateTimer sets it to false.
        /// </summary>
        public static void SetSettingShowTip(bool bShow)
        {
            bSettingUpdateShowTip = bShow;
        }
        public static bool GetSettingShowTip()
        {
            return bSettingUpdateShowTip;
        }

        /// <summary>
        /// Static timer callback; each tick asks the update manager to run Detect.
        /// </summary>
        private static void timerCall(object obj)
        {
            LogHelper.Log("timerCall");
            PriviZo.Update.UpdateManager.Instance.Detect();
        }

        /// <summary>
        /// Picks the statistics key by build type: PRODUCTION gets the release key, and any other
        /// build type gets the debug key.
        /// </summary>
        private static void Init_StatisticsModule()
        {
            try
            {
                string appKey = "YOUR_STATISTIC_APP_KEY_RELEASE";//频次限制default
                if (RunEnvironment.Instance.BuildType == BuildType.PRODUCTION)
                {
                    appKey = "YOUR_STATISTIC_APP_KEY_RELEASE";//release
                }
                else
                {
                    appKey = "YOUR_STATISTIC_APP_KEY_DEBUG";//debug
                }

                string appPath = UnityEngine.Application.dataPath + "/../";
                //是否有deb通道版本文件，并读取版本号信息
                string debFilePath = appPath + @"/YanYiVersion.dat";
                // The version defaults to YanYi. The version file beside the data folder overrides
                // it with its first line, but only when the file has at least three lines and that
                // line is non-empty; lines A, B, C give A, while a two-line file keeps the
                // default.
                string appVersion = "YanYi";//默认统一为YanYi
                if (File.Exists(debFilePath))
                {
                    string[] fileStr = File.ReadAllLines(debFilePath);
                    if (fileStr != null && fileStr.Length >= 3)
                    {
                        appVersion = string.IsNullOrEmpty(fileStr[0]) ? "YanYi" : fileStr[0];
                        LogHelper.Log("appVersion = " + appVersion);
                    }
                }


                string pluginPath = string.Empty;
                // The editor loads the plugin from the x64 statistics folder under Assets; a build
                // uses the Plugins folder under the data path.
                if (UnityEngine.Application.isEditor)
                {
                    pluginPath = Path.Combine(UnityEngine.Application.dataPath, @"Plugins/ThirdPlugins/Statistic/x64");
                }
                else
                {
                    string configFile = Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/Statistic/CloudServer.ini");
                    string configFile2 = Path.Combine(UnityEngine.Application.dataPath, "Plugins/CloudServer.ini");
                    // Copies the server ini from streaming assets into Plugins only when the
                    // target is absent, so an existing copy is never overwritten.
                    if (File.Exists(configFile) && !File.Exists(configFile2))
                    {
                        File.Copy(configFile, configFile2);
                    }

                    pluginPath = Path.Combine(UnityEngine.Application.dataPath, "Plugins");
                }

                if (!string.IsNullOrEmpty(pluginPath))
                {
                    // Install info is read before the app name is looked up in it; the manager is
                    // started with the Produce environment in every build, and only the key
                    // differs.
                    StatisticEventImpl.Instance.ReadInstallInfo();
                    string appName = StatisticEventImpl.Instance.GetInstallInfoValue("name");
                    PriviZo.Statistic.StatisticManager.Instance.Initialize(pluginPath, appKey, appVersion, appName, true, PriviZo.Statistic.StatisticEnvType.Produce);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        private void Release_StatisticsModule()
        {
            PriviZo.Statistic.StatisticManager.Instance.DoRelease();
        }




        /// <summary>
        /// Setting LoginCompleteEvent to null drops any earlier subscribers before Initialize; the
        /// callback given to Initialize then hooks a state-transition lambda.
        /// </summary>
        private void Init_OnlineRes()
        {
            LogTime.StartRecord("(延迟初始化)在线资源管理初始化用时");
            try
            {
                OnlineResListManager.Instance.LoginCompleteEvent = null;
                OnlineResListManager.Instance.Initialize(() =>
                {
                    PPTStateManager.Instance.OnStateTransitionChanged += (sender, args) =>
                    {
                        // Acts only when post-processing is present: entering Play sets the filter
                        // culling mask to 6160 and passes 1 to the post-processing controller,
                        // while any other state sets the mask to 0 and passes 0.
                        if (args != null && PostProcessing.PostProcessingController.Instance.IsContainPost())
                        {
                            int isPlayModel = (args.CurState == FSMStateEnum.Play) ? 1 : 0;
                            if (isPlayModel == 0)
                            {
                                TransitionPlayControl.Instance.SetFilterCullingMask(0);
                            }
                            else
                            {
                                TransitionPlayControl.Instance.SetFilterCullingMask(6160);
                            }
                            PostProcessing.PostProcessingController.Instance.OnStateChanged(isPlayModel);
                        }
                    };                                                                                      
                });
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }
        private void Release_OnlineRes()
        {
            // Logs the real seconds OnlineResListManager.Release took.
            float startTime = Time.realtimeSinceStartup;
            OnlineResListManager.Instance.Release();
            LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release_OnlineRes info: release OnlineRes module time " + (Time.realtimeSinceStartup - startTime));
        }



        private void Init_PrivateResources()
        {
            LogTime.StartRecord("(延迟初始化)私有库初初始化用时");
            try
            {
                PrivateResourcesManager.Instance.Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }


        private void Release_PrivateResources()
        {
            // Logs the real seconds PrivateResourcesManager.Release took.
            float startTime = Time.realtimeSinceStartup;
            PrivateResourcesManager.Instance.Release();
            LogHelper.Log(" ## Uni Output ## module: 3DPPTEditor Plugin cls:AppManager func:Release_PrivateResources info: release privateResources module time " + (Time.realtimeSinceStartup - startTime));

        }



        /// <summary>
        /// Initializes the snapshot file helper, then subscribes the start and completion handlers
        /// that keep the image background in line with the snapshot camera.
        /// </summary>
        private void Init_SnapshotModule()
        {
            LogTime.StartRecord("(主线程初始化)截图模块初始化用时");
            try
            {
                SnapshotFileBizUtility.Instance.Init();
                PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotStart += OnSnapshotStartEvent;
                PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotCompeleted += OnSnapshotCompeleted;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }

        private void Release_SnapshotModule()
        {
            SnapshotFileBizUtility.Instance.Release();
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotStart -= OnSnapshotStartEvent;
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotCompeleted -= OnSnapshotCompeleted;
        }



        /// <summary>
        /// Before a snapshot, if the image background is active in the hierarchy and has a
        /// FitInCamera, moves it for the current frame to the camera pose the snapshot will use.
        /// </summary>
        private void OnSnapshotStartEvent(object sender, PriviZo.Snapshot.SnapshotEventArgs e)
        {
            GameObject go = ImageBgComponent.ImageScene.Instance.GObject;
            if (go != null && go.activeInHierarchy)
            {
                ImageBgComponent.FitInCamera fit = go.GetComponent<ImageBgComponent.FitInCamera>();
                if (fit != null)
                {

                    PriviZo.PPTSceneModule.SceneTrack track = null;
                    // A GameObject target is resolved to its page and then to that page's scene
                    // track, and a TrackSnapshotWork target is looked up by its track index; any
                    // other target, or a page with no track, leaves track null.
                    if (e.Target is GameObject)
                    {
                        PriviZo.PPTPage.PageInstance page_i = GalroRo.FileManager.Instance.GetPage(e.Target as GameObject);
                        if (page_i != null)
                        {
                            track = SceneTrackController.Instance.GetSceneTrackByPage(page_i);
                        }
                    }
                    else if (e.Target is TrackSnapshotWork)
                    {
                        track = SceneTrackController.Instance.GetSceneTrackByTrackIndex((e.Target as TrackSnapshotWork).Index);
                    }

                    Vector3 toPosition; Quaternion toRotation;
                    // With a track, its stored camera position and its Euler rotation turned into
                    // a quaternion are used; without one, the main camera's current pose is used.
                    if (track != null)
                    {
                        toPosition = track.GetCameraPos();
                        toRotation = Quaternion.Euler(track.GetCameraRot());
                    }
                    else
                    {
                        toPosition = CameraManager.MainCamera.gameObject.transform.position;
                        toRotation = CameraManager.MainCamera.gameObject.transform.rotation;
                    }

                    fit.MoveToPositionOnCurFrame(toPosition, toRotation);
                }
            }
        }

        /// <summary>
        /// After a snapshot of a GameObject target, refits the background to the window; snapshots
        /// of other targets leave it where OnSnapshotStartEvent put it.
        /// </summary>
        private void OnSnapshotCompeleted(object sender, PriviZo.Snapshot.SnapshotEventArgs e)
        {
            GameObject go = ImageBgComponent.ImageScene.Instance.GObject;
            if (go != null && go.activeInHierarchy)
            {
                if (e.Target is GameObject)
                {
                    ImageBgComponent.FitInCamera fit = go.GetComponent<ImageBgComponent.FitInCamera>();
                    fit?.FitByWindow();
                }
            }
        }



        private void Init_MultiLanguageModule()
        {
            try
            {
                string resourcePath = UnityEngine.Application.streamingAssetsPath + "/ThirdPlugins/Language";
                // Android passes without the directory check because Unity keeps streaming assets
                // inside the APK there, where Directory.Exists cannot see them.
                if (Directory.Exists(resourcePath) || PlatformUtility.IsAndroid)
                {
                    // Language resources are loaded before MultiLanguageService.Init runs.
                    MultiLanguage.MultiLanguageManager.Instance.Initialize(resourcePath);
                    MultiLanguageService.Instance.Init();
                }
                else
                {
                    LogHelper.Log("MultiLanguage res directory not exsit");
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }



        /// <summary>
        /// Starts the reset manager and helper, then routes three events into ResetItemManager:
        /// items added by an artificial operation, text edits from the 3D text input, and finished
        /// math refreshes.
        /// </summary>
        private void Init_ResetItemManager()
        {
            try
            {
                ResetItemManager.Instance.Init();
                ResetItemHelper.Instance.Init();
                Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().
                    onAddItemAction += ResetItemManager.Instance.ResetItemOriginInfoByArtificialOperationItem;
                //全局侦听：元素文本修改
                Text3DInputUtility.Instance.AddValueChangeListener(ResetItemManager.Instance.RefreshStateByItemTextValueChanged);
                //自动侦听：元素公式
                InsertItemMath insertMath = Autofac.DependencyInjection.Container.Resolve<InsertItemMath>();
                insertMath.OnRefreshMathDataCompleted += ResetItemManager.Instance.RefreshItemMath;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// Reverses Init_ResetItemManager with the same method groups, which compare equal to the
        /// subscribed delegates; removal from ArtificialOperationItem and InsertItemMath reaches
        /// the original subscriptions only if the container returns the same instances as during
        /// init.
        /// </summary>
        private void Release_ResetItemManager()
        {
            try
            {
                ResetItemManager.Instance.Release();
                ResetItemHelper.Instance.Release();

                Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().
                    onAddItemAction -= ResetItemManager.Instance.ResetItemOriginInfoByArtificialOperationItem;
                //全局侦听：元素文本修改
                Text3DInputUtility.Instance.RemoveValueChangeListener(ResetItemManager.Instance.RefreshStateByItemTextValueChanged);
                //自动侦听：元素公式
                InsertItemMath insertMath = Autofac.DependencyInjection.Container.Resolve<InsertItemMath>();
                insertMath.OnRefreshMathDataCompleted -= ResetItemManager.Instance.RefreshItemMath;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        #endregion
    }
}
