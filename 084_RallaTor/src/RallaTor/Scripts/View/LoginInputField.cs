/*
 * Extends the input field so that pointer events and submission are raised again as public
 * UnityEvents, after the base class has handled them, so the login view can attach listeners
 * without subclassing.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RallaTor.Scripts.View
{
    /// <summary>
    /// The login panel's input field: tells when the pointer enters, leaves or presses it, and when its text is
    /// submitted (Enter).
    /// </summary>
    public class LoginInputField : InputField
    {
        /// <summary>
        /// Hides InputField.onSubmit with a parameterless event; Awake forwards the base event,
        /// which carries the text, to it.
        /// </summary>
        public new UnityEvent onSubmit = new UnityEvent();
        public UnityEvent<PointerEventData> onPointerEnter = new UnityEvent<PointerEventData>();
        public UnityEvent<PointerEventData> onPointerExit = new UnityEvent<PointerEventData>();
        public UnityEvent<PointerEventData> onPointerDown = new UnityEvent<PointerEventData>();

        protected override void Awake()
        {
            base.Awake();
            base.onSubmit.AddListener(text => onSubmit.Invoke());
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            // The base call runs first, so the field's own state is updated before any listener
            // runs.
            base.OnPointerEnter(eventData);
            onPointerEnter.Invoke(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            onPointerExit.Invoke(eventData);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            onPointerDown.Invoke(eventData);
        }
    }
}
