using UnityEngine;
using System;
using UnityEngine.EventSystems;
namespace PriviZo.MediaComponent
{
    /// <summary>
    /// Forwards EventSystem callbacks to public delegates. Events arrive only when the object can
    /// be hit by a raycaster. Assigning a delegate with = replaces any earlier subscriber, so use
    /// += to add one.
    /// </summary>
    [AddComponentMenu("VisionModule/UI/UIEventListen")]
    public class UIEventListen : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDropHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
    {
        /// <summary>
        /// Invoking for OnPointerClick in Eventdata
        /// </summary>
        public PointEventDelegateVoid onClick;
        
        /// <summary>
        /// Invoking for OnPointerDown in Eventdata
        /// </summary>
        public PointEventDelegateVoid onDown;
        
        /// <summary>
        /// Invoking for OnPointerEnter in Eventdata
        /// </summary>
        public PointEventDelegateVoid onEnter;
        
        /// <summary>
        /// Invoking for OnPointerExit in Eventdata
        /// </summary>
        public PointEventDelegateVoid onExit;
        
        /// <summary>
        /// Invoking for OnPointerUp in Eventdata
        /// </summary>
        public PointEventDelegateVoid onUp;
        
        /// <summary>
        /// Invoking for OnSelect in Eventdata
        /// </summary>
        public BaseEventDelegateVoid onSelect;
        
        /// <summary>
        /// Invoking for Deselect in Eventdata
        /// </summary>
        public BaseEventDelegateVoid onDeSelect;
        
        /// <summary>
        /// Invoking for OnUpdateSelect in Eventdata
        /// </summary>
        public BaseEventDelegateVoid onUpdateSelect;
        
        /// <summary>
        /// Invoking for OnBeginDrag in Eventdata
        /// </summary>
        public PointEventDelegateVoid onDragBegin;
        
        /// <summary>
        /// Invoking for OnDrag in Eventdata
        /// </summary>
        public PointEventDelegateVoid onDrag;
        
        /// <summary>
        /// Invoking for OnEndDrag in Eventdata
        /// </summary>
        public PointEventDelegateVoid onDragEnd;
        
        /// <summary>
        /// Invoking for OnDrop in Eventdata
        /// </summary>
        public PointEventDelegateVoid onDrop;
        
        /// <summary>
        /// Invoking for OnSubmit in Eventdata
        /// </summary>
        public BaseEventDelegateVoid onSubmit;
        
        /// <summary>
        /// Invoking for OnCancel in Eventdata
        /// </summary>
        public BaseEventDelegateVoid onCancel;
        
        /// <summary>
        /// Invoking for OnScroll in Eventdata
        /// </summary>
        public PointEventDelegateVoid onScroll;

        public delegate void BaseEventDelegateVoid(BaseEventData eventData);

        public delegate void DelegateInt(int value);

        public delegate void DelegateObject(object obj);

        public delegate void DelegateString(string value);

        /// <summary>
        /// Pointer Event Delegate
        /// </summary>
        /// <param name="eventData">Pointer Event Data</param>
        public delegate void PointEventDelegateVoid(PointerEventData eventData);


        /// <summary>
        /// Returns the existing listener or adds one, so repeated calls on a GameObject share a
        /// single component and its delegates.
        /// </summary>
        public static UIEventListen Get(GameObject go)
        {
            UIEventListen listener = go.GetComponent<UIEventListen>();
            if (listener == null) listener =  go.AddComponent<UIEventListen>();
            return listener;
        }

        /// <summary>
        /// Each handler does nothing when its delegate is unset, so events with no subscriber are
        /// simply dropped.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (this.onDragBegin != null)
            {
                this.onDragBegin(eventData);
            }
        }

        public void OnCancel(BaseEventData eventData)
        {
            if (this.onCancel != null)
            {
                this.onCancel(eventData);
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (this.onDeSelect != null)
            {
                this.onDeSelect(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (this.onDrag != null)
            {
                this.onDrag(eventData);
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (this.onDrop != null)
            {
                this.onDrop(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (this.onDragEnd != null)
            {
                this.onDragEnd(eventData);
            }
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// The empty body satisfies IMoveHandler. Move events are accepted without any callback.
        /// </summary>
        public void OnMove(AxisEventData eventData)
        {
        }

        /// <summary>
        /// The EventSystem raises a click only when the press and the release land on the same
        /// object.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (this.onClick != null)
            {
                this.onClick(eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (this.onDown != null)
            {
                this.onDown(eventData);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (this.onEnter != null)
            {
                this.onEnter(eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (this.onExit != null)
            {
                this.onExit(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.onUp != null)
            {
                this.onUp(eventData);
            }
        }

        /// <summary>
        /// Fires when the EventSystem's selected object changes to this one. OnDeselect fires when
        /// it changes away.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            if (this.onSelect != null)
            {
                this.onSelect(eventData);
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (this.onSubmit != null)
            {
                this.onSubmit(eventData);
            }
        }

        /// <summary>
        /// Sent every frame while this object is selected, so subscribers should stay cheap.
        /// </summary>
        public void OnUpdateSelected(BaseEventData eventData)
        {
            if (this.onUpdateSelect != null)
            {
                this.onUpdateSelect(eventData);
            }
        }
    }
}
