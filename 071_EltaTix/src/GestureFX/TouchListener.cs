/*
 * Turns Unity touch input, or the left mouse button when touch is unsupported or no finger is
 * down, into three events: a new finger, a released finger, and an update with the tracked touch
 * list. _touchInfos is the tracked set, matched against each frame's touches by fingerId. The
 * mouse is treated as one Touch struct with its own negative finger id, and _isMouseTouch keeps
 * touch-release and count tracking out of the way while the mouse button is held.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using System.Linq;

namespace GestureFX
{
    /// <summary>
    /// 监听触摸事件
    /// </summary>
    public class TouchListener : MonoBehaviour
    {
        /// <summary>
        /// A concrete subclass is needed for Unity to serialize and show the generic UnityEvent in
        /// the inspector.
        /// </summary>
        [System.Serializable]
        public class TouchEvent : UnityEvent<Touch> { }

        [System.Serializable]
        public class TouchUpdateEvent : UnityEvent<List<Touch>> { }

        /// <summary>
        /// FormerlySerializedAs keeps listeners that were saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("onTouchNewFinger")]
        [SerializeField]
        private TouchEvent _onTouchNewFinger = new TouchEvent();
        public TouchEvent onTouchNewFinger { get { return _onTouchNewFinger; } set { _onTouchNewFinger = value; } }

        [FormerlySerializedAs("onTouchFingerRelease")]
        [SerializeField]
        private TouchEvent _onTouchFingerRelease = new TouchEvent();
        public TouchEvent onTouchFingerRelease { get { return _onTouchFingerRelease; } set { _onTouchFingerRelease = value; } }

        [FormerlySerializedAs("onTouchUpdate")]
        [SerializeField]
        private TouchUpdateEvent _onTouchUpdate = new TouchUpdateEvent();
        public TouchUpdateEvent onTouchUpdate { get { return _onTouchUpdate; } set { _onTouchUpdate = value; } }

        /// <summary>
        /// Last touch count seen; not updated while a mouse press is in progress.
        /// </summary>
        private int _curTouchCount = 0;//当前的触摸数量
        private bool _isMouseTouch = false;

        /// <summary>
        /// Reassigned as well as edited, so a list reference kept from onTouchUpdate can be out of
        /// date.
        /// </summary>
        private List<Touch> _touchInfos = new List<Touch>();

        private void Update()
        {
            if (Input.touchSupported)
            {
                int touchCount = Input.touchCount;
                if (touchCount > 0)
                {
                    Touch[] touches = Input.touches;
                    // If nothing was tracked, every current touch is reported as a new finger.
                    if (_touchInfos.Count == 0)
                    {
                        _touchInfos = new List<Touch>(Input.touches);
                        for (int i = 0; i < _touchInfos.Count; i++)
                        {
                            onTouchNewFinger.Invoke(_touchInfos[i]);
                        }
                    }
                    else
                    {
                        //移除已经不用的
                        for (int i = 0; i < _touchInfos.Count;)
                        {
                            Touch finger = _touchInfos[i];
                            var queries = from t in touches where t.fingerId == finger.fingerId select t;

                            if (queries.Count() == 0)//移除
                            {
                                _touchInfos.RemoveAt(i);
                                onTouchFingerRelease.Invoke(finger);
                            }
                            else
                            {
                                // The tracked entry is replaced with this frame's Touch, so
                                // position and phase are current.
                                _touchInfos[i] = queries.ElementAt(0);
                                ++i;
                            }
                        }
                        //添加新的
                        for (int i = 0; i < touches.Length; ++i)
                        {
                            Touch finger = touches[i];
                            var queries = from t in _touchInfos where t.fingerId == finger.fingerId select t;
                            if (queries.Count() == 0)//添加新的
                            {
                                _touchInfos.Add(finger);
                                onTouchNewFinger.Invoke(finger);
                            }
                        }
                    }

                   // Fired every frame that has touches, after releases and additions.
                   onTouchUpdate.Invoke(_touchInfos);
                }
                else if (!_isMouseTouch)
                {
                    // With no fingers down, each remaining touch is released from front to back.
                    if (_touchInfos.Count > 0)//移除之前的所有触摸
                    {
                        while (_touchInfos.Count > 0)
                        {
                            Touch finger = _touchInfos[0];
                            _touchInfos.RemoveAt(0);
                            onTouchFingerRelease.Invoke(finger);
                        }
                    }
                }

                // Count changes are tracked only for real touches; going to zero clears the list.
                if (!_isMouseTouch)//移动端
                {
                    if (touchCount != _curTouchCount) //触摸的数量发生改变    
                    {
                        OnTouchCountChanged(_curTouchCount, touchCount);
                    }
                    _curTouchCount = touchCount;
                }
                // On touch devices the mouse is polled too when no finger is down.
                if (touchCount == 0)
                {
                    DealMouseTouch();
                }
            }
            else//Pc 编辑器环境等 
            {
                DealMouseTouch();
            }
        }

        private void DealMouseTouch()
        {
            // A press replaces any tracked touches with one new Touch and reports the count going
            // from 0 to 1.
            if (Input.GetMouseButtonDown(0))
            {
                _isMouseTouch = true;
                _touchInfos = new List<Touch>()
                {
                    new Touch()
                    {
                        rawPosition = Input.mousePosition,
                        position = Input.mousePosition,
                        type = TouchType.Direct,
                        phase = TouchPhase.Began,
                        fingerId = GetWindowFingerId(),
                        deltaTime = 0,
                        radius = 0.0f
                    }
                };
                onTouchNewFinger.Invoke(_touchInfos[0]);
                OnTouchCountChanged(0, 1);
            }
            else if (_isMouseTouch && Input.GetMouseButton(0))
            {
                // Touch is a struct, so the changed copy has to be written back into the list.
                Touch touchInfo = _touchInfos[0];
                // deltaTime adds up over the whole press instead of holding the last frame's time.
                touchInfo.deltaTime += Time.deltaTime;
                Vector2 curPosition = Input.mousePosition;
                // Unity's Vector2 equality is approximate, so very small moves count as
                // stationary.
                if (curPosition == touchInfo.position)
                {
                    touchInfo.phase = TouchPhase.Stationary;
                }
                else
                {
                    touchInfo.phase = TouchPhase.Moved;
                }
                touchInfo.position = curPosition;
                _touchInfos[0] = touchInfo;
                onTouchUpdate.Invoke(_touchInfos);
            }
            else if (_isMouseTouch && Input.GetMouseButtonUp(0))
            {
                // On release the touch is reported as Ended at the mouse position, then the count
                // change to zero clears the list.
                _isMouseTouch = false;
                Touch touch = _touchInfos[0];
                touch.phase = TouchPhase.Ended;
                touch.position = Input.mousePosition;
                _touchInfos[0] = touch;
                onTouchFingerRelease.Invoke(touch);
                OnTouchCountChanged(1, 0);
            }
        }

        private void OnTouchCountChanged(int prevTouchCount, int curTouchCount)
        {
            LogHelper.Log("Touch Count Change. prev: " + prevTouchCount + "  cur: " + curTouchCount);
            if (curTouchCount == 0)
            {
                _touchInfos.Clear();
            }
        }

        /// <summary>
        /// Starts at -123 and goes down by one on each mouse press.
        /// </summary>
        private int _windowFingerId = -123;
        private int GetWindowFingerId()
        {
            // Reset before int.MinValue is reached, so the decrement never wraps and int.MinValue
            // is never returned.
            if (_windowFingerId <= int.MinValue)
            {
                _windowFingerId = -123;
            }
            return _windowFingerId--;
        }
    }
}
