/*
 * Forwards Unity EventSystem pointer, selection, submit and cancel callbacks on a GameObject to
 * assignable public delegate fields, so callers can react to UI events without writing their own
 * handler component. Get attaches at most one listener per object by reusing an existing one, and
 * callers then assign or chain delegates on it. Each forwarding method invokes its delegate only
 * when one is set, so an event with no handler does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEventListen : UnityEngine.MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDropHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
{
    public delegate void DelegateObject(object obj);
    public delegate void DelegateString(string value);
    public delegate void DelegateInt(int value);
    public delegate void PointEventDelegateVoid(PointerEventData eventData);
    public delegate void BaseEventDelegateVoid(BaseEventData eventData);
    /// <summary>
    /// Returns the listener already on the object or adds one, so repeated calls on the same object
    /// share one component and its delegates.
    /// </summary>
    public static UIEventListen Get(GameObject go)
    {
        var listen = go.GetComponent<UIEventListen>();
        if (listen == null) listen = go.AddComponent<UIEventListen>();
        return listen;
    }
    /// <summary>
    /// These are public delegate fields: assigning with = replaces any earlier handlers on the
    /// shared listener, while += adds to them.
    /// </summary>
    public PointEventDelegateVoid onClick;
    public PointEventDelegateVoid onDown;
    public PointEventDelegateVoid onEnter;
    public PointEventDelegateVoid onExit;
    public PointEventDelegateVoid onUp;

    /// <summary>
    /// Selection callbacks take BaseEventData rather than PointerEventData, because selection can
    /// come from keyboard or controller navigation as well as from pointers.
    /// </summary>
    public BaseEventDelegateVoid onSelect;
    public BaseEventDelegateVoid onDeSelect;
    public BaseEventDelegateVoid onUpdateSelect;

    public PointEventDelegateVoid onDragBegin;
    public PointEventDelegateVoid onDrag;
    public PointEventDelegateVoid onDragEnd;
    public PointEventDelegateVoid onDrop;

    public BaseEventDelegateVoid onSubmit;
    public BaseEventDelegateVoid onCancel;

    public PointEventDelegateVoid onScroll;
    public void OnBeginDrag(PointerEventData eventData)
    {
        // The null check skips the call when no handler is assigned, and every forwarding method
        // below follows the same pattern.
        if (onDragBegin != null)
        {
            onDragBegin(eventData);
        }
    }

    public void OnCancel(BaseEventData eventData)
    {
        if (onCancel != null)
        {
            onCancel(eventData);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (onDeSelect != null)
        {
            onDeSelect(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (onDrag != null)
        {
            onDrag(eventData);
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (onDrop != null)
        {
            onDrop(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onDragEnd != null)
        {
            onDragEnd(eventData);
        }
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
    }

    public void OnMove(AxisEventData eventData)
    {
    }

    /// <summary>
    /// Unity raises a click only when the pointer is released over the same object it was pressed
    /// on, after OnPointerUp.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(eventData);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null)
        {
            onEnter(eventData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null)
        {
            onExit(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(eventData);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (onSelect != null)
        {
            onSelect(eventData);
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (onSubmit != null)
        {
            onSubmit(eventData);
        }
    }

    /// <summary>
    /// The EventSystem calls this each frame while this object is the selected one, so a handler
    /// here runs once per frame.
    /// </summary>
    public void OnUpdateSelected(BaseEventData eventData)
    {
        if (onUpdateSelect != null)
        {
            onUpdateSelect(eventData);
        }
    }
}
