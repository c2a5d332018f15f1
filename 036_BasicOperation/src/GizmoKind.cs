namespace BasicOperation
{
    /// <summary>
    /// What a gizmo handle under the mouse does; the first six keep the values of the shape and cut components' GizmoKind.
    /// </summary>
    public enum GizmoKind
    {
        None,
        RotateByXAxis,
        RotateByYAxis,
        RotateByZAxis,
        Scaleball,
        MoveStep,
        MoveStepLeft,
        MoveStepRight,
        RotateByXAxisUp,
        RotateByXAxisDown,
        RotateByYAxisUp,
        RotateByYAxisDown,
        RotateByZAxisLeft,
        RotateByZAxisRight,
        Transform,
        Scale,
        Near,
        Far,
        FarNear,
        Edit2DScale,
        Edit2DRotate_Hori,
        Edit2DRotateHori_Up,
        Edit2DRotateHori_Down,
        Edit2DRotate_Vert,
        Edit2DRotateVert_Up,
        Edit2DRotateVert_Down,
        Edit2DRotate_Roll,
        Edit2DRotateRollClockwise,
        Edit2DRotateRollAntiClockwise,
        ScaleMoveCursor,
        ScaleMoveCursor3,
        ScaleUpCursor,
        ScaleDownCursor,
        ScaleLeftCursor,
        ScaleRightCursor,
        ScaleUpLeftCursor,
        ScaleUpRightCursor,
    }
}
