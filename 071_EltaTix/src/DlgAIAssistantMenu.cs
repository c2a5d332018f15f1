/*
 * Shows a popup that follows the on-screen AI assistant character. In play state it builds a
 * context menu with canned talk lines, optional action buttons, a speech-bubble switch and a quit
 * entry. In any other state it shows only an edit button. Every frame it repositions whichever
 * widget is active from the character's screen bounds: first to the right, then flipped to the
 * left if the test point leaves the viewport. Clicks arrive through MouseManager's global
 * left-click listener and are routed by checking which menu branch contains the clicked object.
 * The popup closes itself on file or page switches, state transitions, preview mode, editing, or
 * when the character is hidden.
 */
using System.Collections;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using MultiLanguage;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PriviZo.MediaComponent;
using Autofac;
using EMouseEvent = PriviZo.InputEvent.EMouseEvent;
using EMouseKey = PriviZo.InputEvent.EMouseKey;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgaiassistantmenu.ab")]
    public class DlgAIAssistantMenu : DlgBase
    {
        private Button _closeBtn;
        private Button _aiEditBtn;

        private Transform _contextMenu;
        private Transform _content;
        private Transform _aiTalkMenu;
        private Transform _actionMenu;
        private Transform _aiQuitMenu;
        private Transform _aiBubbleSwitchMenu;

        private GameObject _itemPrefab = null;
        private Image _bubbleSwitch;
        /// <summary>
        /// Local copy of AIManager.IsBubbleEnable; it is written back to AIManager whenever the
        /// switch is toggled.
        /// </summary>
        private bool _isEnabled;
        /// <summary>
        /// False while a transition effect plays, which stops Update from showing the edit button
        /// again.
        /// </summary>
        private bool _isActive;

        RectTransform _mainCanvasRect;

        private Text _title;
        private Text _btnSizeChange;
        private Text _btnSayHelloText;
        private Text _btnIdleActionText;
        private Text _btnRotate360Text;
        private Text _btnBubbleSwitchText;
        private Text _btnExitAIText;

        /// <summary>
        /// Coroutine task that shows the edit button one frame after Start; OnDisable stops it.
        /// </summary>
        private Task task = null;

        
        /// <summary>
        /// Widgets used only by the context menu are looked up only in play state, so outside play
        /// state those fields stay null. The methods that use them are reached only from play-state
        /// paths, or they check for null first.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            _contextMenu = transform.Find("ContextMenu");
            _aiEditBtn = TransformHelper.FindComponent<Button>(transform, "AIAssistantFollow", OnEditButtonClick);
            _mainCanvasRect = GameObject.Find("Canvas").transform as RectTransform;
            _isActive = true;
            _aiEditBtn.gameObject.SetActive(false);
            _contextMenu.gameObject.SetActive(false);

            // 只对放映状态才生效
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                _aiTalkMenu = _contextMenu.Find("AITalkDataMenu");
                _aiQuitMenu = _contextMenu.Find("Bottom/AIQuitMenu");
                _aiBubbleSwitchMenu = _contextMenu.Find("Bottom/AIBubbleSwitchMenu");
                _actionMenu = _contextMenu.Find("AIActionMenu ");
                // The action menu stays visible only when the current character's Url equals one
                // fixed identifier. The transform is still kept, so SetLanguage and the click
                // handler continue to use its texts.
                if (!AIManager.Instance.CurrentAI.character.Data.Url.Equals("60b10226-6ad4-4c42-87fd-0476426782b8"))
                {
                    _actionMenu?.gameObject?.SetActive(false);
                }
                _content = _aiTalkMenu.Find("Scroll View/Viewport/Content");
                // The template is hidden, so only the clones made in SetAITalkData appear under
                // the content.
                _itemPrefab = _content.Find("ItemPrefab").gameObject;
                _itemPrefab.SetActive(false);
                _closeBtn = TransformHelper.FindComponent<Button>(_contextMenu, "Top/CloseBtn", CloseSelf);
                _enableSprite = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, "switch-on" + ScreenResolutionHelper.AddDirExtension);
                _disableSprite = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, "switch-off" + ScreenResolutionHelper.AddDirExtension);

                _bubbleSwitch = TransformHelper.FindComponent<Image>(_aiBubbleSwitchMenu, "Switch");
                // The switch starts from AIManager's current bubble setting; UpdateSprite applies
                // it in Start.
                _isEnabled = AIManager.Instance.IsBubbleEnable;
                //控件处理
                SetAITalkData();

                _title = _contextMenu.Find("Top/Text").GetComponent<Text>();
                if (_actionMenu != null)
                {
                    _btnSizeChange = _actionMenu.Find("Action1/Text").GetComponent<Text>();
                    _btnSayHelloText = _actionMenu.Find("Action2/Text").GetComponent<Text>();
                    _btnIdleActionText = _actionMenu.Find("Action3/Text").GetComponent<Text>();
                    _btnRotate360Text = _actionMenu.Find("Action4/Text").GetComponent<Text>();
                }
                _btnBubbleSwitchText = _aiBubbleSwitchMenu.Find("Text").GetComponent<Text>();
                _btnExitAIText = _aiQuitMenu.Find("Text").GetComponent<Text>();

                SetLanguage();
            }
            
            // Reparents the dialog under the UI follow layer without keeping its world position.
            // SetPositoin converts screen points into the local space of that layer's rect.
            transform.SetParent(MediaResources.UIFollow.transform, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The dialog closes right away while foreground preview is active or the assistant is
            // being edited. It still subscribes below, and OnDisable unsubscribes.
            ForegroundPreviewManager manager = Autofac.DependencyInjection.Container.Resolve<ForegroundPreviewManager>();
            if (manager != null && manager.PreviewState)
            {
                CloseSelf();
            }
            if (AIManager.Instance.IsEditing())
            {
                CloseSelf();
            }
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                // The mouse and scale listeners are added only in play state, which is the only
                // state where the context menu's widgets exist.
                MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseLeftClickUp);
                AIManager.Instance.OnAIScaleChanged += OnAIScaleChanged;
            }
            FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;

            FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
            TransitionPlayControl.Instance.OnTransitEffectStart += OnTransEffectPathStart;
            TransitionPlayControl.Instance.OnTransitEffectCompleted += OnTransitionEffectCompleted;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Stops the pending edit-button coroutine so it cannot run after the dialog is
            // disabled.
            if(task != null)
            {
                task.Stop();
                task = null;
            }
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseLeftClickUp);
                AIManager.Instance.OnAIScaleChanged -= OnAIScaleChanged;
            }
            FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;

            FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            TransitionPlayControl.Instance.OnTransitEffectStart -= OnTransEffectPathStart;
            TransitionPlayControl.Instance.OnTransitEffectCompleted -= OnTransitionEffectCompleted;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
        }

        private Sprite _enableSprite = null;

        private Sprite _disableSprite = null;

        protected override void Start()
        {
            base.Start();
            // The position is computed before the context menu or the edit button is made visible.
            UpdatePosition();
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                UpdateSprite();
                _contextMenu.gameObject.SetActive(true);
            }
            else
            {
                if (_aiEditBtn != null)
                {
                    // Outside play state the edit button appears one frame later, through
                    // SetEditBtnVisiable.
                    task = Task.CreateTask(SetEditBtnVisiable(_aiEditBtn),true);
                }
            }
        }

        private IEnumerator SetEditBtnVisiable(Button aiEditBtn)
        {
            yield return null;
            // 缩放时,会先把缩放的对象设置为false,等缩放完毕后会再次设置为true
            if (aiEditBtn != null)
            {
                aiEditBtn.gameObject.SetActive(true);
            }
        }

        private void Update()
        {
            // When there is no current AI or its root is inactive, the dialog closes instead of
            // repositioning.
            if (AIManager.Instance.CurrentAI?.Root==null || !AIManager.Instance.CurrentAI.Root.activeSelf)
            {
                // ai处于未显示状态
                CloseSelf();
            }
            else
            {
                // 在位置移动过程中可能会导致在屏幕外,所以update进行判断
                UpdatePosition();
                // In edit state, and when no transition effect is playing, the edit button is
                // hidden whenever GetCurrentCharacter(false) returns null and shown otherwise.
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit && _isActive)
                {
                    if (AIManager.Instance.CurrentAI.Root.activeSelf && AIManager.Instance.GetCurrentCharacter(false) == null)
                    {
                        _aiEditBtn.gameObject.SetActive(false);
                    }
                    else
                    {
                        _aiEditBtn.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Makes one clone for each talk entry with non-empty content. Each clone is named with
        /// that entry's index in TalkList, not its position among the clones, so the click handler
        /// can parse the index back. If entries 0 and 2 are non-empty, the clones are named "0" and
        /// "2". Text longer than 10 characters is cut to its first 10 characters followed by "……".
        /// </summary>
        private void SetAITalkData()
        {
            string talk = null;
            int count = 0;
            for (int i = 0; i < AITalkingDataManager.Instance.TalkList.Count; i++)
            {
                if (!string.IsNullOrEmpty(AITalkingDataManager.Instance.TalkList[i].Content))
                {
                    // 克隆
                    GameObject goItem = Object.Instantiate(_itemPrefab, _content, false);
                    goItem.name = i.ToString();
                    talk = AITalkingDataManager.Instance.TalkList[i].Content;

                    if (talk.Length > 10)
                    {
                        talk = talk.Substring(0, 10);
                        talk += "……";
                    }
                    TransformHelper.FindComponent<Text>(goItem.transform, "Text").text = talk.ToString();
                    goItem.SetActive(true);
                    count++;
                }
            }

            // With no usable talks the whole talk menu is hidden. With fewer than 6 talks, blank
            // clones named by the running count fill the list up to 6; for example, 2 talks add
            // blanks named "2" to "5". The MultiSelectBehaviour is removed from each blank.
            if (count == 0)
            {
                _aiTalkMenu.gameObject.SetActive(false);
            }
            else if (count < 6)
            {
                // 克隆一个空的按钮，解决鼠标滑动事件，按钮不置灰问题
                while (count < 6)
                {
                    // 克隆
                    GameObject goItem = Object.Instantiate(_itemPrefab, _content, false);
                    goItem.name = count.ToString();
                    TransformHelper.FindComponent<Text>(goItem.transform, "Text").text = "";
                    goItem.SetActive(true);
                    MultiSelectBehaviour multiSelectBehaviour= goItem.GetComponent<MultiSelectBehaviour>();
                    if (multiSelectBehaviour != null)
                    {
                        Object.DestroyImmediate(multiSelectBehaviour);
                    }
                    count++;
                }
            }
        }

        /// <summary>
        /// 切换图片状态
        /// </summary>
        private void UpdateSprite()
        {
            // Shows the on or off switch sprite according to _isEnabled.
            if (_isEnabled)
            {
                _bubbleSwitch.sprite = _enableSprite;
            }
            else
            {
                _bubbleSwitch.sprite = _disableSprite;
            }
        }

        private void SetLanguage()
        {
            _title.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_Title");

            if (_actionMenu != null)
            {
                // The size button label follows IsMin: "Recover" while minimized, "Minimize"
                // otherwise. The click handler and OnAIScaleChanged use the same mapping.
                if (AIManager.Instance.IsMin)
                {
                    _btnSizeChange.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_Recover");
                }
                else
                {
                    _btnSizeChange.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_Minimize");
                }
                _btnSayHelloText.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_AIHello");
                _btnIdleActionText.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_AIIdleAction");
                _btnRotate360Text.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_Rotate360");
            }

            _btnBubbleSwitchText.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_bubbleSwitch");
            _btnExitAIText.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_ExitAI");
        }

        public void UpdatePosition()
        {
            // With no current AI the argument is null and SetPositoin returns at once.
            SetPositoin(AIManager.Instance.CurrentAI?.Root);
        }

        /// <summary>
        /// 设置菜单位置
        /// </summary>
        /// <param name="followGo"></param>
        private void SetPositoin(GameObject followGo)
        {
            // Gets the top-left and top-right corners of the character's 2D bounds in the follow
            // layer's local coordinates.
            if (followGo == null) return;

            Vector2 leftUpPoint;
            Vector2 rightUpPoint;
            GetObjRightUpPoint(followGo, out leftUpPoint, out rightUpPoint);

            RectTransform selfRectTransform;
            Vector3 vector3Param;
            float leftUpmaxScale;
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                selfRectTransform = _contextMenu as RectTransform;
                // Play state moves the context menu; the offset shifts the on-screen test point,
                // and 0.5 is the width factor for the left-side fallback.
                vector3Param = new Vector3(8, 0, 0);
                leftUpmaxScale = 0.5f;
            }
            else
            {
                selfRectTransform = _aiEditBtn.transform as RectTransform;
                vector3Param = new Vector3(3, 0, 0);
                leftUpmaxScale = 1;
            }
            // Only the context menu or the edit button has been chosen as the widget to move.
            if (selfRectTransform == null) return;

            // The default spot puts the widget's centre half its width plus 5 to the right of the
            // top-right corner, with its top level with that corner. For example, a corner at
            // (100,200) and a size of 300x400 gives (255,0). If the offset test point then leaves
            // the viewport, x becomes leftUp.x - 5 - width*leftUpmaxScale. With leftUp.x at -100,
            // play state gives -255 and the edit button gives -405. No further check follows the
            // flip.
            float selfRectWidth = selfRectTransform.sizeDelta.x;//自身宽度
            float selfRectHeight = selfRectTransform.sizeDelta.y;//自身高度
            Vector2 pivot = selfRectTransform.pivot;//轴心点(0.5,0.5)
            //默认显示在右侧上方
            selfRectTransform.localPosition = new Vector2(Mathf.RoundToInt(rightUpPoint.x + 5 + (selfRectWidth * 0.5f)),
                 Mathf.RoundToInt(rightUpPoint.y - selfRectHeight * 0.5f));
            //判断是否显示在屏幕外
            if (!IsInScreen(selfRectTransform.position, vector3Param))
            {
                //显示到左侧上方
                selfRectTransform.localPosition = new Vector2(Mathf.RoundToInt(leftUpPoint.x - 5 - (selfRectWidth * leftUpmaxScale)),
                    Mathf.RoundToInt(leftUpPoint.y - selfRectHeight * 0.5f));
            }

        }

        //位置是否显示在屏幕外
        private bool IsInScreen(Vector3 position, Vector3 offSet)
        {
            // Without a UI camera the point counts as on screen, so the right-side placement is
            // kept. Only the single offset point is tested, against viewport bounds of 0 to 1
            // inclusive.
            if (UIFollow.Instance.uiCamera == null)
            {
                return true;
            }
            Vector3 viewportPoint = UIFollow.Instance.uiCamera.WorldToViewportPoint(position + offSet);
            if (viewportPoint.x < 0 || viewportPoint.x > 1 || viewportPoint.y < 0 || viewportPoint.y > 1)
            {
                return false;
            }
            return true;
        }

        //获取物体右上角点
        private void GetObjRightUpPoint(GameObject go, out Vector2 leftUpPoint, out Vector2 rightUpPoint)
        {
            // Wraps the single object in a list for GetGizmo2DBounds. The two top corners of the
            // returned bounds are treated as screen points and converted into local points of
            // UIFollow.rect through the UI camera.
            var goList = new System.Collections.Generic.List<GameObject>();
            goList.Add(go);
            var transform = BasicOperation.GizmoGeneral.GetGizmo2DBounds(goList, false);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, transform.upperLeft, UIFollow.Instance.uiCamera, out leftUpPoint);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, transform.upperRight, UIFollow.Instance.uiCamera, out rightUpPoint);
        }

        private void Instance_OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {
            CloseSelf();
        }
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            // Closes only when the event concerns the current file and its current page matches
            // the current file's current page.
            if (e.File == FileManager.Instance.CurrentFile && e.File?.CurrentPage == FileManager.Instance.CurrentFile?.CurrentPage)
            {
                CloseSelf();
            }
        }

        private void OnEditButtonClick()
        {
            // Enters edit mode and then closes; OnEnable also closes the dialog while editing is
            // active.
            AIManager.Instance.EnterEdit();
            CloseSelf();
        }

        private void OnMouseLeftClickUp(MouseManager.ResonseInfo eventinfo)
        {
            // The branches are tested in order and the first whose menu contains the clicked
            // object wins; IsChildOf is also true for the menu transform itself. The name that is
            // parsed belongs to the clicked object's parent, so only clicks on a child of a cloned
            // talk item yield an index.
            if (eventinfo.objTarget.transform.IsChildOf(_aiTalkMenu))
            {
                int index = -1;
                if (int.TryParse(eventinfo.objTarget.transform.parent.name, out index))
                {
                    // Clone names come from non-negative indices, so only the upper bound against
                    // TalkList is checked.
                    if (index < AITalkingDataManager.Instance.TalkList.Count)
                    {
                        AIManager.Instance.AISpeak(AITalkingDataManager.Instance.TalkList[index]);
                    }
                }
            }
            else if (eventinfo.objTarget.transform.IsChildOf(_aiQuitMenu))
            {
                //退出AI
                AIManager.Instance.SetShow(false);
            }
            else if (eventinfo.objTarget.transform.IsChildOf(_aiBubbleSwitchMenu))
            {
                //气泡
                if (eventinfo.objTarget.name.Equals("Switch"))
                {
                    // The bubble setting toggles only when the clicked object is the one named
                    // "Switch"; clicks on the label change nothing. The local flag and the sprite
                    // update first, then AIManager receives the new value.
                    _isEnabled = !_isEnabled;
                    UpdateSprite();
                    AIManager.Instance.IsBubbleEnable = _isEnabled;
                }
            }
            else if (_actionMenu != null && eventinfo.objTarget.transform.IsChildOf(_btnSizeChange.transform.parent))
            {
                //缩小/恢复
                AIManager.Instance.IsMin = !AIManager.Instance.IsMin;
                // IsMin has just been flipped, so the label now offers the opposite action.
                if (AIManager.Instance.IsMin)
                {
                    _btnSizeChange.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_Recover");
                }
                else
                {
                    _btnSizeChange.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_Minimize");
                }
            }
            else if (_actionMenu != null && eventinfo.objTarget.transform.IsChildOf(_btnSayHelloText.transform.parent))
            {
                // 问候动作
                AIManager.Instance.TeslaGreet();
            }
            else if (_actionMenu != null && eventinfo.objTarget.transform.IsChildOf(_btnIdleActionText.transform.parent))
            {
                // 空闲播放
                AIManager.Instance.PlayAnimation("Other");
            }
            else if (_actionMenu != null && eventinfo.objTarget.transform.IsChildOf(_btnRotate360Text.transform.parent))
            {
                // 小动作
                AIManager.Instance.PlayAnimation("SmallAction");
            }
        }

        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Any state transition closes the dialog.
            CloseSelf();
        }

        private void OnAIScaleChanged(bool isMin)
        {
            // The label exists only in play state, hence the null check before syncing it with
            // scale changes made elsewhere.
            if (_btnSizeChange != null)
            {
                if (isMin)
                {
                    _btnSizeChange.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_Recover");
                }
                else
                {
                    _btnSizeChange.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantContextMenu_Minimize");
                }
            }
        }

        private void OnTransEffectPathStart(object sender, System.EventArgs e)
        {
            // During a transition effect the edit button is hidden, and Update is blocked from
            // showing it again.
            _isActive = false;
            _aiEditBtn?.gameObject?.SetActive(false);
        }

        private void OnTransitionEffectCompleted(object sender, System.EventArgs e)
        {
            // Update can show the edit button again from the next frame.
            _isActive = true;
        }
    }
}
