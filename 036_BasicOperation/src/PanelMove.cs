/*
 * Move gizmo behaviour whose mouse down, drag and up handlers are all empty, so it moves nothing.
 */
namespace BasicOperation
{
    public class PanelMove : MoveGizmoBehaviour
    {
        public override void OnMouseDownEvent(GizmoInfo info)
        {
        }

        public override void OnMouseDragEvent(GizmoInfo info)
        {
        }

        public override void OnMouseUpEvent(GizmoInfo info)
        {
        }
    }
}
