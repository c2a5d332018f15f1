/*
 * Each frame Update builds a PointerEventData at the mouse position and refreshes the hovered
 * handler, but only while nothing is pressed. A left press captures the hovered handler, which
 * then receives every event until release, even after the pointer leaves it. A drag starts once
 * the pointer moves far enough from the press point. On release, end-drag (when dragging) is sent
 * before up. While GizmoEventHandler.IsUnderControl is true, no new press is captured.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BasicOperation
{
    /// <summary>
    /// Passes the mouse to the MouseEventHandler under it, found by PreciseSelectionManager: enter
    /// and exit as the hovered handler changes, down and up, and begin-drag, drag and end-drag
    /// while the button is held and dragging is enabled.
    /// </summary>
    public class PreciseMouseEventManager : MonoSingletonBase<PreciseMouseEventManager>
    {
        /// <summary>
        /// Screen-pixel distance from the press position that turns a press into a drag. For
        /// example, a move of (2,2) has length about 2.83 and stays a press, while (3,0) reaches 3
        /// and begins the drag.
        /// </summary>
        private const float DragThreshold = 3f;

        private MouseEventHandler _curHoveredEventHandler;
        /// <summary>
        /// Set from press until release; while it is set, hover is frozen and Update routes input
        /// only to this handler.
        /// </summary>
        private MouseEventHandler _pressedEventHandler;
        /// <summary>
        /// One object is kept for the whole press, so pressPosition and eligibleForClick persist
        /// across frames while position and delta are refreshed.
        /// </summary>
        private PointerEventData _pressData;
        private bool _isDragging;

        public bool EventHandlerDragEnabled = true;

        public MouseEventHandler CurHoveredEventHandler
        {
            get { return _curHoveredEventHandler; }
        }

        /// <summary>
        /// Finds the handler under the pointer and sends exit to the one left and enter to the one reached.
        /// </summary>
        public void CheckPointerEnterAndExit(PointerEventData eventData)
        {
            MouseEventHandler hovered = PreciseSelectionManager.Instance.GetPickedEventHandler(TagLayerManager.Instance.SelectableLayerBinary, eventData.position);
            // No change, including both null, sends nothing, so enter fires once per arrival
            // rather than every frame.
            if (hovered == _curHoveredEventHandler)
            {
                return;
            }
            MouseEventHandler left = _curHoveredEventHandler;
            // The field changes before the callbacks run, so CurHoveredEventHandler already names
            // the new handler while exit runs.
            _curHoveredEventHandler = hovered;
            if (left != null)
            {
                left.OnPointerExitPrecisely(eventData);
            }
            if (hovered != null)
            {
                hovered.OnPointerEnterPrecisely(eventData);
            }
        }

        private void Update()
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = Input.mousePosition;

            if (_pressedEventHandler == null)
            {
                CheckPointerEnterAndExit(eventData);
            }

            // Returning after down keeps the press frame from also counting as drag or up. A press
            // over nothing, or while IsUnderControl, is ignored for the whole hold.
            if (Input.GetMouseButtonDown(0) && _curHoveredEventHandler != null && !GizmoEventHandler.IsUnderControl)
            {
                _pressedEventHandler = _curHoveredEventHandler;
                _pressData = eventData;
                _pressData.pressPosition = eventData.position;
                _pressData.eligibleForClick = true;
                _isDragging = false;
                _pressedEventHandler.OnPointerDownPrecisely(_pressData);
                return;
            }

            if (_pressedEventHandler == null)
            {
                return;
            }

            // Delta is measured from the previous frame's position, so it must be taken before
            // position is overwritten.
            _pressData.delta = eventData.position - _pressData.position;
            _pressData.position = eventData.position;
            if (Input.GetMouseButton(0))
            {
                // The begin-drag frame sends no drag; drag calls start on the next frame. Turning
                // EventHandlerDragEnabled off mid-press does not stop a drag that has already
                // begun.
                if (!_isDragging && EventHandlerDragEnabled && (eventData.position - _pressData.pressPosition).magnitude >= DragThreshold)
                {
                    _isDragging = true;
                    _pressedEventHandler.OnBeginDragPrecisely(_pressData);
                }
                else if (_isDragging)
                {
                    _pressedEventHandler.OnDragPrecisely(_pressData);
                }
            }
            else
            {
                MouseEventHandler released = _pressedEventHandler;
                // The field is cleared before the callbacks, so hover tracking resumes next frame
                // even if a callback throws.
                _pressedEventHandler = null;
                if (_isDragging)
                {
                    _isDragging = false;
                    released.OnEndDragPrecisely(_pressData);
                }
                released.OnPointerUpPrecisely(_pressData);
            }
        }
    }
}
