/*
 * Runs a modal dialog that lists animation actions as toggles in one ToggleGroup, split into none,
 * entrance, emphasis, exit, path and 3D sections. OnEnter caches every toggle, attaches one shared
 * handler, marks the toggle matching the selection's current action, and shows or hides toggles by
 * the kinds of items selected. Turning a toggle on maps its object name to an ActionTypeID,
 * removes the selected actions from the current page, adds replacements of that type, records both
 * sides as one undo/redo operation, previews the new actions and closes the dialog. The
 * isToggleValueChangedResponse flag keeps toggles changed by code during sync from rewriting
 * actions. A state-change subscription closes the dialog when the editor enters Play, and OnExit
 * removes it.
 */
using Autofac;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using GalroRo;
using EltaTix.UI.ScreenAdapt;
using EltaTix.UndoRedoOperations;
using SylaTec;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Derives from DlgBase for the OnEnter, OnExit and SetLanguage lifecycle and implements IModal
    /// through RegisterModal and UnregisterModal, which pass the dialog to ModalProxy.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgactionlist.ab")]
    class DlgActionList : DlgBase, IModal
    {
        /// <summary>
        /// Found under the dialog root by the name "Scroll View"; its content holds the toggle
        /// container, and its RectTransform is read by RegeistHoriAdpt and resized by AdptVertical.
        /// </summary>
        ScrollRect scrollView;
        /// <summary>
        /// The one group that spans every section; SyncActionState and OnActionItemValueChanged
        /// both read its active toggles to know which action is chosen, rather than asking which
        /// toggle raised the event.
        /// </summary>
        ToggleGroup toggleGroup;

        /// <summary>
        /// Chosen when the selected items should have no action: applying it removes the actions of
        /// the selected items and adds nothing. SyncActionState also turns it on when the selected
        /// items have no actions.
        /// </summary>
        Toggle toggleActionItemNone;
        Toggle toggleActionItemAppear;
        Toggle toggleActionItemFadeIn;
        Toggle toggleActionItemFlyIn;
        /// <summary>
        /// Shown only for image-only selections, as are the blind, rhombus, circle, box and fade
        /// entrance and exit toggles; see SettMulti2DActionInteractable.
        /// </summary>
        Toggle toggleActionItemWheelIn;
        Toggle toggleActionItemRotateIn;
        Toggle toggleActionItemJumpIn;
        Toggle toggleActionItemBlindIn;
        Toggle toggleActionItemRhombusIn;
        Toggle toggleActionItemCircleIn;
        Toggle toggleActionItemBoxIn;
        Toggle toggleActionItemRotateMoveIn;
        /// <summary>
        /// Sits in the entrance section of the prefab and maps to ActionTypeID.ToyCar in both the
        /// sync and the apply code.
        /// </summary>
        Toggle toggleActionItemToyCar;
        Toggle toggleActionItemGyroscope;
        Toggle toggleActionItemEnlargeShrink;
        /// <summary>
        /// Shown only when the selection is text-only.
        /// </summary>
        Toggle toggleActionItemBoldShow;
        Toggle toggleActionItemDisappear;
        Toggle toggleActionItemFadeOut;
        Toggle toggleActionItemFlyOut;
        Toggle toggleActionItemFloatingOut;
        Toggle toggleActionItemWheelOut;
        Toggle toggleActionItemScaleOut;
        Toggle toggleActionItemRotateOut;
        Toggle toggleActionItemJumpOut;
        Toggle toggleActionItemBlindsOut;
        Toggle toggleActionItemRhombusOut;
        Toggle toggleActionItemCircleOut;
        Toggle toggleActionItemBoxOut;
        Toggle toggleActionItemRotateMoveOut;
        Toggle toggleActionItemMoveUp;
        Toggle toggleActionItemMoveDown;
        Toggle toggleActionItemMoveLeft;
        Toggle toggleActionItemMoveRight;
        Toggle toggleActionItemMoveRightUp;
        Toggle toggleActionItemMoveRightDown;
        /// <summary>
        /// Parent of the 3D-section toggles, kept in a field so SetMulti3DActionInteractable can
        /// hide the whole section when any 2D item is selected.
        /// </summary>
        Transform _transGroupAction3D;
        /// <summary>
        /// Shown only for all-3D selections; its icon and disabled sprite are swapped between model
        /// and text variants, and its hover tip text also depends on whether only models are
        /// selected.
        /// </summary>
        Toggle toggleActionItemEnterFade;
        /// <summary>
        /// Text-only toggle in the 3D section, like Flip and TextFlowLight.
        /// </summary>
        Toggle toggleActionItemOpenText;
        Toggle toggleActionItemFlip;
        /// <summary>
        /// Model-only toggle in the 3D section, like VariableTurntable.
        /// </summary>
        Toggle toggleActionItemTurntable;
        Toggle toggleActionItemVariableTurntable;
        /// <summary>
        /// One toggle for two action types: applying it creates Swing2D when only text is selected
        /// and Swing3D when only models are, and SyncActionState turns it on for either id.
        /// </summary>
        Toggle toggleActionItemSwing;
        Toggle toggleActionItemTextFlowLight;
        Toggle toggleActionItemOutFade;
        /// <summary>
        /// Gate read by OnActionItemValueChanged. SyncActionState sets it to false before it writes
        /// isOn and sets it back to true on both of its exit paths, so restoring the current state
        /// when the dialog opens does not remove and recreate actions.
        /// </summary>
        bool isToggleValueChangedResponse = true;

        /// <summary>
        /// Builds the dialog: finds each toggle by its child name under its section and attaches
        /// the shared handler, then syncs the marked toggle, subscribes to state changes, adjusts
        /// visibility, registers as modal, sets tooltips and registers horizontal adaptation.
        /// Listeners exist before SyncActionState writes isOn, so only the flag keeps the first
        /// sync from applying an action. Transform.Find returns null for a missing child and the
        /// following GetComponent call then throws, so these names must match the prefab.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;

            // Both lookups are relative: "Scroll View" under the dialog root, then "Container"
            // under the scroll content, which carries the ToggleGroup.
            scrollView = transform.Find("Scroll View").GetComponent<ScrollRect>();
            toggleGroup = scrollView.content.Find("Container").GetComponent<ToggleGroup>();            

            // Each section is a direct child of the Container. The toggle object names looked up
            // here are the same strings OnActionItemValueChanged compares, so renaming a toggle in
            // the prefab means changing both places.
            var transGroupActionNone = toggleGroup.transform.Find("GroupActionsNone");
            toggleActionItemNone = transGroupActionNone.Find("ActionItemNone").GetComponent<Toggle>();
            // All toggles share this handler, which receives only the new bool value; it works out
            // the chosen action from the group's active toggles.
            toggleActionItemNone.onValueChanged.AddListener(OnActionItemValueChanged);

            var transGroupActionIn = toggleGroup.transform.Find("GroupActionsIn");
            toggleActionItemAppear = transGroupActionIn.Find("ActionItemAppear").GetComponent<Toggle>();
            toggleActionItemAppear.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemFadeIn = transGroupActionIn.Find("ActionItemFadeIn").GetComponent<Toggle>();
            toggleActionItemFadeIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemFlyIn = transGroupActionIn.Find("ActionItemFlyIn").GetComponent<Toggle>();
            toggleActionItemFlyIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemWheelIn = transGroupActionIn.Find("ActionItemWheelIn").GetComponent<Toggle>();
            toggleActionItemWheelIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemRotateIn = transGroupActionIn.Find("ActionItemRotateIn").GetComponent<Toggle>();
            toggleActionItemRotateIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemJumpIn = transGroupActionIn.Find("ActionItemJumpIn").GetComponent<Toggle>();
            toggleActionItemJumpIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemBlindIn = transGroupActionIn.Find("ActionItemBlindIn").GetComponent<Toggle>();
            toggleActionItemBlindIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemRhombusIn = transGroupActionIn.Find("ActionItemRhombusIn").GetComponent<Toggle>();
            toggleActionItemRhombusIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemCircleIn = transGroupActionIn.Find("ActionItemCircleIn").GetComponent<Toggle>();
            toggleActionItemCircleIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemBoxIn = transGroupActionIn.Find("ActionItemBoxIn").GetComponent<Toggle>();
            toggleActionItemBoxIn.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemToyCar = transGroupActionIn.Find("ActionItemToyCar").GetComponent<Toggle>();
            toggleActionItemToyCar.onValueChanged.AddListener(OnActionItemValueChanged);

            toggleActionItemRotateMoveIn = transGroupActionIn.Find("ActionItemRotateMoveIn").GetComponent<Toggle>();
            toggleActionItemRotateMoveIn.onValueChanged.AddListener(OnActionItemValueChanged);

            // Emphasis section: gyroscope, enlarge/shrink and bold show.
            var transGroupActionEmphasize = toggleGroup.transform.Find("GroupActionsEmphasize");
            toggleActionItemGyroscope = transGroupActionEmphasize.Find("ActionItemGyroscope").GetComponent<Toggle>();
            toggleActionItemGyroscope.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemEnlargeShrink = transGroupActionEmphasize.Find("ActionItemEnlargeShrink").GetComponent<Toggle>();
            toggleActionItemEnlargeShrink.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemBoldShow = transGroupActionEmphasize.Find("ActionItemBoldShow").GetComponent<Toggle>();
            toggleActionItemBoldShow.onValueChanged.AddListener(OnActionItemValueChanged);

            // Exit section; its toggles mirror the entrance ones, with Disappear in place of
            // Appear.
            var transGroupActionOut = toggleGroup.transform.Find("GroupActionsOut");
            toggleActionItemDisappear = transGroupActionOut.Find("ActionItemDisappear").GetComponent<Toggle>();
            toggleActionItemDisappear.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemFadeOut = transGroupActionOut.Find("ActionItemFadeOut").GetComponent<Toggle>();
            toggleActionItemFadeOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemFlyOut = transGroupActionOut.Find("ActionItemFlyOut").GetComponent<Toggle>();
            toggleActionItemFlyOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemWheelOut = transGroupActionOut.Find("ActionItemWheelOut").GetComponent<Toggle>();
            toggleActionItemWheelOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemRotateOut = transGroupActionOut.Find("ActionItemRotateOut").GetComponent<Toggle>();
            toggleActionItemRotateOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemJumpOut = transGroupActionOut.Find("ActionItemJumpOut").GetComponent<Toggle>();
            toggleActionItemJumpOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemBlindsOut = transGroupActionOut.Find("ActionItemBlindsOut").GetComponent<Toggle>();
            toggleActionItemBlindsOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemRhombusOut = transGroupActionOut.Find("ActionItemRhombusOut").GetComponent<Toggle>();
            toggleActionItemRhombusOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemCircleOut = transGroupActionOut.Find("ActionItemCircleOut").GetComponent<Toggle>();
            toggleActionItemCircleOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemBoxOut = transGroupActionOut.Find("ActionItemBoxOut").GetComponent<Toggle>();
            toggleActionItemBoxOut.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemRotateMoveOut = transGroupActionOut.Find("ActionItemRotateMoveOut").GetComponent<Toggle>();
            toggleActionItemRotateMoveOut.onValueChanged.AddListener(OnActionItemValueChanged);

            // Path section with six move directions; none of these toggles are hidden by the
            // visibility methods.
            var transGroupActionPath = toggleGroup.transform.Find("GroupActionsPath");
            toggleActionItemMoveUp = transGroupActionPath.Find("ActionItemMoveUp").GetComponent<Toggle>();
            toggleActionItemMoveUp.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemMoveDown = transGroupActionPath.Find("ActionItemMoveDown").GetComponent<Toggle>();
            toggleActionItemMoveDown.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemMoveLeft = transGroupActionPath.Find("ActionItemMoveLeft").GetComponent<Toggle>();
            toggleActionItemMoveLeft.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemMoveRight = transGroupActionPath.Find("ActionItemMoveRight").GetComponent<Toggle>();
            toggleActionItemMoveRight.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemMoveRightUp = transGroupActionPath.Find("ActionItemMoveRightUp").GetComponent<Toggle>();
            toggleActionItemMoveRightUp.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemMoveRightDown = transGroupActionPath.Find("ActionItemMoveRightDown").GetComponent<Toggle>();
            toggleActionItemMoveRightDown.onValueChanged.AddListener(OnActionItemValueChanged);

            // Kept in a field, unlike the other section transforms, because
            // SetMulti3DActionInteractable toggles the whole section on or off.
            _transGroupAction3D = toggleGroup.transform.Find("GroupActions3D");
            toggleActionItemEnterFade = _transGroupAction3D.Find("ActionItemEnterFade").GetComponent<Toggle>();
            toggleActionItemEnterFade.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemOpenText = _transGroupAction3D.Find("ActionItemOpenText").GetComponent<Toggle>();
            toggleActionItemOpenText.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemFlip = _transGroupAction3D.Find("ActionItemFlip").GetComponent<Toggle>();
            toggleActionItemFlip.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemTurntable = _transGroupAction3D.Find("ActionItemTurntable").GetComponent<Toggle>();
            toggleActionItemTurntable.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemVariableTurntable = _transGroupAction3D.Find("ActionItemVariableTurntable").GetComponent<Toggle>();
            toggleActionItemVariableTurntable.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemSwing = _transGroupAction3D.Find("ActionItemSwing").GetComponent<Toggle>();
            toggleActionItemSwing.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemTextFlowLight = _transGroupAction3D.Find("ActionItemTextFlowLight").GetComponent<Toggle>();
            toggleActionItemTextFlowLight.onValueChanged.AddListener(OnActionItemValueChanged);
            toggleActionItemOutFade = _transGroupAction3D.Find("ActionItemOutFade").GetComponent<Toggle>();
            toggleActionItemOutFade.onValueChanged.AddListener(OnActionItemValueChanged);

            // Runs before the visibility passes, so the toggle it turns on can afterwards be one
            // that those passes hide.
            SyncActionState();

            // Paired with the removal in OnExit; the singleton's event holds a reference to this
            // dialog's handler until then.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            // Both passes read the current selection status and return without changes when it is
            // null.
            SetMulti3DActionInteractable();
            SettMulti2DActionInteractable();
            RegisterModal();
            // SetLanguage reads the selection status itself, because three of the tips depend on
            // it.
            SetLanguage();
            // Needs scrollView, which is cached at the top of this method.
            RegeistHoriAdpt();
        }

        /// <summary>
        /// Attaches a hover tip to each toggle from a MultiLanguageDef key, all anchored MiddleLeft
        /// and passing true as the last argument. EnterFade, Swing and OutFade get model wording
        /// when only models are selected and text wording for any other non-null status; with a
        /// null status those three receive no tip from this method, while every other toggle always
        /// gets one.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            MouseHoverTip.AddMouseHoverTip(toggleActionItemNone.gameObject, MultiLanguageDef.TIP_ActionItemNone, TextAnchor.MiddleLeft, true);
            // Null when there is no usable selection; only the three selection-dependent tips are
            // skipped in that case.
            var status = ActionHelper.GetSelectedActionStatus();
            if (status != null)
            {
                // OnlyModel picks the model keys; every other status, including mixed or 2D
                // selections, gets the text keys.
                if (status.OnlyModel)
                {
                    MouseHoverTip.AddMouseHoverTip(toggleActionItemEnterFade.gameObject, MultiLanguageDef.TIP_ActionItemEnterFade_Model, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(toggleActionItemSwing.gameObject, MultiLanguageDef.TIP_ActionItemSwing_Model, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(toggleActionItemOutFade.gameObject, MultiLanguageDef.TIP_ActionItemOutFade_Model, TextAnchor.MiddleLeft, true);
                }
                else
                {
                    MouseHoverTip.AddMouseHoverTip(toggleActionItemEnterFade.gameObject, MultiLanguageDef.TIP_ActionItemEnterFade_Text, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(toggleActionItemSwing.gameObject, MultiLanguageDef.TIP_ActionItemSwing_Text, TextAnchor.MiddleLeft, true);
                    MouseHoverTip.AddMouseHoverTip(toggleActionItemOutFade.gameObject, MultiLanguageDef.TIP_ActionItemOutFade_Text, TextAnchor.MiddleLeft, true);
                }
            }
            MouseHoverTip.AddMouseHoverTip(toggleActionItemOpenText.gameObject, MultiLanguageDef.TIP_ActionItemOpenText, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFlip.gameObject, MultiLanguageDef.TIP_ActionItemFlip, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemTextFlowLight.gameObject, MultiLanguageDef.TIP_ActionItemTextFlowLight, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemTurntable.gameObject, MultiLanguageDef.TIP_ActionItemTurntable, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemVariableTurntable.gameObject, MultiLanguageDef.TIP_ActionItemVariableTurntable, TextAnchor.MiddleLeft, true);

            MouseHoverTip.AddMouseHoverTip(toggleActionItemAppear.gameObject, MultiLanguageDef.TIP_ActionItemAppear, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFadeIn.gameObject, MultiLanguageDef.TIP_ActionItemFadeIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFlyIn.gameObject, MultiLanguageDef.TIP_ActionItemFlyIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemWheelIn.gameObject, MultiLanguageDef.TIP_ActionItemWheelIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRotateIn.gameObject, MultiLanguageDef.TIP_ActionItemRotateIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemJumpIn.gameObject, MultiLanguageDef.TIP_ActionItemJumpIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBlindIn.gameObject, MultiLanguageDef.TIP_ActionItemBlindIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRhombusIn.gameObject, MultiLanguageDef.TIP_ActionItemRhombusIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemCircleIn.gameObject, MultiLanguageDef.TIP_ActionItemCircleIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBoxIn.gameObject, MultiLanguageDef.TIP_ActionItemBoxIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRotateMoveIn.gameObject, MultiLanguageDef.TIP_ActionItemRotateMoveIn, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemToyCar.gameObject, MultiLanguageDef.TIP_ActionItemToyCar, TextAnchor.MiddleLeft, true);

            MouseHoverTip.AddMouseHoverTip(toggleActionItemGyroscope.gameObject, MultiLanguageDef.TIP_ActionItemGyroscope, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemEnlargeShrink.gameObject, MultiLanguageDef.TIP_ActionItemEnlargeShrink, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBoldShow.gameObject, MultiLanguageDef.TIP_ActionItemBoldShow, TextAnchor.MiddleLeft, true);

            MouseHoverTip.AddMouseHoverTip(toggleActionItemDisappear.gameObject, MultiLanguageDef.TIP_ActionItemDisappear, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFadeOut.gameObject, MultiLanguageDef.TIP_ActionItemFadeOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemFlyOut.gameObject, MultiLanguageDef.TIP_ActionItemFlyOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemWheelOut.gameObject, MultiLanguageDef.TIP_ActionItemWheelOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRotateOut.gameObject, MultiLanguageDef.TIP_ActionItemRotateOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemJumpOut.gameObject, MultiLanguageDef.TIP_ActionItemJumpOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBlindsOut.gameObject, MultiLanguageDef.TIP_ActionItemBlindsOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRhombusOut.gameObject, MultiLanguageDef.TIP_ActionItemRhombusOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemCircleOut.gameObject, MultiLanguageDef.TIP_ActionItemCircleOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemBoxOut.gameObject, MultiLanguageDef.TIP_ActionItemBoxOut, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemRotateMoveOut.gameObject, MultiLanguageDef.TIP_ActionItemRotateMoveOut, TextAnchor.MiddleLeft, true);

            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveUp.gameObject, MultiLanguageDef.TIP_ActionItemMoveUp, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveDown.gameObject, MultiLanguageDef.TIP_ActionItemMoveDown, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveLeft.gameObject, MultiLanguageDef.TIP_ActionItemMoveLeft, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveRight.gameObject, MultiLanguageDef.TIP_ActionItemMoveRight, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveRightUp.gameObject, MultiLanguageDef.TIP_ActionItemMoveRightUp, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(toggleActionItemMoveRightDown.gameObject, MultiLanguageDef.TIP_ActionItemMoveRightDown, TextAnchor.MiddleLeft, true);
        }

        /// <summary>
        /// Undoes what OnEnter registered outside the dialog: the state-transition handler on
        /// PPTStateManager and the modal entry in ModalProxy.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();

            // Without this the manager would keep calling OnStateTransition on a closed dialog.
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;

            UnregisterModal();
        }

        /// <summary>
        /// Shows the 3D section only when the selection has no 2D items, then shows each 3D toggle
        /// for the kinds it supports: EnterFade and OutFade for Only3D, Swing for only text or only
        /// models, OpenText, TextFlowLight and Flip for only text, Turntable and VariableTurntable
        /// for only models. For an all-3D selection it also swaps icons and reorders the toggles.
        /// Example: only models selected shows EnterFade, Turntable, VariableTurntable, Swing and
        /// OutFade, in that order, with the text toggles hidden.
        /// </summary>
        void SetMulti3DActionInteractable()
        {
            var status = ActionHelper.GetSelectedActionStatus();
            // With no status the section keeps whatever visibility the prefab or a previous pass
            // gave it.
            if (status == null) return;
            // Any 2D item hides the whole 3D section, so none of its toggles can be chosen for a
            // mixed selection.
            if (status.Has2D)
            {
                _transGroupAction3D.gameObject.SetActive(false);
            }
            else
            {
                _transGroupAction3D.gameObject.SetActive(true);
                toggleActionItemEnterFade.gameObject.SetActive(status.Only3D);
                toggleActionItemOutFade.gameObject.SetActive(status.Only3D);
                toggleActionItemSwing.gameObject.SetActive(status.OnlyText || status.OnlyModel);
                toggleActionItemOpenText.gameObject.SetActive(status.OnlyText);
                toggleActionItemTextFlowLight.gameObject.SetActive(status.OnlyText);
                toggleActionItemFlip.gameObject.SetActive(status.OnlyText);
                toggleActionItemTurntable.gameObject.SetActive(status.OnlyModel);
                toggleActionItemVariableTurntable.gameObject.SetActive(status.OnlyModel);

                // When Only3D is false the section stays visible with the per-toggle visibility
                // set above, and the icon swap and reordering below are skipped.
                if (!status.Only3D)
                    return;
                // CheckImageName takes OnlyModel and a base sprite name and returns the name to
                // load. The Normal names go to each toggle's Icon image and the Disable names,
                // held in the *HoverSpt variables, go to the disabled sprite.
                var enterFadeSpt = ExtendActionHelper.CheckImageName(status.OnlyModel, "Action_Item_Enter_Fade_Normal");
                var enterFadeHoverSpt = ExtendActionHelper.CheckImageName(status.OnlyModel, "Action_Item_Enter_Fade_Disable");
                var outFadeSpt = ExtendActionHelper.CheckImageName(status.OnlyModel, "Action_Item_Out_Fade_Normal");
                var outFadeHoverSpt = ExtendActionHelper.CheckImageName(status.OnlyModel, "Action_Item_Out_Fade_Disable");
                var swingSpt = ExtendActionHelper.CheckImageName(status.OnlyModel, "Action_Item_Swing_Normal");
                var swingHoverSpt = ExtendActionHelper.CheckImageName(status.OnlyModel, "Action_Item_Swing_Disable");

                // Each toggle's child named "Icon" holds the Image whose sprite ReplaceActionIcon
                // replaces.
                ActionHelper.ReplaceActionIcon(toggleActionItemEnterFade.transform.Find("Icon").GetComponent<Image>(), enterFadeSpt);
                ActionHelper.ReplaceActionIcon(toggleActionItemOutFade.transform.Find("Icon").GetComponent<Image>(), outFadeSpt);
                ActionHelper.ReplaceActionIcon(toggleActionItemSwing.transform.Find("Icon").GetComponent<Image>(), swingSpt);
                // SpriteState is a struct, so each assignment to a toggle's spriteState copies it;
                // changing disabledSprite for the next toggle leaves the earlier ones unchanged.
                // Only disabledSprite is set, so the other sprite states of the three toggles are
                // reset to null.
                SpriteState state = new SpriteState();
                state.disabledSprite = ActionHelper.GetActionIcon(enterFadeHoverSpt);
                toggleActionItemEnterFade.spriteState = state;
                state.disabledSprite = ActionHelper.GetActionIcon(outFadeHoverSpt);
                toggleActionItemOutFade.spriteState = state;
                state.disabledSprite = ActionHelper.GetActionIcon(swingHoverSpt);
                toggleActionItemSwing.spriteState = state;
                // SetSiblingIndex moves a toggle within its section. Setting indices 0, 1, 2 … in
                // sequence leaves these toggles first in the listed order, with the hidden
                // siblings after them.
                if (status.OnlyModel) 
                {
                    toggleActionItemEnterFade.transform.SetSiblingIndex(0);
                    toggleActionItemTurntable.transform.SetSiblingIndex(1);
                    toggleActionItemVariableTurntable.transform.SetSiblingIndex(2);
                    toggleActionItemSwing.transform.SetSiblingIndex(3);
                    toggleActionItemOutFade.transform.SetSiblingIndex(4);
                }
                else
                {
                    // Text order: EnterFade, Flip, Swing, OpenText, TextFlowLight, OutFade.
                    // Turntable and VariableTurntable are hidden for text, so their positions do
                    // not matter here.
                    toggleActionItemEnterFade.transform.SetSiblingIndex(0);
                    toggleActionItemFlip.transform.SetSiblingIndex(1);
                    toggleActionItemSwing.transform.SetSiblingIndex(2);
                    toggleActionItemOpenText.transform.SetSiblingIndex(3);
                    toggleActionItemTextFlowLight.transform.SetSiblingIndex(4);
                    toggleActionItemOutFade.transform.SetSiblingIndex(5);
                }
            }
        }
        /// <summary>
        /// Sets visibility of the 2D toggles that depend on the item kind: BoldShow only for
        /// text-only selections, and the wheel, blind, rhombus, circle, box and fade entrance and
        /// exit toggles only for image-only selections. Appear, FlyIn, JumpIn, RotateIn,
        /// RotateMoveIn, ToyCar, the other emphasis and exit toggles and the path moves keep their
        /// visibility. A null status returns without changes.
        /// </summary>
        void SettMulti2DActionInteractable()
        {
            var status = ActionHelper.GetSelectedActionStatus();
            if (status == null) return;

            //加粗变换 只支持文本
            toggleActionItemBoldShow.gameObject.SetActive(status.OnlyText);
            //转盘进入 只支持图片
            toggleActionItemWheelIn.gameObject.SetActive(status.OnlyImage); 
            //百叶窗进入 只支持图片
            toggleActionItemBlindIn.gameObject.SetActive(status.OnlyImage);
            //菱形进入 只支持图片
            toggleActionItemRhombusIn.gameObject.SetActive(status.OnlyImage);
            //圆形进入 只支持图片
            toggleActionItemCircleIn.gameObject.SetActive(status.OnlyImage);
            //方块进入 只支持图片
            toggleActionItemBoxIn.gameObject.SetActive(status.OnlyImage);
            //淡入 只支持图片
            toggleActionItemFadeIn.gameObject.SetActive(status.OnlyImage);
            
            //转盘退出 只支持图片
            toggleActionItemWheelOut.gameObject.SetActive(status.OnlyImage);
            //百叶窗退出 只支持图片
            toggleActionItemBlindsOut.gameObject.SetActive(status.OnlyImage);
            //菱形退出支持图片
            toggleActionItemRhombusOut.gameObject.SetActive(status.OnlyImage);
            //圆形退出 只支持图片
            toggleActionItemCircleOut.gameObject.SetActive(status.OnlyImage);
            //方块退出 只支持图片
            toggleActionItemBoxOut.gameObject.SetActive(status.OnlyImage);
            //淡出 只支持图片
            toggleActionItemFadeOut.gameObject.SetActive(status.OnlyImage);
        }

        /// <summary>
        /// Closes the dialog when the editor switches to Play; None, Edit and any other state leave
        /// it open.
        /// </summary>
        void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Edit:
                    break;
            }
        }

        /// <summary>
        /// Marks the toggle for the selection's current action so the list opens with it selected.
        /// With no file or page it changes nothing. If items are selected but have no actions, None
        /// is turned on; if every selected action shares one template id, that action's toggle is
        /// turned on; if the ids differ, every toggle is turned off. Example: two FlyIn actions
        /// turn FlyIn on, while FlyIn plus FadeIn turn all toggles off. With no items selected the
        /// toggles keep their state. Any exception is caught, so the dialog still opens.
        /// </summary>
        void SyncActionState()
        {
            // Set first so every isOn write below reaches OnActionItemValueChanged as a no-op.
            isToggleValueChangedResponse = false;
            try
            {
                bool isDiffAction = false;

                // The return leaves the method before the reset after the try/catch, so the flag
                // has to be restored here as well.
                if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
                {
                    isToggleValueChangedResponse = true;
                    return;
                }
                // Fills the selected actions and the selected items; both lists are null-checked
                // below.
                ActionHelper.GetSelectedActionsAndItems(out List<ActionData> actions, out List<BaseInstance> items);

                if (items != null && items.Count > 0)
                {
                    // The first action is the reference; a null first entry is handled like having
                    // no actions and turns None on.
                    if (actions != null && actions.Count > 0 && actions[0] != null)
                    {
                        ActionData action = actions[0];
                        // A single action is never treated as mixed, so the comparison runs only
                        // when there are two or more.
                        if (actions.Count > 1)
                        {
                            // Compares every template id with the first one's; one mismatch marks
                            // the selection as mixed.
                            isDiffAction = !actions.All(actionData => actionData.actionTemplateId.Equals(action.actionTemplateId));
                        }

                        if (!isDiffAction)
                        {
                            // Template ids are strings holding the enum's integer value, so each
                            // branch compares against the ActionTypeID cast to int and formatted.
                            // An id that matches none of these branches turns no toggle on.
                            if (action.actionTemplateId == ((int)ActionTypeID.None).ToString())
                            {
                                toggleActionItemNone.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.Appear).ToString())
                            {
                                toggleActionItemAppear.isOn = true;
                            }
                            else if(action.actionTemplateId == ((int)ActionTypeID.FlyIn).ToString())
                            {
                                toggleActionItemFlyIn.isOn = true;
                            }
                            else if(action.actionTemplateId == ((int)ActionTypeID.WheelIn).ToString())
                            {
                                toggleActionItemWheelIn.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.JumpIn).ToString())
                            {
                                toggleActionItemJumpIn.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.BlindIn).ToString())
                            {
                                toggleActionItemBlindIn.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.RhombusIn).ToString())
                            {
                                toggleActionItemRhombusIn.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.CircleIn).ToString())
                            {
                                toggleActionItemCircleIn.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.BoxIn).ToString())
                            {
                                toggleActionItemBoxIn.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.RotateMoveIn).ToString())
                            {
                                toggleActionItemRotateMoveIn.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.ToyCar).ToString())
                            {
                                toggleActionItemToyCar.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.RotateIn).ToString())
                            {
                                toggleActionItemRotateIn.isOn = true;
                            }
                            else if(action.actionTemplateId == ((int)ActionTypeID.FadeIn).ToString())
                            {
                                toggleActionItemFadeIn.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.EnlargeShrink).ToString())
                            {
                                toggleActionItemEnlargeShrink.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.Gyroscope).ToString())
                            {
                                toggleActionItemGyroscope.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.BoldShow).ToString())
                            {
                                toggleActionItemBoldShow.isOn = true;
                            }
                            else if(action.actionTemplateId == ((int)ActionTypeID.FlyOut).ToString())
                            {
                                toggleActionItemFlyOut.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.WheelOut).ToString())
                            {
                                toggleActionItemWheelOut.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.JumpOut).ToString())
                            {
                                toggleActionItemJumpOut.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.BlindsOut).ToString())
                            {
                                toggleActionItemBlindsOut.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.RhombusOut).ToString())
                            {
                                toggleActionItemRhombusOut.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.CircleOut).ToString())
                            {
                                toggleActionItemCircleOut.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.BoxOut).ToString())
                            {
                                toggleActionItemBoxOut.isOn = true;
                            }
                            else
                            if (action.actionTemplateId == ((int)ActionTypeID.RotateMoveOut).ToString())
                            {
                                toggleActionItemRotateMoveOut.isOn = true;
                            }
                            else
                            if (action.actionTemplateId == ((int)ActionTypeID.RotateOut).ToString())
                            {
                                toggleActionItemRotateOut.isOn = true;
                            }
                            else if(action.actionTemplateId == ((int)ActionTypeID.FadeOut).ToString())
                            {
                                toggleActionItemFadeOut.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.Disappear).ToString())
                            {
                                toggleActionItemDisappear.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.Swing2D).ToString() || action.actionTemplateId == ((int)ActionTypeID.Swing3D).ToString())
                            {
                                // Both swing ids map to the single Swing toggle; when applying,
                                // the handler picks the id again from the selection kind.
                                toggleActionItemSwing.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.OpenText).ToString())
                            {
                                toggleActionItemOpenText.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.TextFlowLight).ToString())
                            {
                                toggleActionItemTextFlowLight.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.Flip).ToString())
                            {
                                toggleActionItemFlip.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.EnterFade).ToString())
                            {
                                toggleActionItemEnterFade.isOn = true;
                            } 
                            else if (action.actionTemplateId == ((int)ActionTypeID.OutFade).ToString())
                            {
                                toggleActionItemOutFade.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.Turntable).ToString())
                            {
                                toggleActionItemTurntable.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.VariableTurntable).ToString())
                            {
                                toggleActionItemVariableTurntable.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.MoveUp).ToString())
                            {
                                toggleActionItemMoveUp.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.MoveDown).ToString())
                            {
                                toggleActionItemMoveDown.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.MoveLeft).ToString())
                            {
                                toggleActionItemMoveLeft.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.MoveRight).ToString())
                            {
                                toggleActionItemMoveRight.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.MoveRightUp).ToString())
                            {
                                toggleActionItemMoveRightUp.isOn = true;
                            }
                            else if (action.actionTemplateId == ((int)ActionTypeID.MoveRightDown).ToString())
                            {
                                toggleActionItemMoveRightDown.isOn = true;
                            }

                            // NotifyToggleOn makes the group switch its other toggles off so only
                            // the marked one stays on. This runs while the flag is still false, so
                            // those changes do not apply actions.
                            foreach (var tg in toggleGroup.ActiveToggles())
                            {
                                toggleGroup.NotifyToggleOn(tg);
                            }
                        }
                        else
                        {
                            // Nothing is marked for a mixed selection, so picking any toggle,
                            // including one of the types already used, counts as a change.
                            toggleGroup.SetAllTogglesOff();
                        }
                    }
                    else
                    {
                        // Selected items without actions show None as the current choice.
                        toggleActionItemNone.isOn = true;
                    }
                }
            }
            catch
            {

            }
            // Reached after normal completion and after a caught exception, so the handler is
            // never left disabled.
            isToggleValueChangedResponse = true;
        }
        /// <summary>
        /// Applies the chosen action type to the selection. Only an on change outside
        /// SyncActionState does anything. It orders the selected actions by page index, maps each
        /// active toggle's object name to an ActionTypeID, collects actions to remove and actions
        /// to add, applies both through FileManager, records them together with UndoRedoManager,
        /// previews the new actions and logs a statistic. The dialog closes after any such on
        /// change, even when no file or page is open.
        /// </summary>
        private void OnActionItemValueChanged(bool isOn)
        {
            // Switching toggles in a group raises an off event for the old toggle and an on event
            // for the new one; only the on event does any work.
            if (isOn && isToggleValueChangedResponse)
            {  
                if(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    ActionHelper.GetSelectedActionsAndItems(out List<ActionData> actions, out List<BaseInstance> items);
                    // Maps each selected action to its current index on the page; Add throws if
                    // the same key appears twice in actions.
                    Dictionary<ActionData, int> dicsActions = new Dictionary<ActionData, int>();
                    foreach (var action in actions)
                    {
                        var index = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, action);
                        dicsActions.Add(action, index);
                    }     
                    // Sorted by page index so the replacements are built in page order. Example:
                    // selected actions at indices 5, 2 and 3 are processed as 2, 3, 5.
                    actions = dicsActions.OrderBy(dic => dic.Value).Select(dic => dic.Key).ToList();
                    if (items != null && items.Count > 0)
                    {
                        // undoActions and newActions collect what is removed and added;
                        // newActionIndoes holds the insert position for each new action, and
                        // undoActionIndoes the old index of each removed one. All four lists are
                        // shared by every active toggle in the loop below.
                        List<ActionData> undoActions = new List<ActionData>();
                        List<ActionData> newActions = new List<ActionData>();
                        List<int> undoActionIndoes = new List<int>();
                        List<int> newActionIndoes = new List<int>();
                        // Each active toggle runs its own full remove, add and record cycle.
                        foreach (var tg in toggleGroup.ActiveToggles())
                        {
                            // Starts as None and isFind starts as true; a name matching no branch
                            // sets isFind to false and that toggle is ignored.
                            ActionTypeID actionType = ActionTypeID.None;
                            bool isFind = true;
                            // These strings are the object names used in OnEnter; a toggle whose
                            // name is missing here is silently ignored.
                            if (tg.gameObject.name == "ActionItemNone")
                            {
                                actionType = ActionTypeID.None;
                            }
                            else if (tg.gameObject.name == "ActionItemFlyIn")
                            {
                                actionType = ActionTypeID.FlyIn;
                            }
                            else if (tg.gameObject.name == "ActionItemWheelIn")
                            {
                                actionType = ActionTypeID.WheelIn;
                            }
                            else if (tg.gameObject.name == "ActionItemJumpIn")
                            {
                                actionType = ActionTypeID.JumpIn;
                            }
                            else if (tg.gameObject.name == "ActionItemBlindIn")
                            {
                                actionType = ActionTypeID.BlindIn;
                            }
                            else if (tg.gameObject.name == "ActionItemRhombusIn")
                            {
                                actionType = ActionTypeID.RhombusIn;
                            }
                            else if (tg.gameObject.name == "ActionItemCircleIn")
                            {
                                actionType = ActionTypeID.CircleIn;
                            }
                            else if (tg.gameObject.name == "ActionItemBoxIn")
                            {
                                actionType = ActionTypeID.BoxIn;
                            }
                            else if (tg.gameObject.name == "ActionItemRotateMoveIn")
                            {
                                actionType = ActionTypeID.RotateMoveIn;
                            }
                            else if (tg.gameObject.name == "ActionItemRotateIn")
                            {
                                actionType = ActionTypeID.RotateIn;
                            }
                            else if (tg.gameObject.name == "ActionItemToyCar")
                            {
                                actionType = ActionTypeID.ToyCar;
                            }
                            else if (tg.gameObject.name == "ActionItemAppear")
                            {
                                actionType = ActionTypeID.Appear;
                            }
                            else if (tg.gameObject.name == "ActionItemFadeIn")
                            {
                                actionType = ActionTypeID.FadeIn;
                            }
                            else if (tg.gameObject.name == "ActionItemEnlargeShrink")
                            {
                                actionType = ActionTypeID.EnlargeShrink;
                            }
                            else if (tg.gameObject.name == "ActionItemGyroscope")
                            {
                                actionType = ActionTypeID.Gyroscope;
                            }
                            else if (tg.gameObject.name == "ActionItemBoldShow")
                            {
                                actionType = ActionTypeID.BoldShow;
                            }
                            else if (tg.gameObject.name == "ActionItemFlyOut")
                            {
                                actionType = ActionTypeID.FlyOut;
                            }
                            else if (tg.gameObject.name == "ActionItemWheelOut")
                            {
                                actionType = ActionTypeID.WheelOut;
                            }
                            else if (tg.gameObject.name == "ActionItemJumpOut")
                            {
                                actionType = ActionTypeID.JumpOut;
                            }
                            else if (tg.gameObject.name == "ActionItemBlindsOut")
                            {
                                actionType = ActionTypeID.BlindsOut;
                            }
                            else if (tg.gameObject.name == "ActionItemRhombusOut")
                            {
                                actionType = ActionTypeID.RhombusOut;
                            }
                            else if (tg.gameObject.name == "ActionItemCircleOut")
                            {
                                actionType = ActionTypeID.CircleOut;
                            }
                            else if (tg.gameObject.name == "ActionItemBoxOut")
                            {
                                actionType = ActionTypeID.BoxOut;
                            }
                            else if (tg.gameObject.name == "ActionItemRotateOut")
                            {
                                actionType = ActionTypeID.RotateOut;
                            }
                            else if (tg.gameObject.name == "ActionItemDisappear")
                            {
                                actionType = ActionTypeID.Disappear;
                            }
                            else if (tg.gameObject.name == "ActionItemFadeOut")
                            {
                                actionType = ActionTypeID.FadeOut;
                            }
                            else if (tg.gameObject.name == "ActionItemRotateMoveOut")
                            {
                                actionType = ActionTypeID.RotateMoveOut;
                            }
                            else if (tg.gameObject.name == "ActionItemEnterFade")
                            {
                                actionType = ActionTypeID.EnterFade;
                            }
                            else if (tg.gameObject.name == "ActionItemSwing")
                            {
                                // If the selection is neither only text nor only models,
                                // actionType stays None and the remove-only branch below runs.
                                var status = ActionHelper.GetSelectedActionStatus();
                                if(status.OnlyText)
                                    actionType = ActionTypeID.Swing2D;
                                else if (status.OnlyModel)
                                    actionType = ActionTypeID.Swing3D;
                            }
                            else if (tg.gameObject.name == "ActionItemOpenText")
                            {
                                actionType = ActionTypeID.OpenText;
                            }
                            else if (tg.gameObject.name == "ActionItemFlip")
                            {
                                actionType = ActionTypeID.Flip;
                            }
                            else if (tg.gameObject.name == "ActionItemTurntable")
                            {
                                actionType = ActionTypeID.Turntable;
                            }
                            else if (tg.gameObject.name == "ActionItemVariableTurntable")
                            {
                                actionType = ActionTypeID.VariableTurntable;
                            }
                            else if (tg.gameObject.name == "ActionItemTextFlowLight")
                            {
                                actionType = ActionTypeID.TextFlowLight;
                            }
                            else if (tg.gameObject.name == "ActionItemOutFade")
                            {
                                actionType = ActionTypeID.OutFade;
                            }
                            else if (tg.gameObject.name == "ActionItemMoveUp")
                            {
                                actionType = ActionTypeID.MoveUp;
                            }
                            else if (tg.gameObject.name == "ActionItemMoveDown")
                            {
                                actionType = ActionTypeID.MoveDown;
                            }
                            else if (tg.gameObject.name == "ActionItemMoveLeft")
                            {
                                actionType = ActionTypeID.MoveLeft;
                            }
                            else if (tg.gameObject.name == "ActionItemMoveRight")
                            {
                                actionType = ActionTypeID.MoveRight;
                            }
                            else if (tg.gameObject.name == "ActionItemMoveRightUp")
                            {
                                actionType = ActionTypeID.MoveRightUp;
                            }
                            else if (tg.gameObject.name == "ActionItemMoveRightDown")
                            {
                                actionType = ActionTypeID.MoveRightDown;
                            }
                            else
                            {
                                isFind = false;
                            }
                            if (isFind)
                            {
                                //编辑动画
                                if (actionType == ActionTypeID.None)
                                {
                                    // None replaces the removal list with every action the
                                    // selected items have on the current page; nothing is added,
                                    // so applying None clears their animations.
                                    var utrActions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, items);
                                    undoActions = utrActions;
                                }
                                else
                                {
                                    // Selected items with no actions: one new action per item.
                                    // Items after the first are set to WithPrevious, so only the
                                    // first keeps the start type CreateAction gave it; an item for
                                    // which CreateAction returns null gets nothing. No insert
                                    // positions are recorded, so the later AddAction call without
                                    // positions is used.
                                    if (actions == null || actions.Count < 1)
                                    {
                                        for (int i = 0; i < items.Count; i++)
                                        {
                                            var action = ActionModule.Instance.CreateAction(items[i].Data.Id, actionType);
                                            if (action != null)
                                            {
                                                if (i > 0)
                                                {
                                                    action.startType = ActionStartType.WithPrevious;
                                                }
                                                newActions.Add(action);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Existing actions: each one is scheduled for removal and,
                                        // when its item still exists, replaced by a new action
                                        // that keeps its start type. The insert position is the
                                        // old index minus the number of duplicates skipped so far.
                                        int index = 0;
                                        Dictionary<string, bool> dicItemIds = new Dictionary<string, bool>();
                                        // Example: A on item X at 2, B on item X at 3 and C on
                                        // item Y at 5, both items selected: A gives a new action
                                        // at 2, B is skipped and index becomes 1, C gives a new
                                        // action at 4.
                                        for (int i = 0; i < actions.Count; i++)
                                        {
                                            // An action whose item is no longer on the page is
                                            // still removed but gets no replacement.
                                            var item = FileManager.Instance.CurrentFile.CurrentPage.GetItemByID(actions[i].itemId);
                                            undoActions.Add(actions[i]);
                                            undoActionIndoes.Add(dicsActions[actions[i]]);

                                            if (item != null)
                                            {
                                                // Resolves the shared ItemSelection from the Autofac
                                                // container and checks whether the item's root is
                                                // selected; only such items are deduplicated.
                                                if (DependencyInjection.Container.Resolve<ItemSelection>().HasSelection(item.Root))
                                                {
                                                    // A selected item with several actions ends up with
                                                    // a single new action; the count of skipped ones
                                                    // shifts later insert positions down.
                                                    if(dicItemIds.ContainsKey(actions[i].itemId))
                                                    {
                                                        index += 1;
                                                        continue;
                                                    }
                                                    dicItemIds.Add(actions[i].itemId, true);
                                                    var action = ActionModule.Instance.CreateAction(item.Data.Id, actionType);
                                                    if (action != null)
                                                    {
                                                        action.startType = actions[i].startType;
                                                        newActions.Add(action);
                                                        newActionIndoes.Add(dicsActions[actions[i]] - index);
                                                    }
                                                }
                                                else
                                                {
                                                    // Items whose root is not selected are not
                                                    // deduplicated: each of their actions gets its own
                                                    // replacement.
                                                    var action = ActionModule.Instance.CreateAction(item.Data.Id, actionType);
                                                    if (action != null)
                                                    {
                                                        action.startType = actions[i].startType;
                                                        newActions.Add(action);
                                                        newActionIndoes.Add(dicsActions[actions[i]] - index);
                                                    }
                                                }                                        
                                            }    
                                        }
                                    }
                                }

                                List<ActionUndoRedoInfo> newActionInfos = new List<ActionUndoRedoInfo>();
                                List<ActionUndoRedoInfo> utrActionInfos = new List<ActionUndoRedoInfo>();

                                // Removal is recorded only when there is something to remove; for
                                // a fresh selection undoActions is empty.
                                if (undoActions.Count > 0)
                                {
                                    // Item and index for every action on the page are captured
                                    // before RemoveAction, so the undo record holds the index each
                                    // action had while it was still on the page.
                                    Dictionary<ActionData, BaseInstance> curActionItems = new Dictionary<ActionData, BaseInstance>();
                                    Dictionary<ActionData, int> curActionIndexs = new Dictionary<ActionData, int>();
                                    var allActions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile,FileManager.Instance.CurrentFile.CurrentPage);

                                    if (allActions != null && allActions.Count > 0)
                                    {
                                        for (int i = 0; i < allActions.Count; i++)
                                        {
                                            var itemAction = allActions[i];
                                            if (itemAction != null)
                                            {
                                                curActionItems[itemAction] = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile,FileManager.Instance.CurrentFile.CurrentPage, itemAction.itemId);
                                                curActionIndexs[itemAction] = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemAction);
                                            }
                                        }
                                    }

                                    // RemoveAction returns the actions it removed; each one
                                    // becomes an undo record with the item and index captured
                                    // above.
                                    var removeActions = FileManager.Instance.RemoveAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, undoActions);
                                    if (removeActions != null && removeActions.Count > 0)
                                    {
                                        for (int i = 0; i < removeActions.Count; i++)
                                        {
                                            var removeAction = removeActions[i];
                                            if (removeAction != null)
                                            {
                                                var utrActionInfo = new ActionUndoRedoInfo();
                                                utrActionInfo.actionData = removeAction;
                                                utrActionInfo.item = curActionItems[removeAction];
                                                utrActionInfo.actionIndex = curActionIndexs[removeAction];
                                                utrActionInfos.Add(utrActionInfo);
                                            }
                                        }
                                    }
                                }
                                // An empty position list means the new actions were created
                                // without positions, for items that had none or for None, which
                                // adds nothing. They are added without indices, and their
                                // resulting indices are read back afterwards.
                                if (newActionIndoes.Count < 1)
                                {
                                    // Each added action's item and index are read back from the
                                    // page after the add, so the redo record holds where it
                                    // actually landed.
                                    var addActions = FileManager.Instance.AddAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions);
                                    if (addActions != null && addActions.Count > 0)
                                    {
                                        for (int i = 0; i < addActions.Count; i++)
                                        {
                                            var addAction = addActions[i];
                                            if (addAction != null)
                                            {
                                                var newActionInfo = new ActionUndoRedoInfo();
                                                newActionInfo.actionData = addAction;
                                                newActionInfo.item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, addAction.itemId);
                                                newActionInfo.actionIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, addAction);
                                                newActionInfos.Add(newActionInfo);
                                            }
                                        }
                                    }

                                    // Fills newActionIndoes with the indices the new actions now
                                    // have, so the list is no longer empty for any later active
                                    // toggle.
                                    if (newActions != null)
                                    {
                                        for (int i = 0; i < newActions.Count; i++)
                                        {
                                            var actionIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions[i]);
                                            newActionIndoes.Add(actionIndex);
                                        }
                                    }
                                }
                                else
                                {
                                    // Inserts each new action at the position computed above, so
                                    // the replacements take the places of the removed actions.
                                    var addActions = FileManager.Instance.AddAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActions, newActionIndoes);
                                    if (addActions != null && addActions.Count > 0)
                                    {
                                        for (int i = 0; i < addActions.Count; i++)
                                        {
                                            var addAction = addActions[i];
                                            if (addAction != null)
                                            {
                                                var newActionInfo = new ActionUndoRedoInfo();
                                                newActionInfo.actionData = addAction;
                                                newActionInfo.item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, addAction.itemId);
                                                newActionInfo.actionIndex = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, addAction);
                                                newActionInfos.Add(newActionInfo);
                                            }
                                        }
                                    }
                                }
                                // Added and removed actions go into one UndoRedoActionMix, so the
                                // switch is recorded as a single operation; nothing is recorded
                                // when both lists are empty.
                                if (newActions.Count > 0 || undoActions.Count > 0)
                                {
                                    UndoRedoActionMix undoRedoActionMix = new UndoRedoActionMix(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newActionInfos, utrActionInfos);
                                    UndoRedoManager.Instance.AddOperation(undoRedoActionMix);
                                }
                            }

                        }
                        // Each new action is previewed through EditActionControl; after None this
                        // list is empty and nothing plays.
                        for (int i = 0; i < newActions.Count; i++)
                        {
                            var action = newActions[i];
                            if(action != null)
                            {
                                SylaTec.EditActionControl.Instance.PreviewAction(action);
                            }
                        }
                    }
                    // Logged whenever a file and page are open, including when no items were
                    // selected and nothing changed.
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionPane_Dropdown_ApplyAction]);
                }
                // Closes after any on change that got past the gate, whether or not anything was
                // applied.
                UIManager.Instance.Close(this);
            }
        }

        /// <summary>
        /// Called from OnEnter; adds the dialog to ModalProxy's modal handling.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }
        /// <summary>
        /// Called from OnExit, undoing RegisterModal.
        /// </summary>
        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        /// <summary>
        /// Adds a HoriAdaptGroup to the dialog root and a HoriAdaptDropDownList to the scroll view,
        /// links them, and sets priority 1, a minimum width, and paddings scaled by ScaleRatio.
        /// AdptVertical is hooked to run on each adapt before the handle registers. Example:
        /// ScaleRatio 1.5 gives minWidth 675 and rightPadding 933. leftPadding is the scroll view's
        /// current anchored x and is not scaled.
        /// </summary>
        public void RegeistHoriAdpt()
        {
            var group = transform.AddComponent<HoriAdaptGroup>();
            var handle = scrollView.gameObject.AddComponent<HoriAdaptDropDownList>();
            handle.group = group;
            handle.priorityLevel = 1;
            handle.minWidth = 450 * ScreenResolutionHelper.ScaleRatio;
            handle.leftPadding = (scrollView.transform as RectTransform).anchoredPosition.x;
            handle.rightPadding = (623 - 1) * ScreenResolutionHelper.ScaleRatio;
            handle.onAdapt.AddListener(AdptVertical);
            handle.Register();
        }

        /// <summary>
        /// Shrinks the scroll view vertically so its bottom edge stays within Screen.height; it
        /// never enlarges it.
        /// </summary>
        void AdptVertical()
        {
            // The distance from the top to the scroll view's bottom is the absolute anchored y
            // plus its rect height. Example: y of -200 and a height of 900 give 1100.
            var yDistanceToGround = Mathf.Abs((scrollView.transform as RectTransform).anchoredPosition.y) + (scrollView.transform as RectTransform).rect.height;
            // With a screen height of 1000, the 1100 from the example exceeds it by 100, and
            // sizeDelta loses 100 in y.
            if (yDistanceToGround > Screen.height)
            {
                (scrollView.transform as RectTransform).sizeDelta -= new Vector2(0, yDistanceToGround - Screen.height);
            }
        }
    }
}
