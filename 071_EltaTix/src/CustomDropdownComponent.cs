/*
 * Extends Unity's Dropdown with two extra listener channels, restyling of the open list and a
 * caption that is shortened to fit. Each time the list opens, CreateBlocker saves the current
 * value in lastValue, copies the item toggles' ColorBlock into _colorBlock, tints the checked item
 * and hooks hover and toggle handlers; DestroyBlocker flips the arrow back. A pick that changes
 * the value reaches ChooseValueAction through the onValueChanged listener from Awake. Picking the
 * entry that is already selected leaves value equal to lastValue, and OnToggleItemValueChanged
 * reports that through NonValueChangedAction. SetValue fills the options from an enum and selects
 * the matching member.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class CustomDropdownComponent : Dropdown
    {
        /// <summary>
        /// Invoked with the new index after each value change, from the onValueChanged listener
        /// added in Awake.
        /// </summary>
        private UnityEventInt ChooseValueAction = new UnityEventInt();

        /// <summary>
        /// Invoked with the current index when an item is turned on while value still equals
        /// lastValue, that is, when the already selected entry is picked again.
        /// </summary>
        private UnityEventInt NonValueChangedAction = new UnityEventInt();
        

        /// <summary>
        /// Holds the enum type last passed to SetValue.
        /// </summary>
        private System.Type enumValueType;

        /// <summary>
        /// Colors copied from the item toggles in CreateBlocker; the hover handlers and SetToggle
        /// apply either this block or a copy with white highlighted and pressed colors.
        /// </summary>
        private ColorBlock _colorBlock;
        
        /// <summary>
        /// Captured each time the list opens, so a later toggle event can tell a re-pick from a
        /// real change.
        /// </summary>
        private int lastValue = 0;

        /// <summary>
        /// The pending SetToggle coroutine task; it is stopped before a new one replaces it.
        /// </summary>
        private ND3DPPTCommon.Task _task;

        protected override void Awake()
        {
            base.Awake();
            
            // The listener ignores its argument and reads this.value, then forwards it and refits
            // the caption to that option's text.
            this.onValueChanged.AddListener(x =>
            {
                this.ChooseValueAction.Invoke(this.value);
                DropdownTitleAdaption(this.captionText, this.options[this.value].text);
            });
        }

        public void AddChooseValueListener(UnityAction<int> action)
        {
            if (action != null) this.ChooseValueAction.AddListener(action);
        }

        public void RemoveChooseValueListener(UnityAction<int> action)
        {
            if (action != null) this.ChooseValueAction.RemoveListener(action);
        }

        public void AddNonValueChangedListener(UnityAction<int> action)
        {
            if (action != null) this.NonValueChangedAction.AddListener(action);
        }

        public void RemoveNonValueChangedListener(UnityAction<int> action)
        {
            if (action != null) this.NonValueChangedAction.RemoveListener(action);
        }

        protected override GameObject CreateBlocker(Canvas rootCanvas)
        {   
            //Save the init value firstly .
            lastValue = value;

            var toggleItems = this.GetComponentsInChildren<Toggle>();
            if (toggleItems != null)
            {
                for (int i = 0; i < toggleItems.Length; i++)
                {
                    // Whenever a toggle's colors differ from the stored block they replace it, so
                    // after the loop _colorBlock holds the last toggle's colors.
                    if (!_colorBlock.Equals(toggleItems[i].colors))
                    {
                        _colorBlock = toggleItems[i].colors;
                    }
                    if (toggleItems[i].isOn == true)
                    {
                        // The checked item's label gets a fixed blue tint.
                        toggleItems[i].GetComponentInChildren<Text>().color = new Color32(0x09, 0x9D, 0xF7, 0xFF);
                        if( _task!=null)
                        {
                            _task.Stop();
                        }
                        // Its colors are changed one frame later by SetToggle; any earlier task is
                        // stopped first so only one runs.
                        _task = ND3DPPTCommon.Task.CreateTask(SetToggle(toggleItems[i]), true);

                    }
                    PointerEnterEventListener.Get(toggleItems[i].gameObject).AddListener(OnMouseEnterItem);
                    PointerExitEventListener.Get(toggleItems[i].gameObject).AddListener(OnMouseExitItem);

                    // Removing before adding keeps a single OnToggleItemValueChanged subscription
                    // per toggle, although this method runs on every open.
                    toggleItems[i].onValueChanged.RemoveListener(OnToggleItemValueChanged);
                    toggleItems[i].onValueChanged.AddListener(OnToggleItemValueChanged);
                }
            } 
            var blocker = base.CreateBlocker(rootCanvas);
            blocker.layer = LayerId.UI;
            var transArrow = this.transform.Find("Arrow");
            if (transArrow != null)
            {
                // The Arrow child is flipped vertically while the list is open; DestroyBlocker
                // sets its scale back to 1.
                transArrow.transform.localScale = new Vector3(1, -1, 1);
            }
            return blocker;
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            base.OnSubmit(eventData);
        }

        /// <summary>
        /// Reacts only to turn-on events, and invokes NonValueChangedAction once for each toggle
        /// that is on while value has not moved from lastValue.
        /// </summary>
        private void OnToggleItemValueChanged(bool isOn)
        {
            if (isOn == true)
            {
                var toggleItems = this.GetComponentsInChildren<Toggle>();
                if (toggleItems != null)
                {
                    for (int i = 0; i < toggleItems.Length; i++)
                    {
                        if (toggleItems[i].isOn == isOn)
                        {
                            if (lastValue == value)        //The first value choosed  is the same with the now value .
                            {
                                if (NonValueChangedAction != null)
                                {
                                    NonValueChangedAction.Invoke(this.value);
                                }
                            }
                        }
                    }
                }      
            }
        }

        protected override GameObject CreateDropdownList(GameObject template)
        {
            var obj= base.CreateDropdownList(template);
            // The coroutine forces the list's CanvasGroup to full opacity 0.15 seconds after the
            // list is built.
            StartCoroutine(WaitforSetAlpha());
            return obj;
        }

        protected override void DestroyDropdownList(GameObject dropdownList)
        {
            base.DestroyDropdownList(dropdownList);
            // Clears the EventSystem selection once the list is gone; the null-conditional skips
            // this when there is no current EventSystem.
            EventSystem.current?.SetSelectedGameObject(null);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Only left clicks open the list; other buttons are ignored.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                base.OnPointerClick(eventData);
            }
        }

        IEnumerator WaitforSetAlpha()
        {
            yield return new WaitForSeconds(0.15f);
            // The list is found by the child name "Dropdown List"; nothing happens if it has
            // already been destroyed.
            var transDropdown = this.transform.Find("Dropdown List");
            if(transDropdown!=null)
            {
                var cg = transDropdown.GetComponent<CanvasGroup>();
                if(cg != null)
                {
                    LogHelper.Log("cg.alpha=" + cg.alpha);
                    cg.alpha = 1;
                }
            }
        }

        /// <summary>
        /// Select
        /// </summary>
        public override void Select()
        {
            // Besides selecting, this closes an open list and forces the Normal visual state.
            base.Select();
            var transDropdownList = this.transform.Find("Dropdown List");
            if (transDropdownList != null)
            {
                this.DestroyDropdownList(transDropdownList.gameObject);
            }

            this.DoStateTransition(Selectable.SelectionState.Normal, true);
        }
        
        protected override void DestroyBlocker(GameObject blocker)
        {
            base.DestroyBlocker(blocker);
            var transArrow = this.transform.Find("Arrow");
            if (transArrow != null)
            {
                transArrow.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            // Leaving the control resets its look to Normal, or to Disabled when it is not
            // interactable.
            if (interactable)
            {
                this.DoStateTransition(Selectable.SelectionState.Normal, true);
            }
            else
            {
                this.DoStateTransition(Selectable.SelectionState.Disabled, true);
            }
        }

        /// <summary>
        /// Rebuilds the options from an enum value's type, one a member: its Description attribute,
        /// or its name when it has none; the matching index is then selected. If no value
        /// matches, the previous index is kept.
        /// </summary>
        public void SetValue(object enumValue)
        {
            this.ClearOptions();
            var enumType = enumValue.GetType();
            this.enumValueType = enumType;
            var attributeType = typeof(System.ComponentModel.DescriptionAttribute);
            var optionStringList = new List<string>();
            var members = System.Enum.GetNames(enumType);
            foreach (var member in members)
            {
                // Only the first Description attribute is used as the label.
                var attributes = enumType.GetField(member).GetCustomAttributes(attributeType, true);
                if (attributes.Length> 0)
                {
                    optionStringList.Add((attributes[0] as System.ComponentModel.DescriptionAttribute).Description);
                }
                else
                {
                    optionStringList.Add(member);
                }
            }
            // optionStringList gets one entry per enum name, so this branch runs only for an enum
            // with no members.
            if (optionStringList.Count == 0)
            {
                this.AddOptions(new List<string>(System.Enum.GetNames(enumType)));
            }
            else
                this.AddOptions(optionStringList);

            // Values are compared as boxed enum values, so any backing type works.
            var typeValues = System.Enum.GetValues(enumType);
            var value = enumValue;
            // GetValues and GetNames share the same order, so index i matches the option built for
            // name i; for enum { A = 2, B = 1 } both list B first, and passing A selects index 1.
            for (var i = 0; i < typeValues.Length; i++)
            {
                if (typeValues.GetValue(i).Equals(value))
                {
                    this.value = i;
                    return;
                }
            }
        }

        private void OnMouseEnterItem(PointerEventData data)
        {
            // The Toggle comes from the event's selectedObject; when that is null the toggle is
            // null and the overload does nothing.
            OnMouseEnterItem(data, data.selectedObject?.GetComponent<Toggle>());
        }

        private void OnMouseExitItem(PointerEventData data)
        {
            OnMouseExitItem(data, data.selectedObject?.GetComponent<Toggle>());
        }

        protected virtual void OnMouseEnterItem(PointerEventData data, Toggle toggle)
        {
            if (toggle != null)
            {
                // Hovering restores the full copied block, while leaving makes highlighted and
                // pressed white, so the highlight colors show only under the pointer.
                toggle.colors = _colorBlock;
            }
        }

        protected virtual void OnMouseExitItem(PointerEventData data, Toggle toggle)
        {
            if (toggle != null)
            {
                var colorBlock = _colorBlock;
                colorBlock.highlightedColor = colorBlock.pressedColor = Color.white;
                toggle.colors = colorBlock;
            }
        }

        IEnumerator SetToggle(Toggle tog)
        {
            // Waits for the end of the frame before changing the checked toggle's colors.
            yield return new WaitForEndOfFrame();
            var colorBlock = _colorBlock;
            colorBlock.highlightedColor = colorBlock.pressedColor = Color.white;
            tog.colors = colorBlock;
        }
        
        
        private void DropdownTitleAdaption(Text captionText, string value)
        {
            if (captionText != null)
            {
                // Errors, for example from Remove receiving a negative index when the rect is
                // narrower than the ellipsis, are logged instead of thrown.
                try
                {
                    var isFull = true;
                    captionText.text = value;
                    var genSettings = captionText.GetGenerationSettings(Vector2.zero);
                    var generator = new TextGenerator();       
                    var width = generator.GetPreferredWidth("...", genSettings);
                    // Each pass keeps about the share of characters that fits, minus one. With a
                    // 100 rect, preferred width 180, ellipsis 20 and 20 characters, Remove(100 /
                    // 200 * 20 - 1) keeps 9, and the loop repeats while the text is still too
                    // wide.
                    while (captionText.preferredWidth + width >captionText.rectTransform.rect.width)
                    {
                        captionText.text = captionText.text.Remove((int)(captionText.rectTransform.rect.width / (captionText.preferredWidth + width) * captionText.text.Length - 1));
                        isFull = false;
                    }
                    if (!isFull)
                    {
                        captionText.text += "...";
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
            }
        }
    }
}
