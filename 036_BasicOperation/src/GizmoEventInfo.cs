using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// One mouse event on a gizmo handle: the handle object and its kind, the mouse positions before and
    /// now, and the mouse movement of this event.
    /// </summary>
    public class GizmoEventInfo
    {
        public GameObject currentGizmo;
        public GizmoKind gizmoKind;
        public Vector3 prevPos;
        public Vector3 nowPos;
        public float XMove;
        public float YMove;
    }
}
