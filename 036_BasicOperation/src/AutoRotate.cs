/*
 * Rotate gizmo behaviour whose mouse down, drag and up handlers are all empty, so it changes
 * nothing.
 */
namespace BasicOperation
{
    public class AutoRotate : RotateGizmoBehaviour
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
