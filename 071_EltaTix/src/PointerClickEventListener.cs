/*
 * Forwards Unity's pointer-click callback to a serializable UnityEvent, so any GameObject can
 * report clicks to subscribed code. The EventSystem raises a click only when press and release
 * land on the same object. Get adds this component only when none exists, so every caller
 * subscribes to one shared event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace EltaTix
{
    public class PointerClickEventListener : UIBehaviour, IPointerClickHandler
    {
        [System.Serializable]
        public class PointerClickEvent : UnityEvent<PointerEventData>
        {
        }

        [FormerlySerializedAs("onPointerClick")] [SerializeField]
        private PointerClickEvent _onPointerClick = new PointerClickEvent();

        /// <summary>
        /// Setting this swaps out the event object, and anything subscribed through AddListener
        /// before the swap is no longer called.
        /// </summary>
        public PointerClickEvent onPointerClick
        {
            get { return _onPointerClick; }
            set { _onPointerClick = value; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _onPointerClick.Invoke(eventData);
        }

        public void AddListener(UnityAction<PointerEventData> action)
        {
            _onPointerClick.AddListener(action);
        }

        public void RemoveListener(UnityAction<PointerEventData> action)
        {
            _onPointerClick.RemoveListener(action);
        }

        public static PointerClickEventListener Get(GameObject go)
        {
            PointerClickEventListener listener = go.GetComponent<PointerClickEventListener>();
            if (listener == null) listener = go.AddComponent<PointerClickEventListener>();
            return listener;
        }
    }
}
