/*
 * A Toggle that reports pointer enter and exit, and keyboard or gamepad navigation select and
 * deselect, through public callbacks. Navigation callbacks fire only for AxisEventData, so
 * selection by pointer or by code does not raise them. Pointer exit clears the event system's
 * current selection. A navigation deselect sends a made-up pointer exit to the toggle and to each
 * MultiSelectBehaviour on the same object, which clears hover visuals, before OnNavigationExit
 * runs.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 仅响应Navigation与Pointer事件调用
    /// </summary>
    public class DropdownToggle : Toggle
    {
        public Action<PointerEventData, Toggle> onMouseEnter;
        public Action<PointerEventData, Toggle> onMouseExit;
        public Action<Toggle> onNavigationEnter;
        public Action<Toggle> OnNavigationExit;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            if (onMouseEnter != null)
            {
                onMouseEnter.Invoke(eventData, this);
            }
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            // Clearing the selection on pointer exit means the toggle does not keep a selected
            // state once the pointer leaves.
            EventSystem.current.SetSelectedGameObject(null, eventData);
            if (onMouseExit !=null)
            {
                onMouseExit.Invoke(eventData, this);
            }
        }
        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            if (eventData is AxisEventData)
            {
                if (onNavigationEnter !=null)
                {
                    onNavigationEnter.Invoke(this);
                }
            }
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            if (eventData is AxisEventData)
            {
                // A fresh pointer event tied to the current event system, used only to drive the
                // exit handlers below.
                PointerEventData pointerEvent = new PointerEventData(EventSystem.current);
                base.OnPointerExit(pointerEvent);
                MultiSelectBehaviour[] multiSelectBehaviours = GetComponents<MultiSelectBehaviour>();
                if (multiSelectBehaviours !=null )
                {
                    for (int i = 0; i < multiSelectBehaviours.Length; i++)
                    {
                        // Each behaviour receives the original deselect event and then the made-up
                        // pointer exit.
                        multiSelectBehaviours[i].OnDeselect(eventData);
                        multiSelectBehaviours[i].OnPointerExit(pointerEvent);
                    }
                }
                if (OnNavigationExit !=null)
                {
                    OnNavigationExit.Invoke(this);
                }
            }
        }
    }
}
