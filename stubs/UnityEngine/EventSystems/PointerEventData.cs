// Stands in for Unity's UnityEngine.EventSystems.PointerEventData: the state of one pointer (mouse button or touch) as the input module tracks it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        private GameObject m_PointerPress;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickTime = 0.0f;
            clickCount = 0;
            scrollDelta = Vector2.zero;
            useDragThreshold = true;
            dragging = false;
            button = InputButton.Left;
        }

        /// <summary>The objects the pointer is over, from the one hit up to the root: each was sent pointer-enter.</summary>
        public List<GameObject> hovered = new List<GameObject>();

        public GameObject pointerEnter { get; set; }

        /// <summary>The object last pressed (kept when pointerPress changes), to count repeated clicks.</summary>
        public GameObject lastPress { get; private set; }

        public GameObject rawPointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        public RaycastResult pointerPressRaycast { get; set; }

        public bool eligibleForClick { get; set; }

        /// <summary>
        /// Internal in this stub, while Unity's pointerId is public, so code outside this assembly
        /// cannot read which pointer the data belongs to.
        /// </summary>
        internal int pointerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 pressPosition { get; set; }

        public float clickTime { get; set; }

        public int clickCount { get; set; }

        public Vector2 scrollDelta { get; set; }

        /// <summary>
        /// Internal here; in Unity useDragThreshold is public, so outside code can switch the drag
        /// threshold off per pointer.
        /// </summary>
        internal bool useDragThreshold { get; set; }

        public bool dragging { get; set; }

        public InputButton button { get; set; }

        public GameObject pointerPress
        {
            get { return m_PointerPress; }
            set
            {
                if (m_PointerPress == value)
                {
                    return;
                }
                lastPress = m_PointerPress;
                m_PointerPress = value;
            }
        }

        public Camera pressEventCamera
        {
            get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; }
        }

        /// <summary>
        /// Internal in this stub, whereas Unity's IsPointerMoving is public.
        /// </summary>
        internal bool IsPointerMoving()
        {
            return delta.sqrMagnitude > 0.0f;
        }

        public bool IsScrolling()
        {
            return scrollDelta.sqrMagnitude > 0.0f;
        }
    }
}
