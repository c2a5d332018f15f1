/*
 * Drives the two mirrored play-mode sidebars, left and right, that hold the drawing tools (brush,
 * eraser, laser, arrow), a tools drawer, phone connection, open-file, theme, AI assistant and
 * end-show toggles. Awake looks up every control by hierarchy path, wires the handlers, hides
 * controls by play-mode type and module flags, and subscribes to painter, touch-effect, mobile,
 * playback and language events. Start then records the collapsed and expanded container positions.
 * The left and right copies of each toggle are kept equal: most real work runs in the left
 * handler, and the right handler only copies its value across. Setting-dialog positions and
 * tools-list visibility are both derived by comparing the containers' current positions with those
 * recorded positions.
 */
namespace EltaTix
{
    using System;
    using EventHandler = System.EventHandler;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using PriviZo.DataProvider.BaseData;
    using PriviZo.Statistic;
    using GestureFX;
    using BasicOperation;
    using MultiLanguage;
    using ND3DPPTCommon;
    using GalroRo;
    using SylaTec;
    using CameraManager = SylaTec.CameraManager;

    public class PlayModeSidebar : MonoBehaviour
    {
        /// <summary>
        /// Slide targets for the two containers. They stay zero until Start fills them, so the
        /// expand and collapse methods and every position comparison below rely on Start having run
        /// first.
        /// </summary>
        private Vector3 vLeftContainerCollapsePos = Vector3.zero;
        private Vector3 vLeftContainerExpandPos = Vector3.zero;
        private Vector3 vRightContainerCollapsePos = Vector3.zero;
        private Vector3 vRightContainerExpandPos = Vector3.zero;

        //是否处于笔刷绘制
        private bool isBrushOpen = false;

        /// <summary>
        /// Left-side controls, all found in Awake by fixed child paths under "Left". A renamed or
        /// moved child makes Find return null and Awake fails on the next access. The right-side
        /// block below mirrors this set under "Right".
        /// </summary>
        private RectTransform transLeft;
        private RectTransform transLeftContainer;
        private RectTransform transLeftFunctionList;
        private Toggle toggleLeftArrow;
        private Toggle toggleLeftBrush;
        private Toggle toggleLeftEraser;
        private Toggle toggleLeftLaser;
        private Toggle toggleLeftTools;
        private Toggle toggleLeftMobileConnect;
        private Toggle toggleLeftPlayOver;
        private Toggle toggleLeftOpenFile;
        private Toggle toggleLeftTheme;
        private Toggle toggleLeftAI;
        private RectTransform transLeftPanelControl;
        private Button leftBtnCollapse;
        private Button leftBtnExpand;
        private RectTransform transLeftToolsList;
        private Button btnLeftToolDynamicBackground;
        private Button btnLeftToolPictureBackground;
        private Button btnLeftToolFlower;
        private Text textLeftFlower;

        private RectTransform transRight;
        private RectTransform transRightContainer;
        private RectTransform transRightFunctionList;
        private Toggle toggleRightArrow;
        private Toggle toggleRightBrush;
        private Toggle toggleRightEraser;
        private Toggle toggleRightLaser;
        private Toggle toggleRightTools;
        private Toggle toggleRightMobileConnect;
        private Toggle toggleRightPlayOver;
        private Toggle toggleRightOpenFile;
        private Toggle toggleRightTheme;
        private Toggle toggleRightAI;
        private RectTransform transRightPanelControl;
        private Button rightBtnCollapse;
        private Button rightBtnExpand;
        private RectTransform transRightToolsList;
        private Button btnRightToolDynamicBackground;
        private Button btnRightToolPictureBackground;
        private Button btnRightToolFlower;
        private Text textRightFlower;

        /// <summary>
        /// Enabled and disabled icons for the AI toggles, swapped in OnCurrrentCharacterChanged
        /// depending on whether a current AI exists.
        /// </summary>
        private Sprite _ai;
        private Sprite _aiDis;

        private void Awake()
        {
            // 监听语言更新事件
            MultiLanguageManager.Instance.OnLanguageChanged += OnLanguageChanged;

            // Lookups run in hierarchy order: side root, then Container, then FunctionList, then
            // the scroll content holding the toggles. The PanelControl and ToolsList lookups
            // further down depend on these parents already being resolved.
            this.transLeft = this.transform.Find("Left") as RectTransform;
            this.transLeftContainer = this.transLeft.Find("Container") as RectTransform;
            this.transLeftFunctionList = this.transLeftContainer.Find("FunctionList") as RectTransform;
            Transform toggle_left_brush = transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleBrush");
            toggleLeftBrush = toggle_left_brush.GetComponent<Toggle>();
            // The left brush, eraser, laser and arrow handlers do the real work. Their right-side
            // counterparts only copy the value to the left toggle, which then fires the left
            // handler.
            toggleLeftBrush.onValueChanged.AddListener(OnLeftBrushChanged);
            Transform toggle_left_arrow = transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleArrow");
            toggleLeftArrow = toggle_left_arrow.GetComponent<Toggle>();
            toggleLeftArrow.onValueChanged.AddListener(OnLeftArrowChanged);
            Transform toggle_left_eraser = transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleEraser");
            toggleLeftEraser = toggle_left_eraser.GetComponent<Toggle>();
            toggleLeftEraser.onValueChanged.AddListener(OnLeftEraserChanged);
            Transform toggle_left_laser = transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleLaser");
            toggleLeftLaser = toggle_left_laser.GetComponent<Toggle>();
            toggleLeftLaser.onValueChanged.AddListener(OnLeftLaserChanged);
            this.toggleLeftTools = transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleTools").GetComponent<Toggle>();
            // Both the left and the right tools toggles share one handler, which writes both
            // toggles itself.
            this.toggleLeftTools.onValueChanged.AddListener(OnToolsChanged);
            this.toggleLeftMobileConnect = transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleMobileConnect").GetComponent<Toggle>();
            this.toggleLeftMobileConnect.onValueChanged.AddListener(OnMobileConnectChanged);
            this.toggleLeftPlayOver = transLeftFunctionList.Find("Scroll View/Viewport/Content/TogglePlayOver").GetComponent<Toggle>();
            this.toggleLeftPlayOver.onValueChanged.AddListener(OnPlayOverChanged);

            this.toggleLeftAI = this.transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleAI").GetComponent<Toggle>();
            // The AI toggle reacts to a pointer click rather than to onValueChanged. Changing its
            // isOn from code (as OnAIStatusChanged does) therefore never opens the assistant.
            this.toggleLeftAI.AddEventTrigger(EventTriggerType.PointerClick, OnToggleAIClick);
            this.toggleLeftOpenFile = this.transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleOpenFile").GetComponent<Toggle>();
            this.toggleLeftOpenFile.onValueChanged.AddListener(OnOpenFile);
            this.toggleLeftTheme = this.transLeftFunctionList.Find("Scroll View/Viewport/Content/ToggleTheme").GetComponent<Toggle>();
            this.toggleLeftTheme.onValueChanged.AddListener(this.OnChangeTheme);
            // Theme stays non-interactive until the first scene load finishes.
            // RefreshSelectionState is called so the visual state follows the interactable flag at
            // once.
            this.toggleLeftTheme.interactable = false;
            this.toggleLeftTheme.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
            SceneDataManager.Instance.WaitForFirstSceneLoadCompleted(() =>
            {
                // The callback may run after this sidebar is gone; Unity's null check on a
                // destroyed toggle keeps it from touching a dead object.
                if (this.toggleLeftTheme != null)
                {
                    this.toggleLeftTheme.interactable = true;
                    this.toggleLeftTheme.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                }
            });

            // PanelControl holds a collapse and an expand button, and only one is shown at a time;
            // ExpandLeftContainer and CollapseLeftContainer swap them.
            this.transLeftPanelControl = transLeftFunctionList.Find("PanelControl") as RectTransform;
            this.leftBtnCollapse = this.transLeftPanelControl.Find("BtnCollapse").GetComponent<Button>();
            this.leftBtnCollapse.onClick.AddListener(OnLeftBtnCollapseClick);
            this.leftBtnExpand = this.transLeftPanelControl.Find("BtnExpand").GetComponent<Button>();
            this.leftBtnExpand.onClick.AddListener(OnLeftBtnExpandClick);

            // The tools drawer sits beside the function list inside the same container, so it
            // moves with the container when it slides.
            this.transLeftToolsList = this.transLeftContainer.Find("ToolsList") as RectTransform;
            Button btn_close = this.transLeftToolsList.Find("Title/BtnClose").GetComponent<Button>();
            btn_close.onClick.AddListener(OnLeftToolsListBtnCloseClick);

            // These background buttons are wired to handlers that have empty bodies.
            this.btnLeftToolDynamicBackground = this.transLeftToolsList.Find("ToolsContainer/Viewport/Content/ToolDynamicBackground").GetComponent<Button>();
            this.btnLeftToolDynamicBackground.onClick.AddListener(OnToolDynamicBackgroundClick);

            this.btnLeftToolPictureBackground = this.transLeftToolsList.Find("ToolsContainer/Viewport/Content/ToolPictureBackground").GetComponent<Button>();
            this.btnLeftToolPictureBackground.onClick.AddListener(OnToolPictureBackgroundClick);

            this.btnLeftToolFlower = this.transLeftToolsList.Find("ToolsContainer/Viewport/Content/ToolFlower").GetComponent<Button>();
            this.btnLeftToolFlower.onClick.AddListener(OnToolFlowerClick);
            // Flower label, rewritten by RefreshFlowerText so it names the action the next click
            // performs.
            this.textLeftFlower = this.btnLeftToolFlower.GetComponentInChildren<Text>();

            // The right side repeats the left-side lookups and wiring under "Right", with the same
            // child paths.
            this.transRight = this.transform.Find("Right") as RectTransform;
            this.transRightContainer = this.transRight.Find("Container") as RectTransform;
            this.transRightFunctionList = this.transRightContainer.Find("FunctionList") as RectTransform;
            Transform toggle_right_brush = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleBrush");
            this.toggleRightBrush = toggle_right_brush.GetComponent<Toggle>();
            this.toggleRightBrush.onValueChanged.AddListener(OnRightBrushChanged);
            Transform toggle_right_arrow = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleArrow");
            this.toggleRightArrow = toggle_right_arrow.GetComponent<Toggle>();
            this.toggleRightArrow.onValueChanged.AddListener(OnRightArrowChanged);
            Transform toggle_right_eraser = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleEraser");
            this.toggleRightEraser = toggle_right_eraser.GetComponent<Toggle>();
            this.toggleRightEraser.onValueChanged.AddListener(OnRightEraserChanged);
            Transform toggle_right_laser = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleLaser");
            this.toggleRightLaser = toggle_right_laser.GetComponent<Toggle>();
            this.toggleRightLaser.onValueChanged.AddListener(OnRightLaserChanged);
            this.toggleRightTools = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleTools").GetComponent<Toggle>();
            this.toggleRightTools.onValueChanged.AddListener(OnToolsChanged);
            this.toggleRightMobileConnect = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleMobileConnect").GetComponent<Toggle>();
            this.toggleRightMobileConnect.onValueChanged.AddListener(OnMobileConnectChanged);
            this.toggleRightPlayOver = this.transRightFunctionList.Find("Scroll View/Viewport/Content/TogglePlayOver").GetComponent<Toggle>();
            this.toggleRightPlayOver.onValueChanged.AddListener(OnPlayOverChanged);

            this.toggleRightAI = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleAI").GetComponent<Toggle>();
            this.toggleRightAI.AddEventTrigger(EventTriggerType.PointerClick, OnToggleAIClick);
            this.toggleRightOpenFile = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleOpenFile").GetComponent<Toggle>();
            this.toggleRightOpenFile.onValueChanged.AddListener(OnOpenFile);
            this.toggleRightTheme = this.transRightFunctionList.Find("Scroll View/Viewport/Content/ToggleTheme").GetComponent<Toggle>();
            this.toggleRightTheme.onValueChanged.AddListener(this.OnChangeTheme);
            this.toggleRightTheme.interactable = false;
            this.toggleRightTheme.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
            SceneDataManager.Instance.WaitForFirstSceneLoadCompleted(() =>
            {
                if (this.toggleRightTheme != null)
                {
                    this.toggleRightTheme.interactable = true;
                    this.toggleRightTheme.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                }
            });

            this.transRightPanelControl = transRightFunctionList.Find("PanelControl") as RectTransform;
            this.rightBtnCollapse = this.transRightPanelControl.Find("BtnCollapse").GetComponent<Button>();
            this.rightBtnCollapse.onClick.AddListener(OnRightBtnCollapseClick);
            this.rightBtnExpand = this.transRightPanelControl.Find("BtnExpand").GetComponent<Button>();
            this.rightBtnExpand.onClick.AddListener(OnRightBtnExpandClick);

            this.transRightToolsList = this.transRightContainer.Find("ToolsList") as RectTransform;
            Button btn_right_close = this.transRightToolsList.Find("Title/BtnClose").GetComponent<Button>();
            btn_right_close.onClick.AddListener(OnRightToolsListBtnCloseClick);

            this.btnRightToolDynamicBackground = this.transRightToolsList.Find("ToolsContainer/Viewport/Content/ToolDynamicBackground").GetComponent<Button>();
            this.btnRightToolDynamicBackground.onClick.AddListener(OnToolDynamicBackgroundClick);

            this.btnRightToolPictureBackground = this.transRightToolsList.Find("ToolsContainer/Viewport/Content/ToolPictureBackground").GetComponent<Button>();
            this.btnRightToolPictureBackground.onClick.AddListener(OnToolPictureBackgroundClick);

            this.btnRightToolFlower = this.transRightToolsList.Find("ToolsContainer/Viewport/Content/ToolFlower").GetComponent<Button>();
            this.btnRightToolFlower.onClick.AddListener(OnToolFlowerClick);
            this.textRightFlower = this.btnRightToolFlower.GetComponentInChildren<Text>();

            // Both icons come from the AI manager's asset bundle path, by asset names "AI" and
            // "AI_dis".
            this._ai = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, "AI");
            this._aiDis = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, "AI_dis");
            // In the Current play-mode type the brush and tools toggles are hidden, and the
            // end-show toggle is shown only while the state is Play. In every other type the
            // open-file and theme toggles are hidden, and tools are hidden unless the
            // interactive-tool module item is active.
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Current)
            {
                this.toggleLeftBrush?.gameObject.SetActive(false);
                this.toggleRightBrush?.gameObject.SetActive(false);
                this.toggleLeftTools?.gameObject.SetActive(false);
                this.toggleRightTools?.gameObject.SetActive(false);
                //播放结束开关，只有播放中才出现
                ShowExitToggle(PPTStateManager.Instance.CurState == FSMStateEnum.Play);
            }
            else
            {
                this.toggleLeftOpenFile?.gameObject.SetActive(false);
                this.toggleRightOpenFile?.gameObject.SetActive(false);
                this.toggleLeftTheme?.gameObject.SetActive(false);
                this.toggleRightTheme?.gameObject.SetActive(false);

                if (!ModuleUIManager.Instance.IsItemActive("PlayModeInteractiveTool"))
                {
                    this.toggleLeftTools?.gameObject.SetActive(false);
                    this.toggleRightTools?.gameObject.SetActive(false);
                }
            }

            // Module flags are checked after the play-mode branch, so they can hide more but never
            // re-show anything that branch hid.
            if (!ModuleUIManager.Instance.IsItemActive("PlayModeFlowerEffect"))
            {
                this.btnLeftToolFlower?.gameObject.SetActive(false);
                this.btnRightToolFlower?.gameObject.SetActive(false);
            }

            // When the Brush module item is off, all four drawing toggles on both sides are
            // hidden. The fields stay assigned, so handlers and SetLanguage still reach them.
            if (!ModuleUIManager.Instance.IsItemActive("Brush"))
            {
                this.toggleLeftLaser.gameObject.SetActive(false);
                this.toggleRightLaser.gameObject.SetActive(false);
                this.toggleLeftArrow.gameObject.SetActive(false);
                this.toggleRightArrow.gameObject.SetActive(false);
                this.toggleLeftBrush.gameObject.SetActive(false);
                this.toggleRightBrush.gameObject.SetActive(false);
                this.toggleLeftEraser.gameObject.SetActive(false);
                this.toggleRightEraser.gameObject.SetActive(false);
            }

            // Sets the flower label for the current touch-effect state before any state-change
            // event arrives.
            RefreshFlowerText();

            // If touch effects are already enabled on load, they start now and object selection
            // and dragging are switched off. This matches what Instance_OnStateChanged does for
            // later changes.
            if (GestureFX.TouchEffectManager.Instance.GetEnable())
            {
                GestureFX.TouchEffectManager.Instance.StartTouchFX();
                EnableGizmo(false);
            }
            // These subscriptions last for the object's lifetime and are removed in OnDestroy. The
            // playback-state and AI subscriptions follow enable and disable instead.
            GestureFX.TouchEffectManager.Instance.OnStateChanged += Instance_OnStateChanged;
            MobileModel.Instance.OnBrushMsgReceived += Instance_OnBrushMsgReceived;
            PlayControl.Instance.SwitchLeaveTailPage += Instance_SwitchLeaveTailPage;
            PlayControl.Instance.OnSwitchTailPage += OnSwitchTailPageEvent;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            PainterManager.Instance.OnSetMouseArrow += Instance_OnSetMouseArrow;
            PainterManager.Instance.OnBrushPaintChanged += Instance_OnBrushPaintChanged;
            PainterManager.Instance.OnBrushEarseChanged += Instance_OnBrushEarseChanged;
            SetLanguage();
        }

        void Start()
        {
            // Runs in Start rather than Awake so the function list's rect width is laid out. The
            // containers' starting positions count as collapsed. The left one expands by moving
            // right by the list width, the right one by moving left. Example: left container at x
            // = -600 with a 120-wide list expands to x = -480.
            this.vLeftContainerCollapsePos = this.transLeftContainer.localPosition;
            this.vLeftContainerExpandPos = new Vector3(
                this.transLeftContainer.localPosition.x + this.transLeftFunctionList.rect.width,
                this.transLeftContainer.localPosition.y,
                this.transLeftContainer.localPosition.z);
            this.vRightContainerCollapsePos = this.transRightContainer.localPosition;
            this.vRightContainerExpandPos = new Vector3(
                this.transRightContainer.localPosition.x - this.transRightFunctionList.rect.width,
                this.transRightContainer.localPosition.y,
                this.transRightContainer.localPosition.z);
        }

        void OnEnable()
        {
            // Subscribed only while enabled, so a disabled sidebar ignores state and AI changes.
            // The direct call then brings the AI toggles up to date for anything that changed
            // while it was disabled.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;
            AIManager.Instance.OnCurrentCharacterChanged += OnCurrrentCharacterChanged;
            AIManager.Instance.OnAIStatusChanged += OnAIStatusChanged;
            this.OnCurrrentCharacterChanged(AIManager.Instance.CurrentAI != null);
        }

        void OnDisable()
        {
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
            AIManager.Instance.OnCurrentCharacterChanged -= OnCurrrentCharacterChanged;
            AIManager.Instance.OnAIStatusChanged -= OnAIStatusChanged;
        }

        void OnRectTransformDimensionsChange()
        {
            // Any setting dialog still open is re-anchored after a size change. GetExistDlg may
            // yield null, which each Adapt method ignores.
            DlgBrushSetting dlgBrushSetting = UIManager.Instance.GetExistDlg<DlgBrushSetting>();
            AdaptBrushSettingPos(dlgBrushSetting);
            DlgLaserSetting dlgLaserSetting = UIManager.Instance.GetExistDlg<DlgLaserSetting>();
            AdaptLaserSettingPos(dlgLaserSetting);
            DlgEraseSetting dlgEraseSetting = UIManager.Instance.GetExistDlg<DlgEraseSetting>();
            AdaptEraseSettingPos(dlgEraseSetting);
        }

        private void OnDestroy()
        {
            MultiLanguageManager.Instance.OnLanguageChanged -= OnLanguageChanged;

            // Touch effects are closed and selection and dragging re-enabled on teardown, undoing
            // what Awake may have switched off.
            GestureFX.TouchEffectManager.Instance.CloseTouchFX();
            EnableGizmo(true);
            GestureFX.TouchEffectManager.Instance.OnStateChanged -= Instance_OnStateChanged;
            MobileModel.Instance.OnBrushMsgReceived -= Instance_OnBrushMsgReceived;
            PlayControl.Instance.SwitchLeaveTailPage -= Instance_SwitchLeaveTailPage;
            PlayControl.Instance.OnSwitchTailPage -= OnSwitchTailPageEvent;
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            PainterManager.Instance.OnSetMouseArrow -= Instance_OnSetMouseArrow;
            PainterManager.Instance.OnBrushPaintChanged -= Instance_OnBrushPaintChanged;
            PainterManager.Instance.OnBrushEarseChanged -= Instance_OnBrushEarseChanged;
        }

        /// <summary>
        /// Mirrors the current AI's active state onto both toggles. With no current AI it leaves
        /// them alone; OnCurrrentCharacterChanged handles that case.
        /// </summary>
        private void OnAIStatusChanged()
        {
            if (AIManager.Instance.CurrentAI != null)
            {
                if (AIManager.Instance.CurrentAI.IsActive())
                {
                    toggleLeftAI.isOn = true;
                    toggleRightAI.isOn = true;
                }
                else
                {
                    toggleLeftAI.isOn = false;
                    toggleRightAI.isOn = false;
                }
            }
        }

        /// <summary>
        /// Switches both AI toggles between an available look (white title, AI icon, interactable,
        /// isOn following the AI root's activeSelf) and an unavailable look (grey 125,125,125
        /// title, disabled icon, off, non-interactable). The argument comes from callers, so it
        /// must match whether CurrentAI is null, because the available branch dereferences
        /// CurrentAI.
        /// </summary>
        private void OnCurrrentCharacterChanged(bool aiIsNotNull)
        {
            Image aiLeftImage = this.toggleLeftAI.transform.FindComponent<Image>("Icon");
            Image aiRightImage = this.toggleRightAI.transform.FindComponent<Image>("Icon");
            Text aiLeftText = this.toggleLeftAI.transform.FindComponent<Text>("Title");
            Text aiRightText = this.toggleRightAI.transform.FindComponent<Text>("Title");
            if (aiIsNotNull)
            {
                Color32 com = new Color32(255, 255, 255, 255);
                aiLeftText.color = com;
                aiRightText.color = com;
                aiLeftImage.sprite = this._ai;
                aiRightImage.sprite = this._ai;
                if (AIManager.Instance.CurrentAI.Root.activeSelf)
                {
                    toggleLeftAI.isOn = true;
                    toggleRightAI.isOn = true;
                }
                else
                {
                    toggleLeftAI.isOn = false;
                    toggleRightAI.isOn = false;
                }
                this.toggleLeftAI.interactable = true;
                this.toggleRightAI.interactable = true;
            }
            else
            {
                Color32 com = new Color32(125, 125, 125, 255);
                aiLeftText.color = com;
                aiRightText.color = com;
                aiLeftImage.sprite = this._aiDis;
                aiRightImage.sprite = this._aiDis;
                this.toggleRightAI.isOn = false;
                this.toggleLeftAI.isOn = false;
                this.toggleLeftAI.interactable = false;
                this.toggleRightAI.interactable = false;
            }
        }

        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            
        }

        /// <summary>
        /// Reacts to the brush toggle on either side; the right side reaches here by setting the
        /// left toggle. Turning it on starts painting, but only if a current file with a current
        /// page exists. Turning it off stops painting unless an eraser toggle is still on.
        /// </summary>
        private void OnLeftBrushChanged(bool isOn)
        {
            // The inequality guard stops the two toggles from bouncing values back and forth
            // forever, since each setter fires the other side's handler.
            if (toggleRightBrush.isOn != isOn)
            {
                toggleRightBrush.isOn = isOn;
            }

            if (isOn)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    PainterManager.Instance.StartPaint(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
            else
            {
                if (!toggleLeftEraser.isOn && !toggleRightEraser.isOn)
                {
                    PainterManager.Instance.StopPaint();
                }
            }


            // The settings dialog opens even when no file is loaded and painting did not start. It
            // is placed next to whichever brush toggle is visible.
            if (isOn)
            {
                DlgBrushSetting dlgBrushSetting = UIManager.Instance.Open<DlgBrushSetting>();
                AdaptBrushSettingPos(dlgBrushSetting);
            }
            else
            {
                UIManager.Instance.Close<DlgBrushSetting>();
            }
        }

        private void OnRightBrushChanged(bool isOn)
        {
            if (toggleLeftBrush.isOn != isOn)
            {
                toggleLeftBrush.isOn = isOn;
            }
        }

        /// <summary>
        /// Laser only opens or closes its settings dialog and places it; no painter call is made
        /// here.
        /// </summary>
        private void OnLeftLaserChanged(bool isOn)
        {
            if (toggleRightLaser.isOn != isOn)
            {
                toggleRightLaser.isOn = isOn;
            }

            if (isOn)
            {
                DlgLaserSetting dlgLaserSetting = UIManager.Instance.Open<DlgLaserSetting>();
                AdaptLaserSettingPos(dlgLaserSetting);
            }
            else
            {
                UIManager.Instance.Close<DlgLaserSetting>();
            }
        }

        private void OnRightLaserChanged(bool isOn)
        {
            if (toggleLeftLaser.isOn != isOn)
            {
                toggleLeftLaser.isOn = isOn;
            }
        }

        /// <summary>
        /// Unlike the brush, turning the eraser off always calls StopErase, whatever the brush
        /// toggles show.
        /// </summary>
        private void OnLeftEraserChanged(bool isOn)
        {
            if (toggleRightEraser.isOn != isOn)
            {
                toggleRightEraser.isOn = isOn;
            }

            if (isOn)
            {
                PainterManager.Instance.StartErase();
            }
            else
            {
                PainterManager.Instance.StopErase();
            }


            if (isOn)
            {
                DlgEraseSetting dlgEraseSetting = UIManager.Instance.Open<DlgEraseSetting>();
                AdaptEraseSettingPos(dlgEraseSetting);
            }
            else
            {
                UIManager.Instance.Close<DlgEraseSetting>();
            }
        }

        private void OnRightEraserChanged(bool isOn)
        {
            if (toggleLeftEraser.isOn != isOn)
            {
                toggleLeftEraser.isOn = isOn;
            }
        }

        /// <summary>
        /// Only the on transition is acted on, by asking the painter to show the mouse arrow;
        /// turning it off changes nothing beyond the mirror.
        /// </summary>
        private void OnLeftArrowChanged(bool isOn)
        {
            if (toggleRightArrow.isOn != isOn)
            {
                toggleRightArrow.isOn = isOn;
            }

            if (isOn)
            {
                PainterManager.Instance.ShowMouseArrow();
            }
        }

        private void OnRightArrowChanged(bool isOn)
        {
            if (toggleLeftArrow.isOn != isOn)
            {
                toggleLeftArrow.isOn = isOn;
            }
        }

        /// <summary>
        /// Handles brush commands that arrive from the mobile model. DoClose is checked before
        /// DoOpen, so a message with both set counts as a close. Opening hides both sidebars;
        /// closing shows them, focuses the main window and repositions it.
        /// </summary>
        void Instance_OnBrushMsgReceived(object sender, BrushEventArgs e)
        {
            if (e.DoClose)
            {
                isBrushOpen = false;
                this.transLeftContainer.gameObject.SetActive(true);
                this.transRightContainer.gameObject.SetActive(true);
                WindowsAPI.SetFocus(AppManager.MainWindowHandle);
                WindowsAPI.SetWindowPos(AppManager.MainWindowHandle, 0, 0, 0, 0, 0, 3);
            }
            else if (e.DoOpen)
            {
                isBrushOpen = true;
                this.transLeftContainer.gameObject.SetActive(false);
                this.transRightContainer.gameObject.SetActive(false);
                WindowsAPI.SetWindowPos(AppManager.MainWindowHandle, -2, 0, 0, 0, 0, 3);
            }

            // When neither flag is set, the previous isBrushOpen value is pushed again unchanged.
            PresenterViewController.Instance.IsUsePainter = isBrushOpen;
        }

        /// <summary>
        /// Both toggles are written directly, without a guard. A Unity Toggle does not fire
        /// onValueChanged when set to its current value, so the second write does not loop. The
        /// statistic and the QR panel open only on the on transition.
        /// </summary>
        private void OnMobileConnectChanged(bool isOn)
        {
            this.toggleLeftMobileConnect.isOn = isOn;
            this.toggleRightMobileConnect.isOn = isOn;

            if (isOn)
            {
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Play_ConnectPhone));
                UIManager.Instance.Open<UIDlgMobileQRCodePanel>();
            }
            else
            {
                UIManager.Instance.Close<UIDlgMobileQRCodePanel>();
            }
        }

        /// <summary>
        /// The tools drawer appears only on a side whose container is fully expanded. Example: left
        /// expanded and right collapsed shows just the left list; both collapsed shows no list,
        /// though the toggles still read on. Off hides both lists.
        /// </summary>
        private void OnToolsChanged(bool isOn)
        {
            if (isOn)
            {
                if (this.transRightContainer.localPosition == this.vRightContainerExpandPos)
                {
                    this.transRightToolsList.gameObject.SetActive(true);
                }
                else
                {
                    this.transRightToolsList.gameObject.SetActive(false);
                }

                if (this.transLeftContainer.localPosition == this.vLeftContainerExpandPos)
                {
                    this.transLeftToolsList.gameObject.SetActive(true);
                }
                else
                {
                    this.transLeftToolsList.gameObject.SetActive(false);
                }
            }
            else
            {
                this.transRightToolsList.gameObject.SetActive(false);
                this.transLeftToolsList.gameObject.SetActive(false);
            }

            // Writing both toggles re-enters this handler once through the other side's listener.
            // That second pass repeats the same visibility and then stops, because the values no
            // longer change.
            this.toggleLeftTools.isOn = isOn;
            this.toggleRightTools.isOn = isOn;
        }

        /// <summary>
        /// Acts like a button, so only the on transition does work. While a recording is running it
        /// shows the stop-recording tip instead of leaving play. Otherwise it switches the state
        /// machine to Edit.
        /// </summary>
        private void OnPlayOverChanged(bool isOn)
        {
            if (isOn)
            {
                if (RecorderUtility.IsRecording())
                {
                    NormalVideoRecorderUtility.PlayStateStopRecordTip(null);

                    StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_Sidebar_Stop);
                }
                else
                {
                    SylaTec.PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                }

                // Resetting to off keeps the toggle ready for the next press. The off callback
                // this fires does nothing. The exit statistic is sent whether or not the state
                // actually changed.
                this.toggleLeftPlayOver.isOn = false;
                this.toggleRightPlayOver.isOn = false;
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Exit],
                    new Dictionary<string, string>()
                    {  { "operate", "sidebar" }, { "type", "midway" } });
            }
        }
        /// <summary>
        /// If the current AI is already active, it shows a toast and forces both toggles back on in
        /// case the click flipped them. Otherwise it asks the AI manager to show the assistant, and
        /// the toggles update later through OnAIStatusChanged.
        /// </summary>
        private void OnToggleAIClick(BaseEventData data)
        {
            if (AIManager.Instance.CurrentAI != null && AIManager.Instance.CurrentAI.IsActive())
            {
                DlgToast.ShowToast(MultiLanguageDef.AIAssistant_ActivatedTip);
                this.toggleRightAI.isOn = true;
                this.toggleLeftAI.isOn = true;
            }
            else
            {
                AIManager.Instance.SetShow(true);
            }
        }

        /// <summary>
        /// Opens a file picker filtered to presentation files and hands the chosen path to
        /// OpenFile.Open. The callback given closes the current file, if one exists. Both toggles
        /// are then reset so the control works like a button.
        /// </summary>
        private void OnOpenFile(bool isOn)
        {
            if (isOn)
            {
                string path = FilePickerUtility.OpenFilePicker(FileExtendHelper.Instance.GetPPTFileFilter(), "", "选择文件");
                OpenFile.Open(path, () =>
                {
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        CloseFile.Close(FileManager.Instance.CurrentFile);
                    }
                });

                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_OpenPPT]);

                this.toggleLeftOpenFile.isOn = false;
                this.toggleRightOpenFile.isOn = false;
            }
        }

        /// <summary>
        /// Opens the scene preview dialog and resets both toggles, again behaving as a button, then
        /// logs the theme-entry statistic with the sidebar as its source.
        /// </summary>
        private void OnChangeTheme(bool isOn)
        {
            if (isOn)
            {

                UIManager.Instance.Open<DlgScenePreview>();
                this.toggleLeftTheme.isOn = false;
                this.toggleRightTheme.isOn = false;
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_ThemeScenceSet],
                    new Dictionary<string, string>()
                    {  { "Enter", "PlayModeSideBar" }});
            }
        }

        /// <summary>
        /// Only one side may be expanded at a time, so expanding the left side collapses the right.
        /// An open tools list moves from the right container to the left one.
        /// </summary>
        private void OnLeftBtnExpandClick()
        {
            ExpandLeftContainer();
            CollapseRightContainer();

            if (this.transRightToolsList.gameObject.activeSelf)
            {
                this.transRightToolsList.gameObject.SetActive(false);
                this.transLeftToolsList.gameObject.SetActive(true);
            }

            // The sidebars just moved, so any open setting dialogs are re-anchored to the toggles
            // that are now visible.
            DlgBrushSetting dlgBrushSetting = UIManager.Instance.GetExistDlg<DlgBrushSetting>();
            AdaptBrushSettingPos(dlgBrushSetting);
            DlgLaserSetting dlgLaserSetting = UIManager.Instance.GetExistDlg<DlgLaserSetting>();
            AdaptLaserSettingPos(dlgLaserSetting);
            DlgEraseSetting dlgEraseSetting = UIManager.Instance.GetExistDlg<DlgEraseSetting>();
            AdaptEraseSettingPos(dlgEraseSetting);
        }

        /// <summary>
        /// Collapsing leaves the tools-list visibility unchanged, but still re-anchors any open
        /// setting dialogs.
        /// </summary>
        private void OnLeftBtnCollapseClick()
        {
            CollapseLeftContainer();
            DlgBrushSetting dlgBrushSetting = UIManager.Instance.GetExistDlg<DlgBrushSetting>();
            AdaptBrushSettingPos(dlgBrushSetting);
            DlgLaserSetting dlgLaserSetting = UIManager.Instance.GetExistDlg<DlgLaserSetting>();
            AdaptLaserSettingPos(dlgLaserSetting);
            DlgEraseSetting dlgEraseSetting = UIManager.Instance.GetExistDlg<DlgEraseSetting>();
            AdaptEraseSettingPos(dlgEraseSetting);
        }

        /// <summary>
        /// Mirror of the left expand. Collapses the left side, moves an open tools list to the
        /// right, then re-anchors the dialogs.
        /// </summary>
        private void OnRightBtnExpandClick()
        {
            ExpandRightContainer();
            CollapseLeftContainer();
            if (this.transLeftToolsList.gameObject.activeSelf)
            {
                this.transLeftToolsList.gameObject.SetActive(false);
                this.transRightToolsList.gameObject.SetActive(true);
            }
            DlgBrushSetting dlgBrushSetting = UIManager.Instance.GetExistDlg<DlgBrushSetting>();
            AdaptBrushSettingPos(dlgBrushSetting);
            DlgLaserSetting dlgLaserSetting = UIManager.Instance.GetExistDlg<DlgLaserSetting>();
            AdaptLaserSettingPos(dlgLaserSetting);
            DlgEraseSetting dlgEraseSetting = UIManager.Instance.GetExistDlg<DlgEraseSetting>();
            AdaptEraseSettingPos(dlgEraseSetting);
        }

        private void OnRightBtnCollapseClick()
        {
            CollapseRightContainer();
            DlgBrushSetting dlgBrushSetting = UIManager.Instance.GetExistDlg<DlgBrushSetting>();
            AdaptBrushSettingPos(dlgBrushSetting);
            DlgLaserSetting dlgLaserSetting = UIManager.Instance.GetExistDlg<DlgLaserSetting>();
            AdaptLaserSettingPos(dlgLaserSetting);
            DlgEraseSetting dlgEraseSetting = UIManager.Instance.GetExistDlg<DlgEraseSetting>();
            AdaptEraseSettingPos(dlgEraseSetting);
        }

        /// <summary>
        /// Snaps to the position recorded in Start and swaps which PanelControl button is visible.
        /// The exact position is what the tools and dialog placement code later compares against.
        /// </summary>
        private void ExpandLeftContainer()
        {
            this.transLeftContainer.localPosition = this.vLeftContainerExpandPos;
            this.leftBtnExpand.gameObject.SetActive(false);
            this.leftBtnCollapse.gameObject.SetActive(true);
        }

        private void CollapseLeftContainer()
        {
            this.transLeftContainer.localPosition = this.vLeftContainerCollapsePos;
            this.leftBtnExpand.gameObject.SetActive(true);
            this.leftBtnCollapse.gameObject.SetActive(false);
        }

        private void ExpandRightContainer()
        {
            this.transRightContainer.localPosition = this.vRightContainerExpandPos;
            this.rightBtnExpand.gameObject.SetActive(false);
            this.rightBtnCollapse.gameObject.SetActive(true);
        }

        private void CollapseRightContainer()
        {
            this.transRightContainer.localPosition = this.vRightContainerCollapsePos;
            this.rightBtnExpand.gameObject.SetActive(true);
            this.rightBtnCollapse.gameObject.SetActive(false);
        }

        /// <summary>
        /// Places the brush dialog by the left state alone. If the left container is expanded, it
        /// sits just right of the left brush toggle, at x equal to that toggle's width. If the left
        /// is collapsed, it uses the right brush toggle and sits left of the right edge by the
        /// toggle width plus the dialog width. At any other left position v stays zero.
        /// </summary>
        private void AdaptBrushSettingPos(DlgBrushSetting dlgBrushSetting)
        {
            if (dlgBrushSetting != null)
            {
                Vector2 v = Vector2.zero;
                if (this.transLeftContainer.localPosition == this.vLeftContainerExpandPos)
                {
                    Vector3 posW = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, this.toggleLeftBrush.transform.position);
                    float width = (this.toggleLeftBrush.transform as RectTransform).rect.width;
                    float height = (this.toggleLeftBrush.transform as RectTransform).rect.height;

                    // y is the negated distance from the screen top to the toggle's screen point,
                    // minus half its height. Example: Screen 1920x1080, a 64x64 toggle at screen y
                    // 700 gives y = -(1080 - 700 - 32) = -348, and x = 64.
                    v = new Vector2((int)width, -(int)(Screen.height - posW.y - height / 2));
                }
                else if (this.transLeftContainer.localPosition == this.vLeftContainerCollapsePos)
                {
                    Vector3 posW = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, this.toggleRightBrush.transform.position);
                    float width = (this.toggleRightBrush.transform as RectTransform).rect.width;
                    float height = (this.toggleRightBrush.transform as RectTransform).rect.height;
                    float d_width = (dlgBrushSetting.transform as RectTransform).rect.width;

                    // Example for the right side: Screen.width 1920, toggle width 64, dialog width
                    // 400 gives x = 1920 - 64 - 400 = 1456. Values are truncated to int before
                    // negation.
                    v = new Vector2((int)(Screen.width - width - d_width), -(int)(Screen.height - posW.y - height / 2));
                }
                dlgBrushSetting.SetPosition(v);
            }
        }

        /// <summary>
        /// Same placement rule as the brush dialog, measured against the laser toggles.
        /// </summary>
        private void AdaptLaserSettingPos(DlgLaserSetting dlgLaserSetting)
        {
            if (dlgLaserSetting != null)
            {
                Vector2 v = Vector2.zero;
                if (this.transLeftContainer.localPosition == this.vLeftContainerExpandPos)
                {
                    Vector3 posW = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, this.toggleLeftLaser.transform.position);
                    float width = (this.toggleLeftLaser.transform as RectTransform).rect.width;
                    float height = (this.toggleLeftLaser.transform as RectTransform).rect.height;

                    v = new Vector2((int)width, -(int)(Screen.height - posW.y - height / 2));
                }
                else if (this.transLeftContainer.localPosition == this.vLeftContainerCollapsePos)
                {
                    Vector3 posW = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, this.toggleRightLaser.transform.position);
                    float width = (this.toggleRightLaser.transform as RectTransform).rect.width;
                    float height = (this.toggleRightLaser.transform as RectTransform).rect.height;
                    float d_width = (dlgLaserSetting.transform as RectTransform).rect.width;

                    v = new Vector2((int)(Screen.width - width - d_width), -(int)(Screen.height - posW.y - height / 2));
                }
                dlgLaserSetting.SetPosition(v);
            }
        }

        /// <summary>
        /// Same placement rule as the brush dialog, measured against the eraser toggles.
        /// </summary>
        private void AdaptEraseSettingPos(DlgEraseSetting dlgEraseSetting)
        {
            if (dlgEraseSetting != null)
            {
                Vector2 v = Vector2.zero;
                if (this.transLeftContainer.localPosition == this.vLeftContainerExpandPos)
                {
                    Vector3 posW = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, this.toggleLeftEraser.transform.position);
                    float width = (this.toggleLeftEraser.transform as RectTransform).rect.width;
                    float height = (this.toggleLeftEraser.transform as RectTransform).rect.height;

                    v = new Vector2((int)width, -(int)(Screen.height - posW.y - height / 2));
                }
                else if (this.transLeftContainer.localPosition == this.vLeftContainerCollapsePos)
                {
                    Vector3 posW = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, this.toggleRightEraser.transform.position);
                    float width = (this.toggleRightEraser.transform as RectTransform).rect.width;
                    float height = (this.toggleRightEraser.transform as RectTransform).rect.height;
                    float d_width = (dlgEraseSetting.transform as RectTransform).rect.width;

                    v = new Vector2((int)(Screen.width - width - d_width), -(int)(Screen.height - posW.y - height / 2));
                }
                dlgEraseSetting.SetPosition(v);
            }
        }

        /// <summary>
        /// Pulls both brush toggles to the painter's state. Setting the left one fires
        /// OnLeftBrushChanged, which starts or stops painting and opens or closes the brush dialog,
        /// so painter-side changes also move the dialog. The right check is then usually already
        /// satisfied.
        /// </summary>
        private void Instance_OnBrushPaintChanged(object sender, BrushPaintChangedEventArgs e)
        {
            if (this.toggleLeftBrush.isOn != e.IsOn)
            {
                this.toggleLeftBrush.isOn = e.IsOn;
            }

            if (this.toggleRightBrush.isOn != e.IsOn)
            {
                this.toggleRightBrush.isOn = e.IsOn;
            }
        }

        /// <summary>
        /// Same sync for the eraser. Through OnLeftEraserChanged this also calls StartErase or
        /// StopErase and opens or closes the erase dialog.
        /// </summary>
        private void Instance_OnBrushEarseChanged(object sender, BrushEarseChangedEventArgs e)
        {
            if (this.toggleLeftEraser.isOn != e.IsOn)
            {
                this.toggleLeftEraser.isOn = e.IsOn;
            }

            if (this.toggleRightEraser.isOn != e.IsOn)
            {
                this.toggleRightEraser.isOn = e.IsOn;
            }
        }

        /// <summary>
        /// Only ever turns the arrow toggles on; nothing in this handler turns them off.
        /// </summary>
        private void Instance_OnSetMouseArrow(object sender, EventArgs e)
        {
            if (!this.toggleLeftArrow.isOn)
            {
                this.toggleLeftArrow.isOn = true;
            }

            if (!this.toggleRightArrow.isOn)
            {
                this.toggleRightArrow.isOn = true;
            }
        }

        /// <summary>
        /// Flips the touch-effect enable flag and closes the tools drawer by turning both tools
        /// toggles off. The label and selection changes follow from the touch-effect state-change
        /// event.
        /// </summary>
        private void OnToolFlowerClick()
        {
            bool enable = GestureFX.TouchEffectManager.Instance.GetEnable();

            GestureFX.TouchEffectManager.Instance.SetEnable(!enable);
            this.toggleRightTools.isOn = false;
            this.toggleLeftTools.isOn = false;
        }

        /// <summary>
        /// Switches selection box drawing, drag operations and editor object selection together.
        /// Touch effects run with these off, and teardown turns them back on.
        /// </summary>
        private void EnableGizmo(bool enable)
        {
            SelectionManager.Instance.ISDrawBoxLineEnabled = enable;
            OperationManager.Instance.DragEnabled = enable;
            EditorObjectSelection.Instance.SetEnabled(enable);
        }

        /// <summary>
        /// Keeps the flower label and the selection and drag switches consistent with whatever
        /// enabled state the touch-effect manager now reports.
        /// </summary>
        private void Instance_OnStateChanged(object sender, EventArgs e)
        {
            RefreshFlowerText();

            EnableGizmo(!GestureFX.TouchEffectManager.Instance.GetEnable());
        }

        /// <summary>
        /// The label names the opposite of the current state: it shows the Off string while effects
        /// are enabled and the On string while they are disabled.
        /// </summary>
        private void RefreshFlowerText()
        {
            if (GestureFX.TouchEffectManager.Instance.GetEnable())
            {
                this.textLeftFlower.text = MultiLanguageDef.DlgPlayMode_Tools_FlowerOff;
                this.textRightFlower.text = MultiLanguageDef.DlgPlayMode_Tools_FlowerOff;
            }
            else
            {
                this.textLeftFlower.text = MultiLanguageDef.DlgPlayMode_Tools_FlowerOn;
                this.textRightFlower.text = MultiLanguageDef.DlgPlayMode_Tools_FlowerOn;
            }
        }

        /// <summary>
        /// Closing either drawer only clears that side's tools toggle. OnToolsChanged then clears
        /// the other toggle and hides both lists.
        /// </summary>
        private void OnRightToolsListBtnCloseClick()
        {
            this.toggleRightTools.isOn = false;
        }

        private void OnLeftToolsListBtnCloseClick()
        {
            this.toggleLeftTools.isOn = false;
        }

        void Instance_SwitchLeaveTailPage(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reaching the tail page turns phone connection off. Through OnMobileConnectChanged this
        /// closes the QR code panel.
        /// </summary>
        private void OnSwitchTailPageEvent(object sender, EventArgs e)
        {
            this.toggleLeftMobileConnect.isOn = false;
            this.toggleRightMobileConnect.isOn = false;
        }

        /// <summary>
        /// External callers set phone connection through the toggles, so OnMobileConnectChanged
        /// still opens or closes the QR panel and logs the connect statistic on.
        /// </summary>
        public void SetMobileConnectIsOn(bool isOn)
        {
            this.toggleLeftMobileConnect.isOn = isOn;
            this.toggleRightMobileConnect.isOn = isOn;
        }

        private void OnToolDynamicBackgroundClick()
        {
        }

        private void OnToolPictureBackgroundClick()
        {
        }

        // 多语言更新时进行刷新
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            SetLanguage();
        }

        /// <summary>
        /// Runs once from Awake and again on every language change, re-adding hover tips for all
        /// eight tools on both sides. Some texts come from MultiLanguageDef and others are looked
        /// up by string ID.
        /// </summary>
        private void SetLanguage()
        {
            MouseHoverTip.AddMouseHoverTip(this.toggleLeftArrow.gameObject, MultiLanguageDef.Arrow);
            MouseHoverTip.AddMouseHoverTip(this.toggleLeftEraser.gameObject, MultiLanguageDef.Erase);
            MouseHoverTip.AddMouseHoverTip(this.toggleLeftLaser.gameObject, MultiLanguageDef.LaserPen);
            MouseHoverTip.AddMouseHoverTip(this.toggleLeftBrush.gameObject, MultiLanguageDef.Brush);
            MouseHoverTip.AddMouseHoverTip(this.toggleLeftMobileConnect.gameObject, MultiLanguageManager.Instance.GetStringByID("PlayModeTools_ConnectPhone"));
            MouseHoverTip.AddMouseHoverTip(this.toggleLeftPlayOver.gameObject, MultiLanguageManager.Instance.GetStringByID("PlayModeTools_EndShow"));
            MouseHoverTip.AddMouseHoverTip(this.toggleLeftTools.gameObject, MultiLanguageManager.Instance.GetStringByID("PlayModeTools_Tool"));
            MouseHoverTip.AddMouseHoverTip(this.toggleLeftAI.gameObject, MultiLanguageManager.Instance.GetStringByID("Dlgplaymode_SideBar_AIAssistant"));

            MouseHoverTip.AddMouseHoverTip(this.toggleRightArrow.gameObject, MultiLanguageDef.Arrow);
            MouseHoverTip.AddMouseHoverTip(this.toggleRightEraser.gameObject, MultiLanguageDef.Erase);
            MouseHoverTip.AddMouseHoverTip(this.toggleRightLaser.gameObject, MultiLanguageDef.LaserPen);
            MouseHoverTip.AddMouseHoverTip(this.toggleRightBrush.gameObject, MultiLanguageDef.Brush);
            MouseHoverTip.AddMouseHoverTip(this.toggleRightMobileConnect.gameObject, MultiLanguageManager.Instance.GetStringByID("PlayModeTools_ConnectPhone"));
            MouseHoverTip.AddMouseHoverTip(this.toggleRightPlayOver.gameObject, MultiLanguageManager.Instance.GetStringByID("PlayModeTools_EndShow"));
            MouseHoverTip.AddMouseHoverTip(this.toggleRightTools.gameObject, MultiLanguageManager.Instance.GetStringByID("PlayModeTools_Tool"));
            MouseHoverTip.AddMouseHoverTip(this.toggleRightAI.gameObject, MultiLanguageManager.Instance.GetStringByID("Dlgplaymode_SideBar_AIAssistant"));
        }

        //播放状态发生变化时触发
        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Any state change folds both sidebars back to collapsed, and the end-show toggle
            // appears only when the new state is Play.
            this.CollapseLeftContainer();
            this.CollapseRightContainer();
            ShowExitToggle(e.CurState == FSMStateEnum.Play);
        }

        /// <summary>
        /// The null-conditional lets this run during Awake, before anything else has touched the
        /// play-over toggles.
        /// </summary>
        private void ShowExitToggle(bool show)
        {
            this.toggleLeftPlayOver?.gameObject.SetActive(show);
            this.toggleRightPlayOver?.gameObject.SetActive(show);
        }
    }
}
