/*
 * Extends the UI slider so that a value the user sets by dragging or pressing is reported once per
 * gesture, with the value from before the gesture and the value after it. The value is captured in
 * m_ValueTemp when a drag or press starts. When the drag or press ends it is compared with the
 * current value, and OnValueManualChanged fires only if they differ.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PriviZo.MediaComponent
{
    using UnityEngine;

    internal class SliderEx : UnityEngine.UI.Slider, IBeginDragHandler, IEndDragHandler
    {
        public class SliderManualEvent : UnityEngine.Events.UnityEvent<float, float>
        {
            
        }

        /// <summary>
        /// Baseline value taken at the start of a gesture and compared with the slider value when
        /// the gesture ends.
        /// </summary>
        private float m_ValueTemp = 0.0f;

        private SliderManualEvent onValueManualChanged = new SliderManualEvent();
        
        public SliderManualEvent OnValueManualChanged { get => onValueManualChanged; set => onValueManualChanged = value; }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_ValueTemp = value;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (m_ValueTemp != value)
            {
                if (onValueManualChanged != null)
                {
                    onValueManualChanged.Invoke(m_ValueTemp, value);
                }

                // Moving the baseline up to the new value means that whichever of end-drag and
                // pointer-up runs second finds no difference, so one gesture is reported once.
                m_ValueTemp = value;
            }
            
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            m_ValueTemp = value;
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            if (m_ValueTemp != value)
            {
                if (onValueManualChanged != null)
                {
                    onValueManualChanged.Invoke(m_ValueTemp, value);
                }

                m_ValueTemp = value;
            }
            
        }
    }
}
