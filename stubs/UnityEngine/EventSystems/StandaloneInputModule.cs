// Stands in for Unity's UnityEngine.EventSystems.StandaloneInputModule: each frame reads the mouse (or touches) and the Enter/Escape keys from Input and sends the pointer, drag, scroll, select, submit and cancel events.
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : PointerInputModule
    {
        private Vector2 m_LastMousePosition;

        private bool m_HasMousePosition;

        public override void Process()
        {
            if (eventSystem.currentSelectedGameObject != null)
            {
                BaseEventData data = new BaseEventData(eventSystem);
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
                // Unity reads the input manager's Submit and Cancel buttons here and also sends
                // move events for navigation; this stub checks only the Enter, keypad Enter and
                // Escape keys and sends no move events.
                if (!data.used && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                {
                    ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
                }
                if (!data.used && Input.GetKeyDown(KeyCode.Escape))
                {
                    ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
                }
            }
            if (!ProcessTouchEvents())
            {
                ProcessMouseEvent();
            }
        }

        private bool ProcessTouchEvents()
        {
            // Unity skips indirect touches in this loop; here every touch becomes a pointer.
            for (int i = 0; i < input.touchCount; ++i)
            {
                Touch touch = input.GetTouch(i);
                bool pressed;
                bool released;
                PointerEventData pointer = GetTouchPointerEventData(touch, out pressed, out released);
                ProcessPress(pointer, pressed, released);
                if (released)
                {
                    HandlePointerExitAndEnter(pointer, null);
                    RemovePointerData(pointer);
                }
                else
                {
                    ProcessMove(pointer);
                    ProcessDrag(pointer);
                }
            }
            return input.touchCount > 0;
        }

        /// <summary>The three buttons share the position and raycast of the left one, as in Unity.</summary>
        private void ProcessMouseEvent()
        {
            Vector2 position = Input.mousePosition;
            PointerEventData left;
            GetPointerData(kMouseLeftId, out left, true);
            left.position = position;
            left.delta = m_HasMousePosition ? position - m_LastMousePosition : Vector2.zero;
            left.scrollDelta = Input.mouseScrollDelta;
            left.button = PointerEventData.InputButton.Left;
            m_LastMousePosition = position;
            m_HasMousePosition = true;
            eventSystem.RaycastAll(left, m_RaycastResultCache);
            left.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();

            PointerEventData right = CopyOf(kMouseRightId, left, PointerEventData.InputButton.Right);
            PointerEventData middle = CopyOf(kMouseMiddleId, left, PointerEventData.InputButton.Middle);

            ProcessPress(left, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
            ProcessMove(left);
            ProcessDrag(left);
            ProcessPress(right, Input.GetMouseButtonDown(1), Input.GetMouseButtonUp(1));
            ProcessDrag(right);
            ProcessPress(middle, Input.GetMouseButtonDown(2), Input.GetMouseButtonUp(2));
            ProcessDrag(middle);

            if (left.IsScrolling())
            {
                GameObject scrollHandler = ExecuteEvents.GetEventHandler<IScrollHandler>(left.pointerCurrentRaycast.gameObject);
                ExecuteEvents.ExecuteHierarchy(scrollHandler, left, ExecuteEvents.scrollHandler);
            }
        }

        private PointerEventData CopyOf(int id, PointerEventData from, PointerEventData.InputButton button)
        {
            PointerEventData to;
            GetPointerData(id, out to, true);
            to.position = from.position;
            to.delta = from.delta;
            to.scrollDelta = from.scrollDelta;
            to.pointerCurrentRaycast = from.pointerCurrentRaycast;
            to.pointerEnter = from.pointerEnter;
            to.button = button;
            return to;
        }

        /// <summary>Down on press; on release up, then click when released over the pressed object, else drop; then end of drag.</summary>
        private void ProcessPress(PointerEventData pointerEvent, bool pressed, bool released)
        {
            GameObject currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
            if (pressed)
            {
                pointerEvent.eligibleForClick = true;
                pointerEvent.delta = Vector2.zero;
                pointerEvent.dragging = false;
                pointerEvent.useDragThreshold = true;
                pointerEvent.pressPosition = pointerEvent.position;
                pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;
                DeselectIfSelectionChanged(currentOverGo, pointerEvent);
                if (pointerEvent.pointerEnter != currentOverGo)
                {
                    HandlePointerExitAndEnter(pointerEvent, currentOverGo);
                }
                GameObject newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);
                if (newPressed == null)
                {
                    newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                }
                float time = Time.unscaledTime;
                if (newPressed == pointerEvent.lastPress && time - pointerEvent.clickTime < 0.3f)
                {
                    ++pointerEvent.clickCount;
                }
                else
                {
                    pointerEvent.clickCount = 1;
                }
                pointerEvent.pointerPress = newPressed;
                pointerEvent.rawPointerPress = currentOverGo;
                pointerEvent.clickTime = time;
                // Unity also sends an initialize-potential-drag event to this object at the press;
                // this stub sends none.
                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
            }
            if (released)
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                GameObject pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                if (pointerEvent.pointerPress == pointerUpHandler && pointerEvent.eligibleForClick)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
                }
                else if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
                }
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;
                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
                }
                pointerEvent.dragging = false;
                pointerEvent.pointerDrag = null;
                if (currentOverGo != pointerEvent.pointerEnter)
                {
                    HandlePointerExitAndEnter(pointerEvent, null);
                    HandlePointerExitAndEnter(pointerEvent, currentOverGo);
                }
            }
        }
    }
}
