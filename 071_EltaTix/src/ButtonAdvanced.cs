/*
 * Extends the UI Button so that pointer down, up, enter and exit each also raise a public
 * PointerUnityEvent carrying the PointerEventData. Every override invokes its event first and then
 * calls the Button base handler, so listeners run before the button's own handling of that pointer
 * phase.
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// A non-generic subclass of UnityEvent&lt;PointerEventData&gt;, marked Serializable so the
    /// four events can be stored as fields and wired up in the Inspector.
    /// </summary>
    [Serializable]
    public class PointerUnityEvent : UnityEvent<PointerEventData> { }

    /// <summary>
    /// A button that has been adapted to work with touches.
    /// This class extends the Button class. See the Unity doc for more info.
    /// </summary>
    public class ButtonAdvanced : Button, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public PointerUnityEvent onPointerDown = new PointerUnityEvent();
        public PointerUnityEvent onPointerUp = new PointerUnityEvent();
        public PointerUnityEvent onPointerEnter = new PointerUnityEvent();
        public PointerUnityEvent onPointerExit = new PointerUnityEvent();

        public override void OnPointerDown(PointerEventData eventData)
        {
            onPointerDown.Invoke(eventData);
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            onPointerUp.Invoke(eventData);
            base.OnPointerUp(eventData);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter.Invoke(eventData);
            base.OnPointerEnter(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            onPointerExit.Invoke(eventData);
            base.OnPointerExit(eventData);
        }
    }
}
