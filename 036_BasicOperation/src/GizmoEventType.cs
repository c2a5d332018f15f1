/*
 * Gizmo pointer, drag, selection and operation events share one enum. Members take the values 0
 * upward in declared order, so inserting a member renumbers every later one.
 */
namespace BasicOperation
{
    /// <summary>
    /// The mouse and operation events of a gizmo.
    /// </summary>
    public enum GizmoEventType
    {
        Enter,
        Exit,
        Down,
        Up,
        Click,
        BeginDrag,
        Drag,
        EndDrag,
        DragStart,
        DragEnd,
        Select,
        Deselect,
        BeginOper,
        EndOper,
        EndTransform,
        ChangeScale,
        ChangeRotationY,
        OnBeginOperation,
        OnCanceOperation,
        OnIsStop,
        OperAddSelection,
        OperRemoveSelection,
    }
}
