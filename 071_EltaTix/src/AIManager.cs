/*
 * Runs the on-page AI assistant character of a presentation editor. It tracks assistant items on
 * pages, keeps one current assistant and draws it through its own role camera. It also routes
 * speech, enter/exit actions, chat bubbles and the choose/edit dialogs. Initialize loads the JSON
 * config, pre-initializes the assistant module and subscribes to file, page, selection, state,
 * snapshot, media and audio events; Release undoes this. Page and file events go through
 * CheckCurrentAI into SetCurrentCharacter, which aligns camera, canvas and state. Editing swaps in
 * a temporary undo stack and later restores the file's stack, dirty flag and pre-edit assistant
 * from shared fields.
 */
using AIAssistant;
using AIAssistantComponent;
using Autofac;
using BasicOperation;
using CanvasPlugin;
using DG.Tweening;
using ItemCefPlugin;
using MessageCommandFrame;
using MultiLanguage;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using SylaTec.LO;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using PriviZo.MediaComponent;
using PriviZo.NetMonitor;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using PriviZo.Snapshot;
using PriviZo.UIFitter;
using PriviZo.UndoRedo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using GarreLor;
using CameraManager = SylaTec.CameraManager;
using EMouseEvent = PriviZo.InputEvent.EMouseEvent;
using EMouseKey = PriviZo.InputEvent.EMouseKey;
using JsonHelper = PriviZo.PPTSceneModule.JsonHelper;

namespace EltaTix
{
    /// <summary>
    /// Plain class reached through Instance. It is not a component, so its coroutines run through
    /// Task.CreateTask, and its scene objects (role camera and light) are created on demand by
    /// CreateRoleCamera.
    /// </summary>
    public class AIManager
    {
        /// <summary>
        /// Tip texts shown through DlgToast. SetMultiLanguage reloads them and the four default
        /// speech strings whenever the language changes, so copies taken elsewhere would go stale.
        /// </summary>
        private string _aiCantGenerateTip = MultiLanguageDef.AIAssistant_Tip_FailedGenerateAI;
        private string _aiCantUseTip = MultiLanguageDef.AIAssistant_Tip_UnavailableAI;
        private string _aiSpeakFail = MultiLanguageDef.AIAssistant_Tip_UnableConvertText;
        /// <summary>
        /// Default greeting, goodbye and enter/exit texts, read at construction and again in
        /// SetMultiLanguage. In this class only defaultGreet is spoken, by TeslaGreet.
        /// </summary>
        public string defaultGreet = MultiLanguageManager.Instance.GetStringByID("AIAssistant_GreetSpeech");
        public string defaultGoodbye = MultiLanguageManager.Instance.GetStringByID("AIAssistant_GoodByeSpeech");
        public string defaultEnter = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_AIEnterDefaultText");
        public string defaultExit = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_AIExitDefaultText");

        public List<AIAssistantData> CurrentDataList = new List<AIAssistantData>();
        private static AIManager _instance;
        /// <summary>
        /// Local transform of the current assistant, captured by ResetPositionToPreview when asked
        /// to record it, before the assistant is moved into the preview spot.
        /// </summary>
        private Vector3 _preScale = Vector3.zero;
        private Vector3 _prePosition = Vector3.zero;
        private Vector3 _preRotation = Vector3.zero;

        /// <summary>
        /// Relative to StreamingAssets; LoadConfig and SaveConfig both combine it with
        /// Application.streamingAssetsPath.
        /// </summary>
        private const string _configPath = "Config/AI/LaunchConfig.json";
        /// <summary>
        /// Assistant items known across the open file's pages. Initialize and OnItemAdded fill it,
        /// DeleteCharacter and Release empty it. CheckCurrentAI, the CurrentAI getter and the
        /// snapshot handlers search it in insertion order, so the first assistant found on a page
        /// wins.
        /// </summary>
        private List<ItemAIAssistant> _itemAIs = new List<ItemAIAssistant>();
        /// <summary>
        /// Loaded once in Initialize. The role camera, layer masks and position helpers read
        /// LayerID, AICameraDistance, AIScale and the screen positions from it, so none of them may
        /// run before Initialize.
        /// </summary>
        private AIConfig _aiConfig;
        /// <summary>
        /// Lets EnterChoose load the common animator override controller only on its first call.
        /// </summary>
        private bool _first = true;
        /// <summary>
        /// Canvas component on the role camera. SetRoleCanvasActive enables either it or the main
        /// camera's one, and disables all of them during foreground preview.
        /// </summary>
        private ViewCanvasComp _roleCameraCanvas;
        /// <summary>
        /// Light instantiated from the assistant bundle and parented to the role camera, so it
        /// moves with that camera.
        /// </summary>
        private GameObject _aiLight;
        private bool _isSelected;
        private Camera _roleCamera;
        /// <summary>
        /// Changed mostly through SwitchState, whose guards make Edit sticky, but several methods
        /// assign it directly. PerformAction sets Exit directly, which blocks speech and actions
        /// until AIReset, CheckCurrentAI or ResetPositionToPage sets Show.
        /// </summary>
        private EAIState _aiState;
        private ItemAIAssistant _currentAI;
        /// <summary>
        /// The file's own undo stack, parked while the choose/edit dialogs record into a temporary
        /// stack. RevertData, ExitEdit and FinishPreview put it back; null means no session holds
        /// it.
        /// </summary>
        private UndoRedoStack _stackCurrentFile;
        /// <summary>
        /// Assistant that was current when editing started (set in StoreData). At the end it is
        /// compared by character URL to decide whether the character was swapped, and it is cleared
        /// when the session ends.
        /// </summary>
        private ItemAIAssistant _preAI;
        /// <summary>
        /// The file's dirty flag at the start of a choose/edit session. It is written back after
        /// each stack swap and defended by Instance_OnFileStatusChanged.
        /// </summary>
        private bool _preDirty;
        /// <summary>
        /// Keeps the role camera aligned with the main camera. SetScreenPosition pauses it to place
        /// the camera at the page's scene-track pose; FinishPreview, ExitEdit and a recorded
        /// SetScreenPosition resume it.
        /// </summary>
        private CameraFollow _cameraFollow = null;
        /// <summary>
        /// User choice for showing chat bubbles; IsEditing overrides it in OpenBubble so the bubble
        /// is visible while editing.
        /// </summary>
        private bool _isBubbleEnable = true;
        /// <summary>
        /// While true, setting IsSelected also copies the value into OperationManager.DragEnabled.
        /// </summary>
        private bool _isVideoFullScreen = false;
        private bool _preMin = false;
        private bool _isMin = false;
        private Task _bubbleTask;
        /// <summary>
        /// Killed when the editor leaves Edit for Play.
        /// </summary>
        private Tweener _scaleTweener;
        /// <summary>
        /// Cache for abPath, filled on its first read.
        /// </summary>
        private string _abPath;

        /// <summary>
        /// Raised after the assistant is shown by SetShow or hidden by HideAICharacter.
        /// </summary>
        public Action OnAIStatusChanged;
        public Action<bool> OnAIScaleChanged;
        /// <summary>
        /// Raised at the end of every SetCurrentCharacter call: true when a character was set,
        /// false when cleared.
        /// </summary>
        public Action<bool> OnCurrentCharacterChanged;
        /// <summary>
        /// Raised 0.2 seconds after the assistant module reports a generated character.
        /// </summary>
        public Action OnGenerateCompleted;
        /// <summary>
        /// Raised when the selection becomes exactly the current assistant and its animation
        /// behaviour is ready.
        /// </summary>
        public Action OnAIAssistantSelected;
        /// <summary>
        /// Forwarded from the audio player's speak start, with the spoken text and audio length.
        /// </summary>
        public Action<string, float> OnAISpeakStart;
        /// <summary>
        /// Forwarded from the audio player's speak end, with its completion flag.
        /// </summary>
        public Action<bool> OnAISpeakEnd;

        /// <summary>
        /// Created on first access. Initialize must still be called before most members are used,
        /// because they read _aiConfig or state set up there.
        /// </summary>
        public static AIManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AIManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Example: with AddDirExtension empty, the path is
        /// &lt;StreamingAssets&gt;/ThirdPlugins/3DPPTEditor/aiassistant.ab. With an extension such
        /// as "_X", the folder gains it and the path becomes .../3DPPTEditor_X/aiassistant.ab. The
        /// inner reads of abPath return the field already set, so the getter does not recurse.
        /// </summary>
        public string abPath
        {
            get
            {
                if (string.IsNullOrEmpty(_abPath))
                {
                    _abPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/aiassistant.ab");
                    if (!string.IsNullOrEmpty(ScreenResolutionHelper.AddDirExtension))
                    {
                        _abPath = Path.Combine(Path.GetDirectoryName(abPath) + ScreenResolutionHelper.AddDirExtension, Path.GetFileName(abPath));
                    }
                }
                return _abPath;
            }
        }
        /// <summary>
        /// Kept up to date by OnSelectedItemsChange. The mouse handlers read it to open the menu or
        /// play the click animation.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isVideoFullScreen)
                {
                    OperationManager.Instance.DragEnabled = value;
                }
                _isSelected = value;
            }
        }
        /// <summary>
        /// The first read builds the camera and also the light, so even a getter call has scene
        /// side effects.
        /// </summary>
        public Camera RoleCamera
        {
            get
            {
                if (_roleCamera == null)
                {
                    CreateRoleCamera();
                }

                return _roleCamera;
            }
        }
        public EAIState AIState => _aiState;
        /// <summary>
        /// Reflects the shared audio player, not only speech started by this class.
        /// </summary>
        public bool IsSpeaking => AudioPlayerManager.Instance.IsSpeeking;
        /// <summary>
        /// Setting it also applies to a bubble dialog that already exists; see SetBubbleEnable.
        /// </summary>
        public bool IsBubbleEnable
        {
            get => _isBubbleEnable;
            set
            {
                _isBubbleEnable = value;
                SetBubbleEnable(_isBubbleEnable);
            }
        }
        public bool IsMin
        {
            get
            {
                return _isMin;
            }
            set
            {
            }
        }
        /// <summary>
        /// Lazy: when no current assistant is set, the first registered assistant on the current
        /// page is taken, and null is returned if none is on that page. The setter only assigns; it
        /// does not touch camera or state the way SetCurrentCharacter does.
        /// </summary>
        public ItemAIAssistant CurrentAI
        {
            get
            {
                if (_currentAI == null && _itemAIs.Count > 0 && GalroRo.FileManager.Instance.CurrentFile?.CurrentPage != null)
                {
                    for (int i = 0; i < _itemAIs.Count; i++)
                    {
                        if (GalroRo.FileManager.Instance.CurrentFile.CurrentPage.ContainItem(_itemAIs[i]))
                        {
                            _currentAI = _itemAIs[i];
                            break;
                        }
                    }
                }

                return _currentAI;
            }
            set
            {
                _currentAI = value;
            }
        }

        /// <summary>
        /// Set at the very start of Initialize, before anything there can fail.
        /// </summary>
        public bool IsInit { get; private set; } = false;

        /// <summary>
        /// 数字人总开关模块内部逻辑，PPT程序启动加载
        /// </summary>
        public void Initialize()
        {
            // IsInit is set first, so a failure in PreInitialize (caught and logged below) still
            // leaves the manager marked initialized with its subscriptions in place.
            IsInit = true;
            IsSelected = false;
            _aiState = EAIState.None;
            // Must come before the launch params, because they and everything after read
            // _aiConfig.
            LoadConfig();
            LaunchParams AIAssistantParams = new LaunchParams
            {
                launchType = LaunchType.Android,
                roleLayerID = _aiConfig.LayerID,
                useBlender = _aiConfig.UseBlender,
            };
            _aiState = EAIState.None;

            try
            {
                AIAssistantManager.Instance.PreInitialize(AIAssistantParams);
                // Recovery builds skip registering the bundled local characters.
                if (RunEnvironment.Instance.BuildType != BuildType.Release3_Recovery)
                {
                    LoadLocalResource();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("##Uni cs:AIManager, func:Initialize()  error: " + e.Message);
            }

            PageViewList pageViewList = UIManager.Instance.GetExistDlg<PageViewList>();
            if (pageViewList != null)
            {
                // When the page list panel changes width, the main camera's canvas settings are
                // copied to the role camera again so the two stay aligned.
                pageViewList.RegisterPgViewListWidthChanged((Vector2 size) =>
                {
                    if (_roleCamera != null)
                    {
                        var c = CanvasManager.Instance.CopyComp(CameraManager.MainCamera, _roleCamera);
                    }
                });
            }

            var dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null)
            {
                // Toggling the edit panel copies the canvas settings one frame later, and only
                // while the role camera's canvas is the enabled one.
                dlgMain.EditPanelEvt += (delta, bshow) =>
                {
                    if (_roleCamera != null && _roleCameraCanvas.enabled)
                    {
                        Task.CreateTask(DoCopyCanvasPluginComp());
                    }
                };
            }

            PageInstance page = FileManager.Instance.CurrentFile?.CurrentPage;
            if (page != null)
            {
                // Registers assistants already on the page. If there are several, _currentAI ends
                // as the last one found, whereas CheckCurrentAI and the CurrentAI getter pick the
                // first.
                for (int i = 0; i < page.ListItems?.Count; i++)
                {
                    if (page.ListItems[i] is ItemAIAssistant)
                    {
                        var item = (page.ListItems[i] as ItemAIAssistant);
                        _itemAIs.Add(item);
                        _currentAI = item;
                    }
                }
            }

            // Removes the assistant layer from the transition-effect and main cameras so only the
            // role camera draws it. For a LayerID of 9, 1 << 9 is 512, and the mask keeps every
            // bit except 512.
            TransitionPlayControl.Instance.SetEffectCamCompl00CullingMask(~(1 << _aiConfig.LayerID));
            TransitionPlayControl.Instance.SetEffectCamCompl01CullingMask(~(1 << _aiConfig.LayerID));
            TransitionPlayControl.Instance.SetMainCamCullingMask(~(1 << _aiConfig.LayerID));

            // Page and file events re-pick the current assistant, selection and mouse events drive
            // the menu and animation, snapshot and thumbnail events move layers, and audio events
            // drive the bubble.
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnItemAdded += Instance_OnItemAdded;
            FileManager.Instance.OnItemRemoveStart += Instance_OnItemRemoveStarted;
            FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
            FileManager.Instance.OnFileSaveStart += Instance_OnFileSaveStart;
            FileManager.Instance.OnFileStatusChanged += Instance_OnFileStatusChanged;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseLeftClickUp);
            WndProcController.OnMinWindowEvent += WndProcController_OnMinWindowEvent;
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;
            CharacterModuleHelper.OnGenerateCharacterCompleted += Instance_OnGenerateCharacterCompleted;
            PPTSceneController.Instance.OnSceneLoadCompleted += OnSceneLoadComplete;
            PPTStateManager.Instance.OnBeforeStateTransition += Instance_OnBeforeStateTransitionChanged;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            SnapshotManager.Instance.OnSnapshotStart += Instance_OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted += Instance_OnSnapshotCompeleted;
            UIFitterGroupManager.Instance.OnFitter += Instance_OnUIFit;
            AudioPlayerManager.Instance.OnSpeakStart += OnAudioStart;
            AudioPlayerManager.Instance.OnSpeakEnd += OnAudioEnd;
            MediaModuleEvent.OnItemPlayEvent.AddListener(OnVideoStartPlay);
            MediaModuleEvent.OnItemEnterFullScreenPlayEvent.AddListener(OnVideoEnterFullScreen);
            MediaModuleEvent.OnItemExitFullScreenPlayEvent.AddListener(OnVideoExitFullScreen);
            LOParseManager.Instance.OnGenerateThumbnailStart += Instance_OnGenerateThumbnailStart;
            LOParseManager.Instance.OnGenerateThumbnailEnd += Instance_OnGenerateThumbnailEnd;
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
            SetMultiLanguage();
        }

        public void Release()
        {
            try
            {
                // Clearing the character first matters because SetCurrentCharacter(null) calls
                // CreateRoleCamera; run after the destroy below, it would build a new camera and
                // light.
                SetCurrentCharacter(null, true);
                _itemAIs.Clear();
                if (_aiLight != null)
                {
                    UnityEngine.Object.DestroyImmediate(_aiLight.gameObject);
                }
                if (_roleCamera != null)
                {
                    UnityEngine.Object.DestroyImmediate(_roleCamera.gameObject);
                }

                // Inside the try, so the unsubscriptions below still run if any teardown step
                // throws.
                AIAssistantManager.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError("##Uni cs:AIManager, func:Release()  error: " + e.Message);
            }

            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnItemAdded -= Instance_OnItemAdded;
            FileManager.Instance.OnItemRemoveStart -= Instance_OnItemRemoveStarted;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
            FileManager.Instance.OnFileSaveStart -= Instance_OnFileSaveStart;
            FileManager.Instance.OnFileStatusChanged -= Instance_OnFileStatusChanged;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
            WndProcController.OnMinWindowEvent -= WndProcController_OnMinWindowEvent;
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;
            CharacterModuleHelper.OnGenerateCharacterCompleted -= Instance_OnGenerateCharacterCompleted;
            PPTSceneController.Instance.OnSceneLoadCompleted -= OnSceneLoadComplete;
            PPTStateManager.Instance.OnBeforeStateTransition -= Instance_OnBeforeStateTransitionChanged;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
            SnapshotManager.Instance.OnSnapshotStart -= Instance_OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted -= Instance_OnSnapshotCompeleted;
            UIFitterGroupManager.Instance.OnFitter -= Instance_OnUIFit;
            AudioPlayerManager.Instance.OnSpeakStart -= OnAudioStart;
            AudioPlayerManager.Instance.OnSpeakEnd -= OnAudioEnd;
            MediaModuleEvent.OnItemPlayEvent.RemoveListener(OnVideoStartPlay);
            MediaModuleEvent.OnItemEnterFullScreenPlayEvent.RemoveListener(OnVideoEnterFullScreen);
            MediaModuleEvent.OnItemExitFullScreenPlayEvent.RemoveListener(OnVideoExitFullScreen);
            LOParseManager.Instance.OnGenerateThumbnailStart -= Instance_OnGenerateThumbnailStart;
            LOParseManager.Instance.OnGenerateThumbnailEnd -= Instance_OnGenerateThumbnailEnd;
            MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
            SetMultiLanguage();
        }

        /// <summary>
        /// Re-reads every language-dependent string. It is called from the language-change event
        /// and at the end of Initialize and Release.
        /// </summary>
        private void SetMultiLanguage()
        {
            defaultGreet = MultiLanguageManager.Instance.GetStringByID("AIAssistant_GreetSpeech");
            defaultGoodbye = MultiLanguageManager.Instance.GetStringByID("AIAssistant_GoodByeSpeech");
            defaultEnter = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_AIEnterDefaultText");
            defaultExit = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_AIExitDefaultText");
            _aiCantGenerateTip = MultiLanguageDef.AIAssistant_Tip_FailedGenerateAI;
            _aiCantUseTip = MultiLanguageDef.AIAssistant_Tip_UnavailableAI;
            _aiSpeakFail = MultiLanguageDef.AIAssistant_Tip_UnableConvertText;
        }

        /// <summary>
        /// Registers the two bundled local characters. Every *.assetbundle in the Local folder is
        /// handed to the resource cache, and the callback assigns the returned keys by position.
        /// </summary>
        private void LoadLocalResource()
        {
            string projectFullPath = System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/AIAssistant/AssetBundle/Windows/Local");

            List<string> paths = new List<string>();
            string[] assetFiles = Directory.GetFiles(projectFullPath, "*.assetbundle");
            // In name order, as Windows lists them (elsewhere the listing has no order): the keys are read by position below.
            Array.Sort(assetFiles, StringComparer.Ordinal);
            for (int i = 0; i < assetFiles.Length; ++i)
            {
                // GetFiles already returns paths that include projectFullPath, and Path.Combine
                // returns a rooted second argument unchanged, so each entry stays as listed.
                paths.Add(System.IO.Path.Combine(projectFullPath, assetFiles[i]));
            }

            GarreLor.ResFactory.Instance.SaveLocalResourcesToCache(paths,

                 (dicRes, errMsg) =>
                 {
                     // A null dictionary means the load failed. It is logged at info level and no
                     // local character is registered.
                     if (dicRes == null)
                     {
                         LogHelper.Log("## Cs:AIManger , func: LoadLocalResource(), erro: Local Resource Failed.", LogHelper.LogType.Info);
                     }
                     else
                     {
                         // Index 0 becomes the first character's url, with 1 to 4 as its Entrance,
                         // Exeunt, Idle and Talk keys. Index 5 and keys 6 to 9 serve the second
                         // character the same way, so fewer than ten keys throws
                         // ArgumentOutOfRangeException inside the callback.
                         List<string> values = new List<string>();
                         foreach (var item in dicRes)
                         {
                             values.Add(item.Key);
                         }
                         Dictionary<string, string> dicZAm = new Dictionary<string, string>();
                         dicZAm.Add("Idle", values[3]);
                         dicZAm.Add("Entrance", values[1]);
                         dicZAm.Add("Exeunt", values[2]);
                         dicZAm.Add("Talk", values[4]);
                         AddLocalAnimation(values[0], "刘博士", dicZAm);

                         Dictionary<string, string> dicMotao = new Dictionary<string, string>();
                         dicMotao.Add("Idle", values[8]);
                         dicMotao.Add("Entrance", values[6]);
                         dicMotao.Add("Exeunt", values[7]);
                         dicMotao.Add("Talk", values[9]);
                         AddLocalAnimation(values[5], "小猴子", dicMotao);
                     }
                 }
                );
        }

        /// <summary>
        /// Finds a local character by display name, points its Url at the given key, and maps that
        /// key to the character's animation keys. Dictionary.Add throws if the same url is
        /// registered twice.
        /// </summary>
        private void AddLocalAnimation(string url, string name, Dictionary<string, string> animations)
        {
            AIAssistant.CharacterDataEx ZAmData = CharacterModuleManager.Instance.LocalCharacterDataSet.GetCharacterDataByName(name);
            ZAmData.Url = url;
            CharacterAnimationData.Instance.DtAnimation.Add(url, animations);
        }

        /// <summary>
        /// Re-applies CurrentAI's character, or clears it when there is none, either at once or one
        /// frame later through SetCharacter. The Edit-to-Play transition uses the deferred form.
        /// </summary>
        public void RefreshCharacter(bool isImmediate = false)
        {
            Action func = () =>
            {
                SetCurrentCharacter(CurrentAI?.character, true);
            };
            if (isImmediate)
            {
                func();
            }
            else
            {
                Task.CreateTask(SetCharacter());
            }
        }

        private IEnumerator SetCharacter()
        {
            yield return null;
            SetCurrentCharacter(CurrentAI?.character, true);
        }

        /// <summary>
        /// Guarded transitions. Edit can always be entered and is left only by direct assignment
        /// elsewhere. None is refused while editing. Show and Hide apply only when the state is
        /// neither None nor Edit: Hide from Show works, Hide from None does nothing. Exit and any
        /// other target are ignored, so Exit is always assigned directly.
        /// </summary>
        private void SwitchState(EAIState state)
        {
            switch (state)
            {
                case EAIState.None:
                    if (_aiState != EAIState.Edit)
                    {
                        _aiState = EAIState.None;
                    }
                    break;
                case EAIState.Show:
                    if (_aiState != EAIState.None && _aiState != EAIState.Edit)
                    {
                        _aiState = state;
                    }
                    break;
                case EAIState.Hide:
                    if (_aiState != EAIState.None && _aiState != EAIState.Edit)
                    {
                        _aiState = state;
                    }
                    break;
                case EAIState.Edit:
                    _aiState = state;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Dialog presence, not _aiState, defines editing here. It is true while either the choose
        /// or the edit dialog exists, including the choose step before _aiState becomes Edit.
        /// </summary>
        public bool IsEditing()
        {
            return UIManager.Instance.GetExistDlg<DlgAIAssistantChoose>() != null || UIManager.Instance.GetExistDlg<DlgAIAssistantEdit>() != null;
        }

        /// <summary>
        /// Single point that makes the assistant module's CurCharacter, the role camera, the canvas
        /// and _aiState agree with the given character; every call ends by raising
        /// OnCurrentCharacterChanged.
        /// </summary>
        private void SetCurrentCharacter(CharacterEx cha, bool isShow = true)
        {
            CharacterModuleManager.Instance.CurCharacter = cha;
            // Clearing drops _currentAI, returns the state to None unless editing, turns the role
            // canvas off, and deactivates the role camera, creating it first if needed.
            if (cha == null)
            {
                _currentAI = null;
                SwitchState(EAIState.None);
                SetRoleCanvasActive(false);
                CreateRoleCamera().gameObject.SetActive(false);
            }
            else
            {
                // isShow false leaves the camera's active flag alone. CheckCurrentAI passes false
                // in Edit, so the camera appears only when PerformAction's Enter show callback or
                // its fallbacks activate it.
                if (isShow)
                {
                    CreateRoleCamera().gameObject.SetActive(true);
                }
                if (!IsEditing())
                {
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                    {
                        IsMin = IsMin;
                    }
                    else
                    {
                        // Any editor state other than Edit marks the assistant shown and opens its
                        // menu dialog.
                        _aiState = EAIState.Show;
                        UIManager.Instance.Open<DlgAIAssistantMenu>();
                    }

                    SetRoleCanvasActive(true);
                }
                else
                {
                    // While a choose or edit dialog is open, the role canvas stays off, and the
                    // state is moved to Show only if it was already active (neither None nor
                    // Edit).
                    SetRoleCanvasActive(false);

                    if (_aiState != EAIState.None && _aiState != EAIState.Edit)
                    {
                        _aiState = EAIState.Show;
                    }
                }

                // Puts the assistant's whole hierarchy on the configured layer, which only the
                // role camera renders.
                if (CurrentAI.Root.layer != _aiConfig.LayerID)
                {
                    LayerUtility.SetLayer(CurrentAI.Root.transform, _aiConfig.LayerID, true);
                }

                // The root is reactivated only when the choose dialog is closed, since EnterChoose
                // hides the assistant while a character is picked.
                if (UIManager.Instance.GetExistDlg<DlgAIAssistantChoose>() == null)
                {
                    if (CurrentAI?.Root != null && !CurrentAI.Root.activeSelf)
                    {
                        CurrentAI.SetActive(true);
                    }
                }
            }

            OnCurrentCharacterChanged?.Invoke(cha != null);
        }

        /// <summary>
        /// Sends the assistant's viewport coordinates to MobileModel, for example (0.5, 0.5) for
        /// the centre of the role camera view. It runs only in Edit state with a live root; isLast
        /// is passed through.
        /// </summary>
        public void SendAIPosition(bool isLast = false)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit && CurrentAI?.Root != null)
            {
                Vector3 viewportPosition = Instance.CreateRoleCamera().WorldToViewportPoint(CurrentAI.Root.transform.position);
                MobileModel.Instance.SendAIPosition(viewportPosition.x, viewportPosition.y, isLast);
            }
        }

        /// <summary>
        /// position is in viewport units (0 to 1). go is placed at that viewport point, at the
        /// depth of the current page root as seen from the page's scene-track camera pose. Nothing
        /// happens without a target or a current page.
        /// </summary>
        public void SetScreenPosition(Vector2 position, GameObject go, bool isRecord = false)
        {
            PageInstance page = FileManager.Instance.CurrentFile?.CurrentPage;
            if (go != null && page != null)
            {
                Camera camera = CreateRoleCamera();
                // Following is paused so the pose set below holds. It stays paused unless isRecord
                // is true, leaving FinishPreview or ExitEdit to resume it.
                _cameraFollow.PauseFollow();
                SceneTrack sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(page);
                if (sceneTrack != null)
                {
                    camera.transform.position = sceneTrack.GetCameraPos();
                    camera.transform.rotation = Quaternion.Euler(sceneTrack.GetCameraRot());
                    camera.fieldOfView = sceneTrack.GetCameraFOV();
                }
                // Example: if the page root lies 10 units in front of the camera, viewport z is
                // 10, so (0.5, 0.5) maps to the world point 10 units straight ahead on the view
                // centre.
                var viewportPosition = camera.WorldToViewportPoint(FileManager.Instance.CurrentFile.CurrentPage.Root.transform.position);
                Vector3 screenPosition = new Vector3(position.x, position.y, viewportPosition.z);
                var worldPosition = camera.ViewportToWorldPoint(screenPosition);
                go.transform.position = worldPosition;
                // Unrecorded placements (preview and first placement) reset scale to the config
                // AIScale and clear rotation. Recorded ones keep the transform and push an undo
                // step instead.
                if (!isRecord)
                {
                    go.transform.localScale = Vector3.one * _aiConfig.AIScale;
                    go.transform.localEulerAngles = new Vector3(0, 0, 0);
                }

                if (isRecord)
                {
                    OnEndRecord(CurrentAI);
                    _cameraFollow.StartFollow();
                }
            }
        }

        /// <summary>
        /// Turns the difference between the transform stored in the item's data and its live root
        /// transform into one UndoRedoItemModify step, skipped when HaveChange reports none. For a
        /// RectTransform root, the live rect size is used in place of the stored width and height.
        /// </summary>
        private void OnEndRecord(ItemAIAssistant ai)
        {
            BaseInstance ins = ai;
            GizmoItemTransfromInfo info = ai.Root.GetOrAddComponent<GizmoItemTransfromInfo>();
            info.position = ai.Data.LocalPosition;
            info.rotation = ai.Data.LocalRotation;
            info.scale = ai.Data.LocalScale;
            info.width = ai.Data.Width;
            info.height = ai.Data.Height;
            if (info != null)
            {
                float oldWidth = ins.Data.Width;
                float oldHeight = ins.Data.Height;
                if (ins.Root.transform is RectTransform)
                {
                    oldWidth = (ins.Root.transform as RectTransform).rect.width;
                    oldHeight = (ins.Root.transform as RectTransform).rect.height;
                }
                if (FileManager.Instance.CurrentFile != null)
                {
                    UndoRedoItemModify undo = new UndoRedoItemModify(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, ins, info.position, info.rotation, info.scale, info.width, info.height, ins.Root.transform.localPosition, ins.Root.transform.localEulerAngles, ins.Root.transform.localScale, oldWidth, oldHeight);
                    if (undo.HaveChange())
                    {
                        ai.Data.LocalScale = info.scale;
                        UndoRedoManager.Instance.AddOperation(undo);
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates the AILight prefab from the assistant bundle once and parents it at the
        /// role camera's origin. It does nothing if the light exists or the asset does not load,
        /// and it needs _roleCamera to exist, which CreateRoleCamera guarantees.
        /// </summary>
        private void CreateEnvironmentLight()
        {
            if (_aiLight != null)
            {
                return;
            }

            var go = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(abPath, "AILight");
            if (go != null)
            {
                _aiLight = UnityEngine.Object.Instantiate(go);
                _aiLight.transform.SetParent(_roleCamera.transform);
                _aiLight.transform.localPosition = Vector3.zero;
                _aiLight.transform.localEulerAngles = Vector3.zero;
                _aiLight.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Builds the role camera lazily and returns it. It also recreates the light whenever the
        /// light is missing, so any caller after Release rebuilds both.
        /// </summary>
        private Camera CreateRoleCamera()
        {
            if (_roleCamera == null)
            {
                // Unity draws higher-depth cameras later. With the gizmo camera at 1 and this
                // camera at 0, gizmos draw over the assistant; preview raises this camera to 7 to
                // draw above both.
                BasicOperation.CameraManager.Instance.GizmoCam.depth = 1;
                GameObject go = new GameObject("roleCamera");
                _roleCamera = go.AddComponent<Camera>();
                _cameraFollow = go.AddComponent<CameraFollow>();
                // Tracks the main camera so the assistant stays registered with the slide view.
                _cameraFollow.FollowCamera = CameraManager.MainCamera;
                PhysicsRaycaster raycaster = go.AddComponent<PhysicsRaycaster>();
                // Pointer raycasts from this camera hit only the assistant layer.
                raycaster.eventMask = 1 << _aiConfig.LayerID;
                _roleCamera.transform.localPosition = Vector3.zero;
                _roleCamera.transform.localEulerAngles = Vector3.zero;
                _roleCamera.transform.localScale = Vector3.one;
                _roleCamera.depth = 0;
                // Renders only the assistant layer and clears just depth, so its image lies over
                // the main camera's output instead of replacing it.
                _roleCamera.cullingMask = 1 << _aiConfig.LayerID;
                _roleCamera.clearFlags = CameraClearFlags.Depth;
                _roleCamera.orthographic = false;
                _roleCamera.fieldOfView = CameraManager.MainCamera.fieldOfView;
                _roleCamera.nearClipPlane = CameraManager.MainCamera.nearClipPlane;
                // The far plane comes from the config rather than the main camera, limiting how
                // far away the assistant can still be drawn.
                _roleCamera.farClipPlane = _aiConfig.AICameraDistance;
                _roleCamera.allowHDR = false;
                _roleCamera.allowMSAA = false;
                _roleCamera.rect = new Rect(0, 0, 1, 1);
                // Starts inactive and with its canvas off; SetCurrentCharacter and
                // SetRoleCanvasActive switch them on.
                _roleCamera.gameObject.SetActive(false);
                _roleCameraCanvas = go.AddComponent<ViewCanvasComp>();
                _roleCameraCanvas.enabled = false;
            }
            if (_aiLight == null)
            {
                CreateEnvironmentLight();
            }

            return _roleCamera;
        }

        /// <summary>
        /// Copies the page's scene-track camera pose and field of view onto the role camera. It
        /// uses the field directly, so the camera must already exist; a page with no track leaves
        /// the camera unchanged.
        /// </summary>
        public void SyncCamera(PageInstance page)
        {
            if (page != null)
            {
                SceneTrack sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(page);
                if (sceneTrack != null)
                {
                    _roleCamera.transform.position = sceneTrack.GetCameraPos();
                    _roleCamera.transform.rotation = Quaternion.Euler(sceneTrack.GetCameraRot());
                    _roleCamera.fieldOfView = sceneTrack.GetCameraFOV();
                }
            }
        }

        /// <summary>
        /// Hands the canvas component between the main and role cameras: the main camera's settings
        /// are copied first, then only one of the two is enabled. With foreground preview on, both
        /// end disabled whatever isActive says, and the foreground camera's canvas is disabled as
        /// well.
        /// </summary>
        public void SetRoleCanvasActive(bool isActive)
        {
            if (_roleCameraCanvas != null)
            {
                var com = CanvasManager.Instance.CopyComp(CameraManager.MainCamera, _roleCamera);
                _roleCameraCanvas.enabled = isActive;
                ViewCanvasComp mainCameraCanvas = CameraManager.MainCamera.gameObject.GetComponent<ViewCanvasComp>();
                mainCameraCanvas.enabled = !isActive;
                if (DependencyInjection.Container.Resolve<ForegroundPreviewManager>().PreviewState)
                {
                    _roleCameraCanvas.enabled = false;
                    mainCameraCanvas.enabled = false;
                }

                if (isActive)
                {
                    mainCameraCanvas.enabled = !isActive;
                    DependencyInjection.Container.Resolve<ForegroundControl>().ForegroundCamera.GetComponent<ViewCanvasComp>().enabled = !isActive;
                    // Screen size is copied from the main camera's canvas so the role camera's
                    // canvas lays out with the same dimensions.
                    com.CurrentScreenHeight = mainCameraCanvas.CurrentScreenHeight;
                    com.CurrentScreenWidth = mainCameraCanvas.CurrentScreenWidth;
                }

                var fgPreviewMgr = DependencyInjection.Container.Resolve<ForegroundPreviewManager>();
                if (fgPreviewMgr != null && fgPreviewMgr.PreviewState == true)
                {
                    mainCameraCanvas.enabled = false;
                    DependencyInjection.Container.Resolve<ForegroundControl>().ForegroundCamera.GetComponent<ViewCanvasComp>().enabled = false;
                    _roleCameraCanvas.enabled = false;
                }

                if (isActive)
                {
                    RefreshCamera();
                }
            }

        }

        private void RefreshCamera()
        {
            BasicOperation.CameraManager.Instance.GizmoCam.enabled = false;
            BasicOperation.CameraManager.Instance.GizmoCam.enabled = true;
            if (UIFollow.Instance?.uiCamera != null)
            {
                UIFollow.Instance.uiCamera.depth = 1;
                UIFollow.Instance.uiCamera.enabled = false;
                UIFollow.Instance.uiCamera.enabled = true;
            }
        }

        /// <summary>
        /// Moves the current assistant to the preview spot after waitCount frames, optionally
        /// hiding the camera during the wait and recording the transform first. Depth 7 puts the
        /// role camera above the others. The spot is the centre of the edit dialog's preview panel,
        /// converted through the UI camera to viewport units, or the config preview position when
        /// the dialog is absent.
        /// </summary>
        private IEnumerator ResetPositionToPreview(int waitCount = 1, bool isRecordTransform = false, bool isHideCamera = false)
        {
            if (isHideCamera)
            {
                _roleCamera?.gameObject?.SetActive(false);
            }

            for (int i = 0; i < waitCount; i++)
            {
                yield return null;
            }

            var camera = CreateRoleCamera();
            camera.depth = 7;
            if (CurrentAI?.Root != null)
            {
                if (isRecordTransform)
                {
                    _preRotation = CurrentAI.Root.transform.localEulerAngles;
                    _prePosition = CurrentAI.Root.transform.localPosition;
                    _preScale = CurrentAI.Root.transform.localScale;
                }

                CurrentAI.SetActive(true);
                var editUI = UIManager.Instance.GetExistDlg<DlgAIAssistantEdit>()?.transform?.Find("Container/Top/Middle/Preview/Center");
                if (editUI != null)
                {
                    Vector3 world = editUI.transform.position;
                    Vector3 screenPosition = CameraManager.UICamera.WorldToViewportPoint(world);
                    SetScreenPosition(new Vector2(screenPosition.x, screenPosition.y), CurrentAI.Root);
                }
                else
                {
                    SetScreenPosition(new Vector2(_aiConfig.PreviewScreenPositionX, _aiConfig.PreviewScreenPositionY), CurrentAI.Root);
                }
            }
            _roleCamera.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns the assistant from preview to the page. In None state (a newly inserted
        /// assistant) it goes to the config initial position with default scale. Otherwise its
        /// stored local transform is restored, and the result is synced to data with the state set
        /// to Show.
        /// </summary>
        private void ResetPositionToPage()
        {
            var camera = CreateRoleCamera();
            camera.depth = 0;
            if (CurrentAI?.Root != null)
            {
                if (_aiState == EAIState.None)
                {
                    SetScreenPosition(new Vector2(_aiConfig.InitialScreenPositionX, _aiConfig.InitialScreenPositionY), CurrentAI.Root);
                }
                else
                {
                    CurrentAI.Root.transform.localScale = CurrentAI.Data.LocalScale;
                    CurrentAI.Root.transform.localPosition = CurrentAI.Data.LocalPosition;
                    CurrentAI.Root.transform.localEulerAngles = CurrentAI.Data.LocalRotation;
                }
                CurrentAI.SyncData();
                _aiState = EAIState.Show;
            }
        }

        /// <summary>
        /// 设置气泡显示状态
        /// </summary>
        private void SetBubbleEnable(bool isEnable)
        {
            // Only affects a bubble dialog that already exists. Enabling shows it only while audio
            // is speaking; disabling always hides it.
            var dlg = UIManager.Instance.GetExistDlg<DlgAIChatBubble>();
            if (dlg != null)
            {
                if (isEnable)
                {
                    if (IsSpeaking)
                    {
                        DlgAIChatBubble.SetBubbleActive(true);
                    }
                }
                else
                {
                    DlgAIChatBubble.SetBubbleActive(false);
                }
            }
        }

        /// <summary>
        /// Shows content in the chat bubble, but only for an active current assistant. The bubble
        /// is made visible next frame when bubbles are enabled or an edit dialog is open.
        /// </summary>
        public void OpenBubble(string content, float audioLength = 0, bool isAutoClose = false, bool invoke = true)
        {
            if (CurrentAI == null || CurrentAI.IsActive() == false)
            {
                return;
            }

            var dlg = DlgAIChatBubble.ShowContent(content, audioLength, false);
            if (dlg != null)
            {
                Task.CreateTask(DoSetBubbleActive(_isBubbleEnable || IsEditing()));
            }

            // Stopping the earlier timer first keeps an old auto-close from closing this new
            // bubble. Without isAutoClose, the bubble stays until something else closes it, such
            // as OnAudioEnd.
            _bubbleTask?.Stop();
            if (isAutoClose)
            {
                _bubbleTask = Task.CreateTask(CloseBubbleInSeconds(3));
            }
        }

        /// <summary>
        /// Waits a frame so the newly shown dialog exists before its visibility is set.
        /// </summary>
        private IEnumerator DoSetBubbleActive(bool v)
        {
            yield return null;
            DlgAIChatBubble.SetBubbleActive(v);
        }

        /// <summary>
        /// Used by OpenBubble with a 3-second delay.
        /// </summary>
        private IEnumerator CloseBubbleInSeconds(float time)
        {
            yield return new WaitForSeconds(time);
            CloseBubble(true);
        }

        private void CloseBubble(bool isEnd = true)
        {
            UIManager.Instance.Close<DlgAIChatBubble>();
        }

        /// <summary>
        /// Forwards a message command only in Edit state, off the tail page, with an active
        /// assistant that is not exiting; otherwise the command is dropped.
        /// </summary>
        public void AIExecuteCommand(string command)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit && PlayControl.Instance.IsTailPage == false)
            {
                if (CurrentAI != null && CurrentAI.IsActive() && _aiState != EAIState.Exit)
                {
                    CommandInternal.ExecuteMessage(command);
                }
            }
        }

        /// <summary>
        /// Speaks the localized greeting unless the assistant is exiting; failures go to
        /// OnSpeakFail.
        /// </summary>
        public void TeslaGreet()
        {
            if (CurrentAI != null && _aiState != EAIState.Exit)
            {
                CommandInternal.Speek(defaultGreet, false, "Greet", "", null, null, OnSpeakFail);
            }
        }

        /// <summary>
        /// Pushes any pending transform change of the current assistant as an undo step.
        /// </summary>
        public void ActionStop()
        {
            OnEndRecord(CurrentAI);
        }

        /// <summary>
        /// Plays recorded enter or exit audio taken from resids[0] and resids[1] of the assistant's
        /// data. With no character, the callback runs at once. When exiting, or for text content,
        /// nothing is spoken and the callback is not called; other talk types speak an empty
        /// string.
        /// </summary>
        public void AISpeakWithAudio(AITalkingData data, System.Action callBack = null)
        {
            if (CurrentAI?.character == null)
            {
                callBack?.Invoke();
                return;
            }

            if (_aiState != EAIState.Exit && data.ContentType == AIContentType.File)
            {
                string content = string.Empty;
                if (data.Type == AITalkingDataType.Enter)
                {
                    content = CurrentAI?.itemAIAAssistantData.resids[0];
                }
                else if (data.Type == AITalkingDataType.Exit)
                {
                    content = CurrentAI?.itemAIAAssistantData.resids[1];
                }

                Debug.LogError(content);
                CommandInternal.Speek3(content, true, "", "", null, (message) =>
                {
                    callBack?.Invoke();
                }, (error) =>
                {
                    OnSpeakFail(error);
                    callBack?.Invoke();
                });
            }
        }

        /// <summary>
        /// Dispatches on content type. Null data or another content type does nothing and does not
        /// call back.
        /// </summary>
        public void AISpeak(AITalkingData data, System.Action callBack = null)
        {
            if (data != null)
            {
                if (data.ContentType == AIContentType.Text)
                {
                    AISpeak(data.Content, callBack);
                }
                else if (data.ContentType == AIContentType.File)
                {
                    AISpeakWithAudio(data, callBack);
                }
            }
        }

        /// <summary>
        /// Speaks text through the assistant and calls back on success or error. With no active
        /// character, the callback runs at once.
        /// </summary>
        public void AISpeak(string content, System.Action callBack = null)
        {
            if (CurrentAI?.character == null || CurrentAI.IsActive() == false)
            {
                callBack?.Invoke();
                return;
            }

            // Without network a toast is shown and the method returns without calling the
            // callback.
            if (NetMonitorSingleton.Instance.HasNetwork == false)
            {
                DlgToast.ShowToast(_aiCantUseTip);
                return;
            }

            if (_aiState != EAIState.Exit)
            {
                // Content is trimmed before speaking; errors go through OnSpeakFail before the
                // callback.
                CommandInternal.Speek(content.Trim(), true, "", "", null, (message) =>
                {
                    callBack?.Invoke();
                }, (error) =>
                {
                    OnSpeakFail(error);
                    callBack?.Invoke();
                });
            }
        }

        /// <summary>
        /// Plays the named clip on the assistant module's CurCharacter, which SetCurrentCharacter
        /// keeps in step with the current assistant; skipped while exiting.
        /// </summary>
        public void PlayAnimation(string anim)
        {
            if (CurrentAI != null && _aiState != EAIState.Exit)
            {
                AIAssistant.CharacterModuleManager.Instance.CurCharacter.PlayAnimation(
                         anim,
                         "0",
                         1,
                         0,
                         null,
                         null,
                         null
                         );
            }
        }

        /// <summary>
        /// Cancels both command channels only while audio is speaking. With isBubbleHide false, the
        /// bubble stays open.
        /// </summary>
        public void AIStop(bool isBubbleHide = true)
        {
            if (CurrentAI != null && _aiState != EAIState.Exit && IsSpeaking)
            {
                MessageCommandManager.Instance.CancelCurrentCommand("default");
                MessageCommandManager.Instance.CancelCurrentCommand("interaction");
                if (isBubbleHide)
                {
                    UIManager.Instance.Close<DlgAIChatBubble>();
                }
            }
        }

        /// <summary>
        /// Returns the current assistant to its idle shown state. It re-applies the character
        /// without changing the camera's active flag, forces Show (lifting Exit), cancels both
        /// command channels, reactivates the root and closes the bubble. With no root, the state
        /// falls back to None unless editing.
        /// </summary>
        public void AIReset()
        {
            if (CurrentAI?.Root != null)
            {
                SetCurrentCharacter(CurrentAI?.character, false);

                _aiState = EAIState.Show;
                MessageCommandManager.Instance.CancelCurrentCommand("default");
                MessageCommandManager.Instance.CancelCurrentCommand("interaction");
                CurrentAI.Root.SetActive(true);
                UIManager.Instance.Close<DlgAIChatBubble>();
            }
            else
            {
                SwitchState(EAIState.None);
            }
        }

        /// <summary>
        /// Showing activates a hidden assistant, syncs data, notifies listeners and plays the enter
        /// action. Hiding plays the exit action and hides only when it ends. Both do nothing if the
        /// root is already in the requested state.
        /// </summary>
        public void SetShow(bool isShow)
        {
            if (isShow)
            {
                if (CurrentAI?.Root != null && CurrentAI.Root.activeSelf == false)
                {
                    Instance.CurrentAI.SetActive(true);
                    CurrentAI.SyncData();
                    Instance.OnAIStatusChanged?.Invoke();
                    Instance.PerformAction(AITalkingDataType.Enter);
                }
            }
            else
            {
                if (CurrentAI?.Root != null && CurrentAI.Root.activeSelf == true)
                {
                    Instance.PerformAction(AITalkingDataType.Exit, () =>
                    {
                        HideAICharacter();
                    });
                }
            }
        }

        /// <summary>
        /// Plays the enter or exit talk configured in AITalkingDataManager. It runs only in Edit
        /// state with an active character that is not already exiting.
        /// </summary>
        public void PerformAction(AITalkingDataType type, Action OnActionEnd = null)
        {
            if (PPTStateManager.Instance.CurState != FSMStateEnum.Edit || _currentAI?.character == null || _currentAI.IsActive() == false || _aiState == EAIState.Exit)
            {
                return;
            }

            // Exit is claimed before the network check, so even offline later speech and actions
            // stay blocked until something sets Show again.
            if (type == AITalkingDataType.Exit)
            {
                _aiState = EAIState.Exit;
            }

            // Offline, the end callback is deferred one frame, so SetShow's hide runs after this
            // call returns; the camera is switched on in every case.
            if (NetMonitorSingleton.Instance.HasNetwork == false)
            {
                DlgToast.ShowToast(_aiCantUseTip);
                if (OnActionEnd != null)
                {
                    Task.CreateTask(DoOnActionEnd(OnActionEnd));
                }
                _roleCamera.gameObject.SetActive(true);
                return;
            }

            // A missing entry, empty trimmed content or an inactive entry is treated as nothing to
            // say.
            AITalkingData data = AITalkingDataManager.Instance.GetData(type);
            string content = null;
            switch (type)
            {
                case AITalkingDataType.Enter:
                    _aiState = EAIState.Show;

                    content = data?.Content?.Trim();
                    // With nothing to say, Enter only makes the camera visible, while Exit calls
                    // the end callback synchronously, so the assistant is hidden before
                    // PerformAction returns.
                    if (string.IsNullOrEmpty(content) || data.IsActive == false)
                    {
                        _roleCamera.gameObject.SetActive(true);
                        break;
                    }

                    if (data.ContentType == AIContentType.Text)
                    {
                        // The first callback runs when the show command starts and makes the
                        // camera visible at that moment. Success and error both call OnActionEnd;
                        // errors also go through OnSpeakFail.
                        CommandInternal.Show(content, () =>
                        {
                            _roleCamera.gameObject.SetActive(true);
                        }, (message) =>
                        {
                            OnActionEnd?.Invoke();
                        }, (error) =>
                        {
                            OnSpeakFail(error);
                            OnActionEnd?.Invoke();
                        }, false);
                    }
                    else if (data.ContentType == AIContentType.File)
                    {
                        // File content holds a resource id, resolved here to a local path. The
                        // last argument is false for text and true for file content.
                        string url = ResFactory.Instance.GetFilePathByResourceId(data.Content, "");
                        CommandInternal.Show(url, () =>
                        {
                            _roleCamera.gameObject.SetActive(true);
                        }, (message) =>
                        {
                            OnActionEnd?.Invoke();
                        }, (error) =>
                        {
                            OnSpeakFail(error);
                            OnActionEnd?.Invoke();
                        }, true);
                    }
                    break;
                case AITalkingDataType.Exit:
                    content = data?.Content?.Trim();
                    if (string.IsNullOrEmpty(content) || data.IsActive == false)
                    {
                        OnActionEnd?.Invoke();
                        break;
                    }
                    if (data.ContentType == AIContentType.Text)
                    {
                        CommandInternal.Hide(content, "default", null, (message) =>
                        {
                            OnActionEnd?.Invoke();
                        }, (error) =>
                        {
                            OnSpeakFail(error);
                            OnActionEnd?.Invoke();
                        }, false);
                    }
                    else if (data.ContentType == AIContentType.File)
                    {
                        string url = ResFactory.Instance.GetFilePathByResourceId(data.Content, "");
                        CommandInternal.Hide(url, "default", null, (message) =>
                        {
                            OnActionEnd?.Invoke();
                        }, (error) =>
                        {
                            OnSpeakFail(error);
                            OnActionEnd?.Invoke();
                        }, true);
                    }
                    break;
                // Talk has no action here.
                case AITalkingDataType.Talk:
                    break;
            }
        }

        private IEnumerator DoOnActionEnd(Action OnActionEnd)
        {
            yield return null;
            OnActionEnd?.Invoke();
        }

        /// <summary>
        /// Prepares the choose/edit preview: role canvas off, state to None unless editing, and
        /// role camera depth 7 so the assistant draws above the main and gizmo cameras.
        /// </summary>
        public void PreviewCharacter()
        {
            SetRoleCanvasActive(false);
            SwitchState(EAIState.None);
            CreateRoleCamera().depth = 7;
        }

        /// <summary>
        /// Ends a preview. A session started by EnterEdit is committed through ExitEdit(false).
        /// Otherwise the assistant was newly inserted: the file's stack is restored, an add-item
        /// operation is recorded, and it is placed at the initial page spot and reset. Either way,
        /// following resumes and the character is re-applied at once.
        /// </summary>
        public void FinishPreview()
        {
            if (_aiState == EAIState.Edit)
            {
                ExitEdit(false);
            }
            else
            {
                UndoRedoManager.Instance.SetCurrentUndoRedoStack(FileManager.Instance.CurrentFile, _stackCurrentFile);
                DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, CurrentAI);

                ResetPositionToPage();
                AIReset();
                _preAI = null;
                SetRoleCanvasActive(true);
            }
            _cameraFollow?.StartFollow();
            RefreshCharacter(true);
        }

        /// <summary>
        /// Forgets a registered assistant and clears the current character in two cases: the
        /// assistant is on the current page with no pre-edit assistant held, or there is no current
        /// page. Null or unknown items are ignored.
        /// </summary>
        public void DeleteCharacter(string pageId = null, ItemAIAssistant ai = null)
        {
            if (ai != null && _itemAIs.Contains(ai))
            {
                _itemAIs.Remove(ai);
                var page = GalroRo.FileManager.Instance.CurrentFile?.CurrentPage;
                if (page != null && page.ContainItem(ai) == true && _preAI == null)
                {
                    SetCurrentCharacter(null, true);
                }
                else if (page == null)
                {
                    SetCurrentCharacter(null, true);
                }
            }
        }

        /// <summary>
        /// Returns the character object only while it is active, unless force is set; otherwise it
        /// returns null.
        /// </summary>
        public GameObject GetCurrentCharacter(bool force = false)
        {
            GameObject go = CharacterModuleManager.Instance.CurCharacter?.CharacterObj;
            if (go != null)
            {
                if (go.activeSelf || force)
                {
                    return go;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Hides the assistant: root off, state to Hide (only from an active state), menu and
        /// bubble closed, selection cleared, listeners notified.
        /// </summary>
        public void HideAICharacter()
        {
            GameObject go = CurrentAI?.Root;
            if (go != null)
            {
                CurrentAI.SetActive(false);
                SwitchState(EAIState.Hide);
                UIManager.Instance.Close<DlgAIAssistantMenu>();
                SelectionManager.Instance.ClearSelection();
                UIManager.Instance.Close<DlgAIChatBubble>();
                Instance.OnAIStatusChanged?.Invoke();
            }
        }

        /// <summary>
        /// Starts an edit session on the current assistant. The edit dialog replaces the menu and
        /// the state becomes Edit.
        /// </summary>
        public void EnterEdit()
        {
            SetRoleCanvasActive(false);
            UIManager.Instance.Open<DlgAIAssistantEdit>();
            UIManager.Instance.Close<DlgAIAssistantMenu>();
            SwitchState(EAIState.Edit);

            // The file's stack is parked and a fresh one installed, so edits in the dialog can be
            // committed as one step or dropped. The dirty flag read here is written back below so
            // the swap does not change it.
            _preDirty = FileManager.Instance.GetFileIsDirty(FileManager.Instance.CurrentFile);
            _stackCurrentFile = UndoRedoManager.Instance.GetMappingObjectStack(FileManager.Instance.CurrentFile);
            var undoRedoStack = new UndoRedoStack();
            UndoRedoManager.Instance.SetCurrentUndoRedoStack(FileManager.Instance.CurrentFile, undoRedoStack);
            // Moves the assistant to the preview spot next frame, recording its transform and
            // hiding the role camera until then.
            Task.CreateTask(ResetPositionToPreview(1, true, true));
            SelectionManager.Instance.ClearSelection();
            FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, _preDirty);
            // Records the current assistant as _preAI and snapshots its talk data, the baseline
            // that RevertData and ExitEdit compare against.
            StoreData();
        }

        public void ExitEdit(bool isRevertData = false)
        {
            if (_aiState == EAIState.Edit)
            {
                if (isRevertData)
                {
                    RevertData();
                }
                else
                {
                    // The temporary stack's undo list is read before the file's stack is restored.
                    // Any recorded edit, or a swapped assistant, becomes one UndoRedoAIExchange
                    // step carrying the pre-edit enter, exit and talk data.
                    List<UndoRedoOperation> undoList = UndoRedoManager.Instance.GetUndoList();
                    UndoRedoManager.Instance.SetCurrentUndoRedoStack(FileManager.Instance.CurrentFile, _stackCurrentFile);
                    if (undoList.Count > 0 || _preAI != CurrentAI)
                    {
                        UndoRedoAIExchange undo = new UndoRedoAIExchange(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, _preAI, CurrentAI, AITalkingDataManager.Instance.PreEnterTalk, AITalkingDataManager.Instance.PreExitTalk, AITalkingDataManager.Instance.PreTalkList);
                        UndoRedoManager.Instance.AddOperation(undo);
                    }
                }

                // When the character was swapped, the old item receives the current talk data and
                // is removed from the page, leaving the new item in place.
                if (!_preAI.itemAIAAssistantData.characterData.Url.Equals(CurrentAI.itemAIAAssistantData.characterData.Url))
                {
                    _preAI.itemAIAAssistantData.talkList = CurrentAI.itemAIAAssistantData.talkList;
                    _preAI.itemAIAAssistantData.enterTalk = CurrentAI.itemAIAAssistantData.enterTalk;
                    _preAI.itemAIAAssistantData.exitTalk = CurrentAI.itemAIAAssistantData.exitTalk;
                    FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<BaseInstance>() { _preAI });
                }
                // In Edit state this restores the assistant's stored transform rather than the
                // initial position.
                ResetPositionToPage();

                SetRoleCanvasActive(true);
                SelectionManager.Instance.Select(new List<GameObject>() { CurrentAI.Root });
            }
            else
            {
                // Outside Edit, the assistant came from the choose flow without a committed edit,
                // so it is discarded: canvas off, camera depth back to 1, data reverted and the
                // item removed from the page.
                SetRoleCanvasActive(false);
                _aiState = EAIState.None;
                CreateRoleCamera().depth = 1;
                RevertData();
                FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<BaseInstance>() { CurrentAI });
            }
            AIReset();
            _stackCurrentFile = null;
            _preAI = null;
            _cameraFollow.StartFollow();
        }

        /// <summary>
        /// Opens the character chooser, hiding the current assistant first.
        /// </summary>
        public void EnterChoose(bool saveStack = true)
        {
            if (_first)
            {
                _first = false;
                LoadAssetsByAssetBundle.Instance.LoadAsset<RuntimeAnimatorController>(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/AIAssistant/AssetBundle/Windows/character2.0ab"), "Character2.0_CommonController.overrideController");
            }

            HideAICharacter();
            // With saveStack false, the current stack and saved fields are left untouched.
            if (saveStack)
            {
                _preDirty = FileManager.Instance.GetFileIsDirty(FileManager.Instance.CurrentFile);
                _stackCurrentFile = UndoRedoManager.Instance.GetMappingObjectStack(FileManager.Instance.CurrentFile);
                var undoRedoStack = new UndoRedoStack();
                UndoRedoManager.Instance.SetCurrentUndoRedoStack(FileManager.Instance.CurrentFile, undoRedoStack);
                FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, _preDirty);
            }
            UIManager.Instance.Open<DlgAIAssistantChoose>();
        }

        /// <summary>
        /// Handles the chooser's pick. The same character as now only reactivates it and returns it
        /// to the preview spot.
        /// </summary>
        public void ExitChoose(CharacterDataEx data)
        {
            if (CurrentAI?.itemAIAAssistantData?.characterData?.Url?.Equals(data.Url) == true)
            {
                CurrentAI?.SetActive(true);
                Task.CreateTask(ResetPositionToPreview());
            }
            else
            {
                // Picking the pre-edit character again removes the interim item and restores
                // _preAI as current.
                if (_preAI != null && data.Url.Equals(_preAI.itemAIAAssistantData.characterData.Url))
                {
                    FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<BaseInstance>() { CurrentAI });
                    _currentAI = _preAI;
                    CurrentAI.SetActive(true);
                }
                else
                {
                    // Any other character is inserted as a new item. Instance_OnItemAdded then
                    // copies the talk data and transform over and makes it current.
                    DependencyInjection.Container.Resolve<InsertItemAIAssistant>().InsertData(data, false);
                }
            }
            // Either way, the edit dialog is reopened and the preview camera setup applied.
            UIManager.Instance.Open<DlgAIAssistantEdit>();
            PreviewCharacter();
        }

        private void StoreData()
        {
            _preAI = CurrentAI;
            AITalkingDataManager.Instance.StoreData();
        }

        /// <summary>
        /// Undoes an edit session. If the character was swapped, the new item is removed and _preAI
        /// becomes current again, and the talk data snapshot is restored. That happens only when
        /// both assistants exist and the state is not None. The file's stack and dirty flag are
        /// restored in every case.
        /// </summary>
        private void RevertData()
        {
            if (_preAI != null && CurrentAI != null && _aiState != EAIState.None)
            {
                if (!_preAI.itemAIAAssistantData.characterData.Url.Equals(CurrentAI.itemAIAAssistantData.characterData.Url))
                {
                    FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<BaseInstance>() { CurrentAI });
                    _currentAI = _preAI;
                    SetCurrentCharacter(_preAI.character, true);
                }
                AITalkingDataManager.Instance.RevertData();
            }

            UndoRedoManager.Instance.SetCurrentUndoRedoStack(FileManager.Instance.CurrentFile, _stackCurrentFile);
            FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, _preDirty);
            _stackCurrentFile = null;
        }

        /// <summary>
        /// Makes the first registered assistant on the page current and marks it shown, or clears
        /// the current character when none is on the page. A null page or an empty list leaves
        /// everything as it is. In Edit, isShow is false so the camera waits for the enter action.
        /// </summary>
        private void CheckCurrentAI(PageInstance page)
        {
            if (page != null && _itemAIs != null && _itemAIs.Count > 0)
            {
                for (int i = 0; i < _itemAIs.Count; i++)
                {
                    if (page.ContainItem(_itemAIs[i]))
                    {
                        _aiState = EAIState.Show;
                        _currentAI = _itemAIs[i];
                        bool isShow = true;
                        if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                        {
                            isShow = false;
                        }
                        SetCurrentCharacter(_itemAIs[i].character, isShow);
                        return;
                    }
                }

                SetCurrentCharacter(null, true);
            }
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        private void SaveConfig()
        {
            JsonHelper.SaveConfig(_aiConfig, System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, _configPath));
        }

        /// <summary>
        /// PPT启动加载配置文件
        /// </summary>
        private void LoadConfig()
        {
            _aiConfig = JsonHelper.LoadConfig<AIConfig>(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, _configPath));
        }


        /// <summary>
        /// Acts only when the event's page is the current file's current page. It re-picks the
        /// assistant and, in Edit, plays its enter action.
        /// </summary>
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (e.File?.CurrentPage != null && e.File.CurrentPage == FileManager.Instance.CurrentFile.CurrentPage)
            {
                CheckCurrentAI(e.File.CurrentPage);
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit && _currentAI?.Root != null)
                {
                    PerformAction(AITalkingDataType.Enter);
                }
            }
        }

        /// <summary>
        /// Before a page is left, a live assistant in Edit is reset and the current one forgotten,
        /// so the switch handler picks again. Exceptions are logged so the page switch continues.
        /// </summary>
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            if (e.File?.CurrentPage != null)
            {
                try
                {
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit && _currentAI?.Root != null)
                    {
                        AIReset();
                    }

                    _currentAI = null;
                }
                catch (Exception exception)
                {
                    LogHelper.LogError(exception.Message);
                }
            }
        }

        /// <summary>
        /// Like the page switch handler, but for a file switch and without the same-page check.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (e.CurrentFile?.CurrentPage != null)
            {
                CheckCurrentAI(e.CurrentFile.CurrentPage);
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    PerformAction(AITalkingDataType.Enter);
                }
            }
        }

        /// <summary>
        /// Picks the assistant of a newly opened file without playing an enter action.
        /// </summary>
        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            if (e.File?.CurrentPage != null)
            {
                CheckCurrentAI(e.File.CurrentPage);
            }
        }

        /// <summary>
        /// Before saving, an open edit session is abandoned: assistant hidden, dialog closed, data
        /// reverted and position restored from data. In None state, the current assistant is
        /// removed from the page before the save.
        /// </summary>
        private void Instance_OnFileSaveStart(object sender, FileSaveStartEventArgs e)
        {
            if (CurrentAI != null)
            {
                if (_aiState == EAIState.Edit)
                {
                    HideAICharacter();
                    UIManager.Instance.Close<DlgAIAssistantEdit>();
                    RevertData();
                    ResetPositionToPage();
                }
                else if (_aiState == EAIState.None)
                {
                    if (CurrentAI != null)
                    {
                        FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<BaseInstance>() { CurrentAI });
                        UIManager.Instance.Close<DlgAIAssistantEdit>();
                    }
                }
            }
        }

        private void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            SetCurrentCharacter(null, true);
        }

        private void OnMouseRightClickUp(MouseManager.ResonseInfo eventinfo)
        {
            if (IsSelected && PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                // Waits two frames before opening the menu.
                Task.CreateTask(OpenDlgAIAssistantMenu(), true);
            }
        }

        private IEnumerator OpenDlgAIAssistantMenu()
        {
            yield return null;
            yield return null;
            UIManager.Instance.Open<DlgAIAssistantMenu>();
        }

        /// <summary>
        /// A click off the UI layer while the assistant is selected in Edit plays the "Other"
        /// animation two frames later.
        /// </summary>
        private void OnMouseLeftClickUp(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.objTarget.layer != LayerId.UI)
            {
                if (IsSelected && PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    Task.CreateTask(WaitPlayAnimation());
                }
            }
        }

        private IEnumerator WaitPlayAnimation()
        {
            yield return null;
            yield return null;
            Instance.PlayAnimation("Other");
        }

        /// <summary>
        /// Only while speaking in Edit with an active assistant. Minimizing freezes the global
        /// Time.timeScale, the character's animator and the current audio player. Restoring resumes
        /// all three, but only if the audio player reports itself paused.
        /// </summary>
        private void WndProcController_OnMinWindowEvent(bool isMin)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit && CurrentAI != null && CurrentAI.IsActive() && IsSpeaking)
            {
                Animator animator = GetCurrentCharacter().GetComponentInChildren<Animator>();
                if (isMin)
                {
                    Time.timeScale = 0;
                    animator.speed = 0;
                    AudioPlayerManager.Instance.GetCurrentAudioPlayer()?.Pause();
                }
                else
                {
                    if (GetCurrentCharacter() != null && AudioPlayerManager.Instance.GetCurrentAudioPlayer().IsPaused == true)
                    {
                        Time.timeScale = 1;
                        animator.speed = 1;
                        AudioPlayerManager.Instance.GetCurrentAudioPlayer().UnPause();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps IsSelected in step with the selection. The assistant counts as selected only when
        /// it is the sole selected item and its animations are ready.
        /// </summary>
        private void OnSelectedItemsChange(List<BaseInstance> listItems)
        {
            if (CurrentAI != null && listItems != null && listItems.Count > 0)
            {
                if (listItems.Count == 1 && listItems[0] == CurrentAI)
                {
                    // A character whose AnimBehaviour is not ready is taken out of the selection.
                    // A UniRx stream then checks each frame until CharacterObj exists, and
                    // reselects the assistant then only if the editor is in Play; First ends the
                    // stream after that single hit.
                    if (CurrentAI.character?.AnimBehaviour == null)
                    {
                        IsSelected = false;
                        SelectionManager.Instance.RemoveSelectedGameObject(CurrentAI.Root);
                        IDisposable listenCharacterLoadComplete = Observable.First(Observable.EveryUpdate(), _ => CurrentAI.character.CharacterObj != null).Subscribe(_ =>
                        {
                            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                            {
                                SelectionManager.Instance.Select(new List<GameObject> { CurrentAI.Root });
                            }
                        });
                    }
                    else
                    {
                        IsSelected = true;
                        OnAIAssistantSelected?.Invoke();
                    }
                }
                else if (listItems.Contains(CurrentAI))
                {
                    // In a mixed selection, the assistant and every selected object under its root
                    // are removed, so it is only ever selected alone. Matches are collected first
                    // because SelectedGameObjectList changes while they are removed.
                    IsSelected = false;
                    SelectionManager.Instance.RemoveSelectedGameObject(CurrentAI.Root);
                    List<GameObject> listObj = SelectionManager.Instance.SelectedGameObjectList;
                    List<GameObject> listToRemove = new List<GameObject>();
                    for (int i = 0; i < listObj.Count; i++)
                    {
                        if (listObj[i].transform.IsChildOf(CurrentAI.Root.transform))
                        {
                            listToRemove.Add(listObj[i]);
                        }
                    }
                    for (int i = 0; i < listToRemove.Count; i++)
                    {
                        SelectionManager.Instance.RemoveSelectedGameObject(listToRemove[i]);
                    }
                }
                else
                {
                    IsSelected = false;
                }
            }
            else
            {
                IsSelected = false;
            }
        }

        /// <summary>
        /// Registers a newly added assistant. If it lands on the current page, it becomes the
        /// current assistant.
        /// </summary>
        private void Instance_OnItemAdded(object sender, ItemAddEventArgs e)
        {
            if (e.Items != null && e.Items.Count > 0)
            {
                for (int i = 0; i < e.Items.Count; i++)
                {
                    if (e.Items[i] is ItemAIAssistant)
                    {
                        _itemAIs.Add(e.Items[i] as ItemAIAssistant);
                        var item = e.Items[i] as ItemAIAssistant;
                        if (e.Page == FileManager.Instance.CurrentFile.CurrentPage)
                        {
                            // A replacement inherits the current assistant's enter, exit and talk
                            // data and its stored transform.
                            if (_currentAI != null)
                            {
                                AITalkingDataManager.Instance.ChangeData(item, item.itemAIAAssistantData.enterTalk, CurrentAI.itemAIAAssistantData.enterTalk);
                                AITalkingDataManager.Instance.ChangeData(item, item.itemAIAAssistantData.exitTalk, CurrentAI.itemAIAAssistantData.exitTalk);
                                item.itemAIAAssistantData.talkList = CurrentAI.itemAIAAssistantData.talkList;
                                item.Data.LocalPosition = CurrentAI.Data.LocalPosition;
                                item.Data.LocalRotation = CurrentAI.Data.LocalRotation;
                                item.Data.LocalScale = CurrentAI.Data.LocalScale;
                                // The outgoing assistant is removed unless it is the pre-edit one
                                // (same character data), which is kept so RevertData or ExitChoose
                                // can bring it back.
                                if (_preAI == null || _preAI.itemAIAAssistantData.characterData != CurrentAI.itemAIAAssistantData.characterData)
                                {
                                    FileManager.Instance.RemoveItem(e.File, e.Page, new List<BaseInstance>() { CurrentAI });
                                }
                                _currentAI = item;
                            }

                            // Only a character that already exists is applied now; otherwise
                            // Instance_OnGenerateCharacterCompleted applies it once generated.
                            if (item.character != null)
                            {
                                e.Items[i].Root.GetOrAddComponent<AIAssistantHandler>();
                                SetCurrentCharacter((e.Items[i] as ItemAIAssistant).character, true);
                                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                                {
                                    PerformAction(AITalkingDataType.Enter);
                                }
                            }
                        }
                        // Only the first assistant in the event is handled; the return also skips
                        // any items after it.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters removed assistants. On the current page, it also hides the role camera and
        /// closes the menu.
        /// </summary>
        private void Instance_OnItemRemoveStarted(object sender, ItemRemoveEventArgs e)
        {
            if (e.Items != null && e.Items.Count > 0)
            {
                for (int i = 0; i < e.Items.Count; i++)
                {
                    if (e.Items[i] is ItemAIAssistant)
                    {
                        DeleteCharacter(null, e.Items[i] as ItemAIAssistant);
                        if (e.Page == FileManager.Instance.CurrentFile.CurrentPage)
                        {
                            _roleCamera?.gameObject?.SetActive(false);
                            UIManager.Instance.Close<DlgAIAssistantMenu>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each removed page, only the first registered assistant on it is deleted.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            if (e.Pages != null && e.Pages.Count > 0)
            {
                for (int i = 0; i < e.Pages.Count; i++)
                {
                    var item = _itemAIs.Find(x => e.Pages[i].ContainItem(x));
                    if (item != null)
                    {
                        DeleteCharacter(null, item);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the handler component to the character's parent and re-applies the character if it
        /// belongs to the current assistant. The enter action is scheduled 0.2 seconds later.
        /// </summary>
        private void Instance_OnGenerateCharacterCompleted(CharacterEx cha)
        {
            GameObject parentGo = cha?.CharacterObj?.transform?.parent?.gameObject;
            if (parentGo != null)
            {
                parentGo.GetOrAddComponent<AIAssistantHandler>();
            }

            if (CurrentAI != null && CurrentAI.character == cha)
            {
                SetCurrentCharacter(cha, true);
            }

            Task.CreateTask(OnGenerateCharacterCompleted());
        }

        private IEnumerator OnGenerateCharacterCompleted()
        {
            yield return new WaitForSeconds(0.2f);
            OnGenerateCompleted?.Invoke();
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                PerformAction(AITalkingDataType.Enter);
            }
        }

        /// <summary>
        /// The scene's directional light is looked up under both name spellings. The player layer
        /// is then removed from its culling mask so that light does not affect that layer.
        /// </summary>
        private void OnSceneLoadComplete(string id, bool isSuccess)
        {
            Light light = GameObject.Find("3DP Root/SceneRoot/Directional light")?.GetComponent<Light>();

            if (light == null)
            {
                light = GameObject.Find("3DP Root/SceneRoot/Directional Light")?.GetComponent<Light>();
            }

            if (light != null)
            {
                light.cullingMask &= ~(1 << LayerId.PlayerLayer);
            }
        }

        /// <summary>
        /// Copies the main camera's canvas settings to the role camera one frame later.
        /// </summary>
        private IEnumerator DoCopyCanvasPluginComp()
        {
            yield return null;
            CanvasManager.Instance.CopyComp(CameraManager.MainCamera, _roleCamera);
        }

        /// <summary>
        /// On Edit to Play, the menu and bubble are closed, the character re-applied next frame,
        /// any scale tween killed and the minimized flag cleared.
        /// </summary>
        private void Instance_OnBeforeStateTransitionChanged(object sender, StateBeforeTransitionEventArgs e)
        {
            if (e.CurState == FSMStateEnum.Edit && e.TargetState == FSMStateEnum.Play)
            {
                UIManager.Instance.Close<DlgAIAssistantMenu>();
                UIManager.Instance.Close<DlgAIChatBubble>();
                RefreshCharacter(false);
                _scaleTweener?.Kill(false);
                _isMin = false;
                if (CurrentAI?.Root != null)
                {
                }
            }
            else if (e.CurState == FSMStateEnum.Play && e.TargetState == FSMStateEnum.Edit)
            {
                if (CurrentAI?.Root != null)
                {
                }
            }
        }

        /// <summary>
        /// Returning from Play to Edit hands the canvas back to the main camera.
        /// </summary>
        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            if (e.PreState == FSMStateEnum.Play && e.CurState == FSMStateEnum.Edit)
            {
                SetRoleCanvasActive(false);
            }
        }

        /// <summary>
        /// Closes the bubble and makes the role camera visible despite the failure. The toast is
        /// chosen by exact error text: the host-resolution message shows the unavailable tip,
        /// anything else the conversion tip. _roleCamera must exist.
        /// </summary>
        private void OnSpeakFail(string erroInfo)
        {
            CloseBubble(true);
            _roleCamera.gameObject.SetActive(true);
            if (erroInfo.Equals("Cannot resolve destination host"))
            {
                DlgToast.ShowToast(_aiCantUseTip);
            }
            else
            {
                DlgToast.ShowToast(_aiSpeakFail);
            }
        }

        /// <summary>
        /// After a snapshot, the first registered assistant on the captured page goes back to the
        /// assistant layer.
        /// </summary>
        private void Instance_OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            PageInstance page = FileManager.Instance.GetPage(e.Target as UnityEngine.GameObject);
            if (page != null)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    for (int i = 0; i < _itemAIs.Count; i++)
                    {
                        if (page.ContainItem(_itemAIs[i]))
                        {
                            LayerUtility.SetLayer(_itemAIs[i].Root.transform, _aiConfig.LayerID, true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Before a snapshot, the first registered assistant on the captured page is moved to the
        /// no-snapshot layer so it is left out of the image.
        /// </summary>
        private void Instance_OnSnapshotStart(object sender, SnapshotEventArgs e)
        {
            PageInstance page = FileManager.Instance.GetPage(e.Target as UnityEngine.GameObject);
            if (page != null)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    for (int i = 0; i < _itemAIs.Count; i++)
                    {
                        if (page.ContainItem(_itemAIs[i]))
                        {
                            LayerUtility.SetLayer(_itemAIs[i].Root.transform, LayerId.NoSnapshotLayer, true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thumbnail generation lets the main camera draw the player layer only between start and
        /// end; these two handlers add and remove that bit.
        /// </summary>
        private void Instance_OnGenerateThumbnailEnd()
        {
            CameraManager.MainCamera.cullingMask &= ~(1 << LayerId.PlayerLayer);
        }

        private void Instance_OnGenerateThumbnailStart()
        {
            CameraManager.MainCamera.cullingMask |= (1 << LayerId.PlayerLayer);
        }

        private void Instance_OnUndoOperationRemoved(object sender, UndoEventArgs e)
        {
            object obj = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (obj is FileInstance)
            {
                FileInstance file = (obj as FileInstance);
                if (_preDirty == true)
                {
                    FileManager.Instance.SetFileIsDirty(file, _preDirty);
                }
            }
        }

        /// <summary>
        /// While an edit session holds the file's stack and a dialog is open, a file that was dirty
        /// beforehand is not allowed to become clean.
        /// </summary>
        private void Instance_OnFileStatusChanged(object sender, FileStatusChangedEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (_stackCurrentFile != null)
                {
                    if (IsEditing() && _preDirty == true)
                    {
                        if (e.IsDirty == false)
                        {
                            FileManager.Instance.SetFileIsDirty(e.File, _preDirty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A UI resize while the edit dialog is open moves the assistant to the new preview spot
        /// straight away, without recording its transform.
        /// </summary>
        private void Instance_OnUIFit(float arg0, float arg1)
        {
            if (UIManager.Instance.GetExistDlg<DlgAIAssistantEdit>() != null)
            {
                Task.CreateTask(ResetPositionToPreview(0, false));
            }
        }

        /// <summary>
        /// Forwards the event and opens the bubble with the spoken text and its audio length.
        /// </summary>
        private void OnAudioStart(string content, float audioLength)
        {
            OnAISpeakStart?.Invoke(content, audioLength);
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                IsMin = false;
            }
            OpenBubble(content, audioLength);
        }

        /// <summary>
        /// Forwards the event and closes the bubble whether or not playback completed.
        /// </summary>
        private void OnAudioEnd(bool isComplete)
        {
            OnAISpeakEnd?.Invoke(isComplete);
            CloseBubble();
        }

        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            SetMultiLanguage();
        }

        /// <summary>
        /// Starting a video in Edit stops any assistant speech; errors are logged so playback is
        /// not interrupted.
        /// </summary>
        private void OnVideoStartPlay(ItemVideo item)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                try
                {
                    AIStop();
                    IsMin = true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        /// <summary>
        /// Entering full screen resets the video's local position when an assistant exists, and
        /// makes IsSelected control dragging until exit.
        /// </summary>
        private void OnVideoEnterFullScreen(ItemVideo itemVideo)
        {
            if (CurrentAI != null)
            {
                itemVideo.Root.transform.localPosition = Vector3.zero;
            }
            _isVideoFullScreen = true;
        }

        private void OnVideoExitFullScreen(ItemVideo itemVideo)
        {
            _isVideoFullScreen = false;
        }
    }
}
