/*
 * Extends the UI button with two optional callbacks that get the pointer data on enter and exit.
 * Each callback runs after the base button has handled the event.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RallaTor.Scripts.View
{
    /// <summary>
    /// A button that tells when the pointer enters or leaves it.
    /// </summary>
    public class CustomButton : Button
    {
        public Action<PointerEventData> onPointerEnter;
        public Action<PointerEventData> onPointerExit;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            // The base call comes first, so the button's own transition happens before any
            // listener runs.
            base.OnPointerEnter(eventData);
            onPointerEnter?.Invoke(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            onPointerExit?.Invoke(eventData);
        }
    }
}
