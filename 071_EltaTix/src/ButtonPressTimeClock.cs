/*
 * Fires a repeating event while the left pointer button is held on this UI element, and an end
 * event when the hold stops. OnPointerDown resets the elapsed counter, fires the tick event once
 * at once, and starts the Timing coroutine. Timing adds fixedDeltaTime after each physics step and
 * fires again at MinPressTime and then every IntervalTime. The shared _isPress flag is what ends
 * that loop; OnPointerUp, OnDisable and setting interactable to false clear it. The end event
 * fires on release only while interactable, or from the interactable setter when a hold is cut
 * short.
 */
using UnityEngine.Serialization;

namespace EltaTix
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using System.Collections;

    /// <summary>
    /// 按钮长按响应器,可用于如减号按钮等
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ButtonPressTimeClock : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Copied onto any Selectable on the same object by the interactable setter; while false,
        /// presses are ignored and a running Timing loop exits at its next check.
        /// </summary>
        private bool _interactable = true;
        /// <summary>
        /// Seconds from press to the second tick. With the defaults 0.5 and 0.04, ticks come at
        /// about 0, 0.5, 0.54, 0.58 seconds and so on, rounded to whole physics steps.
        /// </summary>
        private float _minPressTime = 0.5f;
        private float _intervalTime = 0.04f;
        //长按计时事件
        [FormerlySerializedAs("onTimingClock")]
        [SerializeField] private TimingClockEvent _onTimingClock = new TimingClockEvent();
        //长按结束
        [FormerlySerializedAs("onTimingClockEnd")]
        [SerializeField] private TimingClockEvent _onTimingClockEnd = new TimingClockEvent();
        //是否长按中
        private bool _isPress = false;
        //长按起始
        private float _time = 0f;
        /// <summary>
        /// 按钮是否可交互
        /// </summary>
        public bool interactable
        {
            get { return _interactable; }
            set
            {
                _interactable = value;
                Selectable selectable = GetComponent<Selectable>();
                if (selectable != null)
                {
                    selectable.interactable = value;
                }
                // The end event is raised here only when a hold is in progress, so listeners still
                // get a matching end when the control is disabled mid-hold; the later OnPointerUp
                // then returns early because _interactable is false.
                if (value == false && _isPress == true)
                {
                    _isPress = false;
                    if (_onTimingClockEnd != null)
                    {
                        _onTimingClockEnd.Invoke();
                    }
                }
            }
        }
        /// <summary>
        /// 长按最小触发时间(单位:秒),最小为0
        /// </summary>
        public float MinPressTime
        {
            get { return _minPressTime; }
            set {
                // Negative values clamp to 0, which makes the second tick come on the first fixed
                // step after the press.
                if (value <= 0)
                    value = 0;
                this._minPressTime = value;
            }
        }
        /// <summary>
        /// 长按间隔触发时间(单位:秒),需大于0
        /// </summary>
        public float IntervalTime
        {
            get { return _intervalTime; }
            set {
                // With a non-positive interval targetTime would never move ahead of _time; the
                // physics step is used instead, which gives about one tick per fixed update.
                if (value <= 0)
                    value = Time.fixedDeltaTime;
                this._intervalTime = value;
            }
        }

        /// <summary>
        /// 计时触发事件
        /// </summary>
        public TimingClockEvent onTimingClock
        {
            get { return _onTimingClock; }
            set { this._onTimingClock = value; }
        }

        /// <summary>
        /// 长按结束事件响应
        /// </summary>
        public TimingClockEvent onTimingClockEnd
        {
            get { return _onTimingClockEnd; }
            set { this._onTimingClockEnd = value; }
        }
        /// <summary>
        /// Clearing the flag makes a still-running Timing loop stop at its next check; no end event
        /// is raised on this path.
        /// </summary>
        private void OnDisable()
        {
            this._isPress = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (_interactable == false)
            {
                return;
            }
            // The flag must be set before the coroutine starts, because Timing's loop condition
            // reads it.
            _isPress = true;
            _time = 0;
            OnTimeClock();
            StartCoroutine(this.Timing());
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            // The flag is cleared before the interactable check, so releasing always ends the hold
            // even when the end event is suppressed.
            _isPress = false;
            if (_interactable == false)
            {
                return;
            }
            if (_onTimingClockEnd != null)
            {
                _onTimingClockEnd.Invoke();
            }
        }

        IEnumerator Timing()
        {
            // targetTime is local to each run, so MinPressTime is read once per press while
            // IntervalTime is reread on every tick.
            float targetTime = this._minPressTime;

            while (_interactable && this._isPress)
            {
                yield return new WaitForFixedUpdate();
                // Time is summed from fixed steps, not read from a clock, so ticks follow the
                // number of physics updates.
                _time += Time.fixedDeltaTime;
                if (_time >= targetTime)
                {
                    targetTime += this._intervalTime;
                    OnTimeClock();
                }
            }
        }
        
        private void OnTimeClock()
        {
            if (_onTimingClock != null)
            {
                _onTimingClock.Invoke();
            }
        }

        [Serializable]
        public class TimingClockEvent : UnityEvent { }
    }
}
