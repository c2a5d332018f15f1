/*
 * Turns Unity's drag callback into a serializable UnityEvent, so code can react to drags on any
 * GameObject without writing a handler class. The EventSystem calls OnDrag on every pointer move
 * during a drag. Get reuses an existing component, so repeated calls share one event per object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace EltaTix
{
    public class DragEventListener : UIBehaviour, IDragHandler
    {
        [System.Serializable]
        public class DragEvent : UnityEvent<PointerEventData>
        {
        }

        [FormerlySerializedAs("onDrag")] [SerializeField]
        private DragEvent _onDrag = new DragEvent();

        /// <summary>
        /// Assigning this replaces the event object, and listeners added earlier with AddListener
        /// stay on the old object and stop firing.
        /// </summary>
        public DragEvent onDrag
        {
            get { return _onDrag; }
            set { _onDrag = value; }
        }

        public void OnDrag(PointerEventData eventData)
        {
            _onDrag.Invoke(eventData);
        }

        public void AddListener(UnityAction<PointerEventData> action)
        {
            _onDrag.AddListener(action);
        }

        public void RemoveListener(UnityAction<PointerEventData> action)
        {
            _onDrag.RemoveListener(action);
        }

        public static DragEventListener Get(GameObject go)
        {
            DragEventListener listener = go.GetComponent<DragEventListener>();
            if (listener == null) listener = go.AddComponent<DragEventListener>();
            return listener;
        }
    }
}
