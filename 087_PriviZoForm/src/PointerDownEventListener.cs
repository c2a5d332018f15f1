/*
 * Bridges EventSystem pointer-down events to a serialized UnityEvent that carries the
 * PointerEventData. Subscribers are added and removed with AddListener and RemoveListener, and Get
 * finds or adds the component.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace PriviZo.Form
{
    internal class PointerDownEventListener : UIBehaviour, IPointerDownHandler
    {
        [Serializable]
        public class PointerDownEvent : UnityEvent<PointerEventData>
        {
        }

        /// <summary>
        /// FormerlySerializedAs lets data serialized under the name onPointerDown load into this
        /// field.
        /// </summary>
        [FormerlySerializedAs("onPointerDown")]
        [SerializeField]
        private PointerDownEvent _onPointerDown = new PointerDownEvent();

        /// <summary>
        /// Assigning a new event through the setter drops every listener added to the previous one.
        /// </summary>
        public PointerDownEvent onPointerDown { get { return this._onPointerDown; } set { this._onPointerDown = value; } }

        public void OnPointerDown(PointerEventData eventData)
        {
            this._onPointerDown.Invoke(eventData);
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
            var listener = go.GetComponent<PointerDownEventListener>();
            // An existing listener is reused, so repeated Get calls on the same object share one
            // event.
            if (listener == null) listener = go.AddComponent<PointerDownEventListener>();
            return listener;
        }
    }
}
