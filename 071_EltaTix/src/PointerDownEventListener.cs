/*
 * Exposes the moment a pointer is pressed on a GameObject as a UnityEvent with the press data. It
 * fires on the press itself, before any release or click. Get finds or adds the component, so
 * several callers attaching to the same object add their listeners to one event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace EltaTix
{
    public class PointerDownEventListener : UIBehaviour, IPointerDownHandler
    {
        [System.Serializable]
        public class PointerDownEvent : UnityEvent<PointerEventData>
        {
        }

        [FormerlySerializedAs("onPointerDown")] [SerializeField]
        private PointerDownEvent _onPointerDown = new PointerDownEvent();

        /// <summary>
        /// Replacing this event object leaves earlier AddListener subscribers attached to the
        /// discarded one.
        /// </summary>
        public PointerDownEvent onPointerDown
        {
            get { return _onPointerDown; }
            set { _onPointerDown = value; }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _onPointerDown.Invoke(eventData);
        }

        public void AddListener(UnityAction<PointerEventData> action)
        {
            _onPointerDown.AddListener(action);
        }

        public void RemoveListener(UnityAction<PointerEventData> action)
        {
            _onPointerDown.RemoveListener(action);
        }

        public static PointerDownEventListener Get(GameObject go)
        {
            PointerDownEventListener listener = go.GetComponent<PointerDownEventListener>();
            if (listener == null) listener = go.AddComponent<PointerDownEventListener>();
            return listener;
        }
    }
}
