/*
 * Shows a modal picker of animation actions for the selected slide items and turns one click into
 * stored actions. OnEnter finds every action button under the scroll content sections by fixed
 * child paths and wires each to a handler. It then adds hover tips and ellipsis text, and shows or
 * hides buttons according to ActionHelper.GetSelectedActionStatus. Each working handler passes one
 * ActionTypeID to AddActionIn, which asks FileManager to create the actions on the current page,
 * records them as one undo step, previews them, logs a statistic and closes the dialog. CopyButton
 * lets the caller lay a clone of its trigger button into the dialog, and OnExit shows the original
 * again, unhooks the state listener and unregisters the modal.
 */
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using PriviZo.ActionComponent;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using EltaTix;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UndoRedoOperations = EltaTix.UndoRedoOperations;
using ActionHelper = SylaTec.ActionHelper;

namespace EltaTix
{
    /// <summary>
    /// Dialog whose layout is loaded from the given asset bundle path; it implements IModal through
    /// RegisterModal and UnregisterModal, which OnEnter and OnExit call as a pair.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgaddaction.ab")]
    class DlgAddAction : DlgModelBase, IModal
    {
        /// <summary>
        /// Container rect, found near the end of OnEnter; CopyButton passes it to
        /// AutoFollowingTarget.SetAnchorPosition, so CopyButton is meant to run after OnEnter has
        /// assigned it.
        /// </summary>
        private RectTransform _containerRT = null;
        /// <summary>
        /// Parent of the 3D-only buttons; SetMulti3DActionInteractable hides this whole group when
        /// the selection contains any 2D item, and reorders its children otherwise.
        /// </summary>
        private Transform _3DActionGroup = null;

        /// <summary>
        /// The 3D buttons are kept as fields because SetMulti3DActionInteractable toggles, re-icons
        /// and reorders them after OnEnter has found them.
        /// </summary>
        private Button _btnActionEnterFade;
        private Button _btnActionOpenText;
        private Button _btnActionFlip;
        private Button _btnActionTurntable;
        private Button _btnActionVariableTurntable;
        private Button _btnActionSwing;
        private Button _btnActionTextFlowLight;
        private Button _btnActionOutFade;

        /// <summary>
        /// Only the 2D buttons that SettMulti2DActionInteractable shows or hides are kept as
        /// fields; 2D buttons it never toggles stay as locals in OnEnter.
        /// </summary>
        private Button _btnActionBoldShow;
        private Button _btnActionWheelIn;
        private Button _btnActionBlindIn;
        private Button _btnActionRhombusIn;
        private Button _btnActionCircleIn;
        private Button _btnActionBoxIn;
        private Button _btnActionFadeIn;
        private Button _btnActionWheelOut;
        private Button _btnActionBlindsOut;
        private Button _btnActionRhombusOut;
        private Button _btnActionCircleOut;
        private Button _btnActionBoxOut;
        private Button _btnActionFadeOut;

        /// <summary>
        /// Trigger button passed to CopyButton; it stays hidden while the dialog is open and OnExit
        /// makes it visible again.
        /// </summary>
        private Button _originButton = null;

        protected override void OnEnter()
        {
            base.OnEnter();

            IsAutoClose = true;
            //3D动作
            _3DActionGroup = transform.Find("Container/Scroll View/Viewport/Content/3D");
            //淡入
            _btnActionEnterFade = _3DActionGroup.Find("ActionItemEnterFade").GetComponent<Button>();
            _btnActionEnterFade.onClick.AddListener(OnBtnActoinEnterFadeClick);
            //点击展开文字
            _btnActionOpenText = _3DActionGroup.Find("ActionItemOpenText").GetComponent<Button>();
            _btnActionOpenText.onClick.AddListener(OnBtnActionOpenTextClick);
            //翻页
            _btnActionFlip = _3DActionGroup.Find("ActionItemFlip").GetComponent<Button>();
            _btnActionFlip.onClick.AddListener(OnBtActionFlipClick);
            //转盘
            _btnActionTurntable = _3DActionGroup.Find("ActionItemTurntable").GetComponent<Button>();
            _btnActionTurntable.onClick.AddListener(OnBtnActionTurntableClick);
            //变速转盘
            _btnActionVariableTurntable = _3DActionGroup.Find("ActionItemVariableTurntable").GetComponent<Button>();
            _btnActionVariableTurntable.onClick.AddListener(OnBtnActionVariableTurntableClick);
            //摇摆
            _btnActionSwing = _3DActionGroup.Find("ActionItemSwing").GetComponent<Button>();
            _btnActionSwing.onClick.AddListener(OnBtnActionSwingClick);
            //文字流光
            _btnActionTextFlowLight = _3DActionGroup.Find("ActionItemTextFlowLight").GetComponent<Button>();
            _btnActionTextFlowLight.onClick.AddListener(OnBtnActionTextFlowLightClick);
            //淡出
            _btnActionOutFade = _3DActionGroup.Find("ActionItemOutFade").GetComponent<Button>();
            _btnActionOutFade.onClick.AddListener(OnBtnActionOutFadeClick);
            //讲解动画
            var topActionsTs = transform.Find("Container/Scroll View/Viewport/Content/Top");
            var btn1 = topActionsTs.Find("Action_Item_Appear").GetComponent<Button>();
            btn1.onClick.AddListener(OnBtnAppearClick);
            _btnActionFadeIn = topActionsTs.Find("Action_Item_FadeIn").GetComponent<Button>();
            _btnActionFadeIn.onClick.AddListener(OnBtnFadeInClick);
            var btn2 = topActionsTs.Find("Action_Item_FlyIn").GetComponent<Button>();
            btn2.onClick.AddListener(OnBtnFlyInClick);
            _btnActionWheelIn = topActionsTs.Find("Action_Item_WheelIn").GetComponent<Button>();
            _btnActionWheelIn.onClick.AddListener(OnBtnWheelInClick);
            var btn4 = topActionsTs.Find("Action_Item_RotateIn").GetComponent<Button>();
            btn4.onClick.AddListener(OnBtnRotateInClick);
            var btn5 = topActionsTs.Find("Action_Item_JumpIn").GetComponent<Button>();
            btn5.onClick.AddListener(OnBtnJumpInClick);
            _btnActionBlindIn = topActionsTs.Find("Action_Item_BlindIn").GetComponent<Button>();
            _btnActionBlindIn.onClick.AddListener(OnBtnBlindInClick);
            _btnActionRhombusIn = topActionsTs.Find("Action_Item_RhombusIn").GetComponent<Button>();
            _btnActionRhombusIn.onClick.AddListener(OnBtnRhombusInClick);
            _btnActionCircleIn = topActionsTs.Find("Action_Item_CircleIn").GetComponent<Button>();
            _btnActionCircleIn.onClick.AddListener(OnBtnCircleInClick);
            _btnActionBoxIn = topActionsTs.Find("Action_Item_BoxIn").GetComponent<Button>();
            _btnActionBoxIn.onClick.AddListener(OnBtnBoxInClick);
            var btn91 = topActionsTs.Find("Action_Item_RotateMoveIn").GetComponent<Button>();
            btn91.onClick.AddListener(OnBtnRotateMoveInClick);
            var btn10 = topActionsTs.Find("Action_Item_ToyCar").GetComponent<Button>();
            btn10.onClick.AddListener(OnBtnToyCarClick);
            //强调动画
            var topActions2ts = transform.Find("Container/Scroll View/Viewport/Content/Second");
            var btn1_1 = topActions2ts.Find("Action_Item_Gyroscope").GetComponent<Button>();
            btn1_1.onClick.AddListener(OnBtnGyroscopeClick);
            var btn6 = topActions2ts.Find("Action_Item_EnlargeShrink").GetComponent<Button>();
            btn6.onClick.AddListener(OnBtnEnlargeShrinkClick);
            _btnActionBoldShow = topActions2ts.Find("Action_Item_BoldShow").GetComponent<Button>();
            _btnActionBoldShow.onClick.AddListener(OnBtnBoldShowClick);
            //结束动画
            var btm = transform.Find("Container/Scroll View/Viewport/Content/Third");
            var bottom1 = btm.Find("Action_Item_Disappear").GetComponent<Button>();
            bottom1.onClick.AddListener(OnBtnDisappearClick);
            _btnActionFadeOut = btm.Find("Action_Item_FadeOut").GetComponent<Button>();
            _btnActionFadeOut.onClick.AddListener(OnBtnFadeOutClick);
            var bottom2 = btm.Find("Action_Item_FlyOut").GetComponent<Button>();
            bottom2.onClick.AddListener(OnBtnFlyOutClick);
            _btnActionWheelOut = btm.Find("Action_Item_WheelOut").GetComponent<Button>();
            _btnActionWheelOut.onClick.AddListener(OnBtnWheelOutClick);
            var bottom6 = btm.Find("Action_Item_RotateOut").GetComponent<Button>();
            bottom6.onClick.AddListener(OnBtnRotateOutClick);
            var bottom7 = btm.Find("Action_Item_JumpOut").GetComponent<Button>();
            bottom7.onClick.AddListener(OnBtnJumpOutClick);
            var bottom81 = btm.Find("Action_Item_RotateMoveOut").GetComponent<Button>();
            bottom81.onClick.AddListener(OnBtnRotateMoveOutClick);
            _btnActionBoxOut = btm.Find("Action_Item_BoxOut").GetComponent<Button>();
            _btnActionBoxOut.onClick.AddListener(OnBtnBoxOutClick);
            _btnActionBlindsOut = btm.Find("Action_Item_BlindsOut").GetComponent<Button>();
            _btnActionBlindsOut.onClick.AddListener(OnBtnBlindsOutClick);
            _btnActionRhombusOut = btm.Find("Action_Item_RhombusOut").GetComponent<Button>();
            _btnActionRhombusOut.onClick.AddListener(OnBtnRhombusOutClick);
            _btnActionCircleOut = btm.Find("Action_Item_CircleOut").GetComponent<Button>();
            _btnActionCircleOut.onClick.AddListener(OnBtnCircleOutClick);
            //移动路线
            var bottom = transform.Find("Container/Scroll View/Viewport/Content/Bottom");
            var bottom91 = bottom.Find("Action_Item_MoveUp").GetComponent<Button>();
            bottom91.onClick.AddListener(OnBtnMoveUpClick);
            var bottom92 = bottom.Find("Action_Item_MoveDown").GetComponent<Button>();
            bottom92.onClick.AddListener(OnBtnMoveDownClick);
            var bottom93 = bottom.Find("Action_Item_MoveLeft").GetComponent<Button>();
            bottom93.onClick.AddListener(OnBtnMoveLeftClick);
            var bottom94 = bottom.Find("Action_Item_MoveRight").GetComponent<Button>();
            bottom94.onClick.AddListener(OnBtnMoveRightClick);
            var bottom95 = bottom.Find("Action_Item_MoveRightUp").GetComponent<Button>();
            bottom95.onClick.AddListener(OnBtnMoveRightUpClick);
            var bottom96 = bottom.Find("Action_Item_MoveRightDown").GetComponent<Button>();
            bottom96.onClick.AddListener(OnBtnMoveRightDownClick);

            // Collects the buttons of all five sections. GetComponentsInChildren without an
            // argument skips inactive objects, so only buttons active in the layout at this moment
            // get the label tip and the ellipsis; the later visibility pass does not remove them.
            List<Button> buttonList = new List<Button>();
            buttonList.AddRange(_3DActionGroup.GetComponentsInChildren<Button>());
            buttonList.AddRange(topActionsTs.GetComponentsInChildren<Button>());
            buttonList.AddRange(topActions2ts.GetComponentsInChildren<Button>());
            buttonList.AddRange(btm.GetComponentsInChildren<Button>());
            buttonList.AddRange(bottom.GetComponentsInChildren<Button>());

            foreach (var item in buttonList)
            {
                // The hover tip repeats the button's first active Text label, and AddEllipsis then
                // attaches its component to that same label.
                MouseHoverTip.AddMouseHoverTip(item.gameObject, item.GetComponentInChildren<Text>().text, TextAnchor.MiddleLeft, true);
                AddEllipsis(item);
            }
            SelectedActionStatus status = ActionHelper.GetSelectedActionStatus();

            if (status != null)
            {
                // The 3D buttons get a second tip call with localized text chosen by selection
                // kind: Turntable tips only for model-only selections, Flip, OpenText and
                // TextFlowLight tips only otherwise, following which buttons
                // SetMulti3DActionInteractable can show for that kind. A null status leaves only
                // the label tips.
                if (status.OnlyModel)
                {
                    MouseHoverTip.AddMouseHoverTip(_btnActionEnterFade.gameObject, MultiLanguageDef.TIP_ActionItemEnterFade_Model, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionTurntable.gameObject, MultiLanguageDef.TIP_ActionItemTurntable, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionVariableTurntable.gameObject, MultiLanguageDef.TIP_ActionItemVariableTurntable, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionSwing.gameObject, MultiLanguageDef.TIP_ActionItemSwing_Model, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionOutFade.gameObject, MultiLanguageDef.TIP_ActionItemOutFade_Model, TextAnchor.MiddleLeft, true);
                }
                else
                {
                    MouseHoverTip.AddMouseHoverTip(_btnActionEnterFade.gameObject, MultiLanguageDef.TIP_ActionItemEnterFade_Text, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionFlip.gameObject, MultiLanguageDef.TIP_ActionItemFlip, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionSwing.gameObject, MultiLanguageDef.TIP_ActionItemSwing_Text, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionOpenText.gameObject, MultiLanguageDef.TIP_ActionItemOpenText, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionTextFlowLight.gameObject, MultiLanguageDef.TIP_ActionItemTextFlowLight, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(_btnActionOutFade.gameObject, MultiLanguageDef.TIP_ActionItemOutFade_Text, TextAnchor.MiddleLeft, true);
                }
            }
            List<Button> allButton = new List<Button>();

            allButton.ForEach((Button button) =>
            {
                if (button == null) return;

                button.interactable = false;

                MultiSelectBehaviour[] mulsbs = button.GetComponents<MultiSelectBehaviour>();

                if (mulsbs == null || mulsbs.Length == 0) return;

                foreach (var bh in mulsbs)
                {
                    if (bh.GetTransition() == MultiSelectBehaviour.Transition.ColorTint) bh.RefreshSelectionState();
                }
            });
            // Subscribed here and removed in OnExit; entering Play mode closes the dialog through
            // OnStateTransition.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            _containerRT = transform.Find("Container") as RectTransform;

            // Visibility runs last, after every button field above is assigned, because both
            // methods dereference those fields; each reads the selection status again.
            SetMulti3DActionInteractable();
            SettMulti2DActionInteractable();
            // Paired with UnregisterModal in OnExit.
            RegisterModal();
        }

        protected override void OnExit()
        {
            // Reverses OnEnter and CopyButton: the state handler is removed so Play transitions no
            // longer reach this instance, the hidden trigger button is shown again and the modal
            // is unregistered.
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            _originButton?.gameObject?.SetActive(true);
            UnregisterModal();
        }

        /// <summary>
        /// Puts a clone of the caller's button into the dialog at the same world position and hides
        /// the original, and clicking the clone closes the dialog. A null origin does nothing. Call
        /// after OnEnter, since the anchor step uses _containerRT.
        /// </summary>
        public void CopyButton(Button origin)
        {
            if (origin == null) return;

            _originButton = origin;
            AutoFollowingTarget.SetAnchorPosition(origin.transform as RectTransform, _containerRT);
            Button copy = Instantiate(origin);
            origin.gameObject.SetActive(false);
            // Parenting with worldPositionStays false keeps the clone's local values, so the world
            // position is copied explicitly afterwards to line the clone up with the hidden
            // origin.
            copy.transform.SetParent(transform, false);
            // Runtime listeners are cleared on the clone before its own close handler is added.
            copy.onClick.RemoveAllListeners();
            copy.transform.position = origin.transform.position;
            copy.onClick.AddListener(() => { UIManager.Instance.Close(this); });
            MouseHoverTip.AddMouseHoverTip(copy.gameObject, MultiLanguageDef.TIP_BtnAddAction, TextAnchor.MiddleLeft, true);
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Closes the dialog when the editor switches to Play; None, Edit and any other state
            // leave it open.
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Edit:
                    break;
                default:
                    break;
            }
        }

        #region Precondition

        /// <summary>
        /// Shows the 3D group only when the selection holds no 2D item, then shows each 3D button
        /// for the selection kinds it supports. Example: a model-only 3D selection shows EnterFade,
        /// OutFade, Swing, Turntable and VariableTurntable, hides Flip, OpenText and TextFlowLight,
        /// and orders the visible five at indices 0 to 4. A null status changes nothing.
        /// </summary>
        private void SetMulti3DActionInteractable()
        {
            SelectedActionStatus status = ActionHelper.GetSelectedActionStatus();
            if (status == null) return;

            //状态初始化
            if (status.Has2D)
            {
                _3DActionGroup.gameObject.SetActive(false);
            }
            else
            {
                _3DActionGroup.gameObject.SetActive(true);
                _btnActionEnterFade.gameObject.SetActive(status.Only3D);
                _btnActionOutFade.gameObject.SetActive(status.Only3D);
                // Swing serves both text and model selections; OnBtnActionSwingClick picks the 2D
                // or 3D action from the same flags.
                _btnActionSwing.gameObject.SetActive(status.OnlyText || status.OnlyModel);
                _btnActionOpenText.gameObject.SetActive(status.OnlyText);
                _btnActionTextFlowLight.gameObject.SetActive(status.OnlyText);
                _btnActionFlip.gameObject.SetActive(status.OnlyText);
                _btnActionTurntable.gameObject.SetActive(status.OnlyModel);
                _btnActionVariableTurntable.gameObject.SetActive(status.OnlyModel);

                List<Button> list = new List<Button>() { _btnActionEnterFade, _btnActionOutFade, _btnActionSwing,
                    _btnActionOpenText, _btnActionTextFlowLight, _btnActionFlip, _btnActionTurntable, _btnActionVariableTurntable };

                // After the visibility changes, each ColorTint behaviour on the 3D buttons
                // refreshes its selection state so its tint is recomputed.
                list.ForEach((Button button) =>
                {
                    MultiSelectBehaviour[] mulsbs = button.GetComponents<MultiSelectBehaviour>();

                    if (mulsbs == null || mulsbs.Length == 0) return;

                    foreach (var bh in mulsbs)
                    {
                        if (bh.GetTransition() == MultiSelectBehaviour.Transition.ColorTint) bh.RefreshSelectionState();
                    }
                });

                // Icons and order are set only for pure 3D selections; CheckImageName receives
                // OnlyModel with each base icon name, so text and model selections can use
                // different names for the fade and swing icons.
                if (status.Only3D)
                {
                    string enterFadeNm = ExtendActionHelper.CheckImageName(status.OnlyModel, "AddAction_Enter_Fade_Normal");
                    string outFadeNm = ExtendActionHelper.CheckImageName(status.OnlyModel, "AddAction_Out_Fade_Normal");
                    string swingNm = ExtendActionHelper.CheckImageName(status.OnlyModel, "AddAction_Swing_Normal");
                    ActionHelper.ReplaceActionIcon(_btnActionEnterFade.transform.Find("Icon").GetComponent<Image>(), enterFadeNm);
                    ActionHelper.ReplaceActionIcon(_btnActionOutFade.transform.Find("Icon").GetComponent<Image>(), outFadeNm);
                    ActionHelper.ReplaceActionIcon(_btnActionSwing.transform.Find("Icon").GetComponent<Image>(), swingNm);
                    // Setting indices 0, 1, 2 and so on in ascending order leaves the listed
                    // buttons first in exactly that order, with the hidden buttons after them.
                    // Model order: EnterFade, Turntable, VariableTurntable, Swing, OutFade; text
                    // order: EnterFade, Flip, Swing, OpenText, TextFlowLight, OutFade.
                    if (status.OnlyModel)
                    {
                        _btnActionEnterFade.transform.SetSiblingIndex(0);
                        _btnActionTurntable.transform.SetSiblingIndex(1);
                        _btnActionVariableTurntable.transform.SetSiblingIndex(2);
                        _btnActionSwing.transform.SetSiblingIndex(3);
                        _btnActionOutFade.transform.SetSiblingIndex(4);
                    }
                    else
                    {
                        _btnActionEnterFade.transform.SetSiblingIndex(0);
                        _btnActionFlip.transform.SetSiblingIndex(1);
                        _btnActionSwing.transform.SetSiblingIndex(2);
                        _btnActionOpenText.transform.SetSiblingIndex(3);
                        _btnActionTextFlowLight.transform.SetSiblingIndex(4);
                        _btnActionOutFade.transform.SetSiblingIndex(5);
                    }
                }
            }
        }

        private void SettMulti2DActionInteractable()
        {
            // Shows BoldShow only for text-only selections and the wheel, blinds, rhombus, circle,
            // box and fade entrance and exit buttons only for image-only selections; other 2D
            // buttons are untouched. A null status changes nothing.
            SelectedActionStatus status = ActionHelper.GetSelectedActionStatus();
            if (status == null) return;

            _btnActionBoldShow.gameObject.SetActive(status.OnlyText);
            _btnActionWheelIn.gameObject.SetActive(status.OnlyImage);
            _btnActionBlindIn.gameObject.SetActive(status.OnlyImage);
            _btnActionRhombusIn.gameObject.SetActive(status.OnlyImage);
            _btnActionCircleIn.gameObject.SetActive(status.OnlyImage);
            _btnActionBoxIn.gameObject.SetActive(status.OnlyImage);
            _btnActionFadeIn.gameObject.SetActive(status.OnlyImage);
            _btnActionWheelOut.gameObject.SetActive(status.OnlyImage);
            _btnActionBlindsOut.gameObject.SetActive(status.OnlyImage);
            _btnActionRhombusOut.gameObject.SetActive(status.OnlyImage);
            _btnActionCircleOut.gameObject.SetActive(status.OnlyImage);
            _btnActionBoxOut.gameObject.SetActive(status.OnlyImage);
            _btnActionFadeOut.gameObject.SetActive(status.OnlyImage);
        }

        #endregion

        #region 3D-Event

        //进入动画
        private void OnBtnActoinEnterFadeClick()
        {
            // Both this 3D button and the 2D FadeIn button pass ActionTypeID.FadeIn; AddActionIn
            // receives only the id, so which button was used is not passed on.
            AddActionIn(ActionTypeID.FadeIn);
        }
        //点击展开文字
        private void OnBtnActionOpenTextClick()
        {
            AddActionIn(ActionTypeID.OpenText);
        }
        //翻页
        private void OnBtActionFlipClick()
        {
            AddActionIn(ActionTypeID.Flip);
        }
        //转盘
        private void OnBtnActionTurntableClick()
        {
            AddActionIn(ActionTypeID.Turntable);
        }
        //变速转盘
        private void OnBtnActionVariableTurntableClick()
        {
            AddActionIn(ActionTypeID.VariableTurntable);
        }

        //摇摆
        private void OnBtnActionSwingClick()
        {
            // Swing2D for text-only and Swing3D for model-only selections. For any other selection
            // no action is added, and because closing happens inside AddActionIn, the dialog stays
            // open.
            SelectedActionStatus status = ActionHelper.GetSelectedActionStatus();
            if (status.OnlyText)
                AddActionIn(ActionTypeID.Swing2D);
            else if (status.OnlyModel)
                AddActionIn(ActionTypeID.Swing3D);
        }
        //文字流光
        private void OnBtnActionTextFlowLightClick()
        {
            AddActionIn(ActionTypeID.TextFlowLight);
        }
        //淡出
        private void OnBtnActionOutFadeClick()
        {
            // Shares ActionTypeID.FadeOut with the 2D FadeOut button in the exit section.
            AddActionIn(ActionTypeID.FadeOut);
        }

        #endregion

        #region 界面点击响应

        #region 结束动画
        private void OnBtnFadeOutClick()
        {
            // Each exit handler passes a fixed id to AddActionIn, which also closes the dialog.
            AddActionIn(ActionTypeID.FadeOut);
        }

        private void OnBtnRotateOutClick()
        {
            AddActionIn(ActionTypeID.RotateOut);
        }

        private void OnBtnJumpOutClick()
        {
            AddActionIn(ActionTypeID.JumpOut);
        }

        private void OnBtnRotateMoveOutClick()
        {
            AddActionIn(ActionTypeID.RotateMoveOut);
        }

        private void OnBtnBoxOutClick()
        {
            AddActionIn(ActionTypeID.BoxOut);
        }

        private void OnBtnBlindsOutClick()
        {
            AddActionIn(ActionTypeID.BlindsOut);
        }

        private void OnBtnRhombusOutClick()
        {
            AddActionIn(ActionTypeID.RhombusOut);
        }

        private void OnBtnCircleOutClick()
        {
            AddActionIn(ActionTypeID.CircleOut);
        }

        private void OnBtnWheelOutClick()
        {
            AddActionIn(ActionTypeID.WheelOut);
        }

        private void OnBtnFlyOutClick()
        {
            AddActionIn(ActionTypeID.FlyOut);
        }
        #endregion

        #region 进入动画
        private void OnBtnEnlargeShrinkClick()
        {
            // EnlargeShrink is wired from the emphasis section in OnEnter, although its handler
            // sits in this group.
            AddActionIn(ActionTypeID.EnlargeShrink);
        }

        private void OnBtnRotateInClick()
        {
            AddActionIn(ActionTypeID.RotateIn);
        }

        private void OnBtnJumpInClick()
        {
            AddActionIn(ActionTypeID.JumpIn);
        }

        private void OnBtnBlindInClick()
        {
            AddActionIn(ActionTypeID.BlindIn);
        }

        private void OnBtnRhombusInClick()
        {
            AddActionIn(ActionTypeID.RhombusIn);
        }

        private void OnBtnCircleInClick()
        {
            AddActionIn(ActionTypeID.CircleIn);
        }

        private void OnBtnBoxInClick()
        {
            AddActionIn(ActionTypeID.BoxIn);
        }

        private void OnBtnRotateMoveInClick()
        {
            AddActionIn(ActionTypeID.RotateMoveIn);
        }

        private void OnBtnToyCarClick()
        {
            AddActionIn(ActionTypeID.ToyCar);
        }

        private void OnBtnWheelInClick()
        {
            AddActionIn(ActionTypeID.WheelIn);
        }

        private void OnBtnFlyInClick()
        {
            AddActionIn(ActionTypeID.FlyIn);
        }

        private void OnBtnFadeInClick()
        {
            AddActionIn(ActionTypeID.FadeIn);
        }

        /// <summary>
        /// 回旋-进入
        /// </summary>
        private void OnBtnTurnInClick()
        {

        }

        /// <summary>
        /// 缩放-进入
        /// </summary>
        private void OnBtnScaleInClick()
        {

        }

        /// <summary>
        /// 随机线条-进入
        /// </summary>
        private void OnBtnRandomLineInClick()
        {

        }

        /// <summary>
        /// 擦除-进入
        /// </summary>
        private void OnBtnErasureInClick()
        {
        }

        /// <summary>
        /// 劈裂-进入
        /// </summary>
        private void OnBtnCleavageInClick()
        {
        }

        /// <summary>
        /// 浮动-进入
        /// </summary>
        private void OnBtnFloatingInClick()
        {
        }

        private void OnBtnAppearClick()
        {
            // Appear is one of the entrance buttons shown for every selection kind, since neither
            // visibility method toggles it.
            AddActionIn(ActionTypeID.Appear);
        }
        #endregion

        #region 强调动画
        private void OnBtnBoldShowClick()
        {
            // Reachable only when SettMulti2DActionInteractable has shown BoldShow for a text-only
            // selection.
            AddActionIn(ActionTypeID.BoldShow);
        }

        private void OnBtnGyroscopeClick()
        {
            AddActionIn(ActionTypeID.Gyroscope);
        }

        /// <summary>
        /// 波浪
        /// </summary>
        private void OnBtnWaveClick()
        {

        }

        /// <summary>
        /// 文字闪烁
        /// </summary>
        private void OnBtnBoldTwinkleClick()
        {
        }

        /// <summary>
        /// 下划线
        /// </summary>
        private void OnBtnUnderLineClick()
        {

        }

        /// <summary>
        /// 文字颜色
        /// </summary>
        private void OnBtnFontColorClick()
        {

        }

        /// <summary>
        /// 画笔颜色
        /// </summary>
        private void OnBtnBrushColorClick()
        {

        }

        /// <summary>
        /// 填充颜色
        /// </summary>
        private void OnBtnFillColorClick()
        {

        }

        /// <summary>
        /// 线条颜色
        /// </summary>
        private void OnBtnLineColorClick()
        {

        }

        /// <summary>
        /// 补色
        /// </summary>
        private void OnBtnReplenishColorClick()
        {

        }

        /// <summary>
        /// 互补色
        /// </summary>
        private void OnBtnCompareColorClick()
        {

        }

        /// <summary>
        /// 透明
        /// </summary>
        private void OnBtnTransparentClick()
        {

        }

        /// <summary>
        /// 变亮
        /// </summary>
        private void OnBtnLightenClick()
        {

        }

        /// <summary>
        /// 变深
        /// </summary>
        private void OnBtnDeepenClick()
        {

        }

        /// <summary>
        /// 饱和
        /// </summary>
        private void OnBtnSaturatedClick()
        {

        }

        /// <summary>
        /// 跷跷板
        /// </summary>
        private void OnBtnTeeterBoardClick()
        {
        }

        /// <summary>
        /// 彩色脉冲
        /// </summary>
        private void OnBtnColorPulseClick()
        {
        }

        /// <summary>
        /// 脉冲
        /// </summary>
        private void OnBtnPulseClick()
        {

        }
        #endregion

        #region 退出动画
        /// <summary>
        /// 回旋-退出
        /// </summary>
        private void OnBtnTurnOutClick()
        {

        }

        /// <summary>
        /// 缩放-退出
        /// </summary>
        private void OnBtnScaleOutClick()
        {

        }

        /// <summary>
        /// 随机线条-退出
        /// </summary>
        private void OnBtnRandomLineOutClick()
        {

        }

        /// <summary>
        /// 擦除-退出
        /// </summary>
        private void OnBtnErasureOutClick()
        {
        }

        /// <summary>
        /// 劈裂-退出
        /// </summary>
        private void OnBtnCleavageOutClick()
        {
        }

        /// <summary>
        /// 浮动-退出
        /// </summary>
        private void OnBtnFloatingOutClick()
        {
        }

        private void OnBtnDisappearClick()
        {
            // Disappear is never toggled by the visibility methods, so it is offered for every
            // selection kind.
            AddActionIn(ActionTypeID.Disappear);
        }
        #endregion

        #region 路径
        /// <summary>
        /// 自定义路径
        /// </summary>
        private void OnBtnPathCustomClick()
        {

        }

        /// <summary>
        /// 循环
        /// </summary>
        private void OnBtnLoopClick()
        {

        }

        private void OnBtnMoveUpClick()
        {
            // The six direction handlers map one to one onto the Move ids and, like the others,
            // close the dialog through AddActionIn.
            AddActionIn(ActionTypeID.MoveUp);
        }

        private void OnBtnMoveDownClick()
        {
            AddActionIn(ActionTypeID.MoveDown);
        }

        private void OnBtnMoveLeftClick()
        {
            AddActionIn(ActionTypeID.MoveLeft);
        }

        private void OnBtnMoveRightClick()
        {
            AddActionIn(ActionTypeID.MoveRight);
        }

        private void OnBtnMoveRightUpClick()
        {
            AddActionIn(ActionTypeID.MoveRightUp);
        }

        private void OnBtnMoveRightDownClick()
        {
            AddActionIn(ActionTypeID.MoveRightDown);
        }

        /// <summary>
        /// 自定义路径
        /// </summary>
        private void OnBtnPathShapeClick()
        {

        }

        /// <summary>
        /// 回旋曲线
        /// </summary>
        private void OnBtnSwerveClick()
        {
        }

        /// <summary>
        /// 弯曲线
        /// </summary>
        private void OnBtnCurveClick()
        {
        }

        /// <summary>
        /// 直线
        /// </summary>
        private void OnBtnLineClick()
        {
        }
        #endregion
        #endregion

        /// <summary>
        /// Turns one action type into actions on the selected items of the current page. With no
        /// open file, no current page or an empty selection nothing is stored, but the dialog still
        /// closes at the end. For each ActionData returned by FileManager.AddAction, it looks up
        /// the owning item by itemId and the action's index on the page, and all of them go into
        /// one UndoRedoActionMix. Example: three selected items that yield three actions give one
        /// undo operation holding three infos, so one undo step covers the whole click.
        /// </summary>
        private void AddActionIn(ActionTypeID cationType)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                List<BaseInstance> selectInstacne = SylaTec.ActionHelper.GetSelectedItems();

                if (selectInstacne != null && selectInstacne.Count > 0)
                {
                    // May return null or an empty list; both skip the undo record and the preview.
                    List<ActionData> actionDataList = FileManager.Instance.AddAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, selectInstacne, cationType);

                    if (actionDataList != null && actionDataList.Count > 0)
                    {
                        List<ActionUndoRedoInfo> actionUndoRedoInfoList = new List<ActionUndoRedoInfo>();

                        for (int i = 0; i < actionDataList.Count; i++)
                        {
                            ActionUndoRedoInfo info = new ActionUndoRedoInfo();
                            info.actionData = actionDataList[i];
                            info.item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionDataList[i].itemId);
                            // The index is read after AddAction has stored the new actions, so it
                            // is their position on the page with this click's actions already in
                            // place.
                            info.actionIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionDataList[i]);
                            actionUndoRedoInfoList.Add(info);
                        }

                        UndoRedoOperations.UndoRedoActionMix op = new UndoRedoOperations.UndoRedoActionMix(FileManager.Instance.CurrentFile,
                                FileManager.Instance.CurrentFile.CurrentPage, actionUndoRedoInfoList, null);
                        // The undo operation is registered before any preview plays.
                        UndoRedoManager.Instance.AddOperation(op);
                    }

                    // 添加动作后调用预览方法
                    for (var i = 0; actionDataList != null && i < actionDataList.Count; i++)
                    {
                        var actionData = actionDataList[i];
                        if (actionData != null)
                        {
                            EditActionControl.Instance.PreviewAction(actionData);
                        }
                    }

                    //统计
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.AddAction_SelectAction]);
                }
            }

            // Closes by dialog type rather than by this instance, unlike CopyButton and
            // OnStateTransition.
            UIManager.Instance.Close<DlgAddAction>();
        }

        private void AddEllipsis(Button button)
        {
            // Adds a TextAddEllipsis with a default width of 50 to the button's first active Text
            // label only when none is there yet, so repeated calls do not stack components; a null
            // button or a button without an active label is skipped.
            if (button != null)
            {
                Text text = button.transform.GetComponentInChildren<Text>();
                if (text != null)
                {
                    var te = text.transform.GetComponent<TextAddEllipsis>();
                    if (te == null)
                    {
                        te = text.transform.AddComponent<TextAddEllipsis>();
                        te.SetDeafultWidth(50f);
                    }
                }
            }
        }

        public void RegisterModal()
        {
            // Called at the end of OnEnter, after the visibility setup.
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            // Called from OnExit so ModalProxy no longer holds this dialog after it closes.
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
