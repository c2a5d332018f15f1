/*
 * Base component for objects that take mouse events forwarded from elsewhere. Each "Precisely"
 * method records the event kind and raises the matching FormEventManager event with this
 * GameObject. The public methods only record the kind. Enabling or disabling the component reports
 * this GameObject and its new state to the manager.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace PriviZo.Form
{
    public class MouseEventHandler : MonoBehaviour
    {
        /// <summary>
        /// Defaults to true. FormItemEventListener sets it to false on the selected form's handler
        /// during a cell press, and nothing in this class reads it.
        /// </summary>
        public bool interactableDrag = true;
    
        #region event function implement
        /// <summary>
        /// Last event kind seen. Begin-drag and drag both record Drag, and end-drag records Up, the
        /// same as a release.
        /// </summary>
        protected MouseEventType mouseEventType = MouseEventType.None;

        /// <summary>
        /// Internal and virtual, so code in the same assembly can forward events here and
        /// subclasses can override them. These are the methods FormItemEventListener calls.
        /// </summary>
        internal virtual void OnPointerEnterPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Enter;
            PriviZo.Form.Events.FormEventManager.Instance.InvokePointerEnterFormEvent(gameObject, eventData);
        }
        internal virtual void OnPointerExitPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Exit;
            PriviZo.Form.Events.FormEventManager.Instance.InvokePointerExitFormEvent(gameObject, eventData);
        }
        internal virtual void OnPointerDownPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Down;
            PriviZo.Form.Events.FormEventManager.Instance.InvokePointerDownFormEvent(gameObject, eventData);
        }
        internal virtual void OnPointerUpPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Up;
            PriviZo.Form.Events.FormEventManager.Instance.InvokePointerUpFormEvent(gameObject, eventData);
        }
        internal virtual void OnBeginDragPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Drag;
            PriviZo.Form.Events.FormEventManager.Instance.InvokeBeginDragFormEvent(gameObject, eventData);
        }
        internal virtual void OnDragPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Drag;
            PriviZo.Form.Events.FormEventManager.Instance.InvokeDragFormEvent(gameObject, eventData);
        }
        internal virtual void OnEndDragPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Up;
            PriviZo.Form.Events.FormEventManager.Instance.InvokeEndDragFormEvent(gameObject, eventData);
        }

        //---------- Brief ----------//

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            // These public overloads only set mouseEventType and raise no manager event.
            mouseEventType = MouseEventType.Enter;
        }
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Exit;
        }
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Down;
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Up;
        }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Drag;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Drag;
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Up;
        }
        #endregion

        /// <summary>
        /// Unity calls this whenever the component becomes enabled, including on first activation.
        /// OnDisable reports false in the same way.
        /// </summary>
        protected virtual void OnEnable()
        {
            Form.Events.FormEventManager.Instance.InvokeEnableHandleEvent(gameObject, true);
        }
        protected virtual void OnDisable()
        {
            Form.Events.FormEventManager.Instance.InvokeEnableHandleEvent(gameObject, false);
        }
    }
}
