/*
 * Reports pointer releases on a GameObject through a serializable UnityEvent that carries the
 * release data. It fires on the release even when the release produces no click. Get adds the
 * component only if the object lacks one, so repeated calls return the same listener and event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace EltaTix
{
    public class PointerUpEventListener : UIBehaviour, IPointerUpHandler
    {
        [System.Serializable]
        public class PointerUpEvent : UnityEvent<PointerEventData>
        {
        }

        [FormerlySerializedAs("onPointerUp")] [SerializeField]
        private PointerUpEvent _onPointerUp = new PointerUpEvent();

        /// <summary>
        /// Swapping the event object here disconnects listeners that were added to the earlier one.
        /// </summary>
        public PointerUpEvent onPointerUp
        {
            get { return _onPointerUp; }
            set { _onPointerUp = value; }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _onPointerUp.Invoke(eventData);
        }

        public void AddListener(UnityAction<PointerEventData> action)
        {
            _onPointerUp.AddListener(action);
        }

        public void RemoveListener(UnityAction<PointerEventData> action)
        {
            _onPointerUp.RemoveListener(action);
        }

        public static PointerUpEventListener Get(GameObject go)
        {
            PointerUpEventListener listener = go.GetComponent<PointerUpEventListener>();
            if (listener == null) listener = go.AddComponent<PointerUpEventListener>();
            return listener;
        }
        
    }
}
