using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    /// <summary>
    /// The pointer entering and leaving an object, told to one handler each (set, not added), with the object.
    /// </summary>
    public class EventTriggerListener : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void VoidDelegate(GameObject go);

        public VoidDelegate onEnter;

        public VoidDelegate onExit;

        public static EventTriggerListener Get(GameObject go)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener == null) listener = go.AddComponent<EventTriggerListener>();
            return listener;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onEnter != null) onEnter(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onExit != null) onExit(gameObject);
        }
    }
}
