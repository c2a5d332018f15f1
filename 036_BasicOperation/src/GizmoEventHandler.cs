/*
 * Sits on each handle of a gizmo and turns the event system's pointer callbacks into
 * GizmoEventInfo records. Each record goes first to the single bound IGizmoEventAction and then to
 * the matching static event. A press sets the shared IsUnderControl flag, which
 * EditorObjectSelection reads to leave the selection alone. Release clears the flag, and so does
 * DeleteGizmo when this handle holds the press. Drag callbacks are ignored unless a press was seen
 * here, and _prevPos carries the last press or drag position, so each record holds the movement
 * since then.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace BasicOperation
{
    /// <summary>
    /// Sits on each handle of a gizmo view: turns the pointer events on the handle into gizmo mouse
    /// events (the handle, its kind from its name, the mouse positions), passes them to the bound
    /// gizmo and raises them to the static listeners.
    /// </summary>
    public class GizmoEventHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class PointerEvent : UnityEvent<PointerEventData> { }

        /// <summary>
        /// Static, so every handle sends to the same action. BindEventAction replaces it.
        /// </summary>
        private static IGizmoEventAction _eventAction;

        public static event Action<GizmoEventInfo> OnGMouseEnter;
        public static event Action<GizmoEventInfo> OnGMouseExit;
        public static event Action<GizmoEventInfo> OnGMouseDown;
        public static event Action<GizmoEventInfo> OnGMouseBeginDrag;
        public static event Action<GizmoEventInfo> OnGMouseDrag;
        public static event Action<GizmoEventInfo> OnGMouseEndDrag;
        public static event Action<GizmoEventInfo> OnGMouseUp;
        public static event Action<bool, GizmoEventInfo> OnGMouseInteractable;

        /// <summary>
        /// True while a handle is pressed.
        /// </summary>
        public static bool IsUnderControl { get; private set; }

        /// <summary>
        /// Invoked with the raw pointer data on press, before the gizmo records are sent.
        /// </summary>
        public PointerEvent onPointerDown = new PointerEvent();

        /// <summary>
        /// The object this handle controls.
        /// </summary>
        public GameObject ControledObject;

        public bool isMouseEnter;
        public bool isMouseDown;
        public bool isDraging;

        /// <summary>
        /// While false, enter, down, begin drag and drag are ignored. Exit still clears
        /// isMouseEnter, and end drag and up still finish a gesture already under way.
        /// </summary>
        private bool _interactable = true;
        private Vector3 _prevPos;

        public static void BindEventAction(IGizmoEventAction eventAction)
        {
            _eventAction = eventAction;
        }

        public void InteractableGizmo(bool interactable)
        {
            _interactable = interactable;
            // There is no pointer event here, so the record uses the current mouse position.
            GizmoEventInfo info = CreateEventInfo(Input.mousePosition);
            if (_eventAction != null)
            {
                _eventAction.OnGMouseInteractable(interactable, info);
            }
            if (OnGMouseInteractable != null)
            {
                OnGMouseInteractable(interactable, info);
            }
        }

        public void DeleteGizmo()
        {
            if (isMouseDown)
            {
                // The shared flag is cleared only when this handle holds the press, so destroying
                // a handle mid-press does not leave selection blocked.
                IsUnderControl = false;
            }
            ControledObject = null;
            Destroy(gameObject);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!_interactable) return;
            isMouseEnter = true;
            GizmoEventInfo info = CreateEventInfo(eventData.position);
            if (_eventAction != null) _eventAction.OnGMouseEnter(info);
            if (OnGMouseEnter != null) OnGMouseEnter(info);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Cleared before the interactable check, so the flag cannot stay set on a handle made
            // non-interactive while hovered.
            isMouseEnter = false;
            if (!_interactable) return;
            GizmoEventInfo info = CreateEventInfo(eventData.position);
            if (_eventAction != null) _eventAction.OnGMouseExit(info);
            if (OnGMouseExit != null) OnGMouseExit(info);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!_interactable) return;
            isMouseDown = true;
            IsUnderControl = true;
            // Reset on press, so the first drag record measures its movement from the press point.
            _prevPos = eventData.position;
            onPointerDown.Invoke(eventData);
            GizmoEventInfo info = CreateEventInfo(eventData.position);
            if (_eventAction != null) _eventAction.OnGMouseDown(info);
            if (OnGMouseDown != null) OnGMouseDown(info);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_interactable || !isMouseDown) return;
            isDraging = true;
            GizmoEventInfo info = CreateEventInfo(eventData.position);
            if (_eventAction != null) _eventAction.OnGMouseBeginDrag(info);
            if (OnGMouseBeginDrag != null) OnGMouseBeginDrag(info);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_interactable || !isMouseDown) return;
            // The record is built before _prevPos moves, so XMove and YMove give the movement
            // since the last drag or press. A press at (100, 50) and a drag to (103, 48) give
            // XMove 3 and YMove -2, and the next drag measures from (103, 48).
            GizmoEventInfo info = CreateEventInfo(eventData.position);
            _prevPos = eventData.position;
            if (_eventAction != null) _eventAction.OnGMouseDrag(info);
            if (OnGMouseDrag != null) OnGMouseDrag(info);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Ends only a drag that began on this handle.
            if (!isDraging) return;
            isDraging = false;
            GizmoEventInfo info = CreateEventInfo(eventData.position);
            if (OnGMouseEndDrag != null) OnGMouseEndDrag(info);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A release with no press seen here is ignored, whatever the interactable state.
            if (!isMouseDown) return;
            isMouseDown = false;
            IsUnderControl = false;
            GizmoEventInfo info = CreateEventInfo(eventData.position);
            if (_eventAction != null) _eventAction.OnGMouseUp(info);
            if (OnGMouseUp != null) OnGMouseUp(info);
        }

        /// <summary>
        /// gizmoKind is looked up from this object's name. Positions coming from PointerEventData
        /// are Vector2, so z is 0 in the record.
        /// </summary>
        private GizmoEventInfo CreateEventInfo(Vector3 nowPos)
        {
            return new GizmoEventInfo()
            {
                currentGizmo = gameObject,
                gizmoKind = EventHelper.GetGizmoKindByName(name),
                prevPos = _prevPos,
                nowPos = nowPos,
                XMove = nowPos.x - _prevPos.x,
                YMove = nowPos.y - _prevPos.y,
            };
        }
    }
}
