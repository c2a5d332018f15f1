/*
 * Turns the EventSystem's pointer, drag and deselect callbacks on a UI graphic into typed
 * UnityEvents that other code subscribes to. A drag starts only on a single left-button click
 * while the right and middle buttons are up. After that, OnDrag forwards moves only while
 * IsDraging is true, and OnEndDrag clears both the flag and the cached event data. Outside the
 * editor, OnApplicationFocus ends an active drag using the last cached PointerEventData. Enter and
 * exit events fire only when no mouse button is involved that frame, and they report the nearest
 * ancestor that carries a UIDragItem.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace EltaTix
{
    /// <summary>
    /// The GameObject must also carry a MaskableGraphic, so Unity adds or keeps one alongside this
    /// component.
    /// </summary>
    [RequireComponent(typeof(MaskableGraphic))]
    public class UIDragItem : UTreeItem, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IDeselectHandler, IPointerDownHandler,IPointerUpHandler
    {

        /// <summary>
        /// Each event object is created when the field is initialised, so Invoke works without
        /// setup. The setters can replace an event, and the null checks in the handlers cover a
        /// caller assigning null.
        /// </summary>
        private BeginDrag m_OnBeginDrag = new BeginDrag();
        private Draging m_OnDraging = new Draging();
        private EndDrag m_OnEndDrag = new EndDrag();
        private PointerEnter m_OnPointerEnter = new PointerEnter();
        private PointerExit m_OnPointerExit = new PointerExit();

        private PointerClick m_OnPointDown = new PointerClick();
        private PointerClick m_OnPointUp = new PointerClick();
        private DeselectEvent m_OnDeselect = new DeselectEvent();

        public BeginDrag onBeginDrag
        {
            get { return m_OnBeginDrag; }
            set { m_OnBeginDrag = value; }
        }

        public Draging onDraging
        {
            get { return m_OnDraging; }
            set { m_OnDraging = value; }
        }

        public EndDrag onEndDrag
        {
            get { return m_OnEndDrag; }
            set { m_OnEndDrag = value; }
        }

        public PointerEnter onPointerEnter
        {
            get { return m_OnPointerEnter; }
            set { m_OnPointerEnter = value; }
        }

        public PointerExit onPointerExit
        {
            get { return m_OnPointerExit; }
            set { m_OnPointerExit = value; }
        }

        public PointerClick onPointDown
        {
            get { return m_OnPointDown; }
            set { m_OnPointDown = value; }
        }

        public PointerClick onPointUp
        {
            get { return m_OnPointUp; }
            set { m_OnPointUp = value; }
        }


        public DeselectEvent onDeselect
        {
            get { return m_OnDeselect; }
            set { m_OnDeselect = value; }
        }

        /// <summary>
        /// The base snapshot members return null, a zero-size rect at the origin and Vector3.zero,
        /// so callers must handle an item that supplies no snapshot unless a subclass overrides
        /// them.
        /// </summary>
        public virtual Texture ItemSnapshot
        {
            get
            {
                return null;
            }
        }

        public virtual Rect ItemSnapshotRect
        {
            get
            {
                return Rect.MinMaxRect(0,0,0,0);
            }
        }
       

        public virtual Vector3 ItemSnapshotPosition
        {
            get
            {
                return Vector3.zero;
            }
        }


        private bool isDraging = false;
        public bool IsDraging
        {
            get
            {
                return isDraging;
            }
            set
            {
                isDraging = value;
            }
        }
        /// <summary>
        /// Holds the PointerEventData from the latest begin, drag or end call so OnApplicationFocus
        /// can end the drag with it. It is null whenever no drag is active.
        /// </summary>
        private PointerEventData dragingEventData = null;
        ~UIDragItem()
        {

        }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // A drag that follows a double click (clickCount 2) never starts, so IsDraging stays
            // false and the later OnDrag and OnEndDrag calls do nothing for that gesture.
            if (eventData != null && eventData.clickCount == 1 && eventData.button == PointerEventData.InputButton.Left && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))
            {
                IsDraging = true;
                dragingEventData = eventData;
                if (m_OnBeginDrag != null)
                {
                    // A listener's exception is logged rather than rethrown, and IsDraging has
                    // already been set, so the drag carries on regardless.
                    try
                    {
                        m_OnBeginDrag.Invoke(this, eventData);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e, "");
                    }
                }
            }
        }



        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // Ending only when IsDraging is true means an EndDrag listener never runs for a drag
            // that OnBeginDrag rejected, and a second end call is ignored.
            if (IsDraging)
            {
                IsDraging = false;
                dragingEventData = eventData;
                if (m_OnEndDrag != null)
                {
                    try
                    {
                        m_OnEndDrag.Invoke(this, eventData);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e, "");
                    }
                }
                // The cached data is cleared only after the listeners have run, so an end
                // triggered by focus loss still hands them the last event.
                dragingEventData = null;
            }
        }



        public virtual void OnDrag(PointerEventData eventData)
        {
            // Pressing the right or middle button mid-drag stops move events from reaching
            // listeners but does not end the drag.
            if (IsDraging && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))
            {
                dragingEventData = eventData;
                if (m_OnDraging != null)
                {
                    try
                    {
                        m_OnDraging.Invoke(this, eventData);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e, "");
                    }
                }
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            // All three buttons are tested for held, pressed this frame and released this frame,
            // so hover changes during any click or drag are ignored.
            if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0) && !Input.GetMouseButtonDown(0)
                && !Input.GetMouseButton(1) && !Input.GetMouseButtonUp(1) && !Input.GetMouseButtonDown(1)
                && !Input.GetMouseButton(2) && !Input.GetMouseButtonUp(2) && !Input.GetMouseButtonDown(2))
            {
                if (m_OnPointerEnter != null)
                {
                    // The third argument is the nearest GameObject with a UIDragItem, starting at
                    // the object the pointer entered. This may be this item, an item nested inside
                    // it, or null if none is found.
                    m_OnPointerEnter.Invoke(this, eventData, FindItemRoot(eventData.pointerEnter.transform));
                }
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0) && !Input.GetMouseButtonDown(0)
                && !Input.GetMouseButton(1) && !Input.GetMouseButtonUp(1) && !Input.GetMouseButtonDown(1)
                && !Input.GetMouseButton(2) && !Input.GetMouseButtonUp(2) && !Input.GetMouseButtonDown(2))
            {
                if (onPointerExit != null)
                {
                    onPointerExit.Invoke(this, eventData, FindItemRoot(eventData.pointerEnter.transform));
                }
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (m_OnPointDown != null)
            {
                // Modifier state is read from the keyboard when the event arrives, and listeners
                // receive it as (item, ctrl, shift) with no pointer data.
                var ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                var shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                m_OnPointDown.Invoke(this, ctrl, shift);
            }
            
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (m_OnPointUp != null)
            {
                var ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                var shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                m_OnPointUp.Invoke(this, ctrl, shift);
            }
            

        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            if (m_OnDeselect != null)
            {
                m_OnDeselect.Invoke(this, eventData);
            }
        }

        /// <summary>
        /// This runs on both focus gain and focus loss. In a built player an active drag is ended
        /// through OnEndDrag with the cached data. In the editor the drag is left running.
        /// </summary>
        protected override void OnApplicationFocus(bool focus)
        {
            base.OnApplicationFocus(focus);
            if (IsDraging)
            {
                if (Application.isEditor)
                {
                    return;
                }
                OnEndDrag(dragingEventData);
            }
     

        }


        /// <summary>
        /// Recursively walks from tran up through its parents and returns the first GameObject
        /// holding a UIDragItem, or null once the root is passed. tran itself must not be null.
        /// </summary>
        protected GameObject FindItemRoot(Transform tran)
        {
            if (tran.GetComponent<UIDragItem>() == null)
            {
                if (tran.parent == null)
                {
                    return null;
                }
                return FindItemRoot(tran.parent);

            }
            else
            {
                return tran.gameObject;
            }

        }

        /// <summary>
        /// The generic UnityEvent types are wrapped in these concrete subclasses, one per event
        /// signature, which the fields above instantiate.
        /// </summary>
        public class BeginDrag : UnityEvent<UIDragItem, PointerEventData>
        {

        }

        public class Draging : UnityEvent<UIDragItem, PointerEventData>
        {

        }

        public class EndDrag : UnityEvent<UIDragItem, PointerEventData>
        {

        }

        public class PointerEnter : UnityEvent<UIDragItem, PointerEventData, GameObject>
        {

        }



        public class PointerExit : UnityEvent<UIDragItem, PointerEventData, GameObject>
        {

        }

        public class PointerClick : UnityEvent<UIDragItem,  bool,bool>
        {

        }

        public class DeselectEvent : UnityEvent<UIDragItem, BaseEventData>
        {

        }
    }
}
