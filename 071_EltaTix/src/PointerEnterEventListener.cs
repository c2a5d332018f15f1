/*
 * Relays Unity's pointer-enter callback to a UnityEvent; LineSpacingItem uses it to start previews
 * when the pointer moves onto a button. Get returns the existing component or adds one, so a
 * GameObject never collects more than one of these through Get.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace EltaTix
{
    public class PointerEnterEventListener : UIBehaviour, IPointerEnterHandler
    {
        [System.Serializable]
        public class PointerEnterEvent : UnityEvent<PointerEventData>
        {
        }

        [FormerlySerializedAs("onPointerEnter")] [SerializeField]
        private PointerEnterEvent _onPointerEnter = new PointerEnterEvent();

        /// <summary>
        /// A new value replaces the whole event, so listeners registered on the previous event stop
        /// receiving calls.
        /// </summary>
        public PointerEnterEvent onPointerEnter
        {
            get { return _onPointerEnter; }
            set { _onPointerEnter = value; }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _onPointerEnter.Invoke(eventData);
        }

        public void AddListener(UnityAction<PointerEventData> action)
        {
            _onPointerEnter.AddListener(action);
        }

        public void RemoveListener(UnityAction<PointerEventData> action)
        {
            _onPointerEnter.RemoveListener(action);
        }

        public static PointerEnterEventListener Get(GameObject go)
        {
            PointerEnterEventListener listener = go.GetComponent<PointerEnterEventListener>();
            if (listener == null) listener = go.AddComponent<PointerEnterEventListener>();
            return listener;
        }
    }
}
