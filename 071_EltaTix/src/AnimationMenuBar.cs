using ND3DPPTCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EltaTix.UndoRedoOperations;
using BasicOperation;
using DG.Tweening;
using GalroRo;
using PriviZo;
using Autofac;
using EltaTix.UI.ScreenAdapt;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.UI;
using GarreLor;
using EltaTix.UndoRedoOperations;
using Microsoft.Win32;


namespace EltaTix
{
    /// <summary>
    /// Menu bar panel whose subscriptions come in two lifetimes. OnInitialise adds the file, page,
    /// selection-list and action-select listeners, and OnDestroy removes them. OnEnable adds the
    /// select, deselect, clear and move listeners, and OnDisable removes them, so those react only
    /// while the panel is enabled. The add, remove, page-switch, selection-list and
    /// select/deselect/clear handlers each end in the same refresh pair, ActionOperationState then
    /// SyncActionState, and a new event source that changes selection or actions should call both
    /// in that order.
    /// </summary>
    internal class AnimationMenuBar: MenuBarBase
    {

        #region  Component
        /// <summary>
        /// Buttons are resolved once in OnInitialise by fixed hierarchy paths under "Left". A
        /// renamed or moved child makes Find return null, and the GetComponent call on it then
        /// throws, so layout edits must keep these paths intact.
        /// </summary>
        private Button btnArrowUp;
        private Button btnArrowDown;
        private Button btnArrowMore;
        private Button btnActionEffectSelection;
        private Button btnAddAction;
        private Button btnDeleteAction;
        private Button btnActionWindow;
        private Button btnClearAction;
        private Button btnMoveFront;
        private Button btnMoveBack;
        private Button btnActionPreview;
        /// <summary>
        /// Custom dropdowns whose option indices are mapped by hand to ActionStartType,
        /// ActionSpeedType and ActionSoundType in several switch statements below. The option order
        /// set in OnInitialise and SetLanguage is the contract those switches depend on.
        /// </summary>
        private CustomDropdownComponent dropdownStart;
        private CustomDropdownComponent dropdownSpeed;
        private CustomDropdownComponent dropdownSound;
        /// <summary>
        /// Icon and Label children of each dropdown. HideDropDown deactivates them when the
        /// selected actions disagree on a value, leaving the dropdown frame visible but blank, and
        /// ShowDropDown reactivates them.
        /// </summary>
        private Transform dropdownStartIcon;
        private Transform dropdownStartLabel;
        private Transform dropdownSpeedIcon;
        private Transform dropdownSpeedLabel;
        private Transform dropdownSoundIcon;
        private Transform dropdownSoundLabel;
        private ToggleGroup toggleGroup;
        /// <summary>
        /// Caption Text components. SetLanguage rewrites them from the option at the current
        /// dropdown value, so a language switch also updates the caption already on screen.
        /// </summary>
        private Text dropdownStartLabelText;
        private Text dropdownSoundLabelText;
        private Text dropdownSpeedLabelText;
        /// <summary>
        /// Scrolling content of the effect grid. Its localPosition.y is read as a row offset: row
        /// index = y / _actionContentRowHeight, rounded.
        /// </summary>
        private RectTransform _actionContent;
        /// <summary>
        /// Height of one grid cell, taken from the GridLayoutGroup cellSize at initialisation.
        /// Every row conversion divides by it, so it must be non-zero for the scroll arithmetic to
        /// yield rows.
        /// </summary>
        private float _actionContentRowHeight;
        /// <summary>
        /// One toggle per animation effect, all children of _actionContent and all wired to
        /// OnActionItemValueChanged. The GameObject names used to find them are the same strings
        /// that handler compares to pick an ActionTypeID, so a child name and both lookups must
        /// change together.
        /// </summary>
        private Toggle toggleActionItemNone;
        private Toggle toggleActionItemAppear;
        private Toggle toggleActionItemFadeIn;
        private Toggle toggleActionItemFlyIn;
        private Toggle toggleActionItemRotateMoveIn;
        private Toggle toggleActionItemToyCar;
        private Toggle toggleActionItemWheelIn;
        private Toggle toggleActionItemRotateIn;
        private Toggle toggleActionItemJumpIn;
        private Toggle toggleActionItemBlindIn;
        private Toggle toggleActionItemRhombusIn;
        private Toggle toggleActionItemCircleIn;
        private Toggle toggleActionItemBoxIn;

        private Toggle toggleActionItemGyroscope;
        private Toggle toggleActionItemEnlargeShrink;
        private Toggle toggleActionItemBoldShow;

        private Toggle toggleActionItemDisappear;
        private Toggle toggleActionItemFadeOut;
        private Toggle toggleActionItemFlyOut;
        private Toggle toggleActionItemWheelOut;
        private Toggle toggleActionItemRotateMoveOut;
        private Toggle toggleActionItemRotateOut;
        private Toggle toggleActionItemJumpOut;
        private Toggle toggleActionItemBlindsOut;
        private Toggle toggleActionItemRhombusOut;
        private Toggle toggleActionItemCircleOut;
        private Toggle toggleActionItemBoxOut;

        private Toggle toggleActionItemMoveUp;
        private Toggle toggleActionItemMoveDown;
        private Toggle toggleActionItemMoveLeft;
        private Toggle toggleActionItemMoveRight;
        private Toggle toggleActionItemMoveRightUp;
        private Toggle toggleActionItemMoveRightDown;

        /// <summary>
        /// Toggles whose visibility depends on the selected item kind (text, model or 3D) in
        /// SetMulti3DActionInteractable. EnterFade, Swing and OutFade also swap icon, tip and grid
        /// position between their text and model variants.
        /// </summary>
        private Toggle toggleActionItemEnterFade;
        private Toggle toggleActionItemOpenText;
        private Toggle toggleActionItemFlip;
        private Toggle toggleActionItemTurntable;
        private Toggle toggleActionItemVariableTurntable;
        private Toggle toggleActionItemSwing;
        private Toggle toggleActionItemTextFlowLight;
        private Toggle toggleActionItemOutFade;

        /// <summary>
        /// Layout elements of the start, speed and sound panels. They serve only as targets for
        /// hover tips in SetLanguage.
        /// </summary>
        private LayoutElement layoutElementStart;
        private LayoutElement layoutElementSpeed;
        private LayoutElement layoutElementSound;

        /// <summary>
        /// Cleared by SyncActionState while it turns toggles on and off from code.
        /// OnActionItemValueChanged ignores calls while it is false, so restoring the checked state
        /// never re-creates or deletes actions.
        /// </summary>
        private bool isToggleValueChangedResponse = true;

        /// <summary>
        /// Handle of the pending row-refresh coroutine started by OnHoriAdaptListContainer. It is
        /// kept so that a newer adapt event can stop the older refresh.
        /// </summary>
        private Task _task = null;
        #endregion

        #region enter and inˇş˝

        /// <summary>
        /// Builds the panel once: resolves every control, labels the dropdown options, registers
        /// layout adaptation and the lifetime event listeners, then syncs the controls to the
        /// current selection. The order at the end matters. ActionOperationState sets
        /// interactability, visibility and dropdown values; SyncActionState then checks the effect
        /// toggle; and SetLanguage last rewrites option texts and captions from the values just
        /// set.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();

            // The content starts at row 0, so up begins disabled and down enabled.
            // CheckArrowInteractable corrects both once items are selected and the row count is
            // known.
            btnArrowUp = transform.Find("Left/ActionListContainer/Top/ActionListPanel/OperationContainer/BtnArrowUp").GetComponent<Button>();
            btnArrowUp.interactable = false;
            btnArrowUp.onClick.AddListener(OnBtnArrowUpClick);

            btnArrowDown = transform.Find("Left/ActionListContainer/Top/ActionListPanel/OperationContainer/BtnArrowDown").GetComponent<Button>();
            btnArrowDown.interactable = true;
            btnArrowDown.onClick.AddListener(OnBtnArrowDownClick);

            btnArrowMore = transform.Find("Left/ActionListContainer/Top/ActionListPanel/OperationContainer/BtnArrowMore").GetComponent<Button>();
            btnArrowMore.onClick.AddListener(OnBtnArrowMoreClick);

            btnActionEffectSelection = transform.Find("Left/ActionOperationPanel/BtnActionEffectSelection").GetComponent<Button>();
            btnActionEffectSelection.onClick.AddListener(OnBtnActionEffectSelection);

            btnAddAction = transform.Find("Left/ActionOperationPanel/BtnAddAction").GetComponent<Button>();
            btnAddAction.onClick.AddListener(OnBtnAddAction);

            btnActionWindow = transform.Find("Left/ActionOperationPanel/BtnActionWindow").GetComponent<Button>();
            btnActionWindow.onClick.AddListener(OnBtnActionWindow);

            btnDeleteAction = transform.Find("Left/ActionOperationPanel/BtnDeleteAction").GetComponent<Button>();
            btnDeleteAction.onClick.AddListener(OnBtnDeleteActionClick);

            // The clear button sits under the delete button in the hierarchy. ActionOperationState
            // enables both from the same hasAction flag.
            btnClearAction = transform.Find("Left/ActionOperationPanel/BtnDeleteAction/BtnClearAction").GetComponent<Button>();
            btnClearAction.onClick.AddListener(OnBtnClearAction);

            btnMoveFront = transform.Find("Left/ActionSortPanel/BtnMoveFront").GetComponent<Button>();
            btnMoveFront.onClick.AddListener(OnBtnMoveFrontClick);
            btnMoveBack = transform.Find("Left/ActionSortPanel/BtnMoveBack").GetComponent<Button>();
            btnMoveBack.onClick.AddListener(OnBtnMoveBackClick);

            dropdownStart = transform.Find("Left/ActionEffectPanel/Top/StartPanel/DropdownStart").GetComponent<CustomDropdownComponent>();
            // Both the non-value-changed hook and the choose-value hook route to the same handler,
            // so the start type is applied whichever notification the custom dropdown raises. The
            // speed and sound dropdowns below are wired the same way.
            dropdownStart.AddNonValueChangedListener(OnStartValueChanged);
            dropdownStart.AddChooseValueListener(OnStartValueChanged);

            dropdownStartIcon = dropdownStart.transform.Find("Icon");
            dropdownStartLabel = dropdownStart.transform.Find("Label");
            dropdownStartLabelText = dropdownStartLabel.GetComponent<Text>();
            // Option order is fixed: index 0 is click, 1 is with previous, 2 is after previous.
            // This matches the ActionStartType switches in Instance_OnActionStartTypeChanged,
            // SetActionSelection and OnStartValueChanged. The prefab must supply at least three
            // options, or the indexer throws.
            List<Dropdown.OptionData> startOptions = dropdownStart.options;
            startOptions[0].text = MultiLanguageDef.Animation_Start_Click;
            startOptions[1].text = MultiLanguageDef.Animation_Start_WithLastAction;
            startOptions[2].text = MultiLanguageDef.Animation_Start_AfterLastAction;

            dropdownSpeed = transform.Find("Left/ActionEffectPanel/Top/SpeedPanel/DropdownSpeed").GetComponent<CustomDropdownComponent>();
            dropdownSpeed.AddNonValueChangedListener(OnSpeedValueChanged);
            dropdownSpeed.AddChooseValueListener(OnSpeedValueChanged);

            dropdownSpeedIcon = dropdownSpeed.transform.Find("Icon");
            dropdownSpeedLabel = dropdownSpeed.transform.Find("Label");
            dropdownSpeedLabelText = dropdownSpeedLabel.GetComponent<Text>();
            // Seven speed options, from index 0 (very very slow) to 6 (very fast). The speed
            // switches map exactly these indices. Speed types without an option (Auto, SlowDown,
            // Speed) leave the dropdown value untouched.
            List<Dropdown.OptionData> speedOptions = dropdownSpeed.options;
            speedOptions[0].text = MultiLanguageDef.Animation_SpeesOptions_VeryVerySlow;
            speedOptions[1].text = MultiLanguageDef.Animation_SpeesOptions_VerySlow;
            speedOptions[2].text = MultiLanguageDef.Animation_SpeesOptions_LittleSlow;
            speedOptions[3].text = MultiLanguageDef.Animation_SpeesOptions_Slow;
            speedOptions[4].text = MultiLanguageDef.Animation_SpeesOptions_Normal;
            speedOptions[5].text = MultiLanguageDef.Animation_SpeesOptions_Fast;
            speedOptions[6].text = MultiLanguageDef.Animation_SpeesOptions_VeryFast;

            dropdownSound = transform.Find("Left/ActionEffectPanel/Top/SoundPanel/DropdownSound").GetComponent<CustomDropdownComponent>();
            dropdownSound.AddNonValueChangedListener(OnSoundValueChanged);
            dropdownSound.AddChooseValueListener(OnSoundValueChanged);

            dropdownSoundIcon = dropdownSound.transform.Find("Icon");
            dropdownSoundLabel = dropdownSound.transform.Find("Label");
            dropdownSoundLabelText = dropdownSoundLabel.GetComponent<Text>();
            // Five sound options. Index 4 is the custom sound, the one choice for which
            // OnSoundValueChanged opens a file picker instead of writing the type at once.
            List<Dropdown.OptionData> soundOptions = dropdownSound.options;
            soundOptions[0].text = MultiLanguageDef.SOUND_NO_SOUND;
            soundOptions[1].text = MultiLanguageDef.SOUND_BLAST;
            soundOptions[2].text = MultiLanguageDef.SOUND_BLEED;
            soundOptions[3].text = MultiLanguageDef.SOUND_BEAT;
            soundOptions[4].text = MultiLanguageDef.SOUND_OTHER_SOUND;

            btnActionPreview = transform.Find("Left/ActionPreviewPanel/Background/BtnActionPreview").GetComponent<Button>();
            btnActionPreview.onClick.AddListener(OnBtnActionPreviewClick);

            // The ToggleGroup on the container is cleared by SyncActionState.
            // OnActionItemValueChanged reads its active toggles to learn which effect was picked.
            toggleGroup = transform.Find("Left/ActionListContainer/Top/ActionListPanel/ActionContainer").GetComponent<ToggleGroup>();
            _actionContent = transform.Find("Left/ActionListContainer/Top/ActionListPanel/ActionContainer/Viewport/Content").GetComponent<RectTransform>();
            // Row height is read once here. Later changes to the grid cell size are not picked up
            // by the row arithmetic.
            _actionContentRowHeight = _actionContent.GetComponent<GridLayoutGroup>().cellSize.y;

            // Every effect toggle is looked up by exact child name under the content.
            // OnActionItemValueChanged compares the same names as strings to choose an
            // ActionTypeID.
            toggleActionItemNone = _actionContent.Find("ActionItemNone").GetComponent<Toggle>();
            toggleActionItemNone.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemEnterFade = _actionContent.Find("ActionItemEnterFade").GetComponent<Toggle>();
            toggleActionItemEnterFade.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemSwing = _actionContent.Find("ActionItemSwing").GetComponent<Toggle>();
            toggleActionItemSwing.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemOutFade = _actionContent.Find("ActionItemOutFade").GetComponent<Toggle>();
            toggleActionItemOutFade.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemFlip = _actionContent.Find("ActionItemFlip").GetComponent<Toggle>();
            toggleActionItemFlip.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemTextFlowLight = _actionContent.Find("ActionItemTextFlowLight").GetComponent<Toggle>();
            toggleActionItemTextFlowLight.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemOpenText = _actionContent.Find("ActionItemOpenText").GetComponent<Toggle>();
            toggleActionItemOpenText.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemTurntable = _actionContent.Find("ActionItemTurntable").GetComponent<Toggle>();
            toggleActionItemTurntable.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemVariableTurntable = _actionContent.Find("ActionItemVariableTurntable").GetComponent<Toggle>();
            toggleActionItemVariableTurntable.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemAppear = _actionContent.Find("ActionItemAppear").GetComponent<Toggle>();
            toggleActionItemAppear.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemFadeIn = _actionContent.Find("ActionItemFadeIn").GetComponent<Toggle>();
            toggleActionItemFadeIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemFlyIn = _actionContent.Find("ActionItemFlyIn").GetComponent<Toggle>();
            toggleActionItemFlyIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemWheelIn = _actionContent.Find("ActionItemWheelIn").GetComponent<Toggle>();
            toggleActionItemWheelIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemRotateIn = _actionContent.Find("ActionItemRotateIn").GetComponent<Toggle>();
            toggleActionItemRotateIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemJumpIn = _actionContent.Find("ActionItemJumpIn").GetComponent<Toggle>();
            toggleActionItemJumpIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemBlindIn = _actionContent.Find("ActionItemBlindIn").GetComponent<Toggle>();
            toggleActionItemBlindIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemRhombusIn = _actionContent.Find("ActionItemRhombusIn").GetComponent<Toggle>();
            toggleActionItemRhombusIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemCircleIn = _actionContent.Find("ActionItemCircleIn").GetComponent<Toggle>();
            toggleActionItemCircleIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemBoxIn = _actionContent.Find("ActionItemBoxIn").GetComponent<Toggle>();
            toggleActionItemBoxIn.onValueChanged.AddListener(OnActionItemValueChanged);

             toggleActionItemRotateMoveIn = _actionContent.Find("ActionItemRotateMoveIn").GetComponent<Toggle>();
            toggleActionItemRotateMoveIn.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemToyCar = _actionContent.Find("ActionItemToyCar").GetComponent<Toggle>();
            toggleActionItemToyCar.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemGyroscope = _actionContent.Find("ActionItemGyroscope").GetComponent<Toggle>();
            toggleActionItemGyroscope.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemEnlargeShrink = _actionContent.Find("ActionItemEnlargeShrink").GetComponent<Toggle>();
            toggleActionItemEnlargeShrink.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemBoldShow = _actionContent.Find("ActionItemBoldShow").GetComponent<Toggle>();
            toggleActionItemBoldShow.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemDisappear = _actionContent.Find("ActionItemDisappear").GetComponent<Toggle>();
            toggleActionItemDisappear.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemFadeOut = _actionContent.Find("ActionItemFadeOut").GetComponent<Toggle>();
            toggleActionItemFadeOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemFlyOut = _actionContent.Find("ActionItemFlyOut").GetComponent<Toggle>();
            toggleActionItemFlyOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemWheelOut = _actionContent.Find("ActionItemWheelOut").GetComponent<Toggle>();
            toggleActionItemWheelOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemRotateOut = _actionContent.Find("ActionItemRotateOut").GetComponent<Toggle>();
            toggleActionItemRotateOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemJumpOut = _actionContent.Find("ActionItemJumpOut").GetComponent<Toggle>();
            toggleActionItemJumpOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemBlindsOut = _actionContent.Find("ActionItemBlindsOut").GetComponent<Toggle>();
            toggleActionItemBlindsOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemRhombusOut = _actionContent.Find("ActionItemRhombusOut").GetComponent<Toggle>();
            toggleActionItemRhombusOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemCircleOut = _actionContent.Find("ActionItemCircleOut").GetComponent<Toggle>();
            toggleActionItemCircleOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemBoxOut = _actionContent.Find("ActionItemBoxOut").GetComponent<Toggle>();
            toggleActionItemBoxOut.onValueChanged.AddListener(OnActionItemValueChanged);

             toggleActionItemRotateMoveOut = _actionContent.Find("ActionItemRotateMoveOut").GetComponent<Toggle>();
            toggleActionItemRotateMoveOut.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemMoveUp = _actionContent.Find("ActionItemMoveUp").GetComponent<Toggle>();
            toggleActionItemMoveUp.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemMoveDown = _actionContent.Find("ActionItemMoveDown").GetComponent<Toggle>();
            toggleActionItemMoveDown.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemMoveLeft = _actionContent.Find("ActionItemMoveLeft").GetComponent<Toggle>();
            toggleActionItemMoveLeft.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemMoveRight = _actionContent.Find("ActionItemMoveRight").GetComponent<Toggle>();
            toggleActionItemMoveRight.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemMoveRightUp = _actionContent.Find("ActionItemMoveRightUp").GetComponent<Toggle>();
            toggleActionItemMoveRightUp.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemMoveRightDown = _actionContent.Find("ActionItemMoveRightDown").GetComponent<Toggle>();
            toggleActionItemMoveRightDown.onValueChanged.AddListener(OnActionItemValueChanged);

            layoutElementStart = transform.Find("Left/ActionEffectPanel/Top/StartPanel").GetComponent<LayoutElement>();

            layoutElementSpeed = transform.Find("Left/ActionEffectPanel/Top/SpeedPanel").GetComponent<LayoutElement>();

            layoutElementSound = transform.Find("Left/ActionEffectPanel/Top/SoundPanel").GetComponent<LayoutElement>();

            // Adds the width-adaptation components before any listener is attached. Its
            // list-container callback can later reset the scroll position and rerun
            // ActionOperationState.
            RegeistHoriAdapt();
            // These six FileManager events, the selection-list listener and the ActionSelection
            // select event stay attached for the whole life of the object. They are removed only
            // in OnDestroy.
            SelectionManager.Instance.RegisterSelectionListChangeListener(SelectionChange);
            FileManager.Instance.OnActionAdded += Instance_OnActionAdded;
            FileManager.Instance.OnActionRemoved += Instance_OnActionRemoved;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            FileManager.Instance.OnActionStartTypeChanged += Instance_OnActionStartTypeChanged;
            FileManager.Instance.OnActionSpeedTypeChanged += Instance_OnActionSpeedTypeChanged;
            FileManager.Instance.OnActionSoundTypeChanged += Instance_OnActionSoundTypeChanged;
            DependencyInjection.Container.Resolve<ActionSelection>().OnActionSelect += OnSelectActionChanged;
            ActionOperationState();
            SyncActionState();
            SetLanguage();
        }

        /// <summary>
        /// Attaches the listeners that should fire only while the panel is enabled, then refreshes
        /// state that may have changed while it was hidden. It also initialises ActionItemManager,
        /// which OnDisable releases.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // When the resolved instance is null, the three selection events are skipped.
            // OnDisable makes the same check before detaching.
            var actionSelection = DependencyInjection.Container.Resolve<SylaTec.ActionSelection>();
            if (actionSelection != null)
            {
                actionSelection.OnActionSelect += OnSelectedItemsChanged;
                actionSelection.OnActionDeselect += OnSelectedItemsChanged;
                actionSelection.OnActionClear += OnSelectedItemsChanged;
            }
            // A move only refreshes the sort buttons, because reordering changes which actions are
            // first and last but not what is selected.
            FileManager.Instance.OnActionMoved += OnActionMovedEvent;
            ActionOperationState();
            SyncActionState();
            ActionItemManager.Instance.Initialize();
        }

        /// <summary>
        /// Reapplies every localized string: hover tips on buttons, panels and effect toggles, and
        /// option texts on the three dropdowns. Changing an option's text does not redraw the
        /// caption, so each caption is copied from the option at the dropdown's current value. With
        /// sound value 4, for example, the caption becomes the custom-sound text.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            MouseHoverTip.AddMouseHoverTip(btnActionPreview.gameObject, MultiLanguageDef.TIP_BtnActionPreview);
            MouseHoverTip.AddMouseHoverTip(btnAddAction.gameObject, MultiLanguageDef.TIP_BtnAddAction);
            MouseHoverTip.AddMouseHoverTip(btnDeleteAction.gameObject, MultiLanguageDef.TIP_BtnDeleteAction);
            MouseHoverTip.AddMouseHoverTip(btnActionWindow.gameObject, MultiLanguageDef.TIP_BtnActionWindow);

            MouseHoverTip.AddMouseHoverTip(layoutElementStart.gameObject, MultiLanguageDef.TIP_StartPanel);
            MouseHoverTip.AddMouseHoverTip(layoutElementSpeed.gameObject, MultiLanguageDef.TIP_SpeedPanel);
            MouseHoverTip.AddMouseHoverTip(layoutElementSound.gameObject, MultiLanguageDef.TIP_SoundPanel);

            MouseHoverTip.AddMouseHoverTip(btnMoveFront.gameObject, MultiLanguageDef.TIP_BtnMoveFront);
            MouseHoverTip.AddMouseHoverTip(btnMoveBack.gameObject, MultiLanguageDef.TIP_BtnMoveBack);

            MouseHoverTip.AddMouseHoverTip(btnActionEffectSelection.gameObject, MultiLanguageDef.TIP_BtnActionEffectSelection);

            MouseHoverTip.AddMouseHoverTip(toggleActionItemNone.gameObject, MultiLanguageDef.TIP_ActionItemNone);

            // EnterFade, Swing and OutFade start with their text tips.
            // ReplaceCommonActionIconAndTip switches them between model and text tips whenever the
            // selection is all 3D.
            MouseHoverTip.AddMouseHoverTip(toggleActionItemEnterFade.gameObject, MultiLanguageDef.TIP_ActionItemEnterFade_Text);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemSwing.gameObject, MultiLanguageDef.TIP_ActionItemSwing_Text);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemOpenText.gameObject, MultiLanguageDef.TIP_ActionItemOpenText);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemOutFade.gameObject, MultiLanguageDef.TIP_ActionItemOutFade_Text);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFlip.gameObject, MultiLanguageDef.TIP_ActionItemFlip);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemTextFlowLight.gameObject, MultiLanguageDef.TIP_ActionItemTextFlowLight);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemTurntable.gameObject, MultiLanguageDef.TIP_ActionItemTurntable);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemVariableTurntable.gameObject, MultiLanguageDef.TIP_ActionItemVariableTurntable);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemAppear.gameObject, MultiLanguageDef.TIP_ActionItemAppear);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFadeIn.gameObject, MultiLanguageDef.TIP_ActionItemFadeIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFlyIn.gameObject, MultiLanguageDef.TIP_ActionItemFlyIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemWheelIn.gameObject, MultiLanguageDef.TIP_ActionItemWheelIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRotateIn.gameObject, MultiLanguageDef.TIP_ActionItemRotateIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemJumpIn.gameObject, MultiLanguageDef.TIP_ActionItemJumpIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBlindIn.gameObject, MultiLanguageDef.TIP_ActionItemBlindIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRhombusIn.gameObject, MultiLanguageDef.TIP_ActionItemRhombusIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemCircleIn.gameObject, MultiLanguageDef.TIP_ActionItemCircleIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBoxIn.gameObject, MultiLanguageDef.TIP_ActionItemBoxIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRotateMoveIn.gameObject, MultiLanguageDef.TIP_ActionItemRotateMoveIn);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemToyCar.gameObject, MultiLanguageDef.TIP_ActionItemToyCar);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemGyroscope.gameObject, MultiLanguageDef.TIP_ActionItemGyroscope);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemEnlargeShrink.gameObject, MultiLanguageDef.TIP_ActionItemEnlargeShrink);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBoldShow.gameObject, MultiLanguageDef.TIP_ActionItemBoldShow);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemDisappear.gameObject, MultiLanguageDef.TIP_ActionItemDisappear);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFadeOut.gameObject, MultiLanguageDef.TIP_ActionItemFadeOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFlyOut.gameObject, MultiLanguageDef.TIP_ActionItemFlyOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemWheelOut.gameObject, MultiLanguageDef.TIP_ActionItemWheelOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRotateOut.gameObject, MultiLanguageDef.TIP_ActionItemRotateOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemJumpOut.gameObject, MultiLanguageDef.TIP_ActionItemJumpOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBlindsOut.gameObject, MultiLanguageDef.TIP_ActionItemBlindsOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRhombusOut.gameObject, MultiLanguageDef.TIP_ActionItemRhombusOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemCircleOut.gameObject, MultiLanguageDef.TIP_ActionItemCircleOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBoxOut.gameObject, MultiLanguageDef.TIP_ActionItemBoxOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRotateMoveOut.gameObject, MultiLanguageDef.TIP_ActionItemRotateMoveOut);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveUp.gameObject, MultiLanguageDef.TIP_ActionItemMoveUp);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveDown.gameObject, MultiLanguageDef.TIP_ActionItemMoveDown);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveLeft.gameObject, MultiLanguageDef.TIP_ActionItemMoveLeft);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveRight.gameObject, MultiLanguageDef.TIP_ActionItemMoveRight);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveRightUp.gameObject, MultiLanguageDef.TIP_ActionItemMoveRightUp);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveRightDown.gameObject, MultiLanguageDef.TIP_ActionItemMoveRightDown);

            // Same option layout as in OnInitialise, repeated so that option texts follow a
            // language change.
            List<Dropdown.OptionData> startOptions = dropdownStart.options;
            startOptions[0].text = MultiLanguageDef.Animation_Start_Click;
            startOptions[1].text = MultiLanguageDef.Animation_Start_WithLastAction;
            startOptions[2].text = MultiLanguageDef.Animation_Start_AfterLastAction;
            if (dropdownStartLabelText != null)
            {
                dropdownStartLabelText.text = startOptions[dropdownStart.value].text;
            }
            List<Dropdown.OptionData> speedOptions = dropdownSpeed.options;
            speedOptions[0].text = MultiLanguageDef.Animation_SpeesOptions_VeryVerySlow;
            speedOptions[1].text = MultiLanguageDef.Animation_SpeesOptions_VerySlow;
            speedOptions[2].text = MultiLanguageDef.Animation_SpeesOptions_LittleSlow;
            speedOptions[3].text = MultiLanguageDef.Animation_SpeesOptions_Slow;
            speedOptions[4].text = MultiLanguageDef.Animation_SpeesOptions_Normal;
            speedOptions[5].text = MultiLanguageDef.Animation_SpeesOptions_Fast;
            speedOptions[6].text = MultiLanguageDef.Animation_SpeesOptions_VeryFast;
            if (dropdownSpeedLabelText != null)
            {
                dropdownSpeedLabelText.text = speedOptions[dropdownSpeed.value].text;
            }

            List<Dropdown.OptionData> soundOptions = dropdownSound.options;
            soundOptions[0].text = MultiLanguageDef.SOUND_NO_SOUND;
            soundOptions[1].text = MultiLanguageDef.SOUND_BLAST;
            soundOptions[2].text = MultiLanguageDef.SOUND_BLEED;
            soundOptions[3].text = MultiLanguageDef.SOUND_BEAT;
            soundOptions[4].text = MultiLanguageDef.SOUND_OTHER_SOUND;
            if (dropdownSoundLabelText != null)
            {
                dropdownSoundLabelText.text = soundOptions[dropdownSound.value].text;
            }

        }

        /// <summary>
        /// Mirrors OnEnable. It detaches the enabled-only listeners and releases ActionItemManager,
        /// leaving the lifetime listeners from OnInitialise attached.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            var actionSelection = DependencyInjection.Container.Resolve<SylaTec.ActionSelection>();
            if (actionSelection != null)
            {
                actionSelection.OnActionSelect -= OnSelectedItemsChanged;
                actionSelection.OnActionDeselect -= OnSelectedItemsChanged;
                actionSelection.OnActionClear -= OnSelectedItemsChanged;
            }
            FileManager.Instance.OnActionMoved -= OnActionMovedEvent;
            ActionItemManager.Instance.Release();
        }

        /// <summary>
        /// Detaches exactly the listeners OnInitialise attached. The two sets must stay in step, or
        /// a destroyed panel keeps receiving FileManager and selection events.
        /// </summary>
        private void OnDestroy()
        {
            SelectionManager.Instance.RemoveSelectionLister(this.SelectionChange);
            FileManager.Instance.OnActionAdded -= Instance_OnActionAdded;
            FileManager.Instance.OnActionRemoved -= Instance_OnActionRemoved;
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            FileManager.Instance.OnActionStartTypeChanged -= Instance_OnActionStartTypeChanged;
            FileManager.Instance.OnActionSpeedTypeChanged -= Instance_OnActionSpeedTypeChanged;
            FileManager.Instance.OnActionSoundTypeChanged -= Instance_OnActionSoundTypeChanged;
            DependencyInjection.Container.Resolve<ActionSelection>().OnActionSelect -= OnSelectActionChanged;
        }

        #endregion

        #region commdpen
        /// <summary>
        /// Sets the sort buttons from the action-select event alone. Any non-null list first
        /// enables both. A single selection then disables move-back at the last page position and
        /// move-front at the first. With four actions on the page and the one at index 3 selected,
        /// only move-front stays enabled. Multi-selections keep both enabled here;
        /// SetSortInteractable refines them later.
        /// </summary>
        private void OnSelectActionChanged(object sender, SylaTec.ActionSelectionEventArgs e)
        {
            List<ActionData> actions = e.Actions;
            if (actions != null)
            {
                btnMoveFront.interactable = true;
                btnMoveBack.interactable = true;
                if (actions.Count == 1)
                {
                    // IndexOf on the page list gives the position for the first/last tests. An
                    // action not on the page yields -1, which matches the last-index test only
                    // when the page is empty.
                    int curIndex = FileManager.Instance.CurrentFile.CurrentPage.Actions.IndexOf(actions[0]);
                    int actionNum = FileManager.Instance.CurrentFile.CurrentPage.Actions.Count;
                    if (curIndex == actionNum - 1)
                    {
                        btnMoveBack.interactable = false;
                    }
                    if (curIndex == 0)
                    {
                        btnMoveFront.interactable = false;
                    }
                }
            }
        }
        /// <summary>
        /// Reacts to a sound-type change only on the current file and page, and only when the event
        /// carries actions. If every action shares one sound type, the dropdown moves to that
        /// type's option and the caption is shown. If the types differ, the caption is hidden so
        /// the dropdown reads blank.
        /// </summary>
        private void Instance_OnActionSoundTypeChanged(object sender, ActionSoundTypeChangeEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (e.Page == FileManager.Instance.CurrentFile.CurrentPage)
                {
                    if (e.Actions != null && e.Actions.Count > 0)
                    {
                        bool isSame = true;
                        // The first action's sound type is the reference. The loop stops at the
                        // first action that differs.
                        ActionSoundType type = e.Actions[0].soundType;
                        for (int i = 1; i < e.Actions.Count; i++)
                        {
                            if (type != e.Actions[i].soundType)
                            {
                                isSame = false;
                                break;
                            }
                        }
                        if (isSame)
                        {
                            int dropDownValue = -1;
                            switch (type)
                            {
                                case ActionSoundType.None:
                                    dropDownValue = 0;
                                    break;
                                case ActionSoundType.Explode:
                                    dropDownValue = 1;
                                    break;
                                case ActionSoundType.Suction:
                                    dropDownValue = 2;
                                    break;
                                case ActionSoundType.Hammer:
                                    dropDownValue = 3;
                                    break;
                                case ActionSoundType.Custom:
                                    dropDownValue = 4;
                                    break;
                                default:
                                    // A sound type outside the five mapped members throws. A new
                                    // ActionSoundType member therefore needs a dropdown option and
                                    // a case here and in SetActionSelection.
                                    throw new ArgumentOutOfRangeException();
                            }
                            if (dropDownValue >= 0)
                            {
                                // _isAutoSetSound is raised only when the value actually changes.
                                // It tells OnSoundValueChanged that the change came from code, so
                                // landing on Custom here does not open the file picker. The
                                // handler lowers the flag again at its end.
                                if (dropdownSound.value != dropDownValue)
                                {
                                    _isAutoSetSound = true;
                                    dropdownSound.value = dropDownValue;
                                }
                            }
                            ShowDropDown(type);
                        }
                        else
                        {
                            HideDropDown(type);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for speed. Auto, SlowDown and Speed have no option, so dropDownValue stays
        /// -1 and the dropdown keeps its previous value while the caption is still shown. For
        /// example, all actions Fast sets value 5; a mix of Fast and Slow hides the caption.
        /// </summary>
        private void Instance_OnActionSpeedTypeChanged(object sender, ActionSpeedTypeChangeEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (e.Page == FileManager.Instance.CurrentFile.CurrentPage)
                {
                    if (e.Actions != null && e.Actions.Count > 0)
                    {
                        bool isSame = true;
                        ActionSpeedType type = e.Actions[0].speedType;
                        for (int i = 1; i < e.Actions.Count; i++)
                        {
                            if (type != e.Actions[i].speedType)
                            {
                                isSame = false;
                                break;
                            }
                        }
                        if (isSame)
                        {
                            int dropDownValue = -1;
                            switch (type)
                            {
                                case ActionSpeedType.Auto:
                                    break;
                                case ActionSpeedType.VeryVerySlow:
                                    dropDownValue = 0;
                                    break;
                                case ActionSpeedType.VerySlow:
                                    dropDownValue = 1;
                                    break;
                                case ActionSpeedType.LittleSlow:
                                    dropDownValue = 2;
                                    break;
                                case ActionSpeedType.Slow:
                                    dropDownValue = 3;
                                    break;
                                case ActionSpeedType.Normal:
                                    dropDownValue = 4;
                                    break;
                                case ActionSpeedType.Fast:
                                    dropDownValue = 5;
                                    break;
                                case ActionSpeedType.VeryFast:
                                    dropDownValue = 6;
                                    break;
                                case ActionSpeedType.SlowDown:
                                    break;
                                case ActionSpeedType.Speed:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                            if (dropDownValue >= 0)
                                dropdownSpeed.value = dropDownValue;
                            ShowDropDown(type);
                        }
                        else
                        {
                            HideDropDown(type);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for the start type. Auto has no option and leaves the dropdown value as it
        /// was; SingleClick, WithPrevious and AfterPrevious map to 0, 1 and 2.
        /// </summary>
        private void Instance_OnActionStartTypeChanged(object sender, ActionStartTypeChangeEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (e.Page == FileManager.Instance.CurrentFile.CurrentPage)
                {
                    if (e.Actions != null && e.Actions.Count > 0)
                    {
                        bool isSame = true;
                        ActionStartType type = e.Actions[0].startType;
                        for (int i = 1; i < e.Actions.Count; i++)
                        {
                            if (type != e.Actions[i].startType)
                            {
                                isSame = false;
                                break;
                            }
                        }
                        if (isSame)
                        {
                            int dropDownValue = -1;
                            switch (type)
                            {
                                case ActionStartType.Auto:
                                    break;
                                case ActionStartType.SingleClick:
                                    dropDownValue = 0;
                                    break;
                                case ActionStartType.WithPrevious:
                                    dropDownValue = 1;
                                    break;
                                case ActionStartType.AfterPrevious:
                                    dropDownValue = 2;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                            if (dropDownValue >= 0)
                            {
                                dropdownStart.value = dropDownValue;
                            }
                            ShowDropDown(type);
                        }
                        else
                        {
                            HideDropDown(type);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adding, removing and switching pages can all change which items carry actions. Each of
        /// these handlers therefore reruns the full refresh: interactability first, then the
        /// checked toggle.
        /// </summary>
        private void Instance_OnActionRemoved(object sender, ActionRemovedEventArgs e)
        {
            ActionOperationState();
            SyncActionState();
        }

        private void Instance_OnActionAdded(object sender, ActionAddEventArgs e)
        {
            ActionOperationState();
            SyncActionState();
        }
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            ActionOperationState();
            SyncActionState();
        }
        /// <summary>
        /// Fired by SelectionManager when the selected item list changes. It runs the same refresh
        /// as the document events.
        /// </summary>
        private void SelectionChange(object sender, EventArgs args)
        {
            ActionOperationState();
            SyncActionState();
        }
        /// <summary>
        /// Converts the content's vertical offset to a row by dividing by the row height and
        /// rounding. With a row height of 40 and y of 82, 82 / 40 = 2.05, which rounds to row 2.
        /// </summary>
        private int GetCurActionContentRowIndex()
        {
            return Mathf.RoundToInt(_actionContent.localPosition.y / _actionContentRowHeight);
        }

        /// <summary>
        /// Uses the absolute value, so a toggle placed below the top of the content (with a
        /// negative y) still yields a non-negative row. A toggle at y -120 with rows of 40 sits in
        /// row 3.
        /// </summary>
        private int GetActionContentRowIndex(float y)
        {
            return Mathf.RoundToInt(Mathf.Abs(y) / _actionContentRowHeight);
        }
        /// <summary>
        /// Moves the content by whole rows until its row index equals the target. The target is
        /// clamped first. When the content has zero rows, Mathf.Clamp(n, 0, -1) returns -1 and the
        /// method returns without moving. Example: current row 1, target 3, row height 40 shifts y
        /// by (3 - 1) * 40 = 80.
        /// </summary>
        private void ActionContentMoveToIndex(int index)
        {
            index = CheckContentIndex(index);
            if (index < 0)
                return;
            int curIndex = GetCurActionContentRowIndex();
            if (index == curIndex)
                return;
            // localPosition is a Vector3 property, so += reads the vector, adds the offset and
            // writes it back whole, leaving x and z unchanged.
            _actionContent.localPosition += new Vector3(0, (index - curIndex) * _actionContentRowHeight, 0);
        }
        /// <summary>
        /// Clamps to the valid rows 0..count-1. With 5 rows, a request for 7 becomes 4 and a
        /// request for -1 becomes 0.
        /// </summary>
        private int CheckContentIndex(int num)
        {
            return Mathf.Clamp(num, 0, GetActionContentRowCount() - 1);
        }
        /// <summary>
        /// Row count is the content height divided by the row height, rounded. Content 200 high
        /// with rows of 40 has 5 rows.
        /// </summary>
        private int GetActionContentRowCount()
        {
            return Mathf.RoundToInt(_actionContent.rect.height / _actionContentRowHeight);
        }

        /// <summary>
        /// Central interactability pass. Controls open up only when at least one item is selected
        /// and the current AI instance is not among them; otherwise every button, dropdown and
        /// effect toggle is disabled and the toggles are switched off. In the enabled case, add,
        /// more and the toggles are enabled, while effect selection, delete, clear and the three
        /// dropdowns depend on the selected actions. The tail runs in both cases:
        /// MultiSelectBehaviour visuals are refreshed, then preview, sort buttons and dropdown
        /// values are recomputed.
        /// </summary>
        private void ActionOperationState()
        {
            List<BaseInstance> items;
            List<ActionData> actions;
            ActionHelper.GetSelectedActionsAndItems(out actions, out items);

            // Null or empty item lists, and any selection that includes
            // AIManager.Instance.CurrentAI, send the panel to the fully disabled branch.
            if (items != null && items.Count > 0 && !items.Contains(AIManager.Instance.CurrentAI))
            {
                // Arrow buttons follow the current scroll row, not the selection.
                CheckArrowInteractable();

                SetToggleGrpupInteractable(_actionContent, true);
                btnArrowMore.interactable = true;
                btnAddAction.interactable = true;
                // Shows or hides the effects that apply only to text, images or models, according
                // to the kind of the selected items.
                SetMulti3DActionInteractable();
                SettMulti2DActionInteractable();

                bool hasAction;
                bool hasSameAction;
                string curActionTemplateId;
                // hasAction is true for a non-empty list. hasSameAction is true when all selected
                // actions share one template id, and curActionTemplateId holds that id.
                CheckAction(actions, out hasAction, out hasSameAction, out curActionTemplateId);

                // The effect-selection button needs one shared template that ActionEffectHelper
                // reports as having selectable effects. Enum.Parse turns the stored template id
                // back into an ActionTypeID and throws if the id is not a member name.
                btnActionEffectSelection.interactable = hasSameAction && !string.IsNullOrEmpty(curActionTemplateId) && ActionEffectHelper.HasEffectSelection((ActionTypeID)Enum.Parse(typeof(ActionTypeID), curActionTemplateId));
                btnDeleteAction.interactable = hasAction;
                btnClearAction.interactable = hasAction;

                // Dropdowns are usable only when at least one action is selected. Items that carry
                // no actions leave them disabled.
                dropdownStart.interactable = hasAction;
                dropdownSpeed.interactable = hasAction;
                dropdownSound.interactable = hasAction;
            }
            else
            {
                btnArrowUp.interactable = false;
                btnArrowDown.interactable = false;
                btnArrowMore.interactable = false;
                btnActionEffectSelection.interactable = false;
                btnAddAction.interactable = false;
                btnDeleteAction.interactable = false;
                btnClearAction.interactable = false;
                // Passing false also switches every affected toggle off inside
                // SetToggleGrpupInteractable.
                SetToggleGrpupInteractable(_actionContent, false);
                dropdownStart.interactable = false;
                dropdownSpeed.interactable = false;
                dropdownSound.interactable = false;
            }
            // btnActionWindow is not changed above, but its MultiSelectBehaviour visuals are still
            // refreshed with the others.
            RefreshMultiSelectBehaviour(btnActionWindow);
            RefreshMultiSelectBehaviour(btnActionEffectSelection);
            RefreshMultiSelectBehaviour(btnAddAction);
            RefreshMultiSelectBehaviour(btnDeleteAction);

            RefreshMultiSelectBehaviour(dropdownStart);
            RefreshMultiSelectBehaviour(dropdownSpeed);
            RefreshMultiSelectBehaviour(dropdownSound);

            // These run in both branches, so preview, sort buttons and dropdown values are
            // recomputed even when the panel is disabled.
            SetPreviewInteractable();
            SetSortInteractable();
            SetActionSelection();
        }

        /// <summary>
        /// Compares template ids across the actions. The first non-empty id becomes the reference,
        /// and the first later mismatch stops the loop with hasSameAction false. For ids FlyIn,
        /// FlyIn, FadeIn the result is hasAction true, hasSameAction false, id FlyIn. A null or
        /// empty list yields hasAction false, hasSameAction true and an empty id. Empty ids before
        /// the reference are skipped, but an empty id after it counts as a mismatch.
        /// </summary>
        private void CheckAction(List<ActionData> actionDatas, out bool hasAction, out bool hasSameAction, out string curActionTemplateId)
        {
            hasAction = actionDatas != null && actionDatas.Count > 0;
            hasSameAction = true;
            curActionTemplateId = string.Empty;
            if (actionDatas != null)
            {
                foreach (var actionData in actionDatas)
                {
                    if (string.IsNullOrEmpty(curActionTemplateId))
                    {
                        curActionTemplateId = actionData.actionTemplateId;
                    }
                    else if (!curActionTemplateId.Equals(actionData.actionTemplateId))
                    {
                        hasSameAction = false;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Preview depends on the page, not the selection. It is enabled whenever the current page
        /// holds at least one action.
        /// </summary>
        private void SetPreviewInteractable()
        {
            bool interactable = false;
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                var actions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                if (actions != null && actions.Count > 0)
                {
                    interactable = true;
                }
            }
            btnActionPreview.interactable = interactable;

            RefreshMultiSelectBehaviour(btnActionPreview);
        }

        /// <summary>
        /// Move-front is enabled when the page has more than one action and the first page action
        /// is not selected; move-back likewise for the last. On a page A, B, C with B selected,
        /// both are enabled. With A and C selected, both are disabled. With no selection, both are
        /// disabled.
        /// </summary>
        private void SetSortInteractable()
        {
            bool hasAction = false;
            bool isFirsItemSelected = false;
            bool isLastItemSelected = false;
            var actions = ActionHelper.GetSelectedActions();
            if (actions != null && actions.Count > 0)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    var items = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                    if (items != null && items.Count > 0)
                    {
                        // With a single action on the page, hasAction stays false and both sort
                        // buttons stay disabled, since there is nowhere to move it.
                        hasAction = items.Count > 1;
                        isFirsItemSelected = actions.Contains(items[0]);
                        isLastItemSelected = actions.Contains(items[items.Count - 1]);
                    }
                }
            }
            btnMoveFront.interactable = hasAction && !isFirsItemSelected;
            btnMoveBack.interactable = hasAction && !isLastItemSelected;

            RefreshMultiSelectBehaviour(btnMoveFront);
            RefreshMultiSelectBehaviour(btnMoveBack);
        }

        /// <summary>
        /// After interactable changes, each MultiSelectBehaviour on the control recomputes its
        /// look. An empty component array is skipped by the length check.
        /// </summary>
        private void RefreshMultiSelectBehaviour(MonoBehaviour monoBehaviour)
        {
            var multiSelectBehaviours = monoBehaviour.GetComponents<MultiSelectBehaviour>();
            if (multiSelectBehaviours != null && multiSelectBehaviours.Length != 0)
            {
                for (int i = 0; i < multiSelectBehaviours.Length; i++)
                {
                    multiSelectBehaviours[i].RefreshSelectionState();
                }
            }
        }

        /// <summary>
        /// Aggregates start, speed and sound over the selected actions, then sets each dropdown or
        /// blanks it. Auto (for start and speed) and the enum default (for sound) mean "nothing
        /// seen yet", so an action holding that value is absorbed while no other value has
        /// appeared. Start types Auto, SingleClick count as the same (SingleClick), while
        /// SingleClick, Auto count as different. Values are mapped to option indices by the same
        /// tables as the FileManager change handlers. Nothing happens when no action is selected.
        /// </summary>
        void SetActionSelection()
        {
            var actions = ActionHelper.GetSelectedActions();
            if (actions != null && actions.Count > 0)
            {
                #region StartType
                bool isSameStartType = true;
                ActionStartType startType = ActionStartType.Auto;
                #endregion
                #region SpeedType
                bool isSameSpeedType = true;
                ActionSpeedType speedType = ActionSpeedType.Auto;
                #endregion
                #region SoundType
                bool isSameSoundType = true;
                ActionSoundType soundType = default(ActionSoundType);
                #endregion
                foreach (var action in actions)
                {
                    #region Start
                    if (startType == ActionStartType.Auto)
                        startType = action.startType;
                    else
                    {
                        if (startType != action.startType)
                            isSameStartType = false;
                    }
                    #endregion
                    #region Speed
                    if (speedType == ActionSpeedType.Auto)
                        speedType = action.speedType;
                    else
                    {
                        if (speedType != action.speedType)
                            isSameSpeedType = false;
                    }
                    #endregion
                    #region Sound
                    if (soundType == default(ActionSoundType))
                        soundType = action.soundType;
                    else
                    {
                        if (soundType != action.soundType)
                            isSameSoundType = false;
                    }
                    #endregion
                }
                if (isSameStartType)
                {
                    int dropDownValue = -1;
                    switch (startType)
                    {
                        case ActionStartType.Auto:
                            break;
                        case ActionStartType.SingleClick:
                            dropDownValue = 0;
                            break;
                        case ActionStartType.WithPrevious:
                            dropDownValue = 1;
                            break;
                        case ActionStartType.AfterPrevious:
                            dropDownValue = 2;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    // Auto maps to -1, so the dropdown keeps its old value while ShowDropDown
                    // below still shows the caption.
                    if (dropDownValue >= 0)
                        dropdownStart.value = dropDownValue;

                    ShowDropDown(startType);
                }
                else
                {
                    HideDropDown(startType);
                }

                if (isSameSpeedType)
                {
                    int dropDownValue = -1;
                    switch (speedType)
                    {
                        case ActionSpeedType.Auto:
                            break;
                        case ActionSpeedType.VeryVerySlow:
                            dropDownValue = 0;
                            break;
                        case ActionSpeedType.VerySlow:
                            dropDownValue = 1;
                            break;
                        case ActionSpeedType.LittleSlow:
                            dropDownValue = 2;
                            break;
                        case ActionSpeedType.Slow:
                            dropDownValue = 3;
                            break;
                        case ActionSpeedType.Normal:
                            dropDownValue = 4;
                            break;
                        case ActionSpeedType.Fast:
                            dropDownValue = 5;
                            break;
                        case ActionSpeedType.VeryFast:
                            dropDownValue = 6;
                            break;
                        case ActionSpeedType.SlowDown:
                            break;
                        case ActionSpeedType.Speed:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    if (dropDownValue >= 0)
                        dropdownSpeed.value = dropDownValue;

                    ShowDropDown(speedType);
                }
                else
                {
                    HideDropDown(speedType);
                }

                if (isSameSoundType)
                {
                    int dropDownValue = -1;
                    switch (soundType)
                    {
                        case ActionSoundType.None:
                            dropDownValue = 0;
                            break;
                        case ActionSoundType.Explode:
                            dropDownValue = 1;
                            break;
                        case ActionSoundType.Suction:
                            dropDownValue = 2;
                            break;
                        case ActionSoundType.Hammer:
                            dropDownValue = 3;
                            break;
                        case ActionSoundType.Custom:
                            dropDownValue = 4;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    // As in the change handler, the flag marks this write as coming from code, so
                    // a shared Custom sound does not open the file picker when the dropdown value
                    // moves.
                    if (dropDownValue >= 0)
                    {
                        if (dropdownSound.value != dropDownValue)
                        {
                            _isAutoSetSound = true;
                            dropdownSound.value = dropDownValue;
                        }
                    }

                    ShowDropDown(soundType);
                }
                else
                {
                    HideDropDown(soundType);
                }
            }
        }

        // Hide drop down when action type are not same in selectActions
        private void HideDropDown(object type)
        {
            // The argument is boxed and dispatched by its enum type, so passing a start, speed or
            // sound type picks that dropdown's icon and label. Any other type does nothing.
            if (type is ActionStartType)
            {
                dropdownStartIcon.gameObject.SetActive(false);
                dropdownStartLabel.gameObject.SetActive(false);
            }
            else if (type is ActionSpeedType)
            {
                dropdownSpeedIcon.gameObject.SetActive(false);
                dropdownSpeedLabel.gameObject.SetActive(false);
            }
            else if (type is ActionSoundType)
            {
                dropdownSoundIcon.gameObject.SetActive(false);
                dropdownSoundLabel.gameObject.SetActive(false);
            }
        }
        // Show drop down when action type are same in selectActions
        private void ShowDropDown(object type)
        {
            // Counterpart of HideDropDown. It runs when all selected actions share the value, and
            // when the user has just chosen one, so a previously blank dropdown shows its caption
            // again.
            if (type is ActionStartType)
            {
                dropdownStartIcon.gameObject.SetActive(true);
                dropdownStartLabel.gameObject.SetActive(true);
            }
            else if (type is ActionSpeedType)
            {
                dropdownSpeedIcon.gameObject.SetActive(true);
                dropdownSpeedLabel.gameObject.SetActive(true);
            }
            else if (type is ActionSoundType)
            {
                dropdownSoundIcon.gameObject.SetActive(true);
                dropdownSoundLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows kind-specific effects according to SelectedActionStatus: enter and out fade only
        /// for all-3D selections, swing for text-only or model-only selections, open text, flow
        /// light and flip for text only, and the two turntables for models only. A null status
        /// changes nothing and the previous visibility remains. For all-3D selections, the
        /// effect-selection icon and the shared toggles are switched to their model or text
        /// variants.
        /// </summary>
        private void SetMulti3DActionInteractable()
        {
            SelectedActionStatus actionStatus = ActionHelper.GetSelectedActionStatus();
            if (actionStatus == null)
            {
                return;
            }

            toggleActionItemEnterFade.gameObject.SetActive(actionStatus.Only3D);
            toggleActionItemOutFade.gameObject.SetActive(actionStatus.Only3D);
            toggleActionItemSwing.gameObject.SetActive(actionStatus.OnlyText || actionStatus.OnlyModel);
            toggleActionItemOpenText.gameObject.SetActive(actionStatus.OnlyText);
            toggleActionItemTextFlowLight.gameObject.SetActive(actionStatus.OnlyText);
            toggleActionItemFlip.gameObject.SetActive(actionStatus.OnlyText);
            toggleActionItemTurntable.gameObject.SetActive(actionStatus.OnlyModel);
            toggleActionItemVariableTurntable.gameObject.SetActive(actionStatus.OnlyModel);
            if (actionStatus.Only3D)
            {
                ReplaceEffectIcon(actionStatus.OnlyModel);
                ReplaceCommonActionIconAndTip(actionStatus.OnlyModel);
            }
        }
        /// <summary>
        /// Switches the three effects shared by text and models between their two variants: hover
        /// tip, position in the grid, icon and disabled sprite. SetSiblingIndex reorders the grid
        /// cells. For models the order from index 1 becomes EnterFade, Turntable,
        /// VariableTurntable, Swing, OutFade; for text it becomes EnterFade, Flip, Swing, OpenText,
        /// TextFlowLight, OutFade. Row positions read later by UpdateActionItemPos follow this
        /// order.
        /// </summary>
        private void ReplaceCommonActionIconAndTip(bool onlyModel)
        {
            if (onlyModel)
            {
                MouseHoverTip.AddMouseHoverTip(toggleActionItemEnterFade.gameObject, MultiLanguageDef.TIP_ActionItemEnterFade_Model);
                MouseHoverTip.AddMouseHoverTip(toggleActionItemOutFade.gameObject, MultiLanguageDef.TIP_ActionItemOutFade_Model);
                MouseHoverTip.AddMouseHoverTip(toggleActionItemSwing.gameObject, MultiLanguageDef.TIP_ActionItemSwing_Model);
            }
            else
            {
                MouseHoverTip.AddMouseHoverTip(toggleActionItemEnterFade.gameObject, MultiLanguageDef.TIP_ActionItemEnterFade_Text);
                MouseHoverTip.AddMouseHoverTip(toggleActionItemOutFade.gameObject, MultiLanguageDef.TIP_ActionItemOutFade_Text);
                MouseHoverTip.AddMouseHoverTip(toggleActionItemSwing.gameObject, MultiLanguageDef.TIP_ActionItemSwing_Text);
            }
            if (onlyModel)
            {
                toggleActionItemEnterFade.transform.SetSiblingIndex(1);
                toggleActionItemTurntable.transform.SetSiblingIndex(2);
                toggleActionItemVariableTurntable.transform.SetSiblingIndex(3);
                toggleActionItemSwing.transform.SetSiblingIndex(4);
                toggleActionItemOutFade.transform.SetSiblingIndex(5);
            }
            else
            {
                toggleActionItemEnterFade.transform.SetSiblingIndex(1);
                toggleActionItemFlip.transform.SetSiblingIndex(2);
                toggleActionItemSwing.transform.SetSiblingIndex(3);
                toggleActionItemOpenText.transform.SetSiblingIndex(4);
                toggleActionItemTextFlowLight.transform.SetSiblingIndex(5);
                toggleActionItemOutFade.transform.SetSiblingIndex(6);
            }
            // Each base image name goes through ExtendActionHelper.CheckImageName with the model
            // flag before loading. The Normal names become the Icon images and the Disable names
            // the toggles' disabled sprites.
            string enterImageNorName = ExtendActionHelper.CheckImageName(onlyModel, "Action_Item_Enter_Fade_Normal");
            string enterImageDisName = ExtendActionHelper.CheckImageName(onlyModel, "Action_Item_Enter_Fade_Disable");
            string outImageNorName = ExtendActionHelper.CheckImageName(onlyModel, "Action_Item_Out_Fade_Normal");
            string outImageDisName = ExtendActionHelper.CheckImageName(onlyModel, "Action_Item_Out_Fade_Disable");
            string swingImageNorName = ExtendActionHelper.CheckImageName(onlyModel, "Action_Item_Swing_Normal");
            string swingImageDisName = ExtendActionHelper.CheckImageName(onlyModel, "Action_Item_Swing_Disable");
            ActionHelper.ReplaceActionIcon(toggleActionItemEnterFade.transform.Find("Icon").GetComponent<Image>(), enterImageNorName);
            ActionHelper.ReplaceActionIcon(toggleActionItemOutFade.transform.Find("Icon").GetComponent<Image>(), outImageNorName);
            ActionHelper.ReplaceActionIcon(toggleActionItemSwing.transform.Find("Icon").GetComponent<Image>(), swingImageNorName);
            // SpriteState is a struct, so each assignment to a toggle copies it, and reusing
            // disableState for the next toggle leaves earlier toggles unchanged. Only
            // disabledSprite is set; the other sprites stay unset.
            SpriteState disableState = new SpriteState();
            disableState.disabledSprite = ActionHelper.GetActionIcon(enterImageDisName);
            toggleActionItemEnterFade.spriteState = disableState;
            disableState.disabledSprite = ActionHelper.GetActionIcon(outImageDisName);
            toggleActionItemOutFade.spriteState = disableState;
            disableState.disabledSprite = ActionHelper.GetActionIcon(swingImageDisName);
            toggleActionItemSwing.spriteState = disableState;
        }
        /// <summary>
        /// Swaps the effect-selection button's sprites for the model or text variant. Only
        /// MultiSelectBehaviours using sprite swap are touched, and only the first entry of their
        /// sprite-state array: normal, highlighted and pressed get the same Normal sprite, and
        /// disabled gets the Disable one. RefreshSelectionState then redraws with the current
        /// interactable state.
        /// </summary>
        private void ReplaceEffectIcon(bool onlyModel)
        {
            //btnActionEffectSelection
            string normalActionArgsFile = ExtendActionHelper.CheckImageName(onlyModel, "Action_Args_Normal");
            string disableActionArgsFile = ExtendActionHelper.CheckImageName(onlyModel, "Action_Args_Disable");
            MultiSelectBehaviour[] efctMultiSelectBehaviours = btnActionEffectSelection.GetComponents<MultiSelectBehaviour>();
            foreach (var multiSelectBehaviour in efctMultiSelectBehaviours)
            {
                // Behaviours using another transition have no sprites to swap and are left as they
                // are.
                if (multiSelectBehaviour.GetTransition() == MultiSelectBehaviour.Transition.SpriteSwap)
                {
                    MultiSelectBehaviour.SpriteState[] efctSpriteState = multiSelectBehaviour.GetSpriteState();
                    if (efctSpriteState != null && efctSpriteState.Length > 0)
                    {
                        Sprite normal = ActionHelper.GetActionIcon(normalActionArgsFile);
                        Sprite disable = ActionHelper.GetActionIcon(disableActionArgsFile);
                        efctSpriteState[0].normalSprite = normal;
                        efctSpriteState[0].highlightedSprite = normal;
                        efctSpriteState[0].pressedSprite = normal;
                        efctSpriteState[0].disabledSprite = disable;
                    }
                    multiSelectBehaviour.RefreshSelectionState();
                }
            }
        }
        /// <summary>
        /// Shows the 2D-specific effects: bold show for text only, and the wheel, blinds, rhombus,
        /// circle, box and fade in/out pairs for images only. A null status leaves visibility as it
        /// was.
        /// </summary>
        private void SettMulti2DActionInteractable()
        {
            SelectedActionStatus actionStatus = ActionHelper.GetSelectedActionStatus();
            if (actionStatus == null)
            {
                return;
            }
            toggleActionItemBoldShow.gameObject.SetActive(actionStatus.OnlyText);
            toggleActionItemWheelIn.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemBlindIn.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemRhombusIn.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemCircleIn.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemBoxIn.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemFadeIn.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemWheelOut.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemBlindsOut.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemRhombusOut.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemCircleOut.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemBoxOut.gameObject.SetActive(actionStatus.OnlyImage);
            toggleActionItemFadeOut.gameObject.SetActive(actionStatus.OnlyImage);
        }
        /// <summary>
        /// Sets interactable on the toggles under the given transform. GetComponentsInChildren
        /// without includeInactive skips hidden toggles. Disabling also turns a toggle off; the
        /// resulting false callback is ignored by OnActionItemValueChanged, which acts only on
        /// true.
        /// </summary>
        private void SetToggleGrpupInteractable(Transform transToggleGroup, bool interactable)
        {
            Toggle[] toggles = transToggleGroup.GetComponentsInChildren<Toggle>();
            if (toggles != null)
            {
                for (int i = 0; i < toggles.Length; i++)
                {
                    Toggle toggle = toggles[i];
                    // Toggles already in the requested state are skipped, so enabling never
                    // touches isOn and an already disabled toggle is not switched off again.
                    if (toggle.interactable != interactable)
                    {
                        toggle.interactable = interactable;
                        if (!interactable)
                        {
                            toggle.isOn = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set when code, not the user, writes dropdownSound.value. OnSoundValueChanged reads it to
        /// skip the file picker and lowers it at the end.
        /// </summary>
        private bool _isAutoSetSound = false;
        /// <summary>
        /// Applies the chosen sound option to all selected actions. Options 0 to 3 map to None,
        /// Explode, Suction and Hammer: each action's soundPath is cleared and the type is written
        /// at once. Option 4 (Custom) asks for a file unless the value was set by code, copies the
        /// file to the cache asynchronously, and writes the type from the callback. Every option
        /// logs a statistic, and an undo operation is recorded only when FileManager reports the
        /// change.
        /// </summary>
        private void OnSoundValueChanged(int value)
        {
            dropdownSound.onValueChanged.RemoveListener(OnSoundValueChanged);

            var listActions = ActionHelper.GetSelectedActions();
            if (listActions != null && listActions.Count > 0)
            {
                // Restores the caption that a mixed sound selection hid. The first action's sound
                // type only serves to select the sound dropdown.
                ShowDropDown(listActions[0].soundType);
                ActionSoundType type = ActionSoundType.None;
                bool needOpenResourceToLoc = true;
                if (value == 0)
                {
                    type = ActionSoundType.None;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSoundType_None]);
                }
                else if (value == 1)
                {
                    type = ActionSoundType.Explode;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSoundType_Explode]);
                }
                else if (value == 2)
                {
                    type = ActionSoundType.Suction;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSoundType_Suction]);

                }
                else if (value == 3)
                {
                    type = ActionSoundType.Hammer;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSoundType_Hammer]);
                }
                else if (value == 4)
                {
                    // Custom turns off the shared write below, so the type is applied only inside
                    // the cache callback. Cancelling the picker therefore changes nothing, while
                    // the Other statistic is still logged.
                    needOpenResourceToLoc = false;
                    type = ActionSoundType.Custom;
                    if (!_isAutoSetSound)
                    {
                        //弹出文件选择对话框
                        string filter = FileExtendHelper.Instance.GetActionAudioFilter();
                        string resPath = FilePickerUtility.OpenFilePicker(filter, "", "选择文件");
                        // An empty path (nothing chosen) or a path to a missing file skips the
                        // cache copy entirely.
                        if (!string.IsNullOrEmpty(resPath) && File.Exists(resPath))
                        {
                            // Runs with the cache result; listActions and type are captured from
                            // the moment of the choice. For each returned key, a fresh undo entry
                            // and dictionary are built. The dictionary records the key and the
                            // picked local path, while each action's soundPath is set to the
                            // cached path dicRes[key].
                            ResFactory.Instance.SaveLocalResourceToCache(resPath, (dicRes, errMsg) =>
                            {
                                foreach (var key in dicRes.Keys)
                                {
                                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                                    {
                                        UndoRedoActionSoundTypeModify undoRedo = new UndoRedoActionSoundTypeModify(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, listActions, type, key, resPath);
                                        Dictionary<ActionData, KeyValuePair<ActionSoundType, KeyValuePair<string, string>>> actionDic = new Dictionary<ActionData, KeyValuePair<ActionSoundType, KeyValuePair<string, string>>>();
                                        for (int i = 0; i < listActions.Count; i++)
                                        {
                                            ActionData actionData = listActions[i];
                                            if (actionData != null)
                                            {
                                                // The pair stored for each action is the cache key
                                                // and the original file path, wrapped with the
                                                // Custom type.
                                                KeyValuePair<string, string> preKeyValuePair = new KeyValuePair<string, string>(key, resPath);
                                                KeyValuePair<ActionSoundType, KeyValuePair<string, string>> actionTypeKeyValuePair = new KeyValuePair<ActionSoundType, KeyValuePair<string, string>>(type, preKeyValuePair);
                                                actionDic[actionData] = actionTypeKeyValuePair;

                                                //更改资源本地路径
                                                actionData.soundPath = dicRes[key];

                                            }
                                        }
                                        // The undo entry was built before SetActionSoundType runs
                                        // and is added only when that call returns true.
                                        if (FileManager.Instance.SetActionSoundType(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionDic))
                                        {
                                            UndoRedoManager.Instance.AddOperation(undoRedo);
                                        }
                                    }
                                }
                            }, null);
                        }
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSoundType_Other]);
                }
                // Non-custom choices write the type with an empty key and path, and clear
                // soundPath on each action, so no custom file stays referenced.
                if (needOpenResourceToLoc)
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        UndoRedoActionSoundTypeModify undoRedo = new UndoRedoActionSoundTypeModify(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, listActions, type, "", "");
                        Dictionary<ActionData, KeyValuePair<ActionSoundType, KeyValuePair<string, string>>> actionDic = new Dictionary<ActionData, KeyValuePair<ActionSoundType, KeyValuePair<string, string>>>();
                        for (int i = 0; i < listActions.Count; i++)
                        {
                            ActionData actionData = listActions[i];
                            if (actionData != null)
                            {
                                // An empty key and path mark that the action has no custom file.
                                KeyValuePair<string, string> preKeyValuePair = new KeyValuePair<string, string>(string.Empty, string.Empty);
                                KeyValuePair<ActionSoundType, KeyValuePair<string, string>> actionTypeKeyValuePair = new KeyValuePair<ActionSoundType, KeyValuePair<string, string>>(type, preKeyValuePair);
                                actionDic[actionData] = actionTypeKeyValuePair;

                                //更改资源本地路径
                                actionData.soundPath = string.Empty;
                            }
                        }
                        if (FileManager.Instance.SetActionSoundType(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionDic))
                        {
                            UndoRedoManager.Instance.AddOperation(undoRedo);
                        }
                    }
                }
                // Lowered after handling, so the next user choice of Custom opens the picker
                // again.
                if (_isAutoSetSound)
                {
                    _isAutoSetSound = false;
                }
            }
        }

        /// <summary>
        /// Maps options 0..6 to VeryVerySlow..VeryFast, logs a statistic per option, and writes the
        /// type to every non-null selected action through one SetActionSpeedType call. A value
        /// outside 0..6 keeps Auto. The undo object is created before the write, while the actions
        /// still hold their old speeds, and is added only when FileManager reports a change.
        /// </summary>
        private void OnSpeedValueChanged(int value)
        {
            var actions = ActionHelper.GetSelectedActions();
            if (actions != null && actions.Count > 0)
            {
                // Re-shows the caption hidden by a mixed selection. The first action's speed type
                // only selects the speed dropdown.
                ShowDropDown(actions[0].speedType);
                ActionSpeedType type = ActionSpeedType.Auto;
                if (value == 0)
                {
                    type = ActionSpeedType.VeryVerySlow;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSpeed_VeryVerySlow]);

                }
                else if (value == 1)
                {
                    type = ActionSpeedType.VerySlow;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSpeed_VerySlow]);

                }
                else if (value == 2)
                {
                    type = ActionSpeedType.LittleSlow;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSpeed_LittleSlow]);

                }
                else if (value == 3)
                {
                    type = ActionSpeedType.Slow;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSpeed_Slow]);

                }
                else if (value == 4)
                {
                    type = ActionSpeedType.Normal;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSpeed_Normal]);

                }
                else if (value == 5)
                {
                    type = ActionSpeedType.Fast;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSpeed_Fast]);

                }
                else if (value == 6)
                {
                    type = ActionSpeedType.VeryFast;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureSpeed_VeryFast]);

                }
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    UndoRedoActionSpeedTypeModify undoRedo = new UndoRedoActionSpeedTypeModify(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actions, type);
                    // Keyed by action, so an action listed twice yields one entry and null entries
                    // are skipped.
                    Dictionary<ActionData, ActionSpeedType> actionDic = new Dictionary<ActionData, ActionSpeedType>();
                    for (int i = 0; i < actions.Count; i++)
                    {
                        ActionData actionData = actions[i];
                        if (actionData != null)
                        {
                            actionDic[actionData] = type;
                        }
                    }
                    if (FileManager.Instance.SetActionSpeedType(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionDic))
                    {
                        UndoRedoManager.Instance.AddOperation(undoRedo);
                    }
                }
            }
        }
        /// <summary>
        /// Start-type counterpart of OnSpeedValueChanged. Options 0, 1 and 2 map to SingleClick,
        /// WithPrevious and AfterPrevious; any other value keeps Auto. The write, the undo entry
        /// and the success check follow the same steps as for speed.
        /// </summary>
        private void OnStartValueChanged(int value)
        {
            var actions = ActionHelper.GetSelectedActions();
            ShowDropDown(actions[0].startType);
            if (actions != null && actions.Count > 0)
            {
                ActionStartType type = ActionStartType.Auto;
                if (value == 0)
                {
                    type = ActionStartType.SingleClick;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureStartway_ClickStart]);

                }
                else if (value == 1)
                {
                    type = ActionStartType.WithPrevious;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureStartway_StartWhenPrevious]);

                }
                else if (value == 2)
                {
                    type = ActionStartType.AfterPrevious;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ConfigureStartway_StartAfterPrevious]);

                }
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    UndoRedoActionStartTypeModify undoRedo = new UndoRedoActionStartTypeModify(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actions, type);
                    Dictionary<ActionData, ActionStartType> actionDic = new Dictionary<ActionData, ActionStartType>();
                    for (int i = 0; i < actions.Count; i++)
                    {
                        ActionData actionData = actions[i];
                        if (actionData != null)
                        {
                            actionDic[actionData] = type;
                        }
                    }
                    if (FileManager.Instance.SetActionStartType(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionDic))
                    {
                        UndoRedoManager.Instance.AddOperation(undoRedo);
                    }
                }
                // Listeners are notified with the selected actions even when SetActionStartType
                // reported no change. The ?. skips the call when nothing is subscribed.
                ActionHelper.OnActionDataChanged?.Invoke(actions);
            }
        }

        /// <summary>
        /// Only the sort buttons depend on order, so a move refreshes just those.
        /// </summary>
        void OnActionMovedEvent(object sender, ActionMoveEventArgs e)
        {
            SetSortInteractable();
        }

        /// <summary>
        /// Select, deselect and clear on ActionSelection all run the full refresh pair.
        /// </summary>
        private void OnSelectedItemsChanged(object sender, SylaTec.ActionSelectionEventArgs e)
        {
            ActionOperationState();
            SyncActionState();
        }

        /// <summary>
        /// Moves the selected actions one step towards the end, past the first unselected action
        /// after the anchor. The anchor is the last entry of the selection list, which follows
        /// selection order, not page order. The selected actions are regathered in page order and
        /// given a contiguous run of indices just after that unselected action. Trace: page A, B,
        /// C, D, E with B and C selected; C is the anchor and D the first unselected after it
        /// (pasteIndex 3); oldIndexs are 1 and 2; two selected actions precede D, so startPosition
        /// = 1 and newIndices are 2 and 3, giving A, D, B, C, E.
        /// </summary>
        private void OnBtnMoveBackClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                // files holds the selected actions, as returned by ActionHelper.
                List<ActionData> files = ActionHelper.GetSelectedActions();

                if (files != null && files.Count > 0)
                {
                    ActionData curSelectedData = files[files.Count - 1];

                    int extendIndex = FileManager.Instance.CurrentFile.CurrentPage.Actions.IndexOf(curSelectedData);
                    // An anchor not on the current page (index -1) skips the move, though the
                    // statistic at the end is still logged.
                    if (extendIndex >= 0)
                    {
                        int index = extendIndex;

                        ActionData pasteData = null;

                        int allCount = FileManager.Instance.CurrentFile.CurrentPage.Actions.Count;

                        // Scans forward from the anchor, skipping selected actions. If every later
                        // action is selected, pasteData stays null and nothing moves.
                        while (++index < allCount)
                        {
                            ActionData tempActionData = FileManager.Instance.GetAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, index);
                            if (tempActionData != null)
                            {
                                if (!files.Contains(tempActionData))
                                {
                                    pasteData = tempActionData;
                                    break;
                                }
                            }
                        }
                        if (pasteData != null)
                        {
                            List<ActionData> newActions = new List<ActionData>();
                            // Walks the page rather than the selection, so the moved block keeps
                            // the actions' page order regardless of the order in which they were
                            // selected.
                            for (int i = 0; i < FileManager.Instance.CurrentFile.CurrentPage.Actions.Count; i++)
                            {
                                for (int j = 0; j < files.Count; j++)
                                {
                                    if (FileManager.Instance.CurrentFile.CurrentPage.Actions[i] == files[j])
                                    {
                                        newActions.Add(files[j]);
                                        break;
                                    }
                                }
                            }
                            if (newActions.Count > 0)
                            {
                                int pasteIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, pasteData);
                                int addSelIndex = 0;
                                int addNotSelIndex = 0;
                                List<int> oldIndexs = new List<int>();
                                for (int i = 0; i < newActions.Count; i++)
                                {
                                    int index2 = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions[i]);
                                    if (index2 < 0)
                                    {
                                        continue;
                                    }
                                    oldIndexs.Add(index2);
                                    if (index2 > pasteIndex)
                                    {
                                        addSelIndex++;
                                    }
                                    else if (index2 < pasteIndex)
                                    {
                                        addNotSelIndex++;
                                    }
                                }

                                List<int> newIndices = new List<int>();
                                // addNotSelIndex counts selected actions before the target.
                                // Lifting them out shifts the target left by that many, and the
                                // block starts one place after the target's shifted index.
                                // Scattered selections are gathered: with A and C selected and C
                                // as anchor, the target is D, startPosition is 1, newIndices are 2
                                // and 3, and the page becomes B, D, A, C, E.
                                int startPosition = pasteIndex - addNotSelIndex;
                                for (int i = 1; i <= newActions.Count; i++)
                                {
                                    int endPosition = startPosition + i;
                                    newIndices.Add(endPosition);
                                }
                                // When the block's last index reaches the final slot, the buttons
                                // are set at once. With five actions and D selected, newIndices is
                                // 4, so move-back turns off and move-front on.
                                if (newIndices.Count > 0 && newIndices[newIndices.Count - 1] == allCount - 1)
                                {
                                    btnMoveFront.interactable = true;
                                    btnMoveBack.interactable = false;
                                }
                                // The three lists are parallel, entry i of each describing one
                                // moved action. The undo entry reuses them and is recorded only
                                // when MoveAction returns true.
                                bool needRefresh = FileManager.Instance.MoveAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions, oldIndexs, newIndices);
                                if (needRefresh)
                                {
                                    UndoRedoActionMove undoRedo = new UndoRedoActionMove(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions, oldIndexs, newIndices);
                                    UndoRedoManager.Instance.AddOperation(undoRedo);
                                }
                            }
                        }
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ActionRank_MoveBack]);
                }
            }
        }
        /// <summary>
        /// Mirror of move-back. It scans backwards from the anchor (again the last selection entry)
        /// to the first unselected action and places the selected block just before it. addSelIndex
        /// counts selected actions after the target; startPosition = pasteIndex + addSelIndex, and
        /// the block takes the indices counting down from it. Trace: page A, B, C, D, E with C and
        /// D selected; D is the anchor, C is skipped, B is the target (pasteIndex 1), addSelIndex =
        /// 2, startPosition = 3, and newIndices are 1 and 2, giving A, C, D, B, E.
        /// </summary>
        private void OnBtnMoveFrontClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                List<ActionData> files = ActionHelper.GetSelectedActions();

                if (files != null && files.Count > 0)
                {
                    ActionData curSelectedData = files[files.Count - 1];

                    int extendIndex = FileManager.Instance.CurrentFile.CurrentPage.Actions.IndexOf(curSelectedData);
                    if (extendIndex >= 0)
                    {
                        int index = extendIndex;

                        ActionData pasteData = null;

                        int allCount = FileManager.Instance.CurrentFile.CurrentPage.Actions.Count;

                        // If every earlier action is selected, pasteData stays null and nothing
                        // moves.
                        while (--index >= 0)
                        {
                            ActionData tempActionData = FileManager.Instance.GetAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, index);
                            if (tempActionData != null)
                            {
                                if (!files.Contains(tempActionData))
                                {
                                    pasteData = tempActionData;
                                    break;
                                }
                            }
                        }
                        if (pasteData != null)
                        {
                            List<ActionData> newActions = new List<ActionData>();
                            for (int i = 0; i < FileManager.Instance.CurrentFile.CurrentPage.Actions.Count; i++)
                            {
                                for (int j = 0; j < files.Count; j++)
                                {
                                    if (FileManager.Instance.CurrentFile.CurrentPage.Actions[i] == files[j])
                                    {
                                        newActions.Add(files[j]);
                                        break;
                                    }
                                }
                            }
                            if (newActions.Count > 0)
                            {
                                int pasteIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, pasteData);
                                int addSelIndex = 0;
                                int addNotSelIndex = 0;
                                List<int> oldIndexs = new List<int>();
                                for (int i = 0; i < newActions.Count; i++)
                                {
                                    int index2 = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions[i]);
                                    if (index2 < 0)
                                    {
                                        continue;
                                    }
                                    oldIndexs.Add(index2);
                                    if (index2 > pasteIndex)
                                    {
                                        addSelIndex++;
                                    }
                                    else if (index2 < pasteIndex)
                                    {
                                        addNotSelIndex++;
                                    }
                                }

                                List<int> newIndices = new List<int>();
                                int startPosition = pasteIndex + addSelIndex;
                                for (int i = newActions.Count; i > 0; i--)
                                {
                                    int endPosition = startPosition - i;
                                    newIndices.Add(endPosition);
                                }
                                // A block starting at index 0 can go no further to the front, so
                                // the buttons switch at once.
                                if (newIndices.Count > 0 && newIndices[0] == 0)
                                {
                                    btnMoveBack.interactable = true;
                                    btnMoveFront.interactable = false;
                                }
                                bool needRefresh = FileManager.Instance.MoveAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions, oldIndexs, newIndices);
                                if (needRefresh)
                                {
                                    UndoRedoActionMove undoRedo = new UndoRedoActionMove(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions, oldIndexs, newIndices);
                                    UndoRedoManager.Instance.AddOperation(undoRedo);
                                }
                            }
                        }
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ActionRank_MoveForward]);
                }
            }
        }

        /// <summary>
        /// Plays every action on the page. This matches SetPreviewInteractable, which enables the
        /// button whenever the page has actions.
        /// </summary>
        private void OnBtnActionPreviewClick()
        {
            EditActionControl.Instance.PreviewAllActions();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_PreviewAction]);
        }
        /// <summary>
        /// Opens the clear confirmation dialog and hands it the delete button; the clearing itself
        /// is done in that dialog.
        /// </summary>
        private void OnBtnClearAction()
        {
            var ClearConfirm = UIManager.Instance.Open<DlgClearAction>() as DlgClearAction;
            ClearConfirm.CopyButton(btnDeleteAction);
        }
        /// <summary>
        /// Scrolls one row down, clamped to the last row, then updates the arrows. On the last row,
        /// the clamp leaves the content where it is.
        /// </summary>
        private void OnBtnArrowDownClick()
        {
            ActionContentMoveToIndex(GetCurActionContentRowIndex() + 1);
            CheckArrowInteractable();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_SwitchNextPageAction]);
        }

        private void OnBtnArrowUpClick()
        {
            ActionContentMoveToIndex(GetCurActionContentRowIndex() - 1);
            CheckArrowInteractable();

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_SwitchLastPageAction]);

        }

        /// <summary>
        /// Sets the arrow state from the current row: row 0 disables up, the last row disables
        /// down, and any row in between enables both. With a single row, row 0 is also the last,
        /// and the first test wins: up disabled, down enabled.
        /// </summary>
        private void CheckArrowInteractable()
        {
            int curRowIndex = GetCurActionContentRowIndex();
            if (curRowIndex == 0)
            {
                btnArrowUp.interactable = false;
                btnArrowDown.interactable = true;
            }
            else if (curRowIndex == GetActionContentRowCount() - 1)
            {
                btnArrowUp.interactable = true;
                btnArrowDown.interactable = false;
            }
            else
            {
                btnArrowUp.interactable = true;
                btnArrowDown.interactable = true;
            }
        }
        /// <summary>
        /// Opens the full effect-list dialog and logs the statistic.
        /// </summary>
        private void OnBtnArrowMoreClick()
        {
            UIManager.Instance.Open<DlgActionList>();


            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_OpenDropDownList]);
        }
        
        /// <summary>
        /// Opens the effect-selection dialog and passes it this button. If the cast yields null,
        /// nothing is copied and no statistic is logged here.
        /// </summary>
        private void OnBtnActionEffectSelection()
        {

            DlgActionEffectSelection dlg = UIManager.Instance.Open<DlgActionEffectSelection>() as DlgActionEffectSelection;
            dlg?.CopyButton(btnActionEffectSelection);
        }
        
        /// <summary>
        /// Opens the add-action dialog, passes it the add button, and logs the click.
        /// </summary>
        private void OnBtnAddAction()
        {
            DlgAddAction dlg = UIManager.Instance.Open<DlgAddAction>() as DlgAddAction;
            dlg.CopyButton(btnAddAction);

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.AddActionClick]);

        }
        
        /// <summary>
        /// Deletes the selected actions and records an undo entry that can put them back. Before
        /// removal, it snapshots every page action's item and index, because those positions no
        /// longer exist once RemoveAction runs. Only the actions RemoveAction returns enter the
        /// undo list, each with its snapshot item and index: deleting the actions at indices 1 and
        /// 3 records 1 and 3. Each returned action must be in the snapshot, or the dictionary
        /// lookup throws.
        /// </summary>
        private void OnBtnDeleteActionClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                // The selection comes straight from ActionSelection here, not from ActionHelper as
                // in the other handlers.
                var selectedActions = DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions();
                if (selectedActions != null && selectedActions.Count > 0)
                {
                    var itemDic = new Dictionary<ActionData, BaseInstance>();
                    var actionIndexDic = new Dictionary<ActionData, int>();
                    var curActions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                    if (curActions != null && curActions.Count > 0)
                    {
                        for (int i = 0; i < curActions.Count; i++)
                        {
                            ActionData actionData = curActions[i];
                            if (actionData != null)
                            {
                                itemDic[actionData] = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                                actionIndexDic[actionData] = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData);
                            }
                        }
                    }

                    List<ActionData> toDeleteActions = FileManager.Instance.RemoveAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, selectedActions);
                    if (toDeleteActions != null && toDeleteActions.Count > 0)
                    {
                        List<ActionUndoRedoInfo> actionUndoRedoInfos = new List<ActionUndoRedoInfo>();
                        for (int i = 0; i < toDeleteActions.Count; i++)
                        {
                            ActionData actionData = toDeleteActions[i];
                            if (actionData != null)
                            {
                                ActionUndoRedoInfo undoRedoInfo = new ActionUndoRedoInfo();
                                undoRedoInfo.actionData = actionData;
                                undoRedoInfo.item = itemDic[actionData];
                                undoRedoInfo.actionIndex = actionIndexDic[actionData];
                                actionUndoRedoInfos.Add(undoRedoInfo);
                            }
                        }
                        UndoRedoActionDelete undoRedo = new UndoRedoActionDelete(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionUndoRedoInfos);
                        UndoRedoManager.Instance.AddOperation(undoRedo);
                    }

                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.DeleteActionClick]);
                }
            }
        }
        
        /// <summary>
        /// Toggles the action window. It is opened if it does not exist yet, closed when it exists
        /// and is active, and shown again when it exists but is hidden. The statistic is logged in
        /// every case.
        /// </summary>
        private void OnBtnActionWindow()
        {
            #region Find
            DlgMain dlg1 = UIManager.Instance.GetExistDlg<DlgMain>();
            float dlg1PanelSizeX = dlg1.GetBottomPanelSize().x;

            DlgBase dlg = UIManager.Instance.GetExistDlg<DlgActionWindow>();
            bool showOrClose = false;
            if (dlg == null)
            {
                // A null result from GetExistDlg means no window has been opened yet.
                dlg = UIManager.Instance.Open<DlgActionWindow>();
                showOrClose = true;
            }
            else
            {
                if (dlg.gameObject.activeSelf)
                {
                    UIManager.Instance.Close(dlg);
                    showOrClose = false;
                }
                else
                {
                    UIManager.Instance.ShowDlg(dlg, true);
                    showOrClose = true;
                }
            }
            #endregion

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.OpenActionWindow]);
        }
        #endregion

        /// <summary>
        /// Checks the effect toggle that matches the selected actions. All toggles are first turned
        /// off with the response flag cleared, so no handler edits actions. With items selected,
        /// one template shared by all selected actions checks its toggle; mixed templates check
        /// none; items without actions check None. The checked toggle is then found, and the grid
        /// scrolls to its row a frame later. Any exception is swallowed, and the flag is restored
        /// after the try, so it is true again in every case.
        /// </summary>
        private void SyncActionState()
        {
            isToggleValueChangedResponse = false;
            try
            {
                // When the group object is inactive, the children (hidden ones included) are
                // switched off one by one instead of through the group.
                if (toggleGroup.IsActive())
                {
                    toggleGroup.SetAllTogglesOff();
                }
                else
                {
                    Toggle[] toggles = toggleGroup.GetComponentsInChildren<Toggle>(true);

                    foreach (var toggle in toggles)
                    {
                        if (toggle.isOn)
                        {
                            toggle.isOn = false;
                        }
                    }
                }

                bool showAll = false;
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    List<BaseInstance> selectedItems;
                    List<ActionData> selectedActions;
                    ActionHelper.GetSelectedActionsAndItems(out selectedActions, out selectedItems);

                    // Without selected items, nothing is checked and all toggles stay off.
                    if (selectedItems != null && selectedItems.Count > 0)
                    {
                        if (selectedActions != null && selectedActions.Count > 0 && selectedActions[0] != null)
                        {
                            ActionData action = selectedActions[0];
                            // showAll is true only when two or more actions have different
                            // templates. FlyIn, FlyIn leaves it false and checks FlyIn; FlyIn,
                            // FadeIn sets it and leaves every toggle off.
                            if (selectedActions.Count > 1)
                                showAll = !selectedActions.All(actionData => actionData.actionTemplateId.Equals(action.actionTemplateId));
                            // Template ids are stored as ActionTypeID member names, so each
                            // comparison uses the member's ToString. Both Swing2D and Swing3D
                            // select the one swing toggle, and an id matching no branch leaves
                            // every toggle off.
                            if (!showAll)
                            {
                                //根据第一个actiond选项初始状态
                                if (action.actionTemplateId == ActionTypeID.None.ToString())
                                {
                                    toggleActionItemNone.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.FlyIn.ToString())
                                {
                                    toggleActionItemFlyIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.WheelIn.ToString())
                                {
                                    toggleActionItemWheelIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.JumpIn.ToString())
                                {
                                    toggleActionItemJumpIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.BlindIn.ToString())
                                {
                                    toggleActionItemBlindIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.RhombusIn.ToString())
                                {
                                    toggleActionItemRhombusIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.CircleIn.ToString())
                                {
                                    toggleActionItemCircleIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.BoxIn.ToString())
                                {
                                    toggleActionItemBoxIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.RotateMoveIn.ToString())
                                {
                                    toggleActionItemRotateMoveIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.ToyCar.ToString())
                                {
                                    toggleActionItemToyCar.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.RotateIn.ToString())
                                {
                                    toggleActionItemRotateIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.Appear.ToString())
                                {
                                    toggleActionItemAppear.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.FadeIn.ToString())
                                {
                                    toggleActionItemFadeIn.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.EnlargeShrink.ToString())
                                {
                                    toggleActionItemEnlargeShrink.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.Gyroscope.ToString())
                                {
                                    toggleActionItemGyroscope.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.BoldShow.ToString())
                                {
                                    toggleActionItemBoldShow.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.FlyOut.ToString())
                                {
                                    toggleActionItemFlyOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.WheelOut.ToString())
                                {
                                    toggleActionItemWheelOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.JumpOut.ToString())
                                {
                                    toggleActionItemJumpOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.BlindsOut.ToString())
                                {
                                    toggleActionItemBlindsOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.RhombusOut.ToString())
                                {
                                    toggleActionItemRhombusOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.CircleOut.ToString())
                                {
                                    toggleActionItemCircleOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.BoxOut.ToString())
                                {
                                    toggleActionItemBoxOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.RotateOut.ToString())
                                {
                                    toggleActionItemRotateOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.RotateMoveOut.ToString())
                                {
                                    toggleActionItemRotateMoveOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.FadeOut.ToString())
                                {
                                    toggleActionItemFadeOut.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.EnterFade.ToString())
                                {
                                    toggleActionItemEnterFade.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.Swing2D.ToString() || action.actionTemplateId == ActionTypeID.Swing3D.ToString())
                                {
                                    toggleActionItemSwing.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.OpenText.ToString())
                                {
                                    toggleActionItemOpenText.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.Flip.ToString())
                                {
                                    toggleActionItemFlip.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.Turntable.ToString())
                                {
                                    toggleActionItemTurntable.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.VariableTurntable.ToString())
                                {
                                    toggleActionItemVariableTurntable.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.TextFlowLight.ToString())
                                {
                                    toggleActionItemTextFlowLight.isOn = true;
                                }

                                else if (action.actionTemplateId == ActionTypeID.OutFade.ToString())
                                {
                                    toggleActionItemOutFade.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.Disappear.ToString())
                                {
                                    toggleActionItemDisappear.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.MoveUp.ToString())
                                {
                                    toggleActionItemMoveUp.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.MoveDown.ToString())
                                {
                                    toggleActionItemMoveDown.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.MoveLeft.ToString())
                                {
                                    toggleActionItemMoveLeft.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.MoveRight.ToString())
                                {
                                    toggleActionItemMoveRight.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.MoveRightUp.ToString())
                                {
                                    toggleActionItemMoveRightUp.isOn = true;
                                }
                                else if (action.actionTemplateId == ActionTypeID.MoveRightDown.ToString())
                                {
                                    toggleActionItemMoveRightDown.isOn = true;
                                }
                            }
                        }
                        else //nonetype
                        {
                            // Items are selected but none carries an action, so None is shown as
                            // their current effect.
                            toggleActionItemNone.isOn = true;
                        }
                    }
                }

                //get selected action toggle;
                List<Toggle> actives = new List<Toggle>();
                // ActiveToggles is read from the group only while it is active. Otherwise, the
                // toggles that are on are collected from all children, hidden ones included.
                if (toggleGroup.IsActive())
                {
                    actives.AddRange(toggleGroup.ActiveToggles());
                }
                else
                {
                    Toggle[] toggles = toggleGroup.GetComponentsInChildren<Toggle>(true);

                    foreach (var toggle in toggles)
                    {
                        if (toggle.isOn)
                        {
                            actives.Add(toggle);
                        }
                    }
                }
                // With mixed templates nothing was checked above; this clears anything still on
                // and leaves no toggle to scroll to.
                if (showAll)
                {
                    actives.ForEach(active => active.isOn = false);
                    actives.Clear();
                }

                if (actives.Count > 0)
                {
                    Toggle active = actives[0];
                    // Scrolling is deferred to a coroutine that waits one frame before reading the
                    // toggle's position, after this frame's visibility and sibling-order changes.
                    Task.CreateTask(UpdateActionItemPos(active), true);
                }
            }
            catch { }
            isToggleValueChangedResponse = true;
        }
        /// <summary>
        /// After one frame, converts the toggle's vertical position to a row and scrolls the
        /// content there, clamped to the valid rows, then updates the arrows. A toggle at y -160
        /// with rows of 40 puts the content on row 4. A toggle destroyed in the meantime compares
        /// equal to null and is skipped.
        /// </summary>
        private IEnumerator UpdateActionItemPos(Toggle toggle)
        {
            yield return null;
            if (toggle != null)
            {
                int findNum = GetActionContentRowIndex(toggle.transform.localPosition.y);
                ActionContentMoveToIndex(findNum);
                CheckArrowInteractable();
            }
        }

        /// <summary>
        /// Replaces the effect of the selected items with the one whose toggle was just turned on.
        /// It acts only on a true value while the response flag is set, so code-driven toggling in
        /// SyncActionState and the false sent to the previously checked toggle are ignored. The
        /// selected actions are sorted by page index and the toggle name is mapped to an
        /// ActionTypeID. The old actions are removed, new ones are created and inserted, and one
        /// mixed undo entry records both removals and additions before each new action is
        /// previewed.
        /// </summary>
        private void OnActionItemValueChanged(bool isOn)
        {
            if (isOn && isToggleValueChangedResponse)
            {
                // Without a current file and page, the click changes nothing.
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    List<BaseInstance> items;
                    List<ActionData> actions;
                    ActionHelper.GetSelectedActionsAndItems(out actions, out items);
                    //记录action的index
                    Dictionary<ActionData, int> actionIndexDic = new Dictionary<ActionData, int>();
                    // Each selected action's page index is stored before any removal, so target
                    // positions can be computed against the original order. Dictionary.Add throws
                    // if the same action appears twice.
                    foreach (var aData in actions)
                    {
                        int index = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, aData);
                        actionIndexDic.Add(aData, index);
                    }
                    // 按index排序，得到删除前的顺序
                    actions = actionIndexDic.OrderBy(dic => dic.Value).Select(dic => dic.Key).ToList();

                    // The edit needs selected items; without them, nothing further happens.
                    if (items != null && items.Count > 0)
                    {
                        List<ActionData> oldActions = new List<ActionData>();
                        List<ActionData> newActions = new List<ActionData>();
                        List<int> oldIndexs = new List<int>();
                        List<int> defaultOldIndexes = new List<int>();
                        // ActiveToggles yields the toggles that are on. Each one's name is matched
                        // against the fixed list below; a name outside it sets find to false, and
                        // that toggle is skipped.
                        foreach (var toggle in toggleGroup.ActiveToggles())
                        {
                            ActionTypeID actionTypeId = ActionTypeID.None;
                            bool find = true;

                            if (toggle.gameObject.name == "ActionItemNone")
                            {
                                actionTypeId = ActionTypeID.None;
                            }
                            else if (toggle.gameObject.name == "ActionItemEnterFade")
                            {
                                actionTypeId = ActionTypeID.EnterFade;
                            }
                            else if (toggle.gameObject.name == "ActionItemSwing")
                            {
                                // The swing toggle serves two effects: Swing2D for text-only
                                // selections and Swing3D for model-only ones.
                                // SetMulti3DActionInteractable shows it only when one of those
                                // holds; otherwise actionTypeId keeps None and the None branch
                                // runs.
                                SelectedActionStatus actionStatus = ActionHelper.GetSelectedActionStatus();

                                if (actionStatus.OnlyText)
                                    actionTypeId = ActionTypeID.Swing2D;
                                else if (actionStatus.OnlyModel)
                                    actionTypeId = ActionTypeID.Swing3D;
                            }
                            else if (toggle.gameObject.name == "ActionItemOpenText")
                            {
                                actionTypeId = ActionTypeID.OpenText;
                            }
                            else if (toggle.gameObject.name == "ActionItemFlip")
                            {
                                actionTypeId = ActionTypeID.Flip;
                            }
                            else if (toggle.gameObject.name == "ActionItemTextFlowLight")
                            {
                                actionTypeId = ActionTypeID.TextFlowLight;
                            }
                            else if (toggle.gameObject.name == "ActionItemTurntable")
                            {
                                actionTypeId = ActionTypeID.Turntable;
                            }
                            else if (toggle.gameObject.name == "ActionItemVariableTurntable")
                            {
                                actionTypeId = ActionTypeID.VariableTurntable;
                            }
                            else if (toggle.gameObject.name == "ActionItemAppear")
                            {
                                actionTypeId = ActionTypeID.Appear;
                            }
                            else if (toggle.gameObject.name == "ActionItemFadeIn")
                            {
                                actionTypeId = ActionTypeID.FadeIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemFlyIn")
                            {
                                actionTypeId = ActionTypeID.FlyIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemWheelIn")
                            {
                                actionTypeId = ActionTypeID.WheelIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemRotateIn")
                            {
                                actionTypeId = ActionTypeID.RotateIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemJumpIn")
                            {
                                actionTypeId = ActionTypeID.JumpIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemBlindIn")
                            {
                                actionTypeId = ActionTypeID.BlindIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemRhombusIn")
                            {
                                actionTypeId = ActionTypeID.RhombusIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemCircleIn")
                            {
                                actionTypeId = ActionTypeID.CircleIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemBoxIn")
                            {
                                actionTypeId = ActionTypeID.BoxIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemRotateMoveIn")
                            {
                                actionTypeId = ActionTypeID.RotateMoveIn;
                            }
                            else if (toggle.gameObject.name == "ActionItemToyCar")
                            {
                                actionTypeId = ActionTypeID.ToyCar;
                            }
                            else if (toggle.gameObject.name == "ActionItemEnlargeShrink")
                            {
                                actionTypeId = ActionTypeID.EnlargeShrink;
                            }
                            else if (toggle.gameObject.name == "ActionItemGyroscope")
                            {
                                actionTypeId = ActionTypeID.Gyroscope;
                            }
                            else if (toggle.gameObject.name == "ActionItemBoldShow")
                            {
                                actionTypeId = ActionTypeID.BoldShow;
                            }

                            else if (toggle.gameObject.name == "ActionItemDisappear")
                            {
                                actionTypeId = ActionTypeID.Disappear;
                            }
                            else if (toggle.gameObject.name == "ActionItemFadeOut")
                            {
                                actionTypeId = ActionTypeID.FadeOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemFlyOut")
                            {
                                actionTypeId = ActionTypeID.FlyOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemWheelOut")
                            {
                                actionTypeId = ActionTypeID.WheelOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemRotateOut")
                            {
                                actionTypeId = ActionTypeID.RotateOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemJumpOut")
                            {
                                actionTypeId = ActionTypeID.JumpOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemBlindsOut")
                            {
                                actionTypeId = ActionTypeID.BlindsOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemRhombusOut")
                            {
                                actionTypeId = ActionTypeID.RhombusOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemCircleOut")
                            {
                                actionTypeId = ActionTypeID.CircleOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemBoxOut")
                            {
                                actionTypeId = ActionTypeID.BoxOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemRotateMoveOut")
                            {
                                actionTypeId = ActionTypeID.RotateMoveOut;
                            }
                            else if (toggle.gameObject.name == "ActionItemOutFade")
                            {
                                actionTypeId = ActionTypeID.OutFade;
                            }

                            else if (toggle.gameObject.name == "ActionItemMoveUp")
                            {
                                actionTypeId = ActionTypeID.MoveUp;
                            }
                            else if (toggle.gameObject.name == "ActionItemMoveDown")
                            {
                                actionTypeId = ActionTypeID.MoveDown;
                            }
                            else if (toggle.gameObject.name == "ActionItemMoveLeft")
                            {
                                actionTypeId = ActionTypeID.MoveLeft;
                            }
                            else if (toggle.gameObject.name == "ActionItemMoveRight")
                            {
                                actionTypeId = ActionTypeID.MoveRight;
                            }
                            else if (toggle.gameObject.name == "ActionItemMoveRightUp")
                            {
                                actionTypeId = ActionTypeID.MoveRightUp;
                            }
                            else if (toggle.gameObject.name == "ActionItemMoveRightDown")
                            {
                                actionTypeId = ActionTypeID.MoveRightDown;
                            }
                            else
                            {
                                find = false;
                            }

                            if (find)
                            {
                                // None means the animation is removed. The selected actions are
                                // removed, or, when no action is selected, every page action
                                // belonging to the selected items; no new action is created.
                                if (actionTypeId == ActionTypeID.None)
                                {
                                    // 无动画的编辑
                                    if (actions == null || actions.Count == 0)
                                    {
                                        oldActions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, items);
                                    }
                                    else
                                    {
                                        oldActions = actions;
                                    }
                                }
                                else
                                {
                                    // 有动画的编辑
                                    if (actions == null || actions.Count < 1)
                                    {
                                        // Items without selected actions each get a fresh action,
                                        // appended by AddAction below because defaultOldIndexes
                                        // stays empty. For three items, the first keeps its
                                        // default start and the other two start WithPrevious, so
                                        // they play with it.
                                        for (int i = 0; i < items.Count; i++)
                                        {
                                            // The WithPrevious test uses the item position i, so
                                            // if creation for the first item returns null, the
                                            // second item's action still starts WithPrevious.
                                            ActionData actionData = ActionModule.Instance.CreateAction(items[i].Data.Id, actionTypeId);
                                            if (actionData != null)
                                            {
                                                if (i > 0)
                                                {
                                                    actionData.startType = ActionStartType.WithPrevious;
                                                }
                                                newActions.Add(actionData);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Replaces each selected action in place. Every old action
                                        // goes into oldActions for removal. A replacement keeps
                                        // its predecessor's start type and targets the old index
                                        // minus the number of skipped duplicates. For an item
                                        // whose root passes ItemSelection.HasSelection, only the
                                        // first action per itemId is replaced, and later ones
                                        // raise the skip count. Trace: actions at 2 and 3 on item
                                        // X and at 5 on item Y, both roots selected: X gets a
                                        // replacement at 2, the second X action raises the count
                                        // to 1, and Y's replacement targets 5 - 1 = 4. An action
                                        // whose item is missing is removed without replacement.
                                        int index = 0;
                                        Dictionary<string, bool> dic = new Dictionary<string, bool>();
                                        for (int i = 0; i < actions.Count; i++)
                                        {
                                            BaseInstance item = FileManager.Instance.CurrentFile.CurrentPage.GetItemByID(actions[i].itemId);
                                            oldActions.Add(actions[i]);
                                            oldIndexs.Add(actionIndexDic[actions[i]]);
                                            if (item != null)
                                            {
 
                                                //将selection单独出来
                                                if (DependencyInjection.Container.Resolve<ItemSelection>().HasSelection(item.Root))
                                                {
                                                    // dic records the itemIds already replaced, so an
                                                    // item with several selected actions receives one
                                                    // new action.
                                                    if (dic.ContainsKey(actions[i].itemId))
                                                    { 
                                                        index++;
                                                    }
                                                    else
                                                    {
                                                        dic.Add(actions[i].itemId, true);
                                                        ActionData actionData = ActionModule.Instance.CreateAction(item.Data.Id, actionTypeId);
                                                        if (actionData != null)
                                                        {
                                                            actionData.startType = actions[i].startType;
                                                            newActions.Add(actionData);
                                                            defaultOldIndexes.Add(actionIndexDic[actions[i]]- index);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    ActionData actionData = ActionModule.Instance.CreateAction(item.Data.Id, actionTypeId);
                                                    if (actionData != null)
                                                    {
                                                        actionData.startType = actions[i].startType;
                                                        newActions.Add(actionData);
                                                        defaultOldIndexes.Add(actionIndexDic[actions[i]]- index);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //记录addOrDelete的操作index
                        List<ActionUndoRedoInfo> undoList = new List<ActionUndoRedoInfo>();
                        // undoList collects the additions and redoList the removals, each with its
                        // item and page index. Both go into one UndoRedoActionMix, so a single
                        // undo restores the previous effect.
                        List<ActionUndoRedoInfo> redoList = new List<ActionUndoRedoInfo>();

                        //原action在被选中item上被删除
                        if (oldActions.Count > 0)
                        {
                            // Item and index of every page action are captured before removal,
                            // since RemoveAction invalidates them. Only actions it returns enter
                            // redoList.
                            Dictionary<ActionData, BaseInstance> itemDic1 = new Dictionary<ActionData, BaseInstance>();
                            Dictionary<ActionData, int> actionIndexDic1 = new Dictionary<ActionData, int>();
                            var curActions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                            if (curActions != null && curActions.Count > 0)
                            {
                                for (int i = 0; i < curActions.Count; i++)
                                {
                                    ActionData actionData = curActions[i];
                                    if (actionData != null)
                                    {
                                        itemDic1[actionData] = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                                        actionIndexDic1[actionData] = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData);
                                    }
                                }
                            }

                            // The removal runs before any addition, so the computed target indices
                            // apply to the page without the old actions.
                            List<ActionData> toDeleteActions = FileManager.Instance.RemoveAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, oldActions);
                            if (toDeleteActions != null && toDeleteActions.Count > 0)
                            {
                                for (int i = 0; i < toDeleteActions.Count; i++)
                                {
                                    ActionData actionData = toDeleteActions[i];
                                    if (actionData != null)
                                    {
                                        ActionUndoRedoInfo undoRedoInfo = new ActionUndoRedoInfo();
                                        undoRedoInfo.actionData = actionData;
                                        undoRedoInfo.item = itemDic1[actionData];
                                        undoRedoInfo.actionIndex = actionIndexDic1[actionData];
                                        redoList.Add(undoRedoInfo);
                                    }
                                }
                            }
                        }


                        //新增action到上一个动画的下一个位置
                        if (defaultOldIndexes.Count < 1)
                        {
                            // With no target indices, the new actions are appended. Their
                            // resulting indices are then read back into defaultOldIndexes.
                            List<ActionData> toAddActions = FileManager.Instance.AddAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions);
                            if (toAddActions != null && toAddActions.Count > 0)
                            {
                                for (int i = 0; i < toAddActions.Count; i++)
                                {
                                    ActionData actionData = toAddActions[i];
                                    if (actionData != null)
                                    {
                                        ActionUndoRedoInfo undoRedoInfo = new ActionUndoRedoInfo();
                                        undoRedoInfo.actionData = actionData;
                                        undoRedoInfo.item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                                        // The index is read after AddAction, so the undo info
                                        // records where each new action actually landed.
                                        undoRedoInfo.actionIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData);
                                        undoList.Add(undoRedoInfo);
                                    }
                                }
                            }
                            if (newActions != null)
                            {
                                for (int i = 0; i < newActions.Count; i++)
                                {
                                    int actionIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions[i]);
                                    defaultOldIndexes.Add(actionIndex);
                                }
                            }
                        }
                        else
                        {
                            // Inserts each new action at its computed index, paired with
                            // defaultOldIndexes in the same order, after the old actions were
                            // removed. The undo info again records the index each one actually
                            // received.
                            List<ActionData> toAddActions = FileManager.Instance.AddAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions, defaultOldIndexes);
                            if (toAddActions != null && toAddActions.Count > 0)
                            {
                                for (int i = 0; i < toAddActions.Count; i++)
                                {
                                    ActionData actionData = toAddActions[i];
                                    if (actionData != null)
                                    {
                                        ActionUndoRedoInfo undoRedoInfo = new ActionUndoRedoInfo();
                                        undoRedoInfo.actionData = actionData;
                                        undoRedoInfo.item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                                        undoRedoInfo.actionIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData);
                                        undoList.Add(undoRedoInfo);
                                    }
                                }
                            }
                        }

                        // An edit that neither added nor removed anything records no undo entry.
                        if (undoList.Count > 0 || redoList.Count > 0)
                        {
                            UndoRedoActionMix undoRedo = new UndoRedoActionMix(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, undoList, redoList);
                            UndoRedoManager.Instance.AddOperation(undoRedo);
                        }

                        // Previews each added action, so the new effect plays on the items right
                        // after the click.
                        for (int i = 0; i < undoList.Count; i++)
                        {
                            ActionData actionData = undoList[i].actionData;
                            if (actionData != null)
                            {
                                EditActionControl.Instance.PreviewAction(actionData);
                            }
                        }

                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPanel_ActionItemClick]);
                    }
                }
            }
        }


        /// <summary>
        /// Sets up horizontal adaptation of the panel's columns. A HoriAdaptGroup goes on Left; the
        /// preview, operation, effect and sort panels are registered with HoriAdaptDontDeal; and
        /// the action-list container is registered with HoriAdaptChangeSize. The container gets
        /// priority 1, a minimum width of 90 scaled by ScreenResolutionHelper.ScaleRatio (135 at a
        /// ratio of 1.5), and OnHoriAdaptListContainer as its adapt callback.
        /// </summary>
        private void RegeistHoriAdapt()
        {
            HoriAdaptGroup group = transform.Find("Left").AddComponent<HoriAdaptGroup>();

            HoriAdaptDontDeal preview = transform.Find("Left/ActionPreviewPanel").AddComponent<HoriAdaptDontDeal>();
            preview.group = group;
            preview.Register();

            HoriAdaptChangeSize listContainer = transform.Find("Left/ActionListContainer").AddComponent<HoriAdaptChangeSize>();
            listContainer.group = group;
            listContainer.priorityLevel = 1;
            listContainer.minWidth = 90 * ScreenResolutionHelper.ScaleRatio;
            listContainer.onAdapt.AddListener(OnHoriAdaptListContainer);
            listContainer.Register();

            HoriAdaptDontDeal operationPanel = transform.Find("Left/ActionOperationPanel").AddComponent<HoriAdaptDontDeal>();
            operationPanel.group = group;
            operationPanel.Register();

            HoriAdaptDontDeal effectPanel = transform.Find("Left/ActionEffectPanel").AddComponent<HoriAdaptDontDeal>();
            effectPanel.group = group;
            effectPanel.Register();

            HoriAdaptDontDeal sortPanel = transform.Find("Left/ActionSortPanel").AddComponent<HoriAdaptDontDeal>();
            sortPanel.group = group;
            sortPanel.Register();


        }

        /// <summary>
        /// Stops the pending refresh, if any, before starting a new one, so a burst of adapt
        /// callbacks yields a single refresh.
        /// </summary>
        private void OnHoriAdaptListContainer()
        {
            if (_task != null)
            {
                _task.Stop();
            }
            _task = Task.CreateTask(WaitRefreshShowingRow(), true);

        }

        /// <summary>
        /// Resets the grid and re-derives control state after a width change. Once the wait ends,
        /// the content returns to row 0 and ActionOperationState runs again; with items selected,
        /// that also recomputes the arrows for the new row count.
        /// </summary>
        private IEnumerator WaitRefreshShowingRow()
        {
            // Waits until the end of the frame before touching the content, so the adapted width
            // has been applied when rows are recomputed.
            yield return new WaitForEndOfFrame();
            ActionContentMoveToIndex(0);
            ActionOperationState();
        }
    }
}
