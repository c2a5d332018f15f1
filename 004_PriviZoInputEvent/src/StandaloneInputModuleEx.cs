/*
 * Extends Unity's StandaloneInputModule so that, after the normal UI event processing each frame,
 * the mouse or first touch is classified into one EMouseEvent and sent to MouseManager, and the
 * keyboard is polled through KeyboardManager. DealMouseEvent reads button state from Input and
 * pointer data from the base module. It also tracks which object the cursor is over for Enter,
 * Hover and Exit, and measures click and double-click timing. DispachEvent turns that into one or
 * more notifications using a per-button state in m_eMouseEvent, which m_isResetEvent returns to
 * None at the start of the next frame.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace PriviZo.InputEvent
{
    public enum EMouseEvent
    {
        None,//没有下发事件 只是引用保存本身
        Click,//与Clien调用不同，这里确保left down 和left up是在同一个物体上
        Moving,//Mouse左键没有按下
        Draging,//Mouse左键按下
        Scrolling,
        DoubleClick,
        Down,
        Up,
        Enter,
        Hover,
        Exit
    }

    public enum EMouseKey
    {
        /// <summary>
        /// None marks events with no button, such as hovering and scrolling. Left, Right and Middle
        /// equal Unity's mouse button numbers passed to Input.GetMouseButton*, and they index the
        /// three-element state arrays.
        /// </summary>
        None = -1,
        Left = 0,
        Right = 1,
        Middle = 2
    }
}

namespace PriviZo.InputEvent
{
    using UnityEngine;

    public class StandaloneInputModuleEx : StandaloneInputModule
    {
        /// <summary>
        /// Seconds allowed between two clicks of the same button for the second to count as a
        /// DoubleClick.
        /// </summary>
        private const float m_doubleClickCalcTime = 0.3f;
        /// <summary>
        /// True while a wheel scroll is in progress, so the frame after the wheel stops is still
        /// reported as Scrolling and can carry isEventEnd.
        /// </summary>
        private bool isMouseScrolling = false;
        private float lastScrollTime = 0;
        private Vector2 lastScrollDelta = Vector2.zero;

        /// <summary>
        /// Indexed by (int)EMouseKey: a flag set while dispatching resets that button's state to
        /// None at the start of the next DealMouseEvent.
        /// </summary>
        private bool[] m_isResetEvent = new bool[3];//处理event事件只下发一次
        private EMouseEvent[] m_eMouseEvent = new EMouseEvent[3];//保存当前mousekey的event值
        /// <summary>
        /// Base-module pointer ids (-1, -2, -3 for the left, right and middle mouse button) mapped
        /// to buttons; filled in Awake.
        /// </summary>
        private Dictionary<int, EMouseKey> m_dicMouseKey = new Dictionary<int, EMouseKey>() { };
        /// <summary>
        /// Time of the last click per button, read and updated by DealMouseDoubleClick.
        /// </summary>
        private Dictionary<EMouseKey, float> m_dicMouseClickTime = new Dictionary<EMouseKey, float>() { };
        /// <summary>
        /// Time of the last button down, shared by all buttons, used to fill clickTime on the
        /// release.
        /// </summary>
        private float mouseClickDownTime = 0f;
        /// <summary>
        /// raycastObj is the object under a cursor with no button involved, and _raycatObjIsNull
        /// records whether Exit for the last object was already produced. EnterObj and ExitObj
        /// carry the objects into DispachEvent.
        /// </summary>
        private bool _raycatObjIsNull = true;
        private GameObject raycastObj = null;
        private GameObject ExitObj = null;
        private GameObject EnterObj = null;

        protected override void Awake()
        {
            base.Awake();
            // 设置输入属性
            m_dicMouseKey.Add(-1, EMouseKey.Left);
            m_dicMouseKey.Add(-2, EMouseKey.Right);
            m_dicMouseKey.Add(-3, EMouseKey.Middle);
        }

        /// <summary>
        /// base.Process runs first so the pointer data read below is already updated for this
        /// frame.
        /// </summary>
        public override void Process()
        {
            base.Process();
            try
            {
                DealMouseEvent();
                KeyboardManager.Instance.DealKeyboardEvent();
            }
            catch
            {
            }
        }

        protected void OnApplicationFocus(bool focusStatus)
        {
            // After focus returns, every button's tracked event is cleared on the next frame, so a
            // drag or move interrupted by losing focus is not continued.
            if (focusStatus)
            {
                for (int i = 0; i < m_isResetEvent.Length; i++)
                {
                    m_isResetEvent[i] = true;
                }
            }
        }

        protected void DealMouseEvent()
        {
            // Applies resets requested during the previous frame's dispatch, then clears the
            // requests.
            for (int i = 0; i < m_isResetEvent.Length; i++)
            {
                if (m_isResetEvent[i])
                {
                    m_eMouseEvent[i] = EMouseEvent.None;
                }
                m_isResetEvent[i] = false;
            }
            bool isUp = false;
            bool isDown = false;
            int mouseID = 0;
            EMouseKey mouseKey = EMouseKey.None;
            EMouseEvent eventType = EMouseEvent.None;
            PointerEventData pointEvent = null;
            // Takes the first button in the dictionary's order that went down, went up or is held.
            // Up is preset here and may be replaced by Click or DoubleClick below, and mouseID
            // stays 0 when no button is involved.
            foreach (KeyValuePair<int, EMouseKey> keyPair in m_dicMouseKey)
            {
                int keyvalue = (int)keyPair.Value;
                if (Input.GetMouseButtonDown(keyvalue))
                {
                    mouseKey = keyPair.Value;
                    mouseID = keyPair.Key;
                    isDown = true;
                    break;
                }
                else if (Input.GetMouseButtonUp(keyvalue))
                {
                    mouseKey = keyPair.Value;
                    mouseID = keyPair.Key;
                    isUp = true;
                    eventType = EMouseEvent.Up;
                    break;
                }
                else if (Input.GetMouseButton(keyvalue))
                {
                    mouseKey = keyPair.Value;
                    mouseID = keyPair.Key;

                    break;
                }
            }

            if (mouseID == 0)
            {
                // Reads the middle button's pointer data; with create false, pointEvent stays null
                // if the base module has none for that id.
                GetPointerData(-3, out pointEvent, false);
                if (pointEvent != null)
                {
                    // isMouseScrolling keeps this branch active for the frame after the wheel
                    // stops, when scrollDelta is zero.
                    if (pointEvent.IsScrolling() || isMouseScrolling)
                    {
                        if (pointEvent.scrollDelta.sqrMagnitude != 0 || isMouseScrolling)
                        {
                            eventType = EMouseEvent.Scrolling;
                        }
                    }
                    else
                    {
                        if (pointEvent.pointerCurrentRaycast.gameObject != null)
                        {
                            // Enter when nothing was tracked, and Hover while the cursor stays on
                            // the same object. When it moves straight from one object to another,
                            // Exit for the old one is dispatched here and Enter for the new one at
                            // the end.
                            if (raycastObj == null)
                            {
                                eventType = EMouseEvent.Enter;
                                raycastObj = pointEvent.pointerCurrentRaycast.gameObject;
                                EnterObj = raycastObj;
                                ExitObj = null;
                                _raycatObjIsNull = false;
                            }
                            else if (raycastObj == pointEvent.pointerCurrentRaycast.gameObject)
                            {
                                eventType = EMouseEvent.Hover;
                            }
                            else
                            {
                                eventType = EMouseEvent.Enter;
                                ExitObj = raycastObj;
                                raycastObj = pointEvent.pointerCurrentRaycast.gameObject;
                                EnterObj = pointEvent.pointerCurrentRaycast.gameObject;
                                _raycatObjIsNull = false;
                                DispachEvent(mouseKey, EMouseEvent.Exit, pointEvent, isDown, isUp);
                            }
                        }
                        else if (raycastObj != null && !raycastObj.Equals(null))
                        {
                            eventType = EMouseEvent.Exit;
                            ExitObj = raycastObj;
                            EnterObj = null;
                            raycastObj = null;
                            _raycatObjIsNull = true;
                        }
                        else
                        {
                            // The tracked object is null or destroyed: Exit is produced once with
                            // no target, and _raycatObjIsNull stops it from repeating.
                            if (!_raycatObjIsNull)
                            {
                                eventType = EMouseEvent.Exit;
                                ExitObj = null;
                                EnterObj = null;
                            }
                            _raycatObjIsNull = true;
                            raycastObj = null;
                        }
                    }
                }
            }
            else
            {
                GetPointerData(mouseID, out pointEvent, false);
                if (pointEvent != null)
                {
                    if (isDown)
                    {
                        // Down starts the timer that the matching release turns into clickTime.
                        mouseClickDownTime = UnityEngine.Time.realtimeSinceStartup;

                        eventType = EMouseEvent.Down;
                    }
                    else if (isUp)
                    {
                        pointEvent.clickTime = UnityEngine.Time.realtimeSinceStartup - mouseClickDownTime;
                        GameObject downTarget = pointEvent.pointerPressRaycast.gameObject;
                        GameObject upTarget = pointEvent.pointerCurrentRaycast.gameObject;

                        // A release counts as a click when press and release hit the same object,
                        // or when the pointer moved less than about 0.32 pixels (squared distance
                        // under 0.1); otherwise it stays Up.
                        if (downTarget != null && (downTarget == upTarget))
                        {
                            eventType = DealMouseDoubleClick(mouseKey);
                        }
                        else
                        {
                            Vector2 upPos = pointEvent.position;
                            if ((pointEvent.pressPosition - upPos).sqrMagnitude < (0.1f))
                            {
                                eventType = DealMouseDoubleClick(mouseKey);
                            }
                        }

                    }
                    else if (pointEvent.delta.sqrMagnitude > 0)
                    {
                        // Held and moving: Moving when the base module has no pressed or dragged
                        // object, Draging otherwise. Held without movement leaves None.
                        if (pointEvent.rawPointerPress == null && pointEvent.pointerDrag == null)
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

            // Touch is read only when there is no mouse pointer data. Only the first direct touch
            // is used, reported as the left button. A released touch sets isUp; touch never sets
            // isDown.
            if (pointEvent == null)
            {
                //touch支持只支持1手指 过滤鼠标手指操作形成的touch
                for (int i = 0; i < input.touchCount; ++i)
                {
                    Touch touch = input.GetTouch(i);
                    if (touch.type == TouchType.Indirect) continue;//过滤间接触控

                    mouseKey = EMouseKey.Left;
                    bool pressed;
                    bool released;
                    // Updates the base module's pointer data for this finger; that data is removed
                    // again on release.
                    pointEvent = GetTouchPointerEventData(touch, out pressed, out released);
                    {
                        //下发touch默认mouse idx 为0
                        if (pressed && !released)
                        {
                            eventType = EMouseEvent.Down;
                        }
                        else if (released)
                        {
                            eventType = EMouseEvent.Up;
                            isUp = true;
                            RemovePointerData(pointEvent);
                        }
                        else if (touch.phase == TouchPhase.Moved)
                        {
                            if (pointEvent.rawPointerPress == null && pointEvent.pointerDrag == null)
                            {
                                eventType = EMouseEvent.Moving;
                            }
                            else
                            {
                                eventType = EMouseEvent.Draging;
                            }
                        }
                    }
                    break;
                }
            }
            // Runs every frame, even for None; DispachEvent ignores a null pointEvent.
            DispachEvent(mouseKey, eventType, pointEvent, isDown, isUp);
        }

        /// <summary>
        /// Returns Click, or DoubleClick when the same button's previous click was at most 0.3 s
        /// earlier. Every click records its time, so clicks at 0, 0.2 and 0.4 s give Click,
        /// DoubleClick, DoubleClick, and a None button always yields Click and records nothing.
        /// </summary>
        private EMouseEvent DealMouseDoubleClick(EMouseKey mouseKey)
        {
            EMouseEvent retEvent = EMouseEvent.Click;
            if (mouseKey != EMouseKey.None)
            {
                float lastClickTime;
                if (m_dicMouseClickTime.TryGetValue(mouseKey, out lastClickTime))
                {
                    float curTime = UnityEngine.Time.realtimeSinceStartup;
                    if (curTime - lastClickTime <= m_doubleClickCalcTime)
                    {
                        retEvent = EMouseEvent.DoubleClick;
                    }
                    m_dicMouseClickTime[mouseKey] = curTime;
                }
                else
                {
                    m_dicMouseClickTime[mouseKey] = UnityEngine.Time.realtimeSinceStartup;
                }
            }
            return retEvent;
        }

        private void DispachEvent(EMouseKey mouseKey, EMouseEvent eventType, PointerEventData ptData, bool isDown, bool isUp)
        {
            // With no mouse data and no touch there is nothing to send.
            if (ptData == null)
            {
                return;
            }
            bool isNotifyEvent = false;
            MouseManager.ResonseInfo eventInfo = new MouseManager.ResonseInfo();
            eventInfo.mousekey = mouseKey;
            int keyIdx = (int)mouseKey;
            //处理有可能一次会发两个事件的情况
            List<EMouseEvent> lisMouseEvent = new List<EMouseEvent>();

            // One ResonseInfo is filled and sent once per entry in lisMouseEvent, so all events of
            // a frame share its fields except eventtype.
            eventInfo.clickTime = ptData.clickTime;
            eventInfo.curPostion = ptData.position;

            if (mouseKey == EMouseKey.None)
            {
                // Scrolling is reported as a Middle-button event; the target prefers the press
                // raycast and falls back to the current one.
                if (eventType == EMouseEvent.Scrolling)
                {
                    isNotifyEvent = true;
                    eventInfo.mousekey = EMouseKey.Middle;
                    eventInfo.delta = ptData.scrollDelta;
                    if (ptData.pointerPressRaycast.gameObject != null)
                    {
                        eventInfo.objTarget = ptData.pointerPressRaycast.gameObject;
                    }
                    else if (ptData.pointerCurrentRaycast.gameObject != null)
                    {
                        eventInfo.objTarget = ptData.pointerCurrentRaycast.gameObject;
                    }
                    if (!isMouseScrolling)
                    {
                        eventInfo.isEventBegin = true;
                    }
                    // isEventBegin marks the first scrolling frame and isEventEnd the frame after
                    // the wheel stops. delta comes from lastScrollDelta, which on a scrolling
                    // frame is this frame's delta and on the end frame is still the previous
                    // one's, so the end event keeps the last direction before it is zeroed.
                    if (!ptData.IsScrolling())
                    {
                        eventInfo.isEventEnd = true;
                    }
                    else
                    {
                        lastScrollDelta = ptData.scrollDelta;
                        lastScrollTime = UnityEngine.Time.realtimeSinceStartup;
                    }
                    eventInfo.delta = lastScrollDelta;
                    if (lastScrollDelta.y > 0)
                    {
                        eventInfo.isScrollUp = true;
                    }
                    else if (lastScrollDelta.y < 0)
                    {
                        eventInfo.isScrollDown = true;
                    }
                    isMouseScrolling = ptData.IsScrolling();
                    if (isMouseScrolling)
                    {
                        lastScrollDelta = ptData.scrollDelta;
                    }
                    else
                    {
                        lastScrollDelta = Vector2.zero;
                    }
                    lisMouseEvent.Add(eventType);

                }
                else if (eventType == EMouseEvent.Moving)
                {
                    isNotifyEvent = true;
                    eventInfo.mousekey = EMouseKey.None;
                    eventInfo.delta = ptData.delta;
                    eventInfo.isEventBegin = true;
                    lisMouseEvent.Add(EMouseEvent.Moving);
                }
                // Enter, Exit and Hover carry no button; Exit reports the stored ExitObj and then
                // clears it.
                if (eventType == EMouseEvent.Enter)
                {
                    isNotifyEvent = true;
                    eventInfo.mousekey = EMouseKey.None;
                    eventInfo.delta = ptData.delta;
                    eventInfo.isEventBegin = true;
                    eventInfo.objTarget = ptData.pointerCurrentRaycast.gameObject;
                    eventInfo.enterObj = EnterObj;
                    lisMouseEvent.Add(EMouseEvent.Enter);
                }

                if (eventType == EMouseEvent.Exit)
                {
                    isNotifyEvent = true;
                    eventInfo.mousekey = EMouseKey.None;
                    eventInfo.delta = ptData.delta;
                    eventInfo.isEventBegin = true;
                    eventInfo.objTarget = ExitObj;
                    eventInfo.enterObj = EnterObj;
                    ExitObj = null;
                    lisMouseEvent.Add(EMouseEvent.Exit);
                }

                if (eventType == EMouseEvent.Hover)
                {
                    isNotifyEvent = true;
                    eventInfo.mousekey = EMouseKey.None;
                    eventInfo.delta = ptData.delta;
                    eventInfo.objTarget = ptData.pointerCurrentRaycast.gameObject;
                    eventInfo.isEventBegin = true;
                    lisMouseEvent.Add(EMouseEvent.Hover);
                }
            }
            else
            {
                // Per-button state machine. When the button is idle (None), Click or DoubleClick
                // is sent with a reset requested, Down is sent with the base module's raycast
                // cache cleared, and Moving or Draging start with isEventBegin.
                if (m_eMouseEvent[keyIdx] == EMouseEvent.None)
                {
                    if (eventType == EMouseEvent.Click)
                    {
                        isNotifyEvent = true;
                        lisMouseEvent.Add(eventType);
                        eventInfo.objTarget = ptData.pointerPressRaycast.gameObject;
                        m_isResetEvent[keyIdx] = true;
                    }
                    else if (eventType == EMouseEvent.Down)
                    {
                        isNotifyEvent = true;
                        eventInfo.isEventBegin = true;
                        eventInfo.delta = ptData.delta;
                        eventInfo.objTarget = ptData.pointerPressRaycast.gameObject;
                        m_RaycastResultCache.Clear();
                        lisMouseEvent.Add(eventType);
                    }
                    else if (eventType == EMouseEvent.Moving)
                    {
                        isNotifyEvent = true;
                        eventInfo.isEventBegin = true;
                        eventInfo.delta = ptData.delta;
                        lisMouseEvent.Add(eventType);
                    }
                    else if (eventType == EMouseEvent.Draging)
                    {
                        isNotifyEvent = true;
                        eventInfo.isEventBegin = true;
                        eventInfo.delta = ptData.delta;
                        eventInfo.worldPosition = ptData.pointerPressRaycast.worldPosition;
                        eventInfo.objTarget = ptData.pointerPressRaycast.gameObject;
                        lisMouseEvent.Add(eventType);
                    }
                    else if (eventType == EMouseEvent.DoubleClick)
                    {
                        isNotifyEvent = true;
                        eventInfo.objTarget = ptData.pointerPressRaycast.gameObject;
                        lisMouseEvent.Add(eventType);
                        m_isResetEvent[keyIdx] = true;
                    }
                }
                else if (m_eMouseEvent[keyIdx] == EMouseEvent.Moving && (eventType != EMouseEvent.None || isUp))
                {
                    // An ongoing Moving or Draging is resent on every frame that has an event or a
                    // release. On release it gets isEventEnd and a reset, and a Draging whose
                    // release qualified as a click also sends Click.
                    isNotifyEvent = true;
                    eventInfo.delta = ptData.delta;
                    eventInfo.isEventEnd = isUp;
                    m_isResetEvent[keyIdx] = isUp;
                    lisMouseEvent.Add(EMouseEvent.Moving);
                }
                else if (m_eMouseEvent[keyIdx] == EMouseEvent.Draging && (eventType != EMouseEvent.None || isUp))
                {
                    isNotifyEvent = true;
                    lisMouseEvent.Add(EMouseEvent.Draging);
                    eventInfo.delta = ptData.delta;
                    eventInfo.objTarget = ptData.pointerPressRaycast.gameObject;
                    eventInfo.worldPosition = ptData.pointerPressRaycast.worldPosition;
                    eventInfo.isEventEnd = isUp;
                    m_isResetEvent[keyIdx] = isUp;
                    if (eventType == EMouseEvent.Click)
                    {
                        lisMouseEvent.Add(EMouseEvent.Click);
                    }
                }
            }

            // Every release appends Up after any other event, so a still click gives [Click, Up].
            // It also sets the target, world position and delta from the press raycast for every
            // event in the list.
            if (isUp)
            {
                isNotifyEvent = true;
                lisMouseEvent.Add(EMouseEvent.Up);
                eventInfo.delta = ptData.delta;
                eventInfo.objTarget = ptData.pointerPressRaycast.gameObject;
                eventInfo.worldPosition = ptData.pointerPressRaycast.worldPosition;
                eventInfo.isEventEnd = isUp;
                m_isResetEvent[keyIdx] = isUp;
            }

            if ((isNotifyEvent && isUp))
            {
                eventInfo.upPosition = ptData.position;
            }

            if (isNotifyEvent)
            {
                for (int i = 0; i < lisMouseEvent.Count; i++)
                {
                    EMouseEvent dealMouseEvent = lisMouseEvent[i];
                    // Each sent event becomes the button's state, except Down, so the first
                    // movement after a press still finds None and begins with isEventBegin;
                    // buttonless events leave the state alone. After an Up the state holds until
                    // the reset at the next frame.
                    if (mouseKey != EMouseKey.None && dealMouseEvent != EMouseEvent.Down)
                    {
                        m_eMouseEvent[keyIdx] = dealMouseEvent;
                    }
                    eventInfo.eventtype = dealMouseEvent;
                    try
                    {
                        MouseManager.Instance.DispachEvent(eventInfo);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the base module's existing pointer data for the id without creating it, or null
        /// if there is none.
        /// </summary>
        public PointerEventData GetPointerEventData(int mouseId)
        {
            PointerEventData pointEvent = null;
            GetPointerData(mouseId, out pointEvent, false);
            return pointEvent;
        }
    }
}
