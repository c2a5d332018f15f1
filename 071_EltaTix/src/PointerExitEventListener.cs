/*
 * Relays Unity's pointer-exit callback to a UnityEvent. DlgLineSpacing listens both on each item
 * and on its whole container, where an exit locks previews. Get reuses the component already on
 * the object before adding one, so every caller joins the same event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace EltaTix
{
    public class PointerExitEventListener : UIBehaviour, IPointerExitHandler
    {
        [System.Serializable]
        public class PointerExitEvent : UnityEvent<PointerEventData>
        {
        }

        [FormerlySerializedAs("onPointerExit")] [SerializeField]
        private PointerExitEvent _onPointerExit = new PointerExitEvent();

        /// <summary>
        /// Assigning a new event drops every listener added before it through AddListener.
        /// </summary>
        public PointerExitEvent onPointerExit
        {
            get { return _onPointerExit; }
            set { _onPointerExit = value; }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _onPointerExit.Invoke(eventData);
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
            PointerExitEventListener listener = go.GetComponent<PointerExitEventListener>();
            if (listener == null) listener = go.AddComponent<PointerExitEventListener>();
            return listener;
        }
    }
}
