/*
 * Bridges the presentation app and a connected phone controller. Once MobileControlMgr reports a
 * successful start, Init attaches handlers for file, page, play state, scene, snapshot, video,
 * window, AI and language events, and each handler pushes the matching state to the phone. Phone
 * commands enter through OnRecvOper, which queues work through Loom, unwraps the session JSON and
 * dispatches on the tool name to the Parse methods. AI and video traffic travels in the JSON
 * envelope that SendPassThroughData builds and ParsePassThroughData reads. Thumbnail requests wait
 * in a dictionary keyed by page id until a snapshot is saved and sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Autofac;
using MultiLanguage;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.MobileControl;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using Newtonsoft.Json.Linq;
using GalroRo;
using ND3DPPTCommon;
using SylaTec;
using JsonHelper = PriviZo.MobileControl.JsonHelper;

namespace EltaTix
{
    /// <summary>
    /// 手机连接的原型模型
    /// </summary>
    public class MobileModel
    {
        #region 事件和回调
        /// <summary>
        /// Signature of the model callback: Parse3DPPT passes MobileEventCode.MOBILE_GET_MODEL_CODE
        /// as code and the phone's raw value string as content.
        /// </summary>
        public delegate void OnReceiveModelDelegate(int code, string content);
        /// <summary>
        /// A public multicast field rather than an event. Parse3DPPT checks it for null before
        /// calling it, so when nothing is assigned, 3D resource messages are dropped.
        /// </summary>
        public OnReceiveModelDelegate OnReceiveModelEvent;
        /// <summary>
        /// Invoked by CloseApp, after any switch from Play to Edit, when the phone asks to close
        /// the app. The null-conditional call makes a subscriber optional.
        /// </summary>
        public Action OnCloseAppByMobile;
        #endregion
        #region 数据成员
        /// <summary>
        /// Shared lock object for the lazy creation of the singleton below.
        /// </summary>
        private static object locker = new Object();
        private static MobileModel _instance;
        /// <summary>
        /// Double-checked lazy singleton. The outer null check skips the lock once the instance
        /// exists. The inner check stops two threads that both passed the outer check from each
        /// building an instance.
        /// </summary>
        public static MobileModel Instance {
            get {
                if (_instance == null)
                    lock (locker) {
                        if (_instance == null)
                        {
                            _instance = new MobileModel();
                        }
                    }
                return _instance;
            }
        }
        /// <summary>
        /// Writes snapshot textures to disk. OnSnapshotCompeleted hands it the target path, the
        /// texture and a callback that sends the thumbnail to the phone.
        /// </summary>
        private ThreadSaveImageWorkQueue _saveImageWorkQueue = new ThreadSaveImageWorkQueue();
        /// <summary>
        /// Takes snapshot work for thumbnail commands. ProceThumb queues one piece of work per page
        /// id, and its callback clears the pending command for that id.
        /// </summary>
        private PageSpanshotWorkQueue _pageSpanshotWorkQueue = new PageSpanshotWorkQueue();
        /// <summary>
        /// Path of the most recently opened file. It is set when opening completes and cleared when
        /// any save completes. ParseFiletransfer falls back to it when the current file has no
        /// FilePath.
        /// </summary>
        private string _openFilePath = string.Empty;
        /// <summary>
        /// Whether the main window is minimized. Only OnWindowSytleChanage updates it; MiniWindow
        /// and SyncWindow read it.
        /// </summary>
        private bool _isWindowMin = false;
        /// <summary>
        /// Holds the last brush command from the phone: true after 'open', false after 'close'.
        /// </summary>
        private bool isOpenBrush = false;
        /// <summary>
        /// Set to true when the controller reports 'online'.
        /// </summary>
        private bool _connected = false;
        #endregion
        /// <summary>
        /// Backing store for OnBrushMsgReceived. ParseBrush raises it with this model as the
        /// sender.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<BrushEventArgs>> onBrushMsgReceived
           = new ND3DPPTCommon.WeakEvent<EventHandler<BrushEventArgs>>();

        /// <summary>
        /// Private, so Instance is the only way to obtain a model.
        /// </summary>
        private MobileModel()
        {

        }
        /// <summary>
        /// Subscribers are added to and removed from the WeakEvent field rather than a plain
        /// delegate.
        /// </summary>
        public event EventHandler<BrushEventArgs> OnBrushMsgReceived {
            add { this.onBrushMsgReceived.Add(value); }
            remove { this.onBrushMsgReceived.Remove(value); }
        }
        /// <summary>
        /// Pending thumbnail requests keyed by page id. A newer request for the same page
        /// overwrites the older one, so only the last requester for that page receives the file.
        /// </summary>
        private Dictionary<string, MoRecvCmdOper> _snapshotCmdDict = new Dictionary<string, MoRecvCmdOper>();

        #region 初始化与析构
        /// <summary>
        /// Starts the mobile control layer with the main window handle and the roaming directory.
        /// Every subscription is made inside the callback, and only when it reports success, so a
        /// failed start leaves the model detached. The language is passed with '-' turned into '_',
        /// e.g. 'zh-CN' becomes 'zh_CN'.
        /// </summary>
        public void Init()
        {
            MobileControlMgr.Instance.Init(AppManager.MainWindowHandle, SelvaNor.Instance.RoamingDirectory, (state) =>
            {
                if (state)
                {

                    // Seeds the phone with the file name and page count, or with an empty name and
                    // 0 when no file is open. It also sends the screen size and a rectangle from
                    // (0,0) to (width,height).
                    MobileControlMgr.Instance.SetPPTInfo(GalroRo.FileManager.Instance.CurrentFile?.FileName ?? string.Empty,
                        GalroRo.FileManager.Instance.CurrentFile?.PageCount ?? 0,
                        new PPTInfoObject.Size() { width = UnityEngine.Screen.width, height = UnityEngine.Screen.height },
                        new PPTInfoObject.Rect() { left = 0, top = 0, right = UnityEngine.Screen.width, bottom = UnityEngine.Screen.height });

                    // File and page events keep the phone's page count, file name and current page
                    // in step with the app.
                    GalroRo.FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
                    GalroRo.FileManager.Instance.OnPageCreated += Instance_OnPageCreated;
                    GalroRo.FileManager.Instance.OnPageMoved += Instance_OnPageMoved;
                    GalroRo.FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
                    GalroRo.FileManager.Instance.OnFileBackupCompeleted += Instance_OnFileBackupCompeleted;
                    GalroRo.FileManager.Instance.OnFileSaveCompeleted += Instance_OnFileSaveCompeleted;
                    GalroRo.FileManager.Instance.OnFileOpenStart += Instance_OnFileOpenStart;
                    GalroRo.FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
                    GalroRo.FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
                    GalroRo.FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;

                    // Controller status, received commands and unrecognised packets from the phone
                    // SDK.
                    MobileSdkMgr.Instance.OnCtrlerStatusAction += OnCtrlerStatus;
                    MobileSdkMgr.Instance.OnRecvOperAction += OnRecvOper;
                    MobileSdkMgr.Instance.OnRecvUnRecogPacketAction += OnRecvUnRecongPacket;


                    // Play and edit transitions, scene loads and snapshot completions drive the
                    // play state and thumbnail replies.
                    PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
                    PPTSceneController.Instance.OnSceneLoadCompleted += OnPPTSceneLoadCompleted;
                    SnapshotManager.Instance.OnSnapshotCompeleted += OnSnapshotCompeleted;

                    //视频全屏
                    MediaModuleEvent.OnItemEnterFullScreenPlayEvent.AddListener(this.OnVideoEnterFullScreen);
                    // Leaving full screen resyncs the video state, the same as entering it.
                    MediaModuleEvent.OnItemExitFullScreenPlayCompleteEvent.AddListener(this.OnVideoExitFullScreen);
                    // Play or pause from any source resyncs the video state, but only in Play mode
                    // (see OnPlayOrPauseVideoAction).
                    MediaModuleEvent.OnPlayOrPauseVideoActionEx += this.OnPlayOrPauseVideoAction;
                    //播放窗口最小化和最大化
                    WindowController.Instance.RegisterWndStyleChangedEvent(OnWindowSytleChanage);

                    //AI助手
                    AIManager.Instance.OnAIStatusChanged += SyncAIInfo;
                    // AI status and scale changes are forwarded as they happen. A scale change
                    // carries the new minimized flag.
                    AIManager.Instance.OnAIScaleChanged += SyncAIScale;
                    //语言切换
                    MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
                    // Pushes the current language once at startup. Later changes arrive through
                    // Instance_OnLanguageChanged.
                    SetMultiLanguage();
                }
            }, SylaTec.MultiLanguageDef.CurrentLanguage?.Replace('-', '_'));
        }

        /// <summary>
        /// Detaches the handlers registered in Init. Shutting down MobileControlMgr is the final
        /// step.
        /// </summary>
        public void UnInit()
        {
            GalroRo.FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            GalroRo.FileManager.Instance.OnPageCreated -= Instance_OnPageCreated;
            GalroRo.FileManager.Instance.OnPageMoved -= Instance_OnPageMoved;
            GalroRo.FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
            GalroRo.FileManager.Instance.OnFileBackupCompeleted -= Instance_OnFileBackupCompeleted;
            GalroRo.FileManager.Instance.OnFileSaveCompeleted -= Instance_OnFileSaveCompeleted;
            GalroRo.FileManager.Instance.OnFileOpenStart -= Instance_OnFileOpenStart;
            GalroRo.FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
            GalroRo.FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            GalroRo.FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;

            MobileSdkMgr.Instance.OnCtrlerStatusAction -= OnCtrlerStatus;
            MobileSdkMgr.Instance.OnRecvOperAction -= OnRecvOper;
            MobileSdkMgr.Instance.OnRecvUnRecogPacketAction -= OnRecvUnRecongPacket;


            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            PPTSceneController.Instance.OnSceneLoadCompleted -= OnPPTSceneLoadCompleted;

            //视频全屏
            MediaModuleEvent.OnItemEnterFullScreenPlayEvent.RemoveListener(this.OnVideoEnterFullScreen);
            MediaModuleEvent.OnItemExitFullScreenPlayEvent.RemoveListener(this.OnVideoExitFullScreen);
            SnapshotManager.Instance.OnSnapshotCompeleted -= OnSnapshotCompeleted;

            WindowController.Instance.RemoveWndStyleChangedEvent(OnWindowSytleChanage);

            AIManager.Instance.OnAIStatusChanged -= SyncAIInfo;

            AIManager.Instance.OnAIScaleChanged -= SyncAIScale;

            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;

              MobileControlMgr.Instance.UnInit();
        }

        #endregion

        #region Filemanager
        /// <summary>
        /// Reports a page switch as a 1-based number, e.g. index 0 becomes page 1, then refreshes
        /// AI and video state for the new page. The reference check ignores switches in any file
        /// other than the current one.
        /// </summary>
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (object.ReferenceEquals(e.File, GalroRo.FileManager.Instance.CurrentFile))
            {
                MobileControlMgr.Instance.PageChanaged(e.CurrentIndex + 1);
                SyncAIInfo();
                SyncVideoInfo();
            }
        }
        /// <summary>
        /// Page removal, move and creation each resend only the page count, and only for the
        /// current file.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            if (object.ReferenceEquals(e.File, GalroRo.FileManager.Instance.CurrentFile))
            {
                MobileControlMgr.Instance.SetPageCount(GalroRo.FileManager.Instance.CurrentFile.PageCount);
            }
        }

        private void Instance_OnPageMoved(object sender, PageMoveEventArgs e)
        {
            if (object.ReferenceEquals(e.File, GalroRo.FileManager.Instance.CurrentFile))
            {
                MobileControlMgr.Instance.SetPageCount(GalroRo.FileManager.Instance.CurrentFile.PageCount);
            }
        }

        private void Instance_OnPageCreated(object sender, PageCreatedEventArgs e)
        {
            if (object.ReferenceEquals(e.File, GalroRo.FileManager.Instance.CurrentFile))
            {
                MobileControlMgr.Instance.SetPageCount(GalroRo.FileManager.Instance.CurrentFile.PageCount);
            }
        }


        /// <summary>
        /// A backup or save can change the name, so both the page count and the file name are
        /// resent.
        /// </summary>
        private void Instance_OnFileBackupCompeleted(object sender, FileBackupedEventArgs e)
        {
            if (object.ReferenceEquals(e.File, GalroRo.FileManager.Instance.CurrentFile))
            {
                MobileControlMgr.Instance.SetPageCount(GalroRo.FileManager.Instance.CurrentFile.PageCount);
                MobileControlMgr.Instance.SetPPTName(GalroRo.FileManager.Instance.CurrentFile.FileName);
            }
        }

        private void Instance_OnFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
            if (object.ReferenceEquals(e.File, GalroRo.FileManager.Instance.CurrentFile))
            {
                MobileControlMgr.Instance.SetPageCount(GalroRo.FileManager.Instance.CurrentFile.PageCount);
                MobileControlMgr.Instance.SetPPTName(GalroRo.FileManager.Instance.CurrentFile.FileName);
            }
            // Cleared on every save completion, including saves of other files. After that,
            // ParseFiletransfer relies on the current file's own FilePath.
            _openFilePath = string.Empty;
        }

        private void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
        }

        /// <summary>
        /// Remembers the opened path and sends a full sync. It then starts a coroutine that resends
        /// the page count two seconds later.
        /// </summary>
        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            _openFilePath = e.FilePath;
            SyncInfo();
            ND3DPPTCommon.Task.CreateTask(DelaySetPageCount(), true);
        }
        /// <summary>
        /// When the switch leaves no file, the phone is told 0 pages and an empty name. Otherwise
        /// the count, the name and the 1-based current page are read from FileManager's current
        /// file, not from the event args.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (e.CurrentFile != null)
            {
                MobileControlMgr.Instance.SetPageCount(GalroRo.FileManager.Instance.CurrentFile.PageCount);
                MobileControlMgr.Instance.SetPPTName(GalroRo.FileManager.Instance.CurrentFile.FileName);
                MobileControlMgr.Instance.PageChanaged(GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
            }
            else
            {
                MobileControlMgr.Instance.SetPageCount(0);
                MobileControlMgr.Instance.SetPPTName(string.Empty);
            }
        }

        private void Instance_OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {
        }
        /// <summary>
        /// 切Scene耗时长
        /// </summary>
        private void OnPPTSceneLoadCompleted(string id, bool isSuccess)
        {
            // The scene id and success flag are not used. After any scene load the page count is
            // resent, provided a file is open.
            if (GalroRo.FileManager.Instance.CurrentFile == null)
                return;

            MobileControlMgr.Instance.SetPageCount(GalroRo.FileManager.Instance.CurrentFile.PageCount);
        }
        #endregion
        #region 多语言
        /// <summary>
        /// A language change is forwarded in the same '-' to '_' form that Init uses.
        /// </summary>
        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            SetMultiLanguage();
        }
        private void SetMultiLanguage()
        {
            MobileControlMgr.Instance.SetMobileLanguage(SylaTec.MultiLanguageDef.CurrentLanguage?.Replace('-', '_'));
        }
        #endregion
        /// <summary>
        /// Coroutine started by Instance_OnFileOpenCompeleted. It waits 2 seconds of Unity time,
        /// then resends the page count only if a file is still open.
        /// </summary>
        private IEnumerator DelaySetPageCount()
        {
            yield return new UnityEngine.WaitForSeconds(2.0f);
            if (GalroRo.FileManager.Instance.CurrentFile != null)
            {
                MobileControlMgr.Instance.SetPageCount(GalroRo.FileManager.Instance.CurrentFile.PageCount);
            }
        }
        /// <summary>
        /// Handles controller status from the SDK by queuing the work through
        /// Loom.QueueOnMainThread. Only the strings 'online' and 'offline' are acted on; any other
        /// state is ignored.
        /// </summary>
        private void OnCtrlerStatus(MobileState state)
        {
            Loom.QueueOnMainThread(() =>
            {
                if (state.state == "online")
                {
                    _connected = true;
                    DlgToast.ShowToast(SylaTec.MultiLanguageDef.Mobile_Connected);
                    // Tells the phone whether the app is in Play mode and which uid connected,
                    // then sends that uid a full sync.
                    MobileControlMgr.Instance.SwitchState(SylaTec.PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Play, state.uid);
                    SyncInfo(state.uid);

                    //手机连接上PC之后，关闭PC的移动控制窗口页面
                    UIManager.Instance.Close<UIDlgMobileQRCodePanel>();

                    // With the phone connected, the QR code panel and the main dialog's connect
                    // panel are closed when they exist.
                    DlgMain main = UIManager.Instance.GetExistDlg<DlgMain>();
                    if (main != null)
                    {
                        main.OnBtnCloseConnectPannelClick();
                    }

                    // 播放参数设置中关掉 手机参与交互
                    DlgPlayMode playMode = UIManager.Instance.GetExistDlg<DlgPlayMode>();
                    // Turns off the mobile-connect toggle in the play mode dialog when that dialog
                    // exists.
                    if (playMode != null)
                    {
                        playMode.SetMobileConnectIsOn(false);
                    }
                }
                else if (state.state == "offline")
                {
                    // Going offline only shows a toast; no field here changes.
                    DlgToast.ShowToast(SylaTec.MultiLanguageDef.Mobile_Disconnected);
                }
            });
        }
        /// <summary>
        /// Entry point for phone commands. The body runs in a lambda queued through
        /// Loom.QueueOnMainThread, and a null command is ignored.
        /// </summary>
        private void OnRecvOper(MoRecvCmdOper oper)
        {
            Loom.QueueOnMainThread(() =>
            {
                if (oper != null)
                {
                    LogHelper.Log("MobileModel.onRecvOper--tool:" + oper.tool + ",oper:" + oper.oper + ",value:" + oper.value + ",session:" + oper.session);
                    // Any exception from parsing or dispatch is caught below and logged, e.g.
                    // int.Parse failing on a bad value in ParseCommon or ProceThumb. One bad
                    // command therefore does not stop later ones.
                    try
                    {
                        WinWindow.SetTopWindow();
                        // The session arrives as JSON text. It is replaced by its control_id
                        // value, so later replies such as SendToast and SendThumbFile address that
                        // id. A missing control_id leaves the session null.
                        if (!string.IsNullOrEmpty(oper.session))
                        {
                            string reader = oper.session;
                            Newtonsoft.Json.JsonReader jsonReader = new Newtonsoft.Json.JsonTextReader(new StringReader(reader));
                            JObject sessionJson = (JObject)JToken.ReadFrom(jsonReader);
                            string strId = sessionJson["control_id"]?.ToString();
                            string strType = sessionJson["shell_type"]?.ToString();
                            LogHelper.Log("reader:" + reader + ",strId:" + strId + ",strType:" + strType);
                            oper.session = strId;
                            // Reports the command to StatisticEventImpl along with the shell_type.
                            // Commands without a session skip this.
                            StatisticEventImpl.Instance.SendPlayData(oper.oper, strType, oper.value);
                        }
                        // Dispatch on the tool name. An unknown tool is dropped without a log.
                        switch (oper.tool)
                        {
                            case "ppt":
                                ParseCommon(oper);
                                break;
                            case "thumb":
                                ProceThumb(oper);
                                break;
                            case "3dppt":
                                Parse3DPPT(oper);
                                break;
                            case "image_view":
                                ParseImageView(oper);
                                break;
                            case "file_transfer":
                                ParseFiletransfer(oper);
                                break;
                            case "keyboard":
                                ParseKeyboard(oper);
                                break;
                            case "brush":
                                ParseBrush(oper);
                                break;
                            case "mobile2pc_pass_through":
                                ParsePassThroughData(oper);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("Cls:MobileModel Func:onRecvOper Exception:" + ex);
                    }
                }
            });
        }
        #region PC—Pad AI功能
        /// <summary>
        /// Reads the envelope {action, type, message} that SendPassThroughData writes. action must
        /// parse as an int, and only EAction.AI is handled. type and message default to empty
        /// strings. message is taken as the token's ToString text, so a nested object reaches the
        /// sub-parsers as JSON text and a string value as its raw content.
        /// </summary>
        private void ParsePassThroughData(MoRecvCmdOper oper)
        {
            if (oper != null)
            {
                LogHelper.Log("PassThroughData oper: " + oper.oper + " session: " + oper.session);
                JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(oper.value);
                JToken temp;
                string type = string.Empty;
                string actionStr = string.Empty;
                string msg = string.Empty;
                if (json.TryGetValue("action", out temp))
                {
                    // The value is read a second time by key; temp is used only for the presence
                    // test.
                    actionStr = json["action"].ToString();
                    if (int.TryParse(actionStr, out int action))
                    {
                        if (json.TryGetValue("type", out temp))
                        {
                            type = json["type"].ToString();
                        }
                        if (json.TryGetValue("message", out temp))
                        {
                            msg = json["message"].ToString();
                        }
                        switch (action)
                        {
                            // AI相关指令
                            case (int)EAction.AI:
                                ParseAIData(type, msg);
                                break;
                        }
                    }
                    else
                    {
                        LogHelper.LogError("###Uni Cs: MobileModel, Func:ParsePassThroughData, error: action is not int");
                    }
                }
                else
                {
                    LogHelper.LogError("###Uni Cs: MobileModel, Func:ParsePassThroughData, error: message don't hava action");
                }
            }
        }
        /// <summary>
        /// Routes AI sub-types only in Play mode, off the tail page and while no transition is
        /// playing. Outside those conditions the message is dropped without a log.
        /// </summary>
        void ParseAIData(string type, string message)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play
                && !PlayControl.Instance.IsTailPage
                && !TransitionPlayControl.Instance.CheckIsPlaying()
                )
            {
                // Both type and message must be non-empty. type is then parsed as an int and cast
                // to ETpye, and a value with no case is ignored.
                if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(message))
                {
                    LogHelper.LogError("### Uni Cs:MobileModel func:ParseData error: message type or message is null");
                    return;
                }
                if (int.TryParse(type, out int value))
                {
                    switch ((ETpye)value)
                    {
                        case ETpye.AI:
                            ParseAI(message);
                            break;
                        case ETpye.AICommand:
                            ParseAICommand(message);
                            break;
                        case ETpye.Video:
                            ParseVideo(message);
                            break;
                        case ETpye.AIAction:
                            ParseAIAction(message);
                            break;
                        case ETpye.AIPosition:
                            ParseAIPosition(message);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the 'semantic' array for items whose intent is '3D_Say'. The AI speaks the first
        /// non-empty 'normValue' in that item's 'slots', and the method then returns, so at most
        /// one phrase is spoken per message.
        /// </summary>
        public void ParseAICommand(string message)
        {
            JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(message);

            JArray jarray = JsonHelper.GetJArrayByKey(json, "semantic");
            if (jarray != null)
            {
                for (int i = 0; i < jarray.Count; i++)
                {
                    // JObject.Parse requires every element to be a JSON object. Any other element
                    // throws, which ends the scan through the catch in OnRecvOper.
                    JObject item = (JObject)JObject.Parse(jarray[i].ToString());
                    string intent = JsonHelper.GetJObjStrValByKey(item, "intent");
                    if (intent.Equals("3D_Say"))
                    {
                        JArray jarray2 = JsonHelper.GetJArrayByKey(item, "slots");
                        if (jarray2 != null)
                        {
                            for (int j = 0; j < jarray2.Count; j++)
                            {
                                JObject item2 = (JObject)JObject.Parse(jarray2[j].ToString());
                                string normValue = JsonHelper.GetJObjStrValByKey(item2, "normValue");
                                if (!string.IsNullOrEmpty(normValue))
                                {
                                    AIManager.Instance.AISpeak(normValue, null);
                                    return;
                                }
                            }

                        }
                    }
                }

            }
            else
            {
                UnityEngine.Debug.LogError("jarray is null");
            }
        }
        /// <summary>
        /// Repeats the Play and tail-page check from ParseAIData. 'status' selects show, hide, or a
        /// request for the current AI state through SyncAIInfo.
        /// </summary>
        void ParseAI(string message)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play
                && !PlayControl.Instance.IsTailPage)
            {
                JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(message);
                JToken temp;

                // A missing 'status' key or a non-integer value is logged; an integer that matches
                // no EAIStatus case is ignored.
                if (json.TryGetValue("status", out temp))
                {
                    if (int.TryParse(json["status"].ToString(), out int value))
                    {
                        switch((EAIStatus)value)
                        {
                            case EAIStatus.Show:
                                AIManager.Instance.SetShow(true);
                                break;
                            case EAIStatus.Hide:
                                AIManager.Instance.SetShow(false);
                                break;
                            case EAIStatus.GetInfo:
                                SyncAIInfo();
                                break;
                        }
                    }
                    else
                    {
                        LogHelper.LogError("###Uni Cs: MobileModel, Func:ParseAI, error: message value is not int");
                    }
                }
                else
                {
                    LogHelper.LogError("###Uni Cs: MobileModel, Func:ParseAI, error: wrong message format");
                }
            }
        }
        /// <summary>
        /// Handles video remote control. 'telecontrol' is parsed as an int and cast to EVideo. Most
        /// cases act only in Play mode, report back through SyncVideoOperationInfo, and have the AI
        /// speak or show a line.
        /// </summary>
        void ParseVideo(string message)
        {
            JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(message);
            JToken temp;

            if (json.TryGetValue("telecontrol", out temp))
            {
                if (int.TryParse(json["telecontrol"].ToString(), out int value))
                {
                    // Picks the target video: first the biggest click-to-play item on the current
                    // page, then the biggest item of any setting. The seek and volume callbacks
                    // compare their item with this one and ignore answers about other videos.
                    var item = Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().GetBiggestItem(GalroRo.FileManager.Instance.CurrentFile.CurrentPage, PLAYING_SETTING.CLICK_TO_PLAY);
                    if (item == null)
                    {
                        item = Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().GetBiggestItem(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                    }
                    // When the page has no video, every command except GetInfo is answered with
                    // NoVideo and stops here. GetInfo still runs, so SyncVideoInfo can send the
                    // no-video state.
                    if (item == null && value != (int)EVideo.GetInfo)
                    {
                        SyncVideoOperationInfo((int)EVideoOperationStatus.NoVideo);
                        return;
                    }
                    switch ((EVideo)value)
                    {
                        case EVideo.Pause:
                            LogHelper.LogError("收到手机指令  暂停播放视频");
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {
                                // Pause sends Paused and the new video state before the AI
                                // announces the pause.
                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PauseVideosInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                SyncVideoOperationInfo((int)EVideoOperationStatus.Paused);
                                SyncVideoInfo();
                                AIManager.Instance.AISpeak(SylaTec.MultiLanguageDef.AIAssistant_Speak_VideoPaused);

                            }
                            break;
                        case EVideo.Play:
                            LogHelper.LogError("收到手机指令  继续播放视频");
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {
                                // With an active AI, playback starts in the AISpeak callback;
                                // otherwise it starts at once. In both paths Started and fresh
                                // video state are sent after the play call.
                                if (AIManager.Instance.CurrentAI != null && AIManager.Instance.CurrentAI.IsActive())
                                {
                                    AIManager.Instance.AISpeak(SylaTec.MultiLanguageDef.AIAssistant_Speak_ResumingVideo, () =>
                                    {
                                        Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PlayAllVideosInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.Started);
                                        SyncVideoInfo();
                                    });
                                }
                                else
                                {
                                    Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PlayAllVideosInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                    SyncVideoOperationInfo((int)EVideoOperationStatus.Started);
                                    SyncVideoInfo();
                                }
                            }
                            break;
                        case EVideo.Replay:
                            LogHelper.LogError("收到手机指令  重新播放视频");
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {
                                // With an active AI, videos are paused first. The replay and the
                                // Replay report then run in the AISpeak callback. Without an AI,
                                // the replay happens at once.
                                if (AIManager.Instance.CurrentAI != null && AIManager.Instance.CurrentAI.IsActive())
                                {

                                    Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PauseVideosInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                    AIManager.Instance.AISpeak(SylaTec.MultiLanguageDef.AIAssistant_Speak_ReplayingVideo, () =>
                                    {
                                        Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().ReplayVideoInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.Replay);
                                    });
                                }
                                else
                                {
                                    Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().ReplayVideoInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                    SyncVideoOperationInfo((int)EVideoOperationStatus.Replay);
                                }
                            }
                            break;
                        case EVideo.SpeedUp:
                            LogHelper.LogError("收到手机指令  快进视频");
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {


                                // The callback's flag reports whether the forward reached the end.
                                // true sends Finish and a spoken line; false sends Forward and a
                                // bubble.
                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().ForwardVideoInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage, (itemVideo, ret) =>
                                {
                                    if (item != itemVideo) return;
                                    //够快进指令返回值判断
                                    if (ret)
                                    {
                                        LogHelper.Log("已快进到片尾，停止播放");
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.Finish);
                                        AIManager.Instance.AISpeak(MultiLanguageDef.AIAssistant_Speak_ForwardEndVideo);
                                    }
                                    else
                                    {
                                        LogHelper.Log("已为您快进视频");
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.Forward);
                                        AIManager.Instance.OpenBubble(MultiLanguageDef.AIAssistant_Speak_ForwardedVideo, 0.0f, true, false);
                                    }
                                });
                            }
                            break;
                        case EVideo.SpeenDown:
                            LogHelper.LogError("收到手机指令  快退视频");
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {

                                // Rewinding follows the same pattern. true means the start was
                                // reached: Rewind is sent, videos are paused, and playback resumes
                                // in the AISpeak callback. false sends Void and a bubble. The
                                // callback does nothing when there is no current AI.
                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().BackwardVideoInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage, (itemVideo, ret) =>
                                {
                                    if (item != itemVideo || AIManager.Instance.CurrentAI == null) return;
                                    //够快退指令返回值判断
                                    if (ret)
                                    {
                                        LogHelper.Log("已快退到片头，为您重新播放");
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.Rewind);
                                        Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PauseVideosInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                        AIManager.Instance.AISpeak(MultiLanguageDef.AIAssistant_Speak_RewoundBeginVideo, () =>
                                        {
                                            Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PlayAllVideosInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                        });
                                    }
                                    else
                                    {
                                        LogHelper.Log("已为您快退视频");
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.Void);
                                        AIManager.Instance.OpenBubble(MultiLanguageDef.AIAssistant_Speak_RewoundVideo, 0.0f, true, false);
                                    }
                                });
                            }
                            break;
                        case EVideo.RaiseVoice:
                            LogHelper.LogError("收到手机指令  提高音量");
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {

                                // true from the volume callback means the limit was reached.
                                // MaximumVolume is sent and playing videos are paused while the AI
                                // speaks. In the speech callback the paused videos resume, unless
                                // the media window is minimized. false sends Raise and shows a
                                // bubble.
                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().IncreaseVideosVolumeInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage, (itemVideo, ret) =>
                                {
                                    if (item != itemVideo) return;
                                    if (ret)
                                    {
                                        LogHelper.Log("当前为最大音量，建议降低音量");
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.MaximumVolume);
                                        Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PausePlayingVideosInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                        AIManager.Instance.AISpeak(MultiLanguageDef.AIAssistant_MaxVolume_Speak, () =>
                                        {
                                            if (!(Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().IsWindowMinimize))
                                            {
                                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PlayPauseVideosInPage();
                                            }
                                        });
                                    }
                                    else
                                    {
                                        LogHelper.Log("已为您提高音量");
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.Raise);
                                        AIManager.Instance.OpenBubble(MultiLanguageDef.AIAssistant_VolumeRaised_Speak, 0.0f, true, false);
                                    }
                                });
                            }
                            break;
                        case EVideo.ReduceVoice:
                            LogHelper.LogError("收到手机指令  降低音量");
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {
                                // Mirrors RaiseVoice for the lower limit, reporting MinimumVolume
                                // or Reduce.
                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().ReduceVideosVolumeInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage, (itemVideo, ret) =>
                                {
                                    if (item != itemVideo) return;
                                    // 调音量返回值的判断
                                    if (ret)
                                    {
                                        LogHelper.Log("当前为最小音量，建议提高音量");
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.MinimumVolume);
                                        Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PausePlayingVideosInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                        AIManager.Instance.AISpeak(MultiLanguageDef.AIAssistant_MinVolume_Speak, () =>
                                        {
                                            if (!(Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().IsWindowMinimize))
                                            {
                                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().PlayPauseVideosInPage();
                                            }
                                        });
                                    }
                                    else
                                    {
                                        LogHelper.Log("已为您降低音量");
                                        SyncVideoOperationInfo((int)EVideoOperationStatus.Reduce);
                                        AIManager.Instance.OpenBubble(MultiLanguageDef.AIAssistant_VolumeLowered_Speak, 0.0f, true, false);
                                    }
                                });
                            }
                            break;
                        // GetInfo needs no Play check here, because SyncVideoInfo applies its own.
                        case EVideo.GetInfo:
                            SyncVideoInfo();
                            break;
                        // Full screen and window mode report BigScreen or SmallScreen and have the
                        // AI announce the change, only in Play mode.
                        case EVideo.SetBigScreen:
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {
                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().SetFullScreenVideoInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                SyncVideoOperationInfo((int)EVideoOperationStatus.BigScreen);
                                AIManager.Instance.AISpeak(SylaTec.MultiLanguageDef.AIAssistant_EnterFullScreen);
                            }
                            break;
                        case EVideo.SetWindow:
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {
                                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().SetWindowVideoInPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                                SyncVideoOperationInfo((int)EVideoOperationStatus.SmallScreen);
                                AIManager.Instance.AISpeak(SylaTec.MultiLanguageDef.AIAssistant_ExitFullScreen);
                            }
                            break;
                    }
                }
                else
                {
                    LogHelper.LogError("###Uni Cs: MobileModel, Func:ParseVideo, error: message value is not int");
                }
            }
            else
            {
                LogHelper.LogError("###Uni Cs: MobileModel, Func:ParseVideo, error: wrong message format");
            }
        }

        /// <summary>
        /// Maps 'telecontrol' to AI actions: a greeting, the animations named 'Other' and
        /// 'SmallAction', toggling the AI scale, closing the app, or toggling the window. Unknown
        /// values are ignored; a missing key or a non-integer value is logged.
        /// </summary>
        void ParseAIAction(string message)
        {
            JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(message);
            JToken temp;

            if (json.TryGetValue("telecontrol", out temp))
            {
                if (int.TryParse(json["telecontrol"].ToString(), out int value))
                {
                    switch ((EAIAction)value)
                    {
                        case EAIAction.Greet:
                            AIManager.Instance.TeslaGreet();
                            break;
                        case EAIAction.Random:          // 随机一个动作
                            AIManager.Instance.PlayAnimation("Other");
                            break;
                        case EAIAction.ConverScale:     // 大小互换
                            // Flips the scale flag and reports the new value at once, through the
                            // same SyncAIScale that the scale-change subscription calls.
                            AIManager.Instance.IsMin = !AIManager.Instance.IsMin;
                            SyncAIScale(AIManager.Instance.IsMin);
                            break;
                        case EAIAction.SmallAction :
                            AIManager.Instance.PlayAnimation("SmallAction");
                            break;
                        case EAIAction.CloseApp:
                            CloseApp();
                            break;
                        case EAIAction.WindowMini:
                            MiniWindow();
                            break;
                    }
                }
                else
                {
                    LogHelper.LogError("###Uni Cs: MobileModel, Func:ParseAIAction, error: wrong message format");
                }
            }
            else
            {
                LogHelper.LogError("###Uni Cs: MobileModel, Func:ParseAIAction, error: wrong message format");
            }
        }
        /// <summary>
        /// Toggles the window. When minimized, it restores the normal style, and in Play mode also
        /// full screen with the presenter window maximized. Otherwise the AI speaks first and the
        /// minimize runs in the speech callback. _isWindowMin changes only when the window style
        /// event arrives.
        /// </summary>
        void MiniWindow()
        {
            if (_isWindowMin)
            {
                WindowController.Instance.ShowWnd(WStyle.NORMAL);
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    WindowController.Instance.ShowWnd(WStyle.FULLSCREEN);
                    PresenterModeApi.Instance.MaxPresenterWnd(PresenterViewController.Instance.HDCPresWnd);
                }
            }
            else
            {
                AIManager.Instance.AISpeak(MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistant_AppGoBackground"), () =>
                {
                    WindowController.Instance.ShowWnd(WStyle.MINISIZE);
                    PresenterModeApi.Instance.MinPresenterWnd(PresenterViewController.Instance.HDCPresWnd);
                });
            }
        }
        /// <summary>
        /// Leaves Play for Edit before notifying OnCloseAppByMobile, so listeners see the app
        /// already in Edit.
        /// </summary>
        void CloseApp()
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
            }
            OnCloseAppByMobile?.Invoke();
        }
        /// <summary>
        /// Tells the phone the app is closing, as an AIClose pass-through with appstatus '1'.
        /// </summary>
        public void SendCloseApp()
        {
            JObject json2 = new JObject {
                { "appstatus", "1" }
            };
            SendPassThroughData((int)EAction.AI, (int)ETpye.AIClose, json2);
        }
        /// <summary>
        /// Places the AI at a point sent by the phone. y is flipped to 1 - y, then x is scaled by
        /// 1.25 and y lowered by 0.2, e.g. x 0.4 and y 0.3 give (0.5, 0.5). The move happens only
        /// when x and 'islast' both parse. islast equal to EPositionReach.IsLast also stops the AI
        /// action.
        /// </summary>
        void ParseAIPosition(string message)
        {
            JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(message);
            JToken temp;
            float x = 0f;
            float y = 0f;
            int isLast = 0;

            if (json.TryGetValue("x", out temp))
            {
                if (float.TryParse(json["x"].ToString(), out x))
                {
                    if (json.TryGetValue("y", out temp))
                    {
                        if (float.TryParse(json["y"].ToString(), out y))
                        {
                            y = 1 - y;
                        }
                    }
                    if (json.TryGetValue("islast", out temp))
                    {
                        if (int.TryParse(json["islast"].ToString(), out isLast))
                        {
                            AIManager.Instance.SetScreenPosition(new UnityEngine.Vector2(x * 1.25f, y - 0.2f), AIManager.Instance.CurrentAI?.Root, true);
                            if (isLast == (int)EPositionReach.IsLast)
                            {
                                AIManager.Instance.ActionStop();
                            }
                        }
                    }
                }
            }
            else
            {
                LogHelper.LogError("###Uni Cs: MobileModel, Func:ParseAIAction, error: wrong message format");
            }
        }
        /// <summary>
        /// Inverse mapping for positions sent to the phone. Multiplying x by 0.8 undoes the 1.25
        /// factor in ParseAIPosition, e.g. 0.5 becomes 0.4, and y is flipped back. islast is sent
        /// as '1' or '0'.
        /// </summary>
        public void SendAIPosition(float x, float y, bool islast)
        {
            JObject json2 = new JObject();
            if (islast)
            {
                json2.Add("islast", "1");
            }
            else
            {
                json2.Add("islast", "0");
            }
            x *= 0.8f;
            json2.Add("x", x.ToString());
            json2.Add("y", (1 - y).ToString());
            SendPassThroughData((int)EAction.AI, (int)ETpye.AIPosition, json2);
        }
        #endregion
        /// <summary>
        /// Only 'open' and 'close' are handled. Each updates isOpenBrush and raises
        /// OnBrushMsgReceived with DoOpen or DoClose set. Any other value changes nothing.
        /// </summary>
        void ParseBrush(MoRecvCmdOper oper)
        {
            if (oper != null)
            {
                if (String.Compare(oper.oper, "close") == 0)
                {
                    isOpenBrush = false;
                    BrushEventArgs eventArgs = new BrushEventArgs();
                    eventArgs.DoClose = true;
                    onBrushMsgReceived.Raise(this, eventArgs);
                }
                else if (String.Compare(oper.oper, "open") == 0)
                {
                    isOpenBrush = true;
                    BrushEventArgs eventArgs = new BrushEventArgs();
                    eventArgs.DoOpen = true;
                    onBrushMsgReceived.Raise(this, eventArgs);
                }
            }
        }
        /// <summary>
        /// Subscribed in Init, but the packets are ignored.
        /// </summary>
        private void OnRecvUnRecongPacket(string session, string pData)
        {
        }
        /// <summary>
        /// Slide navigation commands. Each needs an open file and no active alert box, as
        /// PrimitOperation checks. Page numbers from the phone are 1-based and are turned into
        /// 0-based indices here.
        /// </summary>
        private void ParseCommon(MoRecvCmdOper oper)
        {
            if (GalroRo.FileManager.Instance.CurrentFile == null) return;
            if (!PrimitOperation(oper.session)) return;
            switch (oper.oper)
            {
                case "play":
                    // value '1' plays from the first page and any other integer plays from the
                    // current page. A non-integer throws, and OnRecvOper logs it.
                    if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.PageCount > 0)
                    {
                        int iValue = int.Parse(oper.value);
                        if (iValue == 1)
                        {
                                PlaySwitch.Instance.PlayFromStartPage();
                        }
                        else
                        {
                            PlaySwitch.Instance.PlayFromCurrentPage();
                        }
                    }
                    break;
                case "stop":
                    PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                    break;
                case "next":
                    LogHelper.Log(string.Format("总页数pageCount:{0} 当前页数CurrentPageIndex：{1}",
                        GalroRo.FileManager.Instance.CurrentFile.PageCount, GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex));
                    // In Play mode the last-page check also asks PlayControl whether an action
                    // remains before switching. Only when none remains does the phone get a toast,
                    // e.g. with 10 pages at index 9. In Edit mode, index + 1 >= PageCount alone
                    // triggers the toast.
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {
                        if (GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1 >= GalroRo.FileManager.Instance.CurrentFile.PageCount && PlayControl.Instance.CheckHasActionBeforeSwitchNextPage() == false)
                        {
                            string toast = SylaTec.MultiLanguageDef.Mobile_Tip_OnLastSlide;
                            MobileControlMgr.Instance.SendToast(oper.session, toast);
                        }
                        else
                        {
                            PlayControl.Instance.SwitchNextPage();
                        }
                    }
                    else if (GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1 >= GalroRo.FileManager.Instance.CurrentFile.PageCount)
                    {
                        string toast = SylaTec.MultiLanguageDef.Mobile_Tip_OnLastSlide;
                        MobileControlMgr.Instance.SendToast(oper.session, toast);
                    }
                    else
                    {
                        GalroRo.FileManager.Instance.SwitchCurrentPage(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                    }
                    break;
                case "prev":
                    LogHelper.Log(string.Format("总页数pageCount:{0} 当前页数CurrentPageIndex：{1}", 
                    GalroRo.FileManager.Instance.CurrentFile.PageCount,GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex));
                    // The same rules as 'next' apply at the first slide: index 0 gives a toast
                    // unless PlayControl reports an action remaining before going back.
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {
                        if (GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex == 0 && PlayControl.Instance.CheckHasActionBeforeSwitchLastPage() == false)
                        {
                            string toastPrev = SylaTec.MultiLanguageDef.Mobile_Tip_OnFirstSlide;
                            MobileControlMgr.Instance.SendToast(oper.session, toastPrev);
                        }
                        else
                        {
                            PlayControl.Instance.SwitchLastPage();
                        }
                    }
                    else
                    {
                        if (GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex == 0)
                        {
                            string toastPrev = SylaTec.MultiLanguageDef.Mobile_Tip_OnFirstSlide;
                            MobileControlMgr.Instance.SendToast(oper.session, toastPrev);
                        }
                        else
                        {
                            GalroRo.FileManager.Instance.SwitchCurrentPage(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex - 1);
                        }
                    }
                    break;
                case "goto":
                    // The phone sends a 1-based page number, e.g. 3 switches to index 2. No range
                    // check is made here. In Play mode the switch goes through PlayControl, in
                    // Edit through FileManager.
                    int iPageNum = int.Parse(oper.value);
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {
                        PlayControl.Instance.SwitchPageImmediate(iPageNum - 1);
                    }
                    else
                    {
                        GalroRo.FileManager.Instance.SwitchCurrentPage(GalroRo.FileManager.Instance.CurrentFile, iPageNum - 1);
                    }
                    break;
                // 打开文件  
                case "open":
                    // Files with the .NDPX extension, compared case-insensitively through ToUpper,
                    // are refused with a toast. Any other path goes to OpenFile.Open.
                    string targetTemplatePath = oper.value;
                    string extensionStr = Path.GetExtension(targetTemplatePath);
                    LogHelper.Log("extensionStr" + extensionStr);
                    if (extensionStr != null && extensionStr.ToUpper().Equals(".NDPX"))
                    {
                        DlgToast.ShowToast(SylaTec.MultiLanguageDef.Mobile_Tip_UnavailableNDPX);
                    }
                    else
                    {
                        OpenFile.Open(targetTemplatePath);
                    }
                    break;
            }
        }
        /// <summary>
        /// Forwards '3d_resource' values to OnReceiveModelEvent and ignores other operations.
        /// </summary>
        private void Parse3DPPT(MoRecvCmdOper oper)
        {
            switch (oper.oper)
            {
                case "3d_resource":
                    LogHelper.Log("mobilemodel 3d_resource:" + oper.value);
                    if (OnReceiveModelEvent != null)
                    {
                        OnReceiveModelEvent((int)MobileEventCode.MOBILE_GET_MODEL_CODE, oper.value);
                    }
                    break;
            }
        }
        /// <summary>
        /// Inserts images sent from the phone. It needs an open file and no active alert, and it
        /// works only outside Play mode. In Play mode the command is dropped without feedback.
        /// </summary>
        private void ParseImageView(MoRecvCmdOper oper)
        {
            if (GalroRo.FileManager.Instance.CurrentFile == null) return;
            if (!PrimitOperation(oper.session)) return;
            var curState = SylaTec.PPTStateManager.Instance.CurState;
            if (curState == SylaTec.FSMStateEnum.Play)
            {
                return;
            }
            else
            {
                LogHelper.Log("## Uni image ## image local path2: ");
            }
            switch (oper.oper)
            {
                case "open":
                    LogHelper.Log("## Uni image ## image local path2: " + oper.value);
                    // value is JSON with an 'images' list. Each entry's file path is inserted
                    // through InsertItemImage in list order.
                    RootImageListObject root = Newtonsoft.Json.JsonConvert.DeserializeObject<RootImageListObject>(oper.value);
                    List<ImageTransferObject> list = root.images;
                    for (int i = 0; i < list.Count; i++)
                    {
                        ImageTransferObject temp = list[i];
                        string targetImagePath = temp.file;
                        LogHelper.Log("## Uni image ## image local path: " + targetImagePath);
                        Autofac.DependencyInjection.Container.Resolve<InsertItemImage>().Insert(targetImagePath);
                    }
                    break;
              }
        }
        /// <summary>
        /// File transfer requests, gated by PrimitOperation.
        /// </summary>
        private void ParseFiletransfer(MoRecvCmdOper oper)
        {
            if (!PrimitOperation(oper.session)) return;
            switch (oper.oper)
            {
                case "request_menu_pos":
                    DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                    dlgMain.OpenFiletransferNoti(oper.value);
                    break;
                case "request_send_current_file":
                    // A current file with unsaved changes blocks the transfer with a save prompt.
                    // Otherwise the current file's FilePath is sent, or _openFilePath when that is
                    // empty, or a toast when neither exists. With no current file the dirty check
                    // is skipped and only _openFilePath is tried.
                    bool isSave = true;
                    if (GalroRo.FileManager.Instance.CurrentFile != null)
                    {
                        if (GalroRo.FileManager.Instance.GetFileIsDirty(GalroRo.FileManager.Instance.CurrentFile))
                        {
                            isSave = false;
                            DlgToast.ShowToast(SylaTec.MultiLanguageDef.Mobile_Tip_SaveFile);
                        }
                    }
                    if (isSave)
                    {
                        if (GalroRo.FileManager.Instance.CurrentFile?.FilePath != null && GalroRo.FileManager.Instance.CurrentFile.FilePath.Length > 0)
                        {
                            MobileControlMgr.Instance.PPTFiletransferCurrenFile(GalroRo.FileManager.Instance.CurrentFile.FilePath);
                        }
                        else if (!string.IsNullOrEmpty(_openFilePath))
                        {
                            MobileControlMgr.Instance.PPTFiletransferCurrenFile(_openFilePath);
                        }
                        else
                        {
                            DlgToast.ShowToast(SylaTec.MultiLanguageDef.Mobile_Tip_UnableSaveEmptyFile);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Keyboard input is applied only while Text3DInputUtility reports focus; otherwise the
        /// command is dropped.
        /// </summary>
        private void ParseKeyboard(MoRecvCmdOper oper)
        {
            if (!PrimitOperation(oper.session)) return;
            if (!Text3DInputUtility.Instance.isFocus) return;

            switch (oper.oper)
            {
                case "text":
                    LogHelper.Log("接收到移动端文本的消息：" + oper.value);
                    // Text arrives as 6-character escape groups and is converted with
                    // UnicodeToString before it is appended at the input.
                    string sourceStr = UnicodeToString(oper.value);
                    LogHelper.Log("解析后的文本：" + sourceStr);
                    Text3DInputUtility.Instance.input.Append(sourceStr);
                    break;
                case "delete":
                    LogHelper.Log("接收到移动端删除的消息");
                    Text3DInputUtility.Instance.input.DoBackspaceDelete();
                    break;
            }
        }
        /// <summary>
        /// Thumbnail request. value is a 1-based page number, e.g. 3 selects index 2. The request
        /// is stored under the page id and a snapshot is queued. OnSnapshotCompeleted answers it,
        /// and the queue's callback removes the stored request.
        /// </summary>
        private void ProceThumb(MoRecvCmdOper oper)
        {
            int iPageIndex = int.Parse(oper.value);//网络传输 从1开始
            if (GalroRo.FileManager.Instance.CurrentFile != null)
            {
                // Requests above PageCount are logged and dropped.
                if (GalroRo.FileManager.Instance.CurrentFile.PageCount >= iPageIndex)//页数判断
                {
                    PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, iPageIndex - 1);
                    if (page != null)
                    {
                        _snapshotCmdDict[page.PageID] = oper;
                        _pageSpanshotWorkQueue.CreateWork(page.PageID, (id) =>
                        {
                            if (_snapshotCmdDict.ContainsKey(id))
                            {
                                _snapshotCmdDict.Remove(id);
                            }
                        });
                    }
                    else
                    {
                        LogHelper.Log(string.Format("MobileModel ProceThumb CurrentFile not contain page {0}", iPageIndex - 1));
                    }
                }
                else
                {
                    LogHelper.Log(string.Format("MobileModel ProceThumb CurrentFile pagecount less request number {0}", iPageIndex));
                }
            }
            else
            {
                LogHelper.Log(string.Format("MobileModel ProceThumb CurrentFile is null", iPageIndex));
            }
        }
        /// <summary>
        /// On every transition the phone learns whether the app is in Play mode, and entering Play
        /// also triggers a full sync. Both the edit and the play window handle are sent as the main
        /// window handle.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            var isShowState = e.CurState == FSMStateEnum.Play;
            MobileControlMgr.Instance.SwitchState(isShowState, "");
            if (isShowState)
            {
                SyncInfo();
            }
            MobileControlMgr.Instance.SetPPTInfoWnd(new PPTInfoObject.wndInfo() {
                edit_wnd = AppManager.MainWindowHandle.ToInt32(),
                play_wnd = AppManager.MainWindowHandle.ToInt32()
            });
        }
        /// <summary>
        /// Gate for commands that act on the document. It returns false and sends a toast to the
        /// session when a DlgAlertBox exists and is active in the hierarchy; otherwise it returns
        /// true.
        /// </summary>
        private bool PrimitOperation(string session)
        {
            bool result = true;

            DlgAlertBox alert = UIManager.Instance.GetExistDlg<DlgAlertBox>();
            result &= (alert == null || !alert.gameObject.activeInHierarchy);

            if (!result)
            {
                string tip = SylaTec.MultiLanguageDef.Mobile_Tip_CanOnPC;
                LogHelper.Log(tip);
                MobileControlMgr.Instance.SendToast(session, tip);
            }

            return result;
        }
        /// <summary>
        /// Full sync used on connect, on file open and on entering Play. It sends file name, page
        /// count and uid, then the 1-based current page, then AI, video, scale and window state.
        /// Nothing is sent when no file is open.
        /// </summary>
        private void SyncInfo(string uid = "")
        {
            if (GalroRo.FileManager.Instance.CurrentFile != null)
            {
                MobileControlMgr.Instance.SetPPTInfo(GalroRo.FileManager.Instance.CurrentFile.FileName,
                    GalroRo.FileManager.Instance.CurrentFile.PageCount, uid);
                MobileControlMgr.Instance.PageChanaged(GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                LogHelper.Log("SyncInfo当前页数：" + (GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1));
                SyncAIInfo();
                SyncVideoInfo();
                SyncAIScale(AIManager.Instance.IsMin);
                SyncWindow();
            }
        }
        /// <summary>
        /// AI 信息同步
        /// </summary>
        void SyncAIInfo()
        {
            // Sends AI presence, visibility and position, only in Play mode with a current page.
            // The defaults are absent, hidden and (0,0). Only a visible AI root yields a position.
            if (GalroRo.FileManager.Instance.CurrentFile?.CurrentPage != null
                && PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                int aiExists = (int)EAIExist.NotExisting;
                int showStatus = (int)EHideState.Hide;
                float x = 0f;
                float y = 0f;
                // 服务器有数据则代表 AI 是存在的
                if (AIManager.Instance.CurrentAI != null)
                {
                    aiExists = (int)EAIExist.Existing;
                    // RootObject 激活状态代表正在显示
                    if (AIManager.Instance.CurrentAI.Root.activeSelf)
                    {
                        showStatus = (int)EHideState.Show;
                        AIManager.Instance.SyncCamera(GalroRo.FileManager.Instance.CurrentFile?.CurrentPage);
                        // Unity viewport coordinates run from 0 to 1 starting at the bottom left,
                        // so 1 - y gives a top-left origin. For example, viewport (0.5, 0.25) is
                        // sent as x 0.4 and y 0.75, the same scaling as SendAIPosition.
                        UnityEngine.Vector3 temp = AIManager.Instance.RoleCamera.WorldToViewportPoint(AIManager.Instance.CurrentAI.Root.transform.position);
                        x = temp.x * 0.8f;
                        y = 1 - temp.y;
                    }
                }
                JObject json = new JObject();
                json.Add("ai", aiExists.ToString());
                json.Add("status", showStatus.ToString());
                json.Add("x", x.ToString());
                json.Add("y", y.ToString());
                SendPassThroughData((int)EAction.AI, (int)ETpye.AI, json);
            }
        }
        /// <summary>
        /// Reports the Small or Big scale, only in Play mode.
        /// </summary>
        void SyncAIScale(bool isMin)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                int aiExists;
                if (isMin)
                {
                    aiExists = (int)EAIScale.Small;
                }
                else
                {
                    aiExists = (int)EAIScale.Big;
                }
                JObject json = new JObject();
                json.Add("aiscale", aiExists.ToString());
                SendPassThroughData((int)EAction.AI, (int)ETpye.AIScale, json);
            }
        }
        /// <summary>
        /// Reports the window as hidden while minimized and shown otherwise, only in Play mode.
        /// </summary>
        void SyncWindow()
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                int windowstatus;
                if (_isWindowMin)
                {
                    windowstatus = (int)EWindowStatus.Hide;
                }
                else
                {
                    windowstatus = (int)EWindowStatus.Show;
                }
                JObject json = new JObject();
                json.Add("windowstatus", windowstatus.ToString());
                SendPassThroughData((int)EAction.AI, (int)ETpye.WindowStatus, json);
            }
        }

        /// <summary>
        /// Describes the video on the current page, only in Play mode. json is rebuilt for each
        /// video, so with several videos the last one in ListItems is reported. status is '1' when
        /// playing, '2' when paused or idle, and absent in other states. With no video, videoid is
        /// empty and status is '0'.
        /// </summary>
        public void SyncVideoInfo()
        {
            if (GalroRo.FileManager.Instance.CurrentFile?.CurrentPage != null
                && PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                bool haveVideo = false;
                JObject json = new JObject();
                List<BaseInstance> list = GalroRo.FileManager.Instance.CurrentFile.CurrentPage.ListItems;
                if (list != null && list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] is ItemVideo)
                        {
                            haveVideo = true;
                            json = new JObject();
                            json.Add("videoid", list[i].Data.Id);
                            ItemVideo video = list[i] as ItemVideo;
                            if (video.GetMediaPlayState() == QUASABEX.MediaPlayer.MediaPlayStates.mpsPlay)
                            {
                                json.Add("status", "1");
                            }
                            else if (video.GetMediaPlayState() == QUASABEX.MediaPlayer.MediaPlayStates.mpsPause ||
                                video.GetMediaPlayState() == QUASABEX.MediaPlayer.MediaPlayStates.mpsNone ||
                                video.GetMediaPlayState() == QUASABEX.MediaPlayer.MediaPlayStates.mpsNone)
                            {
                                json.Add("status", "2");
                            }
                            if (video.GetMediaPlrFullScreen())
                            {
                                json.Add("isfullscreen", "1");
                            }
                            else
                            {
                                json.Add("isfullscreen", "0");
                            }
                        }
                    }
                }
                if (!haveVideo)
                {
                    json.Add("videoid", string.Empty);
                    json.Add("status", "0");
                }
                SendPassThroughData((int)EAction.AI, (int)ETpye.Video, json);
                LogHelper.Log("同步视频信息" + json.ToString());
            }
        }
        /// <summary>
        /// Sends an EVideoOperationStatus value as 'pcback'. There is no Play check here.
        /// </summary>
        public void SyncVideoOperationInfo(int operation)
        {
            JObject json = new JObject();
            json.Add("pcback", operation.ToString());
            SendPassThroughData((int)EAction.AI, (int)ETpye.VideoOperation, json);
        }
        /// <summary>
        /// Wraps a message in the envelope that ParsePassThroughData reads: action and type as
        /// strings, and message as a nested object. The envelope is serialized to one JSON string.
        /// </summary>
        private void SendPassThroughData(int action, int type, JObject message)
        {
            string data = string.Empty;
            JObject json = new JObject {
                { "action", action.ToString() },
                { "type", type.ToString() },
                { "message", message }
            };
            data = Newtonsoft.Json.JsonConvert.SerializeObject(json);
            MobileControlMgr.Instance.SendPassThroughData(data);
        }
        /// <summary>
        /// Answers a pending thumbnail request when a snapshot finishes. The snapshot target is
        /// mapped back to a page. Only a page with a stored request and a non-null texture goes on.
        /// </summary>
        private void OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            PageInstance page = GalroRo.FileManager.Instance.GetPage(e.Target as UnityEngine.GameObject);
            if (page != null)
            {
                UnityEngine.Texture2D texture = e.Texture;
                if (texture != null && _snapshotCmdDict.ContainsKey(page.PageID))
                {
                    // The 0-based index in the current file names the image, e.g. thumb4.jpg for
                    // the fifth page. A page outside the current file gives a negative index and
                    // is skipped.
                    int pageInex = GalroRo.FileManager.Instance.GetPageIndex(GalroRo.FileManager.Instance.CurrentFile, page);
                    if (pageInex >= 0)
                    {
                        string name = "thumb" + pageInex.ToString() + ".jpg";
                        string path = Path.Combine(SelvaNor.Instance.TempDirectory, name);
                        // The request is copied into temp here, so the save callback does not
                        // depend on the dictionary entry that ProceThumb's queue callback removes.
                        MoRecvCmdOper temp = _snapshotCmdDict[page.PageID];
                        _saveImageWorkQueue.CreateWork(path, texture, (path1) =>
                        {
                            // Sends the file to the requesting session with the phone's original
                            // page number, and flags HD when the operation was 'req_hd'. A value
                            // that does not parse sends nothing.
                            if (int.TryParse(temp.value, out int value))
                            {
                                MobileControlMgr.Instance.SendThumbFile(temp.session, value, path, temp.oper == "req_hd");
                            }
                            LogHelper.Log(string.Format("OnSnapshotCompeleted--tool:{0},oper:{1},value:{2},session:{3}", temp.tool, temp.oper, temp.value, temp.session));
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Any style other than MINISIZE counts as not minimized. The phone is told only when the
        /// flag actually changes.
        /// </summary>
        private void OnWindowSytleChanage(WStyle e)
        {
            if (e == WStyle.MINISIZE)
            {
                if (!_isWindowMin)
                {
                    _isWindowMin = true;
                    SyncWindow();
                }
            }
            else
            {
                if (_isWindowMin)
                {
                    _isWindowMin = false;
                    SyncWindow();
                }
            }
        }
        /// <summary>
        /// Entering or leaving full screen resyncs the video state. SyncVideoInfo does nothing
        /// outside Play mode.
        /// </summary>
        private void OnVideoEnterFullScreen(ItemVideo arg0)
        {
            SyncVideoInfo();
        }
        private void OnVideoExitFullScreen(ItemVideo arg0)
        {
            SyncVideoInfo();
        }

        /// <summary>
        /// Play or pause from any source resyncs the video state, only in Play mode.
        /// </summary>
        private void OnPlayOrPauseVideoAction(ItemVideo itemVideo, bool bPlay)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                MobileModel.Instance.SyncVideoInfo();
            }
        }

        /// <summary>
        /// ///编码转换
        /// </summary>
        /// <param name="srcText"></param>
        /// <returns></returns>
        public static string UnicodeToString(string srcText)
        {
            // Turns a string of 6-character groups, each made of two leading characters and four
            // hex digits, into UTF-16 text. The first hex pair is the high byte and goes into
            // bytes[1]; the second is the low byte and goes into bytes[0], because
            // Encoding.Unicode is little-endian. For example, a group ending '4e2d' yields code
            // unit 0x4E2D.
            string dst = "";
            string src = srcText;
            // Only whole groups count: 13 characters give 2 groups and the last character is
            // dropped. An empty string returns an empty string, and a non-hex group throws
            // FormatException.
            int len = srcText.Length / 6;
            for (int i = 0; i <= len - 1; i++)
            {
                string str = "";
                str = src.Substring(0, 6).Substring(2);
                src = src.Substring(6);
                byte[] bytes = new byte[2];
                bytes[1] = byte.Parse(int.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                bytes[0] = byte.Parse(int.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                dst += Encoding.Unicode.GetString(bytes);
            }
            return dst;
        }
    }
}
