// Stands in for Unity's UnityEngine.UI.Slider: a value between minValue and maxValue (whole numbers when asked) that a press or drag along the slider sets; a change raises onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable, IDragHandler
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue;

        private float m_MaxValue = 1.0f;

        private bool m_WholeNumbers;

        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>The fill shown up to the value (drawing is plain: it is only kept).</summary>
        public RectTransform fillRect { get; set; }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                m_WholeNumbers = value;
                Set(m_Value, true);
            }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        private float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0.0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }

        private void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (m_WholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            if (sendCallback)
            {
                onValueChanged.Invoke(newValue);
            }
        }

        /// <summary>Moves the value to where the pointer is along the slider (left is minValue).</summary>
        private void UpdateDrag(PointerEventData eventData, Camera cam)
        {
            // Unity's Slider measures the pointer against its fill or handle area and follows its
            // direction setting, but this stub always uses its own rect, read from left to right.
            RectTransform clickRect = rectTransform;
            Vector2 localCursor;
            if (clickRect == null || clickRect.rect.size.x <= 0.0f
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, cam, out localCursor))
            {
                return;
            }
            localCursor.x -= clickRect.rect.x;
            normalizedValue = Mathf.Clamp01(localCursor.x / clickRect.rect.size.x);
        }

        private RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>
        /// When a press lands on the handle, Unity's Slider keeps the pointer's offset so the value
        /// does not jump, but this stub always moves the value to the pointer.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            base.OnPointerDown(eventData);
            if (IsActive() && IsInteractable())
            {
                UpdateDrag(eventData, eventData.pressEventCamera);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            UpdateDrag(eventData, eventData.pressEventCamera);
        }
    }
}
