/*
 * Publishes the end of a drag as a UnityEvent that listeners can join from code or from the
 * inspector. OnEndDrag fires once when the pointer is released after dragging. Get returns the
 * listener already on the object before adding a new one, so all subscribers share a single event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace EltaTix
{
    public class EndDragEventListener : UIBehaviour, IEndDragHandler
    {
        [System.Serializable]
        public class EndDragEvent : UnityEvent<PointerEventData>
        {
        }

        /// <summary>
        /// FormerlySerializedAs keeps inspector data that was saved under the field's earlier name
        /// onEndDrag.
        /// </summary>
        [FormerlySerializedAs("onEndDrag")] [SerializeField]
        private EndDragEvent _onEndDrag = new EndDragEvent();

        public EndDragEvent onEndDrag
        {
            get { return _onEndDrag; }
            set { _onEndDrag = value; }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _onEndDrag.Invoke(eventData);
        }

        public void AddListener(UnityAction<PointerEventData> action)
        {
            _onEndDrag.AddListener(action);
        }

        public void RemoveListener(UnityAction<PointerEventData> action)
        {
            _onEndDrag.RemoveListener(action);
        }

        public static EndDragEventListener Get(GameObject go)
        {
            EndDragEventListener listener = go.GetComponent<EndDragEventListener>();
            if (listener == null) listener = go.AddComponent<EndDragEventListener>();
            return listener;
        }
    }
}
