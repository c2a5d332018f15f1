/*
 * Runs a modal popup where the user picks effect options for the actions selected in the editor:
 * entry point, direction, strength, rotation axis, repeat count and a one-by-one delay. On entry
 * it finds every toggle and button by path and wires its handler. It then reads the selection,
 * shows only the option groups that the first action's type supports, and checks the toggles whose
 * values all selected actions share. Values are read and written by reflection over each action's
 * baseParam fields, matched by field type or by field name. A user choice writes the value,
 * records one undo operation, previews the actions and usually closes the popup, while
 * _initSelection keeps setup-time toggle changes from counting as user choices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ND3DPPTCommon;
using GalroRo;
using EltaTix;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.UI;
using MultiLanguage;

namespace EltaTix
{
    /// <summary>
    /// Modal dialog class built on DlgModelBase. The attribute ties it to the UI resource at
    /// ResPath, and every path looked up in OnEnter must exist under that resource.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgactioneffectselection.ab")]
    public class DlgActionEffectSelection : DlgModelBase, IModal
    {
        /// <summary>
        /// The scroll view holds all option groups. _containerRT is the "Container" child whose
        /// measured height AdptVertical and its coroutines use to size the view and its content.
        /// </summary>
        private ScrollRect _scrollView;
        private RectTransform _containerRT;

        /// <summary>
        /// Entry-point group with two toggles. They are shown only for text-only selections and are
        /// written as ActionEnterPoint values.
        /// </summary>
        private GameObject _pointItem;
        private Toggle _pointNear;
        private Toggle _pointFar;

        /// <summary>
        /// Direction group for text. The toggles do not map to axes of the same name: Right writes
        /// ActionRotateAxis.Up, Up writes Right, Clockwise writes Forward, Left writes Down, Down
        /// writes Left and Anticlockwise writes Back. ShowSelectEffect reads with the same table,
        /// so both places must change together.
        /// </summary>
        private GameObject _directionItem;
        private Toggle _directionRight;
        private Toggle _directionUp;
        private Toggle _directionClockwise;
        private Toggle _directionLeft;
        private Toggle _directionDown;
        private Toggle _directionAnticlockwise;

        /// <summary>
        /// Same six toggles as the Direction group, but shown for model actions in place of
        /// Direction. OnEnter wires them to the Direction handlers, so they write the same axis
        /// values and raise the same statistics events.
        /// </summary>
        private GameObject _modelDirectionItem;
        private Toggle _modelDirectionRight;
        private Toggle _modelDirectionUp;
        private Toggle _modelDirectionClockwise;
        private Toggle _modelDirectionLeft;
        private Toggle _modelDirectionDown;
        private Toggle _modelDirectionAnticlockwise;

        /// <summary>
        /// Swing group with four toggles. Forward writes BlendDirection.Forward, Up writes Left,
        /// Back writes Back and Down writes Right, and ShowSelectEffect mirrors that table.
        /// </summary>
        private GameObject _swingTextDirectionItem;
        private Toggle _swingTextDirectionForward;
        private Toggle _swingTextDirectionUp;
        private Toggle _swingTextDirectionBack;
        private Toggle _swingTextDirectionDown;

        /// <summary>
        /// Flow group. It uses the same toggle-to-axis table as Direction, through its own
        /// handlers, which raise no statistics events.
        /// </summary>
        private GameObject _flowDirectionItem;
        private Toggle _flowDirectionRight;
        private Toggle _flowDirectionUp;
        private Toggle _flowDirectionClockwise;
        private Toggle _flowDirectionLeft;
        private Toggle _flowDirectionDown;
        private Toggle _flowDirectionAnticlockwise;

        /// <summary>
        /// Open-direction group written as BlendAnchor. Center writes Center, Right writes Bottom
        /// and Left writes Top.
        /// </summary>
        private GameObject _openDirectionItem;
        private Toggle _openDirectionCenter;
        private Toggle _openDirectionRight;
        private Toggle _openDirectionLeft;

        /// <summary>
        /// Strength group written as an ActionStrength value found by field type.
        /// </summary>
        private GameObject _strengthItem;
        private Toggle _strengthLow;
        private Toggle _strengthMiddle;
        private Toggle _strengthHigh;

        /// <summary>
        /// Model-strength group. It writes the field named "times": Half writes 0.5, Circle writes
        /// 1 and Continuous writes 0. OnEnter wires Circle and Continuous to the Times handlers.
        /// </summary>
        private GameObject _modelStrengthItem;
        private Toggle _modelStrengthHalf;
        private Toggle _modelStrengthCircle;
        private Toggle _modelStrengthContinuous;

        /// <summary>
        /// Rotation group. View writes ActionAxis.ActionAxis_Camera and Local writes
        /// ActionAxis.ActionAxis_Model.
        /// </summary>
        private GameObject _rotationItem;
        private Toggle _rotationView;
        private Toggle _rotationLocal;

        /// <summary>
        /// Times group over the same "times" field as model strength. Once writes 1, Twice writes 2
        /// and Continuous writes 0.
        /// </summary>
        private GameObject _tiemsItem;
        private Toggle _tiemsOnce;
        private Toggle _tiemsTwice;
        private Toggle _tiemsContinuous;

        /// <summary>
        /// One-by-one group. The toggle writes the bool field "oneByOne". The input field and the
        /// up/down buttons edit "delayPercent", shown as a whole percent from 0 to 100 and stored
        /// as a fraction from 0 to 1.
        /// </summary>
        private GameObject _oneByOneItem;
        private Toggle _oneByOneToggle;
        private InputField _oneByOneInputField;
        private Button _oneByOneUp;
        private Button _oneByOneDown;

        /// <summary>
        /// True only while ShowSelectEffect pushes stored values into the toggles. Setting isOn
        /// fires onValueChanged, and every handler checks this flag so that loading the current
        /// state does not write it back, add undo entries or close the popup.
        /// </summary>
        private bool _initSelection;
        /// <summary>
        /// The actions selected when the popup opened, filled by SetEffectState. Every reader and
        /// writer walks this list. Handlers that log statistics index [0] and so rely on it being
        /// non-empty.
        /// </summary>
        private List<ActionData> _currentActionDatas;
        /// <summary>
        /// The option groups for the first selected action's type. ShowEffectType may replace
        /// Direction with ModelDirection in this list before ShowSelectEffect reads it.
        /// </summary>
        private List<ActionEffectSelectionType> _currentSelectionTypes;
        /// <summary>
        /// The button the popup was opened from. CopyButton sets it, and OnEnable and OnDisable
        /// hide and show it so that only the copy on the popup is visible.
        /// </summary>
        private Button _originButton;
        /// <summary>
        /// The pending resize coroutine started by AdptVertical. It is kept so a new resize can
        /// stop the previous one first.
        /// </summary>
        private Task _task;

        /// <summary>
        /// Setup order matters. The controls are found and listeners attached first; SetEffectState
        /// then loads the selection and sets toggles under the _initSelection guard; SetTextTips
        /// reads the loaded selection; and AdptVertical measures only after ShowEffectType has
        /// switched groups on or off.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            IsAutoClose = true;

            // Transform.Find returns null for a missing child, so a renamed node in the resource
            // makes the chained gameObject or GetComponent call throw here.
            _scrollView = transform.Find("Scroll View").GetComponent<ScrollRect>();
            _containerRT = _scrollView.content.Find("Container") as RectTransform;

            _pointItem = _scrollView.content.Find("Container/Point").gameObject;
            _pointNear = _pointItem.transform.Find("Items/NearPoint").GetComponent<Toggle>();
            _pointNear.onValueChanged.AddListener(OnPointNearEvent);
            _pointFar = _pointItem.transform.Find("Items/FarPoint").GetComponent<Toggle>();
            _pointFar.onValueChanged.AddListener(OnPointFarEvent);

            _directionItem = _scrollView.content.Find("Container/Direction").gameObject;
            _directionRight = _directionItem.transform.Find("Items/Right").GetComponent<Toggle>();
            _directionRight.onValueChanged.AddListener(OnDirectionRightEvent);
            _directionUp = _directionItem.transform.Find("Items/Up").GetComponent<Toggle>();
            _directionUp.onValueChanged.AddListener(OnDirectionUpEvent);
            _directionClockwise = _directionItem.transform.Find("Items/Clockwise").GetComponent<Toggle>();
            _directionClockwise.onValueChanged.AddListener(OnDirectionClickwiseEvent);
            _directionLeft = _directionItem.transform.Find("Items/Left").GetComponent<Toggle>();
            _directionLeft.onValueChanged.AddListener(OnDeirectionLeftEvent);
            _directionDown = _directionItem.transform.Find("Items/Down").GetComponent<Toggle>();
            _directionDown.onValueChanged.AddListener(OnDirectionDownEvent);
            _directionAnticlockwise = _directionItem.transform.Find("Items/Anticlockwise").GetComponent<Toggle>();
            _directionAnticlockwise.onValueChanged.AddListener(OnDirectionAnticalockwiseEvent);

            _modelDirectionItem = _scrollView.content.Find("Container/ModelDirection").gameObject;
            _modelDirectionRight = _modelDirectionItem.transform.Find("Items/Right").GetComponent<Toggle>();
            // Shares the Direction handlers rather than having its own, so a model-direction
            // choice writes the same axis value as the text direction toggle in the same position.
            _modelDirectionRight.onValueChanged.AddListener(OnDirectionRightEvent);
            _modelDirectionUp = _modelDirectionItem.transform.Find("Items/Up").GetComponent<Toggle>();
            _modelDirectionUp.onValueChanged.AddListener(OnDirectionUpEvent);
            _modelDirectionClockwise = _modelDirectionItem.transform.Find("Items/Clockwise").GetComponent<Toggle>();
            _modelDirectionClockwise.onValueChanged.AddListener(OnDirectionClickwiseEvent);
            _modelDirectionLeft = _modelDirectionItem.transform.Find("Items/Left").GetComponent<Toggle>();
            _modelDirectionLeft.onValueChanged.AddListener(OnDeirectionLeftEvent);
            _modelDirectionDown = _modelDirectionItem.transform.Find("Items/Down").GetComponent<Toggle>();
            _modelDirectionDown.onValueChanged.AddListener(OnDirectionDownEvent);
            _modelDirectionAnticlockwise = _modelDirectionItem.transform.Find("Items/Anticlockwise").GetComponent<Toggle>();
            _modelDirectionAnticlockwise.onValueChanged.AddListener(OnDirectionAnticalockwiseEvent);

            _swingTextDirectionItem = _scrollView.content.Find("Container/SwingTextDirection").gameObject;
            _swingTextDirectionForward = _swingTextDirectionItem.transform.Find("Items/Forward").GetComponent<Toggle>();
            _swingTextDirectionForward.onValueChanged.AddListener(OnSwingTextDirectionForwardEvent);
            _swingTextDirectionUp = _swingTextDirectionItem.transform.Find("Items/Up").GetComponent<Toggle>();
            _swingTextDirectionUp.onValueChanged.AddListener(OnSwingTextDirectionUpEvent);
            _swingTextDirectionBack = _swingTextDirectionItem.transform.Find("Items/Back").GetComponent<Toggle>();
            _swingTextDirectionBack.onValueChanged.AddListener(OnSwingTextDirectionBackEvent);
            _swingTextDirectionDown = _swingTextDirectionItem.transform.Find("Items/Down").GetComponent<Toggle>();
            _swingTextDirectionDown.onValueChanged.AddListener(OnSwingTextDirectionDownEvent);

            _flowDirectionItem = _scrollView.content.Find("Container/FlowDirection").gameObject;
            _flowDirectionRight = _flowDirectionItem.transform.Find("Items/Right").GetComponent<Toggle>();
            _flowDirectionRight.onValueChanged.AddListener(OnFlowDirectionRightEvent);
            _flowDirectionUp = _flowDirectionItem.transform.Find("Items/Up").GetComponent<Toggle>();
            _flowDirectionUp.onValueChanged.AddListener(OnFlowDirectionUpEvent);
            _flowDirectionClockwise = _flowDirectionItem.transform.Find("Items/Clockwise").GetComponent<Toggle>();
            _flowDirectionClockwise.onValueChanged.AddListener(OnFlowDirectionClockwiseEvent);
            _flowDirectionLeft = _flowDirectionItem.transform.Find("Items/Left").GetComponent<Toggle>();
            _flowDirectionLeft.onValueChanged.AddListener(OnFlowDirectionLeftEvent);
            _flowDirectionDown = _flowDirectionItem.transform.Find("Items/Down").GetComponent<Toggle>();
            _flowDirectionDown.onValueChanged.AddListener(OnFlowDirectionDownEvent);
            _flowDirectionAnticlockwise = _flowDirectionItem.transform.Find("Items/Anticlockwise").GetComponent<Toggle>();
            _flowDirectionAnticlockwise.onValueChanged.AddListener(OnFlowDirectionAnticlockwiseEvent);

            _openDirectionItem = _scrollView.content.Find("Container/OpenDirection").gameObject;
            _openDirectionCenter = _openDirectionItem.transform.Find("Items/Center").GetComponent<Toggle>();
            _openDirectionCenter.onValueChanged.AddListener(OnOpenDirectionCenterEvent);
            _openDirectionRight = _openDirectionItem.transform.Find("Items/Right").GetComponent<Toggle>();
            _openDirectionRight.onValueChanged.AddListener(OnOpenDirectionRightEvent);
            _openDirectionLeft = _openDirectionItem.transform.Find("Items/Left").GetComponent<Toggle>();
            _openDirectionLeft.onValueChanged.AddListener(OnOpenDirectionLeftEvent);

            _strengthItem = _scrollView.content.Find("Container/Strength").gameObject;
            _strengthLow = _strengthItem.transform.Find("Items/Low").GetComponent<Toggle>();
            _strengthLow.onValueChanged.AddListener(OnStrengthLowEvent);
            _strengthMiddle = _strengthItem.transform.Find("Items/Middle").GetComponent<Toggle>();
            _strengthMiddle.onValueChanged.AddListener(OnStrengthMiddleEvent);
            _strengthHigh = _strengthItem.transform.Find("Items/High").GetComponent<Toggle>();
            _strengthHigh.onValueChanged.AddListener(OnStrengthHighEvent);

            _modelStrengthItem = _scrollView.content.Find("Container/ModelStrength").gameObject;
            _modelStrengthHalf = _modelStrengthItem.transform.Find("Items/Half").GetComponent<Toggle>();
            _modelStrengthHalf.onValueChanged.AddListener(OnModelStrengthHalfEvent);
            _modelStrengthCircle = _modelStrengthItem.transform.Find("Items/Circle").GetComponent<Toggle>();
            // Circle reuses the Times "once" handler, so it stores times = 1 and raises the once
            // or rotate statistics event.
            _modelStrengthCircle.onValueChanged.AddListener(OnTimeOnceEvent);
            _modelStrengthContinuous = _modelStrengthItem.transform.Find("Items/Continuous").GetComponent<Toggle>();
            // Continuous reuses the Times handler and stores times = 0.
            _modelStrengthContinuous.onValueChanged.AddListener(OnTimesContinusEvent);

            _rotationItem = _scrollView.content.Find("Container/Rotation").gameObject;
            _rotationView = _rotationItem.transform.Find("Items/View").GetComponent<Toggle>();
            _rotationView.onValueChanged.AddListener(OnRotationViewEvent);
            _rotationLocal = _rotationItem.transform.Find("Items/Local").GetComponent<Toggle>();
            _rotationLocal.onValueChanged.AddListener(OnRotationLocalEvent);

            _tiemsItem = _scrollView.content.Find("Container/Times").gameObject;
            _tiemsOnce = _tiemsItem.transform.Find("Items/Once").GetComponent<Toggle>();
            _tiemsOnce.onValueChanged.AddListener(OnTimeOnceEvent);
            _tiemsTwice = _tiemsItem.transform.Find("Items/Twice").GetComponent<Toggle>();
            _tiemsTwice.onValueChanged.AddListener(OnTimeTwiceEvent);
            _tiemsContinuous = _tiemsItem.transform.Find("Items/Continuous").GetComponent<Toggle>();
            _tiemsContinuous.onValueChanged.AddListener(OnTimesContinusEvent);

            _oneByOneItem = _scrollView.content.Find("Container/OneByOne").gameObject;
            _oneByOneToggle = _oneByOneItem.transform.Find("Items/Toggle").GetComponent<Toggle>();
            _oneByOneToggle.onValueChanged.AddListener(OnOneByOneToggleEvent);
            _oneByOneInputField = _oneByOneItem.transform.Find("Items/InputField").GetComponent<InputField>();
            // Filters each typed character before it enters the field, so the later parse usually
            // sees digits with an optional "%".
            _oneByOneInputField.onValidateInput += OnValidateIntegerPercentInput;
            // Fires when editing ends. CountDelay(0) re-parses, clamps and reformats what was
            // typed, then stores it.
            _oneByOneInputField.onEndEdit.AddListener(OnOnebyOneInputEvent);
            _oneByOneUp = _oneByOneItem.transform.Find("Items/BtnUp").GetComponent<Button>();
            _oneByOneUp.onClick.AddListener(OnOneByOneUpEvent);
            _oneByOneDown = _oneByOneItem.transform.Find("Items/BtnDown").GetComponent<Button>();
            _oneByOneDown.onClick.AddListener(OnOneByOneDownEvent);

            // SetEffectState must run before SetTextTips, because the tip choice for the point
            // toggles reads _currentActionDatas.
            SetEffectState();
            SetTextTips();
            RegisterModal();
            // Runs last so the scroll view is sized after the option groups have been shown or
            // hidden.
            AdptVertical();
        }

        /// <summary>
        /// Hides the source button while the popup is visible. The null-conditional calls skip this
        /// when CopyButton has not run.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            _originButton?.gameObject?.SetActive(false);
        }

        /// <summary>
        /// Shows the source button again when the popup goes away.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            _originButton?.gameObject?.SetActive(true);
        }

        /// <summary>
        /// Removes the popup from ModalProxy, balancing RegisterModal in OnEnter.
        /// </summary>
        protected override void OnExit()
        {
            UnregisterModal();
        }

        /// <summary>
        /// Anchors the popup to the button that opened it. It uses _scrollView, which OnEnter
        /// assigns, so it relies on OnEnter having run. A null origin leaves the popup unchanged.
        /// </summary>
        public void CopyButton(Button origin)
        {
            if (origin == null) return;

            _originButton = origin;

            // Positions the scroll view relative to the source button's rect.
            AutoFollowingTarget.SetAnchorPosition(origin.transform as RectTransform, _scrollView.transform as RectTransform);

            // Clones the source button onto the popup at the same world position, so the user sees
            // the button in place while the original is hidden.
            Button btnNew = GameObject.Instantiate(origin);

            origin.gameObject.SetActive(false);

            btnNew.transform.SetParent(transform, false);
            // Drops the listeners copied from the original, so clicking the clone only closes this
            // popup instead of reopening it.
            btnNew.onClick.RemoveAllListeners();
            btnNew.transform.position = origin.transform.position;
            btnNew.onClick.AddListener(() =>
            {
                UIManager.Instance.Close(this);
            });
            MouseHoverTip.AddMouseHoverTip(btnNew.gameObject, MultiLanguageDef.TIP_BtnActionEffectSelection);
        }

        /// <summary>
        /// Sets hover tips for every option toggle and the delay field. The point toggles' tips
        /// depend on whether the first selected action is Action_Tj. A null or empty selection
        /// takes the else branch instead of indexing.
        /// </summary>
        private void SetTextTips()
        {
            if (_currentActionDatas != null && _currentActionDatas.Count > 0 && _currentActionDatas[0].actionTemplateId.Equals(ActionTypeID.Action_Tj.ToString()))
            {
                MouseHoverTip.AddMouseHoverTip(_pointNear.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_NearPointEnter);
                MouseHoverTip.AddMouseHoverTip(_pointFar.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_NearPointEnter);
            }
            else
            {
                MouseHoverTip.AddMouseHoverTip(_pointNear.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_NearPointExit);
                MouseHoverTip.AddMouseHoverTip(_pointFar.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_FarPointExit);
            }
            MouseHoverTip.AddMouseHoverTip(_directionRight.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinRight);
            MouseHoverTip.AddMouseHoverTip(_directionUp.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinUp);
            MouseHoverTip.AddMouseHoverTip(_directionClockwise.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinClockwise);
            MouseHoverTip.AddMouseHoverTip(_directionLeft.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinLeft);
            MouseHoverTip.AddMouseHoverTip(_directionDown.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinDown);
            MouseHoverTip.AddMouseHoverTip(_directionAnticlockwise.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinAnticlockwise);
            MouseHoverTip.AddMouseHoverTip(_modelDirectionRight.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinRight);
            MouseHoverTip.AddMouseHoverTip(_modelDirectionUp.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinUp);
            MouseHoverTip.AddMouseHoverTip(_modelDirectionClockwise.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinClockwise);
            MouseHoverTip.AddMouseHoverTip(_modelDirectionLeft.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinLeft);
            MouseHoverTip.AddMouseHoverTip(_modelDirectionDown.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinDown);
            MouseHoverTip.AddMouseHoverTip(_modelDirectionAnticlockwise.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SpinAnticlockwise);
            MouseHoverTip.AddMouseHoverTip(_swingTextDirectionForward.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SwingForward);
            MouseHoverTip.AddMouseHoverTip(_swingTextDirectionUp.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SwingUp);
            MouseHoverTip.AddMouseHoverTip(_swingTextDirectionBack.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SwingBack);
            MouseHoverTip.AddMouseHoverTip(_swingTextDirectionDown.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_SwingDown);
            MouseHoverTip.AddMouseHoverTip(_flowDirectionRight.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_FlowRight);
            MouseHoverTip.AddMouseHoverTip(_flowDirectionUp.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_FlowUp);
            MouseHoverTip.AddMouseHoverTip(_flowDirectionClockwise.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_FlowClockwise);
            MouseHoverTip.AddMouseHoverTip(_flowDirectionLeft.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_FlowLeft);
            MouseHoverTip.AddMouseHoverTip(_flowDirectionDown.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_FlowDown);
            MouseHoverTip.AddMouseHoverTip(_flowDirectionAnticlockwise.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_FlowAnticockwise);
            MouseHoverTip.AddMouseHoverTip(_openDirectionCenter.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_OpenCenter);
            MouseHoverTip.AddMouseHoverTip(_openDirectionRight.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_OpenRight);
            MouseHoverTip.AddMouseHoverTip(_openDirectionLeft.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_OpenLeft);
            MouseHoverTip.AddMouseHoverTip(_strengthLow.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_StrengthLow);
            MouseHoverTip.AddMouseHoverTip(_strengthMiddle.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_StrengthMiddle);
            MouseHoverTip.AddMouseHoverTip(_strengthHigh.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_StrengthHigh);
            MouseHoverTip.AddMouseHoverTip(_modelStrengthHalf.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_modelStrengthHalf);
            MouseHoverTip.AddMouseHoverTip(_modelStrengthCircle.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_modelStrengthCircle);
            MouseHoverTip.AddMouseHoverTip(_modelStrengthContinuous.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_modelStrengthContinuous);
            MouseHoverTip.AddMouseHoverTip(_rotationView.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_rotationView);
            MouseHoverTip.AddMouseHoverTip(_rotationLocal.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_rotationLocal);
            MouseHoverTip.AddMouseHoverTip(_tiemsOnce.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_tiemsOnce);
            MouseHoverTip.AddMouseHoverTip(_tiemsTwice.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_tiemsTwice);
            MouseHoverTip.AddMouseHoverTip(_tiemsContinuous.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_tiemsContinuous);
            MouseHoverTip.AddMouseHoverTip(_oneByOneInputField.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_oneByOneInputField);
        }


        /// <summary>
        /// Loads the selection and drives the rest of setup. With no selected actions, or no option
        /// list for the type, it returns before any group visibility or toggle state is set, so the
        /// prefab's defaults remain.
        /// </summary>
        private void SetEffectState()
        {
            _currentActionDatas = ActionHelper.GetSelectedActions();
            if (_currentActionDatas == null || _currentActionDatas.Count == 0) return;

            // Only the first action's template id picks the option list. Enum.Parse throws if that
            // id is not an ActionTypeID name.
            _currentSelectionTypes = ActionEffectHelper.GetEffectSelectionList((ActionTypeID)Enum.Parse(typeof(ActionTypeID), _currentActionDatas[0].actionTemplateId));

            // A null list means the type offers no options, so nothing is shown and no statistics
            // event is logged.
            if (_currentSelectionTypes == null) return;

            ShowEffectType(_currentSelectionTypes);
            ShowSelectEffect(_currentSelectionTypes);

            // Logs one "effect popup opened" statistics event, keyed by the first action's
            // template id.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
            //Statistic pop-up action effect window
            PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect], dic);
        }

        /// <summary>
        /// Switches each option group on or off from the list. It is only reached through
        /// SetEffectState, which guarantees at least one selected action, so index [0] is valid
        /// here.
        /// </summary>
        private void ShowEffectType(List<ActionEffectSelectionType> types)
        {
            if (types == null) return;

            // The selection status decides which groups apply. Point and OneByOne apply only to
            // text without models.
            var status = ActionHelper.GetSelectedActionStatus();
            // A text-only selection still needs the type's list to contain Point or OneByOne
            // before those groups appear.
            if (status.HasText && !status.HasModel)
            {
                _pointItem.SetActive(types.Contains(ActionEffectSelectionType.Point));
                if (_pointItem.activeSelf)
                {
                    // The point group's title text depends on whether the first action is
                    // Action_Tj.
                    _pointItem.transform.Find("Title/Text").GetComponent<Text>().text =   // "进入点"
                        _currentActionDatas[0].actionTemplateId.Equals(ActionTypeID.Action_Tj.ToString()) ?
                        MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Container_Point_Title_Text") :
                        MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_ExitPoint");// "退场点"
                }
                _oneByOneItem.SetActive(types.Contains(ActionEffectSelectionType.OneByOne));
                if (_oneByOneItem.activeSelf)
                {
                    // Flip and Swing2D relabel the one-by-one toggle and give it their own tip
                    // text. Other types keep the prefab label and get the generic tip.
                    if (_currentActionDatas[0].actionTemplateId.Equals(ActionTypeID.Flip.ToString()))
                    {
                        _oneByOneItem.transform.Find("Items/Toggle/Label").GetComponent<Text>().text =      // "逐字翻转"
                            MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_FlipWordByWord");
                        MouseHoverTip.AddMouseHoverTip(_oneByOneToggle.gameObject, MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_FlipingWordByWord"));
                    }
                    else if (_currentActionDatas[0].actionTemplateId.Equals(ActionTypeID.Swing2D.ToString()))
                    {
                        _oneByOneItem.transform.Find("Items/Toggle/Label").GetComponent<Text>().text =      // "逐字摇摆"
                            MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_SwingWordByWord");
                        MouseHoverTip.AddMouseHoverTip(_oneByOneToggle.gameObject, MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_SwingingWordByWord"));
                    }
                    else
                    {
                        MouseHoverTip.AddMouseHoverTip(_oneByOneToggle.gameObject, MultiLanguageDef.DlgActionEffectSelection_Tip_oneByOneToggle);
                    }
                }
            }
            else
            {
                // Any selection containing a model, or with no text, hides both text-only groups,
                // whatever the list says.
                _pointItem.SetActive(false);
                _oneByOneItem.SetActive(false);
            }

            //3D动画翻转（圈圈）屏蔽从外向内
            if (status.HasModel
                && (_currentActionDatas[0].actionTemplateId.Equals(ActionTypeID.Action_Tj.ToString()) || _currentActionDatas[0].actionTemplateId.Equals(ActionTypeID.Action_ghmcflhl.ToString())))
            {
                // Edits the list passed in, which is _currentSelectionTypes. ShowSelectEffect
                // therefore fills the model-direction toggles, not the text ones, for these two
                // action types.
                types.Remove(ActionEffectSelectionType.Direction);
                types.Add(ActionEffectSelectionType.ModelDirection);
            }

            // Each remaining group is visible exactly when its type is in the list after the swap
            // above.
            _directionItem.SetActive(types.Contains(ActionEffectSelectionType.Direction));

            _modelDirectionItem.SetActive(types.Contains(ActionEffectSelectionType.ModelDirection));

            _swingTextDirectionItem.SetActive(types.Contains(ActionEffectSelectionType.SwingTextDirection));

            _flowDirectionItem.SetActive(types.Contains(ActionEffectSelectionType.FlowDirection));

            _openDirectionItem.SetActive(types.Contains(ActionEffectSelectionType.OpenDirection));

            _strengthItem.SetActive(types.Contains(ActionEffectSelectionType.Strength));

            _modelStrengthItem.SetActive(types.Contains(ActionEffectSelectionType.ModelStrength));

            _rotationItem.SetActive(types.Contains(ActionEffectSelectionType.Rotation));

            _tiemsItem.SetActive(types.Contains(ActionEffectSelectionType.Times));
        }

        /// <summary>
        /// Checks the toggle matching each option's current value. A value counts only when all
        /// selected actions that have the field agree on it; otherwise GetSelection returns null
        /// and every toggle of the group is cleared. The whole pass runs with _initSelection set,
        /// so the isOn changes it causes do not write back.
        /// </summary>
        private void ShowSelectEffect(List<ActionEffectSelectionType> types)
        {
            _initSelection = true;
            types.ForEach(type =>
            {
                switch (type)
                {
                    case ActionEffectSelectionType.Point:
                        // Example: one action at NearPoint and one at FarPoint. The values differ,
                        // so the result is null and both point toggles are cleared.
                        var enterPoint = GetSelectionByType(typeof(ActionEnterPoint));
                        if (enterPoint == null)
                        {
                            _pointNear.isOn = false;
                            _pointFar.isOn = false;
                        }
                        else
                        {
                            switch ((ActionEnterPoint)enterPoint)
                            {
                                case ActionEnterPoint.NearPoint:
                                    _pointNear.isOn = true;
                                    break;
                                case ActionEnterPoint.FarPoint:
                                    _pointFar.isOn = true;
                                    break;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.ModelDirection:
                        var modelDirection = GetSelectionByType(typeof(ActionRotateAxis));
                        if (modelDirection == null)
                        {
                            _modelDirectionRight.isOn = false;
                            _modelDirectionUp.isOn = false;
                            _modelDirectionClockwise.isOn = false;
                            _modelDirectionLeft.isOn = false;
                            _modelDirectionDown.isOn = false;
                            _modelDirectionAnticlockwise.isOn = false;
                        }
                        else
                        {
                            // Reads the stored axis back through the same table the handlers write
                            // with. ActionRotateAxis.Up turns on the Right toggle, and so on, so a
                            // saved Up value re-opens as Right.
                            switch ((ActionRotateAxis)modelDirection)
                            {
                                case ActionRotateAxis.Up:
                                    _modelDirectionRight.isOn = true;
                                    break;
                                case ActionRotateAxis.Right:
                                    _modelDirectionUp.isOn = true;
                                    break;
                                case ActionRotateAxis.Forward:
                                    _modelDirectionClockwise.isOn = true;
                                    break;
                                case ActionRotateAxis.Down:
                                    _modelDirectionLeft.isOn = true;
                                    break;
                                case ActionRotateAxis.Left:
                                    _modelDirectionDown.isOn = true;
                                    break;
                                case ActionRotateAxis.Back:
                                    _modelDirectionAnticlockwise.isOn = true;
                                    break;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.Direction:
                        var textDirection = GetSelectionByType(typeof(ActionRotateAxis));
                        if (textDirection == null)
                        {
                            _directionRight.isOn = false;
                            _directionUp.isOn = false;
                            _directionClockwise.isOn = false;
                            _directionLeft.isOn = false;
                            _directionDown.isOn = false;
                            _directionAnticlockwise.isOn = false;
                        }
                        else
                        {
                            // The text Direction group uses the same axis-to-toggle table as
                            // ModelDirection.
                            switch ((ActionRotateAxis)textDirection)
                            {
                                case ActionRotateAxis.Up:
                                    _directionRight.isOn = true;
                                    break;
                                case ActionRotateAxis.Right:
                                    _directionUp.isOn = true;
                                    break;
                                case ActionRotateAxis.Forward:
                                    _directionClockwise.isOn = true;
                                    break;
                                case ActionRotateAxis.Down:
                                    _directionLeft.isOn = true;
                                    break;
                                case ActionRotateAxis.Left:
                                    _directionDown.isOn = true;
                                    break;
                                case ActionRotateAxis.Back:
                                    _directionAnticlockwise.isOn = true;
                                    break;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.SwingTextDirection:
                        var swingTextDirection = GetSelectionByType(typeof(BlendDirection));
                        if (swingTextDirection == null)
                        {
                            _swingTextDirectionDown.isOn = false;
                            _swingTextDirectionBack.isOn = false;
                            _swingTextDirectionUp.isOn = false;
                            _swingTextDirectionForward.isOn = false;
                        }
                        else
                        {
                            // Inverse of the swing handlers. BlendDirection.Right turns on Down
                            // and Left turns on Up.
                            switch ((BlendDirection)swingTextDirection)
                            {
                                case BlendDirection.Right:
                                    _swingTextDirectionDown.isOn = true;
                                    break;
                                case BlendDirection.Back:
                                    _swingTextDirectionBack.isOn = true;
                                    break;
                                case BlendDirection.Left:
                                    _swingTextDirectionUp.isOn = true;
                                    break;
                                case BlendDirection.Forward:
                                    _swingTextDirectionForward.isOn = true;
                                    break;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.FlowDirection:
                        var flowDirection = GetSelectionByType(typeof(ActionRotateAxis));
                        if (flowDirection == null)
                        {
                            _flowDirectionDown.isOn = false;
                            _flowDirectionRight.isOn = false;
                            _flowDirectionClockwise.isOn = false;
                            _flowDirectionUp.isOn = false;
                            _flowDirectionLeft.isOn = false;
                            _flowDirectionAnticlockwise.isOn = false;
                        }
                        else
                        {
                            // Inverse of the flow handlers. Left turns on Down, Up turns on Right
                            // and Down turns on Left.
                            switch ((ActionRotateAxis)flowDirection)
                            {
                                case ActionRotateAxis.Left:
                                    _flowDirectionDown.isOn = true;
                                    break;
                                case ActionRotateAxis.Up:
                                    _flowDirectionRight.isOn = true;
                                    break;
                                case ActionRotateAxis.Forward:
                                    _flowDirectionClockwise.isOn = true;
                                    break;
                                case ActionRotateAxis.Right:
                                    _flowDirectionUp.isOn = true;
                                    break;
                                case ActionRotateAxis.Down:
                                    _flowDirectionLeft.isOn = true;
                                    break;
                                case ActionRotateAxis.Back:
                                    _flowDirectionAnticlockwise.isOn = true;
                                    break;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.OpenDirection:
                        var openDirection = GetSelectionByType(typeof(BlendAnchor));
                        if (openDirection == null)
                        {
                            _openDirectionCenter.isOn = false;
                            _openDirectionLeft.isOn = false;
                            _openDirectionRight.isOn = false;
                        }
                        else
                        {
                            // BlendAnchor values other than Center, Top and Bottom leave all three
                            // open toggles cleared.
                            switch ((BlendAnchor)openDirection)
                            {
                                case BlendAnchor.Center:
                                    _openDirectionCenter.isOn = true;
                                    break;
                                case BlendAnchor.Top:
                                    _openDirectionLeft.isOn = true;
                                    break;
                                case BlendAnchor.Bottom:
                                    _openDirectionRight.isOn = true;
                                    break;
                                default:
                                    _openDirectionCenter.isOn = false;
                                    _openDirectionLeft.isOn = false;
                                    _openDirectionRight.isOn = false;
                                    break;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.Strength:
                        var strength = GetSelectionByType(typeof(ActionStrength));
                        if (strength == null)
                        {
                            _strengthLow.isOn = false;
                            _strengthMiddle.isOn = false;
                            _strengthHigh.isOn = false;
                        }
                        else
                        {
                            switch ((ActionStrength)strength)
                            {
                                case ActionStrength.Low:
                                    _strengthLow.isOn = true;
                                    break;
                                case ActionStrength.Middle:
                                    _strengthMiddle.isOn = true;
                                    break;
                                case ActionStrength.High:
                                    _strengthHigh.isOn = true;
                                    break;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.Rotation:
                        // Camera axis maps to View and Model axis to Local. Any other ActionAxis
                        // value changes no toggle.
                        var rotation = GetSelectionByType(typeof(ActionAxis));
                        if (rotation == null)
                        {
                            _rotationView.isOn = false;
                            _rotationLocal.isOn = false;
                        }
                        else
                        {
                            switch ((ActionAxis)rotation)
                            {
                                case ActionAxis.ActionAxis_Camera:
                                    _rotationView.isOn = true;
                                    break;
                                case ActionAxis.ActionAxis_Model:
                                    _rotationLocal.isOn = true;
                                    break;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.ModelStrength:
                        // Reads the "times" field, which the Times group also reads. The boxed
                        // value is unboxed as float here.
                        var modelStrength = GetSelectionByName("times");
                        if (modelStrength == null)
                        {
                            _modelStrengthHalf.isOn = false;
                            _modelStrengthCircle.isOn = false;
                            _modelStrengthContinuous.isOn = false;
                        }
                        else
                        {
                            // The 0.01 tolerance absorbs float error. Example: 0.5 checks Half,
                            // 1.0 checks Circle, and 0 or any other value checks Continuous.
                            float value = (float)modelStrength;
                            if (Math.Abs(value - 0.5f) < 0.01)
                            {
                                _modelStrengthHalf.isOn = true;
                            }
                            else if (Math.Abs(value - 1) < 0.01)
                            {
                                _modelStrengthCircle.isOn = true;
                            }
                            else
                            {
                                _modelStrengthContinuous.isOn = true;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.Times:
                        // Same "times" field as ModelStrength, read here for the Times group.
                        var times = GetSelectionByName("times");
                        if (times == null)
                        {
                            _tiemsOnce.isOn = false;
                            _tiemsTwice.isOn = false;
                            _tiemsContinuous.isOn = false;
                        }
                        else
                        {
                            // Handles a field stored either as int or as float. Example: 1 checks
                            // Once, 2 checks Twice, and 0 or 3 checks Continuous.
                            float value = times is int ? (int)times : (float)times;
                            if (Math.Abs(value - 1) < 0.01)
                            {
                                _tiemsOnce.isOn = true;
                            }
                            else if (Math.Abs(value - 2) < 0.01)
                            {
                                _tiemsTwice.isOn = true;
                            }
                            else
                            {
                                _tiemsContinuous.isOn = true;
                            }
                        }
                        break;
                    case ActionEffectSelectionType.OneByOne:
                        var oneByOne = GetSelectionByName("oneByOne");
                        // A null result, from no field or from differing values across actions,
                        // shows the toggle as off.
                        _oneByOneToggle.isOn = oneByOne != null && (bool)oneByOne;
                        var delayPercent = GetSelectionByName("delayPercent");
                        if (delayPercent == null)
                        {
                            _oneByOneInputField.text = string.Empty;
                            // With no shared delay, the field is emptied and both step buttons are
                            // disabled. CountDelay then cannot parse the empty text and ignores
                            // steps and edits.
                            _oneByOneUp.interactable = _oneByOneDown.interactable = false;
                        }
                        else
                        {
                            // Converts the stored fraction to a whole percent. Example: 0.5 shows
                            // "50%". At 100 the up button is disabled, and at 0 the down button
                            // is.
                            var percent = (int)Math.Floor((float)delayPercent * 100);
                            _oneByOneUp.interactable = percent != 100;
                            _oneByOneDown.interactable = percent != 0;
                            _oneByOneInputField.text = percent + "%";
                        }
                        break;
                    default:
                        // Any option type not listed above throws. Every value in the list must
                        // have a case here.
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
            });
            // Cleared after the pass, so later toggle changes are treated as user choices.
            _initSelection = false;
        }

        /// <summary>
        /// Only the toggle being switched on acts; the matching switch-off event does nothing. The
        /// default arguments preview the actions and close the popup.
        /// </summary>
        private void OnPointNearEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionEnterPoint.NearPoint);
        }

        private void OnPointFarEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionEnterPoint.FarPoint);
        }

        /// <summary>
        /// Right in the direction groups stores ActionRotateAxis.Up. The statistics event is logged
        /// after the write, and so after the popup close has been requested.
        /// </summary>
        private void OnDirectionRightEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Up);
            if (!_initSelection && value)
            {

                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistic specific action right move
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_MoveRight], dic);
            }
        }

        /// <summary>
        /// Up stores ActionRotateAxis.Right and logs the move-up event for the first action's
        /// template.
        /// </summary>
        private void OnDirectionUpEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Right);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistic move specific movement up
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_MoveUp], dic);
            }
        }

        /// <summary>
        /// Clockwise stores ActionRotateAxis.Forward and logs the clockwise event.
        /// </summary>
        private void OnDirectionClickwiseEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Forward);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //The statistical action moves clockwise
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_MoveCW], dic);
            }
        }

        /// <summary>
        /// Left stores ActionRotateAxis.Down and logs the move-left event.
        /// </summary>
        private void OnDeirectionLeftEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Down);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistic move specific movement left
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_MoveLeft], dic);
            }
        }

        /// <summary>
        /// Down stores ActionRotateAxis.Left and logs the move-down event.
        /// </summary>
        private void OnDirectionDownEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Left);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistic move specific movement down
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_MoveDown], dic);
            }
        }

        /// <summary>
        /// Anticlockwise stores ActionRotateAxis.Back and logs the anticlockwise event.
        /// </summary>
        private void OnDirectionAnticalockwiseEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Back);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistic specific action counterclockwise
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_MoveACW], dic);
            }
        }

        /// <summary>
        /// The swing handlers write BlendDirection values following the table at the swing fields
        /// and log no statistics.
        /// </summary>
        private void OnSwingTextDirectionForwardEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(BlendDirection.Forward);
        }

        private void OnSwingTextDirectionUpEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(BlendDirection.Left);
        }

        private void OnSwingTextDirectionBackEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(BlendDirection.Back);
        }

        private void OnSwingTextDirectionDownEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(BlendDirection.Right);
        }

        /// <summary>
        /// The flow handlers write axis values by the same table as Direction but log no
        /// statistics.
        /// </summary>
        private void OnFlowDirectionRightEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Up);
        }

        private void OnFlowDirectionUpEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Right);
        }

        private void OnFlowDirectionClockwiseEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Forward);
        }

        private void OnFlowDirectionLeftEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Down);
        }

        private void OnFlowDirectionDownEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Left);
        }

        private void OnFlowDirectionAnticlockwiseEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionRotateAxis.Back);
        }

        /// <summary>
        /// The open handlers write BlendAnchor values: Center to Center, Right to Bottom, Left to
        /// Top.
        /// </summary>
        private void OnOpenDirectionCenterEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(BlendAnchor.Center);
        }

        private void OnOpenDirectionRightEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(BlendAnchor.Bottom);
        }

        private void OnOpenDirectionLeftEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(BlendAnchor.Top);
        }

        /// <summary>
        /// Strength handlers write ActionStrength by field type and log a strength statistics
        /// event.
        /// </summary>
        private void OnStrengthLowEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionStrength.Low);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistical action With specific effects (strength) [Weak]
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_EffectTiny], dic);
            }
        }

        private void OnStrengthMiddleEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionStrength.Middle);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistical action With specific effects (strength) [middle]
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_EffectMiddle], dic);
            }
        }

        private void OnStrengthHighEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionStrength.High);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistic action with specific effect (strength) [Strong]
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_EffectStrong], dic);
            }
        }

        /// <summary>
        /// Rotation handlers write an ActionAxis value and log a rotation-center statistics event.
        /// </summary>
        private void OnRotationViewEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionAxis.ActionAxis_Camera);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //A statistical action rotates around a specific point [Perspective center]
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_ViewCenter], dic);
            }
        }

        private void OnRotationLocalEvent(bool value)
        {
            if (value && !_initSelection) SetSelectionByType(ActionAxis.ActionAxis_Model);
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //A statistical action rotates around a specific point [local center]
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_ObjCenter], dic);
            }
        }

        /// <summary>
        /// Stores times = 0.5 by field name. Because the field is found by name, this writes
        /// whatever type the value has into the field called "times".
        /// </summary>
        private void OnModelStrengthHalfEvent(bool value)
        {
            if (value && !_initSelection)
            {
                SetSelectionByName("times", 0.5f);
            }
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistic action Rotate half block out and then fade out
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_HalfRotate], dic);
            }
        }

        /// <summary>
        /// Shared by the Times "once" toggle and the model-strength Circle toggle. It stores times
        /// = 1 as a boxed int.
        /// </summary>
        private void OnTimeOnceEvent(bool value)
        {
            if (value && !_initSelection)
            {
                SetSelectionByName("times", 1);
            }
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                // The two turntable template ids log the rotate event; every other type logs the
                // once event.
                if (_currentActionDatas[0].actionTemplateId.ToString() == "ActionTurntable" || _currentActionDatas[0].actionTemplateId.ToString() == "ActionVariableTurntable")
                {
                    //A statistical action whirls once
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_Rotate], dic);
                }
                else
                {
                    //The statistical action is performed once
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_Once], dic);
                }
            }
        }

        /// <summary>
        /// Stores times = 2 and logs the twice event.
        /// </summary>
        private void OnTimeTwiceEvent(bool value)
        {
            if (value && !_initSelection)
            {
                SetSelectionByName("times", 2);
            }
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //Statistic behavior performed with specific effects (number of times) [twice]
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_Twice], dic);
            }
        }

        /// <summary>
        /// Shared by both Continuous toggles. It stores times = 0, which ShowSelectEffect later
        /// reads back as Continuous.
        /// </summary>
        private void OnTimesContinusEvent(bool value)
        {
            if (value && !_initSelection)
            {
                SetSelectionByName("times", 0);
            }
            if (!_initSelection && value)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ActionName", _currentActionDatas[0].actionTemplateId.ToString());
                //A statistical action continues to perform with a specific effect (times) [persistent]
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionEffect_Text_Constant], dic);
            }
        }

        /// <summary>
        /// Acts on both switch-on and switch-off, since the bool itself is the value. With default
        /// arguments the popup closes after the change.
        /// </summary>
        private void OnOneByOneToggleEvent(bool value)
        {
            if (!_initSelection) SetSelectionByName("oneByOne", value);
        }

        /// <summary>
        /// The typed value is not used here; CountDelay re-reads the field text.
        /// </summary>
        private void OnOnebyOneInputEvent(string value)
        {
            if (!_initSelection) CountDelay(0);
        }

        /// <summary>
        /// Steps the delay by ten percent. Button clicks are not raised by the setup pass, so no
        /// _initSelection check is needed.
        /// </summary>
        private void OnOneByOneUpEvent()
        {
            CountDelay(10);
        }

        private void OnOneByOneDownEvent()
        {
            CountDelay(-10);
        }

        /// <summary>
        /// Parses the field, steps and clamps the percent, shows it and stores it as a fraction.
        /// The write passes the one-by-one toggle state as the preview flag and false for close, so
        /// the popup stays open for repeated steps and previews only when one-by-one is on.
        /// Example: "95%" with +10 gives 105, clamped to 100, stored as 1.0, and the up button is
        /// disabled.
        /// </summary>
        private void CountDelay(int value)
        {
            var str = _oneByOneInputField.text;
            int percent;
            // Text that does not parse after "%" is removed, such as an empty field or "12.5%",
            // makes the call return with nothing changed or stored.
            if (!int.TryParse(str.Replace("%", ""), out percent)) return;
            percent += value;
            // Example: "5%" with -10 gives -5, which clamps to 0 and shows "0%".
            percent = Mathf.Clamp(percent, 0, 100);
            var delay = percent / 100f;
            _oneByOneInputField.text = percent + "%";
            _oneByOneUp.interactable = percent != 100;
            _oneByOneDown.interactable = percent != 0;
            SetSelectionByName("delayPercent", delay, _oneByOneToggle.isOn, false);
        }

        /// <summary>
        /// InputField validator: returning the character accepts it, returning '\0' drops it.
        /// Digits, '-', one '.' and one '%' can pass, each under position rules.
        /// </summary>
        private char OnValidateIntegerPercentInput(string text, int pos, char ch)
        {
            // When the text already starts with '-' and the insert is at position 0, every
            // character is rejected.
            var isMinus = pos == 0 && text.Length > 0 && text[0] == '-';
            // True when the caret is at 0, when both selection ends are 0, or when a non-empty
            // selection starts or ends at 0. A '-' typed then lands at the front of the text.
            var hasSelections = _oneByOneInputField.caretPosition == 0 ||
            !(_oneByOneInputField.selectionAnchorPosition != 0 || _oneByOneInputField.selectionFocusPosition != 0) ||
            _oneByOneInputField.selectionAnchorPosition != _oneByOneInputField.selectionFocusPosition &&
            (_oneByOneInputField.selectionAnchorPosition == 0 || _oneByOneInputField.selectionFocusPosition == 0);
            if (!isMinus)
            {
                // A digit is accepted unless it would follow a '%'. Example: with "50%" and the
                // caret at the end, typing '1' is rejected.
                if (ch >= '0' && ch <= '9')
                {
                    var prevChar = text.Length > 0 && pos > 0 ? text[pos - 1] : ' ';
                    if(!(prevChar == '%'))
                    {
                        return ch;
                    }
                    
                }
                if (ch == '-' && (pos == 0 || hasSelections)) return ch;

                // A '.' is accepted only while the text has none, and then only when the preceding
                // character is at or above '0' in character order, or at the start.
                if (ch == '.' && !text.Contains("."))
                {
                    var prevChar = text.Length > 0 && pos > 0 ? text[pos - 1] : ' ';
                    if (!(prevChar < '0' || ch > '9') || prevChar == ' ')
                    {
                        return ch;
                    }
                }

                // A '%' is accepted only while the text has none, and only when the preceding
                // character is at or above '0' in character order.
                if(ch == '%' && !text.Contains("%"))
                {
                    var prevChar = text.Length > 0 && pos > 0 ? text[pos - 1] : ' ';
                    if (prevChar >= '0' && ch <= '9')
                    {
                        return ch;
                    }
                }

            }
            return '\0';
        }

        /// <summary>
        /// Returns the value that all selected actions share for the first public field of the
        /// given type in their baseParam, or null when any two differ. Actions with no baseParam or
        /// no such field are skipped, so a null result can mean "mixed" or "absent".
        /// </summary>
        private object GetSelectionByType(Type type)
        {
            object match = null;
            if (_currentActionDatas != null)
            {
                foreach (var data in _currentActionDatas)
                {
                    if (data.baseParam == null) continue;

                    foreach (var field in data.baseParam.GetType().GetFields())
                    {
                        // Matches on the exact field type, so each enum option type must appear as
                        // a field type of baseParam.
                        if (field.FieldType != type) continue;

                        if (match == null)
                        {
                            match = field.GetValue(data.baseParam);
                        }
                        else
                        {
                            // Equals compares the boxed values. Example: Low and Low match; Low
                            // and High end the search with null.
                            if (!Equals(match, field.GetValue(data.baseParam)))
                            {
                                return null;
                            }
                        }
                        // Only the first matching field of each action counts.
                        break;
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// Same as GetSelectionByType, but matches the public field by name. This lets "times",
        /// "oneByOne" and "delayPercent" be read whatever their declared type.
        /// </summary>
        private object GetSelectionByName(string fieldName)
        {
            object match = null;
            if (_currentActionDatas != null)
            {
                foreach (var data in _currentActionDatas)
                {
                    if (data.baseParam == null) continue;

                    foreach (var field in data.baseParam.GetType().GetFields())
                    {
                        if (!field.Name.Equals(fieldName)) continue;

                        if (match == null)
                        {
                            match = field.GetValue(data.baseParam);
                        }
                        else
                        {
                            if (!Equals(match, field.GetValue(data.baseParam)))
                            {
                                return null;
                            }
                        }
                        break;
                    }
                }
            }
            return match;
        }

        /// <summary>
        /// Writes the value into the first public field of type T on each selected action's
        /// baseParam. Previous values of only the actions that changed are recorded, and these go
        /// into one undo operation. Then it previews all selected actions if action is set, and
        /// closes the popup if close is set. The close happens even when the selection is empty.
        /// </summary>
        private void SetSelectionByType<T>(T value, bool action = true, bool close = true)
        {
            if (_currentActionDatas != null && _currentActionDatas.Count > 0)
            {
                var dicChangedActionDatas = new Dictionary<ActionData, object>();
                var type = typeof(T);
                _currentActionDatas.ForEach(data =>
                {
                    if (data.baseParam == null) return;
                    foreach (var field in data.baseParam.GetType().GetFields())
                    {
                        if (field.FieldType == type)
                        {
                            // The cast assumes the field holds a T, which the type match above
                            // ensures.
                            var preValue = (T)field.GetValue(data.baseParam);
                            if (!preValue.Equals(value))
                            {
                                // Only changed actions are recorded. Picking the value already
                                // stored adds no undo entry, though the preview and close still
                                // run.
                                dicChangedActionDatas[data] = preValue;
                                field.SetValue(data.baseParam, value);
                            }
                            break;
                        }
                    }
                });
                // No undo entry is made when nothing changed, or when there is no current file or
                // page.
                if (dicChangedActionDatas.Count > 0 && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    var operation = new UndoRedoActionTextEffectModify(FileManager.Instance.CurrentFile,
                        FileManager.Instance.CurrentFile.CurrentPage, dicChangedActionDatas, value, type, string.Empty);
                    UndoRedoManager.Instance.AddOperation(operation);
                }
                // PreviewAction runs on every selected action, not only on those that changed.
                if (action)
                {
                    _currentActionDatas.ForEach(EditActionControl.Instance.PreviewAction);
                }
            }
            if (close)
            {
                UIManager.Instance.Close(this);
            }
        }

        /// <summary>
        /// Name-based counterpart of SetSelectionByType, used for "times", "oneByOne" and
        /// "delayPercent". The undo operation gets a null type and the field name in place of the
        /// type.
        /// </summary>
        private void SetSelectionByName(string fieldName, object value, bool action = true, bool close = true)
        {
            if (_currentActionDatas != null && _currentActionDatas.Count > 0)
            {
                var dicChangedActionDatas = new Dictionary<ActionData, object>();
                Type type = null;
                _currentActionDatas.ForEach(data =>
                {
                    if (data.baseParam == null) return;
                    foreach (var field in data.baseParam.GetType().GetFields())
                    {
                        if (field.Name.Equals(fieldName))
                        {
                            // The previous value is compared boxed, so an int and a float with the
                            // same number are not Equal and count as a change.
                            var preValue = field.GetValue(data.baseParam);
                            if (!preValue.Equals(value))
                            {
                                dicChangedActionDatas[data] = preValue;
                                field.SetValue(data.baseParam, value);
                            }
                            break;
                        }
                    }
                });
                if (dicChangedActionDatas.Count > 0 && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    var operation = new UndoRedoActionTextEffectModify(FileManager.Instance.CurrentFile,
                        FileManager.Instance.CurrentFile.CurrentPage, dicChangedActionDatas, value, null, fieldName);
                    UndoRedoManager.Instance.AddOperation(operation);
                }
                if (action)
                {
                    _currentActionDatas.ForEach(EditActionControl.Instance.PreviewAction);
                }
            }
            if (close)
            {
                UIManager.Instance.Close(this);
            }
        }

        /// <summary>
        /// Registers this popup with ModalProxy. OnEnter calls it and OnExit undoes it.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }


        /// <summary>
        /// Fits the scroll view on screen. If its bottom edge passes the screen height, the view is
        /// shortened by the overflow and the content height is set later. Otherwise the view itself
        /// is resized later to fit the container. Example: anchored y of -300 and height 900 give
        /// bottom 1200; on a 1080 screen the view shrinks by 120.
        /// </summary>
        private void AdptVertical()
        {
            // Math.Abs assumes the view hangs down from a top anchor, so the bottom edge sits at
            // the offset plus the height.
            var bottom = Mathf.Abs((_scrollView.transform as RectTransform).anchoredPosition.y) + (_scrollView.transform as RectTransform).rect.height;

            if (bottom > Screen.height)
            {
                (_scrollView.transform as RectTransform).sizeDelta -= new Vector2(0, bottom - Screen.height);
                // Stops any earlier resize coroutine so two cannot set sizes out of order.
                if (_task != null)
                {
                    _task.Stop();
                }
                _task = Task.CreateTask(SetContentHeight());
            }
            else
            {
                if (_task != null)
                {
                    _task.Stop();
                }
                _task = Task.CreateTask(SetScrollViewHeight());
            }
        }

        /// <summary>
        /// Waits until the end of the frame before reading the container size, so it reflects the
        /// groups switched on or off during setup. It then sets the content to the container height
        /// minus 13 units scaled by ScaleRatio, which the shortened view scrolls over.
        /// </summary>
        private IEnumerator SetContentHeight()
        {
            yield return new WaitForEndOfFrame();
            _scrollView.content.sizeDelta = new Vector2(0, _containerRT.sizeDelta.y - 13 * ScreenResolutionHelper.ScaleRatio);
        }

        /// <summary>
        /// Also waits for the end of the frame. It then grows or shrinks the view by the gap to the
        /// container height, so the view equals the container height, and sets the content to the
        /// same height so nothing scrolls.
        /// </summary>
        private IEnumerator SetScrollViewHeight()
        {
            yield return new WaitForEndOfFrame();
            (_scrollView.transform as RectTransform).sizeDelta += new Vector2(0, _containerRT.sizeDelta.y - (_scrollView.transform as RectTransform).sizeDelta.y);
            _scrollView.content.sizeDelta = new Vector2(0, (_scrollView.transform as RectTransform).sizeDelta.y);
        }

    }
}
