namespace BasicOperation
{
    /// <summary>
    /// One gizmo operation (move, rotate or scale) fed by a press on a gizmo handle, with its down, drag and up events.
    /// </summary>
    public interface IGizmoBehaviour
    {
        GizmoBehaviourEvent onGizmoDown { get; set; }
        GizmoBehaviourEvent onGizmoDrag { get; set; }
        GizmoBehaviourEvent onGizmoUp { get; set; }

        void OnMouseDownEvent(GizmoInfo info);
        void OnMouseDragEvent(GizmoInfo info);
        void OnMouseUpEvent(GizmoInfo info);
    }
}
