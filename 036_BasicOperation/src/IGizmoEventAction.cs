/*
 * Gizmo handles report the pointer through these callbacks, each with a GizmoEventInfo.
 * OnGMouseInteractable also passes a flag saying whether the handle can be interacted with.
 */
namespace BasicOperation
{
    /// <summary>
    /// Receives the mouse events of a gizmo's handles.
    /// </summary>
    public interface IGizmoEventAction
    {
        void OnGMouseEnter(GizmoEventInfo eventInfo);
        void OnGMouseExit(GizmoEventInfo eventInfo);
        void OnGMouseDown(GizmoEventInfo eventInfo);
        void OnGMouseBeginDrag(GizmoEventInfo eventInfo);
        void OnGMouseDrag(GizmoEventInfo eventInfo);
        void OnGMouseUp(GizmoEventInfo eventInfo);
        void OnGMouseInteractable(bool isInteractable, GizmoEventInfo eventInfo);
    }
}
