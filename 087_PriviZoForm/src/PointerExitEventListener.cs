/*
 * Passes pointer-exit events from the EventSystem on to a serialized UnityEvent. OnPointerExit
 * invokes it with the event data, and listeners are managed with AddListener and RemoveListener.
 * Get looks up the component on a GameObject and adds one when it is absent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace PriviZo.Form
{
    internal class PointerExitEventListener : UIBehaviour, IPointerExitHandler
    {
        [Serializable]
        public class PointerExitEvent : UnityEvent<PointerEventData>
        {
        }

        /// <summary>
        /// FormerlySerializedAs maps data stored under onPointerExit onto this field when it loads.
        /// </summary>
        [FormerlySerializedAs("onPointerExit")]
        [SerializeField]
        private PointerExitEvent _onPointerExit = new PointerExitEvent();

        public PointerExitEvent onPointerExit { get { return this._onPointerExit; } set { this._onPointerExit = value; } }

        public void OnPointerExit(PointerEventData eventData)
        {
            this._onPointerExit.Invoke(eventData);
        }

        public void AddListener(UnityAction<PointerEventData> action)
        {
            _onPointerExit.AddListener(action);
        }

        public void RemoveListener(UnityAction<PointerEventData> action)
        {
            _onPointerExit.RemoveListener(action);
        }

        public static PointerExitEventListener Get(GameObject go)
        {
            var listener = go.GetComponent<PointerExitEventListener>();
            // An existing listener is reused, so every Get on that object hands back the same
            // event.
            if (listener == null) listener = go.AddComponent<PointerExitEventListener>();
            return listener;
        }
    }
}
