/*
 * Forwards Unity pointer click, down, up, enter and exit events on this object to public
 * UnityAction fields, so other code can hook them without subclassing. Each handler null-checks
 * its delegate, so an unassigned field makes that event do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemEventControl:MonoBehaviour,IPointerClickHandler,IPointerDownHandler,IPointerEnterHandler,IPointerExitHandler,IPointerUpHandler
{
    public UnityEngine.Events.UnityAction<PointerEventData> onPointerClick;
    public UnityEngine.Events.UnityAction<PointerEventData> onPointerDown;
    public UnityEngine.Events.UnityAction<PointerEventData> onPointerExit;
    public UnityEngine.Events.UnityAction<PointerEventData> onPointerUp;
    public UnityEngine.Events.UnityAction<PointerEventData> onPointerEnter;
    
    public void OnPointerClick(PointerEventData eventData)
    {
        onPointerClick?.Invoke(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        onPointerDown?.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerExit?.Invoke(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        onPointerUp?.Invoke(eventData);
    }

    /// <summary>
    /// This is an explicit interface implementation, so it is reachable only through
    /// IPointerEnterHandler, which is how the event system calls it.
    /// </summary>
    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter?.Invoke(eventData);
    }
}
