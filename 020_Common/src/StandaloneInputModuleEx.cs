/*
 * Extends Unity's StandaloneInputModule so that, after the base module updates its pointer data
 * each frame, the mouse state is classified into one event kind and sent to MouseManager.Instance
 * as ResonseInfo records. Keyboard handling is then handed to KeyboardManager. DealMouseEvent
 * picks one button and classifies the frame, DealMouseDoubleClick turns releases into Click or
 * DoubleClick, and DispachEvent turns the classification into one or more sends. Per-button state
 * lives in m_eMouseEvent, which holds the last event sent per button, and m_isResetEvent, which
 * marks slots to clear to None at the start of the next frame. This lets a gesture such as a drag
 * span frames as a begin, continuations and an end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Common
{
    /// <summary>
    /// 鼠标输入
    /// 其中有些鼠标事件判断，我自己重写的时候，获取不到相应必要数据，所以从unitasks中copy下来
    /// 自己增加或计算了一些判断
    /// </summary>
    public class StandaloneInputModuleEx : StandaloneInputModule
    {
        /// <summary>
        /// 鼠标滚轮是否正在滚动
        /// </summary>
        bool isMouseScrolling = false;
        /// <summary>
        /// 鼠标间隔时长
        /// </summary>
        float scrollInterval = 0.5f;

        /// <summary>
        /// 鼠标上次滚动时间
        /// </summary>
        float lastScrollTime = 0;

        /// <summary>
        /// 双击计算时间间隔
        /// </summary>
        const float m_doubleClickCalcTime = 0.3f;

        /// <summary>
        /// 是否重置事件
        /// </summary>
        bool[] m_isResetEvent = new bool[3];

        /// <summary>
        /// 鼠标事件
        /// </summary>
        EMouseEvent[] m_eMouseEvent = new EMouseEvent[3];

        /// <summary>
        /// 枚举对应
        /// </summary>
        Dictionary<int, EMouseKey> m_dicMouseKey = new Dictionary<int, EMouseKey>();

        /// <summary>
        /// 鼠标敲击时间（用来判断双击鼠标）
        /// </summary>
        Dictionary<EMouseKey, float> m_dicMouseClickTime = new Dictionary<EMouseKey, float>();

        /// <summary>
        /// 鼠标拖拽的对象引用
        /// </summary>
        GameObject raycastObj;

        /// <summary>
        /// Keys are Unity's mouse pointer ids as used by GetPointerData: -1 left, -2 right, -3
        /// middle. Each EMouseKey's integer value serves as the button number for Input and as the
        /// index into the three-slot arrays.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_dicMouseKey.Add(-1, EMouseKey.Left);
            m_dicMouseKey.Add(-2, EMouseKey.Right);
            m_dicMouseKey.Add(-3, EMouseKey.Middle);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void Process()
        {
            // Base processing runs first, so the pointer data read below reflects this frame.
            base.Process();
            try
            {
                // One try covers both mouse and keyboard, so an exception in DealMouseEvent skips
                // the keyboard calls for that frame. The exception is logged and not rethrown out
                // of Process.
                DealMouseEvent();
                KeyboardManager.Instance.DealKeyBoardEvent();
                KeyboardManager.Instance.KeyBoardUpEvent();
            }
            catch (System.Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 处理鼠标事件
        /// </summary>
        protected void DealMouseEvent()
        {
            // Slots flagged in an earlier frame, after a click, double click or release, return to
            // None here. Every flag is then cleared, so a reset takes effect one frame after it is
            // requested.
            for (int i = 0; i < m_isResetEvent.Length; i++)
            {
                if (m_isResetEvent[i])
                {
                    m_eMouseEvent[i] = EMouseEvent.None;
                }
                m_isResetEvent[i] = false;
            }

            bool isEventUp = false;
            bool isEventDown = false;
            int key = 0;
            EMouseKey mouseKey = EMouseKey.None;
            EMouseEvent eventType = EMouseEvent.None;
            PointerEventData pressData = null;
            bool inputKeyUp = false;
            // Each button is checked for down, then up, then held, and the loop stops at the first
            // match. At most one button is handled per frame, even when several are active.
            foreach (var item in m_dicMouseKey)
            {
                int val = (int)item.Value;
                if (UnityEngine.Input.GetMouseButtonDown(val))
                {
                    mouseKey = item.Value;
                    key = item.Key;
                    isEventDown = true;
                    break;
                }

                if (UnityEngine.Input.GetMouseButtonUp(val))
                {
                    mouseKey = item.Value;
                    key = item.Key;
                    isEventUp = true;
                    eventType = EMouseEvent.Up;
                    break;
                }

                if (UnityEngine.Input.GetMouseButton(val))
                {
                    mouseKey = item.Value;
                    key = item.Key;
                    break;
                }
            }

            // key stays 0 only when no button is down, up or held, since all pointer ids used as
            // keys are negative.
            if (key == 0)
            {

                // Scroll and hover are read from the middle-button pointer data. If no such data
                // exists yet, nothing is sent this frame.
                base.GetPointerData(kMouseMiddleId, out pressData, false);
                if (pressData == null) return;
                if (pressData.IsScrolling() && pressData.scrollDelta.sqrMagnitude != 0f)
                {
                    eventType = EMouseEvent.Scrolling;
                }
                else
                {
                    // After scrolling stops, isMouseScrolling is still true, and nothing is sent
                    // until scrollInterval has passed since the last scroll frame. Then one more
                    // Scrolling is produced, which DispachEvent marks as the end. For example,
                    // with the last scroll at 10.0 s, frames before 10.5 s send nothing and the
                    // first frame at or after 10.5 s sends the end.
                    if (isMouseScrolling)
                    {
                        if (Time.realtimeSinceStartup - lastScrollTime >= scrollInterval)
                        {
                            eventType = EMouseEvent.Scrolling;
                        }
                    }
                    else
                    {
                        if (pressData.delta.magnitude != 0)
                        {
                            eventType = EMouseEvent.Moving;
                        }
                        else
                        {
                            // Enter, Hover and Exit are decided only on frames without movement,
                            // by comparing the current raycast hit with raycastObj. Coming to rest
                            // over a different object yields Exit first, then Enter for the new
                            // object on a later still frame.
                            if (pressData.pointerCurrentRaycast.gameObject != null)
                            {
                                if (raycastObj == null)
                                {
                                    eventType = EMouseEvent.Enter;
                                    raycastObj = pressData.pointerCurrentRaycast.gameObject;
                                }
                                else if (raycastObj == pressData.pointerCurrentRaycast.gameObject)
                                {
                                    eventType = EMouseEvent.Hover;
                                }
                                else
                                {
                                    eventType = EMouseEvent.Exit;
                                    raycastObj = null;
                                }
                            }
                            else if (raycastObj != null)
                            {
                                eventType = EMouseEvent.Exit;
                                raycastObj = null;
                            }
                        }
                    }
                }
            }
            else
            {
                base.GetPointerData(key, out pressData, false);
                if (pressData == null) return;
                if (isEventDown)
                {
                    eventType = EMouseEvent.Down;
                }
                else if (isEventUp)
                {
                    GameObject startObj = pressData.pointerPressRaycast.gameObject;
                    GameObject endObj = pressData.pointerCurrentRaycast.gameObject;

                    // A release over the object it was pressed on, or within a squared distance of
                    // 0.1 of the press position, counts as a click. Anything else leaves eventType
                    // as Up, which leads only to the Up send.
                    if (startObj != null && startObj == endObj && !inputKeyUp)
                    {
                        eventType = DealMouseDoubleClick(mouseKey);
                    }
                    else
                    {
                        Vector2 upPosition = pressData.position;
                        //距离
                        if ((pressData.pressPosition - upPosition).sqrMagnitude < 0.1f)
                        {
                            eventType = DealMouseDoubleClick(mouseKey);
                        }
                    }
                }
                else
                {
                    if (pressData.delta.sqrMagnitude > 0)
                    {
                        // While a button is held and moving, the frame is Moving when nothing was
                        // pressed or dragged under the pointer, otherwise Draging. A held button
                        // that does not move gives None.
                        if (pressData.rawPointerPress == null && pressData.pointerDrag == null)
                        {
                            eventType = EMouseEvent.Moving;
                        }
                        else
                        {
                            eventType = EMouseEvent.Draging;
                        }
                    }
                }
            }

            // Called even with None; that sends nothing unless a release is pending.
            DispachEvent(mouseKey, eventType, pressData, isEventDown, isEventUp);
        }

        /// <summary>
        /// Click times are stored per button, and a click within 0.3 s of that button's previous
        /// click is DoubleClick. For example, clicks at 1.00, 1.25 and 1.50 s give Click,
        /// DoubleClick, DoubleClick, because the stored time moves forward on every click.
        /// </summary>
        private EMouseEvent DealMouseDoubleClick(EMouseKey mouseKey)
        {
            EMouseEvent eventType = EMouseEvent.Click;
            if (mouseKey != EMouseKey.None)
            {
                float lastTime;
                if (m_dicMouseClickTime.TryGetValue(mouseKey, out lastTime))
                {
                    float curTime = Time.realtimeSinceStartup;
                    if (curTime - lastTime <= m_doubleClickCalcTime)
                    {
                        eventType = EMouseEvent.DoubleClick;
                    }
                    m_dicMouseClickTime[mouseKey] = curTime;
                }
                else
                {
                    m_dicMouseClickTime[mouseKey] = Time.realtimeSinceStartup;
                }
            }
            return eventType;
        }

        private void DispachEvent(EMouseKey mouseKey, EMouseEvent eventType, PointerEventData ptData, bool isDown, bool isUp)
        {
            bool isNeedSendEvent = false;
            
            //不使用对象池===》对象池就不会相互交叉
            MouseManager.ResonseInfo info = new MouseManager.ResonseInfo();
            // A new ResonseInfo is made per call. The same instance is reused for every event in
            // sendEvents with only eventtype changed, so fields set anywhere below apply to all
            // sends of this frame.
            info.mousekey = mouseKey;
            // For the None button, key holds None's integer value. The slot arrays are only
            // indexed on the button path and on release, which always has a button.
            int key = (int)mouseKey;
            List<EMouseEvent> sendEvents = new List<EMouseEvent>();
            info.clickTime = ptData.clickTime;
            info.curPostion = ptData.position;
            if (mouseKey == EMouseKey.None)
            {
                if (eventType == EMouseEvent.Scrolling)
                {
                    isNeedSendEvent = true;
                    info.mousekey = EMouseKey.Middle;
                    info.delta = ptData.scrollDelta;
                    // isEventBegin marks the first Scrolling after a pause, and isEventEnd marks
                    // the frame where the pointer data no longer reports scrolling.
                    // isMouseScrolling then stores the current state for the next frame's check.
                    if (!isMouseScrolling)
                    {
                        info.isEventBegin = true;
                        info.isEventEnd = false;
                    }
                    if (!ptData.IsScrolling())
                    {
                        info.isEventBegin = false;
                        info.isEventEnd = true;
                    }
                    else
                    {
                        lastScrollTime = Time.realtimeSinceStartup;
                    }
                    isMouseScrolling = ptData.IsScrolling();
                    // The scroll target prefers the object under the press raycast and falls back
                    // to the current raycast hit.
                    if (ptData.pointerPressRaycast.gameObject != null)
                    {
                        info.objTarget = ptData.pointerPressRaycast.gameObject;
                    }
                    else if (ptData.pointerCurrentRaycast.gameObject != null)
                    {
                        info.objTarget = ptData.pointerCurrentRaycast.gameObject;
                    }
                    sendEvents.Add(eventType);
                }
                else if (eventType == EMouseEvent.Moving)
                {
                    isNeedSendEvent = true;
                    info.mousekey = EMouseKey.None;
                    info.delta = ptData.delta;
                    info.isEventBegin = true;
                    sendEvents.Add(EMouseEvent.Moving);
                }

                if (eventType == EMouseEvent.Enter)
                {
                    isNeedSendEvent = true;
                    info.mousekey = EMouseKey.None;
                    info.delta = ptData.delta;
                    info.isEventBegin = true;
                    info.objTarget = ptData.pointerCurrentRaycast.gameObject;
                    sendEvents.Add(EMouseEvent.Enter);
                }

                if (eventType == EMouseEvent.Exit)
                {
                    isNeedSendEvent = true;
                    info.mousekey = EMouseKey.None;
                    info.delta = ptData.delta;
                    info.isEventBegin = true;
                    sendEvents.Add(EMouseEvent.Exit);
                }
                if (eventType == EMouseEvent.Hover)
                {
                    isNeedSendEvent = true;
                    info.mousekey = EMouseKey.None;
                    info.delta = ptData.delta;
                    info.objTarget = ptData.pointerCurrentRaycast.gameObject;
                    info.isEventBegin = true;
                    sendEvents.Add(EMouseEvent.Hover);
                }
            }
            else
            {
                // With the slot idle, the event starts a gesture. Click and DoubleClick are
                // one-shot and flag the slot for reset, while Moving and Draging are sent as
                // begins and end up stored in the slot.
                if (m_eMouseEvent[key] == EMouseEvent.None)
                {
                    if (eventType == EMouseEvent.Click)
                    {
                        isNeedSendEvent = true;
                        sendEvents.Add(eventType);
                        info.objTarget = ptData.pointerPressRaycast.gameObject;
                        m_isResetEvent[key] = true;
                    }
                    else if (eventType == EMouseEvent.Down)
                    {
                        isNeedSendEvent = true;
                        info.isEventBegin = true;
                        info.delta = ptData.delta;
                        // The Down target comes from a fresh raycast. If the first hit's raycaster
                        // has no Camera equal to Camera.main, that hit is dropped, and
                        // FindFirstRaycast picks the first remaining hit with an object, if any.
                        // The base class's shared m_RaycastResultCache is cleared afterwards.
                        EventSystem.current.RaycastAll(ptData, m_RaycastResultCache);
                        if (m_RaycastResultCache.Count > 0 && m_RaycastResultCache[0].module.GetComponent<Camera>() != Camera.main)
                        {
                            m_RaycastResultCache.RemoveAt(0);
                        }
                        info.objTarget = FindFirstRaycast(m_RaycastResultCache).gameObject;
                        m_RaycastResultCache.Clear();
                        sendEvents.Add(eventType);
                    }
                    else if (eventType == EMouseEvent.Moving)
                    {
                        isNeedSendEvent = true;
                        info.isEventBegin = true;
                        info.delta = ptData.delta;
                        sendEvents.Add(eventType);
                    }
                    else if (eventType == EMouseEvent.Draging)
                    {
                        isNeedSendEvent = true;
                        info.isEventBegin = true;
                        info.delta = ptData.delta;
                        info.worldPosition = ptData.pointerPressRaycast.worldPosition;
                        info.objTarget = ptData.pointerPressRaycast.gameObject;
                        sendEvents.Add(eventType);
                    }
                    else if (eventType == EMouseEvent.DoubleClick)
                    {
                        isNeedSendEvent = true;
                        info.objTarget = ptData.pointerPressRaycast.gameObject;
                        sendEvents.Add(eventType);
                        m_isResetEvent[key] = true;
                    }
                }
                else if (m_eMouseEvent[key] == EMouseEvent.Moving && (eventType != EMouseEvent.None || isUp))
                {
                    // Once the slot holds Moving, any classified event or a release continues the
                    // Moving gesture. A release sets isEventEnd and schedules the reset; a Click
                    // at that release is not sent.
                    isNeedSendEvent = true;
                    info.delta = ptData.delta;
                    info.isEventEnd = isUp;
                    m_isResetEvent[key] = isUp;
                    sendEvents.Add(EMouseEvent.Moving);

                }
                else if (m_eMouseEvent[key] == EMouseEvent.Draging && (eventType != EMouseEvent.None || isUp))
                {
                    isNeedSendEvent = true;
                    sendEvents.Add(EMouseEvent.Draging);
                    info.delta = ptData.delta;
                    info.objTarget = ptData.pointerPressRaycast.gameObject;
                    info.worldPosition = ptData.pointerPressRaycast.worldPosition;
                    info.isEventEnd = isUp;
                    m_isResetEvent[key] = isUp;
                    // A release classified as Click during a drag sends Draging as the end, then
                    // Click, and the Up send follows. For example, press, drag and release near
                    // the start send Down, Draging begin, Draging, Draging end, Click, Up.
                    if (eventType == EMouseEvent.Click)
                    {
                        sendEvents.Add(EMouseEvent.Click);
                    }
                }
            }

            // Every release sends Up last, after any event added above. Up targets the pressed
            // object and flags the slot for reset.
            if (isUp)
            {
                isNeedSendEvent = true;
                sendEvents.Add(EMouseEvent.Up);
                info.delta = ptData.delta;
                info.objTarget = ptData.pointerPressRaycast.gameObject;
                info.worldPosition = ptData.pointerPressRaycast.worldPosition;
                info.isEventEnd = isUp;
                m_isResetEvent[key] = isUp;
            }

            if (isNeedSendEvent && isUp)
            {
                info.upPosition = ptData.position;
            }

            if (isNeedSendEvent)
            {
                for (int i = 0; i < sendEvents.Count; i++)
                {
                    EMouseEvent se = sendEvents[i];
                    // Down is never stored, so after a press the slot stays None and the next
                    // Moving or Draging counts as a begin. Every other send overwrites the slot,
                    // so after a release the slot holds Up until it is reset next frame.
                    if (mouseKey != EMouseKey.None && se != EMouseEvent.Down)
                    {
                        m_eMouseEvent[key] = se;
                    }
                    info.eventtype = se;
                    MouseManager.Instance.DispachEvent(info);
                }
            }
        }

        /// <summary>
        /// Unity calls this when application focus changes. On regaining focus every slot is
        /// flagged, so gestures cut off while unfocused are cleared on the next frame.
        /// </summary>
        public void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                for (int i = 0; i < m_isResetEvent.Length; i++)
                {
                    m_isResetEvent[i] = true;
                }
            }
        }

        #region UTIL

        public bool GetPointerEventData(out PointerEventData eventData)
        {
            // Reads the left-button pointer data without creating it; eventData is null when none
            // exists yet.
            return base.GetPointerData(kMouseLeftId, out eventData, false);
        }

        #endregion
    }
}
