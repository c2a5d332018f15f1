/*
 * A Slider that lets the base slider handle press and release first, then raises its own
 * UnityEvents, so listeners can react to the start and end of a size drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EltaTix
{
    /// <summary>
    /// 图表编辑图表大小滑动块
    /// </summary>
    public class UIChartSizeSlider : Slider
    {
        public UnityEngine.Events.UnityEvent OnPointerDownEvent;
        public UnityEngine.Events.UnityEvent OnPointerUpEvent;

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            
            OnPointerDownEvent.Invoke();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            OnPointerUpEvent.Invoke();
        }
    }
}
