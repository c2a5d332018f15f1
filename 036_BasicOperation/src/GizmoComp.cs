using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// The handles of one 2D gizmo frame, found by name in its view: rotate, move-step and the eight scale balls.
    /// </summary>
    public struct GizmoComp
    {
        public RectTransform RotateByXAxis;
        public RectTransform RotateByXAxisUp;
        public RectTransform RotateByXAxisDown;
        public RectTransform RotateByYAxis;
        public RectTransform RotateByYAxisUp;
        public RectTransform RotateByYAxisDown;
        public RectTransform RotateByZAxis;
        public RectTransform RotateByZAxisLeft;
        public RectTransform RotateByZAxisRight;
        public RectTransform MoveStep;
        public RectTransform MoveStepLeft;
        public RectTransform MoveStepRight;
        public List<GameObject> TwoDScaleballSet;
    }
}
