using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// A 2D gizmo frame and the object it controls.
    /// </summary>
    public class Gizmo2DControlInfo
    {
        public GameObject gizmoObj;
        public GameObject controlObj;
    }
}
