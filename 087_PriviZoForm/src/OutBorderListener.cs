/*
 * Forwards Unity pointer and drag events on its GameObject to delegates that can be assigned, and
 * does nothing for an event whose delegate is null. Get returns the object's existing listener or
 * adds one, so repeated calls share one component.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PriviZo.Form
{
public class OutBorderListener : MonoBehaviour, 
IPointerClickHandler, 
IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, 
IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Click, enter and exit pass only the event data; down, up and the three drag events also pass
	/// the listener's GameObject.
	/// </summary>
	public delegate void VoidDelegate (PointerEventData eventData);
	public delegate void EventDataDelegate (GameObject obj, PointerEventData eventData);
	/// <summary>
	/// Called when the object is clicked.
	/// </summary>

	public VoidDelegate onClick;

	/// <summary>
	/// Called on press events.
	/// </summary>

	public EventDataDelegate onDown;
	
	/// <summary>
	/// Enter and exit fire as the pointer crosses this object's raycast area.
	/// </summary>
	public VoidDelegate onEnter;

	public VoidDelegate onExit;
	
	public EventDataDelegate onUp;

	/// <summary>
	/// Each is a single delegate field: assigning with = replaces earlier handlers, while += adds
	/// to them.
	/// </summary>
	public EventDataDelegate onBeginDrag;
	public EventDataDelegate onDrag;
	public EventDataDelegate onEndDrag;

	/// <summary>
	/// Get (or add) a listener to the specified game object.
	/// </summary>

	static public OutBorderListener Get (GameObject obj)
	{
		OutBorderListener listener = obj.GetComponent<OutBorderListener>();
		if (listener == null) listener = obj.AddComponent<OutBorderListener>();
		return listener;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (onClick != null) onClick(eventData);
	}

	public void OnPointerDown(PointerEventData eventData)
	{		
		if (onDown != null) onDown(gameObject, eventData);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (onEnter != null) onEnter(eventData);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (onExit != null) onExit(eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (onUp != null) onUp(gameObject, eventData);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (onBeginDrag != null) onBeginDrag(gameObject, eventData);
	}
	public void OnDrag(PointerEventData eventData)
	{
		if (onDrag != null) onDrag(gameObject, eventData);
	}
	public void OnEndDrag(PointerEventData eventData)
	{
		if (onEndDrag != null) onEndDrag(gameObject, eventData);
	}
}
}
